// Stand-in for Unity's UnityEvent and UnityAction (headless: runtime listeners only).
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only runtime listeners are kept; unlike Unity, no persistent listeners set in the
        /// inspector are ever invoked.
        /// </summary>
        [NonSerialized] UnityAction listeners;

        public void AddListener(UnityAction call) { listeners += call; }
        public void Invoke() { listeners?.Invoke(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [NonSerialized] UnityAction<T0> listeners;

        public void AddListener(UnityAction<T0> call) { listeners += call; }
        public void Invoke(T0 arg0) { listeners?.Invoke(arg0); }
    }
}
