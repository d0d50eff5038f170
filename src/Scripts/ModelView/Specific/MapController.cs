/*
 * Holds the map's scene Transforms, set in the Inspector, for other code to read. Each farm has
 * its crops with their plant and worker spots, roads, laboratory, vehicles, warning anchors and
 * character spots, and the map also holds the silos. None of these classes has logic.
 */
using System;
using UnityEngine;

namespace zaltanix.idlecats
{
    // The map's transforms, set in the scene
    public class MapController : MonoBehaviour
    {
        public MapFarmModel[] farms;
        public MapSilosModel silos;
    }

    /// <summary>
    /// [Serializable] lets Unity show and store these nested objects inside the MapController
    /// component.
    /// </summary>
    [Serializable]
    public class MapFarmModel
    {
        public MapCropModel[] crops;
        public Transform[] roadTransforms;
        public Transform laboratoryTransform;
        public Transform[] vehicleTransforms;
        public Transform buildFarmWarningTransform;
        public Transform fullCropWarningTransform;
        public Transform fullVehicleWarningTransform;
        public Transform vehicleLineTransform;
        public Transform[] mayorSpotTransforms;
        public Transform mechanicSpotTransform;
        public Transform scientistSpotTransform;
    }

    [Serializable]
    public class MapCropModel
    {
        public Transform cropTransform;
        public Transform[] plantTransforms;
        public Transform[] farmerSpotTransforms;
        public Transform[] managerSpotTransforms;
    }

    [Serializable]
    public class MapSilosModel
    {
        public Transform[] siloTransforms;
    }
}
