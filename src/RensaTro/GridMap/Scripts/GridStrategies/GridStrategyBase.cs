/*
 * Base for grid interaction strategies: subclasses supply input handling, a per-frame update and
 * preview clearing, while the base holds the GridBuilder and offers shared helpers. Instantiate
 * goes straight to Unity's Object.Instantiate, but Destroy is routed through the GridBuilder.
 * GetGridPosition turns the mouse into a grid cell with terrain height, and
 * HandleRadialMenuInteract builds on it to open or close the radial menu.
 */
using System;
using RensaTro.Buildings;
using RensaTro.Enums;
using Events;
using RensaTro.Pathfinding;
using RensaTro.Utils;
using Pathfinding;
using UI.RadialMenu;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RensaTro.GridMap.Scripts.GridStrategies
{
    public abstract class GridStrategyBase : IGridStrategy
    {
        protected readonly GridBuilder gridBuilder;

        public abstract void OnInputAction(object sender, InputActionEventArgs eventArgs);
        public abstract void Update();
        public abstract void ClearPreview();

        public GridStrategyBase(GridBuilder gridBuilder)
        {
            this.gridBuilder = gridBuilder;
        }

        public virtual void CleanUp()
        {
        }


        protected GameObject Instantiate(GameObject chosenGameObject, Vector3 worldPosition, Quaternion quaternion)
        {
            return Object.Instantiate(chosenGameObject, worldPosition, quaternion);
        }

        protected GameObject Instantiate(GameObject chosenGameObject, Vector3 worldPosition, Quaternion quaternion,
            Transform parent)
        {
            return Object.Instantiate(chosenGameObject, worldPosition, quaternion, parent);
        }

        protected void Destroy(GameObject gameObject)
        {
            gridBuilder.Destroy(gameObject);
        }

        /// <summary>
        /// The x and z come from projecting the mouse world position onto the grid, and y is the
        /// world's terrain height at that column, so the result is a 3D cell on the ground surface.
        /// </summary>
        protected Vector3Int GetGridPosition()
        {
            var mousePosition = MouseAccessor.Get().GetMouseWorldPosition_Instance(true);

            gridBuilder.grid.GetXZ(mousePosition, out var x, out var z);


            var height = WorldDataHelper.GetHeightForGlobalPosition(World.Instance, x, z);


            return new Vector3Int(x, height, z);
        }

        /// <summary>
        /// The menu opens only when the cell under the cursor holds a spawned object defined by a
        /// BuildingDefinition, and the selected model type is cleared so placement stops. Otherwise
        /// an already open menu is closed. Returns true when either happened and false when nothing
        /// changed.
        /// </summary>
        protected bool HandleRadialMenuInteract()
        {
            var gridPosition = GetGridPosition();

            var gridObject = gridBuilder.grid.GetGridObject(gridPosition.x, gridPosition.z);
                if (gridObject?.Instance != null && gridObject.GridTypeDefinition is BuildingDefinition)
                {
                    RadialMenu.Instance.Open(ControlsManager.Instance.GetMousePosition(), gridObject);
                    gridBuilder.ClearSelectedModelType();
                    return true;
                }
                else if(RadialMenu.IsOpen())
                {
                    RadialMenu.Instance.Close();
                    return true;
                }
                    

            return false;
        }
    }
}
