/*
 * Shows a board of gourds, one per configured player, lit white when owned and black otherwise,
 * next to a row of tier tips highlighted up to the owned count. Show stores newly obtained player
 * ids before opening. On activation, Reflesh draws the static state or, for those ids, fades their
 * gourds in. Tween callbacks then fade the newly reached tips out and back in, one at a time. The
 * eighth gourd can be claimed by click when exactly seven players are owned.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TengWindow :  SingletonWindow<TengWindow> {
	private UILabel LabTitle;
	private UILabel LabTip;
	private GameObject hulu;
	private GameObject tip;
	private GameObject BtnClose;
	private GameObject hulu8;

	private GameObject ui_hulushan_effect01;

	/// <summary>
	/// Newly obtained player ids from Show; null or empty means no animation.
	/// </summary>
	private List<int> playerIds = new List<int>();
	public TengWindow() :  base(WindowDef.LayerType.Panel3) {
	}

	public override string Bundle {
		get {
			return "TengWindow";
		}
	}
	
	protected override void OnActive(bool active) {
		base.OnActive(active);
		if(active){
			Reflesh();
		}
	}
	
	public void Reflesh(){

		bool isActive = true;
		// Grey marks tips not yet reached, and brown marks reached ones.
		Color grey = new Color(0.53f,0.53f,0.53f);
		Color brown = new Color(0.5f,0.34375f,0.23828125f);

		List<ConfigPlayerData> playerLists = ConfigPlayerDataMgr.PlayerLists;
		int playerCount = GameData.playerCount; 
		// moveTip queues tips waiting to fade out, and _moveTip queues those waiting to fade back
		// in highlighted. The tween callbacks capture both lists, so the lists outlive this call.
		List<Transform> moveTip = new List<Transform>();
		List<Transform> _moveTip = new List<Transform>();
		for (int i = 0; i < playerLists.Count; i++) {
			bool hasGot = GameData.HasPlayer(playerLists[i].id);

			// The effect is cloned once per gourd from the hidden template and found again by its
			// name on later refreshes.
			Transform effect = hulu.transform.GetChild(i).Find("effect");
			if(effect == null){
				effect = Utils.Instantiate(ui_hulushan_effect01,hulu.transform.GetChild(i)).transform;
				effect.localPosition = Vector3.zero;
				effect.localRotation = Quaternion.identity;
				effect.name = "effect";
			}

			effect.gameObject.SetActive(false);

			// hasGot == isActive equals hasGot, so owned gourds show the effect.
			if(playerIds == null || playerIds.Count == 0){
				hulu.transform.GetChild(i).gameObject.GetComponent<UISprite>().color = !hasGot ? Color.black : Color.white;
				effect.gameObject.SetActive(hasGot == isActive);
			}else if(playerIds.Contains(i+10001)){
				// The gourd starts almost transparent and bounces to full alpha over 1 s. Each
				// finished gourd tween takes the next queued tip in order, fades it to 0.01 over
				// 0.5 s, restyles it as reached, and fades it back in.
				hulu.transform.GetChild(i).gameObject.GetComponent<UISprite>().color = new Color (1,1,1,0.01f);
				TweenAlpha tween = TweenAlpha.Begin(hulu.transform.GetChild(i).gameObject,1,1);
				tween.method = UITweener.Method.BounceIn;
				tween.SetOnFinished(delegate {
					if(moveTip.Count > 0){
						Transform temp = moveTip[0];
						moveTip.RemoveAt(0);
						_moveTip.Add(temp);
						TweenAlpha tween2 = TweenAlpha.Begin(temp.gameObject,0.5f,0.01f);
						tween2.SetOnFinished(delegate {
							if(_moveTip.Count > 0){
								Transform temp2 = _moveTip[0];
								_moveTip.RemoveAt(0);
								temp2.localScale = new Vector3(1.1f, 1.1f, 1.1f);
								temp2.Find("num").gameObject.GetComponent<UILabel>().color = brown;
								temp2.Find("tip").gameObject.GetComponent<UILabel>().color = brown;
								temp2.Find("icon").gameObject.GetComponent<UISprite>().color = Color.white;
								TweenAlpha.Begin(temp2.gameObject,0.5f,1);
							}
						});
					}
				});

				effect.gameObject.SetActive(true);
			}else{
				hulu.transform.GetChild(i).gameObject.GetComponent<UISprite>().color = !hasGot ? Color.black : Color.white;
				effect.gameObject.SetActive(false);
			}
			

			Transform tipTransform = tip.transform.GetChild(i);
			// With new ids, the last n owned tiers start unreached so they can animate. Example:
			// playerCount 5 with 2 new ids highlights tips 0–2 now and queues tips 3 and 4.
			bool hasGot2 = playerIds != null && playerIds.Count > 0 ? i < playerCount - playerIds.Count : i < playerCount;
			tipTransform.localScale = !hasGot2 ? Vector3.one : new Vector3(1.1f, 1.1f, 1.1f);
			tipTransform.Find("num").gameObject.GetComponent<UILabel>().color = !hasGot2 ? grey : brown;
			tipTransform.Find("tip").gameObject.GetComponent<UILabel>().color = !hasGot2 ? grey : brown;
			tipTransform.Find("icon").gameObject.GetComponent<UISprite>().color = !hasGot2 ? Color.black : Color.white;
			// Alpha is reset and any TweenAlpha disabled, so an earlier animation cannot leave a
			// tip faded.
			tipTransform.GetComponent<UIPanel>().alpha = 1;
			if(tipTransform.GetComponent<TweenAlpha>()){
				tipTransform.GetComponent<TweenAlpha>().enabled = false;
			}

			if(playerIds != null && playerIds.Count > 0){
				if(i >= playerCount - playerIds.Count  && i < playerCount ){
					moveTip.Add(tipTransform);
				}
			}
		}

		// Gourd 8 spins and shows its first child only while player 10008 has level 0 or less.
		hulu8.GetComponent<TweenRotation>().enabled = GameData.GetPlayerLevel(10008) <= 0;
		hulu8.transform.GetChild(0).gameObject.SetActive(GameData.GetPlayerLevel(10008) <= 0);
	}
	
	public override void Close ()
	{
		base.Close();
	}
	protected override void OnStart() {
		base.OnStart();
		LabTitle = this.Find<UILabel>("AnchorCenter/Bg/title");
		LabTip = this.Find<UILabel>("AnchorCenter/Bg/tip");
		hulu = Find("AnchorCenter/hulu");
		tip = Find("AnchorCenter/tip/grid");
		hulu8 = Find("AnchorCenter/hulu/8");
		ui_hulushan_effect01 = Find("AnchorCenter/ui_hulushan_effect01");
		ui_hulushan_effect01.SetActive(false);
		BtnClose = Find("AnchorCenter/Bg/Btn_close");
		Register(BtnClose).onClick = OnClickClose;
		Register(hulu8).onClick = OnClickHulu8;

		LabTitle.text = ConfigMultilingualDataMgr.Get(9).value;
		LabTip.text = ConfigMultilingualDataMgr.Get(42).value;

		// Labels are filled once. Tip i comes from Teng entry i + 1: types 1 and 2 insert the
		// effect value, type 3 inserts the name of the player whose id is the effect, and type 4
		// uses the tip as is. Any other type leaves the label empty.
		List<ConfigPlayerData> playerLists = ConfigPlayerDataMgr.PlayerLists;
		for (int i = 0; i < playerLists.Count; i++) {
			hulu.transform.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = playerLists[i].hulu;

			Transform tipTransform = tip.transform.GetChild(i);
			tipTransform.Find("num").gameObject.GetComponent<UILabel>().text = string.Format(ConfigMultilingualDataMgr.Get(77).value,(i +1 ));

			ConfigTengData data = ConfigTengDataMgr.Get(i+1);
			string info = string.Empty;
			switch(data.type){
			case 1:
			case 2:
				info = string.Format(data.tip,data.effect);
				break;
			case 3:
				info = string.Format(data.tip,ConfigPlayerDataMgr.Get(data.effect).name);
				break;
			case 4:
				info = data.tip;
				break;
			}

			tipTransform.Find("tip").gameObject.GetComponent<UILabel>().text = info;
		}
		
	}

	/// <summary>
	/// playerIds stays set after opening; calling with no argument stores null, which Reflesh
	/// treats as no animation.
	/// </summary>
	public void Show(List<int> _playerIds = null){
		playerIds = _playerIds;
		Open();
	}

	private void OnClickHulu8(GameObject go){
		SoundManager.PlayBtnClickSnd();


		// If already claimed, tip 10018 is shown. With exactly seven players owned, the gourd is
		// claimed by setting its level to 1. Otherwise tip 10007 is shown.
		if(GameData.GetPlayerLevel(10008) > 0){
			ConfigTipsData tDate = ConfigTipsDataMgr.Get(10018);
			MessageBox.Open(tDate.caption,tDate.content,MessageBox.Mode.Ok,delegate(Array objs) {
			});
		}else if(GameData.playerCount == 7){
			GameData.SetPlayerLevel(10008,1);
		}else{
			ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10007);
			MessageBox.Open(tipsData.caption,tipsData.content,MessageBox.Mode.Ok,delegate(Array objs) {
			});
		}
		

	}
	
	private void OnClickClose(GameObject go){
		SoundManager.PlayBtnClickSnd();
		Close();
	}
}
