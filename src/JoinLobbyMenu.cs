/*
 * Drives the join panel. When the panel is enabled it fills in the last address the player used
 * and listens to NetworkHandler's static connect and disconnect events. Joining saves the address,
 * starts a client and locks the button. A successful connection hides both this panel and the
 * landing page, while a disconnect only unlocks the button again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class JoinLobbyMenu : MonoBehaviour
{

    [SerializeField] private NetworkHandler networkHandler = null;

    [Header("UI")]
    [SerializeField] private GameObject landingPagePanel = null;
    [SerializeField] private TMP_InputField ipAddtressInputField = null;
    [SerializeField] private Button joinButton = null;

    public static string LastIpKey = "Saved_Id";

    private void OnEnable()
    {
        NetworkHandler.OnClientConnected += HandleClientConnected;
        NetworkHandler.OnClientDisconnected += HandleClientDisconnected;

        // If nothing has been saved yet, the field falls back to the loopback address so the
        // player can join a local host.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(LastIpKey)))
            ipAddtressInputField.text = "127.0.0.1";
        else
            ipAddtressInputField.text = PlayerPrefs.GetString(LastIpKey);
    }
    private void OnDisable()
    {
        // The events are static, so the handlers are removed here to stop a disabled menu from
        // still reacting to connections.
        NetworkHandler.OnClientConnected -= HandleClientConnected;
        NetworkHandler.OnClientDisconnected -= HandleClientDisconnected;
    }

    public void JoinLobby()
    {
        string ipAdress = ipAddtressInputField.text;

        PlayerPrefs.SetString(LastIpKey, ipAdress);

        networkHandler.networkAddress = ipAdress;
        networkHandler.StartClient();

        // The button stays locked until one of the two handlers reports how the connection attempt
        // ended.
        joinButton.interactable = false;
    }

    private void HandleClientConnected()
    {
        joinButton.interactable = true;
        gameObject.SetActive(false);
        landingPagePanel.SetActive(false);
    }
    private void HandleClientDisconnected()
    {
        joinButton.interactable = true;
    }
}
