/*
 * A spinning pickup that, on its first trigger contact with a layer 10 collider, calls
 * GameManager.Unlock once. It then shrinks away over its sound's length and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class UnlockObjective : MonoBehaviour {
	public AudioClip sound;

	private bool taken;

	void Start ()
	{
		taken = false;
	}
	
	void Update ()
	{
		transform.Rotate (0f, 2f, 0f);
	}

	void OnTriggerEnter2D(Collider2D col) {
		// Unlike Powerup, only layer 10 is accepted here.
		if (!taken && col.gameObject.layer == 10) {
			taken = true;
			GameManager.Unlock();
			StartCoroutine ("PlaySound");
		}
	}

	private IEnumerator PlaySound() { //Shrinks down and gets destroyed while playing audio - depends on audio timer
		float timer = 0f;
		GetComponent<AudioSource> ().PlayOneShot (sound, 0.5f);
		while (timer < sound.length) {
			timer += Time.deltaTime;
			transform.localScale = Vector3.one * ((sound.length - timer) / sound.length);
			yield return null;
		}
		Destroy (gameObject);
	}
}
