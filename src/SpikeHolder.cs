/*
 * Runs a spike trap that reports player damage to the GameController. startSpikes arms the spike
 * after spikeDelay seconds and starts the "attacking" animation. A hit needs three things at the
 * same moment: the spike armed, the damage window between damageOn and damageOff open, and the
 * player inside the trigger.
 */
using System.Collections;
using UnityEngine;

public class SpikeHolder : MonoBehaviour
{
    public float spikeDelay;
    public GameController gc;
    public Animator animator;
    bool doesDamage;
    bool spikeWorking;
    bool playerInside;
    AudioSource aSource;

    void Awake () {
        animator = GetComponent <Animator> ();
        aSource = GetComponent <AudioSource> ();
    }

    void Start () {

    }
    void Update () {

    }

    public void startSpikes () {
        StartCoroutine (SpikeStarter ());
    }

    /// <summary>
    /// Until this delay ends, spikeWorking stays false, so checkIfDamages ignores any damage window
    /// or player contact.
    /// </summary>
    IEnumerator SpikeStarter () {
        yield return new WaitForSeconds (spikeDelay);
        spikeWorking = true;
        animator.SetBool ("attacking", true);
    }

    /// <summary>
    /// This runs both when the damage window opens and when the player enters, so a hit lands on
    /// whichever of the two happens second, and each call deals damage at most once.
    /// </summary>
    void checkIfDamages () {
        if (!spikeWorking) {
            return;
        }
        if (playerInside && doesDamage && gc != null) {
            gc.PlayerGetsDamaged ();
        }
    }

    public void damageOn () {
        doesDamage = true;
        checkIfDamages ();
        aSource.Play ();
    }

    public void damageOff () {
        doesDamage = false;
    }

    public void spikeLastFrame () {
        if (gc != null) {
            gc.SpikesHappened (transform.position);
        }
    }

    void OnTriggerEnter2D (Collider2D other) {
        if (other.tag == "Player") {
            playerInside = true;
            checkIfDamages ();
        }
    }

    void OnTriggerExit2D (Collider2D other) {
        if (other.tag == "Player") {
            playerInside = false;
        }
    }
}
