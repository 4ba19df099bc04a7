/*
 * Exercises in-app purchasing end to end, from the menu and from the test screen at level 4, on
 * both Google Play and the Amazon store. Store behaviour is set through the GoogleIAB and
 * AmazonIAP test switches (whether purchases succeed, what is owned, whether the store answers,
 * whether requests fail), and outcomes are read from printed dialogs and alerts, from
 * DataStorage's saved unlock and from PuzzlePurchaseManager's dialog block. Several tests repeat a
 * flow to show the purchase dialog can be opened again after a failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PurchaseTests
    {
        /// <summary>
        /// Product id of the unlock-all purchase, as it appears in the store dialog lines and in
        /// owned-product lists.
        /// </summary>
        const string Unlock = "com.sampleco.atp.animals.products.unlockallpuzzles";
        /// <summary>
        /// Tap a locked puzzle, let the dialog appear, tap Purchase, then give the store a second
        /// to answer: 1.3 s in all.
        /// </summary>
        static readonly string[] BuyFromTheDialog = { "tap Puzzle2", "wait 0.3", "tap Purchase", "wait 1" };

        static PuzzlePurchaseManager Manager
        {
            // Looked up by tag on each use, so it finds whichever manager is alive at that moment.
            get { return GameObject.FindWithTag("PuzzlePurchaseManager").GetComponent<PuzzlePurchaseManager>(); }
        }

        /// <summary>Presses the test screen's button, found by its label where `look` shows it.</summary>
        static string Press(Session game, string label)
        {
            // Finds a line such as GUI button "X" at x 100..300, y 40..80 and presses its centre,
            // here (200, 60), then waits 0.1 s so the button's output is in the returned text.
            Match m = Regex.Match(game.Look(), "GUI button \"" + Regex.Escape(label) + @""" at x (\d+)\.\.(\d+), y (\d+)\.\.(\d+)");
            // Fails with the label as the message when the button is not on screen.
            Assert.True(m.Success, label);
            float x = (float.Parse(m.Groups[1].Value) + float.Parse(m.Groups[2].Value)) / 2, y = (float.Parse(m.Groups[3].Value) + float.Parse(m.Groups[4].Value)) / 2;
            return game.Do(string.Format("down {0} {1}", x, y), "up", "wait 0.1");
        }

        [Fact]
        public void UnpaidPurchaseUnlocksNothingAndFreesTheDialog()
        {
            using (Session game = Session.Menu())
            {
                // An unpaid purchase leaves Puzzle2 dimmed and the save locked, and a second
                // attempt reaches the store dialog again.
                Assert.Contains("Google Play purchase dialog: " + Unlock + " (not paid)", game.Do(BuyFromTheDialog));
                Assert.Contains("Puzzle2 at (400, 220) drawn, alpha 0.5", game.Look());
                Assert.False(DataStorage.AreAllPuzzlesUnlocked());
                Assert.Contains("Google Play purchase dialog", game.Do(BuyFromTheDialog));
            }
        }

        [Fact]
        public void PaidPurchaseUnlocksEveryPuzzleForGood()
        {
            using (Session game = Session.Menu())
            {
                // With payments succeeding, the Purchase tap for Puzzle3 opens no second store
                // dialog, the banner is removed, and after a restart the list stays undimmed with
                // no banner.
                GoogleIAB.testPurchasesSucceed = true;
                string bought = game.Do("tap Puzzle2", "wait 0.3", "tap Purchase", "tap Puzzle3", "wait 0.3", "tap Purchase", "wait 1");
                Assert.Single(Regex.Matches(bought, "purchase dialog"));
                Assert.Contains("Banner removed", bought);
                string look = game.Look();
                Assert.DoesNotContain("alpha", look);
                Assert.DoesNotContain("Banner", look);
                game.Start();
                Assert.DoesNotContain("alpha", game.Look());
                Assert.DoesNotContain("Banner", game.Look());
            }
        }

        [Fact]
        public void StoreThatCannotSellSaysWhyAndFreesTheDialog()
        {
            // A save folder inside a temporary file's path cannot be created, so the store reports
            // it can't write data; the repeat shows the dialog is free again, and the file is
            // deleted once the session ends.
            string file = Path.GetTempFileName();
            Session unwritable = new Session();
            unwritable.Options.SaveFolder = Path.Combine(file, "save");
            using (unwritable.Start())
            {
                Assert.Contains("Alert: Store unavailable | Sorry, but we can't seem to write data", unwritable.Do(BuyFromTheDialog));
                Assert.Contains("Alert: Store unavailable", unwritable.Do(BuyFromTheDialog));
            }
            File.Delete(file);
            // With billing unsupported the alert gives that reason.
            using (Session game = Session.Menu(setUp: () => GoogleIAB.testBillingSupported = false))
                Assert.Contains("Alert: Store unavailable | In-app purchases are not currently enabled on your device.", game.Do(BuyFromTheDialog));
            using (Session game = Session.Menu(setUp: () => GoogleIAB.testStoreAnswers = false))
            {
                // If the store never answers the support check, no alert comes by 9.8 s; it
                // arrives by 10.8 s and purchase dialogs are allowed again.
                Assert.DoesNotContain("Alert", game.Do(BuyFromTheDialog.Concat(new[] { "wait 8.5" }).ToArray()));
                Assert.Contains("Alert: Store unavailable | Unable to determine whether in-app purchases are supported", game.Do("wait 1"));
                Assert.True(Manager.GetPurchaseDialogAllowed());
            }
            using (Session game = Session.Menu())
            {
                // The first look runs while the store still answers; once it stops, loading the
                // product list gives its own alert within 11.3 s and the dialog is freed.
                game.Look();
                GoogleIAB.testStoreAnswers = false;
                Assert.Contains("Alert: Store unavailable | Unable to load items available for purchase.", game.Do(BuyFromTheDialog.Concat(new[] { "wait 10" }).ToArray()));
                Assert.True(Manager.GetPurchaseDialogAllowed());
            }
        }

        [Fact]
        public void AmazonAsksForTheProductListAtLaunchAndPurchasesWaitForIt()
        {
            using (Session game = Session.Menu(AndroidDistributionChannel.AmazonAppStore))
            {
                // On Amazon the product list is back 0.1 s after launch, and a purchase then goes
                // to the Amazon dialog.
                game.Do("wait 0.1");
                Assert.True(Manager.GetProductListReturned());
                Assert.Contains("Amazon purchase dialog: " + Unlock + " (not paid)", game.Do(BuyFromTheDialog));
            }
            using (Session game = Session.Menu(AndroidDistributionChannel.AmazonAppStore, () => AmazonIAP.testStoreAnswers = false))
            {
                // With no answers the first attempt raises no alert but leaves the dialog blocked;
                // a new attempt after 10.3 s in all reports the failed product load by 21.6 s.
                Assert.DoesNotContain("Alert", game.Do(BuyFromTheDialog));
                Assert.False(Manager.GetPurchaseDialogAllowed());
                Assert.Contains("Unable to load items available for purchase", game.Do("wait 9", "tap Puzzle2", "wait 0.3", "tap Purchase", "wait 11"));
            }
        }

        [Fact]
        public void RestoreGrantsOnlyWhatIsOwned()
        {
            using (Session game = Session.Menu(AndroidDistributionChannel.AmazonAppStore))
            {
                // Restoring with nothing owned still reports success yet unlocks nothing; once the
                // unlock is owned a restore saves it and undims the list, and failing requests
                // give the error alert instead.
                Assert.Contains("Alert: Success | Previous purchases have been unlocked!", game.Do("tap Puzzle2", "wait 0.3", "tap Restore", "wait 0.1"));
                Assert.False(DataStorage.AreAllPuzzlesUnlocked());
                AmazonIAP.testOwnedProducts = new[] { Unlock };
                game.Do("tap Puzzle2", "wait 0.3", "tap Restore", "wait 0.1");
                Assert.True(DataStorage.AreAllPuzzlesUnlocked());
                Assert.DoesNotContain("alpha", game.Look());
            }
            using (Session game = Session.Menu(AndroidDistributionChannel.AmazonAppStore, () => AmazonIAP.testRequestsFail = true))
                Assert.Contains("Alert: Error | Unable to restore previous purchases.", game.Do("tap Puzzle2", "wait 0.3", "tap Restore", "wait 0.1"));
        }

        [Fact]
        public void TestScreenButtonsDoWhatTheirLabelsSay()
        {
            using (Session game = Session.Menu())
            {
                // Level 4 is the test screen whose GUI buttons Press finds.
                game.Do("load 4");
                Assert.Contains("Log: PurchasingSupported = True", Press(game, "Get Can Make Payments"));
                // Purchasing before Request Product List, or buying a product missing from that
                // list, is refused with a message.
                Assert.Contains("products can't be purchased before RequestProductList completes", Press(game, "Purchase UnlockAllPuzzles"));
                Press(game, "Request Product List");
                Assert.Contains("Google Play purchase dialog: " + Unlock + " (not paid)", Press(game, "Purchase UnlockAllPuzzles"));
                Assert.Contains("only products retrieved through RequestProductList may be purchased", Press(game, "Purchase ConsumableTestItem"));
                Assert.Contains("Alert: Success", Press(game, "Restore Completed Transactions"));
                Assert.Contains("Log: AreAllPuzzlesUnlocked: False", Press(game, "AreAllPuzzlesUnlocked"));
            }
        }

        [Fact]
        public void TestScreenPurchaseAndRestoreUnlockOnBothStores()
        {
            foreach (AndroidDistributionChannel store in new[] { AndroidDistributionChannel.GooglePlay, AndroidDistributionChannel.AmazonAppStore })
            {
                using (Session game = Session.Menu(store))
                {
                    game.Do("load 4");
                    // Restoring while the unlock is owned sets the saved unlock on either store,
                    // and so does a successful purchase made after the product list arrives.
                    GoogleIAB.testOwnedProducts = AmazonIAP.testOwnedProducts = new[] { Unlock };
                    Press(game, "Restore Completed Transactions");
                    Assert.Contains("AreAllPuzzlesUnlocked: True", Press(game, "AreAllPuzzlesUnlocked"));
                }
                using (Session game = Session.Menu(store))
                {
                    game.Do("load 4");
                    GoogleIAB.testPurchasesSucceed = AmazonIAP.testPurchasesSucceed = true;
                    Press(game, "Request Product List");
                    Press(game, "Purchase UnlockAllPuzzles");
                    Assert.Contains("AreAllPuzzlesUnlocked: True", Press(game, "AreAllPuzzlesUnlocked"));
                }
            }
        }

        [Fact]
        public void OwnedUnlockFoundByAProductQueryIsGranted()
        {
            using (Session game = Session.Menu())
            {
                // Owning the unlock is enough: the purchase flow grants it without
                // testPurchasesSucceed being set.
                GoogleIAB.testOwnedProducts = new[] { Unlock };
                game.Do(BuyFromTheDialog);
                Assert.True(DataStorage.AreAllPuzzlesUnlocked());
            }
        }

        [Fact]
        public void PurchaseDialogBlockWearsOffAndKeepsTheLongerOne()
        {
            using (Session game = Session.Menu())
            {
                // Blocking for 10 s and then for 2 s keeps the 10 s block: still blocked at 5 s,
                // allowed again at 10.1 s.
                Manager.SetPurchaseDialogAllowed(false, 10);
                Manager.SetPurchaseDialogAllowed(false, 2);
                game.Do("wait 5");
                Assert.False(Manager.GetPurchaseDialogAllowed());
                game.Do("wait 5.1");
                Assert.True(Manager.GetPurchaseDialogAllowed());
            }
        }

        [Fact]
        public void SavedUnlockIsReadOnlyFromTheFirstEntry()
        {
            using (Session game = Session.Menu())
            {
                Assert.False(DataStorage.AreAllPuzzlesUnlocked());
                // Writing this two-entry file directly leaves the check false; only
                // SetAllPuzzlesUnlocked changes it, in both directions.
                DataStorage.WriteStringArrayFile("animatedToddlerPuzzles.fcx", new[] { "abc", "jFy681" });
                Assert.False(DataStorage.AreAllPuzzlesUnlocked());
                DataStorage.SetAllPuzzlesUnlocked(true);
                Assert.True(DataStorage.AreAllPuzzlesUnlocked());
                DataStorage.SetAllPuzzlesUnlocked(false);
                Assert.False(DataStorage.AreAllPuzzlesUnlocked());
                // CanWriteFiles succeeds without leaving its writeCheck.txt behind in the save
                // folder.
                Assert.True(DataStorage.CanWriteFiles());
                Assert.False(File.Exists(Path.Combine(game.Options.SaveFolder, "writeCheck.txt")));
            }
        }
    }
}
