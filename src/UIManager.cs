/*
 * Slides the HUD panels (sidebar, global resources, minimap and tutorial) on and off screen with
 * LeanTween, and shows the saving indicator and the game-over panel. Initialize records each
 * panel's current local position as its open position and derives a closed position from its size,
 * so it has to run while the panels sit where they should appear. ShowAll, HideAll and ToggleAll
 * call it first, and later calls do nothing. Each panel has at most one tracked tween in
 * _currentTweens, and starting a new one cancels the old. Tweens ignore time scale, so they keep
 * running after ShowGameOver pauses the game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class UIManager : MonoSingleton<UIManager>
{
	public GameObject sideBar;
	public GameObject globalResources;
	public GameObject minimap;
	public GameObject tutorial;
	public GameObject SaveVisualizer;
	public GameObject gameOverPanel;

	public Button mainMenuButton;
	public Button lastSaveButton;

	public bool IsTransitioning { get; set; } = false;

	/// <summary>
	/// Holds the LeanTween unique ids of running tweens, keyed by element. Entries are removed when
	/// a tween completes or is cancelled.
	/// </summary>
	private Dictionary<UIElement, int> _currentTweens = new();
	private Dictionary<UIElement, (Vector3 openPos, Vector3 closedPos)> _elementPositions = new();
	private Dictionary<UIElement, GameObject> _elementObjects = new();

	public void Initialize()
	{
		InitializePositions();
		InitializeObjects();
	}

	private void InitializePositions()
	{
		if (_elementPositions.Any()) return;

		Vector3 sidebarPos = sideBar.transform.localPosition;
		Vector3 resourcesPos = globalResources.transform.localPosition;
		Vector3 minimapPos = minimap.transform.localPosition;
		Vector3 tutorialPos = tutorial.transform.localPosition;

		// The sidebar closes by moving 250 units down. The resources panel moves left by its own
		// width, and the minimap moves right by its width plus 50.
		_elementPositions.Add(UIElement.SIDEBAR, (sidebarPos, sidebarPos.AddY(-250)));
		_elementPositions.Add(UIElement.GLOBAL_RESOURCES, (resourcesPos,
			resourcesPos.AddX(-globalResources.GetComponent<RectTransform>().sizeDelta.x)));
		_elementPositions.Add(UIElement.MINIMAP,
			(minimapPos, minimapPos.AddX(minimap.GetComponent<RectTransform>().sizeDelta.x + 50)));
		_elementPositions.Add(UIElement.TYTORIAL,
			(tutorialPos, tutorialPos.AddX(-tutorial.GetComponent<RectTransform>().sizeDelta.x)));
		// The collapsed tutorial has its open position one width to the left and its closed
		// position two widths to the left, so a 300-wide panel at x = 0 maps to (-300, -600).
		_elementPositions.Add(UIElement.TYTORIAL_HIDDEN,
			(tutorialPos.AddX(-tutorial.GetComponent<RectTransform>().sizeDelta.x),
				tutorialPos.AddX(2 * -tutorial.GetComponent<RectTransform>().sizeDelta.x)));
	}

	private void InitializeObjects()
	{
		if (_elementObjects.Any()) return;

		_elementObjects.Add(UIElement.SIDEBAR, sideBar);
		_elementObjects.Add(UIElement.GLOBAL_RESOURCES, globalResources);
		_elementObjects.Add(UIElement.MINIMAP, minimap);
		_elementObjects.Add(UIElement.TYTORIAL, tutorial);
		// Both tutorial entries share one GameObject; ShowAll, HideAll and ToggleAll pick the
		// entry based on TutorialManager.IsOpen.
		_elementObjects.Add(UIElement.TYTORIAL_HIDDEN, tutorial);
	}

	public void ShowAll()
	{
		Initialize();

		ShowElement(UIElement.SIDEBAR);
		ShowElement(UIElement.GLOBAL_RESOURCES);
		ShowElement(UIElement.MINIMAP);
		ShowElement(TutorialManager.Instance.IsOpen() ? UIElement.TYTORIAL : UIElement.TYTORIAL_HIDDEN);
	}

	public void HideAll()
	{
		Initialize();

		HideElement(UIElement.SIDEBAR);
		HideElement(UIElement.GLOBAL_RESOURCES);
		HideElement(UIElement.MINIMAP);
		HideElement(TutorialManager.Instance.IsOpen() ? UIElement.TYTORIAL : UIElement.TYTORIAL_HIDDEN);
	}

	public void ToggleAll()
	{
		Initialize();

		ToggleElement(UIElement.SIDEBAR);
		ToggleElement(UIElement.GLOBAL_RESOURCES);
		ToggleElement(UIElement.MINIMAP);
		ToggleElement(TutorialManager.Instance.IsOpen() ? UIElement.TYTORIAL : UIElement.TYTORIAL_HIDDEN);
	}

	private void ToggleElement(UIElement element)
	{
		var elementObj = _elementObjects[element];

		// A panel that is still sliding out stays active until its tween completes, so toggling it
		// at that point starts another hide.
		if (elementObj.activeInHierarchy)
		{
			HideElement(element);
		}
		else
		{
			ShowElement(element);
		}
	}

	private void HideElement(UIElement element)
	{
		var elementObj = _elementObjects[element];
		// Cancelling with true runs the old tween's completion callback, which for a hide
		// deactivates the object and snaps it to its closed position.
		ClearCurrentTween(element);

		var position = _elementPositions[element].closedPos;
		var tweenId = LeanTween.moveLocal(elementObj, position, 0.5f)
			.setIgnoreTimeScale(true)
			.setOnComplete(() =>
			{
				// Deactivation waits until the slide finishes, so the panel stays visible while it
				// moves.
				elementObj.SetActive(false);
				elementObj.transform.localPosition = position;
				IsTransitioning = false;
				_currentTweens.Remove(element);
			}).uniqueId;

		_currentTweens.Add(element, tweenId);
	}

	private void ShowElement(UIElement element)
	{
		var elementObj = _elementObjects[element];
		// The clear comes before SetActive(true) so that a cancelled hide, whose callback
		// deactivates the panel, cannot leave it hidden.
		ClearCurrentTween(element);

		elementObj.SetActive(true);
		var position = _elementPositions[element].openPos;

		var tweenId = LeanTween.moveLocal(elementObj, position, 0.5f)
			.setIgnoreTimeScale(true)
			.setOnComplete((_) =>
			{
				elementObj.transform.localPosition = position;
				IsTransitioning = false;
				_currentTweens.Remove(element);
			}).uniqueId;

		_currentTweens.Add(element, tweenId);
	}

	private void ClearCurrentTween(UIElement element)
	{
		if (!_currentTweens.ContainsKey(element)) return;

		LeanTween.cancel(_currentTweens[element], true);
		_currentTweens.Remove(element);
	}

	public void ShowSaving()
	{
		if (SaveVisualizer != null)
		{
			SaveVisualizer.SetActive(true);
		}
	}

	public void HideSaving()
	{
		// The indicator stays up for another 0.5 real-time seconds, unaffected by a zero time
		// scale.
		StartCoroutine(HideSaveAfterDelay());
	}

	IEnumerator HideSaveAfterDelay()
	{
		yield return new WaitForSecondsRealtime(0.5f);

		if (SaveVisualizer != null)
		{
			SaveVisualizer.SetActive(false);
		}
	}

	public void ShowGameOver()
	{
		// Time is stopped before the hide, which still animates because the tweens ignore time
		// scale.
		Time.timeScale = 0f;
		HideAll();

		gameOverPanel.SetActive(true);
	}


	private void Start()
	{
		mainMenuButton.onClick.AddListener(() => StartCoroutine(FISceneManager.Instance.LoadMainMenu()));
		// The last-save button may be left unassigned; its listener loads the save returned by
		// ContinueLastSave.
		lastSaveButton?.onClick.AddListener(() =>
		{
			SaveData save = SaveManager.Instance.ContinueLastSave();
			FISceneManager.Instance.LoadSave(save);
		});
	}

	private void OnDestroy()
	{
		// Removes the listeners added in Start.
		mainMenuButton.onClick.RemoveAllListeners();
		lastSaveButton?.onClick.RemoveAllListeners();
	}
}
