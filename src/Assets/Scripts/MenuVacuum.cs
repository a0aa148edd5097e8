using UnityEngine;

public class MenuVacuum : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Turns 2 degrees per frame, so the spin speed follows the frame rate.
        transform.Rotate(0, 0, 2);
    }
}
