/*
 * Drives frame-by-frame playback of goods moving along motion paths. Each device entity on a path
 * gets one BaseMotion, chosen from its AnimatorComponent's AnimtorFunc and kept in
 * MotionOfEntities. Every path through that device shares that motion.
 * Call_AddTheMotionPathToAnimator binds a path to the motions of all its entities and registers a
 * timed goods spawner (a BirthInfoOfPath) at the path head, unless another playing path already
 * feeds that head. Call_RemoveTheMotionPathFromAnimator undoes the binding and gives spawning back
 * to paths the removed one was feeding. UpdateTheMotionAnimator and FixedUpdateTheMotionAnimator
 * fire due spawners, step every motion registered in runningMotions, and then stop the paths
 * queued through Call_StopPlayingTargetMotion.
 */
using ECS.MotionSimulationFuncs;
using System.Collections.Generic;
using System.Data;
using static ECS.MotionSimulationFuncs.BaseMotion;
using static ECS.MotionSimulationSystem;

namespace ECS
{
    public class AnimatorSystem : BaseSystem
    {
        /// <summary>
        /// 时时刻刻运行的系统组件表；
        /// </summary>
        public Dictionary<uint, AnimatorComponent> Entities;
        /// <summary>
        /// One motion object per device entity, created the first time a path through that entity
        /// is added; later paths through the same device reuse it.
        /// </summary>
        public Dictionary<uint, BaseMotion> MotionOfEntities;
        /// <summary>
        /// Motions that registered through Call_AddTheMotionToTheUpdateSystem; only these are
        /// stepped by the update methods.
        /// </summary>
        List<BaseMotion> runningMotions;
        private InteractionsSystem _interactionsSystem;
        private MotionSimulationSystem _motionSimulationSys;

        public class PathPointInfo
        {
            public int _IndexInThePath;
            public byte _TargetPosIndex = 0;
            public UnityEngine.Vector3[] _TargetPosInThePath = new UnityEngine.Vector3[2];
        }

        /// <summary>
        /// Per-item state for one moving goods: its scene transform, the path it follows by name
        /// and index, its movement vectors, its size and facing, and its warehouse flags and
        /// station ID.
        /// </summary>
        public class GoodsInfo
        {
            /// <summary>
            /// Values of _goodsDir: the index into _size (z, x, y) of the goods' length along the move.
            /// </summary>
            public static class GoodsDir
            {
                public const byte TheZAxisDirIsPostive = 0;
            }
            public UnityEngine.Transform _GoodsObj;
            public int _IndexOfPath;
            //货物移动的朝向(世界坐标系)(默认值，应该是refPath的头节点与第二个节点的朝向)；
            public UnityEngine.Vector3 _moveDir;
            public UnityEngine.Vector3 _moveDelta;
            //货物的朝向(货物坐标系)(0位置朝向，1朝向机械);
            public byte _goodsDir = 0;
            public float[] _size;
            public string _PathName;
            /// <summary>
            /// 是否已在仓库就绪;
            /// </summary>
            public bool _isReadyInWarehouse; 
            /// <summary>
            /// 是否已进入仓库;
            /// </summary>
            public bool _isInWarehouse;
            public uint _stationID;
        }

        /// <summary>
        /// A struct, so reading an entry of _birthInfoOfPath gives a copy; any change must be
        /// written back to the list by index, as UpdateTheMotionAnimator does.
        /// </summary>
        private struct BirthInfoOfPath
        {
            public E_PathType _PathType;
            /// <summary>
            /// _BirthTime is an absolute UnityEngine.Time.time, in seconds, at which the next goods
            /// is due; _DeltaTime comes from the path's _LoadingHZ and is the whole number of
            /// seconds added after each successful spawn.
            /// </summary>
            public float _BirthTime;
            public int _DeltaTime;
            /// <summary>
            /// The head device whose motion is asked to spawn goods onto _MotionPath.
            /// </summary>
            public uint _EntityID;
            public MotionPathInfo _MotionPath;
        }

        /// <summary>
        /// Goods spawners at path heads; entries are added and removed as paths come and go, so
        /// that a head fed by another playing path does not spawn goods of its own.
        /// </summary>
        private List<BirthInfoOfPath> _birthInfoOfPath;
        /// <summary>
        /// Names of paths to stop, queued by Call_StopPlayingTargetMotion and drained at the end of
        /// UpdateTheMotionAnimator.
        /// </summary>
        private List<string> _waitingRemovePaths;

        public override void OnInitialized()
        {
            Entities = new Dictionary<uint, AnimatorComponent>((int)GlobalData.MaxEntity);
            MotionOfEntities = new Dictionary<uint, BaseMotion>(100);
            runningMotions = new List<BaseMotion>(100);
            _birthInfoOfPath = new List<BirthInfoOfPath>(10);
            // The interaction and motion simulation systems are fetched once from the Coordinator
            // and cached for the lookups made when paths are added and removed.
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _motionSimulationSys = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();

            base.OnInitialized();
            Signature = GlobalMath.ModifyBit(Signature, (int)Coordinator.E_SystemType.AnimatorSystem, 1);
            _waitingRemovePaths = new List<string>(2);
        }

        public override bool IsContainsTheEntity(uint t_entityID)
        {
            return Entities.ContainsKey(t_entityID);
        }

        public override void AddEntity(Entity t_entity)
        {
            var l_animator = Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(t_entity);
            if (l_animator == null)
            {
                return;
            }

            // Only entities that carry an AnimatorComponent are tracked; TryAdd leaves an existing
            // entry for the same ID untouched.
            Entities.TryAdd(t_entity.ID, l_animator);
        }

        public override void RemoveEntity(Entity t_entity)
        {
            if (Entities.ContainsKey(t_entity.ID))
            {
                Entities.Remove(t_entity.ID);
            }
        }

        public override void ClearData()
        {
            base.ClearData();
            Entities.Clear();
            MotionOfEntities.Clear();
            runningMotions.Clear();
            _birthInfoOfPath.Clear();
        }

        #region 方法
        /// <summary>
        /// Compares the entity's ModelTableID string with a fixed set of model table IDs;
        /// Call_AddTheMotionPathToAnimator uses the result to decide whether a device can be fed by
        /// another path or must spawn its own goods.
        /// </summary>
        private bool IsStorageDevices(Entity t_devices)
        {
            if (t_devices.ModelTableID == "35" ||
                t_devices.ModelTableID == "34" ||
                t_devices.ModelTableID == "60" ||
                t_devices.ModelTableID == "63" ||
                t_devices.ModelTableID == "66" ||
                t_devices.ModelTableID == "67" ||
                t_devices.ModelTableID == "68")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the same three model table IDs as IsTheMulRgvShelvesDevices, and all three are
        /// also in the IsStorageDevices set.
        /// </summary>
        private bool IsTheDistributeNode(Entity t_devices)
        {
            if (t_devices.ModelTableID == "66" || t_devices.ModelTableID == "68" || t_devices.ModelTableID == "34")
            {
                return true;
            }

            return false;
        }

        private bool IsTheMulRgvShelvesDevices(Entity t_devices)
        {
            if ( t_devices.ModelTableID == "34" || t_devices.ModelTableID == "66" || t_devices.ModelTableID == "68")
            {
                return true;
            }

            return false;
        }
        #endregion

        public void UpdateTheMotionAnimator()
        {
            //货物生成方法；
            for (int l_birthIndex = _birthInfoOfPath.Count - 1; l_birthIndex >= 0; --l_birthIndex)
            {
                var l_birthInfo = _birthInfoOfPath[l_birthIndex];

                // A spawner fires once the current time has passed its _BirthTime. On success the
                // next spawn is due _DeltaTime seconds later; on failure it is retried one second
                // later. Example: with _BirthTime 10, _DeltaTime 3 and time 10.2, success moves it
                // to 13 and failure to 11.
                if (UnityEngine.Time.time > l_birthInfo._BirthTime)
                {
                    if (Call_GetTheTargetMotion(l_birthInfo._EntityID).Call_BirthGoodsToAnimatorSystem(l_birthInfo._MotionPath))
                    {
                        l_birthInfo._BirthTime += l_birthInfo._DeltaTime;
                    }
                    else
                    {
                        l_birthInfo._BirthTime += 1;
                    }

                    // The copy has to be written back; otherwise the new _BirthTime is lost and
                    // the spawner fires again on the next frame.
                    _birthInfoOfPath[l_birthIndex] = l_birthInfo;
                }
            }
            //进行动作模拟；
            for (int l_index = runningMotions.Count - 1; l_index >= 0; --l_index)
            {
                // Iterating from the end lets a motion remove itself from runningMotions during
                // its update without shifting the entries still to be visited.
                runningMotions[l_index].PlayMotion_Update();
            }
            for (int l_index = _waitingRemovePaths.Count - 1; l_index >= 0; --l_index)
            {
                // Queued paths are stopped only after every motion has been stepped this frame, so
                // no path is removed while the motion loop runs; each name is dequeued as it is
                // handled.
                _motionSimulationSys.StopPlayTheMotionPath(_waitingRemovePaths[l_index]);
                _waitingRemovePaths.RemoveAt(l_index);
            }
        }

        public void FixedUpdateTheMotionAnimator()
        {
            for (int l_index = runningMotions.Count - 1; l_index >= 0; --l_index)
            {
                // Same reverse order as the per-frame pass, for the fixed-step part of each
                // motion.
                runningMotions[l_index].PlayMotion_FixedUpdate();
            }
        }

        /// <summary>
        /// 将motionSimulationSystem中正在运动的motionPath加载进动画系统中；
        /// </summary>
        /// <returns></returns>
        public bool Call_AddTheMotionPathToAnimator(MotionPathInfo t_newMotionPath)
        {
            MotionPathInfo l_motionPathInfo = null;

            //开始绑定设备的运动路径；
            for (int l_entityIndex = 0; l_entityIndex < t_newMotionPath._PathEntityIDs.Count; ++l_entityIndex)
            {
                var l_entityID = t_newMotionPath._PathEntityIDs[l_entityIndex];
                BaseMotion l_baseMotion = null;

                // First pass validates and creates motions. A device that already has a motion is
                // checked only when it is the head or the tail of the new path; middle devices are
                // accepted as they are. Motions created for earlier entities in this pass stay in
                // MotionOfEntities even if a later check returns false.
                if (MotionOfEntities.TryGetValue(l_entityID, out l_baseMotion))
                {
                    //如果该设备已经存在，且不是路径头、尾注册在此设备上，那么直接返回执行；
                    if (l_entityIndex == 0)
                    {
                        if (!l_baseMotion.Call_CanPlayMotionAsHead(t_newMotionPath))
                        {
                            return false;
                        }
                    }
                    else if (l_entityIndex == t_newMotionPath._PathEntityIDs.Count - 1)
                    {
                        if (!l_baseMotion.Call_CanPlayMotionAsTail(t_newMotionPath))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //获取对应实体的动画处理方式；
                    Entities.TryGetValue(l_entityID, out var l_animator);
                    // The AnimtorFunc string picks the motion type; manualForklift and forkAGV
                    // share AgvMotion, and any other unknown value falls back to LinearMotion.
                    switch (l_animator.AnimtorFunc)
                    {
                        case "linear": l_baseMotion = new LinearMotion(); break;
                        case "lifting": l_baseMotion = new LiftingMotion(); break;
                        case "linearRGV": l_baseMotion = new LinearRgvMotion(); break;
                        case "corners": l_baseMotion = new CornersMotion(); break;
                        case "groundStacking": l_baseMotion = new GroundStackingMotion(); break;
                        case "groundShelves": l_baseMotion = new GroundShelvesMotion(); break;
                        case "manualForklift": l_baseMotion = new AgvMotion(); break;
                        case "forkAGV": l_baseMotion = new AgvMotion(); break;
                        case "wrappingMachine": l_baseMotion = new WrappingMachineMotion(); break;
                        case "rotateConveyors": l_baseMotion = new RotateConveyorsMotion(); break;
                        case "PalletizerMachineMotion": l_baseMotion = new PalletizerMachineMotion(); break;
                        case "CircularRgvMotion": l_baseMotion = new CircularRgvMotion(); break;
                        case "RoboticArmMotion": l_baseMotion = new RoboticArmMotion(); break;
                        case "ScrewLiftMotion": l_baseMotion = new ScrewLiftMotion(); break;
                        case "MultiDirShelvesMotion": l_baseMotion = new MultiDirShelvesMotion(); break;
                        case "MultiDirGALDEREXShelvesMotion": l_baseMotion = new MultiDirGALDEREXShelvesMotion(); break;
                        case "MultiShuttleShelvesMotion": l_baseMotion = new MultiShuttleShelvesMotion(); break;
                        case "StackerShelvesMotions": l_baseMotion = new StackerShelvesMotions(); break;
                        case "MecanumWheelSorterMotion": l_baseMotion = new MecanumWheelSorterMotion(); break;
                        default:l_baseMotion = new LinearMotion(); break;
                    }

                    // The new motion is initialised with its entity ID and stored, so later paths
                    // through this device bind to the same instance.
                    l_baseMotion.OnInitializedMotion(l_entityID);
                    MotionOfEntities.Add(l_entityID, l_baseMotion);
                }
            }

            //开始把路径添加到所有的设备中；
            for (int l_entityIndex = 0; l_entityIndex < t_newMotionPath._PathEntityIDs.Count; ++l_entityIndex)
            {
                var l_entityID = t_newMotionPath._PathEntityIDs[l_entityIndex];
                // Second pass: binding starts only after every entity has passed the head and tail
                // checks, so a rejected path is bound to no motion.
                MotionOfEntities[l_entityID].Call_BindTheMotionPath(t_newMotionPath);
            }

            //更改birthInfoOfPath中的数据，取存储设备的头节点ID作为判断依据
            var l_masterID = t_newMotionPath._PathEntityIDs[0];
            Entities.TryGetValue(l_masterID, out var l_masterEntity);
            // When a path's head is not a storage device, and some playing path reaches that head
            // at a non-head position, the head is fed from that path. The new path is then bound
            // but gets no spawner. Example: with [1,2,3] playing, adding [3,4] returns here and no
            // spawner is registered for 3.
            if (!IsStorageDevices(l_masterEntity.Owner))
            {
                for (int l_pathIndex = 0; l_pathIndex < _motionSimulationSys._MotionInfos.Count; l_pathIndex++)
                {
                    l_motionPathInfo = _motionSimulationSys._MotionInfos[l_pathIndex];
                    if (l_motionPathInfo._Playing.Value)
                    {
                        for (int l_entityIndex = l_motionPathInfo._PathEntityIDs.Count - 1; l_entityIndex > 0; l_entityIndex--)
                        {
                            if (l_motionPathInfo._PathEntityIDs[l_entityIndex] == l_masterID)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            //从_birthInfoOfPath中删除刚添加path中的尾节点；
            for (int l_frontEntityIndex = _birthInfoOfPath.Count - 1; l_frontEntityIndex >= 0; l_frontEntityIndex--)
            {
                // Reverse order lets RemoveAt run without disturbing indices still to be visited.
                // A non-storage device that now lies downstream in the new path loses its own
                // spawner, because goods will reach it through this path. Example: if a spawner
                // exists for 3 and [1,2,3] is added, that spawner is removed and 1 gets one below.
                var l_frontEntityID = _birthInfoOfPath[l_frontEntityIndex]._EntityID;
                Entities.TryGetValue(l_frontEntityID, out var l_frontEntity);
                if (!IsStorageDevices(l_frontEntity.Owner))
                {
                    for (int l_entityIndex = t_newMotionPath._PathEntityIDs.Count - 1; l_entityIndex > 0; l_entityIndex--)
                    {
                        if (t_newMotionPath._PathEntityIDs[l_entityIndex] == l_frontEntityID)
                        {
                            _birthInfoOfPath.RemoveAt(l_frontEntityIndex);
                            break;
                        }
                    }
                }
            }

            //添加goods动画生成；
            _interactionsSystem.Entities.TryGetValue(t_newMotionPath._PathEntityIDs[0], out var l_graphicsInfo);
            var l_birthInfo = new BirthInfoOfPath()
            {
                _PathType = t_newMotionPath._PathType,
                _BirthTime = UnityEngine.Time.time,
                _DeltaTime = t_newMotionPath._LoadingHZ,
                _EntityID = l_graphicsInfo.Owner.ID,
                _MotionPath = t_newMotionPath
            };

            _birthInfoOfPath.Add(l_birthInfo);

            return true;
        }

        /// <summary>
        /// 将某个Path从运动控制方法中删除；
        /// </summary>
        /// <param name="t_newMotionPath"></param>
        public void Call_RemoveTheMotionPathFromAnimator(MotionPathInfo t_newMotionPath)
        {
            BaseMotion l_baseMotionPath = null;

            for (int l_entityIndex = 0; l_entityIndex < t_newMotionPath._PathEntityIDs.Count; ++l_entityIndex)
            {
                var l_entityID = t_newMotionPath._PathEntityIDs[l_entityIndex];

                if (MotionOfEntities.TryGetValue(l_entityID, out l_baseMotionPath))
                {
                    // Every device on the path drops the path from its motion; devices without a
                    // motion are skipped, and the motions themselves stay in MotionOfEntities.
                    l_baseMotionPath.Call_RemoveTheMotionPath(t_newMotionPath);
                }
            }

            //从生成器中移除当前设备路线的物体生成控制；
            for (int l_birthIndex = _birthInfoOfPath.Count - 1; l_birthIndex >= 0; --l_birthIndex)
            {
                var l_birthInfo = _birthInfoOfPath[l_birthIndex];

                // Only the first spawner found for this path name, scanning from the end, is
                // removed.
                if (l_birthInfo._MotionPath._PathName == t_newMotionPath._PathName)
                {
                    _birthInfoOfPath.RemoveAt(l_birthIndex);
                    break;
                }
            }

            for (int l_pathIndex = 0; l_pathIndex < _motionSimulationSys._MotionInfos.Count; l_pathIndex++)
            {
                MotionPathInfo l_motionPathInfo = _motionSimulationSys._MotionInfos[l_pathIndex];
                // Gives spawning back to other playing paths whose head sat downstream in the
                // removed path and so lost its spawner when that path was added. Example: removing
                // [1,2,3] while [3,4] plays gives 3 a spawner again, starting now.
                if (l_motionPathInfo._Playing.Value && l_motionPathInfo._PathName != t_newMotionPath._PathName)
                {
                    //目前只取第一个作为头节点
                    var l_headerESID = l_motionPathInfo._PathEntityIDs[0];

                    //此处替换头前头节点的数据
                    for (int l_tailEntityIndex = 1; l_tailEntityIndex < t_newMotionPath._PathEntityIDs.Count; ++l_tailEntityIndex)
                    {
                        if (l_headerESID == t_newMotionPath._PathEntityIDs[l_tailEntityIndex])
                        {
                            int l_indexOfBirthEntity = 0;
                            for (l_indexOfBirthEntity = 0; l_indexOfBirthEntity < _birthInfoOfPath.Count; l_indexOfBirthEntity++)
                            {
                                if (_birthInfoOfPath[l_indexOfBirthEntity]._EntityID == l_headerESID)
                                {
                                    break;
                                }
                            }

                            // The search reaching Count means no spawner targets this head yet, so
                            // one is created; an existing spawner is left unchanged.
                            if (l_indexOfBirthEntity == _birthInfoOfPath.Count)
                            {
                                var l_birthInfo = new BirthInfoOfPath()
                                {
                                    _PathType = l_motionPathInfo._PathType,
                                    _BirthTime = UnityEngine.Time.time,
                                    _DeltaTime = l_motionPathInfo._LoadingHZ,
                                    _EntityID = l_headerESID,
                                    _MotionPath = l_motionPathInfo
                                };

                                _birthInfoOfPath.Add(l_birthInfo);
                            }
                        }
                    }
                }
            }
        }

        public void Call_AddTheMotionToTheUpdateSystem(BaseMotion t_motion)
        {
            runningMotions.Add(t_motion);
        }

        public void Call_RemoveTheMotionToTheUpdateSystem(BaseMotion t_motion)
        {
            for (int l_index = runningMotions.Count - 1; l_index >= 0; l_index--)
            {
                // Matches by entity ID rather than by instance, and removes only the last matching
                // entry.
                if (runningMotions[l_index]._EntityID == t_motion._EntityID)
                {
                    runningMotions.RemoveAt(l_index);
                    return;
                }
            }
        }

        public BaseMotion Call_GetTheTargetMotion(uint t_entityID)
        {
            // Returns null when no path through this entity has been added, since motions are
            // created only in Call_AddTheMotionPathToAnimator.
            if (MotionOfEntities.ContainsKey(t_entityID))
            {
                return MotionOfEntities[t_entityID];
            }

            return null;
        }

        public UnityEngine.Vector3Int Call_GetTheGoodsDefaultSize(string t_goodsName)
        {
            //default；
            var l_rows = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Select($"NAME = '{t_goodsName?.Replace("'", "''")}'");
            // A missing model or transform row logs a warning and gives a size of one on each
            // axis.
            if (l_rows == null || l_rows.Length == 0)
            {
                SepLog.Log(LogCategory.Warning, "未找到货物数据！");
                return UnityEngine.Vector3Int.one;
            }

            string l_modelID = l_rows[0]["ID"].ToString();
            var l_transRow = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(l_modelID);
            if (l_transRow == null)
            {
                SepLog.Log(LogCategory.Warning, "未找到货物数据！");
                return UnityEngine.Vector3Int.one;
            }

            UnityEngine.Vector3Int l_size = UnityEngine.Vector3Int.one;
            int l_length = 0;
            // A SizeX, SizeY or SizeZ value that does not parse as an integer gives 0 on that
            // axis, because TryParse sets its output to 0 when it fails.
            int.TryParse(l_transRow["SizeX"].ToString(), out l_length);
            l_size.x = l_length;
            int.TryParse(l_transRow["SizeY"].ToString(), out l_length);
            l_size.y = l_length;
            int.TryParse(l_transRow["SizeZ"].ToString(), out l_length);
            l_size.z = l_length;

            return l_size;
        }

        /// <summary>
        /// 外部在模拟进行中删除路径的时候进行调用；
        /// </summary>
        /// <param name="t_motionPath"></param>
        public void Call_StopPlayingTargetMotion(MotionPathInfo t_motionPath)
        {
            // Only queues the path name; the path is stopped at the end of the next
            // UpdateTheMotionAnimator, after the motions have been stepped.
            _waitingRemovePaths.Add(t_motionPath._PathName.Value);
        }

        public void Call_RemoveBirthMotionFromAnimator(uint t_entityID)
        {
        }
    }
}
