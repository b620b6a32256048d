using System;
using System.IO;
using RensaTro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Starts the engine stand-in as Unity would: the build's scenes in the order of the Scenes enum, each made by
    /// its builder when the game loads it, then scene 0.
    /// </summary>
    public static class Boot
    {
        public static void Start(string dataFolder)
        {
            EngineHost.Start(dataFolder, FindAssets());
            foreach (Scenes scene in Enum.GetValues(typeof(Scenes)))
            {
                EngineHost.AddScene(scene.ToString(), SceneBuilders.For(scene));
            }
            SceneManager.LoadScene(0);
            EngineHost.RunFrames(Commands.SettleFrames);
        }

        /// <summary>The assets/ folder at the project's root, found upwards from the program's folder.</summary>
        private static string FindAssets()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var assets = Path.Combine(dir.FullName, "assets");
                if (Directory.Exists(Path.Combine(assets, "Resources")))
                {
                    return assets;
                }
            }
            throw new DirectoryNotFoundException("assets/ not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
