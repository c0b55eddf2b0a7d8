/*
 * Shows up to three daily quests with their progress, plus three tiered rewards that unlock as
 * quests are finished. Each activation runs Reflesh. Reflesh first calls CheckData, which rerolls
 * the quest set when there is none or when the daily refresh hour has passed since the stored
 * timestamp. It then fills the quest rows, the progress bar and the reward buttons. A reward click
 * checks clock sync and the finished count, grants an item or a scoring bonus, marks the reward
 * claimed and redraws. While the window is open, the main window's bottom buttons are hidden, and
 * Close shows them again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TaskWindow :  SingletonWindow<TaskWindow> {
	/// <summary>
	/// Icon objects of the three reward buttons; SetBtnState drives their collider, tint and
	/// animation.
	/// </summary>
	private GameObject BtnTask1;
	private GameObject BtnTask2;
	private GameObject BtnTask3;
	private GameObject BtnClose;

	private UILabel LabTime;
	private UILabel LabReward1Num;
	private UILabel LabReward2Num;
	private UILabel LabReward3Num;

	private GameObject GiftItem1;
	private GameObject GiftItem2;
	private GameObject GiftItem3;

	/// <summary>
	/// Overall bar whose value steps with the finished-quest count.
	/// </summary>
	private UISlider slider;
	public TaskWindow() :  base(WindowDef.LayerType.Panel2) {
	}

	public override string Bundle {
		get {
			return "TaskWindow";
		}
	}
	
	/// <summary>
	/// Hiding the bottom buttons happens on every activation, not only the first.
	/// </summary>
	protected override void OnActive(bool active) {
		base.OnActive(active);
		if(active){
			SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(false);
			Reflesh();
		}
	}

	public void Reflesh(){

		LabTime.text = ConfigConstantDataMgr.Get("reflesh_task_time").value+"";

		// Only rewards 1 and 3 get item icons from config. Reward 2 is the scoring bonus, and its
		// label is formatted text instead of a count.
		Utils.SetUITexture(BtnTask1.GetComponent<UITexture>(),
		                   ConfigItemDataMgr.Get(ConfigConstantDataMgr.GetInt("finish_task1_reward_id")).icon,
		                   true);
		Utils.SetUITexture(BtnTask3.GetComponent<UITexture>(),
		                   ConfigItemDataMgr.Get(ConfigConstantDataMgr.GetInt("finish_task3_reward_id")).icon,
		                   true);

		LabReward1Num.text = ""+ConfigConstantDataMgr.Get("finish_task1_reward_num").value;
		LabReward2Num.text = string.Format(ConfigMultilingualDataMgr.Get(45).value,ConfigConstantDataMgr.GetInt("finish_task2_reward_num"));
		LabReward3Num.text = ""+ConfigConstantDataMgr.Get("finish_task3_reward_num").value;

		// CheckData runs before the rows are drawn, so a reroll that happens now is shown at once.
		CheckData();

		// Rows past the current quest count receive null and are hidden by RefleshItem.
		RefleshItem(GiftItem1, GameData.GetTaskNum () <= 0 ?  null : GameData.GetTask(0));
		RefleshItem(GiftItem2, GameData.GetTaskNum () <= 1 ?  null : GameData.GetTask(1));
		RefleshItem(GiftItem3, GameData.GetTaskNum () <= 2 ?  null : GameData.GetTask(2));

		// Bar positions are fixed fractions, not linear: 0 finished gives 0, 1 gives 0.14, 2 gives
		// 0.53, and 3 or more gives 1.
		int finishTaskNum = GameData.GetFinishTaskNum ();
		if(finishTaskNum <= 0)
			slider.value = 0;
		else if(finishTaskNum == 1)
			slider.value = 0.14f;
		else if(finishTaskNum == 2)
			slider.value = 0.53f;
		else
			slider.value = 1;


		// No quests here means CheckData added none; for example, it returns early when the clock
		// is not synchronized. The tip is shown and the window closes before the buttons are set.
		if(GameData.GetTaskNum () <= 0){
			ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10002);
			MessageBox.Open(tipsData.caption,tipsData.content,MessageBox.Mode.Ok);
			
			Close();
			return;

		}

		// Each button is HAVE if its reward is claimed, otherwise CAN once the finished count
		// reaches its tier (1, 2 or 3), else CANNOT. Example: 2 finished and nothing claimed makes
		// buttons 1 and 2 CAN and button 3 CANNOT.
		if(!GameData.IsTaskRewardHasGot(0)){
			if(finishTaskNum >= 1)
				SetBtnState(BtnTask1, BtnState.CAN);
			else
				SetBtnState(BtnTask1, BtnState.CANNOT);
		}
		else
			SetBtnState(BtnTask1, BtnState.HAVE);

		if(!GameData.IsTaskRewardHasGot(1)){
			if(finishTaskNum >= 2)
				SetBtnState(BtnTask2, BtnState.CAN);
			else
				SetBtnState(BtnTask2, BtnState.CANNOT);
		}
		else
			SetBtnState(BtnTask2, BtnState.HAVE);

		if(!GameData.IsTaskRewardHasGot(2)){
			if(finishTaskNum >= 3)
				SetBtnState(BtnTask3, BtnState.CAN);
			else
				SetBtnState(BtnTask3, BtnState.CANNOT);
		}
		else
			SetBtnState(BtnTask3, BtnState.HAVE);


	}
	enum BtnState{
		CAN,
		CANNOT,
		HAVE
	}
	/// <summary>
	/// Every state keeps the outer Sprite shown. CAN enables clicks, plays the animation and shows
	/// the inner sprite and its child. CANNOT disables clicks and hides both. HAVE disables clicks,
	/// tints black and hides only the child.
	/// </summary>
	void SetBtnState(GameObject btn,BtnState state){
		switch(state){
		case BtnState.CAN:
			btn.GetComponent<BoxCollider>().enabled = true;
			btn.GetComponent<UISprite>().color = Color.white;
			// defaultColor is set together with color so the button's color effect returns to this
			// tint.
			btn.GetComponent<UIButtonColor>().defaultColor = Color.white;
			btn.GetComponent<Animation>().Play();
			btn.transform.parent.Find("Sprite").gameObject.SetActive(true);
			btn.transform.parent.Find("Sprite/Sprite").gameObject.SetActive(true);
			btn.transform.parent.Find("Sprite/Sprite").GetChild(0).gameObject.SetActive(true);
			break;
		case BtnState.CANNOT:
			btn.GetComponent<BoxCollider>().enabled = false;
			btn.GetComponent<UISprite>().color = Color.white;
			btn.GetComponent<UIButtonColor>().defaultColor = Color.white;
			btn.GetComponent<Animation>().Stop();
			btn.transform.parent.Find("Sprite").gameObject.SetActive(true);
			btn.transform.parent.Find("Sprite/Sprite").gameObject.SetActive(false);
			btn.transform.parent.Find("Sprite/Sprite").GetChild(0).gameObject.SetActive(false);
			break;
		case BtnState.HAVE:
			btn.GetComponent<BoxCollider>().enabled = false;
			btn.GetComponent<UISprite>().color = Color.black;
			btn.GetComponent<UIButtonColor>().defaultColor = Color.black;
			btn.GetComponent<Animation>().Stop();
			btn.transform.parent.Find("Sprite").gameObject.SetActive(true);
			btn.transform.parent.Find("Sprite/Sprite").gameObject.SetActive(true);
			btn.transform.parent.Find("Sprite/Sprite").GetChild(0).gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// A null quest hides the row. Otherwise the row shows the config description, a num/max fill,
	/// a "num/max" label, and a done flag once num reaches max. Example: num 3, max 5 gives bar
	/// 0.6, text "3/5", flag hidden.
	/// </summary>
	void RefleshItem(GameObject giftItem,TaskItemData taskItemData){
		giftItem.SetActive(taskItemData != null);
		if(taskItemData == null) return;
	
		giftItem.transform.Find("desc").gameObject.GetComponent<UILabel>().text = ConfigDailyQuestDataMgr.Get(taskItemData.id).desc;
		// Multiplying by 1.0f forces float division; integer division would give 0 until the quest
		// is complete.
		giftItem.transform.Find("Slider/Sprite").gameObject.GetComponent<UISlider>().value = (taskItemData.num*1.0f)/taskItemData.max;
		giftItem.transform.Find("Slider/num").gameObject.GetComponent<UILabel>().text = String.Format("{0}/{1}",taskItemData.num,taskItemData.max);
		giftItem.transform.Find("flag").gameObject.SetActive(taskItemData.num >= taskItemData.max);
	}

	/// <summary>
	/// Static, so it can run without a window instance.
	/// </summary>
	public static void CheckData(){

		// Without a synchronized clock the refresh time cannot be compared, so the quest set stays
		// as it is.
		if(!Clock.Instance.IsTimeSynchronized())
			return;
		
		bool needRefresh = false;
		int time = ConfigConstantDataMgr.GetInt("reflesh_task_time");
		// The stored stamp is in Unix seconds; it is scaled to milliseconds from the epoch and
		// shown as local time.
		DateTime dataDateTime = (Utils.UnixEpoch + TimeSpan.FromMilliseconds (GameData.taskData.Reflesh_Task_TimeStamp * 1000L)).ToLocalTime ();
		DateTime refleshTime = new DateTime();
		// The next refresh is the configured hour on the stamp's own day if the stamp came before
		// that hour, otherwise that hour on the next day. Example with hour 5: a stamp at 03:00
		// gives 05:00 the same day, and a stamp at 10:00 gives 05:00 the next day.
		if (dataDateTime.Hour >= time) {
			DateTime date = dataDateTime.AddDays (1);
			refleshTime = new DateTime(date.Year, date.Month, date.Day, time, 0, 0);
		} else {
			refleshTime = new DateTime(dataDateTime.Year, dataDateTime.Month, dataDateTime.Day, time, 0, 0);
		}

		// The clock's seconds must also be past the stamp, so a clock behind the saved stamp never
		// triggers a reroll.
		needRefresh = (Clock.Instance.dateTime > refleshTime) && (Clock.Instance.seconds > GameData.taskData.Reflesh_Task_TimeStamp);
		
		// A reroll stamps the current time, clears every quest, and resets the scoring bonus
		// below.
		if(GameData.GetTaskNum() <= 0 || needRefresh){
			GameData.taskData.Reflesh_Task_TimeStamp =(int) Clock.Instance.seconds;
			GameData.ClearAllTasks();
			List<int> taskIDs = ConfigDailyQuestDataMgr.GetAll();
			
			List<int> types = new List<int>();
			int count = 0;
			// Draws random config quests without replacement, discarding closed ones (open == 0)
			// and any whose type is already taken. This yields at most three quests of distinct
			// types, and fewer if the pool runs out. Each pass removes one id, so the loop ends.
			while (count < 3 && taskIDs.Count > 0) {
				int index = UnityEngine.Random.Range(0,taskIDs.Count);
				int taskID = taskIDs[index];
				ConfigDailyQuestData taskData = ConfigDailyQuestDataMgr.Get(taskID);
				if(taskData.open == 0){
					taskIDs.RemoveAt(index);
					continue;
				}
				if(types.Contains(taskData.type)){
					taskIDs.RemoveAt(index);
					continue;
				}
				types.Add(taskData.type);
				taskIDs.RemoveAt(index);
				count++;
				
				// New quests start at progress 0 with the max from config, and each start is
				// reported as a daily task.
				GameData.AddTask(taskID, 0, taskData.GetMax(), 0);

				PluginRequest.Instance.BeginTask(taskData.desc,DCTaskType.DC_Daily);
				Logger.Debug("BeginTask "+taskData.desc);
			}

			// Clears the scoring bonus that reward 2 added for the previous set.
			GameData.taskData.HaveAddScoringMultiple = 0;
		}

	}

	/// <summary>
	/// The bottom buttons are restored only if the main window exists and is open.
	/// </summary>
	public override void Close ()
	{
		base.Close();
		
		if(SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened){
			SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
		}
		
	}
	protected override void OnStart() {
		base.OnStart();
		// Widgets are found by hierarchy path, so renaming nodes in the bundle breaks these
		// lookups. The icon is the clickable node of each reward button.
		BtnTask1 = Find("AnchorCenter/Slider/Btn1/scale/icon");
		BtnTask2 = Find("AnchorCenter/Slider/Btn2/scale/icon");
		BtnTask3 = Find("AnchorCenter/Slider/Btn3/scale/icon");
		BtnClose = Find("AnchorCenter/Bg/Btn_close");
		
		GiftItem1 = Find("AnchorCenter/ItemList/GiftItem1");
		GiftItem2 = Find("AnchorCenter/ItemList/GiftItem2");
		GiftItem3 = Find("AnchorCenter/ItemList/GiftItem3");
		
		Register(BtnTask1).onClick = OnClickTask1;
		Register(BtnTask2).onClick = OnClickTask2;
		Register(BtnTask3).onClick = OnClickTask3;
		Register(BtnClose).onClick = OnClickClose;
		
		LabTime = this.Find<UILabel>("AnchorCenter/Bg/time");
		LabReward1Num = this.Find<UILabel>("AnchorCenter/Slider/Btn1/Sprite/Num");
		LabReward2Num = this.Find<UILabel>("AnchorCenter/Slider/Btn2/Sprite/Num");
		LabReward3Num = this.Find<UILabel>("AnchorCenter/Slider/Btn3/Sprite/Num");
		slider = this.Find<UISlider>("AnchorCenter/Slider/Sprite");
		this.Find<UILabel>("AnchorCenter/Bg/tip").text = ConfigMultilingualDataMgr.Get(14).value;
		this.Find<UILabel>("AnchorCenter/Bg/label").text = ConfigMultilingualDataMgr.Get(22).value;

	}
	
	private void OnClickClose(GameObject go){
		SoundManager.PlayBtnClickSnd();

		Close();
		if(SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened){
			SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
		}
		
	}

	private void OnClickTask3(GameObject go){
		OnClickTask(3);
	}
	private void OnClickTask2(GameObject go){
		OnClickTask(2);
	}
	private void OnClickTask1(GameObject go){
		OnClickTask(1);
	}
	/// <summary>
	/// p is the 1-based tier, while reward flags are 0-based, hence p - 1. A click is ignored if
	/// the reward is already claimed or fewer than p quests are finished.
	/// </summary>
	private void OnClickTask(int p){
		SoundManager.PlayBtnClickSnd();
		if(!Clock.Instance.IsTimeSynchronized()){
			ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10002);
			MessageBox.Open(tipsData.caption,tipsData.content,MessageBox.Mode.Ok);
			return;
		}
		int finishTaskNum = GameData.GetFinishTaskNum ();
		if(GameData.IsTaskRewardHasGot(p - 1) || finishTaskNum < p)
			return;
		
		// Tier 2 adds its configured amount to HaveAddScoringMultiple instead of giving an item.
		// It then shows a reward window holding one unit of base id 20001.
		if(p == 2){
			GameData.taskData.HaveAddScoringMultiple +=  ConfigConstantDataMgr.GetInt(string.Format("finish_task{0}_reward_num",p));
			
			pbRewardItemList rts = new pbRewardItemList();
			pbRewardItem rt = new pbRewardItem();
			rt.base_id = 20001;
			rt.num = 1;
			rts.reward_list.Add(rt);
			SingletonWindow<RewardWindow>.Instance.Open(1,rts,ConfigMultilingualDataMgr.Get(65).value);
			
			PluginRequest.Instance.OnEvent("任务奖励得分加倍BUFF");
		}else{
			// Tiers 1 and 3 add the configured item and count and show them. The gain is reported
			// only when the item's config exists.
			List<ItemData> temp = new List<ItemData>();
			int itemID = ConfigConstantDataMgr.GetInt(string.Format("finish_task{0}_reward_id",p));
			int itemNum = ConfigConstantDataMgr.GetInt(string.Format("finish_task{0}_reward_num",p));
			temp.Add(new ItemData(itemID,itemNum));
			SingletonWindow<RewardWindow>.Instance.Open(temp);
			GameData.AddItem(itemID,itemNum);
			
			ConfigItemData itemData = ConfigItemDataMgr.Get(itemID);
			if(itemData != null){
				PluginRequest.Instance.GetItem(itemID + "", itemData.name, itemNum, "任务奖励");
			} 
		}
		
		// The reward is marked claimed after it is granted; Reflesh then redraws, so the button
		// turns HAVE.
		GameData.SetTaskRewardHasGot(p - 1);

		Reflesh();
	}
}
