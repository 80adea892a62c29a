// The host: does the mod loader's part (loads the plugin with its .cfg from BepInEx/config under the
// working folder), then drives the stand-in game from typed commands and prints what a player sees.
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Single throws unless exactly one ZenLogin type carries BepInPlugin. AddComponent runs the
// constructor, which opens the GUID's .cfg, and then Awake and Start.
var pluginType = Assembly.Load("ZenLogin").GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
var plugin = (BaseUnityPlugin)new GameObject("BepInEx_Manager").AddComponent(pluginType);
// Built once, so its Awake makes the Logout button a single time; the menu command only shows it.
var menu = new GameObject("Menu").AddComponent<Menu>();

string Shown(GameObject go) => go.activeSelf ? "shown" : "hidden";

void PrintTitle()
{
    if (!FejdStartup.instance)
        return;
    var root = FejdStartup.instance.m_mainMenu.transform;
    var sprite = root.Find("Logo/LOGO").GetComponent<Image>().sprite;
    // Sprites made by Sprite.Create keep an empty name, while the title's own logo is named game
    // logo, so an empty name prints as custom. The size prints like (1000.0, 384.0).
    Console.WriteLine($"logo: {(sprite.name == "" ? "custom" : sprite.name)} {sprite.rect.size}; " + string.Join(", ",
        new[] { "Logo/Logo DeepNorth1 .0", "Logo/Ashlands", "Changelog", "Modded", "TopRight" }.Select(p => $"{p} {Shown(root.Find(p).gameObject)}")));
}

while (Console.ReadLine() is { } line)
{
    // A double-quoted run is one word without its quotes, and the rest splits on whitespace: set A
    // "B C" 1 gives set, A, B C, 1. An empty line falls to the help text.
    var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
    switch (words.FirstOrDefault())
    {
        case "boot":
            var loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
            Console.WriteLine($"startup logos: show {loader._showLogos}, skip {loader._skipEnabled}, skippable {loader._logosSkippable}");
            break;
        case "title":
            new GameObject("GuiRoot").AddComponent<FejdStartup>();
            PrintTitle();
            break;
        case "update" when FejdStartup.instance:
            FejdStartup.instance.Update();
            Console.WriteLine($"start button: {FejdStartup.instance.m_csStartButton.transform.Find("Text").GetComponent<TMP_Text>().text}");
            break;
        case "alt" when words.Length == 2:
            _ = words[1] == "down" ? ZInput.Held.Add(KeyCode.LeftAlt) : ZInput.Held.Remove(KeyCode.LeftAlt);
            break;
        case "start" when FejdStartup.instance:
            // Counted before the start so the output can tell whether OnCharacterStart added to
            // the recent list.
            var recent = ServerListGui.instance.m_recentServers.Count;
            FejdStartup.instance.OnCharacterStart();
            Console.WriteLine($"joined: {FejdStartup.instance.m_joinedServer?.ToString() ?? "(none, local start)"}, " +
                              $"password: {FejdStartup.ServerPassword ?? "(null)"}, " +
                              $"added to recent servers: {ServerListGui.instance.m_recentServers.Count > recent}");
            break;
        case "menu":
            menu.Show();
            Console.WriteLine($"logout button: {Shown(menu.m_logoutButton.gameObject)}");
            break;
        case "set" when words.Length == 4:
            // Throws when nothing was bound under that section and key. A differing value is
            // converted to the entry's type, saved and announced through SettingChanged.
            plugin.Config[words[1], words[2]].SetSerializedValue(words[3]);
            PrintTitle();
            break;
        case "wait":
            // Runs pending coroutines to their end, waiting on each yielded download, so an HTTP
            // logo is in place before printing.
            MonoBehaviour.RunCoroutines();
            PrintTitle();
            break;
        case "quit":
            UnityEngine.Object.Destroy(plugin.gameObject);
            return;
        default:
            Console.WriteLine("commands: boot, title, update, alt down|up, start, menu, set <section> <key> <value>, wait, quit");
            break;
    }
}
