// Stand-in for UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T>: loads finish at once, so it holds the result.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject _result;

        internal AsyncOperationHandle(TObject result, System.Exception exception = null)
        {
            _result = result;
            OperationException = exception;
        }

        public System.Exception OperationException { get; }

        public TObject WaitForCompletion() => _result;
    }
}
