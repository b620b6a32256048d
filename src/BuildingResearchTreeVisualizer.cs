
/// <summary>
/// Tree view over BuildingResearchDefinition items that uses the base drawing unchanged.
/// </summary>
public class BuildingResearchTreeVisualizer : BaseTreeView<BuildingResearchDefinition>
{
    
}
