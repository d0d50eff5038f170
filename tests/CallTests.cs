/*
 * Checks the client calls against the local game server. Each call comes from the game's call
 * factory and is run with its two callbacks reduced to a bool, and the server's log of received
 * requests is then read for command, session and parameters. Further tests cover a purchase
 * refused until paid, a start whose data load fails, and how the push token in PlayerPrefs is
 * sent, kept or forgotten.
 */
using System.Linq;
using System.Net;
using System.Text;
using GameServer;
using IdleCats.Example;
using UnityEngine;
using Xunit;
using zaltanix.coreserver.calls;
using zaltanix.game.remotepush;
using zaltanix.idlecats;

namespace IdleCats.Tests
{
    public class CallTests
    {
        /// <summary>
        /// Works only when Call reports back before returning: if neither callback has run yet,
        /// succeeded is still null, and .Value throws InvalidOperationException rather than giving
        /// false.
        /// </summary>
        static bool Succeeds(CallBase call)
        {
            bool? succeeded = null;
            call.Call(c => succeeded = true, c => succeeded = false);
            return succeeded.Value;
        }

        [Fact]
        public void CallsSendTheirCommandAndSessionAndTheAnswerFillsTheirFields()
        {
            using (TestGame test = new TestGame().Start(null))
            {
                CallFactory calls = test.game.callFactory;
                CallSaveData save = calls.Create<CallSaveData>();
                save.dataName = "slot";
                save.dataTime = 12;
                save.body = "{\"coins\":3}";
                // SaveData and then LoadData under the same name is a round trip through the
                // server, so the body read back must be the one just saved.
                Assert.True(Succeeds(save));
                CallLoadData load = calls.Create<CallLoadData>();
                load.dataName = "slot";
                Assert.True(Succeeds(load));
                Assert.Equal("{\"coins\":3}", load.body);

                CallDroneKill kill = calls.Create<CallDroneKill>();
                Assert.True(Succeeds(kill));
                Assert.InRange(kill.prizeGems, 1, 10);
                CallConsumeBoost boost = calls.Create<CallConsumeBoost>();
                boost.boostId = "BOLT_2";
                CallLevelUpPremium levelUp = calls.Create<CallLevelUpPremium>();
                levelUp.templateId = "MECHANIC";
                levelUp.time = 60;
                Assert.True(Succeeds(boost) && Succeeds(levelUp) && Succeeds(calls.Create<CallClaimVideoPrize>()) && Succeeds(calls.Create<CallDroneClaim>()));

                // The first /User/LoadData comes from the game's own start in Start(null), before
                // any call here. The rest follow the order the calls ran, which puts
                // LevelUpPremium at index 5.
                Assert.Equal(new[] { "/User/LoadData", "/User/SaveData", "/User/LoadData", "/User/DroneKill", "/User/ConsumeBoost", "/Research/LevelUpPremium", "/User/ClaimVideoPrize", "/User/DroneClaim" },
                    test.server.requests.Select(r => r.command));
                Assert.All(test.server.requests, r => Assert.Equal(TestGame.SESSION, r.parameters["session"]));
                Assert.Equal("MECHANIC", test.server.requests[5].parameters["templateId"]);
            }
        }

        [Fact]
        public void AnInappIsRefusedUntilPaid()
        {
            using (TestGame test = new TestGame().Start(null))
            {
                CallClaimInapp claim = test.game.callFactory.Create<CallClaimInapp>();
                claim.inApp = "pro_license";
                // Before payment the claim must fail and leave prizes unset. MarkInappPaid changes
                // only the server, and the same call object then succeeds when sent again.
                Assert.False(Succeeds(claim));
                Assert.Null(claim.prizes);

                test.server.MarkInappPaid("pro_license");
                Assert.True(Succeeds(claim));
                Assert.Equal("pro_license", claim.prizes[0].id);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AGameWhoseDataCannotBeLoadedDoesNotStart(bool answersAPage)
        {
            using (var test = new TestGame())
            using (var page = new HttpListener())
            {
                // With the server shut down, the load finds nothing at the address, or, when
                // answersAPage is true, it gets the HTML page below. Either way the game must not
                // build its model or characters.
                test.server.Dispose();
                if (answersAPage)
                {
                    // HttpListener prefixes must end with a slash, and only one context is
                    // awaited, so only the first request gets the page.
                    page.Prefixes.Add(test.server.url + "/");
                    page.Start();
                    page.GetContextAsync().ContinueWith(context => {
                        byte[] html = Encoding.UTF8.GetBytes("<html>Down for maintenance</html>");
                        context.Result.Response.OutputStream.Write(html, 0, html.Length);
                        context.Result.Response.Close();
                    });
                }
                test.Start(null);
                EngineLoop.Quit();
                Assert.Null(test.game.model);
                Assert.Null(test.game.characterSystem);
            }
        }

        [Fact]
        public void AtLoginAnUpdatedAppThatHadAskedSendsItsTokenAndKeepsIt()
        {
            using (var test = new TestGame())
            {
                // A stored version of 1.0 is what this test expects to make login send
                // /User/UpdateToken. That request must return status 200, keep the sent token in
                // last_token and store version 1.1.
                PlayerPrefs.SetFloat("last_token_version", 1.0f);
                test.Start(Scene.ProgressedState());

                ReceivedRequest sent = test.server.requests.Single(r => r.command == "/User/UpdateToken");
                Assert.Equal(200, sent.status);
                Assert.Equal(sent.parameters["token"], PlayerPrefs.GetString("last_token", ""));
                Assert.Equal(1.1f, PlayerPrefs.GetFloat("last_token_version", 0));
            }
        }

        [Fact]
        public void AtLoginOtherwiseNoTokenIsAskedFor()
        {
            // No last_token_version is stored here, so login must send no token and store none.
            using (TestGame test = new TestGame().Start(Scene.ProgressedState()))
            {
                Assert.DoesNotContain(test.server.requests, r => r.command == "/User/UpdateToken");
                Assert.Equal("", PlayerPrefs.GetString("last_token", ""));
            }
        }

        [Fact]
        public void ARefusedTokenIsForgotten()
        {
            using (TestGame test = new TestGame().Start(null))
            {
                PlayerPrefs.SetString("last_token", "old");
                // With the server gone the token request fails. The stored token is then cleared
                // to an empty string, yet version 1.1 is still recorded.
                test.server.Dispose();
                test.game.messageBus.Publish(new EventRequestToken());

                Assert.Equal("", PlayerPrefs.GetString("last_token", ""));
                Assert.Equal(1.1f, PlayerPrefs.GetFloat("last_token_version", 0));
            }
        }
    }
}
