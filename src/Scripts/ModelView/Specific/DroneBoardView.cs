using UnityEngine;

namespace zaltanix.idlecats
{
    // The board shown while a golden bird (drone) flies over the city
    public class DroneBoardView : MonoBehaviour
    {
        public void EnableGoldenBird(DroneController drone)
        {
            gameObject.SetActive(true);
        }

        public void DisableGoldenBird()
        {
            gameObject.SetActive(false);
        }
    }
}
