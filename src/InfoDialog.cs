/*
 * Shows or hides an info panel, setting the puzzle list and info button to the opposite state, and
 * opens store pages for related apps depending on the distribution channel. SetIsDisplayed is the
 * single path for showing and hiding, and InfoButtonClicked and CloseButtonClicked pass true and
 * false to it.
 */
using UnityEngine;

[System.Serializable]
public class InfoDialog : MonoBehaviour {
	
	public GameObject m_puzzleList;
	public GameObject m_infoButton;
	
	GameObject m_gameObject;
	PositionGUIByWorldPoint m_screenPlacement;
	bool m_awake = false;
	
	void Awake ()
	{
		m_awake = true;
		m_gameObject = this.gameObject;
		m_screenPlacement = (PositionGUIByWorldPoint)this.GetComponent ( typeof ( PositionGUIByWorldPoint ) );
	}
	
	public virtual void SetIsDisplayed ( bool isDisplayed )
	{
		// Unity does not run Awake on an object that has never been active, so the cached
		// references are filled here on first use.
		if ( !m_awake )
			Awake ();
		m_gameObject.SetActiveRecursively ( isDisplayed );
		// ForceStart runs only after activation, so the panel is placed on screen when shown.
		if ( isDisplayed )
			m_screenPlacement.ForceStart ();
		m_puzzleList.SetActiveRecursively ( !isDisplayed );
		m_infoButton.SetActiveRecursively ( !isDisplayed );
	}
	
	public virtual void InfoButtonClicked ()
	{
		SetIsDisplayed ( true );
	}
	
	public virtual void CloseButtonClicked ()
	{
		SetIsDisplayed ( false );
	}

	public virtual void CarsButtonClicked ()
	{
		// Builds for the Amazon channel open the store's own URL scheme, and all other channels
		// open a market link. The other two buttons follow the same pattern.
		if ( BuildSettings.ANDROID_DISTRIBUTION_CHANNEL == AndroidDistributionChannel.AmazonAppStore )
			Application.OpenURL ( "amzn://apps/android?p=com.example.atp.cars" );
		else
			Application.OpenURL ( "market://details?id=com.example.atp.cars" );
	}
	
	public virtual void FishButtonClicked ()
	{
		if ( BuildSettings.ANDROID_DISTRIBUTION_CHANNEL == AndroidDistributionChannel.AmazonAppStore )
			Application.OpenURL ( "amzn://apps/android?p=com.example.atp.fish" );
		else
			Application.OpenURL ( "market://details?id=com.example.atp.fish" );
	}
	
	public virtual void PeopleButtonClicked ()
	{
		if ( BuildSettings.ANDROID_DISTRIBUTION_CHANNEL == AndroidDistributionChannel.AmazonAppStore )
			Application.OpenURL ( "amzn://apps/android?p=com.example.atp.people" );
		else
			Application.OpenURL ( "market://details?id=com.example.atp.people" );
	}
	
}
