/*
 * World event contract: Supports checks a type, and Invoke runs the event.
 */
using RensaTro.Enums;

namespace WorldEvent
{
    public interface IWorldEvent
    {
        bool Supports(WorldEventType type);

        void Invoke();
    }
}
