/*
 * Drives the lobby screen through three flows that share one set of panels: searching for lobbies
 * by name, hosting a new lobby once a name and an optional password pass validation, and joining a
 * selected search result. Each flow awaits the matchmaking system and the game lobby. It then
 * reads ConnectedLobby to decide whether to show the connected lobby's details or restore the
 * search or host panels, and disconnects again if Close ran during the wait. Search and join are
 * throttled by timers counted down in Update, while lobby creation is throttled by a coroutine.
 * Callbacks registered with the game lobby in Awake hide and clear the lobby details when this
 * client or another one disconnects.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Unity.Services.Lobbies.Models;

public class LobbyMenu : Menu
{
    [Tooltip("The input field component that's used for entering a lobby's name.")]
    [SerializeField] TMP_InputField lobbyTextInputField = null;

    [Tooltip("The parent game-object that contains all the host settings related game-objects.")]
    [SerializeField] GameObject hostSettingsArea = null;

    [Tooltip("The game-object that contains all the settings for hosting a new lobby.")]
    [SerializeField] GameObject hostSettings = null;

    [Tooltip("The game-object that displays a message on-screen while a lobby is in the process of being created.")]
    [SerializeField] GameObject hostingLobbyMessage = null;

    [Tooltip("The text component that displays a lobby's intended name when hosting.")]
    [SerializeField] TextMeshProUGUI lobbyNameSetting = null;

    [Tooltip("The input field component that's used for entering a lobby's password when hosting a lobby.")]
    [SerializeField] TMP_InputField hostPasswordInputField = null;

    [Tooltip("The button that verifies a new lobby should be created.")]
    [SerializeField] Button confirmCreateLobbyButton = null;
    /// <summary>
    /// Upper bound on a trimmed lobby name's length, checked both when creating and when searching,
    /// so a 21-character name is rejected.
    /// </summary>
    const int maximumTextLength = 20;
    /// <summary>
    /// Smallest accepted length for a non-empty password when hosting or joining; an empty password
    /// skips this check, so a 7-character password fails but no password passes.
    /// </summary>
    const int minimumPasswordLength = 8;
    /// <summary>
    /// Handle to the running CreateLobbyCooldown coroutine, kept so that a new cooldown can stop
    /// the previous one instead of running two at once.
    /// </summary>
    Coroutine createLobbyCooldownCoroutine = null;
    /// <summary>
    /// Seconds the confirm-create button stays disabled after the last StartCreateLobbyCooldown
    /// call.
    /// </summary>
    const float createNewLobbyCooldown = 3;

    [Tooltip("The base game-object that contains the elements for searching for and creating a lobby.")]
    [SerializeField] GameObject searchBarArea = null;

    [Tooltip("The base game-object that contains the details about the lobbies that have been searched for.")]
    [SerializeField] GameObject lobbySearchResultsArea = null;

    [Tooltip("The game-object that displays a message on-screen while the client is searching for a lobby.")]
    [SerializeField] GameObject searchingMessage = null;

    /// <summary>
    /// ShowLobbies indexes the result arrays below in parallel with these entries, so each needs at
    /// least as many elements.
    /// </summary>
    [Tooltip("The game-objects that display details about individual lobby search results.")]
    [SerializeField] GameObject[] lobbySearchResults = null;
    /// <summary>
    /// Id and name of the result clicked in OnSelectLobby. Both are cleared when results are
    /// redrawn, a lobby is entered or the menu closes, and OnJoin refuses to run while either is
    /// empty.
    /// </summary>
    string selectedLobbysId = "";
    string selectedLobbysName = "";

    [Tooltip("The text element that displays a message on-screen after searching for a lobby.")]
    [SerializeField] TextMeshProUGUI searchResultsMessage = null;

    [Tooltip("The game-objects that display the names for each lobby in the lobby search results.")]
    [SerializeField] TextMeshProUGUI[] lobbySearchResultName = null;

    /// <summary>
    /// ShowLobbies sets each image's sprite from passwordProtectedIcons.
    /// </summary>
    [Tooltip("The game-objects that display the names for each lobby in the lobby search results.")]
    [SerializeField] Image[] lobbySearchResultLockedIcon = null;

    [Tooltip("The game-objects that display the player count for each lobby in the lobby search results.")]
    [SerializeField] TextMeshProUGUI[] lobbySearchResultPlayerCount = null;

    [Tooltip("The game-objects that display the codes for each lobby in the lobby search results.")]
    [SerializeField] TextMeshProUGUI[] lobbySearchResultId = null;
    [Tooltip("The button that initiates a search for a lobby.")]
    [SerializeField] Button searchButton = null;

    [Tooltip("The input field component that's used for entering a lobby's password when joining a lobby.")]
    [SerializeField] TMP_InputField joinPasswordInputField = null;

    [Tooltip("The button for joining a lobby.")]
    [SerializeField] Button joinButton = null;

    [Tooltip("The join lobby button's background image.")]
    [SerializeField] Image joinButtonBackground = null;

    [Tooltip("The game-object that displays a message on-screen while the client is in the process of joining a lobby.")]
    [SerializeField] GameObject joiningLobbyMessage = null;
    /// <summary>
    /// True while a search request is being awaited; the search cooldown only starts counting once
    /// this goes back to false.
    /// </summary>
    bool isSearchingForALobby = false;
    /// <summary>
    /// Seconds left before another search is allowed. It is set to maximumSearchCooldownTimer when
    /// a search starts and counted down by SearchCooldown only after the search finishes, so with 3
    /// the button returns about 3 seconds after the results arrive.
    /// </summary>
    float searchCooldownTimer = 0;
    float maximumSearchCooldownTimer = 3;
    /// <summary>
    /// Same pair as for search, used for joining: the flag blocks re-entry during the awaits and
    /// the timer counts down only afterwards.
    /// </summary>
    bool isJoiningALobby = false;
    float joinCooldownTimer = 0;
    float maximumJoinCooldownTimer = 3;

    /// <summary>
    /// Indexed by the lobby's HasPassword flag converted to an int, so entry 0 is shown for open
    /// lobbies and entry 1 for protected ones.
    /// </summary>
    [Tooltip("Contains all the icons that show whether or not a lobby is password protected.")]
    [SerializeField] Sprite[] passwordProtectedIcons = null;

    [Tooltip("The base game-object that contains all the current lobby's details.")]
    [SerializeField] GameObject lobbyDetails = null;

    [Tooltip("The text component that displays the lobby's name.")]
    [SerializeField] TextMeshProUGUI connectedLobbyName = null;

    [Tooltip("The text component that displays the lobby's password.")]
    [SerializeField] TextMeshProUGUI connectedLobbyPassword = null;

    /// <summary>
    /// Player slots: index 0 is the host and index 1 holds any other player, as chosen in
    /// RefreshLobbyDetails; playerNames, playerIcons and readyStateToggleButtons use the same
    /// indexing.
    /// </summary>
    [Tooltip("The parent game-objects that contain all the details about a player in the lobby.")]
    [SerializeField] GameObject[] playerDetails = null;

    [Tooltip("All text components that displays a player's name.")]
    [SerializeField] TextMeshProUGUI[] playerNames = null;
    public Toggle[] ReadyStateToggleButtons { get { return readyStateToggleButtons; } private set { } }
    [SerializeField] Toggle[] readyStateToggleButtons = null;

    [Tooltip("The icons that can represent the players in the lobby.")]
    [SerializeField] Image[] playerIcons = null;

    /// <summary>
    /// Chosen by slot index rather than by player, so the host always gets the first icon and the
    /// other player the second.
    /// </summary>
    [Tooltip("A list of icons that can represent a player.")]
    [SerializeField] Sprite[] selectablePlayerIcons = null;

    /// <summary>
    /// Holds the listeners added through SubscribeToOnLeave; OnLeave invokes them, and Close calls
    /// OnLeave.
    /// </summary>
    UnityEvent onLeaveEvent = new UnityEvent();
    /// <summary>
    /// Set by Close and cleared by Open. The host and join flows read it after their awaits to
    /// detect that the menu was closed in the meantime.
    /// </summary>
    bool lobbyMenuClosed = false;
    /// <summary>
    /// Guards the subscriptions in Awake, which DisplayConnectedLobby can call again, so that no
    /// callback is added twice.
    /// </summary>
    bool callbacksRegisteredWithEvents = false;
    GameLobby gameLobby = null;
    MatchmakingSystem matchmakingSystem = null;
    ErrorMessage errorMessage = null;

    //Functions.
    #region Unity Functions.
    protected override void Awake()
    {
        base.Awake();

        // Each reference comes from the type's Singleton, or from a scene search when that is
        // null. A reference is looked up only while it is still unset, so repeated Awake calls
        // keep the first object found.
        if (!gameLobby) { gameLobby = GameLobby.Singleton ?? FindAnyObjectByType<GameLobby>(); }
        if (!matchmakingSystem) { matchmakingSystem = MatchmakingSystem.Singleton ?? FindAnyObjectByType<MatchmakingSystem>(); }
        if (!errorMessage) { errorMessage = ErrorMessage.Singleton ?? FindAnyObjectByType<ErrorMessage>(); }

        #region Event Setup.
        if (!callbacksRegisteredWithEvents)
        {
            // Two handlers run on this client's own disconnect: one swaps the lobby details back
            // to the search bar, and the other clears the name, password and player slots.
            gameLobby.SubscribeToClientDisconnected(DisconnectCallback);
            gameLobby.SubscribeToClientDisconnected(ClearLobbyDetails);
            // When another client leaves, only that player's slot is cleared.
            gameLobby.SubscribeToAnotherClientDisconnected(AnotherClientDisconnected);

            callbacksRegisteredWithEvents = true;
        }
        #endregion
    }

    protected override void Start() { base.Start(); }

    protected override void Update()
    {
        base.Update();

        // Both cooldowns tick every frame, but each returns early while its request is in flight
        // or once its timer is at zero.
        SearchCooldown();
        JoinCooldown();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops CreateLobbyCooldown so that it cannot touch the confirm button after this menu is
        // destroyed.
        StopAllCoroutines();
        createLobbyCooldownCoroutine = null;
    }
    #endregion

    #region Interface Functions.
    public override void Open()
    {
        base.Open();

        // Open always returns to the search bar; DisplayConnectedLobby hides it again straight
        // afterwards when a lobby is already connected.
        searchBarArea.SetActive(true);

        lobbyMenuClosed = false;
    }

    public override void Close()
    {
        base.Close();
        // Leaving is part of closing: listeners are notified and the local player's slot is reset
        // before the selection is dropped.
        OnLeave();
        selectedLobbysId = "";
        selectedLobbysName = "";
        // OnHost and OnJoin check this when their awaits finish, so a lobby entered after the menu
        // closed is left again.
        lobbyMenuClosed = true;
    }

    public void SubscribeToOnLeave(UnityAction callback) { onLeaveEvent.AddListener(callback); }

    /// <summary>
    /// First step of hosting. It validates the lobby name field and, on success, swaps the search
    /// bar for the host settings and copies the trimmed name into lobbyNameSetting, which OnHost
    /// later reads as the name. Each failure shows an error and hides the host settings area.
    /// </summary>
    public void OnCreateLobby()
    {
        if (gameLobby.ConnectedLobby != null)
        {
            errorMessage.SetMessage("You're already connected to a lobby, cannot create a new one.");
            hostSettingsArea.SetActive(false);
            return;
        }

        // Trim(' ') removes only space characters: "  Room  " becomes "Room", and a field of
        // spaces becomes empty, which is rejected below.
        string trimmedLobbyText = lobbyTextInputField.text.Trim(' ');//Remove leading and trailing whitespace characters.

        if (string.IsNullOrEmpty(trimmedLobbyText))
        {
            errorMessage.SetMessage("Cannot create a lobby without a name.");
            hostSettingsArea.SetActive(false);
            return;
        }
        else if (!string.IsNullOrEmpty(trimmedLobbyText) && trimmedLobbyText.Length > maximumTextLength)
        {
            errorMessage.SetMessage("The lobby name is too long. The maximum length is: " + maximumTextLength + " characters.");
            hostSettingsArea.SetActive(false);
            return;
        }
        else
        {
            searchBarArea.SetActive(false);//Hide the searching UI.
            hostSettingsArea.SetActive(true);
            hostSettings.SetActive(true);
            lobbyNameSetting.text = trimmedLobbyText;
        }
    }

    /// <summary>
    /// Second step of hosting: validates the optional password and passes it to OnHost. An empty
    /// field means no password and a field of only spaces is rejected. Otherwise the trimmed text
    /// needs at least minimumPasswordLength characters, so "abc" fails and "abcdefgh" passes.
    /// </summary>
    public void OnConfirmHostingLobby()
    {
        if (gameLobby.ConnectedLobby != null)
        {
            errorMessage.SetMessage("You're already connected to a lobby, cannot create a new one.");
            return;
        }

        string trimmedPassword = hostPasswordInputField.text.Trim(' ');//Remove leading and trailing whitespace characters.

        //Check that a password was entered and if it is valid.
        if (hostPasswordInputField.text != "" && string.IsNullOrEmpty(trimmedPassword))
        {
            errorMessage.SetMessage("The password is invalid. Lowercase or uppercase letters, and digits are all valid.");
        }
        else if (!string.IsNullOrEmpty(trimmedPassword) && trimmedPassword.Length < minimumPasswordLength)
        {
            errorMessage.SetMessage("The password is too short. The minimum length is: " + minimumPasswordLength + " characters.");
        }
        else { OnHost(trimmedPassword); }
    }

    /// <summary>
    /// Returns from the host settings to the search bar and leaves the name field as it was.
    /// </summary>
    public void OnCancelHostingLobby()
    {
        hostSettingsArea.SetActive(false);
        searchBarArea.SetActive(true);
    }

    /// <summary>
    /// Disables the confirm button and restarts the delay, so repeated calls push the re-enable
    /// back: a call at 0s and another at 2s re-enable the button at 5s.
    /// </summary>
    public void StartCreateLobbyCooldown()
    {
        confirmCreateLobbyButton.interactable = false;

        // Stopping the old coroutine keeps it from re-enabling the button early.
        if (createLobbyCooldownCoroutine != null)
        {
            StopCoroutine(createLobbyCooldownCoroutine);
            createLobbyCooldownCoroutine = null;
        }

        createLobbyCooldownCoroutine = StartCoroutine(CreateLobbyCooldown());
    }

    /// <summary>
    /// Validates the lobby name field the same way as creating, then awaits a search using that
    /// text and shows the results. The button stays disabled during the search and comes back once
    /// SearchCooldown has run the timer out afterwards.
    /// </summary>
    public async void OnSearch()
    {

        // Re-entry is blocked both during the await and during the cooldown that follows it.
        if (isSearchingForALobby || searchCooldownTimer > 0) { return; }//Skip searching if the player has to wait a little bit longer.

        if (gameLobby.ConnectedLobby != null)
        {
            errorMessage.SetMessage("Please leave the current lobby before searching for another.");
            return;
        }

        string trimmedLobbyText = lobbyTextInputField.text.Trim(' ');//Remove leading and trailing whitespace characters.

        if (string.IsNullOrEmpty(trimmedLobbyText))
        {
            errorMessage.SetMessage("Cannot search for a lobby without a name.");
            return;
        }
        else if (!string.IsNullOrEmpty(trimmedLobbyText) && trimmedLobbyText.Length > maximumTextLength)
        {
            errorMessage.SetMessage("The lobby name is too long. The maximum length is: " + maximumTextLength + " characters.");
            return;
        }

        //Change the searching state.
        isSearchingForALobby = true;
        // The timer is set here but counts down only after isSearchingForALobby goes false, so the
        // wait is measured from the moment the results arrive.
        searchCooldownTimer = maximumSearchCooldownTimer;

        //Toggle required button's interactivity.
        searchButton.interactable = false;

        searchingMessage.SetActive(true);//Show the searching for lobby message.

        // Passes the trimmed text with the CONTAINS operator from the Unity Lobby query options.
        List<Lobby> foundLobbies = await matchmakingSystem.SearchForLobby(trimmedLobbyText, QueryFilter.OpOptions.CONTAINS);//Search for the lobbies.

        searchingMessage.SetActive(false);//Hide the searching for lobby message.

        isSearchingForALobby = false;
        // The list may be null or empty; ShowLobbies then hides every entry and shows the
        // no-results message.
        ShowLobbies(foundLobbies);//Display the found lobbies.
    }

    /// <summary>
    /// Joins the lobby chosen in OnSelectLobby with the password field, after the same password
    /// checks as hosting. Authentication and the join are awaited in order, then ConnectedLobby
    /// decides between showing the lobby details and restoring the search panels.
    /// </summary>
    public async void OnJoin()
    {
        if (gameLobby.ConnectedLobby != null)
        {
            errorMessage.SetMessage("Please leave the current lobby before joining a new one.");
            return;
        }

        // This is checked after the already-connected test, so a connected player gets that error
        // even while a join is running.
        if (isJoiningALobby) { return; }//Skip joining if a lobby is already being joined.

        //Make sure a lobby has been selected by the player.
        if (string.IsNullOrEmpty(selectedLobbysId))
        {
            errorMessage.SetMessage("Please select a lobby to join.");
            return;
        }
        if (string.IsNullOrEmpty(selectedLobbysName))
        {
            errorMessage.SetMessage("The selected lobby was not chosen successfully, please try again.");
            return;
        }

        string trimmedPassword = joinPasswordInputField.text.Trim(' ');//Remove leading and trailing whitespace characters.

        //Check that a password was entered and if it is valid.
        if (joinPasswordInputField.text != "" && string.IsNullOrEmpty(trimmedPassword))
        {
            errorMessage.SetMessage("The password is invalid. Lowercase or uppercase letters, and digits are all valid.");
            return;
        }
        else if (!string.IsNullOrEmpty(trimmedPassword) && trimmedPassword.Length < minimumPasswordLength)
        {
            errorMessage.SetMessage("The password is too short. The minimum length is: " + minimumPasswordLength + " characters.");
            return;
        }

        isJoiningALobby = true;
        // As with search, this timer only starts counting once isJoiningALobby is cleared after
        // the awaits.
        joinCooldownTimer = maximumJoinCooldownTimer;

        ToggleJoinButton(false);//More clearly indicate the button can't be clicked on.

        //Hide current UI and show the joining lobby message.
        searchBarArea.SetActive(false);
        lobbySearchResultsArea.SetActive(false);
        joiningLobbyMessage.SetActive(true);

        // Awaited before the join so that authentication is finished first.
        await matchmakingSystem.Authenticate();//Set-up authentication for lobby actions.
        await gameLobby.JoinGame(selectedLobbysId, selectedLobbysName, trimmedPassword);//Join the chosen lobby.
        isJoiningALobby = false;

        joiningLobbyMessage.SetActive(false);//Hide the joining lobby message.

        if (lobbyMenuClosed)
        {
            // The menu was closed during the join. If the join succeeded anyway, the client
            // disconnects using its own network id so that it does not remain in a lobby with no
            // menu showing.
            if (gameLobby.ConnectedLobby != null) { matchmakingSystem.DisconnectClient.Invoke(matchmakingSystem.PlayerNetworkId); }
            return;
        }

        //Check the server connection to determine how to navigate the menus if any.
        if (gameLobby.ConnectedLobby != null)
        {
            lobbySearchResultsArea.SetActive(false);

            // Clearing the selection means a later OnJoin needs a fresh pick.
            selectedLobbysId = "";
            selectedLobbysName = "";

            lobbyDetails.SetActive(true);//Show the connected lobby information.
            lobbyTextInputField.text = "";//Clear the lobby name input field.

            RefreshLobbyDetails();
        }
        else//Didn't successfully connect so reset the UI.
        {
            // On failure both panels come back, so the same result can be selected and joined
            // again.
            searchBarArea.SetActive(true);
            lobbySearchResultsArea.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the clicked result's id and name, read from its text fields, and shows the join
    /// password field and button that ShowLobbies hid.
    /// </summary>
    public void OnSelectLobby(LobbySearchResult selectedSearchResult)
    {
        selectedLobbysId = selectedSearchResult.LobbyID.Trim(' ');//Remove leading and trailing whitespace characters.
        selectedLobbysName = selectedSearchResult.LobbyName.Trim(' ');//Remove leading and trailing whitespace characters.

        //Display the password field.
        joinPasswordInputField.gameObject.SetActive(true);
        joinButton.gameObject.SetActive(true);
    }

    public void DisplayConnectedLobby()
    {
        // This can run before the menu has woken, so Awake resolves the references; the
        // registration flag stops the subscriptions from being added again.
        Awake();//Find references if the lobby menu hasn't been opened yet.

        if (!gameLobby || gameLobby.ConnectedLobby == null) { return; }//No lobby data found so skip.

        // Open shows the search bar and clears lobbyMenuClosed; the next lines switch to the lobby
        // view.
        Open();//Open the lobby.

        searchBarArea.SetActive(false);
        lobbyDetails.SetActive(true);

        RefreshLobbyDetails();
    }

    public void OnReady() { gameLobby.ReadyUp(); }

    public void OnLeave()
    {
        // Listeners run before the UI resets. The slot reset is the one given by the matchmaking
        // system's PlayerIndex.
        onLeaveEvent?.Invoke();
        ResetPlayerDetails(matchmakingSystem.PlayerIndex);
        lobbyDetails.SetActive(false);//Hide the connected lobby information.
        searchBarArea.SetActive(true);
    }

    /// <summary>
    /// Replaces the host settings and lobby details with the results area. It fills up to
    /// lobbySearchResults.Length entries from searchResults in order; lobbies past that count are
    /// not shown, and unused entries are hidden. Any earlier selection is dropped, so the join
    /// controls stay hidden until a new result is clicked.
    /// </summary>
    public void ShowLobbies(List<Lobby> searchResults)
    {
        //Hide connected lobby information.
        hostSettingsArea.SetActive(false);
        lobbyDetails.SetActive(false);

        //Clear previous search data.
        lobbySearchResultsArea.SetActive(true);
        selectedLobbysId = "";
        selectedLobbysName = "";
        joinPasswordInputField.gameObject.SetActive(false);
        joinButton.gameObject.SetActive(false);

        for (int lobbyIndex = 0; lobbyIndex < lobbySearchResults.Length; lobbyIndex++)
        {
            //End the loop if the search element doesn't exist or no lobbies were found or if the lobby index can't be found.
            if (searchResults == null || searchResults.Count <= 0 || lobbyIndex >= searchResults.Count)
            {
                // Covers null, empty and indexes past the end of the results: with 2 results and 5
                // entries, entries 2 to 4 are hidden.
                lobbySearchResults[lobbyIndex].SetActive(false);
                continue;
            }

            //Display the found lobby's details.
            searchResultsMessage.gameObject.SetActive(false);
            lobbySearchResults[lobbyIndex].SetActive(true);
            lobbySearchResultName[lobbyIndex].text = searchResults[lobbyIndex].Name;
            // HasPassword converts to 0 or 1, which picks the open or the locked icon.
            lobbySearchResultLockedIcon[lobbyIndex].sprite = passwordProtectedIcons[Convert.ToInt32(searchResults[lobbyIndex].HasPassword)];
            // Shows current over maximum players, for example "1/2".
            lobbySearchResultPlayerCount[lobbyIndex].text = searchResults[lobbyIndex].Players.Count.ToString() + '/' + searchResults[lobbyIndex].MaxPlayers.ToString();
            lobbySearchResultId[lobbyIndex].text = searchResults[lobbyIndex].Id;
        }

        //Determine if no lobbies were found and display a message.
        if (searchResults == null || searchResults.Count <= 0)
        {
            // The message is hidden inside the loop only when at least one lobby is shown, so
            // after an empty search it stays up with this text.
            searchResultsMessage.gameObject.SetActive(true);
            searchResultsMessage.text = "No lobbies were found";
        }
    }

    public void ReadyStateChanged(int playerIndex, bool readyState)
    {
        if (playerIndex >= readyStateToggleButtons.Length || readyStateToggleButtons[playerIndex] == null) { return; }//Skip if the ready state toggle is null (i.e destroyed).
        // Setting isOn from code also raises the toggle's value-changed event in Unity UI.
        readyStateToggleButtons[playerIndex].isOn = readyState;
    }

    /// <summary>
    /// Redraws the lobby name and the player slots from ConnectedLobby. Slots are only filled here,
    /// never cleared; departed players are removed through ResetPlayerDetails instead.
    /// </summary>
    public void RefreshLobbyDetails()
    {
        if (!gameLobby || gameLobby.ConnectedLobby == null) { return; }//No lobby data so might as well not refresh.

        //Set the lobby details.
        connectedLobbyName.text = "Name: " + gameLobby.ConnectedLobby.Name;

        //Update the players in the lobby.
        List<Unity.Services.Lobbies.Models.Player> playersInLobby = gameLobby.ConnectedLobby.Players;
        foreach (Unity.Services.Lobbies.Models.Player player in playersInLobby)
        {
            // Players whose data lacks the name key or the network id key are skipped, and their
            // slot stays as it was.
            if (player.Data == null || !player.Data.ContainsKey(gameLobby.PlayerNameKey) || !player.Data.ContainsKey(gameLobby.PlayersNetworkIdKey)) { continue; }//Skip players that don't have the expected player data.

            //Get the player's host state.
            int playerDetailsIndex = 0;//Defaults to host.
            // Only two slots exist: the host goes to 0 and every other player to 1, so a third
            // player would overwrite the second player's slot.
            if (player.Id != gameLobby.ConnectedLobby.HostId) { playerDetailsIndex = 1; }//Not host so assign to client.

            //Display the player's name.
            if (playerDetails[playerDetailsIndex] == null) { continue; }//Ignore game-objects that don't exist.
            playerDetails[playerDetailsIndex].SetActive(true);
            playerNames[playerDetailsIndex].text = player.Data[gameLobby.PlayerNameKey].Value;
            playerIcons[playerDetailsIndex].sprite = selectablePlayerIcons[playerDetailsIndex];
        }
    }

    IEnumerator CreateLobbyCooldown()
    {
        // WaitForSeconds uses scaled time, so the delay follows Time.timeScale.
        yield return new WaitForSeconds(createNewLobbyCooldown);
        confirmCreateLobbyButton.interactable = true;
    }
    #endregion

    #region Local Functions.
    /// <summary>
    /// Hosts a lobby named from lobbyNameSetting with the given password, which may be empty. While
    /// the awaits run, the host settings are hidden behind a message. Afterwards ConnectedLobby
    /// decides between showing the lobby details and showing the settings again for another try.
    /// </summary>
    private async void OnHost(string lobbyPassword)
    {
        if (gameLobby.ConnectedLobby != null) { return; }//Skip if already in a lobby.
        
        hostSettings.SetActive(false);
        hostingLobbyMessage.SetActive(true);

        // Authentication is awaited before hosting, matching the join flow.
        await matchmakingSystem.Authenticate();//Set-up authentication for lobby actions.
        await gameLobby.HostGame(lobbyNameSetting.text, lobbyPassword);//Attempt to host the lobby.

        hostingLobbyMessage.SetActive(false);

        if (lobbyMenuClosed)
        {
            // The menu was closed while hosting, so a lobby that was created anyway is left by
            // disconnecting this client.
            if (gameLobby.ConnectedLobby != null) { matchmakingSystem.DisconnectClient.Invoke(matchmakingSystem.PlayerNetworkId); }
            hostSettingsArea.SetActive(false);
            return;
        }

        //Check the server connection to determine how to navigate the menus if any.
        if (gameLobby.ConnectedLobby != null)
        {
            lobbySearchResultsArea.SetActive(false);

            hostSettingsArea.SetActive(false);
            lobbyDetails.SetActive(true);//Show the connected lobby information.
            // Only the host sees the password here; with an empty password this shows Password:
            // "".
            connectedLobbyPassword.text = "Password: \"" + lobbyPassword + '"';
            
            selectedLobbysId = "";
            selectedLobbysName = "";
            lobbyTextInputField.text = "";//Clear the lobby name input field.

            RefreshLobbyDetails();
        }
        else//Didn't successfully connect so reset the UI.
        {
            // On failure the settings come back with the same name and password, so confirming
            // again retries.
            hostSettings.SetActive(true);
        }
    }

    void AnotherClientDisconnected(ulong playerNetworkId)
    {
        // ConnectedPlayers maps a network id to that player's slot index; an unknown id changes
        // nothing.
        if (!gameLobby.ConnectedPlayers.ContainsKey(playerNetworkId)) { return; }//Skip as it isn't an expected player.
        gameLobby.ConnectedPlayers.TryGetValue(playerNetworkId, out int playersIndex);//Get the player's index.
        ResetPlayerDetails(playersIndex);//Reset the appropriate player details.
    }

    void DisconnectCallback(ulong clientsNetworkID)
    {
        // Unity's bool test is false for destroyed objects, so panels that no longer exist are
        // skipped.
        if (lobbyDetails) { lobbyDetails.SetActive(false); }
        if (searchBarArea) { searchBarArea.SetActive(true); }
    }

    void ResetPlayerDetails(int playerIndex)
    {
        // Each array gets its own bounds and null check, so an index past one array's end skips
        // only that part. The name returns to the placeholder "Player", the icon is cleared, the
        // ready toggle is turned off and the slot is hidden.
        if (playerIndex < playerNames.Length && playerNames[playerIndex] != null) { playerNames[playerIndex].text = "Player"; }
        if (playerIndex < playerIcons.Length && playerIcons[playerIndex] != null) { playerIcons[playerIndex].sprite = null; }
        ReadyStateChanged(playerIndex, false);
        if (playerIndex < playerDetails.Length && playerDetails[playerIndex] != null) { playerDetails[playerIndex].SetActive(false); }
    }

    void ClearLobbyDetails(ulong clientsNetworkID)
    {
        lobbyTextInputField.text = "";
        connectedLobbyName.text = "";
        connectedLobbyPassword.text = "";
        // Resets both slots, host 0 and the other player 1, after this client disconnects.
        ResetPlayerDetails(0);
        ResetPlayerDetails(1);
    }
    #endregion

    #region Cooldown Functions.
    private void SearchCooldown()
    {
        if (isSearchingForALobby || searchCooldownTimer <= 0) { return; }//Skip if the searching process hasn't finished or the timer isn't active.

        //Otherwise, time down the cooldown.
        searchCooldownTimer -= Time.deltaTime;
        // At 60 frames per second, a 3-second timer re-enables the button after about 180 frames.
        // The timer can end slightly below zero, which the early return above treats as inactive.
        if (searchCooldownTimer <= 0 && searchButton)
        {
            searchButton.interactable = true;
        }
    }

    private void JoinCooldown()
    {
        if (isJoiningALobby || joinCooldownTimer <= 0) { return; }//Skip if the connecting process hasn't finished or the timer isn't active.

        //Otherwise, time down the cooldown.
        joinCooldownTimer -= Time.deltaTime;

        // Restores the button only on the frame the timer first crosses zero; later frames return
        // early.
        if (joinCooldownTimer <= 0 && joinButton) { ToggleJoinButton(true); }
    }

    private void ToggleJoinButton(bool enabled)
    {
        joinButton.interactable = enabled;
        // A Color converts to a Vector4 with alpha in w. The disabled button is drawn at half
        // opacity and the enabled one fully opaque, and the RGB values are kept.
        Vector4 buttonAlpha = joinButtonBackground.color;
        if (enabled) { buttonAlpha.w = 1; }
        else { buttonAlpha.w = 0.5f; }
        joinButtonBackground.color = buttonAlpha;
    }
    #endregion
}
