/*
 * Pairs a UI toggle with the optional crafting resource it controls.
 */
using System;
using RensaTro.Items;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CraftingOptionalToggle
{
	public Toggle toggle;
	public ResourceDefinition resource;
}
