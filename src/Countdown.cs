/*
 * Runs the round clock and the fire's health. Before the first Fire1 press nothing counts. After
 * it, Update shows the survival time and best time, takes one health every two seconds, and scales
 * the circle from the health. Game's wood deliveries raise health up to 25, while the timer and
 * wind puffs lower it. At zero, the static gameOver flag halts the other scripts, a better time is
 * saved under "score", and the level reloads behind a black screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Countdown : MonoBehaviour {
    public GameObject gameOverText;
    public Text timeText;
    public float time;
    public GameObject black;
    private float lastDecreaseTime;
    public GameObject circle;
    public float startTime;
    private int maxHealth = 25; 
    private int curHealth = 25;
    private float decreaseInterval = 2;
    private bool restarting;
    /// <summary>
    /// started and gameOver are static so other scripts can read them without a reference. Start
    /// resets both because static fields keep their values across the level reload.
    /// </summary>
    public static bool started = false;
	private float oldHiScore;
	public Text hiScoreText;
	public GameObject title;

    public static bool gameOver = false;

    // Use this for initialization
    void Start () {
        lastDecreaseTime = Time.time;
        gameOver = false;
        restarting = false;
        started = false;
        startTime = Time.time;
		oldHiScore = PlayerPrefs.GetFloat("score",0);
        timeText.text = "Time: " + 0;
		hiScoreText.text = "Best Time: " + oldHiScore;
	}
	
    public void IncreaseCountdown( int numWood ) 
    {
        // Health is capped at maxHealth: at 20 health, delivering 8 wood gives 25, not 28.
        curHealth = Mathf.Min( curHealth + numWood, maxHealth );
    }

    IEnumerator ReloadLevel()
    {
        black.SetActive(true);
        yield return new WaitForSeconds( 1 );
        Application.LoadLevel("Game");

    }

    public void DecreaseCountdown( int numWood ) 
    {
        curHealth -= numWood;
        if( curHealth <= 0 ) {
            gameOver = true;
			if(time > oldHiScore) {
				PlayerPrefs.SetFloat("score", time);
				PlayerPrefs.Save ();
			}
            restarting = true;
            StartCoroutine( ReloadLevel() );
        }
    }

	// Update is called once per frame
	void Update () {	
        if( !started ) {
            // startTime and lastDecreaseTime follow the clock until the player starts, so survival
            // time and the fire's burning count from the first Fire1 press.
            startTime = Time.time;
            lastDecreaseTime = Time.time;
            if( Input.GetButtonDown("Fire1") ) {
                title.SetActive(false);
                started = true;
            }
        }
        else if(!gameOver) {
            time = Time.time - startTime;
            timeText.text = "Time: " + (time);
			hiScoreText.text = "Best Time: " + Mathf.Max( (Time.time-startTime), oldHiScore );
            // At one health per 2 seconds, a full 25 lasts about 50 seconds with no wood added and
            // no wind.
            if( Time.time - lastDecreaseTime > decreaseInterval ) {
                lastDecreaseTime = Time.time;
                DecreaseCountdown(1);
            }

            // The square roots make the circle's area follow health. Full health gives about 14.1
            // by 11.0, and a quarter of full health gives about 7.1 by 5.5.
            float w = Mathf.Sqrt( (float)curHealth / maxHealth * 200 );
            float h = Mathf.Sqrt( (float)curHealth / maxHealth * 120 );
            circle.transform.localScale = new Vector3( w, h, 1);
        }
	}
}
