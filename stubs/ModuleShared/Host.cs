// Stand-in for the parts that AMP itself hands a module (logger, config serializer, task and feature managers)
// and for its settings page's change of a setting; used by the host stand-in (stubs/AMPHost) and the tests.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace ModuleShared
{
    public class HostLogger : ILogger
    {
        private readonly TextWriter output;

        public HostLogger(TextWriter output)
        {
            this.output = TextWriter.Synchronized(output);
        }

        public void Warning(string message) { Write("Warning", message); }
        public void Debug(string message) { Write("Debug", message); }
        public void ConsoleOutput(string message) { Write("ConsoleOutput", message); }

        private void Write(string level, string message)
        {
            output.WriteLine($"[{level}] {message}");
        }
    }

    // Saves a setting store as JSON to one file and loads it back into the objects a new store's constructor made.
    public class HostConfigSerializer : IConfigSerializer
    {
        private readonly string path;

        public HostConfigSerializer(string path)
        {
            this.path = path;
        }

        public T Load<T>() where T : SettingStore, new()
        {
            var store = new T();
            if (File.Exists(path))
            {
                JsonConvert.PopulateObject(File.ReadAllText(path), store);
            }
            return store;
        }

        public void Save(SettingStore store)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(store, Formatting.Indented));
        }
    }

    public class HostTaskManager : IRunningTasksManager
    {
        public RunningTask CreateTask(string name)
        {
            return new RunningTask(name);
        }
    }

    public class HostFeatureManager : IFeatureManager
    {
        private readonly object[] features;

        public HostFeatureManager(params object[] features)
        {
            this.features = features;
        }

        public T RequestFeature<T>() where T : class
        {
            return features.OfType<T>().FirstOrDefault();
        }
    }

    public static class HostSettings
    {
        // Sets "Section.Field" of the module's settings from text, as AMP's settings page does; returns the new value.
        public static object Set(AppModule module, IConfigSerializer config, string node, string value)
        {
            var names = node.Split('.', 2);
            foreach (var store in module.SettingStores)
            {
                if (store.GetType().GetField(names[0])?.GetValue(store) is SettingSectionStore section)
                {
                    var field = section.GetType().GetField(names.Last()) ?? throw new ArgumentException($"No setting {node}");
                    var type = field.FieldType;
                    var parsed = type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    field.SetValue(section, parsed);
                    section.RaiseSettingModified();
                    config.Save(store);
                    return parsed;
                }
            }
            throw new ArgumentException($"No setting section {names[0]}");
        }
    }
}
