/*
 * Full-layer login screen whose only control is the login button; clicking it switches the game
 * state machine to GameState_Main and writes a debug log line.
 */
using UnityEngine;

public class LoginWindow : SingletonWindow<LoginWindow>
{
    public LoginWindow()
        : base(WindowDef.LayerType.Full)
    {
    }
    public override string Bundle
    {
        get { return "LoginWindow"; }
    }

    protected override void OnStart()
    {
        base.OnStart();
        Register("AnchorBottom/BTN-Login").onClick = OnClickLogin;
    }

    private void OnClickLogin(GameObject go)
    {
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
        Logger.Debug("OnClickLogin()--------------");
    }
}
