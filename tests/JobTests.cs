/*
 * Runs each job as a player would: a fresh scene per test, fed the same text commands the example
 * reads, whose printed screens are concatenated and searched line by line. Start must run first in
 * every test, since it sets the culture and seed and builds the scene that Play, Controller and
 * Loot reach through. Some tests also set statics or call scripts directly before playing frames,
 * and so reach the cases that random play would rarely hit.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Each job played through the scene as the example builds it and the frames as it runs them, asserting what the
// player would see; then the rules those jobs rest on
public class JobTests
{
    Scene scene;

    /// <summary>
    /// Seeding before the scene is built means anything the scene draws from Random at construction
    /// follows the seed too, so seed 7 gives the same rooms, enemies and locks on every run.
    /// </summary>
    void Start(int seed)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        UnityEngine.Random.InitState(seed);
        scene = new Scene();
    }

    /// <summary>
    /// Each command's output is kept in order, so the text a "show" printed can be searched after
    /// any waits before it.
    /// </summary>
    string Play(params string[] commands) => string.Concat(commands.Select(scene.Run));

    /// <summary>
    /// Single throws when no line or more than one line starts with the label, so every lookup also
    /// asserts the label appears exactly once on the screen.
    /// </summary>
    static string Line(string screen, string label) => screen.Split('\n').Single(l => l.StartsWith(label + ":"));

    static float PlayerX(string screen)
    {
        string line = Line(screen, "player");
        // Reads the text between the first '(' and the next ','; for "player: (95.0, 37.5) ..."
        // that is 95.0, parsed with the invariant culture Start set.
        return float.Parse(line.Substring(line.IndexOf('(') + 1).Split(',')[0]);
    }

    /// <summary>
    /// Looked up through the current scene on each use, so it follows the scene the latest Start
    /// built.
    /// </summary>
    PlayerController Controller => scene.player.GetComponent<PlayerController>();

    Loot Loot => scene.manager.GetComponent<Loot>();

    [Fact]
    public void TheGameWaitsPausedUntilPlay()
    {
        Start(7);
        // Holding the axis for 300 frames while the menu shows must leave the player at its
        // starting x of 50 and bring no enemies.
        string waiting = Play("hold Horizontal 1", "wait 300", "show");
        Assert.Contains("start shown, menu shown", waiting);
        Assert.Equal("enemies: 0", Line(waiting, "enemies"));
        Assert.Equal(50, PlayerX(waiting));
        // The axis is released before Play is clicked, so the first playing frame starts from
        // rest.
        string playing = Play("hold Horizontal 0", "click Play", "wait 1", "show");
        Assert.Contains("start hidden", playing);
        Assert.Equal("room: Currently in Room (0, 0)", Line(playing, "room"));
        Assert.Equal("health: 1.00, cooldown: 1.00, attack: Normal", Line(playing, "health"));
        Assert.Equal("key hint: The next Key is 1 room West and 2 rooms North.", Line(playing, "key hint"));
    }

    [Fact]
    public void InstructionsAndBackSwitchTheMenuWithTheDemoVacuumTurning()
    {
        Start(7);
        string instructions = Play("click Instructions", "wait 30", "show");
        Assert.Contains("menu hidden, instructions shown", instructions);
        Assert.Equal("demo vacuum: 150.00 degrees", Line(instructions, "demo vacuum"));
        Assert.Equal(new Vector2(14 * 1024 / 81f, 1024 / 25f), scene.gui.iButtons[0].sizeDelta);
        Assert.Contains("menu shown, instructions hidden", Play("click Back", "show"));
    }

    [Fact]
    public void TheAxesMoveThePlayerUpToItsTopSpeedThenItSlows()
    {
        Start(7);
        string moving = Play("click Play", "mouse 512 700", "hold Horizontal 1", "wait 60", "show");
        // With the mouse above the player and only the horizontal axis held, the player faces 0
        // degrees while its turret points at 90, and the camera's x matches the player's to one
        // decimal.
        Assert.InRange(PlayerX(moving), 58, 60);
        Assert.Contains("facing 0.00 degrees turret 90.", Line(moving, "player"));
        Assert.Equal($"camera: ({PlayerX(moving):0.0}, 37.5) size 14.06", Line(moving, "camera"));
        string slowing = Play("hold Horizontal 0", "wait 60", "show");
        // After release the player glides between 0.5 and 1.7 further, then moves less than 0.1
        // over the next 60 frames, so it comes to rest.
        Assert.InRange(PlayerX(slowing) - PlayerX(moving), 0.5f, 1.7f);
        Assert.InRange(PlayerX(Play("wait 60", "show")) - PlayerX(slowing), 0, 0.1f);
    }

    [Theory]
    [InlineData(GameManager.AttackType.Normal, 1, 1)]
    [InlineData(GameManager.AttackType.Freeze, 1, 1)]
    [InlineData(GameManager.AttackType.Electric, 13, 3)]
    [InlineData(GameManager.AttackType.Fire, 31, 2)]
    public void Fire1ShootsTheCurrentAttack(GameManager.AttackType type, int frames, int weapons)
    {
        Start(7);
        Play("click Play", "wait 1");
        Controller.ChangeAttack(type);
        // The 100 frames after the change come before the shot, and the health line must already
        // name the new attack.
        Assert.Contains($"attack: {type}", Play("wait 100", "show"));
        // Fire1 is held for one frame, then frames - 1 more are waited, so the weapon count is
        // read the given number of frames after the press: for Fire 1 + 30 = 31 frames with 2
        // weapons out.
        string shot = Play("mouse 512 0", "hold Fire1 1", "wait 1", "hold Fire1 0", $"wait {frames - 1}", "show");
        Assert.StartsWith($"weapons: {weapons},", Line(shot, "weapons"));
        Assert.Contains("cooldown: 0.", shot);
    }

    [Fact]
    public void ElectricSideSparksFanOutInFrontOfAHorizontalAim()
    {
        Start(7);
        Play("click Play", "wait 1");
        Controller.ChangeAttack(GameManager.AttackType.Electric);
        Play("wait 100", "mouse 1024 384", "hold Fire1 1", "wait 1", "hold Fire1 0", "wait 12");
        GameObject[] sparks = GameObject.FindGameObjectsWithTag("Weapon");
        Assert.Equal(3, sparks.Length);
        // A normalized x of at least 0.85 keeps every spark within about 32 degrees of straight
        // right, the direction of the mouse at the screen's right edge.
        Assert.All(sparks, spark => Assert.InRange(spark.GetComponent<Rigidbody2D>().velocity.normalized.x, 0.85f, 1));
    }

    [Fact]
    public void EnemiesComeChaseAndHurtThePlayerAndDieUnderFire()
    {
        Start(7);
        string hurt = Play("click Play", "wait 200", "show");
        Assert.StartsWith("enemies: 1;", Line(hurt, "enemies"));
        Assert.StartsWith("health: 0.90", Line(hurt, "health"));
        // After drifting right the player aims at the left edge and fires for 100 frames, which
        // must leave no enemy.
        string killed = Play("hold Horizontal 1", "wait 30", "hold Horizontal 0", "mouse 0 384", "hold Fire1 1", "wait 100", "show");
        Assert.Equal("enemies: 0", Line(killed, "enemies"));
    }

    [Fact]
    public void TheVacuumTakesTheNearestEnemysAttackType()
    {
        Start(7);
        Play("click Play", "wait 200");
        // Read before vacuuming, since the enemy is gone afterwards and its type is only seen
        // again in the player's attack.
        GameManager.AttackType type = GameObject.FindGameObjectWithTag("Enemy").GetComponent<EnemyController>().at;
        string vacuumed = Play("press Space", "wait 80", "show");
        Assert.Equal("enemies: 0", Line(vacuumed, "enemies"));
        Assert.EndsWith($"attack: {type}", Line(vacuumed, "health"));
    }

    /// <summary>
    /// The tests index lootPrefabs by Powerup.Type and take the last entry as the key.
    /// </summary>
    GameObject Drop(int loot, Vector3 at) => (GameObject)Object.Instantiate(Loot.lootPrefabs[loot], at, Quaternion.identity);

    [Fact]
    public void PowerupsHealRaiseAndShieldWithTheirCountdownsOnTheHud()
    {
        Start(7);
        Play("click Play", "wait 125", "hold Horizontal -1", "wait 30", "hold Horizontal 0");
        GameObject enemy = GameObject.FindGameObjectWithTag("Enemy");
        Drop((int)Powerup.Type.Attack, enemy.transform.position);
        Play("wait 2");
        // A pickup dropped on the enemy raises that enemy's attack to 2, so powerups work on
        // enemies as well as the player.
        Assert.Equal(2f, enemy.GetComponent<Entity>().attack);

        Entity stats = scene.player.GetComponent<Entity>();
        // Wounding the player first lets the healing powerup show; the five drops together leave
        // hp 10 of a raised 15, which the bar shows as 10 / 15 = 0.67.
        stats.Attack(4);
        foreach (Powerup.Type type in new[] { Powerup.Type.Healing, Powerup.Type.Attack, Powerup.Type.Speed, Powerup.Type.Defense, Powerup.Type.HPBoost })
            Drop((int)type, scene.player.transform.position);
        string taken = Play("wait 2", "show");
        Assert.Equal("powerups: attack up 10.0, speed up 10.0, defense 5.0", Line(taken, "powerups"));
        Assert.Equal((10f, 15, 2f, 15f), (stats.currentHP, stats.startingHP, stats.attack, Controller.maxVelocity));
        Assert.StartsWith("health: 0.67", Line(taken, "health"));
        // After 600 frames the attack and speed timers are off and both values are back to 1 and
        // 10, while defense stays on the line.
        Assert.StartsWith("powerups: attack up off, speed up off, defense", Line(Play("wait 600", "show"), "powerups"));
        Assert.Equal((1f, 10f), (stats.attack, Controller.maxVelocity));
    }

    [Fact]
    public void KeysLightTheirIconsAndTheThirdWins()
    {
        Start(7);
        Play("click Play", "wait 1");
        for (int keys = 1; keys <= 3; keys++)
        {
            // Each key drop must light exactly one more icon, counting 1, 2, 3.
            Drop(Loot.lootPrefabs.Length - 1, scene.player.transform.position);
            Assert.Equal($"keys lit: {keys}", Line(Play("wait 2", "show"), "keys lit"));
        }
        string won = Play("wait 110", "show");
        Assert.Contains("end shown", won);
        Assert.Equal("end text: You found all three keys. You win!", Line(won, "end text"));
        Assert.Equal("key hint: You have all the keys!", Line(won, "key hint"));
    }

    [Fact]
    public void AGateOpensForItsLockTypeAndLeadsIntoANewRoom()
    {
        Start(7);
        string start = Play("click Play", "hold Horizontal -1", "wait 240", "hold Horizontal 0", "wait 60", "show");
        // The fourth word of the gate line names the lock: "East Gate: lock Fire, shown" splits to
        // "Fire," and the comma is trimmed.
        string symbol = Line(start, "East Gate").Split(' ')[3].TrimEnd(',');
        Controller.ChangeAttack(System.Enum.Parse<GameManager.AttackType>(symbol));
        string unlocked = Play("wait 41", "mouse 0 384", "hold Fire1 1", "wait 60", "hold Fire1 0", "show");
        Assert.Equal("East Gate: lock none, hidden", Line(unlocked, "East Gate"));
        // Captured before leaving the room, so the test can check later that every one of them was
        // destroyed.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        string fading = Play("hold Horizontal -1", "wait 40", "show");
        // Mid-transition the fade lies strictly between 0.1 and 1, and the camera size then
        // reaches the 20s or 30s before settling back to 14.06.
        Assert.Matches("^fade: 0.[1-9]", Line(fading, "fade"));
        string zooming = Play("hold Horizontal 0", "wait 150", "show");
        Assert.Matches(@"^camera: .* size [23][0-9]\.", Line(zooming, "camera"));
        string entered = Play("wait 190", "show");
        Assert.All(enemies, enemy => Assert.True(enemy == null));
        Assert.Equal("room: Currently in Room (-1, 0)", Line(entered, "room"));
        Assert.Equal("key hint: The next Key is 2 rooms North.", Line(entered, "key hint"));
        Assert.StartsWith("player: (95.0, 37.5)", Line(entered, "player"));
        Assert.StartsWith("fade: 0.00", Line(entered, "fade"));
        Assert.Equal("weapons: 0, powerups: 0, keys: 0", Line(entered, "weapons"));
        Assert.Equal("camera: (81.3, 37.5) size 14.06", Line(entered, "camera"));
        Assert.Equal(10, Spawner.radius);
    }

    [Fact]
    public void DyingFadesToTheEndScreenThatSaysTheGameIsLost()
    {
        Start(7);
        // Idling 3000 frames lets the enemies wear the player down, which must end on a full fade
        // and the losing text.
        string dead = Play("click Play", "wait 3000", "show");
        Assert.Contains("end shown", dead);
        Assert.Equal("end text: You died. Game over.", Line(dead, "end text"));
        Assert.StartsWith("fade: 1.0", Line(dead, "fade"));
    }

    [Fact]
    public void MuteTurnsTheSoundOffAndOn()
    {
        Start(7);
        // The mute button's alpha is printed on the fade line: 0.20 while muted, 1.00 once sound
        // is back.
        Assert.EndsWith("mute button: 0.20", Line(Play("click Mute", "wait 1", "show"), "fade"));
        Assert.EndsWith("mute button: 1.00", Line(Play("click Mute", "wait 1", "show"), "fade"));
    }

    [Fact]
    public void SpawnLootDropsTheKeyOnlyInTheKeyRoomThenPicksTheNextKeysRoom()
    {
        Start(7);
        Loot.lootChance = 1;
        // A drop chance of 1 with weight only on the last slot makes any loot a key, so only the
        // room check decides whether one appears.
        Loot.lootProbability = new[] { 0f, 0, 0, 0, 0, 1 };
        GameManager.nextKey = new Vector2(1, 0);
        GameManager.spawnLoot(Vector2.zero);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Key"));
        GameManager.nextKey = Vector2.zero;
        GameManager.spawnLoot(Vector2.zero);
        Assert.Single(GameObject.FindGameObjectsWithTag("Key"));
        Assert.NotEqual(Vector2.zero, GameManager.nextKey);
    }

    [Fact]
    public void ALockOpensOnlyForAShotOfItsTypeFromThePlayersWeapons()
    {
        Start(7);
        // Child 2 of the gate is the padlock, and the sprite on its first child is named after the
        // lock's attack type.
        Transform padlock = GameObject.FindGameObjectWithTag("North Gate").transform.GetChild(2);
        SpriteRenderer symbol = padlock.GetChild(0).GetComponent<SpriteRenderer>();
        GameManager.AttackType type = System.Enum.Parse<GameManager.AttackType>(symbol.sprite.name);
        // Three shots in turn: the wrong type on layer 12, the right type on layer 10, then the
        // right type on layer 12; the symbol must stay lit before each, so only the last one opens
        // it. The wrong type is the next value wrapped by 4, so type 3 becomes 0.
        foreach ((GameManager.AttackType shot, int layer) in new[] { (GameManager.AttackType)(((int)type + 1) % 4), type, type }.Zip(new[] { 12, 10, 12 }))
        {
            Assert.True(symbol.enabled);
            GameObject bullet = (GameObject)Object.Instantiate(Controller.attacks[0].weaponPrefab, padlock.position, Quaternion.identity);
            bullet.layer = layer;
            bullet.GetComponent<Weapon>().type = shot;
            bullet.GetComponent<Weapon>().parent = scene.player;
            Play("wait 1");
        }
        Assert.False(symbol.enabled);
    }

    [Fact]
    public void AnEnemysDeathStopsItAndDropsLoot()
    {
        Start(7);
        Loot.lootChance = 1;
        Loot.lootProbability = new[] { 1f, 1, 1, 1, 1, 1 };
        Play("click Play", "wait 125");
        GameObject enemy = GameObject.FindGameObjectWithTag("Enemy");
        // A hit of 100 is far past any enemy's hp, so one frame later the enemy has stopped, its
        // drop is counted, and 60 frames on it is gone.
        enemy.GetComponent<Entity>().Attack(100);
        string dying = Play("wait 1", "show");
        Assert.False(enemy.GetComponent<EnemyController>().active);
        Assert.Equal("weapons: 0, powerups: 1, keys: 0", Line(dying, "weapons"));
        Assert.Equal("enemies: 0", Line(Play("wait 60", "show"), "enemies"));
    }
}
