using UnityEngine;
using System.Collections.Generic;

// 弯曲地形材质：登记渲染器的材质，由 TerrainCurved 每帧写入 _QOffset / _Dist
public class CurvedMaterial : MonoBehaviour
{
    public static Dictionary<int, Material> materials = new Dictionary<int, Material>();

    void OnEnable()
    {
        // 去掉已销毁的材质
        List<int> keys = new List<int>(materials.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (materials[keys[i]] == null)
            {
                materials.Remove(keys[i]);
            }
        }

        Renderer rend = GetComponent<Renderer>();
        if (rend == null)
            return;
        Material[] sharedMaterials = rend.sharedMaterials;
        for (int i = 0; i < sharedMaterials.Length; i++)
        {
            if (sharedMaterials[i] != null)
            {
                materials[sharedMaterials[i].GetHashCode()] = sharedMaterials[i];
            }
        }
    }
}
