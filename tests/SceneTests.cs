/*
 * Runs the example scene frame by frame through EngineLoop and checks what the player sees. That
 * covers the state loaded at start and saved on quit, map meshes picked from levels, characters'
 * actions as the crop and resistance change, and the traffic of cars, clients, planes, ships and
 * passengers. Most tests start from Scene.ProgressedState and poll with TestGame.RunUntil, which
 * steps 0.05 s frames until a condition holds or the time runs out; TestGame seeds
 * UnityEngine.Random with 11 before building the scene.
 */
using System.Linq;
using IdleCats.Example;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using zaltanix.idlecats;
using Action = zaltanix.idlecats.CharacterController.eAction;
using CharacterController = zaltanix.idlecats.CharacterController;
using Object = UnityEngine.Object;

namespace IdleCats.Tests
{
    public class SceneTests
    {
        [Fact]
        public void TheStartLoadsThePlayersStateAndQuitSavesIt()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                Assert.Equal(1, test.game.model.GetResearchByTemplateId("MECHANIC").level);
                Assert.Equal(new[] { 2, 1, 0, -1 }, test.farm.dynamicModel.cropLevels);
                test.farm.dynamicModel.plants = 321;
                // The last /User/SaveData sent after Quit is parsed back and must hold the plants
                // set just before it.
                EngineLoop.Quit();

                var saved = JsonConvert.DeserializeObject<GameDynamicModel>(test.server.requests.Last(r => r.command == "/User/SaveData").parameters["body"]);
                Assert.Equal(321, saved.farms[0].plants);
            }
        }

        [Fact]
        public void TheMapIsPlacedForTheFarmsLevelsRefreshedAndCleared()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                MapController map = test.scene.map;
                MapFarmModel farm0 = map.farms[0], farm1 = map.farms[1];
                // Child 7 of a crop is its mesh, named after level + 1: levels 2, 1, 0 and -1 give
                // tomato_3 down to tomato_0.
                Assert.Equal(new[] { "ob_cultivo_tomato_3", "ob_cultivo_tomato_2", "ob_cultivo_tomato_1", "ob_cultivo_tomato_0" }, farm0.crops.Select(c => c.cropTransform.GetChild(7).name));
                Assert.Equal("ob_laboratorio_tomato_2", farm0.laboratoryTransform.GetChild(0).name);
                // Child 3 of a vehicle transform is the dock mesh, and the dock at index 1 shows
                // the mirrored shadow and hides the plain one.
                Transform dock1 = farm0.vehicleTransforms[1].GetChild(3);
                Assert.Equal("ob_muelle_1", dock1.name);
                Assert.True(dock1.Find("ob_shadow_mirror").gameObject.activeSelf && !dock1.Find("ob_shadow").gameObject.activeSelf);
                Assert.False(farm0.buildFarmWarningTransform.gameObject.activeSelf);
                // Farm 1 shows no crops, its laboratory at banana_0 and the build warning, while
                // farm 2 keeps its warning hidden.
                Assert.All(farm1.crops, c => Assert.False(c.cropTransform.gameObject.activeSelf));
                Assert.Equal("ob_laboratorio_banana_0", farm1.laboratoryTransform.GetChild(0).name);
                Assert.True(farm1.buildFarmWarningTransform.gameObject.activeSelf);
                Assert.False(map.farms[2].buildFarmWarningTransform.gameObject.activeSelf);
                // Two silos have their ob_silo mesh, and the third shows a construction object
                // instead.
                Assert.Equal(new[] { true, true, false }, map.silos.siloTransforms.Select(s => s.Find("ob_silo") != null));
                Assert.True(map.silos.siloTransforms[2].Find("TanqueGasolina_Level_0_Construction").gameObject.activeSelf);

                // Raising crop 3 from -1 to 0 must swap its mesh to tomato_1 while the child count
                // stays 8, so the old mesh is replaced, not kept beside the new one. Vehicle level
                // 2 likewise gives ob_muelle_3 with 4 children.
                test.farm.dynamicModel.cropLevels[3] = 0;
                test.game.mapSystem.RefreshMapCrop(test.farm, 3);
                Assert.Equal("ob_cultivo_tomato_1", farm0.crops[3].cropTransform.GetChild(7).name);
                Assert.Equal(8, farm0.crops[3].cropTransform.childCount);
                test.farm.dynamicModel.vehicleLevels[0] = 2;
                test.game.mapSystem.RefreshMapShippingDepot(test.farm, 0);
                Assert.Equal("ob_muelle_3", farm0.vehicleTransforms[0].GetChild(3).name);
                Assert.Equal(4, farm0.vehicleTransforms[0].childCount);

                // Clearing removes every mesh the map added, so crops go back to their 7 fixed
                // children, laboratories to none and vehicles to 3, and the silo meshes are
                // hidden.
                test.game.mapSystem.ClearMap();
                Assert.All(farm0.crops, c => Assert.Equal(7, c.cropTransform.childCount));
                Assert.Equal(0, farm0.laboratoryTransform.childCount);
                Assert.Equal(3, farm0.vehicleTransforms[0].childCount);
                Assert.False(map.silos.siloTransforms[1].Find("ob_silo").gameObject.activeSelf);
            }
        }

        [Fact]
        public void ANewPlayerHasTwoFarmersOnItsFirstCropAndNoOneElse()
        {
            using (TestGame test = new TestGame().Start(null))
            {
                // A new player's first crop is at level 0, so its mesh is tomato_1. With only two
                // farmers, 5 s of frames must leave both Idle.
                Assert.Equal("ob_cultivo_tomato_1", test.scene.map.farms[0].crops[0].cropTransform.GetChild(7).name);
                Assert.Equal(new[] { CharacterController.eType.FARMER, CharacterController.eType.FARMER }, test.game.characterSystem.characters.Select(c => c.type));
                EngineLoop.Run(5f, 0.05f);
                Assert.All(test.game.characterSystem.characters, c => Assert.Equal(Action.Idle, c.currentAction));
            }
        }

        [Fact]
        public void CharactersWorkWhileTheCropGrowsAndTireWhenResistanceIsLow()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                var characters = test.game.characterSystem.characters;
                var farmers = characters.Where(c => c.type == CharacterController.eType.FARMER).ToList();
                Assert.Equal(6, farmers.Count);
                Assert.Equal(3, characters.Count(c => c.type == CharacterController.eType.MANAGER));
                Assert.Single(characters, c => c.type == CharacterController.eType.MAYOR);
                Assert.Same(test.farm.scientist, characters.Single(c => c.type == CharacterController.eType.SCIENTIST));
                // One second in, every farmer is working, and the animator has received the
                // matching trigger.
                EngineLoop.Run(1f, 0.05f);
                Assert.All(farmers, c => Assert.Contains(c.currentAction, new[] { Action.Work1, Action.Work2 }));
                Assert.Equal("Work1", farmers.First(c => c.currentAction == Action.Work1).animator.lastTrigger);

                // Filling the plants to maxPlants with resistance 5 must stop every farmer within
                // 12 s, at least one as Tired. Putting resistance back at 100 returns all farmers
                // to Idle within a single 0.05 s frame.
                test.farm.dynamicModel.plants = test.farm.maxPlants;
                test.farm.dynamicModel.resistance = 5;
                EngineLoop.Run(12f, 0.05f);
                Assert.All(farmers, c => Assert.Contains(c.currentAction, new[] { Action.Tired, Action.Idle }));
                Assert.Contains(farmers, c => c.currentAction == Action.Tired);

                test.farm.dynamicModel.resistance = 100;
                EngineLoop.Step(0.05f);
                Assert.All(farmers, c => Assert.Equal(Action.Idle, c.currentAction));
            }
        }

        [Fact]
        public void ATapBringsCarsAndClientsToTheTappedCrop()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                Transform crop = test.scene.map.farms[0].crops[1].cropTransform;
                bool carCame = false, clientCame = false;
                // Each round adds a client for crop 1 and runs 0.5 s. The loop stops once both a
                // car on that crop's road and a client parented to the crop have been seen, or
                // after 40 rounds, that is 20 s.
                for (int i = 0; i < 40 && !(carCame && clientCame); i++)
                {
                    test.scene.clients.AddNewClient(crop);
                    EngineLoop.Run(0.5f, 0.05f);
                    carCame |= Object.FindObjectsOfType<CarClientView>().Any(c => Scene.OnCropRoad(c.transform.position, crop));
                    clientCame |= Object.FindObjectsOfType<NewClientView>().Any(c => c.transform.parent == crop);
                }
                Assert.True(carCame && clientCame);
            }
        }

        [Fact]
        public void ALandingAreaVehicleBringsAPlaneThatTradesPassengers()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                Transform zone = null;
                // The landing zone is taken as the plane's grandparent. A plane must appear within
                // 30 s and a passenger in its OUT holder within 10 more, and then the plane must
                // leave with IN empty.
                Assert.True(TestGame.RunUntil(() => (zone = Object.FindObjectsOfType<NewPlaneController>().Select(p => p.transform.parent.parent).FirstOrDefault()) != null, 30));
                Assert.True(TestGame.RunUntil(() => zone.Find("OUT").Find("ob_passenger_1") != null, 10));
                Assert.True(TestGame.RunUntil(() => Object.FindObjectsOfType<NewPlaneController>().Length == 0, 10));
                Assert.Equal(0, zone.Find("IN").childCount);
            }
        }

        [Fact]
        public void PassengersHandedOnStayWithTheirNewHolderWhenTheOldOneIsDisabled()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                Transform boarding = null;
                // Waits for a plane whose PassengersIn holds a passenger group, then disables
                // every airport car. The group must stay under the plane rather than follow a car.
                Assert.True(TestGame.RunUntil(() => (boarding = Object.FindObjectsOfType<NewPlaneController>().Select(p => p.transform.Find("PassengersIn")).FirstOrDefault(t => t.childCount > 0)) != null, 30));
                GameObject passengers = boarding.GetChild(0).gameObject;
                foreach (CarAirportView car in Object.FindObjectsOfType<CarAirportView>())
                {
                    car.Disable();
                }
                Assert.Same(boarding, passengers.transform.parent);

                Transform pool = GameObjectPool.instance.transform;
                // The group then returns to the pool within 5 s, and the pool hands out that same
                // object. Once it is placed under a landing zone, ClearAll must neither deactivate
                // nor move it.
                Assert.True(TestGame.RunUntil(() => passengers.transform.parent == pool, 5));
                GameObject reused = GameObjectPool.instance.getObject("ob_passenger_1");
                Assert.Same(passengers, reused);
                reused.transform.parent = test.scene.landingZones[0];
                test.scene.clients.ClearAll();
                Assert.True(reused.activeSelf);
                Assert.Same(test.scene.landingZones[0], reused.transform.parent);
            }
        }

        [Fact]
        public void ShipsDropClientsAndTakeTheOnesWaitingAtTheDock()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                // Child 1 of the first vehicle transform holds the waiting dock clients and child
                // 0 the ship. The waiting holder must fill and later empty as the ship takes them.
                Transform waiting = test.scene.map.farms[0].vehicleTransforms[0].GetChild(1);
                Assert.True(TestGame.RunUntil(() => test.scene.map.farms[0].vehicleTransforms[0].GetChild(0).GetComponentInChildren<ShipView>() != null, 7));
                Assert.True(TestGame.RunUntil(() => Object.FindObjectsOfType<DockClientView>().Length > 0, 10));
                Assert.True(TestGame.RunUntil(() => waiting.childCount > 0, 60));
                Assert.True(TestGame.RunUntil(() => waiting.childCount == 0, 30));
            }
        }

        [Fact]
        public void UndergroundClientsComeUpOnceTheManagerIsUnlocked()
        {
            GameDynamicModel state = Scene.ProgressedState();
            // The manager research is reset to 0 before start, so no client may come up from
            // underground within 12 s and the placeholder stays hidden. Raising it to 1 while
            // running must bring both within 12 s.
            state.farms[0].researches.Find(r => r.templateId == "UNLOCK_MANAGER").level = 0;
            using (TestGame test = new TestGame().Start(state))
            {
                System.Func<bool> clientComesUp = () => Object.FindObjectsOfType<NewClientView>().Any(c => c.transform.parent == test.scene.undergroundPlaceholder.transform);
                Assert.False(TestGame.RunUntil(clientComesUp, 12));
                Assert.False(test.scene.undergroundPlaceholder.activeSelf);

                test.farm.GetResearch("UNLOCK_MANAGER").level = 1;
                Assert.True(TestGame.RunUntil(clientComesUp, 12));
                Assert.True(test.scene.undergroundPlaceholder.activeSelf);
            }
        }

        [Fact]
        public void MoneyPositionsAreHandedOutOnceUntilFreed()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                NewClientsController clients = test.scene.clients;
                var given = new System.Collections.Generic.List<Transform> { clients.GetNormalMoneyPosition() };
                // Takes positions until none is left. All must be distinct and from the scene's
                // list, and freeing the first must make it the next one given out.
                for (Transform position; (position = clients.GetNormalMoneyPosition()) != null;)
                {
                    given.Add(position);
                }
                Assert.Equal(given.Count, given.Distinct().Count());
                Assert.All(given, position => Assert.Contains(position, test.scene.normalMoneyPositions));
                clients.ClearNormalMoneyPosition(given[0]);
                Assert.Same(given[0], clients.GetNormalMoneyPosition());
            }
        }

        [Fact]
        public void TheDroneBoardShowsWhileADroneFlies()
        {
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                test.scene.clients.AnimateBoard(new GameObject("drone").AddComponent<DroneController>());
                Assert.True(test.scene.droneBoard.gameObject.activeSelf);
                test.scene.clients.StopBoard();
                Assert.False(test.scene.droneBoard.gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheAudioListenerStandsOnTheGroundAtTheCentreOfTheView()
        {
            using (TestGame test = new TestGame().Start(null))
            {
                // After one frame the listener stands at ground height under the centre of the
                // view, at (60, 0, 10) to 3 decimals. The remote listener's selected gizmos are a
                // wire cube, then four lines, in that order.
                EngineLoop.Step(0.05f);
                Vector3 position = test.scene.audioListener.transform.position;
                Assert.Equal(60f, position.x, 3);
                Assert.Equal(0f, position.y, 3);
                Assert.Equal(10f, position.z, 3);

                EngineLoop.DrawGizmosSelected(test.scene.remoteAudioListener.gameObject);
                Assert.Equal(new[] { "wirecube", "line", "line", "line", "line" }, Gizmos.drawn.Select(d => d.kind));
            }
        }
    }
}
