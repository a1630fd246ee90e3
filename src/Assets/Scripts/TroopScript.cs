/*
 * Moves a spawned troop tile by tile to the end of its path and back. On return it gives the troop
 * and its carried item back to ShopManager and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class TroopScript : MonoBehaviour
{
    List<GameObject> objectPath = new List<GameObject>();

    private PathFinder pathFinder;

    private ShopManager shopManager;

    /// <summary>
    /// Index into objectPath of the target tile. there is true on the way out and false on the way
    /// back.
    /// </summary>
    private int pointIndex;

    bool there;

    private float moveSpeed;

    private string carries;



    // Start is called before the first frame update
    void Start()
    {
        pathFinder = GameObject.Find("PathFinder").GetComponent<PathFinder>();
        shopManager = GameObject.Find("ShopManager").GetComponent<ShopManager>();
        pointIndex = 0;
        there = true;

        moveSpeed = 2;
    }

    // Update is called once per frame
    void Update()
    {
        if (objectPath != null)
        {
            if (pointIndex != -1)
            {
                // Speed depends on the target tile: 0.5 units per second toward mud, 2 otherwise.
                if (objectPath[pointIndex].GetComponent<TileScript>().mud)
                {
                    moveSpeed = 0.5f;
                }
                else
                {
                    moveSpeed = 2;
                }

                transform.position = Vector2.MoveTowards(transform.position, objectPath[pointIndex].transform.position, moveSpeed * Time.deltaTime);

                if (transform.position == objectPath[pointIndex].transform.position)
                {
                    if (there)
                    {
                        pointIndex++;
                    }
                    else
                    {
                        pointIndex--;
                    }
                }
                // The direction flips as soon as the last tile becomes the target, so the troop
                // turns back after reaching it. Passing tile 0 gives an index of -1, and the next
                // frame pays out.
                if (pointIndex == objectPath.Count - 1)
                {
                    there = false;
                }
            }
            else
            {
                shopManager.UpdateTroops(1);
                shopManager.UpdateInventory(carries, 1);

                Destroy(gameObject);
            }
        }
    }

    public void SetPath(List<PathFinder.Node> path)
    {
        // The first entry is the tile one unit right of the path start, where TileScript spawned
        // the troop, so the return trip ends there.
        objectPath.Add(GameObject.Find("Tile " + (path[0].x+1) + " " + path[0].y));
        for (int i = 0; i < path.Count; i++)
        {
            objectPath.Add(GameObject.Find("Tile " + (path[i].x) + " " + path[i].y));
        }
    }

    public void SetItem(string item)
    {
        carries = item;
    }
}
