/*
 * Colours a minimap marker. Roads can show a green-to-red congestion colour, and every other
 * marker uses defaultColour. Initialize must run first: it caches the renderer, subscribes to the
 * global minimap colour event, reads a road's traffic capacity, nudges building markers down or up
 * by 0.1, and paints the first colour. UpdateCongestion and ResetCongestion change the free-space
 * count and repaint. The event handler repaints whenever the event is raised, and OnDestroy
 * unsubscribes.
 */
using RensaTro;
using ModCore;
using System;
using UnityEngine;

namespace UI
{
    public class MapMarker : MonoBehaviour
    {
        public Color defaultColour = Color.yellow;

        private Renderer _rendererComponent;
        private IGridTypeDefinition _definition;
        /// <summary>
        /// This stays 0 for non-roads. The heat-map ratio is only computed for roads.
        /// </summary>
        private int _maxPeople = 0;
        private int _freeSpaces = 0;

        public void Initialize(IGridTypeDefinition definition, Color color)
        {
            defaultColour = color;
            Initialize(definition);
        }

        public void Initialize(IGridTypeDefinition definition)
        {
            _rendererComponent = GetComponent<Renderer>();
            _definition = definition;

            // Call Initialize once per marker. Each call adds another handler, but OnDestroy
            // removes only one.
            EventManager.Instance.UpdateMiniMapColour += UpdateMiniMapColour;

            if (definition is IRoadDefinition roadDefinition)
            {
                _maxPeople = roadDefinition.TrafficCapacity;
                _freeSpaces = _maxPeople;
            }
            else if (definition is IBuildingDefinition buildingDefinition)
            {
                if (buildingDefinition.WalkableOnRoad)
                {
                    // so that markers overlay a bit better
                    transform.position -= new Vector3(0f, 0.1f, 0f);
                }
                else
                {
                    // so that markers overlay a bit better
                    transform.position += new Vector3(0f, 0.1f, 0f);
                }
            }

            UpdateMiniMapColour();
        }

        /// <summary>
        /// The value is stored without clamping. Color.Lerp clamps the resulting ratio to 0..1.
        /// </summary>
        public void UpdateCongestion(int freeSpaces)
        {
            _freeSpaces = freeSpaces;
            UpdateMiniMapColour();
        }

        public void ResetCongestion()
        {
            _freeSpaces = _maxPeople;
            UpdateMiniMapColour();
        }

        // private

        private void UpdateMiniMapColour()
        {
            // Heat-map colours apply only to roads, and only while MiniMapController.heatMap is
            // set.
            if (IsRoad() && MiniMapController.heatMap)
            {
                SetHeatMapColour();
            }
            else
            {
                SetDefaultColour();
            }
        }

        private void UpdateMiniMapColour(object sender, EventArgs eventArgs)
        {
            UpdateMiniMapColour();
        }

        private void SetDefaultColour()
        {
            // Renderer.material gives this renderer its own material instance, so each marker can
            // hold a different colour.
            _rendererComponent.material.color = defaultColour;
        }

        private void SetHeatMapColour()
        {
            // The ratio is used capacity divided by total capacity. A capacity of 10 with 4 free
            // gives 0.6, a colour 60% of the way from green to red.
            _rendererComponent.material.color = Color.Lerp(Color.green, Color.red, (float)(_maxPeople - _freeSpaces) / (float)_maxPeople);
        }

        private bool IsRoad()
        {
            return _definition is IRoadDefinition;
        }

        private void OnDestroy()
        {
            EventManager.Instance.UpdateMiniMapColour -= UpdateMiniMapColour;
        }
    }
}
