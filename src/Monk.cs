/*
 * Animates one monk by cross-fading a pose sprite over a neutral sprite drawn by a child renderer,
 * with a sound for some poses. A monk plays only one pose at a time, and PlayPose ignores requests
 * while poseCoroutine is set. All fades are timed by transitionTime, and the pose is held for
 * poseHoldTime.
 */
using System.Collections;
using UnityEngine;

public class Monk : MonoBehaviour {
    public float transitionTime;
    public float poseHoldTime;

    //Poses
    public Sprite neutral;
    public Sprite agony;
    public Sprite gasp;
    public Sprite sigh;
    public Sprite bow;

    SpriteRenderer neutralRenderer;
    SpriteRenderer poseRenderer;
    Coroutine poseCoroutine;

    public void Start() {
        poseRenderer = GetComponent<SpriteRenderer>();
        neutralRenderer = CreateNeutralPoseRenderer();
    }

    public void Gasp() {
        PlayPose(gasp);
        PlayPose(agony);
        AudioManager.Instance.Play("Inhaling Loudly");
    }
    public void Agony() {
        PlayPose(agony);
        // The integer range excludes 3, so each of the three sounds is equally likely.
        int r = Random.Range(0, 3);
        if(r == 0) {
            AudioManager.Instance.Play("Exhale");
        }
        if (r == 1) {
            AudioManager.Instance.Play("Cough");
        }
        if (r == 2) {
            AudioManager.Instance.Play("Clear Throat");
        }
    }
    public void Sigh() {
        PlayPose(sigh);
    }
    public void Bow() {
        PlayPose(bow);    
    }

    SpriteRenderer CreateNeutralPoseRenderer() {
        GameObject neutralPose = new GameObject("DefaultPose", typeof(SpriteRenderer));
        neutralPose.transform.position = transform.position;
        neutralPose.transform.rotation = transform.rotation;
        neutralPose.transform.localScale = transform.localScale;
        // The neutral sprite sits 0.01 units along the local back axis. Setting the parent
        // afterwards keeps this world pose.
        neutralPose.transform.Translate(Vector3.back * 0.01f, Space.Self);
        neutralPose.transform.parent = this.transform;

        SpriteRenderer neutralRenderer = neutralPose.GetComponent<SpriteRenderer>();
        neutralRenderer.sprite = neutral;

        return neutralRenderer;
    }

    Coroutine PlayPose(Sprite pose) {
        // While a pose is running, the request is dropped and null is returned.
        if(poseCoroutine != null) {
            return null;
        }
        poseCoroutine = StartCoroutine(PlayPoseCoroutine(pose));
        return poseCoroutine;
    }
    /// <summary>
    /// With transitionTime 1 and poseHoldTime 2, the pose fades in from 0 s and neutral fades out
    /// from 0.25 s. Neutral returns at 2.25 s and the pose fades out from 2.5 s.
    /// </summary>
    IEnumerator PlayPoseCoroutine(Sprite pose) {
        poseRenderer.sprite = pose;

        SetAlpha(poseRenderer, 0);
        StartCoroutine(ChangeAlphaCoroutine(poseRenderer, 1));
        yield return new WaitForSeconds(transitionTime * 0.25f);
        StartCoroutine(ChangeAlphaCoroutine(neutralRenderer, 0));
        yield return new WaitForSeconds(poseHoldTime);
        StartCoroutine(ChangeAlphaCoroutine(neutralRenderer, 1));
        yield return new WaitForSeconds(transitionTime * 0.25f);
        StartCoroutine(ChangeAlphaCoroutine(poseRenderer, 0));

        // Cleared once the final fade has started, so a new pose may begin while that fade is
        // still running.
        poseCoroutine = null;
    }
    IEnumerator ChangeAlphaCoroutine(SpriteRenderer renderer, float targetAlpha) {
        float elapsedTime = 0;
        float initialAlpha = renderer.color.a;

        // A transitionTime of zero or less skips the loop and sets the target at once.
        while(elapsedTime < transitionTime) {
            float progress = elapsedTime / transitionTime;

            SetAlpha(renderer, Mathf.Lerp(initialAlpha, targetAlpha, progress));

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        SetAlpha(renderer, targetAlpha);
    }
    void SetAlpha(SpriteRenderer renderer, float alpha) {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }
}
