/*
 * Keeps the scene map's placeholder transforms in step with the farm, crop, vehicle and silo
 * models. Refresh methods take pooled prefabs whose names are built from the farm's mesh infix and
 * level + 1, parent them under the placeholders, and unload the previous level's object. Clear
 * methods return spawned children to the object pool and put silos back into their construction
 * look. Map slots are indexed by farm type index. RefreshMap also pairs the i-th farm model with
 * the i-th slot, so farms are expected to exist in type order.
 */
using Zenject; 
using Zaltanix.Airport; 
using UnityEngine;

 namespace zaltanix.idlecats{
public class MapSystem {
	#region Private fields
	[Inject]
	private CharacterSystem _characterSystem;
	[Inject]
	private GameController _gameController;
	[Inject]
	private GameStaticModel _gameStaticModel;
	[Inject]
	private FarmSystem _farmSystem;
	#endregion
	

	public MapSystem() {
	}

	#region Public methods

	/// <summary>
	/// For every farm slot, crops, laboratory and vehicles are emptied through ClearMapFarm, and
	/// then every child of its road transforms is unloaded.
	/// </summary>
	public void ClearMap() {
		MapController mapController = _gameController.mapController;
		for(int i=0;i< mapController.farms.Length;i++) {
			ClearMapFarm(i);
			MapFarmModel farmModel = mapController.farms[i];
			for(int j=0; j<farmModel.roadTransforms.Length; j++) {
				Transform roadTransform = farmModel.roadTransforms[j];
				UnloadAllChildren(roadTransform);
			}
		}

		MapSilosModel silosModel = mapController.silos;
		// The loop starts at 1, so the first silo is never reset here. Each later silo hides its
		// built model and shows its construction placeholder, and a missing child is skipped.
		for(int i=1;i<silosModel.siloTransforms.Length;i++) {
			var siloObject = silosModel.siloTransforms[i].Find("ob_silo");
			if(siloObject != null) { siloObject.gameObject.SetActive(false); }
			var siloConstructionObject = silosModel.siloTransforms[i].Find("TanqueGasolina_Level_0_Construction");
			if(siloConstructionObject != null) { siloConstructionObject.gameObject.SetActive(true); }
		}
	 }

	/// <summary>
	/// Runs the same silo reset as ClearMap without touching any farm.
	/// </summary>
	public void ClearMapSilos() {
		MapController mapController = _gameController.mapController;
		MapSilosModel silosModel = mapController.silos;
		for(int i=1;i<silosModel.siloTransforms.Length;i++) {
			var siloObject = silosModel.siloTransforms[i].Find("ob_silo");
			if(siloObject != null) { siloObject.gameObject.SetActive(false); }
			var siloConstructionObject = silosModel.siloTransforms[i].Find("TanqueGasolina_Level_0_Construction");
			if(siloConstructionObject != null) { siloConstructionObject.gameObject.SetActive(true); }
		}
	}

	public void ClearMapFarm(FarmModel farmModel) {
		ClearMapFarm(farmModel.staticModel.type_index);
	}

	public void ClearMapFarm(int farmTypeIndex) {
		MapController mapController = _gameController.mapController;
		MapFarmModel farmModel = mapController.farms[farmTypeIndex];
		for(int i=0;i<farmModel.crops.Length;i++) {
			MapCropModel cropModel = farmModel.crops[i];
			// Children 0 to 6 of a crop transform are left in place and only the spawned objects
			// from index 7 onward are returned. For example, with 9 children, indices 8 and 7 are
			// unloaded.
			UnloadAllChildren(cropModel.cropTransform, 7);
			for(int j=0; j<cropModel.plantTransforms.Length; j++) {
				Transform transform = cropModel.plantTransforms[j];
				UnloadAllChildren(transform);
			}
		}
		if(farmModel.buildFarmWarningTransform != null) {
			farmModel.buildFarmWarningTransform.gameObject.SetActive(false);
		}

		Transform laboratoryTransform = farmModel.laboratoryTransform;
		UnloadAllChildren(laboratoryTransform);
		for(int i=0; i<farmModel.vehicleTransforms.Length; i++) {
			Transform transform = farmModel.vehicleTransforms[i];
            // The dock's clients are cleared before its objects go back to the pool.
            transform.GetComponent<DockController>().ClearClients();
			// The first three children of a vehicle transform stay. The pooled objects under its
			// first child are then unloaded as well.
			UnloadAllChildren(transform, 3);
			UnloadAllChildren(farmModel.vehicleTransforms[i].GetChild(0));
		}
	}
	#endregion

	#region Private methods
	/// <summary>
	/// Walks from the last child down to minIndex, so unloading a child that detaches it does not
	/// shift the indices still to be visited. Nothing is unloaded when childCount is at most
	/// minIndex. For example, 5 children with minIndex 3 unload indices 4 and 3.
	/// </summary>
	private void UnloadAllChildren(Transform parentTransform, int minIndex = 0) {
		int childCount = parentTransform.childCount;
		for(int i=childCount-1; i>= minIndex; i--) {
			Transform child = parentTransform.GetChild(i);
			GameObjectPool.instance.unloadObject(child.gameObject);
		}
	}
	#endregion

	#region PUBLIC methods
	public void RefreshMap() {
		MapController mapController = _gameController.mapController;
		int numExistingFarms = _farmSystem.modelManager.models.Count;
		for(int i=0; i<numExistingFarms; i++) {
			FarmModel farmModel = _farmSystem.modelManager.models[i];
			MapFarmModel mapFarmModel = mapController.farms[i];
			RefreshMapFarm(farmModel);
			SetMapRoad(mapFarmModel.roadTransforms[0], "ob_carretera_tramo_1", true);
			SetMapRoad(mapFarmModel.roadTransforms[1], "ob_carretera_tramo_2", true);
			SetMapRoad(mapFarmModel.roadTransforms[2], "ob_carreteras_tramo_almacenes", true);
		}

		// Slots past the existing farms are unbuilt farms. Their crops, warnings, vehicle line and
		// vehicles are hidden, and each laboratory gets its level -1 object.
		for(int i=numExistingFarms; i<mapController.farms.Length; i++) {
			MapFarmModel mapFarmModel = mapController.farms[i];
			FarmStaticModel staticFarmModel = _gameStaticModel.GetFarmByTypeIndex(i);
			for(int j=0; j<mapFarmModel.crops.Length; j++) {
				MapCropModel mapCropModel = mapFarmModel.crops[j];
				mapCropModel.cropTransform.gameObject.SetActive(false);
			}
			Transform laboratoryTransform = mapFarmModel.laboratoryTransform;
			// Level -1 requests the laboratory prefab with suffix 0, which is the unbuilt form.
			SetMapLaboratory(-1, staticFarmModel.mesh_infix, laboratoryTransform);

			mapFarmModel.fullCropWarningTransform.gameObject.SetActive(false);
			mapFarmModel.fullVehicleWarningTransform.gameObject.SetActive(false);
			mapFarmModel.vehicleLineTransform.gameObject.SetActive(false);
			// Only the first unbuilt slot shows the build warning. For example, with 2 farms and 5
			// slots, slot 2 shows it and slots 3 and 4 hide it.
			if(i == _farmSystem.modelManager.models.Count) {
				if(mapFarmModel.buildFarmWarningTransform != null) {
					mapFarmModel.buildFarmWarningTransform.gameObject.SetActive(true);
				}
			} else {
				if(mapFarmModel.buildFarmWarningTransform != null) {
					mapFarmModel.buildFarmWarningTransform.gameObject.SetActive(false);
				}
			}
			for(int j=0; j<mapFarmModel.vehicleTransforms.Length; j++) {
				Transform transform = mapFarmModel.vehicleTransforms[j];
				transform.gameObject.SetActive(false);
			}
			SetMapRoad(mapFarmModel.roadTransforms[0], "ob_carretera_tramo_1", false);
			SetMapRoad(mapFarmModel.roadTransforms[1], "ob_carretera_tramo_2", false);
			SetMapRoad(mapFarmModel.roadTransforms[2], "ob_carreteras_tramo_almacenes", false);

		}

        MapSilosModel mapSilosModel = mapController.silos;
        // The first num_of_activated_silos slots show a built silo. Every remaining slot,
        // including slot 0 when the count is 0, is set back to construction.
        int num_of_activated_silos = _gameController.model.silos.silos;
        for (int i = 0; i < num_of_activated_silos; i++)
        {
            Transform siloTransform = mapSilosModel.siloTransforms[i];
            siloTransform.gameObject.SetActive(true);
            SetMapSilo(siloTransform);
        }

        for (int i = num_of_activated_silos; i < mapSilosModel.siloTransforms.Length; i++)
        {
            var siloObject = mapSilosModel.siloTransforms[i].Find("ob_silo");
            if (siloObject != null) { siloObject.gameObject.SetActive(false); }
            var siloConstructionObject = mapSilosModel.siloTransforms[i].Find("TanqueGasolina_Level_0_Construction");
            if (siloConstructionObject != null) { siloConstructionObject.gameObject.SetActive(true); }
        }


	}

	public void RefreshMapFarm(FarmModel farmModel) {
		MapController mapController = _gameController.mapController;
		MapFarmModel mapFarmModel = mapController.farms[farmModel.staticModel.type_index];
		int numCropsExisting = farmModel.dynamicModel.cropLevels.Count;
		// Each crop that exists gets the prefab for its level. Crop characters are created only
		// for a level of 0 or more.
		for(int j=0; j<numCropsExisting; j++) {
			int cropLevel = farmModel.dynamicModel.cropLevels[j];
			MapCropModel mapCropModel = mapFarmModel.crops[j];
			Transform cropTransform = mapCropModel.cropTransform;
			cropTransform.gameObject.SetActive(true);
			SetMapCrop(cropLevel, farmModel.staticModel.mesh_infix, cropTransform);
			if(cropLevel >= 0) {
				_characterSystem.CreateCropCharacters(farmModel, j);
			}
		}
		// Crop slots the farm does not own yet stay visible with the level -1 (suffix 0) prefab.
		for(int j=numCropsExisting; j<mapFarmModel.crops.Length; j++) {
			MapCropModel mapCropModel = mapFarmModel.crops[j];
			Transform cropTransform = mapCropModel.cropTransform;
			cropTransform.gameObject.SetActive(true);
			SetMapCrop(-1, farmModel.staticModel.mesh_infix, cropTransform);
		}

		if(mapFarmModel.buildFarmWarningTransform != null) {
			mapFarmModel.buildFarmWarningTransform.gameObject.SetActive(false);
		}

		Transform laboratoryTransform = mapFarmModel.laboratoryTransform;
		SetMapLaboratory(farmModel.dynamicModel.level, farmModel.staticModel.mesh_infix, laboratoryTransform);

		mapFarmModel.fullCropWarningTransform.gameObject.SetActive(false);
		mapFarmModel.fullVehicleWarningTransform.gameObject.SetActive(false);
		// Vehicles with a negative level are hidden. Slots beyond vehicleLevels.Count are not
		// touched here.
		int numVehiclesExisting = farmModel.dynamicModel.vehicleLevels.Count;
		for(int j=0; j<numVehiclesExisting; j++) {
			int vehicleLevel = farmModel.dynamicModel.vehicleLevels[j];
			Transform transform = mapFarmModel.vehicleTransforms[j];
			if(vehicleLevel >= 0) {
				SetMapShippingDepot(transform, vehicleLevel, j);
			} else {
				transform.gameObject.SetActive(false);
			}
		}

		_characterSystem.CreateLaboratoryCharacters(farmModel);
	}

	public void ShowBuildFarmWarning(int farmTypeIndex) {
		MapController mapController = _gameController.mapController;
		MapFarmModel farmModel = mapController.farms[farmTypeIndex];
		if(farmModel.buildFarmWarningTransform != null) {
			farmModel.buildFarmWarningTransform.gameObject.SetActive(true);
		}
	}

	public void RefreshMapRoads(FarmModel farmModel) {
		MapController mapController = _gameController.mapController;
		MapFarmModel mapFarmModel = mapController.farms[farmModel.staticModel.type_index];

		for(int i=0; i< mapFarmModel.roadTransforms.Length; i++) {
			UnloadAllChildren(mapFarmModel.roadTransforms[i]);
		}

		SetMapRoad(mapFarmModel.roadTransforms[0], "ob_carretera_tramo_1", true);
		SetMapRoad(mapFarmModel.roadTransforms[1], "ob_carretera_tramo_2", true);
		SetMapRoad(mapFarmModel.roadTransforms[2], "ob_carreteras_tramo_almacenes", true);
	}

	public void RefreshMapCrop(FarmModel farmModel, int cropIndex) {
		MapController mapController = _gameController.mapController;
		MapFarmModel mapFarmModel = mapController.farms[farmModel.staticModel.type_index];
		int cropLevel = farmModel.dynamicModel.cropLevels[cropIndex];
		MapCropModel mapCropModel = mapFarmModel.crops[cropIndex];
		Transform cropTransform = mapCropModel.cropTransform;
		// Index 7 is the first spawned child, matching the minIndex 7 used in ClearMapFarm, so the
		// current plant is removed before the new level's plant is added.
		if(cropTransform.childCount > 7){
			GameObject plantToUnload = cropTransform.GetChild(7).gameObject;
			GameObjectPool.instance.unloadObject(plantToUnload);  			
		}
		cropTransform.gameObject.SetActive(true);
		SetMapCrop(cropLevel, farmModel.staticModel.mesh_infix, cropTransform);
	}

	public void RefreshMapSilo(int siloIndex) {
		MapController mapController = _gameController.mapController;
		Transform siloTransform = mapController.silos.siloTransforms[siloIndex];
		siloTransform.gameObject.SetActive(true);
		SetMapSilo(siloTransform);
	}

	public void RefreshMapShippingDepot(FarmModel farmModel, int shippingDepotIndex) {
		MapController mapController = _gameController.mapController;
		MapFarmModel mapFarmModel = mapController.farms[farmModel.staticModel.type_index];
		
		int vehicleLevel = farmModel.dynamicModel.vehicleLevels[shippingDepotIndex];
		Transform transform = mapFarmModel.vehicleTransforms[shippingDepotIndex];
		transform.gameObject.SetActive(true);

		// At level 0 there is no earlier depot object to remove. At higher levels the last child
		// is taken to be the previous depot and is unloaded first.
		if(vehicleLevel == 0) {
			SetMapShippingDepot(transform, vehicleLevel, shippingDepotIndex);
		} else {
			GameObjectPool.instance.unloadObject(transform.GetChild(transform.childCount-1).gameObject);
			SetMapShippingDepot(transform, vehicleLevel, shippingDepotIndex);
		}
	}
	#endregion

	#region Set methods
	private void SetMapCrop(int level, string meshInfix, Transform parentTransform) {
		// For example, level 2 with infix "a" adds "ob_cultivo_a_3" and unloads "ob_cultivo_a_2"
		// if it is found. Level -1 adds suffix 0, and its lookup for "_-1" finds nothing.
		SetMapObject("ob_cultivo_"+meshInfix+"_"+(level+1), parentTransform);
		var cropChild= parentTransform.Find("ob_cultivo_"+meshInfix+"_"+(level));
		if(cropChild != null) {
			GameObjectPool.instance.unloadObject(cropChild.gameObject);
		}
	}

	private void SetMapLaboratory(int level, string meshInfix, Transform parentTransform) {
		SetMapObject("ob_laboratorio_"+meshInfix+"_"+(level+1), parentTransform);
		var laboratoryChild = parentTransform.Find("ob_laboratorio_"+meshInfix+"_"+(level));
		if(laboratoryChild != null) {
			GameObjectPool.instance.unloadObject(laboratoryChild.gameObject);
		}
	}

	private void SetMapShippingDepot(Transform parentTransform, int level, int indexParent) {
		Transform childTransform = SetMapObject("ob_muelle_"+(level+1), parentTransform) ;
		// Even slots show the normal shadow and odd slots show the mirrored one.
		if(indexParent % 2 == 0){
			childTransform.Find("ob_shadow").gameObject.SetActive(true);
			childTransform.Find("ob_shadow_mirror").gameObject.SetActive(false);
		}else{
			childTransform.Find("ob_shadow").gameObject.SetActive(false);
			childTransform.Find("ob_shadow_mirror").gameObject.SetActive(true);
		}

        
		// The dock is initialized with the farm system level + 1 only when NewClientsController's
		// AddDock returns true.
		if(NewClientsController.instance.AddDock(parentTransform.GetComponent<DockController>())){
			parentTransform.GetComponent<DockController>().Initialize(_farmSystem.Level+1);
		}
	}

	private void SetMapSilo(Transform parentTransform) {
		SetMapObject("ob_silo", parentTransform);
		// The construction placeholder is hidden once the built silo is attached.
		var siloConstructionChild = parentTransform.Find("TanqueGasolina_Level_0_Construction");
        if(siloConstructionChild != null){
            siloConstructionChild.gameObject.SetActive(false);
        }
	}

	private Transform SetMapVehicle(int level, Transform parentTransform) {
		return SetMapObject("vehiculo_"+(level+1), parentTransform);
	}

	private void SetMapRoad(Transform parentTransform, string prefabName, bool isBuilt) {
	}

	private Transform SetMapObject(string prefabName, Transform parentTransform) {
		// The local position, rotation and scale are reset after reparenting, so the pooled object
		// sits at the parent's origin at unit scale whatever its earlier state was.
		Transform transform = GameObjectPool.instance.getObject(prefabName, true).GetComponent<Transform>();
		transform.SetParent(parentTransform);
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		return transform;
	}
	#endregion
}
}
