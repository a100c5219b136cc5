/*
 * Runs one fighter on a Rigidbody: human-controlled, the kiMode AI fighter, or a clone. Human
 * fighters read Rewired input in FixedUpdate for camera-relative movement, shooting, highlights,
 * radar and jumps. Clones and the kiMode fighter run CloneUpdate instead and shoot on a frame
 * timer. Clone makes copies of the whole GameObject, registers them in originPlayer.cloneList and
 * gives them an Enemy and a NavMeshAgent to move them. Setting lifes or shots raises the matching
 * callback, bullet hits are reported through OnBulletHit, and dissolve coroutines animate
 * _DissolveAmount around spawning, cloning and death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System.Linq;

namespace CloneTillYouAreGone
{
    [RequireComponent(typeof(Rigidbody))]
    public class Player : MonoBehaviour
    {
        public int playerNumber;
        public float movementSpeed = 1f;
        public float shootForce = 1f;
        /// <summary>
        /// Every assignment raises OnHealthChanged, even when the value does not change.
        /// </summary>
        public int lifes
        {
            get { return _lifes; }
            set
            {
                _lifes = value;
                if (OnHealthChanged != null)
                {
                    OnHealthChanged(this);
                }
            }
        }
        public Animator animator;

        public float shootCooldown;
        /// <summary>
        /// Starts at -5, so Shoot's cooldown check lets the first shot through at level start
        /// whenever shootCooldown is at most 5 seconds.
        /// </summary>
        private float lastShot = -5;

        private int _lifes;
        public GameObject bullet;
        public GameObject gun;
        public GameObject modelParent;

        public static int startLifes = 6;

        /// <summary>
        /// Like lifes, every set raises OnBulletCountChanged, including the decrement in Shoot.
        /// </summary>
        public int shots
        {
            get
            {
                return _shots;
            }
            set
            {
                _shots = value;
                if (OnBulletCountChanged != null)
                {
                    OnBulletCountChanged(this);
                }
            }
        }

        public bool isClone;

        public Action<Player> OnBulletCountChanged;
        public Action<Player> OnHealthChanged;
        private int _shots;
        public string playerName;
        public Action<Player> OnBulletHit;
        /// <summary>
        /// The fighter a clone belongs to. Copies made from a clone get the same originPlayer
        /// rather than the clone, so every clone registers on one list.
        /// </summary>
        public Player originPlayer;

        public List<Renderer> characterrenderer;

        public AudioSource pewAudioSource;

        private Rigidbody rigidBody;
        private Rewired.Player rewiredPlayer;
        /// <summary>
        /// Frame interval for automatic shots. CloneUpdate fires when Time.frameCount is a multiple
        /// of it, then draws a new interval.
        /// </summary>
        private int randomFrameShot;

        private float spawnTime;
        private float lifeTime;

        private Transform floor;

        public ParticleSystem radarParticle;
        public AudioClip resolveClip, desolveClip, cloneClip, shootClip;
        private GameObject cloneParticlesGO;
        private ParticleSystem cloneParticles;

        public bool kiMode;
        public GameObject kiEnemy;

        public List<Player> cloneList;
        private bool pause;

        void Awake()
        {
            cloneList = new List<Player>();
            rigidBody = GetComponent<Rigidbody>();
            pewAudioSource = GetComponent<AudioSource>();
            // Colors every material instance blue for playerNumber 1 and red for any other number,
            // using the value the component holds when Awake runs.
            ChangeMaterialProperty(m =>
            {
                m.SetColor("_Color",playerNumber==1?Color.blue:Color.red);
            });
            // Random.Range with ints excludes the maximum, so clones start with 60 to 999 frames
            // between shots; the kiMode fighter starts at 60.
            randomFrameShot = UnityEngine.Random.Range(60, 1000);
            if (kiMode)
            {
                randomFrameShot = 60;
            }
            spawnTime = Time.timeSinceLevelLoad;
            // Clones expire 47.5 to about 60.1 seconds after spawnTime. CloneUpdate checks this
            // except in kiMode.
            lifeTime = UnityEngine.Random.Range(47.5f, 60.123f);

            // Every new instance fades in, including each copy made by Clone, because Awake runs
            // on the copy too.
            StartCoroutine(ResolveRoutine());
        }

        /// <summary>
        /// Human fighters need this before their first input-driven FixedUpdate, since movement
        /// reads floor and rewiredPlayer and only this method assigns them. lifes and shots go
        /// through their setters, so their callbacks fire here.
        /// </summary>
        public void Setup(string name, float movementSpeed, float shootSpeed, int shots, int lifes, int playerNbr,GameObject floor)
        {
            this.playerName = name;
            this.movementSpeed = movementSpeed;
            this.shootForce = shootSpeed;
            this.lifes = lifes;
            this.shots = shots;
            this.playerNumber = playerNbr;
            this.floor = floor.transform;
            // The Rewired player is looked up by playerNumber, so the number assigned just above
            // selects the controller.
            rewiredPlayer = Rewired.ReInput.players.GetPlayer(playerNumber);
        }

        private void FixedUpdate()
        {
            if (pause)
            {
                return;
            }
            // Clones and the kiMode fighter skip input entirely. They also skip the extra downward
            // force and model tilt below.
            if (isClone || kiMode)
            {
                CloneUpdate();
                return;
            }

            // The camera axes are flattened onto the floor plane and normalized, so stick input
            // moves along the ground relative to the view. Pushing up moves away from the camera
            // even when it looks down steeply.
            var cameraForward = Vector3.ProjectOnPlane(Camera.main.transform.forward, floor.up);
            cameraForward.Normalize();

            var cameraRight = Vector3.ProjectOnPlane(Camera.main.transform.right, floor.up);
            cameraRight.Normalize();

            var moveVector = cameraRight * rewiredPlayer.GetAxis("MoveHorizontal") + cameraForward * rewiredPlayer.GetAxis("MoveVertical");
            Move(moveVector);


            if (rewiredPlayer.GetButtonDown("ShootVertical"))
            {
                // Horizontal aim uses world right, while vertical aim uses the fighter's own
                // forward.
                var shootVector = Vector3.right * rewiredPlayer.GetAxis("ShootHorizontal") + transform.forward * rewiredPlayer.GetAxis("ShootVertical");
                Shoot(shootVector);
            }
            if (rewiredPlayer.GetButtonDown("HighlightMe"))
            {
                Debug.Log("HighlightMe");
                Highlight();
            }
            // One clone, chosen uniformly at random, flashes. The count check keeps the index
            // lookup from running on an empty list.
            if (rewiredPlayer.GetButtonDown("HighlightClone") && cloneList.Count > 0)
            {
                var rand = UnityEngine.Random.Range(0, cloneList.Count);
                var clone = cloneList[rand];
                clone.Highlight();
            }
            if (rewiredPlayer.GetButtonDown("Radar"))
            {
                // Calling Stop before Play restarts the radar burst even while a previous one is
                // still playing.
                radarParticle.Stop();
                radarParticle.Play();
                Radar radar = GetComponent<Radar>();
                radar.CheckEnemy();

            }
            if (rewiredPlayer.GetButtonDown("Jump"))
            {
                // Jumping is allowed only below height 1, so jumps cannot be chained high in the
                // air.
                if (transform.position.y < 1f)
                {
                    Debug.Log("Jump");
                    rigidBody.AddForce(Vector3.up*30f, ForceMode.Impulse);
                }
            }

            // The extra downward pull grows with height: at y = 2 it is 2 × 40 = 80 force units,
            // which brings jumps down faster than gravity alone.
            if (transform.position.y > .3f)
            {
                rigidBody.AddForce(Vector3.down * transform.position.y * 40f, ForceMode.Force);
            }


            // The model pitches against vertical speed at 2.5 degrees per unit, so rising at 4
            // tilts it -10 degrees about x. The tilt is eased in at ten times deltaTime.
            modelParent.transform.localRotation = Quaternion.Lerp(modelParent.transform.localRotation, Quaternion.Euler(Vector3.right * rigidBody.velocity.y * -2.5f), Time.deltaTime * 10f);
            animator.SetFloat("Velocity", rigidBody.velocity.magnitude);
        }

        /// <summary>
        /// Each listed clone gets the same value. Clones register on originPlayer, so calling this
        /// on the human fighter reaches its whole group.
        /// </summary>
        internal void Pause(bool pause)
        {
            this.pause = pause;
            foreach (var clone in cloneList)
            {
                clone.Pause(pause);
            }
        }

        #region Clone
        private void CloneUpdate()
        {
            // In kiMode the shot aims at kiEnemy and the next interval is 60 to 99 frames.
            // Ordinary clones shoot straight ahead and then wait 60 to 999 frames.
            if (Time.frameCount % randomFrameShot == 0)
            {
                if (kiMode)
                {
                    Shoot(kiEnemy.transform.position - transform.position);
                    randomFrameShot = UnityEngine.Random.Range(60, 100);
                }
                else
                {
                    Shoot(transform.forward);
                    randomFrameShot = UnityEngine.Random.Range(60, 1000);
                }
            }
            // Only clones time out here; the kiMode fighter also runs this method but never
            // expires.
            if (Time.timeSinceLevelLoad > spawnTime + lifeTime && !kiMode)
            {
                Die();
            }
        }

        /// <summary>
        /// Unregisters from the origin first, so radar and clone counts stop counting this instance
        /// while it dissolves; it is disabled, so it neither shoots nor dies again meanwhile.
        /// </summary>
        public void Die()
        {
            originPlayer.RemoveClone(this);
            enabled = false;
            if (!isClone)
            {
                // Only non-clones play the dissolve sound on death.
                PlaySound(desolveClip);
            }
            StartCoroutine(DieRoutine());
        }

        private void PlaySound(AudioClip clip)
        {
            // Clones get a slightly varied volume of 0.269 to 0.3.
            if (isClone)
            {
                pewAudioSource.volume = UnityEngine.Random.Range(0.269f, 0.3f);
            }

            // While the source is playing, a new clip is dropped, not queued, so overlapping
            // events sound only the first clip.
            if (!pewAudioSource.isPlaying)
            {
                pewAudioSource.clip = clip;
                pewAudioSource.Play();
            }
        }

        IEnumerator DieRoutine()
        {
            // Ninety frames of sin(i degrees) raise _DissolveAmount from 0 to about 0.9998 at i =
            // 89, and then the GameObject is destroyed.
            for (int i = 0; i < 90; i++)
            {
                var dissolveAmount = Mathf.Sin(i * Mathf.Deg2Rad);
                ChangeMaterialProperty(m => { m.SetFloat("_DissolveAmount", dissolveAmount); });
                yield return new WaitForEndOfFrame();
            }
            Destroy(gameObject);
        }
        #endregion

        private void Move(Vector3 moveDirection)
        {
            // Zero input leaves facing and force unchanged. Otherwise the direction is normalized,
            // so diagonal input is no stronger, and the fighter turns to face it.
            if (moveDirection != Vector3.zero)
            {
                moveDirection.Normalize();
                transform.forward = moveDirection;
                rigidBody.AddForce(moveDirection * movementSpeed, ForceMode.Force);
            }
        }

        public void Shoot(Vector3 direction)
        {
            // The gun is aimed before any check, so it turns even when the shot is refused.
            gun.transform.forward = direction;
            // Only non-clones need ammunition; clones fire whatever shots holds.
            if (!isClone)
            {
                if (shots == 0)
                {
                    return;
                }
            }

            var shotTimer = Time.timeSinceLevelLoad - lastShot;
            if (shotTimer < shootCooldown)
            {
                Debug.Log("Shoot cooldown");
                return;
            }

            // The bullet spawns 0.65 units along the gun's forward and carries the shooter's
            // playerNumber, which OnCollisionEnter compares.
            var obj = Instantiate(bullet, gun.transform.position + gun.transform.forward * 0.65f, Quaternion.identity);
            obj.GetComponent<Bullet>().playerNumber = playerNumber;
            var rb = obj.GetComponent<Rigidbody>();
            rb.AddForce(direction.normalized * shootForce);

            lastShot = Time.timeSinceLevelLoad;
            // Recoil pushes the shooter opposite the shot with a fixed force of 1500.
            rigidBody.AddForce(-direction.normalized * 1500f);
            shots--;
            PlaySound(shootClip);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Copies made by Clone keep playerNumber, so a fighter and its clones are not hit by
            // each other's bullets.
            if (collision.gameObject.layer == LayerMask.NameToLayer("Bullet") && collision.gameObject.GetComponent<Bullet>().playerNumber != playerNumber)
            {
                BulletHit(collision.gameObject);
            }
        }

        public void AddClone(Player clone)
        {
            cloneList.Add(clone);
        }

        /// <summary>
        /// Die calls this on originPlayer. A clone that is not in the list is ignored.
        /// </summary>
        private void RemoveClone(Player clone)
        {
            if (cloneList.Contains(clone))
            {
                cloneList.Remove(clone);
            }
        }

        Coroutine highlightRoutine;

        public void Highlight()
        {
            // A running highlight is stopped and its emission cleared, so the new highlight gets a
            // full second instead of being cut short by the old timer.
            if (highlightRoutine != null)
            {
                StopCoroutine(highlightRoutine);

                ChangeMaterialProperty(m =>
                {
                    m.SetColor("_EmissionColor", Color.black);
                });
            }
            highlightRoutine = StartCoroutine(HighlightRoutine());
        }

        /// <summary>
        /// Renderer.materials gives each renderer its own material instances, so these changes
        /// reach only this character and not others sharing the material.
        /// </summary>
        private void ChangeMaterialProperty(Action<Material> action)
        {
            foreach (var rend in characterrenderer)
            {
                foreach (var mat in rend.materials)
                {
                    action(mat);
                }
            }
        }

        IEnumerator HighlightRoutine()
        {
            Debug.Log("Highlight");
            ChangeMaterialProperty(m => { m.SetColor("_EmissionColor", Color.white); });
            yield return new WaitForSeconds(1f);
            ChangeMaterialProperty(m => { m.SetColor("_EmissionColor", Color.black); });
        }

        public void ClonePlayer(Game game)
        {
            StartCoroutine(CloneRoutine(game));
        }

        /// <summary>
        /// Fades this fighter out, spawns copies while it is dissolved, then fades it back in. The
        /// copies fade in by themselves from their own Awake.
        /// </summary>
        IEnumerator CloneRoutine(Game game)
        {
            yield return DesolveRoutine();
            Clone(game);
            yield return ResolveRoutine();
        }

        private void Clone(Game game)
        {
            if (!isClone)
            {
                PlaySound(cloneClip);
            }

            List<Rigidbody> cloneRigidBodies = new List<Rigidbody>();
            cloneRigidBodies.Add(GetComponent<Rigidbody>());
            // Each call adds at most two copies, and the cap is checked before each one. With
            // maxClones 4 and 4 clones, 4 > 4 is false, so one copy is added; then 5 > 4 stops the
            // second, and the list can reach maxClones + 1.
            for (int i = 0; i < 2; i++)
            {
                if (originPlayer.cloneList.Count > game.maxClones)
                {
                    break;
                }
                Vector3 clonePosition = GetClonePosition(this);
                // Instantiate copies this whole GameObject with its current Player field values,
                // which is why flags such as isClone are overwritten on the copy below.
                GameObject clone = Instantiate(gameObject, clonePosition, Quaternion.identity);
                // A copy of a clone or of the AI opponent already has NavMeshAgent and Enemy; a
                // copy of a human fighter gets them added.
                if (clone.GetComponent<NavMeshAgent>() == null) clone.AddComponent<NavMeshAgent>();
                var enemy = clone.GetComponent<Enemy>();
                if (enemy == null) enemy = clone.AddComponent<Enemy>();
                // The copy chases the opposite side: playerNumber 0 targets playerList[1], and any
                // other number targets playerList[0].
                enemy.enemyPlayer = playerNumber == 0 ? game.playerList[1].gameObject.transform : game.playerList[0].gameObject.transform;
                enemy.player = originPlayer.transform;
                var playerComp = clone.GetComponent<Player>();
                playerComp.isClone = true;
                // A copy of the kiMode fighter becomes an ordinary clone, with its Enemy steering
                // by cloneType instead of kiEnemy.
                if (kiMode)
                {
                    playerComp.kiMode = false;
                    enemy.kiEnemy = false;
                }

                playerComp.OnBulletHit += game.OnCloneHit;

                originPlayer.AddClone(playerComp);
                playerComp.originPlayer = originPlayer;
                cloneRigidBodies.Add(clone.GetComponent<Rigidbody>());

            }
            // The source and its copies are pushed apart from their average position by an
            // explosion force of 2300 within radius 10. For example, a source at (0,0,0) with
            // copies at (2,0,0) and (0,0,2) gives a centre of (0.67,0,0.67).
            Vector3 averagePosition = Vector3.zero;
            foreach (var rigid in cloneRigidBodies)
            {
                averagePosition += rigid.transform.position;
            }
            averagePosition /= cloneRigidBodies.Count;
            foreach (var rigid in cloneRigidBodies)
            {
                rigid.AddExplosionForce(2300f, averagePosition, 10f);
            }


        }

        private Vector3 GetClonePosition(Player originPlayer)
        {
            // insideUnitCircle gives a point up to 1 from the centre, scaled by 1.5 to 3, so the
            // copy lands up to 3 units away on the horizontal plane.
            var rand = UnityEngine.Random.insideUnitCircle;
            Vector3 clonePosition = originPlayer.transform.position + new Vector3(rand.x, 0, rand.y) * UnityEngine.Random.Range(1.5f, 3f);
            Ray ray = new Ray(originPlayer.transform.position, clonePosition - originPlayer.transform.position);
            int layerMask = 1 << LayerMask.NameToLayer("Obstacle");
            // If an Obstacle lies between the fighter and the candidate point, a new point is
            // drawn recursively until the line is clear.
            if (Physics.Raycast(ray, Vector3.Distance(originPlayer.transform.position, clonePosition), layerMask))
            {
                clonePosition = GetClonePosition(originPlayer);
            }
            return clonePosition;
        }


        IEnumerator DesolveRoutine()
        {
            Debug.Log("Highlight");
            var dissolveAmount = 0f;
            if (!isClone)
            {
                PlaySound(desolveClip);
            }

            // Twenty-three frames of sin(4i degrees) raise _DissolveAmount from 0 to sin(88
            // degrees), about 0.999.
            for (int i = 0; i < 23; i++)
            {
                dissolveAmount = Mathf.Sin(i * Mathf.Deg2Rad * 4);
                foreach (var rend in characterrenderer)
                {
                    foreach (var mat in rend.materials)
                    {
                        mat.SetFloat("_DissolveAmount", dissolveAmount);
                    }
                }
                yield return new WaitForEndOfFrame();
            }

        }
        IEnumerator ResolveRoutine()
        {
            var dissolveAmount = 1f;
            if (!isClone)
            {
                PlaySound(resolveClip);
            }

            // Forty-five frames of cos(2i degrees) lower _DissolveAmount from 1 to cos(88
            // degrees), about 0.035.
            for (int i = 0; i < 45; i++)
            {
                dissolveAmount = Mathf.Cos(i * Mathf.Deg2Rad * 2);
                foreach (var rend in characterrenderer)
                {
                    foreach (var mat in rend.materials)
                    {
                        mat.SetFloat("_DissolveAmount", dissolveAmount);
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        private void BulletHit(GameObject goBullet)
        {
            // Without an OnBulletHit subscriber, a hit only removes the bullet. With one, human
            // fighters also spawn the CloneParticle effect loaded from Resources.
            if (OnBulletHit != null)
            {
                OnBulletHit(this);

                if (!isClone)
                {
                    var go = Resources.Load("CloneParticle") as GameObject;
                    cloneParticlesGO = Instantiate(go, transform.position, Quaternion.identity);
                    cloneParticles = cloneParticlesGO.GetComponent<ParticleSystem>();
                    cloneParticles.Play();
                }
            }
            Destroy(goBullet);
        }

    }
}
