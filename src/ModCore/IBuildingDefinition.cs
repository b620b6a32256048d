/*
 * Describes a building type: its size, gold and worker costs, minimap colour, animator, mod
 * options and placement and editing flags. Besides these it has six hook groups: tick, item
 * generation, heat source move, and the start, progress and finish of item creation. Each group
 * has a Before, an On and an After member, and each member takes the building's Guid. Only the On
 * members return a bool; the Before and After members return nothing.
 */
using System;
using UnityEngine;

namespace ModCore
{
    /// <summary>
    /// A building type. The Before/On/After hooks let a definition take part in its buildings'
    /// ticks; an On hook that returns true replaces the building's own step.
    /// </summary>
    public interface IBuildingDefinition : IGridTypeDefinition, IBuildingTypeId
    {
        int Width { get; }
        int Height { get; }
        int GoldCost { get; }
        int WorkersRequired { get; }
        Color MiniMapColor { get; }
        bool UsableInRoutes { get; }
        bool PlaceableOnRoad { get; }
        bool WalkableOnRoad { get; }
        bool IsDecor { get; }
        bool IsConnectableDecor { get; }
        bool ShowInBuildingBar { get; }
        bool CanBeRemoved { get; }
        bool CanBeRenamed { get; }
        bool HeatSourceRequired { get; }
        RuntimeAnimatorController Animator { get; }
        ModBuildingOptions ModOptions { get; }
        /// <summary>
        /// The names are not uniform: the item generation group ends in AfterGenerateItem, without
        /// the "On" that its other members have.
        /// </summary>
        void BeforeOnTick(Guid buildingId);
        bool OnTick(Guid buildingId);
        void AfterOnTick(Guid buildingId);
        void BeforeOnGenerateItem(Guid buildingId);
        bool OnGenerateItem(Guid buildingId);
        void AfterGenerateItem(Guid buildingId);
        void BeforeOnMoveHeatsource(Guid buildingId);
        bool OnMoveHeatsource(Guid buildingId);
        void AfterOnMoveHeatsource(Guid buildingId);
        void BeforeOnStartItemCreation(Guid buildingId);
        bool OnStartItemCreation(Guid buildingId);
        void AfterOnStartItemCreation(Guid buildingId);
        void BeforeOnProgressItemCreation(Guid buildingId);
        bool OnProgressItemCreation(Guid buildingId);
        void AfterOnProgressItemCreation(Guid buildingId);
        void BeforeOnFinishItemCreation(Guid buildingId);
        bool OnFinishItemCreation(Guid buildingId);
        void AfterOnFinishItemCreation(Guid buildingId);
    }
}
