/*
 * Each frame, casts a ray from the centre of the camera view onto the y=0 ground plane and moves
 * the AudioListener to the hit point, so sound is heard from where the camera looks. Update does
 * nothing while either reference is unassigned. When the object is selected in the editor, it also
 * draws the listener spot and the camera's footprint on that plane.
 */
using UnityEngine;

namespace Zaltanix.Airport.Audio
{
	public class RemoteAudioListener : MonoBehaviour 
	{
		[Header("References")]
		[SerializeField] AudioListener _audioListener = null;
		[SerializeField] Camera _camera = null;

		Plane _plane;

		protected void Start()
		{
			_plane = new Plane(Vector3.up, Vector3.zero);
		}

		protected void Update()
		{
			if(_camera == null) {
				return;
			}
			
			if(_audioListener == null) {
				return;
			}
						
			// Viewport coordinates run 0 to 1, so (0.5, 0.5) is the centre of the view.
			Vector3 position = RaycastViewportPoint(Vector2.one*0.5f);
			RepositionListener(position);
			
		}
		
		protected void RepositionListener(Vector3 position)
		{
			_audioListener.transform.position = position;
		}
		
		/// <summary>
		/// Takes pixel coordinates, while RaycastViewportPoint takes normalized 0 to 1 coordinates.
		/// </summary>
		protected Vector3 RaycastScreenPoint(Vector2 screenPoint)
		{
			Ray ray = _camera.ScreenPointToRay(screenPoint);
			float rayDistance = 0f;
			if(_plane.Raycast(ray, out rayDistance)) {
				Vector3 worldPoint = ray.GetPoint(rayDistance);
				return worldPoint;
			}
			// If the ray runs parallel to the plane or points away from it, the result falls back
			// to the world origin.
			return Vector3.zero;
		}
		
		protected Vector3 RaycastViewportPoint(Vector2 viewportPoint)
		{
			Ray ray = _camera.ViewportPointToRay(viewportPoint);
			float rayDistance = 0f;
			if(_plane.Raycast(ray, out rayDistance)) {
				Vector3 worldPoint = ray.GetPoint(rayDistance);
				return worldPoint;
			}
			return Vector3.zero;
		}

		protected void OnDrawGizmosSelected()
		{
			if(_audioListener == null) {
				return;
			}

			if(_camera == null) {
				return;
			}


			// Start does not run in edit mode, so the plane is built here before it is used.
			_plane = new Plane(Vector3.up, Vector3.zero);
						
			Vector3 position = RaycastViewportPoint(new Vector2(0.5f, 0.5f));
			RepositionListener(position);

			Gizmos.color = Color.green;
			Gizmos.DrawWireCube(_audioListener.transform.position, Vector3.one*0.25f);

			// The four viewport corners outline the visible ground; any corner whose ray misses
			// the plane falls back to the origin.
			Vector3 plane1 = RaycastViewportPoint(new Vector2(0.0f, 1.0f));
			Vector3 plane2 = RaycastViewportPoint(new Vector2(1.0f, 1.0f));
			Vector3 plane3 = RaycastViewportPoint(new Vector2(1.0f, 0.0f));
			Vector3 plane4 = RaycastViewportPoint(new Vector2(0.0f, 0.0f));

			Gizmos.color = Color.red;
			Gizmos.DrawLine(plane1, plane2);
			Gizmos.DrawLine(plane2, plane3);
			Gizmos.DrawLine(plane3, plane4);
			Gizmos.DrawLine(plane4, plane1);
		}
	}
}
