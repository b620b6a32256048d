/*
 * Editor-created asset holding one world event's settings.
 */
using System.Collections.Generic;
using RensaTro.Items;
using MyBox;
using UnityEngine;

[CreateAssetMenu(fileName = "WorldEvent", menuName = "RensaTro/Events/WorldEvent")]
[System.Serializable]
public class WorldEventDefinition : ScriptableObject, System.ICloneable
{
    public bool FlavourEvent;
    public string StartTranslationKey;
    public string EndTranslationKey;
    public int DurationInTicks;
    /// <summary>
    /// With inverse set, this and the next two fields appear in the inspector only when
    /// FlavourEvent is false.
    /// </summary>
    [ConditionalField(nameof(FlavourEvent), true)]
    public EventRarity Rarity;
    [ConditionalField(nameof(FlavourEvent), true)]
    public BuyHistoryType Type;
    [ConditionalField(nameof(FlavourEvent), true)]
    public float priceModifier = 0f;

    public List<ResourceDefinition> resources;

    public object Clone()
    {
        // A shallow copy: the clone shares the same resources list.
        return MemberwiseClone();
    }
}
