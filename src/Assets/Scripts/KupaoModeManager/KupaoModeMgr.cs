/// <summary>
/// Holds the active run mode, forwards Update to it and frees it on Dispose. Init rejects a null
/// mode with a log, resets time scale to 1, turns off multitouch, stores the mode and enables it.
/// </summary>
public class KupaoModeMgr : System.IDisposable {
    public System.Action onAppearTitlesStart;
    private IKupaoMode _kupaoMode;
    public KupaoModeMgr() {
    }
    public IKupaoMode KupaoMode {
        get {
            return _kupaoMode;
        }
    }
    public bool infiniteMode {
        get {
            return _kupaoMode != null && _kupaoMode.type == IKupaoMode.Types.Infinite;
        }
    }
    public bool taskMode {
        get {
            return _kupaoMode != null && _kupaoMode.type == IKupaoMode.Types.Task;
        }
    }
    /// <summary>
    /// The as-cast gives null when no mode is set or the mode is not a T.
    /// </summary>
    public T To<T>() where T : IKupaoMode {
        return _kupaoMode as T;
    }
    public void Init(IKupaoMode mode) {
        if (mode == null) {
            Logger.Error("mode can not be null.");
            return;
        }
        UnityEngine.Time.timeScale = 1f;
        UnityEngine.Input.multiTouchEnabled = false;
        _kupaoMode = mode;
        _kupaoMode.Enable(true);
    }
    public void Dispose() {
        if (_kupaoMode != null) {
            _kupaoMode.Free();
        }
    }
    public void Update() {
        if (_kupaoMode != null) {
            _kupaoMode.Update();
        }
    }
}
