using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ModuleShared;
using SpaceEngineersModule;
using steamcmdplugin;
using Xunit;

namespace SpaceEngineersModule.Tests
{
    // A ModuleMain built as the host stand-in builds it, with its SteamCMD path in a fresh temp folder.
    public sealed class Harness : IDisposable
    {
        /// <summary>
        /// Each harness gets its own temp folder, so tests never share settings, installs or logs.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("se-module-").FullName;
        public readonly StringWriter Log = new StringWriter();
        public readonly HostConfigSerializer Config;
        public readonly ModuleMain Module;
        public readonly SpaceEngineersApp App;

        public Harness(string steamCmdPath = "steamcmd")
        {
            Config = new HostConfigSerializer(Path.Combine(Dir, "settings.json"));
            Module = new ModuleMain(new HostLogger(Log), Config, SupportedOS.Windows, new HostTaskManager(), new HostFeatureManager(new Steamcmdhelper()));
            // Set before Init so the module installs SteamCMD and the server under Dir, which is
            // where the tests look for the installed files.
            Module.settings.SpaceEngineers.SteamCMDPath = Path.Combine(Dir, steamCmdPath);
            Module.Init(out IApplicationWrapper app, out _);
            App = (SpaceEngineersApp)app;
            Module.PostInit();
        }

        public void StartServer()
        {
            Assert.True(((IApplicationWrapper)App).Start().Status);
            Assert.True(WaitFor(() => App.State == ApplicationState.Ready));
        }

        public static bool WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
            }
            // Checked once more after the wait, so a condition that turns true right at the 20
            // second limit still counts.
            return condition();
        }

        public void Dispose()
        {
            // Only a process still running is killed; waiting for it to exit frees its files under
            // Dir before the folder is deleted.
            if (App.ApplicationProcess is { HasExited: false } process)
            {
                process.Kill();
                process.WaitForExit();
            }
            Directory.Delete(Dir, true);
        }
    }
}
