/*
 * Drives the main menu. Start loads graphics options, wires every main button, fills the new-game
 * form with a random player name and, in limited builds, locks several options and shows the
 * wishlist button. The addons, game options, load and options panels are exclusive: each open
 * handler activates one and deactivates the other three. Continue and Load are disabled when there
 * is no save data, and this is rechecked whenever a profile is deleted. Starting a new game packs
 * the form into GameOptions and loads the selected scene through a coroutine.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro.UI
{
    public class MainMenu : MonoBehaviour
    {
        [Header("Main buttons")]
        public Button continueButton;
        public Button newGameButton;
        public Button loadGameButton;
        public Button multiplayerJoinButton;
        public Button optionsButton;
        public Button addonsButton;
        public Button quitButton;
        
        [Header("Main panels")]
        public GameObject mainPanel;
        public GameObject optionsPanel;
        public GameObject gameOptionsPanel;
        public GameObject loadPanel;
        public GameObject addonsPanel;
        
        [Header("New Game options")]
        public Button newGameStart;
        public TMP_InputField playerNameInput;
        public LevelSelector levelSelector;
        public DifficultySelector difficultySelector;
        public Toggle eventsToggle;
        public GameObject frequencySelectorParent;
        public Toggle randomizeToggle;
        public GameObject seedInputParent;
        public GraphicOptions graphicOptions;

        [Header("Extra")]
        public GameObject quitGamePrefab;

        /// <summary>
        /// Start activates this only in limited builds; nothing here hides it.
        /// </summary>
        public GameObject wishlistButton;

        void Start()
        {
            Debug.Log("Your application save path: " + Application.persistentDataPath);
            graphicOptions.Load();
            continueButton.onClick.AddListener(OnContinue);
            newGameButton.onClick.AddListener(OnNewGamePanelOpened);
            loadGameButton.onClick.AddListener(OnLoadGamePanelOpened);
            optionsButton.onClick.AddListener(OnOptions);
            addonsButton.onClick.AddListener(OnAddons);
            // Limited builds ask for confirmation through a dialog built from quitGamePrefab;
            // other builds quit straight away.
            if (BuildFeatureManager.Instance.LimitedBuild)
            {
                quitButton.RegisterWithConfirmationDialog(quitGamePrefab, OnQuit, null, "", "");
            }
            else
            {
                quitButton.onClick.AddListener(OnQuit);
            }

            newGameStart.onClick.AddListener(OnNewGameStart);
            playerNameInput.onValueChanged.AddListener(OnNewGameNameChange);
            // Candidate names are one random male and one random female first name; Random.Range
            // with an int upper bound excludes it, so index 0 or 1 is picked.
            var options = new[]
            {
                WorkerAttributes.RandomEnumValue<FirstNameMale>().ToString(),
                WorkerAttributes.RandomEnumValue<FirstNameFeMale>().ToString()
            };
            // The name listener is already attached, so setting the text runs OnNewGameNameChange
            // and enables the start button for the non-empty name.
            playerNameInput.text = options[Random.Range(0, options.Length)].ToLower().Translate(null);
            CheckIfContinueShouldBeDisabled();
            eventsToggle.onValueChanged.AddListener(delegate (bool x)
            {
                frequencySelectorParent.SetActive(x);
            });
            randomizeToggle.onValueChanged.AddListener(delegate (bool x)
            {
                seedInputParent.SetActive(x);
            });
            // The toggle listeners only react to changes, so these lines apply the initial
            // visibility.
            seedInputParent.SetActive(randomizeToggle.isOn);
            frequencySelectorParent.SetActive(eventsToggle.isOn);
            SaveManager.Instance.ProfileDeleted += OnProfileDeleted;

            if (BuildFeatureManager.Instance.LimitedBuild)
            {
                randomizeToggle.interactable = false;
                levelSelector.desertButton.interactable = false;
                levelSelector.islandButton.interactable = false;
                addonsButton.interactable = false;
                wishlistButton.SetActive(true);
            }
        }

        private void OnProfileDeleted(object sender, System.EventArgs e)
        {
            CheckIfContinueShouldBeDisabled();
        }

        public void CheckIfContinueShouldBeDisabled()
        {
            // Only ever disables: when save data exists the method returns without touching the
            // buttons, so they are never re-enabled here.
            if (SaveManager.Instance.HasSaveData()) return;
            continueButton.enabled = false;
            continueButton.interactable = false;
            loadGameButton.enabled = false;
            loadGameButton.interactable = false;
        }

        void OnNewGameStart()
        {
            LoadingScreenManager.Instance.ShowLoadingScreen();
            // Inactive children are searched too, so the frequency and seed are read even while
            // their parents are hidden; the seed text is passed whether or not randomizing is on.
            var options = new GameOptions(SaveManager.Instance.GetValidProfileName(playerNameInput.text), levelSelector.SelectedScene, difficultySelector.SelectedDifficulty, randomizeToggle.isOn, eventsToggle.isOn, frequencySelectorParent.GetComponentInChildren<EventFrequencySelector>(true).SelectedFrequency, seedInputParent.GetComponentInChildren<TMP_InputField>(true).text);
            // The coroutine runs on FISceneManager, so it is tied to that object rather than to
            // this menu.
            FISceneManager.Instance.StartCoroutine(FISceneManager.Instance.LoadLevelAsync(levelSelector.SelectedScene, options, null, true, true));
        }
        
        void OnNewGameNameChange(string value)
        {
            // Whitespace-only names count as empty, so a name of only spaces disables the start
            // button.
            var isEmpty = string.IsNullOrWhiteSpace(value);
            newGameStart.enabled = !isEmpty;
            newGameStart.interactable = !isEmpty;
        }

        void OnContinue()
        {
            var save = SaveManager.Instance.ContinueLastSave();
            FISceneManager.Instance.LoadSave(save, false);
        }

        void OnNewGamePanelOpened()
        {
            addonsPanel.SetActive(false);
            gameOptionsPanel.SetActive(true);
            loadPanel.SetActive(false);
            optionsPanel.SetActive(false);
        }

        void OnLoadGamePanelOpened()
        {
            addonsPanel.SetActive(false);
            gameOptionsPanel.SetActive(false);
            loadPanel.SetActive(true);
            optionsPanel.SetActive(false);
            loadPanel.GetComponent<SaveLoad>().OpenLoadGamePanel();
        }

        void OnOptions()
        {
            addonsPanel.SetActive(false);
            optionsPanel.SetActive(true);
            gameOptionsPanel.SetActive(false);
            loadPanel.SetActive(false);
        }

        void OnAddons()
        {
            addonsPanel.SetActive(true);
            optionsPanel.SetActive(false);
            gameOptionsPanel.SetActive(false);
            loadPanel.SetActive(false);
        }

        void OnQuit()
        {
            Application.Quit();
        }
    }
}
