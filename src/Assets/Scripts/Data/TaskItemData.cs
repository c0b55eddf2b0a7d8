using UnityEngine;

/// <summary>
/// 每日任务进度 (存档)
/// </summary>
public class TaskItemData
{
    public int id;      // 任务id
    public int num;
    public int max;
    public int getTask; // 奖励已领取 0/1

    public TaskItemData() { }

    public TaskItemData(int id, int num, int max, int getTask)
    {
        this.id = id;
        this.num = num;
        this.max = max;
        this.getTask = getTask;
    }

    // 本局若此刻结束时的进度
    public int GetTemporaryNum()
    {
        KupaoData kupao = Singleton<KupaoData>.Instance;
        ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get(id);
        switch (task.trigger) {
        case "fly_times":
            return num + 1;
        case "get_coins":
            return num + kupao.GetTotalCoins();
        case "per_get_coins":
            return Mathf.Max(num, kupao.GetTotalCoins());
        case "challenge_score":
            return Mathf.Max(num, kupao.GetTotalScore());
        case "jump_times":
            return num + kupao.numJumps;
        case "ski_times":
            return num + kupao.numRolls;
        case "pick_up_item":
            return num + PickedNum(kupao, task.trigger_args_list[0]);
        case "per_pick_up_item":
            return Mathf.Max(num, PickedNum(kupao, task.trigger_args_list[0]));
        }
        return num;
    }

    private static int PickedNum(KupaoData kupao, int itemId)
    {
        ItemData item = kupao.FindItem(itemId);
        return item != null ? item.num : 0;
    }
}
