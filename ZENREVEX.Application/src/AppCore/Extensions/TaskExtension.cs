/*
 * Waits a limited time for a task to end, then disposes it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class TaskExtension
    {
        private const int MAX_KILLING_DELAY = 2000; // 2 seconds
        private const int KILLING_DELAY = 200; //0.2 seconds

        /// <summary>
        /// The task is never cancelled, only waited on, in 200 ms slices.
        /// </summary>
        [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
        public static void Kill(this Task task)
        {
            if (task == null)
            {
                return;
            }

            // delay reaches 2200 after the eleventh wait; the method then returns without
            // disposing the task that is still running.
            int delay = 0;
            while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
            {
                try
                {
                    task.Wait(KILLING_DELAY);
                }
                catch (AggregateException)
                {
                    // The task was cancelled or faulted while waited on; the loop sees it has ended.
                }
                delay += KILLING_DELAY;
                if (delay > MAX_KILLING_DELAY)
                {
                    return;
                }
            }

            // This is reached only once the task has ended, which is when Dispose is allowed.
            task.Dispose();
        }
    }
}
