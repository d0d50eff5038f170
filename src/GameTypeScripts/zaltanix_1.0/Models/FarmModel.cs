/*
 * Joins a farm's saved state with its static data and its research models: counts and limits come
 * from the state and static data, and rates and resistance caps add research bonuses. The farm's
 * mayor, mechanic and scientist characters and a tap multiplier starting at 1 are kept on it.
 */
using System.Collections.Generic;
using Zaltanix.Core.Mechanics;

namespace zaltanix.idlecats {
public class FarmModel : IModelType {
	public FarmModel(FarmDynamicModel newDynamicModel, FarmStaticModel newStaticModel, List<ResearchModel> newResearches) {
		dynamicModel = newDynamicModel;
		staticModel = newStaticModel;
		_researches = newResearches;
	}

	private List<ResearchModel> _researches;
	public FarmDynamicModel dynamicModel { get; private set; }
	public FarmStaticModel staticModel { get; private set; }
	public CharacterController mayor;
	public CharacterController mechanic;
	public CharacterController scientist;
	public double tapValueMultiplier = 1;

	public int id {
		get { return dynamicModel.id; }
	}
	public double plants {
		get { return dynamicModel.plants; }
	}
	public double maxPlants {
		get { return staticModel.max_plants; }
	}
	public double plantsIncreasePerMin {
		get { return GetResearchBonus(ResearchStaticModel.eResearchType.PLANTS_INCR_PER_MIN); }
	}

	/// <summary>
	/// The per-minute rate divided by 60: a bonus of 30 per minute gives 0.5 per second.
	/// </summary>
	public float GetPlantsIncreasePerSec() {
		return (float)(plantsIncreasePerMin / 60);
	}

	public float GetResistancePercentage() {
		// The cap is the static base plus the research bonus: resistance 50 against a base of 80
		// plus a bonus of 20 gives 0.5.
		double maxResistance = staticModel.max_resistance + GetResearchBonus(ResearchStaticModel.eResearchType.MAX_RESISTANCE);
		return (float)(dynamicModel.resistance / maxResistance);
	}

	public int GetNumFarmers() {
		return staticModel.farmers_per_crop;
	}

	public int GetNumVehicles() {
		// Counts the entries of vehicleLevels, so a farm with three saved vehicle levels reports
		// 3.
		return dynamicModel.vehicleLevels.Count;
	}

	public int GetVehicleLevel(int vehicleIndex) {
		return dynamicModel.vehicleLevels[vehicleIndex];
	}

	public ResearchModel GetResearch(string templateId) {
		return _researches.Find(research => research.templateId == templateId);
	}

	/// <summary>
	/// Sums level × bonus_per_level over every research of that type, so levels 2 and 1 at 10 per
	/// level give 30, and no match gives 0.
	/// </summary>
	private double GetResearchBonus(ResearchStaticModel.eResearchType type) {
		double bonus = 0;
		foreach(ResearchModel research in _researches) {
			if(research.type == type) { bonus += research.level * research.staticModel.bonus_per_level; }
		}
		return bonus;
	}
}}
