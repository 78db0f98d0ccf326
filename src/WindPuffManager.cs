/*
 * Sends wind in bursts. After a wait of 5 seconds the first time, and 3 to 6 whole seconds after
 * that, it spawns windSpawnNumber puffs over one second. All puffs in a burst share one random
 * angle on an ellipse with half-axes xd and yd and one random speed between 1 and 3. It then draws
 * new values and waits again.
 */
using UnityEngine;
using System;


public class WindPuffManager : MonoBehaviour {		
	public Countdown countdown;
	public GameObject windpuff;
	float timer;
	float windSpawnTimer;
	float windSpawnStateLength;
	float windSpawnDir;
	int windSpawnNumber;
	int puffnum;
	float windSpeed;	
	public float xd;
	public float yd;
	
	// Use this for initialization
	void Start () {
		timer = 0;            
		windSpawnTimer = 5; 
		windSpeed = UnityEngine.Random.Range(1f,3f);            
		windSpawnStateLength = 1;        
		windSpawnDir = UnityEngine.Random.Range(0, 2 * Mathf.PI); 
		windSpawnNumber = 3;          
		puffnum = 0;
	}
	
	void MakePuff(float th, float v) {
		Vector3 windPos = new Vector3(Mathf.Cos(th)*xd, Mathf.Sin(th)*yd, 0);
		WindPuffBehaviour w = ((GameObject)Instantiate( windpuff )).GetComponent<WindPuffBehaviour>();
		w.gameObject.transform.position = windPos;
		w.countdown = countdown;
		w.windspeed=v;		
	}
	
	// Update is called once per frame
	void Update () {		
		timer += Time.deltaTime;		
		if (timer > windSpawnTimer) {
			if (timer < windSpawnTimer + windSpawnStateLength) {				
				// Puff k is due once timer passes windSpawnTimer plus k/3 of the state length.
				// With a wait of 5 and a length of 1, puffs go out after 5, 5.33 and 5.67 seconds,
				// at most one per frame.
				if (timer > windSpawnTimer + windSpawnStateLength*puffnum/windSpawnNumber) {					
					MakePuff(windSpawnDir, windSpeed);
					puffnum++;
				}
			}
			else {
				timer = 0;
				// This is the integer overload, so the wait is 3, 4, 5 or 6 seconds.
				windSpawnTimer = UnityEngine.Random.Range(3, 7);
				windSpawnDir = UnityEngine.Random.Range(0, 2 * Mathf.PI);
				windSpeed = UnityEngine.Random.Range(1f,3f);
				puffnum = 0;
			}
		}
	}	
}
