/*
 * Drives the main menu's fades: an intro reveal, a looping candle flicker, a fade to black before
 * loading the game, and an about panel shown over a dimmed screen. Every transition is a coroutine
 * that lerps a Graphic's alpha, and the sequencing relies on the fade durations and waits lining
 * up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
    public Image title, about;
    public Image candles, black;

    public Button start;
    public Button enterAbout;

    void Start() {
        about.enabled = false;
        SetAlpha(about, 0);
        StartCoroutine(CandleFlickerCoroutine());
        StartCoroutine(IntroCoroutine());
    }
    /// <summary>
    /// Black fades out over 3 s, the title fades in over 2 s, then start fades in, with the about
    /// button following 1.5 s later.
    /// </summary>
    IEnumerator IntroCoroutine() {
        SetAlpha(black, 1);
        SetAlpha(title, 0);
        SetAlpha(enterAbout.image, 0);
        SetAlpha(start.image, 0);

        yield return StartCoroutine(FadeGraphicCoroutine(black, 0, 3));
        black.enabled = false;
        yield return StartCoroutine(FadeGraphicCoroutine(title, 1, 2));
        StartCoroutine(FadeButtonCoroutine(start, 1, 1));
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(FadeButtonCoroutine(enterAbout, 1, 1));
    }
    public void StartGame() {
        StartCoroutine(StartGameCoroutine());
    }
    IEnumerator StartGameCoroutine() {
        black.enabled = true;
        // The nested enumerator is awaited, so the scene loads only after the screen is fully
        // black.
        yield return FadeGraphicCoroutine(black, 1, 1);
        SceneManager.LoadScene("Main");
    }
    public void EnterAbout() {
        StartCoroutine(EnterAboutCoroutine());
    }
    /// <summary>
    /// Title and buttons fade out while black dims to 0.7; after 1 s the panel fades in and its
    /// timer begins.
    /// </summary>
    public IEnumerator EnterAboutCoroutine() {
        about.enabled = true;
        black.enabled = true;

        StartCoroutine(FadeGraphicCoroutine(title, 0, 1));
        StartCoroutine(FadeGraphicCoroutine(start.image, 0, 1));
        StartCoroutine(FadeGraphicCoroutine(enterAbout.image, 0, 1));

        StartCoroutine(FadeGraphicCoroutine(black, 0.7f, 1));
        yield return new WaitForSeconds(1);
        StartCoroutine(FadeGraphicCoroutine(about, 1, 1));
        StartCoroutine(AboutCoroutine());
    }
    IEnumerator AboutCoroutine() {
        yield return new WaitForSeconds(1);

        float elapsedTime = 0;
        // The panel stays for up to 8 s, or until a left click.
        while(elapsedTime < 8 && !Input.GetMouseButtonDown(0)) {
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        if (Input.GetMouseButtonDown(0)) {
            // A click stops every coroutine on this component, including the candle loop and any
            // running fades, before the exit begins.
            StopAllCoroutines();
        }
        StartCoroutine(ExitAbout());
    }
    public IEnumerator ExitAbout() {
        StartCoroutine(FadeGraphicCoroutine(title, 1, 1));
        StartCoroutine(FadeGraphicCoroutine(about, 0, 1));
        StartCoroutine(FadeGraphicCoroutine(start.image, 1, 1));
        StartCoroutine(FadeButtonCoroutine(enterAbout, 1, 1));

        StartCoroutine(FadeGraphicCoroutine(black, 0, 1));
        yield return new WaitForSeconds(1);
        // Disabled only after the 1 s fades have finished.
        black.enabled = false;
        about.enabled = false;
    }

    IEnumerator FadeButtonCoroutine(Button button, float targetAlpha, float time) {
        yield return StartCoroutine(FadeGraphicCoroutine(button.image, targetAlpha, time));
    }
    /// <summary>
    /// Starts from the current alpha, whatever it is. A time of zero sets the target at once.
    /// </summary>
    IEnumerator FadeGraphicCoroutine(Graphic image, float targetAlpha, float time) {
        float elapsedTime = 0;
        float initialAlpha = image.color.a;
        while (elapsedTime < time) {
            // With alpha 1 fading to 0 over 2 s, at 0.5 s progress is 0.25 and alpha is 0.75; the
            // final set lands exactly on the target.
            float progress = elapsedTime / time;

            SetAlpha(image, Mathf.Lerp(initialAlpha, targetAlpha, progress));

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        SetAlpha(image, targetAlpha);
    }
    void SetAlpha(Graphic image, float alpha) {
        // Color is a struct, so it is copied, changed, and assigned back.
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
    IEnumerator CandleFlickerCoroutine() {
        while(true) {
            // Each cycle dims the candles to half over 1 s and restores them over 1 s.
            yield return StartCoroutine(FadeGraphicCoroutine(candles, 0.5f, 1));
            yield return StartCoroutine(FadeGraphicCoroutine(candles, 1, 1));
        }
    }
}
