using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Fades the tutorial images in one by one over a black screen, then fades everything out to reveal
/// the scene. Skip jumps straight to the fade-out, and EndFade fades the black back in.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public Image black;

    public Image[] tutorial;

    public Button skip;

    void Start()
    {
        black.enabled = true;
        StartCoroutine(TutorialCoroutine());
    }

    private IEnumerator TutorialCoroutine()
    {
        foreach (var image in tutorial)
        {
            SetAlpha(image, 0);
        }

        SetAlpha(black, 1);
        SetAlpha(skip.image, 0);

        // The skip button fades in alongside the first image and is not awaited.
        StartCoroutine(FadeGraphicCoroutine(skip.image, 1, 1));

        foreach (var image in tutorial)
        {
            // Each image takes one second to fade in, followed by a one-second pause before the
            // next.
            yield return FadeGraphicCoroutine(image, 1, 1);
            yield return new WaitForSeconds(1);
        }

        yield return new WaitForSeconds(2);
        StartCoroutine(SkipCoroutine());
    }

    private IEnumerator FadeGraphicCoroutine(Graphic image, float targetAlpha, float time)
    {
        float elapsedTime = 0;
        // The fade starts from the current alpha, so an interrupted fade continues smoothly from
        // where it stopped.
        float initialAlpha = image.color.a;

        // The loop exits before progress reaches 1, so the target is set once it ends.
        while (elapsedTime < time)
        {
            float progress = elapsedTime / time;
            SetAlpha(image, Mathf.Lerp(initialAlpha, targetAlpha, progress));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        SetAlpha(image, targetAlpha);
    }

    private void SetAlpha(Graphic image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    public void Skip()
    {
        // This also stops any fade-in in progress, so images fade out from their partial alpha.
        StopAllCoroutines();

        StartCoroutine(SkipCoroutine());
    }

    IEnumerator SkipCoroutine()
    {
        foreach (var image in tutorial)
        {
            StartCoroutine(FadeGraphicCoroutine(image, 0, 1));
        }

        StartCoroutine(FadeGraphicCoroutine(skip.image, 0, 1));

        // This waits for the images and button to finish fading before the black overlay fades.
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(FadeGraphicCoroutine(black, 0, 1));

        foreach (var image in tutorial)
        {
            // Images are disabled once fully transparent.
            image.enabled = false;
        }

        skip.image.enabled = false;
    }

    public void EndFade(float time)
    {
        StartCoroutine(FadeGraphicCoroutine(black, 1, time));
    }
}
