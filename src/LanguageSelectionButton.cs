/*
 * On click, saves this button's language as an int under the LanguageSetting preference and loads
 * build-index scene 1. Listeners are cleared on destroy.
 */
using static LocalisationSystem;

using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LanguageSelectionButton : MonoBehaviour
{
	public Language languageToSet;

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(() => 
		{
			PlayerPrefs.SetInt("LanguageSetting", Convert.ToInt32(languageToSet));
			SceneManager.LoadScene(1);
		});
	}

	private void OnDestroy()
	{
		GetComponent<Button>().onClick.RemoveAllListeners();
	}
}
