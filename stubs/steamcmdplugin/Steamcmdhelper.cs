// Stand-in for AMP's SteamCMD plugin, which can't be had here, nor can Steam: an app's content is the folder
// content/<app id>/ beside this assembly, and installing it copies that folder into WorkingDirectory/<app id>/.
using System;
using System.IO;
using ModuleShared;

namespace steamcmdplugin
{
    public class Steamcmdhelper
    {
        public class AppInfo
        {
            public int AppID;
        }

        public class UpdateProgressChangedEventArgs : EventArgs
        {
            public bool Finished;
            public bool Error;
        }

        public string WorkingDirectory;
        public AppInfo CurrentApp;

        public event EventHandler<EventArgs<string>> SteamCMDConsoleOutput;
        public event EventHandler<UpdateProgressChangedEventArgs> UpdateProgressChange;

        public AppInfo GetAppInfo(int appId)
        {
            return new AppInfo { AppID = appId };
        }

        public RunningTask UpdateAndInstallApplication(string name)
        {
            var task = new RunningTask($"Updating {name}");
            var source = Path.Combine(Path.GetDirectoryName(typeof(Steamcmdhelper).Assembly.Location), "content", CurrentApp.AppID.ToString());
            var target = Path.Combine(WorkingDirectory, CurrentApp.AppID.ToString());
            try
            {
                if (!Directory.Exists(source))
                {
                    throw new DirectoryNotFoundException($"No content for app {CurrentApp.AppID}");
                }
                Output($"Installing app {CurrentApp.AppID} ({name}) into {Path.GetFullPath(target)}");
                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    var relative = Path.GetRelativePath(source, file);
                    var destination = Path.Combine(target, relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(file, destination, true);
                    Output($"Installed {relative}");
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Output($"Error! App '{CurrentApp.AppID}' not installed: {ex.Message}");
                UpdateProgressChange.InvokeSafe(this, new UpdateProgressChangedEventArgs { Error = true });
                return task;
            }
            Output($"Success! App '{CurrentApp.AppID}' fully installed.");
            UpdateProgressChange.InvokeSafe(this, new UpdateProgressChangedEventArgs { Finished = true });
            return task;
        }

        private void Output(string line)
        {
            SteamCMDConsoleOutput.InvokeSafe(this, new EventArgs<string>(line));
        }
    }
}
