/*
 * Toggles every MeshRenderer under the parent object as a hover highlight. For a linked building
 * it also shows the building's name as a tooltip after a half-second delay. SetManualOverride
 * drives both. ClearManualOverride, which also runs whenever a window opens, hides the renderers
 * and tooltips again.
 */
using System.Collections;
using RensaTro.Buildings;
using RensaTro.UI.Tooltip;
using JetBrains.Annotations;
using UnityEngine;

namespace RensaTro
{
    public class ShowOnHover : MonoBehaviour
    {
        private MeshRenderer[] _renderers = null;
        private bool? manualValue = null;
        private Coroutine delay;

        [CanBeNull] public BaseBuilding building = null;

        void Start()
        {
            // GetComponentsInChildren on the parent includes the parent itself and every sibling
            // branch. With no parent the array stays null and the WindowOpened subscription is
            // skipped.
            _renderers = transform.parent?.GetComponentsInChildren<MeshRenderer>();
            
            if (_renderers == null) return;
            
            foreach (MeshRenderer _renderer in _renderers)
            {
                // Renderers start hidden unless an override was set before Start.
                _renderer.enabled = manualValue ?? false;
            }

            MonoSingleton<WindowManager>.Instance.WindowOpened += OnWindowOpened;
        }

        private void OnWindowOpened(object sender, System.EventArgs e)
        {
            // when the Window is open we want the button not to be hovered, so resume to default
            ClearManualOverride();
        }

        public void SetManualOverride(bool value = false)
        {
            manualValue = value;
            if (_renderers != null)
            {
                foreach (MeshRenderer _renderer in _renderers)
                {
                    _renderer.enabled = value;
                }
            }

            // The tooltip only starts when showing, when a building is linked and when the pointer
            // is not over UI. Any other call cancels a pending tooltip and hides all tooltips.
            if (value && building != null && !ControlsManager.IsMouseOverUI())
            {
                delay = StartCoroutine(ShowTooltip(building.Name));
            }
            else
            {
                if(delay != null) StopCoroutine(delay);
                if (gameObject)
                {
                    TooltipManager.HideAll();
                }
            }
        }
        
        IEnumerator ShowTooltip(string buildingName)
        {
            yield return new WaitForSeconds(0.5f);
            TooltipManager.ShowTooltipText(headerText: "", contentText: buildingName, keepOpen: true);
        }

        public void ClearManualOverride()
        {
            if(delay != null) StopCoroutine(delay);
            // SetManualOverride() then runs with its default false, so the renderers are hidden
            // and manualValue ends as false rather than null.
            manualValue = null;
            SetManualOverride();
            TooltipManager.HideAll();
        }

        private void OnDestroy()
        {
            MonoSingleton<WindowManager>.Instance.WindowOpened -= OnWindowOpened;
        }
    }
}
