using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Coordinate = BoatManager.Coordinate;

// The rules that the jobs rest on.
public class RuleTests
{
    static BoatManager.Boat Boat(params (int x, int y, string name)[] tiles)
    {
        var boat = new BoatManager.Boat();
        for (int x = 0; x < 7; x++) boat.tiles.Add(new List<BoatManager.Tile>(new BoatManager.Tile[5]));
        foreach (var (x, y, name) in tiles) boat.AddTile(new BoatManager.Tile(name, name == "stoneTile" ? 10 : 1), x, y);
        return boat;
    }

    [Fact]
    public void TilesCutOffFromTheCentreAreFound()
    {
        var boat = Boat((3, 2, "stoneTile"), (4, 2, "woodTile"), (5, 2, "woodTile"), (0, 0, "woodTile"));
        var checker = new BoatManager.BoatConnectivityChecker();
        Assert.Equal(new[] { new Coordinate(0, 0) }, checker.GetUnconnectedTiles(boat, boat.FindTile(3, 2), 3, 2));
        boat.RemoveTile(4, 2);
        Assert.Equal(new[] { new Coordinate(0, 0), new Coordinate(5, 2) }, checker.GetUnconnectedTiles(boat, boat.FindTile(3, 2), 3, 2));
    }

    [Fact]
    public void ABoatIsRebuiltFromItsJson()
    {
        var boat = Boat((3, 2, "stoneTile"), (4, 2, "woodTile"));
        boat.FindTile(4, 2).AddComponent(new BoatManager.Component("cannon", 3));
        boat.PrepareForSerialization();
        string json = JsonUtility.ToJson(boat);
        var copy = JsonUtility.FromJson<BoatManager.Boat>(json);
        copy.RebuildNestedStructure(5, 7);
        Assert.DoesNotContain("\"tiles\"", json);
        Assert.Equal((20, 11), (copy.area, copy.weight));
        Assert.Equal(("woodTile", 4, "cannon"), (copy.FindTile(4, 2).name, copy.FindTile(4, 2).weight, copy.FindTile(4, 2).GetComponent(0).name));
        Assert.Equal("stoneTile", copy.FindTile(3, 2).name);
        Assert.Null(copy.FindTile(0, 0));
    }

    [Fact]
    public void TroopsTakeTheShortestPathFromColumnSevenOverPaths()
    {
        Match match = Play.Started();
        match.Run("host click Tile 7 2", "host click Tile 6 2", "host click Tile 5 2", "host click Tile 4 2", "host click Tile 3 2",
            "host click Tile 7 3", "host click Tile 6 3", "host click Tile 5 3");
        PathFinder pathFinder = match.Host.Get<PathFinder>("PathFinder");
        List<PathFinder.Node> path = null, none = new List<PathFinder.Node>();
        match.Host.Do(() => (path, none) = (pathFinder.FindBestPath(3, 3), pathFinder.FindBestPath(2, 6)));
        Assert.Equal(new[] { (6, 3), (5, 3), (4, 3), (3, 3) }, path.ConvertAll(node => (node.x, node.y)));
        Assert.Null(none);
    }

    [Fact]
    public void TheInventoryNeverGoesBelowZero()
    {
        ShopManager shop = Play.Started().Host.Get<ShopManager>("ShopManager");
        Assert.False(shop.UpdateInventory("stone", -1));
        Assert.True(shop.UpdateInventory("wood", 2));
        Assert.False(shop.UpdateInventory("wood", -3));
        Assert.True(shop.CheckPrice(2, 0));
        Assert.False(shop.CheckPrice(2, 1));
        shop.BuyComponent(2, 0);
        Assert.False(shop.CheckInventory("wood", 1));
        Assert.True(shop.UpdateInventory("wood", 1));
    }

    [Fact]
    public void ABoulderGivesTheCannonThreeShots()
    {
        var boatManager = new BoatManager();
        int emptied = 0;
        boatManager.OnOutOfBullets += () => emptied++;
        Assert.Equal(-1, boatManager.ShootCannon(0, 0));
        boatManager.LoadCannon(3, 2);
        boatManager.LoadBullets(3, 3);
        Assert.Equal(2, boatManager.ShootCannon(0, 0));
        Assert.False(boatManager.CanLoad());
        Assert.Equal((1, 0, 1), (boatManager.ShootCannon(0, 0), boatManager.ShootCannon(0, 0), emptied));
        Assert.True(boatManager.CanLoad());
        Assert.False(boatManager.CannonLoaded());
    }
}
