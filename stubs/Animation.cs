// Stand-in for UnityEngine's legacy Animation (clips, states, events, transform curves) and the
// Animator's parameters. Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationCurve
    {
        float[] times, values;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { times = new[] { timeStart, timeEnd }, values = new[] { valueStart, valueEnd } };
        }

        public float Evaluate(float time)
        {
            int i = 1;
            while (i < times.Length - 1 && time > times[i]) i++;
            return Mathf.Lerp(values[i - 1], values[i], (time - times[i - 1]) / (times[i] - times[i - 1]));
        }
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        internal readonly List<(string property, AnimationCurve curve)> curves = new List<(string, AnimationCurve)>();
        /// <summary>
        /// Here length is a settable field that defaults to 1. In Unity, AnimationClip.length is
        /// read-only and comes from the clip's curves.
        /// </summary>
        public float length = 1;

        public AnimationEvent[] events { get { return eventList.ToArray(); } }

        public void AddEvent(AnimationEvent evt) { eventList.Add(evt); }

        /// <summary>Only the clip's own Transform: localScale.x/y/z and localPosition.x/y/z.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { curves.Add((propertyName, curve)); }
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time, speed = 1;
        internal bool playing, fresh;

        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            states.Add(new AnimationState { clip = clip, name = newName });
        }

        internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
        {
            var animation = (Animation)copy;
            foreach (var state in states) animation.AddClip(state.clip, state.name);
            animation.clip = clip;
            animation.playAutomatically = playAutomatically;
        }

        internal void PlayAutomatically()
        {
            if (playAutomatically && clip != null) Play(clip.name);
        }

        /// <summary>Stops the other states and plays this one from its state's time at its speed.</summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
            {
                Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var other in states.Where(s => s != state)) Rest(other);
            if (!state.playing) state.playing = state.fresh = true;
            return true;
        }

        public void Stop()
        {
            foreach (var state in states) Rest(state);
        }

        static void Rest(AnimationState state)
        {
            state.playing = false;
            state.time = 0;
        }

        /// <summary>Moves each playing state on, samples its curves and sends the events it reaches.</summary>
        internal void Step(float deltaTime)
        {
            foreach (var state in states.Where(s => s.playing).ToList())
            {
                float from = state.time, length = state.clip.length;
                bool forward = state.speed >= 0, fresh = state.fresh;
                state.time += deltaTime * state.speed;
                bool end = forward ? state.time >= length : state.time <= 0;
                if (end) state.time = forward ? length : 0;
                state.fresh = false;
                float to = state.time;
                foreach (var (property, curve) in state.clip.curves) Apply(property, curve.Evaluate(to));
                var reached = state.clip.events.Where(e => forward
                        ? (e.time > from || fresh && e.time == from) && e.time <= to
                        : (e.time < from || fresh && e.time == from) && e.time >= to)
                    .OrderBy(e => forward ? e.time : -e.time);
                foreach (var evt in reached)
                {
                    foreach (var mb in gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Send(mb, evt.functionName);
                    if (!state.playing || !gameObject.activeInHierarchy) break;
                }
                if (end && state.playing) Rest(state);
            }
        }

        void Apply(string property, float value)
        {
            var t = transform;
            Vector3 v = property.StartsWith("localScale") ? t.localScale : t.localPosition;
            if (property.EndsWith("x")) v.x = value;
            else if (property.EndsWith("y")) v.y = value;
            else v.z = value;
            if (property.StartsWith("localScale")) t.localScale = v;
            else t.localPosition = v;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public float speed = 1;

        /// <summary>
        /// Any name can be set here, and a name never set reads 0. Unity's Animator knows only the
        /// parameters defined in its controller.
        /// </summary>
        public void SetInteger(string name, int value) { integers[name] = value; }
        public int GetInteger(string name) { int value; integers.TryGetValue(name, out value); return value; }
    }
}
