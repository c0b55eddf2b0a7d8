/*
 * Holds map object records whose placement and behaviour are stored as compact text fields, and
 * turns that text into typed values in a Fields struct when Init runs. For an empty string each
 * Parse method sets fixed defaults. Otherwise it copies values from an earlier object with the
 * same text through a shared static cache, or it splits the text on ';' and ',' and parses numbers
 * with the invariant culture. The manager keeps records in a static dictionary keyed by id, calls
 * Init on each record during Load, and answers lookups and group/scheme queries through Loop.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ConfigMapObjectData : ConfigBase
{
    public int id;
    public int group;
    public int scheme;
    public int item_id;

    public string trans;
    public string box_collider;
    public string jump_pad;
    public string motion;
    public string action;
    public string anim;
    public string rnd_x;
    public string active;
    public string rotation;
    public string inst_parms;
    
    /// <summary>
    /// Parsed form of the text fields; for a new object every member starts at zero or null, and a
    /// part left empty inside non-empty text leaves that value in place.
    /// </summary>
    public struct Fields
    {
        //地图对像的变换数据
        public Vector3 trans_pos;
        public Quaternion trans_rot;
        public Vector3 trans_scale;

        //地图对像碰撞盒的变换数据
        public Vector3 box_collider_center;
        public Vector3 box_collider_size;

        //地图道具弹高跳板的专有数据
        public Item.JumpPadParms jump_pad_jpp;

        //地图对像运动专用数据
        public ObstacleAi.MotionTypes motion_type;
        public float motion_trigger_distance;
        public float motion_move_distance;
        public float motion_speed;

        //地图对像动作专用数据
        public ObstacleAi.ActionTypes action_type;
        public float action_trigger_distance;
        public float action_move_distance;
        public float action_move_speed;

        //地图对像动画文件名
        public string anim_name;
        public float anim_trigger_distance;

        //地图对像激活距离
        public float active_distance_min;
        public float active_distance_max;

        //地图对像旋转中属性
        public ObstacleAi.RotateTypes rotation_type;
        public float rotation_trigger_distance;
        public float rotation_angles;

        //批量实例化坐标数组
        public Vector3[] inst_coords;
    }
    /// <summary>
    /// Callback used by FindOrAddFields; each Copy method, bound to this object, copies one group
    /// of members from a cached object's Fields into this object's fields.
    /// </summary>
    private delegate void FieldsHandle (ref Fields f);

    /// <summary>
    /// Shared by all instances, subclasses included, and never cleared here; it maps a
    /// kind-prefixed text to the first object seen with that text, and that object's fields supply
    /// the parsed values for later objects.
    /// </summary>
    private static Dictionary<string, ConfigMapObjectData> fields_caches = new Dictionary<string, ConfigMapObjectData>(30000);
    /// <summary>
    /// The cache key joins the handler's method name and the text, e.g. motion text "1;40,3,10"
    /// becomes "CopyMotionFields:1;40,3,10".
    /// </summary>
    private bool FindOrAddFields (string fieldName, FieldsHandle handle)
    {
        //不同字段可能是相同文本，缓存按字段种类区分
        fieldName = handle.Method.Name + ":" + fieldName;
        ConfigMapObjectData cmod = null;
        if (fields_caches.TryGetValue (fieldName, out cmod))
        {
            // On a hit the handler copies the cached object's parsed values into this object, and
            // true tells the caller to skip parsing.
            handle (ref cmod.fields);
            return true;
        } else {
            // On a miss this object is registered before it parses, so later objects with the same
            // text read its fields after parsing has finished; false tells the caller to parse
            // now.
            fields_caches.Add (fieldName, this);
        }
        return false;
    }

    //地图对像的附加数据
    public Fields fields;

    /// <summary>
    /// Runs each parser once over the raw text; the managers' Load calls it before storing the
    /// record.
    /// </summary>
    public void Init() {
        //解析地图对像的trans字段数据

        ParseTransform();
        ParseBoxCollider();
        ParseJumpPadParms();
        ParseMotion();
        ParseAction();
        ParseAnim();
        ParseActive();
        ParseRotation ();
        ParseInstParms ();
    }

    /// <summary>
    /// 解析trans格式的地图对像变换数据
    /// </summary>
    private void ParseTransform()
    {
        if (string.IsNullOrEmpty(trans))
        {
            fields.trans_pos = Vector3.zero;
            fields.trans_rot = Quaternion.identity;
            fields.trans_scale = Vector3.one;
			return;
        }

        if (FindOrAddFields (trans, CopyTransformFields)) {
            return;
        }

        // Rotation and scale get neutral defaults before parsing, so an empty second or third part
        // leaves them as identity and one; an empty first part leaves the position at zero.
        fields.trans_rot = Quaternion.identity;
        fields.trans_scale = Vector3.one;

        // Format is "x,y,z;rx,ry,rz;sx,sy,sz" and needs at least three ';' parts, since arr[1] and
        // arr[2] are read; each non-empty part needs three comma-separated numbers.
        string[] arr = trans.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            string[] posArr = arr[0].Split(new char[1]{','});

            fields.trans_pos.x = float.Parse (posArr [0], CultureInfo.InvariantCulture);
            fields.trans_pos.y = float.Parse (posArr [1], CultureInfo.InvariantCulture);
            fields.trans_pos.z = float.Parse (posArr [2], CultureInfo.InvariantCulture);
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            string[] rotArr = arr[1].Split(new char[1]{','});

            Vector3 rotVec = Vector3.zero;
            rotVec.x = float.Parse (rotArr [0], CultureInfo.InvariantCulture);
            rotVec.y = float.Parse (rotArr [1], CultureInfo.InvariantCulture);
            rotVec.z = float.Parse (rotArr [2], CultureInfo.InvariantCulture);

            // The middle part is Euler angles in degrees, e.g. "0,90,0" becomes a 90 degree turn
            // about the y axis.
            fields.trans_rot = Quaternion.Euler(rotVec);
        }

        if (!string.IsNullOrEmpty(arr[2]))
        {
            string[] scaleArr = arr[2].Split(new char[1]{','});

            fields.trans_scale.x = float.Parse (scaleArr [0], CultureInfo.InvariantCulture);
            fields.trans_scale.y = float.Parse (scaleArr [1], CultureInfo.InvariantCulture);
            fields.trans_scale.z = float.Parse (scaleArr [2], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 解析box_collider格式的状态盒子对像包围数据
    /// </summary>
    private void ParseBoxCollider()
    {
        if (string.IsNullOrEmpty(box_collider))
        {
            fields.box_collider_center = Vector3.zero;
            fields.box_collider_size = Vector3.one;
			return;
        }

        if (FindOrAddFields (box_collider, CopyBoxColliderFields)) {
            return;
        }

        // Format is "cx,cy,cz;sx,sy,sz" with both parts present; unlike the empty-text case, an
        // empty size part leaves the size at zero, not one.
        string[] arr = box_collider.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            string[] centerArr = arr[0].Split(new char[1]{','});

            fields.box_collider_center.x = float.Parse (centerArr [0], CultureInfo.InvariantCulture);
            fields.box_collider_center.y = float.Parse (centerArr [1], CultureInfo.InvariantCulture);
            fields.box_collider_center.z = float.Parse (centerArr [2], CultureInfo.InvariantCulture);
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            string[] sizeArr = arr[1].Split(new char[1]{','});

            fields.box_collider_size.x = float.Parse (sizeArr [0], CultureInfo.InvariantCulture);
            fields.box_collider_size.y = float.Parse (sizeArr [1], CultureInfo.InvariantCulture);
            fields.box_collider_size.z = float.Parse (sizeArr [2], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 解析jump_pad格式的弹高板专有数据
    /// </summary>
    private void ParseJumpPadParms()
    {
        if (string.IsNullOrEmpty(jump_pad))
        {
            fields.jump_pad_jpp = new Item.JumpPadParms(
                Vector3.zero,
                0f,
                0f);
            return;
        }

        if (FindOrAddFields (jump_pad, CopyJumpPadFields)) {
            return;
        }

        // Format is "dx,dy,dz;height;duration", e.g. "0,0,5;2;0.5" sets delta (0,0,5), height 2
        // and duration 0.5.
        string[] arr = jump_pad.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            string[] deltaArr = arr[0].Split(new char[1]{','});

            fields.jump_pad_jpp.delta.x = float.Parse (deltaArr [0], CultureInfo.InvariantCulture);
            fields.jump_pad_jpp.delta.y = float.Parse (deltaArr [1], CultureInfo.InvariantCulture);
            fields.jump_pad_jpp.delta.z = float.Parse (deltaArr [2], CultureInfo.InvariantCulture);
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            fields.jump_pad_jpp.height = float.Parse (arr [1], CultureInfo.InvariantCulture);
        }

        if (!string.IsNullOrEmpty(arr[2]))
        {
            fields.jump_pad_jpp.duration = float.Parse (arr [2], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 解析motion格式的动作数据
    /// </summary>
    private void ParseMotion()
    {
        if (string.IsNullOrEmpty(motion))
        {
            // These defaults apply only to empty text: static motion, trigger distance 100, no
            // movement, speed 20.
            fields.motion_type = ObstacleAi.MotionTypes.Static;
            fields.motion_trigger_distance = 100f;
            fields.motion_move_distance = 0f;
            fields.motion_speed = 20f;
			return;
        }

        if (FindOrAddFields (motion, CopyMotionFields)) {
            return;
        }

        // Format is "type;trigger,move,speed", e.g. "2;40,5,10" casts 2 to MotionTypes and sets
        // trigger 40, move 5 and speed 10; an empty parameter part leaves all three at zero
        // instead of the defaults above.
        string[] arr = motion.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            // The cast accepts any integer, whether or not MotionTypes defines it.
            fields.motion_type = (ObstacleAi.MotionTypes)int.Parse(arr[0]);
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            string[] parmsArr = arr[1].Split(new char[1]{','});

            fields.motion_trigger_distance = float.Parse (parmsArr [0], CultureInfo.InvariantCulture);
            fields.motion_move_distance = float.Parse (parmsArr [1], CultureInfo.InvariantCulture);
            fields.motion_speed = float.Parse (parmsArr [2], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 解析action格式的动作数据
    /// </summary>
    private void ParseAction()
    {
        if (string.IsNullOrEmpty(action))
        {
            fields.action_type = ObstacleAi.ActionTypes.None;
            fields.action_trigger_distance = 40f;
            fields.action_move_distance = 3f;
            fields.action_move_speed = 10f;
			return;
        }

        if (FindOrAddFields (action, CopyActionFields)) {
            return;
        }

        // Same "type;trigger,move,speed" layout as motion, with the type cast to ActionTypes.
        string[] arr = action.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            fields.action_type = (ObstacleAi.ActionTypes)int.Parse(arr[0]);
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            string[] parmsArr = arr[1].Split(new char[1]{','});

            fields.action_trigger_distance = float.Parse (parmsArr [0], CultureInfo.InvariantCulture);
            fields.action_move_distance = float.Parse (parmsArr [1], CultureInfo.InvariantCulture);
            fields.action_move_speed = float.Parse (parmsArr [2], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 解析anim格式的动作数据
    /// </summary>
    private void ParseAnim()
    {
        if (string.IsNullOrEmpty(anim))
        {
            fields.anim_name = string.Empty;
            fields.anim_trigger_distance = 40f;
			return;
        }

        if (FindOrAddFields (anim, CopyAnimFields)) {
            return;
        }

        // Format is "name;trigger", e.g. "idle;25" gives the name idle and a trigger distance of
        // 25.
        string[] arr = anim.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            fields.anim_name = arr[0];
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            fields.anim_trigger_distance = float.Parse (arr [1], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// 解析active格式的激活距离数据
    /// </summary>
    private void ParseActive()
    {
        if (string.IsNullOrEmpty(active))
        {
            // A zero bound is switched off, as IsActive checks.
            fields.active_distance_min = 0f;
            fields.active_distance_max = 0f;
			return;
        }

        if (FindOrAddFields (active, CopyActiveFields)) {
            return;
        }

        // Format is "min;max", and both parts must be present.
        string[] arr = active.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            fields.active_distance_min = float.Parse (arr [0], CultureInfo.InvariantCulture);
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            fields.active_distance_max = float.Parse (arr [1], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Each bound counts only when positive and is inclusive, e.g. with min 20 and max 0, distance
    /// 10 gives false while 20 or 500 give true; with both at 0 every distance is active.
    /// </summary>
    public bool IsActive (float currentDist)
    {
        if ((fields.active_distance_min > 0 && fields.active_distance_min > currentDist)
            || (fields.active_distance_max > 0 && fields.active_distance_max < currentDist))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 解析rotation格式的旋转数据
    /// </summary>
    private void ParseRotation()
    {
        if (string.IsNullOrEmpty(rotation))
        {
            fields.rotation_type = ObstacleAi.RotateTypes.None;
            fields.rotation_trigger_distance = 60f;
            fields.rotation_angles = 0f;
			return;
        }

        if (FindOrAddFields (rotation, CopyRotationFields)) {
            return;
        }

        // Format is "type;trigger,angles", e.g. "1;30,180" gives a trigger distance of 30 and an
        // angle of 180.
        string[] arr = rotation.Split(new char[1]{';'});

        if (!string.IsNullOrEmpty(arr[0]))
        {
            fields.rotation_type = (ObstacleAi.RotateTypes)int.Parse(arr[0]);
        }

        if (!string.IsNullOrEmpty(arr[1]))
        {
            string[] parmsArr = arr[1].Split(new char[1]{','});

            fields.rotation_trigger_distance = float.Parse (parmsArr [0], CultureInfo.InvariantCulture);
            fields.rotation_angles = float.Parse (parmsArr [1], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Parses "x,y,z;x,y,z;..." into one Vector3 per ';' part, e.g. "1,2,3;;4,5,6" gives three
    /// entries with the middle one at zero, and a trailing ';' adds a zero entry.
    /// </summary>
    private void ParseInstParms ()
    {
        if (string.IsNullOrEmpty(inst_parms))
        {
            // null, not an empty array, marks an object with no batch coordinates.
            fields.inst_coords = null;
			return;
        }

        if (FindOrAddFields (inst_parms, CopyInstFields)) {
            return;
        }

        string[] instArr = inst_parms.Split(new char[1]{';'});

        if (instArr.Length > 0)
        {
            fields.inst_coords = new Vector3[instArr.Length];

            for(int i = 0; i < instArr.Length; ++i)
            {
                if (string.IsNullOrEmpty(instArr[i]))
                {
                    continue;
                }

                string[] posArr = instArr[i].Split(new char[1]{','});

                fields.inst_coords[i].x = float.Parse (posArr [0], CultureInfo.InvariantCulture);
                fields.inst_coords[i].y = float.Parse (posArr [1], CultureInfo.InvariantCulture);
                fields.inst_coords[i].z = float.Parse (posArr [2], CultureInfo.InvariantCulture);
            }
        }
    }
    /// <summary>
    /// The Copy methods run only on cache hits, each copying its own group of members; keep each
    /// one in step with the matching Parse method when a member is added.
    /// </summary>
    void CopyTransformFields (ref Fields f) 
    {
        fields.trans_pos = f.trans_pos;
        fields.trans_rot = f.trans_rot;
        fields.trans_scale = f.trans_scale;
    }
    void CopyBoxColliderFields (ref Fields f) 
    {
        fields.box_collider_center = f.box_collider_center;
        fields.box_collider_size = f.box_collider_size;
    }
    void CopyJumpPadFields (ref Fields f) 
    {
        fields.jump_pad_jpp = f.jump_pad_jpp;
    }
    void CopyMotionFields (ref Fields f) 
    {
        fields.motion_type = f.motion_type;
        fields.motion_trigger_distance = f.motion_trigger_distance;
        fields.motion_move_distance = f.motion_move_distance;
        fields.motion_speed = f.motion_speed;
    }
    void CopyActionFields (ref Fields f) 
    {
        fields.action_type = f.action_type;
        fields.action_trigger_distance = f.action_trigger_distance;
        fields.action_move_distance = f.action_move_distance;
        fields.action_move_speed = f.action_move_speed;
    }
    void CopyAnimFields (ref Fields f) 
    {
        fields.anim_name = f.anim_name;
        fields.anim_trigger_distance = f.anim_trigger_distance;
    }
    void CopyActiveFields (ref Fields f) 
    {
        fields.active_distance_min = f.active_distance_min;
        fields.active_distance_max = f.active_distance_max;
    }
    void CopyRotationFields (ref Fields f) 
    {
        fields.rotation_type = f.rotation_type;
        fields.rotation_trigger_distance = f.rotation_trigger_distance;
        fields.rotation_angles = f.rotation_angles;
    }
    void CopyInstFields (ref Fields f) 
    {
        // The array is shared with the cached object, not copied, so all objects with the same
        // inst_parms text see one array and a change to its elements affects all of them.
        fields.inst_coords = f.inst_coords;
    }
}

public static class ConfigMapObjectDataMgr
{
    private static Dictionary<int, ConfigMapObjectData> _mapObjectDataDict;

    /// <summary>
    /// 添加一个地图对像数据，如果已经存在则覆盖
    /// </summary>
    /// <param name="data"></param>
    public static void Add(ConfigMapObjectData data)
    {
        if (_mapObjectDataDict == null)
        {
            _mapObjectDataDict = new Dictionary<int, ConfigMapObjectData>();
        }

        // Duplicate ids keep the last record added.
        if (_mapObjectDataDict.ContainsKey(data.id))
        {
            _mapObjectDataDict[data.id] = data;
        } else {
            _mapObjectDataDict.Add(data.id, data);
        }
    }

    public static ConfigMapObjectData Get(int id)
    {
        if (_mapObjectDataDict == null)
        {
            Load();
        }

        if (_mapObjectDataDict.ContainsKey(id))
        {
            return _mapObjectDataDict[id];
        }

        return null;
    }

    public static void Loop(System.Predicate<ConfigMapObjectData> func)
    {
        if (_mapObjectDataDict == null)
        {
            Load();
        }

        foreach(var item in _mapObjectDataDict)
        {
            if (func(item.Value))
            {
                break;
            }
        }
    }

    public static List<ConfigMapObjectData> GetMapObjectDataList (int group, int scheme)
    {
        // The capacity of 500 only presizes the list; the predicate always returns false, so every
        // record is checked and all group and scheme matches are collected in dictionary order.
        List<ConfigMapObjectData> datalist = new List<ConfigMapObjectData>(500);
        
        Loop ((ConfigMapObjectData cmod)=>{
            if (cmod.group == group && cmod.scheme == scheme)
            {
                datalist.Add(cmod);
            }

            return false;
        });

        return datalist;
    }

    public static void Load()
    {
        if (_mapObjectDataDict == null)
        {
            // Created before the table is read, so an empty table does not cause reloads.
            _mapObjectDataDict = new Dictionary<int, ConfigMapObjectData>();
            ConfigMapObjectData[] mapObjectDataArr = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigMapObjectData>();

            if (mapObjectDataArr != null && mapObjectDataArr.Length > 0)
            {
                for (int i = 0; i < mapObjectDataArr.Length; ++i)
                {
                    // Init must run before Add so that every stored record already has parsed
                    // fields.
                    mapObjectDataArr[i].Init();
                    Add(mapObjectDataArr[i]);
                }
            }
            else
            {
                Logger.Debug("地图对像列表数据为null。");
            }
        }
    }
}
