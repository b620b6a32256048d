/*
 * Asset data for one wiki page: its icon, its category, its title key, its ordered content blocks
 * and an index.
 */
using RensaTro.Items;
using UnityEngine;

[CreateAssetMenu(fileName = "WikiItem", menuName = "RensaTro/Wiki Item")]
public class WikiDefinition : ScriptableObject
{
    [SerializeField] public Sprite pageIcon;
    [SerializeField] public WikiCategory category;
    [SerializeField] public LocalisedString pageKey;
    [SerializeField] public WikiContent[] content;
    /// <summary>
    /// Primary sort key for General pages; Tips pages ignore it.
    /// </summary>
    [SerializeField] public int index;
}

/// <summary>
/// One block of page content: an image with text and an optional title.
/// </summary>
[System.Serializable]
public class WikiContent
{
    [Header("Required")]
    [SerializeField] public Sprite sprite;
    [SerializeField] public LocalisedString textKey;

    [Header("Optional")]
    [SerializeField] public LocalisedString titleKey;
}
