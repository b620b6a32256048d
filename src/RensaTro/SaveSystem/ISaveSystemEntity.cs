/*
 * Contract for objects that return save state and restore from SaveData.
 */
namespace RensaTro.SaveSystem
{
    public interface ISaveSystemEntity
    {
        object OnSave();

        void OnLoad(SaveData saveData);
    }
}
