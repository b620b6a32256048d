/*
 * Keeps a single difficulty choice in step with three buttons. Start paints every button's panel
 * in the deselected colour, wires each click to SelectDifficulty, then selects Normal, so
 * SelectedDifficulty starts at Normal with its panel highlighted. Colours go on the first Image
 * found on the button's parent or one of that parent's ancestors, not on the button itself.
 */
using static LocalisationSystem;

using UnityEngine;
using UnityEngine.UI;

public class DifficultySelector : MonoBehaviour
{
	public Button easyButton;
	public Button normalButton;
	public Button hardButton;

	public Color SelectedColor;
	public Color DeselectedColor;

	private Button lastSelectedButton;
	
	public Difficulty SelectedDifficulty { get; set; }

	void Start()
	{
		// Must be set before the first SelectDifficulty call, which recolours lastSelectedButton
		// and would otherwise dereference null.
		lastSelectedButton = normalButton;
		easyButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		normalButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		hardButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;

		easyButton.onClick.AddListener(() =>
		{
			SelectDifficulty(Difficulty.Easy, easyButton);
		});

		normalButton.onClick.AddListener(() =>
		{
			SelectDifficulty(Difficulty.Normal, normalButton);
		});

		hardButton.onClick.AddListener(() =>
		{
			SelectDifficulty(Difficulty.Hard, hardButton);
		});

		SelectDifficulty(Difficulty.Normal, normalButton);
	}

	private void SelectDifficulty(Difficulty difficulty, Button button)
	{
		lastSelectedButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		button.transform.parent.GetComponentInParent<Image>().color = SelectedColor;
		lastSelectedButton = button;
		SelectedDifficulty = difficulty;
	}

	public enum Difficulty
	{
		Easy,
		Normal,
		Hard
	}
}
