/*
 * Places one farm character and drives its animation triggers and held props. Each init method
 * finds the GameFarmModel through CharacterSystem, picks a crop and a spot, and hands them to
 * Init, which stores them, snaps the transform onto the spot and fires Idle. Item helpers then
 * toggle props by slot, and Disable drops the stored references.
 */
using UnityEngine;

namespace zaltanix.idlecats
{	
	public class CharacterController : MonoBehaviour
	{
		//Game Object with multiple items
		public GameObject[] items;
		public Animator animator;

		/// <summary>
		/// Each name is also an animator trigger name, since PlayAction fires action.ToString();
		/// e.g. Break1 fires "Break1".
		/// </summary>
		public enum eAction { Idle, Break1, Break2, Work, Work1, Work2, Run, Tired };
		public enum eType { FARMER, MANAGER, MAYOR, MECHANIC, SCIENTIST };
		public eType type = eType.FARMER;

		[HideInInspector] public float timeLeft;
		[HideInInspector] public eAction currentAction;
		[HideInInspector] public GameFarmModel currentFarm;
		[HideInInspector] public GameCropModel currentCrop;
		[HideInInspector] public FarmModel farmModel;
		[HideInInspector] public Transform targetSpot;
		[HideInInspector] public bool isNormalDirection;
		public Transform cachedTransform;

		public void Enable ()
		{

		}

		public void initNewFarmer (FarmModel newFarmModel, CharacterSystem characterSystem, int cropIndex, int farmerIndex, int farmerTypeIndex)
		{
			GameFarmModel gameFarmModel = characterSystem.GetGameFarmModel (newFarmModel);
			GameCropModel gameCropModel = gameFarmModel.crops [cropIndex];
			// UnityEngine's int Random.Range excludes the max, so with 3 free spots it returns 0,
			// 1 or 2; with none it returns 0 and the index throws.
			int random = Random.Range (0, gameCropModel.freeFarmerSpotTransforms.Count);
			Transform spot = gameCropModel.freeFarmerSpotTransforms [random];
			// Removing the chosen spot keeps later farmers on this crop from getting the same one.
			gameCropModel.freeFarmerSpotTransforms.RemoveAt (random);
			Init (newFarmModel, gameFarmModel, gameCropModel, spot, eType.FARMER);
			// Sets the animator's type integer, which is separate from the eType stored by Init.
			animator.SetInteger ("type", farmerTypeIndex);
		}

		public void initManager (FarmModel newFarmModel, CharacterSystem characterSystem, int cropIndex, int farmerTypeIndex)
		{
			GameFarmModel gameFarmModel = characterSystem.GetGameFarmModel (newFarmModel);
			GameCropModel gameCropModel = gameFarmModel.crops [cropIndex];
			// Takes the second manager spot, so the list needs at least two entries.
			Init (newFarmModel, gameFarmModel, gameCropModel, gameCropModel.managerSpotTransforms [1], eType.MANAGER);
			animator.SetInteger ("type", farmerTypeIndex);
		}

		public void initMayor (FarmModel newFarmModel, CharacterSystem characterSystem)
		{
			GameFarmModel gameFarmModel = characterSystem.GetGameFarmModel (newFarmModel);
			Init (newFarmModel, gameFarmModel, gameFarmModel.crops [0], gameFarmModel.mayorSpotTransforms [0], eType.MAYOR);
			isNormalDirection = true;
			// Registers this character as the FarmModel's mayor, as the mechanic and scientist
			// inits do for their roles.
			newFarmModel.mayor = this;
		}

		public void initMechanic (FarmModel newFarmModel, CharacterSystem characterSystem)
		{
			GameFarmModel gameFarmModel = characterSystem.GetGameFarmModel (newFarmModel);
			Init (newFarmModel, gameFarmModel, gameFarmModel.crops [0], gameFarmModel.mechanicSpotTransform, eType.MECHANIC);
			newFarmModel.mechanic = this;
		}

		public void initScientist (FarmModel newFarmModel, CharacterSystem characterSystem)
		{
			GameFarmModel gameFarmModel = characterSystem.GetGameFarmModel (newFarmModel);
			Init (newFarmModel, gameFarmModel, gameFarmModel.crops [0], gameFarmModel.scientistSpotTransform, eType.SCIENTIST);
			newFarmModel.scientist = this;
		}

		private void Init (FarmModel newFarmModel, GameFarmModel gameFarmModel, GameCropModel gameCropModel, Transform spot, eType newType)
		{
			farmModel = newFarmModel;
			currentFarm = gameFarmModel;
			currentCrop = gameCropModel;
			targetSpot = spot;
			type = newType;
			// cachedTransform must be assigned beforehand; position and rotation are copied from
			// the spot so the character starts facing its way.
			cachedTransform.position = spot.position;
			cachedTransform.rotation = spot.rotation;
			PlayAction (eAction.Idle);
			timeLeft = 0;
		}

		public void Disable ()
		{
			// Clears only the model and spot links; animator state, items and type are left as
			// they are.
			currentFarm = null;
			currentCrop = null;
			targetSpot = null;
			farmModel = null;
		}

		public void PlayAction(eAction action) {
			currentAction = action;
			string sAction = action.ToString ();
			TriggerAnim(sAction);
		}

		private void TriggerAnim(string name) {
			animator.SetTrigger (name);
		}

		/// <summary>
		/// Each of these paired helpers shows one slot and hides the other, so for these roles
		/// items needs at least two entries.
		/// </summary>
		public void EnableFarmerShovel(){
			items [0].SetActive (true);
			items [1].SetActive (false);
		}

		public void EnableFarmerWateringCan(){
			items [0].SetActive (false);
			items [1].SetActive (true);
		}

		public void EnableManagerFolder(){
			items [0].SetActive (true);
			items [1].SetActive (false);
		}

		public void EnableManagerPhone(){
			items [0].SetActive (false);
			items [1].SetActive (true);
		}

		public void EnableMayorPhone(){
			items [0].SetActive (true);
		}

		public void DisableMayorPhone(){
			items [0].SetActive (false);
		}

		public void EnableMechanicWrench(){
			items [0].SetActive (true);
			items [1].SetActive (false);
		}

		public void EnableMechanicWrenchAnim(){
			items [0].SetActive (false);
			items [1].SetActive (true);
		}

		/// <summary>
		/// Scientists use three slots: 1 and 2 are shown together here, while EnableScientistFolder
		/// shows only 0.
		/// </summary>
		public void EnableScientistTestTubes(){
			items [0].SetActive (false);
			items [1].SetActive (true);
			items [2].SetActive (true);
		}

		public void EnableScientistFolder(){
			items [0].SetActive (true);
			items [1].SetActive (false);
			items [2].SetActive (false);
		}

		public void DisableAll(){
			for (int i = 0; i < items.Length; i++) {
				var item = items [i];
				item.SetActive (false);
			}
		}
	}
}
