/*
 * Deactivates its object and all children when the build's Android distribution channel matches
 * one of the checked flags, checking again on Start and every time the object is enabled.
 */
using UnityEngine;

[System.Serializable]
public class DisableByGooglePlay : MonoBehaviour {
	
	public bool m_disableOnGooglePlay;
	public bool m_disableOnAmazonAppstore;
	public bool m_disableOnAppleAppStore;
	
	void Start ()
	{
		DisableByPlatform();
	}
	
	void OnEnable ()
	{
		DisableByPlatform();
	}
	
	public virtual void DisableByPlatform ()
	{
		// The channel can equal only one value, so at most one of these branches deactivates the
		// object.
		if ( m_disableOnGooglePlay
					 && BuildSettings.ANDROID_DISTRIBUTION_CHANNEL == AndroidDistributionChannel.GooglePlay )
		{
			gameObject.SetActiveRecursively ( false );
		}
		else if ( m_disableOnAmazonAppstore
						&& BuildSettings.ANDROID_DISTRIBUTION_CHANNEL == AndroidDistributionChannel.AmazonAppStore )
		{
			gameObject.SetActiveRecursively ( false );
		}
	}
}
