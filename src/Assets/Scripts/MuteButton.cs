using UnityEngine;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f + AudioListener.volume * 0.8f);
    }

    // The Mute button's handler: turns the sound off and on
    public void ToggleMute()
    {
        AudioListener.volume = AudioListener.volume > 0 ? 0 : 1;
    }
}
