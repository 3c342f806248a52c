/*
 * Shared helpers: a component that sizes the main camera to a sprite's width, event dispatchers
 * for zero, one or two arguments that tolerate changes to their callback list while invoking, and
 * static invoke helpers that check for null. Each dispatcher keeps callbacks newest-first and
 * walks the list backwards, so callbacks run in registration order. It drops callbacks that are
 * static or whose target is a destroyed Unity object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public class CameraSizeAdjustment : MonoBehaviour
    {
        public SpriteRenderer sprite;

        private void Start()
        {
            // Orthographic size is half the visible height, and sprite width × screen height /
            // screen width makes the visible width equal the sprite's width. For example, an
            // 8-unit sprite on a 1080×1920 screen gives 7.11, which is a view 14.22 units tall and
            // 8 units wide.
            var orthographicSize = sprite.bounds.size.x * Screen.height / Screen.width * 0.5f;
            Camera.main.orthographicSize = orthographicSize;
        }
    }

    /// <summary>
    /// As a mutable struct it must be called through one stored field; a copy taken before the
    /// first registration never sees the lists created after it.
    /// </summary>
    public struct SafeEventDispatcher
    {
        #region Definitions
        public delegate void Action();
        #endregion

        #region Fields
        private List<Action> events;
        private List<Action> removingEvents;
        #endregion

        public bool IsEmpty => events == null || events.Count == 0;
        public int Count => events.Count;

        #region Methods
        public SafeEventDispatcher RegisterCallback(Action executor)
        {
            if (executor != null)
            {
                if (events == null) events = new List<Action>();
                if (removingEvents == null) removingEvents = new List<Action>();
                // Duplicates by delegate equality (same target and method) are ignored, and
                // registering again also cancels a pending removal.
                if (!events.Contains(executor)) events.Insert(0, executor);
                if (removingEvents.Contains(executor)) removingEvents.Remove(executor);
            }

            return this;
        }

        public void UnregisterCallback(Action executor)
        {
            if (executor != null &&
                events != null)
            {
                // Removal is always deferred: the callback stays in the list and can still run
                // until the next Invoke clears the pending list before it calls anyone.
                removingEvents.Add(executor);
            }
        }

        public void Invoke()
        {
            if (events != null)
            {
                RemoveListeners();
                for (int i = events.Count - 1; i >= 0; i--)
                {
                    // A null Target means a static method, so static callbacks are removed instead
                    // of called; destroyed Unity objects report Equals(null) as true and are
                    // removed as well.
                    if (events[i] != null &&
                        events[i].Target != null && !events[i].Target.Equals(null))
                    {
                        // Example: with three callbacks and i = 2, a callback that registers one
                        // raises Count from 3 to 4, so i becomes 3, and the decrement lands on
                        // index 2, the callback that was at index 1.
                        var count = events.Count;
                        events[i]();
                        // A callback registered meanwhile went to the front and moved this one up.
                        i += events.Count - count;
                    }
                    else
                    {
                        events.RemoveAt(i);
                    }
                }
            }
        }

        private void RemoveListeners()
        {
            for (int i = removingEvents.Count - 1; i >= 0; i--)
            {
                events.Remove(removingEvents[i]);
            }
            removingEvents.Clear();
        }

        public void Clear()
        {
            if (events != null) events.Clear();
        }
        #endregion
    }

    /// <summary>
    /// Unlike the version without arguments, removal here is immediate unless isInvoking is set; in
    /// that case it is queued and applied after the current Invoke.
    /// </summary>
    public struct SafeEventDispatcher<T>
    {
        #region Definitions
        public delegate void Action(T obj);
        #endregion

        #region Fields
        private List<Action> events;
        private List<Action> removingEvents;
        #endregion

        public bool IsEmpty => events == null || events.Count == 0;
        /// <summary>
        /// True only while Invoke walks the list; because it is public and settable, callers can
        /// also force removals to be queued.
        /// </summary>
        public bool isInvoking { get; set; }

        #region Methods
        public SafeEventDispatcher<T> RegisterCallback(Action executor)
        {
            if (executor != null)
            {
                if (events == null) events = new List<Action>();
                if (removingEvents == null) removingEvents = new List<Action>();
                // Unlike the version without arguments, registering does not cancel a removal
                // queued during an invoke, so that callback is still removed after the loop.
                if (!events.Contains(executor)) events.Insert(0, executor);
            }

            return this;
        }

        public void UnregisterCallback(Action executor)
        {
            if (isInvoking)
            {
                if (executor != null &&
                    events != null)
                {
                    removingEvents.Add(executor);
                }
            }
            else
            {
                if (executor != null &&
                    events != null)
                {
                    for (int i = events.Count - 1; i >= 0; i--)
                    {
                        if (events[i] == executor)
                            events.RemoveAt(i);
                    }
                }
            }
        }

        public void Invoke(T argument)
        {
            if (events != null)
            {
                isInvoking = true;
                for (int i = events.Count - 1; i >= 0; i--)
                    if (events[i] != null &&
                        events[i].Target != null && !events[i].Target.Equals(null))
                    {
                        var count = events.Count;
                        events[i](argument);
                        // A callback registered meanwhile went to the front and moved this one up.
                        i += events.Count - count;
                    }
                    else
                        events.RemoveAt(i);
                isInvoking = false;
                // Queued removals apply only after every callback has run, so a callback
                // unregistered mid-loop that has not been reached yet is still called.
                RemoveListeners();
            }
        }

        private void RemoveListeners()
        {
            for (int i = removingEvents.Count - 1; i >= 0; i--)
            {
                events.Remove(removingEvents[i]);
            }
            removingEvents.Clear();
        }

        public void Clear()
        {
            if (events != null) events.Clear();
        }
        #endregion
    }

    public struct SafeEventDispatcher<T, T2>
    {
        #region Definitions
        public delegate void Action(T obj, T2 obj2);
        #endregion

        #region Fields
        private List<Action> events;
        private List<Action> removingEvents;
        #endregion

        public bool IsEmpty => events == null || events.Count == 0;
        public bool isInvoking { get; set; }

        #region Methods
        public SafeEventDispatcher<T, T2> RegisterCallback(Action executor)
        {
            if (executor != null)
            {
                if (events == null) events = new List<Action>();
                if (removingEvents == null) removingEvents = new List<Action>();
                if (!events.Contains(executor)) events.Insert(0, executor);
            }

            return this;
        }

        public void UnregisterCallback(Action executor)
        {
            // An executor that is already queued is ignored, so a pending removal is listed once;
            // an empty or never-used dispatcher ignores every call.
            if (executor != null &&
                events != null &&
                events.Count > 0 &&
                removingEvents != null &&
                !removingEvents.Contains(executor))
            {
                if (isInvoking)
                {
                    removingEvents.Add(executor);
                }
                else
                {
                    for (int i = events.Count - 1; i >= 0; i--)
                        if (events[i] == executor)
                            events.RemoveAt(i);
                }
            }
        }

        public void Invoke(T argument, T2 argument2)
        {
            if (events != null)
            {
                isInvoking = true;
                for (int i = events.Count - 1; i >= 0; i--)
                {
                    if (events[i] != null &&
                        events[i].Target != null && !events[i].Target.Equals(null))
                    {
                        var count = events.Count;
                        events[i](argument, argument2);
                        // A callback registered meanwhile went to the front and moved this one up.
                        i += events.Count - count;
                    }
                    else
                        events.RemoveAt(i);
                }
                RemoveListeners();
                // Reset after the removals are applied, unlike the one-argument version; in both
                // versions queued removals take effect after the loop.
                isInvoking = false;
            }
        }

        private void RemoveListeners()
        {
            for (int i = removingEvents.Count - 1; i >= 0; i--)
            {
                events.Remove(removingEvents[i]);
            }
            removingEvents.Clear();
        }

        public void Clear()
        {
            if (events != null) events.Clear();
        }
        #endregion
    }

    public struct SafeInvoke
    {
        #region Methods
        /// <summary>
        /// obj must be null or a List&lt;string&gt;, or the cast throws InvalidCastException; a
        /// null callback is skipped.
        /// </summary>
        public static void Invoke(SafeEventDispatcher<List<string>>.Action callback, object obj = null)
        {
            if (callback != null) callback((List<string>)obj);
        }

        /// <summary>
        /// Takes System.Action, not the dispatcher's own delegate type.
        /// </summary>
        public static void Invoke(Action callback)
        {
            if (callback != null) callback();
        }
        #endregion
    }
}
