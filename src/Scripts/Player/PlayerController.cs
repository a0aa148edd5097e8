using UnityEngine;
using System.Collections;

/// <summary>
/// Player component: reads input each frame, turns the held child toward the mouse, fires the
/// selected attack and scripts movement through gates between rooms.
/// </summary>
public class PlayerController : MonoBehaviour {
	private Rigidbody2D rb;
	private GameObject top;
	private Entity stats;
	private AudioSource audio;

	public float maxVelocity;
	public Vector2 deceleration;
	[HideInInspector] public bool playerHasControl;
	private Vector2 goalPos;
	public bool moving; //Moving into room

	public GameManager.AttackType at;
	private float attackTimer;

	[HideInInspector] public bool transforming;

	[Header ("Attacks")]
	public LayerMask attackHitMask;
	[System.Serializable]
	public class AttackInfo {
		public Sprite basePrefab;
		public GameObject weaponPrefab;
		public float speed;
		public float damage;
		public float delay;
		public AudioClip attackNoise;
	}
	[SerializeField] public AttackInfo[] attacks;

	/*
	 * 	Attacks:
	 * 		0) Normal attack - Fires a bullet
	 * 		1) Freeze attack - Fires a laser
	 * 		2) Electric attack - Main spark that fires side sparks while it travels
	 * 		3) Fire attack - Shoots a fireball that explodes when it finishes moving
	 */

	void Start ()
	{
		rb = GetComponent<Rigidbody2D> ();
		audio = GetComponent<AudioSource> ();
		top = transform.GetChild (0).gameObject;
		stats = GetComponent<Entity> ();

		playerHasControl = true;
		moving = false;
		at = GameManager.AttackType.Normal;
		// Starting at the normal attack's delay lets the first shot fire at once.
		attackTimer = attacks [0].delay;
		transforming = false;
	}

	void Update ()
	{
		Turret ();
		if (playerHasControl) {
			Move ();
			// Keeps counting past the delay while idle and during transforming, so a new attack
			// type can be ready the moment it takes over.
			attackTimer += Time.deltaTime;
			if (!transforming) {
				if (Input.GetAxis ("Fire1") > 0) {
					Attack ();
				}
			}
		} else {
			// Cleared every frame so physics cannot fight the scripted position changes.
			rb.velocity = Vector2.zero;
			if (moving) {
				Move (goalPos);
			}
		}
	}

	public float getCooldown() {
		// Fraction of the current attack's delay elapsed, not clamped: 0.3s into a 0.6s delay
		// gives 0.5, and idling pushes it past 1.
		return attackTimer / attacks [(int)at].delay;
	}

	/*
	 * 	Move()
	 * 
	 * Controls the movement of the player, using the current acceleration and deceleration.
	 */
	private void Move() {
		// Axis input is added to velocity once per frame, not scaled by Time.deltaTime.
		float hor = Input.GetAxis ("Horizontal");
		float ver = Input.GetAxis ("Vertical");

		//Add to player's current velocity
		Vector2 vel = rb.velocity + new Vector2(hor, ver);
		//Slow down horizontal and vertical movement if there is no input
		if (hor == 0) {
			// Per-frame multiplier: 0.9 leaves about 0.35 of the speed after ten frames without
			// input.
			vel.x *= deceleration.x;
		}
		if (ver == 0) {
			vel.y *= deceleration.y;
		}
		//Clamp velocity to maxVelocity
		if (vel.magnitude > maxVelocity) {
			vel = vel.normalized * maxVelocity;
		}
		rb.velocity = vel;

		//Rotate player to match velocity
		float angle = Mathf.Atan2 (vel.y, vel.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler (0f, 0f, angle - 90f); //Had to subtract 90 degrees because sprite is originally facing up
	}

	/*
	 * 	Turret
	 * 
	 * Points the sprite being held by the player at their mouse cursor
	 */
	private void Turret() {
		// Only x and y of the world point are used.
		Vector3 mPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		Vector2 direction = new Vector2(mPos.x - transform.position.x, mPos.y - transform.position.y);

		//Rotate a direction vector towards the mouse position
		float angle = Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg;
		top.transform.rotation = Quaternion.Euler (0f, 0f, angle - 90f); //Had to subtract 90 degrees because sprite is originally facing up
	}

	/*
	 * 	Attack
	 * 
	 * Shoots some sort of projectile at the player's current mouse position
	 */
	private void Attack() {
		switch (at) {
		case GameManager.AttackType.Normal: //Fires a bullet
			{
				// Each attack reads its own entry, so attacks must hold at least four entries in
				// AttackType order; getCooldown and BaseAnim index it the same way.
				if (attackTimer >= attacks [0].delay) {
					attackTimer = 0f;
					audio.PlayOneShot (attacks[0].attackNoise, 0.5f);
					GameObject p = (GameObject)Instantiate (attacks[0].weaponPrefab, 
						top.transform.GetChild (0).position, 
						top.transform.rotation);
					// Every player projectile goes on layer 12; keep all these assignments in
					// step.
					p.layer = 12;
					Weapon w = p.GetComponent<Weapon> ();
					w.damage = attacks [0].damage * stats.attack;
					w.parent = gameObject;
					p.GetComponent<Rigidbody2D> ().velocity = top.transform.up.normalized * attacks [0].speed;
				}
				break;
			}
		case GameManager.AttackType.Freeze: //Creates a laser
			{
				if (attackTimer >= attacks [1].delay) {
					attackTimer = 0f;
					audio.PlayOneShot (attacks [1].attackNoise, 0.5f);
					// Coroutines here are started by name, so renaming the method stops the attack
					// without a compile error.
					StartCoroutine ("FreezeAttack");
				}
				break;
			}
		case GameManager.AttackType.Electric: //Creates a V-shaped spark in front of the player
			{
				if (attackTimer >= attacks [2].delay) {
					attackTimer = 0f;
					audio.PlayOneShot (attacks [2].attackNoise, 0.5f);
					StartCoroutine ("ElectricAttack");
				}
				break;
			}
		case GameManager.AttackType.Fire: //Shoots a fireball and then explodes when it reaches it's max distance
			{
				if (attackTimer >= attacks [3].delay) {
					attackTimer = 0f;
					audio.PlayOneShot (attacks [3].attackNoise, 0.5f);
					StartCoroutine ("FireAttack");
				}
				break;
			}
		}
	}

	/*
	 * 	Move(Vector2)
	 * 
	 * A normal move that makes the player move towards newPos and stop.
	 * All input is ignored until the player reaches its new destination.
	 * Movement should be a constant speed.
	 */
	private void Move (Vector2 newPos)
	{
		// Fixed 5 units per second, independent of maxVelocity.
		transform.position = Vector2.MoveTowards (transform.position, newPos, 5f * Time.deltaTime);
		//Check distance to cutoff moving "moving" variable
		if (Vector2.Distance (newPos, transform.position) < 0.01f) {
			moving = false;
		}
	}

	/*
	 * 	ChangeAttack(AttackType)
	 * 
	 * Changes player's current type of attack to the AttackType. If player is already transforming then the
	 * currently used AttackType cannot be changed.
	 */
	public void ChangeAttack(GameManager.AttackType newType) {
		// Requests during a change are dropped; at only switches when BaseAnim ends.
		if (!transforming) {
			StartCoroutine(BaseAnim (newType));
		}
	}

	/*
	 * 	ExitRoom(Gate.Direction)
	 * 
	 * Called by Room (parent). Starts off the movement into the direction specified.
	 * Player's control is revoked + "moving" is set to true.
	 */
	public void ExitRoom(Gate.Direction exitDirection) {
		// Two legs: walk to the gate, then SetNextPosition sends the player 5 units past it.
		// Control is only returned by EnterRoom.
		playerHasControl = false;
		switch (exitDirection) {
		case Gate.Direction.North:
			{
				moving = true;
				goalPos = GameManager.northGate.transform.position;
				StartCoroutine (SetNextPosition (goalPos + Vector2.up * 5f));
				break;
			}
		case Gate.Direction.South:
			{
				moving = true;
				goalPos = GameManager.southGate.transform.position;
				StartCoroutine (SetNextPosition (goalPos - Vector2.up * 5f));
				break;
			}
		case Gate.Direction.East:
			{
				moving = true;
				goalPos = GameManager.eastGate.transform.position;
				StartCoroutine (SetNextPosition (goalPos - Vector2.right * 5f));
				break;
			}
		case Gate.Direction.West:
			{
				moving = true;
				goalPos = GameManager.westGate.transform.position;
				StartCoroutine (SetNextPosition (goalPos + Vector2.right * 5f));
				break;
			}
		}
	}

	public void EnterRoom(Gate.Direction enterDirection) {
		playerHasControl = false;
		switch (enterDirection) {
		case Gate.Direction.North:
			{
				// Entry points are fixed world coordinates, not taken from the gates, and must
				// match the room layout.
				transform.position = new Vector2(50, 77.5f);
				moving = true;
				goalPos = GameManager.northGate.transform.position - Vector3.up * 5f;
				StartCoroutine (GiveControlBack (goalPos));
				break;
			}
		case Gate.Direction.South:
			{
				transform.position = new Vector2 (50, -2.5f);
				moving = true;
				goalPos = GameManager.southGate.transform.position + Vector3.up * 5f;
				StartCoroutine (GiveControlBack (goalPos));
				break;
			}
		case Gate.Direction.East:
			{
				transform.position = new Vector2 (-2.5f, 37.5f);
				moving = true;
				goalPos = GameManager.eastGate.transform.position + Vector3.right * 5f;
				StartCoroutine (GiveControlBack (goalPos));
				break;
			}
		case Gate.Direction.West:
			{
				transform.position = new Vector2 (102.5f, 37.5f);
				moving = true;
				goalPos = GameManager.westGate.transform.position - Vector3.right * 5f;
				StartCoroutine (GiveControlBack (goalPos));
				break;
			}
		}
	}

	/// <summary>
	/// Polls once per frame until the current leg ends, then starts the next one.
	/// </summary>
	private IEnumerator SetNextPosition(Vector2 nextPos) {
		while (moving) {
			yield return null;
		}
		moving = true;
		goalPos = nextPos;
	}

	/// <summary>
	/// Control comes back only after the scripted move ends, with leftover velocity cleared.
	/// </summary>
	private IEnumerator GiveControlBack(Vector2 goalPos) {
		while (moving) {
			yield return null;
		}

		rb.velocity = Vector2.zero;
		playerHasControl = true;
	}

	/// <summary>
	/// 20 frames shrinking to 0, sprite swap at zero size, then 20 frames growing back; counter 5
	/// gives scale 0.75. Attacks and further changes are blocked throughout.
	/// </summary>
	private IEnumerator BaseAnim(GameManager.AttackType newType) {
		transforming = true;
		SpriteRenderer sr = GetComponent<SpriteRenderer> ();
		int counter = 0;
		while (counter < 20) {
			counter++;
			transform.localScale = Vector3.one * ((20 - counter) / 20f);
			yield return null;
		}
		sr.sprite = attacks [(int)newType].basePrefab;
		counter = 0;
		while (counter < 20) {
			counter++;
			transform.localScale = Vector3.one * (counter / 20f);
			yield return null;
		}
		at = newType;
		transforming = false;
	}

	private IEnumerator FreezeAttack() {
		float timer = 0f;
		GameObject p = (GameObject)Instantiate (attacks [1].weaponPrefab);
		LineRenderer line = p.GetComponent<LineRenderer> ();
		EdgeCollider2D ec = line.GetComponent<EdgeCollider2D> ();
		line.SetWidth (0.1f, 0.5f);
		line.gameObject.layer = 12;
		Weapon w = line.GetComponent<Weapon> ();
		w.damage = attacks [1].damage * stats.attack;
		w.parent = gameObject;
		// For this attack, speed is the laser's lifetime in seconds.
		while (timer < attacks [1].speed) {
			if (transforming) { //Cancel attack if player changes attack type
				// Ends the loop after this frame's update, so the beam still draws once more.
				timer = attacks [1].speed;
			}
			timer += Time.deltaTime;
			// If nothing is hit, rh.point is (0, 0).
			RaycastHit2D rh = Physics2D.Raycast (transform.position, top.transform.up.normalized, float.MaxValue, attackHitMask);
			Vector3[] lPoints = new Vector3[]{ transform.position, rh.point };
			line.SetPositions (lPoints);
 
			Vector2 diff = rh.point - new Vector2(transform.position.x, transform.position.y);
			// The collider runs 0.01 units past the hit point along the beam.
			Vector2[] ePoints = new Vector2[]{ transform.position, rh.point + diff.normalized * 0.01f };
			ec.points = ePoints;
			yield return null;
		}
		Destroy (line.gameObject); //Destroy entire projectile object
	}

	private IEnumerator ElectricAttack() {
		float timer = 0f;
		// Prefab children are used as 0 for lSpark, 1 for rSpark, 2 for the main spark.
		GameObject mainSpark = (GameObject)Instantiate(attacks [2].weaponPrefab.transform.GetChild(2).gameObject,
			top.transform.GetChild (0).position,
			top.transform.rotation);
		mainSpark.layer = 12;
		Weapon w = mainSpark.GetComponent<Weapon> ();
		w.damage = attacks [2].damage * stats.attack;
		w.parent = gameObject;
		Vector2 mainDir = top.transform.up.normalized;
		mainSpark.GetComponent<Rigidbody2D> ().velocity = mainDir * 25;
		bool fired = false;
		// Unity's null check ends the loop once the main spark is destroyed.
		while (mainSpark != null) { //Ends loop when main spark is destroyed/doesn't exist anymore
			timer += Time.deltaTime;
			// Alternates: rSpark at speed, lSpark at twice speed, then restarts; speed 0.1 fires
			// at 0.1s, 0.2s, 0.3s and so on.
			if (timer >= attacks [2].speed * 2) {
				timer = 0f;
				fired = false;
				GameObject lSpark = (GameObject)Instantiate (attacks [2].weaponPrefab.transform.GetChild (0).gameObject,
					mainSpark.transform.position,
					mainSpark.transform.rotation);
				lSpark.layer = 12;
				Weapon w1 = lSpark.GetComponent<Weapon> ();
				w1.damage = attacks [2].damage * stats.attack / 3f;
				w1.parent = gameObject;

				// Turns mainDir about 30° clockwise; 0.5 and 0.855 approximate sin and cos of 30°,
				// and normalizing absorbs the error.
				Vector2 lDir = new Vector2 (0.5f * mainDir.y + 0.855f * mainDir.x, 
					-0.5f * mainDir.x + 0.855f * mainDir.y).normalized;
				lSpark.GetComponent<Rigidbody2D> ().velocity = lDir * 25;
			} else if (!fired && timer >= attacks [2].speed) {
				GameObject rSpark = (GameObject)Instantiate (attacks [2].weaponPrefab.transform.GetChild (1).gameObject,
					mainSpark.transform.position,
					mainSpark.transform.rotation);
				rSpark.layer = 12;
				Weapon w2 = rSpark.GetComponent<Weapon> ();
				w2.damage = attacks [2].damage * stats.attack / 3f;
				w2.parent = gameObject;

				// Same turn counterclockwise.
				Vector2 rDir = new Vector2 (-0.5f * mainDir.y + 0.855f * mainDir.x, 
					0.5f * mainDir.x + 0.855f * mainDir.y).normalized;
				rSpark.GetComponent<Rigidbody2D> ().velocity = rDir * 25;
				fired = true;
			}
			yield return null;
		}
	}

	private IEnumerator FireAttack() {
		float timer = 0f;
		GameObject explosion = null;
		GameObject fire = (GameObject)Instantiate (attacks[3].weaponPrefab.transform.GetChild (0).gameObject,
			top.transform.GetChild (0).position,
			top.transform.rotation);
		fire.layer = 12;
		Weapon w = fire.GetComponent<Weapon> ();
		w.damage = attacks [3].damage * stats.attack;
		w.parent = gameObject;
		// Fixed at 15; attacks[3].speed is the time before it explodes.
		fire.GetComponent<Rigidbody2D> ().velocity = top.transform.up.normalized * 15f;
		int counter = 0;
		// If the fireball is destroyed before then, no explosion is made and the next loop is
		// skipped.
		while (fire != null) {
			timer += Time.deltaTime;
			if (timer >= attacks [3].speed) {
				Vector3 pos = fire.transform.position;
				fire.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
				explosion = (GameObject)Instantiate (attacks [3].weaponPrefab.transform.GetChild (1).gameObject,
					pos,
					top.transform.rotation);
				explosion.layer = 12;
				Weapon exp = explosion.GetComponent<Weapon> ();
				exp.damage = attacks [3].damage * stats.attack;
				exp.parent = gameObject;
				// Grows over 21 frames, ending at scale 21/20.
				while (counter <= 20) {
					if (explosion == null) {
						break;
					}
					counter++;
					explosion.transform.localScale = Vector3.one * (counter / 20f);
					yield return null;
				}
				Destroy (fire);
			}
			yield return null;
		}
		// The explosion stays another attacks[3].speed seconds after growing.
		timer = 0f;
		while (explosion != null) {
			timer += Time.deltaTime;
			if (timer > attacks [3].speed) {
				Destroy (explosion);
			}
			yield return null;
		}
		if (fire != null) {
			Destroy (fire);
		}
	}
}
