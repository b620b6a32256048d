using System;
using System.IO;
using System.Linq;

namespace Example
{
    /// <summary>
    /// Plays Unity's part: starts the engine stand-in on a data folder, loads scene 0 and then reads one command a
    /// line from standard input (see Commands). Arguments after the data folder are the build's flags (see MenuParts)
    /// and, as a plain name, the scene to open instead of scene 0, as the editor plays the scene it has open.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "data");
            MenuParts.BuildFlags = args.Skip(1).Where(arg => arg.Contains("=")).ToArray();
            Boot.Start(dataFolder, args.Skip(1).FirstOrDefault(arg => !arg.Contains("=")));
            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null && commands.Run(line))
            {
            }
            return 0;
        }
    }
}
