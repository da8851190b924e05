/*
 * Subscribes handlers to events that are found by name through reflection, and records each
 * subscription in a shared list guarded by a lock. UnRegisterAllEvents later detaches every
 * recorded handler whose target object or event source is the given object. Sources are held
 * weakly, so the list does not keep a publisher alive. Entries whose source has been collected are
 * dropped on the next cleanup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Velneto.RISr2.Lib.util
{
    /// <summary>
    /// Hooks events by name and remembers each hook, so that a subscriber can drop all of its own at once.
    /// </summary>
    public static class EventHelper
    {
        private class Registration
        {
            public WeakReference Source;
            public EventInfo Event;
            public Delegate Handler;
        }

        private static readonly List<Registration> mRegistrations = new List<Registration>();

        public static void RegisterEvent(object source, string eventName, Delegate handler)
        {
            // GetEvent finds public events only, so a non-public event name gives the
            // ArgumentException below.
            EventInfo eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(source.GetType().Name + " has no event " + eventName, "eventName");
            }
            // AddEventHandler throws if the handler's delegate type does not match the event, and
            // then nothing is recorded.
            eventInfo.AddEventHandler(source, handler);
            lock (mRegistrations)
            {
                mRegistrations.Add(new Registration { Source = new WeakReference(source), Event = eventInfo, Handler = handler });
            }
        }

        public static void UnRegisterAllEvents(object subscriber)
        {
            lock (mRegistrations)
            {
                mRegistrations.RemoveAll(r =>
                {
                    object source = r.Source.Target;
                    if (source == null)
                    {
                        // The source is gone, so there is nothing to detach and the entry is only
                        // removed.
                        return true;
                    }
                    // This matches both the handlers an object owns and the handlers attached to
                    // the object's own events.
                    if (ReferenceEquals(r.Handler.Target, subscriber) || ReferenceEquals(source, subscriber))
                    {
                        r.Event.RemoveEventHandler(source, r.Handler);
                        return true;
                    }
                    return false;
                });
            }
        }
    }
}
