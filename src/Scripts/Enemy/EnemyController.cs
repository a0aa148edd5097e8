using UnityEngine;

public class EnemyController : MonoBehaviour {
	public static int baseHP; //Starting hp of every enemy, set by the Spawner for each room
	public float maxVelocity;
	[HideInInspector] public bool active; //Chases the player while active
	[HideInInspector] public GameManager.AttackType at; //Attack type the player takes by vacuuming it

	private Rigidbody2D rb;
	private Entity stats;
	private Transform player;

	void Awake ()
	{
		//Set before the Entity starts, which takes it as its hp
		GetComponent<Entity> ().startingHP = baseHP;
	}

	void Start ()
	{
		rb = GetComponent<Rigidbody2D> ();
		stats = GetComponent<Entity> ();
		player = GameObject.FindGameObjectWithTag ("Player").transform;
		at = (GameManager.AttackType)Random.Range (0, (int)GameManager.AttackType.COUNT);
		active = true;
	}

	void Update ()
	{
		if (active) {
			rb.velocity = ((Vector2)(player.position - transform.position)).normalized * maxVelocity;
		} else {
			rb.velocity = Vector2.zero;
		}
	}

	void OnCollisionEnter2D(Collision2D col) { //Hurts the player on contact
		if (col.gameObject.tag == "Player") {
			col.gameObject.GetComponent<Entity> ().Attack (stats.attack);
		}
	}
}
