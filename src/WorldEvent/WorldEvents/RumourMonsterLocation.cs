/*
 * Matches only its own event type. Invoke shows a ten-second info toast whose bracketed
 * placeholders are sent as literal text.
 */
using RensaTro.Enums;

namespace WorldEvent.WorldEvents
{
    public class RumourMonsterLocation : IWorldEvent
    {
        public bool Supports(WorldEventType type)
        {
            return WorldEventType.RumourMonsterLocation.Equals(type);
        }

        public void Invoke()
        {
            // send toast about monster lair rumours
            ToastManager.Instance.ShowToast(ToastType.INFO, $"Rumours of a [MONSTER] lair are spreading in [LOCATION]", 10f);
        }
    }
}
