/*
 * Plays a one-shot walk or arrival animation on a pooled client figure, then hands the object back
 * to the pool once the clip has run. Each of the three entry methods reparents the object, turns
 * the sprite to the main camera's direction, picks a random sprite and starts a clip.
 * WaitAndDisable then waits out that clip, runs any stored callback, reports underground arrivals
 * to NewClientsController and unloads the object through GameObjectPool. onFinish is shared state
 * that each call overwrites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
    public class NewClientView : MonoBehaviour
    {
        [SerializeField]
        private Animation anim;

        private Action onFinish;
        [SerializeField]
        private SpriteRenderer citizen;
        [SerializeField]
        private List<Sprite> sprites = new List<Sprite>();

        [SerializeField]
        private List<AnimationClip> anims = new List<AnimationClip>();

        public void PlayAndDisable(Transform parent, Action onFinishCallback)
        {
            // Copying the camera's forward direction makes the flat sprite face the view.
            citizen.transform.forward = Camera.main.transform.forward;
            onFinish = onFinishCallback;
            transform.parent = parent;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            // The integer Random.Range excludes its upper bound, so any index is valid, but an
            // empty list throws.
            citizen.sprite = sprites[UnityEngine.Random.Range(0, sprites.Count)];
            string clip = anims[UnityEngine.Random.Range(0, anims.Count)].name;
            anim.Play(clip);
            StartCoroutine(WaitAndDisable(clip));
        }

        public void WalkFromCar(Transform parent)
        {
            citizen.transform.forward = Camera.main.transform.forward;
            // Clearing the field means a callback left by an earlier PlayAndDisable call is not
            // run for this walk.
            onFinish = null;
            transform.parent = parent;
            // A small random depth offset of up to ±0.1 keeps clients who share a parent from
            // overlapping exactly.
            transform.localPosition = new Vector3(0,0,UnityEngine.Random.Range(-0.1f,0.1f));
            transform.localRotation = Quaternion.identity;
            citizen.sprite = sprites[UnityEngine.Random.Range(0, sprites.Count)];
            string clip = "NewClientWalkFromCar";
            anim.Play(clip);
            StartCoroutine(WaitAndDisable(clip));
        }

        public void WalkFromUnderground(Transform parent, int index)
        {
            citizen.transform.forward = Camera.main.transform.forward;
            onFinish = null;
            transform.parent = parent;
            transform.localPosition = new Vector3(0, 0, UnityEngine.Random.Range(-0.1f, 0.1f));
            transform.localRotation = Quaternion.identity;
            citizen.sprite = sprites[UnityEngine.Random.Range(0, sprites.Count)];
            // The index is reversed: index 0 picks clip suffix 3, and index 2 picks suffix 1.
            string clip = "NewClientWalkFromUnderground" + (3 - index);
            anim.Play(clip);
            StartCoroutine(WaitAndDisable(clip));
        }

        private IEnumerator WaitAndDisable(string clipName)
        {
            yield return new WaitForEndOfFrame();
            // The total wait is one frame plus the clip's length.
            yield return new WaitForSeconds(anim[clipName].length);
            if (onFinish != null)
            {
                onFinish();
            }
            // Matching on the name prefix lets all numbered underground clips report their
            // arrival.
            if (clipName.Contains("NewClientWalkFromUnderground"))
            {
                NewClientsController.instance.OnUndergroundClientArrive(this);
            }
            GameObjectPool.instance.unloadObject(gameObject, true);
        }
    }
}
