/*
 * A farm's static data read from JSON: type index, the mesh name infix used in prefab names, plant
 * and resistance caps, and farmers per crop.
 */
using Newtonsoft.Json;

namespace zaltanix.idlecats {
public class FarmStaticModel {
	[JsonProperty]
	public int type_index;
	[JsonProperty]
	public string mesh_infix;
	[JsonProperty]
	public double max_plants;
	[JsonProperty]
	public double max_resistance;
	[JsonProperty]
	public int farmers_per_crop;
}}
