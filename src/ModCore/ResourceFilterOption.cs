/*
 * Lists what a resource milestone can filter on; Resources is the only option.
 */
namespace ModCore
{
    public enum ResourceFilterOption
    {
        Resources
    }
}
