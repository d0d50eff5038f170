using System;
using GameServer;
using IdleCats.Example;
using UnityEngine;
using Xunit;
using zaltanix.idlecats;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IdleCats.Tests
{
    // A fresh world with the game server stand-in and the example's scene; Start saves the player's state on the server and runs the first frame
    public class TestGame : IDisposable
    {
        /// <summary>
        /// The same session is used to build the scene and to save the state, so the load finds it.
        /// </summary>
        public const string SESSION = "test";
        public LocalGameServer server = new LocalGameServer();
        public Scene scene;

        public TestGame()
        {
            // EngineLoop is shared static state, so tests run one at a time. Each world resets the
            // loop and seeds Random with 11 so runs repeat.
            EngineLoop.Reset();
            UnityEngine.Random.InitState(11);
            scene = Scene.Build(server.url, SESSION);
        }

        public GameController game
        {
            get { return scene.game; }
        }

        public FarmModel farm
        {
            get { return game.farmSystem.GetModel(0); }
        }

        public TestGame Start(GameDynamicModel state)
        {
            if (state != null)
            {
                Scene.SaveState(server.url, SESSION, state);
            }
            // The first frame runs only after the save, so loading sees the state.
            EngineLoop.Step(0.05f);
            return this;
        }

        // Runs frames until the condition holds; false if it never did within the time
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            // Runs 0.05 s frames, for example 600 for 30 seconds. The condition is checked once
            // more after the last frame.
            for (float t = 0; t < seconds; t += 0.05f)
            {
                if (condition())
                {
                    return true;
                }
                EngineLoop.Step(0.05f);
            }
            return condition();
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }
}
