using UnityEngine;

public class FireExtinguish : MonoBehaviour {
	public GameObject fire;
	public ParticleSystem.Particle asheParticle;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Once the game is over the fire sprite is hidden.
        if( Countdown.gameOver ) {
			fire.renderer.enabled = false;
		}
	}
}
