// Stand-in for the Unity engine's legacy animation as a clock: clips have lengths, states advance
// with time, and clip events are sent as messages at their time. Nothing is posed or drawn.
// Own code, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public class AnimationState
    {
        internal Animation owner;
        public AnimationClip clip;
        public string name;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public float weight;
        public int layer;
        public WrapMode wrapMode;
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }

        internal WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip != null ? clip.wrapMode : WrapMode.Default; } }

        internal void Advance(float dt)
        {
            if (!enabled) return;
            float before = time;
            time += dt * speed;
            // Unity picks the event argument by the receiver's parameter type; here the string is
            // sent if set, else a nonzero int, else the float.
            if (clip != null)
                foreach (AnimationEvent e in clip.events.ToArray())
                    if ((e.time > before && e.time <= time) || (before == 0f && e.time == 0f && time > 0f))
                        owner.gameObject.SendMessage(e.functionName, e.stringParameter ?? (e.intParameter != 0 ? e.intParameter : (object)e.floatParameter), SendMessageOptions.DontRequireReceiver);
            if (time < length || length <= 0f) return;
            switch (Wrap)
            {
                case WrapMode.Loop:
                // PingPong wraps like Loop here, running forward again instead of backward as in
                // Unity.
                case WrapMode.PingPong:
                    time = Mathf.Repeat(time, length);
                    break;
                case WrapMode.ClampForever:
                    time = length;
                    break;
                default:
                    time = 0f;
                    enabled = false;
                    weight = 0f;
                    break;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public List<AnimationClip> clips = new List<AnimationClip>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        bool autoStarted;

        AnimationState State(string name)
        {
            AnimationState s;
            if (states.TryGetValue(name, out s)) return s;
            AnimationClip c = clips.Find(x => x != null && x.name == name);
            if (c == null && clip != null && clip.name == name) c = clip;
            if (c == null) return null;
            s = new AnimationState { owner = this, clip = c, name = name };
            states[name] = s;
            return s;
        }

        public AnimationState this[string name] { get { return State(name); } }
        public IEnumerator GetEnumerator()
        {
            foreach (AnimationClip c in clips) if (c != null) State(c.name);
            if (clip != null) State(clip.name);
            return new List<AnimationState>(states.Values).GetEnumerator();
        }

        public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
        public bool Play(string name, PlayMode mode)
        {
            AnimationState s = State(name);
            if (s == null) return false;
            foreach (AnimationState other in states.Values)
                if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) { other.enabled = false; other.time = 0f; }
            s.enabled = true;
            s.weight = 1f;
            return true;
        }
        /// <summary>
        /// No fade: the state starts at full weight at once, whereas Unity blends over fadeLength.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }
        public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }
        readonly Queue<string> queued = new Queue<string>();
        public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers); }
        public AnimationState PlayQueued(string name, QueueMode queue)
        {
            if (queue == QueueMode.PlayNow || !isPlaying) Play(name); else queued.Enqueue(name);
            return State(name);
        }
        public void Blend(string name, float targetWeight, float fadeLength)
        {
            AnimationState s = State(name);
            // The weight jumps to targetWeight with no fade, unlike Unity.
            if (s != null) { s.enabled = true; s.weight = targetWeight; }
        }
        public AnimationState CrossFadeQueued(string name, float fadeLength) { return PlayQueued(name); }
        public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue) { return PlayQueued(name, queue); }
        public void Stop() { queued.Clear(); foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) { s.enabled = false; s.time = 0f; } }

        internal void Advance(float dt)
        {
            if (!autoStarted) { autoStarted = true; if (playAutomatically && clip != null && !isPlaying) Play(); }
            foreach (AnimationState s in new List<AnimationState>(states.Values)) s.Advance(dt);
            if (!isPlaying && queued.Count > 0) Play(queued.Dequeue());
        }
    }
}
