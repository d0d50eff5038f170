// The example: starts the game server stand-in, builds the scene, runs the frame loop for about a minute,
// taps a crop once, quits, and prints what the scripts did.
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using zaltanix.idlecats;
using CharacterController = zaltanix.idlecats.CharacterController;

namespace IdleCats.Example
{
    public static class Program
    {
        /// <summary>
        /// Frame step passed to every EngineLoop.Run call; the run lengths in Main add up to 1 +
        /// 5×6 + 8×0.5 + 20 = 55.
        /// </summary>
        const float DT = 0.05f;

        public static void Main()
        {
            using (var server = new LocalGameServer())
            {
                Console.WriteLine("GameServer stand-in at " + server.url);
                EngineLoop.Reset();
                // A fixed seed, so the random choices made while the scene runs repeat the same
                // way on each run of the example.
                UnityEngine.Random.InitState(5);
                // Saved before Build, under the same url and session that Build later hands to the
                // GameController's server settings, so the progressed state is on the server
                // before the game exists.
                Scene.SaveState(server.url, "example", Scene.ProgressedState());
                Scene scene = Scene.Build(server.url, "example");

                EngineLoop.Run(1f, DT);
                PrintMap(scene);
                PrintCharacters();
                for (int i = 0; i < 5; i++)
                {
                    EngineLoop.Run(6f, DT);
                    PrintCity(scene);
                }
                PrintCharacters();

                Transform crop = scene.map.farms[0].crops[0].cropTransform;
                Console.WriteLine("\n== t=" + Time.time.ToString("0.0") + " tap on Farm0/Crop0 ==");
                // The crop's transform is also the filter for the lines below: cars count when
                // OnCropRoad places them on its road, and walking clients count when they are
                // parented to it.
                scene.clients.AddNewClient(crop);
                for (int i = 0; i < 8; i++)
                {
                    EngineLoop.Run(0.5f, DT);
                    var cars = UnityEngine.Object.FindObjectsOfType<CarClientView>().Where(c => Scene.OnCropRoad(c.transform.position, crop));
                    var walking = UnityEngine.Object.FindObjectsOfType<NewClientView>().Where(c => c.transform.parent == crop);
                    Console.WriteLine("  t=" + Time.time.ToString("0.0") + " cars on Crop0's road: " + Names(cars) + " | clients walking to Crop0: " + walking.Count());
                }
                EngineLoop.Run(20f, DT);
                PrintCity(scene);

                Console.WriteLine("\n== audio listener ==\n  on the ground at the centre of the camera's view: " + scene.audioListener.transform.position);

                Console.WriteLine("\n== quit ==");
                // Quit runs before the request list is read, so anything the server records during
                // it is printed too.
                EngineLoop.Quit();
                Console.WriteLine("\n== the server received ==");
                foreach (ReceivedRequest request in server.requests)
                {
                    Console.WriteLine("  " + request.command + " -> " + request.status + " (" + string.Join(", ", request.parameters.Keys) + ")");
                }
            }
        }

        /// <summary>
        /// Crop entries list children from index 7 on, which skips the seven that BuildMap adds to
        /// each crop (VehiclePosition, the two AutopistaPositions, Plants, FarmerSpots,
        /// ManagerSpots, Sign). Dock entries skip BoatPosition, Waiting and Route, then list what
        /// is under BoatPosition. Anything printed was therefore added after the scene was built.
        /// </summary>
        static void PrintMap(Scene scene)
        {
            Console.WriteLine("\n== map ==");
            for (int f = 0; f < scene.map.farms.Length; f++)
            {
                MapFarmModel farm = scene.map.farms[f];
                Console.WriteLine("  Farm" + f + ": crops [" + string.Join(", ", farm.crops.Select(c => c.cropTransform.gameObject.activeSelf ? Built(c.cropTransform, 7) : "hidden"))
                    + "], laboratory " + Built(farm.laboratoryTransform, 0) + ", docks [" + string.Join(", ", farm.vehicleTransforms.Select(d => d.gameObject.activeSelf ? Built(d, 3) + " " + Built(d.GetChild(0), 0) : "hidden"))
                    + "], build warning " + (farm.buildFarmWarningTransform.gameObject.activeSelf ? "shown" : "hidden"));
            }
            // A silo reads as ob_silo only when a direct child of that name exists and is active;
            // until then only its construction node is under it.
            Console.WriteLine("  silos [" + string.Join(", ", scene.map.silos.siloTransforms.Select(s => s.Find("ob_silo") != null && s.Find("ob_silo").gameObject.activeSelf ? "ob_silo" : "under construction")) + "]");
        }

        static void PrintCharacters()
        {
            Console.WriteLine("\n== characters at t=" + Time.time.ToString("0.0") + " ==");
            foreach (CharacterController character in UnityEngine.Object.FindObjectsOfType<CharacterController>())
            {
                // Types at or below MANAGER in the enum order get the index of their crop in the
                // farm's crops array, or -1 when the crop isn't in it.
                string crop = character.type <= CharacterController.eType.MANAGER ? " of crop " + Array.IndexOf(character.currentFarm.crops, character.currentCrop) : "";
                Console.WriteLine("  " + character.type + crop + ": " + character.currentAction + " at " + character.transform.position);
            }
        }

        static void PrintCity(Scene scene)
        {
            Console.WriteLine("\n== t=" + Time.time.ToString("0.0") + " ==");
            var cars = UnityEngine.Object.FindObjectsOfType<CarClientView>();
            // Cars are sorted by where Scene laid their lanes: only the bridge lanes are above the
            // ground (y 5), the fast lanes run at z -30 and -34, and every other ground car above
            // z -30 counts as mid.
            Console.WriteLine("  city: " + cars.Count(c => c.transform.position.y > 0) + " cars on the bridge, " + cars.Count(c => c.transform.position.z <= -30) + " fast cars, "
                + cars.Count(c => c.transform.position.z > -30 && c.transform.position.y == 0) + " mid cars, " + UnityEngine.Object.FindObjectsOfType<NewClientView>().Count(c => c.transform.parent.name != "Underground") + " walking clients");
            // Waiting passengers per landing zone are the child counts of its IN and OUT nodes,
            // printed as in/out.
            Console.WriteLine("  airport: vehicles [" + string.Join(", ", UnityEngine.Object.FindObjectsOfType<CarAirportView>().Select(v => v.name + Passengers(v) + " at " + (v.transform.parent == null ? "-" : v.transform.parent.name)))
                + "], planes [" + string.Join(", ", UnityEngine.Object.FindObjectsOfType<NewPlaneController>().Select(p => p.name + Passengers(p) + " at " + p.transform.parent.parent.name))
                + "], passengers waiting in/out at the landing zones " + string.Join(", ", scene.landingZones.Select(z => z.Find("IN").childCount + "/" + z.Find("OUT").childCount)));
            // Child 1 of each dock is its Waiting node, because BuildMap creates BoatPosition,
            // Waiting and Route in that order.
            var docks = UnityEngine.Object.FindObjectsOfType<DockController>();
            Console.WriteLine("  docks: ships " + UnityEngine.Object.FindObjectsOfType<ShipView>().Length + ", clients walking " + UnityEngine.Object.FindObjectsOfType<DockClientView>().Count(c => c.transform.parent == null)
                + ", waiting for a ship " + docks.Sum(d => d.transform.GetChild(1).childCount));
            Console.WriteLine("  underground: clients coming up " + UnityEngine.Object.FindObjectsOfType<NewClientView>().Count(c => c.transform.parent.name == "Underground"));
        }

        /// <summary>
        /// Counts what sits under the PassengersOut and PassengersIn nodes that Scene gives each
        /// vehicle and plane prefab.
        /// </summary>
        static string Passengers(Component vehicle)
        {
            return "(out " + vehicle.transform.Find("PassengersOut").childCount + ", in " + vehicle.transform.Find("PassengersIn").childCount + ")";
        }

        /// <summary>
        /// Names of the children from firstIndex on, joined with +. With 9 children and firstIndex
        /// 7 it names children 7 and 8. Math.Max turns a parent with fewer children than firstIndex
        /// into an empty string instead of a negative count.
        /// </summary>
        static string Built(Transform parent, int firstIndex)
        {
            return string.Join("+", Enumerable.Range(firstIndex, Math.Max(0, parent.childCount - firstIndex)).Select(i => parent.GetChild(i).name));
        }

        static string Names(System.Collections.Generic.IEnumerable<Component> components)
        {
            return "[" + string.Join(", ", components.Select(c => c.name)) + "]";
        }
    }
}
