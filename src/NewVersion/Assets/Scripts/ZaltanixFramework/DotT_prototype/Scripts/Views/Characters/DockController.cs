using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
    public class DockController : MonoBehaviour
    {
        [SerializeField] Transform waitingTransform;
        [SerializeField] Transform boatPosition;
        ShipView ship;
        [SerializeField] List<Transform> toDockRoute = new List<Transform>();
        [SerializeField] List<Transform> toTerminalRoute = new List<Transform>();
        
        List<GameObject> clients = new List<GameObject>();
        public void Initialize(int shipLevel)
        {
            StartCoroutine(ShipAnimRoutine(shipLevel));
        }

        public void ClearClients()
        {
            for (int i = 0; i < clients.Count; i++)
            {
                GameObjectPool.instance.unloadObject(clients[i]);
            }
            // The list is replaced rather than cleared.
            clients = new List<GameObject>();
        }

        private IEnumerator ShipAnimRoutine(int shipLevel)
        {
            yield return new WaitForSeconds(Random.Range(0, 6.0f));
            // The `ShipView` sits on the first child of the pooled object, so the pooled root is
            // the object that gets reparented and reset.
            ship = GameObjectPool.instance.getObject("ob_ship_" + shipLevel).transform.GetChild(0).GetComponent<ShipView>();
            ship.transform.parent.parent = boatPosition;
            ship.transform.parent.localScale = Vector3.one;
            ship.transform.parent.localPosition = Vector3.zero;
            ship.transform.parent.localRotation = Quaternion.identity;
            ship.SetCallbacks(DropClient, TakeClients);
            // Waits for the animation length returned by `PlayAnim`, plus 2 to 10 seconds, before
            // replaying.
            while (ship != null)
            {
                float waitTime = ship.PlayAnim();
                yield return new WaitForSeconds(waitTime + Random.Range(2.0f, 10.0f));
            }
        }

        private void DropClient()
        {
            GameObject go = GameObjectPool.instance.getObject("NewClientDock");
            if (go != null)
            {
                DockClientView client = go.GetComponent<DockClientView>();
                List<Transform> positions = new List<Transform>();
                positions.AddRange(toTerminalRoute);
                // A random terminal is appended as the final destination.
                positions.Add(NewClientsController.instance.GetRandomTerminalTransform());
                client.StartWalk(positions, true);
            }
        }

        private void TakeClients()
        {
            StartCoroutine(TakeClientsRoutine());
        }

        private IEnumerator TakeClientsRoutine()
        {
            // Removal is spread over about one second, so 4 waiting clients are removed 0.25
            // seconds apart. The loop ends only once unloading detaches each child from
            // `waitingTransform`.
            float waitTime = 1.0f / waitingTransform.childCount;
            while (waitingTransform.childCount > 0)
            {
                if (clients.Contains(waitingTransform.GetChild(0).gameObject))
                {
                    clients.Remove(waitingTransform.GetChild(0).gameObject);
                }
                GameObjectPool.instance.unloadObject(waitingTransform.GetChild(0).gameObject);
                yield return new WaitForSeconds(waitTime);
            }
        }

        public void WalkToDock(Transform origin)
        {
            GameObject go = GameObjectPool.instance.getObject("NewClientDock");
            if (go != null)
            {
                DockClientView client = go.GetComponent<DockClientView>();
                List<Transform> positions = new List<Transform>();
                positions.Add(origin);
                positions.AddRange(toDockRoute);
                client.StartWalk(positions, false);
                // Only clients walking to the dock are tracked, so `ClearClients` does not touch
                // clients walking to terminals.
                clients.Add(go);
            }
        }
    }
}
