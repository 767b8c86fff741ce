using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays pooled effects (VFX taken from VFXPoolManager): in the world at a point, or on the UI
/// over a button or a room, flying towards a HUD attractor (a currency counter). A single-instance
/// effect is moved instead of being played twice. Stopping lets the particles die out before the
/// effect goes back to the pool.
/// </summary>
public class VFXManager : Singleton<VFXManager>
{
    /// <summary>
    /// A HUD element that collected currency flies to.
    /// </summary>
    [Serializable]
    public struct UIVfXAttractor
    {
        public enum AttractorType
        {
            None,
            SoftCurrency,
            HardCurrency
        }

        public AttractorType Type;
        public Transform Attractor;

        public static VFXId AttractorToVFXid(AttractorType type)
        {
            switch (type)
            {
                case AttractorType.SoftCurrency:
                    return VFXId.SoftCurrency;
                case AttractorType.HardCurrency:
                    return VFXId.HardCurrency;
                default:
                    return VFXId.Unassigned;
            }
        }
    }

    [SerializeField, Tooltip("Scale of a world UI effect when the camera is at its farthest (1 at its nearest).")]
    private float _farWorldUiVfxScale = 0.5f;

    private readonly Dictionary<VFXId, VFX> _singleInstances = new Dictionary<VFXId, VFX>();

    public void InitForScene(GameObject sceneVfxPool)
    {
        _singleInstances.Clear();
        Singleton<VFXPoolManager>.Instance.poolReset();
        Singleton<VFXPoolManager>.Instance.InitForScene(sceneVfxPool);
    }

    public VFX PlayWorldVFX(VFXId id, Vector3 position, Transform parent = null, bool followParent = false,
        bool singleInstance = true, bool storedWithTimer = true)
    {
        VFX vfx = GetInstance(id, singleInstance);
        if (vfx == null)
            return null;

        if (followParent && parent != null)
            vfx.transform.SetParent(parent, true);
        vfx.transform.position = position;
        vfx.storedWithTimer = storedWithTimer;
        return vfx;
    }

    public VFX PlayUIVfx(VFXId id, RectTransform targetTransform, Transform attractor, bool singleInstance = true)
    {
        if (targetTransform == null)
            return null;

        VFX vfx = GetInstance(id, singleInstance);
        if (vfx == null)
            return null;

        vfx.transform.position = targetTransform.position;
        AimAt(vfx, attractor);
        return vfx;
    }

    /// <summary>
    /// Shows a UI effect over a world object: its screen point on the main camera becomes the
    /// point on the UI camera. zDistanceNormalized (0 near, 1 far) shrinks the effect with the
    /// camera distance when scaleWithDistance is set.
    /// </summary>
    public VFX PlayWorldUIVfx(VFXId id, Transform targetTransform, Transform attractor, Camera uiCamera,
        bool scaleWithDistance, bool singleInstance, float zDistanceNormalized)
    {
        if (targetTransform == null)
            return null;

        VFX vfx = GetInstance(id, singleInstance);
        if (vfx == null)
            return null;

        Vector3 position = targetTransform.position;
        Camera worldCamera = Camera.main;
        if (uiCamera != null && worldCamera != null && worldCamera != uiCamera)
        {
            Vector3 screenPoint = worldCamera.WorldToScreenPoint(position);
            Vector3 uiPoint = uiCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, uiCamera.nearClipPlane));
            position = new Vector3(uiPoint.x, uiPoint.y, vfx.transform.position.z);
        }
        vfx.transform.position = position;

        if (scaleWithDistance)
        {
            float scale = Mathf.Lerp(1f, _farWorldUiVfxScale, Mathf.Clamp01(zDistanceNormalized));
            vfx.transform.localScale = Vector3.one * scale;
        }
        AimAt(vfx, attractor);
        return vfx;
    }

    /// <summary>
    /// Stops an effect: its particles end and it is then stored back in the pool.
    /// </summary>
    public void StopVFX(VFX vfx)
    {
        if (vfx == null)
            return;

        VFX single;
        if (_singleInstances.TryGetValue(vfx.vfxId, out single) && single == vfx)
            _singleInstances.Remove(vfx.vfxId);
        vfx.StopParticles();
    }

    public void StopVFX(VFXId id)
    {
        foreach (VFX vfx in GetActiveVFX())
        {
            if (vfx.vfxId == id)
                StopVFX(vfx);
        }
    }

    public void StopAllActiveVFX()
    {
        foreach (VFX vfx in GetActiveVFX())
            StopVFX(vfx);
        _singleInstances.Clear();
    }

    private VFX GetInstance(VFXId id, bool singleInstance)
    {
        if (id == VFXId.Unassigned)
            return null;

        VFX vfx;
        if (singleInstance && _singleInstances.TryGetValue(id, out vfx))
        {
            if (vfx != null && vfx.gameObject.activeSelf)
                return vfx;
            _singleInstances.Remove(id);
        }

        GameObject go = Singleton<VFXPoolManager>.Instance.spawn(id);
        if (go == null)
            return null;

        vfx = go.GetComponent<VFX>();
        if (vfx == null)
        {
            GameLog.LogError("VFXManager: pooled object " + go.name + " has no VFX component");
            return null;
        }
        if (vfx.particlesPP != null)
            vfx.InitializePPParticles();
        if (singleInstance)
            _singleInstances[id] = vfx;
        return vfx;
    }

    private static void AimAt(VFX vfx, Transform attractor)
    {
        if (attractor != null && attractor.position != vfx.transform.position)
            vfx.transform.rotation = Quaternion.LookRotation(attractor.position - vfx.transform.position);
    }

    private List<VFX> GetActiveVFX()
    {
        List<VFX> result = new List<VFX>();
        List<GameObject> active = Singleton<VFXPoolManager>.Instance.activePool;
        for (int i = 0; i < active.Count; i++)
        {
            if (active[i] == null || !active[i].activeSelf)
                continue;
            VFX vfx = active[i].GetComponent<VFX>();
            if (vfx != null)
                result.Add(vfx);
        }
        return result;
    }
}
