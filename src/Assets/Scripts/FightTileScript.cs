using UnityEngine;

public class FightTileScript : MonoBehaviour
{
    [SerializeField]
    GameObject cannon;
    [SerializeField]
    GameObject boulder;
    [SerializeField]
    GameObject _loaded;
    [SerializeField]
    GameObject _shot;

    public int x;
    public int y;
    public string side;
    public string component;

    BoatManager boatManager;

    bool loaded = false;
    bool paused = false;

    private void Start()
    {
        boatManager = GameObject.Find("BoatManager").GetComponent<BoatManager>();
        TimeManager timeManager = GameObject.Find("TimeManager").GetComponent<TimeManager>();
        timeManager.OnFightPause += () => { paused = true; };
        timeManager.OnPauseEnd += () => { paused = false; };
        boatManager.OnOutOfBullets += () => { loaded = false; };

        cannon.SetActive(component == "cannon");
        boulder.SetActive(component == "boulder");
    }

    private void Update()
    {
        _loaded.SetActive(loaded);
    }

    private void OnMouseDown()
    {
        if (side == "enemy")
        {
            if (!paused && boatManager.CannonLoaded() && boatManager.ShootCannon(x, y) != -1)
            {
                boatManager.SetShot(x, y);
                _shot.SetActive(true);
            }
        }
        else if (boatManager.CanLoad())
        {
            if (component == "cannon")
            {
                if (loaded)
                {
                    boatManager.UnloadCannon(x, y);
                    loaded = false;
                }
                else
                {
                    loaded = boatManager.LoadCannon(x, y);
                }
            }
            else if (component == "boulder")
            {
                if (loaded)
                {
                    boatManager.UnloadBullets(x, y);
                    loaded = false;
                }
                else
                {
                    loaded = boatManager.LoadBullets(x, y);
                }
            }
        }
    }

    public void DestroyTile()
    {
        Destroy(gameObject);
    }
}
