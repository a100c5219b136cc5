// Stand-in for the Rewired input library, written from the game's calls: the input manager's base,
// the platform enums, ReInput and its players. The host feeds the players through SetAxis and
// Press: an axis keeps its value until changed, a pressed button is down for the next frame.
using System;
using System.Collections.Generic;
using Rewired.Platforms;
using Rewired.Utils.Interfaces;
using UnityEngine;

namespace Rewired.Platforms
{
    public enum EditorPlatform { None }
    public enum Platform { Unknown, Windows }
    public enum WebplayerPlatform { None }
}

namespace Rewired.Utils.Interfaces
{
    public interface IExternalTools { }
}

namespace Rewired.Utils
{
    public class ExternalTools : IExternalTools { }
}

namespace Rewired
{
    /// <summary>On waking it detects the platform and makes ReInput ready.</summary>
    public abstract class InputManager_Base : MonoBehaviour
    {
        public EditorPlatform editorPlatform;
        public Platform platform;
        public WebplayerPlatform webplayerPlatform;
        public bool isEditor;

        protected abstract void DetectPlatform();
        protected abstract void CheckRecompile();
        protected abstract IExternalTools GetExternalTools();

        private void Awake()
        {
            DetectPlatform();
            CheckRecompile();
            GetExternalTools();
            ReInput.manager = this;
        }

        private void OnDestroy()
        {
            if (ReInput.manager == this) ReInput.manager = null;
        }
    }

    public sealed class Player
    {
        internal readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal readonly HashSet<string> pressed = new HashSet<string>();

        public float GetAxis(string actionName) => axes.TryGetValue(actionName, out var value) ? value : 0f;
        public bool GetButtonDown(string actionName) => pressed.Contains(actionName);
    }

    public static class ReInput
    {
        internal static InputManager_Base manager;
        static readonly Dictionary<int, Player> all = new Dictionary<int, Player>();

        /// <summary>Served only once an input manager has woken.</summary>
        public static PlayerHelper players => manager != null ? new PlayerHelper() : throw new InvalidOperationException("Rewired is not initialized: no InputManager has woken.");

        public sealed class PlayerHelper
        {
            public Player GetPlayer(int playerId) => Of(playerId);
        }

        static Player Of(int id) => all.TryGetValue(id, out var p) ? p : all[id] = new Player();

        /// <summary>The host holds an axis of a player at a value.</summary>
        public static void SetAxis(int playerId, string actionName, float value) => Of(playerId).axes[actionName] = value;

        /// <summary>The host presses a button of a player for the next frame.</summary>
        public static void Press(int playerId, string actionName) => Of(playerId).pressed.Add(actionName);

        internal static void EndFrame()
        {
            foreach (var p in all.Values) p.pressed.Clear();
        }

        internal static void Reset()
        {
            all.Clear();
            manager = null;
        }
    }
}
