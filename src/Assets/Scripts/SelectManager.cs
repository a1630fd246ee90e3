/*
 * Tracks which build item the player has picked, as a string set by four UI buttons. Start
 * launches a coroutine that waits a frame at a time until the buttons exist, then attaches the
 * click listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectManager : MonoBehaviour
{
    /// <summary>
    /// Starts as "woodTile", the same value the wood button sets.
    /// </summary>
    public string selection = "woodTile";
    Button woodButton;
    Button stoneButton;
    Button cannonButton;
    Button boulderButton;

    IEnumerator FindButtons() {
        // The loop ends once the wood button is found; by then the stone, cannon and boulder
        // buttons are looked up without a null check.
        while(woodButton == null){
            Debug.Log("Searching");
            if(GameObject.Find("Canvas/SelectButtons/Wood/Button") != null){
                woodButton = GameObject.Find("Canvas/SelectButtons/Wood/Button").GetComponent<Button>();
                Debug.Log("WoodButton");
                stoneButton = GameObject.Find("Canvas/SelectButtons/Stone/Button").GetComponent<Button>();
                cannonButton = GameObject.Find("Canvas/SelectButtons/Cannon/Button").GetComponent<Button>();
                boulderButton = GameObject.Find("Canvas/SelectButtons/Boulder/Button").GetComponent<Button>();
            }
            yield return null;
        }
        woodButton.onClick.AddListener(()=>{
            selection = "woodTile";
        });
        stoneButton.onClick.AddListener(()=>{
            selection = "stoneTile";
        });
        cannonButton.onClick.AddListener(()=>{
            selection = "cannon";
        });
        boulderButton.onClick.AddListener(()=>{
            selection = "boulder";
        });
        Debug.Log("buttons loaded");

    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(FindButtons());
    }

    // Update is called once per frame
    void Update()
    {

    }
}
