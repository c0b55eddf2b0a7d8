/*
 * Each frame, chooses which distant-scenery object and which skybox to show from the scene type
 * reported by SceneHelper. Far scenes change through per-object alpha fade coroutines. Their
 * handles are kept by index so a newer fade can stop an older one. Skyboxes switch on and off at
 * once. Both selectors remember the last name and do nothing when asked for it again, so the
 * per-frame calls do not restart fades.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class Skyboxes : MonoBehaviour
{
    public static Skyboxes Instance;

    public Transform cachedTr;
    public Transform farSceneCachedTr;

    public Transform[] farScenes;
    public Transform[] skyboxes;

    private string m_curFarScene = string.Empty;
    private string m_curSkybox = string.Empty;
    /// <summary>
    /// One slot per farScenes entry, so farScenes must be assigned before Awake and keep its length
    /// afterwards.
    /// </summary>
    private IEnumerator[] m_transitionJobHandles;

    private void Awake()
    {
        Instance = this;
        m_transitionJobHandles = new IEnumerator[farScenes.Length];
    }

    private void Start()
    {
    }

    private void Update()
    {
        switch(Singleton<SceneHelper>.Instance.type)
        {
            case SceneController.Types.Terrain:
                // The pieces under the two reference points must agree on distant_view before that
                // far scene shows. If either lookup finds no piece, the far scenes stay as they
                // are this frame.
                PieceController ctl = TerrainController.Instance.FindByPos(cachedTr.position);
                PieceController farCtl = TerrainController.Instance.FindByPos(farSceneCachedTr.position);
                if(ctl != null && farCtl != null)
                {
                    if(ctl.data.distant_view == farCtl.data.distant_view)
                    {
                        ActiveFarScenes(farCtl.data.distant_view);
                    }
                    else
                    {
                        ActiveFarScenes(string.Empty);
                    }
                }
                ActiveSkybox("Skybox_Terrain");
                break;
            case SceneController.Types.Rainbow:
                ActiveFarScenes(string.Empty);
                ActiveSkybox("Skybox_Rainbow");
                break;
            case SceneController.Types.Boss:
                ActiveFarScenes(string.Empty);
                ActiveSkybox("Skybox_Terrain");
                break;
            default:
                ActiveFarScenes(string.Empty);
                ActiveSkybox(string.Empty);
                break;
        }
    }

    private void OnDestroy()
    {
        // Stops fades that are still running when the component is destroyed.
        for (int i = 0; i < m_transitionJobHandles.Length; i++)
        {
            if (m_transitionJobHandles[i] != null)
            {
                StopCoroutine(m_transitionJobHandles[i]);
                m_transitionJobHandles[i] = null;
            }
        }
    }
    
    private void ActiveFarScenes(string name)
    {
        // Unchanged name: return, so running fades are not restarted every frame.
        if (m_curFarScene == name)
        {
            return;
        }
        for (int i = 0; i < farScenes.Length; i++)
        {
            // The match fades in from alpha 0 even if it is already visible. Active entries that
            // don't match fade out and inactive ones are left alone, so a name matching no entry
            // fades out everything shown.
            if (farScenes[i].name == name)
            {
                // Stopping the old coroutine keeps two fades from writing the same material at
                // once.
                if (m_transitionJobHandles[i] != null)
                {
                    StopCoroutine(m_transitionJobHandles[i]);
                }
                m_transitionJobHandles[i] = TransitionJob(farScenes[i], true);
                StartCoroutine(m_transitionJobHandles[i]);
            }
            else if(farScenes[i].gameObject.activeSelf)
            {
                if (m_transitionJobHandles[i] != null)
                {
                    StopCoroutine(m_transitionJobHandles[i]);
                }
                m_transitionJobHandles[i] = TransitionJob(farScenes[i], false);
                StartCoroutine(m_transitionJobHandles[i]);
            }
        }
        m_curFarScene = name;
    }

    private void ActiveSkybox(string name)
    {
        if (m_curSkybox == name)
        {
            return;
        }
        for (int i = 0; i < skyboxes.Length; i++)
        {
            if (skyboxes[i].name == name)
            {
                skyboxes[i].gameObject.SetActive(true);
            }
            else if(skyboxes[i].gameObject.activeSelf)
            {
                skyboxes[i].gameObject.SetActive(false);
            }
        }

        m_curSkybox = name;
    }

    private IEnumerator TransitionJob(Transform trans, bool fadeIn)
    {
        // sharedMaterial is edited, so the alpha change reaches every renderer using that
        // material.
        Material material = trans.renderer.sharedMaterial;
        Color color = material.GetColor("_Color");

        if (fadeIn)
        {
            trans.gameObject.SetActive(true);
            color.a = 0;
            while (color.a < 1)
            {
                // Alpha moves 2 per second, so a full fade takes about 0.5 seconds of scaled time.
                color.a += Time.deltaTime * 2;
                color.a = Mathf.Min(color.a, 1);

                material.SetColor("_Color", color);
                yield return null;
            }
        }
        else
        {
            color.a = 1;
            while (color.a > 0)
            {
                color.a -= Time.deltaTime * 2;
                color.a = Mathf.Max(color.a, 0);

                material.SetColor("_Color", color);
                yield return null;
            }
            // Deactivated only after alpha reaches 0, so the object stays visible through the
            // fade.
            trans.gameObject.SetActive(false);
        }
        
    }
}
