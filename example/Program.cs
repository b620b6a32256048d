using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// Plays Unity's part: starts the engine stand-in on a data folder, loads scene 0 and then reads one command a
    /// line from standard input (see Commands).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "data");
            Boot.Start(dataFolder);
            var commands = new Commands(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null && commands.Run(line))
            {
            }
            return 0;
        }
    }
}
