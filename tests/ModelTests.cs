/*
 * Unit tests of the models without a scene: research prices and bonus text, the time and number
 * formatting helpers, the id-keyed model manager, the loaded data file, farm values derived from
 * researches, and JSON reading of quests and boosters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.idlecats;
using Type = zaltanix.idlecats.ResearchStaticModel.eResearchType;

namespace IdleCats.Tests
{
    public class ModelTests
    {
        static ResearchModel Research(Type type, double bonusPerLevel, int level)
        {
            // Prices hold one row per farm index: farm 0 costs 10, 20, 40 and farm 1 costs 100,
            // 200, indexed by level.
            var staticModel = new ResearchStaticModel { id = "R", type = type, bonus_per_level = bonusPerLevel, prices = new[] { new double[] { 10, 20, 40 }, new double[] { 100, 200 } } };
            return new ResearchModel(new ResearchDynamicModel { id = 1, templateId = "R", level = level }, staticModel);
        }

        [Fact]
        public void ResearchPriceIsTheFarmsPriceAtTheLevelClampedToTheLast()
        {
            ResearchModel research = Research(Type.FRUITS_MULT, 0.1, 1);
            // At level 1, farm 0 reads index 1, giving 20. Level 7 is past farm 1's two prices, so
            // its last price, 200, is used, and the static form clamps level 9 to 40 in the same
            // way.
            Assert.Equal(20, research.GetPrice(0));
            Assert.Equal(200, research.GetPrice(1, 7));
            Assert.Equal(40, ResearchModel.GetPrice(new double[] { 10, 20, 40 }, 9));
        }

        /// <summary>
        /// Most rows multiply bonus per level by level, as 0.05 x 3 shown as +15% or 1500 x 2 as
        /// +3.000, but FRUIT_VALUE_MULT_IT compounds, 2 to the 3rd giving x8. A time of 1800 s x 3
        /// reads +1h 30m, with description 30, the per-level minutes, and the last two types give
        /// empty text.
        /// </summary>
        [Theory]
        [InlineData(Type.FRUITS_MULT, 0.05, 3, "+15%", "5")]
        [InlineData(Type.MAX_TAP_VALUE_INCR, 2, 3, "+x6 MAX", "2")]
        [InlineData(Type.PLANTS_INCR_PER_MIN, 30, 2, "+60/min", "30")]
        [InlineData(Type.MAX_RESISTANCE, 1500, 2, "+3.000", "1.500")]
        [InlineData(Type.HOLD_TAP_PLANTS, 5, 2, "+10/sec", "5")]
        [InlineData(Type.FRUIT_VALUE_MULT_IT, 2, 3, "x8", "2")]
        [InlineData(Type.VIDEO_POWER_UP_TIME_INCR, 1800, 3, "+1h 30m", "30")]
        [InlineData(Type.MULTI_FARM_TAP, 1, 1, "", "")]
        [InlineData(Type.TAP_VALUE_MULT, 1, 1, "", "")]
        public void ResearchBonusAndDescriptionFollowTheType(Type type, double bonusPerLevel, int level, string bonus, string description)
        {
            ResearchModel research = Research(type, bonusPerLevel, level);
            Assert.Equal(bonus, research.GetBonus());
            Assert.Equal(description, research.GetDescriptionValue());
        }

        /// <summary>
        /// 90000 seconds are 25 hours, read as 1d 1h, and parts that are zero are dropped, so 3600
        /// reads just 1h.
        /// </summary>
        [Theory]
        [InlineData(45, "45s")]
        [InlineData(90, "1m 30s")]
        [InlineData(3600, "1h")]
        [InlineData(90000, "1d 1h")]
        public void SecondsReadAsAShortTime(int seconds, string text)
        {
            Assert.Equal(text, seconds.ToShortReadableTime());
        }

        [Fact]
        public void NumbersAreDotSeparated()
        {
            Assert.Equal("1.234.567", 1234567.ToDotSeparated("N0"));
        }

        /// <summary>
        /// Models are keyed by their dynamic model's id, and an unknown id gives null rather than
        /// throwing.
        /// </summary>
        [Fact]
        public void ModelManagerAddsFindsAndRemovesModelsById()
        {
            var state = new FarmDynamicModel { id = 4 };
            var manager = new ModelManager<FarmModel>();
            manager.AddModel(new FarmModel(state, null, null));
            Assert.True(manager.HasModel(4));
            Assert.Same(state, manager.GetModel(4).dynamicModel);
            Assert.Null(manager.GetModel(5));
            manager.RemoveModel(4);
            Assert.False(manager.HasModel(4));
            Assert.Empty(manager.models);
        }

        /// <summary>
        /// Reads the real data file, so it depends on its contents: type index 1 is the banana
        /// farm, and the new player starts with MECHANIC at level 0.
        /// </summary>
        [Fact]
        public void TheDataFileLoadsTheFarmsResearchesAndNewPlayer()
        {
            GameStaticModel data = GameStaticModel.Load();
            Assert.Equal("banana", data.GetFarmByTypeIndex(1).mesh_infix);
            foreach (string templateId in new[] { "UNLOCK_MANAGER", "FRIEND_TOWNHALL", "MECHANIC", "SCIENTIFIC" })
            {
                Assert.Contains(data.researches, research => research.id == templateId);
            }
            Assert.Equal(Type.PLANTS_INCR_PER_MIN, System.Array.Find(data.researches, research => research.id == "UNLOCK_MANAGER").type);
            Assert.NotEmpty(data.research_tiers);
            var game = new GameModel(data.new_player, data);
            Assert.Equal(0, game.GetResearchByTemplateId("MECHANIC").level);
            Assert.Equal(0, data.new_player.GetProgressLevel("tutorial_Main"));
        }

        /// <summary>
        /// The researches are changed in place with no refresh call, so plantsIncreasePerMin must
        /// follow them when read; 60 plants a minute is 1 a second.
        /// </summary>
        [Fact]
        public void FarmValuesComeFromItsResearches()
        {
            GameStaticModel data = GameStaticModel.Load();
            FarmDynamicModel state = data.new_player.farms[0];
            var farm = new FarmModel(state, data.GetFarmByTypeIndex(0), data.CreateResearchModels(state.researches));
            Assert.Equal(0, farm.plantsIncreasePerMin);
            farm.GetResearch("UNLOCK_MANAGER").level = 2;
            farm.GetResearch("STRONG_FARMERS").level = 5;
            Assert.Equal(60, farm.plantsIncreasePerMin);
            Assert.Equal(1f, farm.GetPlantsIncreasePerSec());
            Assert.Equal(0.5f, farm.GetResistancePercentage());
        }

        /// <summary>
        /// type arrives as a number and serializedType as a string, and each is read on its own.
        /// The booster id string is read into its enum.
        /// </summary>
        [Fact]
        public void QuestAndBoosterModelsReadFromJsonAsTheirAttributesSay()
        {
            var quest = JsonConvert.DeserializeObject<LocalQuestModel>("{\"id\":\"q1\",\"templateId\":\"T\",\"serializedType\":\"FARM_TIER\",\"type\":6,\"progressValue\":2.5,\"tier\":3}");
            Assert.Equal("FARM_TIER", quest.serializedType);
            Assert.Equal(LocalQuestModel.eType.FARM_PLANTS, quest.type);
            Assert.Equal(2.5, quest.progressValue);
            var booster = JsonConvert.DeserializeObject<List<BoosterStaticModel>>("[{\"id\":\"TIME_MACHINE\",\"bonus\":2,\"duration\":60}]")[0];
            Assert.Equal(BoosterStaticModel.eBoosterId.TIME_MACHINE, booster.id);
            Assert.Equal(60, booster.duration);
        }
    }
}
