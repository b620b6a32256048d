using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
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

        /// <summary>A button with a plain text label under it.</summary>
        public static Button TextButton(string name, Transform parent, string text)
        {
            var button = Add<Button>(name, parent);
            Text("Label", button.transform, text);
            return button;
        }

        /// <summary>Sets a serialized field the way a scene file does, private ones included.</summary>
        public static T Set<T>(this T component, string field, object value) where T : Component
        {
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                           ?? type.GetField("<" + field + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    if (value == null)
                    {
                        EngineHost.KeepEmpty(component, field);
                    }
                    info.SetValue(component, value);
                    return component;
                }
            }
            throw new ArgumentException(component.GetType().Name + " has no field " + field);
        }

        /// <summary>A prefab or other asset the scene refers to, by its Addressables key.</summary>
        public static T Asset<T>(string key) => Addressables.LoadAssetAsync<T>(key).WaitForCompletion();

        /// <summary>A button inside an image frame: the selectors colour the image above the button's parent.</summary>
        public static Button FramedButton(string name, Transform parent, string key)
        {
            var frame = Add<Image>(name + "Frame", parent);
            return Button(name, Object("Holder", frame.transform).transform, key);
        }
    }
}
