/*
 * Tracks which of the three scene controllers (Terrain, Rainbow, Boss) is active and shows only
 * that one. It keeps a stack of player position and speed snapshots that PushArgs saves and
 * PopArgs restores. It also casts downward rays on the Floor and Model layers to find floor height
 * and the object under a point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class SceneHelper : Singleton<SceneHelper>
{
    public struct Args
    {
        public Vector3 pos;
        public float speed;
        public bool followLR;
        public string music;
    }
    public SceneHelper()
    {
        // Layer masks are built once here and reused by every raycast below.
        m_floorLayer = LayerDef.BitMask("Floor");
        m_modelLayer = LayerDef.BitMask("Model");
    }
    /// <summary>
    /// 场景类型
    /// </summary>
    protected SceneController.Types m_type = SceneController.Types.Terrain;
    public SceneController.Types type
    {
        get
        {
            return m_type;
        }
        set
        {
            // Each controller is told whether it matches the new value, so assigning Boss hides
            // Terrain and Rainbow and shows Boss; controllers whose Instance is null are skipped
            // in OnOffScene.
            OnOffScene(SceneController.Types.Terrain, SceneController.Types.Terrain == value);
            OnOffScene(SceneController.Types.Rainbow, SceneController.Types.Rainbow == value);
            OnOffScene(SceneController.Types.Boss, SceneController.Types.Boss == value);
           
            m_type = value;
        }
    }

    public SceneController scene
    {
        get
        {
            // Returns the matching controller's static Instance, which is null while that
            // controller's object does not exist.
            switch (m_type)
            {
            case SceneController.Types.Terrain:
                return TerrainController.Instance;
            case SceneController.Types.Rainbow:
                return RainbowController.Instance;
            case SceneController.Types.Boss:
                return BossController.Instance;
            default:return null;
            }
        }
    }
    public float trackWidth
    {
        get
        {
            return 4.0f;
        }
    }
    Stack<Args> m_stkArgs = new Stack<Args>();
    int m_floorLayer;
    int m_modelLayer;

    public bool rainbowType
    {
        get
        {
            return m_type == SceneController.Types.Rainbow;
        }
    }
    public bool bossType
    {
        get
        {
            return m_type == SceneController.Types.Boss;
        }
    }

    /// <summary>
    /// The snapshot keeps only the player's z; x is zeroed and y is the floor height there, so a
    /// player at (1.5, 3, 240) is saved as (0, floorY, 240).
    /// </summary>
    public void PushArgs()
    {
        Args arg = new Args();
        arg.pos = new Vector3(0, 0, Player.Instance.cachedTr.position.z);
        arg.pos.y = Player.Instance.GetFloorHeight(arg.pos);
        arg.speed = Player.Instance.speed;
        arg.music = SoundManager.CurrentMusicLayer != null ? SoundManager.CurrentMusicLayer.MusicName : null;
        m_stkArgs.Push(arg);
    }

    public void PopArgs()
    {
        // Popping an empty stack does nothing, so unmatched PopArgs calls are harmless.
        if (m_stkArgs.Count <= 0)
            return;
        Args arg = m_stkArgs.Pop();
        Player.Instance.cachedTr.position = arg.pos;
        // curY is set along with the transform so the player's stored height matches the restored
        // floor position.
        Player.Instance.curY = arg.pos.y;
        Player.Instance.speed = arg.speed;
    }

    public float GetFloorHeight(Vector3 pos)
    {
        RaycastHit hitInfo;
        // The ray starts at y = 100 and travels 200 units, so only floor surfaces between y = 100
        // and y = -100 are found; a miss returns 0.
        Vector3 origin = new Vector3(pos.x, 100, pos.z);
        if (Physics.Raycast(origin, Vector3.down, out hitInfo, 200, m_floorLayer))
            return hitInfo.point.y;
        return 0;
    }

    public bool IsDownwardHitObject(Vector3 pos, GameObject go)
    {
        RaycastHit hitInfo;
        if (Physics.Raycast(pos, Vector3.down, out hitInfo, 200, m_modelLayer))
        {
            // True only when the first Model-layer hit below pos is go itself; any other model in
            // between gives false.
            return hitInfo.transform == go.transform;
        }
        return false;
    }

    void OnOffScene(SceneController.Types type, bool show)
    {
        switch (type)
        {
            case SceneController.Types.Terrain:
                if(TerrainController.Instance != null)
                {
                    TerrainController.Instance.isShow = show;
                }
                break;
            case SceneController.Types.Rainbow:
                if(RainbowController.Instance != null)
                {
                    RainbowController.Instance.isShow = show;
                }
                break;

            case SceneController.Types.Boss:
                if(BossController.Instance != null)
                {
                   BossController.Instance.isShow = show;
                }
                break;
        }
    }
}
