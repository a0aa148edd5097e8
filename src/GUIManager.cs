/*
 * Flips between the main menu and the instruction screen with the player shown, tracks the current
 * screen in main, and lays out the instruction buttons from the screen size.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour
{
	private bool main;
	
	public GameObject menu;
	public GameObject instructions;
	public GameObject player;
	public RectTransform[] mButtons;
	public RectTransform[] iButtons;

	// Use this for initialization
	void Start ()
	{
		main = true;
		// Initialize constants
		int height = Screen.height;
		int width = Screen.width;

		// Initialize placement/size of buttons
		for (int i = 0; i < iButtons.Length; i++)
		{
			iButtons[i].sizeDelta = new Vector2 (14 * width / 81f, width / 25f);
			// Button i sits (i + 1) tenths of the screen height below a point one third of the
			// height up, so the buttons stack downward.
			iButtons[i].anchoredPosition = new Vector2 (-width / 35f, height / 3f - (i + 1) * height / 10f);
		}
	}

	public void SwitchScene ()
	{
		if (main)
		{
			menu.SetActive (false);
			instructions.SetActive (true);
			player.SetActive (true);
			main = false;
		}
		else
		{
			menu.SetActive (true);
			instructions.SetActive (false);
			player.SetActive (false);
			main = true;
		}
	}
}
