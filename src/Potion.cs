/*
 * Collectible that GameController spawns at marker positions. setType turns the marker's name into
 * a potion type and sprite. When the Player touches it, it plays that colour's particles and
 * sound, hides itself and reports the type. GameController then raises one difficulty counter and
 * the score.
 */
using UnityEngine;

public class Potion : MonoBehaviour {
    public enum potionTypes {
        r1, r2, b1, b2, g1, g2, y1, y2
    }
    public potionTypes pType;
    private SpriteRenderer sr;
    public Sprite[] sprites;
    private ParticleSystem particles;
    private CapsuleCollider2D cc;
    public GameController gc;
    private AudioSource aSource;

    private void Awake() {
        sr = GetComponent<SpriteRenderer>();
        particles = transform.GetComponentInChildren<ParticleSystem>();
        cc = transform.GetComponentInChildren<CapsuleCollider2D>();
        aSource = transform.GetComponentInChildren<AudioSource>();
    }

    /// <summary>
    /// Names other than the eight listed leave pType at its default r1 and keep the prefab sprite.
    /// The sprites array must hold at least eight entries; pr2 takes index 0 and pr1 index 1, while
    /// in every other colour the 1 potion comes first.
    /// </summary>
    public void setType(string name) {
        switch(name) {
            case "py1":
                pType = potionTypes.y1;
                sr.sprite = sprites[6];
                break;
            case "py2":
                pType = potionTypes.y2;
                sr.sprite = sprites[7];
                break;
            case "pg1":
                pType = potionTypes.g1;
                sr.sprite = sprites[4];
                break;
            case "pg2":
                pType = potionTypes.g2;
                sr.sprite = sprites[5];
                break;
            case "pb1":
                pType = potionTypes.b1;
                sr.sprite = sprites[2];
                break;
            case "pb2":
                pType = potionTypes.b2;
                sr.sprite = sprites[3];
                break;
            case "pr1":
                pType = potionTypes.r1;
                sr.sprite = sprites[1];
                break;
            case "pr2":
                pType = potionTypes.r2;
                sr.sprite = sprites[0];
                break;
        }
    }

    void Update() {
        
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Player") {
            Debug.Log("Player enters potion, " + pType);
            switch(pType) {
                case potionTypes.b1:
                case potionTypes.b2:
                    // Each colour plays the particle system on its child named pb, pr, pg or py.
                    transform.Find("pb").GetComponent<ParticleSystem>().Play();
                    break;
                case potionTypes.r1:
                case potionTypes.r2:
                    transform.Find("pr").GetComponent<ParticleSystem>().Play();
                    break;
                case potionTypes.g1:
                case potionTypes.g2:
                    transform.Find("pg").GetComponent<ParticleSystem>().Play();
                    break;
                case potionTypes.y1:
                case potionTypes.y2:
                    transform.Find("py").GetComponent<ParticleSystem>().Play();
                    break;
            }
            aSource.Play();
            // Disabling the sprite and collider stops the potion from triggering again while its
            // sound and particles play; the object itself stays until ClearGame destroys it.
            sr.enabled = false;
            cc.enabled = false;
            gc.TriggerPotion(pType);
        }
    }
}
