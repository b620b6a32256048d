/*
 * Argument types for grid, enum and tooltip events, all holding values fixed at construction. The
 * enum-id and grid-item types form two small hierarchies: each move variant inherits the value or
 * definition and model index from its base type and adds the grid object being moved. Generic enum
 * arguments are limited by the Enum constraint to enum types. Worker-building interaction
 * arguments pair a Guid with the grid object involved.
 */
using System;
using static RensaTro.GridMap.Scripts.GridBuilder;
using RensaTro.Items;
using ModCore;

namespace Events
{
    /// <summary>
    /// The Enum constraint makes passing a non-enum type argument a compile error.
    /// </summary>
    public class EnumEventArgs<T> : EventArgs where T : Enum
    {
        public T Value { get; }
        
        public EnumEventArgs(T value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Holds a long value alongside a model index rather than a typed enum.
    /// </summary>
    public class EnumIdEventArgs : EventArgs
    {
        public long Value { get; }
        public int ModelIndex { get; }
        
        public EnumIdEventArgs(long value, int modelIndex)
        {
            Value = value;
            ModelIndex = modelIndex;
        }
    }

    public class EnumIdMoveEventArgs : EnumIdEventArgs
    {
        public GridObject GridObject { get; }
        
        /// <summary>
        /// Passes value and model index up to the base constructor, so a move event reports the
        /// same Value and ModelIndex a plain EnumIdEventArgs would.
        /// </summary>
        public EnumIdMoveEventArgs(long value, int modelIndex, GridObject gridObject) : base(value, modelIndex)
        {
            GridObject = gridObject;
        }
    }

    public class GridItemPlacedEvent : EventArgs
    {
        public IGridTypeDefinition Definition { get; }
        public int ModelIndex { get; }
        
        public GridItemPlacedEvent(IGridTypeDefinition definition, int modelIndex)
        {
            Definition = definition;
            ModelIndex = modelIndex;
        }
    }

    public class GridItemMovementEvent : GridItemPlacedEvent
    {
        public GridObject GridObject { get; }
        
        /// <summary>
        /// Reuses the base constructor for definition and model index, then adds the grid object,
        /// so handlers for placement can also read movement events.
        /// </summary>
        public GridItemMovementEvent(IGridTypeDefinition definition, int modelIndex, GridObject gridObject) : base(
            definition, modelIndex)
        {
            this.GridObject = gridObject;
        }
    }

    public class WorkerBuildingInteractionBuildingEventArgs : EventArgs
    {
        public Guid Id { get; }
        public GridObject GridObject { get; }

        public WorkerBuildingInteractionBuildingEventArgs(Guid id, GridObject gridObject)
        {
            Id = id;
            GridObject = gridObject;
        }
    }

    public class TooltipEventArgs : EventArgs
    {
        public string Title { get; }
        public string Description { get; }
        public string Resources { get; }

        public TooltipEventArgs(string title)
        {
            Title = title;
            Description = "To be implemented :)";
            Resources = "To be implemented :)";
        }
    }
}
