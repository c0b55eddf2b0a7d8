/*
 * Shows a single floating text tip. The static Open stores the text on the shared instance and
 * opens it. Each activation then plays the label's first alpha tween, then its second, and closes
 * the window.
 */
using UnityEngine;

public class TipsWindow : SingletonWindow<TipsWindow> {
	public TipsWindow() : base(WindowDef.LayerType.Tips) {}
	
	public override string Bundle {
		get { return "TipsWindow"; }
	}
	
	private UILabel lb_tip;
	private float positionY;
	private float positionX;
	private string m_lb_tip = string.Empty;
	protected override void OnStart() {
		base.OnStart();
		lb_tip = this.Find<UILabel>("AnchorCenter/lb_tip");
	}
	
	protected override void OnActive(bool active) {
		base.OnActive(active);
		if (active) {
			Refresh();
		}
	}
	
	void Refresh () {
		lb_tip.text = m_lb_tip;
		lb_tip.gameObject.SetActive(true);
		TweenAlpha[] tweenAlphas = lb_tip.gameObject.GetComponents<TweenAlpha>();
		// The label needs at least two TweenAlpha components; finish callbacks chain them in array
		// order.
		tweenAlphas[0].ResetToBeginning();
		tweenAlphas[0].PlayForward();
		tweenAlphas[0].SetOnFinished(delegate() {
			tweenAlphas[1].ResetToBeginning();
			tweenAlphas[1].PlayForward();
			tweenAlphas[1].SetOnFinished(delegate() {
				Close();
			});
		});	
	}
	
	public static void Open(string tips, float pX= 0, float pY = 0) {
		//只显示一个实例
		SingletonWindow<TipsWindow>.Instance.positionY = pY;
		SingletonWindow<TipsWindow>.Instance.positionX = pX;
		SingletonWindow<TipsWindow>.Instance.m_lb_tip = tips;
		SingletonWindow<TipsWindow>.Instance.Open();
	}
}
