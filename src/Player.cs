/*
 * Moves the player during a round from keyboard or gamepad input, slowed by carried wood and kept
 * inside Game's bounds, and holds still while the axe animation is up. It also keeps the wood
 * count that Axe adds to and Game empties at the fire.
 */
using UnityEngine;

using UnityEngine.UI;

public class Player : MonoBehaviour {
    
    public Text woodLabel;

    /// <summary>
    /// Start always picks keys, and Update's switch has cases only for keys and xboxW.
    /// </summary>
    public enum controlScheme { keys, xboxW, xboxM };

    public int woodCarried = 0;
    public int maxWood;
    public float moveX = 0;
    public float moveY = 0;
	public float xKey = 0;
	public float yKey = 0;

    private Animator animator;
    public CharacterController controller;
    
    public controlScheme scheme;

	// Use this for initialization
	void Start () {
        controller = GetComponent<CharacterController>();
        controller.detectCollisions = true;

        animator = GetComponent<Animator>();
        scheme = controlScheme.keys;
	}
	
    public void AddWood(int numWood) 
    {
        woodCarried += numWood;
        woodLabel.text = "Wood carried " + woodCarried;
    }

    /// <summary>
    /// Returns everything carried and resets the count to zero. With nothing carried it returns 0
    /// and leaves the label as it is.
    /// </summary>
    public int ReleaseWood()
    {
        if( woodCarried > 0 ) {
            int result = woodCarried;
            woodCarried = 0;
            woodLabel.text = "Wood carried " + woodCarried;
            return result;
        }
        return 0;
    }

	// Update is called once per frame
	void Update () {
		Debug.Log (xKey);
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        if( !Countdown.gameOver && Countdown.started ) {
            // Speed per second starts at 3.5 and drops 0.16 per piece of wood, with a floor of
            // 0.3. For example, 10 wood gives 1.9, and 20 or more gives 0.3.
            float speed = Time.deltaTime * Mathf.Max( 0.3f, 3.5f - woodCarried * 0.16f );

			//KEYBOARD
			 if( Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) {
                // Right or D wins over left when both are held, and up wins over down the same
                // way.
                xKey = 1;
            } else if( Input.GetKey (KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) {
                xKey = -1;
			} else {
				xKey = 0;
			}

			if ( Input.GetKey (KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) {
                yKey = 1;
            } else if ( Input.GetKey (KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
                yKey = -1;
			} else {
				yKey = 0;
			}

			switch( scheme ) {
				case controlScheme.keys:
					moveX = xKey*speed;
					moveY = yKey*speed;
					break;
				case controlScheme.xboxW:
					moveX = Input.GetAxis("Horizontal") * speed;
					// The vertical axis is inverted in this scheme.
					moveY = -Input.GetAxis("Vertical") * speed;
					break;
			}

			//Block from moving outside of bounds
            if( transform.position.x < Game.minX && moveX < 0 ) {
                moveX = 0;
            }
            if( transform.position.x > Game.maxX && moveX > 0 ) {
                moveX = 0;
            }
            if( transform.position.y < Game.minY && moveY < 0) {
                moveY = 0;
            }
            if( transform.position.y > Game.maxY && moveY > 0) {
                moveY = 0;
            }

            Vector3 res = new Vector3(moveX, moveY, 0);
            // Steps under 0.03 units are ignored, and movement is blocked while axeMode is set
            // during Chop.
            if (res.magnitude > 0.03f && !( animator.GetBool("axeMode")) ) {
                controller.Move(res);
                animator.SetBool("moving", true);
            } else {
                animator.SetBool("moving", false);
            }
                
            // Flipping the x scale turns the sprite toward its horizontal movement. When moveX is
            // zero, the sprite keeps its current facing.
            if( (moveX < 0 && transform.localScale.x > 0) || (moveX > 0  && transform.localScale.x < 0) ) {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }
        }

    }
}
