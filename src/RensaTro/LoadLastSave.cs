using UnityEngine;

namespace RensaTro
{
    /// <summary>
    /// Held by the LoadAgain scene: once that scene has replaced the level, loads the save that
    /// FISceneManager.LoadSave left in LoadHelper.
    /// </summary>
    public class LoadLastSave : MonoBehaviour
    {
        private void Start()
        {
            var saveData = LoadHelper.lastSaveData;
            FISceneManager.Instance.StartCoroutine(FISceneManager.Instance.LoadLevelAsync(saveData.profile.gameOptions.Level,
                saveData.profile.gameOptions, saveData));
        }
    }
}
