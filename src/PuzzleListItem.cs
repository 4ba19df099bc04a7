/*
 * Shows one puzzle entry in a scroll list; a tap either loads the entry's level or opens a
 * purchase dialog. SetAvailable records whether the entry can be played and fades it when it
 * cannot. OnTap starts a short shrink animation, and only when that ends does the entry choose
 * between loading and the dialog.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PuzzleListItem : MonoBehaviour
{
	public int m_levelIndex;
	public bool m_isPremiumLevel;
	public PurchaseDialog m_purchaseDialog;
	
	bool m_isAvailable = false;
	
	UIListItem m_uiListItem;
	/// <summary>
	/// Static, so it is shared by every entry: while one entry animates, taps on all entries are
	/// ignored.
	/// </summary>
	static bool s_buttonAnimationPlaying = false;
	
	//----------------
	// Initialization	
	//----------------
	public virtual void Awake()
	{
		m_uiListItem = (UIListItem)GetComponent(typeof(UIListItem));
	}
	
	//--------------
	// Public Calls
	//--------------
	
	public virtual void SetAvailable(bool available)
	{
		m_isAvailable = available;
		
		// Locked entries are drawn at half opacity.
		float degrayedAlphaValue = available ? 1f : 0.5f;
		renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, degrayedAlphaValue);
	}
	
	public virtual void ShowPurchaseDialog()
	{
		m_purchaseDialog.SetIsDisplayed(true);
	}
	
	//------------------
	// Private Functions
	//------------------
	public virtual IEnumerator  PlayButtonAnimation (){
		s_buttonAnimationPlaying = true;
	
		// throb item
		float lerpT = 0;
		Vector2 originalSize = new Vector2(m_uiListItem.width, m_uiListItem.height);
		
		while( lerpT < 1 )
		{
			// Multiplying by 16 makes the shrink last about 1/16 second; at 60 fps that is about
			// four frames.
			lerpT += Time.deltaTime * 16;
			float scaleFactor = Mathf.Lerp(1, 0.75f, lerpT);
			m_uiListItem.SetSize(originalSize.x * scaleFactor, originalSize.y * scaleFactor);
			yield return null;
		}
		// The last step leaves the entry at 0.75 scale, so its original size is put back before
		// acting.
		m_uiListItem.SetSize(originalSize.x, originalSize.y);
		
		s_buttonAnimationPlaying = false;
		
		if( m_isAvailable ) Application.LoadLevel(m_levelIndex);
		else ShowPurchaseDialog();
	}
	
	public virtual void OnTap(){
		if( s_buttonAnimationPlaying ) return;
		
		StartCoroutine(PlayButtonAnimation());
	}
}
