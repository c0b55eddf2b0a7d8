using UnityEngine;

public class LayerDefine : MonoBehaviour
{
    public static LayerDefine Instance;

    public Transform Roles;         // Player, Monster
    public Transform Items;         // Coin, Metals, etc.
    public Transform Environments;
    public Transform Effects;       // effects
    public Transform Effects2;
    public Transform Effects3;

    void Awake()
    {
        // Instance is only assigned in Awake, so reading it before this object wakes gives null.
        // The last LayerDefine to wake replaces any earlier one.
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }
    
    
    public Item[] AllItems()
    {
        return Items.GetComponentsInChildren<Item>();
    }
}
