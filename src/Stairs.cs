/*
 * Tells the GameController the stairs were reached whenever an object tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class Stairs : MonoBehaviour
{
    public GameController gc;
    private BoxCollider2D stairCollider;

    void Awake () {
        stairCollider = GetComponent <BoxCollider2D> ();
    }

    void OnTriggerEnter2D (Collider2D other) {
        if (other.tag == "Player" && gc != null) {
            gc.StairsReached ();
        }
    }
}
