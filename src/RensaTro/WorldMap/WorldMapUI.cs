/*
 * Drives the world map side panel, which TogglePane switches between an empty placeholder, a
 * faction details pane, a marriage proposal pane and a marriage history pane. An outside caller
 * selects a faction with ShowDetailsPane, which stores it in _faction and tints the clicked map
 * image. The other panes read that faction and the chosen _candidateName, and fall back to the
 * empty pane when either is missing. The proposal pane asks the MarriageManager singleton for the
 * faction's state and picks one of three layouts: a result to acknowledge, a proposal awaiting an
 * answer, or a fresh proposal paid for with an item from the harbor's input buffer.
 * MarriageManager events redraw the pane when an answer arrives or a day passes, and Start runs
 * the Init methods before any pane is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Buildings;
using RensaTro.Enums;
using RensaTro.Items;
using Marriage;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

namespace RensaTro.WorldMap
{
    public class WorldMapUI : MonoBehaviour
    {
        /// <summary>
        /// Fields are grouped by pane with Header attributes, and each group sits next to the
        /// methods that use it.
        /// </summary>
        [Header("Details")]
        [SerializeField] private FactionLevelVisualizer factionLevelVisualizer;
        [SerializeField] private TMP_Text detailDescriptionText;
        [SerializeField] private TMP_Text detailSpecialityText;
        [SerializeField] private TMP_Text detailPopulationText;
        [SerializeField] private TMP_Text detailLanguageText;
        [SerializeField] private TMP_Text detailTerrainText;
        [SerializeField] private TMP_Text detailClimateText;
        [SerializeField] private Button marriageButton;
        [SerializeField] private Button requestButton;
        [SerializeField] private GameObject worldTab;
        [SerializeField] private GameObject requestsTab;

        /// <summary>
        /// The selected faction, which stays null until ShowDetailsPane first runs; the history and
        /// proposal panes show the empty pane while it is null.
        /// </summary>
        private FactionDetails _faction;

        /// <summary>
        /// The map image currently tinted as selected, and its colour before tinting, so the tint
        /// can be undone when another faction is picked.
        /// </summary>
        private Image _lastImage;
        private Color _lastColor;

        private void InitDetailsPane()
        {
            marriageButton.onClick.AddListener(ShowMarriageProposalPane);
            requestButton.onClick.AddListener(GoToFactionRequests);
        }

        /// <summary>
        /// Entry point from the map: replaces the selected faction, fills the detail labels and
        /// moves the highlight to image.
        /// </summary>
        public void ShowDetailsPane(Faction faction, Image image)
        {
            _faction = new FactionDetails(faction);
            // Clearing the candidate keeps the history pane empty and lets the proposal pane
            // choose a candidate for the new faction afresh.
            _candidateName = null;

            factionNameText.SetText(_faction.Name);
            detailDescriptionText.SetText(_faction.Description);
            detailSpecialityText.SetText(_faction.Speciality);
            detailPopulationText.SetText(_faction.Population);
            detailLanguageText.SetText(_faction.Language);
            detailTerrainText.SetText(_faction.Terrain);
            detailClimateText.SetText(_faction.Climate);
            // Unity's object test is false for both null and destroyed images, so a destroyed
            // previous image is skipped.
            if (_lastImage)
            {
                // The old colour is restored before the new one is captured, so re-selecting the
                // same image records its original colour rather than selectedColor.
                _lastImage.color = _lastColor;
            }

            _lastColor = image.color;
            _lastImage = image;
            image.color = selectedColor;

            factionLevelVisualizer.Init(faction);

            var candidates = MonoSingleton<MarriageManager>.Instance.GetMarriageCandidates(_faction.Faction);
            // The marriage button appears only when the faction has at least one candidate.
            marriageButton.gameObject.SetActive(candidates.Any());

            TogglePane(marriage: false, details: true);
        }

        private void GoToFactionRequests()
        {
            worldTab.SetActive(false);
            requestsTab.SetActive(true);

            // The board list is found by the child name RequestBoardList under the requests tab;
            // with no faction selected the filter receives null.
            requestsTab.FindComponentInChildWithName<FactionRequestBoardUIManager>("RequestBoardList").SetFactionFilter(_faction?.Faction);
        }

        [Header("Marriage History")] 
        [SerializeField] private Image historyPortrait;
        [SerializeField] private MarriageHistoryUIManager historyManager;
        [SerializeField] private Button historyFactionButton;
        [SerializeField] private Button historyPrincessButton;

        private void InitHistoryPane()
        {
            // Returns to the details pane for the current faction and reuses the stored image, so
            // the highlight stays on it.
            historyFactionButton.onClick.AddListener(() =>
            {
                ShowDetailsPane(_faction.Faction, _lastImage);
            });
            historyPrincessButton.onClick.AddListener(ShowMarriageProposalPane);
        }

        private void ShowMarriageHistoryPane()
        {
            // History needs both a faction and a candidate. Right after ShowDetailsPane the
            // candidate is null, so this shows the empty pane until the proposal pane picks a
            // candidate.
            if (_faction == null || _candidateName == null)
            {
                ShowEmptyPane();
                return;
            }

            factionNameText.SetText(_faction.Name);
            var candidate = MonoSingleton<MarriageManager>.Instance.GetMarriageCandidate(_candidateName);
            // Results are fetched by candidate name, not by faction.
            var results = MonoSingleton<MarriageManager>.Instance.GetMarriageResultsForCandidate(_candidateName);
            historyManager.InitializeList(results);
            historyPortrait.sprite = candidate.candidateImage;

            TogglePane(history: true);
        }

        [Header("Marriage Proposal")] 
        [SerializeField] private Image proposalPortrait;
        [SerializeField] private TMP_Text proposalDescriptionText;
        [SerializeField] private TMP_Text proposalDaysWaitingFrom;
        [SerializeField] private TMP_Text proposalFeedbackText;
        [SerializeField] private SelectableRecipeUI selectableRecipeUI;
        [SerializeField] private Button proposeButton;
        [SerializeField] private Button debugProposeButton;
        [SerializeField] private Button factionButton;
        [SerializeField] private Button marriageHistoryButton;
        [SerializeField] private Button proposalPrincessButton;
        [SerializeField] private Button acceptResultButton;
        [SerializeField] private TMP_Dropdown candidateSelector;
        [SerializeField] private Image proposalSuccessImage;

        [SerializeField] private Sprite successfulSprite;
        [SerializeField] private Sprite smallFailureSprite;
        [SerializeField] private Sprite largeFailureSprite;

        /// <summary>
        /// Fixed item built from the Gold, Ingot and Legendary values, used only by the debug
        /// propose button and not taken from the harbor.
        /// </summary>
        private readonly ResourceBase _debugProposalItem = new ResourceBase(
            new List<long>
            {
                (long) MaterialItemType.Gold,
            },
            (long) ItemType.Ingot, 
            (long) SpecificItemType.None, 
            false, 
            0,
            null,
            DifficultyToCreate.NumberOfVariants,
            RarityTier.Legendary,
            false);

        private Buildings.Harbor _harbor;
        /// <summary>
        /// The candidate shown in the proposal pane, which also selects which candidate the history
        /// pane shows.
        /// </summary>
        private string _candidateName;
        private List<string> _candidateNames;
        /// <summary>
        /// The last item reported by the recipe selector's SelectionChanged event.
        /// </summary>
        private ResourceBase _proposalItem;

        private void InitProposalPane()
        {
            // The harbor is read once here, so it must exist on the grid when Start runs; if it is
            // null, the propose button returns early.
            _harbor = GridManager.Instance.Harbor;

            proposeButton.onClick.AddListener(OnProposeButtonClick);
            debugProposeButton.onClick.AddListener(OnDebugProposeButtonClick);
            factionButton.onClick.AddListener(() =>
            {
                ShowDetailsPane(_faction.Faction, _lastImage);
            });
            marriageHistoryButton.onClick.AddListener(() =>
            {
                // The last result is cleared first because ShowMarriageProposalPane picks the
                // result layout whenever one is stored; without the clear these buttons would land
                // back on the result.
                ResetCurrentResultAndShowPane(ShowMarriageHistoryPane);
            });
            proposalPrincessButton.onClick.AddListener(() =>
            {
                ResetCurrentResultAndShowPane(ShowMarriageProposalPane);
            });
            acceptResultButton.onClick.AddListener(() =>
            {
                ResetCurrentResultAndShowPane(ShowMarriageProposalPane);
            });
            candidateSelector.onValueChanged.AddListener(OnCandidateChange);

            // The selector starts with only the NoItem placeholder, tagged with the harbor
            // building type; real options arrive once a layout is configured.
            selectableRecipeUI.Initialize(ResourceBase.NoItem,
                SelectableRecipeUI.CreateTMPOptionDataForResourceBase(ResourceBase.NoItem),
                (long) BuildingType.Harbor);
            selectableRecipeUI.SelectionChanged += OnSelectedProposalItemChange;

            MonoSingleton<MarriageManager>.Instance.marriageResultReady += OnMarriageResultReady;
            MonoSingleton<MarriageManager>.Instance.marriageProposalDayProgressed += OnMarriageProposalDayProgressed;
            // Shown only when debug features are allowed; later layouts either hide the button or
            // check this flag again.
            debugProposeButton.gameObject.SetActive(MonoSingleton<BuildFeatureManager>.Instance.DebugAllowed);
        }

        /// <summary>
        /// With no faction selected nothing is cleared, but the pane method still runs and then
        /// falls back to the empty pane itself.
        /// </summary>
        private void ResetCurrentResultAndShowPane(Action action)
        {
            if (_faction != null)
            {
                MonoSingleton<MarriageManager>.Instance.ClearLastResultForFaction(_faction.Faction);
            }
            action();
        }

        private void DestroyProposalPane()
        {
            MonoSingleton<MarriageManager>.Instance.marriageResultReady -= OnMarriageResultReady;
            MonoSingleton<MarriageManager>.Instance.marriageProposalDayProgressed -= OnMarriageProposalDayProgressed;
        }

        /// <summary>
        /// Builds the proposal pane for the selected faction; a faction with no candidates is sent
        /// back to the details pane.
        /// </summary>
        private void ShowMarriageProposalPane()
        {
            if (_faction == null)
            {
                ShowEmptyPane();
                return;
            }

            factionNameText.SetText(_faction.Name);

            var candidates = MonoSingleton<MarriageManager>.Instance
                .GetMarriageCandidates(_faction.Faction)
                .ToList();
            if (!candidates.Any())
            {
                ShowDetailsPane(_faction.Faction, _lastImage);
                return;
            }
            
            // The selector is filled before a layout is chosen, because every layout reads
            // _candidateName and this call settles it.
            InitializeCandidateSelector(candidates);
            TogglePane(marriage: true);

            // Layouts follow a fixed priority: a stored result first, then a pending proposal,
            // then a fresh proposal form.
            var lastResult = MonoSingleton<MarriageManager>.Instance.GetLastResultForFaction(_faction.Faction);
            if (lastResult is not null)
            {
                ConfigureMarriageForResult(lastResult);
                return;
            }

            // IsCourting is called without the faction, so the waiting check is not tied to the
            // faction on screen.
            if (MonoSingleton<MarriageManager>.Instance.IsCourting())
            {
                ConfigureMarriageForWaiting();
                return;
            }

            ConfigureMarriageForProposal();
        }

        private void UpdateSelectedCandidateInformation(MarriageCandidateDefinition candidate)
        {
            // A null candidate leaves _candidateName, the portrait and the description as they
            // were.
            if (candidate is null)
            {
                return;
            }

            _candidateName = candidate.candidateName;
            proposalPortrait.sprite = candidate.candidateImage;
            proposalDescriptionText.SetText(candidate.candidateDescription.Translate());
        }

        private void UpdateDeadlineInformation()
        {
            var timeLeft = MonoSingleton<MarriageManager>.Instance.DurationForResponse();
            // An untranslated candidate name, or none once the answer has come on this day's update,
            // becomes an empty string so the label still reads cleanly.
            var princess = MonoSingleton<MarriageManager>.Instance.currentCandidate?.candidateName.Translate() ?? "";
            var days = LocalisationSystem.GetLocalisedValue("lbl_marriage_days_waiting_from");
            // A timeLeft of 3 renders as 3, then the localised label, then the translated name,
            // separated by spaces.
            proposalDaysWaitingFrom.SetText($"{timeLeft} {days} {princess}");
        }

        private void ConfigureMarriageForProposal()
        {
            proposalDaysWaitingFrom.gameObject.SetActive(false);
            proposalFeedbackText.gameObject.SetActive(false);
            marriageHistoryButton.gameObject.SetActive(true);
            proposalPrincessButton.gameObject.SetActive(false);
            factionButton.gameObject.SetActive(true);
            acceptResultButton.gameObject.SetActive(false);
            // The dropdown is locked unless there are at least two options, since a single
            // candidate leaves nothing to choose.
            candidateSelector.interactable = candidateSelector.options.Count > 1;

            // With no candidate chosen, the faction's first candidate is used; FirstOrDefault
            // gives null for an empty list, and UpdateSelectedCandidateInformation ignores that.
            var candidate = _candidateName is null
                ? MonoSingleton<MarriageManager>.Instance.GetMarriageCandidates(_faction.Faction).FirstOrDefault()
                : MonoSingleton<MarriageManager>.Instance.GetMarriageCandidate(_candidateName);
            UpdateSelectedCandidateInformation(candidate);

            // A married candidate gets a read-only view of the last proposal item recorded for
            // them instead of the propose controls.
            if (candidate != null && MonoSingleton<MarriageManager>.Instance.IsMarried(candidate.candidateName))
            {
                ConfigureIfAlreadyMarried();
                return;
            }

            ConfigureIfNotYetMarried();
        }

        private void ConfigureIfAlreadyMarried()
        {
            proposeButton.gameObject.SetActive(false);
            debugProposeButton.gameObject.SetActive(false);
            proposalSuccessImage.gameObject.SetActive(true);
            selectableRecipeUI.SetInteractable(false);
            // Relies on _candidateName having just been set by UpdateSelectedCandidateInformation;
            // with no recorded result the selector keeps its earlier options.
            var marriageResult = MonoSingleton<MarriageManager>.Instance.GetLastMarriageResultForCandidate(_candidateName);
            if (marriageResult is null)
            {
                return;
            }

            selectableRecipeUI.UpdateOptions(SelectableRecipeUI.CreateTMPOptionDataForResourceBase(marriageResult.proposalItem));
            selectableRecipeUI.SelectItem(marriageResult.proposalItem);
        }

        private void ConfigureIfNotYetMarried()
        {
            proposeButton.gameObject.SetActive(true);
            debugProposeButton.gameObject.SetActive(MonoSingleton<BuildFeatureManager>.Instance.DebugAllowed);
            proposalSuccessImage.gameObject.SetActive(false);
            selectableRecipeUI.SetInteractable(true);
            // Only harbor items that have components are offered, with duplicates removed by the
            // items' own equality.
            var resources = _harbor.GetInputBuffer().GetAsList()
                .Where(x => x.GetComponents().Any())
                .Distinct()
                .ToList();
            // An empty harbor leaves only the NoItem placeholder, and that placeholder is also
            // preselected below.
            selectableRecipeUI.UpdateOptions(resources.Any()
                ? resources.SelectMany(x => SelectableRecipeUI.CreateTMPOptionDataForResourceBase(x.InnerResource)).ToList()
                : SelectableRecipeUI.CreateTMPOptionDataForResourceBase(ResourceBase.NoItem));
            selectableRecipeUI.SelectItem(resources.FirstOrDefault()?.InnerResource ?? ResourceBase.NoItem);
        }

        /// <summary>
        /// Locks every input and shows the item sent with the pending proposal, plus the days left
        /// for an answer.
        /// </summary>
        private void ConfigureMarriageForWaiting()
        {
            proposeButton.gameObject.SetActive(false);
            debugProposeButton.gameObject.SetActive(false);
            proposalDaysWaitingFrom.gameObject.SetActive(true);
            proposalSuccessImage.gameObject.SetActive(false);
            proposalFeedbackText.gameObject.SetActive(false);
            marriageHistoryButton.gameObject.SetActive(true);
            proposalPrincessButton.gameObject.SetActive(false);
            factionButton.gameObject.SetActive(true);
            acceptResultButton.gameObject.SetActive(false);
            candidateSelector.interactable = false;
            selectableRecipeUI.SetInteractable(false);

            var proposalItem = MonoSingleton<MarriageManager>.Instance.currentProposalItem;
            selectableRecipeUI.UpdateOptions(SelectableRecipeUI.CreateTMPOptionDataForResourceBase(proposalItem));
            selectableRecipeUI.SelectItem(proposalItem);

            UpdateDeadlineInformation();

            // Without a chosen candidate, the portrait and text are left as they were.
            if (_candidateName == null)
            {
                return;
            }
            var candidatesList = MonoSingleton<MarriageManager>.Instance.GetMarriageCandidates(_faction.Faction).ToList();
            var index = candidatesList.FindIndex(x => x.candidateName == _candidateName);
            // A name not found among the faction's candidates falls back to the first one; the
            // list has entries because ShowMarriageProposalPane returns earlier when it is empty.
            UpdateSelectedCandidateInformation(candidatesList[index == -1 ? 0 : index]);
        }

        /// <summary>
        /// Shows the answer to the latest proposal: an outcome icon, translated feedback and the
        /// item offered, with only the accept button left to move on.
        /// </summary>
        private void ConfigureMarriageForResult(MarriageResult lastResult)
        {
            proposeButton.gameObject.SetActive(false);
            debugProposeButton.gameObject.SetActive(false);
            proposalDaysWaitingFrom.gameObject.SetActive(false);
            proposalSuccessImage.gameObject.SetActive(true);
            proposalFeedbackText.gameObject.SetActive(true);
            marriageHistoryButton.gameObject.SetActive(false);
            proposalPrincessButton.gameObject.SetActive(false);
            factionButton.gameObject.SetActive(false);
            acceptResultButton.gameObject.SetActive(true);
            candidateSelector.interactable = false;
            selectableRecipeUI.SetInteractable(false);
            proposalSuccessImage.sprite = lastResult.marriageSuccess switch
            {
                MarriageSuccess.Successful => successfulSprite,
                MarriageSuccess.SmallFailure => smallFailureSprite,
                MarriageSuccess.LargeFailure => largeFailureSprite,
                _ => proposalSuccessImage.sprite
            };
            proposalFeedbackText.SetText(MonoSingleton<MarriageManager>.Instance.GetFeedbackForCandidate(lastResult).Translate());
            selectableRecipeUI.UpdateOptions(SelectableRecipeUI.CreateTMPOptionDataForResourceBase(lastResult.proposalItem));
            selectableRecipeUI.SelectItem(lastResult.proposalItem);

            // The candidate list comes from the result's own faction, and a missing name again
            // falls back to index 0.
            var candidatesList = MonoSingleton<MarriageManager>.Instance.GetMarriageCandidates(lastResult.faction).ToList();
            var index = candidatesList.FindIndex(x => x.candidateName == lastResult.candidateName);
            UpdateSelectedCandidateInformation(candidatesList[index == -1 ? 0 : index]);
        }

        /// <summary>
        /// Fills the dropdown and settles _candidateName. A name from another faction is dropped, a
        /// pending proposal to one of this faction's candidates overrides it, and otherwise the
        /// first candidate is taken. For example, with candidates a and b, a stale name c becomes
        /// null and then a, which selects index 0.
        /// </summary>
        private void InitializeCandidateSelector(IEnumerable<MarriageCandidateDefinition> candidates)
        {
            _candidateNames = candidates.Select(x => x.candidateName).ToList();
            var localisedNames = _candidateNames.Select(x => x.Translate()).ToList();
            candidateSelector.ClearOptions();
            candidateSelector.AddOptions(localisedNames);
            if (!_candidateNames.Contains(_candidateName))
            {
                _candidateName = null;
            }
            var currentCandidate = MonoSingleton<MarriageManager>.Instance.currentCandidate;
            if (currentCandidate is not null && currentCandidate.faction == _faction.Faction)
            {
                _candidateName = currentCandidate.candidateName;
            }

            if (_candidateName == null)
            {
                _candidateName = _candidateNames.FirstOrDefault();
            }
            // The dropdown holds translated text, so the name is translated to find its index.
            // Setting value on a TMP_Dropdown raises onValueChanged when the index changes, which
            // runs OnCandidateChange before the caller picks a layout.
            var index = candidateSelector.options.FindIndex(x => x.text == _candidateName.Translate());
            if (index != -1)
            {
                candidateSelector.value = index;
            }
        }

        private void OnSelectedProposalItemChange(object sender, ResourceBase resource)
        {
            _proposalItem = resource;
        }

        /// <summary>
        /// The dropdown index is used directly on GetMarriageCandidates, so this depends on that
        /// call returning candidates in the order used to fill the dropdown.
        /// </summary>
        private void OnCandidateChange(int index)
        {
            var candidates = MonoSingleton<MarriageManager>.Instance.GetMarriageCandidates(_faction.Faction).ToList();
            var candidate = candidates[index];
            UpdateSelectedCandidateInformation(candidate);

            if (MonoSingleton<MarriageManager>.Instance.IsMarried(candidate.candidateName))
            {
                ConfigureIfAlreadyMarried();
                return;
            }
            ConfigureIfNotYetMarried();
        }

        /// <summary>
        /// One unit of the chosen item is removed from the harbor's input buffer; the proposal
        /// starts only if that removal succeeds, and the pane is redrawn either way.
        /// </summary>
        private void OnProposeButtonClick()
        {
            if (_harbor == null)
            {
                return;
            }

            // Falls back to the selector's current item when no selection event has arrived yet.
            _proposalItem ??= selectableRecipeUI.GetSelectedItem();

            if (_harbor.GetInputBuffer().RemoveResource(new ResourceRequirement(_proposalItem, 1)))
            {
                MonoSingleton<MarriageManager>.Instance.StartMarriageProposal(_candidateName, _proposalItem);
            }
            ShowMarriageProposalPane();
        }

        private void OnDebugProposeButtonClick()
        {
            // The debug proposal takes nothing from the harbor.
            MonoSingleton<MarriageManager>.Instance.StartDebugMarriageProposal(_candidateName, _debugProposalItem);
            ShowMarriageProposalPane();
        }

        private void OnMarriageResultReady(object sender, MarriageResult result)
        {
            // Results for other factions, or results arriving while no faction is selected, are
            // ignored so the visible pane is not replaced.
            if (_faction is null || _faction.Faction != result.faction)
            {
                return;
            }
            ShowMarriageProposalPane();
        }

        private void OnMarriageProposalDayProgressed(object sender, EventArgs e)
        {
            // Refreshes the countdown text even when the waiting layout is not on screen.
            UpdateDeadlineInformation();
        }

        [Header("Sections")] 
        [SerializeField] GameObject emptyPane;
        [SerializeField] GameObject detailsPane;
        [SerializeField] GameObject marriageProposalPane;
        [SerializeField] GameObject marriageHistoryPane;

        [Header("World Map")]
        [SerializeField] private TMP_Text factionNameText;
        [SerializeField] private Color selectedColor;

        /// <summary>
        /// Every Init method runs before the first pane is shown, wiring the buttons and manager
        /// events once for the component's lifetime.
        /// </summary>
        private void Start()
        {
            factionNameText.SetText(LocalisationSystem.GetLocalisedValue("faction_empty"));

            InitDetailsPane();
            InitProposalPane();
            InitHistoryPane();

            ShowEmptyPane();
        }
        
        private void ShowEmptyPane()
        {
            TogglePane(empty: true);
        }

        private void OnDestroy()
        {
            DestroyProposalPane();
        }

        /// <summary>
        /// Each flag defaults to false, so naming one pane hides all the others, and a call with no
        /// flags hides all four.
        /// </summary>
        private void TogglePane(bool empty = false, bool details = false, bool marriage = false, bool history = false)
        {
            emptyPane.SetActive(empty);
            detailsPane.SetActive(details);
            marriageProposalPane.SetActive(marriage);
            marriageHistoryPane.SetActive(history);
        }
    }
}
