// Stand-in for Unity's Animator (headless): the host gives it clips; a clip's events run by name at its end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        class Clip
        {
            public string trigger;
            public float length;
            public string[] events;
        }

        [SerializeField] List<Clip> m_Clips = new List<Clip>();
        Clip playing;
        float elapsed;

        // Host hook: the clip a trigger plays (null: the default clip, played when the animator is enabled); at the
        // clip's end each event is called by method name on the animator's object, as SendMessage does.
        public void AddClip(string trigger, float length, params string[] events)
        {
            m_Clips.RemoveAll(c => c.trigger == trigger);
            var clip = new Clip { trigger = trigger, length = length, events = events };
            m_Clips.Add(clip);
            if (trigger == null && isActiveAndEnabled && playing == null) Play(clip);
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id)
        {
            var clip = m_Clips.Find(c => c.trigger != null && StringToHash(c.trigger) == id);
            if (clip != null) Play(clip);
        }

        void Play(Clip clip)
        {
            playing = clip;
            elapsed = 0f;
        }

        void OnEnable()
        {
            playing = null;
            var clip = m_Clips.Find(c => c.trigger == null);
            if (clip != null) Play(clip);
        }

        void OnDisable() { playing = null; }

        void Update()
        {
            if (playing == null) return;
            elapsed += Time.deltaTime;
            if (elapsed < playing.length) return;
            var events = playing.events;
            playing = null;
            foreach (var e in events) gameObject.SendMessage(e);
        }
    }
}
