using System;
using System.IO;
using RensaTro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Starts the engine stand-in as Unity would: the build's scenes in the order of the Scenes enum, each made by
    /// its builder when the game loads it, then scene 0 or the scene named.
    /// </summary>
    public static class Boot
    {
        public static void Start(string dataFolder, string firstScene = null)
        {
            EngineHost.Start(dataFolder, FindAssets());
            EngineHost.SetTerrain(Ground, 16.5f);
            Mouse.current.SetPosition(new Vector2(Screen.width / 2f, Screen.height / 2f));
            foreach (Scenes scene in Enum.GetValues(typeof(Scenes)))
            {
                EngineHost.AddScene(scene.ToString(), SceneBuilders.For(scene));
            }
            SceneManager.LoadScene(firstScene == null ? 0 : (int)Enum.Parse(typeof(Scenes), firstScene));
            EngineHost.RunFrames(Commands.SettleFrames);
        }

        /// <summary>
        /// The top of the ground block of a column of the generated world, as the terrain's colliders have it; null outside
        /// the world or before it is generated.
        /// </summary>
        public static float? Ground(int x, int z)
        {
            var world = World.Instance;
            if (world == null || !world.IsWorldDataGenerated)
            {
                return null;
            }
            var height = WorldDataHelper.GetHeightForGlobalPosition(world, x, z);
            return height < 0 ? (float?)null : height + 0.5f;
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
