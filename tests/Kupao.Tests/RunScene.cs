using UnityEngine;

namespace Kupao.Tests
{
    // What the run scenes ("kupao", "task") hold, made on the engine stand-in, and what the run's prefabs carry
    // (their components and inspector-wired fields), put on the blank assets before the game loads them.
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

        // The prefabs the run loads: characters with Player, track pieces with Piece, items with Item, the intro.
        public static void DressPrefabs()
        {
            ConfigManager configs = Singleton<ConfigManager>.Instance;
            foreach (ConfigPlayerData data in configs.GetAllConfig<ConfigPlayerData>())
            {
                GameObject role = Resources.Load<GameObject>("Character/" + data.model);
                if (role.GetComponents<Player>().Length > 0)
                    continue;
                role.AddComponent<Animator>();
                Player player = role.AddComponent<Player>();
                player.CenterPoint = Child(role.transform, "CenterPoint", new Vector3(0, 1.5f, 0));
                player.HeadPoint = Child(role.transform, "HeadPoint", new Vector3(0, 3f, 0));
            }

            foreach (ConfigPieceData data in configs.GetAllConfig<ConfigPieceData>())
            {
                GameObject map = Resources.Load<GameObject>("Map/" + data.model);
                if (map.GetComponents<Piece>().Length > 0)
                    continue;
                Piece piece = map.AddComponent<Piece>();
                piece.startTr = Child(map.transform, "start");
                piece.endTr = Child(map.transform, "end", new Vector3(0, 0, PieceLength));
            }

            foreach (ConfigItemData data in configs.GetAllConfig<ConfigItemData>())
            {
                if (string.IsNullOrEmpty(data.model))
                    continue;
                GameObject model = Resources.Load<GameObject>("Item/" + data.model);
                if (model.GetComponents<Item>().Length > 0)
                    continue;
                model.AddComponent<Item>().itemId = data.id;
                model.AddComponent<BoxCollider>();
            }

            GameObject intro = Resources.Load<GameObject>("Map/AppearTitles");
            if (intro.GetComponents<AppearTitles>().Length == 0)
            {
                // the intro's own stretch ends where the track begins
                intro.transform.position = new Vector3(0, 0, -150);
                AppearTitles titles = intro.AddComponent<AppearTitles>();
                titles.transTerrain = Child(intro.transform, "Terrain");
                titles.transRoleNodes = Child(intro.transform, "RoleNodes");
                titles.transTarget = Child(intro.transform, "Target", new Vector3(0, 0, 120));
            }
        }

        // Length of a track piece along z.
        public const float PieceLength = 120f;

        static GameObject Inactive(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static Transform Child(Transform parent, string name, Vector3 localPosition = default(Vector3))
        {
            Transform child = new GameObject(name).transform;
            child.parent = parent;
            child.localPosition = localPosition;
            return child;
        }
    }
}
