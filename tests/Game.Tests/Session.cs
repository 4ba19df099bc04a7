using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A run of the game through the example's own start and commands, with a fresh save folder.</summary>
    public class Session : IDisposable
    {
        readonly StringWriter m_output = new StringWriter();
        public readonly Options Options = new Options();
        int m_read;

        public Session()
        {
            Options.SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>A game started on the store's build; the set-up may change what the store answers.</summary>
        public static Session Menu(AndroidDistributionChannel store = AndroidDistributionChannel.GooglePlay, Action setUp = null)
        {
            Session game = new Session();
            game.Options.Store = store;
            return game.Start(setUp);
        }

        public Session Start(Action beforeFirstScene = null)
        {
            Player.Start(Options, m_output, beforeFirstScene);
            return this;
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            foreach (string command in commands)
                Player.Run(command);
            string all = m_output.ToString();
            string added = all.Substring(m_read);
            m_read = all.Length;
            return added;
        }

        public string Look() { return Do("look"); }

        /// <summary>The screen position that `look` shows for the object.</summary>
        public static Vector2 Pos(string look, string name)
        {
            Match m = Regex.Match(look, "^" + name + @" at \((-?\d+), (-?\d+)\)", RegexOptions.Multiline);
            Assert.True(m.Success, name + " not shown in:\n" + look);
            return new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value));
        }

        public static string Line(string look, string name)
        {
            return look.Split('\n').First(l => l.StartsWith(name + " "));
        }

        public static T Find<T>(string name) where T : Component
        {
            return Engine.LiveObjects().First(o => o.name == name).GetComponent<T>();
        }

        /// <summary>Drags the piece from where it is shown to the screen point and lets go.</summary>
        public string Drag(string piece, float x, float y)
        {
            Vector2 from = Pos(Look(), piece);
            return Do(string.Format("down {0} {1}", from.x, from.y), string.Format("move {0} {1}", x, y), "up");
        }

        /// <summary>Drops a piece of the level onto its slot, offset by the given pixels, and waits for its glide.</summary>
        public string Place(string animal, int piece, float offset = 10)
        {
            Vector2 slot = Pos(Look(), animal + "Slot" + piece);
            return Drag(animal + "Piece" + piece, slot.x + offset, slot.y) + Do("wait 1");
        }

        /// <summary>Runs frames until the text is printed, and returns the game time that took.</summary>
        public float WaitFor(string text, float atMost = 30f)
        {
            float start = Time.time;
            while (!(Waited = Do("wait 0.01")).Contains(text))
                Assert.True(Time.time - start < atMost, "not printed in time: " + text);
            return Time.time - start;
        }

        /// <summary>What the frame that WaitFor stopped at printed.</summary>
        public string Waited;

        /// <summary>Completes the level's puzzle; returns when the animal's sequence has started.</summary>
        public void FinishPuzzle(string animal)
        {
            Place(animal, 1);
            Place(animal, 2);
            Vector2 slot = Pos(Look(), animal + "Slot3");
            Drag(animal + "Piece3", slot.x, slot.y);
            WaitFor(animal + "Music");
        }

        public void Dispose()
        {
            if (Directory.Exists(Options.SaveFolder))
                Directory.Delete(Options.SaveFolder, true);
        }
    }
}
