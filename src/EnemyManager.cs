/*
 * Spawns enemies during a round: the first at once, then at most one every five seconds while
 * fewer than 100 are listed. Each appears at a random point inside Game's bounds, redrawn until it
 * is at least 2 units from every tree, enemy, the player and the fire location.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyManager : MonoBehaviour {
    public List<Enemy> enemies;
    public GameObject enemyPrefab;
    private float lastSpawnedEnemy = -1f;
    public GameObject player;
    public GameObject fireLoc;
    public Game game;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if( !Countdown.gameOver && Countdown.started ) {

            if( lastSpawnedEnemy < 0 || Time.time - lastSpawnedEnemy > 5f) {
                if( enemies.Count < 100 ) {
                    lastSpawnedEnemy = Time.time;

                    Vector3 dropLoc = new Vector3( Random.Range(Game.minX, Game.maxX), Random.Range(Game.minY, Game.maxY), 0);
                    // The loop has no attempt limit and ends only when a point 2 units clear is
                    // drawn.
                    while( game.ProximityToClosest( dropLoc ) < 2f ) {
                        dropLoc = new Vector3( Random.Range(Game.minX, Game.maxX), Random.Range(Game.minY, Game.maxY), 0);
                    }
                    // The player and fire references are written onto the prefab itself, so every
                    // instance copies them when it is instantiated.
                    Enemy enemyPf = enemyPrefab.GetComponent<Enemy>();
                    enemyPf.fireLoc = fireLoc;
                    enemyPf.player = player;

                    enemies.Add( ((GameObject)Instantiate( enemyPrefab )).GetComponent<Enemy>() );

                    enemies.Last().transform.position = dropLoc;
                }
            }
        }
	}
}
