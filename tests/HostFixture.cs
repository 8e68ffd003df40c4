using System;
using Host;
using Xunit;

// The engine stand-in is one process-wide loop: tests that start the game run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh start of the game for each test: its own data folder and server stand-ins.</summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly GameHost host;
        protected HostTest()
        {
            FreshStatics.Restore();
            host = new GameHost();
        }
        /// <summary>Closes the game and starts it again, as a new process on the same device.</summary>
        protected void Restart() => host.Restart();
        /// <summary>Taps through the story player's lines, as a reader does, until the scene changes.</summary>
        protected void ReadStory() { for (int i = 0; i < 20 && host.SceneName == "Main"; i++) { host.Tap("TapButton"); host.Wait(1); } }
        public void Dispose() => host.Dispose();
    }
}
