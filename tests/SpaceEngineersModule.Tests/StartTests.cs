using System.IO;
using ModuleShared;
using Xunit;

namespace SpaceEngineersModule.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOnAnEmptyInstallInstallsWritesTheCfgAndRunsUntilReady()
        {
            using var h = new Harness();

            h.StartServer();
            var cfg = File.ReadAllText(h.App.CfgPath);
            Assert.Contains("<ServerName>Powered by AMP</ServerName>", cfg);
            Assert.Matches("<PremadeCheckpointPath>[^<]*Star System</PremadeCheckpointPath>", cfg);
            Assert.False(h.App.ApplicationProcess.HasExited);
            h.App.Stop();
            Assert.True(Harness.WaitFor(() => h.App.State == ApplicationState.Stopped));
        }
    }
}
