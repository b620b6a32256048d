using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the program as the example does, on a fresh temporary data folder unless one is given, at scene 0 unless one is named.</summary>
    public static class Engine
    {
        public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public static string Start(string dataFolder = null, string firstScene = null)
        {
            dataFolder ??= NewDataFolder();
            // A new process starts in English with the localisation table unread.
            LocalisationSystem.language = LocalisationSystem.Language.English;
            LocalisationSystem.isInit = false;
            Boot.Start(dataFolder, firstScene);
            return dataFolder;
        }

        public static void Run(string command)
        {
            new Commands(TextWriter.Null).Run(command);
        }

        public static T Find<T>(string path) where T : Component => Commands.Find(path).GetComponent<T>();

        public static string Text(string path) => Find<TMPro.TMP_Text>(path).text;

        /// <summary>A click on the cell, with the primary button unless another is named: a building there opens its window.</summary>
        public static void Click(int x, int z, string button = "InteractPrimary")
        {
            Run($"point {x} {z}");
            Run("press " + button);
            Run("release " + button);
        }

        /// <summary>A quick save, the pause menu's way back to the main menu, and Continue until the save has loaded.</summary>
        public static void QuickSaveAndContinue()
        {
            Run("key QuickSave");
            Run("key Menu");
            Run("click UI/PauseMenu/Content/Main/MainMenu");
            Run("click MainMenu/Main/Continue");
            do
            {
                Run("frames 1");
            }
            while (LoadingScreenManager.Instance.loadingScreen.activeSelf);
        }

        /// <summary>From the first start to a running new game, as a player starts it; the lines run before Start.</summary>
        public static string NewGame(string player = "Bob", params string[] options)
        {
            var data = Start();
            Run("click LanguageSelector/Selector/English");
            Run("click MainMenu/Main/NewGame");
            Run("type MainMenu/NewGamePanel/PlayerName " + player);
            foreach (var option in options)
            {
                Run(option);
            }
            Run("click MainMenu/NewGamePanel/Start");
            Run("frames 40");
            return data;
        }
    }
}
