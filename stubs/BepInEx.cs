// Stand-in for the BepInEx mod loader: plugin attributes, BaseUnityPlugin, the folder layout and a
// ConfigFile that really reads and writes its ini-style .cfg file. Not the real loader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public readonly string GUID = GUID, Name = Name, Version = Version;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency(string DependencyGUID) : Attribute;

    public static class Paths
    {
        public static string BepInExRootPath = Path.GetFullPath("BepInEx");
        public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
        public static string PluginPath => Path.Combine(BepInExRootPath, "plugins");
    }

    public static class Utility
    {
        public static bool IsNullOrWhiteSpace(this string self) => string.IsNullOrWhiteSpace(self);
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin() =>
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath,
                GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase(string section, string key, string description)
    {
        public readonly string Section = section, Key = key, Description = description;
        public abstract string GetSerializedValue();
        public abstract void SetSerializedValue(string value);
    }

    public class ConfigEntry<T>(ConfigFile file, string section, string key, T value, string description)
        : ConfigEntryBase(section, key, description)
    {
        private T _value = value;

        public event EventHandler SettingChanged;

        public T Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value))
                    return;
                _value = value;
                file.Save();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override string GetSerializedValue() => Convert.ToString(_value);

        /// <summary>
        /// A text that does not convert throws here, whereas BepInEx catches the failure, logs a
        /// warning and keeps the old value.
        /// </summary>
        public override void SetSerializedValue(string value) => Value = (T)Convert.ChangeType(value, typeof(T));
    }

    /// <summary>Keeps the values read until their entry is bound; saves on every bind or change.</summary>
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string, string), string> _read = new();
        private readonly List<ConfigEntryBase> _entries = new();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path))
                return;
            var section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']'))
                    section = line[1..^1];
                else if (!line.StartsWith('#') && line.Split('=', 2) is [var key, var value])
                    _read[(section, key.Trim())] = value.Trim();
            }
        }

        public ConfigEntryBase this[string section, string key] =>
            _entries.First(e => e.Section == section && e.Key == key);

        /// <summary>
        /// Binding the same section and key twice adds a second entry here, whereas BepInEx hands
        /// back the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            _entries.Add(entry);
            if (_read.TryGetValue((section, key), out var text))
                entry.SetSerializedValue(text);
            Save();
            return entry;
        }

        /// <summary>
        /// Each entry gets only its description as comment lines; a BepInEx file also records the
        /// setting type and default value.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            using var writer = new StreamWriter(_path);
            foreach (var group in _entries.GroupBy(e => e.Section))
            {
                writer.WriteLine($"[{group.Key}]\n");
                foreach (var e in group)
                    writer.WriteLine($"## {e.Description.Replace("\r\n", "\n## ")}\n{e.Key} = {e.GetSerializedValue()}\n");
            }
        }
    }
}
