using System;
using System.Collections.Concurrent;
using System.Threading;
using log4net;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// A worker thread of its own that runs the posted actions one after another, in the order they
    /// were posted. An exception thrown by one action is logged and does not stop the worker.
    /// </summary>
    public class Handler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Handler));

        private readonly BlockingCollection<Action> mActions = new BlockingCollection<Action>();

        public Handler(string name)
        {
            Thread thread = new Thread(Run);
            thread.Name = name;
            thread.IsBackground = true;
            thread.Start();
        }

        public void postAction(Action action)
        {
            mActions.Add(action);
        }

        private void Run()
        {
            foreach (Action action in mActions.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    log.Error("action failed on " + Thread.CurrentThread.Name, e);
                }
            }
        }
    }
}
