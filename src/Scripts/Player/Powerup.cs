/*
 * A spinning pickup that acts once when a collider on layer 10 or 11 enters its trigger. It
 * applies its effect, scaled by value, to that object's Entity, then shrinks to nothing over the
 * length of its sound and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Powerup : MonoBehaviour {
	public enum Type
	{
		Healing,
		Attack,
		HPBoost,
		Defense,
		Speed
	}
	public Type type;
	public int value;
	public AudioClip sound;

	/// <summary>
	/// Set on the first accepted contact, so later contacts during the shrink are ignored.
	/// </summary>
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
		if (!taken) {
			if (col.gameObject.layer == 10 || 
				col.gameObject.layer == 11) {
				taken = true;
				GetComponent<AudioSource> ().PlayOneShot (sound);
				switch (type) {
				case Type.Healing:
					{
						col.gameObject.GetComponent<Entity> ().Heal (value);
						break;
					}
				case Type.Attack:
					{
						// Attack and Speed go through TempPowerup, while HPBoost and Defense add
						// value straight to the Entity's fields.
						col.gameObject.GetComponent<Entity> ().TempPowerup (Type.Attack, value);
						break;
					}
				case Type.HPBoost:
					{
						col.gameObject.GetComponent<Entity> ().startingHP += value;
						break;
					}
				case Type.Defense:
					{
						col.gameObject.GetComponent<Entity> ().defense += value;
						break;
					}
				case Type.Speed:
					{
						col.gameObject.GetComponent<Entity> ().TempPowerup (Type.Speed, value);
						break;
					}
				}
				StartCoroutine ("PlaySound");
			}
		}
	}

	private IEnumerator PlaySound() { //Shrinks down and gets destroyed while playing audio - depends on audio timer
		float timer = 0f;
		GetComponent<AudioSource> ().PlayOneShot (sound, 0.3f);
		while (timer < sound.length) {
			timer += Time.deltaTime;
			// Scale falls linearly to zero; for a 2 s clip, timer 0.5 gives a scale of 0.75.
			transform.localScale = Vector3.one * ((sound.length - timer) / sound.length);
			yield return null;
		}
		Destroy (gameObject);
	}
}
