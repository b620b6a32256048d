using RensaTro.SaveSystem;
using System.Collections;
using UnityEngine;

/// <summary>
/// Handles auto save logic.
/// </summary>
public class AutoSaveManager : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(AutoSave());
    }

    /// <summary>
    /// Waits one interval, saves, then starts itself again. An interval of zero turns saving off
    /// but still checks every 5 seconds, so a changed setting takes effect.
    /// </summary>
    private IEnumerator AutoSave()
    {
        float interval = MonoSingleton<GameOptionsManager>.Instance.AutoSaveInterval;
        yield return new WaitForSeconds(interval);
        if (interval != 0)
        {
            if (!MonoSingleton<GameOptionsManager>.Instance.HasFailed)
                MonoSingleton<SaveManager>.Instance.SaveGame(SaveData.Current.profile.gameOptions, SaveType.AutoSave);
        }
        else
        {
            yield return new WaitForSeconds(5); // add some wait so it doesnt just repeautedly save with no completion. 
        }

        StartCoroutine(AutoSave());
    }
}
