/*
 * Parks unused instances in per-name stacks as children of the pool; getObject pops the latest
 * parked one or instantiates the prefab of that name, detaching and activating it, and
 * unloadObject parks it again. The key is go.name, which getObject sets to the prefab name so
 * Unity's "(Clone)" suffix does not split it. instance stays null until Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
    // Hands out instances of its prefabs by name and takes them back for reuse
    public class GameObjectPool : MonoBehaviour
    {
        public static GameObjectPool instance;

        [SerializeField] private List<GameObject> prefabs = new List<GameObject>();
        private Dictionary<string, Stack<GameObject>> unloadedObjects = new Dictionary<string, Stack<GameObject>>();

        private void Awake()
        {
            instance = this;
        }

        public GameObject getObject(string prefabName, bool active = true)
        {
            GameObject go;
            Stack<GameObject> unloaded;
            if (unloadedObjects.TryGetValue(prefabName, out unloaded) && unloaded.Count > 0)
            {
                go = unloaded.Pop();
            }
            else
            {
                // With nothing parked and no prefab of that name, the result is null; among
                // prefabs that share a name, the first one wins.
                GameObject prefab = prefabs.Find(p => p.name == prefabName);
                if (prefab == null)
                {
                    return null;
                }
                go = Instantiate(prefab);
                go.name = prefab.name;
            }
            go.transform.parent = null;
            go.SetActive(active);
            return go;
        }

        public void unloadObject(GameObject go, bool deactivate = true)
        {
            unloadObjectNow(go, deactivate);
        }

        public void unloadObjectNow(GameObject go, bool deactivate = true)
        {
            // An object already parked here is skipped, so unloading it twice pushes it only once.
            if (go.transform.parent == transform)
            {
                return;
            }
            if (!unloadedObjects.ContainsKey(go.name))
            {
                unloadedObjects.Add(go.name, new Stack<GameObject>());
            }
            go.SetActive(!deactivate);
            go.transform.parent = transform;
            unloadedObjects[go.name].Push(go);
        }
    }
}
