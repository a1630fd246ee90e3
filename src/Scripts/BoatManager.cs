using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class BoatManager : NetworkBehaviour
{
    private Boat boat = new Boat();

    private Boat enemyBoat;

    private BoatConnectivityChecker checker = new BoatConnectivityChecker();

    private Text areaText;
    private Text weightText;
    private Text playerAreaText;
    private Text enemyAreaText;
    private Text playerWeightText;
    private Text enemyWeightText;
    private TimeManager timeManager;

    private int bulletsLoaded = 1;
    public int shotBullets = 0;

    public event System.Action OnOutOfBullets;

    private bool cannonLoaded = false;
    private bool canLoad = true;

    private int cannonx = 0;
    private int cannony = 0;

    private int bulletsx = 0;
    private int bulletsy = 0;

    private List<Coordinate> toDestroy = new List<Coordinate>();

    private List<Coordinate> smallToDestroy;

    private List<int> flatToDestroy;

    private GridManager gridManager;

    private IEnumerator FindNewText()
    {
        float timeout = 5f;
        float timer = 0f;

        while ((playerAreaText == null || enemyAreaText == null || playerWeightText == null || enemyWeightText == null) && timer < timeout)
        {
            playerAreaText = GameObject.Find("Canvas/DestroyUI/PlayerAreaText")?.GetComponent<Text>();
            enemyAreaText = GameObject.Find("Canvas/DestroyUI/EnemyAreaText")?.GetComponent<Text>();
            playerWeightText = GameObject.Find("Canvas/DestroyUI/PlayerWeightText")?.GetComponent<Text>();
            enemyWeightText = GameObject.Find("Canvas/DestroyUI/EnemyWeightText")?.GetComponent<Text>();

            if (playerAreaText == null || enemyAreaText == null || playerWeightText == null || enemyWeightText == null)
            {
                yield return null;  // Wait for the next frame
                timer += Time.deltaTime;
            }
        }

        if (playerAreaText != null)
        {
            playerAreaText.text = $"Area: {boat.area}";
            playerWeightText.text = $"Weight: {boat.weight}";
            enemyAreaText.text = $"Area: {enemyBoat.area}";
            enemyWeightText.text = $"Weight: {enemyBoat.weight}";
        }
    }

    private IEnumerator GenerateBoats()
    {
        float timeout = 5f;
        float timer = 0f;

        while (gridManager == null && timer < timeout)
        {
            gridManager = GameObject.Find("GridManager")?.GetComponent<GridManager>();

            if (gridManager == null)
            {
                yield return null;  // Wait for the next frame
                timer += Time.deltaTime;
            }
        }

        if (gridManager != null)
        {
            gridManager.GenerateBoats();
        }

    }

    void Start()
    {
        DontDestroyOnLoad(this.gameObject);

        for (int x = 0; x < 7; x++)
        {
            boat.tiles.Add(new List<Tile>());
            for (int y = 0; y < 5; y++)
            {
                boat.tiles[x].Add(null);
            }
        }

        areaText = GameObject.Find("Canvas/SelectButtons/AreaText").GetComponent<Text>();
        weightText = GameObject.Find("Canvas/SelectButtons/WeightText").GetComponent<Text>();
        timeManager = GameObject.Find("TimeManager").GetComponent<TimeManager>();
        timeManager.OnGameEnd += DestroyYourself;

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CreateTile(string name, int x, int y, int weight)
    {
        Tile tile = new Tile(name, weight);

        boat.AddTile(tile, x, y);

        areaText.text = $"Area: {boat.area}";
        weightText.text = $"Weight: {boat.weight}";
    }

    public void CreateComponent(string name, int x, int y, int weight)
    {
        Component component = new Component(name, weight);
        boat.FindTile(x, y).AddComponent(component);

        boat.AddWeight(weight);
        areaText.text = $"Area: {boat.area}";
        weightText.text = $"Weight: {boat.weight}";
    }

    public string FindTile(int x, int y, string player)
    {
        Boat toSearch = enemyBoat;
        if (player == "player")
        {
            toSearch = boat;
        }

        Tile tile = toSearch.FindTile(x, y);
        if (tile != null)
        {
            return tile.name;
        } else
        {
            return "";
        }
    }

    public string FindComponent(int x, int y, string player)
    {
        Boat toSearch = enemyBoat;
        if (player == "player")
        {
            toSearch = boat;
        }

        Component component = toSearch.FindTile(x, y).GetComponent(0);

        if (component != null)
        {
            return component.name;
        }
        else
        {
            return "";
        }
    }

    public void UpdateText()
    {
        StartCoroutine(FindNewText());
    }

    public int GetWeight()
    {
        return boat.weight;
    }

    

    public bool LoadBullets(int x, int y)
    {
        if (bulletsLoaded == 3) { return false; }
        else
        {
            bulletsLoaded = 3;
            bulletsx = x;
            bulletsy = y;
            return true;
        }
    }

    public void UnloadBullets(int x, int y)
    {
        bulletsLoaded = 1;
    }

    public bool LoadCannon(int x, int y)
    {
        if (cannonLoaded) { return false; }
        else
        {
            cannonLoaded = true;
            cannonx = x;
            cannony = y;
            return true;
        }
    }

    public void UnloadCannon(int x, int y)
    {
        cannonLoaded = false;
    }

    public bool CannonLoaded()
    {
        return cannonLoaded;
    }

    public int GetBullets()
    {
        return bulletsLoaded;
    }

    public bool CanLoad()
    {
        return canLoad;
    }

    public int ShootCannon(int x, int y)
    {
        if (cannonLoaded)
        {
            if (bulletsLoaded > 1)
            {
                bulletsLoaded -= 1;
                canLoad = false;
                return bulletsLoaded;
            } else
            {
                OnOutOfBullets?.Invoke();
                canLoad = true;
                cannonLoaded = false;
                return 0;
            }
        } else
        {
            return -1;
        }
        
    }

    public void SetShot(int x, int y)
    {
        if (enemyBoat.FindTile(x, y) != null) {enemyBoat.FindTile(x, y).shot = true;}
    }

    public void CalculateShots()
    {
        smallToDestroy = new List<Coordinate>();
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                Tile currentTile = enemyBoat.FindTile(x, y);
                if (currentTile != null && currentTile.shot)
                {
                    if (currentTile.name == "woodTile")
                    {
                        enemyBoat.RemoveTile(x, y);
                        smallToDestroy.Add(new Coordinate(x, y));
                    }
                    
                
                }
            }
        }

        toDestroy = checker.GetUnconnectedTiles(enemyBoat, enemyBoat.FindTile(3, 2), 3, 2);

        foreach (Coordinate coord in toDestroy)
        {
            enemyBoat.RemoveTile(coord.x, coord.y);
        }

        foreach(Coordinate coord in smallToDestroy)
        {
            toDestroy.Add(coord);
        }
    }

    private bool IsLocalClient()
    {
        return NetworkManager.Singleton.LocalClientId == 0;
    }

    public void ExchangeBoats()
    {
        string serializedBoat = SerializeBoat(boat);
        if (!NetworkManager.Singleton.IsHost)
        {
            SendBoatToHostServerRpc(serializedBoat);
            Debug.Log("Client sent boat to host.");
        }
    }

    public void ExchangeShots()
    {
        foreach (Coordinate coord in toDestroy)
        {
            GameObject go = GameObject.Find($"EnemyTile {coord.x} {coord.y}");
            FightTileScript script = go.GetComponent<FightTileScript>();
            script.DestroyTile();
            if (enemyBoat.FindTile(coord.x, coord.y) != null){enemyBoat.RemoveTile(coord.x, coord.y);}
            
        }

        

        string serializedTiles = SerializeTiles(toDestroy);
        Debug.Log(serializedTiles);
        

        if (!NetworkManager.Singleton.IsHost)
        {
            SendTilesToHostServerRpc(serializedTiles);
            Debug.Log("Client sent Tiles to host.");
        }
    }

    public int GetEnemyAreaWeight()
    {
        return enemyBoat.area - enemyBoat.weight;
    }

    public int GetPlayerAreaWeight()
    {
        return boat.area - boat.weight;
    }

    [Serializable]
    public struct Coordinate
    {
        public int x;
        public int y;

        public Coordinate (int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void SendBoatToHostServerRpc(string serializedBoat, ServerRpcParams rpcParams = default)
    {
        Boat receivedBoat = DeserializeBoat(serializedBoat, 5, 7);
        Debug.Log($"Host received a boat! Area: {receivedBoat.area}, Weight: {receivedBoat.weight}");
        enemyBoat = receivedBoat;
        StartCoroutine(GenerateBoats());

        UpdateText();

        SendBoatToClientClientRpc(SerializeBoat(boat));
    }

    [ClientRpc]
    void SendBoatToClientClientRpc(string serializedBoat)
    {
        if (!NetworkManager.Singleton.IsHost)
        {
            Boat receivedBoat = DeserializeBoat(serializedBoat, 5, 7);
            Debug.Log($"Client received a boat! Area: {receivedBoat.area}, Weight: {receivedBoat.weight}");
            enemyBoat = receivedBoat;
            StartCoroutine(GenerateBoats());
            UpdateText();
            
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void SendTilesToHostServerRpc(string serializedTiles, ServerRpcParams rpcParams = default)
    {
        List<Coordinate> receivedTiles = DeserializeTiles(serializedTiles);
        Debug.Log($"Host received Tiles!");
        foreach (Coordinate coord in receivedTiles)
        {

            GameObject go = GameObject.Find($"PlayerTile {coord.x} {coord.y}");
            FightTileScript script = go.GetComponent<FightTileScript>();
            script.DestroyTile();
            boat.RemoveTile(coord.x, coord.y);
        }

        UpdateText();

        SendTilesToClientClientRpc(SerializeTiles(toDestroy));
        if (GetEnemyAreaWeight() < 0 && GetPlayerAreaWeight() < 0)
        {
            timeManager.EndGame("both");
        } else if (GetEnemyAreaWeight() < 0)
        {
            timeManager.EndGame("player");
        }
        else if (GetPlayerAreaWeight() < 0)
        {
            timeManager.EndGame("enemy");
        }
    }

    [ClientRpc]
    void SendTilesToClientClientRpc(string serializedTiles)
    {
        if (!NetworkManager.Singleton.IsHost)
        {
            List<Coordinate> receivedTiles = DeserializeTiles(serializedTiles);
            Debug.Log($"Client received Tiles!");
            foreach (Coordinate coord in receivedTiles)
            {

                GameObject go = GameObject.Find($"PlayerTile {coord.x} {coord.y}");
                FightTileScript script = go.GetComponent<FightTileScript>();
                script.DestroyTile();
                boat.RemoveTile(coord.x, coord.y);
            }
            
            UpdateText();
            if (GetEnemyAreaWeight() < 0 && GetPlayerAreaWeight() < 0)
            {
                timeManager.EndGame("both");
            }
            else if (GetEnemyAreaWeight() < 0)
            {
                timeManager.EndGame("player");
            }
            else if (GetPlayerAreaWeight() < 0)
            {
                timeManager.EndGame("enemy");
            }

        }
    }

    [Serializable]
    public class ToDestroyWrapper
    {
        public List<Coordinate> toDestroy;

        public ToDestroyWrapper(List<Coordinate> toDestroy)
        {
            this.toDestroy = toDestroy;
        }
    }

    string SerializeBoat(Boat boat)
    {
        boat.PrepareForSerialization();
        return JsonUtility.ToJson(boat);
    }

    string SerializeTiles(List<Coordinate> toDestroy)
    {
        return JsonUtility.ToJson(new ToDestroyWrapper(toDestroy));
    }

    List<Coordinate> DeserializeTiles(string json)
    {
        return JsonUtility.FromJson<ToDestroyWrapper>(json).toDestroy;
    }

    Boat DeserializeBoat(string json, int height, int width)
    {
        Boat boat = JsonUtility.FromJson<Boat>(json);
        boat.RebuildNestedStructure(height, width);
        return boat;
    }

    void DestroyYourself()
    {
        Destroy(gameObject);
    }

    [Serializable]
    public class Component
    {
        public string name;
        public int weight;

        public Component(string name, int weight)
        {
            this.name = name;
            this.weight = weight;
        }
    }

    [Serializable]
    public class Tile
    {
        public string name;
        public int area;
        public int weight;
        public bool shot;
        public List<Component> components;

        public Tile(string name, int weight)
        {
            this.name = name;
            this.area = 10;
            this.weight = weight;
            this.shot = false;
            this.components = new List<Component>();
        }

        public void AddComponent(Component component)
        {
            components.Add(component);
            weight += component.weight;
        }

        public Component GetComponent(int index)
        {
            if (components.Count > 0) { return components[index]; } 
            else { return null; }
            
        }
    }

    [Serializable]
    public class Boat
    {
        public int area;
        public int weight;
        public List<Tile> flatTiles = new List<Tile>();

        [NonSerialized]
        public List<List<Tile>> tiles = new List<List<Tile>>();

        public Boat()
        {
            tiles = new List<List<Tile>>();
            area = 0;
            weight = 0;
        }

        public void AddWeight(int weight)
        {
            this.weight += weight;
        }


        public void AddTile(Tile tile, int x, int y)
        {
            tiles[x][y] = tile;
            area += tile.area;
            weight += tile.weight;
        }

        public Tile FindTile(int x, int y)
        {
            try
            {
                return tiles[x][y];
            }
            catch
            {
                return null;
            }
            
        }

        public void RemoveTile(int x, int y)
        {
            weight -= tiles[x][y].weight;
            area -= tiles[x][y].area;
            tiles[x][y] = null;
        }

        public void PrepareForSerialization()
        {
            flatTiles.Clear();
            foreach (var column in tiles)
            {
                if (column != null)
                {
                    flatTiles.AddRange(column);
                }
            }
        }

        public void RebuildNestedStructure(int height, int width)
        {
            tiles = new List<List<Tile>>();
            int index = 0;
            for (int x = 0; x < width; x++)
            {
                List<Tile> column = new List<Tile>();
                for (int y = 0; y < height; y++)
                {
                    if (index < flatTiles.Count)
                    {
                        column.Add(flatTiles[index]);
                        index++;
                    }
                    else
                    {
                        column.Add(null);
                    }
                }
                tiles.Add(column);
            }
        }
    }

    public class BoatConnectivityChecker
    {
        public List<Coordinate> GetUnconnectedTiles(Boat boat, Tile startTile, int startX, int startY)
        {
            List<int[]> directions = new List<int[]>
            {
                new int[] { 0, 1 }, // Up
                new int[] { 1, 0 }, // Right
                new int[] { 0, -1 }, // Down
                new int[] { -1, 0 }  // Left
            };

            HashSet<(int, int)> visited = new HashSet<(int, int)>();

            if (startTile == null)
            {
                return null;
            }

            Queue<(int, int)> queue = new Queue<(int, int)>();
            queue.Enqueue((startX, startY));
            visited.Add((startX, startY));

            while (queue.Count > 0)
            {
                var (currentX, currentY) = queue.Dequeue();

                // Check bounds and whether the tile is not null
                if (currentX < 0 || currentX >= boat.tiles.Count || currentY < 0 || currentY >= boat.tiles[currentX]?.Count)
                {
                    continue;
                }

                var currentTile = boat.tiles[currentX][currentY];
                if (currentTile == null || currentTile.name == "") continue;

                foreach (var direction in directions)
                {
                    int newX = currentX + direction[0];
                    int newY = currentY + direction[1];

                    // Check bounds and whether the tile is not null
                    if (newX >= 0 && newX < boat.tiles.Count && newY >= 0 && newY < boat.tiles[newX]?.Count)
                    {
                        if (boat.tiles[newX] != null && boat.tiles[newX][newY] != null && boat.tiles[newX][newY].name != "" && !visited.Contains((newX, newY)))
                        {
                            visited.Add((newX, newY));
                            queue.Enqueue((newX, newY));
                        }
                    }
                }
            }

            // Find all non-visited tiles
            List<Coordinate> unconnectedTiles = new List<Coordinate>();
            for (int x = 0; x < boat.tiles.Count; x++)
            {
                if (boat.tiles[x] != null)
                {
                    for (int y = 0; y < boat.tiles[x].Count; y++)
                    {
                        if (boat.tiles[x][y] != null && boat.tiles[x][y].name != "" && !visited.Contains((x, y)))
                        {
                            unconnectedTiles.Add(new Coordinate(x, y));
                        }
                    }
                }
            }

            return unconnectedTiles;
        }
    }


}
