/*
 * Picks the TextMeshPro font asset that text should use. GetFont initialises localisation and
 * reads the saved font choice if needed. It then prefers a custom asset built from an
 * operating-system font, then a per-language asset from Resources for the listed script languages,
 * and otherwise returns null so the default font stays. The saved choice is read once, by Start or
 * by the first GetFont call, whichever comes first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class FontManager : MonoSingleton<FontManager>
{
    public const string DefaultFontName = "Forge Industry";
    private TMP_FontAsset customFontAsset;
    List<LocalisationSystem.Language> specialLanguages = new List<LocalisationSystem.Language>()
        { LocalisationSystem.Language.Arabic, LocalisationSystem.Language.Chinese, LocalisationSystem.Language.Japanese, LocalisationSystem.Language.Korean };

    Dictionary<LocalisationSystem.Language, TMP_FontAsset> cachedFonts = new Dictionary<LocalisationSystem.Language, TMP_FontAsset>();

    private bool checkedFont;

    public TMP_FontAsset GetFont()
    {
        if (!LocalisationSystem.isInit)
        {
            LocalisationSystem.Init();
        }
        
        if (!checkedFont)
        {
            CheckCustomFont();
        }
        
        LocalisationSystem.Language language = LocalisationSystem.language;
        if (customFontAsset != null)
        {
            return customFontAsset;
        }
        if (specialLanguages.Contains(language))
        {

            // Loaded assets are cached per language, so each Resources.Load happens once, and
            // whatever it returns is stored.
            if (cachedFonts.ContainsKey(language))
            {
                return cachedFonts[language];
            }
            
            TMP_FontAsset tmp_FontAsset = Resources.Load<TMP_FontAsset>("Fonts/" + language.ToString());
            cachedFonts.Add(language, tmp_FontAsset);
            return tmp_FontAsset;
        }
        return null; // Default Forge Industry Font
    }

    private void Start()
    {
        if (checkedFont)
        {
            return;
        }
        CheckCustomFont();
    }

    private void CheckCustomFont()
    {
        if (PlayerPrefs.HasKey("FontSetting"))
        {
            SetOSFont(PlayerPrefs.GetInt("FontSetting"));
        }

        checkedFont = true;
    }

    internal void SetOSFont(int fontIndex)
    {
        // Index 0 means the default font: the setting is saved and no custom asset is built here.
        if (fontIndex == 0)
        {
            PlayerPrefs.SetInt("FontSetting", fontIndex);
            return;
        }

        // Fonts are sorted by name and the index is one-based, so 3 selects fonts[2], the third by
        // name. An index past the end returns without saving.
        Font[] fonts = Font.GetPathsToOSFonts().Select(x => new Font(x)).OrderBy(x => x.name).ToArray();
        if (fontIndex > fonts.Length)
        {
            return;
        }
        Font font = fonts[fontIndex - 1];
        customFontAsset = TMP_FontAsset.CreateFontAsset(font);
        PlayerPrefs.SetInt("FontSetting", fontIndex);
    }
}
