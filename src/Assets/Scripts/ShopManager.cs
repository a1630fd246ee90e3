/*
 * Holds the player's money, troop count and material inventory, and keeps their UI texts in step.
 * Start seeds money and the troop price from the LogicManager network variables and hooks
 * OnGameEnd to destroy the object. Money and troop changes are refused if they would go below
 * zero. Inventory changes are refused when stock is short, and items that reach zero are dropped
 * from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    [SerializeField] LogicManager logic;
    [SerializeField] Text moneyText;
    [SerializeField] Text troopText;
    [SerializeField] Button troopBuy;
    [SerializeField] Text troopButtonText;
    [SerializeField] Text woodText;
    [SerializeField] Text stoneText;
    [SerializeField] LogicManager logicManager;
    [SerializeField] Canvas canvas;

    [SerializeField] TimeManager timeManager;
    Dictionary<string, int> inventory = new Dictionary<string, int>();
    int money;
    int troops = 1;
    int troopPrice;

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(canvas);
        money = logic.initialMoney.Value;
        // Passing zero only redraws the texts with the starting values.
        UpdateMoney(0);
        UpdateTroops(0);

        troopPrice = logicManager.troopPrice.Value;
        troopButtonText.text = $"Buy: {troopPrice} $";
        
        timeManager.OnGameEnd += DestroyYourself;
    }

    // Update is called once per frame
    void Update()
    {

    }
    public bool UpdateMoney(int amount)
    {
        if (money + amount >= 0)
        {
            money += amount;
            moneyText.text = $"{money} $";
            return true;
        }
        else
        {
            return false;
        }
    }
    
    public bool UpdateTroops(int amount)
    {
        if (troops + amount >= 0)
        {
            troops += amount;
            troopText.text = $"Troops: {troops}";
            return true;
        }
        else
        {
            return false;
        }
    }

    public int GetTroopPrice(){
        return troopPrice;
    }

    public void BuyTroop(int amount){
        // Cost scales with amount: a price of 560 and an amount of 2 charge 1120. Troops are added
        // only if the money was taken.
        if(UpdateMoney(-troopPrice*amount)){
            UpdateTroops(amount);
        }
        else{
            Debug.Log("Too poor to buy a troop");
        }
    }

    // Purchaseables
    public bool UpdateInventory(string item, int amount)
    {
        if (inventory.ContainsKey(item))
        {
            // Negating turns a removal into a stock check: with 5 wood and an amount of -3, it
            // checks for 3 and leaves 2. A positive amount makes the check pass.
            if (CheckInventory(item, -amount))
            {
                inventory[item] += amount;
            }
            else
            {
                return false;
            }
        }
        else if (amount >= 0)
        {
            inventory.Add(item, amount);
        }
        else
        {
            return false;
        }
        if(item == "wood")
        {
            woodText.text = $"Wood: {inventory[item]}";
        }
        else if(item == "stone")
        {
            stoneText.text = $"Stone: {inventory[item]}";
        }
        // Dropping empty entries keeps a missing key meaning zero stock, which matches how
        // CheckInventory treats absent items.
        if(inventory[item] == 0)
        {
            inventory.Remove(item);
        }
        string debug = "";
        foreach(KeyValuePair<string, int> kvp in inventory){
            debug += $"{kvp.Key}: {kvp.Value}\n";
        }
        Debug.Log(debug);
        return true;
    }
    public bool CheckInventory(string item, int amount)
    {
        // A zero cost passes even when the item is absent from the inventory.
        if(amount == 0)
        {
            return true;
        }
        if (inventory.ContainsKey(item) && inventory[item] >= amount)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool CheckPrice(int woodCost, int stoneCost)
    {
        if (CheckInventory("wood", woodCost) && CheckInventory("stone", stoneCost))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public void BuyComponent(int woodCost, int stoneCost)
    {
        // The two deductions run independently, so a shortfall in one material does not stop the
        // other being taken; CheckPrice tests both beforehand.
        UpdateInventory("wood", -woodCost);
        UpdateInventory("stone", -stoneCost);
    }

    private void DestroyYourself()
    {
        Destroy(gameObject);
    }
}
