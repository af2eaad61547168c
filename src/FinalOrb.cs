/*
 * Level goal that ends the game through GameController when a Player-tagged collider touches it.
 */
using UnityEngine;

public class FinalOrb : MonoBehaviour {
    public GameController gc;
    void Start() {}

    void Update() {}

    private void OnTriggerEnter2D(Collider2D other) {
        Debug.Log("Orb gets triggered");
        if(other.tag == "Player") {
            gc.GameIsOver();
        }
    }
}
