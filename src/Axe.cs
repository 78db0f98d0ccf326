/*
 * Resolves each axe swing that Game opens by setting isChopping: the first trigger contact clears
 * the flag and, by collider name, either damages a Tree or removes an Enemy. A hit tree plays the
 * thud, turns red and loses one health. At zero health it gives its wood to the player, leaves
 * TreeManager's list and is replaced by a particle prefab. A hit enemy leaves EnemyManager's list
 * at once and is swapped for a short destroy animation.
 */
using UnityEngine;
using System.Collections;

public class Axe : MonoBehaviour {
    public Player player;
    public TreeManager treeManager;
    public bool isChopping;
    public GameObject destroyTreePf;
    public EnemyManager enemyManager;
    public GameObject enemyDestroyPf;
	public AudioSource thud;

	// Use this for initialization
	void Start () {
		thud = GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// The wait lets the "Particlize" animation play before its object is removed.
	/// </summary>
	IEnumerator DeleteTree(Animator anim)
    {
        yield return new WaitForSeconds(0.5f);
        Destroy( anim.gameObject );
    }
	
	IEnumerator DeleteEnemy(Animator anim)
    {
        yield return new WaitForSeconds(0.36f);
        Destroy( anim.gameObject );
    }

	// Update is called once per frame
	void Update () {
	
	}

    IEnumerator ChopWood( Tree tree )
    {
        if( tree != null ) {
		thud.Play();
        SpriteRenderer treeSprite = tree.GetComponent<SpriteRenderer>();
        treeSprite.color = Color.red;
        tree.health--;
        if( tree.health <= 0 ) {
            player.AddWood( tree.numWood );
            treeManager.trees.Remove( tree );

            GameObject treeDestroy = (GameObject) Instantiate(destroyTreePf);
            treeDestroy.transform.position = tree.transform.position;
            Animator anim = treeDestroy.GetComponent<Animator>();
            anim.Play("Particlize");

            StartCoroutine( DeleteTree(anim) );
            Destroy(tree.gameObject);
            
        } else {
            // Only a tree that survives the hit goes back to white after half a second. The null
            // check covers a tree that is destroyed during the wait.
            yield return new WaitForSeconds(0.5f);
            if( treeSprite != null ) {
                treeSprite.color = new Color(1, 1, 1);
            }
        }
        }
    }

    IEnumerator AttackEnemy( Enemy enemy )
    {
        if( enemy != null ) {
            enemyManager.enemies.Remove( enemy );
            GameObject enemyDestroy = (GameObject) Instantiate(enemyDestroyPf);
            enemyDestroy.transform.position = enemy.transform.position;
            Destroy(enemy.gameObject);
            Animator anim = enemyDestroy.GetComponent<Animator>();
            anim.Play("EnemyDest");
            StartCoroutine( DeleteEnemy(anim) );
        }
        yield break;
    }

    void OnTriggerStay( Collider col )
    {
        if( isChopping ) {
            // The flag is cleared before the name checks, so one swing reaches at most one
            // collider, even if that collider is neither a tree nor an enemy.
            isChopping = false;
            if( col.name.Contains("Tree") ) {
                Tree tree = col.GetComponent<Tree>();
                StartCoroutine( ChopWood( tree ) );
            } else if( col.name.Contains("Enemy") ) {
                Enemy enemy = col.GetComponent<Enemy>();
                StartCoroutine( AttackEnemy( enemy ) );
            }
        }
    }    
}
