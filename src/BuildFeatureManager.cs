/*
 * Keeps four inspector-editable build settings (debug permission, limited build, beta build and a
 * build date string) on one MonoSingleton component.
 */
using UnityEngine;

public class BuildFeatureManager : MonoSingleton<BuildFeatureManager>
{
    [field: SerializeField] 
    public bool DebugAllowed { get; set; } = false;

    [field: SerializeField] 
    public bool LimitedBuild { get; set; } = false;
    
    [field: SerializeField] 
    public bool BetaBuild { get; set; } = true;
    
    [field: SerializeField] 
    public string BuildDate { get; set; } = "2023.05.11";
}
