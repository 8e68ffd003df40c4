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
        /// <summary>Taps through the story player's lines (a choice: its first answer), as a reader does, until the scene changes.</summary>
        protected void ReadStory()
        {
            for (int i = 0; i < 20 && host.SceneName == "Main"; i++) { host.Tap(host.Find("SelectButton0") != null ? "SelectButton0" : "TapButton"); host.Wait(1); }
        }
        /// <summary>A new player's first run by taps (the README's): the prologue, the first character's route with "The story so far"
        /// and the name, which ends on Story; then the server's player is set and the given buttons (footer, menu) tapped.</summary>
        protected void FirstRun(Action<GameServer.Player> player, params string[] taps)
        {
            host.Start();
            host.Tap("AgreeButton");
            ReadStory();
            foreach (string t in new[] { "CloseButton", "CloseButton", "StartButton" }) host.Tap(t);
            ReadStory();
            foreach (string t in new[] { "CloseButton", "Chara1", "YesButton" }) host.Tap(t);
            ReadStory();
            host.Tap("EnterButton");
            host.Tap("CloseButton");
            lock (host.Server.State.Sync) player?.Invoke(host.Server.State.Player);
            foreach (string t in taps) host.Tap(t);
        }
        public void Dispose() => host.Dispose();
    }
}
