/*
 * Drives one pooled airport car through repeated cycles: it waits for a free landing area, plays
 * its clip there, then moves to a terminal and plays the clip again. PlayLoop starts the cycle
 * after a delay. SetToDisable ends it at the next cycle boundary, and
 * NewClientsController.RenewCar then receives the stored index. The On-passenger callbacks read
 * the landingArea flag to decide whether passenger objects come from the pool or from the scene
 * around the landing area. GetNextCicleTime reports the seconds left until the next cycle starts.
 */
using UnityEngine;
using System.Collections;

namespace zaltanix.idlecats {
	public class CarAirportView : MonoBehaviour
	{
		public int level;
		[SerializeField] private Animation anim;
		[SerializeField] private Transform passengersParentOut;
		[SerializeField] private Transform passengersParentIn;

		private float timeBetweenAnims = .5f;
		private float enabledTime;
		private float startCicleTime;
		private float waitTime;
		private int indexDisable=-1;
		private bool landingArea;

		private GameObject passengersIn;
		private GameObject passengersOut;

		public void PlayLoop(float waitTime) {
			// Parked far below the scene so it stays out of view during the initial wait, before
			// it is parented to a landing area.
			transform.position = new Vector3 (0, -1000, 0);
			this.waitTime = waitTime;
			enabledTime = Time.time;
			// Zero keeps enabledTime greater than startCicleTime, so GetNextCicleTime reports the
			// remaining initial wait until the first cycle sets startCicleTime.
			startCicleTime = 0;
			// Clears any earlier disable request so a car reused from the pool loops again.
			indexDisable = -1;
			gameObject.SetActive (true);
			StartCoroutine (PlayRoutine (waitTime));
		}

		/// <summary>
		/// The loop checks this only at the top of each cycle, so the current cycle finishes before
		/// RenewCar runs; passing -1 keeps it looping.
		/// </summary>
		public void SetToDisable(int index) {
			indexDisable = index;
		}

		private IEnumerator PlayRoutine(float waitTime) {
			yield return new WaitForSeconds (waitTime);
			while (indexDisable==-1) {
				startCicleTime = Time.time;
				var t1 = NewClientsController.instance.GetRandomLandingAreaTransform ();
				// The call runs before each 1.5 s wait, so a landing area found here is held for
				// that wait before the car moves to it.
				while (t1 == null) {
					t1 = NewClientsController.instance.GetRandomLandingAreaTransform ();
					yield return new WaitForSeconds (1.5f);
				}
				transform.parent = t1;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				// Passenger callbacks read this flag to tell the landing-area stop from the
				// terminal stop.
				landingArea = true;
				anim.Play ();
				yield return new WaitForSeconds (anim.clip.length);
				anim.Stop ();
				yield return new WaitForSeconds (timeBetweenAnims);

				landingArea = false;
				var landigAreaT = t1;
				t1 = NewClientsController.instance.GetRandomTerminalTransform ();
				transform.parent = t1;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				anim.Play ();
				// The landing area is released 8 to 10 s into the terminal clip, and the rest of
				// the clip is waited afterwards; with a 12 s clip and timePlane 9, it is released
				// at 9 s and the car waits 3 s more.
				var timePlane = Random.Range(8f,10);
				yield return new WaitForSeconds (timePlane);
				NewClientsController.instance.RemoveUsedLandingArea (landigAreaT);
				yield return new WaitForSeconds (anim.clip.length-timePlane);
				anim.Stop ();
				yield return new WaitForSeconds (timeBetweenAnims);
			}
			NewClientsController.instance.RenewCar (indexDisable);
		}

		public void Disable() {
			StopAllCoroutines ();
			if (passengersIn != null) {
				GameObjectPool.instance.unloadObjectNow (passengersIn, true);
			}
			if (passengersOut != null) {
				GameObjectPool.instance.unloadObjectNow (passengersOut, true);
			}
			GameObjectPool.instance.unloadObject (gameObject, true);
		}

		public float GetNextCicleTime() {
			// During the initial wait: with waitTime 3 and 1 s elapsed since PlayLoop, this
			// returns 2.
			if (enabledTime > startCicleTime) return waitTime - (Time.time - enabledTime);
			// Counts two clip plays and two 0.5 s pauses; with a 4 s clip the cycle is 9 s, and 3
			// s into it this returns 6.
			var totalcicleTime = ((timeBetweenAnims * 2) + (anim.clip.length*2));
			return totalcicleTime - (Time.time - startCicleTime);
		}

		public float totalCicleDuration() {
			return ((timeBetweenAnims * 2) + (anim.clip.length*2));
		}

		public void OnPassengersStartWalkingIn() {
			passengersIn = GameObjectPool.instance.getObject ("ob_passenger_1", true);
			passengersIn.transform.parent = passengersParentIn;
			passengersIn.transform.localPosition = Vector3.zero;
			passengersIn.transform.localRotation = Quaternion.identity;
			// GetComponentsInChildren includes the root, so it is skipped and only the children
			// are turned to the camera's forward direction.
			var anims = passengersIn.transform.GetComponentsInChildren<Transform> ();
			for (int i = 0; i < anims.Length; i++) {
				if (anims [i] != passengersIn.transform) anims [i].forward = Camera.main.transform.forward;
			}
		}

		public void OnPassengersArriveLandingArea() {
			if (passengersIn != null) {
				if (landingArea) {
					// At the landing area, the passengers move to the "IN" child of the car's
					// great-grandparent. Nulling the field stops Disable from returning them to
					// the pool; at the terminal they go straight back to the pool.
					passengersIn.transform.parent = transform.parent.parent.parent.Find ("IN");
					NewClientsController.instance.ShowPlaneAnimation (transform.parent.parent.parent.Find ("Plane"));
					passengersIn = null;
				}
				else {
					GameObjectPool.instance.unloadObjectNow (passengersIn, true);
					passengersIn = null;
				}
			}
		}

		public void OnPassengersStartWalkingOut() {
			if (landingArea) {
				// At the landing area, the passenger object waiting under the "OUT" child is taken
				// over instead of a pooled one; if none is found, passengersOut keeps its old
				// value.
				var passOut = transform.parent.parent.parent.Find ("OUT").Find("ob_passenger_1");
				if (passOut != null) {
					passengersOut = passOut.gameObject;
					passengersOut.transform.parent = passengersParentOut;
					passengersOut.transform.localPosition = Vector3.zero;
					passengersOut.transform.localRotation = Quaternion.identity;
					var anims = passengersOut.transform.GetComponentsInChildren<Transform> ();
					for (int i = 0; i < anims.Length; i++) {
						if (anims [i] != passengersOut.transform) anims [i].forward = Camera.main.transform.forward;
					}
				}
			} else {
				passengersOut = GameObjectPool.instance.getObject ("ob_passenger_1", true);
				passengersOut.transform.parent = passengersParentOut;
				passengersOut.transform.localPosition = Vector3.zero;
				passengersOut.transform.localRotation = Quaternion.identity;
				var anims = passengersOut.transform.GetComponentsInChildren<Transform> ();
				for (int i = 0; i < anims.Length; i++) {
					if (anims [i] != passengersOut.transform) anims [i].forward = Camera.main.transform.forward;
				}
			}
		}

		public void OnPassengersArriveCar() {
			if (passengersOut != null) {
				GameObjectPool.instance.unloadObjectNow (passengersOut, true);
				passengersOut = null;
			}
		}
	}
}
