/*
 * Exposes a search result entry's lobby id and name as strings read straight from two text
 * elements; LobbyMenu.OnSelectLobby reads them this way.
 */
using UnityEngine;
using TMPro;

public class LobbySearchResult : MonoBehaviour
{
    [Tooltip("The text element that contains the lobby search result's ID")]
    [SerializeField] TextMeshProUGUI lobbyID = null;
    public string LobbyID { get { return lobbyID.text; } private set { lobbyID.text = value; } }

    [Tooltip("The text element that contains the lobby search result's name")]
    [SerializeField] TextMeshProUGUI lobbyName = null;
    public string LobbyName { get { return lobbyName.text; } private set { lobbyName.text = value; } }
}
