/*
 * Registers the add-on and requires clients to have it with matching versions down to patch level.
 * It loads the configured logo at startup and puts the stored logo back in place each time the
 * title scene opens.
 */
using BepInEx;
using Jotunn.Utils;
using Zen.Lib;

namespace ZenLogin;

[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
[BepInDependency("RenvoTro.Zen.ModLib")]
[BepInDependency(Jotunn.Main.ModGuid)]
[NetworkCompatibility(CompatibilityLevel.ClientMustHaveMod, VersionStrictness.Patch)]
[SynchronizationMode(AdminOnlyStrictness.Always)]
internal class Plugin : ZenMod<Plugin>
{
    public const string PluginName = "ZenLogin";
    public const string PluginVersion = "1.5.3";
    public const string PluginGUID = "RenvoTro.ZenLogin";

    protected override void Setup()
    {
    }

    private void Start()
    {
        // Loads the logo only once here; later changes come through TitleScreen's LogoUrl handler.
        Logo.LoadFrom(Configs.LogoUrl.Value);
    }

    /// <summary>
    /// Covers loads that finished before FejdStartup existed, since SetLogo returned early then.
    /// </summary>
    protected override void TitleScene(bool isFirstBoot) => Logo.SetLogo();

    protected override void WorldStart()
    {
    }

    protected override void Shutdown()
    {
    }
}
