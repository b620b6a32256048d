/*
 * Carries three lists of input actions to event handlers: one for buttons, one for button-up and
 * one for button-down. Handlers ask whether a given action is in a list through the matching
 * method rather than reading the lists directly. Each method checks only its own list, so an
 * action found in one list does not match the other two.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Events
{
    public class InputActionEventArgs : EventArgs
    {
        public List<InputAction> buttonInputActions { get; }

        public List<InputAction> buttonUpInputActions { get; }

        public List<InputAction> buttonDownInputActions { get; }

        public InputActionEventArgs(
            List<InputAction> buttonInputActions, 
            List<InputAction> buttonUpInputActions, 
            List<InputAction> buttonDownInputActions)
        {
            this.buttonInputActions = buttonInputActions;
            this.buttonUpInputActions = buttonUpInputActions;
            this.buttonDownInputActions = buttonDownInputActions;
        }

        /// <summary>
        /// Uses List.Contains, so matching relies on the action type's equality and the scan is
        /// linear in the list length.
        /// </summary>
        public bool MatchesButton(InputAction inputAction)
        {
            return buttonInputActions.Contains(inputAction);
        }

        public bool MatchesButtonUp(InputAction inputAction)
        {
            return buttonUpInputActions.Contains(inputAction);
        }

        public bool MatchesButtonDown(InputAction inputAction)
        {
            return buttonDownInputActions.Contains(inputAction);
        }
    }
}
