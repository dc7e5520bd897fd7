using System.Linq;
using ModuleShared;
using Xunit;

namespace SpaceEngineersModule.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void ALineWrittenToTheConsoleComesBackAsTheServersOutput()
        {
            using var h = new Harness();
            h.StartServer();

            ((IHasWriteableConsole)h.App).WriteLine("say hello");
            Assert.True(Harness.WaitFor(() => h.App.ConsoleEntries.Any(e => e.Source == "Console" && e.Contents == "say hello")));
        }

        [Fact]
        public void UnhandledOutputBecomesAConsoleEntryAndGameReadyGoesToItsHandler()
        {
            using var h = new Harness();
            h.StartServer();

            Assert.Contains(h.App.ConsoleEntries, e => e.Source == "Console" && e.Contents == "Server name: Powered by AMP");
            Assert.Contains("[ConsoleOutput] Server name: Powered by AMP", h.Log.ToString());
            Assert.DoesNotContain(h.App.ConsoleEntries, e => e.Contents == "Game ready");
        }

        [Fact]
        public void AJoinListsThePlayerAndUserLeftTakesHimOff()
        {
            using var h = new Harness();
            h.StartServer();
            SimpleUser joined = null;
            h.App.UserJoins += (s, e) => joined = e.User;

            h.App.WriteLine("OnConnectedClient Bob attempt");
            h.App.WriteLine("Server ValidateAuthTicketResponse (k_EAuthSessionResponseOK), owner: 76561198000000001");
            Assert.True(Harness.WaitFor(() => joined != null));
            var user = Assert.Single(h.App.Users);
            Assert.Equal(("Bob", "76561198000000001"), (user.Name, user.Id));

            h.App.WriteLine("User left Bob");
            Assert.True(Harness.WaitFor(() => h.App.Users.Count == 0));
        }
    }
}
