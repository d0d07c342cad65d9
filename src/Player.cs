using UnityEngine;

/// <summary>
/// The rider. A run meets coins and enemies here: a coin counts for the run and the stored total,
/// and the first enemy hit ends the run.
/// </summary>
public class Player : MonoBehaviour {

	public bool IsDead = false;

	public void OnTriggerEnter (Collider other){
		if (other.tag == "Coin") {
			other.gameObject.SetActive (false);
			GameObject.Find ("GameManager").GetComponent<GameManager> ().CoinsCount++;
			PlayerPrefs.SetInt ("CoinCount", PlayerPrefs.GetInt ("CoinCount") + 1);
			GameObject.Find ("GameManager").GetComponent<GameManager> ().TriggerCoin ();
		}
	}

	public void OnCollisionEnter (Collision collision){
		if (collision.gameObject.tag == "Enemy" && IsDead == false) {
			IsDead = true;
			GameObject.Find ("GameManager").GetComponent<GameManager> ().SetDead ();
		}
	}
}
