/*
 * Holds one value and a list of subscribed actions, each of which can be tied to the lifetime of a
 * Unity object. Setting the value notifies every live subscriber with it, and entries whose target
 * was destroyed are removed during that pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.Notification
{
    public class ActionDef<T>
    {
        internal ActionDef(Action<T> action)
        {
            Action = action;
        }

        internal Action<T> Action { get; private set; }
        internal UnityEngine.Object Target { get; private set; }

        private bool TargetSet = false;

        internal bool IsAlive()
        {
            if (TargetSet)
            {
                // Unity's Object equality reports destroyed objects as null, so this also catches
                // a destroyed target.
                if (Target == null)
                    return false;
            }

            return true;
        }

        public void TakeUntilDestroy(UnityEngine.Object target)
        {
            TargetSet = true;
            Target = target;
        }
    }

    public class ReactiveProperty<T>
    {
        /// <summary>
        /// Created lazily in Contains, which Subscribe always calls first.
        /// </summary>
        private List<ActionDef<T>> actions;
        private T _value;

        public ReactiveProperty()
        {
        }

        public ActionDef<T> Subscribe(Action<T> action)
        {
            // An action equal to one already subscribed (same method and target) returns the
            // existing ActionDef instead of adding a duplicate.
            ActionDef<T> res = Contains(action);
            if (res == null)
            {
                res = new ActionDef<T>(action);
                actions.Add(res);
            }
            return res;
        }

        /// <summary>
        /// Notifies even when the new value equals the old one.
        /// </summary>
        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            NotifyAll();
        }

        private ActionDef<T> Contains(Action<T> action)
        {
            if (actions == null)
            {
                actions = new List<ActionDef<T>>();
            }
            foreach (ActionDef<T> actionDef in actions)
            {
                if (actionDef.Action.Equals(action))
                {
                    return actionDef;
                }
            }
            return null;
        }

        internal void NotifyAll()
        {
            if (actions == null || actions.Count == 0) return;
            // Walking backwards lets Remove drop dead entries without skipping others; live
            // subscribers are called in reverse order of subscription.
            for (int i = actions.Count - 1; i >= 0; i--)
            {
                if (!actions[i].IsAlive())
                {
                    actions.Remove(actions[i]);
                }
                else
                {
                    actions[i].Action(_value);
                }
            }
        }
    }
}
