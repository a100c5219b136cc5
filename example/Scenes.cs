using System.Collections.Generic;
using CloneTillYouAreGone;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The engine's part that the editor would hold: the layers, the prefabs, the resources and the
    /// Game, InGameCanvas and SubHype scenes, built in code. Art and sound are blank placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Starts the engine afresh and registers everything; the SubHype scene shows subName.
        /// </summary>
        public static void Register(string subName = "", bool chatCount = false)
        {
            Engine.Reset();
            Engine.layers[0] = "Default";
            Engine.layers[8] = "Player";
            Engine.layers[9] = "Bullet";
            Engine.layers[10] = "Obstacle";
            Engine.layers[11] = "PowerUp";

            var bullet = Engine.Prefab(() =>
            {
                var go = new GameObject("Bullet") { layer = 9 };
                var body = go.AddComponent<Rigidbody>();
                body.useGravity = false;
                go.AddComponent<SphereCollider>().radius = 0.1f;
                go.AddComponent<Bullet>();
                return go;
            });
            var fighters = new List<GameObject> { Fighter(0, bullet), Fighter(1, bullet) };
            Engine.AddResource("GameModeSelectionCanvas", Engine.Prefab(() =>
            {
                var go = new GameObject("GameModeSelectionCanvas");
                go.AddComponent<GameModeSelect>();
                return go;
            }));
            Engine.AddResource("Atmo", Engine.Prefab(() => Part<ParticleSystem>(null, "Atmo").gameObject));
            Engine.AddResource("CloneParticle", Engine.Prefab(() => Part<ParticleSystem>(null, "CloneParticle").gameObject));

            Engine.AddScene("Game", () => BuildGame(fighters));
            Engine.AddScene("InGameCanvas", BuildCanvas);
            Engine.AddScene("SubHype", () =>
            {
                var hype = new GameObject("SubHype").AddComponent<SubHype>();
                hype.subName = subName;
                hype.chatCount = chatCount;
                hype.sliderSpeed = 0.02f;
                hype.postProcessingBehaviour = new PostProcessingProfile();
                hype.txtName = Part<Text>(hype.gameObject, "Name");
                hype.txtHeader = Part<Text>(hype.gameObject, "Header");
                hype.txtHeader.text = "NEUER SUB";
                hype.slider = Part<Slider>(hype.gameObject, "Slider");
            });
        }

        static GameObject Fighter(int number, GameObject bullet) => Engine.Prefab(() =>
        {
            var go = new GameObject("Fighter " + number) { layer = 8 };
            var body = go.AddComponent<Rigidbody>();
            body.mass = 5f;
            body.drag = 2f;
            go.AddComponent<SphereCollider>();
            go.AddComponent<AudioSource>();
            go.AddComponent<Radar>();
            var player = go.AddComponent<Player>();
            player.animator = go.AddComponent<Animator>();
            player.playerNumber = number;
            player.shootCooldown = 0.5f;
            player.bullet = bullet;
            player.gun = Part<Transform>(go, "Gun").gameObject;
            player.modelParent = Part<Transform>(go, "Model").gameObject;
            var model = Part<Renderer>(player.modelParent, "Body");
            model.sharedMaterials = new[] { new Material() };
            player.characterrenderer = new List<Renderer> { model };
            player.radarParticle = Part<ParticleSystem>(go, "RadarParticles");
            player.resolveClip = new AudioClip { length = 0.5f };
            player.desolveClip = new AudioClip { length = 0.5f };
            player.cloneClip = new AudioClip { length = 0.5f };
            player.shootClip = new AudioClip { length = 0.2f };
            player.originPlayer = player;
            return go;
        });

        static void BuildGame(List<GameObject> fighters)
        {
            var floor = Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), 0);
            Box("Wall North", new Vector3(0, 1, 20.5f), new Vector3(42, 2, 1), 10);
            Box("Wall South", new Vector3(0, 1, -20.5f), new Vector3(42, 2, 1), 10);
            Box("Wall East", new Vector3(20.5f, 1, 0), new Vector3(1, 2, 40), 10);
            Box("Wall West", new Vector3(-20.5f, 1, 0), new Vector3(1, 2, 40), 10);
            Box("Block", new Vector3(8, 1, 0), new Vector3(2, 2, 2), 10);
            Box("Block", new Vector3(-8, 1, 0), new Vector3(2, 2, 2), 10);
            foreach (var (x, z) in new[] { (-17f, -4f), (17f, -4f), (0f, -15f) })
            {
                var go = new GameObject("PowerUp") { layer = 11 };
                go.transform.position = new Vector3(x, 0.5f, z);
                var trigger = go.AddComponent<SphereCollider>();
                trigger.isTrigger = true;
                trigger.radius = 1f;
                go.AddComponent<AudioSource>();
                var powerUp = go.AddComponent<PowerUp>();
                powerUp.spawnParticles = Part<ParticleSystem>(go, "SpawnParticles");
                powerUp.powerUpRenderer = Part<Renderer>(go, "Model");
            }

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 15, -20);
            camera.transform.forward = new Vector3(0, -15, 20);
            camera.AddComponent<Camera>();
            camera.AddComponent<Animator>();
            camera.AddComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile();
            camera.AddComponent<FollowCamera>().speed = 0.1f;

            new GameObject("Rewired Input Manager").AddComponent<Rewired.InputManager>();

            var game = new GameObject("Game").AddComponent<Game>();
            game.floor = floor;
            game.playerPrefabs = fighters;
            game.spawnPointList = new List<Transform> { Spawn(new Vector3(0, 0.5f, 8)), Spawn(new Vector3(0, 0.5f, -8)) };
            game.restartCanvas = new GameObject("RestartCanvas");
        }

        static void BuildCanvas()
        {
            var go = new GameObject("Canvas");
            var canvas = go.AddComponent<InGameCanvas>();
            canvas.animator = go.AddComponent<Animator>();
            canvas.txtWinner = Part<Text>(go, "Winner");
            canvas.btRestart = Part<Button>(go, "Restart");
            canvas.txtNameP1 = Part<Text>(go, "NameP1");
            canvas.txtNameP2 = Part<Text>(go, "NameP2");
            canvas.txtBulletP1 = Part<Text>(go, "BulletP1");
            canvas.txtBulletP2 = Part<Text>(go, "BulletP2");
            canvas.txtHealthP1 = Part<Text>(go, "HealthP1");
            canvas.txtHealthP2 = Part<Text>(go, "HealthP2");
            canvas.imgHealthP1 = Part<Image>(go, "HealthBarP1");
            canvas.imgHealthP2 = Part<Image>(go, "HealthBarP2");
            canvas.pausePanel = Part<Transform>(go, "PausePanel").gameObject;
            canvas.btShowSelection = Part<Button>(canvas.pausePanel, "ShowSelection");
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        static GameObject Box(string name, Vector3 position, Vector3 size, int layer)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        static Transform Spawn(Vector3 position)
        {
            var spawn = new GameObject("SpawnPoint").transform;
            spawn.position = position;
            return spawn;
        }

        /// <summary>A child object holding one component; a Transform is the child itself.</summary>
        static T Part<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent?.transform);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
