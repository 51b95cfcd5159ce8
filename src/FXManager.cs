using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton-style manager that spawns effect prefabs through PoolMgr and tracks every spawned
/// instance so it can be despawned rather than destroyed.
/// </summary>
public class FXManager : MonoBehaviour
{
    // The enumeration for the different effects. The m_effects array must match this enum
    public enum FxType {
        UnderwaterExplosion = 0,
        ShellHitExplosion,
        Fire1,
        SmokeBurst,
        SmokeWisps,
        BoilingWater,
        WaterSplash,
        Explosion01,
        FireLarge,
        DepthChargeExplosionIcon,
        LastKnownPosition,
        PingRing,
        PingReply,
        HUDShipMarker,
        StarFlare,
        Debris,
        ExplosionDebris,
        NumFxTypes     // This MUST be last!!
    }

    // Array of all effect game objects and their associated scripts.
    public Transform[] m_effects;

    // List of FX objects that have been instantiated
    private List<Transform> m_managedFX;

    // Static reference to instance
    private static FXManager instance;

    // Use this for initialization; Awake, so effects can be added before any Start runs
    void Awake()
    {
        m_managedFX = new List<Transform>();

        // Debug check that array length matches tableLengths
        if (m_effects.Length != (int)FxType.NumFxTypes)
            Debug.LogError("!!!!!! FxManager enum mismatch!!!! " + "m_effects = " + m_effects.Length + ", NumFxTypes = " + (int)FxType.NumFxTypes + ".\n");
    }

    public static FXManager Instance
    {
        get
        {
            // Lazily resolves the instance: first an existing object named "FXManager", then a
            // freshly created one if that object is absent or lacks the component.
            if (instance == null)
            {
                GameObject tempObject = GameObject.Find("FXManager");
                if (tempObject)
                {
                    instance = tempObject.GetComponent<FXManager>();
                }
                // If no FX manager, add one
                if (instance == null)
                {
                    instance = new GameObject("FXManager").AddComponent<FXManager>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Clearing the static reference on quit keeps a later access from returning a destroyed
    /// manager.
    /// </summary>
    public void OnApplicationQuit()
    {
        // Clear instance
        instance = null;
    }

    // Add from FxType
    public Transform AddFXToGameObject(FxType fxType, GameObject parent)
    {
        return AddFXAtPosition(fxType, parent.transform.position, new Vector3(0, 0, 0), parent);
    }

    public Transform AddFXAtPosition(FxType fxType, Vector3 position)
    {
        return AddFXAtPosition(fxType, position, new Vector3(0, 0, 0), null);
    }

    public Transform AddFXAtPosition(FxType fxType, Vector3 position, Vector3 rotation)
    {
        return AddFXAtPosition(fxType, position, rotation, null);
    }

    /// <summary>
    /// The enum value indexes m_effects directly, so the array order must follow the enum order.
    /// </summary>
    public Transform AddFXAtPosition(FxType fxType, Vector3 position, Vector3 rotation, GameObject parent)
    {
        int fxTypeInt = (int)fxType;
        // Out-of-range values are only logged; the array access below still runs and throws.
        if ((fxTypeInt < 0) || (fxTypeInt >= (int)FxType.NumFxTypes))
            Debug.Log("FXManager: Error, tried to add invalid fx index " + fxTypeInt + ".\n");

        Transform toCopy = m_effects[fxTypeInt];
        // Rotation is given as Euler angles in degrees and converted here.
        Transform newEffect = PoolMgr.Pool.Spawn(toCopy, position, Quaternion.Euler(rotation.x, rotation.y, rotation.z));

        // The pool can hand back an instance already in the list, so it is added only once.
        if (!m_managedFX.Contains(newEffect))
            m_managedFX.Add(newEffect);

        // Parenting happens after spawning, so the effect starts at the given world position and
        // then moves with the parent.
        if (parent)
            newEffect.parent = parent.transform;

        return newEffect;
    }

    /// <summary>
    /// Only effects spawned through this manager are despawned; anything else is ignored, and a
    /// null/destroyed transform only leaves the list.
    /// </summary>
    public void RemoveFX(Transform removeFX)
    {
        if (removeFX)
        {
            if (!m_managedFX.Contains(removeFX))
            {
                return;
            }

            // Reparenting to the manager first means the pooled object is not left under a parent
            // that may later be destroyed.
            removeFX.parent = transform;
            PoolMgr.Pool.Despawn(removeFX);
            m_managedFX.Remove(removeFX);
        }
        else
        {
            // An effect destroyed elsewhere only leaves the list.
            m_managedFX.Remove(removeFX);
        }
    }

    /// <summary>
    /// Walks up the hierarchy; returns false for the object itself, only true for a real ancestor.
    /// </summary>
    bool IsChildOf(Transform childObj, Transform parentObj)
    {
        Transform curParent = childObj.parent;
        if (curParent == null)
            return false;
        if (curParent == parentObj)
            return true;
        return IsChildOf(curParent, parentObj);
    }

    // Destroys a parent object making sure that any objects managed by the FxManager are destroyed properly.
    public void SafeDestroy(Transform parentObj)
    {
        // Create list of objects in m_managedFX that are children of parentObj
        // for each one reparent to FXManager object to avoid recursion during parent destroy
        List<Transform> destroyObjs = new List<Transform>();

        foreach (Transform obj in m_managedFX)
        {
            // Effects destroyed elsewhere compare equal to null; they are collected so RemoveFX
            // can drop them.
            if (!obj)
            {
                destroyObjs.Add(obj);
                continue;
            }
            if (IsChildOf(obj, parentObj))
            {
                // Detaching before the parent is destroyed keeps the pooled effect alive for
                // reuse.
                obj.parent = PoolMgr.Pool.transform;
                destroyObjs.Add(obj);
            }
        }

        // Removal happens in a second pass because m_managedFX cannot be modified while being
        // enumerated.
        foreach (Transform obj in destroyObjs)
        {
            RemoveFX(obj);
        }

        Destroy(parentObj.gameObject);
    }
}
