/*
 * Pools visual effect objects per effect name. CreateVFX reuses a pooled instance or instantiates
 * the prefab, then places it and plays it. CollectVFX, hooked to VFXController's collect callback,
 * deactivates an instance and stores it for reuse. Awake also subscribes CreateVFX to the
 * character, enemy and blacksmith effect events, and OnDestroy removes those subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class VFXManager : MonoBehaviour
{
    public GameObject[] vfxPrefabs;
    public static VFXManager instance;

    #region 资源池

    /// <summary>
    /// One queue per effect name, holding inactive instances parented under this manager.
    /// </summary>
    private Dictionary<VFXName, Queue<VFXController>> vfxPools = new Dictionary<VFXName, Queue<VFXController>>();

    #endregion
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        VFXController.VFXCollect = CollectVFX;

        CharacterControl.ShowBladeVFX += CreateVFX;
        EnemyControl.ShowBloodVFX += CreateVFX;
        BlackSmithWindow.ShowBlackSmitchVFX += CreateVFX;
    }
    private void OnDestroy()
    {
        CharacterControl.ShowBladeVFX -= CreateVFX;
        EnemyControl.ShowBloodVFX -= CreateVFX;
        BlackSmithWindow.ShowBlackSmitchVFX -= CreateVFX;
    }

    /// <summary>
    /// 获取并播放特效
    /// </summary>
    public void CreateVFX(Transform parent, VFXName name)
    {
        VFXController vfx = null;
        if (!vfxPools.ContainsKey(name) || vfxPools[name].Count <= 0)
        {
            // The enum value indexes vfxPrefabs, so the array order must follow VFXName; the name
            // is stored so CollectVFX returns the instance to the right queue.
            vfx = GameObject.Instantiate(vfxPrefabs[(int)name]).GetComponent<VFXController>();
            vfx.Init();
            vfx.vFXName = name;
        }
        else
        {
            vfx = vfxPools[name].Dequeue();
            vfx.gameObject.SetActive(true);
        }
        vfx.transform.SetParent(parent);
        vfx.transform.localPosition = Vector3.zero;
        vfx.transform.localScale = Vector3.one;
        vfx.ShowVFX();
    }
    /// <summary>
    /// Sets a world position without changing the parent, so a reused instance stays under this
    /// manager and a new one stays at the scene root.
    /// </summary>
    public void CreateVFX(Vector3 pos, VFXName name)
    {
        VFXController vfx = null;
        if (!vfxPools.ContainsKey(name) || vfxPools[name].Count <= 0)
        {
            vfx = GameObject.Instantiate(vfxPrefabs[(int)name]).GetComponent<VFXController>();
            vfx.Init();
            vfx.vFXName = name;
        }
        else
        {
            vfx = vfxPools[name].Dequeue();
            vfx.gameObject.SetActive(true);
        }
        vfx.transform.position = pos;
        vfx.transform.localScale = Vector3.one;
        vfx.ShowVFX();
    }
    public void CollectVFX(VFXController vfx)
    {
        if (vfxPools.ContainsKey(vfx.vFXName))
        {
            Queue<VFXController> queue = vfxPools[vfx.vFXName];
            queue.Enqueue(vfx);
        }
        else
        {
            Queue<VFXController> queue = new Queue<VFXController>();
            queue.Enqueue(vfx);
            vfxPools.Add(vfx.vFXName, queue);
        }
        // Deactivated and reparented to the manager so it no longer follows its last parent.
        vfx.gameObject.SetActive(false);
        vfx.transform.SetParent(transform);
    }
}
