/*
 * Save payload for milestones: the TitleKeys of every achieved milestone.
 */
using System.Collections.Generic;

public class MilestoneSaveData {
    public List<string> completedMilestones;
}
