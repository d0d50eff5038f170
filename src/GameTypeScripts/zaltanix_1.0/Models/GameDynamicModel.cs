/*
 * Holds the player's farms, global researches, farmer and silo data, and a progress map keyed by
 * string that GetProgressLevel reads.
 */
using System.Collections.Generic;
using zaltanix.corebase;

namespace zaltanix.idlecats {
// The player's state: the body of SaveData/LoadData.
public class GameDynamicModel : IGameDynamicModel {
	public List<FarmDynamicModel> farms;
	public List<ResearchDynamicModel> researches;
	public GlobalModel globalModel;
	public SilosModel silos;
	public Dictionary<string, int> progress;

	public int GetProgressLevel(string progressId) {
		int progressLevel;
		// A missing key leaves the out value at 0, so unknown progress ids read as 0.
		progress.TryGetValue(progressId, out progressLevel);
		return progressLevel;
	}
}

public class GlobalModel {
	public FarmerModel farmerModel;
}

public class FarmerModel {
	public int type_index;
}

public class SilosModel {
	public int silos;
}}
