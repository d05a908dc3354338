// Stand-in for System.Windows.Threading: the phone's one UI thread, its timers and its clock.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using WindowsPhone;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private static Dispatcher main;
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        private readonly Thread thread;
        private int outstanding;
        private bool running;

        private Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        // the process's UI thread, started at first use
        internal static Dispatcher Main
        {
            get
            {
                Handset.Start();
                lock (typeof(Dispatcher))
                {
                    return main ?? (main = new Dispatcher());
                }
            }
        }

        // the phone's clock: timers and animations move only when the person waits
        internal TimeSpan Now { get; private set; }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (queue)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(queue);
            }
            return new DispatcherOperation();
        }

        // runs the action on the UI thread and waits for it
        internal void Invoke(Action a)
        {
            if (CheckAccess())
            {
                a();
                return;
            }
            var done = new ManualResetEventSlim();
            BeginInvoke(() =>
            {
                try
                {
                    a();
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }

        internal void OperationStarted()
        {
            Interlocked.Increment(ref outstanding);
        }

        internal void OperationCompleted()
        {
            lock (queue)
            {
                outstanding--;
                Monitor.PulseAll(queue);
            }
        }

        // waits until nothing is queued and no async operation is outstanding; false when that took too long
        internal bool WaitIdle(TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            lock (queue)
            {
                while (queue.Count > 0 || running || Volatile.Read(ref outstanding) > 0)
                {
                    if (watch.Elapsed > timeout)
                    {
                        return false;
                    }
                    Monitor.Wait(queue, 50);
                }
            }
            return true;
        }

        // moves the clock on, firing each timer that falls due on the way
        internal void AdvanceTime(TimeSpan span, TimeSpan timeout)
        {
            TimeSpan end = Now + span;
            while (true)
            {
                DispatcherTimer next;
                lock (timers)
                {
                    next = timers.Where(t => t.Due <= end).OrderBy(t => t.Due).FirstOrDefault();
                }
                if (next == null)
                {
                    break;
                }
                Now = next.Due;
                Invoke(() => next.Fire());
                WaitIdle(timeout);
            }
            Now = end;
        }

        internal void AddTimer(DispatcherTimer timer)
        {
            lock (timers)
            {
                timers.Remove(timer);
                timers.Add(timer);
            }
        }

        internal void RemoveTimer(DispatcherTimer timer)
        {
            lock (timers)
            {
                timers.Remove(timer);
            }
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            while (true)
            {
                Action next;
                lock (queue)
                {
                    running = false;
                    Monitor.PulseAll(queue);
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(queue);
                    }
                    next = queue.Dequeue();
                    running = true;
                }
                try
                {
                    next();
                }
                catch (Exception exception)
                {
                    Exception cause = exception is System.Reflection.TargetInvocationException && exception.InnerException != null ? exception.InnerException : exception;
                    if (Application.Current == null || !Application.Current.RaiseUnhandledException(cause))
                    {
                        Handset.AppEnded("unhandled exception: " + cause);
                    }
                }
            }
        }
    }

    public class DispatcherOperation
    {
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            dispatcher.BeginInvoke(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            dispatcher.Invoke(() => d(state));
        }

        public override void OperationStarted()
        {
            dispatcher.OperationStarted();
        }

        public override void OperationCompleted()
        {
            dispatcher.OperationCompleted();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    public class DispatcherTimer
    {
        private readonly Dispatcher dispatcher = Dispatcher.Main;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        internal TimeSpan Due { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            // Due counts from the dispatcher's Now, which only AdvanceTime moves, so this timer
            // never ticks while real time alone passes, unlike Silverlight's timer. Calling Start
            // again restarts the interval from the current Now.
            Due = dispatcher.Now + Step();
            dispatcher.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            dispatcher.RemoveTimer(this);
        }

        internal void Fire()
        {
            if (!IsEnabled)
            {
                return;
            }
            Due = dispatcher.Now + Step();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        private TimeSpan Step()
        {
            return Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
        }
    }
}
