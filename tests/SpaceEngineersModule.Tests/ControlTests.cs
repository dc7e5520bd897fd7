using System.IO;
using ModuleShared;
using Xunit;

namespace SpaceEngineersModule.Tests
{
    public class ControlTests
    {
        [Fact]
        public void StopEndsTheServerAndEmptiesTheUserList()
        {
            using var h = new Harness();
            h.StartServer();
            h.App.WriteLine("OnConnectedClient Bob attempt");
            h.App.WriteLine("Server ValidateAuthTicketResponse (k_EAuthSessionResponseOK), owner: 76561198000000001");
            Assert.True(Harness.WaitFor(() => h.App.Users.Count == 1));
            var server = h.App.ApplicationProcess;

            h.App.Stop();
            Assert.True(Harness.WaitFor(() => h.App.State == ApplicationState.Stopped));
            Assert.True(server.HasExited);
            Assert.Empty(h.App.Users);
        }

        [Fact]
        public void RestartEndsTheServerAndStartsItAgain()
        {
            using var h = new Harness();
            h.StartServer();
            var first = h.App.ApplicationProcess;

            h.App.Restart();
            Assert.True(Harness.WaitFor(() => first.HasExited && h.App.ApplicationProcess != first && h.App.State == ApplicationState.Ready));
        }

        [Fact]
        public void AChangeWhileStoppedRewritesTheCfgAtOnceOrWarnsWithoutItsFolder()
        {
            using var h = new Harness();

            HostSettings.Set(h.Module, h.Config, "Config.ServerName", "First");
            Assert.Contains("[Warning] Unable to save SE server config", h.Log.ToString());
            Directory.CreateDirectory(h.App.Serverstore);
            HostSettings.Set(h.Module, h.Config, "Config.ServerName", "Second");
            Assert.Contains("<ServerName>Second</ServerName>", File.ReadAllText(h.App.CfgPath));
        }

        [Fact]
        public void AChangeWhileRunningReachesTheCfgWhenTheServerExits()
        {
            using var h = new Harness();
            h.StartServer();

            HostSettings.Set(h.Module, h.Config, "Config.ServerName", "Renamed");
            Assert.Contains("<ServerName>Powered by AMP</ServerName>", File.ReadAllText(h.App.CfgPath));
            h.App.Stop();
            Assert.True(Harness.WaitFor(() => File.ReadAllText(h.App.CfgPath).Contains("<ServerName>Renamed</ServerName>")));
        }
    }
}
