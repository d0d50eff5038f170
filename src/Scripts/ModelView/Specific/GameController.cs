/*
 * Starts the game from Unity's Start. It binds the settings, the message bus, a local UserModel, a
 * CallFactory and the static model into a Zenject DiContainer, then asks the server for saved data
 * under one name. On success, StartGame builds the GameModel and the systems, binding each system
 * before the next is created, then publishes LoginOkEvent and refreshes the map and client areas;
 * on failure it only logs. Update advances the character system each frame once that system
 * exists, and OnApplicationQuit writes the dynamic model back under the same name.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.kernel;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    // The program's start: builds the container, loads the player's state and sets the systems going
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Used as the data name for both the load and the save, so a save is read back on the next
        /// start.
        /// </summary>
        private const string DATA_NAME = "game";

        public MapController mapController;
        [HideInInspector] public GameModel model;
        [HideInInspector] public FarmSystem farmSystem;
        [HideInInspector] public CharacterSystem characterSystem;
        [HideInInspector] public MapSystem mapSystem;
        [HideInInspector] public MessageBus messageBus = new MessageBus();
        [HideInInspector] public CallFactory callFactory;

        [SerializeField] private CoreServerSettings serverSettings;
        [SerializeField] private GameSettings gameSettings;
        [SerializeField] private IdleCatsPushTokenRequestService pushTokenService;

        private DiContainer container = new DiContainer();
        private GameStaticModel gameStaticModel;

        private void Start()
        {
            container.BindInstance(this);
            container.BindInstance(serverSettings);
            container.BindInstance(gameSettings);
            container.BindInstance<IMessageBusGlobalSubscriber>(messageBus);
            container.BindInstance(new UserModel()).WithId("localplayer");
            // The container creates it only after the bindings above, so any of them it takes by
            // injection can be resolved; it is then bound itself.
            callFactory = container.Instantiate<CallFactory>();
            container.BindInstance(callFactory);
            gameStaticModel = GameStaticModel.Load();
            container.BindInstance(gameStaticModel);

            CallLoadData call = callFactory.Create<CallLoadData>();
            call.dataName = DATA_NAME;
            call.Call(
                (callObject) => {
                    // A null or empty body means nothing is saved yet, so the player starts from
                    // the static model's new_player; otherwise the saved JSON becomes the state.
                    StartGame(string.IsNullOrEmpty(call.body) ? gameStaticModel.new_player : JsonConvert.DeserializeObject<GameDynamicModel>(call.body));
                },
                (callObject) => {
                    // After a failure, model and the systems stay null, so Update skips the
                    // character system and OnApplicationQuit saves nothing.
                    Debug.Log("#game# Could not load the player's data");
                }
            );
        }

        private void StartGame(GameDynamicModel gameDynamicModel)
        {
            model = new GameModel(gameDynamicModel, gameStaticModel);
            container.BindInstance(gameDynamicModel);
            container.BindInstance<IGameDynamicModel>(gameDynamicModel).WithId("localplayer");
            farmSystem = container.Instantiate<FarmSystem>();
            // Init runs before farmSystem is bound, so every later user of the binding gets an
            // initialized system.
            farmSystem.Init(gameDynamicModel);
            container.BindInstance(farmSystem);
            characterSystem = container.Instantiate<CharacterSystem>();
            container.BindInstance(characterSystem);
            mapSystem = container.Instantiate<MapSystem>();
            // The service comes from the scene, so the container only fills its injected members,
            // after every binding above is in place.
            container.Inject(pushTokenService);

            messageBus.Publish(new LoginOkEvent());
            characterSystem.Enable();
            mapSystem.RefreshMap();
            NewClientsController.instance.RefreshLandingAreasCars(farmSystem, this);
            NewClientsController.instance.RefreshUnderground(farmSystem);
        }

        private void Update()
        {
            if (characterSystem != null)
            {
                characterSystem.UpdateSystem(Time.deltaTime);
            }
        }

        private void OnApplicationQuit()
        {
            if (model == null)
            {
                return;
            }
            CallSaveData call = callFactory.Create<CallSaveData>();
            call.dataName = DATA_NAME;
            call.dataTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            call.body = JsonConvert.SerializeObject(model.dynamicModel);
            call.Call(
                (callObject) => {
                    Debug.Log("#game# Player's data saved");
                },
                (callObject) => {
                    Debug.Log("#game# Could not save the player's data");
                }
            );
        }
    }
}
