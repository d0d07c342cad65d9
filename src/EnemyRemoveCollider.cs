/*
 * Keeps this trigger 14 units ahead of the player along z on every physics step, while holding its
 * own x and y.
 */
using UnityEngine;

public class EnemyRemoveCollider : MonoBehaviour {

	[SerializeField]
	GameObject _player;

	void Start () {
	}
	
	void FixedUpdate () {
		gameObject.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, _player.transform.position.z + 14);
	}
}
