/*
 * Fills one road segment in Start by enabling prebuilt children assigned in the inspector: a road
 * variant, lamps and houses, and, when isSpawned is true, possibly a Shlagbaum, enemies, a sign
 * and coins. Nothing is instantiated. State is shared with the scene's GameManager: MetersScore is
 * read once and raises the odds with distance, SpawnFonar cycles across segments, and
 * dontSpawnEnemies suppresses enemies, signs and coins while it is set.
 */
using UnityEngine;

public class CoinSpawner : MonoBehaviour {

	[SerializeField]
	private GameObject RoadMain;
	[SerializeField]
	private GameObject RoadRail;
	[SerializeField]
	private GameObject RoadCross;
	[SerializeField]
	private GameObject BenchBucket;
	[SerializeField]
	private GameObject BenchBucketRight;
	[SerializeField]
	private GameObject Fonar1;
	[SerializeField]
	private GameObject Fonar2;
	[SerializeField]
	private Transform[] CoinSpawnPoints;
	[SerializeField]
	private GameObject[] Signs;
	[SerializeField]
	private GameObject GoldenCoin;
	[SerializeField]
	private GameObject EnemyRight;
	[SerializeField]
	private GameObject EnemyLeft;
	[SerializeField]
	private GameObject BikerRight;
	[SerializeField]
	private GameObject BikerLeft;
	/// <summary>
	/// Read only in Start, so it has to be set before Start runs to have any effect.
	/// </summary>
	public bool isSpawned = false;
	[SerializeField]
	private GameObject ShlagbaumLeft;
	[SerializeField]
	private GameObject ShlagbaumRight;
	[SerializeField]
	private GameObject[] HouseLeft;
	[SerializeField]
	private GameObject[] HouseRight;
	private float _meters;

	/// <summary>
	/// Enables one of the two Shlagbaum objects with equal odds and turns the segment into a rail
	/// crossing. RoadRail replaces whichever road Start enabled, and the parent of each side's
	/// first house is hidden. Raising dontSpawnEnemies skips the enemy block here and in later
	/// segments until something clears the flag.
	/// </summary>
	private void SpawnShlagbaum(){
		switch (Random.Range(0, 2)) {
			case 0:
				ShlagbaumLeft.SetActive (true);
				GameObject.Find ("GameManager").GetComponent<GameManager> ().dontSpawnEnemies = true;
				RoadRail.SetActive (true);
				RoadCross.SetActive (false);
				RoadMain.SetActive (false);
				HouseRight[0].transform.parent.gameObject.SetActive (false);
				HouseLeft[0].transform.parent.gameObject.SetActive (false);
				break;
			case 1:
				ShlagbaumRight.SetActive (true);
				GameObject.Find ("GameManager").GetComponent<GameManager> ().dontSpawnEnemies = true;
				RoadRail.SetActive (true);
				RoadCross.SetActive (false);
				RoadMain.SetActive (false);
				HouseRight[0].transform.parent.gameObject.SetActive (false);
				HouseLeft[0].transform.parent.gameObject.SetActive (false);
				break;
		}
	}
	void Start () {
		_meters = GameObject.Find("GameManager").GetComponent<GameManager> ().MetersScore;
		// Draws 0 to 17 of 0..19 give the main road (18 in 20), and 18 or 19 give the crossing
		// road; exactly one of the two is enabled.
		int _chance = Random.Range (0, 20);
		if (_chance <= 17) {
			RoadMain.SetActive (true);
		}
		if (_chance > 17) {
			RoadCross.SetActive (true);
		}

		// SpawnFonar steps 0, 1, 2, 4 and back to 0 across consecutive segments, so each run of
		// four segments gets Fonar1, nothing, Fonar2, nothing. Any other value matches no case and
		// is left unchanged.
		switch(GameObject.Find("GameManager").GetComponent<GameManager>().SpawnFonar){
		case 0:
			Fonar1.SetActive (true);
			GameObject.Find ("GameManager").GetComponent<GameManager> ().SpawnFonar = 1;
			break;
		case 1:
			GameObject.Find ("GameManager").GetComponent<GameManager> ().SpawnFonar = 2;
			break;
		case 2:
			Fonar2.SetActive (true);
			GameObject.Find ("GameManager").GetComponent<GameManager> ().SpawnFonar = 4;
			break;

		case 4:
			GameObject.Find ("GameManager").GetComponent<GameManager> ().SpawnFonar = 0;
			break;
		}

		// Of the draws 0 to 5, cases 0, 1 and 4 put a house on both sides (3 in 6), 2 puts one
		// only on the right, 3 only on the left, and 5 puts none.
		switch(Random.Range(0, 6)){
		case 0:
			HouseLeft [Random.Range (0, HouseLeft.Length)].SetActive (true);
			HouseRight [Random.Range (0, HouseRight.Length)].SetActive (true);
			break;

		case 1:
			HouseLeft [Random.Range (0, HouseLeft.Length)].SetActive (true);
			HouseRight [Random.Range (0, HouseRight.Length)].SetActive (true);
			break;

		case 2:
			HouseRight [Random.Range (0, HouseRight.Length)].SetActive (true);
			break;

		case 3:
			HouseLeft [Random.Range (0, HouseLeft.Length)].SetActive (true);
			break;

		case 4:
			HouseLeft [Random.Range (0, HouseLeft.Length)].SetActive (true);
			HouseRight [Random.Range (0, HouseRight.Length)].SetActive (true);
			break;
		}

		if (isSpawned == true) {
			int SignChance;
			int CoinCount;
			int CoinRandomPoint;
			int RandomEnemy;
			// Shlagbaum odds per segment are 1 in 30 up to 50 m, 1 in 23 up to 150, 1 in 17 up to
			// 250, then 1 in 14. A distance of exactly 50 counts in the lower band.
			if (_meters <= 50) {
				RandomEnemy = Random.Range (0, 30);
				if (RandomEnemy == 29) {
					SpawnShlagbaum ();
				}
			}
			if (_meters > 50 && _meters <= 150) {
				RandomEnemy = Random.Range (0, 23);
				if (RandomEnemy == 21) {
					SpawnShlagbaum ();
				}
			}
			if (_meters > 150 && _meters <= 250) {
				RandomEnemy = Random.Range (0, 17);
				if (RandomEnemy == 16) {
					SpawnShlagbaum ();
				}
			}
			if (_meters > 250) {
				RandomEnemy = Random.Range (0, 14);
				if (RandomEnemy == 13) {
					SpawnShlagbaum ();
				}
			}

			// Read after the Shlagbaum roll, so a Shlagbaum raised just above already keeps this
			// segment free of enemies, signs and coins.
			if (GameObject.Find ("GameManager").GetComponent<GameManager> ().dontSpawnEnemies == false) {
				// Up to 80 m, draws 1 to 4 of 0..19 each enable one of the four objects, so 4 in
				// 20 segments get one.
				if (_meters <= 80) {
					switch (Random.Range (0, 20)) {
					case 1:
						EnemyRight.SetActive (true);
						break;
					case 2:
						EnemyLeft.SetActive (true);
						break;
					case 3:
						BikerLeft.SetActive (true);
						break;
					case 4:
						BikerRight.SetActive (true);
						break;
					}
				}
				// One third of segments spawn, split evenly between Enemy and Biker.
				if (_meters > 80 && _meters <= 150) {
					switch (Random.Range (0, 24)) {
					case 1:
						EnemyRight.SetActive (true);
						break;
					case 2:
						EnemyRight.SetActive (true);
						break;
					case 3:
						EnemyLeft.SetActive (true);
						break;
					case 4:
						EnemyLeft.SetActive (true);
						break;
					case 5:
						BikerLeft.SetActive (true);
						break;
					case 6:
						BikerRight.SetActive (true);
						break;
					case 7:
						BikerLeft.SetActive (true);
						break;
					case 8:
						BikerRight.SetActive (true);
						break;
					}
				}
				// Half of segments spawn, with six Enemy and six Biker outcomes.
				if (_meters > 150 && _meters <= 250) {
					switch (Random.Range (0, 24)) {
					case 1:
						EnemyRight.SetActive (true);
						break;
					case 2:
						EnemyRight.SetActive (true);
						break;
					case 3:
						EnemyLeft.SetActive (true);
						break;
					case 4:
						EnemyLeft.SetActive (true);
						break;
					case 5:
						EnemyRight.SetActive (true);
						break;
					case 6:
						EnemyLeft.SetActive (true);
						break;
					case 7:
						BikerRight.SetActive (true);
						break;
					case 8:
						BikerLeft.SetActive (true);
						break;
					case 9:
						BikerRight.SetActive (true);
						break;
					case 10:
						BikerLeft.SetActive (true);
						break;
					case 11:
						BikerRight.SetActive (true);
						break;
					case 12:
						BikerLeft.SetActive (true);
						break;
					}
				}
				// Draws 1 to 8 of 0..9 spawn, so 8 in 10 segments get one, using only the Enemy
				// objects.
				if (_meters > 250) {
					switch (Random.Range (0, 10)) {
					case 1:
						EnemyRight.SetActive (true);
						break;
					case 2:
						EnemyRight.SetActive (true);
						break;
					case 3:
						EnemyLeft.SetActive (true);
						break;
					case 4:
						EnemyLeft.SetActive (true);
						break;
					case 5:
						EnemyRight.SetActive (true);
						break;
					case 6:
						EnemyLeft.SetActive (true);
						break;
					case 7:
						EnemyLeft.SetActive (true);
						break;
					case 8:
						EnemyRight.SetActive (true);
						break;
					}
				}

				// One sign in 6 segments.
				SignChance = Random.Range (0, 6);
			
				if (SignChance == 0) {
					Signs [Random.Range (0, Signs.Length)].SetActive (true);
				}

				// Coins need 4 in 10 and then 11 in 20, about 22 in 100 overall. CoinCount is then
				// 0, 1 or 2, and the same point can be drawn twice, so at most two distinct points
				// appear.
				if (Random.Range (0, 10) < 4) {
					RandomEnemy = Random.Range (0, 20);
					if (RandomEnemy <= 10) {
						CoinCount = Random.Range (0, 3);
						for (int i = 0; i < CoinCount; i++) {
							CoinRandomPoint = Random.Range (0, CoinSpawnPoints.Length);
							CoinSpawnPoints [CoinRandomPoint].gameObject.SetActive (true);
						}
					}
				}
			}

		}
	}


}
