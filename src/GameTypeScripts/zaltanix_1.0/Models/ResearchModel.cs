/*
 * Wraps a research's per-player state and its JSON-loaded template in one object, reading id and
 * level from the dynamic part and type, tier, prices and bonus from the static part. Prices are
 * looked up by price row and level, with the level clamped to the last defined price. Two switches
 * on the research type turn either the per-level bonus or the total bonus at the current level
 * into display strings; types with no case give an empty string.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using UnityEngine;
using Object = UnityEngine.Object;

namespace zaltanix.idlecats {
public class ResearchModel {
    public const int PREMIUM_TIER = -1;

    public ResearchModel(ResearchDynamicModel newDynamicModel, ResearchStaticModel newStaticModel) {
        Init(newDynamicModel, newStaticModel);
    }

    public ResearchDynamicModel dynamicModel { get; private set; }
    public ResearchStaticModel staticModel { get; private set; }
    public int id {
        get { return dynamicModel.id; }
    }
    /// <summary>
    /// Read from the static model's id, not from the dynamic model's own templateId field.
    /// </summary>
    public string templateId {
        get { return staticModel.id; }
    }
    public int level {
        get { return dynamicModel.level; }
        // Writes through to the dynamic model, so any other holder of that object sees the change.
        set { dynamicModel.level = value; }
    }
    public ResearchStaticModel.eResearchType type {
        get { return staticModel.type; }
    }
    public int tier {
        get { return staticModel.tier; }
    }

    /// <summary>
    /// The constructor calls this, and it can also re-point an existing wrapper. Neither model is
    /// null-checked, so passing null makes the matching properties throw.
    /// </summary>
    public void Init(ResearchDynamicModel newDynamicModel, ResearchStaticModel newStaticModel) {
        dynamicModel = newDynamicModel;
        staticModel = newStaticModel;
    }

    /// <summary>
    /// Uses the current level as the price index.
    /// </summary>
    public double GetPrice(int typeIndex) {
        return GetPrice(typeIndex, level);
    }

    public double GetPrice(int typeIndex, int priceLevel) {
        // typeIndex picks a row of the jagged price table, and each row is indexed by level.
        double[] prices = staticModel.prices[typeIndex];
        // Levels past the end of the row reuse its last price: with 5 prices, level 7 reads index
        // 4. The level must be non-negative and the row non-empty, or the indexing throws.
        int safePriceLevel = Mathf.Min(priceLevel, prices.Length-1);
        return prices[safePriceLevel];
    }

    public static double GetPrice(double[] prices, int priceLevel) {
        int safePriceLevel = Mathf.Min(priceLevel, prices.Length-1);
        return prices[safePriceLevel];
    }

    public string GetDescriptionValue() {
        // Shows the bonus of a single level, unlike GetBonus, which scales it by level.
        double value = staticModel.bonus_per_level;
        switch (type) {
            case ResearchStaticModel.eResearchType.FRUITS_MULT:
            case ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT:
            case ResearchStaticModel.eResearchType.MAX_PLANTS_MULT:
            case ResearchStaticModel.eResearchType.RESISTANCE_REGEN_MULT:
            case ResearchStaticModel.eResearchType.VEHICLE_CAPACITY_MULT:
            case ResearchStaticModel.eResearchType.PLANTS_PER_MIN_MULT:
            case ResearchStaticModel.eResearchType.BUILDING_COST_MULT:
            case ResearchStaticModel.eResearchType.VEHICLE_COST_MULT:
            case ResearchStaticModel.eResearchType.RESEARCH_COST_MULT:
            case ResearchStaticModel.eResearchType.PLANTS_PER_MIN_MULT_NOT_PLAYING:
            case ResearchStaticModel.eResearchType.INFINITY_SEED_BONUS_INCR:
            case ResearchStaticModel.eResearchType.INFINITY_SEED_EARNED_MULT:
            case ResearchStaticModel.eResearchType.CROW_REWARD_BONUS_MULT:
                // Fractions are shown as whole percent, so 0.05 becomes 5.
                return ((int)System.Math.Floor(value * 100)).ToDotSeparated("N0");
            case ResearchStaticModel.eResearchType.MAX_TAP_VALUE_INCR:
                return value.ToString();
            case ResearchStaticModel.eResearchType.MAX_RESISTANCE:
            case ResearchStaticModel.eResearchType.PLANTS_INCR_PER_MIN:
            case ResearchStaticModel.eResearchType.MAX_VEHICLES:
            case ResearchStaticModel.eResearchType.HOLD_TAP_PLANTS:
            case ResearchStaticModel.eResearchType.MAX_TAP_VALUE_MULT_IT:
            case ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT_IT:
                return ((int)System.Math.Floor(value)).ToDotSeparated("N0");
            case ResearchStaticModel.eResearchType.VIDEO_POWER_UP_TIME_INCR:
            case ResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP:
            case ResearchStaticModel.eResearchType.SILO_DURATION_INCR:
                // Divides by 60 and floors, so 300 shows as 5.
                return ((int)System.Math.Floor(value / 60)).ToString();
            case ResearchStaticModel.eResearchType.MULTI_FARM_TAP:
                return string.Empty;
        }
        // TAP_VALUE_MULT, PRO_LICENSE and MAX_TYPE have no case and end up here.
        return string.Empty;
    }
    public string GetBonus() {
        // The total is linear for most types: level 4 at 0.25 per level gives 1.0.
        double value = level * staticModel.bonus_per_level;
        switch (type) {
            case ResearchStaticModel.eResearchType.FRUITS_MULT:
            case ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT:
            case ResearchStaticModel.eResearchType.MAX_PLANTS_MULT:
            case ResearchStaticModel.eResearchType.RESISTANCE_REGEN_MULT:
            case ResearchStaticModel.eResearchType.VEHICLE_CAPACITY_MULT:
            case ResearchStaticModel.eResearchType.PLANTS_PER_MIN_MULT:
            case ResearchStaticModel.eResearchType.BUILDING_COST_MULT:
            case ResearchStaticModel.eResearchType.VEHICLE_COST_MULT:
            case ResearchStaticModel.eResearchType.RESEARCH_COST_MULT:
            case ResearchStaticModel.eResearchType.PLANTS_PER_MIN_MULT_NOT_PLAYING:
            case ResearchStaticModel.eResearchType.INFINITY_SEED_BONUS_INCR:
            case ResearchStaticModel.eResearchType.INFINITY_SEED_EARNED_MULT:
            case ResearchStaticModel.eResearchType.CROW_REWARD_BONUS_MULT:
                // The 1.0 from the example above shows as +100%.
                return "+" + ((int)System.Math.Floor(value * 100)).ToDotSeparated("N0") + "%";
            case ResearchStaticModel.eResearchType.MAX_TAP_VALUE_INCR:
                return "+x" + value + " MAX";
            case ResearchStaticModel.eResearchType.PLANTS_INCR_PER_MIN:
                return "+" + ((int)System.Math.Floor(value)).ToDotSeparated("N0") + "/min";
            case ResearchStaticModel.eResearchType.MAX_RESISTANCE:
            case ResearchStaticModel.eResearchType.MAX_VEHICLES:
                return "+" + ((int)System.Math.Floor(value)).ToDotSeparated("N0");
            case ResearchStaticModel.eResearchType.HOLD_TAP_PLANTS:
                return "+" + ((int)System.Math.Floor(value)).ToDotSeparated("N0") + "/sec";
            case ResearchStaticModel.eResearchType.MAX_TAP_VALUE_MULT_IT:
            case ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT_IT:
                // These types compound instead: a bonus of 2 at level 3 gives 2^3 = 8, shown as
                // x8, and level 0 gives x1.
                value = System.Math.Pow(staticModel.bonus_per_level, level);
                return "x" + (int)System.Math.Floor(value);
            case ResearchStaticModel.eResearchType.VIDEO_POWER_UP_TIME_INCR:
            case ResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP:
            case ResearchStaticModel.eResearchType.SILO_DURATION_INCR:
                // The summed amount is floored to whole units before it is formatted.
                return "+" + ((int)System.Math.Floor(value)).ToShortReadableTime();
            case ResearchStaticModel.eResearchType.MULTI_FARM_TAP:
                return string.Empty;
        }

        return string.Empty;
    }
} }
