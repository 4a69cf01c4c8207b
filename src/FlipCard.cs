/*
 * Flips a card around its Y axis in a coroutine and, every frame, shows the sprite of the front or
 * back child on the card's own SpriteRenderer, chosen by the current yaw. turnCard starts the
 * flip; faceUp sets the direction and flips when the rotation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlipCard : MonoBehaviour
{
    public int fps = 60;
    public float rotateDegreesPerSecond = 180;
    public bool faceUp;
    private GameObject front = null;
    private GameObject back = null;
    const float FLIP_DEGREE_LIMIT = 180f;
    float waitTime = 0f;
    void awake()
    {
    }

    void Start()
    {
        // With fps = 60, steps are about 0.0042 seconds apart.
        waitTime = 0.25f / fps;
        front = transform.Find("front").gameObject;
        back = transform.Find("back").gameObject;
    }

    // Update is called once per frame
    void Update() {
        checkFace();
    }

    void checkFace() {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        // Past 90 degrees the sprite is seen from behind, so flipX mirrors the front image back.
        if (transform.eulerAngles.y > 90) {
            if (front != null) {
                sr.sprite = front.GetComponent<SpriteRenderer>().sprite;
                sr.flipX = true;
            }
        } else {
            if (back != null) {
                sr.sprite = back.GetComponent<SpriteRenderer>().sprite;
                sr.flipX = false;
            }
        }
    }

    void OnMouseDown() {
    }

    public void turnCard() {
        StartCoroutine(flip());
    }

    private IEnumerator flip() {
        bool done = false;
        while (!done) {
            // At 180 degrees per second and 60 fps, each step turns about 6 degrees.
            float degree = rotateDegreesPerSecond * Time.deltaTime * 2;
            if (faceUp) {
                degree = -degree;
            } 
            transform.Rotate(new Vector3(0f, degree, 0f));
            // eulerAngles.y stays in [0, 360). Going forward from 0, yaw passes 180 and the last
            // step is undone, ending near 177. Going back, yaw drops below 0, wraps to about 354
            // and stops in the same way.
            if(FLIP_DEGREE_LIMIT < transform.eulerAngles.y) {
                transform.Rotate(new Vector3(0f, -degree, 0f));
                done = true;
                checkFace();
            }
            yield return new WaitForSeconds(waitTime);
        }
        faceUp = !faceUp;
    }
}
