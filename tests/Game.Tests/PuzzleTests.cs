/*
 * Plays level 1 on the default device and checks what the player sees and hears while solving the
 * cow puzzle and using the back arrow. Each test drives a Session with touch commands (down, move,
 * up, wait) and reads back the positions, visibility and scale that Look prints, plus the sounds
 * and bursts of each step. Session helpers such as Drag, Place and FinishPuzzle wrap common
 * gestures, and a few tests call GameControl directly to fake a second finger or to change a
 * sprite.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PuzzleTests
    {
        /// <summary>
        /// Starts on the default device, where sounds print as "Sound:", and loads level 1; the
        /// caller disposes the Session.
        /// </summary>
        static Session Level1()
        {
            Session game = new Session().Start();
            game.Do("load 1");
            return game;
        }

        [Fact]
        public void LevelOpensWithPiecesStackedInTheStripAndThePictureRightOfIt()
        {
            using (Session game = Level1())
            {
                string look = game.Look();
                // All three pieces sit at x 50, and their heights are sorted first, since which
                // piece lands in which place isn't fixed.
                float[] heights = Enumerable.Range(1, 3).Select(i => Session.Pos(look, "CowPiece" + i)).Select(p => { Assert.Equal(50, p.x); return p.y; }).OrderBy(y => y).ToArray();
                Assert.Equal(new float[] { 140, 280, 420 }, heights);
                Assert.Contains("PuzzleBackground at (500, 240)", look);
                Assert.Contains("CowSlot1 at (400, 300)", look);
                Assert.Contains("Camera MainCamera: perspective, draws x 200..800", look);
                Assert.Contains("BackArrow at (150, 440) drawn", look);
            }
        }

        [Fact]
        public void PieceDroppedOnItsSlotSnapsInAndStaysThere()
        {
            using (Session game = Level1())
            {
                Vector2 start = Session.Pos(game.Look(), "CowPiece1");
                // Pressing on a piece plays Bloop; while held the piece is drawn at scale 1
                // (resting pieces use 0.5) and the back arrow is hidden.
                Assert.Contains("Sound: Bloop", game.Do(string.Format("down {0} {1}", start.x, start.y), "move 300 200"));
                string held = game.Look();
                Assert.Contains("CowPiece1 at (300, 200) drawn, scale 1", held);
                Assert.Contains("BackArrow at (150, 440) hidden", held);
                // (410, 290) lies 10 px from slot 1 at (400, 300) on each axis, inside the
                // tolerance, so the piece snaps and a Sparkle burst plays.
                string placed = game.Do("move 410 290", "up", "wait 1");
                Assert.Contains("Sound: PuzzleClick", placed);
                Assert.Contains("Sound: Chimes", placed);
                Assert.Contains("Burst: Sparkle at (0.00, 60.00, 5.00)", placed);
                Assert.Contains("CowPiece1 at (400, 300)", game.Look());
                // A placed piece can't be picked up again: touching it plays no Bloop and dragging
                // leaves it on the slot.
                Assert.DoesNotContain("Bloop", game.Do("down 400 300", "move 200 200", "up"));
                Assert.Contains("CowPiece1 at (400, 300)", game.Look());
            }
        }

        [Fact]
        public void PieceDroppedElsewhereGlidesBackToItsPlaceAndSize()
        {
            using (Session game = Level1())
            {
                Vector2 start = Session.Pos(game.Look(), "CowPiece2");
                Assert.Contains("Sound: Boing", game.Drag("CowPiece2", 300, 200));
                string back = game.Do("wait 1", "look");
                // After a missed drop the piece glides back within a second to its start, at scale
                // 0.5 and the inactive depth again.
                Assert.Contains(string.Format("CowPiece2 at ({0}, {1}) drawn, scale 0.5", start.x, start.y), back);
                Assert.Equal(GameControl.s_inactivePieceDepth, Session.Find<Transform>("CowPiece2").position.z);
            }
            using (Session game = Level1())
            {
                // A piece that rests at full size.
                Session.Find<tk2dSprite>("CowPiece3").scale = Vector3.one;
                Vector2 start = Session.Pos(game.Look(), "CowPiece3");
                game.Drag("CowPiece3", 300, 200);
                Assert.Contains(string.Format("CowPiece3 at ({0}, {1}) drawn, scale 1", start.x, start.y), game.Do("wait 1", "look"));
                Assert.Contains("Sound: Bloop", game.Do(string.Format("down {0} {1}", start.x, start.y)));
            }
        }

        [Fact]
        public void TouchOnNothingAndSecondFingerChangeNothing()
        {
            using (Session game = Level1())
            {
                string before = game.Look();
                // A touch on empty space at (700, 50) plays nothing.
                Assert.DoesNotContain("Sound:", game.Do("down 700 50", "move 600 100", "up"));
                // Finger 1 is a second finger: pressing it on a piece and dragging must leave
                // every piece and the arrow where they were.
                GameControl.s_instance.OnFingerDown(1, Session.Pos(before, "CowPiece3"));
                GameControl.s_instance.OnDragMove(new Vector2(400, 300), Vector2.zero);
                string after = game.Look();
                foreach (string name in new[] { "CowPiece1", "CowPiece2", "CowPiece3", "BackArrow" })
                    Assert.Equal(Session.Line(before, name), Session.Line(after, name));
            }
        }

        [Fact]
        public void SlotToleranceIsFortyEightDensityPixels()
        {
            // 48 density pixels are 72 screen pixels at 240 dpi.
            using (Session game = Level1())
            {
                Assert.Contains("Sound: Boing", game.Place("Cow", 1, 74));
                Assert.Contains("Sound: Chimes", game.Place("Cow", 1, 70));
            }
        }

        [Fact]
        public void FinishedPuzzleGivesWayToTheAnimalAndTheWholeScreen()
        {
            using (Session game = Level1())
            {
                game.Place("Cow", 1);
                string second = game.Place("Cow", 2);
                // The music begins only when the last piece is placed.
                Assert.DoesNotContain("CowMusic", second);
                string last = game.Place("Cow", 3);
                Assert.Contains("Sound: CowMusic", last);
                string look = game.Look();
                // The pieces and the puzzle background go at once, but the camera widens only
                // later: still 200..800 now, 0..800 three seconds on, with the puzzle side moved
                // off screen.
                Assert.DoesNotContain("CowPiece", look);
                Assert.DoesNotContain("PuzzleBackground", look);
                Assert.Contains("draws x 200..800", look);
                look = game.Do("wait 3", "look");
                Assert.Contains("Camera MainCamera: perspective, draws x 0..800", look);
                Assert.Contains("PuzzleSide at (-200, 240) off screen", look);
            }
        }

        [Fact]
        public void BackArrowDraggedOntoItsTargetReturnsToTheMenu()
        {
            using (Session game = Level1())
            {
                string dragging = game.Do("down 150 440", "move 20 440", "look");
                // Dragged to x 20 the arrow stops at x 30, its target, and the target, the tray
                // and the darkening all show.
                Assert.Contains("BackArrow at (30, 440) drawn", dragging);
                Assert.Contains("BackArrowTarget at (30, 440) drawn", dragging);
                Assert.Contains("BackArrowTray at (90, 440) drawn", dragging);
                Assert.Contains("Darken at (400, 240) drawn", dragging);
                string up = game.Do("up");
                Assert.Contains("Sound: Click", up);
                Assert.Contains("Level 0 loaded", up);
            }
        }

        [Fact]
        public void BackArrowReleasedShortGlidesBackAndStaysShownUntilTheNextTouch()
        {
            using (Session game = Level1())
            {
                // Dragging right from x 150 doesn't move the arrow.
                Assert.Contains("BackArrow at (150, 440)", game.Do("down 150 440", "move 250 440", "look"));
                game.Do("move 100 440", "up");
                // The arrow was let go at x 100, short of its target; this touch, made while it is
                // returning, doesn't grab it, so the drag to the target plays no Click and the
                // level stays loaded.
                Assert.DoesNotContain("Sound:", game.Do("down 100 440", "move 20 440", "up"));
                string back = game.Do("wait 0.5", "look");
                Assert.Contains("BackArrow at (150, 440) drawn", back);
                Assert.Contains("BackArrowTray at (90, 440) drawn", back);
                Assert.Contains("Darken at (400, 240) drawn", back);
                // Only the next touch, even on empty space, hides the tray and removes the
                // darkening.
                string hidden = game.Do("down 700 50", "up", "look");
                Assert.Contains("BackArrowTray at (90, 440) hidden", hidden);
                Assert.DoesNotContain("Darken", hidden);
            }
        }
    }
}
