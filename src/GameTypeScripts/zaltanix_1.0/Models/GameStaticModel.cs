/*
 * Holds the game's templates, deserialized from the embedded JSON resource game_static.json, and
 * looks them up with linear Array.Find searches, which take the first match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace zaltanix.idlecats {
// The game's data, read from the shipped data file (Resources/game_static.json).
public class GameStaticModel {
	[JsonProperty]
	public FarmStaticModel[] farms;
	[JsonProperty]
	public ResearchStaticModel[] researches;
	[JsonProperty]
	public ResearchTierStaticModel[] research_tiers;
	[JsonProperty]
	public GameDynamicModel new_player;

	public static GameStaticModel Load() {
		// If the assembly has no resource of this exact name, the stream is null and the
		// StreamReader constructor throws.
		using(Stream stream = typeof(GameStaticModel).Assembly.GetManifestResourceStream("game_static.json"))
		using(StreamReader reader = new StreamReader(stream)) {
			return JsonConvert.DeserializeObject<GameStaticModel>(reader.ReadToEnd());
		}
	}

	public FarmStaticModel GetFarmByTypeIndex(int typeIndex) {
		return Array.Find(farms, farm => farm.type_index == typeIndex);
	}

	public List<ResearchModel> CreateResearchModels(List<ResearchDynamicModel> dynamicModels) {
		// Keeps the order and count of dynamicModels; a templateId that matches no research gives
		// a ResearchModel with a null template.
		return dynamicModels.ConvertAll(dynamicModel =>
			new ResearchModel(dynamicModel, Array.Find(researches, research => research.id == dynamicModel.templateId)));
	}
}}
