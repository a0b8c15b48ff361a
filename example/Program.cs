using System;
using ChainsawLegs;
using UnityEngine;
using static ChainsawLegs.WeaponMakerScript;

// Plays the host's part: BepInEx starts the plugin, the game shows the menu, then a level where the player slides.
public static class Host
{
    public static readonly WeaponMakerScript plugin = new GameObject().AddComponent<WeaponMakerScript>();
    public static readonly HudMessageReceiver hud = new GameObject().AddComponent<HudMessageReceiver>();
    public static NewMovement player;
    public static EnemyIdentifier enemy;
    public static Breakable crate;
    public static Glass window;
    public static GameObject wall;

    static Host()
    {
        plugin.Awake();
        plugin.Start();
    }

    // The menu, then a level: the player slides along +z towards an enemy, a crate, a window and a wall.
    public static void Level()
    {
        SceneHelper.CurrentScene = "Main Menu";
        // An update on the menu arms the legs, or only warns on the HUD when the bundle is
        // missing.
        plugin.Update();
        // Drops the menu's objects, which the stub physics and child lookups would still find.
        GameObject.all.Clear();
        SceneHelper.CurrentScene = "Level";
        GameObject body = Put(0);
        body.tag = "Player";
        body.AddComponent<Rigidbody>().velocity = new Vector3(0, -1, 12);
        new GameObject().AddComponent<StyleHUD>();
        player = body.AddComponent<NewMovement>();
        player.sliding = true;
        enemy = Enemy(2);
        // Off the centre line by 0.6, past the 0.5 collider radius, so a plain ray misses and only
        // the beam's width reaches it.
        crate = Put(1.5f, 0.6f).AddComponent<Breakable>();
        // Only weak breakables give way to the saw.
        crate.weak = true;
        window = Put(2, -0.6f).AddComponent<Glass>();
        // Layer 8 is in the beam's environment mask, so the beam stops at this wall.
        wall = Put(3.5f, 0, 8);
        // Cleared so the next update builds fresh legs on this player.
        legs = null;
        plugin.Update();
    }

    public static GameObject Put(float z, float x = 0, int layer = 0)
    {
        GameObject thing = new GameObject { layer = layer };
        thing.transform.position = new Vector3(x, 0, z);
        thing.AddComponent<Collider>();
        return thing;
    }

    public static EnemyIdentifier Enemy(float z, float x = 0)
    {
        EnemyIdentifier eid = Put(z, x, 10).AddComponent<EnemyIdentifier>();
        eid.gameObject.AddComponent<EnemyIdentifierIdentifier>().eid = eid;
        eid.gameObject.AddComponent<Bleeder>();
        return eid;
    }

    // A frame: Unity updates the plugin and, while the legs show, their beam (by reflection, so Harmony's prefix runs).
    public static void Frame(float deltaTime = 0.02f)
    {
        Time.deltaTime = deltaTime;
        plugin.Update();
        if (legs.activeSelf)
        {
            Update(legshz);
        }
    }

    public static void Update(ContinuousBeam beam) => typeof(ContinuousBeam).GetMethod("Update").Invoke(beam, null);

    public static void Main()
    {
        Level();
        enemy.health = 1.2f;
        for (int frame = 1; legs && frame <= 6; frame++)
        {
            // Sliding is off in the first and last frames, so the legs hide there.
            player.sliding = frame > 1 && frame < 6;
            Frame(0.1f);
            Console.WriteLine($"legs shown {legs.activeSelf}, facing {legs.transform.forward}, pitch {legsaud.pitch:F2}, beam {legshz.lr.GetPosition(0)} to {legshz.lr.GetPosition(1)}; enemy health {enemy.health:F2}, dead {enemy.dead}, by {enemy.hitter}, bled {enemy.GetComponent<Bleeder>().bled}; style {MonoSingleton<StyleHUD>.Instance.points}; crate broke {crate.broken}; glass {window.shattered}");
        }
    }
}
