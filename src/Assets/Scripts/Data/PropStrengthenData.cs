/// <summary>
/// 道具强化等级 (存档)
/// </summary>
public class PropStrengthenData
{
    public int prop_id;
    public int prop_lv;

    public PropStrengthenData() { }

    public PropStrengthenData(int prop_id, int prop_lv)
    {
        this.prop_id = prop_id;
        this.prop_lv = prop_lv;
    }
}
