/*
 * Runs the 3D field as a single hub. Init builds one FieldManager on a new GameObject and wires
 * its reactive streams, then each OnUpdate call pushes Time.fixedDeltaTime through UpdateStream.
 * That stream is gated by UpdateFlag, sometimes scaled, and drives every field object's OnNext as
 * well as the camera, minimap and sight handlers. Static wrappers turn script-style calls into
 * calls on FieldObject instances held by ObjectManager. Those calls use integer character keys,
 * map rows whose z is mirrored through YtoZ, and 9999 as a "keep as is" or "use the ground"
 * marker. Collision queries scan every object and keep the hit with the smallest L. Static members
 * reach state through Main, so Init must run first, and SetMapObject, SetCamera and a player must
 * exist before the methods that use them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UniRx;
using System.Linq;

namespace Project3D
{
    /// <summary>
    /// Only one instance is used: Init stores it in the private static Main, and the static members
    /// read and write that instance's fields, so its serialized fields act as shared global state
    /// for the whole field.
    /// </summary>
    public class FieldManager : MonoBehaviour
    {
        /// <summary>
        /// Marker shown at the last tap point. SetTapPos creates it lazily under the manager's
        /// transform, and TapClear hides it without destroying it, so it is reused across taps.
        /// </summary>
        public GameObject TapObject;

        /// <summary>
        /// On first use it creates the marker, then shows it and moves it to pos. The second null
        /// check covers creation yielding no object, in which case the tap is simply ignored.
        /// </summary>
        public static void SetTapPos(Vector3 pos)
        {
            if(Main.TapObject == null) {
                Main.TapObject = DataTable.Create(DataTable.GetTapObject(), Transform, 1);
            }


            if(Main.TapObject != null) {
                Main.TapObject.SetActive(true);
                Main.TapObject.transform.position = pos;
            }
        }

        public static void TapClear()
        {
            if(Main.TapObject != null) {
                Main.TapObject.SetActive(false);
            }
        }

        /// <summary>
        /// Backing field for the static marukage_flg property, which reads and writes it on Main.
        /// </summary>
        public bool m_marukage = true;

        public static int debug_fps = 0;

        public static float chr_size = 1.0f;

        /// <summary>
        /// Read in InitCore and in the ShowFlag handler. Changing it after Init adds or removes no
        /// debug subscriptions; it only affects the double toggle inside the ShowFlag handler.
        /// </summary>
        public static bool DEBUG_MODE = true;

        /// <summary>
        /// Minimap state: 0 means no minimap, 1 means a 160x160 image and 2 means a 240x240 image.
        /// MiniMapCtrl only accepts mode 1 or 2 while this is 0.
        /// </summary>
        public static int mini_map_make_flg = 0;

        public static bool eve_hit_bool = false;

        /// <summary>
        /// Chooses which way SetMoveAngle nudges a turn whose two arcs are equal. 1 adds a degree
        /// and 2 subtracts one; any other value leaves the start angle alone.
        /// </summary>
        public static int turn_add = 1;

        /// <summary>
        /// Last key passed through SetCameraTarget. -1 lets the next call through even for the same
        /// key. It is reset by creating the player or key 9999, by CameraReset, and by a failed
        /// SetTarget.
        /// </summary>
        public static int old_target = -1;

        /// <summary>
        /// While above zero, timed moves, turns and camera offsets are made instant by forcing
        /// their time to 0. SetMovePos applies this only to keys 0 and 9999.
        /// </summary>
        public static int speed_max_cnt;

        /// <summary>
        /// 30 indices forming ten triangles, that is five quads, over the 8 vertices DebugDrawWarp
        /// emits per box. DebugDrawWarp adds 8·i to each index so box i uses vertices 8i to 8i+7.
        /// </summary>
        public static readonly int[] DebugTriangles = new int[]
        {
            0, 1, 2, 0, 2, 3,
            1, 4, 5, 1, 5, 2,
            6, 4, 1, 6, 1, 0,
            3, 2, 5, 3, 5, 7,
            6, 5, 4, 6, 7, 5
        };
        /// <summary>
        /// The single instance, null until Init. Static members that reach it do so without a null
        /// check, apart from OnUpdate and Init.
        /// </summary>
        private static FieldManager Main;

        public static Transform Transform { get { return Main.gameObject.transform; } }

        public static bool marukage_flg
        {
            get { return Main.m_marukage; }
            set { Main.m_marukage = value; }
        }

        /// <summary>
        /// The fields from here to camera_set_rotation hold a deferred camera placement.
        /// CameraSetPosFlg with cnt &gt; 0 stores the next flag, position and rotation here, and
        /// CameraPosSet applies them once camera_set_pos_flg_cnt reaches zero.
        /// </summary>
        public GameObject gcam;
        public bool camera_set_pos_flg = false;
        public bool camera_next_set_pos_flg = false;
        public int camera_set_pos_flg_cnt = 0;
        /// <summary>
        /// Amount CameraPosSet subtracts on its next run. CameraPosSetCntCtrl sets it to 1 while a
        /// countdown is pending, and CameraPosSet zeroes it after each pending tick. The count
        /// therefore only drops on ticks preceded by a CameraPosSetCntCtrl call.
        /// </summary>
        public static int camera_set_pos_flg_cnt_sub = 0;
        public Vector3? camera_set_position = null;
        public Quaternion? camera_set_rotation = null;

        /// <summary>
        /// When ticked in the inspector, CheckGimmick reports every gimmick as enabled.
        /// </summary>
        [SerializeField]
        private bool NoCheckGimmick = false;

        /// <summary>
        /// Rewritten every update tick by InitCore as the chosen level divided by 5, so level 3
        /// gives 0.6. Both vignette effects tween toward this value.
        /// </summary>
        [SerializeField]
        private float SightLevel;
        /// <summary>
        /// Created in SetCamera, not InitCore. MiniMapCtrl subscribes to it, so SetCamera must run
        /// before the minimap is built.
        /// </summary>
        public IObservable<float> SightStream;

        /// <summary>
        /// Key of the last character the player's box reported in GetCharaID(false). OnNext resets
        /// it to -1 once the box touches nothing, so the same character is reported again only
        /// after contact is broken and restored.
        /// </summary>
        public int PrevCharaID = -1;

        /// <summary>
        /// Returns true when checks are disabled or no gimmick is given. Otherwise the gimmick's
        /// enum value is used as the index into GSYS.check_hensu, and any nonzero value counts as
        /// enabled.
        /// </summary>
        public static bool CheckGimmick(MapGimmickID id)
        {
            if(Main.NoCheckGimmick) {
                return true;
            }

            if(id == MapGimmickID.None) {
                return true;
            }

            return GSYS.check_hensu((int)id) != 0;
        }

        public static int GetHensu(int id)
        {
            return GSYS.check_hensu(id);
        }

        /// <summary>
        /// The four jump properties index their gameSystem tables with check_hensu(166), and
        /// PlayerMoveSpeed indexes its table with check_hensu(167). Those values must stay within
        /// the tables' bounds.
        /// </summary>
        public static int PlayerJumpLength
        {
            get { return gameSystem.gim_jump_length_tbl[GSYS.check_hensu(166)]; }
        }

        public static float PlayerJumpPower
        {
            get { return gameSystem.gim_jump_tbl[GSYS.check_hensu(166)]; }
        }
        public static float PlayerJumpPower2
        {
            get { return gameSystem.gim_jump2_tbl[GSYS.check_hensu(166)]; }
        }

        public static float PlayerJumpTime
        {
            get { return gameSystem.gim_jump_time_tbl[GSYS.check_hensu(166)]; }
        }

        public static float PlayerMoveSpeed
        {
            get { return gameSystem.gim_speed_tbl[GSYS.check_hensu(167)]; }
        }

        public static bool PlayerMoveTileCheck
        {
            get { return Player.MoveTileCheck; }
        }

        /// <summary>
        /// Returns the player's saved cell with z passed through YtoZ and truncated to an int. With
        /// MaxZ 20, a saved z of 4 gives 15. Returns zero when there is no player.
        /// </summary>
        public static Vector3Int PlayerCellPos
        {
            get
            {
                if(Player == null) {
                    return Vector3Int.zero;
                }
                var pos = Player.SavePos;
                pos.z = (int)YtoZ(pos.z);
                return pos;
            }
        }

        /// <summary>
        /// Called once per tick by the caller. It sends Time.fixedDeltaTime (not the frame delta)
        /// into the update subject and then the late subject, so UpdateStream handlers run before
        /// LateUpdateStream handlers in each tick. Calls before Init are ignored.
        /// </summary>
        public static void OnUpdate()
        {
            if(Main == null) { return; }

            var delta = Time.fixedDeltaTime;
            Main.m_UpdateSubject.OnNext(delta);
            Main.m_LateUpdateSubject.OnNext(delta);
        }

        /// <summary>
        /// Creates the manager once; later calls do nothing. InitCore runs after Main is assigned
        /// because it goes through statics such as Transform and Objects that read Main.
        /// </summary>
        public static void Init()
        {
            if(Main == null) {
                Main = new GameObject().AddComponent<FieldManager>();
                Main.InitCore();
            }
        }

        private void InitCore()
        {
            // CreateObject copies this layer onto each created object, so field objects share the
            // manager's layer until DebugDrawWarp changes it.
            Transform.gameObject.layer = 1;

            m_GlobalShader = new GlobalShader();
            GlobalShader.Init();

            ObjectManager = new ObjectManager();
            // If map 0 cannot be loaded, the exception is swallowed and CurrentMap stays unset
            // until TransistMap assigns one. YtoZ, GetAreaID and object creation all read
            // CurrentMap.
            try { CurrentMap = DataTable.GetMapData(0); } catch (Exception ) { }

            m_UpdateFlag = new BoolReactiveProperty(true);
            m_EventFlag = new BoolReactiveProperty();
            // Calls OnEvent on every current object only when EventFlag turns from false to true;
            // setting it to true again while already true does nothing.
            m_EventFlag.DistinctUntilChanged().Where(x => x).Subscribe(_=> {
                foreach(var obj in Objects) {
                    obj.OnEvent();
                }
            }).AddTo(this);

            m_UpdateSubject = new Subject<float>();
            m_LateUpdateSubject = new Subject<float>();
            // Both streams drop ticks while UpdateFlag is false and multiply delta by 100 while
            // GSYS value 5818 is nonzero, so 0.02 becomes 2.0. Share makes subscribers receive the
            // same value for each tick.
            m_UpdateStream = m_UpdateSubject.Where(_ => UpdateFlag).Select(x=>(GSYS.check_hensu(5818)==0?x:(x*100.0f))).Share();
            m_LateUpdateStream = m_LateUpdateSubject.Where(_ => UpdateFlag).Select(x => (GSYS.check_hensu(5818) == 0 ? x : (x * 100.0f))).Share();
            // The manager's own per-object update is attached to the shared stream here, ahead of
            // the handlers added later in this method.
            UpdateStream.Subscribe(x => this.OnNext(x)).AddTo(this);

            // Samples AreaID every tick and emits only when it differs from the previous sample.
            AreaIDStream = UpdateStream.Select(x => AreaID).DistinctUntilChanged().Share();
            // Shadows are on while GSYS value 5996 is 0, recomputed each tick. m_ShadowFlag is
            // assigned further down, which is fine because ticks only arrive through OnUpdate once
            // Init has finished.
            UpdateStream.Subscribe(_ => m_ShadowFlag.Value = GSYS.check_hensu(5996) == 0).AddTo(this);

            // Created even when DEBUG_MODE is false, because DebugDrawHitArea and the ShowFlag
            // handler read its value.
            m_DebugDrawHitArea = new BoolReactiveProperty();
            if(DEBUG_MODE) {
                // Subscribing replays the current value at once, so this runs with false during
                // init and then on each change, switching the warp debug mesh and each object's
                // hit-area drawing.
                m_DebugDrawHitArea.Subscribe(x => {
                    if(DebugMeshRenderer != null) {
                        DebugMeshRenderer.enabled = x;
                    }


                    foreach(var obj in Objects) {
                        obj.DebugDrawHitArea(x);
                    }
                }).AddTo(this);
                // Mirrors debAtrFlg into the hit-area toggle on every tick, forced to false while
                // EventFlag is set.
                UpdateStream.Select(_ =>(Glb.Wk.game_system.gameLibWork.debAtrFlg != 0)).Select(x=>EventFlag?false:x).Subscribe(x => {
                    m_DebugDrawHitArea.Value = x;
                }).AddTo(this);
            }


            m_ShowFlag = new BoolReactiveProperty(true);
            // SkipLatestValueOnSubscribe keeps the initial true from being pushed to objects at
            // startup. Later changes show or hide every object in the list.
            m_ShowFlag.SkipLatestValueOnSubscribe().Subscribe(x => {
                foreach(var obj in ObjectManager.ObjectList) {
                    obj.SetShowFlag(x);
                }


                if(DEBUG_MODE) {
                    if(x) {
                        // Flipping twice ends at the same value, but the property emits on each
                        // change. The hit-area handler therefore runs twice, and the objects just
                        // shown finish in the current hit-area state.
                        DebugDrawHitArea = !DebugDrawHitArea;
                        DebugDrawHitArea = !DebugDrawHitArea;
                    }
                }
            }).AddTo(this);

            m_ActiveFlag = new BoolReactiveProperty(true);
            // Turning ActiveFlag off deactivates the manager's GameObject and turns off both
            // UpdateFlag and ShowFlag; turning it on restores all three. OnUpdate keeps firing
            // either way, but the UpdateFlag filter stops the streams.
            m_ActiveFlag.DistinctUntilChanged().Subscribe(value => {
                gameObject.SetActive(value);
                UpdateFlag = value;
                ShowFlag = value;
            }).AddTo(this);

            m_ButtonStream = new Subject<Unit>();
            m_JumpButtonStream = new Subject<Unit>();
            m_ShadowFlag = new BoolReactiveProperty();
            // Applies a change to each object in the list at that moment. Objects created later
            // only see subsequent changes.
            m_ShadowFlag.Subscribe(x =>{
                foreach(var obj in Objects) {
                    obj.SetShadowFlag(x);
                }
            });

            InitHitCharaData();

            // Sight level per tick is 0 when GSYS flag 77 is clear or value 161 is 0. Otherwise it
            // is the smaller of values 161 and 162. For example, 161 = 4 and 162 = 2 give 2, so
            // SightLevel becomes 0.4.
            UpdateStream.Select(_ => {
                if(GSYS.check_flag(77) == 0) {
                    return 0;
                }

                int lv = GSYS.check_hensu(161);
                if(lv == 0) {
                    return lv;
                }

                int lvMap = GSYS.check_hensu(162);
                if(lvMap < lv) {
                    return lvMap;
                }
                return lv;
            }).Subscribe(x=> { SightLevel = x/5.0f; }).AddTo(this);
        }

        /// <summary>
        /// Creates the tile-map object once under key -1 at (-0.5, 0, -0.5) with no shadow; later
        /// calls return at once. It passes through the ObjectInitData dispatcher, whose TileMap
        /// case builds a TiledMapObject, and is cast back here.
        /// </summary>
        public static void SetMapObject()
        {
            if(MapObject != null) { return; }
            MapObject = CreateObject(new ObjectInitData()
            {
                Key = -1,
                ModelID = 0,
                ObjectID = ObjectID.TileMap,
                GimmickID = MapGimmickID.None,
                Pos = new Vector3(-0.5f, 0, -0.5f),
                Rot = Quaternion.identity,
                Size = Vector3.zero,
                Scale = Vector3.one,
                GravityFlag = false,
                MarkerID = -1,
                ShadowType = ShadowType.NoShadow,
                prop = null,
                AreaID = 0,
            }) as TiledMapObject;
        }

        /// <summary>
        /// Clears the cached talk and hit IDs so GetCharaID computes them afresh each tick. It then
        /// advances the shader and each object by index, and a for loop does not throw if objects
        /// are added to the list during the tick.
        /// </summary>
        public void OnNext(float deltaTime)
        {
            HitCharaID = TalkCharaID = null;
            GlobalShader.OnNext(deltaTime);
            var objlist = Objects;
            for(int i = 0; i < objlist.Count; i++) {
                objlist[i].OnNext(deltaTime);
            }
            // If there is no player, or the player's box touches nothing of mesh type 20,
            // PrevCharaID is cleared so the next contact counts as new.
            if(Player == null || !GetEventData(Player.Box, (MeshType)20, Player.Key).isHit) {
                PrevCharaID = -1;
            }
        }

        private IEnumerator UpdateCoroutine(IObserver<float> obs, CancellationToken cancel)
        {
            while(!cancel.IsCancellationRequested) {
                if(ActiveFlag) {
                    obs.OnNext(Time.deltaTime);
                }

                yield return null;
            }
            obs.OnCompleted();
        }

        #region Input

        /// <summary>
        /// Turns an angle in degrees into a direction relative to the camera. 0 is the camera's
        /// flattened forward and 90 is its right, since rotating forward 90° about up gives
        /// (1,0,0). Components within 1e-6 of zero are set to exactly zero.
        /// </summary>
        private static Vector3 GetInputVector(float angle)
        {
            var dir = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;
            var forward = Vector3.Scale(Camera.forward, new Vector3(1f, 0f, 1f)).normalized;
            var vector = forward * dir.z + Camera.right * dir.x;

            if(Mathf.Abs(vector.x) <= 1e-06f) { vector.x = 0.0f; }
            if(Mathf.Abs(vector.z) <= 1e-06f) { vector.z = 0.0f; }
            return vector;
        }

        public static void InputMove(float angle)
        {
            var vector = GetInputVector(angle);
            InputVelocity = vector;
        }

        /// <summary>
        /// Maps a stick vector (x right, z forward) onto the camera's right and flattened forward,
        /// then normalizes it. Any nonzero input gets length 1, while Unity's normalized leaves a
        /// zero vector at zero.
        /// </summary>
        public static void InputMove(Vector3 v)
        {
            var forward = Vector3.Scale(Camera.transform.forward, new Vector3(1, 0, 1)).normalized;
            InputVelocity = v.x * Camera.transform.right + v.z * forward;
            InputVelocity = InputVelocity.normalized;
        }

        public static void InputMoveClear()
        {
            InputVelocity = Vector3.zero;
        }

        /// <summary>
        /// Predicts the player's next position: current position plus the camera-relative direction
        /// for deg, scaled by PlayerMoveSpeed.
        /// </summary>
        public static Vector3 GetPlayerNextPos(float deg)
        {
            var vector = GetInputVector(deg);
            return Player.Position + vector * PlayerMoveSpeed;
        }
        #endregion

        /// <summary>
        /// Looks up a key in ObjectManager. Wrappers such as SetAlpha, SetEffect and SetMoveScale
        /// use the result without a null check, so they need the key to exist.
        /// </summary>
        public static FieldObject Object(int charaID)
        {
            return Main.ObjectManager.GetObject(charaID);
        }

        public static List<FieldObject> Objects { get { return Main.ObjectManager.ObjectList; } }

        [SerializeField]
        private ObjectManager ObjectManager;
        [SerializeField]
        private MapData m_CurrentMap;
        /// <summary>
        /// Area of the current map the player is in. TransistMap and TransistArea set it, SetAreaID
        /// compares objects against it, and AreaIDStream samples it.
        /// </summary>
        [SerializeField]
        private int m_AreaID = 0;

        public static IObservable<int> AreaIDStream;

        /// <summary>
        /// Camera-relative movement request written by the InputMove overloads and zeroed by
        /// InputMoveClear.
        /// </summary>
        [SerializeField]
        private Vector3 m_InputVelocity;

        [SerializeField]
        private MainCamera m_Camera;
        [SerializeField]
        private PlayerObject m_Player;
        [SerializeField]
        TiledMapObject m_MapObject;

        [SerializeField]
        GlobalShader m_GlobalShader;

        Subject<float> m_UpdateSubject;
        Subject<float> m_LateUpdateSubject;

        [SerializeField]
        Subject<Unit> m_ButtonStream;
        [SerializeField]
        Subject<Unit> m_JumpButtonStream;

        [SerializeField]
        private GameObject m_MiniMapCamera;

        public static MapData CurrentMap
        {
            get => Main.m_CurrentMap;
            set => Main.m_CurrentMap = value;
        }

        public static GameObject MapModel { get => Main.m_MapObject.gameObject; }
        public static int AreaID 
        {
            get => Main.m_AreaID;
            set => Main.m_AreaID = value;
        }
        public static Vector3 InputVelocity { get => Main.m_InputVelocity; set => Main.m_InputVelocity = value; }
        public static MainCamera Camera { get => Main.m_Camera; set => Main.m_Camera = value; }
        public static PlayerObject Player { get => Main.m_Player; set => Main.m_Player = value; }
        public static TiledMapObject MapObject { get => Main.m_MapObject; private set => Main.m_MapObject = value; }
        public static GlobalShader GlobalShader { get => Main.m_GlobalShader; }

        /// <summary>
        /// Null until InitCore builds it, and reading it before Init throws through Main.
        /// LateUpdateStream follows the same rule.
        /// </summary>
        public static IObservable<float> UpdateStream { get { return Main.m_UpdateStream; } }
        private IObservable<float> m_UpdateStream;

        public static IObservable<float> LateUpdateStream { get { return Main.m_LateUpdateStream; } }
        private IObservable<float> m_LateUpdateStream;

        /// <summary>
        /// ActionButton and JumpButton emit synchronously when OnActionButton and OnJumpButton are
        /// called.
        /// </summary>
        public static IObservable<Unit> ActionButton { get { return Main.m_ButtonStream; } }

        public static IObservable<Unit> JumpButton { get { return Main.m_JumpButtonStream; } }

        /// <summary>
        /// Obsolete with error set to true, like the other overloads marked this way: any call to
        /// them is a compile error. They only forward to each other.
        /// </summary>
        [Obsolete("", true)]
        public static FieldObject CreateObject(int key, int modelID, ObjectID objID, Vector3 pos, Vector3 size, params float[] prop)
        {
            return CreateObject(key, modelID, objID, pos, Quaternion.identity, size, Vector3.one, 0.0f, 100, prop);
        }

        [Obsolete("", true)]
        public static FieldObject CreateObject(int key, int modelID, ObjectID objID, Vector3 pos, Vector3 size, float high_add, int zoom, params float[] prop)
        {
            return CreateObject(key, modelID, objID, pos, Quaternion.identity, size, Vector3.one, high_add, zoom, prop);
        }

        [Obsolete("", true)]
        public static FieldObject CreateObject(int key, int modelID, int objID, float x, float y, float z, float dir, params float[] prop)
        {
            var obj = CreateObject(key, modelID, (ObjectID)objID,
                new Vector3(x, y, z),
                Quaternion.AngleAxis(dir, Vector3.up),
                Vector3.one * 0.5f, Vector3.one,
                0, 100, prop);

            if(obj != null) {
                SetMoveAngle(key, dir, 0.0f);
            }
            return obj;
        }

        /// <summary>
        /// Builds a plain FieldObject straight through ObjectManager, skipping the ObjectID
        /// dispatcher, and sets only Key, Pos and ShadowType. Position y becomes the map ground
        /// height found by probing down |y| units from (x, y, YtoZ(z)).
        /// </summary>
        public static FieldObject CreateObject(int key, int modelID, int objID, float x, float y, float z, float dir)
        {
            var data = new ObjectInitData();
            data.Key = key;
            z = YtoZ(z);
            Vector3 pos = new Vector3(x, y, z);

            pos.y = GetGroundY(pos);
            data.Pos = pos;
            data.ShadowType = ShadowType.NoShadow;

            FieldObject obj = Main.ObjectManager.CreateObject<FieldObject>(key);
            obj.Init(data);

            return obj;
        }

        [Obsolete("", true)]
        public static FieldObject CreateObject(int key, int modelID, int objID, float x, float y, float z, float high_add, int zoom, float dir, params float[] prop)
        {
            var obj = CreateObject(key, modelID, (ObjectID)objID,
                new Vector3(x, y, z),
                Quaternion.AngleAxis(dir, Vector3.up),
                Vector3.one * 0.5f,
                Vector3.one,
                high_add, zoom, prop);
            if(obj != null) {
                SetMoveAngle(key, dir, 0.0f);
            }
            return obj;
        }

        public static GameObject MiniMapCamera { get => Main.m_MiniMapCamera; set => Main.m_MiniMapCamera = value; }

        /// <summary>
        /// Mode 0, or any mode other than 1 or 2, clears the flag and hides the camera. Modes 1 and
        /// 2 act only while the flag is 0: they set it and, when no camera exists, build one with
        /// per-tick handlers for visibility, corner and size. Changing between 1 and 2 needs a mode
        /// 0 call first.
        /// </summary>
        public static void MiniMapCtrl(int mode)
        {
            switch(mode) {
                case 0: default: mini_map_make_flg = 0; if(MiniMapCamera != null) { MiniMapCamera.gameObject.SetActive(false); } break;

                case 1:
                case 2: {
                        if(mini_map_make_flg == 0) {
                            mini_map_make_flg = mode;

                            GameObject prefab = DataTable.MiniMapCamera;
                            if(prefab != null) {
                                if(MiniMapCamera == null) {
                                    // Parented to the player and placed 10 units above its origin,
                                    // so it moves with the player. This needs Player to be set.
                                    MiniMapCamera = Instantiate(prefab, Player.transform);
                                    MiniMapCamera.transform.localPosition = new Vector3(0, 10, 0);
                                    // The prefab the project lacks is a blank copy: its camera, and the canvas with the
                                    // image looked up below, as uGUI.PrefabParts builds the menus' parts.
                                    if(MiniMapCamera.GetComponent<UnityEngine.Camera>() == null) {
                                        MiniMapCamera.AddComponent<UnityEngine.Camera>();
                                        var canvas = new GameObject("Canvas");
                                        canvas.transform.SetParent(MiniMapCamera.transform, false);
                                        var image = new GameObject("RawImage");
                                        image.transform.SetParent(canvas.transform, false);
                                        uGUI.PrefabParts.Get<Canvas>(canvas);
                                        uGUI.PrefabParts.Get<UnityEngine.UI.RawImage>(image);
                                    }

                                    // Its parts are looked up inactive ones included: it is made under the player, whom a new
                                    // game's first frames hide, and the streams below run while mode 0 hides it.
                                    MiniMapCamera.GetComponentInChildren<Canvas>(true).worldCamera = GameObject.Find("camera 2").GetComponent<Camera>();



                                    if(GSYS.assetBundleResources != null) {
                                        GSYS.setMaterialAssetBundleResources(MiniMapCamera.GetComponentInChildren<UnityEngine.UI.RawImage>(true).material);
                                    }



                                    // The handlers live as long as the minimap GameObject.
                                    // Destroying it, for example together with its player parent,
                                    // ends them, and the next mode 1 or 2 call then rebuilds the
                                    // camera because MiniMapCamera reads as null.
                                    UpdateStream.Select(_ => (mini_map_make_flg != 0)).Subscribe(x => {
                                        MiniMapCamera.gameObject.SetActive(x);
                                    }).AddTo(MiniMapCamera.gameObject);

                                    // Re-applied every tick. Nonzero system save value 148 anchors
                                    // the image at the top-left, otherwise at the top-right. The
                                    // horizontal offset is 20 units from the edge, or 90 when
                                    // gameSystem's device flag is nonzero.
                                    UpdateStream.Select(_ => (GSYS.check_sys_save(148) != 0)).Subscribe(x => {
                                        var rawimg = MiniMapCamera.GetComponentInChildren<UnityEngine.UI.RawImage>(true).rectTransform;
                                        if(x) {

                                            rawimg.anchorMin = new Vector2(0.0f, 1.0f);
                                            rawimg.anchorMax = new Vector2(0.0f, 1.0f);
                                            rawimg.pivot = new Vector2(0.0f, 1.0f);

                                            if(gameSystem.iphoneX != 0) {
                                                rawimg.anchoredPosition = new Vector3(90, -20, 0);
                                            } else {
                                                rawimg.anchoredPosition = new Vector3(20, -20, 0);
                                            }
                                        } else {
                                            rawimg.anchorMin = new Vector2(1.0f, 1.0f);
                                            rawimg.anchorMax = new Vector2(1.0f, 1.0f);
                                            rawimg.pivot = new Vector2(1.0f, 1.0f);
                                            if(gameSystem.iphoneX != 0) {
                                                rawimg.anchoredPosition = new Vector3(-90, -20, 0);
                                            } else {
                                                rawimg.anchoredPosition = new Vector3(-20, -20, 0);
                                            }
                                        }
                                    }).AddTo(MiniMapCamera.gameObject);

                                    // Re-applied every tick: flag 1 gives 160x160 and flag 2 gives
                                    // 240x240.
                                    UpdateStream.Select(_ => (mini_map_make_flg == 1 ? new Vector2(160, 160) : new Vector2(240, 240))).Subscribe(x => {
                                        var rawimg = MiniMapCamera.GetComponentInChildren<UnityEngine.UI.RawImage>(true).rectTransform;
                                        rawimg.sizeDelta = x;
                                    }).AddTo(MiniMapCamera.gameObject);


                                    // Reuses the prefab's vignette effect or adds one, and starts
                                    // it at the current SightLevel. Each SightStream change runs a
                                    // one-second curve tween from the intensity at that moment to
                                    // the new level, bound to the effect's lifetime.
                                    var aberration = MiniMapCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();

                                    if(aberration == null) {
                                        aberration = MiniMapCamera.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
                                    }
                                    aberration.intensity = Main.SightLevel;
                                    Main.SightStream.Subscribe(_ => {
                                        UpdateStream.CurveStream(DataTable.GetAnimationCurve(1), 1.0f)
                                        .Lerp(aberration.intensity, Main.SightLevel)
                                        .Subscribe(x => aberration.intensity = x)
                                        .AddTo(aberration);
                                    }).AddTo(MiniMapCamera);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        [Obsolete("", true)]
        public static FieldObject CreateObject(int key, int modelID, ObjectID objID, Vector3 pos, Quaternion rot, Vector3 size, Vector3 scale, float add_high, int chr_zoom, int markerID, int shadowType, params float[] prop)
        {
            pos.z = YtoZ(pos.z);
            if(add_high < 0) {
                pos.y = -(add_high + 1.0f);
            } else {
                pos.y = GetGroundY(pos) + add_high;
            }

            if(chr_zoom != 100) {
                float chr_zoom2 = ((float)chr_zoom / 100.0f);
                scale = Vector3.one * chr_zoom2;
            }

            var obj = CreateObject(key, modelID, objID, MapGimmickID.None, pos, rot, size, scale, add_high != 0, markerID, (ShadowType)shadowType, 0, prop);

            if(obj != null) {
                if(add_high != 0) {
                    Object(key).GroundFlag = false;
                } else {
                    Object(key).GroundFlag = true;
                }
            }
            return obj;
        }
        [Obsolete("", true)]
        public static FieldObject CreateObject(int key, int modelID, ObjectID objID, Vector3 pos, Quaternion rot, Vector3 size, Vector3 scale, float add_high, int chr_zoom, params float[] prop)
        {
            return CreateObject(key, modelID, objID, pos, rot, size, scale, add_high, chr_zoom, -1, 0, prop);
        }

        /// <summary>
        /// Script-facing creation. z is a map row mirrored with YtoZ, sizeX and sizeZ are cell
        /// counts, scale is a percentage, and gravity is on only when addY is 0. dir sets the start
        /// rotation and is also passed to SetMoveAngle. GroundFlag ends false for any nonzero addY.
        /// </summary>
        public static FieldObject CreateObject(int key, int modelID, int objID, float x, float y, float z, float dir, int sizeX, int sizeZ, float addY, int scale, int markerID, int shadowType, int fukidashiID, params float[] prop)
        {
            var pos = new Vector3(x, y, YtoZ(z));
            
            // A negative addY means an absolute height of -(addY + 1), so -3 places the object at
            // y = 2. Zero or positive addY is added to the ground height under the point.
            if(addY < 0) {
                pos.y = -(addY + 1.0f);
            } else {
                pos.y = GetGroundY(pos) + addY;
            }


            // Heights of 9999 or more are replaced with 1 + addY.
            if(pos.y >= 9999) {
                pos.y = 1.0f + addY;
            }


            // Percentage to factor: 150 gives 1.5, and 0 is treated as 100 and gives 1.
            float scalef = scale == 0 ? 1.0f : ((float)scale / 100.0f);

            // Cell counts become half-extents, so sizeX 2 and sizeZ 4 give (1, 0.5, 2). The area
            // is looked up at the already converted position.
            FieldObject obj = CreateObject(key, modelID, (ObjectID)objID,
                MapGimmickID.None, pos,
                Quaternion.AngleAxis(dir, Vector3.up),
                new Vector3(sizeX, 1, sizeZ) * 0.5f,
                Vector3.one * scalef,
                addY == 0, markerID, (ShadowType)shadowType, fukidashiID, prop);

            // Issues the same angle through SetMoveAngle with time 0; its return value is not used
            // here.
            if(obj != null) {
                SetMoveAngle(key, dir, 0.0f);
            }

            // GroundFlag is set only when creation returned an object.
            if(obj != null) {
                if(addY != 0) {
                    obj.GroundFlag = false;
                } else {
                    obj.GroundFlag = true;
                }
            }

            return obj;
        }

        /// <summary>
        /// Same height rules as the overload above. Here pos is a vector whose z is mirrored, size
        /// and scale pass through unchanged, and gravity is given explicitly. GroundFlag is not
        /// touched.
        /// </summary>
        public static FieldObject CreateObject(int key, int modelID, ObjectID obj, MapGimmickID gimID, Vector3 pos, float dir, Vector3 size, Vector3 scale, float addY, int markerID, bool gravityFlag, int shadowType, int fukidashiID, params float[] prop)
        {
            pos.z = YtoZ(pos.z);

            if(addY < 0) {
                pos.y = -(addY + 1.0f);
            } else {
                pos.y = GetGroundY(pos) + addY;
            }


            if(pos.y >= 9999) {
                pos.y = 1.0f + addY;
            }
            
            var chr = CreateObject(key, modelID, obj, gimID, pos,
                Quaternion.AngleAxis(dir, Vector3.up),
                size, scale, gravityFlag, markerID, (ShadowType)shadowType, fukidashiID, prop);
            if(chr != null) {
                SetMoveAngle(key, dir, 0.0f);
            }
            return chr;
        }

        /// <summary>
        /// Packs the arguments into ObjectInitData. AreaID comes from CurrentMap at the already
        /// converted position, so a map must be loaded.
        /// </summary>
        private static FieldObject CreateObject(int key, int modelID, ObjectID objID, MapGimmickID gimID, Vector3 pos, Quaternion rot, Vector3 size, Vector3 scale, bool gravityFlag, int markerID, ShadowType shadowType, int fukidashiID, params float[] prop)
        {
            return CreateObject(new ObjectInitData()
            {
                Key = key,
                ModelID = modelID,
                ObjectID = objID,
                GimmickID = gimID,
                Pos = pos,
                Rot = rot,
                Size = size,
                Scale = scale,
                GravityFlag = gravityFlag,
                MarkerID = markerID,
                ShadowType = shadowType,
                fukidashiID = fukidashiID,
                prop = prop,
                AreaID = CurrentMap.GetAreaID(pos)
            });
        }


        /// <summary>
        /// Chooses the FieldObject subtype from data.ObjectID and creates it under data.Key. It
        /// then copies the manager's layer onto it and runs Init with the same data. An exception
        /// during creation is logged with the key and makes the method return null before Init.
        /// </summary>
        private static FieldObject CreateObject(ObjectInitData data)
        {
            FieldObject obj;
            try {
                switch(data.ObjectID) {
                    // A new PlayerObject is made only when the key is free; either way the object
                    // used is the current Player. Resetting old_target and calling MiniMapCtrl(0)
                    // lets the camera target and minimap be set up again for the new player.
                    case ObjectID.Player:
                        old_target = -1;
                        try {
                            MiniMapCtrl(0);
                            if(Object(data.Key) == null) {
                                Player = Main.ObjectManager.CreateObject<PlayerObject>(data.Key);
                            }
                            obj = Player;
                        }
                        catch(System.Exception) {
                            obj = null;
                        }
                        break;

                    case ObjectID.Pendulum:
                        obj = Main.ObjectManager.CreateObject<PendulumObject>(data.Key);
                        break;
                    case ObjectID.Enemy:
                        obj = Main.ObjectManager.CreateObject<EnemyObject>(data.Key);
                        break;
                    case ObjectID.CollisionEvent:
                        obj = Main.ObjectManager.CreateObject<CollisionEventObject>(data.Key);
                        break;
                    case ObjectID.PushLadders:
                        obj = Main.ObjectManager.CreateObject<PushLaddersObject>(data.Key);
                        break;
                    case ObjectID.AddForce:
                        obj = Main.ObjectManager.CreateObject<AddForceObject>(data.Key);
                        break;
                    case ObjectID.RollingRock:
                        obj = Main.ObjectManager.CreateObject<RollingRockObject>(data.Key);
                        break;
                    case ObjectID.TriggerEvent:
                        obj = Main.ObjectManager.CreateObject<TriggerEventObject>(data.Key);
                        break;
                    case ObjectID.PushBox:
                        obj = Main.ObjectManager.CreateObject<PushBoxObject>(data.Key);
                        break;
                    case ObjectID.Ladders:
                        obj = Main.ObjectManager.CreateObject<LaddersObject>(data.Key);
                        break;
                    case ObjectID.HoldObject:
                        obj = Main.ObjectManager.CreateObject<HoldObject>(data.Key);
                        break;
                    case ObjectID.HoldLadders:
                        obj = Main.ObjectManager.CreateObject<HoldLadders>(data.Key);
                        break;
                    case ObjectID.Rope:
                        obj = Main.ObjectManager.CreateObject<RopeObject>(data.Key);
                        break;
                    case ObjectID.Coin:
                        obj = Main.ObjectManager.CreateObject<CoinObject>(data.Key);
                        break;
                    case ObjectID.TileMap:
                        obj = Main.ObjectManager.CreateObject<TiledMapObject>(data.Key);
                        break;
                    case ObjectID.MoveObject:
                        obj = Main.ObjectManager.CreateObject<MoveObject>(data.Key);
                        break;

                    // Any ObjectID without its own case becomes a TalkEventObject. Key 0 returns
                    // null before anything is made. An existing object under the key is reused and
                    // initialised again rather than duplicated. Key 9999 also resets old_target,
                    // since SetCameraTarget treats 9999 specially.
                    default:
                        if(data.Key == 0) { return null; }
                        if(data.Key == 9999) {
                            old_target = -1;
                        }

                        try {
                            if(Object(data.Key) == null) {
                                obj = Main.ObjectManager.CreateObject<TalkEventObject>(data.Key);
                            } else {
                                obj = Object(data.Key);
                            }
                        }
                        catch(System.Exception) {
                            obj = null;
                        }
                        break;
                }
            }
            catch(Exception e) {
                obj = null;
                Debug.LogError("### Error " + e.Message + " " + data.Key);
            }

            if(obj == null) { return null; }

            obj.gameObject.layer = Transform.gameObject.layer;
            obj.Init(data);
            return obj;
        }

        public static void DeleteObject(int key)
        {
            Main.ObjectManager.DeleteObject(key);
        }

        public static void DeleteAllObject()
        {
        }

        /// <summary>
        /// z is mirrored with the new map's depth because CurrentMap only switches inside
        /// TransistMapCore. With a new MaxZ of 30, z 5 gives 24.
        /// </summary>
        public static void TransistMap(int mapID, float x, float y, float z)
        {
            Main.TransistMapCore(mapID, new Vector3(x, y, YtoZ(mapID, z)));
        }

        /// <summary>
        /// CurrentMap is replaced before GetAreaID so the area comes from the new map. AreaID is
        /// stored on both the manager and MapObject before SetModel. MapObject must exist, which
        /// means SetMapObject has run.
        /// </summary>
        private void TransistMapCore(int mapID, Vector3 pos)
        {
            CurrentMap = DataTable.GetMapData(mapID);
            MapObject.MapData = CurrentMap;
            AreaID = MapObject.AreaID = CurrentMap.GetAreaID(pos);
            MapObject.SetModel(mapID);
        }

        /// <summary>
        /// Both TransistArea overloads take z as a map row; TransistAreaCore mirrors it.
        /// </summary>
        public static void TransistArea(Vector3 pos, float dir)
        {
            Main.TransistAreaCore(pos, Quaternion.AngleAxis(dir, Vector3.up));
        }

        public static void TransistArea(float x, float y, float z, float angle)
        {
            Main.TransistAreaCore(new Vector3(x, y, z), Quaternion.AngleAxis(angle, Vector3.up));
        }

        /// <summary>
        /// Stays on the current map and rebuilds its model with the same model ID for the new area.
        /// It then moves the player, places and resets the camera, and passes the new area ID to
        /// every object's OnChangeArea. Player and Camera must both be set.
        /// </summary>
        public void TransistAreaCore(Vector3 pos, Quaternion rot)
        {
            pos.z = YtoZ(pos.z);
            MapObject.AreaID = AreaID = CurrentMap.GetAreaID(pos);
            MapObject.SetModel(MapObject.ModelID);

            Player.OnAreaChange(pos, rot);
            Camera.SetPos();
            Camera.ResetPosition();

            var id = AreaID;
            foreach(var obj in Objects) {
                obj.OnChangeArea(id);
            }
        }

        public static void Transistreset()
        {
            Camera.ResetPosition();
        }

        public static void FieldMapDestroy()
        {
        }

        [Obsolete("", true)]
        private void CreateMapObject()
        {
        }

        /// <summary>
        /// Teardown signal for battle scenery. CreateBattleMapObject creates it when absent, and
        /// OnBattleEnd fires it and then nulls it, so each battle gets a new subject.
        /// </summary>
        public static UniRx.Subject<UniRx.Unit> BattleEnd;

        /// <summary>
        /// Instantiates each map piece under one parent placed at (-MaxX/2, -2, -MaxZ/2), so MaxX
        /// 20 and MaxZ 10 give (-10, -2, -5). Every transform of each piece moves to the 3D camera
        /// layer, and the parent is destroyed when BattleEnd fires. BattleEnd is created before the
        /// empty-data returns, so OnBattleEnd can still fire it.
        /// </summary>
        public static void CreateBattleMapObject(MapData data)
        {
            if(BattleEnd == null) {
                BattleEnd = new Subject<Unit>();
            }
            if(data == null) { return; }
            if(data.Objects == null) { return; }
            if(data.Objects.Length <= 0) { return; }

            var parent = new GameObject();
            parent.transform.position = new Vector3(-data.MaxX / 2.0f, -2, -data.MaxZ / 2.0f);
            data.Objects.ToObservable().Subscribe(x => {
                var mapObj = DataTable.GetMapObject(x.ID);
                var model = GameObject.Instantiate(mapObj, parent.transform);


                if(GSYS.assetBundleResources != null) {
                    GSYS.setMaterialsAssetBundleResources(model);
                }

                model.transform.localPosition = x.Pos;

                var trans = model.GetComponentsInChildren<Transform>();
                for(int i = 0; i < trans.Length; i++) {
                    trans[i].gameObject.layer = Glb.Wk.game_system.kp_3dcam_layer;
                }
            }).AddTo(Main);

            BattleEnd.Subscribe(_ => {
                GameObject.Destroy(parent);
            }).AddTo(Main);
        }

        /// <summary>
        /// After firing, the subject is dropped, so a second call without a new battle does
        /// nothing.
        /// </summary>
        public static void OnBattleEnd()
        {
            if(BattleEnd == null) {
                return;
            }

            BattleEnd.OnNext(Unit.Default);
            BattleEnd = null;
        }

        #region Camera
        /// <summary>
        /// Clears only old_target, so the next SetCameraTarget call retargets even for the same
        /// key.
        /// </summary>
        public static void CameraReset()
        {
            old_target = -1;
        }

        /// <summary>
        /// Binds the main camera. It adds MainCamera if missing, initialises it from DataTable,
        /// targets the player, and adds per-tick deferred positioning, a vignette following
        /// SightLevel and ActiveFlag, and ShowFlag following the projection. The object must
        /// already carry the vignette component. Each call adds these subscriptions to Main again.
        /// </summary>
        public static void SetCamera(GameObject obj)
        {
            Main.gcam = obj;

            var cam = Main.gcam.GetComponent<MainCamera>();
            if(cam == null) {
                cam = Main.gcam.AddComponent<MainCamera>();
            }
            Camera = cam;
            Camera.Init(DataTable.CameraOffset, DataTable.CameraSpeed);
            cam.SetTarget(Player, 0);
            FieldManager.UpdateStream.Subscribe(_ => {
                CameraPosSet();
            }).AddTo(Main);

            var aberration = Camera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
            aberration.enabled = true;
            Main.m_ActiveFlag.Subscribe(x => aberration.enabled = x).AddTo(Main);
            // Emits when SightLevel differs from the previous tick, and is shared so MiniMapCtrl
            // can subscribe to the same stream.
            Main.SightStream = FieldManager.UpdateStream.Select(_ => Main.SightLevel).DistinctUntilChanged().Share();
            Main.SightStream.Subscribe(_ => {
                FieldManager.UpdateStream.CurveStream(DataTable.GetAnimationCurve(1), 1.0f)
                .Lerp(aberration.intensity, Main.SightLevel).Subscribe(x => aberration.intensity = x).AddTo(aberration);
            }).AddTo(Camera);

            var view = Camera.GetComponent<Camera>();
            // Perspective shows field objects and orthographic hides them. Because it only emits
            // on a projection change, ShowFlag set elsewhere is kept until the projection changes.
            FieldManager.UpdateStream.Select(_ => !view.orthographic).DistinctUntilChanged().Subscribe(x => ShowFlag = x).AddTo(Main);


        }

        /// <summary>
        /// Runs every tick from SetCamera. While a countdown is pending it subtracts
        /// camera_set_pos_flg_cnt_sub, and at zero or below it applies the stored flag, position
        /// and rotation once and clears them. A count of 3 therefore needs three ticks, each
        /// preceded by CameraPosSetCntCtrl.
        /// </summary>
        public static void CameraPosSet()
        {
            if(Main.camera_set_pos_flg_cnt > 0) {
                Main.camera_set_pos_flg_cnt -= camera_set_pos_flg_cnt_sub;
                if(Main.camera_set_pos_flg_cnt <= 0) {
                    Main.camera_set_pos_flg = Main.camera_next_set_pos_flg;
                    if(Main.camera_set_position != null) {
                        FieldManager.Camera.transform.position = (Vector3)Main.camera_set_position;
                        Main.camera_set_position = null;
                    }
                    if(Main.camera_set_rotation != null) {
                        FieldManager.Camera.transform.rotation = ((Quaternion)Main.camera_set_rotation);
                        Main.camera_set_rotation = null;
                    }
                }
                camera_set_pos_flg_cnt_sub = 0;
            } else if(Main.camera_set_pos_flg) {

            }
        }

        public static void CameraPosSetCntCtrl()
        {
            camera_set_pos_flg_cnt_sub = 0;
            if(Main.camera_set_pos_flg_cnt > 0) {
                camera_set_pos_flg_cnt_sub = 1;
            }
        }

        public static void PlayerSet(PlayerObject obj)
        {
            Player = obj;
        }

        /// <summary>
        /// A request for the animation already recorded as last played is skipped, so repeated
        /// calls do not restart it. "Reset" asked for twice becomes "Idle". When trg is false,
        /// SetAnimation gets true as its second argument.
        /// </summary>
        public static void ObjectAnimeSet(int charaID, string anime, bool trg = true)
        {

            if(Object(charaID) != null) {
                if(Object(charaID).last_anime_id == "Reset" && anime == "Reset") {
                    anime = "Idle";
                }

                if(Object(charaID).last_anime_id != anime) {
                    if(!trg) {
                        Object(charaID).SetAnimation(anime, true);
                    } else {
                        Object(charaID).SetAnimation(anime);
                    }
                }
            }
        }

        public static void ObjectAnimeReset(int charaID)
        {
            if (Object(charaID) != null) {
                Object(charaID).ResetAnimator();
            }
        }

        /// <summary>
        /// Moves a character vertically through a displacement. A negative high_add sets y to
        /// -high_add, so -2 gives 2. A high of 9999 uses the ground height plus high_add, grounding
        /// the object only when high_add is 0. Otherwise y = high + high_add. x and z do not
        /// change: ObjectPosGet mirrors z and the line below mirrors it back, so their deltas are
        /// 0. The key must exist.
        /// </summary>
        public static void ObjectPosHigh(int charaID, float high, float high_add, float time = 0)
        {
            var pos = ObjectPosGet(charaID);


            if(speed_max_cnt > 0) {
                time = 0;
            }

            pos.z = YtoZ(pos.z);
            var _nowpos = pos;
            Object(charaID).GroundFlag = false;

            if(high_add < 0) {
                _nowpos.y = -high_add;
            } else if((int)high == 9999) {
                float y = GetGroundY(charaID) + high_add;
                _nowpos.y = y;

                if(high_add == 0) {
                    Object(charaID).GroundFlag = true;
                }
            } else {
                float y = high + high_add;
                _nowpos.y = y;
            }

            var x = _nowpos.x - pos.x;
            var y_ = _nowpos.y - pos.y;
            var z = _nowpos.z - pos.z;

            Object(charaID).SetMovePos(new Vector3(x, y_, z), time);
        }

        /// <summary>
        /// Teleports a character with a time-0 displacement and optionally turns it. 9999 in x or
        /// dir skips the position or angle part, and 9999 in y means ground height. x = z = 0 hides
        /// the object: it is deactivated, y becomes 0, its direction lock is released and
        /// OnNextFlag is cleared. If the hidden object is 9999, the camera moves to key 0 first.
        /// Returns 1 when a turn was issued.
        /// </summary>
        public static int ObjectPosSet(int charaID, float x, float y, float z, float dir, float dir_spd = 0)
        {
            int backFlag = 0;
            var chr = Object(charaID);
            if(chr == null) {
                return backFlag;
            }

            if(dir != 9999) {
                // Brings dir below 360 by repeated subtraction, so 450 becomes 90; negative values
                // are left as they are.
                for(; dir >= 360; ) {
                    dir -= 360;
                }
            }

            if(x != 9999) {
                if(x == 0.0f && z == 0.0f) {
                    if(charaID == 9999) {
                        SetCameraTarget(0);
                    }
                    chr.SetActive(false);
                    y = 0;
                } else {
                    z = YtoZ(z);
                }

                if(x == 0.0f && z == 0.0f) {
                    SetDirLock(charaID, false);
                }


                var _pos = new Vector3(x, y, z);
                // A y of 9999 also makes the ground probe start at height 9999 and reach down 9999
                // units.
                if(y == 9999) {
                    _pos.y = GetGroundY(_pos);
                }
                // SetMovePos takes a displacement, so the target minus the current position is
                // passed.
                chr.SetMovePos(_pos - chr.Position, 0.0f);
                chr.OnNextFlag = !(x == 0.0f && z == 0.0f);
            }

            if(dir != 9999) {
                if(speed_max_cnt > 0) {
                    dir_spd = 0;
                }

                backFlag = SetMoveAngle(charaID, dir, dir_spd);
            }
            return backFlag;
        }

        /// <summary>
        /// Position in map coordinates, with z mirrored and x and y as in the world. A missing key
        /// gives the origin. ObjectPosGet3D returns the unconverted world position instead.
        /// </summary>
        public static Vector3 ObjectPosGet(int charaID)
        {
            if(Object(charaID) != null) {
                var pos = Object(charaID).Position;
                pos.z = YtoZ(pos.z);
                return pos;
            }
            return new Vector3(0.0f, 0.0f, 0.0f);
        }

        public static Vector3 ObjectPosGet3D(int charaID)
        {
            if(Object(charaID) != null) {
                var pos = Object(charaID).Position;
                return pos;
            }
            return new Vector3(0.0f, 0.0f, 0.0f);
        }

        public static float ObjectAngleGet(int charaID)
        {
            if(Object(charaID) != null) {
                return Object(charaID).AngleY;
            }
            return 0.0f;
        }

        /// <summary>
        /// Reads the Euler y of the live rotation, in the range 0 to 360, rather than the object's
        /// AngleY property.
        /// </summary>
        public static float ObjectAngleGetL(int charaID)
        {
            if(Object(charaID) != null) {
                return Object(charaID).Rotation.eulerAngles.y;                  //      入力値をオイラー角に変換し、その成分を返す。
            }
            return 0.0f;
        }

        /// <summary>
        /// Returns an offset, not a position: the object's forward with z negated into map
        /// orientation, times dis. Forward (0,0,1) with dis 2 gives (0,0,-2).
        /// </summary>
        public static Vector3 ObjectPosForwardGet(int charaID, float dis)
        {
            if(Object(charaID) != null) {
                var pos = Object(charaID).forward;
                pos.z = pos.z * -1;
                pos = pos * dis;
                return pos;
            }
            return new Vector3(0.0f, 0.0f, 0.0f);
        }

        public static bool ObjectIsMove(int charaID)
        {
            if(Object(charaID) != null) {
                return Object(charaID).MoveFlag;
            }
            return false;
        }

        public static bool ObjectIsRotate(int charaID)
        {
            if(Object(charaID) != null) {
                return Object(charaID).RotFlag;
            }
            return false;
        }

        /// <summary>
        /// Setting the cached offsets to -9999 makes the next SetCameraOffset call differ from
        /// them, so it is never skipped as a repeat. cnt 0 applies the flag, position and rotation
        /// at once. cnt &gt; 0 stores them for CameraPosSet to apply when the countdown ends.
        /// </summary>
        public static void CameraSetPosFlg(bool value, int cnt = 0, Vector3? pos = null, Quaternion? rot = null)
        {
            FieldManager.set_camera_ofsx = -9999;
            FieldManager.set_camera_ofsy = -9999;
            FieldManager.set_camera_ofsz = -9999;
            Main.camera_set_pos_flg_cnt = cnt;
            Main.camera_set_position = pos;
            Main.camera_set_rotation = rot;
            if(cnt == 0) {
                Main.camera_set_pos_flg = value;
                if(pos != null) {
                    FieldManager.Camera.transform.position = (Vector3)pos;
                }
                if(rot != null) {
                    FieldManager.Camera.transform.rotation = ((Quaternion)rot);
                }
            } else {
                Main.camera_next_set_pos_flg = value;
            }
        }

        public static bool CameraGetPosFlg()
        {
            return Main.camera_set_pos_flg;
        }

        /// <summary>
        /// Needs the camera to have a target; the target's key is returned.
        /// </summary>
        public static int GetCameraTarget()
        {
            return Camera.TargetObject.Key;
        }

        public static void MapSetShow(bool active)
        {
        }
        #endregion

        /// <summary>
        /// Takes z as a map row and mirrors it before the area lookup.
        /// </summary>
        public static int GetMapArea(Vector3 pos)
        {
            pos.z = YtoZ(pos.z);
            return CurrentMap.GetAreaID(pos);
        }

        //YをZに
        public static float YtoZ(float y)
        {
            // Mirrors a coordinate across the map depth: row 0 becomes MaxZ - 1 and the reverse.
            // With MaxZ 32, y 5 gives 26, and applying it twice returns the input, so the same
            // call converts in both directions. It reads CurrentMap.
            return CurrentMap.MaxZ - 1 - y;
        }

        /// <summary>
        /// Same mirror using another map's depth, for converting before CurrentMap is switched.
        /// </summary>
        public static float YtoZ(int mapID, float y)
        {
            return DataTable.GetMapData(mapID).MaxZ - 1 - y;
        }

        //特殊シェーダ設定
        [SerializeField]
        private bool m_UseUnlitShaderFlag = false;
        public static bool UseUnlitShaderFlag
        {
            get
            {
                return Main.m_UseUnlitShaderFlag;
            }
            set
            {
                Main.m_UseUnlitShaderFlag = value;
            }
        }
        public static void SetShaderFlag(bool flag)
        {
            UseUnlitShaderFlag = flag;
        }

        public static void SetEventHit(bool value)
        {

        }

        /// <summary>
        /// Builds a jump from map offsets. The landing's world z is found by adding nextZ to the
        /// map row and mirroring back. nextY is an absolute height, or 9999 for the ground probed
        /// down from height 9999 at the landing, and it is turned into a rise from the current y.
        /// With current y 1 and ground at 3 below the landing, the rise is 2. Both the landing and
        /// apex z offsets are negated for world space.
        /// </summary>
        public static void SetJumpMovePos(int charaID, float nextX, float nextY, float nextZ, float topX, float topY, float topZ, float time)
        {
            Vector3 pos = ObjectPosGet(charaID);
            var y = pos.y;

            pos.x = pos.x + nextX;
            pos.z = pos.z + nextZ;
            pos.z = YtoZ(pos.z);
            pos.y = 9999;

            if(nextY == 9999) {
                pos.y = GetGroundY(pos) - y;
            } else {
                pos.y = nextY - y;
            }
            nextY = pos.y;
            Object(charaID).SetJumpMovePos(new Vector3(nextX, nextY, -nextZ), new Vector3(topX, topY, -topZ), time);
        }

        /// <summary>
        /// Relative move in map coordinates whose duration grows with distance. nextY of 9999 means
        /// "drop to the ground", measured under the current position. Objects with GroundFlag off
        /// get no vertical change. The key must exist.
        /// </summary>
        public static void SetMovePos(int charaID, float nextX, float nextY, float nextZ, float time)
        {
            // Durations below 0.1, negative ones included, snap instantly and follow the ground.
            if(time < 0.1f) {
                time = 0;
                nextY = 9999;
            }

            if(Object(charaID) == null) {
                return;
            }

            if(speed_max_cnt > 0) {
                // While speed_max_cnt is active only keys 0 and 9999 snap; other characters keep
                // their timing.
                if(charaID == 0 || charaID == 9999) {
                    time = 0;
                }
            }

            if(time >= 0) {
                float len;
                float lenx = nextX;
                if(lenx < 0) {
                    lenx = lenx * -1.0f;
                }
                float lenz = nextZ;
                if(lenz < 0) {
                    lenz = lenz * -1.0f;
                }
                float leny;
                if(nextY != 9999) {
                    leny = nextY;
                    if(leny < 0) {
                        leny = leny * -1.0f;
                    }
                } else {
                    leny = 0;
                }


                // Length is the horizontal distance plus the absolute vertical change, so nextX 3,
                // nextZ 4 and nextY -2 give 5 + 2 = 7.
                len = (float)System.Math.Sqrt(lenx * lenx + lenz * lenz);
                len = len + leny;

                // time acts as seconds per unit of length. Lengths under 1 count as 1, near-zero
                // moves take 0.1, and the result never drops below 0.1. For example, time 0.5 with
                // length 7 gives 3.5.
                if(time > 0.1f) {
                    if(len < 0.1f) {
                        time = 0.1f;
                    } else {
                        if(len < 1.0f) {
                            len = 1.0f;
                        }
                        time = time * len;
                    }

                    if(time < 0.1f) {
                        time = 0.1f;
                    }
                }



                if(nextY == 9999) {
                    var pos = ObjectPosGet(charaID);
                    float sety = GetGroundY(charaID);
                    nextY = sety - pos.y;
                }
                // Map z runs opposite to world z, so the offset is negated.
                nextZ = nextZ * -1;

                if(!Object(charaID).GroundFlag) {
                    nextY = 0;
                }

                Object(charaID).SetMovePos(new Vector3(nextX, nextY, nextZ), time);
            } else {
                var pos = ObjectPosGet(charaID);
                pos.x = pos.x + nextX;

                if(Object(charaID).GroundFlag) {
                    if(nextY == 9999) {
                        pos.y = GetGroundY(charaID);
                    } else {
                        pos.y = pos.y + nextY;
                    }
                }

                pos.z = pos.z + nextZ;
                Object(charaID).SetMovePos(pos, 0.0f);
                ObjectPosSet(charaID, pos.x, pos.y, pos.z, 9999, 0.0f);
            }
        }

        public static void SetMoveAngleAddInit()
        {
            turn_add = 1;
        }

        /// <summary>
        /// 0 is ignored, so the previous direction choice stays in force.
        /// </summary>
        public static void SetMoveAngleAdd(int add)
        {
            if(add != 0) {
                turn_add = add;
            }
        }

        public static void ObjectTurnLogInit(int charaID)
        {
            if(Object(charaID) == null) { return; }

            Object(charaID).InitLastAng();
        }

        /// <summary>
        /// Turns a character toward the absolute angle dir and returns 1 when a rotation was
        /// issued. It returns 0 when the direction is locked, a rotation is running, or the last
        /// angle already equals dir. The key must exist.
        /// </summary>
        public static int SetMoveAngle(int charaID, float dir, float time)
        {
            int backFlag = 0;

            if(Object(charaID).DirLockFlag) {
                return backFlag;
            }

            if(ObjectIsRotate(charaID)) {
                return backFlag;
            }

            float angle = Object(charaID).GetLastAng();
            if(angle == dir) {
                return backFlag;
            }

            // length and length2 are the two ways round the circle, truncated to whole degrees.
            // Going from 350 to 10 gives 340 one way and 20 the other.
            if(angle >= 0 && dir != 9999) {
                int length;
                int length2;

                if(angle > dir) {
                    length = (int)(angle - dir);
                    length2 = (int)(360 - angle + dir);

                } else {
                    length = (int)(dir - angle);
                    length2 = (int)(360 - dir + angle);

                }

                // When both arcs are equal, as in a 180° turn, the object is first set one degree
                // off according to turn_add, so the following rotation takes a definite side; time
                // is multiplied by 1.5.
                if(length == length2) {
                    var work = angle;
                    time *= 1.5f;

                    if(turn_add == 1) {
                        work = angle + 1;
                    } else if(turn_add == 2) {
                        work = angle - 1;
                    }

                    // Keeps the nudged angle within 0 to 360, so 0 - 1 becomes 359.
                    if(work < 0) {
                        work += 360;
                    } else if(work >= 360) {
                        work -= 360;
                    }

                    if(work != angle) {
                        Object(charaID).SetMoveRot(Quaternion.AngleAxis(work, Vector3.up), 0, -1);
                    }
                }


                if(speed_max_cnt > 0) {
                    time = 0;
                }


                if(time != 0) {
                    int turnlen = length;
                    if(turnlen > length2) {
                        turnlen = length2;
                    }

                    // Scales time by the shorter arc in rounded quarter turns: (arc + 45) / 90 in
                    // integer math. 100° gives 1, 135° gives 2, and 30° gives 0, which leaves time
                    // as it was. A 180° turn at time 1 becomes 1.5 and then 3.
                    turnlen = (turnlen + 45) / 90;

                    if(turnlen > 0) {
                        time *= turnlen;
                    }
                }
            }

            // A last angle of -1 means no previous angle, so the turn is instant.
            if(angle == -1) {
                time = 0;
            }

            Object(charaID).SetMoveRot(Quaternion.AngleAxis(dir, Vector3.up), time, dir);
            backFlag = 1;
            return backFlag;
        }

        public static void SetMoveScale(int charaID, float scaleX, float scaleY, float scaleZ, float time)
        {
            Object(charaID).SetMoveScale(new Vector3(scaleX, scaleY, scaleZ), time);
        }

        /// <summary>
        /// The rotation is read before SetModel and written back after, keeping the facing across
        /// the model swap. The new model's transforms are then moved to the 3D camera layer.
        /// </summary>
        public static void ChangeModel(int key, int modelID)
        {
            if(Object(key) == null) {
                return;
            }

            var rot = Object(key).Rotation;
            Object(key).SetModel(modelID);
            Object(key).Rotation = rot;
            var chr = Object(key).Model.GetComponentsInChildren<Transform>();
            for(int l = 0; l < chr.Length; l++) {
                chr[l].gameObject.layer = Glb.Wk.game_system.kp_3dcam_layer;
            }
        }

        /// <summary>
        /// Returns the previous lock state. A nonzero chk only queries it, and a missing key
        /// returns false.
        /// </summary>
        public static bool SetDirLock(int charaID, bool flag, int chk = 0)
        {
            if(Object(charaID) != null) {
                bool work = Object(charaID).DirLockFlag;

                if(chk == 0) {
                    Object(charaID).DirLockFlag = flag;
                }
                return work;
            }
            return false;
        }

        public static void SetActive(int charaID, bool flag)
        {
            var obj = Object(charaID);
            if(obj != null) {
                obj.SetActive(flag);
            }
        }

        /// <summary>
        /// Only tests that the key exists; no area is compared.
        /// </summary>
        public static bool AreaCheck(int charaID)
        {
            var chara = Object(charaID);
            if(chara != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts the character into the current area and activates it.
        /// </summary>
        public static void SetAreaNow(int charaID)
        {
            var chara = Object(charaID);
            if(chara != null) {
                chara.AreaID = AreaID;
                chara.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The object is active only while its new area matches the current AreaID.
        /// </summary>
        public static void SetAreaID(int charaID, int areaID)
        {
            var chara = Object(charaID);
            if(chara != null) {
                chara.AreaID = areaID;
                chara.gameObject.SetActive(chara.AreaID == AreaID);
            }
        }

        /// <summary>
        /// On gives white at 0.25 alpha and off gives fully transparent black, applied to every
        /// object.
        /// </summary>
        public static void SetStencil(bool value)
        {
            var color = value ? new Color(1, 1, 1, 0.25f) : new Color(0, 0, 0, 0);
            foreach(var obj in Objects) {
                obj.SetStencilColor(color);
            }
        }

        public static void SetStencil(int charaID, bool value)
        {
            var obj = Object(charaID);
            if(obj == null) {
                return;
            }
            var color = value ? new Color(1, 1, 1, 0.25f) : new Color(0, 0, 0, 0);
            obj.SetStencilColor(color);
        }

        /// <summary>
        /// Values strictly between 0 and 1 are remapped to 0.3 + 0.8·v, so 0.5 becomes 0.7 and 0.9
        /// becomes 1.02. 0 and 1 pass unchanged, and the change is applied at once. The
        /// three-argument overload uses the same remap with a fade time.
        /// </summary>
        public static void SetAlpha(int charaID, float value)
        {
            if(value < 1 && value > 0) {
                value = value * 0.8f + 0.3f;
            }

            Object(charaID).SetMoveAlpha(value, 0);
        }

        public static float GetAlpha(int charaID)
        {
            return (Object(charaID).Alpha);
        }

        public static void SetHitBoxSize(int charaID,float scale)
        {
            var obj = Object(charaID);
            if(obj != null) {
                var size = Vector3.one * scale;
                obj.SetHitBoxSize(size);
            }
        }

        public static void SetAlpha(int charaID, float value, float time)
        {
            if(value < 1 && value > 0) {
                value = value * 0.8f + 0.3f;
            }

            Object(charaID).SetMoveAlpha(value, time);
        }

        public static void SetShadow(int charaID, bool value)
        {
        }

        public static void SetMoveCurve(int charaID, int id)
        {
        }

        public static void SetRotCurve(int charaID, int id)
        {
        }

        public static void SetScaleCurve(int charaID, int id)
        {
        }

        public static void SetAlphaCurve(int charaID, int id)
        {
        }

        public static void SetAnimationBone(int charaID, int targetCharaID, int ID, float time)
        {

        }

        public static void ResetAnimationBone(int charaID, int ID, float time)
        {
        }

        public static void SetEffect(int charaID, int modelID, float x, float y, float z, float addY)
        {
            Object(charaID).SetEffect(modelID, new Vector3(x, y, z), addY, -1);
        }

        public static void ClearEffect(int charaID, float time = 0)
        {
            Object(charaID).DeleteEffect(time);
        }

        public static float GetAngle(int charaID)
        {

            return Object(charaID).AngleY;
        }

        public static void SetGroundFlag(int charaID, bool value)
        {
            Object(charaID).GroundFlag = value;
        }

        public static bool GetIsGround(int charaID)
        {
            return Object(charaID) != null && Object(charaID).isGround;
        }

        public static void SetShadowScale(int charaID, float value)
        {
            Object(charaID).SetShadowScale(value);
        }

        /// <summary>
        /// Retargets only when the key differs from old_target and exists. For key 9999 it first
        /// places that object, facing 0, on the ground under key 0's position. If SetTarget throws,
        /// old_target is reset so the next call tries again.
        /// </summary>
        public static void SetCameraTarget(int charaID, float time = 0)
        {
            if(old_target == charaID) {
                return;
            }
            if(Object(charaID) == null) { return; }
            old_target = charaID;
            if(charaID == 9999 && Object(0) != null) {
                var pos02 = ObjectPosGet(0);
                pos02.y = GetGroundY(0);
                ObjectPosSet(charaID, pos02.x, pos02.y, pos02.z, 0, 0);
            }

            if(speed_max_cnt > 0) {
                time = 0;
            }

            try {
                Camera.SetTarget(Main.ObjectManager.GetObject(charaID), time);
            }
            catch(System.Exception) {
                old_target = -1;
            }
        }

        /// <summary>
        /// Last offset given to SetCameraOffset, in its encoded form. It is compared to skip
        /// repeated calls and used to measure how far the next change moves.
        /// </summary>
        public static float set_camera_ofsx = 0;
        public static float set_camera_ofsy = 0;
        public static float set_camera_ofsz = 0;
        /// <summary>
        /// Returns false for a repeat of the cached offset. A component of 100 or more encodes a
        /// negative: 103 means -3. The decoded value is doubled and divided by 10, so 5 reaches the
        /// camera as 1.0. Every applied call also resets field of view to 30.
        /// </summary>
        public static bool SetCameraOffset(float x, float y, float z, float time = 0)
        {
            if(x == set_camera_ofsx && y == set_camera_ofsy && z == set_camera_ofsz) {
                return false;
            }
            if(speed_max_cnt > 0) {
                time = 0;
            }

            // For times of 0.8 or more, the duration scales with the size of the change, measured
            // on the encoded values.
            if(time >= 0.8f) {
                float lenx = set_camera_ofsx - x;
                if(lenx < 0)
                    lenx = lenx * -1.0f;
                float leny = set_camera_ofsy - y;
                if(leny < 0)
                    leny = leny * -1.0f;
                float lenz = set_camera_ofsz - z;
                if(lenz < 0)
                    lenz = lenz * -1.0f;
                // After these comparisons lenmax holds the smallest per-axis difference and lenmin
                // the largest. Their sum, capped at 30, is divided by 24 and then multiplied by
                // 1.2. Going from (0,0,0) to (6,12,0) at time 1 gives 12 / 24 × 1.2 = 0.6.
                float lenmax = lenx;
                float lenmin = lenx;

                if(lenmax > leny)
                    lenmax = leny;
                if(lenmax > lenz)
                    lenmax = lenz;
                if(lenmin < leny)
                    lenmin = leny;
                if(lenmin < lenz)
                    lenmin = lenz;

                lenmin += lenmax;
                if(lenmin > 0.0f) {
                    if(lenmin >= 30.0f)
                        lenmin = 30.0f;
                    time = time * (lenmin / 24.0f);
                }

                time = time * 1.2f;
            }
            set_camera_ofsx = x;
            set_camera_ofsy = y;
            set_camera_ofsz = z;

            if(x >= 100) {
                x = (x - 100) * -1;
            }
            if(y >= 100) {
                y = (y - 100) * -1;
            }
            if(z >= 100) {
                z = (z - 100) * -1;
            }

            SetCameraZoom(30.0f);
            float def_toriatu = 2.0f;
            x = x * def_toriatu;
            y = y * def_toriatu;
            z = z * def_toriatu;

            try {
                Camera.SetOffset(new Vector3(x / 10.0f, y / 10.0f, z / 10.0f), time);
            }
            catch(System.Exception) {

            }
            return true;
        }

        public static bool IsCameraOffset()
        {
            return Camera.LerpFlag;
        }

        public static void SetCameraTargetOffset(float x, float y, float z)
        {
            Camera.TargetOffset = new Vector3(x, y, z);
        }

        public static void SetAnimationInt(int charaID, int animKey, int value)
        {
        }

        public static void SetAnimationFloat(int charaID, int animKey, float value)
        {
        }

        public static void SetAnimationBool(int charaID, int animKey, bool value)
        {
            Object(charaID).SetAnimation(animKey, value);
        }

        public static void SetAnimationTrigger(int charaID, int animKey)
        {
            Object(charaID).SetAnimation(animKey);
        }

        public static void SetCameraZoom(float zoom)
        {
            var cam = Camera.GetComponent<Camera>();
            cam.fieldOfView = zoom;
        }

        public static Vector3 GetCameraPosition()
        {
            return Camera.NowPosition;
        }

        public static Quaternion GetCameraRotation()
        {
            return Camera.NowRotation;
        }

        public static void CameraJmpTarget()
        {
            Camera.CameraJmpTarget();
        }

        public static void OnActionButton()
        {

            Main.m_ButtonStream.OnNext(Unit.Default);
        }

        public static void OnJumpButton()
        {
            Main.m_JumpButtonStream.OnNext(Unit.Default);
        }

        public static int GetEnemyID(out int backFlag)
        {
            backFlag = 0;
            return Player.GetEnemyID(out backFlag);
        }

        /// <summary>
        /// Short-lived queue: InitHitCharaData removes each entry on the frame after it is added.
        /// Subscribers must react through ObserveAdd or read the collection within that frame.
        /// </summary>
        [SerializeField]
        private ReactiveCollection<HitCharaData> m_HitCharaData;
        public static ReactiveCollection<HitCharaData> HitCharaData { get { return Main.m_HitCharaData; } }

        /// <summary>
        /// Per-tick caches for GetCharaID: null means not yet computed this tick and -1 means none
        /// was found. OnNext clears both at the start of each tick.
        /// </summary>
        public int? TalkCharaID = null;
        public int? HitCharaID = null;

        public static bool DamageTileFlag = false;

        public void InitHitCharaData()
        {
            m_HitCharaData = new ReactiveCollection<HitCharaData>();
            m_HitCharaData.ObserveAdd().Subscribe(x => {
                Observable.NextFrame().Subscribe(_ => {
                    m_HitCharaData.Remove(x.Value);
                });
            }).AddTo(Main);
        }

        public static Vector3 GetGroundPos(Ray ray)
        {
            bool isHit;
            return GetGroundPos(ray, out isHit);
        }

        /// <summary>
        /// Projects a ray onto the horizontal plane at the player's height. The projected point is
        /// origin + t·direction with t = (k - up·origin) / (up·direction). From there it probes 100
        /// units down for ground, or 100 up when nothing is below. isHit reports whether either
        /// probe hit.
        /// </summary>
        public static Vector3 GetGroundPos(Ray ray, out bool isHit)
        {
            Vector3 pos = Player.Position;
            var nor = Vector3.up;
            var k = Vector3.Dot(pos, nor);
            var P0 = ray.origin;
            // With origin y 10, direction (0,-1,1) and the player at y 2, t = (2 - 10) / -1 = 8,
            // giving origin + (0,-8,8).
            var v0 = P0 + (k - Vector3.Dot(nor, P0)) / Vector3.Dot(nor, ray.direction) * ray.direction;
            var seg = new Segment3(v0, Vector3.down * 100.0f);

            var hitData = GetHitGround(seg, MeshType.Ground, Player.Key);
            if(hitData.isHit == false) {
                seg.v = Vector3.up * 100.0f;
                hitData = GetHitGround(seg, MeshType.Ground, Player.Key);
            }

            isHit = hitData.isHit;
            return hitData.pos;
        }

        /// <summary>
        /// A hit along the ray counts only if it is also the character GetCharaID(true) returns as
        /// the current talk target; anything else gives -1.
        /// </summary>
        public static int GetCharaID(Ray ray)
        {
            var seg = new Segment3(ray);

            var eventHit = GetEventData(seg, MeshType.Object, Player.Key);

            if(!eventHit.isHit) {
                return -1;
            }
            if(eventHit.Key == GetCharaID(true)) {
                return eventHit.Key;
            }

            return -1;
        }

        /// <summary>
        /// forwardFlag true finds the talk target along the player's search segment. forwardFlag
        /// false finds the character the player's box touches, reported once per contact. Both need
        /// a player, go through gameSystem.event_chr_hit, and cache their answer in TalkCharaID or
        /// HitCharaID until OnNext clears it.
        /// </summary>
        public static int GetCharaID(bool forwardFlag = true)
        {
            if(forwardFlag) {
                if(Main.TalkCharaID != null) {
                    return (int)Main.TalkCharaID;
                }

                if(!Player.TalkCheck) {
                    Main.TalkCharaID = -1;
                    return -1;
                }

                var eventHit = GetEventData(Player.SearchSegment, (MeshType)20, Player.Key);

                if(!eventHit.isHit) {
                    Main.TalkCharaID = -1;
                    return -1;
                }

                if(!gameSystem.event_chr_hit(eventHit.Key)) {
                    Main.TalkCharaID = -1;
                    return -1;
                }
                // Accepted as a talk target if it is a talk event, or if it has a gimmick whose
                // CheckGimmick is false.
                if(eventHit.ObjectID == ObjectID.TalkEvent
                    || (eventHit.GimID != 0 && !ActionCheck(eventHit))) {
                    Main.TalkCharaID = eventHit.Key;
                    return eventHit.Key;
                }
                Main.TalkCharaID = -1;
                return -1;
            } else {
                if(Main.HitCharaID != null) {
                    return (int)Main.HitCharaID;
                }

                if(!Player.TalkCheck) {
                    Main.HitCharaID = -1;
                    return -1;
                }

                var boxHit = GetEventData(Player.Box, (MeshType)20, Player.Key);
                // A miss returns -1 without caching, so later calls in the same tick test the box
                // again.
                if(!boxHit.isHit) {
                    return -1;
                }
                // A key equal to PrevCharaID returns -1, so a character is reported once per
                // contact until OnNext resets PrevCharaID.
                if(Main.PrevCharaID != boxHit.Key) {
                    if(!gameSystem.event_chr_hit(boxHit.Key)) {

                        if(boxHit.Key == -1) {
                            Main.PrevCharaID = boxHit.Key;
                        }
                        Main.HitCharaID = -1;
                        return -1;
                    }

                    Main.PrevCharaID = boxHit.Key;
                    Main.HitCharaID = Main.PrevCharaID;
                    return Main.PrevCharaID;
                }

                Main.HitCharaID = -1;
                return -1;
            }
        }

        public static bool GetDamageTile()
        {
            return DamageTileFlag;
        }

        public static bool ActionCheck(HitObjectData data)
        {
            return CheckGimmick(data.GimID);
        }

        /// <summary>
        /// Scans every object except the caller's key and keeps the hit with the smallest L,
        /// starting from HitObjectData.Null. GetNextX and GetNextZ wrap the winner with its object
        /// and TileType.NONE, while GetNextY returns the object's hit data unchanged.
        /// </summary>
        public static HitObjectData GetNextX(HitCheckData data)
        {
            var _data = HitObjectData.Null;
            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == data.Key) {
                    continue;
                }

                var hitData = flist[i].GetHitX(data);
                if(hitData.isHit && _data.L > hitData.L) {
                    _data = new HitObjectData(flist[i], hitData, TileType.NONE);
                }
            }

            return _data;
        }

        public static HitObjectData GetNextZ(HitCheckData data)
        {
            var _data = HitObjectData.Null;

            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == data.Key) {
                    continue;
                }
                var hitData = flist[i].GetHitZ(data);
                if(hitData.isHit && _data.L > hitData.L) {
                    _data = new HitObjectData(flist[i], hitData, TileType.NONE);
                }
            }
            return _data;
        }

        public static HitObjectData GetNextY(HitCheckData data)
        {
            var _data = HitObjectData.Null;

            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == data.Key) {
                    continue;
                }
                var hitData = flist[i].GetHitY(data);
                if(hitData.isHit && _data.L > hitData.L) {
                    _data = hitData;
                }
            }
            return _data;
        }

        /// <summary>
        /// Same smallest-L scan over event meshes, for a segment here and for a box in the overload
        /// below.
        /// </summary>
        public static HitObjectData GetEventData(Segment3 seg, MeshType type, int key)
        {
            var backdat = HitObjectData.Null;
            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == key) {
                    continue;
                }
                var dat = flist[i].GetEventData(seg, type);
                if(dat.isHit && backdat.L > dat.L) {
                    backdat = dat;
                }
            }
            return backdat;
        }

        public static HitObjectData GetEventData(Box box, MeshType type, int key)
        {
            var backdat = HitObjectData.Null;
            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == key) {
                    continue;
                }
                var dat = flist[i].GetEventData(box, type);
                if(dat.isHit && backdat.L > dat.L) {
                    backdat = dat;
                }
            }
            return backdat;
        }

        /// <summary>
        /// Probes straight down from pos with an unbounded length.
        /// </summary>
        public static HitObjectData GetHitGround(Vector3 pos, MeshType type, int key)
        {
            var seg = new Segment3(pos, Vector3.down * float.MaxValue);
            return GetHitGround(seg, type, key);
        }

        public static HitObjectData GetHitGround(Segment3 seg, MeshType type, int key)
        {
            var backdat = HitObjectData.Null;
            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == key) {
                    continue;
                }
                var dat = flist[i].GetGroundData(seg, type);
                if(dat.isHit && backdat.L > dat.L) {
                    backdat = dat;
                }


            }
            return backdat;
        }

        public static HitObjectData GetHitWall(Segment3 seg,MeshType type, int key)
        {
            var backdat = HitObjectData.Null;
            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == key) {
                    continue;
                }
                var dat = flist[i].GetWallData(seg, type);
                if(dat.isHit && backdat.L > dat.L) {
                    backdat = dat;
                }
            }
            return backdat;
        }

        /// <summary>
        /// Same scan as the overload above, passing a size to each object's wall test.
        /// </summary>
        public static HitObjectData GetHitWall(Segment3 seg, Vector3 size, MeshType type, int key)
        {
            var backdat = HitObjectData.Null;
            var flist = Objects;
            for(int i = 0; i < flist.Count; i++) {
                if(flist[i].Key == key) {
                    continue;
                }
                var dat = flist[i].GetWallData(seg, size,type);
                if(dat.isHit && backdat.L > dat.L) {
                    backdat = dat;
                }
            }
            return backdat;
        }

        private static float GetGroundY(int charaID)
        {
            Vector3 pos = Object(charaID).Position;
            return GetGroundY(pos);
        }

        /// <summary>
        /// Ground height from the map object alone, with other objects ignored. It first probes
        /// down |pos.y| units from pos, so starting at 100 searches down to y 0. On a miss it
        /// probes up 1000 units from y 0 and returns that result's y whether or not it hit.
        /// MapObject must exist.
        /// </summary>
        private static float GetGroundY(Vector3 pos)
        {
            var _data = MapObject.GetGroundData(new Segment3(pos, Vector3.down * Mathf.Abs(pos.y)), MeshType.Ground);

            if(_data.isHit == false) {
                var d2 = MapObject.GetGroundData(new Segment3(new Vector3(pos.x, 0, pos.z), Vector3.up * 1000.0f), MeshType.Ground);
                return d2.pos.y;
            } else {
                return _data.pos.y;
            }
        }

        /// <summary>
        /// Ground under an object's centre from every other object; with flag set, a miss also
        /// probes upward from y 0. A moving-object hit under a footprint corner replaces the centre
        /// hit when its L is smaller.
        /// </summary>
        public static HitObjectData GetGroundData(FieldObject obj, bool flag = false)
        {
            var seg = new Segment3(obj.Center, Vector3.down * float.MaxValue);
            var hit = GetHitGround(seg, MeshType.Ground, obj.Key);

            if(!hit.isHit) {
                if(flag) {
                    seg = new Segment3(new Vector3(obj.Center.x, 0, obj.Center.z), Vector3.up * float.MaxValue);
                    hit = GetHitGround(seg, MeshType.Ground, obj.Key);
                }
            }
            var hit1 = GetMoveGround(obj);
            if(hit1.isHit && hit.L > hit1.L) {
                hit = hit1;
            }
            return hit;
        }

        /// <summary>
        /// Probes down from the four corners at centre ± Size on x and z, and keeps the smallest-L
        /// hit only if it belongs to a MoveObject.
        /// </summary>
        private static HitObjectData GetMoveGround(FieldObject obj)
        {
            var v = new[] {
                obj.Center + new Vector3(obj.Size.x,0,obj.Size.z),
                obj.Center + new Vector3(obj.Size.x,0,-obj.Size.z),
                obj.Center + new Vector3(-obj.Size.x,0,obj.Size.z),
                obj.Center + new Vector3(-obj.Size.x,0,-obj.Size.z),
            };
            var hitData = HitObjectData.Null;
            for(int i = 0; i < v.Length; i++) {
                var seg = new Segment3(v[i], Vector3.down * float.MaxValue);
                var hit = GetHitGround(seg, MeshType.Ground, obj.Key);
                if(hit.isHit && hitData.L > hit.L) {
                    if(hit.ObjectID == ObjectID.MoveObject) {
                        hitData = hit;
                    }
                }
            }
            return hitData;
        }

        /// <summary>
        /// Same as the private version with the centre added as a fifth probe point and the corners
        /// raised by size.y.
        /// </summary>
        public static HitObjectData GetMoveGround(Vector3 cen, Vector3 size,int Key)
        {
            var v = new[] {
                cen,
                cen + new Vector3(size.x,size.y,size.z),
                cen + new Vector3(size.x,size.y,-size.z),
                cen + new Vector3(-size.x,size.y,size.z),
                cen + new Vector3(-size.x,size.y,-size.z),
            };
            var hitData = HitObjectData.Null;
            for(int i = 0; i < v.Length; i++) {
                var seg = new Segment3(v[i], Vector3.down * float.MaxValue);
                var hit = GetHitGround(seg, MeshType.Ground, Key);
                if(hit.isHit && hitData.L > hit.L) {
                    if(hit.ObjectID == ObjectID.MoveObject) {
                        hitData = hit;
                    }
                }
            }
            return hitData;
        }

        /// <summary>
        /// Probes down from one unit above pos for |pos.y| units, so y 3 searches from 4 down to 1.
        /// A closer hit on mesh type 17 returns Null. Without ground below, it probes upward from
        /// pos instead.
        /// </summary>
        public static HitObjectData GetNextGround(Vector3 pos, int key)
        {
            var seg = new Segment3(pos, Vector3.down * Mathf.Abs(pos.y));
            seg.s.y += 1.0f;
            var ret = GetHitGround(seg, MeshType.Ground, key);

            var ret2 = GetHitGround(seg, (MeshType)17, key);
            if(ret2.isHit && ret2.L < ret.L) {
                return HitObjectData.Null;
            }
            if(!ret.isHit) {
                seg = new Segment3(pos, Vector3.up * float.MaxValue);
                ret = GetHitGround(seg, MeshType.Ground, key);
            }

            return ret;
        }

        /// <summary>
        /// Starts half a unit above pos and looks length units upward for ceiling meshes.
        /// </summary>
        public static HitObjectData GetCeil(Vector3 pos, float length, int key)
        {
            pos.y += 0.5f;
            var seg = new Segment3(pos, Vector3.up * length);
            return GetHitGround(seg, MeshType.Ceil, key);
        }

        /// <summary>
        /// Returns a squared distance, so points 3 units apart give 9; compare it against squared
        /// thresholds.
        /// </summary>
        public static float GetPlayerDistance(Vector3 pos)
        {
            return ((Player.Position - pos).sqrMagnitude);
        }

        public static Vector3 GetPlayerPos { get { return Player.Position; } }

        public static bool EventFlag
        {
            get { return Main.m_EventFlag.Value; }
            set { Main.m_EventFlag.Value = value; }
        }

        public static bool ActiveFlag
        {
            get { return Main.m_ActiveFlag.Value; }
            set { Main.m_ActiveFlag.Value = value; }
        }

        /// <summary>
        /// True only on plain ground. It is false on moving or held objects, while jumping, on
        /// ladders or ropes, in Auto or Hold movement, on NotPut ground or cell tiles, and on move
        /// tiles. It needs a player, while the Player...Flag properties below return false when
        /// there is none.
        /// </summary>
        public static bool SaveFlag
        {
            get
            {
                if(!Player.isGround) {
                    return false;
                } else if(Player.CellGround.ObjectID == ObjectID.MoveObject) {
                    return false;
                } else if(Player.CellGround.ObjectID == ObjectID.HoldObject) {
                    return false;
                }

                if(PlayerJumpFlag) {
                    return false;
                }
                if(PlayerLaddersFlag) {
                    return false;
                }
                if(PlayerRopeFlag) {
                    return false;
                }
                if(Player.MoveMode == MoveMode.Auto) {
                    return false;
                }
                if(Player.MoveMode == MoveMode.Hold) {
                    return false;
                }
                if(Player.GroundData.Type == TileType.NotPut) {
                    return false;
                }
                if(Player.CellGround.Type == TileType.NotPut) {
                    return false;
                }
                if(Player.MoveTileCheck) {
                    return false;
                }

                return true;
            }
        }

        public static bool PlayerJumpFlag
        {
            get
            {
                if(Player == null) { return false; }
                return Player.MoveMode == MoveMode.Jump;
            }
        }

        /// <summary>
        /// Rope counts only while grounded on a cell whose object has the Rope gimmick.
        /// </summary>
        public static bool PlayerRopeFlag
        {
            get
            {
                if(Player == null) { return false; }
                if(!Player.isGround) { return false; }
                if(Player.CellGround.obj == null) { return false; }
                return Player.CellGround.obj.GimmickID == MapGimmickID.Rope;
            }
        }

        public static bool PlayerLaddersFlag
        {
            get
            {
                if(Player == null) { return false; }
                return Player.MoveMode == MoveMode.Ladders;
            }

        }

        // オブジェクトを持っているか
        public static int PlayerLiftID
        {
            get
            {
                if(Player == null) { return -1; }
                return Player.HoldObjectID;
            }
        }

        /// <summary>
        /// -1 and a missing player are ignored; a key with no object passes null to SetHoldObject.
        /// </summary>
        public static void SetPlayerLift(int charaID)
        {
            if(charaID == -1) { return; }
            if(Player == null) { return; }
            Player.SetHoldObject(Object(charaID));
        }

        public static bool CheckEnemyPos(int x, int y, int z)
        {
            return CheckEnemyPos(new Vector3(x, y, YtoZ(z)));
        }

        /// <summary>
        /// True when every tile at the position has TileID 0 or 1. IDs [1, 0] pass, [1, 3] fail,
        /// and an empty tile array passes.
        /// </summary>
        public static bool CheckEnemyPos(Vector3 pos)
        {
            var data = CurrentMap.GetTile(pos);

            for(int i = 0; i < data.Length; i++) {
                if(data[i].TileID > 1) {
                    return false;
                }
            }

            return true;
        }

        [SerializeField]
        BoolReactiveProperty m_EventFlag;

        [SerializeField]
        BoolReactiveProperty m_ActiveFlag;

        public BoolReactiveProperty m_ShadowFlag;

        [SerializeField]
        BoolReactiveProperty m_UpdateFlag;

        [SerializeField]
        BoolReactiveProperty m_ShowFlag;

        public static bool ShadowFlag
        {
            get
            {
                return Main.m_ShadowFlag.Value;
            }
        }

        public static bool UpdateFlag
        {
            get
            {
                return Main.m_UpdateFlag.Value;
            }
            set
            {
                Main.m_UpdateFlag.Value = value;
            }
        }

        public static bool ShowFlag
        {
            get
            {
                return Main.m_ShowFlag.Value;
            }
            set
            {
                Main.m_ShowFlag.Value = value;
            }
        }

        /// <summary>
        /// Exposes the property itself, so a subscriber gets the current value at once and then
        /// each change.
        /// </summary>
        public static IObservable<bool> ShadowStream
        {
            get
            {
                return Main.m_ShadowFlag;
            }
        }

        public Box[] m_WarpBoxes = null;

        /// <summary>
        /// True if any stored box contains pos; false before SetWarp.
        /// </summary>
        public static bool IsHitWarp(Vector3 pos)
        {
            if(Main.m_WarpBoxes == null) {
                return false;
            }
            for(int i = 0; i < Main.m_WarpBoxes.Length; i++) {
                if(ShapeUtility.IsHit(Main.m_WarpBoxes[i], pos)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts max warp rectangles from source units to cells by dividing by cell, and mirrors
        /// z with YtoZ. Each box is centred on its rectangle at the ground height there, with
        /// half-extents (w, 10, h). With cell 16, X 32, Z 64, W 32, H 16 and MaxZ 20, the centre is
        /// (2.5, ground, 15) and the half-extents are (1, 10, 0.5). Each input array needs at least
        /// max entries.
        /// </summary>
        public static void SetWarp(short[] X, short[] Z, int[] W, int[] H, int cell, int max)
        {
            Main.m_WarpBoxes = new Box[max];
            for(int i = 0; i < Main.m_WarpBoxes.Length; i++) {
                float x = X[i] / (float)cell;
                float y = (short)YtoZ((int)(Z[i] / cell)) + 1;
                // W / cell is integer division before halving, so widths count in whole cells.
                float w = W[i] / cell / 2.0f;
                float h = H[i] / cell / 2.0f;
                Vector3 pos = new Vector3(x + w - 0.5f, 100, y - h - 0.5f);
                // Ground is probed downward from height 100 at the box centre.
                pos.y = GetGroundY(pos);

                Vector3 size = new Vector3(w, 10, h);

                Main.m_WarpBoxes[i].pos = pos;
                Main.m_WarpBoxes[i].size = size;
            }
        }

        [SerializeField]
        bool m_DebugMoveFlag = false;
        public static bool DebugMoveFlag
        {
            get
            {
                return Main.m_DebugMoveFlag;
            }
            set
            {
                Main.m_DebugMoveFlag = value;
            }
        }

        [SerializeField]
        BoolReactiveProperty m_DebugDrawHitArea = null;

        public static bool DebugDrawHitArea
        {
            get
            {
                return Main.m_DebugDrawHitArea.Value;
            }
            set
            {
                Main.m_DebugDrawHitArea.Value = value;
            }
        }

        [SerializeField]
        private bool m_DebugNoHitFlag = false;
        public static bool DebugNoHitFlag
        {
            get
            {
                return Main.m_DebugNoHitFlag;
            }
            set
            {
                Main.m_DebugNoHitFlag = value;
            }
        }

        /// <summary>
        /// Created on the first DebugDrawWarp call; the hit-area toggle enables and disables it.
        /// </summary>
        public static MeshRenderer DebugMeshRenderer = null;

        /// <summary>
        /// Builds one mesh of boxes for the warp rectangles and attaches it to the manager, adding
        /// a MeshRenderer on first use. Coordinates are converted to cells with z mirrored, and
        /// each box is one unit tall from the ground at its centre. Each call replaces the previous
        /// mesh.
        /// </summary>
        public static void DebugDrawWarp(short[] x, short[] z, int[] w, int[] h, int cell, int max)
        {
            z = z.Select(t => (short)YtoZ(t / cell)).ToArray();
            x = x.Select(t => (short)((int)(t / cell))).ToArray();
            w = w.Select(t => (int)(t / cell)).ToArray();
            h = h.Select(t => (int)(t / cell)).ToArray();
            var verts  = new List<Vector3>();
            var faces = new List<int>();

            for(int i = 0; i < max; i++) {
                // w[i] / 2 and h[i] / 2 are integer divisions, so a width of 3 samples the ground
                // at x + 1.
                var y = GetGroundY(new Vector3(x[i] + w[i] / 2, 100, z[i] - h[i] / 2));
                verts.AddRange(new[] {
                    new Vector3(x[i]-0.5f,y,z[i]-h[i]+0.5f),
                    new Vector3(x[i]-0.5f,y+1,z[i]-h[i]+0.5f),
                    new Vector3(x[i]+w[i]-0.5f,y+1,z[i]-h[i]+0.5f),
                    new Vector3(x[i]+w[i]-0.5f,y,z[i]-h[i]+0.5f),
                    new Vector3(x[i]-0.5f,y+1,z[i]+0.5f),
                    new Vector3(x[i]+w[i]-0.5f,y+1,z[i]+0.5f),
                    new Vector3(x[i]-0.5f,y,z[i]+0.5f),
                    new Vector3(x[i]+w[i]-0.5f,y,z[i]+0.5f),
                });

                // Offsets the shared index list so box i uses its own eight vertices.
                faces.AddRange(DebugTriangles.Select(c => c + i * 8));
            }

            var m = Transform.GetComponent<MeshFilter>();
            if(m == null) {
                m = Transform.gameObject.AddComponent<MeshFilter>();
            }

            if(DebugMeshRenderer == null) {
                DebugMeshRenderer = Transform.gameObject.AddComponent<MeshRenderer>();
                DebugMeshRenderer.sharedMaterial = DataTable.DebugMeshMaterial;
                // Moves the manager to the 3D camera layer, which CreateObject then copies onto
                // objects created afterwards.
                Transform.gameObject.layer = Glb.Wk.game_system.kp_3dcam_layer;
            }

            m.mesh = new Mesh();
            m.mesh.vertices = verts.ToArray();
            m.mesh.triangles = faces.ToArray();

        }

        public bool gizmoDraw = false;
        public bool gizmoDraw_Ground = false;
        /// <summary>
        /// Editor drawing of the warp boxes while gizmoDraw is on; m_WarpBoxes must have been
        /// filled by SetWarp first.
        /// </summary>
        private void OnDrawGizmos()
        {
            if(gizmoDraw) {
                Gizmos.color = Color.magenta;
                for(int i = 0; i < m_WarpBoxes.Length; i++) {
                    m_WarpBoxes[i].Draw();
                }
            }
        }
    }
}
