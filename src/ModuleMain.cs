/*
 * Connects the module to the host. The constructor stores the injected services and loads the
 * settings store. Init creates the application wrapper that the rest of the module drives.
 * PostInit fetches the steamcmd feature, forwards its console output into the wrapper, and then
 * calls the wrapper's own PostInit. Init must run before PostInit or any setting edit, because
 * both use the app field that Init assigns.
 */
using System;
using ModuleShared;
using steamcmdplugin;

namespace SpaceEngineersModule
{
    [AMPDependency("steamcmdplugin")]
    public class ModuleMain : AppModule
    {
        public ILogger log;
        public IRunningTasksManager taskmgr;
        public SpaceEngineersConfig settings;
        public IConfigSerializer config;
        public SupportedOS os;
        public Steamcmdhelper steamcmd;
        /// <summary>
        /// Assigned only in Init; stays null until then.
        /// </summary>
        private SpaceEngineersApp app;
        public IFeatureManager features;

        public ModuleMain(ILogger log, IConfigSerializer config, SupportedOS currentPlatform, IRunningTasksManager taskManager, IFeatureManager features)
        {
            this.log = log;
            this.taskmgr = taskManager;
            this.config = config;
            this.os = currentPlatform;
            this.features = features;

            this.settings = config.Load<SpaceEngineersConfig>();
            // Both stores report edits to the same handler, so a change in either follows one save
            // path.
            this.settings.Config.SettingModified += SpaceEngineers_SettingModified;
            this.settings.SessionSettings.SettingModified += SpaceEngineers_SettingModified;
        }

        private void SpaceEngineers_SettingModified(object sender, SettingModifiedEventArgs e)
        {
            // While the server process is alive, the config file is left alone and only flagged;
            // ApplicationProcess_Exited sees needsSaving and writes it after shutdown.
            if (app.ApplicationProcess != null && !app.ApplicationProcess.HasExited)
            {
                app.needsSaving = true;
                return;
            }

            // Copies the session section from Config into the top-level store, so the file written
            // next carries the current session values.
            this.settings.SessionSettings = this.settings.Config.SessionSettings;
            app.SaveConfig();
        }

        public override void Init(out IApplicationWrapper Application, out WebMethodsBase APIMethods)
        {
            app = new SpaceEngineersApp(this);

            Application = app;
            APIMethods = new WebMethods();
        }
        public override bool HasFrontendContent { get; }

        public override void PostInit()
        {
            steamcmd = features.RequestFeature<Steamcmdhelper>();
            // The helper works in SteamCMDPath, the same root the wrapper uses to build its
            // install paths.
            steamcmd.WorkingDirectory = settings.SpaceEngineers.SteamCMDPath;

            steamcmd.SteamCMDConsoleOutput += (object s, EventArgs<string> e) => app.InjectOuput("SteamCMD", e.Data);

            app.PostInit();
        }

        public override System.Collections.Generic.IEnumerable<SettingStore> SettingStores
        {
            get { return Utilities.EnumerableFrom(settings); }
        }
    }
}
