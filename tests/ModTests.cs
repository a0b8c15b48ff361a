/*
 * Drives the plugin through the example host's shared statics: a test calls Level for a fresh
 * scene, steps frames with Frame, then reads the marks the stubs leave on enemies, breakables, the
 * HUD and the log. Because the plugin, its legs and its bundle are static, a test that clears them
 * reloads them before it ends.
 */
using System;
using System.IO;
using System.Linq;
using ChainsawLegs;
using HarmonyLib;
using UnityEngine;
using Xunit;
using static ChainsawLegs.WeaponMakerScript;
using static Host;

// Through the example host, which starts the plugin once per process; the tests of a class run one at a time.
public class ModTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test reads only its own console output.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Runs before the first instance constructor redirects the console, so the host's startup and
    /// first level print to the real console, not to a test's writer.
    /// </summary>
    static ModTests() => Level();

    public ModTests() => Console.SetOut(output);

    [Fact]
    public void AwakeLoadsTheBundleBesideTheDllAndLogsItsAssets()
    {
        tcbundle = null;
        plugin.Awake();
        Assert.EndsWith("kaboom (chainsawlegs loaded)\nGot bundle UnityEngine.AssetBundle\nassets/formods/chainsawlegs/legs.prefab\nassets/formods/chainsawlegs/enemydeathparticle.prefab\n", output.ToString());
    }

    [Fact]
    public void StartPatchesContinuousBeamUpdateWithThePrefix()
    {
        Assert.Equal("UpdatePatch", Harmony.GetPatchInfo(AccessTools.Method(typeof(ContinuousBeam), "Update")).Prefixes.Single().PatchMethod.Name);
    }

    [Fact]
    public void MenuArmsTheLegsOnlyWithTheBundleElseTheHudSaysItIsMissing()
    {
        Traverse.Create<WeaponMakerScript>().Field("candoshit").SetValue(false);
        tcbundle = null;
        Level();
        Assert.Contains("asset bundle (filename \"chainsawlegs\", no extensions) is missing", hud.message);
        Assert.Null(legs);
        // Loads the bundle again, because the plugin's static fields carry over into the other
        // tests.
        plugin.Awake();
    }

    [Fact]
    public void FirstLevelUpdateMakesTheLegsOnThePlayerWithTheBeamMarked()
    {
        Level();
        Assert.Same(player.transform, legs.transform.parent);
        Assert.Same(legs.transform.Find("v1_combined"), legsaud.transform);
        Assert.True(legshz.GetComponent<LegsBeamIdentifier>());
    }

    [Fact]
    public void LegsShowTurnAndSpeedUpOnlyWhileSliding()
    {
        Level();
        // The stub turns about the vertical only, so a forward.x of 1.00 below means the legs face
        // the horizontal part of this velocity, +x.
        player.rb.velocity = new Vector3(3, -2, 0);
        player.sliding = false;
        Frame();
        Assert.Equal((false, 0f), (legs.activeSelf, legsaud.pitch));
        player.sliding = true;
        Frame(0.1f);
        Frame(0.1f);
        Assert.Equal("True 0.21 1.00", $"{legs.activeSelf} {legsaud.pitch:F2} {legshz.transform.forward.x:F2}");
    }

    [Fact]
    public void SawCutsWhatIsInItsPathUpToTheWallOrItsReachAndNoOtherBeamDoes()
    {
        Level();
        GameObject impact = legshz.impactEffect = new GameObject();
        // Like the weak crate and the window, this unflagged Breakable sits 0.6 to the side of the
        // +z path, beyond a collider's 0.5 radius, so only the beam's width reaches it.
        Breakable strong = Put(1, -0.6f).AddComponent<Breakable>();
        Frame();
        Assert.Equal((9.5f, "exampledevsaw", true, true, false, true), (enemy.health, enemy.hitter, enemy.GetComponent<Bleeder>().bled, crate.broken, strong.broken, window.shattered));
        // The wall is centred at z 3.5 with radius 0.5, so the beam and its impact effect stop at
        // z 3.
        Assert.Equal("(0.00, 0.00, 3.00) (0.00, 0.00, 3.00)", legshz.lr.GetPosition(1) + " " + impact.transform.position);
        wall.SetActive(false);
        EnemyIdentifier beyond = Enemy(4.5f);
        Frame();
        Assert.Equal("(0.00, 0.00, 999.00) (0.00, 0.00, 3.18) 10", legshz.lr.GetPosition(1) + " " + impact.transform.position + " " + beyond.health);
        Update(Put(0).AddComponent<ContinuousBeam>());
        Assert.Equal(9.5f, enemy.health);
    }

    [Fact]
    public void EnemiesAndThePlayerWaitOutTheirCooldownsAndAnEnemyBelowAHitDiesWithStyle()
    {
        Level();
        EnemyIdentifier face = Enemy(2.5f, 0.5f), dying = Enemy(2.5f, -0.5f);
        face.enemyType = EnemyType.MaliciousFace;
        dying.health = 0.2f;
        Put(1.5f).tag = "Player";
        Frame();
        // Each hit costs an enemy 0.5 (10 to 9.5), so dying, at 0.2, drops below zero in the
        // stub's DeliverDamage and is marked dead, earning the 25 style points.
        Assert.Equal((9.5f, "punch", true, 25, 100), (enemy.health, face.hitter, dying.dead, MonoSingleton<StyleHUD>.Instance.points, player.hp));
        legshz.canHitPlayer = true;
        Frame();
        Frame();
        Assert.Equal((9.5f, 95), (enemy.health, player.hp));
        Frame(0.1f);
        Frame();
        // A 0.1 s frame outlasts the cooldowns, so enemy and player are hit again, while style
        // stays 25 without a kill.
        Assert.Equal((8.5f, 25, 90), (enemy.health, MonoSingleton<StyleHUD>.Instance.points, player.hp));
    }

    [Fact]
    public void AssetsComeFromTheBundleByFullNameOrAutofillAndThroughAddressables()
    {
        Assert.True(FetchFromBundle<GameObject>("legs.prefab", true).transform.Find("v1_combined"));
        // Without autofill the short name fails, since the stub bundle matches only a full
        // lowercased path.
        Assert.Null(FetchFromBundle<GameObject>("legs.prefab"));
        Assert.True(Fetch<GameObject>("assets/formods/chainsawlegs/legs.prefab").GetComponentInChildren<ContinuousBeam>());
    }

    [Fact]
    public void MessagesReachTheHudAndTheLogAtTheirLevel()
    {
        SendHudMessage("sawing", 0, true);
        Log("one");
        Log("two", 2);
        Log("three", 3);
        Assert.Equal("sawing", hud.message);
        Assert.EndsWith("HUD: sawing\none\nWarning: two\nError: three\n", output.ToString());
    }

    [Fact]
    public void ShakeStaysWithinAHundredthOfTheOrigin()
    {
        // Every offset is far beyond a hundredth, and each axis moves exactly 0.01 in its offset's
        // sign: 1 to 1.01, 2 to 1.99, 3 to 3.01.
        Assert.Equal("(1.01, 1.99, 3.01)", plugin.Shake(new Vector3(1, 2, 3), new Vector3(50, -50, 50), 0.5f).ToString());
    }

    [Fact]
    public void SetLayerRecursiveReachesEveryObjectUnder()
    {
        GameObject root = new GameObject(), child = new GameObject(), grandchild = new GameObject();
        child.transform.parent = root.transform;
        grandchild.transform.parent = child.transform;
        SetLayerRecursive(root, "Water");
        Assert.Equal(new[] { 4, 4, 4 }, new[] { root.layer, child.layer, grandchild.layer });
    }
}
