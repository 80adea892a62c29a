// Stand-in for the Jotunn modding library: the plugin's attributes (server version checks are not
// rebuilt) and AssetUtils.LoadSpriteFromFile, which really reads a PNG.
using System;
using System.IO;
using BepInEx;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { ClientMustHaveMod }

    public enum VersionStrictness { Patch }

    public enum AdminOnlyStrictness { Always }

    public class NetworkCompatibilityAttribute(CompatibilityLevel level, VersionStrictness strictness) : Attribute;

    public class SynchronizationModeAttribute(AdminOnlyStrictness strictness) : Attribute;

    public static class AssetUtils
    {
        /// <summary>A relative path is taken from the plugins folder; null when the file is missing or no PNG.</summary>
        public static Sprite LoadSpriteFromFile(string spritePath, Vector2 pivot)
        {
            var path = Path.GetFullPath(spritePath, Paths.PluginPath);
            var texture = new Texture2D(2, 2);
            if (!File.Exists(path) || !texture.LoadImage(File.ReadAllBytes(path)))
                return null;
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), pivot);
        }
    }
}
