using System.Linq;
using UnityEngine;
using Xunit;

// The scripts keep their state in statics and the stand-in runs one scene: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The rules that the jobs rest on, through the scripts on the stand-in, without a whole scene
public class RuleTests
{
    public RuleTests() => Host.Reset();

    [Theory]
    [InlineData(0, 0, " in this room!")]
    [InlineData(1, 0, " 1 room East.")]
    [InlineData(-2, 1, " 2 rooms West and 1 room North.")]
    [InlineData(0, -3, " 3 rooms South.")]
    public void KeyTextGivesDirectionsAndPlurals(int x, int y, string text)
    {
        // Positive x reads East and negative West, positive y North and negative South, and a
        // distance of 1 takes the singular "room".
        GameManager.nextKey = new Vector2(x, y);
        Assert.Equal(text, new GameObject("Manager").AddComponent<GameManager>().keyText());
    }

    [Fact]
    public void AttackTakesDefenseFirstAndKeepsHpWithinZeroAndItsStart()
    {
        Entity robot = new GameObject("Robot").AddComponent<Entity>();
        // One frame lets the entity start, giving it its 10 hp before it is hit.
        Host.Frame();
        robot.defense = 2;
        robot.Attack(5);
        // Defense soaks damage first: 5 against defense 2 uses it all and takes 3, leaving 7 hp; 3
        // against defense 4 only drops defense to 1.
        Assert.Equal((0f, 7f), (robot.defense, robot.currentHP));
        robot.defense = 4;
        robot.Attack(3);
        Assert.Equal((1f, 7f), (robot.defense, robot.currentHP));
        // Healing stops at the starting hp of 10, and a hit of 50 stops at 0.
        robot.Heal(20);
        Assert.Equal(10, robot.currentHP);
        robot.Attack(50);
        Assert.Equal((0f, 0f), (robot.defense, robot.currentHP));
    }

    [Fact]
    public void TempPowerupRaisesAttackAndTopSpeedUntilItsTimerEnds()
    {
        GameObject enemy = new GameObject("Enemy");
        Entity stats = enemy.AddComponent<Entity>();
        EnemyController controller = enemy.AddComponent<EnemyController>();
        // Disabled so its chase code, which looks up a Player-tagged object, stays out of the
        // frames, while the powerups can still change its maxVelocity.
        controller.enabled = false;
        controller.maxVelocity = 3;
        Host.Frame();
        stats.TempPowerup(Powerup.Type.Attack, 2);
        stats.TempPowerup(Powerup.Type.Speed, 4);
        // Attack 1 + 2 = 3 and top speed 3 + 4 = 7.
        Assert.Equal((3f, 7f), (stats.attack, controller.maxVelocity));
        for (int i = 0; i < 590; i++)
            Host.Frame();
        Assert.True(stats.attackUp && stats.speedUp);
        for (int i = 0; i < 20; i++)
            Host.Frame();
        // Both timers end between frames 591 and 610, and each returns its value to the start:
        // attack 1, speed 3.
        Assert.Equal((false, false, 1f, 3f), (stats.attackUp, stats.speedUp, stats.attack, controller.maxVelocity));
    }

    [Theory]
    [InlineData(0, 5f, 1, 5f, 3)]
    [InlineData(7, 20f, 2, 3.5f, 5)]
    [InlineData(15, 25f, 3, 1f, 7)]
    public void SpawnerResetStepsTheDifficultyUp(int difficulty, float radius, int number, float delay, int hp)
    {
        Spawner.Reset(difficulty);
        Assert.Equal((radius, number, delay, hp), (Spawner.radius, Spawner.number, Spawner.delay, EnemyController.baseHP));
    }

    [Fact]
    public void SpawnerResetPastTheTableIsRandomWithinItsRanges()
    {
        // Past the table's end each value is drawn at random within the ranges below.
        Spawner.Reset(40);
        Assert.InRange(Spawner.radius, 20f, 25f);
        Assert.InRange(Spawner.number, 2, 5);
        Assert.InRange(Spawner.delay, 1f, 3f);
        Assert.InRange(EnemyController.baseHP, 5, 10);
    }

    static void MakeCave(float fillPercent)
    {
        // The edge prefabs carry direction tags, so the generated wall pieces can be found by tag;
        // the frame at the end runs the generation.
        MapGenerator map = new GameObject("Manager").AddComponent<MapGenerator>();
        map.edge = Host.Prefab(new GameObject("Edges"));
        map.edgeUp = Host.Prefab(new GameObject("Up") { tag = "Up" });
        map.edgeDown = Host.Prefab(new GameObject("Down") { tag = "Down" });
        map.edgeLeft = Host.Prefab(new GameObject("Left") { tag = "Left" });
        map.edgeRight = Host.Prefab(new GameObject("Right") { tag = "Right" });
        map.fillPercent = fillPercent;
        Host.Frame();
    }

    static Vector2[] Pieces(string tag) => GameObject.FindGameObjectsWithTag(tag).Select(p => (Vector2)p.transform.position).ToArray();

    [Fact]
    public void SolidCaveIsCarvedThroughByTheFourEntrances()
    {
        // A fill of 1 makes every cell solid, so the only open space is what the entrances carve.
        MakeCave(1);
        // Columns 47 to 52 and rows 35 to 39 are open, walled on each side but where they cross
        Assert.True(Pieces("Right").Length == 70 && Pieces("Right").All(p => p.x == 47));
        Assert.True(Pieces("Left").Length == 70 && Pieces("Left").All(p => p.x == 53));
        Assert.True(Pieces("Up").Length == 94 && Pieces("Up").All(p => p.y == 35));
        Assert.True(Pieces("Down").Length == 94 && Pieces("Down").All(p => p.y == 40));
    }

    [Fact]
    public void OpenCaveIsWalledAlongItsBorderButAtTheEntrances()
    {
        // A fill of 0 leaves the inside open, so walls appear only along the border, with gaps
        // where the entrance bands cross it: x between 47 and 53, y between 35 and 40.
        MakeCave(0);
        Assert.Contains(new Vector2(20.5f, 3), Pieces("Up"));
        Assert.Contains(new Vector2(20.5f, 72), Pieces("Down"));
        Assert.Contains(new Vector2(3, 20.5f), Pieces("Right"));
        Assert.Contains(new Vector2(97, 20.5f), Pieces("Left"));
        Assert.DoesNotContain(Pieces("Up").Concat(Pieces("Down")), p => p.x > 47 && p.x < 53);
        Assert.DoesNotContain(Pieces("Left").Concat(Pieces("Right")), p => p.y > 35 && p.y < 40);
    }
}
