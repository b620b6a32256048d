/*
 * Pairs a minimum price with a sprite. Because the constructor is private, outside code gets
 * instances only through FromIResourceIcon.
 */
using System;
using ModCore;
using UnityEngine;

namespace RensaTro.Items {
    [Serializable]
    public class ResourceIcon : IResourceIcon {
        [field: SerializeField]
        public int MinimumPrice { get; private set; }
        [field:SerializeField]
        public Sprite Sprite { get; private set; }

        private ResourceIcon(int minimumPrice, Sprite sprite) {
            MinimumPrice = minimumPrice;
            Sprite = sprite;
        }
        
        /// <summary>
        /// Copies both values from any IResourceIcon.
        /// </summary>
        public static ResourceIcon FromIResourceIcon(IResourceIcon resourceIcon) {
            return new ResourceIcon(
                resourceIcon.MinimumPrice,
                resourceIcon.Sprite
            );
        }
    }
}
