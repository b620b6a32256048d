using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Stands in for the mouse, keyboard and screen, one command a line:
    /// click PATH | type PATH TEXT | set PATH VALUE | key ACTION | frames N | print PATH | quit.
    /// A PATH names objects from a scene's root down, e.g. "MainMenu/Main/NewGame"; click, type, set and key then let
    /// SettleFrames frames run.
    /// </summary>
    public class Commands
    {
        public const int SettleFrames = 10;

        private readonly TextWriter _output;

        public Commands(TextWriter output)
        {
            _output = output;
        }

        /// <summary>Runs one line; false once the program should end.</summary>
        public bool Run(string line)
        {
            // A path with spaces in its names is given in quotes.
            var quoted = Regex.Match(line.Trim(), "^(\\S+) \"([^\"]*)\" ?(.*)$");
            var parts = quoted.Success ? new[] { quoted.Groups[1].Value, quoted.Groups[2].Value, quoted.Groups[3].Value }
                : line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return true;
            }
            try
            {
                switch (parts[0])
                {
                    case "click":
                        Click(Find(parts[1]));
                        break;
                    case "type":
                        Type(Find(parts[1]), parts.Length > 2 ? parts[2] : "");
                        break;
                    case "set":
                        Set(Find(parts[1]), parts.Length > 2 ? parts[2] : "");
                        break;
                    case "key":
                        UnityEngine.Object.FindObjectOfType<PlayerInput>().actions[parts[1]].Raise();
                        break;
                    case "frames":
                        EngineHost.RunFrames(int.Parse(parts[1]));
                        return !EngineHost.QuitRequested;
                    case "print":
                        Print(Find(parts[1]));
                        return true;
                    case "quit":
                        return false;
                    default:
                        _output.WriteLine("? unknown command: " + parts[0]);
                        return true;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                _output.WriteLine("? " + e.Message);
                return true;
            }
            EngineHost.RunFrames(SettleFrames);
            return !EngineHost.QuitRequested;
        }

        /// <summary>The object at a path of names, inactive ones included; the first segment is a root object.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            var current = EngineHost.RootObjects().LastOrDefault(root => root.name == names[0]);
            foreach (var name in names.Skip(1))
            {
                current = current == null ? null : Children(current).LastOrDefault(child => child.name == name);
            }
            return current != null ? current : throw new ArgumentException("nothing at " + path);
        }

        private static void Click(GameObject target)
        {
            var click = target.GetComponent<IPointerClickHandler>() ?? throw new ArgumentException(target.name + " can't be clicked");
            Dispatch(() => click.OnPointerClick(new PointerEventData(EventSystem.current)));
        }

        private static void Type(GameObject target, string text)
        {
            var field = target.GetComponent<TMP_InputField>() ?? throw new ArgumentException(target.name + " is no input field");
            Dispatch(() =>
            {
                field.OnSelect(null);
                field.text = text;
                field.OnDeselect(null);
            });
        }

        /// <summary>Moves a slider to a number, or picks the dropdown option with that text, as the mouse would.</summary>
        private static void Set(GameObject target, string value)
        {
            var slider = target.GetComponent<Slider>();
            var dropdown = target.GetComponent<TMP_Dropdown>();
            var control = (Selectable)slider ?? dropdown ?? throw new ArgumentException(target.name + " is no slider or dropdown");
            if (!control.IsActive() || !control.IsInteractable())
            {
                throw new ArgumentException(target.name + " is hidden or not interactable");
            }
            if (slider != null)
            {
                var number = float.Parse(value, CultureInfo.InvariantCulture);
                Dispatch(() => slider.value = number);
                return;
            }
            var index = dropdown.options.FindIndex(option => option.text == value);
            if (index < 0)
            {
                throw new ArgumentException(target.name + " has no option " + value);
            }
            Dispatch(() => dropdown.value = index);
        }

        /// <summary>Runs an input's handlers as the event system does: an exception they throw is logged and the program goes on.</summary>
        private static void Dispatch(Action handle)
        {
            try
            {
                handle();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Every text, toggle and slider under the object, a line each, with its path; hidden ones are marked.</summary>
        private void Print(GameObject root, string path = null)
        {
            path = path == null ? root.name : path + "/" + root.name;
            var hidden = root.activeInHierarchy ? "" : " (hidden)";
            var field = Own<TMP_InputField>(root);
            var text = field != null ? field.text : Own<TMP_Text>(root)?.text ?? Own<Text>(root)?.text;
            if (!string.IsNullOrEmpty(text))
            {
                _output.WriteLine(path + ": " + (field != null ? "[" + text + "]" : text) + hidden);
            }
            var toggle = Own<Toggle>(root);
            var state = toggle != null ? (toggle.isOn ? "on" : "off") : Own<Slider>(root)?.value.ToString(CultureInfo.InvariantCulture);
            if (state != null)
            {
                _output.WriteLine(path + ": [" + state + "]" + hidden);
            }
            foreach (var child in Children(root))
            {
                Print(child, path);
            }
        }

        /// <summary>The object's own component of the type, without the blank one a placeholder adds when asked.</summary>
        private static T Own<T>(GameObject gameObject) where T : Component =>
            gameObject.GetComponentsInChildren<T>(true).FirstOrDefault(component => component.gameObject == gameObject);

        private static IEnumerable<GameObject> Children(GameObject parent)
        {
            for (var i = 0; i < parent.transform.childCount; i++)
            {
                yield return parent.transform.GetChild(i).gameObject;
            }
        }
    }
}
