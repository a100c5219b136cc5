/*
 * Loads the example's Game scene with a chosen game mode, steps it frame by frame through Engine,
 * and finds the match, HUD, fighters and bullets among live objects. Tests run one at a time
 * because static state such as ReInput's players and Physics contacts is shared across them.
 */
using System;
using System.Linq;
using CloneTillYouAreGone;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game on the example's scenes, as the example does, and drives it frame by frame.
    /// </summary>
    static class Play
    {
        public static Game Start(GameModeSelect.GameModeSelection mode = GameModeSelect.GameModeSelection.Coop, bool firstStart = false)
        {
            // These static fields are set before the scene loads so the objects that wake in it
            // read them.
            GameModeSelect.firstStart = firstStart;
            GameModeSelect.gameMode = mode;
            Scenes.Register();
            SceneManager.LoadScene("Game");
            // Three frames let the scene's objects wake and start before Match is looked up.
            Frames(3);
            return Match;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Frame();
        }

        /// <summary>Runs frames until the condition holds, at most max of them.</summary>
        public static bool Until(Func<bool> condition, int max)
        {
            for (int i = 0; i < max && !condition(); i++) Engine.Frame();
            // The condition is checked once more after the loop, so false means max frames passed
            // without it holding.
            return condition();
        }

        /// <summary>
        /// Single throws when no Game or more than one is live.
        /// </summary>
        public static Game Match => UnityEngine.Object.FindObjectsOfType<Game>().Single();
        public static InGameCanvas Hud => GameObject.Find("Canvas").GetComponent<InGameCanvas>();
        public static Player Fighter(int number) => Match.playerList[number];
        public static int Menus => UnityEngine.Object.FindObjectsOfType<GameModeSelect>().Length;
        public static int InFlight => UnityEngine.Object.FindObjectsOfType<Bullet>().Length;

        /// <summary>Sends a bullet of the given side into the target.</summary>
        public static GameObject Shoot(Player target, int side)
        {
            // Fighter 0's bullet prefab is spawned half a unit left of the target and sent
            // rightward into it.
            var bullet = UnityEngine.Object.Instantiate(Fighter(0).bullet, target.transform.position + new Vector3(-0.5f, 0, 0), Quaternion.identity);
            bullet.GetComponent<Bullet>().playerNumber = side;
            bullet.GetComponent<Rigidbody>().velocity = Vector3.right * 30f;
            return bullet;
        }

        /// <summary>
        /// Reading materials copies the shared materials on first use, so this is the renderer's
        /// own colour.
        /// </summary>
        public static Color Emission(Player player) => player.characterrenderer[0].materials[0].GetColor("_EmissionColor");
    }
}
