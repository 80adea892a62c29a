/*
 * After the pause menu opens, shows or hides its logout button according to ShowMenuLogout.
 */
using HarmonyLib;

namespace ZenLogin;

[HarmonyPatch]
internal static class MenuPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(typeof(Menu), nameof(Menu.Show))]
    private static void Menu_Show(Menu __instance) =>
        __instance.m_logoutButton?.gameObject.SetActive(Configs.ShowMenuLogout.Value);
}
