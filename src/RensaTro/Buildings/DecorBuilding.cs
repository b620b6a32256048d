/*
 * Decorative building with no accepted inputs and no click action. Each tick it only handles
 * audio.
 */
using System;
using System.Collections.Generic;
using RensaTro.Enums;
using RensaTro.Items;
using UnityEngine;

namespace RensaTro.Buildings
{
    public class DecorBuilding : BaseBuilding
    {
        [HideInInspector]
        public long DecorativeBuildingTypeId;
        
        /// <summary>
        /// Builds a new empty list on every read, so anything a caller adds to it is discarded.
        /// </summary>
        public override List<ResourceRequirement> AcceptedInputs => new();
        protected override ResourceManager InputBuffer { get; set; } = new(false, 0, 0);

        public override void OnBuildingClicked()
        {
        }

        /// <summary>
        /// Replaces the base tick entirely and never calls base.OnTick.
        /// </summary>
        protected override void OnTick(object sender, EventArgs e)
        {
            HandleAudio();
        }

        public override long BuildingTypeId { get; set; } = (long)BuildingType.Decor;
    }
}
