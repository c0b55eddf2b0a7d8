/*
 * One segment of the runner track, pooled and placed by PieceController. Its start and end marker
 * transforms are the joint points: setting startPos or endPos moves the whole piece so that marker
 * lands on the given point, which lets the controller chain pieces end to start. When the player's
 * transform enters its trigger, a head piece tells its owner the scene was entered and a tail
 * piece tells it the scene was left. GetMapObject builds a parent node at the piece's start with
 * the config-driven items for one scheme, counting item creations still pending.
 */
using System.Collections.Generic;
using UnityEngine;

public class Piece : MonoBehaviour
{
    public const string PortalName = "Boss_Portal";
    /// <summary>
    /// Global switch: when true, isFar waits until the player is 1.5 piece lengths past the end
    /// instead of 10 units.
    /// </summary>
    public static bool VeryFar = false;

    public enum Types
    {
        None = 0,
        Head = 1,
        Middle = 2,
        Tail = 3
    }

    /// <summary>
    /// Parent node for the items a piece spawns, plus a count of item creations that have not yet
    /// called back.
    /// </summary>
    public class MapObjectParms
    {
        /// <summary>
        /// Incremented for each Item.Create that returns true and decremented in that item's
        /// callback; zero means nothing is outstanding.
        /// </summary>
        public int asyncRef = 0;
        public GameObject gameObject = null;
        public Transform transform = null;

        public MapObjectParms(string name)
        {
            gameObject = new GameObject(name);
            transform = gameObject.transform;
        }

        public bool asyncDone { get { return asyncRef == 0; } }

        public void Destroy()
        {
            if (gameObject != null)
            {
                UnityEngine.Object.Destroy(gameObject);
                gameObject = null;
            }

            transform = null;
        }
    }

    public Transform cachedTr = null;
    public Transform startTr = null;
    public Transform endTr = null;

    private Rigidbody m_rigidbody = null;
    private ConfigPieceData m_data = null;
    private PieceController m_owner = null;
    private Types m_type = Types.None;

    private Item[] m_items;

    public ConfigPieceData data
    {
        get { return m_data; }
        set
        {
            m_data = value;
        }
    }

    public PieceController owner
    {
        get { return m_owner; }
        set
        {
            m_owner = value;
        }
    }

    public Types type
    {
        get { return m_type; }
        set
        {
            m_type = value;
        }
    }

    /// <summary>
    /// Setting this moves cachedTr so that startTr lands on value, keeping the offset between root
    /// and marker. Example: root at z=0 and start marker at z=-5; setting z=100 gives relPos 5, so
    /// the root moves to z=105.
    /// </summary>
    public Vector3 startPos
    {
        get { return startTr.position; }
        set
        {
            Vector3 relPos = cachedTr.position - startTr.position;
            cachedTr.position = value + relPos;
        }
    }

    /// <summary>
    /// Works like startPos but aligns the end marker, so the piece finishes at value.
    /// </summary>
    public Vector3 endPos
    {
        get { return endTr.position; }
        set
        {
            Vector3 relPos = cachedTr.position - endTr.position;
            cachedTr.position = value + relPos;
        }
    }

    /// <summary>
    /// False with no player. Otherwise true once the player is past the end by a margin: 10 units
    /// normally, or with VeryFar 1.5 times the piece length. Example: a piece spanning z 0..40 with
    /// VeryFar gives a margin of 60, so it counts as far once the player passes z=100.
    /// </summary>
    public bool isFar
    {
        get
        {
            if (Player.Instance == null)
            {
                return false;
            }

            float offset = 10f;

            if (VeryFar)
            {
                offset = (endPos.z - startPos.z) * 1.5f;
            }

            return (Player.Instance.cachedTr.position.z > (endPos.z + offset));
        }
    }

    //==========================================================
    // Mono
    //==========================================================

    private void Awake()
    {
        if (cachedTr == null)
        {
            cachedTr = transform;
        }

        // Only pieces with a BoxCollider get a kinematic, gravity-free Rigidbody, so the collider
        // can take part in trigger events while the piece is moved only through its transform.
        var collider = gameObject.GetComponent<BoxCollider>();
        if (collider != null)
        {
            m_rigidbody = gameObject.AddComponent<Rigidbody>();
            m_rigidbody.isKinematic = true;
            m_rigidbody.useGravity = false;
            m_rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }

        // Items baked into the prefab are marked integrated, and OnSpawn reinitialises them each
        // time the pooled piece is reused.
        m_items = GetComponentsInChildren<Item>();
        for (int i = 0; i < m_items.Length; i++)
        {
            m_items[i].isIntegrated = true;
        }
    }

    private void Start()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        // Triggers are ignored during a HUD transition and for anything other than the player's
        // own transform.
        if (SingletonWindow<HUDWindow>.Instance.isTransition)
        {
            return;
        }
        if (Player.Instance == null)
        {
            return;
        }

        if (other.transform != Player.Instance.cachedTr)
        {
            return;
        }
        if (m_owner == null)
        {
            return;
        }

        //  head and tail
        if (m_type == Types.Head)
        {
            m_owner.OnPieceEnter(this);
        }
        else if (m_type == Types.Tail)
        {
            // Only head and tail pieces report to the owner; entering a middle piece does nothing,
            // so scene effects switch only at the scene's boundaries.
            m_owner.OnPieceLeave(this);
        }
        else if (m_type == Types.Middle)
        {
        }
    }

    //==========================================================
    // Public
    //==========================================================

    public MapObjectParms GetMapObject(int schemeIdx)
    {
        // Returns null when the piece has no schemes or the chosen scheme has no entries, so
        // callers must check the result.
        if (m_data.scheme.Length <= 0)
        {
            return null;
        }

        int scheme = 0;
        List<ConfigMapObjectData> schemeData = null;
        // In task mode a random scheme is taken from the dungeon table and schemeIdx is ignored.
        // Otherwise schemeIdx wraps with modulo: index 5 with 3 schemes selects scheme[2].
        if (Module<KupaoModeMgr>.Instance.taskMode)
        {
            scheme = m_data.scheme[Utils.Rnd(0, m_data.scheme.Length)];
            schemeData = ConfigMapObjectDungeonDataMgr.GetMapObjectDataList(m_data.group, scheme);
        }
        else
        {
            scheme = m_data.scheme[schemeIdx % m_data.scheme.Length];
            schemeData = ConfigMapObjectDataMgr.GetMapObjectDataList(m_data.group, scheme);
        }
        if (schemeData.Count <= 0)
        {
            return null;
        }

        string name = string.Format("{0} - [{1}, {2}]", gameObject.name, m_data.group, scheme);

        Logger.Debug("GetMapObject name is '{0}'", name);

        MapObjectParms parms = new MapObjectParms(name);
        parms.transform.parent = LayerDefine.Instance.Items;
        // The node's z is the root's z plus the start marker's local z, so item positions are
        // measured from the piece's start.
        parms.transform.position = new Vector3(cachedTr.position.x, cachedTr.position.y, cachedTr.position.z + startTr.localPosition.z);
        parms.transform.rotation = cachedTr.rotation;
        parms.transform.localScale = Vector3.one;

        float totalDistance = Singleton<KupaoData>.Instance.GetTotalDistance();
        for (int i = 0; i < schemeData.Count; i++)
        {
            var data = schemeData[i];

            // Entries whose IsActive check fails for the run's current total distance are skipped.
            if (!data.IsActive(totalDistance))
            {
                continue;
            }

            // asyncRef rises only when creation actually starts, and each completion callback
            // lowers it again.
            if (Item.Create(data, parms.transform, (Item item) =>
            {
                --parms.asyncRef;
            }))
            {
                ++parms.asyncRef;
            }
        }

        return parms;
    }

    /// <summary>
    /// Called by the controller after each pool allocation, so a reused piece resets its baked-in
    /// items.
    /// </summary>
    public void OnSpawn()
    {
        for (int i = 0; i < m_items.Length; i++)
        {
            m_items[i].Init();
        }
    }

    public void OnDespawn()
    {
    }
}
