/*
 * Coordinates the monks' reactions. Gasp and agony reactions go to one of three main monks,
 * limited to one every timeBetweenReactions seconds. Act results make all five monks bow or show
 * agony without that limit. Completion repeats the bow five times.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monks : MonoBehaviour {
    public float timeBetweenReactions;
    public Monk monk1;
    public Monk monk2;
    public Monk monk3;
    public Monk extraMonk1;
    public Monk extraMonk2;

    Monk[] monks;
    Monk[] allMonks;

    int monkIndex;
    float lastReactionTime;

    void Start() {
        monks = new Monk[] { monk1, monk2, monk3 };
        allMonks = new Monk[] { monk1, monk2, monk3, extraMonk1, extraMonk2 };
    }

    public void GoodBehavior() {
        if(CanAct()) {
            // Random.Range(0, 2) adds 0 or 1, so from index 2 the next monk is 2 or 0.
            monkIndex = (monkIndex + Random.Range(0, monks.Length - 1)) % monks.Length;
            monks[monkIndex].Gasp();
        }
    }
    public void BadBehavior() {
        if(CanAct()) {
            monkIndex = (monkIndex + Random.Range(0, monks.Length - 1)) % monks.Length;
            monks[monkIndex].Agony();
        }
    }
    public void SuccessfulAct() {
        AudioManager.Instance.Play("GoodBell");
        // Each monk's own busy check still applies, so a monk mid-pose skips the bow.
        foreach(Monk monk in allMonks) {
            monk.Bow();
        }
    }
    public void UnsuccessfulAct() {
        AudioManager.Instance.Play("Exhale");
        foreach (Monk monk in allMonks) {
            monk.Agony();
        }
    }
    bool CanAct() {
        // Time is recorded only on success. Since lastReactionTime starts at 0, the first reaction
        // needs Time.time past timeBetweenReactions.
        if(Time.time > lastReactionTime + timeBetweenReactions) {
            lastReactionTime = Time.time;
            return true;
        }
        return false;
    }

    public void CompletedRitual() {
        StartCoroutine(CompleteCoroutine());
    }
    IEnumerator CompleteCoroutine() {
        // Five bows two seconds apart, ending about 8 s after the first.
        for(int i = 0; i < 5; i++) {
            SuccessfulAct();
            yield return new WaitForSeconds(2);
        }
    }
}
