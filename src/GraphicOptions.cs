/*
 * Connects the graphics menu controls to Unity's quality and screen settings and to the vsync,
 * particle, animation and weather flags on GameOptionsManager, with each control tied to a
 * PlayerPrefs key through PlayerPrefsHelpers. Load runs from both Start and OnEnable. It first
 * registers the change handlers. It then rebuilds the resolution list and the localised option
 * lists, and only then restores saved values in LoadSettings. The handlers must be in place before
 * values are assigned, and the resolution array must exist before any saved resolution index is
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/** <summary>
 *  <para>Class handling game's graphic options</para>
 * </summary>
 */
public class GraphicOptions : MonoBehaviour
{
	
	/** <summary>
	 *  <para>Dropdown to select graphic quality</para>
	 * </summary>
	 */
public TMP_Dropdown qualityDropdown;
	
	/** <summary>
	 *  <para>Dropdown to select resolution</para>
	 * </summary>
	 */
public TMP_Dropdown resolutionDropdown;
	
	/** <summary>
	 *  <para>Dropdown to select render resolution</para>
	 * </summary>
	 */
public TMP_Dropdown renderResolutionDropdown;
	
	/** <summary>
	 *  <para>Dropdown to select anti aliasing</para>
	 * </summary>
	 */
public TMP_Dropdown antiAliasDropdown;
	
	/** <summary>
	 *  <para>Dropdown to select refresh rate</para>
	 * </summary>
	 */
public TMP_Dropdown refreshRateDropdown;
	
	/** <summary>
	 *  <para>Set fullscreen or windowed mode</para>
	 * </summary>
	 */
public Toggle fullScreen;
	
	/** <summary>
	 *  <para>Enable or disable particles</para>
	 * </summary>
	 */
public Toggle enableParticles;
	
	/** <summary>
	 *  <para>Enable or disable vsync</para>
	 * </summary>
	 */
public Toggle enableVsync;
	
	/** <summary>
	 *  <para>Enable or disable animations</para>
	 * </summary>
	 */
public Toggle enableAnimations;
	
	/** <summary>
	 *  <para>Enable or disable weather effects</para>
	 * </summary>
	 */
public Toggle enableWeatherEffects;
	
	//create array of resolutions
private Resolution[] _resolutions;
	
	//create array of quality presets
private string[] qualityPresetOptions = { "very_low", "low", "medium", "high", "very_high", "ultra" };
	
	//create array of refresh rates
private int[] refreshRates = { 30, 40, 60, 120, 144, 165, 240 };
	
	//create array of anti aliasing options
private string[] antiAliasingOptions = { "none", "2x", "4x", "8x" };
	
	//create array of render resolution options
private string[] renderResolutionOptions = { "full", "1/2", "1/4", "1/8" };

private void Start()
	{
		Load();
	}

private void OnEnable()
	{
		Load();
	}

/** <summary>
 *  <para>Load the graphic options</para>
 * </summary>
 */
public void Load()
	{
		// A lambda is needed here because SetQuality has an optional second parameter, so the
		// method group cannot be passed where a one-argument handler is expected.
		PlayerPrefsHelpers.SaveDropdownValueOnChange(qualityDropdown, "QualitySettingPreference",
			i => SetQuality(i));
		PlayerPrefsHelpers.SaveDropdownValueOnChange(resolutionDropdown, "ResolutionPreference", SetResolution);
		PlayerPrefsHelpers.SaveDropdownValueOnChange(renderResolutionDropdown, "TextureQualityPreference",
			SetTextureQuality);
		PlayerPrefsHelpers.SaveDropdownValueOnChange(antiAliasDropdown, "AntiAliasingPreference", SetAntiAliasing);
		PlayerPrefsHelpers.SaveDropdownValueOnChange(refreshRateDropdown, "RefreshRatePreference", SetRefreshRate);
		PlayerPrefsHelpers.SaveToggleValueOnChange(enableVsync, "VsyncEnabled", SetVsyncEnabled);
		PlayerPrefsHelpers.SaveToggleValueOnChange(enableParticles, "ParticlesEnabled", SetParticlesEnabled);
		PlayerPrefsHelpers.SaveToggleValueOnChange(enableAnimations, "AnimationsEnabled", SetAnimationsEnabled);
		PlayerPrefsHelpers.SaveToggleValueOnChange(enableWeatherEffects, "WeatherEffects", SetWeatherEffectsEnabled);
		PlayerPrefsHelpers.SaveToggleValueOnChange(fullScreen, "FullscreenPreference", SetFullscreen);

		// This has to run before LoadSettings, because SetResolution indexes into the array it
		// fills. The returned index is used as the default when no resolution was saved.
		int resolution = LoadResolutionOptions();

		qualityDropdown.ClearOptions();
		// Dropdown order must match the order of Unity's quality levels, since SetQuality passes
		// the index straight to SetQualityLevel. For example, "high" looks up
		// "options_quality_high", which is level 3.
		qualityDropdown.AddOptions(qualityPresetOptions.Select(x => LocalisationSystem.GetLocalisedValue("options_quality_" + x)).ToList());

		refreshRateDropdown.ClearOptions();
		refreshRateDropdown.AddOptions(
			refreshRates.Select(x => LocalisationSystem.GetLocalisedValue("options_refresh_rate_" + x)).ToList());

		antiAliasDropdown.ClearOptions();
		antiAliasDropdown.AddOptions(antiAliasingOptions.Select(x => LocalisationSystem.GetLocalisedValue("options_anti_alias_" + x)).ToList());

		renderResolutionDropdown.ClearOptions();
		// Distinct drops repeated localised labels. If two translations are the same, the list
		// gets shorter and the later indices no longer line up with masterTextureLimit.
		renderResolutionDropdown.AddOptions(renderResolutionOptions.Select(x => LocalisationSystem.GetLocalisedValue("options_render_resolution_" + x)).Distinct().ToList());

		LoadSettings(resolution);
	}

private int LoadResolutionOptions()
	{
		resolutionDropdown.ClearOptions();
		var options = new List<string>();
		// 60 Hz modes come first, then each width and height that has no 60 Hz mode, once. Saved
		// resolution indices refer to this list, and they shift if the filter changes.
		var sixtyHzResolutions = Screen.resolutions.Where(resolution => resolution.refreshRate == 60).Distinct().ToList();
		// GroupBy followed by Last keeps one mode per size for sizes with no 60 Hz mode. For
		// example, 1280x720 at 50 and 75 Hz becomes a single entry, the later one in
		// Screen.resolutions.
		_resolutions = sixtyHzResolutions.Concat(Screen.resolutions
			.Where(resolution => !sixtyHzResolutions.Any(r => r.width == resolution.width && r.height == resolution.height))
			.GroupBy(resolution => new { resolution.width, resolution.height })
			.Select(group => group.Last())).ToArray();
		// This stays 0 if no entry matches the current screen size. If several entries match, the
		// last one wins.
		var currentResolutionIndex = 0;
		for (var i = 0; i < _resolutions.Length; i++)
		{
			var option = _resolutions[i].width + " x " + _resolutions[i].height;
			options.Add(option);

			if (_resolutions[i].width == Screen.currentResolution.width &&
				_resolutions[i].height == Screen.currentResolution.height)
			{
				currentResolutionIndex = i;
			}
		}

		resolutionDropdown.AddOptions(options);
		resolutionDropdown.RefreshShownValue();
		return currentResolutionIndex;
	}

private void SetRefreshRate(int value)
	{
		QualitySettings.vSyncCount = MonoSingleton<GameOptionsManager>.Instance.EnableVsync ? 1 : 0;
		// The index maps directly into refreshRates, so index 2 sets a 60 fps target. While vsync
		// is on, Unity ignores targetFrameRate.
		Application.targetFrameRate = refreshRates[value];
	}

public void SetFullscreen(bool isFullscreen)
	{
		Screen.fullScreen = isFullscreen;
	}

private void SetTextureQuality(int textureIndex)
	{
		// Indices 0 to 3 line up with "full", "1/2", "1/4" and "1/8". Each step drops one mip
		// level, which halves texture resolution.
		QualitySettings.masterTextureLimit = textureIndex;
	}

private void SetAntiAliasing(int aaIndex)
	{
		// Index 0 gives 0, which turns anti-aliasing off. Indices 1, 2 and 3 give 2, 4 and 8
		// samples, matching the labels.
		QualitySettings.antiAliasing = aaIndex <= 0 ? 0 : 1 << aaIndex;
	}

private void SetResolution(int resolutionIndex)
	{
		var resolution = _resolutions[resolutionIndex];
		// The current fullscreen state is kept, so changing resolution does not switch between
		// windowed and fullscreen mode.
		Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
	}

private void SetParticlesEnabled(bool value)
	{
		MonoSingleton<GameOptionsManager>.Instance.EnableParticles = value;
	}

private void SetAnimationsEnabled(bool value)
	{
		MonoSingleton<GameOptionsManager>.Instance.EnableAnimations = value;
	}

private void SetWeatherEffectsEnabled(bool value)
	{
		MonoSingleton<GameOptionsManager>.Instance.EnableWeatherEffects = value;
		// ReferenceEquals skips Unity's overloaded null check. It only tests whether a reference
		// exists.
		if (!ReferenceEquals(MonoSingleton<EventManager>.Instance, null))
		{
			MonoSingleton<EventManager>.Instance.CallWeatherEffectsChanged(value);
		}
	}

private void SetVsyncEnabled(bool newValue)
	{
		MonoSingleton<GameOptionsManager>.Instance.EnableVsync = newValue;
	}

/// <summary>
/// Passing qualityOnly as true applies just the Unity level. The loader uses this so the saved
/// render resolution and anti-aliasing are not replaced by the preset's values.
/// </summary>
private void SetQuality(int qualityIndex, bool qualityOnly = false)
	{
		QualitySettings.SetQualityLevel(qualityIndex);
		if (qualityOnly)
		{
			return;
		}
		// Each preset drives the two dependent dropdowns. For example, "very_low" (0) gives 1/8
		// render resolution with no anti-aliasing, and "ultra" (5) gives full resolution with 8x.
		// Indices outside 0 to 5 leave both dropdowns unchanged.
		switch (qualityIndex)
		{
			case 0:
				renderResolutionDropdown.value = 3;
				antiAliasDropdown.value = 0;
				break;
			case 1:
				renderResolutionDropdown.value = 2;
				antiAliasDropdown.value = 0;
				break;
			case 2:
				renderResolutionDropdown.value = 1;
				antiAliasDropdown.value = 0;
				break;
			case 3:
				renderResolutionDropdown.value = 0;
				antiAliasDropdown.value = 1;
				break;
			case 4:
				renderResolutionDropdown.value = 0;
				antiAliasDropdown.value = 2;
				break;
			case 5:
				renderResolutionDropdown.value = 0;
				antiAliasDropdown.value = 3;
				break;
		}

		// Unity quality levels carry their own vSync Count, so the user's vsync choice is applied
		// again after the level switch.
		QualitySettings.vSyncCount = MonoSingleton<GameOptionsManager>.Instance.EnableVsync ? 1 : 0;
	}

private void LoadSettings(int currentResolutionIndex)
	{
		// The default of 5 is the "ultra" preset.
		var qualityPreset = PlayerPrefsHelpers.LoadInt("QualitySettingPreference", 5);
		// Setting the value without notifying stops the preset handler from running, so it cannot
		// overwrite the other dropdowns before their saved values are loaded.
		qualityDropdown.SetValueWithoutNotify(qualityPreset);
		SetQuality(qualityPreset, qualityOnly: true);
		resolutionDropdown.value = PlayerPrefsHelpers.LoadInt("ResolutionPreference", currentResolutionIndex);
		renderResolutionDropdown.value = PlayerPrefsHelpers.LoadInt("TextureQualityPreference", 0);
		// The default of 1 is 2x anti-aliasing.
		antiAliasDropdown.value = PlayerPrefsHelpers.LoadInt("AntiAliasingPreference", 1);
		// This prefers the display's current refresh rate when it appears in the list, so 144 Hz
		// gives index 4. Otherwise it falls back to the last entry, 240.
		var refreshRateIndex = Array.IndexOf(refreshRates, Screen.currentResolution.refreshRate);
		refreshRateDropdown.value = PlayerPrefsHelpers.LoadInt("RefreshRatePreference", refreshRateIndex >= 0 ? refreshRateIndex : refreshRates.Length - 1);
		// The manager loads its stored flags here, so it must run before the toggles below read
		// them.
		MonoSingleton<GameOptionsManager>.Instance.LoadGameSettings();
		fullScreen.isOn = PlayerPrefsHelpers.LoadBool("FullscreenPreference", true);
		enableVsync.isOn = MonoSingleton<GameOptionsManager>.Instance.EnableVsync;
		enableParticles.isOn = MonoSingleton<GameOptionsManager>.Instance.EnableParticles;
		enableAnimations.isOn = MonoSingleton<GameOptionsManager>.Instance.EnableAnimations;
		enableWeatherEffects.isOn = MonoSingleton<GameOptionsManager>.Instance.EnableWeatherEffects;
	}
}
