using UnityEngine;

/// <summary>
/// 常驻摄像机管理（模型摄像机、中层模型摄像机）
/// </summary>
public class CameraMgr : SingletonMonoBehaviour<CameraMgr>
{
    private Camera m_modelCamera;
    private Camera m_modelMidCamera;

    public Camera ModelCamera
    {
        get { return m_modelCamera; }
    }

    protected override void Awake()
    {
        base.Awake();
        if (Instance != this)
        {
            return;
        }
        m_modelCamera = CreateCamera(CameraDef.Camera_Model, CameraDef.CameraDepth.Model);
        m_modelMidCamera = CreateCamera(CameraDef.Camera_Model_Mid, CameraDef.CameraDepth.Model_Mid);
        SetDefaultModel_MidCamera();
    }

    public void SetModelCamera(Vector3 localPos, Vector3 eulerAngles, int fov, float near, float far)
    {
        m_modelCamera.transform.localPosition = localPos;
        m_modelCamera.transform.localRotation = Quaternion.Euler(eulerAngles);
        m_modelCamera.fieldOfView = fov;
        m_modelCamera.nearClipPlane = near;
        m_modelCamera.farClipPlane = far;
    }

    /// <summary>
    /// 中层模型摄像机恢复默认
    /// </summary>
    public void SetDefaultModel_MidCamera()
    {
        m_modelMidCamera.transform.localPosition = Vector3.zero;
        m_modelMidCamera.transform.localRotation = Quaternion.identity;
        m_modelMidCamera.fieldOfView = 60f;
        m_modelMidCamera.nearClipPlane = 0.3f;
        m_modelMidCamera.farClipPlane = 1000f;
    }

    private Camera CreateCamera(string cameraName, CameraDef.CameraDepth depth)
    {
        GameObject go = new GameObject(cameraName);
        go.transform.parent = transform;
        Camera camera = go.AddComponent<Camera>();
        camera.depth = (float)depth;
        camera.cullingMask = LayerDef.BitMask("Model");
        return camera;
    }
}
