/*
 * Sets the play bounds from the camera and drives chopping and wood delivery. A Fire1 press at
 * least 1.1 seconds after the last one plays a delayed woosh and runs Chop. Chop raises the
 * player's axe animation and opens the Axe hit window from 0.7 to 1.0 seconds. Each frame, a
 * player carrying wood within 2 units of the fire location hands all of it to Countdown, a sound
 * plays, and the fire holder pulses in scale through DOTween.
 */
using UnityEngine;
using DG.Tweening;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour {
    public TreeManager treeManager;
    public Player player;
    public Countdown countdown;
    public GameObject fireLocation;
    public EnemyManager enemyManager;
    public GameObject fireHolder;
    public Animator playerAnim;
    public static float minX, maxX;
    public static float minY, maxY;
    public Axe axe;
    float lastChopTime = -1;
    public AudioSource woosh;
	public AudioSource dropWood;

    /// <summary>
    /// Returns the distance to the nearest tree, enemy, the player or the fire location. The player
    /// and the fire are always measured, so the result is never float.MaxValue.
    /// </summary>
    public float ProximityToClosest(Vector3 position)
    {
        float dist = float.MaxValue;
        foreach( Tree t in treeManager.trees ) {
            float newDist = Vector3.Distance(t.gameObject.transform.position, position);
            dist = Mathf.Min(newDist, dist);
        }
        foreach( Enemy e in enemyManager.enemies ) {
            float newDist = Vector3.Distance(e.gameObject.transform.position, position);
            dist = Mathf.Min(newDist, dist);
        }

        float newDist2 = Vector3.Distance(player.gameObject.transform.position, position);
        dist = Mathf.Min(newDist2, dist);

        float newDist3 = Vector3.Distance(fireLocation.transform.position, position);
        dist = Mathf.Min(newDist3, dist);

        return dist;
    }
    
    // Use this for initialization
	void Start () {
        // These are the half-extents of the orthographic view: with size 5 on a 1600x900 screen, x
        // spans about -8.89 to 8.89 and y spans -5 to 5. height * Screen.width is a float, so the
        // division does not truncate.
        float height = camera.orthographicSize;
        float width = height * Screen.width / Screen.height;
        minX = -width;
        maxX = width;
        minY = -height;
        maxY = height;
        AudioSource[] sources = GetComponents<AudioSource>();
        woosh = sources[0];
		dropWood = sources[1];
	}

    IEnumerator Chop()
    {
        playerAnim.SetBool("axeMode", true);
        yield return new WaitForSeconds(0.7f);

        axe.isChopping = true;
        yield return new WaitForSeconds(0.3f);
        axe.isChopping = false;
        playerAnim.SetBool("axeMode", false);
        yield break;
    }

	// Update is called once per frame
	void Update () {
        if( !Countdown.gameOver && Countdown.started ) {
            // The 1.1 second gap is longer than Chop's 1.0 seconds, so a new chop never starts
            // while one is still running.
            if( lastChopTime < 0 || Time.time - lastChopTime > 1.1f ) {
                if( Input.GetButtonDown("Fire1") ) {
                	woosh.PlayDelayed(0.35f);
                    lastChopTime = Time.time;
                    StartCoroutine( Chop() );
                }
            }

            if( player.woodCarried > 0 ) {
                if( Vector3.Distance(fireLocation.transform.position, player.gameObject.transform.position) < 2 ) {
                    countdown.IncreaseCountdown( player.ReleaseWood() );
					dropWood.Play ();
                    // The holder grows to 1.5 over one second, and then the completion callback
                    // shrinks it back to 1 over another second.
                    fireHolder.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1f ).OnComplete( () => {
                        fireHolder.transform.DOScale(new Vector3(1f, 1f, 1f), 1f );
                       } );
                }
            }
        }
	}
}
