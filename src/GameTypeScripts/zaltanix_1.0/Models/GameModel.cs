/*
 * Wraps the saved state and the static game data. Research models are built once, in the
 * constructor, from the saved global researches, while globalModel and silos read straight through
 * to the saved state.
 */
using System.Collections.Generic;

namespace zaltanix.idlecats {
public class GameModel {
	public GameModel(GameDynamicModel newDynamicModel, GameStaticModel newStaticModel) {
		dynamicModel = newDynamicModel;
		staticModel = newStaticModel;
		_researches = newStaticModel.CreateResearchModels(newDynamicModel.researches);
	}

	private List<ResearchModel> _researches;
	public GameDynamicModel dynamicModel { get; private set; }
	public GameStaticModel staticModel { get; private set; }
	public GlobalModel globalModel {
		get { return dynamicModel.globalModel; }
	}
	public SilosModel silos {
		get { return dynamicModel.silos; }
	}

	public ResearchModel GetResearchByTemplateId(string templateId) {
		// Returns the first research with that template id, or null when none has it.
		return _researches.Find(research => research.templateId == templateId);
	}
}}
