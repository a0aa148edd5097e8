using UnityEngine;
using UnityEngine.UI;

public class Ending : MonoBehaviour
{
    public void setUI(bool win)
    {
        // The end screen's text tells how the game ended
        if (win)
            GetComponent<Text>().text = "You found all three keys. You win!";
        else
            GetComponent<Text>().text = "You died. Game over.";
    }
}
