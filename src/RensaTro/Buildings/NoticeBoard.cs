/*
 * Shows or hides the board's news objects depending on whether a world event is active. It reads
 * the current event once on Start, then follows WorldEventManager's change event until it is
 * destroyed. Its tick only fills in a missing building definition from the grid.
 */
using System;
using System.Collections.Generic;
using RensaTro.Enums;
using RensaTro.Items;
using RensaTro.Pathfinding;
using RensaTro.UI.Windows;
using static GridManager;
using ModCore;
using Newtonsoft.Json;
using UnityEngine;
using WorldEvent;
using BuildingType = RensaTro.Enums.BuildingType;

namespace RensaTro.Buildings
{
    public class NoticeBoard : BaseBuilding
    {
        public override long BuildingTypeId { get; set; } = (long )BuildingType.NoticeBoard;
        /// <summary>
        /// Constructed with zero for both numeric arguments, giving this building an empty input
        /// buffer.
        /// </summary>
        protected override ResourceManager InputBuffer { get; set; } = new(false, 0, 0);
        
        /// <summary>
        /// Scene objects switched on while an event is active and off otherwise.
        /// </summary>
        public List<GameObject> newsItems = new List<GameObject>();

        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;
            WindowManager.Instance.SpawnWindow(this, WindowPrefab, go =>
            {

            });
        }

        void Start()
        {
            
            // The current event is applied before subscribing, so the board matches the world
            // state from the start and not just after the next change.
            OnWorldEventChanged(null, WorldEventManager.Instance.GetActiveEvent());
            WorldEventManager.Instance.WorldEventChanged += OnWorldEventChanged;
        }

        /// <summary>
        /// Only the first tuple element is read: a non-null resource list shows every news item,
        /// and null hides them all.
        /// </summary>
        void OnWorldEventChanged(object sender, (List<ResourceBase>, float, int, BuyHistoryType, string, string) e)
        {
            if (e.Item1 != null)
            {
                newsItems.ForEach(x => x.SetActive(true));
            }
            else
            {
                newsItems.ForEach(x => x.SetActive(false));
            }
        }


        protected override void OnTick(object sender, EventArgs e)
        {
            if(BuildingDefinition == null)
            {
                // Fills in BuildingDefinition lazily from the grid object registered under _id,
                // once per building, on the first tick that finds it null.
                BuildingDefinition = (IBuildingDefinition)GridBuilder.GetBuildingGridObjectForId(_id).GridTypeDefinition;
            }
        }

        void OnDestroy()
        {
            // Unsubscribes so the manager does not keep calling a destroyed board.
            WorldEventManager.Instance.WorldEventChanged -= OnWorldEventChanged;
        }
    }
}
