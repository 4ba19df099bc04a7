using UnityEngine;

public class WaterMovement : MonoBehaviour 
{
	public Renderer m_waterSurface;
	
	public virtual void Update()
	{
		// PingPong
		// Offset swings between 0 and 0.05, taking ten seconds per full cycle.
		float textureOffset = Mathf.PingPong(Time.time * 0.2f, 1) * 0.05f;
		m_waterSurface.material.mainTextureOffset = new Vector2(textureOffset, textureOffset);
	}	
}
