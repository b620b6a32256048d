/*
 * Tests that drive the game through Engine start and click commands, checking the first-run
 * language selector, the stored language preference, the scenes loaded after choosing, and which
 * main menu buttons are enabled depending on save files in the data folder. Passing a data folder
 * back into Engine.Start launches again against the same stored state.
 */
using RensaTro;
using RensaTro.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartStoresTheChosenLanguageAndOpensTheMenu_SecondStartSkipsTheSelector()
        {
            // Keep the returned data folder so the later Engine.Start(data) reuses it as a second
            // launch.
            var data = Engine.Start();
            Assert.True(Example.Commands.Find("LanguageSelector/Selector").activeInHierarchy);
            // No language key exists before the click, so the key checked below must come from
            // choosing a language.
            Assert.False(PlayerPrefs.HasKey("LanguageSetting"));

            Engine.Run("click LanguageSelector/Selector/Deutsch");

            Assert.Equal((int)LocalisationSystem.Language.Deutsch, PlayerPrefs.GetInt("LanguageSetting"));
            // After the choice, both the main menu and loading screen scenes are expected to be
            // loaded together.
            Assert.True(SceneManager.GetSceneByBuildIndex((int)Scenes.MainMenu).IsValid());
            Assert.True(SceneManager.GetSceneByBuildIndex((int)Scenes.LoadingScreen).IsValid());
            Assert.NotNull(LoadingScreenManager.Instance);
            Assert.False(string.IsNullOrWhiteSpace(Engine.Find<TMP_InputField>("MainMenu/NewGamePanel/PlayerName").text));
            Assert.Equal("New Game", Engine.Find<TMP_Text>("MainMenu/Main/NewGame/Label").text);

            // A second launch on the same data folder must go straight to the main menu without
            // loading the selector scene.
            Engine.Start(data);
            Assert.False(SceneManager.GetSceneByBuildIndex((int)Scenes.LanguageSelector).IsValid());
            Assert.NotNull(Object.FindObjectOfType<MainMenu>());
        }

        [Fact]
        public void WithoutSavesContinueAndLoadAreDisabled()
        {
            Engine.Start();
            Engine.Run("click LanguageSelector/Selector/English");

            Assert.False(Engine.Find<UnityEngine.UI.Button>("MainMenu/Main/Continue").interactable);
            Assert.False(Engine.Find<UnityEngine.UI.Button>("MainMenu/Main/LoadGame").interactable);
            Assert.True(Engine.Find<UnityEngine.UI.Button>("MainMenu/Main/NewGame").interactable);
        }

        [Fact]
        public void ASaveInAnyProfileKeepsContinueEnabled()
        {
            // Put one save file into a profile subfolder of a fresh data folder before starting,
            // so Continue should find it.
            var data = Engine.NewDataFolder();
            System.IO.Directory.CreateDirectory(data + "/saves/olivia");
            System.IO.File.WriteAllText(data + "/saves/olivia/1_15000_AutoSave.save", "{}");
            Engine.Start(data);
            Engine.Run("click LanguageSelector/Selector/English");

            Assert.True(Engine.Find<UnityEngine.UI.Button>("MainMenu/Main/Continue").interactable);
        }
    }
}
