/*
 * Keeps every puzzle entry's availability in step with the stored unlock state, both at start and
 * whenever the app regains focus.
 */
using UnityEngine;

[System.Serializable]
public class PuzzleListUpdater : MonoBehaviour
{
	public UIScrollList m_puzzleList;
	
	public virtual void Start()
	{
		SetPuzzleAvailability(DataStorage.AreAllPuzzlesUnlocked());
	}
	
	public virtual void OnApplicationFocus(bool focus)
	{
		if( focus )
		{
			SetPuzzleAvailability(DataStorage.AreAllPuzzlesUnlocked());
		}
	}
	
	public virtual void SetPuzzleAvailability(bool fullVersionUnlocked)
	{
		GameObject[] selectableItems = m_puzzleList.sceneItems;
		PuzzleListItem puzzleListItemScript = null;
		
		for( int i=0; i<selectableItems.Length; ++i )
		{
			puzzleListItemScript = (PuzzleListItem)selectableItems[i].GetComponent(typeof(PuzzleListItem));
			// Free levels are always available; premium levels are available only when all puzzles
			// are unlocked.
			puzzleListItemScript.SetAvailable( fullVersionUnlocked || !puzzleListItemScript.m_isPremiumLevel );
		}
	}
}
