/// <summary>
/// Five request outcomes, from two critical successes down to critical failure.
/// </summary>
public enum RequestResult
{
    CriticalSuccessBuildingBlueprint,
    CriticalSuccessMoney,
    Success,
    Failure,
    CriticalFailure
}
