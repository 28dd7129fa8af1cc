using System.Collections.Concurrent;

namespace AqmAppsCommon.Droid
{
    /// <summary>
    /// ConcurrentQueue.Clear of the Android runtime, which netstandard2.0 lacks.
    /// </summary>
    internal static class ConcurrentQueueExtensions
    {
        public static void Clear<T>(this ConcurrentQueue<T> queue)
        {
            T item;
            while (queue.TryDequeue(out item))
            {
            }
        }
    }
}
