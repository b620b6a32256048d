/*
 * Unlockable definitions expose only Clone, which returns object, so callers must cast.
 */
namespace Research
{
    public interface IUnlockableDefinition
    {
        object Clone();
    }
}
