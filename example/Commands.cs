using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Stands in for the mouse, keyboard and screen, one command a line: click PATH | type PATH TEXT | set PATH VALUE |
    /// key ACTION | press ACTION [VALUE...] | release ACTION | point X Z | hover PATH [U V] | drag PATH DX DY | frames N |
    /// print PATH | list PATH | inspect PATH | pick [PATH ...] | overlay open|close | quit.
    /// A PATH names objects from a scene's root down, e.g. "MainMenu/Main/NewGame"; before a value, a path with spaces
    /// in its names is given in quotes. click, type, set, key and release then let SettleFrames frames run; press and
    /// point run one frame. pick gives the paths the next file dialog returns (none: it is cancelled).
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
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return true;
            }
            var rest = parts.Length > 1 ? parts[1] : "";
            var words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var quoted = Regex.Match(rest, "^\"([^\"]*)\" ?(.*)$");
            var path = quoted.Success ? quoted.Groups[1].Value : rest;
            var pathAndValue = quoted.Success ? new[] { quoted.Groups[1].Value, quoted.Groups[2].Value } : rest.Split(new[] { ' ' }, 2);
            try
            {
                switch (parts[0])
                {
                    case "click":
                        Click(Find(path));
                        break;
                    case "type":
                        Type(Find(pathAndValue[0]), pathAndValue.Length > 1 ? pathAndValue[1] : "");
                        break;
                    case "set":
                        Set(Find(pathAndValue[0]), pathAndValue.Length > 1 ? pathAndValue[1] : "");
                        break;
                    case "key":
                        Action(words[0]).Raise();
                        break;
                    case "press":
                        Action(words[0]).SetValue(Value(words.Skip(1).Select(float.Parse).ToArray()));
                        Action(words[0]).Press();
                        EngineHost.RunFrames(1);
                        return !EngineHost.QuitRequested;
                    case "release":
                        Action(words[0]).Release();
                        Action(words[0]).SetValue(null);
                        break;
                    case "point":
                        Point(int.Parse(words[0]), int.Parse(words[1]));
                        EngineHost.RunFrames(1);
                        return !EngineHost.QuitRequested;
                    case "hover":
                        Hover(Find(pathAndValue[0]), pathAndValue.Length > 1 ? pathAndValue[1] : "");
                        EngineHost.RunFrames(1);
                        return !EngineHost.QuitRequested;
                    case "drag":
                        Drag(Find(pathAndValue[0]), pathAndValue[1].Split(' ').Select(float.Parse).ToArray());
                        break;
                    case "frames":
                        EngineHost.RunFrames(int.Parse(words[0]));
                        return !EngineHost.QuitRequested;
                    case "print":
                        Print(Find(path));
                        return true;
                    case "inspect":
                        Inspect(Find(path), path);
                        return true;
                    case "list":
                        List(EngineHost.RootObjects().Any(root => root.scene.name == path) ? null : Find(path), path);
                        return true;
                    case "pick":
                        SFB.StandaloneFileBrowser.AnswerNext(words);
                        return true;
                    case "overlay":
                        Steamworks.SteamFriends.ActivateOverlay(words[0] == "open");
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

        private static UnityEngine.InputSystem.InputAction Action(string name) => UnityEngine.Object.FindObjectOfType<PlayerInput>().actions[name];

        // A held action's value: one number is an axis, two a direction (x, y).
        private static object Value(float[] numbers) =>
            numbers.Length == 1 ? numbers[0] : numbers.Length == 2 ? new Vector2(numbers[0], numbers[1]) : (object)null;

        /// <summary>Puts the pointer on the screen where the main camera sees the ground of the grid cell (x, z).</summary>
        private static void Point(int x, int z)
        {
            var camera = Camera.main ?? throw new ArgumentException("no main camera");
            var ground = new Vector3(x + 0.5f, Boot.Ground(x, z) ?? 0f, z + 0.5f);
            var screen = camera.WorldToScreenPoint(ground);
            Mouse.current.SetPosition(new Vector2(screen.x, screen.y));
            PointerOnto(null);
        }

        /// <summary>
        /// The object at a path of names, inactive ones included; the first segment is a root object. Of children with the
        /// same name the last is taken, or the n-th (from 1) when the name ends in [n], e.g. "Group(Clone)[2]".
        /// </summary>
        public static GameObject Find(string path)
        {
            GameObject current = null;
            foreach (var name in path.Split('/'))
            {
                var nth = Regex.Match(name, @"^(.*)\[(\d+)\]$");
                var named = (current == null ? EngineHost.RootObjects() : Children(current))
                    .Where(child => child.name == (nth.Success ? nth.Groups[1].Value : name));
                current = nth.Success ? named.ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1) : named.LastOrDefault();
                if (current == null)
                {
                    break;
                }
            }
            return current != null ? current : throw new ArgumentException("nothing at " + path);
        }

        /// <summary>Presses (pointer down where the pointer is) and clicks the object, as its handlers take them.</summary>
        private static void Click(GameObject target)
        {
            var down = target.GetComponent<IPointerDownHandler>();
            var click = target.GetComponent<IPointerClickHandler>();
            if (down == null && click == null)
            {
                throw new ArgumentException(target.name + " can't be clicked");
            }
            var pointer = new PointerEventData(EventSystem.current) { pressPosition = Mouse.current.position.ReadValue() };
            Dispatch(() =>
            {
                down?.OnPointerDown(pointer);
                click?.OnPointerClick(pointer);
            });
        }

        /// <summary>Moves the pointer onto a UI object, at the fraction (u, v) of its rectangle from the bottom left (the middle by default).</summary>
        private static void Hover(GameObject target, string at)
        {
            var uv = at.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).DefaultIfEmpty(0.5f).ToArray();
            var rect = target.GetComponent<RectTransform>();
            var scale = rect.lossyScale;
            var local = new Vector3((rect.rect.x + uv[0] * rect.rect.width) * scale.x, (rect.rect.y + uv[uv.Length - 1] * rect.rect.height) * scale.y, 0);
            var screen = rect.position + rect.rotation * local;
            Mouse.current.SetPosition(new Vector2(screen.x, screen.y));
            PointerOnto(target);
        }

        /// <summary>The pointer goes onto a UI object (null: the world): the one it leaves gets a pointer exit, this one a pointer enter.</summary>
        private static void PointerOnto(GameObject target)
        {
            var left = EngineHost.PointerOver;
            EngineHost.PointerOver = target;
            var pointer = new PointerEventData(EventSystem.current);
            if (left != null && left != target)
            {
                Dispatch(() => left.GetComponent<IPointerExitHandler>()?.OnPointerExit(pointer));
            }
            if (target != null && target != left)
            {
                Dispatch(() => target.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(pointer));
            }
        }

        /// <summary>Drags the object by (dx, dy) screen pixels.</summary>
        private static void Drag(GameObject target, float[] delta)
        {
            var drag = target.GetComponent<IDragHandler>() ?? throw new ArgumentException(target.name + " can't be dragged");
            Dispatch(() => drag.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(delta[0], delta[1]) }));
        }

        /// <summary>Types into the input field there, or into the immediate-mode text field the object's scripts draw.</summary>
        private static void Type(GameObject target, string text)
        {
            var field = target.GetComponent<TMP_InputField>();
            if (field == null)
            {
                _ = EngineHost.TypeIntoGui(target, text) ? 0 : throw new ArgumentException(target.name + " is no input field");
                return;
            }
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
            var hidden = root.activeInHierarchy && Own<TMP_Text>(root)?.enabled != false ? "" : " (hidden)";
            var field = Own<TMP_InputField>(root);
            var text = field != null ? field.text : Own<TMP_Text>(root)?.text ?? Own<Text>(root)?.text;
            if (!string.IsNullOrEmpty(text))
            {
                _output.WriteLine(path + ": " + (field != null ? "[" + text + "]" : text) + hidden);
            }
            foreach (var drawn in EngineHost.GuiTexts(root))
            {
                _output.WriteLine(path + ": " + drawn + " (GUI)");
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

        /// <summary>
        /// As the editor's inspector shows them: the public values (numbers, texts, flags, vectors) of the object's
        /// scripts, a line each; an image's colour and the size of the sprite it shows; a renderer's material colour.
        /// </summary>
        private void Inspect(GameObject target, string path)
        {
            foreach (var component in target.GetComponentsInChildren<Behaviour>(true).Where(c => c.gameObject == target && (c is MonoBehaviour || c is AudioSource || c is Camera)))
            {
                var type = component.GetType();
                var members = type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Select(f => new KeyValuePair<string, Func<object>>(f.Name, () => f.GetValue(component)))
                    .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 0 && (p.DeclaringType.Assembly != typeof(MonoBehaviour).Assembly || p.DeclaringType == typeof(AudioSource) || p.DeclaringType == typeof(Camera) || p.DeclaringType == typeof(Graphic) && p.Name == "color" || p.DeclaringType == typeof(Image) && p.Name == "overrideSprite"))
                        .Select(p => new KeyValuePair<string, Func<object>>(p.Name, () => p.GetValue(component))));
                foreach (var member in members)
                {
                    var value = member.Value() is AudioClip clip ? clip.name : member.Value() is Color c ? Rgba(c) : member.Value() is Sprite sprite ? $"{sprite.rect.width}x{sprite.rect.height}" : member.Value();
                    if (value is string || value is Enum || value is Vector2 || value is Vector3 || value != null && value.GetType().IsPrimitive)
                    {
                        _output.WriteLine($"{path} {type.Name}.{member.Key}: {value}");
                    }
                }
            }
            var renderer = Own<Renderer>(target);
            if (renderer != null)
            {
                _output.WriteLine($"{path} {renderer.GetType().Name}.material.color: {Rgba(renderer.material.color)}");
            }
        }

        private static string Rgba(Color c) => FormattableString.Invariant($"RGBA({c.r:0.##}, {c.g:0.##}, {c.b:0.##}, {c.a:0.##})");

        /// <summary>The objects right under the object (or a loaded scene's root objects), a line each, with their world positions.</summary>
        private void List(GameObject parent, string scene)
        {
            var objects = parent != null ? Children(parent) : EngineHost.RootObjects().Where(root => root.scene.name == scene);
            foreach (var child in objects)
            {
                var p = child.transform.position;
                _output.WriteLine($"{child.name} ({p.x:0.##}, {p.y:0.##}, {p.z:0.##}){(child.activeInHierarchy ? "" : " (hidden)")}");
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
