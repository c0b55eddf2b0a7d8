/*
 * Moves a Vector4 offset toward a cycling list of targets at a rate set by the player's speed.
 * Each frame it writes that offset and distance into every curved material. When manual is true,
 * offset is left to outside code, but it is still pushed to the materials.
 */
using UnityEngine;

public class TerrainCurved : MonoBehaviour
{
    public static TerrainCurved Instance;
    private Vector4[] m_offsets;
    private int m_idx;
    public bool manual = false;
    public Vector4 offset = Vector4.zero;
    public float distance = 100.0f;
    void Awake()
    {
        Instance = this;
    }
    
	void Update()
    {
        if(!manual)
        {
            if (m_offsets != null && m_offsets.Length > 0)
            {
                // A target counts as reached within a squared distance of 0.001 (about 0.03
                // units), and the index then cycles.
                if ((offset - m_offsets[m_idx]).sqrMagnitude <= 0.001f)
                    m_idx = (++m_idx) % m_offsets.Length;
                float speed = 0.0f;
                if (Player.Instance != null && !Player.Instance.isDead)
                {
                    // For example, a player speed of 30 moves the offset 0.5 units per second;
                    // with no player or a dead player the speed is 0 and the offset holds still.
                    speed = Player.Instance.speed / 60;
                }
                offset = Vector4.MoveTowards(offset, m_offsets[m_idx], Time.deltaTime * speed);
            }
            else
            {
                // With no targets, the offset is reset to zero each frame.
                offset = Vector4.zero;
            }
        }
        var it = CurvedMaterial.materials.Values.GetEnumerator();
        while(it.MoveNext())
        {
            it.Current.SetVector("_QOffset", offset);
            it.Current.SetFloat("_Dist", distance);
        }
    }

    public void SetOffset(Vector4[] offsets)
    {
        m_offsets = offsets;
        if(m_offsets != null && m_offsets.Length > 0)
        {
            // The cycle starts at a random index; null or empty input resets the index to 0.
            m_idx = Utils.Rnd(0, m_offsets.Length);
        }
        else
        {
            m_idx = 0;
        }
    }
}
