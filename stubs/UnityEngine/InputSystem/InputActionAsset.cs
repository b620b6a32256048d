// Stand-in for UnityEngine.InputSystem.InputActionAsset: actions by name (made on first lookup); binding overrides kept as their JSON.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly Dictionary<string, InputAction> _actions = new Dictionary<string, InputAction>(StringComparer.OrdinalIgnoreCase);
        private string _bindingOverrides = "";

        // There is no authored asset, so every action name the game asks for exists.
        public InputAction this[string actionNameOrId]
        {
            get
            {
                if (!_actions.TryGetValue(actionNameOrId, out InputAction action))
                {
                    action = new InputAction();
                    _actions.Add(actionNameOrId, action);
                }
                return action;
            }
        }

        public void LoadBindingOverridesFromJson(string json)
        {
            _bindingOverrides = json;
        }

        public string SaveBindingOverridesAsJson()
        {
            return _bindingOverrides;
        }
    }
}
