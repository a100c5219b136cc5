/*
 * Pickup that, while active, rewards a touching Player with particles, disappearance and 1 to 3
 * extra shots on its originPlayer, then reactivates five seconds after all colliders leave.
 */
using System.Collections;
using UnityEngine;

public class PowerUp : MonoBehaviour {

	/// <summary>
	/// Counts every overlapping collider, players or not; reactivation waits for zero.
	/// </summary>
	private int insideTrigger;
	public ParticleSystem spawnParticles;
	public Renderer powerUpRenderer;
	bool active = true;

	AudioSource audioSource;
	Coroutine coolDownRoutine;

	void Awake(){
		audioSource = GetComponent<AudioSource> ();
	}

	void OnTriggerEnter (Collider other) {

		insideTrigger ++;

		if (active) {

			if (other.gameObject.GetComponent<CloneTillYouAreGone.Player> () != null) {
				CloneTillYouAreGone.Player p = other.gameObject.GetComponent<CloneTillYouAreGone.Player> ();

				spawnParticles.Play ();
				active = false;
				powerUpRenderer.enabled = false;
				gameObject.layer = 0;

				if (!p.isClone) {
					audioSource.Play ();
				}

				// Integer Random.Range excludes its upper bound, giving 1, 2 or 3.
				p.originPlayer.shots += Random.Range (1, 4);

			}

		}

	}

	void OnTriggerExit (Collider other){

		insideTrigger--;

		if (insideTrigger == 0) {
			if (coolDownRoutine == null) {
				coolDownRoutine = StartCoroutine (Reactivate ());
			} else {
				// Restarting makes the five seconds count from the latest exit.
				StopCoroutine (coolDownRoutine);
				coolDownRoutine = StartCoroutine (Reactivate ());
			}

		}
		
	}

	IEnumerator Reactivate (){

		yield return new WaitForSeconds (5);
		spawnParticles.Play ();
		active = true;
		powerUpRenderer.enabled = true;
		gameObject.layer = LayerMask.NameToLayer("PowerUp");

	}


}
