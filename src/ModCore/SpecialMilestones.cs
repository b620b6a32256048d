namespace ModCore
{
    /// <summary>
    /// BUILDING_RESEARCH_MILESTONE is not 0, because milestones of other kinds hold 0 here and
    /// GetSpecialMilestone looks the milestone up by this value.
    /// </summary>
    public enum SpecialMilestones
    {
        HappinessFull,
        HarborPlaced,
        RequestFilledAll,
        Research1,
        Research5,
        Research10,
        MoveCamera,
        RotateCamera,
        BUILDING_RESEARCH_MILESTONE
    }
}
