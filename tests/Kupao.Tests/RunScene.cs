using UnityEngine;

namespace Kupao.Tests
{
    // What the run scenes ("kupao", "task") hold, made on the engine stand-in.
    static class RunScene
    {
        // The scene's objects, as they stand once the scene is loaded: fields wired before Awake.
        public static void Build()
        {
            GameObject layers = Inactive("LayerDefine");
            LayerDefine layerDefine = layers.AddComponent<LayerDefine>();
            layerDefine.Roles = Child(layers.transform, "Roles");
            layerDefine.Items = Child(layers.transform, "Items");
            layerDefine.Environments = Child(layers.transform, "Environments");
            layerDefine.Effects = Child(layers.transform, "Effects");
            layerDefine.Effects2 = Child(layers.transform, "Effects2");
            layerDefine.Effects3 = Child(layers.transform, "Effects3");
            layers.SetActive(true);

            GameObject camera = Inactive("CameraController");
            Child(camera.transform, "Camera").gameObject.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            camera.SetActive(true);

            new GameObject("TerrainCurved").AddComponent<TerrainCurved>();
            Controller<TerrainController>("TerrainController", "Terrain");
            Controller<RainbowController>("RainbowController", "Rainbow");
            Controller<BossController>("BossController", "Boss");

            GameObject sky = Inactive("Skyboxes");
            Skyboxes skyboxes = sky.AddComponent<Skyboxes>();
            skyboxes.cachedTr = sky.transform;
            skyboxes.farSceneCachedTr = Child(sky.transform, "FarScene");
            skyboxes.farScenes = new Transform[0];
            skyboxes.skyboxes = new[] { Child(sky.transform, "Skybox_Terrain"), Child(sky.transform, "Skybox_Rainbow") };
            sky.SetActive(true);
        }

        // A SceneController with its PieceController, named as ConfigTerrainData names it.
        static void Controller<T>(string name, string piece) where T : SceneController
        {
            GameObject go = Inactive(name);
            T controller = go.AddComponent<T>();
            controller.controllers = new[] { Child(go.transform, piece).gameObject.AddComponent<PieceController>() };
            go.SetActive(true);
        }

        static GameObject Inactive(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static Transform Child(Transform parent, string name)
        {
            Transform child = new GameObject(name).transform;
            child.parent = parent;
            return child;
        }
    }
}
