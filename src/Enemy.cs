/*
 * Moves an enemy toward the player on the z=0 plane while a round is running, picking one of three
 * headings each frame from the enemy's and the player's positions as seen from the world origin.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
    public float speed = 3.0f;
    public float moveMethodThresh = 0.3f;
    public GameObject player;
    public GameObject fireLoc;

    private CharacterController controller;

	// Use this for initialization
	void Start () {
        controller = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);

        if( !Countdown.gameOver && Countdown.started ) {
            Vector3 A = transform.position;
            Vector3 N = player.gameObject.transform.position;
            // AN is the angle at the origin between enemy and player, and distLoc is the enemy's
            // distance from the line through the origin and the player. Close to the origin on the
            // far side, the enemy moves along the part of N perpendicular to A. Near the line it
            // heads straight for the player, and otherwise it heads for the midpoint N/2.
            float AN = Vector3.Angle( A, N );
            float distLoc = A.magnitude * Mathf.Sin(AN * Mathf.PI / 180);
            if( AN > 90 && A.magnitude < 1.5 ) {
                controller.Move( Vector3.Normalize( Vector3.ProjectOnPlane(N, A) ) * speed * Time.deltaTime );
            } else if( distLoc < moveMethodThresh ) {
			    controller.Move( Vector3.Normalize( N - A ) * speed * Time.deltaTime );
            } else {
			    controller.Move( Vector3.Normalize( (N/2) - A ) * speed * Time.deltaTime );
            }
        }
	}
	   
} 
