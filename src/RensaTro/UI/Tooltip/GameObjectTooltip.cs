/*
 * Tooltip showing a copy of a given object: SetContent repositions it, destroys the previous copy
 * and instantiates the new one under TooltipHolder.
 */
using UnityEngine;

namespace RensaTro.UI.Tooltip
{
    public class GameObjectTooltip : BaseTooltip
    {
        public GameObject TooltipHolder;
        private GameObject _previousContent;

        public void SetContent(GameObject content)
        {
            SetPosition();
            if (_previousContent != null)
            {
                Destroy(_previousContent);
            }
            _previousContent = Instantiate(content, TooltipHolder.transform);
        }
    }
}
