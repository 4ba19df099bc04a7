using UnityEngine;

/// <summary>
/// Screen density and size class, read from Screen: DpiScale is Android's 160-dpi baseline over the
/// screen's dpi, and a tablet's shorter side is at least 600 density-independent pixels.
/// </summary>
public class DisplayMetrics : MonoBehaviour
{
	public static float DpiScale
	{
		get { return 160f / Screen.dpi; }
	}
	
	public static bool IsTablet
	{
		get { return Mathf.Min ( Screen.width, Screen.height ) * DpiScale >= 600f; }
	}
}
