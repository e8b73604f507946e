namespace PeldeLix.Tools.Unity {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using PeldeLix.Module.Invoke;
    using UnityEngine;

    /// <summary>
    /// Runs work on Unity's main thread from a hidden object made on first use and kept across
    /// scene loads.
    /// </summary>
    public class MainThreadExecutor : MonoBehaviour {
        private static MainThreadExecutor instance;
        private static readonly List<Action> updateActions = new List<Action> ();
        private static readonly List<Action> lateUpdateActions = new List<Action> ();

        private static MainThreadExecutor GetInstance () {
            if (instance == null) {
                GameObject go = new GameObject ("MainThreadExecutor");
                DontDestroyOnLoad (go);
                instance = go.AddComponent<MainThreadExecutor> ();
            }
            return instance;
        }

        /// <summary>
        /// Safe from any thread: the action runs in the executor's next Update.
        /// </summary>
        public static void executeInUpdate (Action action) {
            lock (updateActions) {
                updateActions.Add (action);
            }
            // Makes sure an executor exists to run the queue.
            GetInstance ();
        }

        public static void executeInLateUpdate (Action action) {
            lock (lateUpdateActions) {
                lateUpdateActions.Add (action);
            }
            GetInstance ();
        }

        public static void executeCoroutine (IEnumerator coroutine) {
            GetInstance ().StartCoroutine (coroutine);
        }

        public static void StartSequence (Sequence sequence, int numberOfRepeat, float initialDelay, float repeateRate) {
            sequence.RunOn (GetInstance (), initialDelay, repeateRate, numberOfRepeat);
        }

        private void Update () {
            Run (updateActions);
        }

        private void LateUpdate () {
            Run (lateUpdateActions);
        }

        /// <summary>
        /// Takes the queued actions out before running them, so an action may queue another for
        /// the next frame.
        /// </summary>
        private static void Run (List<Action> queue) {
            Action[] actions;
            lock (queue) {
                actions = queue.ToArray ();
                queue.Clear ();
            }
            foreach (Action action in actions) {
                action ();
            }
        }
    }
}
