/*
 * Plays the scene "Game" through Program.Start and Program.Play just as typed lines would, then
 * checks the printed screens and the live objects in Engine.objects. Start rebuilds the scene for
 * every test. Time.time, Engine's frame count and the "playerprefs.txt" file in the working folder
 * carry over between tests, so the tests that depend on the best time set it first. Private state
 * is read by reflection.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Plays the scene "Game" that the start builds, with input fed as the start feeds it.</summary>
public class GameTests {
    /// <summary>
    /// Prefabs are not in Engine.objects, so only scene objects count, active or not. Find throws
    /// when there are none.
    /// </summary>
    static List<T> All<T>() => Engine.objects.SelectMany(g => g.GetComponents<T>()).ToList();
    static T Find<T>() => All<T>().First();
    static Transform PlayerAt => Find<Player>().transform;
    /// <summary>
    /// The origin is added to the checked points because the Fire object stands there without a
    /// collider. Triggers, such as the axe blade, are ignored.
    /// </summary>
    static void AssertClearOfAll(Component c, float distance) {
        Assert.All(All<Collider>().Where(o => !o.isTrigger && o.gameObject != c.gameObject).Select(o => o.transform.position).Append(new Vector3()),
            p => Assert.True(Vector3.Distance(p, c.transform.position) >= distance));
    }

    /// <summary>
    /// This reads Countdown's private curHealth field by reflection, so renaming that field breaks
    /// the tests at run time.
    /// </summary>
    static int Health() => (int)typeof(Countdown).GetField("curHealth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<Countdown>());

    [Fact]
    public void Job1TitleFlashesAndNothingStartsBeforeFire1() {
        Program.Start();
        Text title = Find<FlashText>().GetComponent<Text>();
        List<float> alphas = new List<float>();
        // "0.02" plays a single frame, so these are 20 frame-by-frame alpha readings. Each step
        // must be 0.1 either way, and both ends, under 0.15 and over 0.85, must be reached.
        for (int i = 0; i < 20; i++) {
            Program.Play("0.02");
            alphas.Add(title.color.a);
        }
        Assert.All(alphas.Zip(alphas.Skip(1), (a, b) => b - a), step => Assert.Equal(0.1f, System.Math.Abs(step), 0.001f));
        Assert.Contains(alphas, a => a < 0.15f);
        Assert.Contains(alphas, a => a > 0.85f);

        string screen = Program.Play("3");
        Assert.Contains("\"Time: 0\"", screen);
        Assert.Contains("\"Best Time: " + PlayerPrefs.GetFloat("score", 0) + "\"", screen);
        Assert.Empty(All<Tree>());
        Assert.Empty(All<Enemy>());

        screen = Program.Play("1 Fire1");
        Assert.DoesNotContain("press Fire1", screen);
        Assert.Contains("\"Time: 0.98", screen);
        Assert.Equal(10, All<Tree>().Count);
    }

    [Fact]
    public void Job2WalksTurnsAndStopsAtTheViewsEdge() {
        Program.Start();
        Program.Play("0.1 Fire1");
        // One second right moves 3.5 and half a second on A comes back 1.75, so the walk speed is
        // 3.5 per second. Facing left flips the x scale negative.
        Program.Play("1 RightArrow");
        Assert.Equal(3.5f, PlayerAt.position.x, 0.01f);
        Program.Play("0.5 A");
        Assert.Equal(1.75f, PlayerAt.position.x, 0.01f);
        Assert.True(PlayerAt.localScale.x < 0);
        Program.Play("4 D W");
        Assert.Equal(1f, PlayerAt.localScale.z);
        // Four seconds would cover 14 units, so the player must stop at the corner. The 0.06 slack
        // covers one frame's step, 3.5/60, about 0.058.
        Assert.InRange(PlayerAt.position.x, Game.maxX, Game.maxX + 0.06f);
        Assert.InRange(PlayerAt.position.y, Game.maxY, Game.maxY + 0.06f);
        Find<Player>().AddWood(5);
        Program.Play("1 S");
        // With five wood carried, a second of walking covers 2.7 instead of 3.5.
        Assert.Equal(Game.maxY - 2.7f, PlayerAt.position.y, 0.07f);
    }

    [Fact]
    public void Job3SwingChopsATreeDownForItsWood() {
        Program.Start();
        Program.Play("0.1 Fire1");
        // Player and tree are moved far from everything else, with the tree 0.9 to the right where
        // the axe reaches, so only this tree can be hit.
        PlayerAt.position = new Vector3(30, 30, 0);
        Tree tree = Find<TreeManager>().trees[0];
        tree.transform.position = new Vector3(30.9f, 30, 0);
        int health = tree.health;
        Program.Play("0.8 Fire1");
        Assert.Equal(health - 1, tree.health);
        Assert.Equal(Color.red, tree.GetComponent<SpriteRenderer>().color);
        Program.Play("0.6");
        Assert.Equal(new Color(1, 1, 1), tree.GetComponent<SpriteRenderer>().color);
        for (int i = 0; i < 4 && tree.health > 1; i++) {
            Program.Play("1.2 Fire1");
        }
        string screen = Program.Play("0.8 Fire1");
        // The destroyed tree compares equal to null, yet its numWood can still be read, because
        // destroying only sets the engine's gone flag.
        Assert.True(tree == null);
        Assert.Contains("\"Wood carried " + tree.numWood + "\"", screen);
        // The count is back to ten, so a new tree was planted. The effect copy is listed where the
        // tree stood and is gone half a second later.
        Assert.Equal(10, All<Tree>().Count);
        Assert.Contains("TreeEffect(Clone) (30.9, 30) Particlize", screen);
        Assert.DoesNotContain("TreeEffect", Program.Play("0.5"));
    }

    [Fact]
    public void Job4TenTreesOfFourKindsStandClearOfAll() {
        Program.Start();
        Program.Play("0.05 Fire1");
        TreeManager treeManager = Find<TreeManager>();
        HashSet<string> kinds = new HashSet<string>();
        // Five rounds: each destroys all ten trees, empties the list and plays one frame. After
        // that, ten new trees must stand inside the bounds, at least 0.95 from every collider and
        // the fire. Across all 50 trees, all four kinds must appear.
        for (int planting = 0; planting < 5; planting++) {
            Assert.Equal(10, treeManager.trees.Count);
            foreach (Tree tree in treeManager.trees) {
                kinds.Add(tree.name);
                Assert.InRange(tree.transform.position.x, Game.minX, Game.maxX);
                Assert.InRange(tree.transform.position.y, Game.minY, Game.maxY);
                AssertClearOfAll(tree, 0.95f);
                UnityEngine.Object.Destroy(tree.gameObject);
            }
            treeManager.trees.Clear();
            Program.Play("0.02");
        }
        Assert.Equal(4, kinds.Count);
    }

    [Fact]
    public void Job5EnemiesComeEveryFiveSecondsAndAnAxeHitDestroysOne() {
        Program.Start();
        Program.Play("0.05 Fire1");
        EnemyManager enemyManager = Find<EnemyManager>();
        // Exactly one enemy exists just after the start. There is still one 4.9 s later, and 0.2 s
        // after that there is a second.
        Enemy first = Assert.Single(enemyManager.enemies);
        AssertClearOfAll(first, 1.9f);
        Program.Play("4.9");
        Assert.Single(enemyManager.enemies);
        Program.Play("0.2");
        Assert.Equal(2, enemyManager.enemies.Count);

        PlayerAt.position = new Vector3(30, 30, 0);
        // The swing starts first and the enemy is moved into reach afterwards, so the hit must
        // come from the swing already under way, within the next 0.1 s.
        Program.Play("0.75 Fire1");
        first.transform.position = new Vector3(30.9f, 30, 0);
        string screen = Program.Play("0.1");
        Assert.True(first == null);
        Assert.Single(enemyManager.enemies);
        Assert.Matches("EnemyEffect\\(Clone\\) \\(30.* EnemyDest", screen);
        Assert.DoesNotContain("EnemyEffect", Program.Play("0.3"));
    }

    [Fact]
    public void Job6WoodFeedsTheFireWhichSwells() {
        Program.Start();
        Program.Play("0.5 Fire1");
        Program.Play("4");
        Assert.Equal(23, Health());
        Find<Player>().AddWood(2);
        // Standing at (0, -1.5) by the fire, the player hands over both wood within three frames,
        // raising health from 23 to 25 and playing the drop sound.
        PlayerAt.position = new Vector3(0, -1.5f, 0);
        Assert.Contains("\"Wood carried 0\"", Program.Play("0.05"));
        Assert.Equal(25, Health());
        Assert.True(Find<Game>().dropWood.isPlaying);
        Transform fire = Find<FireExtinguish>().transform;
        Program.Play("1");
        Assert.Equal(1.5f, fire.localScale.x, 0.02f);
        Program.Play("1");
        Assert.Equal(1f, fire.localScale.x, 0.02f);
    }

    [Fact]
    public void Job7FireBurnsDownAsTheLightCircleAndClockShow() {
        Program.Start();
        // Three idle seconds come before Fire1, and they must not count against the fire's health.
        Program.Play("3");
        Program.Play("0.5 Fire1");
        Program.Play("2");
        Assert.Equal(24, Health());
        string screen = Program.Play("2");
        Assert.Equal(23, Health());
        Countdown countdown = Find<Countdown>();
        // At 23 of 25 health, the scale is sqrt(0.92 × 200) ≈ 13.56 by sqrt(0.92 × 120) ≈ 10.51.
        Assert.Equal(Mathf.Sqrt(23f / 25 * 200), countdown.circle.transform.localScale.x, 0.001f);
        Assert.Equal(Mathf.Sqrt(23f / 25 * 120), countdown.circle.transform.localScale.y, 0.001f);
        Assert.Equal(4.48f, countdown.time, 0.01f);
        Assert.Contains("\"Time: " + countdown.time + "\"", screen);
        Assert.Contains("\"Best Time: " + Mathf.Max(countdown.time, PlayerPrefs.GetFloat("score", 0)) + "\"", screen);
    }

    [Fact]
    public void Job8GustsOfThreePuffsEachTakeOneHealth() {
        Program.Start();
        // There is no wind before 4.9 s. By 5.7 s there is one gust of exactly three puffs, all at
        // a single windspeed between 1 and 3.
        Program.Play("4.9");
        Assert.Empty(All<WindPuffBehaviour>());
        Program.Play("0.8");
        List<WindPuffBehaviour> gust = All<WindPuffBehaviour>();
        Assert.Equal(3, gust.Count);
        Assert.InRange(Assert.Single(gust.Select(p => p.windspeed).Distinct()), 1, 3);
        HashSet<WindPuffBehaviour> seen = new HashSet<WindPuffBehaviour>(gust);
        // This runs for up to 32 s in 0.1 s steps, until every puff of the gust is destroyed.
        // Health must always equal 25 less the puffs seen so far that are marked windused, and
        // live puffs must stay within 20.5 of the origin.
        for (int i = 0; i < 320 && gust.Any(p => p != null); i++) {
            Program.Play("0.1");
            seen.UnionWith(All<WindPuffBehaviour>());
            Assert.Equal(25 - seen.Count(p => p.windused), Health());
            Assert.All(gust.Where(p => p != null), p => Assert.True(p.transform.position.magnitude < 20.5f));
        }
        Assert.All(gust, p => Assert.True(p == null));
    }

    /// <summary>
    /// Plays up to 60 s in 0.1 s steps until the black cover is active, then plays one step more.
    /// </summary>
    static string PlayUntilGameOver() {
        Program.Start();
        Program.Play("0.1 Fire1");
        for (int i = 0; i < 600 && !Find<Countdown>().black.activeSelf; i++) {
            Program.Play("0.1");
        }
        return Program.Play("0.1");
    }

    [Fact]
    public void Job9GameOverSavesTheBestTimeAndReloads() {
        PlayerPrefs.SetFloat("score", 0);
        PlayerPrefs.Save();
        string screen = PlayUntilGameOver();
        Countdown countdown = Find<Countdown>();
        Assert.DoesNotContain("\nFire ", screen);
        Assert.Contains("\nBlack (0, 0) scale (20, 12) colour (0, 0, 0, 1)", screen);
        float time = countdown.time;
        // The clock stays frozen for half a second. After another half second the scene has been
        // reloaded: the old Countdown is gone and the title and best time show again.
        Program.Play("0.5");
        Assert.Equal(time, countdown.time);
        screen = Program.Play("0.5");
        Assert.True(countdown == null);
        Assert.Contains("press Fire1", screen);
        Assert.Contains("\"Best Time: " + time + "\"", screen);
    }

    [Fact]
    public void Job10BestTimeIsThereOnTheNextStart() {
        PlayerPrefs.SetFloat("score", 0);
        PlayerPrefs.Save();
        PlayUntilGameOver();
        float time = Find<Countdown>().time;
        // The built program runs as a separate process in the same working folder, with its input
        // closed at once. It therefore prints only its start screen, whose best time must come
        // from the file.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location) {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using Process run = Process.Start(start);
        run.StandardInput.Close();
        Assert.Contains("\"Best Time: " + time + "\"", run.StandardOutput.ReadToEnd());
        run.WaitForExit();
    }

    [Fact]
    public void Job11MusicLoopsOncePlayStarts() {
        Program.Start();
        Program.Play("1");
        AudioSource music = Find<BGMusic>().gameLoop;
        Assert.False(music.isPlaying);
        Program.Play("0.1 Fire1");
        Assert.True(music.isPlaying && music.loop);
    }

    [Fact]
    public void SwingRulesNoHitOnNothingNoSecondSwingWithinCooldownNoWalkingMidSwing() {
        Program.Start();
        Program.Play("0.1 Fire1");
        PlayerAt.position = new Vector3(30, 30, 0);
        // Swinging at nothing for 1.2 s, then placing the tree within reach without a new press,
        // must do no damage.
        Program.Play("1.2 Fire1");
        Tree tree = Find<TreeManager>().trees[0];
        int health = tree.health;
        tree.transform.position = new Vector3(30.9f, 30, 0);
        Program.Play("0.1");
        Assert.Equal(health, tree.health);

        // Holding DownArrow through a second that starts with a swing must leave y at 30, while
        // the swing still lands one hit.
        Program.Play("1 Fire1 DownArrow");
        Assert.Equal(30f, PlayerAt.position.y);
        Assert.Equal(health - 1, tree.health);
        // This press falls within the swing's cooldown, so no hit follows in the next second.
        Program.Play("0.05 Fire1");
        Program.Play("1");
        Assert.Equal(health - 1, tree.health);
    }

    [Fact]
    public void WoodRulesSpeedFloorAndFireHealthCap() {
        Program.Start();
        Program.Play("0.1 Fire1");
        // With 30 wood the walk speed bottoms out at 0.3 per second. Handing all 30 in empties the
        // load and leaves health capped at 25.
        Find<Player>().AddWood(30);
        Program.Play("0.1 RightArrow");
        Assert.Equal(0.3f * Time.deltaTime, Find<Player>().moveX);
        PlayerAt.position = new Vector3(0, -1.5f, 0);
        Program.Play("0.1");
        Assert.Equal(0, Find<Player>().woodCarried);
        Assert.Equal(25, Health());
    }

    [Fact]
    public void BestTimeIsSavedOnlyWhenBeaten() {
        // A stored best of 1000 beats any run here, so it must stay 1000 and show as the best
        // time.
        PlayerPrefs.SetFloat("score", 1000);
        PlayerPrefs.Save();
        Assert.Contains("\"Best Time: 1000\"", PlayUntilGameOver());
        Assert.Equal(1000, PlayerPrefs.GetFloat("score", 0));
    }
}
