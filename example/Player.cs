/*
 * Runs the game from text commands. Start sets the engine, screen, device, store, save folder and
 * asset table from Options, then loads scene 0; Run turns each command line into touches, keys,
 * waits, focus or pause events, scene loads or a Look report. Input commands advance one engine
 * frame so the game reacts before the next line arrives. Look walks the active objects, using the
 * camera that draws each one to print its screen position and render state, then lists tappable
 * controls and the last frame's immediate-mode GUI.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Defaults describe an 800 by 480 screen at 240 dpi: DisplayMetrics gives a DpiScale of 160 /
    /// 240 ≈ 0.67 and a shorter side of 480 × 0.67 = 320, under 600, so the device is not a tablet.
    /// </summary>
    public class Options
    {
        public int Width = 800;
        public int Height = 480;
        public float Dpi = 240f;
        public string Device = "Generic Android";
        public AndroidDistributionChannel Store = AndroidDistributionChannel.GooglePlay;
        public string SaveFolder = "save";
    }

    /// <summary>Unity's part: starts the game on a device, then hands on the player's commands.</summary>
    public static class Player
    {
        /// <summary>Starts the game; a test may change what the device's services answer before the first scene.</summary>
        public static void Start(Options options, TextWriter output, Action beforeFirstScene = null)
        {
            // Set first, so every later print, including those from building scene 0, goes to this
            // writer.
            Engine.Out = output;
            Engine.Restart(typeof(GameControl).Assembly);
            Screen.Set(options.Width, options.Height, options.Dpi);
            SystemInfo.deviceModel = options.Device;
            BuildSettings.ANDROID_DISTRIBUTION_CHANNEL = options.Store;
            EasySave.folder = options.SaveFolder;
            // The device asset table is in place before any scene loads.
            AndroidDevice.Device.assets = Scenes.DeviceAssets();
            // Set before the hook and the first load, so scene 0 is built by Scenes.Build.
            Engine.SceneBuilder = Scenes.Build;
            // The hook runs after every device setting and before scene 0 is built, so a change it
            // makes, such as the AmazonIAP test fields, is already in effect when the menu starts.
            if (beforeFirstScene != null)
                beforeFirstScene();
            Engine.LoadLevel(0);
        }

        /// <summary>Runs one command; false when the game should quit.</summary>
        public static bool Run(string line)
        {
            // A null separator splits on any whitespace and empty entries are dropped, so "  tap
            // Purchase " gives ["tap", "Purchase"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines are ignored without an echo and keep the loop running.
            if (words.Length == 0)
                return true;
            Engine.Print("> " + line.Trim());
            // The words after the command are rejoined with single spaces, so a name may contain
            // spaces and runs of spaces collapse to one.
            string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
            switch (words[0])
            {
                case "down":
                    // Expects X and Y as the next two words, read by Number.
                    Input.Press(Number(words[1]), Number(words[2]));
                    // Each input command is followed by one frame so the game handles it before
                    // the next command.
                    Engine.Frame();
                    break;
                case "move":
                    Input.MoveTo(Number(words[1]), Number(words[2]));
                    Engine.Frame();
                    break;
                case "up":
                    Input.Release();
                    Engine.Frame();
                    break;
                case "tap":
                    Tap(arg);
                    Engine.Frame();
                    break;
                case "key":
                    // Key names are matched to KeyCode ignoring case, so "escape" and "Escape"
                    // both work.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    Engine.Frame();
                    break;
                case "wait":
                    // Waits the given seconds with no extra frame afterwards.
                    Engine.Wait(Number(arg));
                    break;
                case "focus":
                    // Broadcast to the scene's objects; bool.Parse accepts true or false in any
                    // letter case.
                    Engine.Broadcast("OnApplicationFocus", bool.Parse(arg));
                    Engine.Frame();
                    break;
                case "pause":
                    Engine.Broadcast("OnApplicationPause", bool.Parse(arg));
                    Engine.Frame();
                    break;
                case "load":
                    Application.LoadLevel(int.Parse(arg));
                    Engine.Frame();
                    break;
                case "look":
                    // Frames before printing, so the report shows the effects of the preceding
                    // commands.
                    Engine.Frame();
                    Look();
                    break;
                case "quit":
                    // The only command that ends the loop in Main.
                    return false;
                default:
                    Engine.Print("Unknown command: " + words[0] + " (down X Y, move X Y, up, tap NAME, key NAME, wait SECONDS, focus true|false, pause true|false, load N, look, quit)");
                    break;
            }
            return true;
        }

        /// <summary>
        /// Invariant culture, so "1.5" parses with a dot whatever the machine's locale.
        /// </summary>
        static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

        /// <summary>Calls the method the control is wired to, as EZ GUI does when it is tapped.</summary>
        static void Tap(string name)
        {
            // Takes the first active object with exactly that name that has a UIButton, so buttons
            // inside a deactivated dialog cannot be tapped until it is shown.
            UIButton control = Engine.LiveObjects().Where(go => go.active && go.name == name)
                .Select(go => go.GetComponent<UIButton>()).FirstOrDefault(b => b != null);
            if (control == null)
            {
                Engine.Print("No control to tap: " + name);
                return;
            }
            // Invokes the wired method by name on the wired script.
            Engine.Send(control.scriptWithMethodToInvoke, control.methodToInvoke);
        }

        static Camera DrawingCamera(GameObject go)
        {
            // Picks, among active enabled cameras whose mask has the object's layer bit, the one
            // of highest depth. A piece on layer 8 matches only the puzzle camera (mask 1792); on
            // a tie the stable sort keeps the first camera in LiveObjects order.
            return Engine.LiveObjects().Where(o => o.active).Select(o => o.GetComponent<Camera>())
                .Where(c => c != null && c.enabled && (c.cullingMask & (1 << go.layer)) != 0)
                .OrderByDescending(c => c.depth).FirstOrDefault();
        }

        /// <summary>Prints what a player sees: the level, the screen, the cameras, what they show, the controls and the GUI.</summary>
        public static void Look()
        {
            // One header line: the level, the screen size and orientation, then each autorotation
            // flag that is on.
            Engine.Print("Level " + Application.loadedLevel + string.Format(CultureInfo.InvariantCulture, ", screen {0}x{1}, {2}", Screen.width, Screen.height, Screen.orientation)
                + (Screen.autorotateToLandscapeLeft ? ", rotates to landscape left" : "") + (Screen.autorotateToLandscapeRight ? ", rotates to landscape right" : "")
                + (Screen.autorotateToPortrait ? ", rotates to portrait" : "") + (Screen.autorotateToPortraitUpsideDown ? ", rotates to portrait upside down" : ""));
            if (AdMobAndroid.banner != null)
                Engine.Print("Banner " + AdMobAndroid.banner);
            // Only enabled cameras are listed, with their pixel rectangles rounded to whole
            // pixels.
            foreach (GameObject go in Engine.LiveObjects().Where(o => o.active))
            {
                Camera camera = go.GetComponent<Camera>();
                if (camera != null && camera.enabled)
                    Engine.Print(string.Format(CultureInfo.InvariantCulture, "Camera {0}: {1}, draws x {2:0}..{3:0}, y {4:0}..{5:0}", go.name,
                        camera.orthographic ? "orthographic" : "perspective", camera.pixelRect.x, camera.pixelRect.xMax, camera.pixelRect.y, camera.pixelRect.yMax));
            }
            foreach (GameObject go in Engine.LiveObjects().Where(o => o.active))
            {
                Renderer renderer = go.GetComponent<Renderer>();
                SpriteText text = go.GetComponent<SpriteText>();
                // Objects with neither a renderer nor sprite text are skipped, so holders and
                // manager objects print nothing.
                if (renderer == null && text == null)
                    continue;
                StringBuilder line = new StringBuilder(go.name);
                Camera camera = DrawingCamera(go);
                if (camera != null)
                {
                    Vector3 p = camera.WorldToScreenPoint(go.transform.position);
                    line.AppendFormat(CultureInfo.InvariantCulture, " at ({0:0}, {1:0})", p.x, p.y);
                    // Off screen when the point falls outside the camera's pixel rectangle or, for
                    // a perspective camera, lies behind it (z ≤ 0).
                    if (!camera.pixelRect.Contains(p) || (!camera.orthographic && p.z <= 0f))
                        line.Append(" off screen");
                }
                if (renderer != null)
                {
                    line.Append(renderer.enabled ? " drawn" : " hidden");
                    // Alpha is printed only when it is not 1, and the texture offset only when it
                    // is not zero, and then only its x.
                    if (renderer.material.color.a != 1f)
                        line.AppendFormat(CultureInfo.InvariantCulture, ", alpha {0:0.##}", renderer.material.color.a);
                    if (renderer.material.mainTextureOffset != Vector2.zero)
                        line.AppendFormat(CultureInfo.InvariantCulture, ", texture offset {0:0.###}", renderer.material.mainTextureOffset.x);
                }
                tk2dSprite sprite = go.GetComponent<tk2dSprite>();
                if (sprite != null)
                    line.AppendFormat(CultureInfo.InvariantCulture, ", scale {0:0.##}", sprite.scale.x);
                UIListItem item = go.GetComponent<UIListItem>();
                if (item != null)
                    line.AppendFormat(CultureInfo.InvariantCulture, ", size {0:0}x{1:0}", item.width, item.height);
                if (text != null)
                    line.Append(", text \"" + text.Text.Replace("\n", " / ") + "\"");
                Animation animation = go.GetComponent<Animation>();
                if (animation != null)
                    foreach (AnimationState state in animation)
                        line.AppendFormat(CultureInfo.InvariantCulture, ", {0} {1} speed {2:0.##}", state.name, state.enabled ? "playing" : "stopped", state.speed);
                Engine.Print(line.ToString());
            }
            // Names of active objects with a UIButton, which are the names tap accepts.
            string[] controls = Engine.LiveObjects().Where(o => o.active && o.GetComponent<UIButton>() != null).Select(o => o.name).ToArray();
            if (controls.Length > 0)
                Engine.Print("Tappable: " + string.Join(", ", controls));
            // GUI rectangles count y from the top, so they are flipped to count from the bottom
            // like the camera lines: at height 480, a rect from y 10 to 40 prints as y 440..470.
            foreach (GUI.Drawn drawn in GUI.lastFrame)
                Engine.Print(string.Format(CultureInfo.InvariantCulture, "GUI {0} \"{1}\" at x {2:0}..{3:0}, y {4:0}..{5:0}", drawn.button ? "button" : "label", drawn.text,
                    drawn.rect.x, drawn.rect.xMax, Screen.height - drawn.rect.yMax, Screen.height - drawn.rect.y));
        }
    }
}
