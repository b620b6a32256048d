/*
 * Switchable decor building with a second list of entries alongside the primary list it inherits.
 */
using System.Collections.Generic;
using RensaTro;
using RensaTro.Buildings;
using UnityEngine;

public class SwitchableMultiDecorBuilding : SwitchableDecorBuilding
{
	[SerializeField]
	public List<SwitchableEntry> SecondarySwitchableContent = new List<SwitchableEntry>();

	private new void Start()
	{
	}

	private new void Update()
	{
	}
}
