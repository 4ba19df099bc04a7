/*
 * Checks the main menu: which puzzles show as locked, the purchase and info dialogs that replace
 * the list, store links and the restore button for each distribution channel, the drag threshold,
 * the ad banner's size and lifetime, and the delayed review prompt. Results are read from the text
 * that look and the other commands return, and some tests build a Session by hand to set screen
 * size, density or the saved unlock before Start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void ListDimsLockedPuzzlesAndOpensTheLevelOrThePurchaseDialog()
        {
            using (Session game = Session.Menu())
            {
                string look = game.Look();
                // Only Puzzle1 is drawn without alpha; the two locked puzzles are drawn at half
                // alpha.
                Assert.Contains("Puzzle1 at (150, 220) drawn, size 200x150", look);
                Assert.Contains("Puzzle2 at (400, 220) drawn, alpha 0.5", look);
                Assert.Contains("Puzzle3 at (650, 220) drawn, alpha 0.5", look);
                game.Do("tap Puzzle2");
                // Tapping the locked Puzzle2 must leave its list item 150 wide.
                Assert.Equal(150f, Session.Find<UIListItem>("Puzzle2").width);
                // After 0.3 s the purchase dialog from that tap is up, the list and info button
                // are gone, and the Puzzle1 tap made meanwhile has loaded no level.
                string dialog = game.Do("tap Puzzle1", "wait 0.3", "look");
                Assert.Contains("text \"Unlock all puzzles and / remove advertisements?\"", dialog);
                Assert.Contains("text \"Already purchased? / Restore your access!\"", dialog);
                Assert.DoesNotContain("Puzzle1 at", dialog);
                Assert.DoesNotContain("InfoButton at", dialog);
                Assert.DoesNotContain("Level 1", dialog);
                // Cancel removes the dialog and brings the list back, after which the unlocked
                // Puzzle1 loads level 1 within 0.3 s.
                string closed = game.Do("tap Cancel", "look");
                Assert.DoesNotContain("PurchaseDialog", closed);
                Assert.Contains("Puzzle1 at", closed);
                Assert.Contains("InfoButton at", closed);
                Assert.Contains("Level 1 loaded", game.Do("tap Puzzle1", "wait 0.3"));
            }
        }

        [Fact]
        public void ListIsSetAgainFromTheSavedUnlockWhenTheAppRegainsFocus()
        {
            using (Session game = Session.Menu())
            {
                // The first look lays the list out while the save still says locked; the unlock
                // written after it shows only when focus comes back, not when it is lost.
                game.Look();
                DataStorage.SetAllPuzzlesUnlocked(true);
                Assert.Contains("alpha 0.5", game.Do("focus false", "look"));
                Assert.DoesNotContain("alpha", game.Do("focus true", "look"));
            }
        }

        [Fact]
        public void InfoDialogOpensTheStorePagesOfTheBuild()
        {
            using (Session game = Session.Menu())
            {
                string open = game.Do("tap InfoButton", "look");
                Assert.Contains("InfoDialog at (400, 240) drawn", open);
                Assert.Contains("Tappable: Cars, Fish, People, Close", open);
                Assert.DoesNotContain("Puzzle1 at", open);
                // Each store button prints an Open URL line for its own app, and Close brings back
                // the list's four tappables; on the Amazon channel the same button opens an Amazon
                // app-store link instead.
                string links = game.Do("tap Cars", "tap Fish", "tap People");
                Assert.Contains("Open URL: market://details?id=com.example.atp.cars", links);
                Assert.Contains("Open URL: market://details?id=com.example.atp.fish", links);
                Assert.Contains("Open URL: market://details?id=com.example.atp.people", links);
                Assert.Contains("Tappable: InfoButton, Puzzle1, Puzzle2, Puzzle3", game.Do("tap Close", "look"));
            }
            using (Session game = Session.Menu(AndroidDistributionChannel.AmazonAppStore))
                Assert.Contains("Open URL: amzn://apps/android?p=com.example.atp.fish", game.Do("tap InfoButton", "tap Fish"));
        }

        [Fact]
        public void RestoreButtonIsHiddenOnGooglePlayEveryTimeTheDialogOpens()
        {
            using (Session game = Session.Menu())
            {
                // On Google Play the Restore button stays hidden both in the first dialog and in
                // one reopened after Cancel; on Amazon it is the dialog's third tappable.
                Assert.DoesNotContain("Restore at", game.Do("tap Puzzle2", "wait 0.3", "look"));
                Assert.DoesNotContain("Restore at", game.Do("tap Cancel", "tap Puzzle3", "wait 0.3", "look"));
            }
            using (Session game = Session.Menu(AndroidDistributionChannel.AmazonAppStore))
                Assert.Contains("Tappable: Purchase, Cancel, Restore", game.Do("tap Puzzle2", "wait 0.3", "look"));
        }

        [Fact]
        public void DragThresholdIsScaledByScreenDensity()
        {
            using (Session game = Session.Menu())
            {
                game.Do("look");
                // 12 px here against 8 px at 160 dpi below shows the threshold moving with screen
                // density.
                Assert.Equal(12f, Session.Find<UIManager>("UIManager").dragThreshold, 3);
            }
            Session low = new Session();
            low.Options.Dpi = 160;
            using (low.Start())
            {
                low.Do("look");
                Assert.Equal(8f, Session.Find<UIManager>("UIManager").dragThreshold, 3);
            }
        }

        /// <summary>
        /// Starts a session with the given screen size and density, looks twice and returns the
        /// line of the second look that mentions Banner.
        /// </summary>
        static string Banner(int width, int height, float dpi)
        {
            Session game = new Session();
            game.Options.Width = width;
            game.Options.Height = height;
            game.Options.Dpi = dpi;
            using (game.Start())
            {
                game.Look();
                return Session.Line(game.Look(), "Banner");
            }
        }

        [Fact]
        public void BannerSizeFollowsTheScreen()
        {
            // At 160 dpi the shorter sides are 600 and 800 units, which get 468x60 and 728x90; 480
            // px at 240 dpi and 800 px at 320 dpi come to only 320 and 400 units and both get
            // 320x50.
            Assert.Equal("Banner 320x50 at TopCenter", Banner(800, 480, 240));
            Assert.Equal("Banner 468x60 at TopCenter", Banner(600, 1024, 160));
            Assert.Equal("Banner 728x90 at TopCenter", Banner(1280, 800, 160));
            Assert.Equal("Banner 320x50 at TopCenter", Banner(1280, 800, 320));
        }

        [Fact]
        public void BannerShowsOnlyInTheMenuAndManagersStayOne()
        {
            using (Session game = Session.Menu())
            {
                // Loading level 1 removes the banner and going back to level 0 shows it again, and
                // after the round trip exactly one AdManager and one PuzzlePurchaseManager are
                // alive.
                Assert.Contains("Banner removed", game.Do("look", "load 1"));
                Assert.DoesNotContain("Banner", game.Look());
                Assert.Contains("Banner shown: 320x50 at TopCenter", game.Do("load 0"));
                Assert.Single(Engine.LiveObjects(), o => o.GetComponent<AdManager>() != null);
                Assert.Single(Engine.LiveObjects(), o => o.GetComponent<PuzzlePurchaseManager>() != null);
            }
            using (Session game = new Session())
            {
                // The second Start runs with the unlock already saved, and then no banner appears
                // in the menu or after a level round trip.
                game.Start();
                DataStorage.SetAllPuzzlesUnlocked(true);
                game.Start();
                Assert.DoesNotContain("Banner", game.Do("look", "load 1", "load 0", "look"));
            }
        }

        [Fact]
        public void ReviewIsAskedHalfASecondAfterLaunch()
        {
            using (Session game = Session.Menu())
            {
                // Nothing by 0.4 s, the prompt by 0.6 s.
                Assert.DoesNotContain("Review prompt", game.Do("wait 0.4"));
                Assert.Contains("Review prompt: Please rate us! | Thanks for using Animated Toddler Puzzles!", game.Do("wait 0.2"));
            }
        }
    }
}
