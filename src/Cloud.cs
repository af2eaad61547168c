/*
 * Background cloud that starts at a random spot and glides in straight lines between random
 * targets, picking a new target each time a trip ends.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    private int maxX = 14;
    private int maxY = 7;

    private Vector3 startPos;
    private Vector3 targetPos;
    private float movementStart;
    private float targetTime = 10;
    private float tweakTime;



     void Awake() {
        // These are integer Random.Range calls, so x is a whole number from -14 to 13 and y a
        // whole number from -7 to 6.
        float x = UnityEngine.Random.Range(-maxX, maxX);
        float y = UnityEngine.Random.Range(-maxY, maxY);
        transform.position = new Vector3(x, y, 0);
        GetNewTarget();
    }

    void GetNewTarget() {
       startPos = transform.position;
       float x = UnityEngine.Random.Range(-15, 15);
       float y = UnityEngine.Random.Range(-8, 8);
       targetPos = new Vector3(x, y);
       movementStart = Time.time;
       // Trip length is targetTime plus a whole number from -3 to 2, so each trip lasts 7 to 12
       // seconds.
       tweakTime = UnityEngine.Random.Range(-3, 3);
    }
    void Update() {
        float timeNow = Time.time - movementStart;
        float timeCoeff = timeNow / (targetTime + tweakTime);
        Vector3 newPos = Vector3.Lerp(startPos, targetPos, timeCoeff);
        transform.position = newPos;
        if(timeNow >= targetTime + tweakTime) {
            GetNewTarget();
        }
    }

}
