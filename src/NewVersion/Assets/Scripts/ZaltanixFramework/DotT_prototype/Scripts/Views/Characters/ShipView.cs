using System;
using UnityEngine;

namespace zaltanix.idlecats
{
    public class ShipView : MonoBehaviour
    {
        [SerializeField] Animation anim;
        Action onDropClient;
        Action onTakeClients;

        public void SetCallbacks(Action dropClient, Action takeClients)
        {
            onDropClient = dropClient;
            onTakeClients = takeClients;
        }

        // Plays the ship's arrival and departure; returns its length in seconds
        public float PlayAnim()
        {
            anim.Play();
            return anim.clip.length;
        }

        // Animation events of the ship's clip
        private void DropClient()
        {
            onDropClient();
        }

        private void TakeClients()
        {
            onTakeClients();
        }
    }
}
