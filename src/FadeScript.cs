/*
 * Pressing Q fades the attached Text in and pressing E fades it out, each in a coroutine that
 * changes alpha every frame and sets scale to match. Alpha moves by deltaTime / t * 2 per frame,
 * so a fade takes about t / 2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeScript : MonoBehaviour {
    void Update() {
        if (Input.GetKeyDown(KeyCode.Q)) {
            StartCoroutine(FadeTextToFullAlpha(1f, GetComponent<Text>()));
        }

        if (Input.GetKeyDown(KeyCode.E)) {
            StartCoroutine(FadeTextToZeroAlpha(1f, GetComponent<Text>()));
        }
    }

    public IEnumerator FadeTextToFullAlpha(float t, Text i) {
        i.color = new Color(i.color.r, i.color.g, i.color.b, 0);
        while (i.color.a < 1.0f) {
            i.transform.localScale = new Vector3(i.color.a, i.color.a, 1);
            // With t = 1 at 60 fps the step is about 0.033, so alpha goes from 0 past 1 in roughly
            // 30 frames.
            i.color = new Color(i.color.r, i.color.g, i.color.b, i.color.a + (Time.deltaTime / t) * 2);
            yield return null;
        }
        // The scale lags one step behind alpha, so it is set to exactly 1 once the loop ends.
        i.transform.localScale = new Vector3(1, 1, 1);
    }

    public IEnumerator FadeTextToZeroAlpha(float t, Text i) {
        i.color = new Color(i.color.r, i.color.g, i.color.b, 1);
        while (i.color.a > 0.0f) {
            // Fading out leaves the scale at the last alpha above zero and does not restore it.
            i.transform.localScale = new Vector3(i.color.a, i.color.a, 1);
            i.color = new Color(i.color.r, i.color.g, i.color.b, i.color.a - (Time.deltaTime / t) * 2);
            yield return null;
        }
    }
}
