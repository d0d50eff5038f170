// The host's part of the example (what the Unity editor's scene and prefabs would hold): builds the scene in code,
// with the map transforms the scripts look up by name and one blank placeholder prefab per name they ask the pool for.
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Zaltanix.Airport.Audio;
using Zaltanix.Kernel;
using zaltanix.coreserver;
using zaltanix.idlecats;
using CharacterController = zaltanix.idlecats.CharacterController;

namespace IdleCats.Example
{
    /// <summary>
    /// Holds the pieces Build creates that Program reads back: controllers, the map, the landing
    /// zones, the camera and the listeners.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Layout counts: 3 farms of 4 crops and 4 docks each, and 3 silos. LEVELS gives crop and
        /// laboratory prefabs for levels 0 to 4, and dock, vehicle, plane and ship prefabs for
        /// levels 1 to 4.
        /// </summary>
        public const int FARMS = 3, CROPS = 4, DOCKS = 4, SILOS = 3, LEVELS = 4;

        public GameController game;
        public NewClientsController clients;
        public MapController map;
        public DroneBoardView droneBoard;
        public List<Transform> normalMoneyPositions;
        /// <summary>
        /// Created here because BuildCity adds to it; the other fields are assigned by Build,
        /// BuildCity and BuildMap.
        /// </summary>
        public List<Transform> landingZones = new List<Transform>();
        public GameObject undergroundPlaceholder;
        public AudioListener audioListener;
        public RemoteAudioListener remoteAudioListener;
        public Camera camera;

        // The player's state from an earlier session, kept by the server: the first farm grown, its researches bought
        public static GameDynamicModel ProgressedState()
        {
            // Starts from new_player of the loaded static model. It needs a first farm holding a
            // research with templateId UNLOCK_MANAGER, or Find returns null and the level
            // assignment throws.
            GameDynamicModel state = GameStaticModel.Load().new_player;
            FarmDynamicModel farm = state.farms[0];
            farm.level = 1;
            // Four entries, one per crop transform of a farm. The three vehicle levels make
            // FarmModel.GetNumVehicles return 3, while the map has four docks.
            farm.cropLevels = new List<int> { 2, 1, 0, -1 };
            farm.vehicleLevels = new List<int> { 1, 0, 0 };
            farm.plants = 200;
            farm.researches.Find(r => r.templateId == "UNLOCK_MANAGER").level = 2;
            state.researches.ForEach(r => r.level = 1);
            state.silos.silos = 2;
            // With this key present, GetProgressLevel returns 100000 for it instead of the 0 that
            // a missing key reads as.
            state.progress["tutorial_Main"] = 100000;
            return state;
        }

        // On the road that brings a tapped crop's cars (its AutopistaPositions): no other car drives there
        public static bool OnCropRoad(Vector3 position, Transform crop)
        {
            // The road points lie at crop-local x -40 to 40 and z -20 to -6, and crops sit at z 0
            // on the ground, so the test uses those bounds in world space. For Farm0/Crop0 at x 0,
            // a car at (25, 0, -14) counts, while the mid lane at z -25 and the MidCars turn at x
            // 60 fall outside.
            return Mathf.Abs(position.x - crop.position.x) <= 40 && position.z >= -20 && position.z <= -6 && position.y == 0;
        }

        public static void SaveState(string serverUrl, string session, GameDynamicModel state)
        {
            // Form fields for the server's SaveData call: the state goes as JSON in body, under
            // data_name game, with a data_time of 0.
            var form = new Dictionary<string, string> { { "session", session }, { "data_name", "game" }, { "data_time", "0" }, { "body", JsonConvert.SerializeObject(state) } };
            using (var http = new HttpClient())
            {
                // .Result blocks until the reply arrives, and EnsureSuccessStatusCode throws on a
                // non-success status, so a failed save stops Main before any scene is built.
                http.PostAsync(serverUrl + "/User/SaveData", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// The GameController comes last, given the finished map, the push-token service, and
        /// server settings carrying the url and session that the state was saved under.
        /// </summary>
        public static Scene Build(string serverUrl, string session)
        {
            var scene = new Scene();
            BuildPool();
            scene.BuildCity();
            scene.BuildMap();
            scene.camera = Node("Main Camera", null, new Vector3(60, 40, -50)).AddComponent<Camera>();
            // Looks along (0, -40, 60) from (60, 40, -50). That ray meets the ground at (60, 0,
            // 10), the view centre named in Program's audio listener line.
            scene.camera.transform.rotation = Quaternion.LookRotation(new Vector3(60, 0, 10) - scene.camera.transform.position);
            scene.audioListener = Node("AudioListener", null, Vector3.zero).AddComponent<AudioListener>();
            // Set by name through reflection, so _audioListener and _camera must match the
            // component's field names exactly.
            scene.remoteAudioListener = Add<RemoteAudioListener>(Node("RemoteAudioListener", null, Vector3.zero), "_audioListener", scene.audioListener, "_camera", scene.camera);
            var push = Node("PushToken", null, Vector3.zero).AddComponent<IdleCatsPushTokenRequestService>();
            scene.game = Add<GameController>(Node("Game", null, Vector3.zero),
                "mapController", scene.map, "pushTokenService", push,
                "serverSettings", new CoreServerSettings { url = serverUrl, session = session },
                "gameSettings", new GameSettings { APP_VERSION = 1.1f, GOOGLE_SENDER_ID = "idle-cats-sender" });
            return scene;
        }

        private void BuildMap()
        {
            // Farms are 60 apart on x and crops 10 apart inside a farm, so Farm1/Crop2 sits at x
            // 80. Every crop gets its seven children in a fixed order that Program's Built counts
            // on.
            map = Node("Map", null, Vector3.zero).AddComponent<MapController>();
            map.farms = new MapFarmModel[FARMS];
            for (int f = 0; f < FARMS; f++)
            {
                Transform farm = Node("Farm" + f, map.transform, new Vector3(f * 60, 0, 0)).transform;
                var crops = new MapCropModel[CROPS];
                for (int c = 0; c < CROPS; c++)
                {
                    Transform crop = Node("Crop" + c, farm, new Vector3(c * 10, 0, 0)).transform;
                    Node("VehiclePosition", crop, new Vector3(0, 0, -4));
                    // The two road halves meet at (0, 0, -6) in front of the crop: one comes in
                    // from x -40, and the other leaves toward x 40.
                    Points("AutopistaPositions1", crop, new Vector3(-40, 0, -20), new Vector3(-20, 0, -12), new Vector3(0, 0, -6));
                    Points("AutopistaPositions2", crop, new Vector3(0, 0, -6), new Vector3(20, 0, -12), new Vector3(40, 0, -20));
                    crops[c] = new MapCropModel
                    {
                        cropTransform = crop,
                        plantTransforms = Points("Plants", crop, new Vector3(-2, 0, 1), new Vector3(2, 0, 1)),
                        farmerSpotTransforms = Points("FarmerSpots", crop, new Vector3(-3, 0, -2), new Vector3(-1, 0, -2), new Vector3(1, 0, -2), new Vector3(3, 0, -2)),
                        managerSpotTransforms = Points("ManagerSpots", crop, new Vector3(0, 0, 3), new Vector3(4, 0, 3))
                    };
                    Node("Sign", crop, new Vector3(0, 0, 4));
                }
                var docks = new Transform[DOCKS];
                for (int d = 0; d < DOCKS; d++)
                {
                    docks[d] = Node("Dock" + d, farm, new Vector3(d * 10, 0, 30)).transform;
                    Transform boat = Node("BoatPosition", docks[d], new Vector3(0, 0, 10)).transform;
                    Transform waiting = Node("Waiting", docks[d], new Vector3(0, 0, 6)).transform;
                    Transform[] route = Points("Route", docks[d], new Vector3(0, 0, 2), new Vector3(0, 0, 4));
                    Add<DockController>(docks[d].gameObject, "waitingTransform", waiting, "boatPosition", boat,
                        "toDockRoute", new List<Transform> { route[0], route[1], waiting },
                        "toTerminalRoute", new List<Transform> { boat, route[1], route[0] });
                }
                // The road and warning transforms sit at the farm's origin, while the laboratory,
                // mayor, mechanic and scientist spots are grouped between x 40 and 48.
                map.farms[f] = new MapFarmModel
                {
                    crops = crops,
                    roadTransforms = new[] { Node("Road1", farm, Vector3.zero).transform, Node("Road2", farm, Vector3.zero).transform, Node("RoadWarehouses", farm, Vector3.zero).transform },
                    laboratoryTransform = Node("Laboratory", farm, new Vector3(45, 0, 10)).transform,
                    vehicleTransforms = docks,
                    buildFarmWarningTransform = Node("BuildFarmWarning", farm, new Vector3(15, 0, 0)).transform,
                    fullCropWarningTransform = Node("FullCropWarning", farm, Vector3.zero).transform,
                    fullVehicleWarningTransform = Node("FullVehicleWarning", farm, Vector3.zero).transform,
                    vehicleLineTransform = Node("VehicleLine", farm, Vector3.zero).transform,
                    mayorSpotTransforms = Points("MayorSpots", farm, new Vector3(40, 0, 5), new Vector3(44, 0, 5), new Vector3(48, 0, 5)),
                    mechanicSpotTransform = Node("MechanicSpot", farm, new Vector3(42, 0, 14)).transform,
                    scientistSpotTransform = Node("ScientistSpot", farm, new Vector3(48, 0, 14)).transform
                };
            }
            var silos = new Transform[SILOS];
            for (int s = 0; s < SILOS; s++)
            {
                silos[s] = Node("Silo" + s, map.transform, new Vector3(s * 6, 0, 50)).transform;
                // A silo starts with only its construction node. Program reports ob_silo once an
                // active child of that name appears, and the pool holds an ob_silo prefab.
                Node("TanqueGasolina_Level_0_Construction", silos[s], Vector3.zero);
            }
            map.silos = new MapSilosModel { siloTransforms = silos };
        }

        private void BuildCity()
        {
            // Two landing zones 20 apart at z -60. Each has IN and OUT nodes that Program counts,
            // a Plane node, and a LandingArea under Pads that goes into the list handed to the
            // clients controller.
            Transform city = Node("City", null, Vector3.zero).transform;
            var landingAreas = new List<Transform>();
            for (int z = 0; z < 2; z++)
            {
                Transform zone = Node("LandingZone" + z, city, new Vector3(z * 20, 0, -60)).transform;
                landingZones.Add(zone);
                Node("IN", zone, new Vector3(-3, 0, 0));
                Node("OUT", zone, new Vector3(3, 0, 0));
                Node("Plane", zone, new Vector3(0, 0, -10));
                landingAreas.Add(Node("LandingArea", Node("Pads", zone, Vector3.zero).transform, new Vector3(0, 0, 5)).transform);
            }
            droneBoard = Node("DroneBoard", city, new Vector3(60, 10, 0)).AddComponent<DroneBoardView>();
            droneBoard.gameObject.SetActive(false);
            // Named Underground so Program can tell the clients under it apart from the rest;
            // UndergroundClosed is placed at the same spot.
            undergroundPlaceholder = Node("Underground", city, new Vector3(80, 0, -10));
            normalMoneyPositions = new List<Transform>(Points("MoneyPositions", city, new Vector3(5, 2, 0), new Vector3(15, 2, 0), new Vector3(25, 2, 0)));
            // Field names are passed as strings and must match NewClientsController's fields
            // letter for letter, landingAreaTransfrom included, or GetField finds nothing and the
            // set throws. The lanes put fast cars on z -30 and -34 in opposite directions, mid
            // cars along z -25 and then up to (60, 0, -10), and bridge cars 5 above the ground at
            // z 60 and 64.
            clients = Add<NewClientsController>(city.gameObject,
                "defaultDestination", Node("CityCenter", city, new Vector3(60, 0, -20)).transform,
                "undergroundPlaceholder", undergroundPlaceholder,
                "undergroundPlaceholderZero", Node("UndergroundClosed", city, new Vector3(80, 0, -10)),
                "fxTapArea", Node("TapArea", city, new Vector3(10, 0, 0)),
                "landingAreaTransfrom", landingAreas,
                "fastCarsPositions1", new List<Transform>(Points("FastCars1", city, new Vector3(-50, 0, -30), new Vector3(150, 0, -30))),
                "fastCarsPositions2", new List<Transform>(Points("FastCars2", city, new Vector3(150, 0, -34), new Vector3(-50, 0, -34))),
                "midCarsPositions", new List<Transform>(Points("MidCars", city, new Vector3(-50, 0, -25), new Vector3(60, 0, -25), new Vector3(60, 0, -10))),
                "bridgeCarsPositionsFast", new List<Transform>(Points("BridgeFast", city, new Vector3(-50, 5, 60), new Vector3(150, 5, 60))),
                "bridgeCarsPositionsSlow", new List<Transform>(Points("BridgeSlow", city, new Vector3(150, 5, 64), new Vector3(-50, 5, 64))),
                "droneBoard", droneBoard,
                "normalMoneyPositions", normalMoneyPositions);
            clients.goldBirdPosition = Node("GoldBirdPosition", city, new Vector3(60, 20, 0)).transform;
        }

        // One blank placeholder prefab per name the scripts ask the pool for, with the components, children and clip events they use
        private static void BuildPool()
        {
            // The templates hang under an inactive root, so they are inactive in the hierarchy
            // along with it; the Pool node is made outside this root.
            Transform root = Node("Prefabs", null, Vector3.zero).transform;
            root.gameObject.SetActive(false);
            var prefabs = new List<GameObject>();
            // Each template is created under the root and recorded in the list the GameObjectPool
            // receives at the end, so every Prefab call must come before that.
            GameObject Prefab(string name)
            {
                GameObject go = Node(name, root, Vector3.zero);
                prefabs.Add(go);
                return go;
            }
            var sprites = new List<Sprite> { new Sprite { name = "cat_a" }, new Sprite { name = "cat_b" } };

            var types = new[] { CharacterController.eType.FARMER, CharacterController.eType.MANAGER, CharacterController.eType.MAYOR, CharacterController.eType.MECHANIC, CharacterController.eType.SCIENTIST };
            foreach (CharacterController.eType type in types)
            {
                // Named by the lower-cased type, so FARMER gives farmer. Each gets a Body sprite
                // child, three item children, an Animator and its type.
                GameObject go = Prefab(type.ToString().ToLower());
                Node("Body", go.transform, Vector3.zero).AddComponent<SpriteRenderer>();
                CharacterController character = go.AddComponent<CharacterController>();
                character.items = new[] { Node("Item0", go.transform, Vector3.zero), Node("Item1", go.transform, Vector3.zero), Node("Item2", go.transform, Vector3.zero) };
                character.animator = go.AddComponent<Animator>();
                character.cachedTransform = go.transform;
                character.type = type;
            }
            foreach (FarmStaticModel farm in GameStaticModel.Load().farms)
            {
                for (int level = 0; level <= LEVELS; level++)
                {
                    // Five of each per static farm, from level 0 to LEVELS, named from the farm's
                    // mesh_infix: ob_cultivo_<infix>_0 to ob_cultivo_<infix>_4.
                    Prefab("ob_cultivo_" + farm.mesh_infix + "_" + level);
                    Prefab("ob_laboratorio_" + farm.mesh_infix + "_" + level);
                }
            }
            Prefab("ob_silo");
            Prefab("FX_TargetCrop").AddComponent<ParticleSystem>();
            GameObject passengers = Prefab("ob_passenger_1");
            for (int i = 0; i < 3; i++)
            {
                Node("Passenger" + i, passengers.transform, new Vector3(i * 0.5f, 0, 0));
            }
            for (int level = 1; level <= LEVELS; level++)
            {
                GameObject dock = Prefab("ob_muelle_" + level);
                Node("ob_shadow", dock.transform, Vector3.zero);
                Node("ob_shadow_mirror", dock.transform, Vector3.zero);

                GameObject vehicle = Prefab("vehiculo_" + level);
                // The vehicle's 12-second clip calls its events at 1, 2, 8 and 9 seconds. level is
                // set to level - 1, so vehiculo_1 gets 0.
                Add<CarAirportView>(vehicle, "anim", Anim(vehicle, Clip("vehicle_loop", 12f, 1f, "OnPassengersStartWalkingIn", 2f, "OnPassengersArriveLandingArea", 8f, "OnPassengersStartWalkingOut", 9f, "OnPassengersArriveCar")),
                    "passengersParentOut", Node("PassengersOut", vehicle.transform, Vector3.zero).transform,
                    "passengersParentIn", Node("PassengersIn", vehicle.transform, Vector3.zero).transform).level = level - 1;

                GameObject plane = Prefab("ob_plane_" + level);
                // A 6-second landing clip with events at 0.5, 2, 2.5 and 3.5 seconds.
                Add<NewPlaneController>(plane, "anim", Anim(plane, Clip("plane_landing", 6f, 0.5f, "OnPassengersStartWalkingOut", 2f, "OnPassengersArriveLandingArea", 2.5f, "OnPassengersStartWalkingIn", 3.5f, "OnPassengersArrivePlane")),
                    "passengersParentOut", Node("PassengersOut", plane.transform, Vector3.zero).transform,
                    "passengersParentIn", Node("PassengersIn", plane.transform, Vector3.zero).transform);

                // ShipView sits on a Ship child of the ob_ship prefab, not on its root. Its
                // 10-second clip drops clients at 3, 3.5 and 4 seconds and takes clients at 6.
                GameObject ship = Node("Ship", Prefab("ob_ship_" + level).transform, Vector3.zero);
                Add<ShipView>(ship, "anim", Anim(ship, Clip("ship_arrival", 10f, 3f, "DropClient", 3.5f, "DropClient", 4f, "DropClient", 6f, "TakeClients")));
            }
            for (int i = 0; i < 15; i++)
            {
                // Fifteen car templates, NewCarClient0 to NewCarClient14, each with a 1-second
                // drive clip and a Citizen sprite.
                GameObject car = Prefab("NewCarClient" + i);
                Add<CarClientView>(car, "anim", Anim(car, Clip("car_drive", 1f)), "citizen", Node("Citizen", car.transform, Vector3.zero).AddComponent<SpriteRenderer>(), "sprites", sprites);
            }
            GameObject client = Prefab("NewClient1");
            // The two walk clips are added to the Animation and also handed over as anims; the
            // first of them becomes the default clip.
            var walks = new List<AnimationClip> { Clip("NewClientWalk1", 3f), Clip("NewClientWalk2", 4f) };
            Animation clientAnim = Anim(client, walks[0], walks[1], Clip("NewClientWalkFromCar", 3f),
                Clip("NewClientWalkFromUnderground0", 5f), Clip("NewClientWalkFromUnderground1", 5f), Clip("NewClientWalkFromUnderground2", 5f), Clip("NewClientWalkFromUnderground3", 5f));
            Add<NewClientView>(client, "anim", clientAnim, "citizen", Node("Citizen", client.transform, Vector3.zero).AddComponent<SpriteRenderer>(), "sprites", sprites, "anims", walks);
            GameObject dockClient = Prefab("NewClientDock");
            Add<DockClientView>(dockClient, "sprite", Node("Citizen", dockClient.transform, Vector3.zero).AddComponent<SpriteRenderer>(), "sprites", sprites);

            // Created last, once every template is in the list, on a node outside the inactive
            // root.
            Add<GameObjectPool>(Node("Pool", null, Vector3.zero), "prefabs", prefabs);
        }

        private static GameObject Node(string name, Transform parent, Vector3 localPosition)
        {
            // The parent is set before localPosition, so the position is relative to it; with a
            // null parent it is the world position.
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = localPosition;
            return go;
        }

        // A node with one child per point; returns the children
        private static Transform[] Points(string name, Transform parent, params Vector3[] positions)
        {
            // The container sits at the parent's origin and the points are named P0, P1 and so on,
            // so their positions read as local to the parent.
            Transform node = Node(name, parent, Vector3.zero).transform;
            var points = new Transform[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                points[i] = Node("P" + i, node, positions[i]).transform;
            }
            return points;
        }

        // Adds a behaviour and sets its serialized fields, given as name, value pairs
        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            T component = go.AddComponent<T>();
            // fields alternates name and value, and an odd count throws on fields[i + 1]. GetField
            // finds public or non-public instance fields on T, but not private fields declared in
            // a base class. A name it can't find gives null and SetValue throws, and a value of
            // the wrong type throws too.
            for (int i = 0; i < fields.Length; i += 2)
            {
                typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
            }
            return component;
        }

        private static Animation Anim(GameObject go, params AnimationClip[] clips)
        {
            Animation anim = go.AddComponent<Animation>();
            // The first clip becomes the default, so at least one clip is needed; each clip is
            // then registered under its own name.
            anim.clip = clips[0];
            foreach (AnimationClip clip in clips)
            {
                anim.AddClip(clip, clip.name);
            }
            return anim;
        }

        // A clip of that length whose events are given as time, method name pairs
        private static AnimationClip Clip(string name, float length, params object[] events)
        {
            var clip = new AnimationClip { name = name, length = length };
            for (int i = 0; i < events.Length; i += 2)
            {
                // The times are unboxed as float, so they must be float literals such as 2f; a
                // boxed int such as 2 throws InvalidCastException.
                clip.AddEvent(new AnimationEvent { time = (float)events[i], functionName = (string)events[i + 1] });
            }
            return clip;
        }
    }
}
