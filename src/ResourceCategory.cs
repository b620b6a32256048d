/*
 * Holds the data for one category tab: its highlight border, its button and the item type pairs
 * whose recipes it lists. In ResourceCategoryType, both ids default to None.
 */
using System;
using System.Collections.Generic;
using RensaTro.Enums;
using UnityEngine;
using UnityEngine.UI;

public class ResourceCategory : MonoBehaviour
{
    public Image border;
    public Button selectButton;
    public List<ResourceCategoryType> resources;
}

[Serializable]
public class ResourceCategoryType
{
    [field: SerializeField] public long ItemTypeId { get; set; } = (long)ItemType.None;
    [field: SerializeField] public long SpecificItemTypeId { get; set; } = (long)SpecificItemType.None;
}
