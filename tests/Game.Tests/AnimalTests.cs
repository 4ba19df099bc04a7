/*
 * Drives the animal sequence that follows a finished puzzle and checks when its timed actions
 * fire: clip switches, the walk along its path, sounds, the camera turn and the return to the
 * menu. Every test except the level 2 check begins from Sequence, so the times in its waits count
 * from the moment the Cow puzzle is completed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AnimalTests
    {
        /// <summary>
        /// Starts a fresh session, loads level 1 and completes its Cow puzzle, so each later wait
        /// counts from the start of the animal's actions.
        /// </summary>
        static Session Sequence()
        {
            Session game = new Session().Start();
            game.Do("load 1");
            game.FinishPuzzle("Cow");
            return game;
        }

        /// <summary>
        /// Each call reads the clip's current AnimationState from the Cow's Animation, so asserts
        /// made at different moments see fresh enabled and time values.
        /// </summary>
        static AnimationState State(string clip) { return Session.Find<Animation>("Cow")[clip]; }
        static Transform Holder { get { return Session.Find<Transform>("CameraHolder"); } }

        [Fact]
        public void EachActionRunsAtItsTriggerTime()
        {
            using (Session game = Sequence())
            {
                Vector3 start = Session.Find<Transform>("Cow").position;
                Vector3 holder = Holder.position;
                Assert.True(State("wag").enabled);
                // At 0.3 s wag is still the clip playing; by 0.5 s it has given way to walk, and
                // the camera holder has not moved yet.
                game.Do("wait 0.3");
                Assert.True(State("wag").enabled);
                Assert.False(State("walk").enabled);
                game.Do("wait 0.2");
                Assert.False(State("wag").enabled);
                Assert.True(State("walk").enabled);
                Assert.InRange(State("walk").time, 0.25f, 0.4f);
                Assert.Equal(holder, Holder.position);
                // WaitFor returns the seconds waited for the text; the call must come more than
                // 0.8 s later, by which point the cow has walked about 3 units and faces +x.
                Assert.True(game.WaitFor("Sound: CowCall") > 0.8f);
                Transform cow = Session.Find<Transform>("Cow");
                Assert.InRange(Vector3.Distance(start, cow.position), 2.5f, 3.5f);
                Assert.True(Vector3.Dot(cow.forward, Vector3.right) > 0.99f);
                // Two seconds on, the holder has turned about 45° and the camera looks toward the
                // cow.
                game.Do("wait 2");
                Assert.InRange(Quaternion.Angle(Quaternion.identity, Holder.rotation), 44f, 46f);
                Transform camera = Session.Find<Transform>("MainCamera");
                Assert.True(Vector3.Dot(camera.forward, (cow.position - camera.position).normalized) > 0.9f);
                // The music loops on past its 4 seconds until it is stopped at 6, then plays its pass to the end at 8.
                Assert.True(game.WaitFor("Level 0 loaded") > 3.5f);
            }
        }

        [Fact]
        public void PathFinishedActionsAreTimedFromTheEndOfThePath()
        {
            using (Session game = Sequence())
            {
                // 0.5 s before it sets off, then 13 units at 3 units a second.
                Transform cow = Session.Find<Transform>("Cow");
                // 13 / 3 is about 4.33 s of walking, so arrival falls near 4.83 s: still moving at
                // 4.7, standing at (7, 0, 8) with walk off at 4.9.
                game.Do("wait 4.7");
                Assert.True(State("walk").enabled);
                Assert.NotEqual(new Vector3(7, 0, 8), cow.position);
                game.Do("wait 0.2");
                Assert.Equal(new Vector3(7, 0, 8), cow.position);
                Assert.False(State("walk").enabled);
                Assert.False(State("eat").enabled);
                // Eat starts between 4.9 and 5.45 s, and the call sound comes within the next half
                // second while the cow stays where it stopped.
                game.Do("wait 0.55");
                Assert.True(State("eat").enabled);
                Assert.Contains("Sound: CowCall", game.Do("wait 0.5"));
                Assert.Equal(new Vector3(7, 0, 8), cow.position);
            }
        }

        [Fact]
        public void MenuLoadsOnceTheActionsAreUsedUpAndTheMusicHasStopped()
        {
            using (Session game = Sequence())
            {
                // The menu must load between 7.8 and 8.3 s, and its puzzle list is drawn again.
                Assert.InRange(game.WaitFor("Level 0 loaded"), 7.8f, 8.3f);
                Assert.Contains("Puzzle1 at", game.Look());
            }
        }

        [Fact]
        public void TapOnTheAnimalPlaysItsCallOnce()
        {
            using (Session game = Sequence())
            {
                Vector2 cow = Session.Pos(game.Look(), "Cow");
                // A press at 700, 460, away from the cow, plays nothing; the first tap on the
                // cow's screen position plays its call and a second tap stays silent.
                Assert.DoesNotContain("Sound:", game.Do("down 700 460", "up"));
                Assert.Contains("Sound: CowCall", game.Do(string.Format("down {0} {1}", cow.x, cow.y), "up"));
                Assert.DoesNotContain("Sound:", game.Do(string.Format("down {0} {1}", cow.x, cow.y), "up"));
            }
        }

        [Fact]
        public void ActionsAreSortedByTriggerTime()
        {
            using (Session game = new Session().Start())
            {
                game.Do("load 2");
                // Level 2's trigger times must already be in ascending order.
                float[] times = GameControl.s_instance.m_animalController.m_animalActions.Select(a => a.m_triggerTime).ToArray();
                Assert.Equal(times.OrderBy(t => t), times);
                // Sorting the first two types gives a fixed order whatever order they were in, so
                // this holds only when they are one background-music and one animation action, in
                // either order.
                Assert.Equal(new[] { AnimalActionType.PlayBackgroundMusic, AnimalActionType.PlayAnimation }, GameControl.s_instance.m_animalController.m_animalActions.Take(2).Select(a => a.m_actionType).OrderByDescending(t => t));
            }
        }

        [Fact]
        public void CameraMoveIsSpreadEvenlyOverItsDuration()
        {
            using (Session game = Sequence())
            {
                // After 2 s the holder is at 21 to 24°, about half the 45° reached later, so the
                // turn advances steadily rather than jumping.
                game.Do("wait 2");
                Assert.InRange(Quaternion.Angle(Quaternion.identity, Holder.rotation), 21f, 24f);
            }
        }
    }
}
