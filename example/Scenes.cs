// The scene files' part: the game's five scenes and its prefabs, built in code with the objects, components and
// serialized fields that the scripts find or hold. Art is blank: sprites are empty placeholders named after their field.
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    static GameObject tile, trees, rock, waterTile, stoneTile, fightTile;

    public static void Register()
    {
        World.Current = null;  // prefabs are assets, in no world
        GameObject troop = Obj("Troop");
        troop.AddComponent<TroopScript>();
        tile = Obj("Tile");
        tile.AddComponent<TileScript>().Set("_pathTile", PathPrefab("Path")).Set("tunnelTile", PathPrefab("Tunnel")).Set("troop", troop);
        trees = Obj("Trees");
        trees.AddComponent<TreesScript>();
        rock = Obj("Rock");
        rock.AddComponent<RockScript>();
        stoneTile = Obj("stoneTile");
        waterTile = Obj("Water");
        waterTile.AddComponent<WaterTileScript>().Set("woodTile", Obj("woodTile")).Set("stoneTile", stoneTile).Set("cannon", Obj("cannon")).Set("boulder", Obj("boulder"));
        fightTile = Obj("FightTile");
        fightTile.AddComponent<FightTileScript>().Set("cannon", Obj("Cannon", fightTile, false)).Set("boulder", Obj("Boulder", fightTile, false))
            .Set("_loaded", Obj("Loaded", fightTile, false)).Set("_shot", Obj("Shot", fightTile, false));

        World.Scenes["Menu"] = Menu;
        World.Scenes["Game"] = Game;
        World.Scenes["Build"] = Build;
        World.Scenes["Fight"] = () => Obj("GridManager").AddComponent<GridManager>().Set("fightTile", fightTile);
        World.Scenes["EndScreen"] = EndScreen;
    }

    static void Menu()
    {
        GameObject network = Obj("NetworkManager");
        network.AddComponent<NetworkManager>();
        network.AddComponent<UnityTransport>();
        LobbyIdCarrier carrier = Obj("LobbyIdCarrier").AddComponent<LobbyIdCarrier>();
        SceneManagerScript sceneManager = Obj("SceneManagerScript").AddComponent<SceneManagerScript>();
        GameObject canvas = Canvas();
        Obj("LobbyManager").AddComponent<LobbyManager>().Set("hostButton", Button("Host", canvas)).Set("joinButton", Button("Join", canvas))
            .Set("playButton", Button("Play", canvas)).Set("codeInput", Obj("CodeInput", canvas).AddComponent<InputField>())
            .Set("codeText", Text("CodeText", canvas)).Set("lobbyIdCarrier", carrier).Set("sceneManagerScript", sceneManager);
        ExitButton(canvas);
    }

    // The collect scene
    static void Game()
    {
        GameObject canvas = Canvas();
        Text money = Text("MoneyText", canvas), troops = Text("TroopText", canvas);
        GameObject troopBuy = Obj("TroopBuy", canvas);
        Button buy = troopBuy.AddComponent<Button>();
        Text buyText = Text("Text", troopBuy);
        GameObject inventory = Obj("Inventory", canvas);
        Text wood = Text("WoodText", inventory), stone = Text("StoneText", inventory);
        GameObject selectButtons = Obj("SelectButtons", canvas, false);
        foreach (string piece in new[] { "Wood", "Stone", "Cannon", "Boulder" }) Button("Button", Obj(piece, selectButtons));
        Text("AreaText", selectButtons);
        Text("WeightText", selectButtons);
        GameObject destroyUI = Obj("DestroyUI", canvas, false);
        foreach (string text in new[] { "PlayerAreaText", "EnemyAreaText", "PlayerWeightText", "EnemyWeightText" }) Text(text, destroyUI);
        Text time = Text("TimeText", canvas);

        GameObject grid = Obj("GridManager", null, false), shop = Obj("ShopManager", null, false), timer = Obj("TimeManager", null, false);
        LogicManager logic = Obj("LogicManager").AddComponent<LogicManager>();
        TimeManager timeManager = timer.AddComponent<TimeManager>().Set("logicManager", logic).Set("timeText", time).Set("canvas", canvas.GetComponent<Canvas>())
            .Set("moneyText", money).Set("troopText", troops).Set("troopBuy", troopBuy).Set("selectButtons", selectButtons)
            .Set("inventory", inventory).Set("destroyUI", destroyUI);
        logic.Set("gridManager", grid).Set("shopManager", shop).Set("timeManager", timer).Set("timeManagerScript", timeManager).Set("_width", 8).Set("_height", 8);
        grid.AddComponent<GridManager>().Set("logicManager", logic).Set("tile", tile).Set("trees", trees).Set("rock", rock);
        ShopManager shopManager = shop.AddComponent<ShopManager>().Set("logic", logic).Set("logicManager", logic).Set("moneyText", money)
            .Set("troopText", troops).Set("troopBuy", buy).Set("troopButtonText", buyText).Set("woodText", wood).Set("stoneText", stone)
            .Set("canvas", canvas.GetComponent<Canvas>()).Set("timeManager", timeManager);
        troopBuy.AddComponent<BuyTroopScript>().Set("buyButton", buy).Set("shopManager", shopManager);
        Obj("PathFinder").AddComponent<PathFinder>();
    }

    static void Build()
    {
        Obj("GridManager").AddComponent<GridManager>().Set("waterTile", waterTile).Set("stoneTile", stoneTile);
        Obj("BoatManager").AddComponent<BoatManager>();
        Obj("SelectManager").AddComponent<SelectManager>();
    }

    static void EndScreen()
    {
        GameObject canvas = Canvas();
        Text("WinnerText", canvas);
        ExitButton(canvas);
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent?.transform;
        obj.SetActive(active);
        return obj;
    }

    static GameObject Canvas()
    {
        GameObject canvas = Obj("Canvas");
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    static Text Text(string name, GameObject parent) => Obj(name, parent).AddComponent<Text>();

    static Button Button(string name, GameObject parent) => Obj(name, parent).AddComponent<Button>();

    static void ExitButton(GameObject canvas)
    {
        Button exit = Button("Exit", canvas);
        exit.gameObject.AddComponent<ExitButtonScript>().Set("playButton", exit);
    }

    static GameObject PathPrefab(string name)
    {
        GameObject path = Obj(name);
        path.AddComponent<SpriteRenderer>();
        PathConnect connect = path.AddComponent<PathConnect>();
        foreach (string sprite in "Center R L LR T TR TL TLR B BR BL BLR BT BTR BTL BTLR".Split(' ')) connect.Set(sprite, new Sprite { name = sprite });
        return path;
    }
}
