/*
 * Drives a loading screen built from NGUI widgets. Start caches the widgets under AnchorBottom,
 * wires and hides the login button, and resets the tip and progress. Open and Close toggle the
 * GameObject. SetProgress turns a 0–100 percent into the slider's 0–1 value and a percent label.
 * ShowLogin marks the player as logged in and closes the screen.
 */
using UnityEngine;

public class LoadingWindow : MonoBehaviour
{
    private UILabel progress_;
    private UISlider progressbar_;
    private UILabel tip_;
    private UITexture advice_;

    GameObject login_btn_;

    public static LoadingWindow Instance;

    [HideInInspector]
    public bool Logined = false;
    int extra_progress_;

    void Start()
    {
        // Instance is only assigned here, so it stays null until this component's first Start has
        // run.
        Instance = this;
        Utils.SetNGUIPanelDepth(gameObject, 8);
        progress_ = transform.Find("AnchorBottom/Progress").GetComponent<UILabel>();
        tip_ = transform.Find("AnchorBottom/Tip").GetComponent<UILabel>();
        progressbar_ = transform.Find("AnchorBottom/ProgressBar").GetComponent<UISlider>();
        login_btn_ = transform.Find("AnchorBottom/BTN-Login").gameObject;
        UIEventListener.Get(login_btn_).onClick = OnLogin;
        login_btn_.SetActive(false);

        SetTip(string.Empty);

        if (!Logined)
            extra_progress_ = 10;
        SetProgress(0);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        SetTip(string.Empty);
        SetProgress(0);
    }

    public void Close()
    {
        extra_progress_ = 0;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The show argument is not read: every call sets Logined and closes the window.
    /// </summary>
    public void ShowLogin(bool show)
    {
        Logined = true;
        Close();
    }

    public void SetTip(string tip)
    {
        tip_.text = tip;
    }

    /// <summary>
    /// progress is a percent. For example, 50 sets the slider to 0.5 and the label to "52%",
    /// because the label adds 2 and caps at 100, so 99 shows "100%".
    /// </summary>
    public void SetProgress(int progress)
    {
        if (progressbar_ != null)
            progressbar_.value = progress * 0.01f;

        if (progress_ != null)
            progress_.text = Mathf.Min(2 + progress, 100) + "%";
    }

    private void OnLogin(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        ShowLogin(false);
        Close();
    }
}
