/*
 * Handles the in-match side-panel buttons for reset, return to main menu and quit. The main-menu
 * button raises LeaveMatchEvent, which Awake subscribes to LeaveMatch, so the scene change runs
 * ahead of callbacks registered later through RegisterCallbackWithLeaveEvent.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SidePanelMenuButtons : NetworkBehaviour
{
    private UnityEvent LeaveMatchEvent = new UnityEvent();
    private GameManager gameManager = null;
    private MatchmakingSystem matchmakingSystem = null;

    public void OnResetGame()
    {
        gameManager.ResetGame();
    }
    public void OnLoadMainMenu()
    {
        LeaveMatchEvent?.Invoke();
    }
    public void OnQuitGame()
    {
        Application.Quit();
    }

    /* ---------- PLAYER RELATED EVENTS ---------- */
    public void RegisterCallbackWithLeaveEvent(UnityAction callback)
    {
        LeaveMatchEvent.AddListener(callback);
    }

    /* ---------- UTILITY ---------- */
    private void Awake()
    {
        LeaveMatchEvent.AddListener(LeaveMatch);
    }
    private void Start()
    {
        // Looked up in Start, so the tagged manager has already run its Awake.
        gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
        matchmakingSystem = MatchmakingSystem.Singleton ?? FindAnyObjectByType<MatchmakingSystem>();
    }

    // General Utility
    /// <summary>
    /// Loads the correct version of the main menu scene depending on the type of match that took place.
    /// </summary>
    private void LeaveMatch()
    {
        if(!matchmakingSystem)
        {
            // With no matchmaking system found, the main menu scene loads directly and replaces
            // every loaded scene.
            SceneManager.LoadScene("Main Menu", LoadSceneMode.Single);
            return;
        }

        matchmakingSystem.LoadMainMenu(true, LoadSceneMode.Single, false);
    }
}
