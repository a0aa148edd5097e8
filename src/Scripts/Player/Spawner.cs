/*
 * Spawns groups of enemyPrefab at random points around this object, one group every delay seconds.
 * Reset(difficulty) sets the static radius, number, delay and EnemyController.baseHP from a table
 * of levels 0 to 16, with random values above that. Because these fields are static, every Spawner
 * shares them. A later Reset, including the Reset(0) in any Spawner's Start, changes the settings
 * for all of them.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
	public static float radius; //Radius that it spawns at
	public GameObject enemyPrefab; //Basic enemy prefab
	public static float delay; //How long it takes to spawn another group of enemies
	public static int number; //How many enemies are in each group

	/// <summary>
	/// Shared by every Spawner, so with several spawners each one's Update advances the same timer.
	/// </summary>
	private static float timer; //Mini timer

	void Start ()
	{
		Reset (0);
	}

	public static void Reset(int difficulty) {
		switch (difficulty) {
		case 0:
			{
				radius = 5f;
				number = 1;
				delay = 5;
				EnemyController.baseHP = 3;
				break;
			}
		case 1:
			{
				radius = 10f;
				number = 1;
				delay = 4;
				EnemyController.baseHP = 3;
				break;
			}
		case 2:
			{
				radius = 15f;
				number = 1;
				delay = 4;
				EnemyController.baseHP = 3;
				break;
			}
		case 3:
			{
				radius = 15f;
				number = 1;
				delay = 3f;
				EnemyController.baseHP = 3;
				break;
			}
		case 4:
			{
				radius = 20f;
				number = 1;
				delay = 2;
				EnemyController.baseHP = 3;
				break;
			}
		case 5:
			{
				radius = 20f;
				number = 2;
				delay = 4f;
				EnemyController.baseHP = 3;
				break;
			}
		case 6:
			{
				radius = 20f;
				number = 2;
				delay = 3.5f;
				EnemyController.baseHP = 3;
				break;
			}
		case 7:
			{
				radius = 20f;
				number = 2;
				delay = 3.5f;
				EnemyController.baseHP = 5;
				break;
			}
		case 8:
			{
				radius = 20f;
				number = 2;
				delay = 3f;
				EnemyController.baseHP = 5;
				break;
			}
		case 9:
			{
				radius = 20f;
				number = 2;
				delay = 3;
				EnemyController.baseHP = 5;
				break;
			}
		case 10:
			{
				radius = 25f;
				number = 2;
				delay = 2f;
				EnemyController.baseHP = 5;
				break;
			}
		case 11:
			{
				radius = 25f;
				number = 2;
				delay = 2f;
				EnemyController.baseHP = 5;
				break;
			}
		case 12:
			{
				radius = 25f;
				number = 2;
				delay = 2;
				EnemyController.baseHP = 5;
				break;
			}
		case 13:
			{
				radius = 25f;
				number = 2;
				delay = 2f;
				EnemyController.baseHP = 7;
				break;
			}
		case 14:
			{
				radius = 25f;
				number = 2;
				delay = 2f;
				EnemyController.baseHP = 7;
				break;
			}
		case 15:
			{
				radius = 25f;
				number = 3;
				delay = 1;
				EnemyController.baseHP = 7;
				break;
			}
		case 16:
			{
				radius = 25f;
				number = 3;
				delay = 1;
				EnemyController.baseHP = 7;
				break;
			}
		default:
			{
				// Float Random.Range includes both ends, while the int overloads exclude the upper
				// bound. So number is 2 to 5 and baseHP is 5 to 10.
				radius = Random.Range (20f, 25f);
				number = Random.Range (2, 6);
				delay = Random.Range (1f, 3f);
				EnemyController.baseHP = Random.Range (5, 11);
				break;
			}
		}
		// Starts the timer 2 seconds short of delay, so the first group comes about 2 seconds
		// after a reset. With delay 5, timer starts at 3.
		timer = delay - 2f;
	}
	
	void Update ()
	{
		timer += Time.deltaTime;
		// Needs timer to pass delay strictly, and resetting to 0 drops any overshoot from the last
		// frame.
		if (timer > delay) {
			timer = 0f;
			for (int i = 0; i < number; i++) {
				float angle = Random.Range (0f, 360f);
				// The distance is drawn uniformly from 0 to radius, so a spawn can land right on
				// the spawner.
				float distance = Random.Range (0f, radius);
				Vector2 diff = new Vector2 (Mathf.Cos (angle), Mathf.Sin (angle)).normalized * distance;
				Instantiate (enemyPrefab, (Vector2)transform.position + diff, Quaternion.identity);
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		// Draws the current shared radius, so the gizmo follows the latest Reset.
		Gizmos.DrawWireSphere (transform.position, radius);
	}
}
