using UnityEngine;

public class LobbyIdCarrier : MonoBehaviour
{
    private string lobbyId;
    private TimeManager timeManager;

    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetLobbyId(string id)
    {
        lobbyId = id;
    }

    public string GetLobbyId()
    {
        timeManager = GameObject.Find("TimeManager").GetComponent<TimeManager>();
        timeManager.OnGameEnd += DestroyYourself;
        return lobbyId;
    }

    void DestroyYourself()
    {
        Destroy(gameObject);
    }
}
