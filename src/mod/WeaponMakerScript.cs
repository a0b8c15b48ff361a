/*
 * Loads an asset bundle from the plugin assembly's folder. Once the main menu has been reached
 * with that bundle present, it spawns a legs prefab under the player in each later scene and keeps
 * it active only while the player slides. Harmony patches applied in Start take over the Update of
 * any ContinuousBeam that carries the LegsBeamIdentifier marker. That beam then sweeps a short
 * sphere along its facing and hurts the player, enemies, weak breakables, glass and bleeders it
 * touches. Static fields share the bundle, the legs object, its audio source and beam, and the
 * ready flag between the plugin and the patch.
 */
using System;
using System.Linq;
using BepInEx;
using UnityEngine.UIElements;
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using HarmonyLib;
using Cysharp.Threading.Tasks;
using UnityEngine;
using System.IO;
using System.Reflection;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Experimental.Rendering;
using UnityEngine.AddressableAssets;
using Unity.Mathematics;
using TMPro;
namespace ChainsawLegs
{
	/// <summary>
	/// Empty marker component; the ContinuousBeam prefix only checks whether a beam's object has
	/// one.
	/// </summary>
	public class LegsBeamIdentifier : MonoBehaviour
	{
    }
    [BepInPlugin("exampledev.chainsawlegs", "ChainsawLegs", "1.0.0")]
    public class WeaponMakerScript : BaseUnityPlugin
    {
        public static void SendHudMessage(string msg, int delay, bool silent)
        {
            // The two empty strings fill the receiver's extra text arguments; delay and silent
            // pass through unchanged.
            MonoSingleton<HudMessageReceiver>.Instance.SendHudMessage(msg, "", "", delay, silent);
        }
        public static T Fetch<T>(string name)
        {
            // Blocks the calling thread until the Addressables load finishes, then returns the
            // asset.
            return Addressables.LoadAssetAsync<T>(name).WaitForCompletion();
        }
        /// <summary>
        /// Built lazily in Update and parented to the player; when it reads as null, Update builds
        /// it again.
        /// </summary>
        public static GameObject legs;
        public static AudioSource legsaud;
        public static ContinuousBeam legshz;
        /// <summary>
        /// With autofill the name is prefixed with the bundle folder, so "legs.prefab" becomes
        /// "assets/formods/chainsawlegs/legs.prefab"; without it the caller passes the full asset
        /// path. Needs tcbundle to be loaded first.
        /// </summary>
        public static T FetchFromBundle<T>(string name, bool autofill=false) where T : UnityEngine.Object
        {
            if (!autofill)
            {
                return tcbundle.LoadAsset<T>(name);
            }
            else
            {
                return tcbundle.LoadAsset<T>("assets/formods/chainsawlegs/" + name);
            }
        }
        public static AssetBundle tcbundle;
        public Vector3 Shake(Vector3 originpos, Vector3 pos, float shakeamt)
        {
            // Adds an independent random offset in [-shakeamt, shakeamt] to each axis of pos.
            Vector3 shakenpos = pos + new Vector3(UnityEngine.Random.Range(-shakeamt, shakeamt), UnityEngine.Random.Range(-shakeamt, shakeamt), UnityEngine.Random.Range(-shakeamt, shakeamt));
            // Keeps each axis within 0.01 of originpos, so with origin x = 0 and a shaken x of 0.5
            // the result x is 0.01, whatever shakeamt is.
            shakenpos = new Vector3(
        Mathf.Clamp(shakenpos.x, originpos.x - 0.01f, originpos.x + 0.01f),
        Mathf.Clamp(shakenpos.y, originpos.y - 0.01f, originpos.y + 0.01f),
        Mathf.Clamp(shakenpos.z, originpos.z - 0.01f, originpos.z + 0.01f));
            return shakenpos;
        }
        public static void SetLayerRecursive(GameObject gobject, string layername)
        {
            gobject.layer = LayerMask.NameToLayer(layername);
            foreach (Transform child in gobject.transform)
            {
                child.gameObject.layer = LayerMask.NameToLayer(layername);
                Transform grandchild = child.GetComponentInChildren(typeof(Transform)) as Transform;
                // GetComponentInChildren also searches the child itself, so it returns the child's
                // own Transform and the recursion reaches every descendant.
                if (grandchild != null) SetLayerRecursive(child.gameObject, layername);
            }
        }


        /// <summary>
        /// Type 1 logs info, 2 a warning and 3 an error; any other value logs nothing.
        /// </summary>
        public static void Log(string log, int type = 1)
        {
            if (type == 1)
            {
                Debug.Log(log);
            }
            else if (type == 2)
            {
                Debug.LogWarning(log);
            }
            else if (type == 3)
            {
                Debug.LogError(log);
            }
        }
        public void Awake()
        {
            Log("kaboom (chainsawlegs loaded)", 1);
            // The bundle is static, so a second plugin instance reuses it instead of loading the
            // same file again.
            if (!tcbundle)
            {
                string bundleadress = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Expects a file named "chainsawlegs" with no extension beside the DLL; a null
                // result leaves the mod unready and Update reports it.
                tcbundle = AssetBundle.LoadFromFile(Path.Combine(bundleadress, "chainsawlegs"));
                Log("Got bundle " + tcbundle, 1);
                if (tcbundle != null)
                {
                    for (int i = 0; i < tcbundle.GetAllAssetNames().Length; i++)
                    {
                        Log(tcbundle.GetAllAssetNames()[i], 1);
                    }
                }
            }
        }

        public void Start()
        {
            // PatchAll scans this assembly for HarmonyPatch classes, which installs the nested
            // Patches prefix.
            Harmony har = new Harmony("exampledev.chainsawlegs");
            har.PatchAll();
        }
        static bool candoshit;
        public void Update()
        {
            // The flag can only be set in the main menu, so no legs are built until the player has
            // passed through it; while the bundle is missing, the HUD message is resent every
            // frame there.
            if (candoshit is false && SceneHelper.CurrentScene == "Main Menu")
            {
                if (tcbundle != null)
                {
                    candoshit = true;
                }
                else
                {
                    SendHudMessage("Chainsaw Legs mod failed to load.\r\n<color=green>The asset bundle (filename \"chainsawlegs\", no extensions) is missing or in the wrong place. please place it where the mod's .dll is located.</color>", 0, true);
                }
            }
            if (candoshit is true && SceneHelper.CurrentScene != "Main Menu")
            {
                NewMovement player = MonoSingleton<NewMovement>.instance;
                // Unity's == treats a destroyed object as null, so legs destroyed along with the
                // player are rebuilt under the current player.
                if (legs == null)
                {
                    legs = Instantiate(FetchFromBundle<GameObject>("legs.prefab", true), player.transform.position, player.transform.rotation, player.transform);
                    legsaud = legs.transform.Find("v1_combined").GetComponentInChildren<AudioSource>();
                    legshz = legs.GetComponentInChildren<ContinuousBeam>();
                    // Tagging the prefab's beam routes its Update through the prefix instead of
                    // the game's own logic.
                    legshz.gameObject.AddComponent<LegsBeamIdentifier>();
                    Log("Made Legs", 1);
                }
                else
                {
                    legs.SetActive(player.sliding);
                    // Uses only horizontal velocity, so the legs face the direction of travel
                    // without tilting up or down.
                    legs.transform.LookAt(legs.transform.position + new Vector3(player.rb.velocity.x, 0, player.rb.velocity.z));
                    if (legs.activeSelf)
                    {
                        // The step grows with pitch: from 0 at a 0.016 s frame it rises by 0.016,
                        // and at 0.5 by 0.024, reaching 1 in under a second.
                        legsaud.pitch = Mathf.MoveTowards(legsaud.pitch, 1f, Time.deltaTime * ((1f + legsaud.pitch) * 1f));
                    }
                    else
                    {
                        // Zeroing pitch while hidden makes each new slide ramp the sound up again
                        // from silence.
                        legsaud.pitch = 0;
                    }
                }

            }
        }
        [HarmonyLib.HarmonyPatch]
        public class Patches
        {
            [HarmonyLib.HarmonyPrefix]
            [HarmonyLib.HarmonyPatch(typeof(ContinuousBeam), "Update")]
            public static bool UpdatePatch(ContinuousBeam __instance)
            {
                if(__instance.GetComponent<LegsBeamIdentifier>())
                {
                    Vector3 targetpoint;
                    RaycastHit hitinfo;
                    // The unbounded raycast against environmentMask finds where the visible beam
                    // stops.
                    if (Physics.Raycast(__instance.transform.position, __instance.transform.forward, out hitinfo, float.PositiveInfinity, __instance.environmentMask))
                    {
                        targetpoint = hitinfo.point;
                    }
                    else
                    {
                        // On a miss the beam is drawn 999 units ahead.
                        targetpoint = __instance.transform.position + __instance.transform.forward * 999f;
                    }
                    __instance.lr.SetPosition(0, __instance.transform.position);
                    __instance.lr.SetPosition(1, targetpoint);
                    if (__instance.impactEffect)
                    {
                        // The impact effect sits at the target point but no more than 3.18 units
                        // out, matching the damage reach.
                        __instance.impactEffect.transform.position = __instance.transform.position + __instance.transform.forward * Mathf.Clamp(Vector3.Distance(__instance.transform.position, targetpoint), 0f, 3.18f);
                    }
                    // The sphere starts one beamWidth ahead and travels the clamped distance minus
                    // beamWidth, so its far edge reaches the same limit; with a target 10 units
                    // away and beamWidth 0.5 it sweeps 2.68 units from 0.5 ahead.
                    RaycastHit[] hits = Physics.SphereCastAll(__instance.transform.position + __instance.transform.forward * __instance.beamWidth, __instance.beamWidth, __instance.transform.forward, Mathf.Clamp(Vector3.Distance(__instance.transform.position, targetpoint), 0f, 3.18f) - __instance.beamWidth, __instance.hitMask);
                    if (hits != null && hits.Length != 0)
                    {
                        for (int i = 0; i < hits.Length; i++)
                        {
                            if (__instance.canHitPlayer && __instance.playerCooldown <= 0f && hits[i].collider.gameObject.CompareTag("Player"))
                            {
                                // Player damage is limited to once per 0.1 s.
                                __instance.playerCooldown = 0.1f;
                                // The player is hurt only if no environment collider lies between
                                // the beam origin and the hit point.
                                if (!Physics.Raycast(__instance.transform.position, hits[i].point - __instance.transform.position, hits[i].distance, __instance.environmentMask))
                                {
                                    MonoSingleton<NewMovement>.Instance.GetHurt(Mathf.RoundToInt(__instance.damage), true, 1f, false, false, 1f, true);
                                }
                            }
                            else if ((hits[i].transform.gameObject.layer == 10 || hits[i].transform.gameObject.layer == 11) && __instance.canHitEnemy)
                            {
                                EnemyIdentifierIdentifier eraw = hits[i].transform.GetComponent<EnemyIdentifierIdentifier>();
                                // A beam without an enemy owner hits any enemy; an owned beam
                                // skips its safeEnemyType and hurt exceptions, except
                                // MaliciousFace targets, which bypass the exception check.
                                if (eraw && eraw.eid && (!__instance.enemy || (eraw.eid.enemyType != __instance.safeEnemyType && (eraw.eid.enemyType == EnemyType.MaliciousFace || !EnemyIdentifier.CheckHurtException(__instance.safeEnemyType, eraw.eid.enemyType, __instance.target)))))
                                {
                                    EnemyIdentifier eid = eraw.eid;
                                    bool hitBefore = __instance.hitEnemies.Contains(eid);
                                    // hitEnemies and enemyCooldowns are parallel lists, so an
                                    // enemy's cooldown is found at its index in hitEnemies; each
                                    // enemy is hit at most once per 0.05 s.
                                    if (!hitBefore || __instance.enemyCooldowns[__instance.hitEnemies.IndexOf(eid)] <= 0f)
                                    {
                                        if (!hitBefore)
                                        {
                                            __instance.hitEnemies.Add(eid);
                                            __instance.enemyCooldowns.Add(0.05f);
                                        }
                                        else
                                        {
                                            __instance.enemyCooldowns[__instance.hitEnemies.IndexOf(eid)] = 0.05f;
                                        }
                                        // Checked before damage is dealt, so points and the death
                                        // particle fire on the hit that will drop health below
                                        // zero.
                                        if (eid.health < __instance.damage / 10f && !eid.dead)
                                        {
                                            MonoSingleton<StyleHUD>.instance.AddPoints(25, "ultrakill.halfoff", null, eid, 1);
                                            UnityEngine.GameObject.Instantiate(WeaponMakerScript.FetchFromBundle<GameObject>("EnemyDeathParticle.prefab", true), eid.overrideCenter ? eid.overrideCenter.position : eid.transform.position, Quaternion.identity);
                                        }
                                        eid.hitter = eid.enemyType == EnemyType.MaliciousFace ? "punch" : "exampledevsaw";
                                        // Deals a tenth of the beam's damage, with a force of 1000
                                        // along the beam direction.
                                        eid.DeliverDamage(hits[i].transform.gameObject, (targetpoint - __instance.transform.position).normalized * 1000f, hits[i].point, __instance.damage / 10f, true, 0f, null, false, false);
                                    }
                                }
                            }
                            // Breakables, glass and bleeders are handled for every hit, whether or
                            // not it was the player or an enemy.
                            if (hits[i].transform.TryGetComponent(out Breakable breakable))
                            {
                                if (breakable && breakable.weak) breakable.Break();
                            }

                            if (hits[i].transform.TryGetComponent(out Glass glass))
                            {
                                if (glass) glass.Shatter();
                            }

                            if (hits[i].transform.gameObject.TryGetComponent(out Bleeder bleeder))
                            {
                                bleeder.GetHit(hits[i].point, GoreType.Body, false);
                            }
                        }
                    }
                    // Cooldowns decay by real frame time toward zero and never below it.
                    if (__instance.playerCooldown > 0f)
                    {
                        __instance.playerCooldown = Mathf.MoveTowards(__instance.playerCooldown, 0f, Time.deltaTime);
                    }
                    if (__instance.enemyCooldowns.Count > 0)
                    {
                        for (int j = 0; j < __instance.enemyCooldowns.Count; j++)
                        {
                            __instance.enemyCooldowns[j] = Mathf.MoveTowards(__instance.enemyCooldowns[j], 0f, Time.deltaTime);
                        }
                    }
                    // Everything the original Update would do for this beam has been done here, so
                    // the original is skipped.
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
