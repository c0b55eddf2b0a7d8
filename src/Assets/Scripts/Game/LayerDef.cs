using System.Collections.Generic;

/// <summary>
/// 层定义（与工程的层设置一致）
/// </summary>
public static class LayerDef
{
    private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
    {
        { "Model", 8 },
        { "Floor", 9 },
    };

    /// <summary>
    /// 层名转遮罩，未知的层忽略
    /// </summary>
    public static int BitMask(params string[] layerNames)
    {
        int mask = 0;
        for (int i = 0; i < layerNames.Length; i++)
        {
            int layer;
            if (s_layers.TryGetValue(layerNames[i], out layer))
            {
                mask |= 1 << layer;
            }
        }
        return mask;
    }
}
