/*
 * Moves the object back and forth along local x between -971 and -955, taking 9 seconds each way
 * and flipping the sprite at each end.
 */
using UnityEngine;

public class Mover : MonoBehaviour {
    private SpriteRenderer sr;
    private float left = -971;
    private float right = -955;
    private float time = 9;
    private float startTimestamp;
    private bool goingRight = true;
    
    void Start() {
        sr = GetComponent<SpriteRenderer>();
        startTimestamp = Time.time;
    }
    

    void Update() {
        
        // Lerp clamps t at 1, so the last frame of a pass lands exactly on the end before the
        // timer resets and the direction flips.
        float timeNow = Time.time - startTimestamp;
        
        float x;
        
        if(goingRight) {
            x = Mathf.Lerp(left, right, timeNow/time);
        } else {
            x = Mathf.Lerp(right, left, timeNow/time); 
        }
        Vector3 newPos = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        transform.localPosition = newPos;
        if(timeNow >= time) {
            startTimestamp = Time.time;
            if(goingRight) {
                sr.flipX = true;
            } else {
                sr.flipX = false;
            }
            goingRight = !goingRight;
        }
    }
}
