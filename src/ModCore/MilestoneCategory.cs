/*
 * Lists the four categories a milestone reports through IMilestoneDefinition.Category.
 */
namespace ModCore
{
    public enum MilestoneCategory
    {
        Creation,
        Expansion,
        Feat,
        Processing
    }
}
