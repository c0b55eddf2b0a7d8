/*
 * Shows one shared modal message box whose text, button labels, button layout and callbacks are
 * stored by a static Open overload and applied when the window becomes active. Open writes
 * everything into the singleton instance and then opens it; OnActive calls Refresh, which shows
 * the buttons the mode needs and copies the stored strings into the labels. A click closes the
 * window, fires the one-shot closeActive with the click kind, and then runs that button's handler.
 * The instance is reused, so any field an overload leaves unset keeps its value from the previous
 * call.
 */
using System;
using UnityEngine;
using static Utils;

public class MessageBox : SingletonWindow<MessageBox> {
	/// <summary>
	/// Layout applied by Refresh: Ok shows btn_sure2 and btn_close, OkCancel shows btn_sure and
	/// btn_cancel, OkCancelMiddle shows only btn_sure2, and OkMultilingual shows btn_sure,
	/// btn_cancel and btn_close.
	/// </summary>
	public enum Mode
	{
		Ok,
		OkCancel,
		OkCancelMiddle,
        OkMultilingual
    }

    /// <summary>
    /// Ok comes from btn_sure, Middle from btn_sure2, and Cancel from both btn_cancel and
    /// btn_close.
    /// </summary>
    public enum Click
    {
        Ok,
        Cancel,
		Middle
    }

    string m_text = string.Empty;
	string m_title = string.Empty;
	/// <summary>
	/// m_sure labels btn_sure, m_cancel labels btn_cancel, and m_ok labels both btn_sure2 and
	/// btn_sure3. Refresh skips null or empty values, so the label keeps its earlier text.
	/// </summary>
	string m_sure = string.Empty;
	string m_cancel = string.Empty;
    string m_ok = string.Empty;
	/// <summary>
	/// Every Open overload stores the same delegate here and in m_handle_middle, and both receive
	/// m_handle_ok_args.
	/// </summary>
	Action<Array> m_handle_ok;
	Action<Array> m_handle_middle;
	Array m_handle_ok_args;
	VoidHandle m_handle_cancel;
	VoidHandle m_handle_close;

	/// <summary>
	/// A nonzero value makes Refresh hide every clickable button and show only btn_sure3, which has
	/// no click handler registered.
	/// </summary>
	int type;

    Mode m_mode = Mode.OkCancel;
	
	
	public MessageBox() : base(WindowDef.LayerType.Panel4) { }
    public override string Bundle { get { return "MessageBox"; } }

	 public System.Action<Array> handleOk {
		set {
			m_handle_ok = value;
		}
	}
	
	public System.Action<Array> handleMiddle {
		set { m_handle_middle = value; }
	}
	
	public VoidHandle handleCancel {
		set { m_handle_cancel = value; }
	}
	
	public VoidHandle handleClose {
		set { m_handle_close = value; }
	}

	public Mode mode {
		get { return m_mode; }
		set { m_mode = value; }
	}

    GameObject m_go_cancel;
    GameObject m_go_ok;
	GameObject m_go_ok_middle;
    GameObject m_close;
	UILabel m_lab_title;
	UILabel m_lab_text;
	UILabel m_lb_sure;
	UILabel m_lb_cancel;
	UILabel m_lb_ok;
	UILabel m_lab_price;
	GameObject m_disable_middle; //不可用按钮

	protected override void OnStart()
	{
		base.OnStart();
		Register("btn_sure").onClick = OnClickOk;
        Register("btn_cancel").onClick = OnClickCancel;
		Register("btn_sure2").onClick = OnClickMiddle;
		Register("btn_close").onClick = OnClickClose;
		
		m_go_cancel = Find("btn_cancel");
		m_go_ok = Find("btn_sure");
		m_go_ok_middle = Find("btn_sure2");
		m_close = Find("btn_close");

		m_disable_middle = Find("btn_sure3");
		
		m_lab_title = Find<UILabel>("lab_title");
		m_lab_text = Find<UILabel>("lab_text");
		m_lb_sure = Find<UILabel>("btn_sure/Label");
		m_lb_cancel = Find<UILabel>("btn_cancel/Label");
		m_lb_ok = Find<UILabel>("btn_sure2/Label");
		m_lab_price = Find<UILabel>("btn_sure3/Label");
		
		m_go_cancel.SetActive(false);
		m_go_ok.SetActive(false);
		m_go_ok_middle.SetActive(false);
		m_close.SetActive(false);
	}
	
	protected override void OnActive(bool active) 
    {
        base.OnActive(active);

        if (active) 
        {
            Refresh();
		}
	}
	
	/// <summary>
	/// Fires only once: Close(Click) calls it and then clears it, so it must be set again for each
	/// opening that should report its result.
	/// </summary>
	public Action<Click> closeActive;
	public void Close(Click click) {
		// The window closes before closeActive and the button handler run, so either of them may
		// open the box again with new contents.
		base.Close();
		if (closeActive != null) {
			closeActive(click);
			closeActive = null;
		}
	}
	
	void OnClickClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close(Click.Cancel);
		// btn_close reports Cancel but runs m_handle_close, which the third Open overload sets
		// separately from the cancel handler.
		if (m_handle_close != null) { m_handle_close(); }
	}

	void OnClickOk(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close (Click.Ok);
		if (m_handle_ok != null) { m_handle_ok(m_handle_ok_args); }
	}

	void OnClickMiddle(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close (Click.Middle);
		if (m_handle_middle != null) { m_handle_middle(m_handle_ok_args); }
	}

	void OnClickCancel(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		Close(Click.Cancel);
		if (m_handle_cancel != null) { m_handle_cancel(); }
	}

	/// <summary>
	/// The mode layout is applied first and the type override last, because the override must hide
	/// buttons the mode may have just shown.
	/// </summary>
	void Refresh()
	{
		if (m_mode == Mode.OkCancel)
		{
			m_go_cancel.SetActive(true);
			m_go_ok.SetActive(true);
			m_go_ok_middle.SetActive(false);
			m_close.SetActive(false);
		}
		else if (m_mode == Mode.Ok)
		{
			m_go_cancel.SetActive(false);
			m_go_ok.SetActive(false);
			m_go_ok_middle.SetActive(true);
			m_close.SetActive(true);
		}
		else if (m_mode == Mode.OkCancelMiddle)
		{
			m_go_cancel.SetActive(false);
			m_go_ok.SetActive(false);
			m_go_ok_middle.SetActive(true);
			m_close.SetActive(false);
		}
		else if (m_mode == Mode.OkMultilingual)
		{
			m_go_cancel.SetActive(true);
			m_go_ok.SetActive(true);
			m_go_ok_middle.SetActive(false);
			m_close.SetActive(true);
		}
		m_lab_title.text = m_title;

		if(m_cancel != null && m_cancel != string.Empty)
			m_lb_cancel.text = m_cancel;
		if(m_ok != null && m_ok != string.Empty){
			// btn_sure3 shares the middle button's label, and that label is what a nonzero-type
			// box displays.
			m_lab_price.text = m_ok;
			m_lb_ok.text = m_ok;
		}
		if(m_sure != null && m_sure != string.Empty)
			m_lb_sure.text = m_sure;
		
		(m_lab_text as TextPicture_UILabel).srcText = m_text;
		
		//按钮无用户点击
		if(type != 0 )
		{
			m_close.SetActive(false);
			m_disable_middle.SetActive(true);
			m_go_cancel.SetActive(false);
			m_go_ok.SetActive(false);
			m_go_ok_middle.SetActive(false);
		}
		else
		{
			// Hidden again for type 0 because the reused instance may still show it from an
			// earlier nonzero-type call.
			m_disable_middle.SetActive(false);
		}

	}


	//  两个按钮，  带type   

	public static void Open(string title, string message, 
	                        string lb_sure = null, 
	                        string lb_cancel = null, 
	                        Mode mode = Mode.OkCancel,  
	                        System.Action<Array> handleOk = null, 
	                        Array okArgs = null, 
	                        VoidHandle handleCancel = null,
	                        int type = 0)
	{
		// Full variant that also takes type. m_ok starts as lb_sure. Ok and the two middle-button
		// modes fall back to config entry 20 for m_ok, and OkCancel falls back to entries 20 and
		// 21 for m_sure and m_cancel. OkMultilingual gets no fallback for m_sure or m_cancel.
		SingletonWindow<MessageBox>.Instance.type = type;

		// '^' marks a line break in messages; a null message throws here.
		message = message.Replace('^', '\n');
		
		SingletonWindow<MessageBox>.Instance.m_title = title;
		SingletonWindow<MessageBox>.Instance.m_text = message;
		SingletonWindow<MessageBox>.Instance.m_sure = lb_sure;
		SingletonWindow<MessageBox>.Instance.m_cancel = lb_cancel;
		SingletonWindow<MessageBox>.Instance.mode = mode;
        SingletonWindow<MessageBox>.Instance.m_ok = lb_sure;
		
		if(mode == Mode.Ok)
		{
			//一个按钮
			
			if(lb_sure != null){
				// Only null triggers the fallback in this branch. An empty lb_sure leaves m_ok
				// empty, so the label keeps its earlier text.
				SingletonWindow<MessageBox>.Instance.m_ok = lb_sure;
			}
			else{
				ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
				SingletonWindow<MessageBox>.Instance.m_ok = confgmulti.value;
			}
			
		}
		else if (mode == Mode.OkCancel)
		{
			//两个按钮
			if(lb_sure == null || lb_sure == string.Empty)
			{
				ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
				SingletonWindow<MessageBox>.Instance.m_sure = confgmulti.value;
			}
			if(lb_cancel == null || lb_cancel == string.Empty)
			{
				ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(21);
				SingletonWindow<MessageBox>.Instance.m_cancel = confgmulti.value;
			}
		}
		else
		{
			if(lb_sure == null || lb_sure == string.Empty)
			{
				ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
				SingletonWindow<MessageBox>.Instance.m_ok = confgmulti.value;
				
			}
		}
		// handleOk serves both confirm buttons and handleCancel serves both cancel and close, so
		// they run for whichever buttons the mode shows.
		SingletonWindow<MessageBox>.Instance.handleOk = handleOk;
		SingletonWindow<MessageBox>.Instance.handleMiddle = handleOk;
		SingletonWindow<MessageBox>.Instance.m_handle_ok_args = okArgs;
		
		SingletonWindow<MessageBox>.Instance.handleCancel = handleCancel;
		SingletonWindow<MessageBox>.Instance.handleClose = handleCancel; 
		SingletonWindow<MessageBox>.Instance.Open();
	}
	
	public static void Open(string title, string message, Mode mode = Mode.OkCancel, Action<Array> handleOk = null, Array okArgs = null, VoidHandle handleCancel = null)
	{
		// Short variant: it resets type to 0 and takes every label from config entries 20 and 21.
		// Labels the mode does not set keep their earlier values, but Refresh hides those buttons
		// in that mode.
		SingletonWindow<MessageBox>.Instance.type = 0;

		message = message.Replace('^', '\n');
		
		SingletonWindow<MessageBox>.Instance.m_title = title;
		SingletonWindow<MessageBox>.Instance.m_text = message;
		SingletonWindow<MessageBox>.Instance.mode = mode;
		SingletonWindow<MessageBox>.Instance.handleOk = handleOk;
		SingletonWindow<MessageBox>.Instance.handleMiddle = handleOk;
		
		if(mode == Mode.Ok)
		{
			ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
			SingletonWindow<MessageBox>.Instance.m_ok = confgmulti.value;
		}
		else if (mode == Mode.OkCancel || mode == Mode.OkMultilingual)
		{
			ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
			SingletonWindow<MessageBox>.Instance.m_sure = confgmulti.value;
			confgmulti = ConfigMultilingualDataMgr.Get(21);
			SingletonWindow<MessageBox>.Instance.m_cancel = confgmulti.value;
		}
		else
		{
			ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
			SingletonWindow<MessageBox>.Instance.m_ok = confgmulti.value;
		}
		
		SingletonWindow<MessageBox>.Instance.m_handle_ok_args = okArgs;
		SingletonWindow<MessageBox>.Instance.handleCancel = handleCancel;
		SingletonWindow<MessageBox>.Instance.handleClose = handleCancel;
		SingletonWindow<MessageBox>.Instance.Open();
	}
	
	//一版 （多参数 ）
	public static void Open(string title
	                        , string message
	                        , string lb_sure = null
	                        , string lb_cancel = null
	                        , string lb_close = null
	                        , Mode mode = Mode.OkCancelMiddle
	                        , Action<Array> handleOk = null
	                        , Array okArgs = null
	                        , VoidHandle handleCancel = null
	                        , VoidHandle handleClose = null)
	{
		// Variant with its own close label and handler, defaulting to OkCancelMiddle. In modes
		// other than Ok and OkCancel, m_ok (the btn_sure2 text) is set from lb_close, or from
		// entry 20 when lb_close is null or empty.
		SingletonWindow<MessageBox>.Instance.type = 0;

		message = message.Replace('^', '\n');

		SingletonWindow<MessageBox>.Instance.m_title = title;
		SingletonWindow<MessageBox>.Instance.m_text = message;
		SingletonWindow<MessageBox>.Instance.m_sure = lb_sure;
		SingletonWindow<MessageBox>.Instance.m_cancel = lb_cancel;
		SingletonWindow<MessageBox>.Instance.mode = mode;

        if (mode == Mode.Ok)
        {
            //一个按钮

			if(lb_sure != null){
					SingletonWindow<MessageBox>.Instance.m_ok = lb_sure;
            }else{
				ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
				SingletonWindow<MessageBox>.Instance.m_ok = confgmulti.value;
            }
           
        }
        else if (mode == Mode.OkCancel)
        {
            //两个按钮
            if(lb_sure == null || lb_sure == string.Empty)
            {
				ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
				SingletonWindow<MessageBox>.Instance.m_sure = confgmulti.value;
            }
            if(lb_cancel == null || lb_cancel == string.Empty)
            {
					ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(21);
					SingletonWindow<MessageBox>.Instance.m_cancel = confgmulti.value;
            }
        }
        else
        {
            if(lb_close == null || lb_close == string.Empty)
            {
				ConfigMultilingualData confgmulti = ConfigMultilingualDataMgr.Get(20);
				lb_close = confgmulti.value;
            }
            SingletonWindow<MessageBox>.Instance.m_ok = lb_close;
        }
		SingletonWindow<MessageBox>.Instance.handleOk = handleOk;
		SingletonWindow<MessageBox>.Instance.handleMiddle = handleOk;
		SingletonWindow<MessageBox>.Instance.m_handle_ok_args = okArgs;

		SingletonWindow<MessageBox>.Instance.handleCancel = handleCancel;
		// Only this overload gives btn_close a handler separate from handleCancel.
		SingletonWindow<MessageBox>.Instance.handleClose = handleClose;
		SingletonWindow<MessageBox>.Instance.Open();
	
	}

}
