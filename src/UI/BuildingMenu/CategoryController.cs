/*
 * Creates one category button per value of the Category enum. Each button is parented under this
 * object with unit local scale and gets its category through SetCategory.
 */
using System;
using RensaTro;
using UnityEngine;

namespace UI.BuildingMenu
{
    /// <summary>
    /// Instantiates category entries at the start.
    /// </summary>
    public class CategoryController : MonoBehaviour
    {
        [SerializeField] public GameObject BuildingEntryGameObject = null;

        void Start()
        {
            foreach (Category category in Enum.GetValues(typeof(Category)))
            {
                GameObject _categoryEntry =
                    Instantiate(BuildingEntryGameObject, Vector3.zero, Quaternion.identity);
                _categoryEntry.transform.SetParent(gameObject.transform);
                _categoryEntry.transform.localScale = new Vector3(1, 1, 1);
                // SetCategory localises the label and wires the click to raise SelectedCategory.
                _categoryEntry.GetComponent<CategoryEntry>().SetCategory(category);
            }
        }
    }
}
