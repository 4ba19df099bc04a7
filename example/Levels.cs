/*
 * Builds scenes 1 to 5 in code: one puzzle level per animal, the purchase test screen and the
 * rabbit model viewer. PuzzleLevel splits drawing between two cameras by layer. It wires a
 * GameControl to the pieces, slots, slider arrow, effects and landscape, then calls Animal to
 * build the animal, its spline path, its timed actions and the main camera's follow controller.
 * Objects are placed with the Make and Drawn helpers, whose coordinates are world positions even
 * for children. Clip names and lengths here line up with the asset table DeviceAssets builds from
 * PuzzleClips and Animals.
 */
using System.Linq;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Layer numbers double as bit positions in the culling masks below: the puzzle camera
        /// draws 8, 9 and 10 and the main camera draws every other layer, so the animal on 12 and
        /// the default-layer scenery go to the main camera.
        /// </summary>
        const int PieceLayer = 8, PuzzleLayer = 9, SliderArrowLayer = 10, AnimalLayer = 12;
        /// <summary>
        /// Indexed by level minus one, so scene 1 is the Cow, 2 the Duck and 3 the Horse;
        /// DeviceAssets also walks this array to list each animal's call and music files.
        /// </summary>
        static readonly string[] Animals = { "Cow", "Duck", "Horse" };

        /// <summary>The missed, wood, sparkle, picked-up and exit sounds, named as GameControl's Kindle Fire names.</summary>
        static AudioClip[] PuzzleClips()
        {
            // Each clip is a name and a length in seconds; PuzzleLevel depends on this order when
            // it assigns clips[0] to clips[4], and DeviceAssets registers each name plus .ogg with
            // this length.
            return new[] { new AudioClip("Boing", 0.5f), new AudioClip("PuzzleClick", 0.3f), new AudioClip("Chimes", 1f), new AudioClip("Bloop", 0.3f), new AudioClip("Click", 0.2f) };
        }

        //---------------- scenes 1 to 3: the puzzle levels ----------------

        static void PuzzleLevel(int level)
        {
            // Only levels 1 to 3 are valid here, and Build routes no other value to this method.
            string animalName = Animals[level - 1];
            Camera puzzleCamera = OrthographicCamera("PuzzleCamera", 0);
            puzzleCamera.depth = 1;
            // Bits 8, 9 and 10 give a mask of 256 + 512 + 1024 = 1792.
            puzzleCamera.cullingMask = (1 << PieceLayer) | (1 << PuzzleLayer) | (1 << SliderArrowLayer);
            GameObject holder = Make("CameraHolder", 4, 3, -9);
            GameObject mainCameraObject = Make("MainCamera", 4, 3, -9, holder.transform);
            mainCameraObject.tag = "MainCamera";
            Camera mainCamera = mainCameraObject.AddComponent<Camera>();
            // The complement of 1792, so every layer the puzzle camera skips, including the animal
            // layer 12, is drawn by this camera, and no layer is drawn by both.
            mainCamera.cullingMask = ~puzzleCamera.cullingMask;
            // Aims from (4, 3, -9) at the point (0, 1, 0), a direction of (-4, -2, 9); the camera
            // object and its holder start at the same point.
            mainCameraObject.transform.rotation = Quaternion.LookRotation(new Vector3(0, 1, 0) - mainCameraObject.transform.position);

            GameObject control = Make("GameControl", 0, 0, 0);
            GameControl game = control.AddComponent<GameControl>();
            control.AddComponent<AudioWrapper>();
            control.AddComponent<AudioSource>();
            control.AddComponent<DisplayMetrics>();
            // The indices follow PuzzleClips' order, so reordering either side swaps which sound
            // plays for which event.
            AudioClip[] clips = PuzzleClips();
            game.m_pieceMissedClip = clips[0];
            game.m_piecePlacedWoodClip = clips[1];
            game.m_piecePlacedSparkleClip = clips[2];
            game.m_piecePickedUpClip = clips[3];
            game.m_exitViaSliderClip = clips[4];
            game.m_puzzleCamera = puzzleCamera;

            // The strip's pivot is its left edge.
            game.m_puzzleSide = Drawn("PuzzleSide", -Screen.width / 2f, 0, 9, null, PuzzleLayer).transform;
            game.m_puzzleBackground = Drawn("PuzzleBackground", 0, 0, 9, null, PuzzleLayer);
            game.m_puzzleBackground.AddComponent<tk2dSprite>();
            game.m_puzzleBackground.AddComponent<AutoScaleSprite>();
            // Slot centres in the puzzle camera's one-unit-per-pixel space, relative to the screen
            // centre; one piece is made per slot, so the slot count sets the piece count.
            Vector3[] slots = { new Vector3(-100, 60, 9), new Vector3(60, 60, 9), new Vector3(0, -80, 9) };
            game.m_puzzlePieces = new PuzzlePiece[slots.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                // Pieces start at the origin at the inactive piece depth and are named after the
                // animal with a 1-based index, e.g. CowPiece1 for the first piece of level 1.
                GameObject pieceObject = Drawn(animalName + "Piece" + (i + 1), 0, 0, GameControl.s_inactivePieceDepth, null, PieceLayer);
                PuzzlePiece piece = pieceObject.AddComponent<PuzzlePiece>();
                pieceObject.AddComponent<tk2dSprite>().scale = new Vector3(0.5f, 0.5f, 1);
                pieceObject.AddComponent<BoxCollider>().size = new Vector3(100, 80, 1);
                // The shadow is a child at world point (5, -5), 5 right and 5 down of the piece,
                // and half a unit farther in z, so it moves with the piece and sits behind it.
                GameObject shadow = Drawn(pieceObject.name + "Shadow", 5, -5, GameControl.s_inactivePieceDepth + 0.5f, pieceObject.transform, PieceLayer);
                piece.m_dropShadow = shadow.AddComponent<tk2dSprite>();
                piece.m_dropShadow.scale = new Vector3(0.5f, 0.5f, 1);
                // Each slot shares its piece's index i, which pairs a piece with its target; slot
                // names use the same 1-based pattern, e.g. CowSlot1.
                piece.m_puzzleSlot = Drawn(animalName + "Slot" + (i + 1), slots[i].x, slots[i].y, slots[i].z, null, PuzzleLayer).transform;
                game.m_puzzlePieces[i] = piece;
            }
            // Made without a renderer, on the puzzle layer at the effect depth.
            ParticleEmitter sparkle = Make("Sparkle", 0, 0, GameControl.s_effectDepth, null, PuzzleLayer).AddComponent<ParticleEmitter>();
            sparkle.minSize = 20;
            sparkle.maxSize = 40;
            sparkle.rndVelocity = new Vector3(50, 50, 0);
            game.m_piecePlacedEffectEmitter = sparkle;

            // On layer 10, which only the puzzle camera draws.
            GameObject arrow = Drawn("BackArrow", 0, 0, GameControl.s_inactivePieceDepth, null, SliderArrowLayer);
            arrow.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
            PositionGUIByWorldPoint arrowPlacement = arrow.AddComponent<PositionGUIByWorldPoint>();
            arrowPlacement.m_offsetAnchor = OffsetAnchor.TopLeft;
            // Placed from the puzzle camera's top-left corner by the offset (150, -40).
            arrowPlacement.m_offset = new Vector2(150, -40);
            arrowPlacement.m_camera = puzzleCamera;
            game.m_sliderBackArrow = arrow.transform;
            // These are screen-relative spots in puzzle-camera units. At 800 by 480 the target
            // sits at (-370, 200) and the tray at (-310, 200), 60 apart on the same row.
            game.m_sliderBackArrowTarget = Drawn("BackArrowTarget", -Screen.width / 2f + 30, Screen.height / 2f - 40, 3, null, PuzzleLayer).GetComponent<MeshRenderer>();
            // Target, tray and darken all start hidden; their z values of 3, 4 and 3.5 put the
            // darken between the other two.
            game.m_sliderBackArrowTarget.enabled = false;
            game.m_sliderBackArrowTray = Drawn("BackArrowTray", -Screen.width / 2f + 90, Screen.height / 2f - 40, 4, null, PuzzleLayer).GetComponent<MeshRenderer>();
            game.m_sliderBackArrowTray.enabled = false;
            game.m_sliderBackgroundDarken = Drawn("Darken", 0, 0, 3.5f, null, PuzzleLayer);
            // The darken object is deactivated as a whole, while the target and tray only have
            // their renderers turned off.
            game.m_sliderBackgroundDarken.active = false;

            // The landscape stays on the default layer, so the main camera draws it.
            GameObject landscape = Make("Landscape", 0, 0, 0);
            GameObject water = Drawn("Water", 30, 4, 20, landscape.transform);
            landscape.AddComponent<WaterMovement>().m_waterSurface = water.GetComponent<MeshRenderer>();
            // Marked as a prefab once the water child and its WaterMovement link are in place;
            // GameControl keeps only the transform.
            Engine.MakePrefab(landscape);
            game.m_landscapePrefab = landscape.transform;

            // Builds this level's animal and hands its controller to GameControl; inside Animal,
            // the main camera object receives the follow controller.
            game.m_animalController = Animal(animalName, mainCameraObject);

            Make("RotationFixer", 0, 0, 0).AddComponent<RotationFixer>();
            GameObject windmill = Drawn("Windmill", -3, 0, 6);
            Animation windmillAnimation = windmill.AddComponent<Animation>();
            // The spin clip is added and made the default clip in one statement; it loops over 2
            // seconds, and AnimationSpeed below is given a speed of 0.5.
            windmillAnimation.AddClip(windmillAnimation.clip = new AnimationClip("spin", 2f, true), "spin");
            AnimationSpeed windmillSpeed = windmill.AddComponent<AnimationSpeed>();
            windmillSpeed.animationTarget = windmillAnimation;
            windmillSpeed.speed = 0.5f;

            Make("FingerGestures", 0, 0, 0).AddComponent<FingerGestures>();
        }

        /// <summary>
        /// Shorthand for an action with its type and its trigger time in seconds; callers then set
        /// the fields that each type uses.
        /// </summary>
        static AnimalAction Action(AnimalActionType type, float time)
        {
            return new AnimalAction { m_actionType = type, m_triggerTime = time };
        }

        /// <summary>The animal, its path and the main camera's controller that follows it.</summary>
        static AnimalController Animal(string animalName, GameObject mainCamera)
        {
            Spline path = Make(animalName + "Path", 0, 0, 0).AddComponent<Spline>();
            Vector3[] nodes = { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(7, 0, 4), new Vector3(7, 0, 8) };
            // Four nodes on the ground plane (y 0) turn from +x toward +z; Select's index names
            // each child node, CowPathNode0 to CowPathNode3 for the Cow.
            path.nodes = nodes.Select((p, i) => Make(animalName + "PathNode" + i, p.x, p.y, p.z, path.transform).transform).ToArray();

            // On layer 12, so the main camera draws it and the puzzle camera does not.
            GameObject animal = Drawn(animalName, 0, 0, 0, null, AnimalLayer);
            AnimalController controller = animal.AddComponent<AnimalController>();
            SplinePathFollower follower = animal.AddComponent<SplinePathFollower>();
            follower.m_splinePath = path;
            // The follower starts at node 0, the path's origin.
            follower.m_firstNode = path.nodes[0];
            CharacterController body = animal.AddComponent<CharacterController>();
            body.center = new Vector3(0, 1, 0);
            body.size = new Vector3(1.5f, 2, 1.5f);
            Animation animation = animal.AddComponent<Animation>();
            animation.AddClip(new AnimationClip("walk", 1f, true), "walk");
            animation.AddClip(new AnimationClip("wag", 0.5f, true), "wag");
            // Walk and wag loop, but eat plays once; eat is also the pose animation, with a pose
            // time of 0.5.
            animation.AddClip(new AnimationClip("eat", 2f, false), "eat");
            controller.m_poseAnimation = "eat";
            controller.m_poseAnimationTime = 0.5f;
            // These names and lengths (1.2 and 4 seconds) match the Call.ogg and Music.ogg entries
            // that DeviceAssets lists, and the device-file names below add the .ogg extension.
            controller.m_backgroundMusic = new AudioClip(animalName + "Music", 4f);
            controller.m_animalSound = new AudioClip(animalName + "Call", 1.2f);
            controller.m_kindleFireClipNames = new[] { animalName + "Call.ogg" };
            controller.m_kindleFireBackgroundName = animalName + "Music.ogg";

            // Timeline while walking: music and wag start at 0 and wag stops at 0.4. At 0.5 the
            // walk starts 0.25 into its clip and speed becomes 3. The camera moves at 1, the call
            // plays at 1.5 and the music stops at 6.
            AnimalAction walk = Action(AnimalActionType.PlayAnimation, 0.5f);
            walk.m_animationName = "walk";
            walk.m_animationStartTime = 0.25f;
            AnimalAction wag = Action(AnimalActionType.PlayAnimation, 0f);
            wag.m_animationName = "wag";
            AnimalAction stopWag = Action(AnimalActionType.StopAnimation, 0.4f);
            stopWag.m_animationName = "wag";
            AnimalAction speed = Action(AnimalActionType.SetMovementSpeed, 0.5f);
            speed.m_movementSpeed = 3f;
            AnimalAction call = Action(AnimalActionType.PlaySound, 1.5f);
            call.m_soundClip = controller.m_animalSound;
            AnimalAction camera = Action(AnimalActionType.MoveCamera, 1f);
            camera.m_cameraActionDuration = 2f;
            camera.m_cameraZoomDistance = 3f;
            camera.m_cameraHeightDistance = 1f;
            camera.m_cameraOrbitDegrees = 45f;
            // Deliberately out of order, as an inspector list may be: the controller sorts them.
            controller.m_animalActions = new[] { Action(AnimalActionType.StopBackgroundMusic, 6f), walk, speed, call, camera, wag, stopWag, Action(AnimalActionType.PlayBackgroundMusic, 0f) };

            // Run when the path ends: walking stops at 0, eat starts at 0.5, and the call plays
            // once more at 1.
            AnimalAction stopWalk = Action(AnimalActionType.StopAnimation, 0f);
            stopWalk.m_animationName = "walk";
            AnimalAction eat = Action(AnimalActionType.PlayAnimation, 0.5f);
            eat.m_animationName = "eat";
            AnimalAction finalCall = Action(AnimalActionType.PlaySound, 1f);
            finalCall.m_soundClip = controller.m_animalSound;
            controller.m_onPathFinishedActions = new[] { stopWalk, eat, finalCall };

            // The main camera follows the animal, aimed half a unit above its origin.
            CameraController cameraController = mainCamera.AddComponent<CameraController>();
            cameraController.m_targetTransform = animal.transform;
            cameraController.m_lookCenterOffset = new Vector3(0, 0.5f, 0);
            return controller;
        }

        //---------------- scene 4: the purchase test screen ----------------

        static void PurchaseTestScreen()
        {
            // The manager kept from the menu serves the screen; started on its own, the screen gets one.
            GameObject kept = GameObject.FindWithTag("PuzzlePurchaseManager");
            // A tagged object without the component also falls through to building new managers.
            PuzzlePurchaseManager manager = kept != null ? kept.GetComponent<PuzzlePurchaseManager>() : null;
            if (manager == null)
                manager = Managers();
            // The GUI is handed the manager directly instead of finding it itself.
            Make("PurchaseTestGUI", 0, 0, 0).AddComponent<PurchaseTestGUI>().m_purchaseManager = manager;
        }

        //---------------- scene 5: the animal model viewer ----------------

        static void ModelViewer()
        {
            // This camera is not made orthographic and is the only camera in the scene; it stands
            // 5 units back and 1 up from the rabbit.
            GameObject cameraObject = Make("ViewerCamera", 0, 1, -5);
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            GameObject rabbit = Drawn("Rabbit", 0, 0, 0);
            Animation animation = rabbit.AddComponent<Animation>();
            // None of the three rabbit clips loop.
            animation.AddClip(new AnimationClip("walk", 2f, false), "walk");
            animation.AddClip(new AnimationClip("run", 1.5f, false), "run");
            animation.AddClip(new AnimationClip("lookOut", 3f, false), "lookOut");
            rabbit.AddComponent<ChangeAnim_rabbit>();
            Make("GuiText", 0, 0, 0).AddComponent<GuiTextHorse>();
        }
    }
}
