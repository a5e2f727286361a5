/*
 * Runs test bodies one after another on a single background STA thread that drains a blocking
 * queue, so every form the tests create lives on that one thread. Run queues a wrapper, then
 * blocks the calling test for up to 60 seconds until the wrapper signals. It then rethrows any
 * exception from the action on the caller, keeping the original stack trace.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

namespace UploadData.Tests
{
    // Mono 的 Windows Forms 把异步回调都送到第一个界面线程：所有窗体都在这一个线程上运行
    static class UiThread
    {
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static UiThread()
        {
            Thread ui = new Thread(() =>
            {
                foreach (Action action in Work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true };
            // This is set before Start, because a thread's apartment state cannot change once it
            // is running.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Work.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "界面线程没有做完");
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }
}
