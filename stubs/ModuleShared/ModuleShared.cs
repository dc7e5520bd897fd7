// Stand-in for AMP's module API (the ModuleShared namespace), which can't be had here.
// Written from how the Space Engineers module calls it: the called members only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ModuleShared
{
    #region Attributes

    [AttributeUsage(AttributeTargets.Class)]
    public class AMPDependency : Attribute
    {
        public AMPDependency(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MessageHandler : Attribute
    {
        public readonly Regex Pattern;

        public MessageHandler(string regex)
        {
            Pattern = new Regex(regex);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ScheduleableTask : Attribute
    {
        public ScheduleableTask(string description)
        {
        }
    }

    public class EnumDisplayName : Attribute
    {
        public EnumDisplayName(string name, string description = "", string experimental = "")
        {
        }
    }

    public class WebSettingAttribute : Attribute
    {
        public enum VariableDataTypes
        {
            Auto,
            Combo
        }

        public WebSettingAttribute(string name, string description = "", string unit = "", VariableDataTypes dataType = VariableDataTypes.Auto)
        {
        }
    }

    public class IgnoreSetting : Attribute
    {
    }

    public class ProvisionSetting : Attribute
    {
        public ProvisionSetting(string name, string type, object defaultValue = null)
        {
        }
    }

    public class StringSelectionSource : Attribute
    {
        public StringSelectionSource(Type sourceType, string method, bool allowCustom)
        {
        }
    }

    public class RelatedSetting : Attribute
    {
        public RelatedSetting(string name)
        {
        }
    }

    public class StoreEncrypted : Attribute
    {
        public StoreEncrypted(bool encrypted)
        {
        }
    }

    public static class SelectionSources
    {
        public static IEnumerable<string> IPSelectionSource(object context, IApplicationWrapper app)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address.ToString())
                .Prepend("0.0.0.0");
        }
    }

    #endregion

    #region Settings

    public class SettingStore
    {
    }

    public class SettingSectionStore
    {
        public event EventHandler<SettingModifiedEventArgs> SettingModified;

        internal void RaiseSettingModified()
        {
            SettingModified.InvokeSafe(this, new SettingModifiedEventArgs());
        }
    }

    public class SettingModifiedEventArgs : EventArgs
    {
    }

    #endregion

    #region Module and application

    public abstract class AppModule
    {
        public abstract void Init(out IApplicationWrapper Application, out WebMethodsBase APIMethods);
        public abstract bool HasFrontendContent { get; }
        public abstract void PostInit();
        public abstract IEnumerable<SettingStore> SettingStores { get; }
    }

    public class WebMethodsBase
    {
    }

    public enum SupportedOS
    {
        Windows
    }

    public enum ApplicationState
    {
        Stopped,
        Starting,
        Ready,
        Running,
        Stopping,
        Restarting,
        Updating,
        Failed
    }

    public interface IApplicationWrapper
    {
        ApplicationState State { get; }
        ActionResult Start();
        void Stop();
        void Restart();
        void Kill();
        RunningTask Update();
        string ApplicationName { get; }
        int MaxUsers { get; }
    }

    public interface IHasReadableConsole
    {
        IReadOnlyList<ConsoleEntry> ConsoleEntries { get; }
        event EventHandler<EventArgs<ConsoleEntry>> ConsoleEntryAdded;
    }

    public interface IHasWriteableConsole
    {
        void WriteLine(string message);
    }

    public interface IHasSimpleUserList
    {
        List<SimpleUser> Users { get; }
        event EventHandler<UserEventArgs> UserJoins;
        event EventHandler<UserEventArgs> UserLeaves;
    }

    public class SimpleUser
    {
        public string Name;
        public string Id;
        public string SessionID;
        public DateTime JoinTime;
    }

    public class UserEventArgs : EventArgs
    {
        public readonly SimpleUser User;

        public UserEventArgs(SimpleUser user)
        {
            User = user;
        }
    }

    public class EventArgs<T> : EventArgs
    {
        public readonly T Data;

        public EventArgs(T data)
        {
            Data = data;
        }
    }

    public class ConsoleEntry
    {
        public string Contents;
        public string Source;
        public string Type;
        public DateTime Timestamp;
    }

    public class ActionResult
    {
        public bool Status { get; private set; }
        public string Reason { get; private set; }

        public static ActionResult Success { get { return new ActionResult { Status = true }; } }
        public static ActionResult Failure { get { return new ActionResult(); } }

        public static ActionResult FailureReason(string reason)
        {
            return new ActionResult { Reason = reason };
        }
    }

    public class RunningTask
    {
        public readonly string Name;

        public RunningTask(string name)
        {
            Name = name;
        }

        public static RunningTask Success { get { return new RunningTask(""); } }
    }

    public class AMPProcess : Process
    {
    }

    public abstract class AppServerBase : IHasReadableConsole
    {
        private readonly List<ConsoleEntry> entries = new List<ConsoleEntry>();
        private readonly List<(MethodInfo Method, MessageHandler Handler)> handlers;

        protected AppServerBase(ILogger log)
        {
            handlers = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(m => (m, m.GetCustomAttribute<MessageHandler>()))
                .Where(h => h.Item2 != null)
                .ToList();
        }

        public ApplicationState State { get; set; }
        public AMPProcess ApplicationProcess { get; set; }

        public IReadOnlyList<ConsoleEntry> ConsoleEntries
        {
            get { lock (entries) { return entries.ToList(); } }
        }

        public event EventHandler<EventArgs<ConsoleEntry>> ConsoleEntryAdded;

        // Runs each [MessageHandler] method whose pattern matches the line; true when one of them took it.
        protected bool ProcessOutput(string line)
        {
            foreach (var (method, handler) in handlers)
            {
                var match = handler.Pattern.Match(line);
                if (match.Success && (bool)method.Invoke(this, new object[] { match }))
                {
                    return true;
                }
            }
            return false;
        }

        protected void AddConsoleEntry(ConsoleEntry entry)
        {
            lock (entries)
            {
                entries.Add(entry);
            }
            ConsoleEntryAdded.InvokeSafe(this, new EventArgs<ConsoleEntry>(entry));
        }

        public void InjectOuput(string source, string text)
        {
            AddConsoleEntry(new ConsoleEntry { Contents = text, Source = source, Type = "Console", Timestamp = DateTime.UtcNow });
        }
    }

    #endregion

    #region Host services

    public interface ILogger
    {
        void Warning(string message);
        void Debug(string message);
        void ConsoleOutput(string message);
    }

    public interface IConfigSerializer
    {
        T Load<T>() where T : SettingStore, new();
        void Save(SettingStore store);
    }

    public interface IRunningTasksManager
    {
        RunningTask CreateTask(string name);
    }

    public interface IFeatureManager
    {
        T RequestFeature<T>() where T : class;
    }

    #endregion
}
