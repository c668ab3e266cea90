/*
 * Message handlers that play a pickup sound and a random bell on a combine attempt.
 */
using System.Collections.Generic;
using UnityEngine;

public class Flare : MonoBehaviour {
    void ItemSpawned(Item item) {
    }
    void ItemPickedUp(Item item) {
        AudioManager.Instance.Play("pickup", 1f, 1);
    }
    void ItemDropped(Item item) {
    }
    void CombineAttempted(List<Item> items) {
        // The integer range excludes 6, so the clips are Bell2 to Bell5.
        int r = Random.Range(2, 6);
        AudioManager.Instance.Play("Bell" + r, 1f, 1);
    }
}
