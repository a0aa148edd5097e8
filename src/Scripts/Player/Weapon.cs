using UnityEngine;

/// <summary>
/// Damage carrier for projectiles; the spawner sets parent and damage.
/// </summary>
public class Weapon : MonoBehaviour {
	[HideInInspector] public GameObject parent; //Parent that fired this object
	public GameManager.AttackType type; //Attack type that fired this weapon

	[HideInInspector] public float damage = 1f;

	void Start ()
	{
		
	}
	
	void Update ()
	{
		// Unity's null check also covers a destroyed parent, so projectiles vanish with their
		// shooter.
		if (parent == null) { //Destroy self if parent no longer exists
			Destroy (gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D col) {
		Entity e = col.gameObject.GetComponent<Entity> ();
		if (e != null) {
			e.Attack (damage);
			if (type != GameManager.AttackType.Freeze) { //Freeze attack is not destroyed on hit
				Destroy (gameObject);
			}
		} else if (col.gameObject.layer == 9 && type != GameManager.AttackType.Freeze) {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Freeze also deals damage on every physics step of contact, so its damage grows with contact
	/// time.
	/// </summary>
	void OnCollisionStay2D(Collision2D col) { //Freeze attack also uses a separate function
		if (type == GameManager.AttackType.Freeze) {
			Entity e = col.gameObject.GetComponent<Entity> ();
			if (e != null) {
				e.Attack (damage);
			}
		}
	}
}
