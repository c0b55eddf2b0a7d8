/// <summary>
/// Reuses the whole GameState_Kupao flow but supplies a task mode, the task scene and
/// LevelResultWindow instead of KupaoResultWindow, which the inherited OnSceneLoaded closes when
/// taskMode is set.
/// </summary>
public class GameState_Task : GameState_Kupao
{
    public override string Name()
    {
        return "GameState_Task";
    }
    
    public override bool IsState(string name)
    {
        return "GameState_Task" == name;
    }

    protected override IKupaoMode Alloc()
    {
        return new KupaoModeTask();
    }

    protected override string sceneName { get { return SceneDef.Task; } }
    protected override void AddWindowList()
    {
        window_list_.Add("HUDWindow");
        window_list_.Add("LevelResultWindow");
        window_list_.Add("PurchaseWindow");
        window_list_.Add("ShopWindow");
        window_list_.Add("StrengthenWindow");
    }
}
