using System;
using System.Globalization;
using System.Linq;
using CloneTillYouAreGone;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Does the engine's part: loads the Game scene (or SubHype NAME [chat]), then runs frames of
    /// 0.02 s on the commands typed on standard input and prints what the screen would show.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool subHype = args.Length > 0 && args[0] == "SubHype";
            Scenes.Register(subHype && args.Length > 1 ? args[1] : "", subHype && args.Contains("chat"));
            SceneManager.LoadScene(subHype ? "SubHype" : "Game");
            Run(3);
            Show();
            string line;
            while (!Engine.quit && (line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                var error = Command(words);
                if (error != null) Console.WriteLine(error);
                if (!Engine.quit) Show();
            }
        }

        static void Run(int frames)
        {
            for (int i = 0; i < frames && !Engine.quit; i++) Engine.Frame();
        }

        /// <summary>Carries out one command; returns what is wrong with it, or null.</summary>
        static string Command(string[] w)
        {
            int number = 1;
            float value = 0f;
            bool Int(int i) => w.Length > i && int.TryParse(w[i], out number);
            switch (w[0])
            {
                case "frames" when w.Length == 1 || Int(1):
                    Run(number);
                    return null;
                case "axis" when w.Length == 4 && Int(1) && float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value):
                    Rewired.ReInput.SetAxis(number, w[2], value);
                    return null;
                case "press" when w.Length == 3 && Int(1):
                    Rewired.ReInput.Press(number, w[2]);
                    return null;
                case "key" when w.Length == 2 && Enum.TryParse(w[1], out KeyCode key):
                    Input.Press(key);
                    return null;
                case "click" when w.Length == 2:
                    return Click(w[1]);
                case "show":
                    return null;
                case "frames":
                case "axis":
                case "press":
                    return "bad number or missing word: " + string.Join(" ", w);
                default:
                    return "unknown command: " + string.Join(" ", w);
            }
        }

        static string Click(string button)
        {
            var canvas = GameObject.Find("Canvas")?.GetComponent<InGameCanvas>();
            var menu = UnityEngine.Object.FindObjectsOfType<GameModeSelect>().FirstOrDefault();
            if (canvas != null && button == "Restart") canvas.btRestart.onClick.Invoke();
            else if (canvas != null && button == "ShowSelection") canvas.btShowSelection.onClick.Invoke();
            else if (canvas != null && button == "Exit") canvas.Exit();
            else if (menu != null && button == "NoOne") menu.SetNoOne();
            else if (menu != null && button == "Alone") menu.SetAlone();
            else if (menu != null && button == "Coop") menu.SetCoop();
            else return "no such button on the screen: " + button;
            return null;
        }

        static void Show()
        {
            Console.WriteLine($"--- frame {Time.frameCount}, scene {SceneManager.GetActiveScene().name}");
            var hype = UnityEngine.Object.FindObjectsOfType<SubHype>().FirstOrDefault();
            if (hype != null)
            {
                Console.WriteLine($"header \"{hype.txtHeader.text}\", name \"{hype.txtName.text}\" ({(hype.txtName.enabled ? "shown" : "hidden")}), " +
                    $"slider {hype.slider.value:F2}, bloom {hype.postProcessingBehaviour.bloom.settings.bloom.intensity:F3}");
                return;
            }
            var game = UnityEngine.Object.FindObjectsOfType<Game>().FirstOrDefault();
            var canvas = GameObject.Find("Canvas")?.GetComponent<InGameCanvas>();
            if (game == null || canvas == null) return;
            Console.WriteLine($"mode {game.playMode}");
            foreach (var p in game.playerList.Where(p => p != null))
            {
                bool first = p.playerNumber == 0;
                Console.WriteLine($"P{p.playerNumber + 1} {(first ? canvas.txtNameP1 : canvas.txtNameP2).text}: " +
                    $"{(first ? canvas.txtHealthP1 : canvas.txtHealthP2).text}, bar {(first ? canvas.imgHealthP1 : canvas.imgHealthP2).fillAmount:F2}, " +
                    $"{(first ? canvas.txtBulletP1 : canvas.txtBulletP2).text}, at {p.transform.position}, {(p.kiMode ? "AI" : "human")}, clones {p.cloneList.Count}");
            }
            Console.WriteLine($"bullets {UnityEngine.Object.FindObjectsOfType<Bullet>().Length}, " +
                $"power-ups active {UnityEngine.Object.FindObjectsOfType<PowerUp>().Count(u => u.powerUpRenderer.enabled)}, " +
                $"pause panel {(canvas.pausePanel.activeSelf ? "shown" : "hidden")}, " +
                $"mode menu {(UnityEngine.Object.FindObjectsOfType<GameModeSelect>().Any() ? "shown" : "hidden")}");
            if (canvas.txtWinner.text != "")
            {
                var depth = Camera.main.GetComponent<PostProcessingBehaviour>().profile.depthOfField.settings;
                Console.WriteLine($"winner \"{canvas.txtWinner.text}\", depth of field: focus {depth.focusDistance:F2}, " +
                    $"aperture {depth.aperture:F3}, focal length {depth.focalLength:F2}");
            }
        }
    }
}
