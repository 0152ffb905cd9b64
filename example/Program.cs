// Starts the player: `dotnet run --project example -- [--debug] [--amazon] [splash|menu|action]`, then
// reads commands from standard input. PlayerPrefs are kept in playerprefs.txt in the user's local
// application data folder (mahjong/).
using System;
using System.IO;
using System.Linq;

public static class Program {
    public static void Main(string[] args) {
        string scene = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "splash";
        string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mahjong", "playerprefs.txt");
        Player.Start(scene, args.Contains("--debug"), args.Contains("--amazon"), prefs);
        string line;
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            if (!Player.Run(line)) { break; }
        }
    }
}
