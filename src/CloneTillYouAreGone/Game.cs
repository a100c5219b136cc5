/*
 * Sets up and runs one match. Awake maps the static mode picked in GameModeSelect into playMode,
 * then a coroutine loads the canvas scene additively, spawns one fighter per spawn point and
 * gathers every Player in the scene into playerList, ordered by playerNumber. Each bullet hit on a
 * fighter arrives in OnPlayerShot, which takes a life and clones the fighter and its clones, or
 * ends the match when lives run out. GameOver runs once, names the winner through the canvas and
 * kills all clones one per frame. Pause input from either Rewired player toggles pause on the
 * canvas and on every fighter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CloneTillYouAreGone
{
    public enum PlayMode { NoOnePlays, OnePlay, TwoPlay }

    public class Game : MonoBehaviour
    {
        public GameObject restartCanvas;
        public GameObject floor;
        public List<GameObject> playerPrefabs;
        public List<Transform> spawnPointList;

        [HideInInspector]
        public List<Player> playerList = new List<Player>();

        private bool isGameOver;
        private InGameCanvas inGameCanvas;
        private Player playerOne;

        /// <summary>
        /// Passed to Player.Setup, but SpawnPlayer then overwrites each fighter's lifes with
        /// Player.startLifes.
        /// </summary>
        private int lifes = -1;
        internal int maxClones = 25;

        private int geileTüpenCount = 3029;
        public PlayMode playMode;
        private bool pause;

        private void Awake() {
            switch (GameModeSelect.gameMode) {
                case GameModeSelect.GameModeSelection.NoOne:
                    playMode = PlayMode.NoOnePlays;
                    break;
                case GameModeSelect.GameModeSelection.Alone:
                    playMode = PlayMode.OnePlay;
                    break;
                case GameModeSelect.GameModeSelection.Coop:
                    playMode = PlayMode.TwoPlay;
                    break;
            }
            StartCoroutine(LoadCanvas());
        }

        private IEnumerator LoadCanvas () {
            var asyncLoadCanvas = SceneManager.LoadSceneAsync("InGameCanvas", LoadSceneMode.Additive);
            yield return asyncLoadCanvas;
            // The canvas scene must have finished loading before this lookup, hence the yield on
            // the async load above.
            inGameCanvas = GameObject.Find("Canvas").GetComponent<InGameCanvas>();

            if(GameModeSelect.firstStart) {
                UnityEngine.Object prefab = Resources.Load("GameModeSelectionCanvas");
                Instantiate(prefab);
            }

            // Must run after inGameCanvas is found, because SpawnPlayer calls inGameCanvas.SetName
            // for each fighter.
            SpawnPlayer();
            inGameCanvas.gameObject.SetActive(true);
            // Sorting puts playerNumber 0 at index 0, which OnPlayerShot and the L key rely on
            // when they pick playerList[0] or playerList[1].
            playerList = new List<Player>(FindObjectsOfType<Player>());
            playerList.Sort((x, y) => x.playerNumber.CompareTo(y.playerNumber));

            GameObject atmoParticles = Resources.Load("Atmo") as GameObject;
            Instantiate(atmoParticles);
        }

        /// <summary>
        /// Draws two random names and redraws the first until they differ, so Names.PlayerNames
        /// needs at least two distinct entries for the loop to finish.
        /// </summary>
        private string[] GenerateNames() {
            string[] names = new string[2];
            names[0] = Names.PlayerNames[UnityEngine.Random.Range(0, Names.PlayerNames.Length)];
            names[1] = Names.PlayerNames[UnityEngine.Random.Range(0, Names.PlayerNames.Length)];

            while (names[0] == names[1]) {
                names[0] = Names.PlayerNames[UnityEngine.Random.Range(0, Names.PlayerNames.Length)];
            }
            return names;
        }

        private void SpawnPlayer () {
            var names = GenerateNames();
            // The same i indexes names, playerPrefabs and spawnPointList, so there can be no more
            // spawn points than the two names or than the prefabs.
            for (int i = 0; i < spawnPointList.Count; i++) {
                var playerName = names[i];
                // Fighter 1 spawns with yaw 0 and every other fighter with yaw 180, so the two
                // face opposite ways.
                GameObject obj = Instantiate(playerPrefabs[i], spawnPointList[i].transform.position, Quaternion.Euler(new Vector3(0f, i == 1 ? 0 : 180, 0f)));
                Player player = obj.GetComponent<Player>();
                player.Setup(playerName, 70f, 1500f, 1, lifes, i, floor);
                inGameCanvas.SetName(player);
                // Player.startLifes is static and also the divisor for the canvas health bar, so
                // it is set before lifes is copied from it.
                Player.startLifes = 6;
                player.lifes = Player.startLifes;
                // Every hit on this fighter is routed to OnPlayerShot.
                player.OnBulletHit += OnPlayerShot;

                switch (playMode) {
                    case PlayMode.NoOnePlays: {
                            // Fighter 1 is wired to chase fighter 0 here; in the same pass
                            // fighter 0 (spawned earlier) is wired to chase fighter 1.
                            if (i == 0) {
                                playerOne = player;
                            }
                            if (i == 1) {
                                // An AI fighter gets kiMode, a NavMeshAgent and an Enemy component
                                // whose enemyPlayer is the target and whose player is itself.
                                player.kiMode = true;
                                player.kiEnemy = playerOne.gameObject;
                                player.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
                                var enemy = obj.AddComponent<Enemy>();
                                enemy.kiEnemy = true;
                                enemy.enemyPlayer = playerOne.transform;
                                enemy.player = player.transform;
                            }

                            if (i == 1) {
                                playerOne.kiMode = true;
                                playerOne.kiEnemy = player.gameObject;
                                playerOne.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
                                var enemy = playerOne.gameObject.AddComponent<Enemy>();
                                enemy.kiEnemy = true;
                                enemy.enemyPlayer = player.transform;
                                enemy.player = playerOne.transform;
                            }

                            // In this mode playerOne ends up as fighter 1, while in OnePlay it
                            // stays fighter 0.
                            if (i == 1) {
                                playerOne = player;
                            }

                        }
                        break;
                    // Fighter 0 stays player-controlled and fighter 1 becomes an AI that chases
                    // it. This relies on i == 0 running first so that playerOne is set.
                    case PlayMode.OnePlay: {
                        if(i == 0) {
                            playerOne = player;
                        }
                        if (i == 1) {
                            player.kiMode = true;
                            player.kiEnemy = playerOne.gameObject;
                            player.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
                            var enemy = obj.AddComponent<Enemy>();
                            enemy.kiEnemy = true;
                            enemy.enemyPlayer = playerOne.transform;
                            enemy.player = player.transform;
                        }
                        }
                        break;
                    // Both fighters are left as spawned, with no AI components added.
                    case PlayMode.TwoPlay: {
                        Debug.Log("TwoPlay");
                        }
                        break;
                }

                
            }
        }

        private void Update() {

            // The L key forces a game over with playerList[0] as the winner.
            if (Input.GetKeyDown(KeyCode.L)) {
                GameOver(playerList[0]);
            }

            // A Pause press from either of Rewired players 0 and 1 flips one shared flag and
            // pushes it to the canvas and to every fighter.
            if (ReInput.players.GetPlayer(0).GetButtonDown("Pause") || ReInput.players.GetPlayer(1).GetButtonDown("Pause")) {
                pause = !pause;

                inGameCanvas.Pause(pause);
                foreach (var player in playerList) {
                    player.Pause(pause);
                }
            }

        }

        /// <summary>
        /// With Player.startLifes at 6, hits one to five leave 5 down to 1 lives and trigger
        /// cloning, and the sixth hit reaches 0 and ends the match.
        /// </summary>
        private void OnPlayerShot(Player player) {
            player.lifes--;

            if (player.lifes > 0) {
                // The loop runs over a copy of cloneList, so it is unaffected if Duplicate changes
                // the list while it runs.
                var tempBuffer = new List<Player>(player.cloneList);
                foreach (var p in tempBuffer) {
                    Duplicate(p);
                }
                Duplicate(player);
            }
            else {
                // The winner is the other fighter: a hit on playerNumber 1 makes playerList[0]
                // win, and any other number makes playerList[1] win.
                var winner = player.playerNumber == 1 ? playerList[0] : playerList[1];
                GameOver(winner);
            }
        }

        public void Restart() {
            Debug.Log("restarting");
            // Reloads the active scene by its name without waiting for the load.
            SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
        }

        private void GameOver(Player winner) {
            // Both a fatal hit and the L key can call this again, and the flag makes only the
            // first call count.
            if (isGameOver) return;

            Camera.main.GetComponent<FollowCamera>().ZoomToPlayer(winner);
            isGameOver = true;
            inGameCanvas.GameOver(winner);
            Debug.LogWarning("game over " + isGameOver);

            // Brings the mode selection menu up again for the next match.
            UnityEngine.Object prefab = Resources.Load("GameModeSelectionCanvas");
            Instantiate(prefab);

            foreach (Player player in playerList) {
                StartCoroutine(KillClones(player));
            }
        }

        private IEnumerator KillClones(Player player) {
            // Walks backwards with one death per frame, so the list can shrink during Die without
            // skipping entries; an index that other deaths have put past the end is passed over.
            for(int i = player.cloneList.Count -1; i >= 0; i--) {
                if (i < player.cloneList.Count) player.cloneList[i].Die();
                yield return new WaitForEndOfFrame();
            }
        }

        private void Duplicate(Player hittedPlayer) {
            // Passes this Game to ClonePlayer along with the fighter being cloned.
            hittedPlayer.ClonePlayer(this);
        }

        /// <summary>
        /// A hit on a clone kills it outright, with no lives taken and no cloning.
        /// </summary>
        public void OnCloneHit(Player obj) {
            Debug.Log("OnCloneHit");
            obj.Die();
        }
    }
}
