using System;
using System.Collections;
using UnityEngine;

public class Entity : MonoBehaviour
{
	public float defense;
	public bool attackUp;
	public bool speedUp;
	public AudioClip deathNoise;

	private bool alive;
	private bool killed;

	[HideInInspector] public float attackUpTimer;
	[HideInInspector] public float speedUpTimer;

	[SerializeField] private float hp;
	public int startingHP = 10;
	public float attack = 1f;

	public float currentHP { get { return hp; } }

	// Use this for initialization
	void Start ()
	{
		// Set hp
		hp = startingHP;

		// Alive boolean
		alive = true;
		killed = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Death animation
		if (!alive && !killed)
		{
			// If it's the player
			if (gameObject.tag == "Player")
			{
				StartCoroutine ("PlayerDeath");
			}
			else
			{
				GetComponent<EnemyController> ().active = false;
				GameManager.spawnLoot (transform.position);
				StartCoroutine ("Die");
			}
			// Set after the first death frame so the death coroutine, loot spawn and controller
			// shutdown run only once, while alive stays false.
			killed = true;
		}

		// Powerup timer
		if (attackUp)
		{
			// The timer is kept in 0..10 and the flag drops when it reaches exactly 0;
			// RemovePowerup watches that flag to undo the bonus.
			attackUpTimer = Mathf.Clamp (attackUpTimer - Time.deltaTime, 0, 10);
			if (attackUpTimer == 0)
			{
				attackUp = false;
			}
		}
		if (speedUp)
		{
			speedUpTimer = Mathf.Clamp (speedUpTimer - Time.deltaTime, 0, 10);
			if (speedUpTimer == 0)
			{
				speedUp = false;
			}
		}

	}

	public void TempPowerup (Powerup.Type type, int value)
	{
		switch (type)
		{
		// case is a derivative of the powerup enum type
		case Powerup.Type.Attack:
			attackUp = true;
			// Picking up the same type again resets the timer to 10 and starts another
			// RemovePowerup. Every waiting coroutine subtracts its own value once the flag clears,
			// so stacked bonuses all end together.
			attackUpTimer = 10;
			attack += value;
			StartCoroutine (RemovePowerup (type, value));
			break;
		case Powerup.Type.Speed:
			speedUp = true;
			speedUpTimer = 10;
			// A non-player is expected to carry an EnemyController, since its result is used
			// without a null check.
			PlayerController player = GetComponent<PlayerController> ();
			if (player != null)
			{
				player.maxVelocity += value;
				StartCoroutine (RemovePowerup (type, value));
			}
			else
			{
				EnemyController enemy = GetComponent<EnemyController> ();
				enemy.maxVelocity += value;
				StartCoroutine (RemovePowerup (type, value));
			}
			break;
		}
	}

	// Attack method
	public void Attack (float damage)
	{
		// Check for defense, ensure excess damage is applied to health
		if (defense > 0)
		{
			// Defense absorbs damage first, and only the overflow reaches hp. For example, defense
			// 3 and damage 5 leave defense at -2, which takes hp from 10 to 8 before defense is
			// reset to 0.
			defense -= damage;
			if (defense < 0)
			{
				hp = Mathf.Clamp (hp + defense, 0, startingHP);
				if (hp == 0)
				{
					alive = false;
				}
				defense = 0;
			}
		}
		else
		{
			hp = Mathf.Clamp (hp - damage, 0, startingHP);
			// Check if dead
			if (hp == 0)
			{
				alive = false;
			}
		}
	}

	// Heal method
	public void Heal (float heal)
	{
		// Increase hp
		hp = Mathf.Clamp (hp + heal, 0, startingHP);
	}
	
	// Enemy Death coroutine
	IEnumerator Die ()
	{
		// Turn off collider
		GetComponent <CircleCollider2D> ().enabled = false;

		// Audio
		GetComponent<AudioSource>().PlayOneShot (deathNoise, 0.75f);

		// Effect
		GetComponent <ParticleSystem> ().Play ();

		// Fade away
		int counter = 30;
		// Counts from 30 through 0, so the shrink runs for 31 frames at 1/30 of full scale per
		// frame.
		while (counter >= 0)
		{
			counter--;
			transform.localScale = Vector3.one * ((float)counter / 30);
			yield return null;
		}

		// wait half a second
		GetComponent <ParticleSystem> ().Stop ();
		// The wait is counted in frames (11 here), not in seconds.
		counter = 10;
		while (counter >= 0)
		{
			counter--;
			yield return null;
		}

		// Remove gameObject from scene
		Destroy (gameObject);
	}

	// Player death coroutine
	IEnumerator PlayerDeath ()
	{
		// Inactive weapon
		gameObject.transform.GetChild(1).gameObject.SetActive(false);

		// Audio
		GetComponent<AudioSource>().PlayOneShot (deathNoise, 0.75f);

		// Player loses control
		GetComponent <PlayerController> ().playerHasControl = false;

		// End Game
		GameObject.FindGameObjectWithTag ("Manager").GetComponent <GameManager> ().End (false);

		// Effect
		GetComponent <ParticleSystem> ().Play ();

		// Fade away
		int counter = 50;
		while (counter >= 0)
		{
			counter--;
			transform.localScale = Vector3.one * ((float)counter / 50);
			yield return null;
		}

		// wait half a second
		GetComponent <ParticleSystem> ().Stop ();
		counter = 20;
		while (counter >= 0)
		{
			counter--;
			yield return null;
		}
	}

	IEnumerator RemovePowerup (Powerup.Type type, int value)
	{
		switch (type)
		{
		case Powerup.Type.Attack:
			while (attackUp)
			{
				yield return null;
			}
			attack -= value;
			break;
		case Powerup.Type.Speed:
			while (speedUp)
			{
				yield return null;
			}
			PlayerController player = GetComponent<PlayerController> ();
			if (player != null)
			{
				player.maxVelocity -= value;
			}
			else
			{
				EnemyController enemy = GetComponent <EnemyController> ();
				enemy.maxVelocity -= value;
			}
			break;
		}
	}
}
