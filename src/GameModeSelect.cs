/*
 * Handles the mode menu. Each button stores its mode in a static field and reloads the Game scene,
 * where Game.Awake reads the field, and then the menu destroys itself.
 */
using CloneTillYouAreGone;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameModeSelect : MonoBehaviour {

    public enum GameModeSelection { NoOne, Alone, Coop }
    public static GameModeSelection gameMode;

    /// <summary>
    /// Stays true until a selection menu first awakes. Game.LoadCanvas shows the menu automatically
    /// only while it is still true.
    /// </summary>
    public static bool firstStart = true;

    private void Awake() {
        firstStart = false;
    }

    public void SetNoOne() {
        Debug.Log("SetNoOne");
        gameMode = GameModeSelection.NoOne;
        LoadGame();
    }

    public void SetAlone() {
        Debug.Log("SetAlone");
        gameMode = GameModeSelection.Alone;
        LoadGame();
    }

    public void SetCoop() {
        Debug.Log("SetCoop");
        gameMode = GameModeSelection.Coop;
        LoadGame();
    }

    private void LoadGame() {
        Camera.main.GetComponent<FollowCamera>().Reset();
        SceneManager.LoadScene("Game");
        Destroy(gameObject);
    }
}
