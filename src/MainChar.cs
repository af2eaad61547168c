/*
 * Player body that GameController drives each frame through SetVelocity. SetVelocity sets the
 * Rigidbody2D velocity, the sprite facing, the animator Speed parameter and a run sound. GotKilled
 * plays the death sound and animation only once.
 */
using UnityEngine;

public class MainChar : MonoBehaviour {
    private SpriteRenderer mainCharSprite;
    private Rigidbody2D mainCharSpriteRigidBody;
    private Animator mainCharAnimator;
    private AudioSource mainCharAudioSource;

    private AudioSource aSource;
    public AudioClip deathSound;
    private bool isDead = false;

    private bool isRunning = false;
    private void Awake() {
        // aSource and mainCharAudioSource both hold the first AudioSource on this object.
        aSource = GetComponent<AudioSource>();
        mainCharSprite = GetComponent<SpriteRenderer> ();
        mainCharSpriteRigidBody = GetComponent<Rigidbody2D> ();
        mainCharAnimator = GetComponent<Animator> ();
        mainCharAudioSource = GetComponent<AudioSource> ();
    }

    void Update() {
    }
    
    public void SetVelocity(float velocityX, float velocityY) {
        // Facing changes only for non-zero horizontal velocity, so moving straight up or down, or
        // stopping, keeps the last direction.
        if(velocityX > 0){
			mainCharSprite.flipX = false;	
		}else if(velocityX < 0){
			mainCharSprite.flipX = true;
		}

        mainCharSpriteRigidBody.velocity = new Vector2(velocityX, velocityY);

        float currentSpeed = mainCharSpriteRigidBody.velocity.magnitude;
		mainCharAnimator.SetFloat("Speed", currentSpeed );

        // isRunning makes the run sound start once when speed reaches 0.1 and stop once when it
        // falls below, rather than restarting every frame.
        if (currentSpeed >= 0.1) {
            if(isRunning == false) {
                Debug.Log("StartPlay");
                isRunning = true;
                mainCharAudioSource.Play ();
            }
        } else {
            if(isRunning == true) {
                isRunning = false;
                mainCharAudioSource.Stop();
            }
        }
    }

    public void GotKilled() {
        // isDead limits the sound and animation to the first call, because GameController calls
        // this every frame while the player is dead.
        if(!isDead){
            Debug.Log("Death stuff");
            aSource.PlayOneShot(deathSound);
			mainCharAnimator.SetBool ("Dead", true);
            isDead = true;
        }
    }
}
