/*
 * Holds a tree's health and wood yield for Axe, and sets isDoneGrowing one second after Start.
 */
using UnityEngine;
using System.Collections;

public class Tree : MonoBehaviour {
    public int health; 
    public int numWood;
    public bool isDoneGrowing;

    IEnumerator DoneGrowing()
    {
        yield return new WaitForSeconds(1);
        isDoneGrowing = true;
    }

	// Use this for initialization
	void Start () {
        StartCoroutine( DoneGrowing() );
	}
}
