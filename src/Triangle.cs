/*
 * Spawns at a random spot, glides in straight lines to one random target after another, and spins.
 */
using UnityEngine;

public class Triangle : MonoBehaviour
{
    int maxX = 13;
    int maxY = 6;
    private Vector3 startPos;
    private Vector3 targetPos;
    private float movementStart;
    private float targetTime = 8f;
    private float tweakTime;

    void Awake () {
        // The int overload excludes the top bound, so x falls in -13..12 and y in -6..5.
        float randomX = Random.Range (-maxX, maxX);
        float randomY = Random.Range (-maxY, maxY);
        transform.position = new Vector3 (randomX, randomY, 0);
        GetNewTarget ();
    }

    void GetNewTarget () {
        int targetX = Random.Range (-15, 15);
        int targetY = Random.Range (-8, 8);
        startPos = transform.position;
        targetPos = new Vector3 (targetX, targetY, 0);
        movementStart = Time.time;
        // This is an integer in -3..2, so each leg lasts 5 to 10 seconds.
        tweakTime = Random.Range (-3, 3);
    }

    void Update () {
        float timePassed = Time.time - movementStart;
        float movementRate = timePassed / (targetTime + tweakTime);
        // The spin step grows with time: at 60 seconds each frame adds 2 degrees.
        transform.localEulerAngles += new Vector3 (0, 0, (Time.time / 30f));
        Vector3 placer = Vector3.Lerp (startPos, targetPos, movementRate);

        transform.position = placer;
        if (timePassed >= (targetTime + tweakTime)) {
            GetNewTarget ();
        }

    }
}
