/*
 * Builds the load-game menu. OpenLoadGamePanel replaces the profile list with one entry per
 * profile. Each entry can continue that profile's last save, list its saves, or delete the profile
 * after confirmation. OnProfileSaves does the same for one profile's saves and switches the view
 * to them. Loading and deleting go through SaveManager, and deleting a profile's last save removes
 * the whole profile and rebuilds the profile panel.
 */
using System;
using System.Linq;
using RensaTro;
using UnityEngine;

public class SaveLoad : MonoBehaviour
{
    public GameObject profilesPrefab;
    public GameObject savesPrefab;
    public GameObject profilesParent;
    public GameObject savesParent;
    public GameObject savesHolder;
    
    public void OpenLoadGamePanel()
    {
        var profiles = SaveManager.Instance.GetProfiles(true);

        // Old entries are destroyed before new ones are spawned; Unity's Destroy takes effect at
        // the end of the frame.
        foreach (Transform profile in profilesParent.transform)
        {
            Destroy(profile.gameObject);
        }
        
        foreach (var profile in profiles)
        {
            var spawned = Instantiate(profilesPrefab, profilesParent.transform);
            ProfileEntry pe = spawned.GetComponent<ProfileEntry>();
            
            pe.updateContent(profile);
            pe.continueButton.onClick.AddListener(() => OnProfileContinue(profile));
            pe.savesButton.onClick.AddListener(() => OnProfileSaves(profile.playerName));
            
            // Deleting the profile only happens after the confirmation dialog is accepted.
            pe.deleteButton.RegisterWithConfirmationDialog("game_dialog_confirm_singleprofile_delete",
                new Action(() => Delete(playerName: profile.playerName, fullProfile: true, entry: spawned)));
        }

        savesHolder.SetActive(false);
        savesParent.SetActive(false);
        profilesParent.SetActive(true);
    }

    public void OnProfileSaves(string playerName = "")
    {
        var saves = SaveManager.Instance.GetLoadFilesForProfile(playerName);

        foreach (Transform save in savesParent.transform)
        {
            Destroy(save.gameObject);
        }

        
        foreach (var save in saves)
        {
            var spawned = Instantiate(savesPrefab, savesParent.transform);
            SaveEntry se = spawned.GetComponent<SaveEntry>();
            
            se.updateContent(save);
            se.loadButton.onClick.AddListener(() => LoadSave(save.FullName));
            var finalItem = save;
            se.deleteButton.RegisterWithConfirmationDialog("game_dialog_confirm_singlesave_delete",
                 new Action(() =>
                {
                    // saves.Count is read when a delete is confirmed, and each confirmed delete
                    // removes its item. For example, with two saves the first delete is not final,
                    // and the second counts as final and deletes the profile.
                    Delete(save.FullName, playerName, entry: spawned, finalEntry: saves.Count == 1);
                    saves.Remove(finalItem);
                }));
        }

        savesParent.SetActive(true);
        savesHolder.SetActive(true);
        profilesParent.SetActive(false);
    }

    private void LoadSave(string fullName)
    {
        var data = SaveManager.Instance.GetSaveData(fullName);
        SaveManager.Instance.currentPlayer = data.profile.playerName;
        
        FISceneManager.Instance.LoadSave(data, false);
        // Time scale is reset to 1 after this load request; the continue path does not do this.
        Time.timeScale = 1;
    }

    private void Delete(string fullName = "", string playerName = "", bool fullProfile = false, bool finalEntry = false, GameObject entry = null)
    {
        // When finalEntry is set, the profile is deleted instead of calling DeleteSave, and the
        // profile panel is rebuilt.
        if (fullProfile || finalEntry)
        {
            SaveManager.Instance.DeleteProfile(playerName);
            if(finalEntry)
                OpenLoadGamePanel();
        }
        else
        {
            SaveManager.Instance.DeleteSave(fullName);
        }

        if (!(entry is null))
        {
            Destroy(entry);
        }
    }

    private void OnProfileContinue(PlayerProfile profile)
    {
        var data = SaveManager.Instance.ContinueLastSaveForProfile(profile.playerName);
        SaveManager.Instance.currentPlayer = profile.playerName;
        
        FISceneManager.Instance.LoadSave(data, false);
    }
}
