/*
 * Starts a host, which is a server and a client together, and hides the landing page.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{

    [SerializeField] private NetworkHandler networkHandler = null;

    [Header("UI")]
    [SerializeField] private GameObject landingPagePanel = null;

    public void HostLobby()
    {
        networkHandler.StartHost();

        landingPagePanel.SetActive(false);

    }
}
