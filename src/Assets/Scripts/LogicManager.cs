/*
 * Sets up each networked match: the server rolls the match parameters into network variables,
 * picks distinct building indexes and sends them to clients by RPC, then switches on the grid,
 * shop and time manager objects. Clients switch on the same objects in Start instead. The object
 * survives scene loads and destroys itself when the time manager raises OnGameEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public class LogicManager : NetworkBehaviour
{
    [SerializeField] GameObject gridManager;
    [SerializeField] GameObject shopManager;
    [SerializeField] GameObject timeManager;

    [SerializeField] TimeManager timeManagerScript;
    [SerializeField] int _width;
    [SerializeField] int _height;

    // Game parameter setup
    public NetworkVariable<int> size = new NetworkVariable<int>();
    public NetworkVariable<int> initialMoney = new NetworkVariable<int>();
    public NetworkVariable<int> troopPrice = new NetworkVariable<int>();
    public NetworkVariable<int> collectTime = new NetworkVariable<int>();
    public NetworkVariable<int> buildTime = new NetworkVariable<int>();
    public NetworkVariable<int> destroyTime = new NetworkVariable<int>();

    // Randomly generated Ids
    List<int> buildingIndexes = new List<int>();
    public List<int> BuildingIndexes { get { return buildingIndexes; } }

    public override void OnNetworkSpawn()
    {
        DontDestroyOnLoad(gameObject);
        if (IsServer)
        {
            GenerateGameParameters();
        }        
    }

    void GenerateGameParameters()
    {
        // Integer Random.Range excludes the top value, so size is 3 or 4 and every other value
        // scales with it. For example, size 3 with a roll of 100 gives 3000 + 300 = 3300 starting
        // money.
        size.Value = Random.Range(3, 5);
        initialMoney.Value = 3000 + (size.Value * Random.Range(80, 200));
        troopPrice.Value = 500 + (size.Value * Random.Range(10, 30));
        collectTime.Value = 50 + (size.Value * Random.Range(5, 10));
        buildTime.Value = 30 + (size.Value * Random.Range(3, 5));
        destroyTime.Value = 20 + (size.Value * Random.Range(2, 5)); 

        //Available buildings
        int selection = (_width - 3) * (_height - 2);
        // Draws size distinct indexes and retries on repeats. The upper bound shrinks by one after
        // each pick: with _width and _height of 8, selection starts at 5 * 6 = 30, so picks come
        // from 0–29, then 0–28, and so on.
        for (int i = 0; i < size.Value; i++)
        {
            int temp = Random.Range(0, selection);
            while (buildingIndexes.Contains(temp))
            {
                temp = Random.Range(0, selection);
            }
            selection--;
            buildingIndexes.Add(temp);
        }

        SendRandomNumbersClientRpc(buildingIndexes.ToArray());
        gridManager.SetActive(true);
        shopManager.SetActive(true);
        timeManager.SetActive(true);
    }

    [ClientRpc]
    void SendRandomNumbersClientRpc(int[] numbers)
    {
        // Convert the received array back to a List
        buildingIndexes = new List<int>(numbers);
    }

    private void Start()
    {
        if (!IsServer)
        {
            gridManager.SetActive(true);
            shopManager.SetActive(true);
            timeManager.SetActive(true);
        }
        // Every peer subscribes here, so each one removes its own copy when the game ends.
        timeManagerScript.OnGameEnd += DestroyYourself;
    }

    private void Update()
    {

    }

    private void DestroyYourself()
    {
        Destroy(gameObject);
    }
}
