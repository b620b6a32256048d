/*
 * Goes straight to scene 1 once a language preference exists; otherwise it shows the language
 * selector.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMainMenuIfLanguageSet : MonoBehaviour
{
	public GameObject languageSelector;

	private void Start()
	{
		if (PlayerPrefs.HasKey("LanguageSetting"))
		{
			SceneManager.LoadScene(1);
		}
		else
		{
			languageSelector.SetActive(true);
		}
	}
}
