/*
 * Builds and streams one scene's track from config: an optional head piece, middle pieces cycling
 * through the configured list, and an optional tail piece, each loaded asynchronously and attached
 * end to start. Create starts a chain in which each load callback (OnGen) requests the next piece
 * until init_num middles exist. Update then removes pieces the player has passed and requests new
 * middles until the configured distance is covered, after which the tail is appended. Per-kind
 * async counters track loads in flight so isEmpty and isEnd account for pieces not yet placed.
 * Each placed piece also spawns a map-object node of items, which Update culls once per second.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class PieceController : MonoBehaviour
{
    private SceneController m_owner = null;
    private ConfigSceneData m_data = null;
    /// <summary>
    /// Index into m_data.middle; GenNext wraps it with modulo so the middles repeat in order.
    /// </summary>
    private int m_pieceNextIdx = 0;
    private List<Piece> m_pieces = new List<Piece>();
    /// <summary>
    /// Loads in flight for each piece kind: incremented before LoadMap and decremented at the start
    /// of its callback.
    /// </summary>
    private int m_headAsyncRef = 0;
    private int m_tailAsyncRef = 0;
    private int m_pieceAsyncRef = 0;
    /// <summary>
    /// Middle pieces placed since Create; compared with init_num to build the initial run.
    /// </summary>
    private int m_pieceNum = 0;
    /// <summary>
    /// World point where the head, or the first middle when there is no head, starts; pieceEnd
    /// measures covered distance from here.
    /// </summary>
    private Vector3 m_startPos = Vector3.zero;
    /// <summary>
    /// Only set once the tail has been placed.
    /// </summary>
    private Vector3 m_endPos = Vector3.zero;
    private Piece m_headPiece = null;
    private Piece m_tailPiece = null;
    /// <summary>
    /// Visibility applied to pieces and map objects that finish loading after the last Show call.
    /// </summary>
    private bool m_show = true;
    private GameObject m_weatherObject = null;
    private List<Piece.MapObjectParms> m_mapObjects = new List<Piece.MapObjectParms>();
    private float m_mapObjectsTicks = 0;
    /// <summary>
    /// Scheme index shared by the middles; it changes only when the first configured middle is
    /// placed, so one pass through the middle list keeps one scheme.
    /// </summary>
    private int m_schemeIdx = 0;
    private List<Item> m_checkItems = new List<Item>();

    public SceneController owner
    {
        get { return m_owner; }
        set { m_owner = value; }
    }

    public ConfigSceneData data { get { return m_data; } }

    public Vector3 startPos
    {
        get { return m_startPos; }
        set { m_startPos = value; }
    }

    public Vector3 endPos { get { return m_endPos; } }

    public Piece headPiece { get { return m_headPiece; } }

    public Piece tailPiece { get { return m_tailPiece; } }

    /// <summary>
    /// True only when nothing is placed and nothing is loading; a pending load would otherwise add
    /// a piece after this had reported empty.
    /// </summary>
    public bool isEmpty
    {
        get
        {
            return m_headAsyncRef == 0 &&
                m_tailAsyncRef == 0 &&
                m_pieceAsyncRef == 0 &&
                m_headPiece == null &&
                m_tailPiece == null &&
                m_pieces.Count <= 0;
        }
    }

    /// <summary>
    /// Building is complete once the middles cover the distance and no tail load is pending; scenes
    /// with tail 0 never start one.
    /// </summary>
    public bool isEnd { get { return pieceEnd && m_tailAsyncRef == 0; } }

    /// <summary>
    /// Whether the middles cover the configured distance. A negative distance never ends, and a
    /// pending middle load counts as not done; with no middles and nothing loading it is true.
    /// Example: start z=0, distance 100, last middle ending at z=120 gives relPos 120 &gt; 100, so
    /// true.
    /// </summary>
    private bool pieceEnd
    {
        get
        {
            if (m_data.distance < 0)
            {
                return false;
            }
            if (m_pieceAsyncRef != 0)
            {
                return false;
            }

            if (m_pieces.Count <= 0)
            {
                return true;
            }

            Vector3 endPos = m_pieces[m_pieces.Count - 1].endPos;
            Vector3 relPos = endPos - m_startPos;
            return (relPos.z > m_data.distance);
        }
    }

    /// <summary>
    /// Reflects only the first middle's active state; head, tail and map objects are not consulted.
    /// </summary>
    public bool isShow
    {
        get
        {
            if (m_pieces.Count <= 0)
            {
                return false;
            }

            return m_pieces[0].gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Chooses the scene config (in task mode from the dungeon data by the owner's type, otherwise
    /// a random scene from the terrain entry keyed by this object's name), then requests every
    /// head, tail and middle model ahead of time with empty callbacks.
    /// </summary>
    public void Init()
    {
        int sceneId = 0;
        if (Module<KupaoModeMgr>.Instance.taskMode)
        {
            sceneId = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetSceneByType(m_owner.type);
        }
        else
        {
            ConfigTerrainData ctd = ConfigTerrainDataMgr.Get(name);
            sceneId = ctd.scenes[Utils.Rnd(0, ctd.scenes.Length)];
        }

        m_data = ConfigSceneDataMgr.Get(sceneId);
        if (m_data == null)
        {
            Logger.Error("ConfigSceneData is null by id {0}, name {1}", sceneId, name);
        }

        if (m_data.head != 0)
        {
            var cpd = ConfigPieceDataMgr.Get(m_data.head);
            if (cpd == null)
            {
                Logger.Error("ConfigPieceData is null by scene {0}, head {1}", m_data.id, m_data.head);
            }
            else if (!string.IsNullOrEmpty(cpd.model))
            {
                Singleton<AssetMgr>.Instance.LoadMap(cpd.model, (GameObject prefab) =>
                {
                }, true);
            }
        }

        if (m_data.tail != 0)
        {
            var cpd = ConfigPieceDataMgr.Get(m_data.tail);
            if (cpd == null)
            {
                Logger.Error("ConfigPieceData is null by scene {0}, tail {1}", m_data.id, m_data.tail);
            }
            else if (!string.IsNullOrEmpty(cpd.model))
            {
                Singleton<AssetMgr>.Instance.LoadMap(cpd.model, (GameObject prefab) =>
                {
                }, true);
            }
        }

        for (int i = 0; i < m_data.middle.Length; ++i)
        {
            var cpd = ConfigPieceDataMgr.Get(m_data.middle[i]);
            if (cpd == null)
            {
                Logger.Error("ConfigPieceData is null by scene {0}, middle {1}", m_data.id, m_data.middle[i]);
            }
            else if (!string.IsNullOrEmpty(cpd.model))
            {
                Singleton<AssetMgr>.Instance.LoadMap(cpd.model, (GameObject prefab) =>
                {
                }, true);
            }
        }
    }

    //==========================================================
    // Mono
    //==========================================================

    private void Start()
    {
    }

    private void Update()
    {
        if (Player.Instance == null)
        {
            return;
        }

        // Pieces are dropped in track order once the player is past them.
        if (m_headPiece != null && m_headPiece.isFar)
        {
            Remove(m_headPiece);
            m_headPiece = null;
        }

        // Only the oldest middle is checked each frame, so at most one middle is recycled and one
        // requested per frame, and none are requested once pieceEnd holds.
        if (m_pieces.Count > 0 && m_pieces[0].isFar)
        {
            Remove(m_pieces[0]);
            m_pieces.RemoveAt(0);

            if (!pieceEnd)
            {
                GenNext();
            }
        }

        if (m_tailPiece != null && m_tailPiece.isFar)
        {
            Remove(m_tailPiece);
            m_tailPiece = null;
        }

        // Map objects are checked once per second rather than every frame.
        m_mapObjectsTicks += Time.deltaTime;
        if (m_mapObjectsTicks >= 1f)
        {
            m_mapObjectsTicks = 0f;

            // Iterates backwards so RemoveAt(i) does not skip the next entry.
            for(int i = m_mapObjects.Count - 1; i >= 0; --i)
            {
                var mapObject = m_mapObjects[i];
                // Nodes with item creations still pending are skipped so a node is not destroyed
                // before its items arrive.
                if (!mapObject.asyncDone)
                {
                    continue;
                }

                // Refills the reused m_checkItems list, inactive children included.
                mapObject.transform.GetComponentsInChildren(true, m_checkItems);
                for (int j = 0; j < m_checkItems.Count; ++j)
                {
                    if (m_checkItems[j].isFar)
                    {
                        m_checkItems[j].Remove();
                    }
                }

                // Once a node has no children left, it is destroyed and dropped from the list.
                if (mapObject.transform.childCount <= 0)
                {
                    mapObject.Destroy();
                    m_mapObjects.RemoveAt(i);
                }
            }
        }
    }

    //==========================================================
    // Private
    //==========================================================

    private void GenHead()
    {
        if (m_data.head == 0)
        {
            return;
        }

        ++m_headAsyncRef;
        ConfigPieceData cpd = ConfigPieceDataMgr.Get(m_data.head);

        Singleton<AssetMgr>.Instance.LoadMap(cpd.model, (GameObject prefab) =>
        {
            --m_headAsyncRef;

            m_headPiece = Singleton<CachePools>.Instance.Alloc<Piece>(prefab, LayerDefine.Instance.Environments);
            m_headPiece.gameObject.SetActive(m_show);
            m_headPiece.data = cpd;
            // The head starts at m_startPos; its end becomes the first middle's start in GenNext.
            m_headPiece.startPos = m_startPos;
            m_headPiece.owner = this;
            m_headPiece.type = Piece.Types.Head;
            m_headPiece.OnSpawn();

            OnGen(m_headPiece);
        }, false);
    }

    private void GenTail()
    {
        // A tail needs a middle to attach to, so with no middles it is not created.
        if (m_data.tail == 0 || m_pieces.Count <= 0)
        {
            return;
        }

        ++m_tailAsyncRef;
        ConfigPieceData cpd = ConfigPieceDataMgr.Get(m_data.tail);

        Singleton<AssetMgr>.Instance.LoadMap(cpd.model, (GameObject prefab) =>
        {
            --m_tailAsyncRef;

        m_tailPiece = Singleton<CachePools>.Instance.Alloc<Piece>(prefab, LayerDefine.Instance.Environments);
        m_tailPiece.gameObject.SetActive(m_show);
            m_tailPiece.data = cpd;
            // Attached to whichever middle is last when the load completes.
            m_tailPiece.startPos = m_pieces[m_pieces.Count - 1].endPos;
            m_tailPiece.owner = this;
            m_tailPiece.type = Piece.Types.Tail;
            m_tailPiece.OnSpawn();

            // The scene's end position is known only after the tail is placed.
            m_endPos = m_tailPiece.endPos;

            OnGen(m_tailPiece);
        }, false);
    }

    private void GenNext()
    {
        ++m_pieceAsyncRef;
        // Post-increment, then modulo: with 3 middles, calls 0 to 4 pick indices 0, 1, 2, 0, 1.
        int idx = m_pieceNextIdx++ % m_data.middle.Length;
        ConfigPieceData cpd = ConfigPieceDataMgr.Get(m_data.middle[idx]);

        Singleton<AssetMgr>.Instance.LoadMap(cpd.model, (GameObject prefab) =>
        {
            --m_pieceAsyncRef;

            var piece = Singleton<CachePools>.Instance.Alloc<Piece>(prefab, LayerDefine.Instance.Environments);
        piece.gameObject.SetActive(m_show);
            piece.data = cpd;
            piece.owner = this;
            piece.type = Piece.Types.Middle;
            // The start is chosen when the load completes, not when it was requested, so the piece
            // chains after whatever is last at that moment: the last middle, else the head, else
            // m_startPos.
            if (m_pieces.Count > 0)
            {
                Piece lastPiece = m_pieces[m_pieces.Count - 1];
                piece.startPos = lastPiece.endPos;
            }
            else if (m_headPiece != null)
            {
                piece.startPos = m_headPiece.endPos;
            }
            else
            {
                piece.startPos = m_startPos;
            }
            piece.OnSpawn();
            m_pieces.Add(piece);

            OnGen(piece);
        }, false);
    }

    /// <summary>
    /// Drives the chain. A placed head requests the first middle; each middle requests the next
    /// until init_num are placed, and after that a middle requests the tail once pieceEnd holds.
    /// Middles beyond the initial run come from Update.
    /// </summary>
    private void OnGen(Piece piece)
    {
        AddMapObject(piece);

        if (piece.type == Piece.Types.Head)
        {
            GenNext();
        }
        else if (piece.type == Piece.Types.Middle)
        {
            ++m_pieceNum;
            if (m_pieceNum < m_data.init_num)
            {
                GenNext();
            }
            else
            {
                if (pieceEnd)
                {
                    GenTail();
                }
            }
        }
        else if (piece.type == Piece.Types.Tail)
        {
        }
    }

    /// <summary>
    /// Chooses a scheme index for a piece's items. Middles share m_schemeIdx, updated when the
    /// first configured middle is placed: boss scenes step it by one (GetMapObject wraps it with
    /// modulo), other scenes pick a random index. Heads and tails roll a fresh random index each
    /// time.
    /// </summary>
    private void AddMapObject(Piece piece)
    {
        int schemIdx = 0;
        if (piece.type == Piece.Types.Middle)
        {
            if (m_data.middle[0] == piece.data.id)
            {
                if (m_owner.type == SceneController.Types.Boss)
                {
                    ++m_schemeIdx;
                }
                else
                {
                    m_schemeIdx = Utils.Rnd(0, piece.data.scheme.Length);
                }
            }

            schemIdx = m_schemeIdx;
        }
        else
        {
            schemIdx = Utils.Rnd(0, piece.data.scheme.Length);
        }

        var parms = piece.GetMapObject(schemIdx);
        if (parms == null)
        {
            return;
        }

        // Matches the current visibility so items spawned for a hidden scene stay hidden.
        parms.gameObject.SetActive(m_show);
        m_mapObjects.Add(parms);
    }

    /// <summary>
    /// Returns the piece to the pool after OnDespawn; callers clear their own field or list entry.
    /// </summary>
    private void Remove(Piece piece)
    {
        if (piece == null)
        {
            return;
        }

        piece.OnDespawn();

        Singleton<CachePools>.Instance.Free<Piece>(piece);
        piece = null;
    }

    /// <summary>
    /// Loads the weather effect on the first entry and replays the cached instance on later ones;
    /// scenes with no effect_weather skip it.
    /// </summary>
    private void PlayWeather()
    {
        if (string.IsNullOrEmpty(m_data.effect_weather))
        {
            return;
        }

        if (m_weatherObject == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect(m_data.effect_weather, (GameObject prefab) =>
            {
                m_weatherObject = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects2);
                m_weatherObject.transform.localPosition = Vector3.zero;
                Utils.PlayEffect(m_weatherObject, true);
            }, false);
        }
        else
        {
            Utils.PlayEffect(m_weatherObject, true);
        }
    }

    //==========================================================
    // Public
    //==========================================================

    public void OnPieceEnter(Piece piece)
    {
        // Called from the head piece's trigger: applies this scene's terrain curve, weather and
        // fog as the player enters.
        Logger.Debug("OnPieceEnter {0}, gameObject name: {1}, scene id: {2}", piece.name, this.name, m_data.id);

        TerrainCurved.Instance.SetOffset(m_data.fields.curved_parms_v4s);

        // weather
        PlayWeather();

        Utils.SetFogData(true, ConfigFogDataMgr.Get(m_data.fog_id));
    }

    public void OnPieceLeave(Piece piece)
    {
        // Called from the tail piece's trigger; it only stops the weather effect.
        Logger.Debug("OnPieceLeave {0}", piece.name);

        if (m_weatherObject != null)
        {
            Utils.PlayEffect(m_weatherObject, false);
        }
    }

    /// <summary>
    /// Resets the counters and starts the async chain, placing the first piece at the current
    /// m_startPos.
    /// </summary>
    public void Create()
    {
        m_pieceNextIdx = 0;
        m_pieceNum = 0;

        if (m_data.head != 0)
        {
            GenHead();
        }
        else
        {
            GenNext();
        }
    }

    /// <summary>
    /// Returns every piece, map-object item and the weather effect to the pool. Each node's
    /// children are freed back to the pool before the node itself is destroyed.
    /// </summary>
    public void Clear()
    {
        if (m_headPiece != null)
        {
            Remove(m_headPiece);
            m_headPiece = null;
        }

        for (int i = 0; i < m_pieces.Count; ++i)
        {
            Remove(m_pieces[i]);
        }
        m_pieces.Clear();

        if (m_tailPiece != null)
        {
            Remove(m_tailPiece);
            m_tailPiece = null;
        }

        for(int i = 0; i < m_mapObjects.Count; ++i)
        {
            Transform parent = m_mapObjects[i].transform;

            // Iterates backwards in case freeing a child detaches it and shifts the remaining
            // indices.
            for (int j = parent.childCount - 1; j >= 0; --j)
            {
                Singleton<CachePools>.Instance.Free(parent.GetChild(j).gameObject);
            }

            m_mapObjects[i].Destroy();
        }
        m_mapObjects.Clear();

        if (m_weatherObject != null)
        {
            Singleton<CachePools>.Instance.Free(m_weatherObject);
            m_weatherObject = null;
        }
    }

    /// <summary>
    /// Toggles every piece and map-object node. When hiding, the weather effect is stopped; when
    /// showing, it is restarted only if the player is inside this scene's pieces. m_show is stored
    /// so later loads match.
    /// </summary>
    public void Show(bool show = true)
    {
        gameObject.SetActive(show);

        if (m_headPiece != null)
        {
            m_headPiece.gameObject.SetActive(show);
        }

        for (int i = 0; i < m_pieces.Count; ++i)
        {
            m_pieces[i].gameObject.SetActive(show);
        }

        if (m_tailPiece != null)
        {
            m_tailPiece.gameObject.SetActive(show);
        }

        for (int i = 0; i < m_mapObjects.Count; ++i)
        {
            m_mapObjects[i].gameObject.SetActive(show);
        }

        if (m_weatherObject != null)
        {
            if (!show || (Player.Instance != null && IsIn(Player.Instance.cachedTr.position)))
            {
                Utils.PlayEffect(m_weatherObject, show);
            }
        }

        m_show = show;
    }

    /// <summary>
    /// Tests half-open z ranges [start, end) for the head, each middle, then the tail, ignoring x
    /// and y. Example: a middle spanning z 40..80 contains z=40 but not z=80.
    /// </summary>
    public bool IsIn(Vector3 pos)
    {
        if (m_headPiece != null)
        {
            if (pos.z >= m_headPiece.startPos.z)
            {
                if (pos.z < m_headPiece.endPos.z)
                {
                    return true;
                }
            }
        }

        for (int i = 0; i < m_pieces.Count; i++)
        {
            if (pos.z >= m_pieces[i].startPos.z)
            {
                if (pos.z < m_pieces[i].endPos.z)
                {
                    return true;
                }
            }
        }

        if (m_tailPiece != null)
        {
            if (pos.z >= m_tailPiece.startPos.z)
            {
                if (pos.z < m_tailPiece.endPos.z)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
