/*
 * One entry in a faction's store. It holds a level gate, current and maximum stock, the daily
 * regeneration range, an optional price override and a score gain. DuplicateForMaterial copies
 * every field into a new entry whose Resource is the version for MaterialItemTypeId.
 */
using RensaTro.Items;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
[DataContract]
public class FactionStoreDefinition : StoreDefinition
{
    [DataMember] [field: SerializeField] [field: Range(-2, 2)] public int LevelRequirement { get; set; }
    [DataMember] [field: SerializeField] public int CurrentInStock { get; set; }
    [DataMember] [field: SerializeField] public int MaxInStock { get; set; }
    [DataMember] [field: SerializeField] public int MinRegenAmountPerDay { get; set; }
    [DataMember] [field: SerializeField] public int MaxRegenAmountPerDay { get; set; }
    [DataMember] [field: SerializeField] public bool OverridePrice { get; set; }
    [DataMember] [field: SerializeField] public float Price { get; set; }
    [DataMember] [field: SerializeField] public int FactionScoreIncrease { get; set; }

    /// <summary>
    /// Math.Round rounds halves to even. Min 1 and Max 2 give 1.5, which rounds to 2. Min 2 and Max
    /// 3 give 2.5, which also rounds to 2.
    /// </summary>
    public int AverageIncrease => (int) System.Math.Round((MinRegenAmountPerDay + MaxRegenAmountPerDay) / 2f);

    public FactionStoreDefinition DuplicateForMaterial()
    {
        return new FactionStoreDefinition
        {
            LevelRequirement = LevelRequirement,
            CurrentInStock = CurrentInStock,
            MaxInStock = MaxInStock,
            MinRegenAmountPerDay = MinRegenAmountPerDay,
            MaxRegenAmountPerDay = MaxRegenAmountPerDay,
            OverridePrice = OverridePrice,
            Price = Price,
            FactionScoreIncrease = FactionScoreIncrease,
            Category = Category,
            MaterialItemTypeId = MaterialItemTypeId,
            Resource = Resource.DuplicateForMaterial(MaterialItemTypeId)
        };
    }
}
