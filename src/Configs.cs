/*
 * Declares the add-on's settings as static config entries under the "General" and "Title Screen"
 * sections, and each patch reads them through Value. Login reads Enabled, ServerAddress and
 * ServerPassword when it builds the start button label and when a character is started. Logo reads
 * ShowStartupLogos only when SceneLoader wakes. TitleScreen subscribes to SettingChanged on
 * LogoUrl and the three title toggles, so those take effect while the game runs. ShowMenuLogout is
 * read each time the pause menu opens.
 */
using BepInEx.Configuration;
using Zen.Lib.Config;

namespace ZenLogin;

internal static class Configs
{
    /// <summary>
    /// Combined in Login.IsValid with the Alt key check and a non-blank ServerAddress; that one
    /// test sets both the start button label and whether a join is queued.
    /// </summary>
    public static readonly ConfigEntry<bool> Enabled = Config.Define(false,
        "General", "Enabled", true,
        "When enabled, automatically connect to the dedicated server after character selection.\r\n" +
        "NOTE: You can temporarily disable this by holding the Alt key before clicking \"Connect\"");

    /// <summary>
    /// Passed unchanged to ServerJoinDataDedicated; a blank or whitespace-only value turns auto
    /// connect off.
    /// </summary>
    public static readonly ConfigEntry<string> ServerAddress = Config.Define(false,
        "General", "Server Address", string.Empty,
        "Host or IP address and port of the dedicated server.  (Example: 127.0.0.1:2457)");

    /// <summary>
    /// A blank or whitespace-only value is sent as a null password rather than as the blank text.
    /// </summary>
    public static readonly ConfigEntry<string> ServerPassword = Config.Define(false,
        "General", "Server Password", string.Empty,
        "If left blank and the server requires a password it will prompt the user for the password.");

    public static readonly ConfigEntry<bool> ShowMenuLogout = Config.Define(true,
        "General", "Show Logout Menu", true,
        "Show the menu option \"Logout\" on the pause menu. (Vanilla: true)\r\n" +
        "If disabled it will force players to quit the game instead of logout.\r\n" +
        "This can be helpful when server admins need to force players to reboot the client.");

    /// <summary>
    /// Read only in SceneLoader.Awake, so a change shows on the next run of that method.
    /// </summary>
    public static readonly ConfigEntry<bool> ShowStartupLogos = Config.Define(false,
        "General", "Show Startup Logos", true,
        "Show the startup logo branding. Turn this off to load the game faster.\r\n" +
        "Also, they are now always skippable via click or button press regardless of this configs's value.");

    /// <summary>
    /// Passed to Logo.LoadFrom after trimming: a value starting with "http" is downloaded, any
    /// other value is loaded from "../config/" plus the value, and a blank value restores the
    /// captured original logo.
    /// </summary>
    public static readonly ConfigEntry<string> LogoUrl = Config.Define(false,
        "Title Screen", "Logo Url", string.Empty,
        "Set the path to a custom main menu title screen logo.\r\n" +
        "It can be a URL or a file path.\r\n" +
        "If it is a file path, it must be relative to: BepInEx/config/ \r\n" +
        "You can create a subfolder if you wish.\r\n" +
        "Must be a .png file.  Default dimensions: 1000x384\r\n" +
        "Example: \r\n" +
        "- YourLogo.png\r\n" +
        "- your_folder/YourLogo.png\r\n" +
        "- https://example.com/your_logo.png");

    /// <summary>
    /// This entry and the next two are reapplied as soon as they change, through TitleScreen's
    /// SettingChanged handlers.
    /// </summary>
    public static readonly ConfigEntry<bool> ShowChangeLog = Config.Define(false,
        "Title Screen", "Show Changelog", false,
        "Show the Changelog Patch Notes on the title screen. (Vanilla: false)");

    public static readonly ConfigEntry<bool> ShowModdedText = Config.Define(false,
        "Title Screen", "Show Modded Text", true,
        "Show the Modded Text Info on the title screen. (Vanilla: true)");

    public static readonly ConfigEntry<bool> ShowMerchStore = Config.Define(false,
        "Title Screen", "Show MerchStore", true,
        "Show the link to the merch store. (Vanilla: true)");
}
