using System.Collections;
using UnityEngine;

/// <summary>
/// This script perform a simple splash screen. Set what you want to show and how long
/// and the script will take care of fading in and out followed by loading a new scene if you wish.
/// </summary>

public class SplashScreen : MonoBehaviour
{
    public bool showSplash;                 // toggle to actually show something
    public float fadeSpeed;                 // how fast will the fade out and fade in transitions perform
    public float waitTime;                  // how long will the splash stay (seconds) after reaching full opacity
    public bool waitForInput = false;       // does the splash wait for input from user? (like a "press fire button to continue" thing)
    public string sceneWaitLoad;            // after a splash finish, load another scene automatically (waits for fade outs)?
    public UITexture splashSprite;          // what sprite will be displayed? Supply in inspector.
    int index;        // the index to the splashs textures

    float _timeFadingInFinished;
    float _alpha;                           // current opacity of the object
    FadeStatus _status;                     // use this to switch to each one of the three steps of the splash screen

    /// <summary>
    /// Loads "&lt;name&gt;.png" from the streaming assets folder. The callback runs only when the
    /// request has no error, so a missing file leaves the splash in None and it never appears.
    /// </summary>
    IEnumerator LoadSprite(string spriteName, System.Action<Texture2D> cb)
    {
        string assetPath = string.Format("{0}/{1}.png", Utils.StreamingAssetsPath, spriteName);
        WWW www = new WWW(assetPath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.texture;
            if (cb != null)
            {
                cb(tex);
            }
        }
        www.Dispose();
    }
    void Awake()
    {
        if (showSplash)
        { 
            _status = FadeStatus.None;
            // The fade starts only once the texture arrives. Until then the status stays None, and
            // Update neither advances nor touches the colour.
            StartCoroutine(LoadSprite("logo1", sprite =>
            {
                splashSprite.mainTexture = sprite;
                splashSprite.MakePixelPerfect();
                _alpha = 0;
                _status = FadeStatus.FadeIn;
            })); 
        }
    }

    // fade in -> fade waiting -> fade out -> load specified scene
    void Update()
    {
        if (!showSplash) return;                
        // in this state it simply skips the update for now, the state will be changed from an external class
        // he, for instance, could wait for an asset being loaded, then change from NONE to FADE_IN to
        // show a preview or whatever you may need it for -= let the fade begin!

        switch (_status)
        {
            case FadeStatus.FadeIn:
                _alpha += fadeSpeed * TimeMgr.deltaTime;

                // Alpha overshoots 1 for one frame and is clamped. At fadeSpeed 0.5 the fade-in
                // takes about 2 seconds.
                if (_alpha > 1)
                {
                    _status = FadeStatus.FadeWaiting;
                    _timeFadingInFinished = TimeMgr.time;
                    _alpha = 1;
                }
                break;
            case FadeStatus.FadeWaiting:
                // With waitForInput set, waitTime is ignored and any held key ends the wait.
                if ((!waitForInput && TimeMgr.time >= _timeFadingInFinished + waitTime) || (waitForInput && Input.anyKey))
                {
                    _status = FadeStatus.FadeOut;
                }
                break;
            case FadeStatus.FadeOut:
                _alpha -= fadeSpeed * TimeMgr.deltaTime;

                if (_alpha < 0)
                {
                    // Only loading a scene ends the sequence. With an empty name the status stays
                    // FadeOut and alpha keeps falling each frame.
                    if (sceneWaitLoad != string.Empty)
                    {
                        Application.LoadLevel(sceneWaitLoad);
                        _status = FadeStatus.None;
                    }
                }
                break;
        }

        // Once the status is None the colour is no longer written, so the sprite keeps its last
        // alpha.
        if (_status != FadeStatus.None)
        {
            Color c = splashSprite.color;
            c.a = _alpha;
            splashSprite.color = c;
        }
    }
}
