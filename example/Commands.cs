using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Stands in for the mouse, keyboard and screen, one command a line:
    /// click PATH | type PATH TEXT | key ACTION | frames N | print PATH | pick [PATH ...] | overlay open|close | quit.
    /// A PATH names objects from a scene's root down, e.g. "MainMenu/Main/NewGame"; click, type and key then let
    /// SettleFrames frames run. pick gives the paths the next file dialog returns (none: it is cancelled).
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
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return true;
            }
            try
            {
                switch (parts[0])
                {
                    case "click":
                        Click(Find(line.Trim().Substring(parts[0].Length).Trim()));
                        break;
                    case "type":
                        Type(Find(parts[1]), parts.Length > 2 ? parts[2] : "");
                        break;
                    case "key":
                        UnityEngine.Object.FindObjectOfType<PlayerInput>().actions[parts[1]].Raise();
                        break;
                    case "frames":
                        EngineHost.RunFrames(int.Parse(parts[1]));
                        return !EngineHost.QuitRequested;
                    case "print":
                        Print(Find(line.Trim().Substring(parts[0].Length).Trim()));
                        return true;
                    case "pick":
                        SFB.StandaloneFileBrowser.AnswerNext(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
                        return true;
                    case "overlay":
                        Steamworks.SteamFriends.ActivateOverlay(parts[1] == "open");
                        break;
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
            click.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        private static void Type(GameObject target, string text)
        {
            var field = target.GetComponent<TMP_InputField>() ?? throw new ArgumentException(target.name + " is no input field");
            field.OnSelect(null);
            field.text = text;
            field.OnDeselect(null);
        }

        /// <summary>Every text under the object, a line each, with its path; texts on hidden objects are marked.</summary>
        private void Print(GameObject root, string path = null)
        {
            path = path == null ? root.name : path + "/" + root.name;
            var hidden = root.activeInHierarchy ? "" : " (hidden)";
            // Looked up among the object's own components without GetComponent, which gives placeholders blank ones.
            var toggle = root.GetComponentsInChildren<Toggle>(true).FirstOrDefault(t => t.gameObject == root);
            var field = toggle == null ? root.GetComponent<TMP_InputField>() : null;
            var text = field != null ? field.text : root.GetComponent<TMP_Text>()?.text ?? root.GetComponent<Text>()?.text;
            text = toggle != null ? (toggle.isOn ? "[x]" : "[ ]") : text;
            if (!string.IsNullOrEmpty(text))
            {
                _output.WriteLine(path + ": " + (field != null ? "[" + text + "]" : text) + hidden);
            }
            foreach (var child in Children(root))
            {
                Print(child, path);
            }
        }

        private static IEnumerable<GameObject> Children(GameObject parent)
        {
            for (var i = 0; i < parent.transform.childCount; i++)
            {
                yield return parent.transform.GetChild(i).gameObject;
            }
        }
    }
}
