using UnityEngine;
using UnityEngine.UI;

public class BuyTroopScript : MonoBehaviour
{
    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private ShopManager shopManager;

    void Start()
    {
        buyButton.onClick.AddListener(() => { shopManager.BuyTroop(1); });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
