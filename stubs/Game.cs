// Stand-in for the game's classes that the plugin patches or reads. Each Awake builds the children
// the scene would hold; a join is only recorded.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ServerJoinDataDedicated(string address)
{
    public override string ToString() => address;
}

public class ServerJoinData(ServerJoinDataDedicated dedicated)
{
    public override string ToString() => dedicated.ToString();
}

public class ServerListGui
{
    public static readonly ServerListGui instance = new();
    public readonly List<ServerJoinData> m_recentServers = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddToRecentServersList(ServerJoinData data) => m_recentServers.Add(data);
}

public static class ZInput
{
    /// <summary>The keyboard: keys held down now.</summary>
    public static readonly HashSet<KeyCode> Held = new();

    public static bool GetKey(KeyCode key) => Held.Contains(key);
}

public class FejdStartup : MonoBehaviour
{
    public static FejdStartup instance;
    public static string ServerPassword;
    public ServerJoinData m_queuedJoinServer;
    public ServerJoinData m_joinedServer;
    public GameObject m_mainMenu, m_csStartButton, m_changeLog, m_moddedText;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        m_mainMenu = new GameObject("Menu", transform);
        new GameObject("TopRight", m_mainMenu.transform);
        var logo = new GameObject("Logo", m_mainMenu.transform).transform;
        var image = new GameObject("LOGO", logo).AddComponent<Image>();
        image.sprite = Sprite.Create(new Texture2D(1000, 384), new Rect(0, 0, 1000, 384), Vector2.one * .5f);
        image.sprite.name = "game logo";
        new GameObject("Logo DeepNorth1 .0", logo);
        new GameObject("Ashlands", logo);
        m_csStartButton = new GameObject("Start", m_mainMenu.transform);
        new GameObject("Text", m_csStartButton.transform).AddComponent<TMP_Text>();
        m_changeLog = new GameObject("Changelog", m_mainMenu.transform);
        m_moddedText = new GameObject("Modded", m_mainMenu.transform);
        SetupGui();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupGui() => m_changeLog.SetActive(false);

    /// <summary>
    /// Update has an empty body in this stub, unlike the game's title screen, which does its
    /// per-frame work here; calling it changes nothing unless something has patched it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCharacterStart()
    {
        m_joinedServer = m_queuedJoinServer;
        m_queuedJoinServer = null;
        if (m_joinedServer != null)
            ServerListGui.instance.AddToRecentServersList(m_joinedServer);
    }
}

public class SceneLoader : MonoBehaviour
{
    public bool _showLogos = true, _skipEnabled, _logosSkippable;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() { }
}

public class Menu : MonoBehaviour
{
    public Button m_logoutButton;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() => m_logoutButton = new GameObject("Logout", transform).AddComponent<Button>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show() => gameObject.SetActive(true);
}
