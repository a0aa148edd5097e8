/*
 * Keeps an orthographic camera centred on the player but clamped so its view stays inside a 100 by
 * 75 world area. startingAnim shows the whole area and pauses, then the fancyZoom coroutine
 * shrinks the view to vZoomLevel while Update stops following until animating clears.
 */
using System.Collections;
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    public Transform player;
    public int animIntroPause = 30;
    public int animZoom = 60;
    public float vZoomLevel = 14.0625f;
    
    private float hZoomLevel;
    private int counter;
    private Camera c;
    private bool animating;


    // Use this for initialization
    void Start ()
    {
		c = GetComponent <Camera> ();
		// Half the view width for a 4:3 aspect; with the default 14.0625 this is 18.75, so x is
		// clamped to 18.75..81.25.
		hZoomLevel = 4 * vZoomLevel / 3;
    }
    
    // Update is called once per frame
    void Update ()
    {
		if (!animating)
		{
			Vector3 pos = player.position;
			pos.x = Mathf.Clamp (pos.x, hZoomLevel, 100 - hZoomLevel);
			pos.y = Mathf.Clamp (pos.y, vZoomLevel, 75 - vZoomLevel);
			pos.z = transform.position.z;
			transform.position = pos;
		}
    }

	public void startingAnim ()
	{
		animating = true;
		c.orthographicSize = 37.5f;
		transform.position = new Vector3 (50, 37.5f, -10);
		counter = animIntroPause;
		StartCoroutine ("fancyZoom");
	}

	IEnumerator fancyZoom ()
	{
		while (counter > 0)
		{
			counter--;
			yield return null;
		} 
		while (c.orthographicSize != vZoomLevel)
		{
			// Each frame shrinks the size by an equal step, (37.5 - 14.0625) / 60 = 0.390625 by
			// default, so the zoom spans animZoom frames.
			c.orthographicSize -= (37.5f - vZoomLevel) / animZoom;
			Vector3 pos = player.position;
			pos.x = Mathf.Clamp (pos.x, c.orthographicSize * 4 / 3, 100 - c.orthographicSize * 4 / 3);
			pos.y = Mathf.Clamp (pos.y, c.orthographicSize, 75 - c.orthographicSize);
			pos.z = transform.position.z;
			transform.position = pos;
			yield return null;
		}
		animating = false;
	}
}
