/*
 * Animates the ambient life around the farm: walkers and cars that answer taps, background traffic
 * on highways and bridges, looping airport vehicles, walkers from the underground, planes and dock
 * trips. Awake publishes a static instance and starts endless coroutines. Most of them wait for
 * GameObjectPool, then spawn pooled objects on random timers that get shorter as clientsComing
 * grows. AddNewClient raises that count on each tap, and CarsAnimations resets all tap state once
 * taps stop for two seconds. The underground spawner, GetRandomTerminalTransform and
 * GetRandomLandingAreaTransform read the GameController and FarmModel that RefreshLandingAreasCars
 * stores. Other views hand slots back through RemoveCar, RemovePlane, RemoveUsedLandingArea and
 * ClearNormalMoneyPosition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
    public class NewClientsController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the last instance to wake is the one reached; NewPlaneController
        /// calls RemovePlane through it.
        /// </summary>
        public static NewClientsController instance;

        /// <summary>
        /// Stored by RefreshLandingAreasCars. GetRandomTerminalTransform dereferences it, and the
        /// underground spawner spawns nobody while it is null.
        /// </summary>
        private GameController _gameController;

        [SerializeField] private Transform defaultDestination;
        [SerializeField] private GameObject undergroundPlaceholder;
        [SerializeField] private GameObject undergroundPlaceholderZero;
        [SerializeField] private GameObject fxTapArea;
        [SerializeField]
        private List<Transform> landingAreaTransfrom = new List<Transform>();
        [SerializeField]
        private List<Transform> fastCarsPositions1 = new List<Transform>();
        [SerializeField]
        private List<Transform> fastCarsPositions2 = new List<Transform>();
        [SerializeField]
        private List<Transform> midCarsPositions = new List<Transform>();
        [SerializeField]
        private List<Transform> bridgeCarsPositionsFast = new List<Transform>();
        [SerializeField]
        private List<Transform> bridgeCarsPositionsSlow = new List<Transform>();

        /// <summary>
        /// Clients travelling in tap cars; each one shortens the wait in every spawn loop. It is
        /// zeroed when taps stop and lowered by RemoveCar.
        /// </summary>
        private int clientsComing;
        /// <summary>
        /// Walkers still queued for CivilsAnimations; wherever it is decremented it is clamped to
        /// 0..200.
        /// </summary>
        private int clientsWalking;
        /// <summary>
        /// Time.time of the latest AddNewClient; CarsAnimations clears all tap state once more than
        /// 2 seconds have passed since then.
        /// </summary>
        public float lastTap;
        /// <summary>
        /// Tap effects currently alive; EmitAndDisableFX allows at most 5.
        /// </summary>
        private int fxTapCount;
        private float lastFXTap;

        /// <summary>
        /// One waiting car per tapped destination; destinationsList is added to, removed from and
        /// reset together with these keys, so it can be indexed at random.
        /// </summary>
        private Dictionary<Transform, CarClientView> cars = new Dictionary<Transform, CarClientView>();
        private List<Transform> destinationsList = new List<Transform>();
        /// <summary>
        /// Every destination tapped since the last reset, each listed once.
        /// </summary>
        private List<Transform> walkDestinationsList = new List<Transform>();
        /// <summary>
        /// Random.Range with ints excludes the maximum, so the pool names drawn are NewCarClient0
        /// to NewCarClient14.
        /// </summary>
        private int carsModelsAmount = 15;

        List<DockController> docks = new List<DockController>();

        public Transform goldBirdPosition;

        [SerializeField] private DroneBoardView droneBoard;

        private FarmModel farmModelReference;

        [SerializeField]
        private List<Transform> normalMoneyPositions = new List<Transform>();

        List<NewClientView> undergroundClients = new List<NewClientView>();

        /// <summary>
        /// Phase slot for each airport vehicle index 0..13, multiplied by timeBetweenVehicles to
        /// stagger their loops; for example index 1 has slot 8, which gives an offset of 24
        /// seconds. Its 14 entries match the upper bound of the cleanup loop in
        /// RefreshLandingAreasCarsRoutine.
        /// </summary>
        List<int> vehiclesTimming = new List<int> { 0, 8, 4, 11, 2, 6, 12, 3, 9, 5, 13, 1, 10, 7 };

        float timeBetweenVehicles = 3f;

        /// <summary>
        /// Airport vehicle view for each vehicle index that is currently spawned.
        /// </summary>
        Dictionary<int, CarAirportView> carAirportDict = new Dictionary<int, CarAirportView>();

        /// <summary>
        /// Landing areas handed out by GetRandomLandingAreaTransform and not yet given back through
        /// RemoveUsedLandingArea.
        /// </summary>
        List<Transform> usedLandingAreas = new List<Transform>();

        /// <summary>
        /// Filled on first use with one VehiclePosition per map crop, in the same order as
        /// cropLevels.
        /// </summary>
        List<Transform> terminalsForTransports = new List<Transform>();

        List<NewPlaneController> activePlanes = new List<NewPlaneController>();

        float docksWaitTime = 8f;

        /// <summary>
        /// Money slot state: a missing key means never used, false means taken, and true means
        /// released and free to reuse.
        /// </summary>
        private Dictionary<Transform, bool> avaliableMoneyPositions = new Dictionary<Transform, bool>();

        /// <summary>
        /// Starts six endless loops. Five of them poll until the pool exists; DocksRoutine does
        /// nothing until docks are registered.
        /// </summary>
        private void Awake()
        {
            instance = this;
            StartCoroutine("CarsAnimations");

            StartCoroutine("CivilsAnimations");

            StartCoroutine("FastCarsAnimations");
            StartCoroutine("SlowCarsAnimationsUp");
            StartCoroutine("FastCarsAnimationsUp");

            StartCoroutine("DocksRoutine");
        }

        /// <summary>
        /// Disables every airport vehicle and active plane and forgets docks and used landing
        /// areas. It stops no coroutine, so a running RefreshLandingAreasCarsRoutine spawns
        /// vehicles again on its next 2-second pass.
        /// </summary>
        public void ClearAll()
        {
            foreach (int key in carAirportDict.Keys)
            {
                carAirportDict[key].Disable();
            }

            carAirportDict = new Dictionary<int, CarAirportView>();

            usedLandingAreas = new List<Transform>();

            for (int i = 0; i < activePlanes.Count; i++)
            {
                activePlanes[i].Disable();
            }

            activePlanes = new List<NewPlaneController>();

            docks = new List<DockController>();
        }

        /// <summary>
        /// Records the tap and its destination. Then a coin flip decides the client's path: either
        /// one more queued walker, or a seat in the car for this destination, which is taken from
        /// the pool on the first tap there.
        /// </summary>
        public void AddNewClient(Transform destination)
        {
            lastTap = Time.time;

            if (!walkDestinationsList.Contains(destination))
            {
                walkDestinationsList.Add(destination);
            }

            // The float Random.Range includes both ends, so this is a 50/50 split between walking
            // and riding.
            if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
            {
                clientsWalking++;
            }
            else
            {
                if (!cars.ContainsKey(destination))
                {
                    GameObject carObject = GameObjectPool.instance.getObject("NewCarClient" + UnityEngine.Random.Range(0, carsModelsAmount), true);
                    if (carObject != null)
                    {
                        CarClientView car = carObject.GetComponent<CarClientView>();
                        car.Initialize(destination);
                        car.AddClient();
                        cars.Add(destination, car);
                        destinationsList.Add(destination);
                    }
                }
                else
                {
                    cars[destination].AddClient();
                }
                // Raising this count makes all spawn loops hurry, because each of them subtracts a
                // multiple of it from its wait time.
                clientsComing += 1;
            }

            // Started on every tap; the coroutine decides by itself whether an effect actually
            // plays.
            StartCoroutine("EmitAndDisableFX");
        }

        /// <summary>
        /// Plays at most one burst every 0.2 seconds and keeps at most 5 alive, returning each one
        /// to the pool after 1 second. A throttled call ends at once without yielding.
        /// </summary>
        IEnumerator EmitAndDisableFX()
        {
            if (fxTapCount < 5 && Time.time > lastFXTap + 0.2f)
            {
                lastFXTap = Time.time;
                fxTapCount += 1;

                GameObject go = GameObjectPool.instance.getObject("FX_TargetCrop", true);
                go.transform.position = fxTapArea.transform.position;
                go.GetComponent<ParticleSystem>().Play();

                yield return new WaitForSeconds(1f);

                GameObjectPool.instance.unloadObject(go, true);
                fxTapCount -= 1;
            }
        }

        /// <summary>
        /// Called with the number of clients a car delivered, and subtracts it from both counters.
        /// Only clientsWalking is clamped afterwards. Unknown destinations are ignored.
        /// </summary>
        public void RemoveCar(Transform destination, int clients)
        {
            if (cars.ContainsKey(destination))
            {
                clientsComing -= clients;
                cars.Remove(destination);
                destinationsList.Remove(destination);
                clientsWalking -= clients;

                clientsWalking = Mathf.Clamp(clientsWalking, 0, 200);
            }
        }

        /// <summary>
        /// Spawns one walker per pass while any client is pending. The walker heads to a random car
        /// destination if one exists, otherwise to a random tapped destination.
        /// </summary>
        private IEnumerator CivilsAnimations()
        {
            while (GameObjectPool.instance == null)
            {
                yield return new WaitForSeconds(0.2f);
            }

            while (true)
            {
                if (clientsComing > 0 || clientsWalking > 0)
                {
                    // A pass can run on clientsComing alone, so the clamp keeps this count at zero
                    // or above.
                    clientsWalking--;
                    clientsWalking = Mathf.Clamp(clientsWalking, 0, 200);

                    GameObject go = GameObjectPool.instance.getObject("NewClient1", true);
                    if (go != null)
                    {
                        NewClientView presentation = go.GetComponent<NewClientView>();

                        Transform destinationTransform = walkDestinationsList[UnityEngine.Random.Range(0, walkDestinationsList.Count)];
                        if (destinationsList.Count > 0)
                        {
                            destinationTransform = destinationsList[UnityEngine.Random.Range(0, destinationsList.Count)];
                        }

                        presentation.PlayAndDisable(destinationTransform, null);
                    }
                    float randomTime = UnityEngine.Random.Range(0.7f, 1.8f);
                    // The wait is 0.7 to 1.8 seconds minus 0.5 per incoming client, clamped to
                    // 0.25..10; for example 1.2 with 2 clients gives 0.2, which is raised to 0.25.
                    // It is recomputed every frame, so new taps shorten a wait already under way.
                    float waitTime = Mathf.Clamp(randomTime - clientsComing * 0.5f, 0.25f, 10f);
                    float timeAmount = 0f;
                    while (timeAmount < waitTime)
                    {
                        timeAmount += Time.deltaTime;
                        waitTime = Mathf.Clamp(randomTime - clientsComing * 0.5f, 0.25f, 10f);
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Serves both as the tap timeout and as the dispatcher that sends waiting tap cars on
        /// their route.
        /// </summary>
        private IEnumerator CarsAnimations()
        {
            while (GameObjectPool.instance == null)
            {
                yield return new WaitForSeconds(0.2f);
            }

            while (true)
            {
                // More than 2 seconds without a tap: waiting cars go back to the pool and every
                // tap counter and list starts over.
                if (Time.time > lastTap + 2)
                {
                    foreach (Transform destination in cars.Keys)
                    {
                        GameObjectPool.instance.unloadObject(
                            cars[destination].gameObject,
                            true
                        );
                    }
                    cars = new Dictionary<Transform, CarClientView>();

                    clientsComing = 0;
                    clientsWalking = 0;

                    walkDestinationsList = new List<Transform>();
                    destinationsList = new List<Transform>();
                }

                // With cars waiting, a random one is sent along its destination's
                // AutopistaPositions1 and AutopistaPositions2 waypoints; the same car can be
                // chosen again on a later pass.
                if (cars.Count > 0)
                {
                    Transform dest = destinationsList[UnityEngine.Random.Range(0, destinationsList.Count)];

                    List<Transform> citiPositions = new List<Transform>(dest.Find("AutopistaPositions1").GetComponentsInChildren<Transform>());
                    List<Transform> citiPositions2 = new List<Transform>(dest.Find("AutopistaPositions2").GetComponentsInChildren<Transform>());

                    // GetComponentsInChildren also returns the container's own Transform first, so
                    // dropping index 0 leaves only the waypoint children.
                    citiPositions.RemoveAt(0);
                    citiPositions2.RemoveAt(0);
                    cars[dest].StartTravel(citiPositions, citiPositions2);
                }
                else
                {
                    // With no tap car waiting, a decorative car drives the mid route to the
                    // default destination instead.
                    GameObject carObject = GameObjectPool.instance.getObject("NewCarClient" + UnityEngine.Random.Range(0, carsModelsAmount), true);
                    if (carObject != null)
                    {
                        CarClientView car = carObject.GetComponent<CarClientView>();
                        car.Initialize(defaultDestination);
                        car.StartTravelMid(midCarsPositions);
                    }
                }
                float randomTime = UnityEngine.Random.Range(3.6f, 11.4f);
                // The wait is 3.6 to 11.4 seconds minus 1.5 per incoming client, clamped to
                // 0.95..10; for example 6 with 3 clients gives 1.5 seconds.
                float waitTime = Mathf.Clamp(randomTime - clientsComing * 1.5f, 0.95f, 10f);
                float timeAmount = 0f;
                while (timeAmount < waitTime)
                {
                    timeAmount += Time.deltaTime;
                    waitTime = Mathf.Clamp(randomTime - clientsComing * 1.5f, 0.95f, 10f);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Background highway traffic: each car takes route 1 with 72% probability and otherwise
        /// route 2.
        /// </summary>
        private IEnumerator FastCarsAnimations()
        {
            while (GameObjectPool.instance == null)
            {
                yield return new WaitForSeconds(0.2f);
            }

            while (true)
            {
                GameObject carObject = GameObjectPool.instance.getObject("NewCarClient" + UnityEngine.Random.Range(0, carsModelsAmount), true);
                if (carObject != null)
                {
                    CarClientView car = carObject.GetComponent<CarClientView>();
                    car.Initialize(defaultDestination);

                    if (UnityEngine.Random.Range(0f, 1f) < 0.72f)
                    {
                        car.StartTravelFast(fastCarsPositions1);
                    }
                    else
                    {
                        car.StartTravelFast(fastCarsPositions2);
                    }
                }


                float randomTime = UnityEngine.Random.Range(0.9f, 6.8f);
                // The wait is 0.9 to 6.8 seconds minus 0.65 per incoming client, clamped to
                // 0.3..10.
                float waitTime = Mathf.Clamp(randomTime - clientsComing * 0.65f, 0.3f, 10f);
                float timeAmount = 0f;
                while (timeAmount < waitTime)
                {
                    timeAmount += Time.deltaTime;
                    waitTime = Mathf.Clamp(randomTime - clientsComing * 0.65f, 0.3f, 10f);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Fast bridge traffic, spawned regardless of taps but sped up by them.
        /// </summary>
        private IEnumerator FastCarsAnimationsUp()
        {
            while (GameObjectPool.instance == null)
            {
                yield return new WaitForSeconds(0.2f);
            }

            while (true)
            {

                GameObject carObject = GameObjectPool.instance.getObject("NewCarClient" + UnityEngine.Random.Range(0, carsModelsAmount), true);
                if (carObject != null)
                {
                    CarClientView car = carObject.GetComponent<CarClientView>();
                    car.Initialize(defaultDestination);

                    car.StartTravelUpFast(bridgeCarsPositionsFast);
                }



                float randomTime = UnityEngine.Random.Range(0.6f, 8.2f);
                // The wait is 0.6 to 8.2 seconds minus 0.45 per incoming client, clamped to
                // 0.35..10.
                float waitTime = Mathf.Clamp(randomTime - clientsComing * 0.45f, 0.35f, 10f);
                float timeAmount = 0f;
                while (timeAmount < waitTime)
                {
                    timeAmount += Time.deltaTime;
                    waitTime = Mathf.Clamp(randomTime - clientsComing * 0.45f, 0.35f, 10f);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Slow bridge traffic with the longest base interval of the background loops.
        /// </summary>
        private IEnumerator SlowCarsAnimationsUp()
        {
            while (GameObjectPool.instance == null)
            {
                yield return new WaitForSeconds(0.2f);
            }

            while (true)
            {

                GameObject carObject = GameObjectPool.instance.getObject("NewCarClient" + UnityEngine.Random.Range(0, carsModelsAmount), true);
                if (carObject != null)
                {
                    CarClientView car = carObject.GetComponent<CarClientView>();
                    car.Initialize(defaultDestination);

                    car.StartTravelUpSlow(bridgeCarsPositionsSlow);
                }



                float randomTime = UnityEngine.Random.Range(5.8f, 10.4f);
                // The wait is 5.8 to 10.4 seconds minus 0.95 per incoming client, clamped to
                // 0.9..10.
                float waitTime = Mathf.Clamp(randomTime - clientsComing * 0.95f, 0.9f, 10f);
                float timeAmount = 0f;
                while (timeAmount < waitTime)
                {
                    timeAmount += Time.deltaTime;
                    waitTime = Mathf.Clamp(randomTime - clientsComing * 0.95f, 0.9f, 10f);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        public void RefreshUnderground(FarmSystem farmSystem)
        {
            // Each call starts another routine, so calling it twice runs two spawners side by
            // side.
            StartCoroutine(RefreshUndergroundRoutine(farmSystem));
        }

        /// <summary>
        /// Waits for farm model 0 and its UNLOCK_MANAGER research, shows the zero placeholder until
        /// that research reaches level 1, and then spawns walkers from the underground for as long
        /// as it stays unlocked.
        /// </summary>
        private IEnumerator RefreshUndergroundRoutine(FarmSystem farmSystem)
        {
            FarmModel farmModel = farmSystem.GetModel(0);
            while (farmModel == null)
            {
                yield return new WaitForEndOfFrame();
                farmModel = farmSystem.GetModel(0);
            }

            ResearchModel underGround = farmModel.GetResearch("UNLOCK_MANAGER");
            while (underGround == null)
            {
                yield return new WaitForSeconds(0.1f);
                underGround = farmModel.GetResearch("UNLOCK_MANAGER");
            }

            undergroundPlaceholder.SetActive(false);
            undergroundPlaceholderZero.SetActive(true);

            // Polled every 0.1 seconds, because nothing here notifies the routine when the level
            // changes.
            while (underGround.dynamicModel.level <= 0)
            {
                yield return new WaitForSeconds(0.1f);
            }

            undergroundPlaceholder.SetActive(true);
            undergroundPlaceholderZero.SetActive(false);

            while (true)
            {
                // If the level falls back to 0 or below, walkers still out are stopped and
                // returned to the pool, and the placeholders swap back.
                while (underGround.dynamicModel.level <= 0)
                {
                    if (undergroundClients.Count > 0)
                    {
                        for (int i = 0; i < undergroundClients.Count; i++)
                        {
                            undergroundClients[i].StopAllCoroutines();
                            GameObjectPool.instance.unloadObject(undergroundClients[i].gameObject, true);
                        }
                        undergroundClients = new List<NewClientView>();
                    }


                    if (undergroundPlaceholder.activeSelf)
                    {
                        undergroundPlaceholder.SetActive(false);
                        undergroundPlaceholderZero.SetActive(true);
                    }
                    yield return new WaitForSeconds(0.1f);
                }

                undergroundPlaceholder.SetActive(true);
                undergroundPlaceholderZero.SetActive(false);

                float randomTime = UnityEngine.Random.Range(4f, 10.2f);
                // Plant output per second, clamped to 0..100, sets the spawn pace.
                float plantsIncrease = Mathf.Clamp(farmModel.GetPlantsIncreasePerSec(), 0f, 100f);
                // This first value only lets the wait loop start. After the first frame the loop
                // replaces it with randomTime minus rate/15, clamped to 0.7..10; for example 6
                // seconds at 30 plants per second gives 4 seconds.
                float waitTime = Mathf.Clamp(randomTime - plantsIncrease * 0.18f, 0.18f, 10f);
                float timeAmount = 0f;
                // Spawns only when the farm produces and a GameController has been supplied. The
                // target crop is drawn uniformly among unlocked crops, which have a level above
                // -1.
                if (plantsIncrease > 0 && _gameController != null)
                {
                    int cropLenght = farmModelReference.dynamicModel.cropLevels.Count;

                    List<int> validCrops = new List<int>();

                    for (int i = 0; i < cropLenght; i++)
                    {
                        if (farmModelReference.dynamicModel.cropLevels[i] > -1)
                        {
                            validCrops.Add(i);
                        }
                    }

                    int targetCrop = validCrops[UnityEngine.Random.Range(0, validCrops.Count)];

                    GameObject go = GameObjectPool.instance.getObject("NewClient1", true);
                    if (go != null)
                    {
                        NewClientView presentation = go.GetComponent<NewClientView>();
                        presentation.WalkFromUnderground(undergroundPlaceholder.transform, targetCrop);
                        // Tracked so that a relock can recall the walker;
                        // OnUndergroundClientArrive takes it off the list.
                        undergroundClients.Add(presentation);
                    }
                }

                while (timeAmount < waitTime)
                {
                    timeAmount += Time.deltaTime;
                    waitTime = Mathf.Clamp(randomTime - plantsIncrease / 15f, 0.7f, 10f);
                    yield return new WaitForEndOfFrame();
                }

            }

        }

        /// <summary>
        /// A walker that reaches its crop leaves tracking, so a later relock does not unload it.
        /// </summary>
        public void OnUndergroundClientArrive(NewClientView client)
        {
            if (undergroundClients.Contains(client))
            {
                undergroundClients.Remove(client);
            }
        }

        /// <summary>
        /// Stores the GameController used by the other helpers and starts the vehicle sync loop;
        /// each call starts another loop.
        /// </summary>
        public void RefreshLandingAreasCars(FarmSystem farmSystem, GameController gameController)
        {
            _gameController = gameController;

            StartCoroutine(RefreshLandingAreasCarsRoutine(farmSystem));
        }

        /// <summary>
        /// Every 2 seconds, matches the airport vehicles with the farm model. An index with a level
        /// of 0 or more gets a vehiculo_(level+1) view if it has none. A view whose level differs
        /// is asked to disable itself. Indices at or above the vehicle count are removed.
        /// </summary>
        private IEnumerator RefreshLandingAreasCarsRoutine(FarmSystem farmSystem)
        {
            FarmModel farmModel = farmSystem.GetModel(0);
            while (farmModel == null)
            {
                yield return new WaitForEndOfFrame();
                farmModel = farmSystem.GetModel(0);
            }

            farmModelReference = farmModel;

            int numVehicles = farmModel.GetNumVehicles();

            // Shared time origin, so that all vehicles loop in step with one another.
            float startAnimationsTime = Time.time;

            while (true)
            {
                numVehicles = farmModel.GetNumVehicles();

                for (int i = 0; i < numVehicles; i++)
                {
                    int carLevel = farmModel.GetVehicleLevel(i);
                    if (carLevel >= 0)
                    {
                        if (!carAirportDict.ContainsKey(i))
                        {
                            GameObject go = GameObjectPool.instance.getObject("vehiculo_" + (carLevel + 1), true);
                            CarAirportView carAirport = go.GetComponent<CarAirportView>();

                            // Moves the origin forward by whole cycles of this vehicle. For
                            // example, with a 40-second cycle, origin 0 and time 95, the origin
                            // ends at 80, masterTime is 15, and index 2 (slot 4) starts at 4*3+15
                            // = 27 seconds.
                            while (Time.time > startAnimationsTime + carAirport.totalCicleDuration())
                            {
                                startAnimationsTime += carAirport.totalCicleDuration();
                            }

                            float masterTime = Time.time - startAnimationsTime;

                            carAirport.PlayLoop(vehiclesTimming[i] * timeBetweenVehicles + masterTime);

                            carAirportDict.Add(i, carAirport);
                        }
                        else
                        {
                            CarAirportView carAirport = carAirportDict[i];

                            if (carAirport.level != carLevel)
                            {
                                carAirport.SetToDisable(i);
                            }
                        }
                    }
                }

                // 14 is the highest vehicle count, matching the length of vehiclesTimming.
                for (int i = numVehicles; i < 14; i++)
                {
                    if (carAirportDict.ContainsKey(i))
                    {
                        carAirportDict[i].Disable();
                        carAirportDict.Remove(i);
                    }

                }
                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Drops the entry so that the next pass of the sync loop spawns a fresh view at the
        /// current level. The index must be present, or the dictionary lookup throws.
        /// </summary>
        public void RenewCar(int index)
        {
            carAirportDict[index].Disable();
            carAirportDict.Remove(index);
        }

        /// <summary>
        /// Only the first ceil(vehicles/2) areas are in use; for example 5 vehicles open 3. Returns
        /// a random free one and marks it used, or null when all are taken. The caller gives it
        /// back through RemoveUsedLandingArea. It needs farmModelReference to be set.
        /// </summary>
        public Transform GetRandomLandingAreaTransform()
        {
            int avaliableLandingAreas = Mathf.CeilToInt(farmModelReference.GetNumVehicles() / 2f);

            List<Transform> avaliableLandingTransforms = new List<Transform>();

            for (int i = 0; i < landingAreaTransfrom.Count && i < avaliableLandingAreas; i++)
            {
                if (!usedLandingAreas.Contains(landingAreaTransfrom[i]))
                {
                    avaliableLandingTransforms.Add(landingAreaTransfrom[i]);
                }
            }

            if (avaliableLandingTransforms.Count > 0)
            {
                Transform landingAreaTransfrom = avaliableLandingTransforms[UnityEngine.Random.Range(0, avaliableLandingTransforms.Count)];
                usedLandingAreas.Add(landingAreaTransfrom);
                return landingAreaTransfrom;
            }

            return null;
        }

        public void RemoveUsedLandingArea(Transform landingArea)
        {
            usedLandingAreas.Remove(landingArea);
        }

        public Transform GetRandomTerminalTransform()
        {
            MapController mapController = _gameController.mapController;
            MapFarmModel mapFarm = mapController.farms[0];

            // Built once from farm 0's crops, and not rebuilt later.
            if (terminalsForTransports.Count == 0)
            {
                for (int i = 0; i < mapFarm.crops.Length; i++)
                {
                    terminalsForTransports.Add(mapFarm.crops[i].cropTransform.Find("VehiclePosition"));
                }
            }

            int cropLenght = farmModelReference.dynamicModel.cropLevels.Count;

            List<int> validCrops = new List<int>();

            // Each unlocked crop is listed level+1 times, which weights the choice. For example
            // levels [2,0,-1] give [0,0,0,1], so crop 0 is chosen 75% of the time and crop 2
            // never.
            for (int i = 0; i < cropLenght; i++)
            {
                if (farmModelReference.dynamicModel.cropLevels[i] > -1)
                {
                    for (int k = 0; k <= farmModelReference.dynamicModel.cropLevels[i]; k++)
                    {
                        validCrops.Add(i);
                    }
                }

            }

            int targetCrop = validCrops[UnityEngine.Random.Range(0, validCrops.Count)];

            return terminalsForTransports[targetCrop];
        }

        /// <summary>
        /// The plane prefab follows the farm level; level 0 uses ob_plane_1. The plane stays in
        /// activePlanes until it removes itself or ClearAll runs.
        /// </summary>
        public void ShowPlaneAnimation(Transform planeParent)
        {
            int farmIndex = farmModelReference.dynamicModel.level;
            GameObject planeObject = GameObjectPool.instance.getObject("ob_plane_" + (farmIndex + 1), true);
            if (planeObject != null)
            {
                NewPlaneController plane = planeObject.GetComponent<NewPlaneController>();
                plane.StartAnimation(planeParent);
                activePlanes.Add(plane);
            }
        }

        public void RemovePlane(NewPlaneController plane)
        {
            activePlanes.Remove(plane);
        }

        /// <summary>
        /// Returns false and changes nothing for a dock already registered.
        /// </summary>
        public bool AddDock(DockController dock)
        {
            if (docks.Contains(dock)) return false;

            docks.Add(dock);
            return true;
        }

        public void RemoveDock(DockController dock)
        {
            docks.Remove(dock);
        }

        /// <summary>
        /// Each pass sends one random dock to a weighted terminal, then waits (8 + 0..6) seconds
        /// divided by the dock count. With 2 docks and a draw of 2, dispatches come every 5
        /// seconds, and each dock goes about every 10.
        /// </summary>
        private IEnumerator DocksRoutine()
        {
            while (true)
            {
                if (docks.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, docks.Count);
                    docks[index].WalkToDock(GetRandomTerminalTransform());
                    yield return new WaitForSeconds((docksWaitTime + UnityEngine.Random.Range(0f, 6f)) / docks.Count);
                }
                else
                {
                    yield return new WaitForSeconds(1f);
                }
            }
        }

        /// <summary>
        /// Forwards the drone to the board view so it can show the golden bird.
        /// </summary>
        public void AnimateBoard(DroneController drone)
        {
            droneBoard.EnableGoldenBird(drone);
        }

        public void StopBoard()
        {
            droneBoard.DisableGoldenBird();
        }

        /// <summary>
        /// Makes up to 10 random draws. A slot never seen before is claimed by adding it as false,
        /// and a known slot is reused only if it has been released. Draws can repeat, so the method
        /// can return null even when a free slot exists.
        /// </summary>
        public Transform GetNormalMoneyPosition()
        {
            for (int i = 0; i < 10; i++)
            {
                int random = UnityEngine.Random.Range(0, normalMoneyPositions.Count);

                if (!avaliableMoneyPositions.ContainsKey(normalMoneyPositions[random]))
                {
                    avaliableMoneyPositions.Add(normalMoneyPositions[random], false);
                    return normalMoneyPositions[random];
                }
                else if (avaliableMoneyPositions[normalMoneyPositions[random]])
                {
                    avaliableMoneyPositions[normalMoneyPositions[random]] = false;
                    return normalMoneyPositions[random];
                }
            }

            return null;
        }

        /// <summary>
        /// Marks a slot free for reuse; transforms never handed out are ignored.
        /// </summary>
        public void ClearNormalMoneyPosition(Transform trns)
        {
            if (avaliableMoneyPositions.ContainsKey(trns))
            {
                avaliableMoneyPositions[trns] = true;
            }
        }

    }
}
