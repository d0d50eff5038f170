// Stand-in for the Unity engine (UnityEngine), not the real thing: the camera, renderers, sprites,
// particle systems and the animator the game scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A perspective camera at transform.position looking along transform.rotation, on a 1920x1080 screen
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float aspect { get; set; } = 16f / 9f;

        // The first camera created in the world whose game object is active
        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineLoop.cameras)
                {
                    if (c.gameObject.activeInHierarchy)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Ray ViewportPointToRay(Vector3 viewport)
        {
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            Vector3 dir = new Vector3((2f * viewport.x - 1f) * h * aspect, (2f * viewport.y - 1f) * h, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            return ViewportPointToRay(new Vector3(screen.x / 1920f, screen.y / 1080f, screen.z));
        }
    }

    public class AudioListener : Behaviour { }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
    }

    public class TrailRenderer : Renderer { }

    public class Sprite : Object { }

    // A looping system: once played it plays while its game object is active
    public class ParticleSystem : Component
    {
        bool played;

        public void Play() { played = true; }

        public bool isPlaying { get { return played && gameObject.activeInHierarchy; } }
    }

    // Keeps the parameters it is given; lastTrigger is the last trigger set
    public class Animator : Behaviour
    {
        Dictionary<string, int> integers = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name) { lastTrigger = name; }
        public void SetInteger(string name, int value) { integers[name] = value; }

        public int GetInteger(string name)
        {
            int v;
            integers.TryGetValue(name, out v);
            return v;
        }

        internal override void Cloned() { integers = new Dictionary<string, int>(integers); }
    }
}
