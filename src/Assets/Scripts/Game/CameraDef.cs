/// <summary>
/// 摄像机相关
/// </summary>
public static class CameraDef {
    /// <summary>
    /// Lower depth renders earlier, so Skybox (-5) draws behind everything and OverlayUI (1) draws
    /// on top.
    /// </summary>
    public enum CameraDepth
    {
        Skybox          = -5,
        Model           = -4,
        //增加一层小航模层，防止出现遮挡，正常层是-3，不会随大航模一起下潜；
        Model2			= -3,
		UI_Inner 		= -2,
        Model_Mid       = -1,
        UI              = 0,
        OverlayUI      = 1,
    }
    /// <summary>
    /// Camera name strings for the depth layers; Model2 has no matching name here.
    /// </summary>
    public const string Camera_Skybox   = "Camera_Skybox";
    public const string Camera_Model    = "Camera_Model";
    public const string Camera_UI_Inner = "Camera_UI_Inner";
    public const string Camera_Model_Mid= "Camera_Model_Mid";
    public const string Camera_UI       = "Camera_UI";
    public const string Camera_OverlayUI= "Camera_OverlayUI";

}
