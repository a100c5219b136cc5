/*
 * xUnit facts that drive the Unity game scene through the Tests.Play helpers, with Rewired and
 * keyboard input simulated. Each test starts a match with Start, places fighters, clones or
 * power-ups, and fires shots or presses buttons. It then advances whole frames with Frames and
 * asserts on lives, shots, clone lists, HUD text, menu count, power-up visibility or the AI's
 * NavMeshAgent destination.
 */
using CloneTillYouAreGone;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Play;
using Mode = GameModeSelect.GameModeSelection;
using Object = UnityEngine.Object;
using ReInput = Rewired.ReInput;

namespace Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void GameOverNamesTheOtherFighterOnce()
        {
            Start();
            // With one life left, a single bullet of the other side ends the match, and the later
            // L press must not open a second menu.
            Fighter(0).lifes = 1;
            Play.Shoot(Fighter(0), 1);
            Frames(1);
            Input.Press(KeyCode.L);
            Frames(1);
            Assert.Equal(Fighter(1).playerName + " (t)wins!", Hud.txtWinner.text);
            Assert.Equal(1, Menus);
        }

        [Fact]
        public void OnlyBulletsOfTheOtherSideHitAndAClonesHitKillsOnlyIt()
        {
            Start();
            var fighter = Fighter(1);
            var friendly = Play.Shoot(fighter, 1);
            // Five frames after the first Shoot call the fighter still has all 6 lives and the
            // bullet still exists.
            Frames(5);
            Assert.Equal(6, fighter.lifes);
            // Unity overloads == so a destroyed object equals null, which is why these checks use
            // == and != instead of Assert.Null.
            Assert.True(friendly != null);
            Play.Shoot(fighter, 0);
            // Thirty frames after Shoot with 0, the fighter has at least two clones to index.
            Frames(30);
            var clone = fighter.cloneList[0];
            var sibling = fighter.cloneList[1];
            // Moving the clone to (10, 0.5, 10) separates it from the fighter and the sibling
            // before it is shot.
            clone.transform.position = new Vector3(10, 0.5f, 10);
            Play.Shoot(clone, 1);
            Frames(2);
            Assert.Equal(2, fighter.cloneList.Count);
            Play.Shoot(clone, 0);
            Frames(1);
            // The clone's hit costs the fighter one life (6 to 5) and removes only that clone from
            // cloneList.
            Assert.Equal(5, fighter.lifes);
            Assert.Equal(new[] { sibling }, fighter.cloneList);
            Frames(90);
            Assert.True(clone == null);
        }

        [Fact]
        public void NoShotWithoutShotsOrWithinTheCooldown()
        {
            Start();
            var fighter = Fighter(0);
            ReInput.SetAxis(0, "ShootVertical", 1f);
            fighter.shots = 0;
            ReInput.Press(0, "ShootVertical");
            Frames(1);
            Assert.Equal(0, InFlight);
            fighter.shots = 2;
            // Two presses on consecutive frames spend only one of the two shots because the second
            // falls inside the cooldown.
            ReInput.Press(0, "ShootVertical");
            Frames(1);
            ReInput.Press(0, "ShootVertical");
            Frames(1);
            Assert.Equal(1, fighter.shots);
            // Twenty-five more frames end the cooldown, so this press spends the last shot.
            Frames(25);
            ReInput.Press(0, "ShootVertical");
            Frames(1);
            Assert.Equal(0, fighter.shots);
        }

        [Fact]
        public void ClonesStopAtMaxClonesPlusOne()
        {
            // With maxClones at 0, one clone still appears, which is the max + 1 limit.
            Start().maxClones = 0;
            Play.Shoot(Fighter(1), 0);
            Frames(30);
            Assert.Single(Fighter(1).cloneList);
        }

        [Fact]
        public void TheSelectionButtonActsOnlyWhilePaused()
        {
            Start();
            ReInput.Press(0, "Pause");
            Frames(1);
            ReInput.Press(1, "Pause");
            Frames(1);
            // After one Pause press by each player, the button must open no menu.
            Hud.btShowSelection.onClick.Invoke();
            Assert.Equal(0, Menus);
            ReInput.Press(0, "Pause");
            Frames(1);
            Hud.btShowSelection.onClick.Invoke();
            Assert.Equal(1, Menus);
            Assert.False(Hud.pausePanel.activeSelf);
        }

        [Fact]
        public void APowerUpReturnsFiveSecondsAfterTheLastColliderLeft()
        {
            Start();
            var powerUp = Object.FindObjectsOfType<PowerUp>()[0];
            Player a = Fighter(0), b = Fighter(1);
            a.transform.position = b.transform.position = powerUp.transform.position;
            Frames(1);
            a.transform.position = new Vector3(0, 0.5f, 8);
            // Fighter b still stands on the power-up, so 300 frames after a leaves it stays
            // hidden.
            Frames(300);
            Assert.False(powerUp.powerUpRenderer.enabled);
            b.transform.position = new Vector3(0, 0.5f, -8);
            Frames(100);
            // Fighter a touches it again 100 frames after b left, so the wait counts from a's
            // second departure: hidden at 200 frames, shown by 255.
            a.transform.position = powerUp.transform.position;
            Frames(1);
            a.transform.position = new Vector3(0, 0.5f, 8);
            Frames(200);
            Assert.False(powerUp.powerUpRenderer.enabled);
            Frames(55);
            Assert.True(powerUp.powerUpRenderer.enabled);
        }

        [Fact]
        public void TheHudDropsItsListenersWhenDestroyed()
        {
            Start();
            var old = Fighter(0);
            SceneManager.LoadScene("Game");
            // Three frames let the reload destroy the old HUD, whose handlers must then be gone
            // from the old fighter's events.
            Frames(3);
            Assert.Null(old.OnHealthChanged);
            Assert.Null(old.OnBulletCountChanged);
        }

        [Fact]
        public void WithNoPowerUpNearTheAiChasesTheEnemy()
        {
            Start(Mode.Alone);
            Player target = Fighter(0), ai = Fighter(1);
            ai.shots = 0;
            // Layer 0 hides the power-ups from the AI, and with zero shots it should head to a
            // point 5 to 15 units from its target.
            foreach (var powerUp in Object.FindObjectsOfType<PowerUp>()) powerUp.gameObject.layer = 0;
            Frames(1);
            Assert.InRange(Vector3.Distance(ai.GetComponent<NavMeshAgent>().destination, target.transform.position), 4.99f, 15.01f);
        }
    }
}
