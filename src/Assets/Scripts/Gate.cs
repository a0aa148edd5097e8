/*
 * Drives one of the room's four gates, built from two leaf children that swing 90 degrees and a
 * third child holding the lock sprite, its collider and its type symbol. A gate can be passed only
 * while it is unlocked and closed. Touching it then swings it open, sends the player out and asks
 * the GameManager to change room, and leaving its trigger swings it shut and relocks it. The Lock
 * child calls unlockGate when a matching weapon hits it, while the manager snaps gates open or
 * closed on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gate : MonoBehaviour
{
    #region Create_Enum
    public enum Direction { North, South, East, West };
    public enum State { Open, Closed };
    #endregion

    /// <summary>
    /// Frames per swing: each frame turns a leaf by 90/openSpeed degrees, e.g. 30 frames of 3
    /// degrees.
    /// </summary>
    public int openSpeed = 30;
    public Direction direction;
    State state;
    Transform left;
    Transform right;
    /// <summary>
    /// Shared by both swing coroutines and reset before each, so a swing runs for openSpeed frames.
    /// </summary>
    int openCounter;
    PlayerController player;
    bool locked;

    // Start is called before the first frame update
    void Start()
    {
        left = transform.GetChild(0);
        right = transform.GetChild(1);
        state = State.Closed;
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        locked = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #region Lock Key Functions
    public void unlockGate()
    {
        StartCoroutine("FadeLockOut");
    }

    public void lockGate()
    {
        StartCoroutine("FadeLockIn");
    }
    #endregion

    /// <summary>
    /// Snaps the leaves shut and restores the lock at once with a freshly picked type.
    /// </summary>
    public void closeGates()
    {
        left.localRotation = Quaternion.Euler(0, 0, 0);
        right.localRotation = Quaternion.Euler(0, 0, 180);
        state = State.Closed;
        Color tmp = transform.GetChild(2).GetComponent<SpriteRenderer>().color;
        transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(tmp.r, tmp.g, tmp.b, 1);
        transform.GetChild(2).GetComponent<BoxCollider2D>().enabled = true;
        transform.GetChild(2).GetComponent<Lock>().RandomType();
        transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
        locked = true;
    }

    /// <summary>
    /// Snaps the leaves open and hides the lock, its symbol and its collider, so the arrival gate
    /// does not block the player.
    /// </summary>
    public void openGates()
    {
        left.localRotation = Quaternion.Euler(0, 0, -90);
        right.localRotation = Quaternion.Euler(0, 0, 270);
        state = State.Open;
        Color tmp = transform.GetChild(2).GetComponent<SpriteRenderer>().color;
        transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(tmp.r, tmp.g, tmp.b, 0);
        transform.GetChild(2).GetComponent<BoxCollider2D>().enabled = false;
        transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        locked = false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player" && !locked && state == State.Closed)
        {
            openCounter = 0;
            StartCoroutine("SmoothOpenGates");
            state = State.Open;
            player.ExitRoom(direction);
            GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>().FadeOut(direction);
        }
    }

    /// <summary>
    /// Mirrors entry, so a player already standing in the trigger when the gate unlocks still goes
    /// through. Setting state to Open stops it firing again on later frames.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (col.tag == "Player" && !locked && state == State.Closed)
        {
            openCounter = 0;
            StartCoroutine("SmoothOpenGates");
            state = State.Open;
            player.ExitRoom(direction);
            GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>().FadeOut(direction);
        }
    }

    /// <summary>
    /// Sets locked at once, so re-entering during the closing swing cannot start another room
    /// change.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player" && state == State.Open)
        {
            openCounter = 0;
            StartCoroutine("SmoothCloseGates");
            state = State.Closed;
            locked = true;
        }
    }

    IEnumerator SmoothOpenGates()
    {
        while(openCounter < openSpeed)
        {
            openCounter++;
            left.Rotate(Vector3.forward, -(90.0f / openSpeed));
            right.Rotate(Vector3.forward, (90.0f / openSpeed));
            yield return null;
        }
    }

    IEnumerator SmoothCloseGates()
    {
        while (openCounter < openSpeed)
        {
            openCounter++;
            left.Rotate(Vector3.forward, (90.0f / openSpeed));
            right.Rotate(Vector3.forward, -(90.0f / openSpeed));
            yield return null;
        }
        // Relocking waits for the swing to finish, so a closed gate regains its lock with a new
        // type.
        StartCoroutine("FadeLockIn");
    }

    /// <summary>
    /// Hides the symbol and collider first, then lowers alpha by about 1/30 per frame for 30
    /// frames, from 1 to about 0. The gate counts as unlocked only after the fade ends.
    /// </summary>
    IEnumerator FadeLockOut()
    {
        transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        transform.GetChild(2).GetComponent<BoxCollider2D>().enabled = false;
        int lockCounter = 0;
        while(lockCounter < 30)
        {
            lockCounter++;
            Color oldColor = transform.GetChild(2).GetComponent<SpriteRenderer>().color;
            transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(oldColor.r, oldColor.g, oldColor.b, oldColor.a - 0.033333333f);
            yield return null;
        }
        locked = false;
    }

    /// <summary>
    /// Mirrors FadeLockOut, then rerolls the lock type and shows its symbol at the end.
    /// </summary>
    IEnumerator FadeLockIn()
    {
        transform.GetChild(2).GetComponent<BoxCollider2D>().enabled = true;
        int lockCounter = 0;
        while (lockCounter < 30)
        {
            lockCounter++;
            Color oldColor = transform.GetChild(2).GetComponent<SpriteRenderer>().color;
            transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(oldColor.r, oldColor.g, oldColor.b, oldColor.a + 0.033333333f);
            yield return null;
        }
        transform.GetChild(2).GetComponent<Lock>().RandomType();
        transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
        locked = true;
    }
}
