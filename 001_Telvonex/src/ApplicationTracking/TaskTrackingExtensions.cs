using System.Threading.Tasks;

namespace Telvonex.ApplicationTracking
{
    internal static class TaskTrackingExtensions
    {
        /// <summary>
        /// Observes the task without waiting for it; a fault is tracked as an exception of the named operation.
        /// </summary>
        public static void Track(this Task task, ITracker tracker, string operationName)
        {
            task.ContinueWith(t => tracker.TrackException(t.Exception.Flatten().InnerException, operationName), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
