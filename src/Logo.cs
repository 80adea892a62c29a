/*
 * Swaps the main menu title logo for a sprite loaded from a file or downloaded from the web, and
 * falls back to the game's own sprite when loading fails or the setting is blank. LoadFrom chooses
 * the source. Both loaders store their result in _logo and call SetLogo, which only acts once
 * FejdStartup exists, so TitleScene calls SetLogo again later. The first time a custom sprite is
 * applied, the original is captured in _valheimLogo, and ResetLogo restores it from there. A
 * SceneLoader patch also controls the startup logos.
 */
using System.Collections;
using BepInEx;
using HarmonyLib;
using Jotunn.Utils;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zen.Lib;
using static Zen.Logging<ZenLogin.Plugin>;

namespace ZenLogin;

[HarmonyPatch]
internal static class Logo
{
    public static void LoadFrom(string urlOrFile)
    {
        urlOrFile = urlOrFile.Trim();

        if (urlOrFile.IsNullOrWhiteSpace())
        {
            ResetLogo();
            return;
        }

        // This is a prefix match, so both http and https addresses take the web path.
        if (urlOrFile.StartsWith("http"))
        {
            LoadFromWeb(urlOrFile);
            return;
        }

        LoadFromFile(urlOrFile);
    }

    /// <summary>
    /// The sprite to display. It stays null until a load succeeds, or until ResetLogo copies in the
    /// captured original.
    /// </summary>
    private static Sprite? _logo;

    private static void LoadFromFile(string filePath)
    {
        Info($"Load logo from file: {filePath}");

        // A failed load leaves _logo falsy, which sends control to ResetLogo.
        _logo = AssetUtils.LoadSpriteFromFile("../config/" + filePath, Vector2.one * .5f);
        if (!_logo)
        {
            ResetLogo();
            return;
        }

        SetLogo();
    }

    /// <summary>
    /// Runs as a coroutine on the plugin, so the result is applied whenever the download finishes,
    /// which may be after the title screen is already shown.
    /// </summary>
    private static void LoadFromWeb(string url) =>
        Plugin.Instance.StartCoroutine(Download(url));

    private static IEnumerator Download(string url)
    {
        Info($"Downloading logo from url: {url}");

        // The using declaration disposes the request when the coroutine ends, including on the
        // yield break paths.
        using var req = UnityWebRequestTexture.GetTexture(url);
        // Timeout is in seconds.
        req.timeout = 20;
        req.redirectLimit = 5;

        yield return req.SendWebRequest();

        if (req.result != UnityWebRequest.Result.Success)
        {
            Warning($"Failed to load logo from url '{url}': " + req.error);
            ResetLogo();

            yield break;
        }

        var texture = DownloadHandlerTexture.GetContent(req);
        if (!texture)
        {
            Warning($"Invalid texture data from '{url}'");
            ResetLogo();

            yield break;
        }

        // Uses the full texture as the sprite rectangle and sets the pivot at the centre (0.5,
        // 0.5).
        _logo = Sprite.Create(texture,
            new Rect(0, 0, texture.width, texture.height),
            Vector2.one * .5f);

        Info($"Download complete. Logo dimensions: {_logo.rect.size}");
        SetLogo();
    }

    /// <summary>
    /// Filled from the title image the first time SetLogo runs with a sprite. Until then ResetLogo
    /// sets _logo to null and SetLogo does nothing.
    /// </summary>
    private static Sprite? _valheimLogo;

    public static void SetLogo()
    {
        if (!_logo)
            return;

        if (!FejdStartup.instance)
            return;

        Info("Set logo");

        // The path lookups below expect these children under the main menu; Find on "Logo/LOGO"
        // has no null check.
        var mainMenu = FejdStartup.instance.m_mainMenu.transform;

        var image = mainMenu.Find("Logo/LOGO").GetComponent<Image>();
        image.gameObject.SetActive(true);

        // Remove these 2 because if left over, it's still shown
        // and it's above valheim's custom logo
        var deepNorthLogo = mainMenu.Find("Logo/Logo DeepNorth1 .0");
        if (deepNorthLogo)
            deepNorthLogo.gameObject.SetActive(false);

        var ashlandsLogo = mainMenu.Find("Logo/Ashlands");
        if (ashlandsLogo)
            ashlandsLogo.gameObject.SetActive(false);

        // Store the original so we can revert when needed
        if (!_valheimLogo)
            _valheimLogo = image.sprite;

        // On a reset, _logo is the captured original, so the game sprite comes back while the two
        // extra logos stay hidden.
        image.sprite = _logo;
    }

    private static void ResetLogo()
    {
        Info("Reset main menu logo");
        _logo = _valheimLogo;
        SetLogo();
    }

    [HarmonyPostfix]
    [HarmonyPatch(typeof(SceneLoader), nameof(SceneLoader.Awake))]
    private static void SceneLoader_Awake(SceneLoader __instance)
    {
        // The startup logos show according to the setting, and skipping is switched on regardless
        // of it.
        __instance._showLogos = Configs.ShowStartupLogos.Value;
        __instance._skipEnabled = true;
        __instance._logosSkippable = true;
    }
}
