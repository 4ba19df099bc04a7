/*
 * Builds scenes in code. Build maps a level number to the method that creates that scene's
 * objects, and DeviceAssets gives the file table Player installs on the device. The helpers create
 * objects at world positions, add renderers, wire buttons to a script and method name, mark
 * prefabs, and make one-unit-per-pixel orthographic cameras and centred dialogs. Menu builds scene
 * 0: the puzzle list, the purchase and info dialogs (built, wired, then deactivated), the ad and
 * purchase managers, and the UIManager and FingerGestures objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// What the game's scene files would hold: each scene's objects, placed and wired. Art and sound
    /// are blank placeholders: clips with a name and a length, renderers with nothing to draw.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Levels outside 0 to 5 print an error and build nothing, leaving the scene empty.
        /// </summary>
        public static void Build(int level)
        {
            switch (level)
            {
                case 0: Menu(); break;
                case 1: case 2: case 3: PuzzleLevel(level); break;
                case 4: PurchaseTestScreen(); break;
                case 5: ModelViewer(); break;
                default: Engine.Print("Error: no scene " + level); break;
            }
        }

        /// <summary>The app's asset files on the device, with their play lengths.</summary>
        public static Dictionary<string, float> DeviceAssets()
        {
            Dictionary<string, float> assets = new Dictionary<string, float>();
            // Keys are file names ending in .ogg; assignment by index means a repeated name keeps
            // the last length instead of throwing.
            foreach (AudioClip clip in PuzzleClips())
                assets[clip.name + ".ogg"] = clip.length;
            foreach (string animal in Animals)
            {
                // These lengths match the call and music clips that Animal creates for each
                // animal.
                assets[animal + "Call.ogg"] = 1.2f;
                assets[animal + "Music.ogg"] = 4f;
            }
            return assets;
        }

        //---------------- helpers ----------------

        static GameObject Make(string name, float x, float y, float z, Transform parent = null, int layer = 0)
        {
            GameObject go = new GameObject(name);
            go.layer = layer;
            // The parent is set before the position, and the position is in world space, so a
            // child ends at (x, y, z) whatever its parent's position.
            go.transform.parent = parent;
            go.transform.position = new Vector3(x, y, z);
            return go;
        }

        static GameObject Drawn(string name, float x, float y, float z, Transform parent = null, int layer = 0)
        {
            GameObject go = Make(name, x, y, z, parent, layer);
            go.AddComponent<MeshRenderer>();
            return go;
        }

        static T Button<T>(string name, float x, float y, Transform parent, MonoBehaviour script, string method) where T : UIButton
        {
            // Buttons are drawn at z 0.
            T button = Drawn(name, x, y, 0, parent).AddComponent<T>();
            button.scriptWithMethodToInvoke = script;
            button.methodToInvoke = method;
            return button;
        }

        static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            // Marked as a prefab and not placed; the managers keep only its transform.
            Engine.MakePrefab(go);
            return go;
        }

        static Camera OrthographicCamera(string name, float z)
        {
            Camera camera = Make(name, 0, 0, z).AddComponent<Camera>();
            camera.orthographic = true;
            // Half the screen height, so one world unit is one pixel: a 480-high screen gives 240,
            // and at 800 wide the view spans x -400 to 400 around the camera.
            camera.orthographicSize = Screen.height / 2f;
            return camera;
        }

        /// <summary>A dialog placed at the centre of the camera's view.</summary>
        static GameObject Dialog(string name, Camera camera)
        {
            // Dialogs sit at z -1, nearer the menu camera at z -10 than the list at z 0.
            GameObject dialog = Drawn(name, 0, 0, -1);
            PositionGUIByWorldPoint placement = dialog.AddComponent<PositionGUIByWorldPoint>();
            placement.m_offsetAnchor = OffsetAnchor.Center;
            placement.m_camera = camera;
            return dialog;
        }

        /// <summary>The ad and purchase managers with the plugins' manager prefabs.</summary>
        static PuzzlePurchaseManager Managers()
        {
            GameObject adManagerObject = Make("AdManager", 0, 0, 0);
            AdManager adManager = adManagerObject.AddComponent<AdManager>();
            adManagerObject.AddComponent<DisplayMetrics>();
            adManager.m_androidAdManagerPrefab = Prefab("AdMobAndroidManager").transform;

            GameObject purchaseManagerObject = Make("PuzzlePurchaseManager", 0, 0, 0);
            // The tag is how PurchaseTestScreen finds a manager kept from the menu.
            purchaseManagerObject.tag = "PuzzlePurchaseManager";
            PuzzlePurchaseManager purchaseManager = purchaseManagerObject.AddComponent<PuzzlePurchaseManager>();
            purchaseManager.m_adManager = adManager;
            purchaseManager.m_androidEtcManager = Prefab("EtceteraAndroidManager").transform;
            GameObject amazonManager = Prefab("AmazonIAPManager");
            amazonManager.AddComponent<AmazonIAPManager>();
            purchaseManager.m_amazonManagerPrefab = amazonManager.transform;
            return purchaseManager;
        }

        //---------------- scene 0: the menu ----------------

        static void Menu()
        {
            Camera camera = OrthographicCamera("MenuCamera", -10);
            camera.gameObject.tag = "MainCamera";

            GameObject puzzleList = Make("PuzzleList", 0, -20, 0);
            UIScrollList scrollList = puzzleList.AddComponent<UIScrollList>();
            // Near the top-right corner: at 800 by 480 it sits at (340, 190).
            GameObject infoButton = Drawn("InfoButton", Screen.width / 2f - 60, Screen.height / 2f - 50, 0);

            // The purchase dialog is built before the list items because each item holds a
            // reference to it.
            GameObject purchaseDialogObject = Dialog("PurchaseDialog", camera);
            PurchaseDialog purchaseDialog = purchaseDialogObject.AddComponent<PurchaseDialog>();
            purchaseDialog.m_puzzleList = puzzleList;
            purchaseDialog.m_infoButton = infoButton;
            purchaseDialog.m_descriptionText = Make("DescriptionText", 0, 60, -2, purchaseDialogObject.transform).AddComponent<SpriteText>();
            purchaseDialog.m_restoreText = Make("RestoreText", 0, -100, -2, purchaseDialogObject.transform).AddComponent<SpriteText>();
            Button<UIButton>("Purchase", -120, -20, purchaseDialogObject.transform, purchaseDialog, "PurchaseButtonClicked");
            Button<UIButton>("Cancel", 120, -20, purchaseDialogObject.transform, purchaseDialog, "CancelButtonClicked");
            UIButton restore = Button<UIButton>("Restore", 0, -150, purchaseDialogObject.transform, purchaseDialog, "RestoreButtonClicked");
            // The restore button gets a component flagged to disable it on the GooglePlay channel.
            restore.gameObject.AddComponent<DisableByGooglePlay>().m_disableOnGooglePlay = true;
            // Deactivated only after its children exist, so they start hidden with it and tap
            // skips them until the dialog is shown.
            purchaseDialogObject.SetActiveRecursively(false);

            string[] titles = { "Puzzle1", "Puzzle2", "Puzzle3" };
            GameObject[] items = new GameObject[titles.Length];
            for (int i = 0; i < titles.Length; i++)
            {
                // Items sit at x -250, 0 and 250 for i = 0 to 2; the level index is i + 1, and
                // every item but the first is premium.
                PuzzleListItem item = Drawn(titles[i], (i - 1) * 250, -20, 0, puzzleList.transform).AddComponent<PuzzleListItem>();
                item.m_levelIndex = i + 1;
                item.m_isPremiumLevel = i > 0;
                item.m_purchaseDialog = purchaseDialog;
                UIListItem listItem = item.gameObject.AddComponent<UIListItem>();
                listItem.SetSize(200, 150);
                listItem.scriptWithMethodToInvoke = item;
                // Tapping an item calls OnTap on its PuzzleListItem.
                listItem.methodToInvoke = "OnTap";
                items[i] = item.gameObject;
            }
            scrollList.sceneItems = items;

            GameObject updater = Make("PuzzleListUpdater", 0, 0, 0);
            updater.tag = "PuzzleListUpdater";
            updater.AddComponent<PuzzleListUpdater>().m_puzzleList = scrollList;

            GameObject infoDialogObject = Dialog("InfoDialog", camera);
            InfoDialog infoDialog = infoDialogObject.AddComponent<InfoDialog>();
            infoDialog.m_puzzleList = puzzleList;
            infoDialog.m_infoButton = infoButton;
            Button<UIButton>("Cars", -200, 0, infoDialogObject.transform, infoDialog, "CarsButtonClicked");
            Button<UIButton>("Fish", 0, 0, infoDialogObject.transform, infoDialog, "FishButtonClicked");
            Button<UIButton>("People", 200, 0, infoDialogObject.transform, infoDialog, "PeopleButtonClicked");
            Button<UIButton>("Close", 0, -150, infoDialogObject.transform, infoDialog, "CloseButtonClicked");
            infoDialogObject.SetActiveRecursively(false);
            // The info button's UIButton is added only here because its target, the info dialog,
            // must exist first.
            UIButton info = infoButton.AddComponent<UIButton>();
            info.scriptWithMethodToInvoke = infoDialog;
            info.methodToInvoke = "InfoButtonClicked";

            // The return value is unused here; the tagged manager object is what
            // PurchaseTestScreen looks for.
            Managers();

            GameObject uiManager = Make("UIManager", 0, 0, 0);
            uiManager.AddComponent<UIManager>();
            uiManager.AddComponent<DPIScaleUIManager>();

            Make("FingerGestures", 0, 0, 0).AddComponent<FingerGestures>();
        }
    }
}
