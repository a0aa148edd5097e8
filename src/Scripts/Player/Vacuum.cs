/*
 * On Space, plays particles for 30 frames while searching around this object for a layer 11
 * collider. The first one found is pulled in and shrunk over 20 frames, then destroyed. After that
 * the parent PlayerController's attack is changed to that enemy's at.
 */
using UnityEngine;
using System.Collections;

public class Vacuum : MonoBehaviour {
	private PlayerController player;
	private ParticleSystem p;
	private bool animating;

	void Start ()
	{
		player = GetComponentInParent<PlayerController> ();
		p = GetComponent<ParticleSystem> ();
		p.Stop ();
		animating = false;
	}
	
	void Update ()
	{
		transform.Rotate (0f, 0f, 2f);
		if (Input.GetKeyDown (KeyCode.Space)) {
			StartCoroutine ("FindCollisions");
		}
	}

	public void FindCollisions() {
		// Skipped while the player is transforming or a vacuum is already running, so presses
		// during either do nothing.
		if (!player.transforming && !animating) {
			StartCoroutine ("PlayAnimation");
		}
	}

	private IEnumerator PlayAnimation() {
		animating = true;
		p.Play ();
		bool found = false;
		int counter = 0;
		while (counter < 30) {
			counter++;
			if (!found) {
				Collider2D col = null;
				// Tests radii 0.2, 0.4 and so on, up to about 5.8, and stops at the first hit.
				// This makes a closer enemy likely to be picked before a farther one.
				for (float i = 0.2f; i < 6; i += 0.2f) { //Check larger and larger areas around vacuum to test for enemies in range.
					col = Physics2D.OverlapCircle (transform.position, i, 1 << 11);
					if (col != null) {
						GameObject enemy = col.gameObject;
						StartCoroutine (AnimateVacuum (enemy));
						found = true;
						break;
					}
				}
			}
			yield return null;
		}
		p.Stop ();
		animating = false;
	}

	private IEnumerator AnimateVacuum(GameObject e) {
		animating = true;
		EnemyController enemy = e.GetComponent<EnemyController> ();
		// Assumes the target has a CircleCollider2D and an EnemyController.
		e.GetComponent<CircleCollider2D> ().enabled = false; //Turns off collider so it can't do damage to the player in the middle of animating.
		enemy.active = false;
		int counter = 0;
		while (counter < 20) {
			// Scale runs from 19/20 on the first frame down to 0 on the twentieth.
			e.transform.localScale = Vector3.one * ((20 - counter - 1) / 20f);
			float distance = Vector2.Distance(transform.position, e.transform.position);
			e.transform.position = Vector2.Lerp (e.transform.position, transform.position, distance / (20f - counter));
			counter++;
			yield return null;
		}
		// ChangeAttack does nothing if the player is already transforming, so in that case the
		// enemy is destroyed without changing the attack.
		player.ChangeAttack (enemy.at);
		Destroy (e);
		p.Stop ();
		animating = false;
	}
}
