/*
 * Drives a spawned enemy: an optional random bicycle look at Start, steady motion along +z, and
 * removal on touching a trigger tagged EnemyRemove.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

	[SerializeField]
	GameObject _player;

	[SerializeField]
	GameObject[] WheelsFront;
	[SerializeField]
	GameObject[] WheelsBack;
	[SerializeField]
	GameObject[] Frame;
	[SerializeField]
	bool isBicycle;

	/// <summary>
	/// Bicycles enable one random front wheel, back wheel and frame each, so all three arrays need
	/// at least one element.
	/// </summary>
	void Start () {
		if (isBicycle == true) {
			int FrontWheelChance = Random.Range (0, WheelsFront.Length);
			int BackWheelChance = Random.Range (0, WheelsBack.Length);
			int FrameChance = Random.Range (0, Frame.Length);
			WheelsFront[FrontWheelChance].SetActive(true);
			WheelsBack[BackWheelChance].SetActive(true);
			Frame[FrameChance].SetActive(true);
		}
	}
	
	void FixedUpdate () {
		// Inside FixedUpdate Time.deltaTime is the fixed step, so this moves the object 20 units
		// per second of game time.
		gameObject.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z + Time.deltaTime * 20);
	}

	public void OnTriggerEnter (Collider other){
		if (other.tag == "EnemyRemove") {
			Destroy (gameObject);
		}
	}
}
