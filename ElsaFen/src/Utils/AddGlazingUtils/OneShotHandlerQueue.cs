/*
 * Add enqueues a callback, and each Handle call removes the oldest one and runs it with the given
 * status list, so each callback runs at most once. The concurrent queue lets Add and Handle be
 * called from different threads.
 */
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using ARDB = Autodesk.Revit.DB;

namespace ElsaFen.Utils.AddGlazingUtils
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    using Common_Revit.Objects;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    public class OneShotHandlerQueue<TEventArgs>
                                                         where TEventArgs : List<UpdateRevitStatusObject>
    {
        private readonly ConcurrentQueue<Action<TEventArgs>> _queue;

        public OneShotHandlerQueue() { _queue = new ConcurrentQueue<Action<TEventArgs>>(); }

        public void Handle(TEventArgs e)
        {
            // An empty queue makes Handle do nothing, and a null callback that was added is
            // removed without running.
            if (_queue.TryDequeue(out Action<TEventArgs> t)) t?.Invoke(e);
        }

        public void Add(Action<TEventArgs> handler)
        {
            _queue.Enqueue(handler);
        }
    }
}
