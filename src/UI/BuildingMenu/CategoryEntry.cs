using RensaTro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.BuildingMenu
{
    /// <summary>
    /// Signals its category, so that it can be displayed in the building menu.
    /// </summary>
    public class CategoryEntry : MonoBehaviour
    {
        private string title;
        private Category category;

        /// <summary>
        /// Sets the category of the category entry. This also updates the text mesh pro object on the entry.
        /// </summary>
        public void SetCategory(Category category)
        {
            this.category = category;
            // The localisation key is built from the lowercased enum name, for example
            // "lbl_game_roads".
            title = LocalisationSystem.GetLocalisedValue("lbl_game_" + category.ToString().ToLower());
            GetComponentInChildren<TextMeshProUGUI>().SetText(title);
            // Adds a listener each time this runs, so calling it twice would raise the event twice
            // per click.
            GetComponent<Button>().onClick.AddListener(ButtonClicked);
        }

        private void ButtonClicked()
        {
            MonoSingleton<EventManager>.Instance.CallSelectedCategory(category);
        }
    }
}
