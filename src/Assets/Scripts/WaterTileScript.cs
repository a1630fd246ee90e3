/*
 * Handles clicks on a water grid where a boat is built. The current SelectManager choice is either
 * a floor piece, placed on an empty tile next to an occupied one, or a cannon or boulder, placed
 * on an occupied tile that has no item yet. Costs come from a table filled in Start and are
 * checked and paid through ShopManager. Each placement is reported to BoatManager in grid
 * coordinates shifted by (-5, -3) from the world position.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterTileScript : MonoBehaviour
{
    [SerializeField]
    PathConnect reference;
    ShopManager shopManager;
    SelectManager selectManager;
    BoatManager boatManager;

    [SerializeField]
    GameObject _highlight;
    [SerializeField]
    GameObject woodTile;
    [SerializeField]
    GameObject stoneTile;
    [SerializeField]
    GameObject boulder;
    [SerializeField]
    GameObject cannon;

    public bool occupied = false;

    public bool building = false;

    /// <summary>
    /// For each option: woodCost and stoneCost set the payment, and isTile chooses between floor
    /// pieces and items placed on top.
    /// </summary>
    struct Parameters
    {
        public int weight, woodCost, stoneCost;
        public bool isTile;

        public Parameters(int weight, int woodCost, int stoneCost, bool isTile)
        {
            this.weight = weight;
            this.woodCost = woodCost;
            this.stoneCost = stoneCost;
            this.isTile = isTile;
        }
    }

    Dictionary<string, Parameters> components = new Dictionary<string, Parameters>();

    private void Start()
    {
        while (shopManager == null)
        {
            shopManager = GameObject.Find("ShopManager").GetComponent<ShopManager>();
        }
        Debug.Log("Shopmanager loaded");
        while (selectManager == null)
        {
            selectManager = GameObject.Find("SelectManager").GetComponent<SelectManager>();
        }
        Debug.Log("selectmanager loaded");
        // OnMouseDown indexes this table with SelectManager.selection, so the selection must be
        // one of these four keys.
        components.Add("woodTile", new Parameters(3, 3, 0, true));
        components.Add("stoneTile", new Parameters(15, 0, 5, true));
        components.Add("cannon", new Parameters(5, 3, 3, false));
        components.Add("boulder", new Parameters(5, 0, 3, false));
        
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
        boatManager = GameObject.Find("BoatManager").GetComponent<BoatManager>();
        string option = selectManager.selection;
        GameObject prefab = woodTile;
        // Picks the prefab and the weight sent to BoatManager: 1 for wood, 10 for stone, and 3 for
        // a boulder or cannon.
        int weight = 1;
        if (option == "woodTile")
        {
            prefab = woodTile;
            weight = 1;
        }
        if (option == "stoneTile")
        {
            prefab = stoneTile;
            weight = 10;
        }
        if (option == "boulder")
        {
            prefab = boulder;
            weight = 3;
        }
        if (option == "cannon")
        {
            prefab = cannon;
            weight = 3;
        }

        //check if tile not occupied && is tile 
        if (!GameObject.Find("Tile " + (transform.position.x-5) + " " + (transform.position.y-3)).GetComponent<WaterTileScript>().occupied && components[option].isTile && IsConnected((int)transform.position.x, (int)transform.position.y))
        {
            // Reached for a floor option when the grid tile is unoccupied and has an occupied
            // neighbour. For example, a tile at world (7, 4) reads "Tile 2 1". Payment is taken,
            // and the piece placed, only when CheckPrice accepts the wood and stone cost.
            if (shopManager.CheckPrice(components[option].woodCost, components[option].stoneCost))
            {
                shopManager.BuyComponent(components[option].woodCost, components[option].stoneCost);
                Instantiate(prefab, new Vector3(transform.position.x, transform.position.y), Quaternion.identity);
                boatManager.CreateTile(option, (int)transform.position.x - 5, (int)transform.position.y - 3, weight);
                occupied = true;
                
            }



        }

        else if (GameObject.Find("Tile " + (transform.position.x - 5) + " " + (transform.position.y - 3)).GetComponent<WaterTileScript>().occupied && !GameObject.Find("Tile " + (transform.position.x - 5) + " " + (transform.position.y - 3)).GetComponent<WaterTileScript>().building && !components[option].isTile)
        {
            // Reached for an item option on a tile that already has a floor piece and no item.
            // Setting building then blocks a second item.
            if(shopManager.CheckPrice(components[option].woodCost, components[option].stoneCost))
            {
                shopManager.BuyComponent(components[option].woodCost, components[option].stoneCost);
                Instantiate(prefab, new Vector3(transform.position.x, transform.position.y), Quaternion.identity);
                boatManager.CreateComponent(option, (int)transform.position.x - 5, (int)transform.position.y - 3, weight);
                building = true;
            }
        }
    }

    /// <summary>
    /// A tile is connected when one of its four side neighbours, found by name with the same (-5,
    /// -3) offset, exists and is occupied. A missing neighbour counts as empty.
    /// </summary>
    private bool IsConnected(int x, int y)
    {
        if (GameObject.Find("Tile " + (transform.position.x - 4) + " " + (transform.position.y - 3)) != null && GameObject.Find("Tile " + (transform.position.x - 4) + " " + (transform.position.y - 3)).GetComponent<WaterTileScript>().occupied)
            return true;
        else if (GameObject.Find("Tile " + (transform.position.x - 6) + " " + (transform.position.y - 3)) != null && GameObject.Find("Tile " + (transform.position.x - 6) + " " + (transform.position.y - 3)).GetComponent<WaterTileScript>().occupied)
            return true;
        else if (GameObject.Find("Tile " + (transform.position.x - 5) + " " + (transform.position.y - 2)) != null && GameObject.Find("Tile " + (transform.position.x - 5) + " " + (transform.position.y - 2)).GetComponent<WaterTileScript>().occupied)
            return true;
        else if (GameObject.Find("Tile " + (transform.position.x - 5) + " " + (transform.position.y - 4)) != null && GameObject.Find("Tile " + (transform.position.x - 5) + " " + (transform.position.y - 4)).GetComponent<WaterTileScript>().occupied)
            return true;
        else
            return false;
    }

}
