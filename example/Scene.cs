// The game's one scene, built in code the way Unity's scene file wires it, on stubs/UnityEngine.
// Sprites and sounds are blank placeholders with names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the whole game world built by hand: the constructor creates and wires every object, Run
/// turns one typed command into input changes or Host frames, and Show prints state read back from
/// the objects kept in these fields.
/// </summary>
public class Scene
{
    public readonly GameObject player;
    public readonly GameManager manager;
    public readonly GUIManager gui;
    readonly Camera view;
    readonly Transform demoVacuum;
    readonly Gate[] gates;
    readonly Image muteButton;
    /// <summary>
    /// Handlers reached by the click command, keyed by exact, case-sensitive name; only Button and
    /// the Mute entry fill it, so clicking any other name answers unknown command.
    /// </summary>
    readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>();

    public Scene()
    {
        // Host keeps its objects, input, physics matrix and volume in static fields, and every
        // GameObject made below registers itself there, so this reset must come first or a second
        // Scene would share objects with the first.
        Host.Reset();
        // From here on PhysicsStep reports no contact between layer 10, given to the player next,
        // and layer 12.
        Physics2D.IgnoreLayerCollision(10, 12);

        // The player and its weapons
        player = Make("Player", "Player", 10, new Vector3(50, 37.5f, 0));
        // Host's physics only tests colliders whose object has a Rigidbody2D against the others,
        // so this body, a circle of radius 1, is what lets the player raise contact messages
        // itself.
        Body(player, 1).AddComponent<SpriteRenderer>().sprite = new Sprite("Normal");
        Entity stats = player.AddComponent<Entity>();
        stats.deathNoise = Sound("Death");
        player.AddComponent<AudioSource>();
        player.AddComponent<ParticleSystem>();
        // Show reads the turret as the player's child 0, so it has to stay the first child
        // attached to the player.
        GameObject turret = Make("Turret", parent: player);
        Make("Muzzle", parent: turret, position: new Vector3(0, 1.5f, 0));
        GameObject vacuum = Make("Vacuum", parent: player);
        vacuum.AddComponent<ParticleSystem>();
        vacuum.AddComponent<Vacuum>();
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.maxVelocity = 10;
        controller.deceleration = new Vector2(0.9f, 0.9f);
        // Layers 9 and 11, mask 512 | 2048 = 2560: walls and gate locks are put on layer 9 below,
        // the enemy prefab on layer 11.
        controller.attackHitMask = 1 << 9 | 1 << 11;
        // Made with Prefab, bullet and laser stay out of Host's live objects until copied; the
        // spark and fire children below count as out of the scene too, since whether an object is
        // in the scene is taken from its root.
        GameObject bullet = Weapon(Prefab("Bullet", "Weapon"), GameManager.AttackType.Normal, 0.25f);
        GameObject laser = Weapon(Prefab("Laser", "Weapon"), GameManager.AttackType.Freeze, 0);
        // Radius 0 gave the laser a body without a circle collider, so the edge collider added
        // next is its only shape.
        laser.AddComponent<LineRenderer>();
        laser.AddComponent<EdgeCollider2D>();
        GameObject sparks = Prefab("Sparks");
        foreach (string spark in new[] { "Left Spark", "Right Spark", "Main Spark" })
            Weapon(Make(spark, "Weapon", parent: sparks), GameManager.AttackType.Electric, 0.3f);
        GameObject fire = Prefab("Fire");
        Weapon(Make("Fireball", "Weapon", parent: fire), GameManager.AttackType.Fire, 0.5f);
        Weapon(Make("Explosion", "Weapon", parent: fire), GameManager.AttackType.Fire, 2);
        // Each entry is name, weapon, speed, damage, delay in that order: the bullet flies at 20
        // with damage 1 and delay 0.3, while the laser has speed 1, damage 0.05 and delay 1.5.
        controller.attacks = new[]
        {
            Attack("Normal", bullet, 20, 1, 0.3f),
            Attack("Freeze", laser, 1, 0.05f, 1.5f),
            Attack("Electric", sparks, 0.1f, 1, 0.8f),
            Attack("Fire", fire, 0.5f, 2, 1),
        };

        // The manager, its cave and its loot
        GameObject managerObject = Make("Manager", "Manager");
        manager = managerObject.AddComponent<GameManager>();
        MapGenerator map = managerObject.AddComponent<MapGenerator>();
        map.edge = Prefab("Edges");
        // Horizontal edges are 1 by 0.2 boxes and vertical ones 0.2 by 1, all prefabs on layer 9.
        map.edgeUp = Wall("Edge Up", 1, 0.2f);
        map.edgeDown = Wall("Edge Down", 1, 0.2f);
        map.edgeLeft = Wall("Edge Left", 0.2f, 1);
        map.edgeRight = Wall("Edge Right", 0.2f, 1);
        Loot loot = managerObject.AddComponent<Loot>();
        loot.lootChance = 0.5f;
        GameObject key = Pickup(Prefab("Key", "Key"));
        key.AddComponent<UnlockObjective>().sound = Sound("Key");
        // Enum.GetValues lists the types in ascending value, so lootPrefabs holds one powerup per
        // type in that order and the key last.
        loot.lootPrefabs = Enum.GetValues<Powerup.Type>().Select(type => Powerup(type)).Append(key).ToArray();
        loot.lootProbability = new[] { 0.2f, 0.4f, 0.55f, 0.7f, 0.85f, 1 };

        // Enemies
        GameObject enemy = Prefab("Enemy", "Enemy", 11);
        // EnemyController's Awake reads the Entity added on the next line; that works only because
        // the enemy is a prefab, so AddComponent sends no Awake now, and Host.Copy sends Awake to
        // a copy once all its components exist.
        enemy.AddComponent<EnemyController>().maxVelocity = 3;
        enemy.AddComponent<Entity>().deathNoise = Sound("Enemy Death");
        Body(enemy, 1).AddComponent<SpriteRenderer>();
        enemy.AddComponent<AudioSource>();
        enemy.AddComponent<ParticleSystem>();
        // The spawner stands at the player's start point, (50, 37.5).
        Make("Spawner", position: new Vector3(50, 37.5f, 0)).AddComponent<Spawner>().enemyPrefab = enemy;

        // The gates, where PlayerController.EnterRoom walks the player in from
        gates = new[]
        {
            Gate("North Gate", global::Gate.Direction.North, new Vector3(50, 75, 0), new Vector2(6, 1)),
            Gate("South Gate", global::Gate.Direction.South, new Vector3(50, 0, 0), new Vector2(6, 1)),
            Gate("East Gate", global::Gate.Direction.East, new Vector3(0, 37.5f, 0), new Vector2(1, 6)),
            Gate("West Gate", global::Gate.Direction.West, new Vector3(100, 37.5f, 0), new Vector2(1, 6)),
        };

        GameObject cameraObject = Make("Main Camera", "MainCamera", position: new Vector3(50, 37.5f, -10));
        view = cameraObject.AddComponent<Camera>();
        view.orthographicSize = 14.0625f;
        // The camera starts over that same point, 10 units back on z, and FollowPlayer is handed
        // the player's transform directly.
        cameraObject.AddComponent<FollowPlayer>().player = player.transform;

        // The start screen: menu, instructions and the demo player
        GameObject startScreen = Make("Start Screen");
        gui = startScreen.AddComponent<GUIManager>();
        gui.menu = Make("Menu", parent: startScreen);
        // Button registers each handler as it builds the button, so click Play calls
        // manager.StartGame, and click Instructions and click Back both call gui.SwitchScene.
        gui.mButtons = new[] { Button("Play", gui.menu, manager.StartGame), Button("Instructions", gui.menu, gui.SwitchScene) };
        gui.instructions = Make("Instructions", parent: startScreen);
        gui.iButtons = new[] { Button("Back", gui.instructions, gui.SwitchScene) };
        // Only the menu is visible at first; Host.Frame gives no Start or Update to behaviours on
        // a hidden object or under one.
        gui.instructions.SetActive(false);
        gui.player = Make("Demo Player", parent: startScreen);
        demoVacuum = Make("Demo Vacuum", parent: gui.player).transform;
        demoVacuum.gameObject.AddComponent<MenuVacuum>();
        // Hidden too, so the demo vacuum's MenuVacuum, though in the scene, does not start until
        // its parent is shown.
        gui.player.SetActive(false);

        // The HUD and the screens over it
        manager.startScreen = startScreen;
        manager.endScreen = Make("End Screen");
        manager.endScreen.AddComponent<Text>();
        manager.endScreen.AddComponent<Ending>();
        manager.fadeScreen = Image("Fade Screen");
        // Alpha 0: the fade screen starts fully transparent, and Show prints this alpha as fade.
        manager.fadeScreen.color = new Color(1, 1, 1, 0);
        manager.fadeTimer = 30;
        manager.roomLocation = Text("Room Location");
        manager.keyDist = Text("Key Distance");
        manager.playerHealth = Image("Health");
        manager.playerCooldown = Image("Cooldown");
        manager.currentAttack = Image("Current Attack");
        // The HUD's attack sprites are taken from controller.attacks, so both stay in the same
        // order.
        manager.attacks = controller.attacks.Select(a => a.basePrefab).ToArray();
        manager.keyIcon = new[] { Image("Key 1"), Image("Key 2"), Image("Key 3") };
        // powerups and countdowns are paired by index, and Show names them attack up, speed up and
        // defense in that order, so all three lists must stay aligned.
        manager.powerups = new[] { Image("Attack Up"), Image("Speed Up"), Image("Defense") };
        manager.countdowns = new[] { Text("Attack Up Time"), Text("Speed Up Time"), Text("Defense Left") };
        muteButton = Image("Mute Button");
        // Registered directly rather than through Button: ToggleMute switches AudioListener.volume
        // between 0 and 1, and MuteButton's Update sets this image's alpha to 0.2 + 0.8 × volume,
        // so after the next frame Show prints 1.00 with sound on and 0.20 when muted.
        buttons["Mute"] = muteButton.gameObject.AddComponent<MuteButton>().ToggleMute;

        // The scene's first frame, as Unity shows it when the scene loads
        Host.Frame();
    }

    /// <summary>
    /// The parent is attached before the position is set, so the position is local to the parent; a
    /// null parent gives a root object.
    /// </summary>
    static GameObject Make(string name, string tag = "Untagged", int layer = 0, Vector3 position = default, GameObject parent = null)
    {
        GameObject go = new GameObject(name) { tag = tag, layer = layer };
        go.transform.parent = parent?.transform;
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// The object stays in Host's list, but as a prefab it and its children are skipped by Live,
    /// get no Awake from AddComponent, and run only as copies made by Instantiate.
    /// </summary>
    static GameObject Prefab(string name, string tag = "Untagged", int layer = 0) => Host.Prefab(Make(name, tag, layer));

    static AudioClip Sound(string name) => new AudioClip(name, 0.5f);

    static GameObject Body(GameObject go, float radius)
    {
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = radius;
        return go;
    }

    /// <summary>
    /// A positive radius gives a full body with a circle collider; zero gives only the Rigidbody2D
    /// and leaves the collider to the caller.
    /// </summary>
    static GameObject Weapon(GameObject go, GameManager.AttackType type, float radius)
    {
        go.AddComponent<Weapon>().type = type;
        if (radius > 0)
            Body(go, radius);
        else
            go.AddComponent<Rigidbody2D>();
        return go;
    }

    /// <summary>
    /// The attack's sprite and sound both carry the attack's name.
    /// </summary>
    static PlayerController.AttackInfo Attack(string name, GameObject weapon, float speed, float damage, float delay) => new PlayerController.AttackInfo
    {
        basePrefab = new Sprite(name), weaponPrefab = weapon, speed = speed, damage = damage, delay = delay, attackNoise = Sound(name),
    };

    static GameObject Wall(string name, float width, float height)
    {
        // Layer 9, the one the player's attackHitMask includes.
        GameObject wall = Prefab(name, layer: 9);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return wall;
    }

    static GameObject Pickup(GameObject go)
    {
        // A trigger and no Rigidbody2D: Host's physics only notices a pickup when some body's
        // collider reaches it, and then sends trigger messages to both sides.
        CircleCollider2D area = go.AddComponent<CircleCollider2D>();
        area.isTrigger = true;
        go.AddComponent<AudioSource>();
        return go;
    }

    static GameObject Powerup(Powerup.Type type)
    {
        GameObject go = Pickup(Prefab(type.ToString(), "Powerup"));
        Powerup powerup = go.AddComponent<Powerup>();
        powerup.type = type;
        // Attack powerups get value 1, every other type 5; because Scene has a method named
        // Powerup, the type is reached as global::Powerup.
        powerup.value = type == global::Powerup.Type.Attack ? 1 : 5;
        powerup.sound = Sound(type.ToString());
        return go;
    }

    static Gate Gate(string tag, Gate.Direction direction, Vector3 position, Vector2 lockSize)
    {
        // The gate's tag is its name, which Show prints as the gate's label.
        GameObject go = Make(tag, tag, position: position);
        BoxCollider2D area = go.AddComponent<BoxCollider2D>();
        area.size = new Vector2(8, 8);
        area.isTrigger = true;
        // Children are made in a fixed order, left door 0, right door 1, lock 2, with the symbol
        // as the lock's child 0; Show finds the lock and symbol by these indexes.
        Make("Left Door", parent: go).AddComponent<SpriteRenderer>();
        Make("Right Door", parent: go).AddComponent<SpriteRenderer>();
        // The lock sits on layer 9 with a solid box, like the walls, so the player's attackHitMask
        // covers it.
        GameObject padlock = Make("Lock", layer: 9, parent: go);
        padlock.AddComponent<SpriteRenderer>();
        padlock.AddComponent<BoxCollider2D>().size = lockSize;
        Make("Symbol", parent: padlock).AddComponent<SpriteRenderer>();
        // One sprite per attack type value 0 to 3, each named by casting the index to
        // GameManager.AttackType.
        padlock.AddComponent<Lock>().typeSymbol = Enumerable.Range(0, 4).Select(i => new Sprite(((GameManager.AttackType)i).ToString())).ToArray();
        Gate gate = go.AddComponent<Gate>();
        gate.direction = direction;
        return gate;
    }

    RectTransform Button(string name, GameObject parent, Action onClick)
    {
        // A later button with the same name replaces the earlier handler; click calls it directly,
        // with no UI event in between.
        buttons[name] = onClick;
        return Make(name, parent: parent).AddComponent<RectTransform>();
    }

    static Image Image(string name) => Make(name).AddComponent<Image>();

    static Text Text(string name) => Make(name).AddComponent<Text>();

    // Runs one typed command; what `show` prints is returned
    public string Run(string line)
    {
        // Empty pieces are dropped, so "hold  Horizontal   1" gives three words; a blank line or
        // one starting with # prints nothing.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return "";
        switch (words[0])
        {
            case "click" when words.Length == 2 && buttons.ContainsKey(words[1]):
                buttons[words[1]]();
                return "";
            case "hold" when words.Length == 3:
                // The axis stays at this value on every later frame until another hold sets it; a
                // word that is not a number makes float.Parse throw out of Run.
                Input.SetAxis(words[1], Number(words[2]));
                return "";
            case "press" when words.Length == 2 && words[1] == "Space":
                // Host.Frame moves pressed keys into the down set, so GetKeyDown sees the press
                // during exactly the next frame, the first of the following wait.
                Input.Press(KeyCode.Space);
                return "";
            case "mouse" when words.Length == 3:
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                return "";
            case "wait" when words.Length == 2:
                // A count of 0 or below runs no frame; a word int.Parse cannot read throws.
                for (int i = int.Parse(words[1]); i > 0; i--)
                    Host.Frame();
                return "";
            case "show" when words.Length == 1:
                return Show();
        }
        // Known commands with the wrong word count also land here, such as show with an argument.
        return "unknown command: " + line + "\n";
    }

    /// <summary>
    /// Invariant culture, so 0.5 parses the same whatever the system's culture.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// activeInHierarchy, so a screen under a hidden parent also counts as hidden.
    /// </summary>
    static string Shown(GameObject go) => go.activeInHierarchy ? "shown" : "hidden";

    /// <summary>
    /// Math.Round rounds half to even, so 0.125 gives 0.12; adding 0.0 turns a rounded -0 into 0.
    /// </summary>
    static string Fixed(float f) => (Math.Round(f, 2) + 0.0).ToString("0.00", CultureInfo.InvariantCulture); // no "-0.00"

    // Where a transform's up points, in degrees from the screen's right
    static string Degrees(Transform t) => Fixed(Mathf.Atan2(t.up.y, t.up.x) * Mathf.Rad2Deg) + " degrees";

    public string Show()
    {
        PlayerController controller = player.GetComponent<PlayerController>();
        Entity stats = player.GetComponent<Entity>();
        var s = new StringBuilder();
        s.AppendLine($"frame: {Host.frameCount}");
        s.AppendLine($"screens: start {Shown(manager.startScreen)}, menu {Shown(gui.menu)}, instructions {Shown(gui.instructions)}, end {Shown(manager.endScreen)}");
        s.AppendLine($"end text: {manager.endScreen.GetComponent<Text>().text}");
        s.AppendLine($"room: {manager.roomLocation.text}");
        s.AppendLine($"key hint: {manager.keyDist.text}");
        // A missing sprite prints as an empty name.
        s.AppendLine($"health: {Fixed(manager.playerHealth.fillAmount)}, cooldown: {Fixed(manager.playerCooldown.fillAmount)}, attack: {manager.currentAttack.sprite?.name}");
        s.AppendLine($"keys lit: {manager.keyIcon.Count(i => i.enabled)}");
        string[] powerupNames = { "attack up", "speed up", "defense" };
        s.AppendLine("powerups: " + string.Join(", ", powerupNames.Select((name, i) => manager.powerups[i].enabled ? $"{name} {manager.countdowns[i].text}" : $"{name} off")));
        s.AppendLine($"fade: {Fixed(manager.fadeScreen.color.a)}, mute button: {Fixed(muteButton.color.a)}");
        // An up vector of (0, 1) shows as 90.00 degrees, one of (1, 0) as 0.00.
        s.AppendLine($"player: {(Vector2)player.transform.position} hp {Fixed(stats.currentHP)} defense {Fixed(stats.defense)} attack {controller.at}"
            + $" facing {Degrees(player.transform)} turret {Degrees(player.transform.GetChild(0))}");
        foreach (Gate gate in gates)
        {
            // Child 2 is the lock and its child 0 the symbol, as Gate built them.
            Transform padlock = gate.transform.GetChild(2);
            SpriteRenderer symbol = padlock.GetChild(0).GetComponent<SpriteRenderer>();
            s.AppendLine($"{gate.tag}: lock {(symbol.enabled ? symbol.sprite.name : "none")}, {(padlock.GetComponent<SpriteRenderer>().color.a > 0.01f ? "shown" : "hidden")}");
        }
        // Tag searches go through Host.Live, so prefabs, objects under hidden parents and objects
        // already removed at a frame's end are not counted.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        s.AppendLine($"enemies: {enemies.Length}" + string.Concat(enemies.Select(e => $"; {(Vector2)e.transform.position} hp {Fixed(e.GetComponent<Entity>().currentHP)}")));
        // Each spark and fire child carries the Weapon tag itself, so one live copy of the fire
        // prefab adds two to the weapons count.
        s.AppendLine($"weapons: {GameObject.FindGameObjectsWithTag("Weapon").Length}, powerups: {GameObject.FindGameObjectsWithTag("Powerup").Length}, keys: {GameObject.FindGameObjectsWithTag("Key").Length}");
        s.AppendLine($"camera: {(Vector2)view.transform.position} size {Fixed(view.orthographicSize)}");
        s.AppendLine($"demo vacuum: {Degrees(demoVacuum)}");
        return s.ToString();
    }
}
