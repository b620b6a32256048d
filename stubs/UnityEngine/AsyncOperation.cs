// Stand-in for UnityEngine.AsyncOperation (a background load): done once the frame loop has carried it out.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;

        public bool isDone => _done;

        public float progress => _done ? 1f : 0f;
    }
}
