/*
 * Outcome of a material research attempt: a general failure or one of three specific failure
 * kinds, each tagged with a Description attribute string.
 */
using System.ComponentModel;

namespace DefaultNamespace
{
    public enum MaterialResearchResult
    {
        
        [Description("lbl_research_material_result_failure")]
        Failure,
        [Description("lbl_research_material_result_failure_amount_first")]
        FailureAmountFirst,
        [Description("lbl_research_material_result_failure_amount_second")]
        FailureAmountSecond,
        [Description("lbl_research_material_result_failure_chance")]
        FailureChance,
    }
}
