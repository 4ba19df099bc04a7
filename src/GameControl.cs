/*
 * Runs one puzzle scene. It lays out the pieces in a side strip, routes finger input either to a
 * held piece or to a back-arrow slider, and plays the finish. Awake caches components and sets
 * s_instance. Start converts pixels to world units, narrows the main camera to make room for the
 * strip, and stacks the pieces in random order. The FingerGestures handlers share
 * m_heldPuzzlePiece and m_sliderState, and a held piece takes priority over the slider.
 * PiecePlaced counts pieces down and, at zero, hides the puzzle and widens the camera back to full
 * screen.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameControl : MonoBehaviour
{
	public AnimalController m_animalController;
	public Camera m_puzzleCamera;
	public PuzzlePiece[] m_puzzlePieces;
	public Transform m_puzzleSide;
	public GameObject m_puzzleBackground;
	
	public ParticleEmitter m_piecePlacedEffectEmitter;
	
	public Transform m_sliderBackArrow;
	public MeshRenderer m_sliderBackArrowTarget;
	public MeshRenderer m_sliderBackArrowTray;
	public GameObject m_sliderBackgroundDarken;
	
	public Transform m_landscapePrefab;
	
	public AudioClip m_pieceMissedClip;
	public AudioClip m_piecePlacedWoodClip;
	public AudioClip m_piecePlacedSparkleClip;
	public AudioClip m_piecePickedUpClip;
	public AudioClip m_exitViaSliderClip;
	public string[] m_kindleFireClipNames = new string[] { "Boing.ogg", "PuzzleClick.ogg", "Chimes.ogg", "Bloop.ogg", "Click.ogg" };
	
	[HideInInspector]
	public Transform m_piecePlacedEffectTransform;
	
	[HideInInspector]
	public float m_pixelScale = 1f;			//For converting screen distances to world distances.
	
	[HideInInspector]
	public float m_pixelSlotTolerance = 48f;
	
	[HideInInspector]
	public AudioWrapper m_audioWrapper;
	
	[HideInInspector]
	public AudioSource m_audioSource;
	
	/// <summary>
	/// Set by a press of finger 0 on a piece and cleared on release. While it is non-null, drags
	/// move this piece and slider logic is skipped.
	/// </summary>
	PuzzlePiece m_heldPuzzlePiece;
	/// <summary>
	/// Moves from Hidden to Dragging when the arrow is pressed. On release it leaves the scene or
	/// becomes Displayed. A press on a piece or on empty space while Displayed calls HideSlider.
	/// </summary>
	SliderState m_sliderState = SliderState.Hidden;
	/// <summary>
	/// The horizontal pixel gap between the finger and the arrow's screen position at press time.
	/// Every drag subtracts it, so the arrow keeps its offset instead of jumping under the finger.
	/// </summary>
	float m_sliderDragOffset;
	Transform m_sliderBackArrowTargetTransform;
	MeshRenderer m_sliderBackArrowRenderer;
	Vector3 m_originalSliderBackArrowPosition;
	/// <summary>
	/// True while TweenSliderBackArrow runs. Presses on the arrow are ignored until it finishes.
	/// </summary>
	bool m_tweeningSliderArrow = false;
	/// <summary>
	/// Starts in pixels. Start multiplies it by m_pixelScale and divides it by DpiScale, so
	/// OnFingerUp can compare it with world x distances.
	/// </summary>
	float m_sliderBackArrowTolerance = 20f;
	
	int m_piecesRemaining;
	
	[System.NonSerialized]
	public static float s_activeSliderArrowDepth = 2f;
	[System.NonSerialized]
	public static float s_effectDepth = 5f;
	[System.NonSerialized]
	public static float s_activePieceDepth = 7f;
	[System.NonSerialized]
	public static float s_inactivePieceDepth = 8f;
	
	const int s_puzzlePieceLayer = 8;
	const int s_sliderBackArrowLayer = 10;
	const int s_animalColliderLayer = 12;
	/// <summary>
	/// One bit per layer number for Physics.Raycast. For example, layer 8 gives 256, and OR-ing two
	/// masks lets one ray hit both layers.
	/// </summary>
	const int s_puzzlePieceMask = 1 << s_puzzlePieceLayer;
	const int s_sliderBackArrowMask = 1 << s_sliderBackArrowLayer;
	const int s_animalColliderMask = 1 << s_animalColliderLayer;
	//Eh, enough tiled landscapes to prevent scaling skies.
	static Vector3 s_landscapePosition = new Vector3 ( -32.1926f, -4.438189f, -21.30796f );
	
	[System.NonSerialized]
	public static GameControl s_instance;
	
	/// <summary>
	/// Half the strip width in world units. Start and PiecePlaced divide twice this by m_pixelScale
	/// to get the strip width in pixels.
	/// </summary>
	[System.NonSerialized]
	public static float s_halfPuzzleSideWidth = 100f;

	/// <summary>
	/// Caching these in Awake makes them ready before any Start runs. InstantiateLandscape places
	/// the landscape prefab once per instance.
	/// </summary>
	void Awake ()
	{
		m_piecePlacedEffectTransform = m_piecePlacedEffectEmitter.transform;
		m_sliderBackArrowTargetTransform = m_sliderBackArrowTarget.transform;
		m_sliderBackArrowRenderer = (MeshRenderer)m_sliderBackArrow.GetComponent ( typeof ( MeshRenderer ) );
		m_audioWrapper = (AudioWrapper)this.GetComponent ( typeof ( AudioWrapper ) );
		m_audioWrapper.Initialize ( m_kindleFireClipNames );
		m_audioSource = (AudioSource)this.GetComponent ( typeof ( AudioSource ) );
		s_instance = this;
		InstantiateLandscape ();
	}
	
	void Start ()
	{
		// Each PiecePlaced call decrements this count, and the finish runs when it reaches zero.
		m_piecesRemaining = m_puzzlePieces.Length;
		//These are started after the main camera is started, so force it
		((PositionGUIByWorldPoint)m_sliderBackArrow.GetComponent ( typeof ( PositionGUIByWorldPoint ) ) ).ForceStart ();
		m_originalSliderBackArrowPosition = m_sliderBackArrow.position;
		// An orthographic camera shows 2 * orthographicSize world units over Screen.height pixels.
		// For example, size 5 on a 1000-pixel-high screen gives 0.01 world units per pixel.
		m_pixelScale = 2f * m_puzzleCamera.orthographicSize / Screen.height;
		// The particle sizes and random velocity are scaled by the same factor, so the effect
		// looks the same at any resolution.
		m_piecePlacedEffectEmitter.minSize *= m_pixelScale;
		m_piecePlacedEffectEmitter.maxSize *= m_pixelScale;
		m_piecePlacedEffectEmitter.rndVelocity *= m_pixelScale;
		m_sliderBackArrowTolerance *= m_pixelScale;
		//Calculating because I couldn't get GUIDims to return good results when I queried it.
		float puzzleSideSize = 2f * s_halfPuzzleSideWidth / m_pixelScale; //In pixels! 
		//Camera offsets to make size of puzzle side the unit we use for pixel placement.
		float puzzleSideWidthFraction = puzzleSideSize / Screen.width;
		// Narrows the main camera from the left so the puzzle side strip occupies the first
		// puzzleSideWidthFraction of the screen width.
		Rect camRect = Camera.main.rect;
		// For example, m_pixelScale 0.5 gives a 400-pixel strip, and on a 1600-pixel-wide screen
		// xMin becomes 0.25.
		camRect.xMin = puzzleSideWidthFraction;
		Camera.main.rect = camRect;
		// Both tolerances are divided by DpiScale after any pixel-to-world conversion.
		m_sliderBackArrowTolerance /= DisplayMetrics.DpiScale;
		m_pixelSlotTolerance /= DisplayMetrics.DpiScale;
		//Add to puzzle pieces to reset to original spots, becaues the puzzle pieces are defaulted to the unity 3d version of 0,0,0
		float worldToPuzzleSide = m_pixelScale * Camera.main.rect.xMin * .5f * Screen.width;
		//Scootch initial pieces to start when window is tiny
		Vector2 puzzleCameraTop = (Vector2)m_puzzleCamera.ViewportToWorldPoint ( Vector3.up );
		Bounds[] originalBounds = new Bounds[ m_puzzlePieces.Length ];
		float totalPieceHeight = 0f;
		// Indices of pieces not yet placed. Removing a random entry each time shuffles the
		// vertical order on every load.
		UnityScript.Lang.Array inactivePieces = new UnityScript.Lang.Array ();
		for ( int i = 0; i < m_puzzlePieces.Length; i++ )
		{
			originalBounds[ i ] = m_puzzlePieces[ i ].collider.bounds;
			totalPieceHeight += originalBounds[ i ].size.y;
			inactivePieces.Push ( i );
		}
		
		//Hacking collider bounds, pretending they have padding
		float internalSpacing = ( 2f * m_puzzleCamera.orthographicSize - totalPieceHeight ) / ( m_puzzlePieces.Length + 1f );
		
		// The height the pieces leave free is split into pieces + 1 equal gaps. For example, a
		// view height of 10 with three pieces totalling 6 leaves 4, so each gap is 1. If the
		// pieces are taller than the view, the gap is negative and pieces overlap.
		float currentVertOffset = puzzleCameraTop.y - internalSpacing;
		
		for ( int i = 0; i < m_puzzlePieces.Length; i++ )
		{
			//Random randomIndex is exclusive
			int randomIndex = Random.Range ( 0, inactivePieces.length );
			int pieceIndex = (int)inactivePieces[ randomIndex ];
			inactivePieces.RemoveAt ( randomIndex );
			Transform pieceTransform = m_puzzlePieces[ pieceIndex ].transform;
			pieceTransform.position = new Vector3 ( pieceTransform.position.x, 
													currentVertOffset, 
													pieceTransform.position.z );
			// The next piece's y drops by this piece's height plus one gap, so the pieces stack
			// downward.
			currentVertOffset -= originalBounds[ pieceIndex ].size.y + internalSpacing;
			pieceTransform.position = new Vector3 ( puzzleCameraTop.x + s_halfPuzzleSideWidth - originalBounds[ pieceIndex ].extents.x, //Push pieces offscreen, slide out from right
													pieceTransform.position.y, 
													pieceTransform.position.z );
			// This is recorded after both moves, so it holds the final starting spot.
			m_puzzlePieces[ pieceIndex ].m_originalPosition = pieceTransform.position;
			// Each slot shifts right by the same amount as the background, so slots stay lined up
			// with it.
			m_puzzlePieces[ pieceIndex ].m_puzzleSlot.position = new Vector3 ( m_puzzlePieces[ pieceIndex ].m_puzzleSlot.position.x + worldToPuzzleSide, 
																				m_puzzlePieces[ pieceIndex ].m_puzzleSlot.position.y, 
																				m_puzzlePieces[ pieceIndex ].m_puzzleSlot.position.z );
		}
		m_puzzleBackground.transform.position = new Vector3 ( m_puzzleBackground.transform.position.x + worldToPuzzleSide, 
																m_puzzleBackground.transform.position.y, 
																m_puzzleBackground.transform.position.z );
	}
	
	/// <summary>
	/// Uses an absolute tolerance of 0.000001. For example, 0.1000005 and 0.1 count as equal.
	/// </summary>
	public static bool FloatsEqual ( float val0, float val1 )
	{
		return Mathf.Abs ( val0 - val1 ) <= .000001f;
	}
	
	public virtual void InstantiateLandscape ()
	{
		Instantiate ( m_landscapePrefab, s_landscapePosition, Quaternion.identity );
	}
	
	/// <summary>
	/// Must be started as a coroutine, or none of the body runs. Every call decrements the count.
	/// Non-final placements play two clips together, while the final one plays neither. Instead it
	/// hides the pieces and background, starts the animal sequence, waits 2 seconds, then over
	/// about 2 seconds moves the camera's left edge to 0.
	/// </summary>
	public virtual IEnumerator PiecePlaced ()
	{
		m_piecesRemaining--;
		if ( m_piecesRemaining == 0 )
		{
			foreach ( PuzzlePiece piece in m_puzzlePieces )
				piece.gameObject.active = false;
			m_puzzleBackground.active = false;
			m_animalController.PlaySequence ();
			//All items fallen off screen, snap to left
			float lerpT = 0f;
			float startCamPos = Camera.main.rect.xMin;
			float puzzleSideSize = 2f * s_halfPuzzleSideWidth / m_pixelScale; //In pixels!
			yield return new WaitForSeconds ( 2f );
			while ( lerpT < 1f )
			{
				lerpT += .5f * Time.deltaTime;
				Rect camRect = Camera.main.rect;
				camRect.xMin = Mathf.Lerp ( startCamPos, 0f, lerpT );
				Camera.main.rect = camRect;
				Rect camRect2 = Camera.main.rect;
				camRect2.width = 1f;
				Camera.main.rect = camRect2;
				Vector3 sidePosition = m_puzzleSide.position;
				// The strip's world x is placed one strip width in pixels left of the main
				// camera's left edge, so the strip slides out as the camera widens.
				sidePosition.x = m_puzzleCamera.ScreenToWorldPoint ( new Vector3 ( Camera.main.rect.xMin * Screen.width - puzzleSideSize, 0f, 0f ) ).x;
				m_puzzleSide.position = sidePosition;
				yield return null;
			}
		}
		else
		{
			m_audioWrapper.PlayOneShot ( m_audioSource, m_piecePlacedWoodClip );
			m_audioWrapper.PlayOneShot ( m_audioSource, m_piecePlacedSparkleClip );
		}
	}
	
	/// <summary>
	/// Moves the arrow back to its starting x in about 0.25 seconds, at a rate of 4 per second.
	/// lerpT can pass 1, so the x is snapped exactly afterwards. The flag is cleared only at the
	/// end, which unblocks presses.
	/// </summary>
	public virtual IEnumerator TweenSliderBackArrow ()
	{
		float lerpT = 0f;
		float startX = m_sliderBackArrow.position.x;
		while ( lerpT < 1f )
		{
			lerpT += 4f * Time.deltaTime;
			Vector3 arrowPosition = m_sliderBackArrow.position;
			arrowPosition.x = Mathf.Lerp ( startX, m_originalSliderBackArrowPosition.x, lerpT );
			m_sliderBackArrow.position = arrowPosition;
			yield return null;
		}
		Vector3 finalPosition = m_sliderBackArrow.position;
		finalPosition.x = m_originalSliderBackArrowPosition.x;
		m_sliderBackArrow.position = finalPosition;
		m_tweeningSliderArrow = false;
	}
	
	/// <summary>
	/// Hides the target and tray, pushes the arrow back to the inactive depth and removes the
	/// darkening. It does not change the arrow's x.
	/// </summary>
	public virtual void HideSlider ()
	{
		m_sliderBackArrowTarget.enabled = false;
		m_sliderBackArrowTray.enabled = false;
		m_sliderBackArrow.position = new Vector3 ( m_sliderBackArrow.position.x, 
													m_sliderBackArrow.position.y,
													s_inactivePieceDepth );
		m_sliderState = SliderState.Hidden;
		m_sliderBackgroundDarken.active = false;
	}
	
	void OnEnable ()
	{
		// OnDisable removes the same three handlers. C# delegate equality compares target and
		// method, so a newly created delegate still unsubscribes the one added here.
		FingerGestures.OnFingerDown += new FingerGestures.FingerDownEventHandler ( OnFingerDown );
		FingerGestures.OnFingerUp += new FingerGestures.FingerUpEventHandler ( OnFingerUp );
		FingerGestures.OnDragMove += new FingerGestures.DragMoveEventHandler ( OnDragMove );
	}
	
	void OnDisable ()
	{
		FingerGestures.OnFingerDown -= new FingerGestures.FingerDownEventHandler ( OnFingerDown );
		FingerGestures.OnFingerUp -= new FingerGestures.FingerUpEventHandler ( OnFingerUp );
		FingerGestures.OnDragMove -= new FingerGestures.DragMoveEventHandler ( OnDragMove );
	}
	
	/// <summary>
	/// Only finger 0 is handled. A single ray from the puzzle camera tests the piece and arrow
	/// layers together, and the layer that was hit picks the branch.
	/// </summary>
	public virtual void OnFingerDown ( int fingerIndex, Vector2 fingerPos )
	{
		if ( fingerIndex != 0 )
			return;
		Ray ray = m_puzzleCamera.ScreenPointToRay ( new Vector3 ( fingerPos.x, fingerPos.y, 0f ) );
		RaycastHit hit = new RaycastHit ();
		if ( Physics.Raycast ( ray, out hit, Mathf.Infinity, s_puzzlePieceMask | s_sliderBackArrowMask ) )
		{
			int layer = hit.collider.gameObject.layer;
			if ( layer == s_puzzlePieceLayer )
			{
				if ( SliderState.Displayed == m_sliderState )
					HideSlider ();
				m_heldPuzzlePiece = (PuzzlePiece)hit.collider.GetComponent ( typeof ( PuzzlePiece ) );
				// Pieces flagged m_ignoreCollider are not held. For other pieces, the arrow is
				// hidden while the piece is dragged.
				if ( m_heldPuzzlePiece.m_ignoreCollider )
					m_heldPuzzlePiece = null;
				else
				{
					m_sliderBackArrowRenderer.enabled = false;
					m_heldPuzzlePiece.PickedUp ( fingerPos );
				}
			}
			else if ( layer == s_sliderBackArrowLayer )
			{
				if ( m_tweeningSliderArrow )
					return;
				m_sliderBackArrowTarget.enabled = true;
				// For example, a finger at 300 px over an arrow drawn at 280 px gives an offset of
				// 20.
				m_sliderDragOffset = fingerPos.x - m_puzzleCamera.WorldToScreenPoint ( m_sliderBackArrow.position ).x;
				m_sliderState = SliderState.Dragging;
				m_sliderBackArrow.position = new Vector3 ( m_sliderBackArrow.position.x,
															m_sliderBackArrow.position.y,
															s_activeSliderArrowDepth );
				m_sliderBackgroundDarken.active = true;
				m_sliderBackArrowTray.enabled = true;
			}
			else
				Debug.Log ( "GameControl OnFingerDown not handling layer properly." );
		}
		else
		{
			// A miss either hides a displayed slider or, only while the animal sequence plays,
			// casts again from the main camera against the animal layer.
			if ( SliderState.Displayed == m_sliderState )
				HideSlider ();
			// Check if it's an animal tapping event
			else if(m_animalController.IsSequencePlaying()) {
				ray = Camera.main.ScreenPointToRay(new Vector3(fingerPos.x,fingerPos.y,0));
				if ( Physics.Raycast ( ray, out hit, Mathf.Infinity, s_animalColliderMask ) ){
					m_animalController.OnAnimalPressed();
				}
			}
		}
	}
	
	public virtual void OnFingerUp ( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
		if ( fingerIndex != 0 )
			return;
		// Releasing a piece hands it back to PuzzlePiece.Released and shows the arrow again.
		if ( null != m_heldPuzzlePiece )
		{
			m_heldPuzzlePiece.Released ();
			m_heldPuzzlePiece = null;
			m_sliderBackArrowRenderer.enabled = true;
		}
		else if ( SliderState.Dragging == m_sliderState )
		{
			// Releasing within the tolerance of the target's x plays the exit clip and loads scene
			// index 0. Any other release makes the slider Displayed and tweens the arrow back.
			if ( Mathf.Abs ( m_sliderBackArrow.position.x - m_sliderBackArrowTargetTransform.position.x ) < m_sliderBackArrowTolerance )
			{
				m_audioWrapper.PlayOneShot ( s_instance.m_audioSource, s_instance.m_exitViaSliderClip );
				Application.LoadLevel ( 0 );
			}
			else
			{
				m_sliderState = SliderState.Displayed;
				m_tweeningSliderArrow = true;
				StartCoroutine ( TweenSliderBackArrow () );
			}
		}
	}
	
	public virtual void OnDragMove ( Vector2 fingerPos, Vector2 delta )
	{
		if ( null != m_heldPuzzlePiece )
			m_heldPuzzlePiece.PositionOnScreenFromDrag ( fingerPos );
		else if ( SliderState.Dragging == m_sliderState )
		{
			// The finger x minus the press offset is converted to world x. It is then held between
			// the target's x at the low end and the arrow's starting x at the high end.
			float pos = m_puzzleCamera.ScreenToWorldPoint ( new Vector3 ( fingerPos.x - m_sliderDragOffset, 0f, 0f ) ).x;
			//Clip to min
			if ( pos < m_sliderBackArrowTargetTransform.position.x )
			{
				m_sliderBackArrow.position = new Vector3 ( m_sliderBackArrowTargetTransform.position.x, 
															m_sliderBackArrow.position.y, 
															m_sliderBackArrow.position.z );
			}
			//Clip to max
			else if ( pos > m_originalSliderBackArrowPosition.x )
			{
				m_sliderBackArrow.position = new Vector3 ( m_originalSliderBackArrowPosition.x, 
															m_sliderBackArrow.position.y, 
															m_sliderBackArrow.position.z );
			}
			//Default case
			else
			{
				m_sliderBackArrow.position = new Vector3 ( pos, 
															m_sliderBackArrow.position.y, 
															m_sliderBackArrow.position.z );
			}
		}
	}
}
