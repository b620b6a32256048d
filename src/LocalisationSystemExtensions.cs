/*
 * Translates a string key only when the English table has it. Otherwise it returns the fallback,
 * or the key when no fallback is given.
 */
using JetBrains.Annotations;

public static class LocalisationSystemExtensions
{
	public static string Translate(this string key, [CanBeNull] string fallback = null)
	{
		return LocalisationSystem.HasKey(key)
			? LocalisationSystem.GetLocalisedValue(key)
			: fallback ?? key;
	}
}
