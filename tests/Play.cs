using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A match on seed 8's map (Trees 4 3, Trees 2 6, Rock 3 3, Rock 1 2), played as far as a test needs.
static class Play
{
    public static string Code;

    public static void Until(this Match match, Func<bool> done)
    {
        for (int frame = 0; frame < 2000 && !done(); frame++) match.Run("wait 0.1");
        Assert.True(done());
    }

    public static string Text(this World world, string path) => world.Get<Text>(path)?.text;

    // The number in a text such as "Wood: 3" or "3582 $"
    public static int Number(this World world, string path) => int.Parse(world.Text(path).Replace(" $", "").Split(' ')[^1]);

    public static Match Started()
    {
        var match = new Match(8);
        match.Run("host press Canvas/Host");
        Code = match.Host.Text("Canvas/CodeText");
        match.Run("client type Canvas/CodeInput " + Code, "client press Canvas/Join", "client press Canvas/Play", "wait 0.5");
        return match;
    }

    // A path from column 7 to the first trees and the rock beside them, two more troops, then five rounds of gathering, up to the build scene.
    public static Match Collected()
    {
        Match match = Started();
        foreach (string player in new[] { "host ", "client " })
        {
            foreach (string tile in new[] { "7 3", "6 3", "5 3" }) match.Run(player + "click Tile " + tile);
            match.Run(player + "press Canvas/TroopBuy", player + "press Canvas/TroopBuy");
        }
        for (int round = 0; round < 5; round++)
            match.Run("host click Tile 4 3", "host click Tile 4 3", "host click Tile 3 3", "client click Tile 4 3", "client click Tile 4 3", "client click Tile 3 3", "wait 6");
        match.Until(() => match.Client.Text("Canvas/SelectButtons/AreaText") == "Area: 10");
        match.Run("wait 0.2");
        return match;
    }

    // The host's boat: a wood tile beside the centre and a cannon on it; the client's: two wood tiles in a row and a cannon; up to the fight.
    // Then the host fires at the client's first wood tile, once before loading its cannon and once after.
    public static Match Fought()
    {
        Match match = Collected();
        match.Run("host press Canvas/SelectButtons/Wood/Button", "host click Tile 4 2", "host press Canvas/SelectButtons/Cannon/Button", "host click Tile 3 2",
            "client press Canvas/SelectButtons/Wood/Button", "client click Tile 4 2", "client click Tile 5 2", "client press Canvas/SelectButtons/Cannon/Button", "client click Tile 3 2");
        match.Until(() => match.Client.Get<FightTileScript>("EnemyTile 3 2") != null);
        match.Run("wait 0.2", "host click EnemyTile 5 2", "host click PlayerTile 3 2", "host click EnemyTile 4 2");
        return match;
    }
}
