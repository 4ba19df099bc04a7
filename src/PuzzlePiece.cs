/*
 * Runs one draggable puzzle piece. Awake caches the transform and sprite, and Start records the
 * resting position, scale and shadow offset; Start must run before PickedUp, which reads those
 * values. PickedUp stores where the finger sits relative to the piece, enlarges it and hands
 * positioning to PositionOnScreenFromDrag, which is called again for each move. Released measures
 * the on-screen distance to the slot and starts one of two coroutines: one snaps the piece into
 * the slot and tells GameControl, the other glides it home while shrinking it.
 */
using System.Collections;
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class PuzzlePiece : MonoBehaviour
{
	public Transform m_puzzleSlot;
	public Vector2 m_centerOffset;
	public tk2dSprite m_dropShadow;
	/// <summary>
	/// Set true while the piece glides back home and false once it arrives.
	/// </summary>
	[HideInInspector]
	public bool m_ignoreCollider;
	[HideInInspector]
	public Transform m_transform;
	[HideInInspector]
	public Vector3 m_originalPosition;
	private tk2dSprite m_sprite;
	private float m_originalScale;
	private Transform m_dropShadowTransform;
	private Vector3 m_originalDropShadowLocalPos;
	/// <summary>
	/// Screen-space gap between finger and piece, divided by the resting scale.
	/// </summary>
	private Vector2 m_dragOffset;
	private Vector3 m_newDragPosition;
	
	public PuzzlePiece()
	{
		m_centerOffset = Vector2.zero;
		m_originalScale = 1f;
		m_originalDropShadowLocalPos = Vector3.zero;
		m_dragOffset = Vector2.zero;
		m_newDragPosition = Vector3.zero;
	}
	
	public virtual void Awake()
	{
		m_transform = base.transform;
		m_sprite = (tk2dSprite)GetComponent(typeof(tk2dSprite));
	}
	
	public virtual void Start()
	{
		m_originalPosition = m_transform.position;
		m_originalScale = m_sprite.scale.x;
		m_dropShadowTransform = m_dropShadow.transform;
		m_originalDropShadowLocalPos = m_dropShadowTransform.localPosition;
	}
	
	public virtual void PickedUp( Vector2 fingerPos )
	{
		GameControl.s_instance.m_audioWrapper.PlayOneShot( GameControl.s_instance.m_audioSource, GameControl.s_instance.m_piecePickedUpClip );
		// Example: finger at (110,200), piece at (100,200), resting scale 0.5 gives an offset of
		// (20,0). The gap grows by 1/scale because the sprite is about to grow by the same factor,
		// so the finger stays over the same spot.
		m_dragOffset = (fingerPos - (Vector2)GameControl.s_instance.m_puzzleCamera.WorldToScreenPoint( m_transform.position )) * (1f / m_originalScale);
		m_sprite.scale = Vector3.one;
		m_dropShadow.scale = m_sprite.scale;
		// The shadow offset grows by the same factor, so it stays in proportion to the enlarged
		// sprite.
		m_dropShadowTransform.localPosition = new Vector3( (m_dropShadowTransform.localPosition.x * ( 1f / m_originalScale )), (m_dropShadowTransform.localPosition.y * ( 1f / m_originalScale )), m_dropShadowTransform.localPosition.z );
		PositionOnScreenFromDrag( fingerPos );
	}
	
	public virtual void Released()
	{
		Vector2 piecePos = (Vector2)GameControl.s_instance.m_puzzleCamera.WorldToScreenPoint( m_transform.position );
		Vector2 puzzleSlotPos = (Vector2)GameControl.s_instance.m_puzzleCamera.WorldToScreenPoint( m_puzzleSlot.position );
		// Tolerance is in screen pixels, so a hit does not depend on camera zoom.
		if (GameControl.s_instance.m_pixelSlotTolerance >= Vector2.Distance( piecePos, puzzleSlotPos )) {
			StartCoroutine(ReleasedInsideSlot());
		} else {
			StartCoroutine(ReleasedOutsideSlot());
		}
	}
	
	public virtual IEnumerator ReleasedOutsideSlot()
	{
		// The starting scale is kept so the loop can turn the shrink into a 0 to 1 progress value.
		float fromScale = m_sprite.scale.x;
		Vector3 fromPosition = m_transform.position;
		float lerpValue = 0;
		Vector3 targetPosition = new Vector3( m_originalPosition.x, m_originalPosition.y, GameControl.s_activePieceDepth );
		m_ignoreCollider = true;
		GameControl.s_instance.m_audioWrapper.PlayOneShot( GameControl.s_instance.m_audioSource, GameControl.s_instance.m_pieceMissedClip );
		// Progress comes from how far the scale has shrunk, so position and scale arrive together;
		// a piece already at its resting scale has no shrink to follow, so it glides back over half a second.
		while (!GameControl.FloatsEqual( lerpValue, 1f )) {
			float newScale = Mathf.MoveTowards( m_sprite.scale.x, m_originalScale, (2f * Time.deltaTime) );
			// Example: fromScale 1, resting scale 0.5, newScale 0.75 gives lerpValue 0.5, so the
			// piece is halfway home.
			lerpValue = GameControl.FloatsEqual( fromScale, m_originalScale ) ? Mathf.MoveTowards( lerpValue, 1f, (2f * Time.deltaTime) ) : Mathf.InverseLerp( fromScale, m_originalScale, newScale );
			m_sprite.scale = new Vector3( newScale, newScale, 1 );
			m_dropShadow.scale = m_sprite.scale;
			m_transform.position = Vector3.Lerp( fromPosition, targetPosition, lerpValue );
			// The shadow offset is rebuilt from its original value at each step, so it shrinks
			// along with the sprite.
			m_dropShadowTransform.localPosition = new Vector3( (m_originalDropShadowLocalPos.x * ( newScale / m_originalScale )), (m_originalDropShadowLocalPos.y * ( newScale / m_originalScale )), m_originalDropShadowLocalPos.z );
			yield return null;
		}
		m_ignoreCollider = false;
		Vector3 restingPosition = m_transform.position;
		// The piece travels at the active depth and drops to the inactive depth only on arrival.
		restingPosition.z = GameControl.s_inactivePieceDepth;
		m_transform.position = restingPosition;
	}
	
	public virtual IEnumerator ReleasedInsideSlot()
	{
		Vector3 newPos = new Vector3( m_puzzleSlot.position.x, m_puzzleSlot.position.y, GameControl.s_inactivePieceDepth );
		// The collider is switched off here and is not re-enabled anywhere in this class.
		collider.enabled = false;
		// Exact equality still ends the loop, because MoveTowards lands on the target once it is
		// within one step of 400 units per second.
		while (m_transform.position != newPos) {
			m_transform.position = Vector3.MoveTowards( m_transform.position, newPos, (400f * Time.deltaTime) );
			yield return null;
		}
		m_dropShadow.gameObject.active = false;
		// The placement effect is centred on the piece plus m_centerOffset, at the effect depth.
		Vector3 effectCenter = (m_transform.position + (Vector3)m_centerOffset);
		GameControl.s_instance.m_piecePlacedEffectTransform.position = new Vector3( effectCenter.x, effectCenter.y, GameControl.s_effectDepth );
		GameControl.s_instance.m_piecePlacedEffectEmitter.Emit();
		// The coroutine runs on GameControl, so it belongs to that object rather than to this
		// piece.
		GameControl.s_instance.StartCoroutine(GameControl.s_instance.PiecePlaced());
	}
	
	public virtual void PositionOnScreenFromDrag( Vector2 pos )
	{
		// Subtracting the drag offset keeps the finger over the spot where the piece was grabbed.
		// The z of the result is then replaced with the active depth.
		m_newDragPosition = GameControl.s_instance.m_puzzleCamera.ScreenToWorldPoint( new Vector3( (pos.x - m_dragOffset.x), (pos.y - m_dragOffset.y), 0 ) );
		m_newDragPosition.z = GameControl.s_activePieceDepth;
		m_transform.position = m_newDragPosition;
	}
	
	public virtual void Main()
	{
	}
}
