// Stand-in for Unity.Profiling.ProfilerMarker: there is no profiler, so a marker only has its name.
namespace Unity.Profiling
{
    public struct ProfilerMarker
    {
        private readonly string _name;

        public ProfilerMarker(string name)
        {
            _name = name;
        }
    }
}
