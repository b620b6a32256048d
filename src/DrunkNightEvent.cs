/*
 * Reacts only to the Drunk world event, and when invoked shows one informational toast with a
 * fixed message.
 */
using RensaTro.Enums;


public class DrunkNightEvent : WorldEvent.IWorldEvent
{
    public bool Supports(WorldEventType type)
    {
        return WorldEventType.Drunk.Equals(type);
    }
    
    public void Invoke()
    {
        ToastManager.Instance.ShowToast(ToastType.INFO, "You maybe drank a little bit too much after work...");
    }
}
