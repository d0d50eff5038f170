// Stand-in for the Unity engine (UnityEngine), not the real thing: legacy Animation with clips and
// clip events, advanced by EngineLoop.Step.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length { get; set; }

        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    // One clip's playback settings in one Animation
    public class AnimationState
    {
        internal AnimationClip clip;
        internal float time;

        public float speed { get; set; } = 1f;
        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationState current;
        bool firstAdvance;

        // The default clip
        public AnimationClip clip { get; set; }

        public bool isPlaying { get { return current != null; } }

        public AnimationState this[string name] { get { return State(name); } }

        public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { clip = clip }; }

        // Plays the default clip from the start
        public bool Play() { return clip != null && Begin(clip.name); }

        // Plays the named clip from the start
        public bool Play(string animation) { return Begin(animation); }

        public void Stop() { current = null; }

        AnimationState State(string name)
        {
            AnimationState s;
            if (!states.TryGetValue(name, out s) && clip != null && clip.name == name)
            {
                states[name] = s = new AnimationState { clip = clip };
            }
            return s;
        }

        bool Begin(string name)
        {
            AnimationState s = State(name);
            if (s == null)
            {
                Debug.Log("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            s.time = 0f;
            current = s;
            firstAdvance = true;
            return true;
        }

        // One frame: moves the time on and calls the methods of the events crossed; stops at the end of the clip
        internal void Advance(float dt)
        {
            AnimationState s = current;
            float prev = s.time, next = prev + dt * s.speed;
            bool end = next >= s.length, first = firstAdvance;
            s.time = end ? s.length : next;
            firstAdvance = false;
            if (end)
            {
                current = null;
            }
            List<string> calls = s.clip.events.OrderBy(e => e.time)
                .Where(e => (e.time > prev || first && e.time >= prev) && (end || e.time <= next))
                .Select(e => e.functionName).ToList();
            foreach (string f in calls)
            {
                foreach (Component c in gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        // Only a parameterless method is called, and an event whose function no
                        // behaviour has is dropped silently; Unity can also pass an argument to a
                        // method that takes one, and logs an error for an event with no receiver.
                        EngineLoop.Call(b, f);
                    }
                }
            }
        }

        internal override void Cloned()
        {
            var own = new Dictionary<string, AnimationState>();
            foreach (KeyValuePair<string, AnimationState> kv in states)
            {
                own[kv.Key] = new AnimationState { clip = kv.Value.clip, speed = kv.Value.speed };
            }
            states = own;
            current = null;
        }
    }
}
