/*
 * Runs one play session. It pauses the game on load until the Play button calls StartGame, then
 * redraws the HUD on every unpaused frame. It tracks the player's room coordinates, the keys
 * collected and the room offset where the next key can drop. A gate the player walks through calls
 * FadeOut, whose ChangeRoom coroutine fades to white, rebuilds the room through MapGenerator,
 * clears leftovers, resets the Spawner, then lets Move swap the open gates before fading back.
 * Static fields let the static spawnLoot and Unlock reach the loot table and key state, so Start
 * must have run before they are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /* Attack Type Key:
     * 0 - 3 => Normal, Freeze, Electric, Fire
     */
    public enum AttackType { Normal, Freeze, Electric, Fire, COUNT }
    static Vector2 currentLocation;
    static int roomsTravelled;
    static Loot loot;
    bool finished = false;
    public static int numKeys;
    /// <summary>
    /// Offset in rooms from the current room to the room where the key can next drop, where (0,0)
    /// means this room. Move changes it by the opposite of each change to currentLocation, and
    /// spawnLoot rerolls it after a key drops.
    /// </summary>
    public static Vector2 nextKey;
    /// <summary>
    /// Frames per fade in ChangeRoom; alpha moves by 1/fadeTimer each frame, so it must be above
    /// zero.
    /// </summary>
    public int fadeTimer;
    public Image fadeScreen;
    public GameObject endScreen, startScreen;

    public static Gate northGate, southGate, eastGate, westGate;
    static MapGenerator mg;
    static PlayerController player;
    static Entity playerStats;
    static int counter;

    [Header("GUI")]
    public Text roomLocation;
    public Image playerHealth;
    public Image playerCooldown;
    public Text keyDist;
    public Image[] keyIcon;
    public Image[] powerups;
    public Text[] countdowns;
    public Sprite[] attacks;
    public Image currentAttack;


    // Start is called before the first frame update
    void Start()
    {
        currentLocation = Vector2.zero;
        roomsTravelled = 0;
        northGate = GameObject.FindGameObjectWithTag("North Gate").GetComponent<Gate>();
        southGate = GameObject.FindGameObjectWithTag("South Gate").GetComponent<Gate>();
        eastGate = GameObject.FindGameObjectWithTag("East Gate").GetComponent<Gate>();
        westGate = GameObject.FindGameObjectWithTag("West Gate").GetComponent<Gate>();
        mg = GetComponent<MapGenerator>();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        playerStats = player.gameObject.GetComponent<Entity>();
        endScreen.SetActive(false);
        loot = GetComponent<Loot>();
        numKeys = 0;
        // Integer Random.Range excludes the maximum, so each axis lands from -2 to 2, and (0,0) is
        // possible.
        nextKey = new Vector2(Random.Range(-2, 3), Random.Range(-2, 3));
        finished = false;
        UpdateUI();
        // Holds the game frozen behind the start screen until StartGame restores the time scale.
        Time.timeScale = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale == 0)
            return;
        startScreen.SetActive(false);
        UpdateUI();
    }

    void UpdateUI()
    {
        roomLocation.text = "Currently in Room (" + currentLocation.x + ", " + currentLocation.y + ")";
        // Fill and red-to-green tint both use the current over starting HP fraction, e.g. 30 of 60
        // HP gives half a bar in the midway colour.
        playerHealth.fillAmount = playerStats.currentHP / playerStats.startingHP;
        playerHealth.color = Color.Lerp(Color.red, Color.green, playerStats.currentHP / playerStats.startingHP);
        playerCooldown.fillAmount = player.getCooldown();

        //Display active powerups and countdowns
        if (playerStats.attackUp)
        {
            powerups[0].enabled = true;
            countdowns[0].enabled = true;
            countdowns[0].text = playerStats.attackUpTimer.ToString("F1");
        }
        else
        {
            powerups[0].enabled = false;
            countdowns[0].enabled = false;
        }
        if (playerStats.speedUp)
        {
            powerups[1].enabled = true;
            countdowns[1].enabled = true;
            countdowns[1].text = playerStats.speedUpTimer.ToString("F1");
        }
        else
        {
            powerups[1].enabled = false;
            countdowns[1].enabled = false;
        }
        // Defense has no on/off flag, so any positive amount shows the third icon, and its text
        // shows the defense value itself.
        if (playerStats.defense > 0)
        {
            powerups[2].enabled = true;
            countdowns[2].enabled = true;
            countdowns[2].text = playerStats.defense.ToString("F1");
        }
        else
        {
            powerups[2].enabled = false;
            countdowns[2].enabled = false;
        }

        // The sprite order in attacks must match the AttackType order, because the enum value
        // indexes it directly.
        currentAttack.sprite = attacks[(int)player.at];

        if (numKeys != 3)
        {
            //Display player key progress and next direction hint
            keyDist.text = "The next Key is" + keyText();
            // Icons fill from the left: one key lights the first, and two light the first two. The
            // third lights only in the all-keys branch.
            if (numKeys >= 1)
            {
                keyIcon[0].enabled = true;
                if (numKeys >= 2)
                    keyIcon[1].enabled = true;
                else
                    keyIcon[1].enabled = false;
                keyIcon[2].enabled = false;
            }
            else
            {
                keyIcon[0].enabled = false;
                keyIcon[1].enabled = false;
                keyIcon[2].enabled = false;
            }
        }
        else
        {
            keyIcon[0].enabled = true;
            keyIcon[1].enabled = true;
            keyIcon[2].enabled = true;
            keyDist.text = "You have all the keys!";
            // Reached every frame once three keys are held; End's finished flag keeps the win
            // ending from starting more than once.
            End(true);
        }

    }

    /// <summary>
    /// Builds the text after "The next Key is". For nextKey (2,-1) it gives " 2 rooms East and 1
    /// room South.", using the singular for a distance of one and adding "and" only when both axes
    /// are non-zero.
    /// </summary>
    public string keyText()
    {
        string result = string.Empty;
        if (nextKey.x == 0 && nextKey.y == 0)
        {
            result += " in this room!";
            return result;
        }
        if (nextKey.x > 0)
            result += " " + nextKey.x + ((nextKey.x == 1) ? " room East" : " rooms East");
        else if (nextKey.x < 0)
            result += " " + Mathf.Abs(nextKey.x) + ((nextKey.x == -1) ? " room West" : " rooms West");
        if(nextKey.x != 0 && nextKey.y != 0)
        {
            result += " and";
        }
        if (nextKey.y > 0)
            result += " " + nextKey.y + ((nextKey.y == 1) ? " room North" : " rooms North");
        else if (nextKey.y < 0)
            result += " " + Mathf.Abs(nextKey.y) + ((nextKey.y == -1) ? " room South" : " rooms South");
        result += ".";
        return result;
    }

    // The Play button's handler: starts the paused game
    public void StartGame()
    {
        Time.timeScale = 1;
    }

    public void FadeOut(Gate.Direction exitGate)
    {
        counter = 0;
        StartCoroutine(ChangeRoom(exitGate));
    }

    public void End(bool win)
    {
        if (!finished)
        {
            endScreen.GetComponent<Ending>().setUI(win);
            StartCoroutine("EndGame");
            finished = true;
        }
    }

    /// <summary>
    /// Rolls lootChance first, then makes one draw against lootProbability in order. The first
    /// threshold above the draw picks that prefab, so the thresholds act as ascending cumulative
    /// bounds: {0.3, 0.6, 0.8} turns a draw of 0.5 into prefab 1. The last entry is the key. It
    /// drops only when nextKey is (0,0) and the draw misses the earlier thresholds but falls under
    /// the last one, after which a new offset is rolled.
    /// </summary>
    static public void spawnLoot(Vector2 pos)
    {
        if (Random.Range(0.0f, 1.0f) < loot.lootChance)
        {
            float probability = Random.Range(0.0f, 1.0f);
            for(int i = 0; i < loot.lootProbability.Length - 1; i++)
            {
                if(probability < loot.lootProbability[i])
                {
                    Instantiate(loot.lootPrefabs[i], pos, Quaternion.identity);
                    return;
                }
            }
            if(nextKey == Vector2.zero && probability < loot.lootProbability[loot.lootProbability.Length - 1])
            {
                Instantiate(loot.lootPrefabs[loot.lootProbability.Length - 1], pos, Quaternion.identity);
                nextKey = new Vector2(Random.Range(-2, 3), Random.Range(-2, 3));
            }
        }
    }

    static public void Unlock()
    {
        numKeys++;
        if (numKeys == 3)
        {
                
        }
    }

    /// <summary>
    /// Opens the gate the player arrives through and closes the rest, which also rerolls their
    /// locks. It then places the player at the matching side and counts one more room travelled.
    /// </summary>
    static void Move(Gate.Direction exitGate)
    {
        switch (exitGate)
        {
            case Gate.Direction.North:
                northGate.closeGates();
                southGate.openGates();
                eastGate.closeGates();
                westGate.closeGates();
                player.EnterRoom(Gate.Direction.South);
                currentLocation.y++;
                nextKey.y--;
                break;
            case Gate.Direction.South:
                northGate.openGates();
                southGate.closeGates();
                eastGate.closeGates();
                westGate.closeGates();
                player.EnterRoom(Gate.Direction.North);
                currentLocation.y--;
                nextKey.y++;
                break;
            case Gate.Direction.East:
                northGate.closeGates();
                southGate.closeGates();
                eastGate.closeGates();
                westGate.openGates();
                player.EnterRoom(Gate.Direction.West);
                currentLocation.x--;
                nextKey.x++;
                break;
            case Gate.Direction.West:
                northGate.closeGates();
                southGate.closeGates();
                eastGate.openGates();
                westGate.closeGates();
                player.EnterRoom(Gate.Direction.East);
                currentLocation.x++;
                nextKey.x--;
                break;

        }
        Camera.main.GetComponent<FollowPlayer>().startingAnim();
        roomsTravelled++;
    }

    /// <summary>
    /// Timeline for a fadeTimer of 30: frames 1-30 raise the white overlay's alpha by 1/30 each,
    /// then the map is rebuilt and frames 31-50 hold. Next, weapons, enemies and powerups are
    /// destroyed and the Spawner is reset. The coroutine then waits for the player's exit movement
    /// to end before calling Move, and frames 51-80 fade back out. Alpha changes relative to its
    /// current value, so it relies on starting fully clear.
    /// </summary>
    IEnumerator ChangeRoom(Gate.Direction exitGate)
    {
        while (counter < fadeTimer)
        {
            counter++;
            fadeScreen.color = new Color(1.0f, 1.0f, 1.0f, fadeScreen.color.a + (1.0f / fadeTimer));
            yield return null;
        }
        mg.makeMap();
        while (counter < fadeTimer + 20)
        {
            counter++;
            yield return null;
        }
        GameObject[] remove = GameObject.FindGameObjectsWithTag("Weapon");
        for (int i = 0; i < remove.Length; i++)
            Destroy(remove[i]);
        remove = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < remove.Length; i++)
            Destroy(remove[i]);
        remove = GameObject.FindGameObjectsWithTag("Powerup");
        for (int i = 0; i < remove.Length; i++)
            Destroy(remove[i]);
        // Move has not yet incremented roomsTravelled, so this passes the count the new room will
        // have.
        Spawner.Reset(roomsTravelled + 1);
        while (player.moving)
            yield return null;
        Move(exitGate);
        while (counter < (fadeTimer * 2) + 20)
        {
            counter++;
            fadeScreen.color = new Color(1.0f, 1.0f, 1.0f, fadeScreen.color.a - (1.0f / fadeTimer));
            yield return null;
        }
    }

    /// <summary>
    /// Waits 51 frames (counter runs 0 to 50), then over 51 more frames turns the overlay black and
    /// adds 0.02 alpha per frame, enough to reach full opacity from clear, before showing the end
    /// screen.
    /// </summary>
    IEnumerator EndGame()
    {
        int counter = 0;
        while (counter <= 50)
        {
            counter++;
            yield return null;
        }

        counter = 0;
        while (counter <= 50)
        {
            counter++;
            fadeScreen.color = new Color(0.0f, 0.0f, 0.0f, fadeScreen.color.a + 0.02f);
            yield return null;
        }

        endScreen.SetActive(true);
    }



}
