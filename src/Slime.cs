/*
 * Patrol enemy that moves from its start position to points[0], then back and forth along points
 * in index order, two seconds per leg. It reports contact with the Player to GameController.
 */
using UnityEngine;

public class Slime : MonoBehaviour {
    public GameController gc;

    public Vector3[] points;
    private int currentIndex = 0;
    private Vector3 startPos;
    private Vector3 targetPos;
    private float movementTime;
    private float startTime;
    private bool indexIncreasing = true;

    void Start() {
        startPos = transform.localPosition;
        targetPos = points[currentIndex];
        startTime = Time.time;
    }

    void Update() {
        // Dividing by 2 makes each leg take two seconds; Lerp clamps values past 1, so the final
        // frame of a leg lands exactly on its target.
        float timeNow = (Time.time - startTime) / 2;
        Vector3 newPos = Vector3.Lerp(startPos, targetPos, timeNow);

        if (timeNow >= 1) {
            startTime = Time.time;
            startPos = targetPos;
            // The index ping-pongs: with three points, the order is 0, 1, 2, 1, 0, 1 and so on.
            // With a single point, neither branch changes the index, so the slime stays on
            // points[0].
            if(indexIncreasing) {
                if (currentIndex < points.Length - 1) {
                    currentIndex++;
                } else if (currentIndex > 0) {
                    indexIncreasing = !indexIncreasing;
                    currentIndex--;
                }
            } else {
                if(currentIndex > 0) {
                    currentIndex--;
                } else {
                    indexIncreasing = !indexIncreasing;
                    currentIndex++;
                }
            }
            targetPos = points[currentIndex];
        }
        transform.localPosition = newPos;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Player") {
            gc.PlayerGetsDamaged();
        } 
    }
}
