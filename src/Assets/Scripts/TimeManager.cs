/*
 * Runs the match clock as a phase machine keyed by strings, and the object survives scene loads.
 * Collect, build and destroy each count down, and short intermissions switch the UI and load the
 * next networked scene. The destroy phase then alternates with a five-second pause until EndGame
 * sends it to the end screen. Scene setup waits for Netcode's load-complete callback, which is
 * attached again for each load. Ending the game also removes the local player from the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TimeManager : MonoBehaviour
{
    /// <summary>
    /// Raised when the fight pauses between shot rounds, when it resumes, and when EndGame is
    /// called.
    /// </summary>
    public event System.Action OnFightPause;
    public event System.Action OnPauseEnd;
    public event System.Action OnGameEnd;

    [SerializeField]
    LogicManager logicManager;

    [SerializeField]
    GridManager gridManager;

    BoatManager boatManager;

    [SerializeField]
    Text timeText;
    [SerializeField]
    Canvas canvas;

    [SerializeField]
    Text moneyText;
    [SerializeField]
    Text troopText;

    [SerializeField]
    GameObject troopBuy;

    [SerializeField]
    GameObject selectButtons;

    [SerializeField]
    GameObject inventory;

    [SerializeField]
    GameObject destroyUI;

    [SerializeField]
    Text testText;

    public int collectTime;
    public int buildTime;
    public int destroyTime;
    public float activeTime;

    /// <summary>
    /// Update matches these exact strings, and "END" has no branch, so the clock stops there.
    /// </summary>
    public string phase = "collect";

    private string lobbyId;

    private Text winnerText;

    /// <summary>
    /// True while OnSceneLoaded is attached to OnLoadComplete. It detaches after each load, so
    /// LoadNewScene must attach it again before loading.
    /// </summary>
    bool subbed = false;

    /// <summary>
    /// These make the Build and Fight setup in OnSceneLoaded run only once each.
    /// </summary>
    bool built = false;
    bool fought = false;

    private string winner;

    private static UnityTransport _transport;

    /// <summary>
    /// Polls every frame until a LobbyIdCarrier yields an id, or passes at once if SetLobbyId
    /// already set one, then leaves the lobby.
    /// </summary>
    IEnumerator FindLobbyId()
    {
        while (lobbyId == null)
        {
            lobbyId = GameObject.Find("LobbyIdCarrier")?.GetComponent<LobbyIdCarrier>().GetLobbyId();
            yield return null;
        }
        Disconnect();
    }

    IEnumerator FindText()
    {
        // Using a loop to constantly check for winnerText
        while (winnerText == null){
            // Try to find the GameObject "Canvas/WinnerText" before each check
            winnerText = GameObject.Find("Canvas/WinnerText")?.GetComponent<Text>();

            yield return null;
        }

        // winner holds EndGame's argument: "both" is a draw, "player" is a victory, and any other
        // value is a defeat.
        if (winner == "both")
        {
            winnerText.text = "Draw!";
        } else if (winner == "player")
        {
            winnerText.text = "Victory!";
        } else
        {
            winnerText.text = "Defeat!";
        }

        Destroy(GameObject.Find("Canvas/DestroyUI"));
        Destroy(GameObject.Find("Canvas/TimeText"));
        // DontDestroyOnLoad kept this manager across scenes, so it removes itself once the result
        // is shown.
        Destroy(this.gameObject);
    }

    private void Start(){
        NetworkManager.Singleton.SceneManager.OnLoadComplete += OnSceneLoaded;
        subbed = true;

        DontDestroyOnLoad(this.gameObject);

        _transport = FindObjectOfType<UnityTransport>();

        // Phase lengths come from LogicManager's shared values, and the collect countdown starts
        // right away.
        collectTime = logicManager.collectTime.Value;
        buildTime = logicManager.buildTime.Value;
        destroyTime = logicManager.destroyTime.Value;
        activeTime = collectTime;
    }

    private void Update()
    {
        //Start of Collect
        if(Mathf.FloorToInt(activeTime) > 0)
        {
            // The clock counts down while its whole-second floor is positive; otherwise the phase
            // advances. For example, 0.05 floors to 0, so an intermission set to 0.05 advances on
            // the very next frame.
            activeTime -= Time.deltaTime;
            timeText.text = Mathf.FloorToInt(activeTime).ToString() + " s";
        }
        else
        {
            if (phase == "collect")
            {
                //End of collect
                activeTime = 0.05f;
                phase = "intermission1";
            }
            else if (phase == "intermission1")
            {
                //Start of build
                activeTime = buildTime;
                phase = "build";
                Destroy(moneyText);
                Destroy(troopText);
                Destroy(troopBuy);
                selectButtons.SetActive(true);
                LoadNewScene("Build");

                activeTime = buildTime;
            }
            else if (phase == "build")
            {
                //End of build
                phase = "intermission2";
                activeTime = 0.05f;
            }
            else if (phase == "intermission2")
            {
                //Start of destroy
                activeTime = destroyTime;
                phase = "destroy";
                Destroy(selectButtons);
                Destroy(inventory);
                destroyUI.SetActive(true);
                Debug.Log("DESTROY");
                LoadNewScene("Fight");
                boatManager?.ExchangeShots();  // null until the Fight scene has loaded; nothing is shot yet
            }
            else if(phase == "destroy")
            {
                // Shots are calculated at the start of the 5-second pause and exchanged when it
                // ends, after which another destroy round begins.
                activeTime = 5f;
                phase = "destroyPause";
                OnFightPause?.Invoke();
                boatManager.CalculateShots();
            }
            else if (phase == "destroyPause")
            {
                activeTime = destroyTime;
                phase = "destroy";
                OnPauseEnd?.Invoke();
                boatManager.ExchangeShots();
            }
            else if(phase=="afterDestroy")
            {
                Debug.Log("AfterDestroy");
                activeTime = 5f;
                phase = "endScreen";
            }
            else if (phase == "endScreen")
            {

                phase = "END";
                // Uses Unity's local SceneManager rather than Netcode's, then waits in FindText
                // for the new scene's WinnerText.
                SceneManager.LoadScene("EndScreen");
                StartCoroutine(FindText());

            }
        }
    }

    public void EndGame(string player)
    {
        StartCoroutine(FindLobbyId());
        Debug.Log("Game Ending");
        // Replaces whatever phase is running. After 0.05 s, Update enters the 5-second
        // afterDestroy wait, and then the end screen loads.
        phase = "afterDestroy";
        activeTime = 0.05f;
        OnGameEnd?.Invoke();
        

        winner = player;
    }

    private void LoadNewScene(string sceneName)
    {
        if (!subbed){
            NetworkManager.Singleton.SceneManager.OnLoadComplete += OnSceneLoaded;
            subbed = true;
        }

        // Only the server starts a networked load; on other instances, only the callback
        // subscription happens here.
        if(NetworkManager.Singleton.IsServer)
        {
            NetworkManager.Singleton.SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
        }
        
    }

    async void Disconnect()
    {
        try
        {
            Debug.Log("Disconnecting");
            string playerId = AuthenticationService.Instance.PlayerId;
            // Removes this player from the stored lobby. Lobby service errors are logged, not
            // rethrown.
            await LobbyService.Instance.RemovePlayerAsync(lobbyId, playerId);
            Debug.Log("Disconnected");
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

    private void OnSceneLoaded(ulong clientId, string sceneName, LoadSceneMode loadSceneMode)
    {
        Debug.Log("Scene Loaded: " + sceneName);
        if (sceneName == "Build" && !built)
        {
            
            built = true;
            gridManager = GameObject.Find("GridManager").GetComponent<GridManager>();
            Debug.Log(gridManager.GetWeight());
            gridManager.GenerateWater();

            
            selectButtons.SetActive(true);
            




        }

        if(sceneName == "Fight" && !fought)
        {
            fought = true;
            boatManager = GameObject.Find("BoatManager").GetComponent<BoatManager>();
            boatManager.ExchangeBoats();

        }

        // Detaches after any completed load, even of an unrelated scene, and LoadNewScene attaches
        // it again.
        NetworkManager.Singleton.SceneManager.OnLoadComplete -= OnSceneLoaded;
        subbed = false;
    }

    public void SetLobbyId(string id)
    {
        lobbyId = id;
    }

}
