/*
 * Three marriage outcomes: success, then small or large failure.
 */
namespace Marriage
{
    public enum MarriageSuccess
    {
        Successful,
        SmallFailure,
        LargeFailure
    }
}
