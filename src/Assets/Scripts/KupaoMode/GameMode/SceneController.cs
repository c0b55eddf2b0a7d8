/*
 * Base for a game stage made of piece controllers plus a node that holds dynamic items. Awake
 * binds and initialises each controller and creates the node, and Start parents the node under the
 * items layer. Setting isShow toggles this component, every controller and the node, then calls
 * the subclass's OnShow hook. While the node is active, Update removes items the player has passed
 * once per second.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneController : MonoBehaviour
{
    public enum Types
    {
        None = 0,
        Terrain = 1,
        Rainbow = 2,
        Boss = 3
    }

    public PieceController[] controllers;

    protected GameObject m_dynamicObjectsNode = null;

    private float m_dynamicObjectsTicks = 0;
    private List<Item> m_checkItems = new List<Item>();

    public virtual SceneController.Types type { get { return SceneController.Types.None; } }

    /// <summary>
    /// The getter reflects only the first controller; the setter also enables or disables this
    /// component, so Update runs only while the stage is shown.
    /// </summary>
    public bool isShow
    {
        get
        {
            if (controllers.Length <= 0)
            {
                return false;
            }

            return controllers[0].isShow;
        }
        set
        {
            enabled = value;

            for (int i = 0; i < controllers.Length; i++)
            {
                controllers[i].Show(value);
            }

            m_dynamicObjectsNode.SetActive(value);
            
            // OnShow runs after the controllers are shown, so subclass setup such as Create sees
            // the new visibility for pieces it loads.
            OnShow(value);
        }
    }

    public Transform dynamicObjectsTransform { get { return m_dynamicObjectsNode.transform; } }

    public virtual float Duration { get { return 0f; } }

    public virtual bool canExit { get { return true; } }

    protected virtual void Awake()
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            controllers[i].owner = this;
            controllers[i].Init();
        }

        // The node is named after type, which resolves to the subclass's override here.
        m_dynamicObjectsNode = new GameObject(string.Format("DynamicObjects - {0}", type));
    }

    protected virtual void Start()
    {
        Transform trans = m_dynamicObjectsNode.transform;
        trans.parent = LayerDefine.Instance.Items;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
    }

    protected virtual void Update()
    {
        if (m_dynamicObjectsNode.activeSelf)
        {
            m_dynamicObjectsTicks += Time.deltaTime;
            if (m_dynamicObjectsTicks >= 1f)
            {
                m_dynamicObjectsTicks = 0f;

                m_dynamicObjectsNode.GetComponentsInChildren<Item>(true, m_checkItems);
                for (int i = 0; i < m_checkItems.Count; ++i)
                {
                    if (m_checkItems[i].isFar)
                    {
                        m_checkItems[i].Remove();
                    }
                }
            }
        }
    }

    protected virtual void OnShow(bool show)
    {
    }

    public void ClearDynamicObjects()
    {
        Transform parent = m_dynamicObjectsNode.transform;

        // Iterates backwards in case freeing a child removes it from the parent and shifts the
        // indices.
        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            Singleton<CachePools>.Instance.Free(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Clamps a negative z to 0 so positions before the track start map to the controller holding
    /// z=0, then returns the first controller whose pieces contain the position, or null.
    /// </summary>
    public PieceController FindByPos(Vector3 pos)
    {
        if (pos.z < 0)
        {
            pos.z = 0;
        }

        for (int i = 0; i < controllers.Length; i++)
        {
            if (controllers[i].IsIn(pos))
            {
                return controllers[i];
            }
        }

        return null;
    }
}
