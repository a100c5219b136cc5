/*
 * Shows the match HUD. Game calls SetName for each fighter, which records the fighter, shows its
 * name and subscribes to its bullet and health events. The handlers write text only for
 * playerNumber 0 or 1. GameOver and Pause switch the end and pause UI, and OnDestroy unsubscribes
 * from every recorded fighter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine.SceneManagement;

namespace CloneTillYouAreGone {
    public class InGameCanvas : MonoBehaviour {
        public Text txtWinner;
        public Button btRestart;
        public Animator animator;

        public Text txtNameP1;
        public Text txtNameP2;

        public Text txtBulletP1;
        public Text txtBulletP2;

        public Text txtHealthP1;
        public Text txtHealthP2;

        public Image imgHealthP1;
        public Image imgHealthP2;

        public GameObject pausePanel;
        public Button btShowSelection;

        /// <summary>
        /// Filled by SetName and used to unsubscribe in OnDestroy.
        /// </summary>
        private List<Player> players = new List<Player>();

        public void Awake() {
            txtBulletP1.text = string.Empty;
            txtBulletP2.text = string.Empty;
            pausePanel.SetActive(false);
            // Refreshes health for fighters that are already registered when this runs. Otherwise
            // health text is written only when OnHealthChanged fires.
            foreach (Player player in players) {
                OnHealthChanged(player);
            }
        }

        public void GameOver(Player winner) {
            // Selecting the restart button lets a controller confirm it without a mouse.
            EventSystem.current.SetSelectedGameObject(btRestart.gameObject);
            btRestart.onClick.AddListener(Restart);
            animator.SetTrigger("GameOver");
            txtWinner.text = winner.playerName + " (t)wins!";
        }

        public void SetName(Player player) {
            players.Add(player);
            if (player.playerNumber == 0) txtNameP1.text = player.playerName;
            if (player.playerNumber == 1) txtNameP2.text = player.playerName;
            player.OnBulletCountChanged += OnBulletCountChanged;
            player.OnHealthChanged += OnHealthChanged;
            // Called once here so the bullet text shows before the first change. Health is not
            // filled in at this point.
            OnBulletCountChanged(player);
        }

        public void Pause(bool enabled) {
            pausePanel.SetActive(enabled);
            if (enabled) {
                // The listener is added when the panel opens and removed when it closes, so
                // alternating calls keep at most one registration.
                btShowSelection.onClick.AddListener(ShowSelection);
            } else {
                btShowSelection.onClick.RemoveListener(ShowSelection);
            }
        }

        private void ShowSelection() {
            Pause(false);
            UnityEngine.Object prefab = Resources.Load("GameModeSelectionCanvas");
            Instantiate(prefab);
        }

        private void OnBulletCountChanged(Player player) {
            if (player.playerNumber == 0) txtBulletP1.text = player.shots + " PewPew";
            if (player.playerNumber == 1) txtBulletP2.text = player.shots + " PewPew";
        }

        private void OnHealthChanged(Player player) {
            // The fraction of starting lives, for example 3 of 6 gives a fill of 0.5. The text is
            // clamped so it never shows below 0.
            float health = (float)player.lifes / Player.startLifes;
            if (player.playerNumber == 0) {
                txtHealthP1.text = Mathf.Max(0, player.lifes) + " Health";
                imgHealthP1.fillAmount = health;
            }
            if (player.playerNumber == 1) {
                txtHealthP2.text = Mathf.Max(0, player.lifes) + " Health";
                imgHealthP2.fillAmount = health;
            }
        }

        /// <summary>
        /// Resets the follow camera before loading the Game scene again.
        /// </summary>
        public void Restart() {
            Camera.main.GetComponent<FollowCamera>().Reset();
            SceneManager.LoadScene("Game");
        }

        public void Exit() {
            Application.Quit();
        }

        /// <summary>
        /// Detaches from every fighter recorded by SetName so their events no longer call into this
        /// canvas.
        /// </summary>
        private void OnDestroy() {
            foreach (Player player in players) {
                player.OnBulletCountChanged -= OnBulletCountChanged;
                player.OnHealthChanged -= OnHealthChanged;
            }
        }
    }
}
