/*
 * Loads numbered levels through a Session and checks scenery and viewer behaviour by matching text
 * the game prints. Each test opens a fresh session with Level, sends waits and keys, and disposes
 * the session at the end.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SceneryTests
    {
        /// <summary>
        /// Starts a game and loads the numbered level; the caller owns the returned session and
        /// must dispose it.
        /// </summary>
        static Session Level(int level)
        {
            Session game = new Session().Start();
            game.Do("load " + level);
            return game;
        }

        [Fact]
        public void WaterSwingsBetweenNoOffsetAndAFiftiethOverTenSeconds()
        {
            using (Session game = Level(1))
            {
                List<float> offsets = new List<float>();
                for (int i = 0; i < 20; i++)
                {
                    // Sample i is read after (i+1)*0.5 s of game time, so the twenty samples span
                    // 10 s and index 9 falls at 5 s.
                    string line = Session.Line(game.Do("wait 0.5", "look"), "Water");
                    // The number starts 15 characters after the match: the 14 letters of "texture
                    // offset" plus one space.
                    offsets.Add(float.Parse(line.Substring(line.IndexOf("texture offset") + 15)));
                }
                Assert.InRange(offsets.Max(), 0.045f, 0.05f);
                Assert.InRange(offsets.Min(), 0f, 0.005f);
                // Samples 0 and 19 must agree to two decimals while sample 9 must differ, so the
                // offset returns to its start rather than staying flat.
                Assert.Equal(offsets[0], offsets[19], 2);
                Assert.NotEqual(offsets[0], offsets[9], 2);
            }
        }

        [Fact]
        public void LevelAllowsBothLandscapesThenTurnsToAutoRotation()
        {
            using (Session game = Level(2))
            {
                string look = game.Look();
                Assert.Contains("rotates to landscape left, rotates to landscape right", look);
                Assert.DoesNotContain("portrait", look);
                Assert.DoesNotContain("AutoRotation", look);
                // Auto rotation must appear between 0.8 and 1.1 s of waiting.
                Assert.DoesNotContain("AutoRotation", game.Do("wait 0.8", "look"));
                Assert.Contains("AutoRotation", game.Do("wait 0.3", "look"));
            }
        }

        [Fact]
        public void SceneryPlaysItsDefaultClipAtTheSpeedSet()
        {
            using (Session game = Level(3))
                Assert.Contains("Windmill at (492, 249) drawn, spin playing speed 0.5", game.Look());
        }

        [Fact]
        public void ViewerCrossFadesToTheCurrentClipAndArrowsChangeEverySpeed()
        {
            using (Session game = Level(5))
            {
                Assert.Contains("Rabbit at (400, 157) drawn, walk playing speed 1, run stopped speed 1, lookOut stopped speed 1", game.Look());
                // UpArrow raises every clip's speed from 1 to 1.2, and W and LeftArrow leave it
                // unchanged.
                Assert.Contains("walk playing speed 1.2, run stopped speed 1.2, lookOut stopped speed 1.2", game.Do("key UpArrow", "look"));
                Assert.Contains("walk playing speed 1.2, run stopped speed 1.2", game.Do("key W", "key LeftArrow", "look"));
                game.Do("key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow");
                // Five DownArrows take 1.2 to 0.2 in steps of 0.2, and the sixth reaches 0.
                Assert.Contains("walk playing speed 0.2", game.Look());
                Assert.Contains("walk playing speed 0, run stopped speed 0, lookOut stopped speed 0", game.Do("key DownArrow", "look"));
                // Setting the clip index makes the third clip, lookOut, the one playing at the
                // next look.
                Session.Find<ChangeAnim_rabbit>("Rabbit").currentClip = 2;
                Assert.Contains("walk stopped speed 0, run stopped speed 0, lookOut playing speed 0", game.Look());
            }
        }

        [Fact]
        public void ViewerShowsItsThreeLinesOfInstructions()
        {
            using (Session game = Level(5))
            {
                string look = game.Look();
                // The three labels are 300 pixels wide and 20 high, stacked upward from y 450.
                Assert.Contains("GUI label \"Use the WASD keys  to move\" at x 10..310, y 450..470", look);
                Assert.Contains("GUI label \"Hold 'Shift' to run\" at x 10..310, y 430..450", look);
                Assert.Contains("GUI label \"Press the keys 1-5 to test extra animations\" at x 10..310, y 410..430", look);
            }
        }
    }
}
