using System.Collections;
using UnityEngine;

public class GridManager : MonoBehaviour
{
    [SerializeField] LogicManager logicManager;
    [SerializeField] int _width = 8;
    [SerializeField] int _height = 8;

    [SerializeField] GameObject tile;
    [SerializeField] GameObject trees;
    [SerializeField] GameObject rock;
    [SerializeField] GameObject waterTile;
    [SerializeField] GameObject stoneTile;
    [SerializeField] GameObject fightTile;

    bool generated = false;

    BoatManager boatManager => GameObject.Find("BoatManager").GetComponent<BoatManager>();

    // Update is called once per frame
    void Update()
    {
        // On a client the building indexes arrive by RPC
        if (logicManager != null && !generated && logicManager.BuildingIndexes.Count > 0)
        {
            generated = true;
            GenerateGrid();
        }
    }

    void GenerateGrid()
    {
        TileScript[,] tiles = new TileScript[_width, _height];
        for (int x = 0; x < _width; x++)
        {
            for (int y = 0; y < _height; y++)
            {
                GameObject obj = Instantiate(tile, new Vector3(x, y), Quaternion.identity);
                obj.name = $"Tile {x} {y}";
                tiles[x, y] = obj.GetComponent<TileScript>();
            }
        }

        int seed = 0;
        for (int i = 0; i < logicManager.BuildingIndexes.Count; i++)
        {
            int index = logicManager.BuildingIndexes[i];
            int x = index % (_width - 3);
            int y = index / (_width - 3) + 1;
            tiles[x, y].building = true;
            tiles[x, y].occupied = true;
            tiles[x, y].connectible = true;
            GameObject obj = Instantiate(i % 2 == 0 ? trees : rock, new Vector3(x, y), Quaternion.identity);
            obj.name = (i % 2 == 0 ? "Trees " : "Rock ") + x + " " + y;
            seed = seed * 31 + index;
        }

        // Walls and mud, the same on both players' maps, never in column 7
        Random.InitState(seed);
        for (int i = 0; i < 6; i++)
        {
            TileScript script = tiles[Random.Range(0, _width - 1), Random.Range(0, _height)];
            if (!script.building)
            {
                script.wall = i % 2 == 0;
                script.mud = i % 2 == 1;
            }
        }
    }

    public int GetWeight()
    {
        return boatManager.GetWeight();
    }

    public void GenerateWater()
    {
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                Instantiate(waterTile, new Vector3(x + 5, y + 3), Quaternion.identity).name = $"Tile {x} {y}";
            }
        }

        // The boat's first tile, which the others join and shots never break
        GameObject.Find("Tile 3 2").GetComponent<WaterTileScript>().occupied = true;
        Instantiate(stoneTile, new Vector3(8, 5), Quaternion.identity);
        StartCoroutine(AddFirstTile());
    }

    IEnumerator AddFirstTile()
    {
        yield return null;  // BoatManager makes its grid in Start, after the scene's load event
        boatManager.CreateTile("stoneTile", 3, 2, 10);
    }

    public void GenerateBoats()
    {
        foreach (string side in new[] { "player", "enemy" })
        {
            for (int x = 0; x < 7; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    if (boatManager.FindTile(x, y, side) != "")
                    {
                        GameObject obj = Instantiate(fightTile, new Vector3(side == "player" ? x : x + 8, y), Quaternion.identity);
                        obj.name = (side == "player" ? "PlayerTile " : "EnemyTile ") + x + " " + y;
                        FightTileScript script = obj.GetComponent<FightTileScript>();
                        script.x = x;
                        script.y = y;
                        script.side = side;
                        script.component = boatManager.FindComponent(x, y, side);
                    }
                }
            }
        }
    }
}
