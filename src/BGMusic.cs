using UnityEngine;

public class BGMusic : MonoBehaviour {
	public AudioSource gameLoop;

	// Use this for initialization
	void Start () {
		// The first AudioSource on this object is taken as the looping track, so component order
		// matters.
		AudioSource[] sources = GetComponents<AudioSource>();
        gameLoop = sources[0];
        gameLoop.loop = true;
	}
	
	// Update is called once per frame
	void Update () {
		// Music starts only after the title is dismissed, and restarts if it ever stops.
		if(Countdown.started && !(gameLoop.isPlaying))
			gameLoop.Play();
	}
}
