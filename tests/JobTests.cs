using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Xunit;

// One test a job of shared/DESIGN.md, played through the example's scenes.
public class JobTests
{
    [Fact]
    public void TheHostsLobbyCodeStartsTheMatchForBoth()
    {
        var match = new Match(8);
        match.Run("host press Canvas/Host", "client type Canvas/CodeInput WRONG1", "client press Canvas/Join", "client press Canvas/Play", "wait 0.2");
        Assert.Contains(match.Client.Log, line => line.StartsWith(typeof(LobbyServiceException).FullName));
        Assert.NotNull(match.Host.Get<LobbyManager>("LobbyManager"));
        Assert.NotNull(match.Client.Get<LobbyManager>("LobbyManager"));

        match.Run("client type Canvas/CodeInput " + match.Host.Text("Canvas/CodeText"), "client press Canvas/Join", "client press Canvas/Play", "wait 0.5");
        Assert.Null(match.Client.Get<LobbyManager>("LobbyManager"));
        foreach (string text in new[] { "Canvas/MoneyText", "Canvas/TroopBuy/Text", "Canvas/TimeText" })
            Assert.Equal(match.Host.Text(text), match.Client.Text(text));
        Assert.Equal(match.Host.Get<TimeManager>("TimeManager").buildTime, match.Client.Get<TimeManager>("TimeManager").buildTime);
    }

    [Fact]
    public void BothPlayersGetTheSameMap()
    {
        Match match = Play.Started();
        var indexes = match.Host.Get<LogicManager>("LogicManager").BuildingIndexes;
        Assert.Equal(indexes, match.Client.Get<LogicManager>("LogicManager").BuildingIndexes);
        for (int i = 0; i < indexes.Count; i++)
        {
            string at = $"{indexes[i] % 5} {indexes[i] / 5 + 1}";
            foreach (World world in new[] { match.Host, match.Client })
            {
                Assert.True(world.Get<TileScript>("Tile " + at).building);
                Assert.NotNull(world.Get<MonoBehaviour>((i % 2 == 0 ? "Trees " : "Rock ") + at));
            }
        }
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++)
            {
                TileScript host = match.Host.Get<TileScript>($"Tile {x} {y}"), client = match.Client.Get<TileScript>($"Tile {x} {y}");
                Assert.Equal((host.wall, host.mud), (client.wall, client.mud));
                Assert.False((x == 7 || host.building) && (host.wall || host.mud));
            }
    }

    [Fact]
    public void PathsAndTunnelsAreBoughtOnFreeTilesOnly()
    {
        Match match = Play.Started();
        World host = match.Host;
        int money = host.Number("Canvas/MoneyText");
        match.Run("host click Tile 7 3", "host click Tile 6 3", "host click Tile 5 3", "host click Tile 6 3", "wait 0.1");
        Assert.True(host.Get<TileScript>("Tile 6 3").wall);
        Assert.Equal(money - 500, host.Number("Canvas/MoneyText"));
        Assert.Equal("LR", host.Get<SpriteRenderer>("Path 6 3").sprite.name);

        for (int i = 0; i < 5; i++) match.Run("host press Canvas/TroopBuy");
        money = host.Number("Canvas/MoneyText");
        Assert.InRange(money, 0, 99);
        match.Run("host click Tile 0 0");
        Assert.Equal(money, host.Number("Canvas/MoneyText"));
        Assert.Null(host.Get<PathConnect>("Path 0 0"));
    }

    [Fact]
    public void TroopsAreBoughtAtTheTroopPrice()
    {
        Match match = Play.Started();
        match.Run("host press Canvas/TroopBuy");
        World host = match.Host;
        int price = host.Get<ShopManager>("ShopManager").GetTroopPrice(), money = host.Number("Canvas/MoneyText");
        Assert.Equal($"Buy: {price} $", host.Text("Canvas/TroopBuy/Text"));
        Assert.Equal("Troops: 2", host.Text("Canvas/TroopText"));

        for (int i = 0; i < money / price + 1; i++) match.Run("host press Canvas/TroopBuy");
        Assert.Equal($"Troops: {2 + money / price}", host.Text("Canvas/TroopText"));
        Assert.Equal(money % price, host.Number("Canvas/MoneyText"));
        Assert.Contains("Too poor to buy a troop", host.Log);
    }

    [Fact]
    public void ATroopBringsStoneBackAlongItsPath()
    {
        Match match = Play.Started();
        match.Run("host click Tile 7 3", "host click Tile 6 3", "host click Tile 5 3", "host click Tile 2 6", "host click Tile 3 3", "host click Tile 4 3", "wait 0.6");
        World host = match.Host;
        Assert.Contains("Path couldn't be found", host.Log);
        Assert.Equal("Troops: 0", host.Text("Canvas/TroopText"));
        Assert.Single(host.Objects, g => g.name.StartsWith("Troop "));
        Assert.Equal(3, host.Get<TroopScript>("Troop 0").transform.position.y);

        match.Until(() => host.Text("Canvas/Inventory/StoneText") == "Stone: 1");
        Assert.Equal("Troops: 1", host.Text("Canvas/TroopText"));
        Assert.Equal("", host.Text("Canvas/Inventory/WoodText"));
    }

    [Fact]
    public void TheClockMovesFromCollectToBuildToFight()
    {
        Match match = Play.Started();
        TimeManager time = match.Host.Get<TimeManager>("TimeManager");
        match.Run($"wait {time.collectTime - 2}");
        Assert.NotNull(match.Client.Get<PathFinder>("PathFinder"));

        match.Run("wait 2");
        foreach (World world in new[] { match.Host, match.Client })
        {
            Assert.NotNull(world.Get<WaterTileScript>("Tile 6 4"));
            Assert.Null(world.Get<UnityEngine.UI.Text>("Canvas/MoneyText"));
            Assert.Equal("Area: 10", world.Text("Canvas/SelectButtons/AreaText"));
        }

        match.Run($"wait {time.buildTime}");
        foreach (World world in new[] { match.Host, match.Client })
        {
            Assert.NotNull(world.Get<FightTileScript>("EnemyTile 3 2"));
            Assert.Null(world.Get<UnityEngine.UI.Text>("Canvas/SelectButtons/AreaText"));
            Assert.Equal("Area: 10", world.Text("Canvas/DestroyUI/EnemyAreaText"));
            Assert.DoesNotContain(world.Log, line => line.Contains("Exception"));
        }
    }

    [Fact]
    public async Task TheFightGoesOnWhenAnAreaTextIsMissing()
    {
        Match match = Play.Started();
        Task fight = Task.Run(() =>
        {
            match.Until(() => match.Client.Text("Canvas/DestroyUI/EnemyWeightText") == "Weight: 10");
            match.Client.Do(() => Object.Destroy(GameObject.Find("Canvas/DestroyUI/EnemyWeightText")));
            foreach (string phase in new[] { "destroyPause", "destroy", "destroyPause" })
                match.Until(() => match.Client.Get<TimeManager>("TimeManager").phase == phase);
        });
        Assert.Same(fight, await Task.WhenAny(fight, Task.Delay(30000)));
    }

    [Fact]
    public void TheBoatGrowsFromItsCentreAsFarAsWoodAndStoneGo()
    {
        Match match = Play.Collected();
        World host = match.Host;
        int wood = host.Number("Canvas/Inventory/WoodText"), stone = host.Number("Canvas/Inventory/StoneText");
        match.Run("host press Canvas/SelectButtons/Wood/Button", "host click Tile 6 4", "host click Tile 3 2", "host click Tile 4 2",
            "host press Canvas/SelectButtons/Cannon/Button", "host click Tile 4 2", "host click Tile 4 2",
            "host press Canvas/SelectButtons/Stone/Button", "host click Tile 5 2");
        Assert.Equal(("Area: 20", "Weight: 14"), (host.Text("Canvas/SelectButtons/AreaText"), host.Text("Canvas/SelectButtons/WeightText")));
        Assert.Equal((wood - 6, stone - 3), (host.Number("Canvas/Inventory/WoodText"), host.Number("Canvas/Inventory/StoneText")));
        Assert.True(stone - 3 < 5);
        BoatManager boat = host.Get<BoatManager>("BoatManager");
        Assert.Equal(("woodTile", "cannon", ""), (boat.FindTile(4, 2, "player"), boat.FindComponent(4, 2, "player"), boat.FindTile(6, 1, "player")));
    }

    [Fact]
    public void AHitWoodTileAndWhatItHeldToTheCentreGoOnBothSides()
    {
        Match match = Play.Fought();
        Assert.Equal("EnemyTile 4 2/Shot\n", match.Run("host find Shot"));
        match.Until(() => match.Host.Get<TimeManager>("TimeManager").phase == "destroyPause");
        match.Run("host click PlayerTile 3 2", "host click EnemyTile 3 2");
        Assert.Equal("EnemyTile 4 2/Shot\n", match.Run("host find Shot"));

        match.Until(() => match.Client.Get<FightTileScript>("PlayerTile 4 2") == null);
        Assert.Equal("EnemyTile 3 2\n", match.Run("host find EnemyTile"));
        Assert.Equal("PlayerTile 3 2\n", match.Run("client find PlayerTile"));
        Assert.Equal(("Area: 10", "Weight: 13"), (match.Host.Text("Canvas/DestroyUI/EnemyAreaText"), match.Host.Text("Canvas/DestroyUI/EnemyWeightText")));
        Assert.Equal(("Area: 10", "Weight: 13"), (match.Client.Text("Canvas/DestroyUI/PlayerAreaText"), match.Client.Text("Canvas/DestroyUI/PlayerWeightText")));
    }

    [Fact]
    public void TheSunkBoatLosesAndBothPlayersLeaveTheLobby()
    {
        Match match = Play.Fought();
        match.Until(() => match.Client.Text("Canvas/WinnerText") is string text && text != "");
        Assert.Equal(("Victory!", "Defeat!"), (match.Host.Text("Canvas/WinnerText"), match.Client.Text("Canvas/WinnerText")));
        foreach (World world in new[] { match.Host, match.Client })
        {
            Assert.Null(world.Get<LogicManager>("LogicManager"));
            Assert.Null(world.Get<ShopManager>("ShopManager"));
            Assert.Null(world.Get<BoatManager>("BoatManager"));
            Assert.Null(world.Get<LobbyIdCarrier>("LobbyIdCarrier"));
        }
        Lobby lobby = null;
        new World("third").Do(() => lobby = LobbyService.Instance.JoinLobbyByCodeAsync(Play.Code).Result);
        Assert.Single(lobby.Players);
    }

    [Fact]
    public void TheExitButtonQuits()
    {
        var match = new Match();
        Assert.Equal("host: the game quit\n", match.Run("host press Canvas/Exit"));
        Assert.True(match.Host.HasQuit);
        Assert.False(match.Client.HasQuit);
    }
}
