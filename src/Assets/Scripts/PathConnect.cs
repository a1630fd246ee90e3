/*
 * Picks this path tile's sprite each frame according to which of its four grid neighbours, found
 * by the name "Tile x y", are connectible. The sixteen sprites form a table indexed by four yes/no
 * answers, and connect narrows it by halves. The y-1 neighbour decides the B half, y+1 the T
 * quarter, x-1 the L pair, and x+1 makes the final R choice.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathConnect : MonoBehaviour
{
    [SerializeField] TileScript reference;
    public int this_x;
    public int this_y;
    [SerializeField] Sprite Center;
    [SerializeField] Sprite R;
    [SerializeField] Sprite L;
    [SerializeField] Sprite LR;
    [SerializeField] Sprite T;
    [SerializeField] Sprite TR;
    [SerializeField] Sprite TL;
    [SerializeField] Sprite TLR;
    [SerializeField] Sprite B;
    [SerializeField] Sprite BR;
    [SerializeField] Sprite BL;
    [SerializeField] Sprite BLR;
    [SerializeField] Sprite BT;
    [SerializeField] Sprite BTR;
    [SerializeField] Sprite BTL;
    [SerializeField] Sprite BTLR;

    List<Sprite> spriteList;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame so the sprite follows neighbours whose connectible flag changes.
        connect();
    }


    void connect(){

        // The list is rebuilt on every call because the narrowing below removes entries from it.
        spriteList = new List<Sprite>();
        spriteList.Add(Center);
        spriteList.Add(R);
        spriteList.Add(L);
        spriteList.Add(LR);
        spriteList.Add(T);
        spriteList.Add(TR);
        spriteList.Add(TL);
        spriteList.Add(TLR);
        spriteList.Add(B);
        spriteList.Add(BR);
        spriteList.Add(BL);
        spriteList.Add(BLR);
        spriteList.Add(BT);
        spriteList.Add(BTR);
        spriteList.Add(BTL);
        spriteList.Add(BTLR);

        
        // A missing neighbour counts as non-connectible. Example: below and right are connectible,
        // above and left are not. The 16 entries drop to B..BTLR, then to B, BR, BL, BLR, then to
        // B, BR, and index 1 selects BR.
        if(GameObject.Find($"Tile {this_x} {this_y-1}")){
            
            if(GameObject.Find($"Tile {this_x} {this_y-1}").GetComponent<TileScript>().connectible){
            spriteList.RemoveRange(0,8);
            }
            else{
                spriteList.RemoveRange(8,8);
            }
        }
        else{spriteList.RemoveRange(8,8);}

        if(GameObject.Find($"Tile {this_x} {this_y+1}")){
            if(GameObject.Find($"Tile {this_x} {this_y+1}").GetComponent<TileScript>().connectible){
            spriteList.RemoveRange(0,4);
            }
            else{
                spriteList.RemoveRange(4,4);
            }
        }
        else{spriteList.RemoveRange(4,4);}

        if(GameObject.Find($"Tile {this_x-1} {this_y}")){
            if(GameObject.Find($"Tile {this_x-1} {this_y}").GetComponent<TileScript>().connectible){
            spriteList.RemoveRange(0,2);
            }
            else{
                spriteList.RemoveRange(2,2);
            }
        }
        else{spriteList.RemoveRange(2,2);}
        
        if(GameObject.Find($"Tile {this_x+1} {this_y}")){
            if(GameObject.Find($"Tile {this_x+1} {this_y}").GetComponent<TileScript>().connectible){
            gameObject.GetComponent<SpriteRenderer>().sprite = spriteList[1];
            }
            else{
                gameObject.GetComponent<SpriteRenderer>().sprite = spriteList[0];
            }
        }
        else{gameObject.GetComponent<SpriteRenderer>().sprite = spriteList[0];}
    }

    /// <summary>
    /// Logs whatever GameObject.Find returns for the four objects named "Path x y" around this one.
    /// </summary>
    void testing(){
        Debug.Log(GameObject.Find($"Path {this_x} {this_y-1}"));
        Debug.Log(GameObject.Find($"Path {this_x} {this_y+1}"));
        Debug.Log(GameObject.Find($"Path {this_x-1} {this_y}"));
        Debug.Log(GameObject.Find($"Path {this_x+1} {this_y}"));
    }
}
