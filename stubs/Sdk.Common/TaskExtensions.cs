// Stand-in for the maker's ObsaDex.CloudServices.Sdk.Common library (not served): the task
// continuation helpers that the cloud-services client calls.
using System;
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Sdk.Common
{
    /// <summary>
    /// Continuations that hand an antecedent's fault or cancellation on to the returned task
    /// unchanged, instead of running the continuation on a failed task.
    /// </summary>
    public static class TaskExtensions
    {
        public static Task<TResult> ContinueAndPropagateExceptions<T, TResult>(this Task<T> task, Func<T, TResult> continuation)
        {
            return task.ContinueAndPropagateExceptions(continuation, null);
        }

        public static Task<TResult> ContinueAndPropagateExceptions<T, TResult>(this Task<T> task, Func<T, TResult> onSuccess, Action<Task<T>, TaskCompletionSource<TResult>> onFault)
        {
            var tcs = new TaskCompletionSource<TResult>();
            task.ContinueWith(t => Complete(t, tcs, () => onSuccess(t.Result), onFault == null ? (Action)null : () => onFault(t, tcs)),
                              TaskContinuationOptions.ExecuteSynchronously);
            return tcs.Task;
        }

        public static Task<TResult> ContinueAndPropagateExceptions<TResult>(this Task task, Func<TResult> onSuccess, Action<Task, TaskCompletionSource<TResult>> onFault)
        {
            var tcs = new TaskCompletionSource<TResult>();
            task.ContinueWith(t => Complete(t, tcs, onSuccess, onFault == null ? (Action)null : () => onFault(t, tcs)),
                              TaskContinuationOptions.ExecuteSynchronously);
            return tcs.Task;
        }

        private static void Complete<TResult>(Task antecedent, TaskCompletionSource<TResult> tcs, Func<TResult> onSuccess, Action onFault)
        {
            if (antecedent.IsCanceled)
            {
                tcs.TrySetCanceled();
                return;
            }

            if (antecedent.IsFaulted)
            {
                try
                {
                    onFault?.Invoke();
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
                // The fault action may have set its own result; otherwise the antecedent's own
                // exceptions are handed on, unwrapped.
                tcs.TrySetException(antecedent.Exception.InnerExceptions);
                return;
            }

            try
            {
                tcs.TrySetResult(onSuccess());
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        }
    }
}
