/*
 * Lets the player pick one event frequency from three buttons, keeping SelectedFrequency and the
 * highlighted panel in step, with Normal chosen at Start. SetState turns all three buttons on or
 * off together. It shows the current choice in the selected colour only while enabled, so a
 * disabled selector looks as if nothing is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventFrequencySelector : MonoBehaviour
{
	public Button rareButton;
	public Button normalButton;
	public Button commonButton;

	public Color SelectedColor;
	public Color DeselectedColor;

	private Button lastSelectedButton;
	
	public EventFrequency SelectedFrequency { get; set; }

	void Start()
	{
		lastSelectedButton = normalButton;
		rareButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		normalButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		commonButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;

		rareButton.onClick.AddListener(() =>
		{
			SelectFrequency(EventFrequency.Rare, rareButton);
		});

		normalButton.onClick.AddListener(() =>
		{
			SelectFrequency(EventFrequency.Normal, normalButton);
		});

		commonButton.onClick.AddListener(() =>
		{
			SelectFrequency(EventFrequency.Common, commonButton);
		});

		SelectFrequency(EventFrequency.Normal, normalButton);
	}

	/// <summary>
	/// The previous panel is unhighlighted before the new one is highlighted, so clicking the
	/// already selected button leaves it highlighted.
	/// </summary>
	private void SelectFrequency(EventFrequency difficulty, Button button)
	{
		lastSelectedButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		button.transform.parent.GetComponentInParent<Image>().color = SelectedColor;
		lastSelectedButton = button;
		SelectedFrequency = difficulty;
	}

	internal void SetState(bool x)
	{
		commonButton.interactable = x;
		normalButton.interactable = x;
		rareButton.interactable = x;

		// Before Start runs there is no remembered button, so only interactability changes.
		if (lastSelectedButton == null) return;

		if (x)
		{
			lastSelectedButton.transform.parent.GetComponentInParent<Image>().color = SelectedColor;
		}
		else
		{
			lastSelectedButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		}
	}


	public enum EventFrequency
	{
		Rare,
		Normal,
		Common
	}
}
