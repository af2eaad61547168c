/*
 * Enemy that drifts toward its target at one unit per second, turning its sprite to face the way
 * it moves, and reports any contact with a Player-tagged collider to GameController as damage.
 */
using UnityEngine;

public class Angel : MonoBehaviour {
    public GameController gc;
    public Transform target;
    private SpriteRenderer sr;
    
    void Start() {
        sr = GetComponent<SpriteRenderer>();
    }

    void Update() {
        if(target != null) {
            Vector3 direction = target.position - transform.position;
            direction.Normalize();
            direction *= 1 * Time.deltaTime;
            sr.flipX = direction.x < 0;
            transform.localPosition += direction;
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Player") {
            gc.PlayerGetsDamaged();
        } 
    }
}
