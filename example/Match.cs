// The Unity player's part for both players of a match in one process: the host's world and the client's,
// their frames, and the player's clicks and key presses, given as typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Match
{
    readonly HashSet<World> quit = new HashSet<World>();

    public readonly World Host = new World("host"), Client = new World("client");

    public Match(int? seed = null)
    {
        if (seed != null) UnityEngine.Random.InitState(seed.Value);
        Scenes.Register();
        Host.LoadScene("Menu");
        Client.LoadScene("Menu");
        Run("wait 0.1");  // the first frame
    }

    // Runs commands and returns what they print.
    public string Run(params string[] lines) => string.Concat(lines.Select(Command));

    string Command(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        World world = words[0] == "host" ? Host : words[0] == "client" ? Client : null;
        string rest = words.Length > 2 ? words[2] : "", output = "";
        if (words[0] == "") { }
        else if (words[0] == "wait" && words.Length == 2)
        {
            for (int frame = 0; frame < Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 10); frame++)
            {
                Host.Step(0.1f);
                Client.Step(0.1f);
            }
        }
        else if (world == null || words.Length < 2) output = $"unknown command: {line}\n";
        else if (world.HasQuit) output = $"{world.Name} has quit\n";
        else if (words[1] == "press")
        {
            Button button = world.Get<Button>(rest);
            if (button == null) output = $"no button at {rest}\n";
            else world.Do(button.onClick.Invoke);
        }
        else if (words[1] == "type")
        {
            string[] parts = rest.Split(' ', 2);
            InputField field = world.Get<InputField>(parts[0]);
            if (field == null) output = $"no input field at {parts[0]}\n";
            else field.text = parts.Length > 1 ? parts[1] : "";
        }
        else if (words[1] == "click") output = world.Click(rest) ? "" : $"nothing to click at {rest}\n";
        else if (words[1] == "texts") output = string.Concat(world.Objects.Where(g => g.GetComponent<Text>() != null).Select(g => $"{Path(g)}: {g.GetComponent<Text>().text}\n"));
        else if (words[1] == "find") output = string.Concat(world.Objects.Where(g => g.name.StartsWith(rest)).Select(g => Path(g) + "\n"));
        else output = $"unknown command: {line}\n";
        foreach (World gone in new[] { Host, Client }.Where(w => w.HasQuit && quit.Add(w))) output += $"{gone.Name}: the game quit\n";
        return output;
    }

    static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;
}
