using System;
using System.IO;
using Example;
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

        public Session Start()
        {
            Player.Start(Options, m_output);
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

        public void Dispose()
        {
            if (Directory.Exists(Options.SaveFolder))
                Directory.Delete(Options.SaveFolder, true);
        }
    }
}
