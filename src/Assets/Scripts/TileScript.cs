/*
 * Handles clicks on a land grid tile: an unoccupied tile is bought and covered with a path piece,
 * while a building tile sends out a troop along a route from PathFinder. Money and troops go
 * through ShopManager. The state flags that are checked are read from the object named "Tile x y"
 * for this tile's own position.
 */
using UnityEngine;

public class TileScript : MonoBehaviour
{
    [SerializeField]
    PathConnect reference;
    ShopManager shopManager;

    [SerializeField]
    GameObject _highlight;
    [SerializeField]
    GameObject _pathTile;
    [SerializeField]
    GameObject tunnelTile;

    [SerializeField]
    TileScript tileScript;

    [SerializeField]
    GameObject troop;

    PathFinder pathFinder;

    /// <summary>
    /// These flags are read by OnMouseDown. building lets a click send troops, wall turns the path
    /// into a 300-cost tunnel, and occupied blocks buying a second path. TroopScript reads mud to
    /// slow troops.
    /// </summary>
    public bool building = false;
    public bool connectible = false;
    public bool occupied = false;

    public bool wall = false;

    public bool mud = false;

    /// <summary>
    /// Counts only the troops sent from this tile, so troop names are numbered per tile.
    /// </summary>
    private int troopCount = 0;

    private void Start()
    {
        shopManager = GameObject.Find("ShopManager").GetComponent<ShopManager>();
        pathFinder = GameObject.Find("PathFinder").GetComponent<PathFinder>();
    }

    private void OnMouseEnter()
    {
        _highlight.SetActive(true);
    }

    private void OnMouseExit()
    {
        _highlight.SetActive(false);


    }

    private void OnMouseDown()
    {
        GameObject path = _pathTile;
        int price = 100;
        string thisTile = "Tile " + transform.position.x + " " + transform.position.y;
        // A wall takes the tunnel prefab at 300 instead of the plain path at 100.
        if (GameObject.Find(thisTile).GetComponent<TileScript>().wall)
        {
            path = tunnelTile;
            price = 300;
        }
        else
        {
            path = _pathTile;
            price = 100;
        }
        // UpdateMoney is given the negative price, and the path spawns only when it returns true.
        // An occupied tile or a refused payment falls through to the building check below.
        if (!GameObject.Find(thisTile).GetComponent<TileScript>().occupied && shopManager.UpdateMoney(-price))
        {
            //SPAWN IN TILE
            GameObject obj = Instantiate(path, new Vector3(transform.position.x, transform.position.y), Quaternion.identity);
            PathConnect script = obj.GetComponent<PathConnect>();
            script.this_x = (int)transform.position.x;
            script.this_y = (int)transform.position.y;
            obj.layer = 9;

            //NAME OBJECT
            string pathName = "Path " + transform.position.x + " " + transform.position.y;
            obj.name = pathName;
            occupied = true;
            connectible = true;
        }
        else if (GameObject.Find(thisTile).GetComponent<TileScript>().building)
        {
            // When no path is found, nothing is spent. Otherwise one troop is taken and spawned
            // one unit right of the path's first node, which matches the extra start tile that
            // TroopScript.SetPath adds.
            var bestPath = pathFinder.FindBestPath((int)transform.position.x, (int)transform.position.y);
            if (bestPath != null)
            {
                if (shopManager.UpdateTroops(-1))
                {
                    GameObject obj = Instantiate(troop, new Vector3(bestPath[0].x+1, bestPath[0].y), Quaternion.identity);
                    obj.GetComponent<TroopScript>().SetPath(bestPath);

                    // The troop carries wood when a Trees object shares this position, stone for a
                    // Rock, and an empty string otherwise.
                    string type = "";
                    if(GameObject.Find("Trees " + transform.position.x + " " + transform.position.y)!=null)
                    {
                        type = "wood";
                    }
                    else if(GameObject.Find("Rock " + transform.position.x + " " + transform.position.y)!=null)
                    {
                        type = "stone";
                    }
                    obj.GetComponent<TroopScript>().SetItem(type);

                    obj.name = "Troop " + troopCount;
                    troopCount++;
                }
            }
            else
            {
                Debug.Log("Path couldn't be found");
            }
        }
    }
}
