/*
 * Applies the three title-screen visibility settings each time FejdStartup.SetupGui finishes and
 * whenever one of them changes. The static constructor subscribes these handlers, and also reloads
 * the logo when LogoUrl changes.
 */
using HarmonyLib;

namespace ZenLogin;

[HarmonyPatch]
internal static class TitleScreen
{
    [HarmonyPostfix]
    [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.SetupGui))]
    private static void FejdStartup_SetupGui() => ApplyConfig();

    /// <summary>
    /// With an explicit static constructor, these subscriptions are made just before the class is
    /// first used.
    /// </summary>
    static TitleScreen()
    {
        Configs.LogoUrl.SettingChanged += (_, _) =>
            Logo.LoadFrom(Configs.LogoUrl.Value);

        Configs.ShowChangeLog.SettingChanged += (_, _) => ApplyConfig();
        Configs.ShowModdedText.SettingChanged += (_, _) => ApplyConfig();
        Configs.ShowMerchStore.SettingChanged += (_, _) => ApplyConfig();
    }

    private static void ApplyConfig()
    {
        // Without a title screen, changes are ignored here and picked up at the next SetupGui.
        if (!FejdStartup.instance)
            return;

        ShowChangeLog(Configs.ShowChangeLog.Value);
        ShowModdedText(Configs.ShowModdedText.Value);
        ShowMerchStore(Configs.ShowMerchStore.Value);
    }

    private static void ShowMerchStore(bool isVisible)
    {
        // Found by path and skipped if missing, unlike the two fields below.
        var merchContainer = FejdStartup.instance.transform.Find("Menu/TopRight");
        if (merchContainer)
            merchContainer.gameObject.SetActive(isVisible);
    }

    private static void ShowChangeLog(bool isVisible) =>
        FejdStartup.instance.m_changeLog.SetActive(isVisible);

    private static void ShowModdedText(bool isVisible) =>
        FejdStartup.instance.m_moddedText.SetActive(isVisible);
}
