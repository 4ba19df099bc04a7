using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class KindleFireTests
    {
        /// <summary>
        /// Sets the device name before Start so the game can choose its audio path from it, then
        /// loads level 1; the caller owns the Session and must dispose it.
        /// </summary>
        static Session Level1(string device = "Kindle Fire HD")
        {
            Session game = new Session();
            game.Options.Device = device;
            game.Start();
            game.Do("load 1");
            return game;
        }

        [Fact]
        public void PuzzleSoundsPlayThroughTheSoundPool()
        {
            // The odd casing still has to reach the SoundPool path, so the device name is matched
            // without regard to case.
            using (Session game = Level1("amazon kINDLE fIRE"))
            {
                // Dropping at (300, 200) misses the slot, so the pickup plays Bloop and the failed
                // drop plays Boing; the extra second lets the return finish.
                string missed = game.Drag("CowPiece1", 300, 200) + game.Do("wait 1");
                Assert.Contains("SoundPool plays Bloop.ogg", missed);
                Assert.Contains("SoundPool plays Boing.ogg", missed);
                // "Sound:" is what the plain AudioSource path prints (see the Nexus 7 test), so
                // none of it may appear here.
                Assert.DoesNotContain("Sound:", missed);
                string placed = game.Place("Cow", 1);
                Assert.Contains("SoundPool plays PuzzleClick.ogg", placed);
                Assert.Contains("SoundPool plays Chimes.ogg", placed);
                // Dragging the back arrow from its rest at x 150 onto its target at x 20 plays
                // Click through the pool as well.
                Assert.Contains("SoundPool plays Click.ogg", game.Do("down 150 440", "move 20 440", "up"));
            }
        }

        [Fact]
        public void AtMostFiveSoundsStartInOneFrame()
        {
            using (Session game = Level1())
            {
                game.Look();
                GameControl control = GameControl.s_instance;
                for (int i = 0; i < 7; i++)
                    control.m_audioWrapper.PlayOneShot(control.m_audioSource, control.m_piecePickedUpClip);
                // Seven one-shots asked for in one frame: only five start in the next frame, and
                // the other two wait for the frame after.
                Assert.Equal(5, Regex.Matches(game.Do(), "SoundPool plays").Count);
                Assert.Equal(2, Regex.Matches(game.Do("wait 0.01"), "SoundPool plays").Count);
            }
        }

        [Fact]
        public void PlayingSourceIsNotStartedAgainUntilItsClipHasPlayedAndStopEndsIt()
        {
            using (Session game = Level1())
            {
                game.FinishPuzzle("Cow");
                AudioSource call = Session.Find<AudioSource>("AnimalPressedAudio");
                AudioWrapper wrapper = Session.Find<AudioWrapper>("Cow");
                // Two Play calls in the same frame give a single CowCall stream.
                wrapper.Play(call);
                wrapper.Play(call);
                Assert.Single(Regex.Matches(game.Do("wait 1"), "SoundPool plays CowCall.ogg"));
                // While the clip is still within its length the source counts as playing, so this
                // Play starts nothing new.
                wrapper.Play(call);
                Assert.DoesNotContain("CowCall", game.Do("wait 0.1"));
                // After this wait the clip's length has passed, so the source is free to start
                // again.
                game.Do("wait 0.2");
                wrapper.Play(call);
                Assert.True(wrapper.IsPlaying(call));
                wrapper.Stop(call);
                // Stop is carried out on a later frame, which is why a short wait comes before the
                // check.
                Assert.Contains("SoundPool stops stream", game.Do("wait 0.01"));
                Assert.False(wrapper.IsPlaying(call));
                // A looping source keeps counting as playing past its clip's length, until Stop
                // ends it.
                call.loop = true;
                wrapper.Play(call);
                game.Do("wait 2");
                Assert.True(wrapper.IsPlaying(call));
                wrapper.Stop(call);
                Assert.Contains("SoundPool stops stream", game.Do("wait 0.01"));
            }
        }

        [Fact]
        public void MusicPlaysThroughTheMediaPlayerAndIsReleasedWithTheSoundPool()
        {
            using (Session game = Level1())
            {
                game.FinishPuzzle("Cow");
                // The music only starts some time after the puzzle is done, so the test waits 4.5
                // s first.
                game.Do("wait 4.5");
                Assert.True(Session.Find<AndroidMediaPlayer>("Cow").IsPlaying());
                string paused = game.Do("pause true");
                Assert.Contains("MediaPlayer paused CowMusic.ogg", paused);
                Assert.Contains("MediaPlayer plays CowMusic.ogg", game.Do("pause false"));
                // WaitFor returns the seconds until the text shows up, and Waited holds everything
                // printed meanwhile; the remaining music plus the return to the menu has to take 3
                // to 3.8 s.
                float ends = game.WaitFor("Level 0 loaded");
                Assert.InRange(ends, 3f, 3.8f);
                string left = game.Waited;
                Assert.Contains("MediaPlayer stopped CowMusic.ogg", left);
                Assert.Contains("MediaPlayer released CowMusic.ogg", left);
                Assert.Contains("SoundPool unloads Boing.ogg", left);
                Assert.Contains("SoundPool unloads CowCall.ogg", left);
                // Leaving the level must release two separate SoundPool objects.
                Assert.Equal(2, Regex.Matches(left, "SoundPool released").Count);
            }
        }

        [Fact]
        public void PausedWhileSilentTheMusicStaysSilentOnResume()
        {
            using (Session game = Level1())
            {
                // The music hasn't begun yet, so a pause followed by a resume must not start it.
                game.Look();
                Assert.DoesNotContain("MediaPlayer plays", game.Do("pause true", "pause false"));
            }
        }

        [Fact]
        public void MediaPlayerAnswersIsPlayingOnceAFrame()
        {
            using (Session game = Level1())
            {
                game.FinishPuzzle("Cow");
                AndroidMediaPlayer player = Session.Find<AndroidMediaPlayer>("Cow");
                game.Do("wait 0.1");
                Assert.True(player.IsPlaying());
                // The answer is cached for the current frame, so it stays true after Pause until
                // the next frame refreshes it.
                player.Pause();
                Assert.True(player.IsPlaying());
                game.Do("wait 0.01");
                Assert.False(player.IsPlaying());
            }
        }

        [Fact]
        public void OtherDevicesPlayThroughAudioSources()
        {
            using (Session game = Level1("Nexus 7"))
            {
                // Without a Kindle Fire name no SoundPool component is added to GameControl, and
                // sounds print as "Sound:".
                string missed = game.Drag("CowPiece1", 300, 200);
                Assert.Contains("Sound: Bloop", missed);
                Assert.DoesNotContain("SoundPool", missed);
                Assert.Null(Session.Find<AndroidSoundPool>("GameControl"));
            }
        }
    }
}
