/*
 * A component type with no fields or methods of its own.
 */
using UnityEngine;

namespace zaltanix.idlecats
{
    public class DroneController : MonoBehaviour
    {
    }
}
