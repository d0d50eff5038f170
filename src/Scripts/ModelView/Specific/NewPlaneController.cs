/*
 * Places a pooled plane under a given parent, plays its animation clip, and moves passenger groups
 * between the plane and the IN and OUT containers under the parent's parent. WaitAndDisable
 * removes the plane from NewClientsController and returns it to the pool once the clip length plus
 * 0.1 seconds has passed. Disable instead stops that coroutine and returns the plane, and any
 * passengers it still holds, to the pool at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
    public class NewPlaneController : MonoBehaviour
    {
        [SerializeField]
        private Animation anim;

        [SerializeField]
        private Transform passengersParentOut;
        [SerializeField]
        private Transform passengersParentIn;

        /// <summary>
        /// Walk-out group, held from the start of the walk until it is handed over to OUT.
        /// </summary>
        private GameObject passengersOut;
        private GameObject passengersIn;

        public void StartAnimation(Transform parentTransform)
        {
            transform.parent = parentTransform;
            // The plane stays 1000 units below the parent until the end of this frame, when
            // WaitAndDisable moves it to the parent's origin.
            transform.localPosition = new Vector3(0f, -1000f, 0f);
            transform.localRotation = Quaternion.identity;
            anim.Play(anim.clip.name);

            StartCoroutine(WaitAndDisable());
        }

        private IEnumerator WaitAndDisable()
        {
            yield return new WaitForEndOfFrame();
            transform.localPosition = Vector3.zero;
            yield return new WaitForSeconds(anim.clip.length + 0.1f);
            NewClientsController.instance.RemovePlane(this);
            GameObjectPool.instance.unloadObject(gameObject, true);
        }

        /// <summary>
        /// Takes a pooled passenger group, attaches it at the exit point, and turns every child
        /// except the root to the main camera's forward direction.
        /// </summary>
        public void OnPassengersStartWalkingOut()
        {
            passengersOut = GameObjectPool.instance.getObject("ob_passenger_1", true);
            passengersOut.transform.parent = passengersParentOut;
            passengersOut.transform.localPosition = Vector3.zero;
            passengersOut.transform.localRotation = Quaternion.identity;

            Transform[] children = passengersOut.transform.GetComponentsInChildren<Transform>();
            for (int i = 0; i < children.Length; i++)
            {
                if(children[i] != passengersOut.transform)
                {
                    children[i].transform.forward = Camera.main.transform.forward;
                }
            }
        }

        public void OnPassengersArriveLandingArea()
        {
            if (passengersOut != null)
            {
                // Reparenting to OUT keeps the group in the scene after the plane is returned to
                // the pool.
                passengersOut.transform.parent = transform.parent.parent.Find("OUT");
                passengersOut = null;
            }
        }

        public void OnPassengersStartWalkingIn()
        {
            // Boards the ob_passenger_1 group waiting under IN, if there is one. The IN container
            // itself must exist, because Find is called on its result.
            Transform t = transform.parent.parent.Find("IN").Find("ob_passenger_1");
            if (t != null)
            {

                passengersIn = t.gameObject;
                passengersIn.transform.parent = passengersParentIn;
                passengersIn.transform.localPosition = Vector3.zero;
                passengersIn.transform.localRotation = Quaternion.identity;

                Transform[] children = passengersIn.transform.GetComponentsInChildren<Transform>();
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i] != passengersIn.transform)
                    {
                        children[i].transform.forward = Camera.main.transform.forward;
                    }
                }
            }
        }

        public void OnPassengersArrivePlane()
        {
            if (passengersIn != null)
            {
                // A group that has boarded is returned to the pool at once.
                GameObjectPool.instance.unloadObjectNow(passengersIn, true);
                passengersIn = null;
            }
        }

        /// <summary>
        /// Stopping the coroutines keeps WaitAndDisable from calling RemovePlane, which leaves list
        /// upkeep to the caller such as ClearAll.
        /// </summary>
        public void Disable()
        {
            StopAllCoroutines();
            if (passengersIn != null)
            {
                GameObjectPool.instance.unloadObjectNow(passengersIn, true);
            }
            if (passengersOut != null)
            {
                GameObjectPool.instance.unloadObjectNow(passengersOut, true);
            }
            GameObjectPool.instance.unloadObjectNow(gameObject, true);
        }
    }
}
