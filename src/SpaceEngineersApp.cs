/*
 * Wraps the dedicated server process. It installs or updates the server, either through the
 * steamcmd helper or, when UseTorch is set, by downloading and unpacking a zip into the working
 * directory. It writes an XML config file, starts the executable with redirected streams, and
 * tracks the lifecycle through State. Console lines go to ProcessOutput first, and handler methods
 * carry MessageHandler patterns for joins, leaves and readiness; lines it doesn't handle go to the
 * console and log. The Exited handler resets state, flushes deferred config saves and starts the
 * server again after a restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ModuleShared;
using Path = System.IO.Path;
using Ionic.Zip;
using steamcmdplugin;
using System.Xml.Serialization;
using ZipFile = Ionic.Zip.ZipFile;

namespace SpaceEngineersModule
{
    [AMPDependency("steamcmdplugin")]
    public class SpaceEngineersApp : AppServerBase, IApplicationWrapper, IHasReadableConsole, IHasWriteableConsole, IHasSimpleUserList
    {
        private readonly ModuleMain module;
        /// <summary>
        /// Set by ModuleMain when a setting changes while the process runs; cleared only by a
        /// successful SaveConfig write.
        /// </summary>
        public bool needsSaving;

        /// <summary>
        /// Every other path here is built from this one, and all of them are recomputed on each
        /// read.
        /// </summary>
        public string WorkingDir {  get { return Path.Combine(module.settings.SpaceEngineers.SteamCMDPath, AppID.ToString()); } }
        /// <summary>
        /// The map has only a Windows entry, so on any other platform the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public string Filename { get { return Path.Combine(WorkingDir, ServerAppPath[module.os]); } }
        public string Serverstore {  get { return Path.Combine(WorkingDir, "servers"); } }
        public string CfgPath { get { return Path.Combine(Serverstore, "SpaceEngineers-Dedicated.cfg"); } }
        public string WorldsDir { get { return Path.Combine(WorkingDir, "Content", "CustomWorlds"); } }

        private  readonly int AppID = 298740;
        private readonly Dictionary<SupportedOS, string> ServerAppPath = new Dictionary<SupportedOS, string> {
            { SupportedOS.Windows, "DedicatedServer64/SpaceEngineersDedicated.exe" }
        };

        public const string TorchServerURL = "https://build.torchapi.net/job/Torch/job/Torch/job/master/lastSuccessfulBuild/artifact/bin/torch-server.zip";
        /// <summary>
        /// Holds a user between the connection line and the auth line that supplies its id; a
        /// second connection line arriving before validation overwrites it.
        /// </summary>
        private SimpleUser previouslyAddedUser;

        public SpaceEngineersApp(ModuleMain module) : base(null)
        {
            this.module = module;

            Users = new List<SimpleUser>();
        }

        #region Events

        internal void PostInit()
        {
            // Must run after ModuleMain.PostInit has assigned module.steamcmd.
            module.steamcmd.CurrentApp = module.steamcmd.GetAppInfo(this.AppID);
            module.steamcmd.UpdateProgressChange += Steamcmd_UpdateProgressChange;
        }

        private void Steamcmd_UpdateProgressChange(object sender, Steamcmdhelper.UpdateProgressChangedEventArgs e)
        {
            // Finished takes precedence over Error: a finished event that also carries an error
            // still yields Stopped.
            if (e.Finished)
            {
                State = ApplicationState.Stopped;
            } else if (e.Error)
            {
                State = ApplicationState.Failed;
            }
        }

        [MessageHandler(@"User left (.+)")]
        internal bool UserLeft(Match match)
        {
            // Matches by display name. If no user matches, FirstOrDefault yields null and Remove
            // changes nothing. No UserLeaves event is raised here.
            Users.Remove(Users.Where(i => i.Name == match.Groups[1].Value).FirstOrDefault());
            return true;
        }

        [MessageHandler(@"Game ready")]
        internal bool ServerReady(Match match)
        {
            State = ApplicationState.Ready;
            return true;
        }

        internal bool PlayerLeave(Match match)
        {
            var playerSessionId = match.Groups[2].Value;
            var user = Users.Where(u => u.SessionID == playerSessionId).FirstOrDefault();

            if (user == null)
                return false;

            Users.Remove(user);
            UserLeaves.InvokeSafe(this, new UserEventArgs(user));

            return false;
        }

        [MessageHandler(@"OnConnectedClient (.+) attempt")]
        internal bool OnClientConnected(Match match)
        {
            // The user is only staged here; it is added to Users once the auth response supplies
            // its id.
            previouslyAddedUser = new SimpleUser
            {
                Name = match.Groups[1].Value,
                JoinTime = DateTime.UtcNow
            };

            return true;
        }

        /// <summary>
        /// Captures an owner id of 17 to 25 digits. It completes the user staged by
        /// OnClientConnected.
        /// </summary>
        [MessageHandler(@"Server ValidateAuthTicketResponse \(k_EAuthSessionResponseOK\), owner: ([0-9]{17,25})")]
        internal bool ValidateAuthTicketResponse(Match match)
        {
            previouslyAddedUser.Id = match.Groups[1].Value;

            Users.Add(previouslyAddedUser);
            UserJoins.InvokeSafe(this, new UserEventArgs(previouslyAddedUser));

            return true;
        }

        #endregion

        #region Management Functions
        [ScheduleableTask("")]
        public ActionResult Start()
        {
            return StartGameServer();
        }

        [ScheduleableTask("")]
        public void Stop()
        {
            StopApplication(false);
        }

        public ActionResult Sleep()
        {
            throw new NotSupportedException();
        }

        [ScheduleableTask("")]
        public void Restart()
        {
            StopApplication(true);
        }

        /// <summary>
        /// Being async void, callers such as Stop and Restart return before the process exits. The
        /// restart itself happens in ApplicationProcess_Exited, which reads the Restarting state
        /// set here.
        /// </summary>
        public async void StopApplication(bool andRestart = false)
        {
            if (State != ApplicationState.Stopped)
            {
                State = andRestart ? ApplicationState.Restarting : ApplicationState.Stopping;

                // The State check inside Kill passes here, because State was just set to
                // Restarting or Stopping.
                Kill();
                if (ApplicationProcess != null)
                {
                    await ApplicationProcess.WaitForExitAsync();
                }
            }
        }

        public void Kill()
        {
            if (State != ApplicationState.Stopped)
            {
                ApplicationProcess?.Kill();
            }
        }

        [ScheduleableTask("")]
        public RunningTask Update()
        {
            State = ApplicationState.Updating;

            // UpdateTorch is async void, so this branch returns Success while the download may
            // still be running; UpdateTorch later sets Stopped or Failed. The steamcmd branch
            // returns the helper's task, and Steamcmd_UpdateProgressChange moves State on.
            if (module.settings.SpaceEngineers.UseTorch)
            {
                UpdateTorch();
            } else
            {
                return module.steamcmd.UpdateAndInstallApplication(ApplicationName);
            }

            return RunningTask.Success;
        }

        private async void UpdateTorch()
        {
            var task = module.taskmgr.CreateTask("Downloading Torch");

            // The archive is saved under the last URL segment as its file name, inside WorkingDir.
            string targetPath = Path.Combine(WorkingDir, Path.GetFileName(TorchServerURL));
            if (!await Utilities.DownloadFileWithProgressAsync(TorchServerURL, targetPath, task, trustAnyCertificate: false, githubIdentifier: "CaldaNix/AMP_DLM"))
            {
                State = ApplicationState.Failed;
                return;
            }
            using (ZipFile zip = new ZipFile(targetPath))
            {
                // Existing files are overwritten silently, so an update replaces binaries in
                // place.
                await zip.ExtractAllAsync(WorkingDir, ExtractExistingFileAction.OverwriteSilently);
            }
            State = ApplicationState.Stopped;
        }
        #endregion

        #region IApplicationWrapper implementation
        public int MaxUsers
        {
            get { return module.settings.Config.SessionSettings.MaxPlayers; }
        }

        public string ApplicationName
        {
            get { return "Space Engineers"; }
        }
        public string ModuleName { get { return "SpaceEngineers Module"; } }

        /// <summary>
        /// Setting this moves WorkingDir, Filename and every derived path with it.
        /// </summary>
        public string BaseDirectory
        {
            get
            {
                return module.settings.SpaceEngineers.SteamCMDPath;
            }
            set
            {
                module.settings.SpaceEngineers.SteamCMDPath = value;
            }
        }

        public List<SimpleUser> Users
        {
            get;
            private set;
        }

        public void WriteLine(string message)
        {
            // Relies on SetupProcess having enabled input redirection and on the process having
            // started.
            ApplicationProcess.StandardInput.WriteLine(message);
        }

        #endregion

        #region IHasSimpleUserList implementation
        public event EventHandler<UserEventArgs> UserJoins;

        public event EventHandler<UserEventArgs> UserLeaves;
        #endregion

        public bool IsGameServerInstalled()
        {
            return File.Exists(Filename);
        }

        private void SetupProcess()
        {
            // A fresh process object is created on each start, and the handlers are attached to it
            // below.
            ApplicationProcess = new AMPProcess();

            if (!Directory.Exists(Serverstore))
            {
                Directory.CreateDirectory(Serverstore);
            }

            // The config is written before launch so the server reads current settings from
            // Serverstore.
            SaveConfig();

            // The absolute path is quoted so that a path containing spaces stays one argument.
            string arguments = $"-console -path \"{Path.GetFullPath(Serverstore)}\"";

            ApplicationProcess.StartInfo = new ProcessStartInfo
            {
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                ErrorDialog = false,
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = WorkingDir,
                FileName = Filename,
                Arguments = arguments
            };

            // Without this the Exited event would not fire, so the stop, save and restart handling
            // would never run.
            ApplicationProcess.EnableRaisingEvents = true;
            ApplicationProcess.Exited += ApplicationProcess_Exited;
            ApplicationProcess.OutputDataReceived += ApplicationProcess_OutputDataReceived;
            // Standard error goes to the same handler, so error lines are parsed and logged like
            // normal output.
            ApplicationProcess.ErrorDataReceived += ApplicationProcess_OutputDataReceived;
        }

        public void SaveConfig()
        {
            // DefaultStartWorld is resolved under WorldsDir; for example "MyWorld" becomes the
            // absolute form of WorkingDir/Content/CustomWorlds/MyWorld. An already rooted value is
            // kept as is by Path.Combine.
            string worldPath = Path.GetFullPath(Path.Combine(WorldsDir, module.settings.Config.DefaultStartWorld));
            module.settings.Config.PremadeCheckpointPath = worldPath;

            Type[] configFileTypeList = new Type[]
            {
                typeof(SpaceEngineersConfig.SessionSettingsStore),
                typeof(SettingSectionStore),
                typeof(SettingStore)
            };
            // The extra types let XmlSerializer handle the store types nested inside the config
            // object.
            XmlSerializer xSer = new XmlSerializer(typeof(SpaceEngineersConfig.MyConfigDedicated), configFileTypeList);

            try
            {
                using (StreamWriter serializationWriter = new StreamWriter(CfgPath))
                {
                    xSer.Serialize(serializationWriter, module.settings.Config);
                    needsSaving = false;
                }
            } catch (Exception ex)
            {
                module.log.Warning($"Unable to save SE server config: {ex}");
            }
        }

        private void ApplicationProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Skips null, which marks end of stream, and empty lines.
            if (string.IsNullOrEmpty(e.Data))
                return;

            var consoleEntry = new ConsoleEntry
            {
                Contents = e.Data,
                Source = "Console",
                Type = "Console",
                Timestamp = DateTime.UtcNow
            };

            // Lines that ProcessOutput reports as handled are not added to the console or the log.
            if (!ProcessOutput(e.Data))
            {
                AddConsoleEntry(consoleEntry);
                module.log.ConsoleOutput(e.Data);
            }
        }

        private void ApplicationProcess_Exited(object sender, EventArgs e)
        {
            // Must be read before State is reset to Stopped below.
            bool wasRestarting = State == ApplicationState.Restarting;

            State = ApplicationState.Stopped;
            // Users are cleared without raising UserLeaves.
            Users.Clear();

            if (needsSaving)
            {
                // A deferred save persists the settings store as well as the server's own file.
                module.settings.SessionSettings = module.settings.Config.SessionSettings;
                module.config.Save(module.settings);
                SaveConfig();
                module.log.Debug("Saved config file");
            }

            if (wasRestarting)
            {
                Start();
            }
        }

        [ScheduleableTask("Send console input to the Space Engineers server")]
        public void SendConsole(string Input)
        {
            WriteLine(Input);
        }

        public ActionResult StartGameServer()
        {
            if (!IsGameServerInstalled())
            {
                State = ApplicationState.Updating;
                try
                {
                    // Update can return before the install finishes. The file check below then
                    // fails with "Application not installed" if the binary is still missing.
                    Update();
                } catch
                {
                    State = ApplicationState.Failed;
                    return ActionResult.Failure;
                }
            }

            State = ApplicationState.Starting;

            // Builds the same path as Filename.
            var appPath = Path.Combine(Path.Combine(module.settings.SpaceEngineers.SteamCMDPath, AppID.ToString()), ServerAppPath[module.os]);
            if (!File.Exists(appPath))
            {
                State = ApplicationState.Failed;
                module.log.Warning($"{ApplicationName} is not installed (looking for {appPath})");
                return ActionResult.FailureReason("Application not installed");
            }

            SetupProcess();
            ApplicationProcess.Start();
            // Asynchronous reading can only begin after Start; from then on each line reaches the
            // handlers attached in SetupProcess.
            ApplicationProcess.BeginOutputReadLine();
            ApplicationProcess.BeginErrorReadLine();
            // Running marks the launch; the "Game ready" line later moves State to Ready.
            State = ApplicationState.Running;
            return ActionResult.Success;
        }
    }
}
