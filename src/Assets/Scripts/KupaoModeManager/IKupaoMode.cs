/// <summary>
/// A run mode's base state machine; Start sets the state to AppearTitles and zeroes the elapsed
/// time, and each Update call (skipped while paused) advances the state once and calls one
/// protected hook. AppearTitles and Appear both move to GameLoop before their hook runs. Disappear
/// moves to Max. GameLoop ticks OnGameLoop and switches to Dead when the shared Player instance
/// reports death. Dead keeps ticking until the player is alive again. Pause saves Unity's time
/// scale and sets it to zero, and Play restores the saved value.
/// </summary>
public abstract class IKupaoMode {
    public enum State : int {
        AppearTitles = 0,
        Appear = 1,
        Disappear = 2,
        GameLoop = 3,
        Dead = 4,
        Max = 5,
    }
    public enum TransmitTypes : int {
        None = 0,
        Boss = 1,
        Rainbow = 2,
    }
    public enum Types : int {
        Infinite = 0,
        Task = 1,
    }
    /// <summary>
    /// Set by Pause and cleared by Play; while true, Update returns without touching state or
    /// elapsed time.
    /// </summary>
    protected bool m_isPaused;
    private float m_elapsedTime;
    private IKupaoMode.TransmitTypes m_transmit;
    public abstract IKupaoMode.Types type {
        get;
    }
    /// <summary>
    /// Max matches no branch in Update, so nothing runs until Start or the state setter picks a
    /// real state.
    /// </summary>
    protected IKupaoMode.State m_state = IKupaoMode.State.Max;
    private float m_lastTimeScale = 1f;
    protected IKupaoMode() {
    }
    public IKupaoMode.State state {
        get {
            return m_state;
        }
        set {
            m_state = value;
        }
    }
    public float elapsedTime {
        get {
            return m_elapsedTime;
        }
    }
    public IKupaoMode.TransmitTypes transmit {
        get {
            return m_transmit;
        }
        set {
            m_transmit = value;
        }
    }
    public virtual void Update() {
        if (m_isPaused) {
            return;
        }
        if (m_state == IKupaoMode.State.AppearTitles) {
            // The state is written before the hook, so a hook that sets its own state keeps it
            // instead of being overwritten by GameLoop.
            m_state = IKupaoMode.State.GameLoop;
            OnAppearTitles();
        } else if (m_state == IKupaoMode.State.Appear) {
            m_state = IKupaoMode.State.GameLoop;
            OnAppear();
        } else if (m_state == IKupaoMode.State.Disappear) {
            m_state = IKupaoMode.State.Max;
            OnDisapper();
        } else if (m_state == IKupaoMode.State.GameLoop) {
            OnGameLoop();
            if (Player.Instance != null && Player.Instance.isDead) {
                m_state = IKupaoMode.State.Dead;
                OnDead();
            }
        } else if (m_state == IKupaoMode.State.Dead) {
            // While dead the loop hook still runs, so elapsed time and subclass loop logic
            // continue; OnDead fires only on the GameLoop-to-Dead switch.
            OnGameLoop();
            if (Player.Instance != null && !Player.Instance.isDead) {
                m_state = IKupaoMode.State.GameLoop;
            }
        }
    }
    public virtual void Enable(bool val) {
    }
    public virtual void Prepare() {
    }
    public virtual void Start() {
        m_state = IKupaoMode.State.AppearTitles;
        m_elapsedTime = 0f;
    }
    public virtual void Play() {
        // Restores the scale saved by the latest Pause; before any Pause this is 1.
        UnityEngine.Time.timeScale = m_lastTimeScale;
        m_isPaused = false;
    }
    public virtual void Pause(bool pausePlayer = true, bool pauseCamera = true) {
        // Without this guard a second Pause would save the already zeroed scale, and Play would
        // then restore 0.
        if (m_isPaused) {
            return;
        }
        m_lastTimeScale = UnityEngine.Time.timeScale;
        UnityEngine.Time.timeScale = 0f;
        m_isPaused = true;
        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    protected virtual void OnAppearTitles() {
    }
    protected virtual void OnAppear() {
    }
    protected virtual void OnDisapper() {
    }
    protected virtual void OnGameLoop() {
        // deltaTime is scaled by timeScale, so nothing accrues while the scale is 0.
        m_elapsedTime += UnityEngine.Time.deltaTime;
    }
    protected virtual void OnDead() {
    }
    public virtual void Free() {
    }
}
