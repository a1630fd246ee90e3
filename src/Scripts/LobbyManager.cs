using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;

public class LobbyManager : MonoBehaviour
{
    [SerializeField]
    private Button hostButton;
    [SerializeField]
    private Button joinButton;
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private InputField codeInput;
    [SerializeField]
    private Text codeText;
    [SerializeField]
    private LobbyIdCarrier lobbyIdCarrier;
    [SerializeField]
    private SceneManagerScript sceneManagerScript;

    async void Start()
    {
        await UnityServices.InitializeAsync();
        await AuthenticationService.Instance.SignInAnonymouslyAsync();

        hostButton.onClick.AddListener(() => { Host(); });
        joinButton.onClick.AddListener(() => { Join(); });
        playButton.onClick.AddListener(() => { sceneManagerScript.LoadSceneServerRpc("Game"); });
    }

    async void Host()
    {
        Lobby lobby = await LobbyService.Instance.CreateLobbyAsync("Boat game", 2);
        lobbyIdCarrier.SetLobbyId(lobby.Id);
        codeText.text = lobby.LobbyCode;
        NetworkManager.Singleton.StartHost();
    }

    async void Join()
    {
        try
        {
            Lobby lobby = await LobbyService.Instance.JoinLobbyByCodeAsync(codeInput.text);
            lobbyIdCarrier.SetLobbyId(lobby.Id);
            NetworkManager.Singleton.StartClient();
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }
}
