/*
 * Builds one FarmModel per saved farm, pairing it with the static farm found by the farm's id and
 * with research models made from its saved researches. Init clears earlier models first, and Level
 * is the count minus one, so 2 for three farms.
 */
using Zenject;

namespace zaltanix.idlecats {
public class FarmSystem {
	[Inject]
	private GameStaticModel _gameStaticModel;

	public ModelManager<FarmModel> modelManager = new ModelManager<FarmModel>();

	// The highest farm the player has built
	public int Level {
		get { return modelManager.models.Count - 1; }
	}

	public void Init(GameDynamicModel gameDynamicModel) {
		modelManager.Clear();
		foreach(FarmDynamicModel farm in gameDynamicModel.farms) {
			modelManager.AddModel(new FarmModel(farm, _gameStaticModel.GetFarmByTypeIndex(farm.id), _gameStaticModel.CreateResearchModels(farm.researches)));
		}
	}

	public FarmModel GetModel(int farmId) {
		return modelManager.GetModel(farmId);
	}
}}
