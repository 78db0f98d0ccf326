/*
 * Keeps the round stocked with ten trees. Each frame during play it adds trees until ten are
 * listed. Each new tree is a random one of four prefabs, parented here and placed at a random
 * point inside Game's bounds at least 1 unit from everything ProximityToClosest measures.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TreeManager : MonoBehaviour {

    public Camera camera;
    public GameObject bigTreePrefab;
    public GameObject bigTreeBrownPrefab;
    public GameObject smallTreePrefab;
    public GameObject smallTreeBrownPrefab;
    public Game game;
    public List<Tree> trees = new List<Tree>();
    int maxTrees = 10;

	// Use this for initialization
	void Start () {
	}

    void AddTree()
    {
        GameObject prefab = null;
        // The integer Random.Range excludes its maximum, so val is 0 to 3 and each prefab is
        // equally likely.
        int val = Random.Range(0, 4);
        switch( val ) {
            case 0:
                prefab = smallTreePrefab;
                break;
            case 1:
                prefab = smallTreeBrownPrefab;
                break;
            case 2:
                prefab = bigTreePrefab;
                break;
            case 3:
                prefab = bigTreeBrownPrefab;
                break;
        }

        // The new tree is already in the list, so the placement loop below also measures against
        // the position it was instantiated at.
        trees.Add( ((GameObject)Instantiate( prefab )).GetComponent<Tree>() );
        trees.Last().transform.parent = transform;
        (trees.Last().GetComponent<SpriteRenderer>()).sortingOrder = 0;

        Vector3 dropLoc = new Vector3( Random.Range(Game.minX, Game.maxX), Random.Range(Game.minY, Game.maxY), 0);
        while( game.ProximityToClosest( dropLoc ) < 1f ) {
            dropLoc = new Vector3( Random.Range(Game.minX, Game.maxX), Random.Range(Game.minY, Game.maxY), 0);
        }

        trees.Last().gameObject.transform.position = dropLoc;
    }

	// Update is called once per frame
	void Update () {
        if( !Countdown.gameOver && Countdown.started ) {
            // Axe removes chopped trees from the list, so they are replaced on the next frame.
            while( trees.Count < maxTrees ) {
                AddTree();
            }
		}
	}
}
