/*
 * Holds a quest's saved state for JSON: ids, kind, progress and tier. The enum field is ignored by
 * the serializer, so only the string field carries the quest kind through serialization.
 */
using Newtonsoft.Json;

namespace zaltanix.idlecats {
public class LocalQuestModel {
	/// <summary>
	/// MAX_TYPE follows the last real kind and equals the number of kinds before it, 18.
	/// </summary>
	public enum eType {FARM_PLANTS=0,RESEARCH_AMOUNT=1,MONEY_SECOND=2,TOMATO_EVOLUTION=3,BIRD_CATCH_1=4,TRANSPORT_CAPACITY=5,FARM_TIER=6,EPIC_AMOUNT=7,LIFETIME_MONEY=8,UNLOCK_BANANA_FARM=9,BANANA_EVOLUTION=10,CASH_MONEY=11,INFINITY_SEEDS=12,COCONUT_EVOLUTION=13,UNLOCK_COCONUT_FARM=14,WATERMELON_EVOLUTION=15,UNLOCK_WATERMELON_FARM=16,FARM_CHALLENGE=17,MAX_TYPE=18};

	public const string QUEST_GROUP = "DEFAULT_QUEST";
	public const string CHALLENGE_GROUP = "CHALLENGES";

	[JsonProperty]
	public string id;
	[JsonProperty]
	public string templateId; 
	[JsonProperty]
	public string serializedType;
	[JsonIgnore]
	public LocalQuestModel.eType type; 
	[JsonProperty]
	public double progressValue;
	/// <summary>
	/// Kept separately from progressValue, so the best value reached is stored alongside the
	/// current one.
	/// </summary>
	[JsonProperty]
	public double highestProgressValue;
	[JsonProperty]
	public int tier;
}}
