/*
 * Collects the tab object of every serialized button/tab pair in Start, then registers each button
 * through the RegisterTab extension with its own tab and the shared list of all tabs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro.Harbor
{
    public class HarborTabNavigation : MonoBehaviour
    {
        private List<GameObject> _tabs;
        [SerializeField] public List<TabButton> tabButtons;

        [System.Serializable]
        public struct TabButton
        {
            public Button button;
            public GameObject tab;
        }

        void Start()
        {
            _tabs = tabButtons.Select(tabButton => tabButton.tab).ToList();
            foreach (var tabButton in tabButtons)
            {
                tabButton.button.RegisterTab(tabButton.tab, _tabs);
            }
        }
    }
}
