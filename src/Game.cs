/*
 * Runs one ritual attempt by building the expected sequence of states and checking the player's
 * items against the next step. While an item is held, each time the mouse comes to rest the monks
 * react well or badly to the prospective state. A completed act either advances the step or resets
 * the attempt.
 */
using Random = UnityEngine.Random;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour {
    public int length;
    public Monks monks;

    List<State> ritual;
    PlayerState player;
    int ritualIndex;

    public Texture2D openHand;
    public Texture2D closedHand;

    public GameObject audio;

    void Start() {
        // Spawns the audio prefab only when no AudioManager exists yet.
        if(AudioManager.Instance == null) {
            Instantiate(audio.gameObject);
        }
        ritual = State.CreateRitual(length);
        player = GetComponent<PlayerState>();
        // Step checks begin at index 1, both here and after a failed act.
        ritualIndex = 1;
        mousePos = Input.mousePosition;
    }
    void Reset() {
        player.Reset();
        ritualIndex = 1;
    }
    Vector3 mousePos;
    bool mouseMovedLastFrame;
    void Update() {
        if(Input.GetKeyDown(KeyCode.Space)) {
            Success();
        }
        bool mouseStopped = UpdateMouseTracking();
        if(player.IsHoldingItem && player.ProspectiveState != null) {
            if(ritual[ritualIndex].Equals(player.ProspectiveState)) {
                if(mouseStopped) {
                    monks.GoodBehavior();
                }
            } else {
                if(mouseStopped) {
                    monks.BadBehavior();
                }
            }
        }
    }
    
    bool UpdateMouseTracking() {
        if(Input.GetMouseButton(0) || player.IsHoldingItem) {
            Cursor.SetCursor(closedHand, new Vector2(54, 6), CursorMode.Auto);
        } else {
            Cursor.SetCursor(openHand, new Vector2(54, 6), CursorMode.Auto);
        }
        bool mouseMovingNow = false;
        if(mousePos != Input.mousePosition) {
            mouseMovingNow = true;
        }
        mousePos = Input.mousePosition;

        bool mouseStopped = false;
        // True only on the first still frame after a moving one: moved, moved, still gives false,
        // false, true.
        if(mouseMovedLastFrame && !mouseMovingNow) {
            mouseStopped = true;
        }
        mouseMovedLastFrame = mouseMovingNow;

        return mouseStopped;
    }

    void PlayerActed() {
        if(!ritual[ritualIndex].Equals(player.CurrentState)) {
            Debug.LogError("You have failed!");
            monks.UnsuccessfulAct();
            Reset();
        } else {
            monks.SuccessfulAct();
            ritualIndex++;
            // With length 5, the fourth correct act (index 4 to 5) completes the ritual.
            if(ritualIndex == length) {
                Success();
            }
        }
    }

    void Success() {
        monks.CompletedRitual();
        FindObjectOfType<Tutorial>().EndFade(10);
        // The menu loads after the same 10 seconds given to the fade.
        Invoke("GoToMenu", 10);
    }

    void GoToMenu() {
        SceneManager.LoadScene("Menu");
    }
}
