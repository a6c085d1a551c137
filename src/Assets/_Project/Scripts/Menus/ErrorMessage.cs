/*
 * Shows an error text in a message box that survives scene loads; the latest instance to wake
 * becomes the static Singleton that callers such as the lobby use.
 */
using UnityEngine;
using TMPro;

public class ErrorMessage : MonoBehaviour
{
    public static ErrorMessage Singleton { get; private set; }

    [Tooltip("The game-object that contains the message box.")]
    [SerializeField] GameObject messageBox = null;

    [Tooltip("The text element that displays the message.")]
    [SerializeField] TextMeshProUGUI messageText = null;

    public void SetMessage(string message)
    {
        messageText.text = message;
        messageBox.SetActive(true);
    }

    private void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
    }
}
