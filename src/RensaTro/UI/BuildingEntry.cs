/*
 * A placement menu button for one model of a grid type: Initialize copies that model's icon onto
 * the child Button, and a click raises the placement-selection event with the definition and model
 * index.
 */
using ModCore;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro.UI
{
    public class BuildingEntry : MonoBehaviour
    {
        [SerializeField] private Image border;
        private IGridTypeDefinition _definition;
        private int _modelIndex;
        private Sprite _icon;

        public void Initialize(IGridTypeDefinition definition, int modelIndex)
        {
            _definition = definition;
            _modelIndex = modelIndex;
            // modelIndex must be a valid index into GameModels.
            _icon = _definition.GameModels[modelIndex].icon;
            var button = GetComponentInChildren<Button>();
            button.image.sprite = _icon;
            button.onClick.AddListener(OnButtonClick);
        }

        public void OnButtonClick()
        {
            EventManager.Instance.CallSelectedGridItemForPlacementEvent(_definition, _modelIndex);
        }

        public Sprite GetSprite()
        {
            return _icon;
        }
    }
}
