// Stands in for ULTRAKILL's classes that the mod calls; each leaves a mark to read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public MonoSingleton() => Instance = this as T;
    public static T Instance { get; private set; }
    public static T instance => Instance;
}
public static class SceneHelper
{
    public static string CurrentScene;
}
public class HudMessageReceiver : MonoSingleton<HudMessageReceiver>
{
    public string message;
    public void SendHudMessage(string text, string part2, string part3, int delay, bool silent) => Console.WriteLine("HUD: " + (message = text));
}
public class NewMovement : MonoSingleton<NewMovement>
{
    public bool sliding;
    public int hp = 100;
    public Rigidbody rb => GetComponent<Rigidbody>();
    public void GetHurt(int damage, bool invincible, float scale, bool explosion, bool instant, float hardScale, bool always) => hp -= damage;
}
public class StyleHUD : MonoSingleton<StyleHUD>
{
    public int points;
    public void AddPoints(int points, string pointID, GameObject source, EnemyIdentifier eid, int count) => this.points += points;
}
public enum EnemyType
{
    Filth,
    MaliciousFace
}
public enum GoreType
{
    Body
}
public class EnemyTarget
{
}
public class EnemyIdentifier : MonoBehaviour
{
    public EnemyType enemyType;
    public float health = 10;
    public bool dead;
    public string hitter;
    public Transform overrideCenter;
    public static bool CheckHurtException(EnemyType attacker, EnemyType victim, EnemyTarget target) => false;
    /// <summary>
    /// Only subtracts the multiplier from health and sets dead at zero or below; the game's version
    /// does much more with its other arguments.
    /// </summary>
    public void DeliverDamage(GameObject target, Vector3 force, Vector3 hitPoint, float multiplier, bool tryExplode, float critMultiplier, GameObject source, bool ignoreMultiplier, bool fromExplosion) => dead = (health -= multiplier) <= 0;
}
public class EnemyIdentifierIdentifier : MonoBehaviour
{
    public EnemyIdentifier eid;
}
public class ContinuousBeam : MonoBehaviour
{
    public LineRenderer lr => GetComponent<LineRenderer>();
    public GameObject impactEffect;
    public float beamWidth = 0.3f, damage = 5, playerCooldown;
    public bool canHitPlayer, canHitEnemy = true, enemy;
    public int environmentMask = 1 << 8, hitMask = 1 | 1 << 10 | 1 << 11;
    public EnemyType safeEnemyType;
    public EnemyTarget target;
    public List<EnemyIdentifier> hitEnemies = new List<EnemyIdentifier>();
    public List<float> enemyCooldowns = new List<float>();
    /// <summary>
    /// Empty here, whereas the game's beam casts and deals its damage each frame, so in these tests
    /// only the mod's Harmony prefix acts.
    /// </summary>
    public void Update()
    {
    }
}
public class Breakable : MonoBehaviour
{
    public bool weak, broken;
    public void Break() => broken = true;
}
public class Glass : MonoBehaviour
{
    public bool shattered;
    public void Shatter() => shattered = true;
}
public class Bleeder : MonoBehaviour
{
    public bool bled;
    public void GetHit(Vector3 point, GoreType type, bool fromExplosion) => bled = true;
}
