/*
 * Serializable inspector record for one radial menu choice: its localisation key, icon, tint and
 * the UnityEvent invoked when it is picked.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UI.RadialMenu
{
    [System.Serializable]
    public class RadialMenuOption
    {
        [SerializeField]
        public string name;
        
        [SerializeField]
        public Texture icon;
        
        [SerializeField]
        public Color color;
        
        [SerializeField]
        public UnityEvent action;
    }
}
