using RensaTro;
using UnityEngine;
using UnityEngine.UI;

/** <summary>
 *  <para>This script is used to select the level to play in</para>
 * </summary>
 */
public class LevelSelector : MonoBehaviour
{
	/** <summary>
	 *  <para>Button to select the plains level</para>
	 * </summary>
	 */
public Button plainsButton;
	
	/** <summary>
	 *  <para>Button to select the snowy peaks level</para>
	 * </summary>
	 */
public Button snowyPeaksButton;
	
	/** <summary>
	 *  <para>Button to select the island level</para>
	 * </summary>
	 */
public Button islandButton;
	
	/** <summary>
	 *  <para>Button to select the desert level</para>
	 * </summary>
	 */
public Button desertButton;

	/** <summary>
	 *  <para>The currently selected scene</para>
	 * </summary>
	 */
public Scenes SelectedScene;
	
	/** <summary>
	 *  <para>The color to use for the selected item</para>
	 * </summary>
	 */
public Color SelectedColor;
	
	/** <summary>
	 *  <para>The color to use for the deselected items</para>
	 * </summary>
	 */
public Color DeselectedColor;

private Button lastSelectedButton;

private void Start()
	{
		lastSelectedButton = plainsButton;
		
		// The highlight is drawn on an Image found from the button's parent upward, not on the
		// button itself.
		plainsButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		snowyPeaksButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		islandButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		desertButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		
		plainsButton.onClick.AddListener(() => SelectScene(Scenes.Plains, plainsButton));
		snowyPeaksButton.onClick.AddListener(() => SelectScene(Scenes.SnowyPeaks, snowyPeaksButton));
		islandButton.onClick.AddListener(() => SelectScene(Scenes.Islands, islandButton));
		desertButton.onClick.AddListener(() => SelectScene(Scenes.Desert, desertButton));
		
		// Plains is chosen by default. Since lastSelectedButton is set to Plains before this call,
		// the first call only recolours Plains.
		SelectScene(Scenes.Plains, plainsButton);
	}

private void SelectScene(Scenes scene, Button button)
	{
		// The previous button is reset before the new one is highlighted, so clicking the same
		// button again leaves it selected.
		lastSelectedButton.transform.parent.GetComponentInParent<Image>().color = DeselectedColor;
		button.transform.parent.GetComponentInParent<Image>().color = SelectedColor;
		lastSelectedButton = button;
		SelectedScene = scene;
	}
}
