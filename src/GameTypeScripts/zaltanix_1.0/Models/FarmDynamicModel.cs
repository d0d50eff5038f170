/*
 * A farm's saved state: level, per-crop and per-vehicle levels, plants, resistance and researches.
 */
using System.Collections.Generic;

namespace zaltanix.idlecats {
public class FarmDynamicModel {
	public int id;
	public int level;
	public List<int> cropLevels;
	public List<int> vehicleLevels;
	public double plants;
	public double resistance;
	public List<ResearchDynamicModel> researches;
}}
