// Stand-in for the Zen.Lib helper library (RenvoTro.Zen.ModLib), written from the plugin's calls:
// the mod base class and its lifecycle, config definitions, console logging and localisation.
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using HarmonyLib;

namespace Zen.Lib
{
    public abstract class ZenMod<T> : BaseUnityPlugin where T : ZenMod<T>
    {
        private static bool _titleSeen;
        private Harmony _harmony;

        public static T Instance { get; private set; }

        protected void Awake()
        {
            Instance = (T)this;
            Lib.Config.Config.File = Config;
            _harmony = new Harmony(GetType().GetCustomAttribute<BepInPlugin>().GUID);
            _harmony.PatchAll(GetType().Assembly);
            _harmony.Patch(AccessTools.Method(typeof(FejdStartup), nameof(FejdStartup.Awake)),
                postfix: new HarmonyMethod(typeof(ZenMod<T>), nameof(OnTitleScene)));
            Setup();
        }

        private static void OnTitleScene()
        {
            Instance.TitleScene(!_titleSeen);
            _titleSeen = true;
        }

        protected void OnDestroy()
        {
            Shutdown();
            _harmony.UnpatchAll(_harmony.Id);
        }

        protected abstract void Setup();
        protected abstract void TitleScene(bool isFirstBoot);
        protected abstract void WorldStart();
        protected abstract void Shutdown();
    }

    public static class StringExtensions
    {
        /// <summary>The game's English text for the tokens the plugin shows.</summary>
        private static readonly Dictionary<string, string> English = new() { ["$menu_connect"] = "Connect", ["$menu_start"] = "Start" };

        public static string Localize(this string text) => English.GetValueOrDefault(text, text);
    }
}

namespace Zen.Lib.Config
{
    public static class Config
    {
        internal static BepInEx.Configuration.ConfigFile File;

        /// <summary>Server sync of admin-only entries is not rebuilt, so isAdminOnly is not used here.</summary>
        public static BepInEx.Configuration.ConfigEntry<T> Define<T>(bool isAdminOnly, string section, string key, T defaultValue, string description) =>
            File.Bind(section, key, defaultValue, description);
    }
}

namespace Zen
{
    public static class Logging<T>
    {
        private static readonly string Source = typeof(T).GetCustomAttribute<BepInPlugin>().Name;

        public static void Info(string message) => System.Console.WriteLine($"[Info   :{Source}] {message}");
        public static void Warning(string message) => System.Console.WriteLine($"[Warning:{Source}] {message}");
    }
}
