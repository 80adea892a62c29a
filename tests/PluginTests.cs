using System.Net;
using System.Net.Sockets;
using BepInEx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenLogin;

namespace Tests;

// One plugin is loaded for the whole run, as once per game; each test gets a fresh title screen.
public class PluginTests
{
    private static readonly string Root = Directory.CreateTempSubdirectory("zenlogin").FullName;
    private static readonly string CfgPath = Path.Combine(Root, "config", "RenvoTro.ZenLogin.cfg");

    static PluginTests()
    {
        // Set before the plugin is loaded, since the BaseUnityPlugin constructor builds its .cfg
        // path from Paths.ConfigPath.
        Paths.BepInExRootPath = Root;
        Directory.CreateDirectory(Path.Combine(Root, "config", "logos"));
        // Bind applies values read from this file; later tests expect ShowStartupLogos and the
        // loader's _showLogos to be false.
        File.WriteAllText(CfgPath, "[General]\nShow Startup Logos = false\n");
        File.WriteAllBytes(Path.Combine(Root, "config", "logos", "mine.png"), Png(640, 200));
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    public PluginTests()
    {
        ZInput.Held.Clear();
        Configs.Enabled.Value = true;
        Configs.ServerAddress.Value = "localhost:2457";
        Configs.ServerPassword.Value = "";
        Configs.LogoUrl.Value = "";
        // Its Awake makes this the new FejdStartup.instance, so Title, Logo and Shown look at this
        // test's screen.
        new GameObject("GuiRoot").AddComponent<FejdStartup>();
    }

    private static FejdStartup Title => FejdStartup.instance;
    private static Sprite Logo => Title.m_mainMenu.transform.Find("Logo/LOGO").GetComponent<Image>().sprite;
    private static bool Shown(string path) => Title.m_mainMenu.transform.Find(path).gameObject.activeSelf;

    private static string StartButtonText()
    {
        // Runs one Update before reading, as a frame would; the tests expect the text to follow
        // the held keys and settings at that moment.
        Title.Update();
        return Title.m_csStartButton.transform.Find("Text").GetComponent<TMPro.TMP_Text>().text;
    }

    /// <summary>
    /// Only the 24 bytes the stub's LoadImage reads: signature, IHDR length and type, then width
    /// and height. HostToNetworkOrder makes these big-endian, so Png(640, 200) ends with 00 00 02
    /// 80 00 00 00 C8.
    /// </summary>
    private static byte[] Png(int width, int height) =>
        [0x89, .. "PNG\r\n\x1a\n\0\0\0\rIHDR"u8, .. BitConverter.GetBytes(IPAddress.HostToNetworkOrder(width)),
            .. BitConverter.GetBytes(IPAddress.HostToNetworkOrder(height))];

    [Theory]
    [InlineData("secret", "secret")]
    [InlineData("  ", null)]
    public void CharacterStartJoinsConfiguredServerWithPassword(string password, string? passedOn)
    {
        Configs.ServerPassword.Value = password;
        Title.OnCharacterStart();
        Assert.Equal("localhost:2457", Title.m_joinedServer?.ToString());
        Assert.Equal(passedOn, FejdStartup.ServerPassword);
    }

    [Fact]
    public void StartButtonReadsConnectWhenAutoConnectApplies() => Assert.Equal("Connect", StartButtonText());

    [Theory]
    [InlineData("alt")]
    [InlineData("disabled")]
    [InlineData("blank address")]
    public void AutoConnectOffLeavesJoinUnqueuedAndButtonReadsStart(string reason)
    {
        // RightAlt is held here, so the right Alt key alone is enough to turn auto-connect off.
        ZInput.Held.UnionWith(reason == "alt" ? [KeyCode.RightAlt] : []);
        Configs.Enabled.Value = reason != "disabled";
        Configs.ServerAddress.Value = reason == "blank address" ? " " : "localhost:2457";
        Assert.Equal("Start", StartButtonText());
        Title.OnCharacterStart();
        Assert.Null(Title.m_joinedServer);
    }

    [Fact]
    public void AutoConnectSkipsOnlyTheNextRecentServersAdd()
    {
        var recent = ServerListGui.instance.m_recentServers;
        var before = recent.Count;
        // Auto-connect leaves the recent list unchanged on this join, yet the very next manual add
        // still goes in.
        Title.OnCharacterStart();
        Assert.Equal(before, recent.Count);
        ServerListGui.instance.AddToRecentServersList(Title.m_joinedServer);
        Assert.Equal(before + 1, recent.Count);
    }

    [Fact]
    public void LogoFromFileOrHttpReplacesTitleLogoAndBlankRestoresIt()
    {
        Configs.LogoUrl.Value = "logos/mine.png";
        Assert.Equal(new Vector2(640, 200), Logo.rect.size);
        Assert.False(Shown("Logo/Logo DeepNorth1 .0") || Shown("Logo/Ashlands"));

        using var server = Serve(HttpStatusCode.OK, Png(300, 100));
        Configs.LogoUrl.Value = server.Prefixes.Single();
        // The download runs on a task; RunCoroutines waits on it and steps the coroutine to its
        // end.
        MonoBehaviour.RunCoroutines();
        Assert.Equal(new Vector2(300, 100), Logo.rect.size);

        Configs.LogoUrl.Value = "";
        Assert.Equal("game logo", Logo.name);
    }

    [Theory]
    [InlineData("logos/missing.png")]
    [InlineData("http")]
    public void MissingFileOrFailedDownloadRestoresOriginalLogo(string source)
    {
        using var server = Serve(HttpStatusCode.NotFound, []);
        // A file logo comes first, so the failure that follows has something to replace and must
        // bring back the game logo.
        Configs.LogoUrl.Value = "logos/mine.png";
        Configs.LogoUrl.Value = source == "http" ? server.Prefixes.Single() : source;
        MonoBehaviour.RunCoroutines();
        Assert.Equal("game logo", Logo.name);
    }

    // Answers one GET on a free loopback port.
    private static HttpListener Serve(HttpStatusCode status, byte[] body)
    {
        // Port 0 lets the system pick a free port; the probe is stopped to release it for
        // HttpListener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        listener.Start();
        // Only the first request is answered; Close sends the body and ends the response.
        listener.GetContextAsync().ContinueWith(t =>
        {
            t.Result.Response.StatusCode = (int)status;
            t.Result.Response.Close(body, false);
        });
        return listener;
    }

    [Fact]
    public void StartupLogosFollowSettingAndAreAlwaysSkippable()
    {
        var loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
        Assert.False(loader._showLogos);
        Assert.True(loader._skipEnabled && loader._logosSkippable);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LogoutButtonFollowsSetting(bool show)
    {
        Configs.ShowMenuLogout.Value = show;
        var menu = new GameObject("Menu").AddComponent<Menu>();
        menu.Show();
        Assert.Equal(show, menu.m_logoutButton.gameObject.activeSelf);
    }

    [Fact]
    public void TitleToggleSettingsApplyOnSetupAndWhenChanged()
    {
        Configs.ShowChangeLog.Value = true;
        Configs.ShowModdedText.Value = false;
        Configs.ShowMerchStore.Value = false;
        // Built after the settings so they apply on setup; the second half changes them on the
        // live screen.
        new GameObject("GuiRoot").AddComponent<FejdStartup>();
        Assert.Equal([true, false, false], new[] { Shown("Changelog"), Shown("Modded"), Shown("TopRight") });

        Configs.ShowChangeLog.Value = false;
        Configs.ShowModdedText.Value = true;
        Configs.ShowMerchStore.Value = true;
        Assert.Equal([false, true, true], new[] { Shown("Changelog"), Shown("Modded"), Shown("TopRight") });
    }

    [Fact]
    public void SettingsAreReadFromAndWrittenToTheCfgFile()
    {
        Assert.False(Configs.ShowStartupLogos.Value);
        Configs.ServerAddress.Value = "written.test:2457";
        Assert.Contains("Server Address = written.test:2457", File.ReadAllText(CfgPath));
    }
}
