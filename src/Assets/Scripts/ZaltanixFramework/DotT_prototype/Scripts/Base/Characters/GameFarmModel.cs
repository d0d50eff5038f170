/*
 * Holds a farm's character spots: per-crop farmer spots kept both as a full list and as a free
 * list, manager spots, and the farm's mayor, mechanic and scientist spots. GetMayorSpotIndex gives
 * a spot's position in the mayor array, or -1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace zaltanix.idlecats
{
    // A farm's character spots, as the character system hands them out
    public class GameFarmModel
    {
        public GameCropModel[] crops;
        public Transform[] mayorSpotTransforms;
        public Transform mechanicSpotTransform;
        public Transform scientistSpotTransform;

        public int GetMayorSpotIndex(Transform spot)
        {
            return System.Array.IndexOf(mayorSpotTransforms, spot);
        }
    }

    public class GameCropModel
    {
        public List<Transform> freeFarmerSpotTransforms;
        public List<Transform> allFarmerSpotTransforms;
        public Transform[] managerSpotTransforms;
    }
}
