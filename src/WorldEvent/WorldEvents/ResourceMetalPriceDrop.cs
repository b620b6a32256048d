/*
 * Claims only its own event type, and when invoked shows a ten-second info toast whose bracketed
 * placeholders are sent as literal text.
 */
using RensaTro.Enums;

namespace WorldEvent.WorldEvents
{
    public class ResourceMetalPriceDrop : IWorldEvent
    {
        public bool Supports(WorldEventType type)
        {
            return WorldEventType.ResourceMetalPriceDrop.Equals(type);
        }

        public void Invoke()
        {
            // send toast about metal prices dropping
            ToastManager.Instance.ShowToast(ToastType.INFO, $"An [METAL] vein has been discovered, prices of [METAL] will drop.", 10f);
        }
    }
}
