/*
 * Stages a scripted intro. The player, the boss and a third character load asynchronously, and
 * whichever load finishes last starts the sequence. The boss then follows a Bezier path each
 * frame. Once the player passes the target marker, the camera switches to following the player,
 * the mode is notified one second later, and this object destroys itself three seconds after that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class AppearTitles : MonoBehaviour
{
    const int RoleMax = 3;

    public Transform transTerrain;
    public Transform transRoleNodes;
    public Transform transTarget;

    Transform m_playerObject;
    Transform m_bossObject;
    Transform m_yeyeObject;

    /// <summary>
    /// Counts finished loads. Callbacks may arrive in any order, so each one increments the count,
    /// and the one that reaches RoleMax (3) calls Init, when all three transforms exist.
    /// </summary>
    int m_asyncRef;
    BezierAnimator m_bossPather = new BezierAnimator();

    void Awake()
    {
        Vector3 offsetStartPosition = new Vector3(0, 5, 20);
        Vector3 offsetAppearPosition = new Vector3(0, 30, 250);
        Vector3 offsetRunPosition = new Vector3(0, 5, 100);
        m_bossPather.SetParms(offsetStartPosition, offsetRunPosition, offsetRunPosition, offsetAppearPosition, 7.5f);

        var modeInfinite = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();

        int roleId = modeInfinite.activeRoleId;
        var playerData = ConfigPlayerDataMgr.Get(roleId);

        // load player model
        Singleton<AssetMgr>.Instance.LoadCharacter(playerData.model,
        (prefab) =>
        {
            // add to scene
            m_playerObject = Utils.Instantiate(prefab, transRoleNodes).transform;

            var player = m_playerObject.GetComponent<Player>();
            player.baseId = roleId;
            player.cachedTr.localPosition = new Vector3(0, 0, -10);
            player.Init();

            if(++m_asyncRef >= RoleMax) Init();
        });

        // load boss model
        Singleton<AssetMgr>.Instance.LoadCharacter("character_eagle",
        (prefab) =>
        {
            m_bossObject = Utils.Instantiate(prefab, transRoleNodes).transform;
            // Placed at the path's start point until Update begins driving it.
            m_bossObject.localPosition = m_bossPather.bezier.GetPoint(0f);
            m_bossObject.localRotation = Quaternion.identity;
            m_bossObject.localScale = Vector3.one;

            if(++m_asyncRef >= RoleMax) Init();
        });

        // load yeye model
        Singleton<AssetMgr>.Instance.LoadCharacter("character_yeye",
        (prefab) =>
        {
            m_yeyeObject = Utils.Instantiate(prefab, transRoleNodes).transform;
            m_yeyeObject.localPosition = Vector3.zero;
            m_yeyeObject.localRotation = Quaternion.identity;
            m_yeyeObject.localScale = Vector3.one;

            if(++m_asyncRef >= RoleMax) Init();
        });
    }

    void Init()
    {
        LoadingWindow.Instance.Close();

        // Attaches the third character to the boss's Bip01 node and zeroes its local pose, so it
        // moves with that node.
        m_yeyeObject.parent = Utils.Find(m_bossObject, "character_eagle/Bip01");
        m_yeyeObject.localPosition = Vector3.zero;
        m_yeyeObject.localRotation = Quaternion.identity;
        m_yeyeObject.localScale = Vector3.one;

        CameraController.Instance.target = transTarget;
        CameraController.Instance.ChangeState(CameraController.StateDef.Appear);

        TerrainCurved.Instance.SetOffset(new Vector4[1] { new Vector4(3.5f, -5f, 0, 0) });
        SoundManager.PlayVoice("kaichang1");
        // The three voice clips are staggered at 0, 1500 and 3000 in the scheduler's time units.
        Scheduler.RegisterEvent(1500f, () =>
        {
            SoundManager.PlayVoice("kaichang2");
        }
        );
        Scheduler.RegisterEvent(3000f, () =>
        {
            SoundManager.PlayVoice("kaichang3");
        }
        );
    }

    void Start()
    {
    }

    void Update()
    {
        // Nothing runs until all three loads have completed.
        if(m_playerObject == null || m_bossObject == null || m_yeyeObject == null) return;

        m_bossPather.Update();
        m_bossObject.localPosition = m_bossPather.deltaPosition;

        // The parent check makes this fire only once: after the player is reparented to the Roles
        // layer the condition fails, so Job is started a single time.
        if(m_playerObject.position.z >= transTarget.position.z && 
            m_playerObject.parent != LayerDefine.Instance.Roles)
        {
            m_playerObject.parent = LayerDefine.Instance.Roles;
            CameraController.Instance.target = m_playerObject;
            CameraController.Instance.ChangeState(CameraController.StateDef.Normal);

            StartCoroutine(Job());
        }
    }

    /// <summary>
    /// Waits 1 second before ending the intro in the mode, then 3 more seconds before destroying
    /// this object, which also stops Update.
    /// </summary>
    IEnumerator Job()
    {
        yield return(new WaitForSeconds(1f));
        Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().OnEndAppearTitles();

        yield return(new WaitForSeconds(3f));
        Destroy(gameObject);
    }
}
