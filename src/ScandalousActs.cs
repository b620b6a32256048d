/// <summary>
/// Four scandal kinds with default ordinals, starting at SlaveTrafficing.
/// </summary>
public enum ScandalousActs
{
    SlaveTrafficing,
    Drunkness,
    Laying,
    Sandals
}
