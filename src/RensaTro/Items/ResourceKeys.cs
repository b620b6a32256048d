/*
 * Plain holder that pairs a key with a sprite and localised text.
 */
using UnityEngine;

namespace RensaTro.Items {
    public class ResourceKeys {
        public string Key { get; set; }
        public Sprite Sprite { get; set; }
        public string Localised { get; set; }
    }
}
