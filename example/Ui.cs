using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>Makes the scene objects the scenes are built from, the way a scene file would hold them.</summary>
    public static class Ui
    {
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            var gameObject = new GameObject(name, typeof(RectTransform));
            gameObject.transform.SetParent(parent);
            gameObject.SetActive(active);
            return gameObject;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Object(name, parent, active).AddComponent<T>();
        }

        /// <summary>A text shown through the localisation table.</summary>
        public static TextMeshProUGUI Label(string name, Transform parent, string key)
        {
            var label = Add<LocalizeText>(name, parent);
            label.localisedString = new LocalisedString(key);
            return label.GetComponent<TextMeshProUGUI>();
        }

        /// <summary>A plain text, as a scene holds it.</summary>
        public static TextMeshProUGUI Text(string name, Transform parent, string text)
        {
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A button with a localised label under it.</summary>
        public static Button Button(string name, Transform parent, string key, bool active = true)
        {
            var button = Add<Button>(name, parent, active);
            Label("Label", button.transform, key);
            return button;
        }

        /// <summary>A button inside an image frame: the selectors colour the image above the button's parent.</summary>
        public static Button FramedButton(string name, Transform parent, string key)
        {
            var frame = Add<Image>(name + "Frame", parent);
            return Button(name, Object("Holder", frame.transform).transform, key);
        }
    }
}
