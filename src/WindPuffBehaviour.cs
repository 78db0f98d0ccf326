/*
 * Moves a puff in a straight line toward the origin at windspeed. The first frame it starts within
 * 0.5 units of the origin, it takes one health from Countdown. Once it has done that and is more
 * than 20 units out, it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindPuffBehaviour : MonoBehaviour {
	public float windspeed;
	private Vector3 windvel;
	public bool windused;
	public Countdown countdown;

	// Use this for initialization
	void Start () {
		windused = false;
		// Start runs after MakePuff has set the position and windspeed, so the velocity uses those
		// values.
		windvel = Vector3.Normalize(-transform.position)*windspeed;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 previosposition = transform.position;
		transform.position += windvel*Time.deltaTime;
		if(previosposition.magnitude<.5 && !windused)
		{			
            countdown.DecreaseCountdown( 1 );
			windused=true;
		}
		if(windused && previosposition.magnitude>20.0f)	
		{
			Destroy(this.gameObject);
		}
	}
}
