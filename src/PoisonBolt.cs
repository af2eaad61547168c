/*
 * Projectile that falls 5 units per second in local space and destroys itself on its first trigger
 * contact, dealing damage only if that contact is the Player.
 */
using UnityEngine;

public class PoisonBolt : MonoBehaviour {
    public GameController gc;
    void Start() {

    }
    void Update() {
        float velocity = 5 * Time.deltaTime;
        transform.localPosition += new Vector3(0, -velocity, 0);
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Player") {
            gc.PlayerGetsDamaged();
        }    
        Destroy(gameObject);
    }
}
