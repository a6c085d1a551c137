/*
 * Main-menu panel that starts a local match or, after signing in, opens the online submenu; Awake
 * finds the matchmaking system and lobby through their singletons or a scene search.
 */
using TMPro;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;

public class PlayMenu : Menu
{
    /* ---------- VARIABLES ---------- */
    // External References
    MatchmakingSystem matchmakingSystem = null;
    GameLobby gameLobby = null;

    /* ---------- METHODS ---------- */
    // Menu Opening and Closing
    public override void Close()
    {
        base.Close();
    }

    // Button Call Methods
    public void OnPlayLocal()
    {
        // Without a matchmaking system, the button does nothing.
        if (!matchmakingSystem)
        {
            return;
        }

        matchmakingSystem.PlayLocalMatch();
    }
    public async void OnPlayOnline()
    {
        // Ignores repeat presses while the submenu is showing.
        if (subMenu.gameObject.activeSelf)
        {
            return;
        }
        // The submenu opens only once authentication completes; if authentication throws, the
        // submenu stays closed.
        await matchmakingSystem.Authenticate();
        // If everything has executed correctly, open the sub menu.
        subMenu.Open();
    }

    // Utility
    protected override void Awake()
    {
        base.Awake();
        matchmakingSystem = MatchmakingSystem.Singleton ?? FindAnyObjectByType<MatchmakingSystem>();
        gameLobby = GameLobby.Singleton ?? FindAnyObjectByType<GameLobby>();
    }
    protected override void Start()
    {
        base.Start();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopAllCoroutines();
    }
}
