using System.IO;
using System.Linq;
using ModuleShared;
using Xunit;

namespace SpaceEngineersModule.Tests
{
    public class InstallAndStartTests
    {
        [Fact]
        public void StartOnAnEmptyInstallInstallsWritesTheCfgAndRunsUntilReady()
        {
            using var h = new Harness();

            // Start runs on an install that has nothing in it yet, so it must install the server
            // and write the cfg before the state can reach Ready.
            h.StartServer();
            var cfg = File.ReadAllText(h.App.CfgPath);
            Assert.Contains("<ServerName>Powered by AMP</ServerName>", cfg);
            // Any path may come before the world name, as long as it holds no '<'.
            Assert.Matches("<PremadeCheckpointPath>[^<]*Star System</PremadeCheckpointPath>", cfg);
            Assert.False(h.App.ApplicationProcess.HasExited);
            h.App.Stop();
            Assert.True(Harness.WaitFor(() => h.App.State == ApplicationState.Stopped));
        }

        [Fact]
        public void UpdateInstallsThroughSteamCmdAndEndsStopped()
        {
            using var h = new Harness();

            h.App.Update();
            Assert.True(File.Exists(Path.Combine(h.Dir, "steamcmd", "298740", "DedicatedServer64", "SpaceEngineersDedicated.exe")));
            Assert.Contains(h.App.ConsoleEntries, e => e.Source == "SteamCMD" && e.Contents.Contains("fully installed"));
            Assert.Equal(ApplicationState.Stopped, h.App.State);
        }

        [Fact]
        public void StartFailsWhenSteamCmdCannotInstall()
        {
            // The SteamCMD path runs through a plain file, so nothing can be installed beneath it.
            using var h = new Harness("a-file/steamcmd");
            // Written after the Harness is built, because the constructor is what creates Dir.
            File.WriteAllText(Path.Combine(h.Dir, "a-file"), "");

            var result = h.App.Start();
            Assert.False(result.Status);
            Assert.Equal("Application not installed", result.Reason);
            Assert.Equal(ApplicationState.Failed, h.App.State);
            Assert.Contains("[Warning] Space Engineers is not installed", h.Log.ToString());
        }

        [Fact]
        public void TemplateWorldsListsTheWorldsOfAnInstalledServerOnly()
        {
            using var h = new Harness();

            // Nothing is installed yet, so there are no template worlds to list.
            Assert.Empty(SpaceEngineersConfig.TemplateWorldsSelectionSource(null, h.App));
            h.App.Update();
            Assert.Equal(new[] { "Empty World", "Star System" }, SpaceEngineersConfig.TemplateWorldsSelectionSource(null, h.App).Order());
        }
    }
}
