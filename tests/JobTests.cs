using System.Collections.Generic;
using System.Linq;
using CloneTillYouAreGone;
using Example;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Play;
using Mode = GameModeSelect.GameModeSelection;
using Object = UnityEngine.Object;
using ReInput = Rewired.ReInput;

namespace Tests
{
    /// <summary>One test a job of ../shared/jobs.md, in its order.</summary>
    public class JobTests
    {
        [Fact]
        public void StartAMatch()
        {
            Start(firstStart: true);
            Player a = Fighter(0), b = Fighter(1);
            // The fighters stand 16 units apart on z, one on each side of the origin, at the
            // height of 0.5 that Jump and PowerUps treat as resting on the floor.
            Assert.True(Vector3.Distance(a.transform.position, new Vector3(0, 0.5f, 8)) < 0.01f);
            Assert.True(Vector3.Distance(b.transform.position, new Vector3(0, 0.5f, -8)) < 0.01f);
            Assert.NotEqual(a.playerName, b.playerName);
            Assert.Contains(b.playerName, Names.PlayerNames);
            Assert.Equal(new[] { a.playerName, b.playerName }, new[] { Hud.txtNameP1.text, Hud.txtNameP2.text });
            Assert.Equal(new[] { "1 PewPew", "1 PewPew", "6 Health", "6 Health" },
                new[] { Hud.txtBulletP1.text, Hud.txtBulletP2.text, Hud.txtHealthP1.text, Hud.txtHealthP2.text });
            Assert.Equal(new[] { 1f, 1f }, new[] { Hud.imgHealthP1.fillAmount, Hud.imgHealthP2.fillAmount });
            Assert.NotNull(GameObject.Find("Atmo(Clone)"));
            // One menu is open at the start. ChooseWhoPlays expects none once a mode is chosen,
            // and GameOver expects one again.
            Assert.Equal(1, Menus);
        }

        [Fact]
        public void ChooseWhoPlays()
        {
            Start(firstStart: true);
            Object.FindObjectsOfType<GameModeSelect>()[0].SetAlone();
            Frames(3);
            Assert.Equal(PlayMode.OnePlay, Match.playMode);
            Assert.False(Fighter(0).kiMode);
            // In OnePlay the first fighter stays player-driven, and the second fighter's Enemy
            // chases the first.
            Assert.Same(Fighter(0).transform, Fighter(1).GetComponent<Enemy>().enemyPlayer);
            Assert.Equal(0, Menus);

            // Gets back to the selection by pausing and then pressing the HUD's show-selection
            // button.
            ReInput.Press(0, "Pause");
            Frames(1);
            Hud.btShowSelection.onClick.Invoke();
            Object.FindObjectsOfType<GameModeSelect>()[0].SetNoOne();
            Frames(3);
            Player a = Fighter(0), b = Fighter(1);
            // With no human player, both fighters are AI and each targets the other, through
            // kiEnemy and through Enemy.enemyPlayer.
            Assert.True(a.kiMode && b.kiMode);
            Assert.Same(b.gameObject, a.kiEnemy);
            Assert.Same(a.gameObject, b.kiEnemy);
            Assert.Same(b.transform, a.GetComponent<Enemy>().enemyPlayer);
            Assert.Same(a.transform, b.GetComponent<Enemy>().enemyPlayer);

            Input.Press(KeyCode.L);
            Frames(1);
            Object.FindObjectsOfType<GameModeSelect>()[0].SetCoop();
            Frames(3);
            Assert.Equal(PlayMode.TwoPlay, Match.playMode);
            Assert.False(Fighter(0).kiMode || Fighter(1).kiMode);
        }

        [Fact]
        public void Move()
        {
            Start();
            var fighter = Fighter(0);
            // Movement is expected to follow the camera's heading on the ground. The camera looks
            // along (1, -1, 0), so pushing forward must move the fighter along +x, leave z within
            // 0.01, and turn the fighter to face Vector3.right.
            Camera.main.transform.forward = new Vector3(1, -1, 0);
            var start = fighter.transform.position;
            ReInput.SetAxis(0, "MoveVertical", 1f);
            Frames(20);
            var moved = fighter.transform.position - start;
            Assert.True(moved.x > 0.5f && Mathf.Abs(moved.z) < 0.01f);
            Assert.True(Vector3.Distance(fighter.transform.forward, Vector3.right) < 0.01f);
            Assert.True(fighter.animator.GetFloat("Velocity") > 1f);
        }

        [Fact]
        public void Jump()
        {
            Start();
            var fighter = Fighter(0);
            var body = fighter.GetComponent<Rigidbody>();
            // From 0.5 the jump must pass a height of 1 within ten frames, and the model must tilt
            // off the horizontal.
            ReInput.Press(0, "Jump");
            Frames(10);
            Assert.True(fighter.transform.position.y > 1f);
            Assert.True(Mathf.Abs(fighter.modelParent.transform.forward.y) > 0.01f);
            var rising = body.velocity.y;
            // A second press in the air must lower the upward velocity rather than add to it.
            ReInput.Press(0, "Jump");
            Frames(1);
            Assert.True(body.velocity.y < rising);
            Frames(100);
            Assert.True(fighter.transform.position.y < 0.6f);
        }

        [Fact]
        public void Shoot()
        {
            Start();
            var fighter = Fighter(0);
            // The axis sets the aim and the press fires. From z = 8, a positive vertical shot must
            // fly toward -z faster than 20, and the recoil must push the fighter toward +z.
            ReInput.SetAxis(0, "ShootVertical", 1f);
            ReInput.Press(0, "ShootVertical");
            Frames(1);
            Assert.Equal(1, InFlight);
            Assert.True(Object.FindObjectsOfType<Bullet>()[0].GetComponent<Rigidbody>().velocity.z < -20f);
            Assert.Equal("0 PewPew", Hud.txtBulletP1.text);
            Assert.True(fighter.GetComponent<Rigidbody>().velocity.z > 1f);
        }

        [Fact]
        public void Bullets()
        {
            Start();
            var fighter = Fighter(0);
            var own = Play.Shoot(fighter, 0);
            var slow = Object.Instantiate(fighter.bullet, new Vector3(0, 5, 0), Quaternion.identity);
            slow.GetComponent<Rigidbody>().velocity = Vector3.right * 10f;
            var free = Object.Instantiate(fighter.bullet, new Vector3(0, 5, 0), Quaternion.identity);
            free.GetComponent<Rigidbody>().velocity = Vector3.up * 30f;
            Frames(1);
            // Assert.True with == rather than Assert.Null: a destroyed engine object is still a
            // reference, and it equals null only through Object's operator.
            Assert.True(slow == null);
            Frames(5);
            Assert.True(own != null);
            Assert.Equal(6, fighter.lifes);
            Frames(40);
            Assert.True(own == null);
            Frames(100);
            // The upward bullet meets nothing. It is alive after 146 frames (1 + 5 + 40 + 100) and
            // gone by 151, which pins its lifetime in between.
            Assert.True(free != null);
            Frames(5);
            Assert.True(free == null);
        }

        [Fact]
        public void HitAndClone()
        {
            Start();
            var victim = Fighter(1);
            ReInput.SetAxis(0, "ShootVertical", 1f);
            ReInput.Press(0, "ShootVertical");
            Assert.True(Until(() => victim.lifes < 6, 60));
            Assert.Equal("5 Health", Hud.txtHealthP2.text);
            // Five of six lifes gives a bar of 5/6, about 0.833, compared to three decimals.
            Assert.Equal(5f / 6f, Hud.imgHealthP2.fillAmount, 3);
            Assert.True(GameObject.Find("CloneParticle(Clone)").GetComponent<ParticleSystem>().isPlaying);
            Frames(10);
            Assert.True(victim.characterrenderer[0].materials[0].GetFloat("_DissolveAmount") > 0.3f);
            Frames(20);
            // Thirty frames after the hit there are two clones, each flagged as a clone and
            // pointing back at the victim.
            Assert.Equal(2, victim.cloneList.Count);
            Assert.All(victim.cloneList, c => Assert.True(c.isClone && c.originPlayer == victim));
            Play.Shoot(victim, 0);
            Frames(40);
            Assert.InRange(victim.cloneList.Count, 6, 8);
        }

        [Fact]
        public void Clones()
        {
            Start();
            // With the first fighter's OnBulletHit cleared, hits on that fighter run no handlers
            // during the long waits below.
            Fighter(0).OnBulletHit = null;
            var owner = Fighter(1);
            Play.Shoot(owner, 0);
            Frames(30);
            var born = Time.timeSinceLevelLoad;
            var clones = owner.cloneList.ToArray();
            var enemy = clones[0].GetComponent<Enemy>();
            Assert.Same(Fighter(0).transform, enemy.enemyPlayer);
            Assert.Same(owner.transform, enemy.player);
            var start = clones[0].transform.position;
            // Each clone must shoot until its shots fall below zero and must leave its spawn
            // point. NotEqual goes through Vector3's Equals, so a move under about 1e-5 counts as
            // standing still.
            Assert.True(Until(() => clones.Any(c => c.shots < 0), 1000));
            Assert.NotEqual(start, clones[0].transform.position);
            // The result is not asserted: this only moves level time to 47.4 seconds after the
            // clones appeared, so the next lines can bound their lifetime between 47.5 and 62
            // seconds.
            Until(() => Time.timeSinceLevelLoad > born + 47.4f, 3000);
            Assert.All(clones, c => Assert.True(c != null));
            Assert.True(Until(() => clones.All(c => c == null), 1000));
            Assert.InRange(Time.timeSinceLevelLoad - born, 47.5f, 62f);
        }

        [Fact]
        public void AiOpponent()
        {
            Start(Mode.Alone);
            Player target = Fighter(0), ai = Fighter(1);
            var agent = ai.GetComponent<NavMeshAgent>();
            Frames(1);
            // After one frame the agent must head for a point 5 to 15 units from the target, with
            // 0.01 of slack at each end.
            Assert.InRange(Vector3.Distance(agent.destination, target.transform.position), 4.99f, 15.01f);
            var shot = Vector3.zero;
            // Records the gun's forward at every change of the AI's bullet count, so the last
            // shot's direction is kept. That direction must lie within a cosine of 0.99 of the
            // direction to the target.
            ai.OnBulletCountChanged += p => shot = ai.gun.transform.forward;
            Assert.True(Until(() => ai.shots == 0, 1000));
            Assert.True(Vector3.Dot(shot, (target.transform.position - ai.transform.position).normalized) > 0.99f);
            ai.shots = 3;
            var frame = Time.frameCount;
            Assert.True(Until(() => ai.shots < 3, 200));
            // Refilled to three shots, the AI must fire again on a later frame, and within the
            // wait.
            Assert.InRange(Time.frameCount - frame, 1, 199);
            ai.shots = 0;
            Frames(1);
            // With no shots left, the agent's destination must be a power-up, matched through
            // Vector3's tolerant ==.
            Assert.Contains(Object.FindObjectsOfType<PowerUp>(), p => p.transform.position == agent.destination);
        }

        [Fact]
        public void PowerUps()
        {
            Start();
            var fighter = Fighter(0);
            var powerUp = Object.FindObjectsOfType<PowerUp>()[0];
            fighter.transform.position = powerUp.transform.position;
            Frames(1);
            Assert.InRange(fighter.shots, 2, 4);
            Assert.Equal(fighter.shots + " PewPew", Hud.txtBulletP1.text);
            Assert.False(powerUp.powerUpRenderer.enabled);
            // The fighter is moved back to its spawn point so it does not pick the power-up up
            // again. The power-up must still be hidden after 246 frames (1 + 245) and shown by
            // 256.
            fighter.transform.position = new Vector3(0, 0.5f, 8);
            Frames(245);
            Assert.False(powerUp.powerUpRenderer.enabled);
            Frames(10);
            Assert.True(powerUp.powerUpRenderer.enabled);
            Assert.Equal(LayerMask.NameToLayer("PowerUp"), powerUp.gameObject.layer);
        }

        [Fact]
        public void Highlight()
        {
            Start();
            var fighter = Fighter(0);
            ReInput.Press(0, "HighlightClone");
            Frames(1);
            Assert.False(Emission(fighter).Equals(Color.white));
            ReInput.Press(0, "HighlightMe");
            Frames(1);
            Assert.Equal(Color.white, Emission(fighter));
            Frames(50);
            Assert.Equal(Color.black, Emission(fighter));
            Play.Shoot(fighter, 1);
            Frames(30);
            ReInput.Press(0, "HighlightClone");
            Frames(1);
            // After one hit and 30 frames there are clones, and HighlightClone must light exactly
            // one of them.
            Assert.Single(fighter.cloneList, c => Emission(c).Equals(Color.white));
        }

        [Fact]
        public void Radar()
        {
            Start();
            Player me = Fighter(0), other = Fighter(1);
            Play.Shoot(other, 0);
            Frames(30);
            var clone = other.cloneList[0];
            // The fighter and its clone are put 3 units away on opposite sides, so the radar's
            // choice is the only difference between them.
            other.transform.position = me.transform.position + new Vector3(3, 0, 0);
            clone.transform.position = me.transform.position + new Vector3(-3, 0, 0);
            ReInput.Press(0, "Radar");
            Frames(1);
            Assert.True(me.radarParticle.isPlaying);
            Assert.Equal(Color.white, Emission(other));
            Assert.False(Emission(clone).Equals(Color.white));
        }

        [Fact]
        public void Pause()
        {
            Start();
            var fighter = Fighter(0);
            // The second player's pause also pauses the match. Held movement input must not move
            // the fighter while paused, and it must move the fighter once the first player
            // unpauses.
            ReInput.Press(1, "Pause");
            Frames(1);
            Assert.True(Hud.pausePanel.activeSelf);
            ReInput.SetAxis(0, "MoveHorizontal", 1f);
            var start = fighter.transform.position;
            Frames(20);
            Assert.Equal(start, fighter.transform.position);
            ReInput.Press(0, "Pause");
            Frames(20);
            Assert.False(Hud.pausePanel.activeSelf);
            Assert.NotEqual(start, fighter.transform.position);
        }

        [Fact]
        public void GameOver()
        {
            Start();
            Player winner = Fighter(0), loser = Fighter(1);
            Play.Shoot(loser, 0);
            Frames(30);
            Play.Shoot(loser, 0);
            Frames(40);
            var clones = loser.cloneList.ToArray();
            // The two earlier hits left the loser with clones. With one life left, the next hit
            // ends the match.
            loser.lifes = 1;
            Play.Shoot(loser, 0);
            Frames(1);
            // A clone hit while game over kills the others does not end that walk early.
            Play.Shoot(clones[0], 0);
            Assert.Equal(winner.playerName + " (t)wins!", Hud.txtWinner.text);
            Assert.Equal(1f, Hud.animator.GetFloat("GameOver"));
            Assert.Same(Hud.btRestart.gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.Equal(1, Menus);
            var camera = Camera.main.transform;
            Assert.False(camera.GetComponent<Animator>().enabled);
            float Distance() => Vector3.Distance(camera.position, winner.transform.position);
            float Facing() => Vector3.Dot(camera.forward, (winner.transform.position - camera.position).normalized);
            float distance = Distance(), facing = Facing();
            Frames(50);
            // Distance and Facing read the positions each time they are called. Over 50 frames the
            // camera must come closer to the winner and turn further toward it.
            Assert.True(Distance() < distance && Facing() > facing);
            Assert.True(camera.GetComponent<PostProcessingBehaviour>().profile.depthOfField.settings.focusDistance < 22f);
            // The loser's clone list is emptied at once, while the clone objects are gone only
            // within 60 further frames.
            Assert.Empty(loser.cloneList);
            Frames(60);
            Assert.All(clones, c => Assert.True(c == null));
        }

        [Fact]
        public void Restart()
        {
            var game = Start();
            Input.Press(KeyCode.L);
            Frames(1);
            Hud.btRestart.onClick.Invoke();
            Frames(3);
            // Start returns the running match, so NotSame shows that the restart built a new one.
            // The restart also switches the camera animator, which game over turned off, back on.
            Assert.NotSame(game, Match);
            Assert.True(Camera.main.GetComponent<Animator>().enabled);
            Assert.Equal("", Hud.txtWinner.text);
            game = Match;
            game.Restart();
            Frames(3);
            Assert.NotSame(game, Match);
        }

        [Fact]
        public void Exit()
        {
            Start();
            Hud.Exit();
            Assert.True(Engine.quit);
        }

        [Fact]
        public void SubHypeOverlay()
        {
            Scenes.Register("Hans");
            SceneManager.LoadScene("SubHype");
            Frames(11);
            var hype = Object.FindObjectsOfType<SubHype>().Single();
            // At frame 11 the slider is at 0.2 and the name is hidden. The registered name appears
            // by frame 61.
            Assert.Equal(0.2f, hype.slider.value, 3);
            Assert.False(hype.txtName.enabled);
            Frames(50);
            Assert.True(hype.txtName.enabled);
            Assert.Equal("Hans", hype.txtName.text);
            var bloom = new List<float>();
            // Frames(1) sits in the loop's step, so each of the 20 samples is read before the
            // frame after it. The bloom must stay within 0 to 0.1 and take more than five distinct
            // values.
            for (int i = 0; i < 20; i++, Frames(1)) bloom.Add(hype.postProcessingBehaviour.bloom.settings.bloom.intensity);
            Assert.All(bloom, b => Assert.InRange(b, 0f, 0.1f));
            Assert.True(bloom.Distinct().Count() > 5);

            // With chatCount the header changes, and the name text holds a number that must rise
            // by exactly 10 over 30 frames.
            Scenes.Register("Hans", chatCount: true);
            SceneManager.LoadScene("SubHype");
            Frames(60);
            hype = Object.FindObjectsOfType<SubHype>().Single();
            Assert.Equal("GEILE TÖPPEN IM CHAT", hype.txtHeader.text);
            var count = int.Parse(hype.txtName.text);
            Frames(30);
            Assert.Equal(count + 10, int.Parse(hype.txtName.text));
        }

        [Fact]
        public void InputStartUp()
        {
            Start();
            Assert.Equal(Rewired.Platforms.Platform.Windows, Object.FindObjectsOfType<Rewired.InputManager>().Single().platform);
            Assert.NotNull(ReInput.players.GetPlayer(1));
        }
    }
}
