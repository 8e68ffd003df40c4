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
        public void Dispose() => host.Dispose();
    }
}
