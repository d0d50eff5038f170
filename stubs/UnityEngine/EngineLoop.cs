// Stand-in for the Unity engine (UnityEngine), not the real thing. EngineLoop is the stand-in's own entry
// for the host, not Unity API: it holds the world and runs the frames, the behaviours' lifecycle and the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;     // the frame of its last yield
            public double until;  // the game time it waits for
            public bool dead;
        }

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Animation> animations = new List<Animation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;
        static double now;

        // One frame: Awake, Start, Update, coroutines, animations, tweens
        public static void Step(float dt)
        {
            frame++;
            now += dt;
            Time.deltaTime = dt;
            Time.time = (float)now;
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour b in all)
            {
                if (!b.awoken && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (MonoBehaviour b in all)
            {
                if (b.awoken && !b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in all)
            {
                if (b.started && b.gameObject.activeInHierarchy)
                {
                    Call(b, "Update");
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!r.dead && r.frame < frame && now >= r.until - 1e-6)
                {
                    Resume(r);
                }
            }
            routines.RemoveAll(r => r.dead);
            foreach (Animation a in animations.ToArray())
            {
                if (a.isPlaying && a.gameObject.activeInHierarchy)
                {
                    a.Advance(dt);
                }
            }
            DG.Tweening.Tweener.UpdateAll(dt);
        }

        // Steps until `seconds` of game time have passed
        public static void Run(float seconds, float dt)
        {
            if (dt <= 0f)
            {
                throw new ArgumentOutOfRangeException("dt");
            }
            for (int n = (int)Math.Ceiling(seconds / (double)dt - 1e-4); n > 0; n--)
            {
                Step(dt);
            }
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.gameObject.activeInHierarchy)
                {
                    Call(b, "OnApplicationQuit");
                }
            }
        }

        // The editor's part: draws the gizmos of the selected object's behaviours
        public static void DrawGizmosSelected(GameObject selected)
        {
            foreach (Component c in selected.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Call(b, "OnDrawGizmosSelected");
                }
            }
        }

        // A fresh world
        public static void Reset()
        {
            behaviours.Clear();
            cameras.Clear();
            animations.Clear();
            routines.Clear();
            frame = 0;
            now = 0;
            Time.time = Time.deltaTime = 0f;
            PlayerPrefs.Clear();
            Gizmos.Clear();
            DG.Tweening.Tweener.KillAll();
            Prime31.GoogleCloudMessagingManager.Reset();
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.awoken = b.started = false;
                behaviours.Add(b);
            }
            if (c is Camera cam)
            {
                cameras.Add(cam);
            }
            if (c is Animation a)
            {
                animations.Add(a);
            }
        }

        // A parameterless instance method of that name, of any visibility, declared by the behaviour's own classes
        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m != null)
            {
                // An exception thrown by the called method leaves Step unwrapped and ends the
                // frame there, unlike Unity, which logs it and goes on with the other behaviours.
                m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Resume(r);
            if (r.dead)
            {
                routines.Remove(r);
            }
            return new Coroutine();
        }

        // Runs the routine up to its next yield and notes what it waits for; exceptions propagate
        static void Resume(Routine r)
        {
            bool more = false;
            try
            {
                more = r.body.MoveNext();
            }
            finally
            {
                if (!more)
                {
                    r.dead = true;
                }
            }
            var wait = r.body.Current as WaitForSeconds;
            r.frame = frame;
            // Every yield other than WaitForSeconds, including null, WaitForEndOfFrame and a
            // returned Coroutine, resumes in the next frame; Unity runs WaitForEndOfFrame later in
            // the same frame and waits for a yielded Coroutine to finish.
            r.until = wait != null ? now + wait.seconds : 0;
        }

        internal static void StopRoutines(Predicate<MonoBehaviour> match)
        {
            foreach (Routine r in routines)
            {
                if (match(r.owner))
                {
                    r.dead = true;
                }
            }
            routines.RemoveAll(r => r.dead);
        }

        internal static void StopRoutinesUnder(Transform root) { StopRoutines(b => b.transform.IsUnder(root)); }
    }
}
