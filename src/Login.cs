/*
 * Queues a join to the configured dedicated server when a character is started, provided auto
 * connect is on, an address is set and Alt is not held. The same test relabels the start button on
 * every frame, so the label tells the player which action a click will take. After a join is
 * queued, a one-shot flag makes the next call that adds to the recent servers list be skipped.
 */
using BepInEx;
using HarmonyLib;
using TMPro;
using UnityEngine;
using Zen.Lib;
using static Zen.Logging<ZenLogin.Plugin>;

namespace ZenLogin;

[HarmonyPatch]
internal static class Login
{
    private static bool IsAltKeyPressed =>
        ZInput.GetKey(KeyCode.LeftAlt) ||
        ZInput.GetKey(KeyCode.RightAlt);

    /// <summary>
    /// Evaluated afresh on every access, so holding Alt changes both the label and the click result
    /// at that moment.
    /// </summary>
    private static bool IsValid =>
        Configs.Enabled.Value &&
        !IsAltKeyPressed &&
        !Configs.ServerAddress.Value.IsNullOrWhiteSpace();

    private static void InitConnection()
    {
        var hasServerPassword = !Configs.ServerPassword.Value.IsNullOrWhiteSpace();

        Info(
            $"Connecting to server {Configs.ServerAddress.Value}, with password? {hasServerPassword}"
        );

        // When the password is blank, null is assigned here instead of the blank text.
        FejdStartup.ServerPassword = hasServerPassword ? Configs.ServerPassword.Value : null;
        FejdStartup.instance.m_queuedJoinServer =
            new ServerJoinData(new ServerJoinDataDedicated(Configs.ServerAddress.Value));

        // Set only here. The AddToRecentServersList prefix clears it after skipping one call.
        _disableAddToRecentServersList = true;
    }

    [HarmonyPrefix]
    [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.OnCharacterStart))]
    private static void FejdStartup_OnCharacterStart(FejdStartup __instance)
    {
        if (IsValid)
        {
            InitConnection();
            return;
        }

        Info("Auto connect disabled");
    }

    [HarmonyPostfix]
    [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.Update))]
    private static void FejdStartup_Update(FejdStartup __instance)
    {
        var text = IsValid
            ? "$menu_connect"
            : "$menu_start";

        // Runs on every Update and expects the button to have a child named "Text" carrying a
        // TMP_Text.
        __instance.m_csStartButton
            .transform
            .Find("Text")
            .GetComponent<TMP_Text>()
            .text = text.Localize();
    }

    private static bool _disableAddToRecentServersList;

    [HarmonyPrefix]
    [HarmonyPatch(typeof(ServerListGui), nameof(ServerListGui.AddToRecentServersList))]
    private static bool ServerListGui_AddToRecentServersList()
    {
        // Skips the original exactly once per queued join. For example, the flag is true, so the
        // call is skipped and the flag becomes false, and later calls run normally. Harmony skips
        // the original when a prefix returns false; a ref __runOriginal parameter fails to patch.
        var runOriginal = !_disableAddToRecentServersList;
        _disableAddToRecentServersList = false;
        return runOriginal;
    }
}
