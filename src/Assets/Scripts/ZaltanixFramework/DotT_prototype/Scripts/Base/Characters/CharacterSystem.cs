/*
 * Runs the animations and movement of the pooled farm characters (farmers, managers, mayors,
 * mechanics and scientists) as small state machines, one per type. Enable must run first. It
 * copies each map farm's spot transforms into a GameFarmModel array, stored in map order and later
 * found by the farm's static type_index. The free farmer spot lists in those models are shared by
 * every farmer of a crop. The Create methods take objects from GameObjectPool, initialise their
 * CharacterController and append it to the characters list, which UpdateSystem walks each frame
 * and dispatches by type. Each Refresh method counts down the controller's timeLeft and, when it
 * reaches zero or a walk ends, picks the next action at random.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;

namespace zaltanix.idlecats
{
    /// <summary>
    /// Not a MonoBehaviour: the [Inject] fields are filled by Zenject field injection on the
    /// instance, so methods that use them must run after injection.
    /// </summary>
    public class CharacterSystem
    {
        [Inject]
        private GameController _gameController;

        [Inject]
        private GameStaticModel _gameStaticModel;

        [Inject]
        private FarmSystem _farmSystem;

        /// <summary>
        /// Runtime spot data, one entry per map farm in map order. It is null until Enable runs;
        /// ResetGameFarmModel checks for that, while GetGameFarmModel requires Enable to have run.
        /// </summary>
        private GameFarmModel[] _gameFarmModels;

        /// <summary>
        /// Every character created through this system, in creation order. UpdateSystem iterates it
        /// by index and RemoveCharacter deletes from it.
        /// </summary>
        private List<CharacterController> _characters = new List<CharacterController>();

        /// <summary>
        /// Returns the live list itself, so callers see later additions and removals.
        /// </summary>
        public List<CharacterController> characters { get { return _characters; } }

        #region CONSTANTS

        /// <summary>
        /// Seconds a farmer stays in Idle or Tired before a working farmer picks new work. It is
        /// counted down at animator speed, like every farmer timer.
        /// </summary>
        private const float FARMER_IDLE_DURATION = 2f;

        private const float MANAGER_IDLE_DURATION = 5f;

        private const float MAYOR_IDLE_DURATION = 5f;

        private const float MECHANIC_IDLE_DURATION = 5f;

        private const float SCIENTIST_IDLE_DURATION = 5f;

        /// <summary>
        /// World units per second at animator speed 1. MoveCharacter multiplies it by
        /// animator.speed, so at speed 2 a walker covers 2 units per second; mayors walk with it
        /// too.
        /// </summary>
        private const float FARMER_SPEED = 1f;

        /// <summary>
        /// Compared with farmModel.GetResistancePercentage(): at or above it a standing farmer goes
        /// Idle, below it Tired. For example, 0.05 gives Tired and 0.1 gives Idle.
        /// </summary>
        private const float TIRED_RESISTANCE_LIMIT = 0.1f;

        /// <summary>
        /// Farmer animator speed while tapValueMultiplier exceeds 1. Farmer timers and movement
        /// scale with animator.speed, so it also halves durations: Work1's 4.101 s lasts about 2.05
        /// s.
        /// </summary>
        private const float MANAGER_TAP_ANIMATION_SPEED = 2f;

        /// <summary>
        /// Exclusive upper bound for the random skin index, giving values 0 to 4.
        /// </summary>
        private const int FARMER_SKINS_COUNT = 5;

        #endregion
        #region INITIALIZATION

        /// <summary>
        /// Builds one GameFarmModel per map farm and copies each crop's farmer spots into two new
        /// lists. allFarmerSpotTransforms is the fixed set; freeFarmerSpotTransforms is the pool
        /// GetFreeFarmerSpot takes from. Manager, mayor, mechanic and scientist spot arrays are
        /// assigned by reference, not copied. Calling it again replaces every model and drops all
        /// spot claims.
        /// </summary>
        public void Enable()
        {
            MapFarmModel[] originalFarmModels = _gameController.mapController.farms;

            _gameFarmModels = new GameFarmModel[originalFarmModels.Length];
            for (int i = 0; i < originalFarmModels.Length; i++)
            {
                MapFarmModel originalFarmModel = originalFarmModels[i];

                GameFarmModel gameFarmModel = new GameFarmModel();
                _gameFarmModels[i] = gameFarmModel;

                gameFarmModel.crops = new GameCropModel[originalFarmModel.crops.Length];
                for (int j = 0; j < originalFarmModel.crops.Length; j++)
                {
                    MapCropModel originalCropModel = originalFarmModel.crops[j];
                    GameCropModel gameCropModel = new GameCropModel();
                    gameFarmModel.crops[j] = gameCropModel;

                    gameCropModel.freeFarmerSpotTransforms = new List<Transform>(originalFarmModel.crops.Length);
                    gameCropModel.allFarmerSpotTransforms = new List<Transform>(originalFarmModel.crops.Length);
                    // Each spot goes into both lists so ResetGameFarmModel can later rebuild the
                    // free list from the full one.
                    for (int k = 0; k < originalCropModel.farmerSpotTransforms.Length; k++)
                    {
                        Transform spot = originalCropModel.farmerSpotTransforms[k];
                        gameCropModel.freeFarmerSpotTransforms.Add(spot);
                        gameCropModel.allFarmerSpotTransforms.Add(spot);
                    }
                    gameCropModel.managerSpotTransforms = originalCropModel.managerSpotTransforms;
                }
                gameFarmModel.mayorSpotTransforms = originalFarmModel.mayorSpotTransforms;
                gameFarmModel.mechanicSpotTransform = originalFarmModel.mechanicSpotTransform;
                gameFarmModel.scientistSpotTransform = originalFarmModel.scientistSpotTransform;
            }
        }

        /// <summary>
        /// Returns every farmer spot of the farm's crops to its free list; for example, a crop with
        /// 3 spots, 2 of them claimed, ends with all 3 free. It does nothing before Enable or when
        /// type_index is past the end of the array. Characters and their targetSpot values are not
        /// touched.
        /// </summary>
        public void ResetGameFarmModel(FarmModel farmModel)
        {
            if (_gameFarmModels == null || farmModel.staticModel.type_index >= _gameFarmModels.Length) return;

            GameFarmModel gameFarmModel = _gameFarmModels[farmModel.staticModel.type_index];
            for (int i = 0; i < gameFarmModel.crops.Length; i++)
            {
                GameCropModel gameCropModel = gameFarmModel.crops[i];
                // Clearing first keeps spots that were already free from being listed twice.
                gameCropModel.freeFarmerSpotTransforms.Clear();
                for (int j = 0; j < gameCropModel.allFarmerSpotTransforms.Count; j++)
                {
                    Transform spot = gameCropModel.allFarmerSpotTransforms[j];
                    gameCropModel.freeFarmerSpotTransforms.Add(spot);
                }
            }
        }
        #endregion
        #region UPDATE

        /// <summary>
        /// Called per frame with the frame time. Each character is advanced by the Refresh method
        /// for its type, and any other type value is ignored.
        /// </summary>
        public void UpdateSystem(float deltaTime)
        {
            for (int i = 0; i < _characters.Count; i++)
            {
                CharacterController characterController = _characters[i];
                switch (characterController.type)
                {
                    case CharacterController.eType.FARMER:
                        RefreshFarmerAction(characterController, deltaTime);
                        break;
                    case CharacterController.eType.MANAGER:
                        RefreshManagerAction(characterController, deltaTime);
                        break;
                    case CharacterController.eType.MAYOR:
                        RefreshMayorAction(characterController, deltaTime);
                        break;
                    case CharacterController.eType.MECHANIC:
                        RefreshMechanicAction(characterController, deltaTime);
                        break;
                    case CharacterController.eType.SCIENTIST:
                        RefreshScientistAction(characterController, deltaTime);
                        break;
                    default:
                        break;
                }

            }
        }
        #endregion
        #region PUBLIC METHODS

        /// <summary>
        /// Creates each lab character whose research has a level above zero and whose slot on the
        /// farm is still null, so repeated calls add no duplicates. The research result is used
        /// without a null check, so each template id must exist in the game model.
        /// </summary>
        public void CreateLaboratoryCharacters(FarmModel farmModel)
        {
            GameModel gameModel = _gameController.model;
            ResearchModel researchModel = gameModel.GetResearchByTemplateId("FRIEND_TOWNHALL");
            if (researchModel.level > 0 && farmModel.mayor == null)
            {
                CreateMayor(farmModel);
            }
            researchModel = gameModel.GetResearchByTemplateId("MECHANIC");
            if (researchModel.level > 0 && farmModel.mechanic == null)
            {
                CreateMechanic(farmModel);
            }
            researchModel = gameModel.GetResearchByTemplateId("SCIENTIFIC");
            if (researchModel.level > 0 && farmModel.scientist == null)
            {
                CreateScientist(farmModel);
            }
        }

        /// <summary>
        /// Adds a manager only when the farm has a production rate above zero. It then adds
        /// GetNumFarmers() farmers with indices 0 to n-1 for this crop; nothing here checks for
        /// characters already on the crop.
        /// </summary>
        public void CreateCropCharacters(FarmModel farmModel, int cropIndex)
        {
            if (farmModel.plantsIncreasePerMin > 0)
            {
                CreateManager(farmModel, cropIndex);
            }
            int farmersCount = farmModel.GetNumFarmers();
            for (int i = 0; i < farmersCount; i++)
            {
                CreateFarmer(farmModel, cropIndex, i);
            }
        }

        /// <summary>
        /// Same lookup as ResetGameFarmModel but without its guard: Enable must have run and
        /// type_index must be a valid index.
        /// </summary>
        public GameFarmModel GetGameFarmModel(FarmModel farmModel)
        {
            return _gameFarmModels[farmModel.staticModel.type_index];
        }

        /// <summary>
        /// Removes the character from the update list before handing its object back to the pool.
        /// If the controller is not in the list, Remove returns false and the object is still
        /// unloaded.
        /// </summary>
        public void RemoveCharacter(CharacterController characterController)
        {
            _characters.Remove(characterController);
            GameObjectPool.instance.unloadObject(characterController.gameObject);
        }
        #endregion
        #region PLAY ACTIONS

        /// <summary>
        /// Farmer state machine with three modes, chosen each frame from the farm model. If the
        /// farm produces and is below maxPlants, or is tapped, the farmer keeps working. If it
        /// fails that test but is still tapped, it alternates work and moves. Otherwise it finishes
        /// its current action, stands, and stays. The timer is reduced by deltaTime times the
        /// animator speed left from the previous frame, because the speed is only set after the
        /// decrement.
        /// </summary>
        private void RefreshFarmerAction(CharacterController characterController, float deltaTime)
        {
            FarmModel farmModel = characterController.farmModel;
            characterController.timeLeft = Mathf.Max(characterController.timeLeft - deltaTime * characterController.animator.speed, 0);
            if (farmModel.plantsIncreasePerMin > 0)
            {
                // Tapped producing farms enter this branch even when plants are full.
                if (farmModel.plants < farmModel.maxPlants || farmModel.tapValueMultiplier > 1)
                {
                    if (farmModel.tapValueMultiplier > 1)
                    {
                        characterController.animator.speed = MANAGER_TAP_ANIMATION_SPEED;
                    }
                    else
                    {
                        characterController.animator.speed = 1;
                    }
                    // Idle or Tired goes straight to work. Finished work picks among work,
                    // standing or a move. A finished run snaps to the spot and starts work.
                    switch (characterController.currentAction)
                    {
                        case CharacterController.eAction.Tired:
                        case CharacterController.eAction.Idle:
                            if (characterController.timeLeft <= 0)
                            {
                                ChooseRandomFarmerWork(characterController);
                            }
                            break;
                        case CharacterController.eAction.Work1:
                        case CharacterController.eAction.Work2:
                            if (characterController.timeLeft <= 0)
                            {
                                ChooseRandomFarmerAction(characterController);
                            }
                            break;
                        case CharacterController.eAction.Run:
                            bool moving = MoveCharacter(characterController, deltaTime);
                            if (!moving)
                            {
                                InitializeTransform(characterController.cachedTransform, characterController.targetSpot);
                                ChooseRandomFarmerWork(characterController);
                            }
                            break;
                        default:
                            break;
                    }
                    // Returning keeps the fallback branches below from also running this frame.
                    return;
                }
            }
            // Reaching this with tapValueMultiplier above 1 means the farm has no positive
            // production rate, since producing tapped farms were handled above. Standing is never
            // chosen here, only work or a move, and animator speed is left unchanged.
            if (farmModel.tapValueMultiplier > 1)
            {
                switch (characterController.currentAction)
                {
                    case CharacterController.eAction.Tired:
                    case CharacterController.eAction.Idle:
                        if (characterController.timeLeft <= 0)
                        {
                            ChooseRandomFarmerWorkOrMove(characterController);
                        }
                        break;
                    case CharacterController.eAction.Work1:
                    case CharacterController.eAction.Work2:
                        if (characterController.timeLeft <= 0)
                        {
                            ChooseRandomFarmerWorkOrMove(characterController);
                        }
                        break;
                    case CharacterController.eAction.Run:
                        bool moving = MoveCharacter(characterController, deltaTime);
                        if (!moving)
                        {
                            InitializeTransform(characterController.cachedTransform, characterController.targetSpot);
                            ChooseRandomFarmerWork(characterController);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Untapped and either not producing or full: farmers finish their work or walk,
                // then stand. Idle has no exit here, and Tired leaves only for Idle once
                // resistance reaches TIRED_RESISTANCE_LIMIT.
                switch (characterController.currentAction)
                {
                    case CharacterController.eAction.Idle:
                        break;
                    case CharacterController.eAction.Tired:
                        if (characterController.farmModel.GetResistancePercentage() >= TIRED_RESISTANCE_LIMIT)
                        {
                            PlayFarmerIdle(characterController);
                        }
                        break;
                    case CharacterController.eAction.Work1:
                    case CharacterController.eAction.Work2:
                        if (characterController.timeLeft <= 0)
                        {
                            PlayFarmerStanding(characterController);
                        }
                        break;
                    case CharacterController.eAction.Run:
                        {
                            bool moving = MoveCharacter(characterController, deltaTime);
                            if (!moving)
                            {
                                InitializeTransform(characterController.cachedTransform, characterController.targetSpot);
                                PlayFarmerStanding(characterController);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Steps toward targetSpot by at most deltaTime × FARMER_SPEED × animator.speed, clamped to
        /// the remaining distance so it does not overshoot. With 0.5 units left and a 0.032 step it
        /// moves 0.032; with 0.01 left it moves 0.01. It returns true while it moves and false once
        /// the distance is zero; callers then snap to the spot and pick the next action. Facing is
        /// set earlier by LookAt.
        /// </summary>
        private bool MoveCharacter(CharacterController characterController, float deltaTime)
        {
            Vector3 sourcePosition = characterController.cachedTransform.position;
            Vector3 direction = characterController.targetSpot.position - sourcePosition;
            float distance = direction.magnitude;
            if (distance > 0)
            {
                direction = direction / distance;
                float dist = Mathf.Min(deltaTime * FARMER_SPEED * characterController.animator.speed, distance);
                Vector3 newPos = sourcePosition + direction * dist;
                characterController.cachedTransform.position = newPos;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so each of the four outcomes
        /// has a 1 in 4 chance; 3 falls to default and starts a run.
        /// </summary>
        private void ChooseRandomFarmerAction(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 4);
            switch (random)
            {
                case 0:
                    PlayFarmerWork1(characterController);
                    break;
                case 1:
                    PlayFarmerWork2(characterController);
                    break;
                case 2:
                    PlayFarmerStanding(characterController);
                    break;
                default:
                    PlayFarmerRun(characterController);
                    break;
            }
        }

        /// <summary>
        /// Three outcomes, 1 in 3 each. Unlike ChooseRandomFarmerAction there is no standing
        /// option.
        /// </summary>
        private void ChooseRandomFarmerWorkOrMove(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 3);
            switch (random)
            {
                case 0:
                    PlayFarmerWork1(characterController);
                    break;
                case 1:
                    PlayFarmerWork2(characterController);
                    break;
                default:
                    PlayFarmerRun(characterController);
                    break;
            }
        }

        /// <summary>
        /// Even chance between the two work actions.
        /// </summary>
        private void ChooseRandomFarmerWork(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 2);
            switch (random)
            {
                case 0:
                    PlayFarmerWork1(characterController);
                    break;
                default:
                    PlayFarmerWork2(characterController);
                    break;
            }
        }

        /// <summary>
        /// Sets the fixed duration RefreshFarmerAction counts down, scaled by animator speed,
        /// before it chooses again.
        /// </summary>
        private void PlayFarmerWork1(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Work1);
            characterController.timeLeft = 4.101f;
        }

        private void PlayFarmerWork2(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Work2);
            characterController.timeLeft = 3.9989998f;
        }

        /// <summary>
        /// Picks between Idle and Tired by the farm's resistance, both with FARMER_IDLE_DURATION.
        /// </summary>
        private void PlayFarmerStanding(CharacterController characterController)
        {
            if (characterController.farmModel.GetResistancePercentage() >= TIRED_RESISTANCE_LIMIT)
            {
                PlayFarmerIdle(characterController);
            }
            else
            {
                PlayFarmerTired(characterController);
            }
        }

        /// <summary>
        /// Claims a random free spot first and only then returns the current targetSpot to the
        /// crop's free list, so the farmer cannot draw the spot it is leaving. The timer is zeroed
        /// because a run ends on arrival in MoveCharacter, not on time. At least one spot must be
        /// free.
        /// </summary>
        private void PlayFarmerRun(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Run);
            characterController.timeLeft = 0;
            Transform spot = GetFreeFarmerSpot(characterController);
            characterController.currentCrop.freeFarmerSpotTransforms.Add(characterController.targetSpot);
            characterController.targetSpot = spot;
            characterController.cachedTransform.LookAt(spot);
        }

        private void PlayFarmerIdle(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Idle);
            characterController.timeLeft = FARMER_IDLE_DURATION;
        }

        /// <summary>
        /// Uses the same duration as Idle. In the untapped, non-working branch Tired ignores the
        /// timer and waits on resistance instead.
        /// </summary>
        private void PlayFarmerTired(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Tired);
            characterController.timeLeft = FARMER_IDLE_DURATION;
        }
        
        /// <summary>
        /// The manager's timer runs on real time, not animator speed. From Idle it makes a random
        /// choice. When a break or work action ends, the manager is snapped to
        /// managerSpotTransforms[1] and idles for MANAGER_IDLE_DURATION, so that array needs at
        /// least two entries.
        /// </summary>
        private void RefreshManagerAction(CharacterController characterController, float deltaTime)
        {
            characterController.timeLeft = Mathf.Max(characterController.timeLeft - deltaTime, 0);
            switch (characterController.currentAction)
            {
                case CharacterController.eAction.Idle:
                    if (characterController.timeLeft <= 0)
                    {
                        ChooseRandomManagerAction(characterController);
                    }
                    break;
                case CharacterController.eAction.Break1:
                case CharacterController.eAction.Break2:
                case CharacterController.eAction.Work:
                    if (characterController.timeLeft <= 0)
                    {
                        Transform spot = characterController.currentCrop.managerSpotTransforms[1];
                        InitializeTransform(characterController.cachedTransform, spot);

                        characterController.PlayAction(CharacterController.eAction.Idle);
                        characterController.timeLeft = MANAGER_IDLE_DURATION;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each outcome has a 1 in 3 chance. Breaks play in place, while Work first snaps the
        /// manager to managerSpotTransforms[0]; the return to index 1 happens in
        /// RefreshManagerAction.
        /// </summary>
        private void ChooseRandomManagerAction(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 3);
            switch (random)
            {
                case 0:
                    characterController.PlayAction(CharacterController.eAction.Break1);
                    characterController.timeLeft = 6f;
                    break;
                case 1:
                    characterController.PlayAction(CharacterController.eAction.Break2);
                    characterController.timeLeft = 8f;
                    break;
                default:
                    Transform spot = characterController.currentCrop.managerSpotTransforms[0];
                    InitializeTransform(characterController.cachedTransform, spot);
                    characterController.PlayAction(CharacterController.eAction.Work);
                    characterController.timeLeft = 2.734f;
                    break;
            }
        }

        /// <summary>
        /// Idle and Break1 both lead to random choices: from Idle only idle or break, from Break1
        /// also a walk. The mayor's timer and walk both scale with animator speed, and the walk
        /// uses FARMER_SPEED through MoveCharacter.
        /// </summary>
        private void RefreshMayorAction(CharacterController characterController, float deltaTime)
        {
            characterController.timeLeft = Mathf.Max(characterController.timeLeft - deltaTime * characterController.animator.speed, 0);
            switch (characterController.currentAction)
            {
                case CharacterController.eAction.Idle:
                    if (characterController.timeLeft <= 0)
                    {
                        ChooseRandomMayorBreak(characterController);
                    }
                    break;
                case CharacterController.eAction.Break1:
                    if (characterController.timeLeft <= 0)
                    {
                        ChooseRandomMayorAction(characterController);
                    }
                    break;
                case CharacterController.eAction.Run:
                    bool moving = MoveCharacter(characterController, deltaTime);
                    if (!moving)
                    {
                        InitializeTransform(characterController.cachedTransform, characterController.targetSpot);
                        ChooseRandomMayorBreak(characterController);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each of idle, break and walk has a 1 in 3 chance.
        /// </summary>
        private void ChooseRandomMayorAction(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 3);
            switch (random)
            {
                case 0:
                    PlayMayorIdle(characterController);
                    break;
                case 1:
                    PlayMayorBreak(characterController);
                    break;
                default:
                    PlayMayorRun(characterController);
                    break;
            }
        }

        private void ChooseRandomMayorBreak(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 2);
            switch (random)
            {
                case 0:
                    PlayMayorIdle(characterController);
                    break;
                default:
                    PlayMayorBreak(characterController);
                    break;
            }
        }

        private void PlayMayorIdle(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Idle);
            characterController.timeLeft = MAYOR_IDLE_DURATION;
        }

        private void PlayMayorBreak(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Break1);
            characterController.timeLeft = 6f;
        }

        /// <summary>
        /// Mayors claim no spot; the next one comes from walking the shared mayorSpotTransforms
        /// back and forth.
        /// </summary>
        private void PlayMayorRun(CharacterController characterController)
        {
            characterController.PlayAction(CharacterController.eAction.Run);
            characterController.timeLeft = 0;
            Transform spot = GetNextMayorSpot(characterController);
            characterController.targetSpot = spot;
            characterController.cachedTransform.LookAt(spot);
        }

        /// <summary>
        /// Moves one step along mayorSpotTransforms and bounces at the ends. With 4 spots going
        /// forward, index 3 gives 4, which is out of range, so it becomes 2 and direction flips.
        /// Going back, index 0 gives -1, which becomes 1 and flips forward. The bounce indices need
        /// at least two spots; the current index comes from GetMayorSpotIndex on targetSpot.
        /// </summary>
        private Transform GetNextMayorSpot(CharacterController characterController)
        {
            GameFarmModel gameFarmModel = characterController.currentFarm;
            Transform spot;
            int currentIndex = gameFarmModel.GetMayorSpotIndex(characterController.targetSpot);
            if (characterController.isNormalDirection)
            {
                int index = currentIndex + 1;
                if (index >= gameFarmModel.mayorSpotTransforms.Length)
                {
                    index = gameFarmModel.mayorSpotTransforms.Length - 2;
                    characterController.isNormalDirection = false;
                }
                spot = gameFarmModel.mayorSpotTransforms[index];
            }
            else
            {
                int index = currentIndex - 1;
                if (index < 0)
                {
                    index = 1;
                    characterController.isNormalDirection = true;
                }
                spot = gameFarmModel.mayorSpotTransforms[index];
            }
            return spot;
        }

        /// <summary>
        /// Same cycle as the manager but without moving: Idle for MECHANIC_IDLE_DURATION, one
        /// random action, then Idle again, timed in real seconds.
        /// </summary>
        private void RefreshMechanicAction(CharacterController characterController, float deltaTime)
        {
            characterController.timeLeft = Mathf.Max(characterController.timeLeft - deltaTime, 0);
            switch (characterController.currentAction)
            {
                case CharacterController.eAction.Idle:
                    if (characterController.timeLeft <= 0)
                    {
                        ChooseRandomMechanicAction(characterController);
                    }
                    break;
                case CharacterController.eAction.Break1:
                case CharacterController.eAction.Break2:
                case CharacterController.eAction.Work:
                    if (characterController.timeLeft <= 0)
                    {
                        characterController.PlayAction(CharacterController.eAction.Idle);
                        characterController.timeLeft = MECHANIC_IDLE_DURATION;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each outcome has a 1 in 3 chance, with the durations set beside each PlayAction.
        /// </summary>
        private void ChooseRandomMechanicAction(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 3);
            switch (random)
            {
                case 0:
                    characterController.PlayAction(CharacterController.eAction.Break1);
                    characterController.timeLeft = 8f;
                    break;
                case 1:
                    characterController.PlayAction(CharacterController.eAction.Break2);
                    characterController.timeLeft = 6f;
                    break;
                default:
                    characterController.PlayAction(CharacterController.eAction.Work);
                    characterController.timeLeft = 5.2f;
                    break;
            }
        }

        /// <summary>
        /// Same Idle, random action, Idle cycle as the mechanic, using SCIENTIST_IDLE_DURATION and
        /// real-time seconds.
        /// </summary>
        private void RefreshScientistAction(CharacterController characterController, float deltaTime)
        {
            characterController.timeLeft = Mathf.Max(characterController.timeLeft - deltaTime, 0);
            switch (characterController.currentAction)
            {
                case CharacterController.eAction.Idle:
                    if (characterController.timeLeft <= 0)
                    {
                        ChooseRandomScientistAction(characterController);
                    }
                    break;
                case CharacterController.eAction.Break1:
                case CharacterController.eAction.Break2:
                case CharacterController.eAction.Work:
                    if (characterController.timeLeft <= 0)
                    {
                        characterController.PlayAction(CharacterController.eAction.Idle);
                        characterController.timeLeft = SCIENTIST_IDLE_DURATION;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each outcome has a 1 in 3 chance; both breaks last 8 s and work 6 s.
        /// </summary>
        private void ChooseRandomScientistAction(CharacterController characterController)
        {
            int random = UnityEngine.Random.Range(0, 3);
            switch (random)
            {
                case 0:
                    characterController.PlayAction(CharacterController.eAction.Break1);
                    characterController.timeLeft = 8f;
                    break;
                case 1:
                    characterController.PlayAction(CharacterController.eAction.Break2);
                    characterController.timeLeft = 8f;
                    break;
                default:
                    characterController.PlayAction(CharacterController.eAction.Work);
                    characterController.timeLeft = 6f;
                    break;
            }
        }

        /// <summary>
        /// Removes the chosen spot so no two farmers of the crop hold it at once. The spot comes
        /// back when its holder runs elsewhere or ResetGameFarmModel refills the crop. The free
        /// list must not be empty when this runs.
        /// </summary>
        private Transform GetFreeFarmerSpot(CharacterController characterController)
        {
            GameCropModel gameCropModel = characterController.currentCrop;
            int random = UnityEngine.Random.Range(0, gameCropModel.freeFarmerSpotTransforms.Count);
            Transform spot = gameCropModel.freeFarmerSpotTransforms[random];
            gameCropModel.freeFarmerSpotTransforms.RemoveAt(random);
            return spot;
        }
        #endregion
        #region CREATE CHARACTERS

        /// <summary>
        /// Takes a pooled farmer object and puts every sprite, and any trail, on the Assets sorting
        /// layer with order cropIndex + 100. Farmers of a higher crop index therefore draw over
        /// lower ones; crop 2 uses order 102. type is set here after initNewFarmer, and a random
        /// skin 0 to 4 goes to the animator's skin integer.
        /// </summary>
        public void CreateFarmer(FarmModel farmModel, int cropIndex, int farmerIndex)
        {
            GameObject characterObject = GameObjectPool.instance.getObject("farmer");
            SpriteRenderer[] renderers = characterObject.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].sortingLayerName = "Assets";
                renderers[i].sortingOrder = cropIndex + 100;
            }
            // The trail is optional on the prefab, so it is only configured when found.
            TrailRenderer trailRenderer = characterObject.GetComponentInChildren<TrailRenderer>();
            if (trailRenderer != null)
            {
                trailRenderer.sortingLayerName = "Assets";
                trailRenderer.sortingOrder = cropIndex + 100;
            }
            CharacterController characterController = characterObject.GetComponent<CharacterController>();
            int farmerTypeIndex = _gameController.model.globalModel.farmerModel.type_index;
            characterController.initNewFarmer(farmModel, this, cropIndex, farmerIndex, farmerTypeIndex);
            characterController.type = CharacterController.eType.FARMER;
            _characters.Add(characterController);

            int skinIndex = UnityEngine.Random.Range(0, FARMER_SKINS_COUNT);
            characterController.animator.SetInteger("skin", skinIndex);
        }

        /// <summary>
        /// Finds the controller in the object's children rather than on its root, and passes the
        /// same global farmer type index as CreateFarmer.
        /// </summary>
        public void CreateManager(FarmModel farmModel, int cropIndex)
        {
            GameObject characterObject = GameObjectPool.instance.getObject("manager");
            CharacterController controller = characterObject.GetComponentInChildren<CharacterController>();
            int farmerTypeIndex = _gameController.model.globalModel.farmerModel.type_index;
            controller.initManager(farmModel, this, cropIndex, farmerTypeIndex);
            _characters.Add(controller);
        }

        /// <summary>
        /// Lab characters belong to a farm, not a crop. This does not check whether the farm
        /// already has a mayor; CreateLaboratoryCharacters does that before calling.
        /// </summary>
        public  void CreateMayor(FarmModel farmModel)
        {
            GameObject characterObject = GameObjectPool.instance.getObject("mayor");
            CharacterController controller = characterObject.GetComponentInChildren<CharacterController>();
            controller.initMayor(farmModel, this);

            _characters.Add(controller);
        }

        public void CreateMechanic(FarmModel farmModel)
        {
            GameObject characterObject = GameObjectPool.instance.getObject("mechanic");
            CharacterController controller = characterObject.GetComponentInChildren<CharacterController>();
            controller.initMechanic(farmModel, this);

            _characters.Add(controller);
        }

        public  void CreateScientist(FarmModel farmModel)
        {
            GameObject characterObject = GameObjectPool.instance.getObject("scientist");
            CharacterController controller = characterObject.GetComponentInChildren<CharacterController>();
            controller.initScientist(farmModel, this);
            _characters.Add(controller);
        }

        /// <summary>
        /// Snaps a character onto a spot by copying its world position and rotation and resetting
        /// localScale to one.
        /// </summary>
        private void InitializeTransform(Transform cachedTransform, Transform referenceTransform)
        {
            cachedTransform.position = referenceTransform.position;
            cachedTransform.rotation = referenceTransform.rotation;
            cachedTransform.localScale = Vector3.one;
        }
        #endregion
    }
}
