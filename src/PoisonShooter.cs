/*
 * Hazard that, once GameController calls StartPoison, waits shootDelay seconds and then spawns a
 * PoisonBolt as its child every shootInterval seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonShooter : MonoBehaviour {
    public GameController gc;
    public float shootDelay = 1f;
    public float shootInterval = 3f;
    private bool shooterWorking = false;
    public GameObject poisonBolt;
    void Start() {

    }

    void Update() {
    }

    public void StartPoison() {
        StartCoroutine(PoisonStarter());
    }

    private void ShootPoison() {
        // The bolt is parented to the shooter at local (0.5, -0.4), so it moves with the shooter,
        // and it receives the same gc so it can report hits.
        GameObject newBolt = Instantiate(poisonBolt, new Vector3(0, 0, 0), Quaternion.identity);
        newBolt.transform.parent = gameObject.transform;
        newBolt.transform.localPosition = new Vector3(0.5f, -0.4f, 0);
        newBolt.GetComponent<PoisonBolt>().gc = gc;
    }

    
    private IEnumerator PoisonStarter() {
        yield return new WaitForSeconds(shootDelay);
        shooterWorking = true;
        // The state is checked before each shot, so firing stops at the first check after the game
        // leaves GAME, for example on the win or loss screen.
        while(gc.currentState == GameController.GameState.GAME) {
            ShootPoison();
            yield return new WaitForSeconds(shootInterval);
        }
    }
}
