/*
 * Clears GameManager.dontSpawnEnemies when the object named Player collides with this one, so
 * segments spawned afterwards can place enemies again.
 */
using UnityEngine;

public class EnemySetActiveAfterCollide : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	
	}

	public void OnCollisionEnter(Collision collision){
		Debug.Log ("JUST COLLIDED !");
	 	if(collision.gameObject.name == "Player")
		{
			Debug.Log ("COLLIDED WITH PLAYER!");
			GameObject.Find ("GameManager").GetComponent<GameManager> ().dontSpawnEnemies = false;
		}
	}

}
