/*
 * Moves a pooled client car along lists of waypoint transforms with DOTween, at double speed while
 * NewClientsController.lastTap is less than 2 s old. Initialize parks it inactive at a
 * destination, and AddClient counts clients for it. StartTravel hands that destination and count
 * to RemoveCar, drives the first path, spawns one to four pooled "NewClient1" walkers, then drives
 * the second path and returns to the pool. The other Start methods drive a single path at a fixed
 * speed and then unload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace zaltanix.idlecats {
	public class CarClientView : MonoBehaviour
	{
		[SerializeField] private Animation anim;
		[SerializeField] private SpriteRenderer citizen;

		private Transform destination;
		private int clients;
		private float speed;

		[SerializeField] private List<AnimationClip> anims = new List<AnimationClip> ();
		[SerializeField] private List<Sprite> sprites = new List<Sprite>();

		public void Initialize(Transform destination) {
			
			citizen.transform.forward = Camera.main.transform.forward;
			// The integer Random.Range excludes its upper bound, so any index from 0 to Count-1
			// can be picked; the list needs at least one sprite.
			citizen.sprite = sprites [Random.Range (0, sprites.Count)];
			this.destination = destination;
			transform.position = destination.position;
			clients = 0;
			gameObject.SetActive (false);
		}

		public void AddClient() {
			clients++;
		}

		public void StartTravel(List<Transform> positions1, List<Transform> positions2) {
			gameObject.SetActive (true);
			NewClientsController.instance.RemoveCar (destination, clients);
			transform.position = positions1 [0].position;
			// Only the first leg gets a callback, so it spawns clients before the second leg
			// starts; the second leg ends by unloading the car.
			StartCoroutine (DoTravel (positions1, 11f, () => {

				StartCoroutine (DoTravel (positions2, 11f));
			}));
		}
			
		public void StartTravelMid(List<Transform> positions) {
			gameObject.SetActive (true);
			anim.Stop ();
			StartCoroutine (DoTravel (positions, 11f));
		}

		public void StartTravelFast(List<Transform> positions) {
			gameObject.SetActive (true);
			anim.Stop ();
			StartCoroutine (DoTravel (positions, 16f));
		}

		private IEnumerator DoTravel(List<Transform> positions, float speed, System.Action callback = null) {
			var currentSpeed = speed;
			// The starting speed is picked once from the tap state; the loop below switches it as
			// the state changes.
			if (Time.time < NewClientsController.instance.lastTap + 2f) currentSpeed = speed*2;
			// Needs at least two waypoints, because the car faces positions[1].
			transform.position = positions [0].position;
			transform.LookAt (positions [1]);
			yield return new WaitForEndOfFrame ();
			for (int i = 1; i < positions.Count; i++) {
				var distance = Vector3.Distance (transform.position, positions [i].position);
				// Segment duration is distance over speed: 22 units at 11 takes 2 s, or 1 s at
				// double speed.
				var time = distance / currentSpeed;
				transform.DOMove (positions [i].position, time).SetEase (Ease.Linear);
				transform.DOLookAt (positions [i].position, time).SetEase (Ease.Linear);
				var currentTime = 0f;
				while (currentTime < time) {
					yield return new WaitForEndOfFrame ();
					currentTime += Time.deltaTime;
					if (Time.time < NewClientsController.instance.lastTap + 2f) {
						if (currentSpeed == speed) {
							// When the tap state flips mid-segment, DOKill stops both tweens, and
							// i-- with break restarts the same waypoint from the current position
							// at the new speed. After 1 s of a 22-unit segment at 11, the
							// remaining 11 units at 22 take 0.5 s.
							i--;
							currentSpeed = speed*2;
							transform.DOKill ();
							break;
						}
						
					} else {
						if (currentSpeed != speed) {
							i--;
							currentSpeed = speed;
							transform.DOKill ();
							break;
						}
					}
				}
			}
			if (callback == null)
				GameObjectPool.instance.unloadObject (this.gameObject);
			else {
				// Client count: below 0.5 gives 1 (50%), below 0.75 gives 2 (25%), below 0.92
				// gives 3 (17%), otherwise 4 (8%).
				var random = Random.Range (0f, 1f);
				int amount = 1;
				if (random < 0.5f) amount = 1;
				else if (random < 0.75f) amount = 2;
				else if (random < 0.92f) amount = 3;
				else amount = 4;
				// Spacing is 1/amount, so spawning takes about 1 s whatever the count, for example
				// four clients 0.25 s apart.
				var waitTime = 1f / amount;
				for (int i = 0; i < amount; i++) {
					var go = GameObjectPool.instance.getObject ("NewClient1");
					if (go != null) {
						var client = go.GetComponent<NewClientView> ();
						// Clients walk from the grandparent of the first waypoint; if the pool
						// returns null, that client is skipped but the wait still runs.
						client.WalkFromCar (positions [0].transform.parent.parent);
					}
					yield return new WaitForSeconds (waitTime);
				}
				callback ();
			}
		}

		public void StartTravelUpFast(List<Transform> positions) {
			gameObject.SetActive (true);
			transform.position = positions [0].position;
			StartCoroutine (DoTravel (positions, 14f));
		}

		public void StartTravelUpSlow(List<Transform> positions) {
			gameObject.SetActive (true);
			transform.position = positions [0].position;
			StartCoroutine (DoTravel (positions, 9f));
		}

		public void DeployClients() {
		}

		/// <summary>
		/// While the tap boost is active, the clip plays at speed 2 and each frame counts twice, so
		/// a 2 s clip ends in about 1 s before the car unloads.
		/// </summary>
		private IEnumerator WaitAndDisable(string clipName) {
			yield return new WaitForEndOfFrame ();
			var currentTime = 0f;
			var duration = anim [clipName].length;


			while (currentTime<duration) {
				yield return new WaitForEndOfFrame ();
				currentTime+=Time.deltaTime;
				if (Time.time < NewClientsController.instance.lastTap + 2f) {
					anim [clipName].speed = 2;
					currentTime+=Time.deltaTime;
				} else {
					anim [clipName].speed = 1;
				}
			}
			GameObjectPool.instance.unloadObject (this.gameObject);
		}
	}
}
