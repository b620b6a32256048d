/*
 * Foundry whose output buffer doubles as its input buffer, with a single (false, 1, 1) heat-source
 * buffer. On each tick, while fuel ticks remain, it reports its id to MaterialResearchManager
 * before running the base tick. Clicking opens MaterialFoundryWindow.
 */
using System;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.MaterialFoundry;
using Steamworks.Data;
using UnityEngine;
using ResourceDefinitionManager = RensaTro.ResourceDefinitionManager;

namespace RensaTro.Buildings
{
    public class MaterialFoundry : BaseBuilding
    {
        protected override ResourceManager OutputBuffer { get; set; } = new(false, 100, 8);
        protected override ResourceManager HeatSourceBuffer { get; set; } = new(false, 1, 1);

        protected override void OnTick(object sender, EventArgs e)
        {
            // Checked before base.OnTick, so it sees the fuel count left over from the previous
            // tick. Research progresses only on ticks that start with fuel.
            if (tickCountRemainingForFuel > 0)
            {
                DefaultNamespace.MaterialResearchManager.Instance.OnTickForFoundryWithFuel(_id);
            }
          
            base.OnTick(sender, e);
        }

        public override void OnBuildingClicked()
        {
            // Clicks are ignored while paused or when no window prefab is set.
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(
                this, WindowPrefab,
                go => { go?.GetComponent<MaterialFoundryWindow>().Initialize(this); }
            );
        }
/// <summary>
/// Deliveries go straight into the output buffer.
/// </summary>
public override ResourceManager GetInputBuffer()
        {
            return OutputBuffer;
        }

        public override long BuildingTypeId { get; set; } = (long)BuildingType.MaterialFoundry;
    }
}
