/*
 * Saves and loads scenes as flat byte streams built with BitConverter and length-prefixed UTF-8
 * strings. There are two layouts. The unversioned one holds equipment, conveying paths, models and
 * graphics; it is written from a GameMainMgr and read back through model managers. The versioned
 * one starts with a uint that selects how appearance data, entity records, adsorption links and
 * motion paths are parsed. Readers load the whole file into an array and pass one index by
 * reference through their helpers, so each helper must consume exactly the bytes its writer
 * produced, in the same order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SyvoZo;
using UnityEngine;
using System;
using ECS;
using EditorMode;
using EditorMode.Model;
using EditorMode.Model.Environment;
using UniRx;

public partial class BinaryFileManager : Singleton<BinaryFileManager>
{
    #region 从二进制读取数据
    /// <summary>
    /// 从二进制读取当前场景的数据
    /// </summary>
    public bool ReaderScenesDataByBin(BaseModelManager t_modelMgr, BaseModelManager t_equipmentMgr, GraphicTool t_graphicTool,
        MotionManagerInterface t_motionMgr)
    {
        // Any exception from opening, reading or parsing is logged and turned into a false return.
        // That includes a length or count that runs past the end of the array. Nothing created
        // before the failure is removed here.
        try
        {
            // The file name is the scene path joined directly to the current scene name, with no
            // separator added here; the unversioned saver builds the same name.
            using (FileStream fs = System.IO.File.Open(GlobalData._ScenePath + GlobalConfig.SceneName.ToString(), System.IO.FileMode.Open,
                       FileAccess.Read))
            {
                // The whole file is copied into memory and every later read indexes this array, so
                // the stream is disposed at once; the using block's own dispose then does nothing
                // more.
                byte[] t_datas = new byte[fs.Length];
                fs.Read(t_datas, 0, (int)fs.Length);
                fs.Dispose();
                // This index is the one cursor for the whole parse; helpers receive it by
                // reference and each read moves it forward by the bytes it consumed.
                int t_binStartIndex = 0;
                //读取设备数据
                int t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                // With zero equipment the equipment and path blocks are skipped, and models and
                // graphics are still read, as the writer stores them.
                if (t_num > 0)
                {
                    // Each equipment record is a length-prefixed UTF-8 name followed by a counted
                    // list of config ints, in the same order SaveScenesDataToBin writes them.
                    for (int i = 0; i < t_num; i++)
                    {
                        ReadDataAndSetTheEquipment(t_equipmentMgr, t_datas, ref t_binStartIndex);
                    }

                    // The path count comes straight after the last equipment record, and only when
                    // at least one equipment was stored.
                    t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    // Capacity is preset from the stored count; a negative count makes this
                    // constructor throw, and the outer catch turns that into a false return.
                    List<ConveyingMotionPath> t_paths = new List<ConveyingMotionPath>(t_num);
                    for (int i = 0; i < t_num; i++)
                    {
                        // Each path names its equipment by position in the equipment list just
                        // rebuilt, so every equipment record must be read before any path.
                        t_paths.Add(ReadMotionData(t_motionMgr, t_datas, ref t_binStartIndex));
                    }

                    // All paths are handed to the motion manager together, only after every one of
                    // them has parsed.
                    t_motionMgr.Call_AddTheHispitalMotionData(t_paths);
                }

                //读取其他模型
                t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                // The model count is read in every file, even when zero. Each model record has the
                // same name-plus-config layout as an equipment record.
                if (t_num > 0)
                {
                    for (int i = 0; i < t_num; i++)
                    {
                        // Models go through the model manager passed in, not the equipment
                        // manager, and need no equipment cast.
                        ReadDataAndSetTheModel(t_modelMgr, t_datas, ref t_binStartIndex);
                    }
                }

                //读取辅助图形数据
                ReadTheGraphicDataAndSet(t_graphicTool, t_datas, ref t_binStartIndex);
                // Interface auto-linking runs only in Editor mode, after equipment, paths, models
                // and graphics all exist.
                if (GlobalConfig.GetPlayMode.Equals(PlayMode.Editor))
                {
                    ModelInterfaceManager.Instance.AutoLinkInterface();
                }
            }
        }
        catch (Exception e)
        {
            // Only the exception message is logged; the reader does not report how far it got.
            SepLog.Log(LogCategory.Error, e.Message);
            return false;
        }

        return true;
    }


    /// <summary>
    /// Loads a versioned scene from a full path and picks a parser by the leading uint. On success
    /// it renames the current scene after the file. It returns false when the file is missing or
    /// any read fails.
    /// </summary>
    public bool ReadTheScenesDataByBin(string t_filePath)
    {
        // A missing file returns before the mode switch below, so the play mode is left as it was.
        if (!File.Exists(t_filePath))
        {
            SepLog.Log(LogCategory.Warning, "未找到指定路径下的场景数据" + t_filePath);
            return false;
        }
        // Load mode is set before any entity is created, and Editor is set again only after a read
        // that finished without an exception.
        GlobalConfig.GetPlayMode = PlayMode.Load;
        try
        {
            using (FileStream fs = File.Open(t_filePath, System.IO.FileMode.Open, FileAccess.Read))
            {
                // As in the unversioned reader, the file is read once into an array and all
                // parsing runs on it by index.
                byte[] t_datas = new byte[fs.Length];
                fs.Read(t_datas, 0, (int)fs.Length);
                fs.Dispose();
                int t_binStartIndex = 0;
                //读取版本信息
                uint t_version = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                // Version ranges pick the layout. Below 20, entity records come straight after the
                // version. From 20 to 29, appearance system data comes first. From 30 to 39, the
                // appearance data is followed by the split layout that LoadV3_1 reads.
                // SaveSceneDataToBin writes 32, which falls in the last range.
                if (t_version < 20)
                {
                    LoadV1_0(t_datas, ref t_binStartIndex);
                }
                else if (t_version < 30)
                {
                    // The appearance system parses its own block and moves the shared index past
                    // it, so it must run before the entity records that follow it in the file.
                    Coordinator.Instance.GetSystem<ECS.AppearanceSystem>().ReadTheDataFromFile(t_datas, ref t_binStartIndex);
                    LoadV1_0(t_datas, ref t_binStartIndex);
                }
                else if(t_version < 40)
                {
                    Coordinator.Instance.GetSystem<ECS.AppearanceSystem>().ReadTheDataFromFile(t_datas, ref t_binStartIndex);
                    // LoadV3_1 reads entity records, then a separate adsorption table, then motion
                    // paths, the order SaveSceneDataToBin writes them in.
                    LoadV3_1(t_datas, ref t_binStartIndex);
                }

                // Backslashes become forward slashes, so GetFileNameWithoutExtension finds the
                // name even on platforms where backslash is not a separator; a path ending in
                // \scenes\plant.bin gives the scene name plant.
                string t_newStringData = t_filePath.Replace('\\', '/');
                GlobalConfig.SceneName.Value = Path.GetFileNameWithoutExtension(t_newStringData);
                // Reached for any version, including 40 and above, where no branch parsed
                // anything; the event fires and the changed flag clears whenever no exception was
                // thrown.
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.CompleteLoadSceneProject);
                GlobalData.isChanged = false;
            }
        }
        catch (Exception e)
        {
            // Exceptions rethrown by LoadV1_0, LoadV3_1 or the path reader end here and become a
            // false return.
            SepLog.Log(LogCategory.Error, "读取场景文件出错：" + e.Message + "，请重启软件！");
            return false;
        }
        GlobalConfig.GetPlayMode = PlayMode.Editor;
        return true;
    }

    /// <summary>
    /// Reads the older entity layout, in which each entity record carries its own adsorption block,
    /// then the motion path table. When the stored entity count is zero or negative, nothing more
    /// is read, not even the path count.
    /// </summary>
    private void LoadV1_0(byte[] t_datas, ref int t_binStartIndex)
    {
        //读取物体
        int t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        if (t_num > 0)
        {
            try
            {
                // The adsorption and deformation systems are looked up once and passed into every
                // record read.
                AdsorptionSystem t_adsorptS = Coordinator.Instance.GetSystem<ECS.AdsorptionSystem>();
                DeformationSystem t_deformatS = Coordinator.Instance.GetSystem<ECS.DeformationSystem>();
                // One builder is reused across records. Each record read clears it and appends
                // progress notes, so after a failure it shows how far that record got.
                StringBuilder t_readInfo = new StringBuilder(512);
                for (int i = 0; i < t_num; i++)
                {
                    // Each record begins with the absolute file offset of the byte just past it,
                    // as written by SaveTheAllEntitiesData. If this field sits at offset 100 and
                    // the rest of the record is 80 bytes, it holds 184, where the next record's
                    // field begins.
                    int t_indexFlag = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    try
                    {
                        // A failure inside one record is logged, and the cursor jumps to the
                        // stored end offset, so a bad entity does not shift how the others are
                        // read.
                        ReadAndSetTheEntityData(t_datas, ref t_binStartIndex, t_adsorptS, t_deformatS, ref t_readInfo);
                    }
                    catch (Exception e)
                    {
                        // The message gives the record index, the cursor position where parsing
                        // stopped and the builder's progress notes.
                        SepLog.Log(LogCategory.Error,
                            string.Format("读取第{0}号设备出错：{1},报错位置：{2}，读取过程：{3}。", i, e.Message, t_binStartIndex, t_readInfo));
                        t_binStartIndex = t_indexFlag;
                    }

                    // The jump also runs after a successful read, so the stored end offset, not
                    // the bytes consumed, decides where the next record starts; any gap between
                    // the two is absorbed here.
                    t_binStartIndex = t_indexFlag;
                }

                //读取路径
                ReadAndSetTheMotionPathData(t_datas, ref t_binStartIndex);
            }
            catch (Exception e)
            {
                // Errors outside the per-record catch, such as a failure in the path table, are
                // logged and rethrown, so ReadTheScenesDataByBin reports the load as failed.
                SepLog.Log(LogCategory.Error, "读取实体数据出错" + e.Message + "，请重启软件！");
                throw;
            }
        }
    }

    /// <summary>
    /// Reads the current entity layout: a count and entity records with no adsorption data, then a
    /// separate adsorption table, then the motion path table. This mirrors the write order in
    /// SaveSceneDataToBin.
    /// </summary>
    private void LoadV3_1(byte[] t_datas, ref int t_binStartIndex)
    {
        // As in LoadV1_0, a zero or negative count means no adsorption or path table follows. This
        // matches SaveSceneDataToBin, which writes neither when there are no entities.
        int t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        if (t_num > 0)
        {
            try
            {
                AdsorptionSystem t_adsorptS = Coordinator.Instance.GetSystem<ECS.AdsorptionSystem>();
                DeformationSystem t_deformatS = Coordinator.Instance.GetSystem<ECS.DeformationSystem>();
                StringBuilder t_readInfo = new StringBuilder(512);
                for (int i = 0; i < t_num; i++)
                {
                    int t_indexFlag = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    try
                    {
                        // Records are read with the variant that also restores visibility from the
                        // interaction byte and sets load flags on the variable and multi RGV
                        // shelves components.
                        ReadAndOnlySetTheEntityData(t_datas, ref t_binStartIndex, t_deformatS, ref t_readInfo);
                    }
                    catch (Exception e)
                    {
                        SepLog.Log(LogCategory.Error,
                            string.Format("读取第{0}号设备出错：{1},报错位置：{2}，读取过程：{3}。", i, e.Message, t_binStartIndex, t_readInfo));
                        t_binStartIndex = t_indexFlag;
                    }

                    // The stored end offset fixes where the next record starts, whether or not
                    // this record parsed.
                    t_binStartIndex = t_indexFlag;
                }

                // The adsorption table count follows the last entity record. Entries are looked up
                // by entity ID in the adsorption system, which is why every entity is created
                // before this table is read.
                t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                for (int i = 0; i < t_num; i++)
                {
                    try
                    {
                        // Each entry is an entity ID, a link count and that many linked IDs,
                        // parsed by ReadAndOnlySetTheAdsMatchData.
                        ReadAndOnlySetTheAdsMatchData(t_datas, ref t_binStartIndex, t_adsorptS, ref t_readInfo);
                    }
                    catch (Exception e)
                    {
                        // A failed entry is logged with its index and the builder contents, and
                        // the loop goes on to the next entry.
                        SepLog.Log(LogCategory.Error,
                            string.Format("处理第{0}号设备吸附关系出错：{1},读取过程：{2}。", i, e.Message, t_readInfo));
                        continue;
                    }
                }
                //读取路径
                ReadAndSetTheMotionPathData(t_datas, ref t_binStartIndex);
            }
            catch (Exception e)
            {
                // Failures outside the per-entity and per-entry catches, including any rethrown by
                // the path reader, are logged and passed up to the caller.
                SepLog.Log(LogCategory.Error, "读取实体数据出错" + e.Message + "，请重启软件！");
                throw;
            }
        }
    }

    /// <summary>
    /// 读取模型的ID索引信息
    /// </summary>
    /// <param name="t_datas"></param>
    /// <param name="t_binStartIndex"></param>
    /// <returns></returns>
    private int[] ReaderTheModelsConfigData(byte[] t_datas, ref int t_binStartIndex)
    {
        // Reads an int count followed by that many ints. A count of zero gives an empty array and
        // consumes only the four count bytes. Equipment and model records of the unversioned
        // layout both end with this block.
        int t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // A negative count makes this allocation throw, which the unversioned reader's catch turns
        // into a false return.
        int[] t_config = new int[t_num];
        for (int j = 0; j < t_num; j++)
        {
            t_config[j] = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
        }

        return t_config;
    }

    /// <summary>
    /// 读取设备数据并使用数据创建设备
    /// </summary>
    /// <param name="t_equipMgr"></param>
    /// <param name="t_datas"></param>
    /// <param name="t_binStartIndex"></param>
    private void ReadDataAndSetTheEquipment(BaseModelManager t_equipMgr, byte[] t_datas, ref int t_binStartIndex)
    {
        //设备名称的字符串长度
        int t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // Exactly t_keyLength bytes are decoded, and the saver wrote that length as a UTF-8 byte
        // count, not a character count; a name of three CJK characters takes nine bytes.
        string t_modelName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        // The config ints are read before the equipment is created; the created object must be a
        // BaseEquipment, or the cast on the next line throws.
        int[] t_config = ReaderTheModelsConfigData(t_datas, ref t_binStartIndex);
        ((BaseEquipment)t_equipMgr.Call_CreateTheModel(t_modelName)).ReadTheConfigDataAndSetTheModel(t_config);
    }

    /// <summary>
    /// 读取模型数据模型
    /// </summary>
    /// <param name="t_equipMgr"></param>
    /// <param name="t_datas"></param>
    /// <param name="t_binStartIndex"></param>
    private void ReadDataAndSetTheModel(BaseModelManager t_equipMgr, byte[] t_datas, ref int t_binStartIndex)
    {
        //设备名称的字符串长度
        int t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        int[] t_config = ReaderTheModelsConfigData(t_datas, ref t_binStartIndex);
        // Same layout as an equipment record. The created model is configured directly from the
        // ints, with no cast.
        t_equipMgr.Call_CreateTheModel(t_modelName).ReadTheConfigDataAndSetTheModel(t_config);
    }

    /// <summary>
    /// 读取场景实体数据，根据实体数据创建新实体
    /// </summary>
    /// <param name="t_datas"></param>
    /// <param name="t_binStartIndex"></param>
    /// <param name="t_adsorptS"></param>
    /// <param name="t_deformatS"></param>
    /// <param name="t_readInfo"></param>
    private void ReadAndSetTheEntityData(byte[] t_datas, ref int t_binStartIndex,
        AdsorptionSystem t_adsorptS, DeformationSystem t_deformatS, ref StringBuilder t_readInfo)
    {
        // Clearing the shared builder first means that, if this read fails, its contents describe
        // only the current record.
        t_readInfo.Clear();
        t_readInfo.AppendLine("开始读取对象，");
        // Record header in the order SaveTheAllEntitiesData writes it: a uint entity ID, then four
        // length-prefixed UTF-8 strings for table ID, table name, entity name and resource ID.
        uint t_id = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_readInfo.Append(string.Format("ID为{0},", t_id));
        //设备名称的字符串长度
        int t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelTableID = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        t_readInfo.AppendLine("表ID为" + t_modelTableID + "；");
        // The table name is not logged, but it is passed with the table ID to entity creation.
        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelTableName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        //读取实体名字的字符串长度
        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        t_readInfo.Append("实体名为" + t_modelName + "；开始读取姿态信息：");
        //资源ID
        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelId = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;

        // Position, Euler angles and size are stored as int triples of twelve bytes each; scale,
        // read next, is the only part of the pose stored as floats.
        Vector3Int t_position = Vector3Int.zero;
        t_position.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_position.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_position.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        Vector3Int t_eulerAngles = Vector3Int.zero;
        t_eulerAngles.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_eulerAngles.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_eulerAngles.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        Vector3Int t_size = Vector3Int.zero;
        t_size.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_size.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_size.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        // The three scale floats are read at offsets 0, 4 and 8 from the cursor, which then moves
        // twelve bytes in one step.
        Vector3 t_scale = new Vector3(System.BitConverter.ToSingle(t_datas, t_binStartIndex), System.BitConverter.ToSingle(t_datas, t_binStartIndex + 4),
            System.BitConverter.ToSingle(t_datas, t_binStartIndex + 8));
        t_binStartIndex += 12;
        t_readInfo.AppendLine("实体姿态读取完成！");
        //标记，指示交互组件是否为交互对象
        t_readInfo.Append("开始加载资源:");
        // Interaction byte: SaveTheAllEntitiesData writes 1 for an interactable entity, 0 for a
        // shown non-interactable one and 2 for a hidden one. This older reader acts only on 1, so
        // 0 and 2 are treated alike.
        int t_inter = t_datas[t_binStartIndex];
        t_binStartIndex += 1;
        Vector3 t_posWS = Vector3.one;
        // The creation position is the stored integer position divided by 100, so a stored x of
        // 250 gives 2.5. The integer triple itself is assigned to the transform later, after the
        // component blocks.
        t_posWS.x = t_position.x * 0.01f;
        t_posWS.y = t_position.y * 0.01f;
        t_posWS.z = t_position.z * 0.01f;
        // The stored ID is passed to creation; the adsorption lookup at the end of this record
        // uses the same ID.
        Entity t_entity =
            Coordinator.Instance.CreateAndInitializedEntity(t_posWS, t_id, t_modelTableID, t_modelTableName);
        t_entity.modelName.Value = t_modelName;
        t_entity.modelID.Value = t_modelId;
        t_readInfo.AppendLine("加载完成！");


        TransformComponent t_transform = Coordinator.Instance.GetComponent<TransformComponent>(t_entity);
        t_transform.EulerAngles.Value = t_eulerAngles;
        if (t_inter == 1)
        {
            t_transform.CanInteractions = true;
        }

        // The deformation system receives the new transform before any component block is read.
        t_deformatS.OnEvent_MouseClick(t_transform);
        //设置交互组件
        t_readInfo.Append("开始设置组件参数：");
        AnimatorComponent t_anim;
        Shelves_DefComponent t_shelves;
        LinearRGV_DefComponent t_linearRGV;
        CircularRGV_DefComponent t_circularRGV;
        Vector3Int t_sizeOfRgv;
        int t_partNum;
        AppearanceComponent t_appea;
        Color t_color;
        ForkStacker_DefComponent t_forkStacker;
        Vector3Int t_sizeOfForkStacker;
        GroundStacking_DefComponent t_groundStacking;
        Vector3Int t_sizeOfGround;
        GroundShelves_DefComponent t_groundShelves;
        Vector3Int t_sizeOfGrid;
        Type_DefComponent t_type;
        WrappingMachine_DefComponent t_wappingMachine;
        Vector3Int t_sizeOfChilds;
        CurveTrack_DefComponent t_curveTrack;
        int t_circleRadius;
        int t_trackWidth;
        int t_curveAngle;
        SpiralElevator_DefComponent t_spiralElevator;
        int t_pillarRadius;
        int t_elevatorHeight;
        int t_height;
        int t_heightToGround;
        RgvShelves_DefComponent t_rgvShelves;
        Vector3Int t_sizeOfGridTab;
        Vector2Int t_sizeOfShelvesTab;
        VariableRgvShelves_DefComponent t_VariableRgvShelves;
        MultiRgvShelves_DefComponent t_multiRgvShelves;
        CommonShelves_DefComponent t_commonShelves;
        // The loop walks the new entity's UIInteractionComponents, while the saver walked the
        // saved entity's list. Both lists must hold the same names in the same order, or blocks
        // are read as the wrong component.
        for (int i = 0; i < t_transform.UIInteractionComponents.Count; i++)
        {
            string t_className = t_transform.UIInteractionComponents[i];
            // A name with no matching case consumes no bytes. This agrees with the saver, where
            // the same names write nothing.
            switch (t_className)
            {
                #region 数据复合动画器组件

                // Every component block starts with a presence byte: the saver writes 0 when the
                // entity lacks the component and 1 before its fields. On any value other than 1,
                // continue moves to the next name with only that byte consumed.
                case nameof(AnimatorComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_anim = Coordinator.Instance.GetComponent<AnimatorComponent>(t_entity);
                    // The number of speeds read comes from the new component's Speeds array, not
                    // from the file, so that array must have the same length as when the scene was
                    // saved.
                    for (int j = 0; j < t_anim.Speeds.Length; j++)
                    {
                        t_anim.Speeds[j] = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }

                    break;

                #endregion

                #region 货架数据

                // Shelves block: grid size triple, two grid table ints, legs height, interval,
                // length-prefixed goods name, goods size triple and retention rate.
                case nameof(Shelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_shelves = Coordinator.Instance.GetComponent<Shelves_DefComponent>(t_entity);
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves.gridSize.Value = t_sizeOfGrid;
                    t_sizeOfShelvesTab = Vector2Int.zero;
                    t_sizeOfShelvesTab.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfShelvesTab.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves.gridTable.Value = t_sizeOfShelvesTab;
                    t_shelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves._shelvesInterval.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    // The goods size triple is read at offsets 0, 4 and 8, and the cursor then
                    // moves twelve bytes at once.
                    t_shelves.goodsSize.Value = new Vector3Int(System.BitConverter.ToInt32(t_datas, t_binStartIndex),
                        System.BitConverter.ToInt32(t_datas, t_binStartIndex + 4), System.BitConverter.ToInt32(t_datas, t_binStartIndex + 8));
                    t_binStartIndex += 12;
                    t_shelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region RGV数据

                // Linear RGV block: size triple, track length int, then one byte each for RGV
                // count and RGV type.
                case nameof(LinearRGV_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_linearRGV = Coordinator.Instance.GetComponent<LinearRGV_DefComponent>(t_entity);
                    t_sizeOfRgv = Vector3Int.zero;
                    t_sizeOfRgv.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_linearRGV._SizeOfRgv.Value = t_sizeOfRgv;
                    t_linearRGV._LengthOfTrack.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    // These two fields were written with WriteByte, so each holds a value from 0
                    // to 255 and takes exactly one byte.
                    t_linearRGV._RgvNum.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    t_linearRGV._RgvType.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    break;

                // The circular RGV block is the linear one without the track length: size triple,
                // then the count and type bytes.
                case nameof(CircularRGV_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_circularRGV = Coordinator.Instance.GetComponent<CircularRGV_DefComponent>(t_entity);
                    t_sizeOfRgv = Vector3Int.zero;
                    t_sizeOfRgv.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_circularRGV._SizeOfRgv.Value = t_sizeOfRgv;
                    t_circularRGV._RgvNum.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    t_circularRGV._RgvType.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    break;

                #endregion

                #region 颜色部件

                // Appearance block: presence byte, part count byte, then red, green and blue
                // floats for each part. Two parts take 1 + 1 + 24 = 26 bytes.
                case nameof(AppearanceComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter == 1)
                    {
                        t_partNum = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        t_appea = Coordinator.Instance.GetComponent<AppearanceComponent>(t_entity);
                        for (int j = 0; j < t_partNum; j++)
                        {
                            t_color.r = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            t_color.g = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            t_color.b = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            t_color.a = 1f;
                            // Alpha is not stored, so it is fixed at 1; colours are applied by
                            // index, so part j in the file goes to part j of the new component.
                            t_appea.SetThePartsColor(t_color, j);
                        }
                    }
                    else
                    {
                        // When the presence byte is not 1, the block is that one byte alone.
                    }

                    break;

                #endregion

                #region 货叉
                // Fork stacker block: size triple, track length int, then one byte that enables
                // the top track.
                case nameof(ForkStacker_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_forkStacker = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(t_entity);
                    t_sizeOfForkStacker = Vector3Int.zero;
                    t_sizeOfForkStacker.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_forkStacker._SizeOfForkStacker.Value = t_sizeOfForkStacker;
                    t_forkStacker._TrackLength.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_inter = t_datas[t_binStartIndex];
                    // Any non-zero byte counts as enabled, although the saver writes only 0 or 1.
                    t_forkStacker._EnableTopTrack.Value = t_inter != 0;
                    t_binStartIndex += 1;
                    break;

                #endregion

                #region 地堆

                // Ground stacking block: goods size triple, grid table triple, goods interval,
                // goods name, goods direction and retention rate. One local vector carries both
                // triples, and each triple is assigned to its property before the vector is
                // overwritten.
                case nameof(GroundStacking_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_groundStacking = Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(t_entity);
                    t_sizeOfGround = Vector3Int.zero;
                    t_sizeOfGround.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.goodsSize.Value = t_sizeOfGround;
                    t_sizeOfGround.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.gridTable.Value = t_sizeOfGround;
                    t_groundStacking._goodsInterval.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_groundStacking.goodsDir.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 地堆货架

                // Ground shelves block: grid size triple, grid table triple, shelves interval,
                // goods name, goods size triple and retention rate. One local vector again carries
                // all three triples in turn.
                case nameof(GroundShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_groundShelves = Coordinator.Instance.GetComponent<GroundShelves_DefComponent>(t_entity);
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.gridSize.Value = t_sizeOfGrid;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.gridTable.Value = t_sizeOfGrid;
                    t_groundShelves._shelvesInterval.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.goodsSize.Value = t_sizeOfGrid;
                    t_groundShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 站点类型

                // Type block: presence byte and a four-byte value, of which only the first byte is
                // read into the type. The cursor still moves four bytes, keeping it aligned with
                // the saver.
                case nameof(Type_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_type = Coordinator.Instance.GetComponent<Type_DefComponent>(t_entity);
                    t_type._Type.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 包装机

                // Wrapping machine block: child size triple, then machine height.
                case nameof(WrappingMachine_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_wappingMachine = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(t_entity);
                    t_sizeOfChilds = Vector3Int.zero;
                    t_sizeOfChilds.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfChilds.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfChilds.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_wappingMachine._SizeOfChild.Value = t_sizeOfChilds;
                    t_wappingMachine._HeightOfWrappingMachine.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 曲线轨道

                // Curve track block: circle radius, track width and curve angle, passed together
                // to one setter call rather than assigned one by one.
                case nameof(CurveTrack_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_curveTrack = Coordinator.Instance.GetComponent<CurveTrack_DefComponent>(t_entity);
                    t_circleRadius = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_trackWidth = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_curveAngle = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_curveTrack.Call_SetAllValuesOfAllParameters(t_circleRadius, t_trackWidth, t_curveAngle);
                    break;

                #endregion

                #region 螺旋轨道

                // Spiral elevator block: six ints passed in file order to one setter. The saver
                // writes pillar radius, track width, curve angle, elevator height, total angle and
                // height to ground, so the fifth value read here is the stored total angle.
                case nameof(SpiralElevator_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_spiralElevator = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(t_entity);
                    t_pillarRadius = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_trackWidth = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_curveAngle = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_elevatorHeight = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_height = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_heightToGround = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_spiralElevator.Call_SetAllValuesOfAllParameters(t_pillarRadius, t_trackWidth, t_curveAngle, t_elevatorHeight, t_height,
                        t_heightToGround);
                    break;

                #endregion

                #region RGV货架系统组件参数

                // RGV shelves block: grid table triple, legs height, goods name, goods size
                // triple, retention rate, car count, car maximum speed, lifting speed, then a
                // counted list of lifting position triples.
                case nameof(RgvShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_rgvShelves = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(t_entity);
                    t_sizeOfGridTab = Vector3Int.zero;
                    t_sizeOfGridTab.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGridTab.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGridTab.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.gridTable.Value = t_sizeOfGridTab;
                    t_rgvShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfForkStacker = Vector3Int.zero;
                    t_sizeOfForkStacker.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.goodsSize.Value = t_sizeOfForkStacker;
                    t_rgvShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.carCnt.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.carMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.liftingSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    // Existing positions are cleared so the list ends up holding exactly the
                    // stored ones; a stored count of zero leaves it empty.
                    if (t_rgvShelves.liftingPoses.Count > 0)
                    {
                        t_rgvShelves.liftingPoses.Clear();
                    }

                    for (int j = 0; j < t_partNum; j++)
                    {
                        t_sizeOfForkStacker.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfForkStacker.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfForkStacker.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        // The same local vector is refilled for every position; Vector3Int is a
                        // struct, so each Add stores its own copy.
                        t_rgvShelves.liftingPoses.Add(t_sizeOfForkStacker);
                    }

                    // Runs after the list is refilled, so it works from the loaded positions.
                    t_rgvShelves.Call_ResetTheLiftingPoses();
                    break;

                #endregion

                #region 穿梭车多排货架系统组件参数

                // Variable RGV shelves block: aisle, row and level numbers, a counted list of
                // column grid numbers, legs height, goods name, goods size triple, retention rate,
                // car count, then parent and child car speeds.
                case nameof(VariableRgvShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_VariableRgvShelves = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(t_entity);
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.aisleNumber.Value = t_partNum;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.rowsNumber.Value = t_partNum;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.levelNumber.Value = t_partNum;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    // Column values overwrite existing slots by index; this loop never adds
                    // entries, so the list must already hold at least the stored count.
                    for (int j = 0; j < t_partNum; j++)
                    {
                        t_VariableRgvShelves.colsGridNumber[j] = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }

                    t_VariableRgvShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.goodsSize.Value = t_sizeOfGrid;
                    t_VariableRgvShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.carCnt.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.ParentCarMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.ChildCarMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 多列多排穿梭车货架系统

                // Multi RGV shelves as this older reader takes it: grid size, legs height, level,
                // row, aisle and positions-per-grid numbers, a second legs height, goods name,
                // goods size, retention rate, car count and car speed. The second legs height is
                // the one that remains.
                case nameof(MultiRgvShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_multiRgvShelves = Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_entity);
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.gridSize.Value = t_sizeOfGrid;
                    t_multiRgvShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.levelNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.rowsNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.aisleNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.posNumberOfGrid.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.goodsSize.Value = t_sizeOfGrid;
                    t_multiRgvShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.carCnt.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.carMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 常规货架

                // Common shelves block: grid size triple, level, row and aisle numbers, aisle
                // width, positions per grid, legs height, then two length-prefixed strings for
                // shelves type and goods name, goods size triple and retention rate.
                case nameof(CommonShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_commonShelves = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(t_entity);
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.gridSize.Value = t_sizeOfGrid;
                    t_commonShelves.levelNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.rowsNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.aisleNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.aisleWidth.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.posNumberOfGrid.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //货架种类的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.shelvesType.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_commonShelves.goodsSize.Value = t_sizeOfGrid;
                    t_commonShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                    #endregion
            }
        }

        // Size, position and scale are assigned only after all component blocks; the position here
        // is the stored integer triple, not the scaled value used at creation.
        t_readInfo.AppendLine("组件设置完成！");
        //设置实体姿态
        t_transform.Size.Value = t_size;
        t_transform.Position.Value = t_position;
        t_transform.Scale.Value = t_scale;
        //读取吸附数据
        t_readInfo.Append("开始处理吸附关系：");
        // Trailing adsorption block of the older layout: a flag byte and, when it is 1, a link
        // count and that many unsigned linked IDs. Any other flag value ends the record here.
        t_inter = t_datas[t_binStartIndex];
        t_binStartIndex += 1;
        if (t_inter == 1)
        {
            // The entry is found by this record's ID in the adsorption system's entitys
            // collection, so an entry for that ID must exist there.
            AdsorptionSystem.AdsorptionInfo t_adsInfo = t_adsorptS.entitys[t_id];
            t_inter = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            // The linked-ID list is padded with GlobalData.MaxEntity up to the stored count, so
            // every index written below exists. With two slots and a count of four, two MaxEntity
            // values are appended and then all four slots are overwritten; slots past the count
            // keep their values.
            for (int i = t_adsInfo._InterfaceLinkedID.Count; i < t_inter; ++i)
            {
                t_adsInfo._InterfaceLinkedID.Add(GlobalData.MaxEntity);
            }

            // Both branches read the same layout: count unsigned IDs placed in slots from 0
            // upward.
            if (t_adsInfo._AdsorptionComponent.Owner.ModelTableID == "34")
            {
                for (int i = 0; i < t_inter; i++)
                {
                    uint t_linkID = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_adsInfo._InterfaceLinkedID[i] = t_linkID;
                }
            }
            else
            {
                for (int i = 0; i < t_inter; i++)
                {
                    uint t_linkID = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_adsInfo._InterfaceLinkedID[i] = t_linkID;
                }
            }
        }

        t_readInfo.AppendLine("吸附关系还原完成！");
    }

    /// <summary>
    /// Reads one entity record of the current layout. Header and component blocks are the same as
    /// in ReadAndSetTheEntityData, with no trailing adsorption block. The interaction byte also
    /// sets visibility, and the variable and multi RGV shelves blocks set their load flags.
    /// </summary>
    private void ReadAndOnlySetTheEntityData(byte[] t_datas, ref int t_binStartIndex, DeformationSystem t_deformatS, ref StringBuilder t_readInfo)
    {
        t_readInfo.Clear();
        t_readInfo.AppendLine("开始读取对象，");
        // Header order matches SaveTheAllEntitiesData: ID, table ID, table name, entity name and
        // resource ID, then position, angles and size as int triples and scale as three floats.
        uint t_id = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_readInfo.Append(string.Format("ID为{0},", t_id));
        //设备名称的字符串长度
        int t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelTableID = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        t_readInfo.AppendLine("表ID为" + t_modelTableID + "；");
        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelTableName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        //读取实体名字的字符串长度
        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        t_readInfo.Append("实体名为" + t_modelName + "；开始读取姿态信息：");
        //资源ID
        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_modelId = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;

        Vector3Int t_position = Vector3Int.zero;
        t_position.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_position.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_position.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        Vector3Int t_eulerAngles = Vector3Int.zero;
        t_eulerAngles.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_eulerAngles.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_eulerAngles.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        Vector3Int t_size = Vector3Int.zero;
        t_size.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_size.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_size.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        // Scale is read as floats while the other pose parts are ints, matching the types the
        // saver wrote.
        Vector3 t_scale = new Vector3(System.BitConverter.ToSingle(t_datas, t_binStartIndex), System.BitConverter.ToSingle(t_datas, t_binStartIndex + 4),
            System.BitConverter.ToSingle(t_datas, t_binStartIndex + 8));
        t_binStartIndex += 12;
        t_readInfo.AppendLine("实体姿态读取完成！");
        //标记，指示交互组件是否为交互对象
        t_readInfo.Append("开始加载资源:");
        // This byte was written from CanInteractions and from whether the model object was active.
        int t_inter = t_datas[t_binStartIndex];
        t_binStartIndex += 1;
        Vector3 t_posWS = Vector3.one;
        // The creation position is the stored integer position times 0.01; for example, a stored y
        // of -40 becomes -0.4.
        t_posWS.x = t_position.x * 0.01f;
        t_posWS.y = t_position.y * 0.01f;
        t_posWS.z = t_position.z * 0.01f;
        Entity t_entity =
            Coordinator.Instance.CreateAndInitializedEntity(t_posWS, t_id, t_modelTableID, t_modelTableName);
        t_entity.modelName.Value = t_modelName;
        t_entity.modelID.Value = t_modelId;
        t_readInfo.AppendLine("加载完成！");

        TransformComponent t_transform = Coordinator.Instance.GetComponent<TransformComponent>(t_entity);
        t_transform.EulerAngles.Value = t_eulerAngles;
        // 1 means interactable and shown, 0 means shown but not interactable, and 2 means hidden
        // and not interactable. Any other value leaves both settings as creation left them.
        switch (t_inter)
        {
            case 1:
                t_transform.CanInteractions = true;
                t_transform.Owner.ModelTrans.gameObject.SetActive(true);
                break;
            case 0:
                t_transform.CanInteractions = false;
                t_transform.Owner.ModelTrans.gameObject.SetActive(true);
                break;
            case 2:
                t_transform.CanInteractions = false;
                t_transform.Owner.ModelTrans.gameObject.SetActive(false);
                break;
        }

        // Called only after the interaction and visibility state above are set.
        t_deformatS.OnEvent_MouseClick(t_transform);
        //设置交互组件
        t_readInfo.Append("开始设置组件参数：");
        AnimatorComponent t_anim;
        Shelves_DefComponent t_shelves;
        LinearRGV_DefComponent t_linearRGV;
        CircularRGV_DefComponent t_circularRGV;
        Vector3Int t_sizeOfRgv;
        int t_partNum;
        AppearanceComponent t_appea;
        Color t_color;
        ForkStacker_DefComponent t_forkStacker;
        Vector3Int t_sizeOfForkStacker;
        GroundStacking_DefComponent t_groundStacking;
        Vector3Int t_sizeOfGround;
        GroundShelves_DefComponent t_groundShelves;
        Vector3Int t_sizeOfGrid;
        Type_DefComponent t_type;
        WrappingMachine_DefComponent t_wappingMachine;
        Vector3Int t_sizeOfChilds;
        CurveTrack_DefComponent t_curveTrack;
        int t_circleRadius;
        int t_trackWidth;
        int t_curveAngle;
        SpiralElevator_DefComponent t_spiralElevator;
        int t_pillarRadius;
        int t_elevatorHeight;
        int t_height;
        int t_heightToGround;
        RgvShelves_DefComponent t_rgvShelves;
        Vector3Int t_sizeOfGridTab;
        Vector2Int t_sizeOfShelvesTab;
        VariableRgvShelves_DefComponent t_VariableRgvShelves;
        MultiRgvShelves_DefComponent t_multiRgvShelves;
        CommonShelves_DefComponent t_commonShelves;
        // Each matched name consumes its block exactly as SaveTheAllEntitiesData wrote it for the
        // same name, so the two lists of names must agree in content and order.
        for (int i = 0; i < t_transform.UIInteractionComponents.Count; i++)
        {
            string t_className = t_transform.UIInteractionComponents[i];
            switch (t_className)
            {
                #region 数据复合动画器组件

                // Presence byte first; when it is not 1 the component had nothing stored, and
                // continue passes to the next name.
                case nameof(AnimatorComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_anim = Coordinator.Instance.GetComponent<AnimatorComponent>(t_entity);
                    // The speed count is the component's own array length; the file holds no count
                    // for it.
                    for (int j = 0; j < t_anim.Speeds.Length; j++)
                    {
                        t_anim.Speeds[j] = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }

                    break;

                #endregion

                #region 货架数据

                // Unlike the other shelf types, plain shelves store the grid table as two ints
                // rather than a triple.
                case nameof(Shelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_shelves = Coordinator.Instance.GetComponent<Shelves_DefComponent>(t_entity);
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves.gridSize.Value = t_sizeOfGrid;
                    t_sizeOfShelvesTab = Vector2Int.zero;
                    t_sizeOfShelvesTab.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfShelvesTab.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves.gridTable.Value = t_sizeOfShelvesTab;
                    t_shelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves._shelvesInterval.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_shelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_shelves.goodsSize.Value = new Vector3Int(System.BitConverter.ToInt32(t_datas, t_binStartIndex),
                        System.BitConverter.ToInt32(t_datas, t_binStartIndex + 4), System.BitConverter.ToInt32(t_datas, t_binStartIndex + 8));
                    t_binStartIndex += 12;
                    t_shelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region RGV数据

                // One byte each for RGV count and type, matching the WriteByte calls in the saver.
                case nameof(LinearRGV_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_linearRGV = Coordinator.Instance.GetComponent<LinearRGV_DefComponent>(t_entity);
                    t_sizeOfRgv = Vector3Int.zero;
                    t_sizeOfRgv.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_linearRGV._SizeOfRgv.Value = t_sizeOfRgv;
                    t_linearRGV._LengthOfTrack.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_linearRGV._RgvNum.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    t_linearRGV._RgvType.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    break;

                case nameof(CircularRGV_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_circularRGV = Coordinator.Instance.GetComponent<CircularRGV_DefComponent>(t_entity);
                    t_sizeOfRgv = Vector3Int.zero;
                    t_sizeOfRgv.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfRgv.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_circularRGV._SizeOfRgv.Value = t_sizeOfRgv;
                    t_circularRGV._RgvNum.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    t_circularRGV._RgvType.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    break;

                #endregion

                #region 颜色部件

                // Alpha is rebuilt as 1, because only red, green and blue are stored. Three parts
                // take 1 + 1 + 36 = 38 bytes, counting the presence and count bytes.
                case nameof(AppearanceComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter == 1)
                    {
                        t_partNum = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        t_appea = Coordinator.Instance.GetComponent<AppearanceComponent>(t_entity);
                        for (int j = 0; j < t_partNum; j++)
                        {
                            t_color.r = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            t_color.g = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            t_color.b = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            t_color.a = 1f;
                            t_appea.SetThePartsColor(t_color, j);
                        }
                    }
                    else
                    {
                        // When the presence byte is not 1, the block is that one byte alone.
                    }

                    break;

                #endregion

                #region 货叉

                // The saver writes the top-track flag as 1 or 0, and here any non-zero byte reads
                // as true.
                case nameof(ForkStacker_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_forkStacker = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(t_entity);
                    t_sizeOfForkStacker = Vector3Int.zero;
                    t_sizeOfForkStacker.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_forkStacker._SizeOfForkStacker.Value = t_sizeOfForkStacker;
                    t_forkStacker._TrackLength.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_inter = t_datas[t_binStartIndex];
                    t_forkStacker._EnableTopTrack.Value = t_inter != 0;
                    t_binStartIndex += 1;
                    break;

                #endregion

                #region 地堆

                // Goods size is assigned before the same local is refilled with the grid table, so
                // each property gets its own triple.
                case nameof(GroundStacking_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_groundStacking = Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(t_entity);
                    t_sizeOfGround = Vector3Int.zero;
                    t_sizeOfGround.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.goodsSize.Value = t_sizeOfGround;
                    t_sizeOfGround.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGround.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.gridTable.Value = t_sizeOfGround;
                    t_groundStacking._goodsInterval.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_groundStacking.goodsDir.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundStacking.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 地堆货架

                // Grid size, grid table and goods size are three separate triples read through one
                // local vector, each assigned before the next read.
                case nameof(GroundShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_groundShelves = Coordinator.Instance.GetComponent<GroundShelves_DefComponent>(t_entity);
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.gridSize.Value = t_sizeOfGrid;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.gridTable.Value = t_sizeOfGrid;
                    t_groundShelves._shelvesInterval.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_groundShelves.goodsSize.Value = t_sizeOfGrid;
                    t_groundShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 站点类型

                // Reads only the first of the four bytes the saver wrote for the type, then moves
                // past all four.
                case nameof(Type_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_type = Coordinator.Instance.GetComponent<Type_DefComponent>(t_entity);
                    t_type._Type.Value = t_datas[t_binStartIndex];
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 包装机

                case nameof(WrappingMachine_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_wappingMachine = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(t_entity);
                    t_sizeOfChilds = Vector3Int.zero;
                    t_sizeOfChilds.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfChilds.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfChilds.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_wappingMachine._SizeOfChild.Value = t_sizeOfChilds;
                    t_wappingMachine._HeightOfWrappingMachine.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    break;

                #endregion

                #region 曲线轨道

                // The three curve values are applied in a single call once all are read.
                case nameof(CurveTrack_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_curveTrack = Coordinator.Instance.GetComponent<CurveTrack_DefComponent>(t_entity);
                    t_circleRadius = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_trackWidth = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_curveAngle = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_curveTrack.Call_SetAllValuesOfAllParameters(t_circleRadius, t_trackWidth, t_curveAngle);
                    break;

                #endregion

                #region 螺旋轨道

                // The fifth int is the total angle the saver wrote, and it is passed to the setter
                // in that fifth place.
                case nameof(SpiralElevator_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_spiralElevator = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(t_entity);
                    t_pillarRadius = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_trackWidth = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_curveAngle = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_elevatorHeight = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_height = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_heightToGround = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_spiralElevator.Call_SetAllValuesOfAllParameters(t_pillarRadius, t_trackWidth, t_curveAngle, t_elevatorHeight, t_height,
                        t_heightToGround);
                    break;

                #endregion

                #region RGV货架系统组件参数

                // Here the grid table is a full triple. Goods size and every lifting position
                // reuse one local vector, and each assignment or Add copies its current value.
                case nameof(RgvShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_rgvShelves = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(t_entity);
                    t_sizeOfGridTab = Vector3Int.zero;
                    t_sizeOfGridTab.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGridTab.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGridTab.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.gridTable.Value = t_sizeOfGridTab;
                    t_rgvShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfForkStacker = Vector3Int.zero;
                    t_sizeOfForkStacker.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfForkStacker.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.goodsSize.Value = t_sizeOfForkStacker;
                    t_rgvShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.carCnt.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.carMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_rgvShelves.liftingSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    // Clearing before refilling keeps loaded positions from being appended to any
                    // already present.
                    if (t_rgvShelves.liftingPoses.Count > 0)
                    {
                        t_rgvShelves.liftingPoses.Clear();
                    }

                    for (int j = 0; j < t_partNum; j++)
                    {
                        t_sizeOfForkStacker.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfForkStacker.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfForkStacker.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_rgvShelves.liftingPoses.Add(t_sizeOfForkStacker);
                    }

                    // Applies the refilled lifting positions.
                    t_rgvShelves.Call_ResetTheLiftingPoses();
                    break;

                #endregion

                #region 穿梭车多排货架系统组件参数

                case nameof(VariableRgvShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_VariableRgvShelves = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(t_entity);
                    // The component is marked as coming from a file, and isInit stays false while
                    // its fields are filled; it becomes true only after the last field of the
                    // block is read.
                    t_VariableRgvShelves.isAddFromBinaryFileOrChanged = true;
                    t_VariableRgvShelves.isInit.Value = false;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.aisleNumber.Value = t_partNum;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.rowsNumber.Value = t_partNum;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.levelNumber.Value = t_partNum;
                    t_partNum = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    // Column values overwrite existing slots and never add any, so the stored
                    // count must not exceed the list's current size.
                    for (int j = 0; j < t_partNum; j++)
                    {
                        t_VariableRgvShelves.colsGridNumber[j] = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }

                    t_VariableRgvShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.goodsSize.Value = t_sizeOfGrid;
                    t_VariableRgvShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.carCnt.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.ParentCarMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_VariableRgvShelves.ChildCarMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    // levelCnt is copied from levelNumber after isInit becomes true, so it holds
                    // the loaded level number.
                    t_VariableRgvShelves.isInit.Value = true;
                    t_VariableRgvShelves.levelCnt = t_VariableRgvShelves.levelNumber.Value;
                    break;

                #endregion

                #region 多列多排穿梭车货架系统

                case nameof(MultiRgvShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter != 1)
                    {
                        continue;
                    }

                    t_multiRgvShelves = Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_entity);
                    // Same load flag and isInit bracketing as the variable RGV shelves. The field
                    // order is grid size, level, row, aisle, positions per grid, legs height,
                    // goods name, goods size, retention rate, car count and car speed, as
                    // SaveTheAllEntitiesData writes it.
                    t_multiRgvShelves.isAddFromBinaryFileOrChanged = true;
                    t_multiRgvShelves.isInit.Value = false;
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.gridSize.Value = t_sizeOfGrid;
                    t_multiRgvShelves.levelNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.rowsNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.aisleNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.posNumberOfGrid.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    //物品名称的字符串长度
                    t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                    t_binStartIndex += t_keyLength;
                    t_sizeOfGrid = Vector3Int.zero;
                    t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.goodsSize.Value = t_sizeOfGrid;
                    t_multiRgvShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.carCnt.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.carMaxSpeed.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                    t_binStartIndex += 4;
                    t_multiRgvShelves.isInit.Value = true;
                    t_multiRgvShelves.levelCnt = t_multiRgvShelves.levelNumber.Value;
                    break;

                #endregion

                #region 常规货架

                // This case uses an if block instead of continue for a missing component; either
                // way only the presence byte is consumed.
                case nameof(CommonShelves_DefComponent):
                    t_inter = t_datas[t_binStartIndex];
                    t_binStartIndex += 1;
                    if (t_inter == 1)
                    {
                        t_commonShelves = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(t_entity);
                        t_sizeOfGrid = Vector3Int.zero;
                        t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.gridSize.Value = t_sizeOfGrid;
                        t_commonShelves.levelNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.rowsNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.aisleNumber.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.aisleWidth.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.posNumberOfGrid.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.shelvesLegsHeight.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        //货架种类的字符串长度
                        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.shelvesType.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                        t_binStartIndex += t_keyLength;
                        //物品名称的字符串长度
                        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
                        t_binStartIndex += t_keyLength;
                        t_sizeOfGrid = Vector3Int.zero;
                        t_sizeOfGrid.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfGrid.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_sizeOfGrid.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        t_commonShelves.goodsSize.Value = t_sizeOfGrid;
                        t_commonShelves.goodsRetentionRate.Value = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }

                    break;

                    #endregion
            }
        }

        // The pose is assigned last, as in the older reader. No adsorption data follows here,
        // because in this layout the adsorption table comes after all entity records.
        t_readInfo.AppendLine("组件设置完成！");
        //设置实体姿态
        t_transform.Size.Value = t_size;
        t_transform.Position.Value = t_position;
        t_transform.Scale.Value = t_scale;
    }

    /// <summary>
    /// Reads one entry of the adsorption table and writes it into the matching entity's linked-ID
    /// list. An entry holds an entity ID, a link count and that many unsigned linked IDs. LoadV3_1
    /// calls this after all entities exist.
    /// </summary>
    private void ReadAndOnlySetTheAdsMatchData(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS, ref StringBuilder t_readInfo)
    {
        t_readInfo.Clear();
        uint t_id = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // The entry is found by the stored ID, so the adsorption system must hold an entry for the
        // entity with that ID, created from the entity records earlier.
        AdsorptionSystem.AdsorptionInfo t_adsInfo = t_adsorptS.entitys[t_id];
        t_readInfo.Append(string.Format("开始处理ID为{0}名为{1}实体的吸附关系：", t_id, t_adsInfo._AdsorptionComponent.Owner.modelName));
        int t_count = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // Pads with GlobalData.MaxEntity up to the stored count before the indexed writes below; a
        // count at or below the current size adds nothing.
        for (int i = t_adsInfo._InterfaceLinkedID.Count; i < t_count; ++i)
        {
            t_adsInfo._InterfaceLinkedID.Add(GlobalData.MaxEntity);
        }

        // Both branches read count unsigned IDs into slots from 0 upward.
        if (t_adsInfo._AdsorptionComponent.Owner.ModelTableID == "34")
        {
            for (int i = 0; i < t_count; i++)
            {
                uint t_linkID = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_adsInfo._InterfaceLinkedID[i] = t_linkID;
            }
        }
        else
        {
            for (int i = 0; i < t_count; i++)
            {
                uint t_linkID = System.BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_adsInfo._InterfaceLinkedID[i] = t_linkID;
            }
        }
        t_readInfo.AppendLine("吸附关系还原完成！");
    }
    /// <summary>
    /// 读取实体的路径信息
    /// </summary>
    /// <param name="t_datas"></param>
    /// <param name="t_binStartIndex"></param>
    private void ReadAndSetTheMotionPathData(byte[] t_datas, ref int t_binStartIndex)
    {
        // Motion paths go into the simulation system's list, and the per-path catch below
        // rethrows, so one bad path ends the whole load.
        MotionSimulationSystem t_motionS = Coordinator.Instance.GetSystem<ECS.MotionSimulationSystem>();
        // Path table: an int count, then for each path an int path type, length-prefixed path and
        // goods names, a goods size triple, a hide-at-end byte, a loading frequency int, and two
        // counted lists of uint point IDs and entity IDs.
        int t_count = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // t_numOfString is reused for the path type, both string lengths and the loading value,
        // while t_num holds each list count.
        int t_numOfString = 0;
        int t_num = 0;
        for (int i = 0; i < t_count; i++)
        {
            try
            {
                // The info object is appended only after all its fields are read, so a path that
                // fails partway is never added.
                MotionSimulationSystem.MotionPathInfo t_pathInfo = new MotionSimulationSystem.MotionPathInfo();
                t_numOfString = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                // The int is cast straight to E_PathType with no range check, so a value with no
                // named member still becomes an enum value.
                t_pathInfo._PathType = (MotionSimulationSystem.E_PathType)t_numOfString;
                t_numOfString = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_pathInfo._PathName.Value = System.Text.Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_numOfString);
                t_binStartIndex += t_numOfString;
                t_numOfString = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_pathInfo._GoodsName = System.Text.Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_numOfString);
                t_binStartIndex += t_numOfString;
                Vector3Int t_size = Vector3Int.zero;
                t_size.x = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_size.y = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_size.z = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_pathInfo._GoodsSize.Value = t_size;
                // Only a byte of exactly 1 means hide at end; the saver writes 1 or 0.
                t_pathInfo._IsHideInEnd = t_datas[t_binStartIndex] == 1;
                t_binStartIndex += 1;
                t_numOfString = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_pathInfo._LoadingHZ = t_numOfString;
                t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                // Each list is created with its stored count as capacity and filled by Add; a
                // negative count throws from the list constructor.
                t_pathInfo._PathPointIDs = new ListUintReactiveProperty(new List<uint>(t_num));
                for (int j = 0; j < t_num; j++)
                {
                    t_pathInfo._PathPointIDs.Add(System.BitConverter.ToUInt32(t_datas, t_binStartIndex));
                    t_binStartIndex += 4;
                }

                t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_pathInfo._PathEntityIDs = new ListUintReactiveProperty(new List<uint>(t_num));
                for (int j = 0; j < t_num; j++)
                {
                    t_pathInfo._PathEntityIDs.Add(System.BitConverter.ToUInt32(t_datas, t_binStartIndex));
                    t_binStartIndex += 4;
                }

                // Paths are appended to whatever the system's list already holds; nothing here
                // clears it first.
                t_motionS._MotionInfos.Add(t_pathInfo);
            }
            catch (Exception e)
            {
                // Unlike entity records, a failed path has no end offset to skip to, so the error
                // is logged with the path index and position and then rethrown.
                SepLog.Log(LogCategory.Error, string.Format("读取第{0}条路径数据出错：{1},报错位置：{2}。", i, e.Message, t_binStartIndex));
                throw;
            }
        }
    }

    /// <summary>
    /// 读取导入进来的二进制路径数据，并直接加载进来
    /// </summary>
    /// <param name="t_datas"></param>
    /// <param name="t_binStartIndex"></param>
    /// <returns></returns>
    private ConveyingMotionPath ReadMotionData(MotionManagerInterface t_motionMgr, byte[] t_datas, ref int t_binStartIndex)
    {
        // Unversioned path record: length-prefixed name, model count, birth speed, then an
        // equipment index and an interface index for each model.
        int t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_stringData = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_keyLength);
        t_binStartIndex += t_keyLength;
        int t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // The path is built from its name and model count, and animation is switched off before
        // any model is added.
        ConveyingMotionPath t_path = new ConveyingMotionPath(t_stringData, t_num);
        t_path._IsPlayingAnim = false;
        // The same variable now carries the birth speed int rather than a string length.
        t_keyLength = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_path._birthSpeed = t_keyLength;
        int t_indexOfEquipment;
        BaseEquipment t_equipment;
        for (int i = 0; i < t_num; i++)
        {
            // The first int of each pair is the equipment's position in the list rebuilt earlier
            // by ReaderScenesDataByBin, resolved through the motion manager; the variable is then
            // reused for the interface index.
            t_indexOfEquipment = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_equipment = t_motionMgr.Call_GetTheEquipmentByIndex(t_indexOfEquipment);
            t_indexOfEquipment = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            // An interface index of -1 adds the equipment with no interface transform. Any other
            // value selects that entry of the equipment's interfaces, so it must lie within that
            // list.
            if (t_indexOfEquipment == -1)
            {
                t_path.Call_AddNewModel(t_equipment, null, t_indexOfEquipment);
            }
            else
            {
                t_path.Call_AddNewModel(t_equipment, t_equipment.interfaces[t_indexOfEquipment].interfaceTrans, t_indexOfEquipment);
            }
        }

        return t_path;
    }

    /// <summary>
    /// Maps a stored type byte back to a name: 0 gives Facades, and 1 or any other byte gives
    /// Walls. The saver writes 8 for a name it does not know, so such graphics reload as Walls.
    /// </summary>
    private string GetGraphicType(byte t_type)
    {
        switch (t_type)
        {
            case 0:
                return "Facades";
            case 1:
                return "Walls";
        }

        return "Walls";
    }

    /// <summary>
    /// 读取导入的辅助图形数据并生成图形数据
    /// </summary>
    /// <param name="t_datas"></param>
    /// <param name="t_binStartIndex"></param>
    private void ReadTheGraphicDataAndSet(GraphicTool t_graphicTool, byte[] t_datas, ref int t_binStartIndex)
    {
        // Graphic table, the last block of the unversioned layout: an int count, then for each
        // graphic a type byte, three colour bytes, a counted list of float point triples, a
        // thickness int, a swell-direction byte and a height int.
        int t_lenth = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // All graphics are parsed into this array first and created in one call at the end, so a
        // parse failure creates none of them.
        GraphicData[] t_GraphicData = new GraphicData[t_lenth];
        Vector3 t_gridWS;
        for (int j = 0; j < t_lenth; j++)
        {
            GraphicData t_data = new GraphicData();
            t_data._GraphicType = GetGraphicType(t_datas[t_binStartIndex]);
            t_binStartIndex += 1;
            // Alpha starts at 255 and is never read from the file; only red, green and blue come
            // from the next three bytes.
            Color32 t_color = new Color32(1, 1, 1, 255);
            t_color.r = t_datas[t_binStartIndex];
            t_binStartIndex += 1;
            t_color.g = t_datas[t_binStartIndex];
            t_binStartIndex += 1;
            t_color.b = t_datas[t_binStartIndex];
            t_binStartIndex += 1;
            t_data._GraphicColor = t_color;
            int t_num = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_data._DrawPoses_WS = new List<Vector3>(t_num);
            for (int i = 0; i < t_num; i++)
            {
                // t_gridWS is a struct reused for every point; Add stores a copy, so later writes
                // do not alter points already in the list.
                t_gridWS.x = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_gridWS.y = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_gridWS.z = System.BitConverter.ToSingle(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_data._DrawPoses_WS.Add(t_gridWS);
            }

            t_data._ThicknessWS = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            // Swell direction round trip: the saver writes 0 for a negative direction and 1
            // otherwise, and here 0 becomes -1 while 1 stays 1. A direction of -3 reloads as -1,
            // and one of 5 reloads as 1.
            t_data._DirOfSwell = t_datas[t_binStartIndex];
            if (t_data._DirOfSwell == 0)
            {
                t_data._DirOfSwell = -1;
            }

            t_binStartIndex += 1;
            t_data._HeightOfWell = System.BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_GraphicData[j] = t_data;
        }

        // Creation happens only after the table has parsed to its end.
        t_graphicTool.CreateGraphicItemFromGraphicDatas(t_GraphicData);
    }
    #endregion
    
    #region 二进制存储

    /// <summary>
    /// 将当前场景的数据打包成二进制
    /// </summary>
    public bool SaveScenesDataToBin(GameMainMgr t_gameMgr)
    {
        // Writes the unversioned layout that ReaderScenesDataByBin reads: equipment count and
        // records, the path table only when there is equipment, the model count and records, then
        // the graphic table. Any exception is logged and returns false.
        try
        {
            // The target is the scene path plus the current scene name, the same file the
            // unversioned reader opens.
            using (FileStream fs = new FileStream(GlobalData._ScenePath + GlobalConfig.SceneName.ToString(), System.IO.FileMode.OpenOrCreate,
                       FileAccess.Write))
            {
                //存储设备数量
                byte[] bytes = System.BitConverter.GetBytes(t_gameMgr._EquipmentManager._Equipments.Count);
                fs.Write(bytes, 0, bytes.Length);
                // With zero equipment, neither equipment records nor the path count is written;
                // the reader reads the path count only when the equipment count is positive.
                if (t_gameMgr._EquipmentManager._Equipments.Count > 0)
                {
                    BaseEquipment t_equipment;
                    for (int i = 0; i < t_gameMgr._EquipmentManager._Equipments.Count; i++)
                    {
                        t_equipment = t_gameMgr._EquipmentManager._Equipments[i];
                        //存储模型名称
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_equipment._ModelData._Name);
                        //写入模型名称的字符串长度
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        //写入数据
                        fs.Write(bytes, 0, bytes.Length);

                        // Config ints are written as a count followed by each value, the layout
                        // ReaderTheModelsConfigData reads back.
                        int[] t_config = t_equipment.GetTheConfigDataFromTheModel();
                        //存储模型的配置数据数量
                        bytes = System.BitConverter.GetBytes(t_config.Length);
                        fs.Write(bytes, 0, bytes.Length);
                        for (int j = 0; j < t_config.Length; j++)
                        {
                            //存储模型的配置数据
                            bytes = System.BitConverter.GetBytes(t_config[j]);
                            fs.Write(bytes, 0, bytes.Length);
                        }
                    }

                    //存储路径数据
                    List<ConveyingMotionPath> t_paths = t_gameMgr._MotionPage._twoLevelMenu_Tools[0].Call_GetAllTheMotionPath();
                    //存储路径数量
                    bytes = System.BitConverter.GetBytes(t_paths.Count);
                    fs.Write(bytes, 0, bytes.Length);
                    ConveyingMotionPath t_path;
                    for (int i = 0; i < t_paths.Count; i++)
                    {
                        t_path = t_paths[i];
                        //存储路径名称
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_path._PathName);
                        //写入该路径名称的字符串长度
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        //写入数据
                        fs.Write(bytes, 0, bytes.Length);
                        //存储所有的路径模型数量
                        bytes = System.BitConverter.GetBytes(t_path._PathModels.Count);
                        // The model count goes before the birth speed, the order in which
                        // ReadMotionData reads them.
                        fs.Write(bytes, 0, bytes.Length);
                        //存储出生速度
                        bytes = System.BitConverter.GetBytes(t_path._birthSpeed);
                        fs.Write(bytes, 0, bytes.Length);
                        for (int j = 0; j < t_path._PathModels.Count; j++)
                        {
                            BaseEquipment t_pathEquipment = t_path._PathModels[j];
                            // Each path model is stored as the index of the first equipment that
                            // IsTheSameModel matches; ReadMotionData resolves that index against
                            // the rebuilt equipment list.
                            for (int k = 0; k < t_gameMgr._EquipmentManager._Equipments.Count; k++)
                            {
                                if (t_gameMgr._EquipmentManager.IsTheSameModel(t_pathEquipment, t_gameMgr._EquipmentManager._Equipments[k]))
                                {
                                    //存储设备索引
                                    bytes = System.BitConverter.GetBytes(k);
                                    fs.Write(bytes, 0, bytes.Length);
                                    break;
                                }
                            }

                            //存储对应的接口索引
                            bytes = System.BitConverter.GetBytes(t_path._indexOfInterfaces[j]);
                            // The interface index comes from the path's list at the same position
                            // j; a stored -1 reloads as an equipment with no interface transform.
                            fs.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                //存储所有模型数量
                bytes = System.BitConverter.GetBytes(t_gameMgr._ModelManager._Models.Count);
                fs.Write(bytes, 0, bytes.Length);
                // Declared outside the loop and reused as the config index for every model.
                int i2;
                // The model count is written even when zero, because the reader always reads it.
                if (t_gameMgr._ModelManager._Models.Count > 0)
                {
                    BaseModel t_model;
                    for (int i = 0; i < t_gameMgr._ModelManager._Models.Count; i++)
                    {
                        t_model = t_gameMgr._ModelManager._Models[i];
                        //存储模型名称
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_model._ModelData._Name);
                        //写入模型名称的字符串长度
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        //写入数据
                        fs.Write(bytes, 0, bytes.Length);

                        int[] t_config = t_model.GetTheConfigDataFromTheModel();
                        bytes = System.BitConverter.GetBytes(t_config.Length);
                        fs.Write(bytes, 0, bytes.Length);
                        for (i2 = 0; i2 < t_config.Length; i2++)
                        {
                            //存储模型的配置数据
                            bytes = System.BitConverter.GetBytes(t_config[i2]);
                            fs.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                //存储辅助数据信息
                SaveTheGraphicData(fs, t_gameMgr._UIManager._GraphicTool);

                //保存
                fs.Flush();
            }
        }
        catch (Exception e)
        {
            SepLog.Log(LogCategory.Error, e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    ///  存储场景工程到指定路径
    /// </summary>
    /// <param name="t_SceneName"></param>
    /// <returns></returns>
    public bool SaveScenesDataToBin(string t_SceneName)
    {
        // The scene path is passed first, which SaveSceneDataToBin uses as the folder, and the
        // scene name second, which it uses as the file name.
        return SaveSceneDataToBin(GlobalData._ScenePath, t_SceneName);
    }

    /// <summary>
    /// 存储场景工程到指定路径
    /// </summary>
    /// <param name="t_SceneName"></param>
    /// <param name="t_ScenePath"></param>
    /// <returns></returns>
    public bool SaveSceneDataToBin(string t_SceneName, string t_ScenePath)
    {
        // Writes the versioned layout: version, appearance data, entity count and, only when there
        // are entities, entity records, the adsorption table and the path table. Success fires the
        // save-complete event and clears the changed flag; any exception is logged and returns
        // false.
        try
        {
            // The first parameter is used as a folder: a slash is appended, the folder is created
            // when missing, and the second parameter is appended as the file name.
            t_SceneName = t_SceneName + "/";
            if (!Directory.Exists(t_SceneName))
            {
                Directory.CreateDirectory(t_SceneName);
            }

            //创建一个文件流
            using (FileStream fs = new FileStream(t_SceneName + t_ScenePath, System.IO.FileMode.OpenOrCreate,
                       FileAccess.Write))
            {
                //存储当前的文件版本
                fs.Write(System.BitConverter.GetBytes((uint)32), 0, 4);
                //保存外观数据
                Coordinator.Instance.GetSystem<ECS.AppearanceSystem>().WriteTheDataToFile(fs);
                
                //存储物体
                ECS.InteractionsSystem t_transformS = Coordinator.Instance.GetSystem<ECS.InteractionsSystem>();
                // The version 32 written above falls in the reader's 30 to 39 range, so this file
                // is parsed by LoadV3_1 after the appearance block. The count is the number of
                // transforms in the interactions system, one record each.
                byte[] bytes = System.BitConverter.GetBytes(t_transformS.Entities.Count);
                fs.Write(bytes, 0, 4);
                // With no entities the file ends at the count, and the reader then reads neither
                // the adsorption nor the path table.
                if (t_transformS.Entities.Count > 0)
                {
                    //存储设备数据
                    SaveTheAllEntitiesData(fs, ref bytes, t_transformS);
                    //存储吸附关系
                    SaveTheAdsMatchData(fs);
                    //存储路径数据
                    SaveTheMotionPathData(fs, ref bytes);
                }

                //保存
                fs.Flush();
                // The event and the cleared changed flag come only after every write and the flush
                // have finished without an exception.
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.CompleteSaveSceneProject);
                GlobalData.isChanged = false;
            }
        }
        catch (Exception e)
        {
            SepLog.Log(LogCategory.Error, e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 存储所有实体的数据
    /// </summary>
    /// <param name="fs"></param>
    /// <param name="bytes"></param>
    /// <param name="t_transformS"></param>
    private void SaveTheAllEntitiesData(FileStream fs, ref byte[] bytes, ECS.InteractionsSystem t_transformS)
    {
        // Starts at the current stream position, where the first record's end-offset field is
        // about to be written.
        int t_curPoint = (int)fs.Position;
        foreach (TransformComponent t_transform in t_transformS.Entities.Values)
        {
            // A placeholder is written first; once the record is complete, it is overwritten with
            // the real end position.
            bytes = System.BitConverter.GetBytes(t_curPoint);
            fs.Write(bytes, 0, bytes.Length);
            Entity t_entity = t_transform.Owner;
            //存储实体ID
            fs.Write(System.BitConverter.GetBytes(t_entity.ID), 0, 4);
            //存储表ID的字符串长度
            bytes = System.Text.Encoding.UTF8.GetBytes(t_entity.ModelTableID);
            // Every string is written as its UTF-8 byte length and then its bytes, so a stored
            // length counts bytes, not characters.
            fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
            //存储表ID
            fs.Write(bytes, 0, bytes.Length);
            //存储表名称的字符串长度
            bytes = System.Text.Encoding.UTF8.GetBytes(t_entity.ModelTableName);
            fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
            //存储表名称
            fs.Write(bytes, 0, bytes.Length);

            //存储设备名称的字符串长度
            bytes = System.Text.Encoding.UTF8.GetBytes(t_entity.modelName.Value);
            fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
            fs.Write(bytes, 0, bytes.Length);
            //存储设备资源ID的字符串长度
            bytes = System.Text.Encoding.UTF8.GetBytes(t_entity.modelID.Value);
            fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
            fs.Write(bytes, 0, bytes.Length);
            //存储实体姿态
            fs.Write(System.BitConverter.GetBytes(t_transform.Position.Value.x), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.Position.Value.y), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.Position.Value.z), 0, 4);

            // Position, angles and size are written as four-byte values of x, y and z, which the
            // readers take as ints; scale follows and is read back as floats.
            fs.Write(System.BitConverter.GetBytes(t_transform.EulerAngles.Value.x), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.EulerAngles.Value.y), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.EulerAngles.Value.z), 0, 4);

            fs.Write(System.BitConverter.GetBytes(t_transform.Size.Value.x), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.Size.Value.y), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.Size.Value.z), 0, 4);

            fs.Write(System.BitConverter.GetBytes(t_transform.Scale.Value.x), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.Scale.Value.y), 0, 4);
            fs.Write(System.BitConverter.GetBytes(t_transform.Scale.Value.z), 0, 4);

            // The transform is fetched again by component lookup, and that lookup decides the
            // interaction byte.
            TransformComponent t_trans = Coordinator.Instance.GetComponent<TransformComponent>(t_entity);
            //存储是否是交互对象
            if (t_trans.CanInteractions)
            {
                fs.WriteByte(1);
            }
            else
            {
                // A non-interactable entity records whether its model object is active: 0 when
                // shown, 2 when hidden. LoadV3_1 hides the model again when it reads 2.
                if (t_trans.Owner.ModelTrans.gameObject.activeSelf)
                {
                    fs.WriteByte(0);
                }
                else
                {
                    fs.WriteByte(2);
                }
            }

            AnimatorComponent t_anim;
            Shelves_DefComponent t_shelves;
            LinearRGV_DefComponent t_linearRGV;
            CircularRGV_DefComponent t_circularRGV;
            AppearanceComponent t_appea;
            ForkStacker_DefComponent t_forkStacker;
            GroundStacking_DefComponent t_groundStacking;
            GroundShelves_DefComponent t_groundShelves;
            Type_DefComponent t_type;
            WrappingMachine_DefComponent t_wappingMachine;
            CurveTrack_DefComponent t_curveTrack;
            SpiralElevator_DefComponent t_spiralElevator;
            RgvShelves_DefComponent t_rgvShelves;
            VariableRgvShelves_DefComponent t_VariableRgvShelves;
            MultiRgvShelves_DefComponent t_multiRgvShelves;
            CommonShelves_DefComponent t_commonShelves;
            // Component blocks follow the order of this entity's UIInteractionComponents; names
            // with no case write nothing, and the readers walk the same names to stay in step.
            for (int i = 0; i < t_transform.UIInteractionComponents.Count; i++)
            {
                string t_className = t_transform.UIInteractionComponents[i];
                switch (t_className)
                {
                    #region 数据复合动画器组件

                    case nameof(AnimatorComponent):
                        t_anim = Coordinator.Instance.GetComponent<AnimatorComponent>(t_entity);
                        // A missing component still writes a single 0 byte, so the reader can tell
                        // the block is empty; continue then moves on to the next name.
                        if (t_anim == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // No count is written for the speeds; the readers rely on their own Speeds
                        // array having this same length.
                        for (int j = 0; j < t_anim.Speeds.Length; j++)
                        {
                            fs.Write(System.BitConverter.GetBytes(t_anim.Speeds[j]), 0, 4);
                        }

                        break;

                    #endregion

                    #region 货架数据

                    case nameof(Shelves_DefComponent):
                        t_shelves = Coordinator.Instance.GetComponent<Shelves_DefComponent>(t_entity);
                        if (t_shelves == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // Shelves fields: grid size triple, only x and y of the grid table, legs
                        // height, interval, goods name, goods size triple and retention rate.
                        fs.Write(System.BitConverter.GetBytes(t_shelves.gridSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.gridSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.gridSize.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.gridTable.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.gridTable.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.shelvesLegsHeight.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves._shelvesInterval.Value), 0, 4);
                        //存储物品名称的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_shelves.goodsName.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.goodsSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.goodsSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.goodsSize.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_shelves.goodsRetentionRate.Value), 0, 4);
                        break;

                    #endregion

                    #region RGV数据

                    case nameof(LinearRGV_DefComponent):
                        t_linearRGV = Coordinator.Instance.GetComponent<LinearRGV_DefComponent>(t_entity);
                        if (t_linearRGV == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_linearRGV._SizeOfRgv.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_linearRGV._SizeOfRgv.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_linearRGV._SizeOfRgv.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_linearRGV._LengthOfTrack.Value), 0, 4);
                        // RGV count and type are written as single bytes.
                        fs.WriteByte(t_linearRGV._RgvNum.Value);
                        fs.WriteByte(t_linearRGV._RgvType.Value);

                        break;

                    case nameof(CircularRGV_DefComponent):
                        t_circularRGV = Coordinator.Instance.GetComponent<CircularRGV_DefComponent>(t_entity);
                        if (t_circularRGV == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_circularRGV._SizeOfRgv.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_circularRGV._SizeOfRgv.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_circularRGV._SizeOfRgv.Value.z), 0, 4);
                        fs.WriteByte(t_circularRGV._RgvNum.Value);
                        fs.WriteByte(t_circularRGV._RgvType.Value);
                        break;

                    #endregion

                    #region 颜色部件

                    case nameof(AppearanceComponent):
                        t_appea = Coordinator.Instance.GetComponent<AppearanceComponent>(t_entity);
                        if (t_appea == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // The part count is written as one byte, then a red, green and blue float
                        // triple for each part; alpha is dropped.
                        fs.WriteByte((byte)t_appea._PartsColors.Count);
                        for (int j = 0; j < t_appea._PartsColors.Count; j++)
                        {
                            Color t_color = t_appea._PartsColors[j];
                            fs.Write(System.BitConverter.GetBytes(t_color.r), 0, 4);
                            fs.Write(System.BitConverter.GetBytes(t_color.g), 0, 4);
                            fs.Write(System.BitConverter.GetBytes(t_color.b), 0, 4);
                        }

                        break;

                    #endregion

                    #region 货叉

                    case nameof(ForkStacker_DefComponent):
                        t_forkStacker = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(t_entity);
                        if (t_forkStacker == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_forkStacker._SizeOfForkStacker.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_forkStacker._SizeOfForkStacker.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_forkStacker._SizeOfForkStacker.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_forkStacker._TrackLength.Value), 0, 4);
                        // The top-track flag is stored as 1 or 0.
                        if (t_forkStacker._EnableTopTrack.Value)
                        {
                            fs.WriteByte(1);
                        }
                        else
                        {
                            fs.WriteByte(0);
                        }

                        break;

                    #endregion

                    #region 地堆

                    case nameof(GroundStacking_DefComponent):
                        t_groundStacking = Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(t_entity);
                        if (t_groundStacking == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // Goods size is written first, then grid table, interval, goods name,
                        // direction and retention rate; the readers expect exactly this order.
                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.goodsSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.goodsSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.goodsSize.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.gridTable.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.gridTable.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.gridTable.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_groundStacking._goodsInterval.Value), 0, 4);

                        //存储物品名称的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_groundStacking.goodsName.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);

                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.goodsDir.Value), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_groundStacking.goodsRetentionRate.Value), 0, 4);
                        break;

                    #endregion

                    #region 地堆货架

                    case nameof(GroundShelves_DefComponent):
                        t_groundShelves = Coordinator.Instance.GetComponent<GroundShelves_DefComponent>(t_entity);
                        if (t_groundShelves == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // Grid size, grid table and interval, then goods name, goods size triple
                        // and retention rate.
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.gridSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.gridSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.gridSize.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.gridTable.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.gridTable.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.gridTable.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_groundShelves._shelvesInterval.Value), 0, 4);

                        //存储物品名称的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_groundShelves.goodsName.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);

                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.goodsSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.goodsSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.goodsSize.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_groundShelves.goodsRetentionRate.Value), 0, 4);
                        break;

                    #endregion

                    #region 站点类型

                    case nameof(Type_DefComponent):
                        t_type = Coordinator.Instance.GetComponent<Type_DefComponent>(t_entity);
                        if (t_type == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // Four bytes are written for the type, of which the readers use only the
                        // first.
                        fs.Write(System.BitConverter.GetBytes(t_type._Type.Value), 0, 4);
                        break;

                    #endregion

                    #region 包装机

                    case nameof(WrappingMachine_DefComponent):
                        t_wappingMachine = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(t_entity);
                        if (t_wappingMachine == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_wappingMachine._SizeOfChild.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_wappingMachine._SizeOfChild.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_wappingMachine._SizeOfChild.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_wappingMachine._HeightOfWrappingMachine.Value), 0, 4);
                        break;

                    #endregion

                    #region 曲线轨道

                    case nameof(CurveTrack_DefComponent):
                        t_curveTrack = Coordinator.Instance.GetComponent<CurveTrack_DefComponent>(t_entity);
                        if (t_curveTrack == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // Three curve parameters, which the readers pass back together to one
                        // setter call.
                        fs.Write(System.BitConverter.GetBytes(t_curveTrack._CircleRadius.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_curveTrack._TrackWidth.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_curveTrack._CurveAngle.Value), 0, 4);
                        break;

                    #endregion

                    #region 螺旋轨道

                    case nameof(SpiralElevator_DefComponent):
                        t_spiralElevator = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(t_entity);
                        if (t_spiralElevator == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_spiralElevator._PillarRadius.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_spiralElevator._TrackWidth.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_spiralElevator._CurveAngle.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_spiralElevator._ElevatorHeight.Value), 0, 4);
                        // The fifth value is the total angle field, read directly rather than
                        // through a reactive property's Value; the readers pass it as the fifth
                        // setter argument.
                        fs.Write(System.BitConverter.GetBytes(t_spiralElevator._ElevatorTotalAngle), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_spiralElevator._HeightOfElevator2Ground.Value), 0, 4);
                        break;

                    #endregion

                    #region RGV货架系统组件参数

                    case nameof(RgvShelves_DefComponent):
                        t_rgvShelves = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(t_entity);
                        if (t_rgvShelves == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        // Unlike the plain shelves, the grid table here is written as a full
                        // triple.
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.gridTable.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.gridTable.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.gridTable.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.shelvesLegsHeight.Value), 0, 4);

                        //存储物品名称的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_rgvShelves.goodsName.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);

                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.goodsSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.goodsSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.goodsSize.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.goodsRetentionRate.Value), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.carCnt.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.carMaxSpeed.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.liftingSpeed.Value), 0, 4);

                        // Lifting positions are written as a count and then one int triple per
                        // position.
                        fs.Write(System.BitConverter.GetBytes(t_rgvShelves.liftingPoses.Count), 0, 4);
                        for (int j = 0; j < t_rgvShelves.liftingPoses.Count; j++)
                        {
                            fs.Write(System.BitConverter.GetBytes(t_rgvShelves.liftingPoses[j].x), 0, 4);
                            fs.Write(System.BitConverter.GetBytes(t_rgvShelves.liftingPoses[j].y), 0, 4);
                            fs.Write(System.BitConverter.GetBytes(t_rgvShelves.liftingPoses[j].z), 0, 4);
                        }

                        break;

                    #endregion

                    #region 穿梭车多排货架系统组件参数

                    case nameof(VariableRgvShelves_DefComponent):
                        t_VariableRgvShelves = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(t_entity);
                        if (t_VariableRgvShelves == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.aisleNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.rowsNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.levelNumber.Value), 0, 4);
                        // Column grid numbers are written as a count and the values; on load they
                        // overwrite existing slots rather than being added.
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.colsGridNumber.Count), 0, 4);
                        for (int j = 0; j < t_VariableRgvShelves.colsGridNumber.Count; j++)
                        {
                            fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.colsGridNumber[j]), 0, 4);
                        }

                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.shelvesLegsHeight.Value), 0, 4);

                        //存储物品名称的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_VariableRgvShelves.goodsName.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);

                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.goodsSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.goodsSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.goodsSize.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.goodsRetentionRate.Value), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.carCnt.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.ParentCarMaxSpeed.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_VariableRgvShelves.ChildCarMaxSpeed.Value), 0, 4);
                        break;

                    #endregion

                    #region 多列多排穿梭车货架系统

                    case nameof(MultiRgvShelves_DefComponent):
                        t_multiRgvShelves = Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_entity);
                        if (t_multiRgvShelves == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.gridSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.gridSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.gridSize.Value.z), 0, 4);
                        // Legs height is written once, after positions per grid, and LoadV3_1
                        // reads it in that place.
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.levelNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.rowsNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.aisleNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.posNumberOfGrid.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.shelvesLegsHeight.Value), 0, 4);
                        //存储物品名称的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_multiRgvShelves.goodsName.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);

                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.goodsSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.goodsSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.goodsSize.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.goodsRetentionRate.Value), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.carCnt.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_multiRgvShelves.carMaxSpeed.Value), 0, 4);
                        break;

                    #endregion

                    #region 常规货架

                    case nameof(CommonShelves_DefComponent):
                        t_commonShelves = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(t_entity);
                        if (t_commonShelves == null)
                        {
                            fs.WriteByte(0);
                            continue;
                        }

                        fs.WriteByte(1);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.gridSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.gridSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.gridSize.Value.z), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.levelNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.rowsNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.aisleNumber.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.aisleWidth.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.posNumberOfGrid.Value), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.shelvesLegsHeight.Value), 0, 4);

                        //存储货架种类的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_commonShelves.shelvesType.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);

                        //存储物品名称的字符串长度
                        bytes = System.Text.Encoding.UTF8.GetBytes(t_commonShelves.goodsName.Value);
                        fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);

                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.goodsSize.Value.x), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.goodsSize.Value.y), 0, 4);
                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.goodsSize.Value.z), 0, 4);

                        fs.Write(System.BitConverter.GetBytes(t_commonShelves.goodsRetentionRate.Value), 0, 4);
                        break;
                        #endregion
                }
            }

            // Backpatch: note the end position, seek back to this record's placeholder, write the
            // end position there, and return to the end. With a placeholder at 100 and an end at
            // 184, 184 is written at offset 100 and the next placeholder goes at 184.
            int t_newPoint = (int)fs.Position;
            fs.Seek(t_curPoint, SeekOrigin.Begin);
            bytes = System.BitConverter.GetBytes(t_newPoint);
            fs.Write(bytes, 0, bytes.Length);
            fs.Seek(t_newPoint, SeekOrigin.Begin);
            t_curPoint = t_newPoint;
        }
    }

    /// <summary>
    /// 存储模型的吸附关系信息
    /// </summary>
    /// <param name="fs"></param>
    /// <returns></returns>
    private void SaveTheAdsMatchData(FileStream fs)
    {
        // Writes the adsorption table that LoadV3_1 reads after the entity records: an entry
        // count, then for each entry the owner's entity ID, the link count and each linked ID.
        AdsorptionSystem t_ads = Coordinator.Instance.GetSystem<ECS.AdsorptionSystem>();
        //保存所有模型数据数量
        fs.Write(System.BitConverter.GetBytes(t_ads.entitys.Count), 0, 4);
        foreach (AdsorptionSystem.AdsorptionInfo t_adsInfo in t_ads.entitys.Values)
        {
            // The owner's entity ID is stored, and the reader looks each entry up by that ID, so
            // the order of entries does not matter.
            fs.Write(System.BitConverter.GetBytes(t_adsInfo._AdsorptionComponent.Owner.ID), 0, 4);
            //存储连接的数量
            fs.Write(System.BitConverter.GetBytes(t_adsInfo._InterfaceLinkedID.Count), 0, 4);
            // Every slot is written, including ones that hold GlobalData.MaxEntity from earlier
            // padding.
            for (int i = 0; i < t_adsInfo._InterfaceLinkedID.Count; ++i)
            {
                fs.Write(System.BitConverter.GetBytes(t_adsInfo._InterfaceLinkedID[i]), 0, 4);
            }
        }
    }

    /// <summary>
    /// 存储模型的路径数据
    /// </summary>
    /// <param name="fs"></param>
    /// <returns></returns>
    private void SaveTheMotionPathData(FileStream fs, ref byte[] bytes)
    {
        // Writes the path table that ReadAndSetTheMotionPathData reads; with no paths it is still
        // written, as a zero count.
        MotionSimulationSystem t_motionS = Coordinator.Instance.GetSystem<ECS.MotionSimulationSystem>();
        bytes = System.BitConverter.GetBytes(t_motionS._MotionInfos.Count);
        fs.Write(bytes, 0, bytes.Length);
        {
            MotionSimulationSystem.MotionPathInfo t_pathInfo;
            int t_type;
            for (int i = 0; i < t_motionS._MotionInfos.Count; i++)
            {
                t_pathInfo = t_motionS._MotionInfos[i];
                // The path type is stored as its int value, and the reader casts it back without a
                // check.
                t_type = (int)t_pathInfo._PathType;
                bytes = System.BitConverter.GetBytes(t_type);
                fs.Write(bytes, 0, bytes.Length);
                bytes = System.Text.Encoding.UTF8.GetBytes(t_pathInfo._PathName.Value);
                fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                fs.Write(bytes, 0, bytes.Length);
                bytes = System.Text.Encoding.UTF8.GetBytes(t_pathInfo._GoodsName);
                fs.Write(System.BitConverter.GetBytes(bytes.Length), 0, 4);
                fs.Write(bytes, 0, bytes.Length);
                bytes = System.BitConverter.GetBytes(t_pathInfo._GoodsSize.Value.x);
                fs.Write(bytes, 0, bytes.Length);
                bytes = System.BitConverter.GetBytes(t_pathInfo._GoodsSize.Value.y);
                fs.Write(bytes, 0, bytes.Length);
                bytes = System.BitConverter.GetBytes(t_pathInfo._GoodsSize.Value.z);
                fs.Write(bytes, 0, bytes.Length);
                // Hide-at-end is stored as 1 or 0.
                if (t_pathInfo._IsHideInEnd)
                {
                    fs.WriteByte(1);
                }
                else
                {
                    fs.WriteByte(0);
                }

                bytes = System.BitConverter.GetBytes(t_pathInfo._LoadingHZ);
                fs.Write(bytes, 0, bytes.Length);
                // Point IDs and entity IDs are each written as a count followed by the values.
                bytes = System.BitConverter.GetBytes(t_pathInfo._PathPointIDs.Count);
                fs.Write(bytes, 0, bytes.Length);
                for (int j = 0; j < t_pathInfo._PathPointIDs.Count; j++)
                {
                    bytes = System.BitConverter.GetBytes(t_pathInfo._PathPointIDs[j]);
                    fs.Write(bytes, 0, bytes.Length);
                }

                bytes = System.BitConverter.GetBytes(t_pathInfo._PathEntityIDs.Count);
                fs.Write(bytes, 0, bytes.Length);
                for (int j = 0; j < t_pathInfo._PathEntityIDs.Count; j++)
                {
                    bytes = System.BitConverter.GetBytes(t_pathInfo._PathEntityIDs[j]);
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }

    /// <summary>
    /// Maps a graphic type name to its stored byte: Facades gives 0, Walls gives 1, and anything
    /// else gives 8, which the reader maps back to Walls.
    /// </summary>
    private byte GetGraphicType(string t_type)
    {
        switch (t_type)
        {
            case "Facades":
                return 0;
            case "Walls":
                return 1;
        }

        return 8;
    }

    /// <summary>
    /// 存储辅助图形数据
    /// </summary>
    /// <param name="fs"></param>
    /// <param name="t_graphicTool"></param>
    private void SaveTheGraphicData(FileStream fs, GraphicTool t_graphicTool)
    {
        // Writes the graphic table that ends the unversioned layout: a count, then for each
        // graphic a type byte, three colour bytes, a counted list of point triples, thickness, a
        // direction byte and height.
        List<GraphicData> t_dataInfo = t_graphicTool.GetAllGraphicDatas();
        byte[] bytes = System.BitConverter.GetBytes(t_dataInfo.Count);
        fs.Write(bytes, 0, bytes.Length);
        foreach (var t_info in t_dataInfo)
        {
            //辅助图形的类型
            fs.WriteByte(GetGraphicType(t_info._GraphicType));
            //辅助图形的颜色
            fs.WriteByte(t_info._GraphicColor.r);
            // Only red, green and blue are written; alpha is rebuilt as 255 on load.
            fs.WriteByte(t_info._GraphicColor.g);
            fs.WriteByte(t_info._GraphicColor.b);
            //辅助图形绘制点数量
            bytes = System.BitConverter.GetBytes(t_info._DrawPoses_WS.Count);
            fs.Write(bytes, 0, bytes.Length);
            // Each point is written as its x, y and z in that order.
            for (int i = 0; i < t_info._DrawPoses_WS.Count; i++)
            {
                //辅助图形点
                bytes = System.BitConverter.GetBytes(t_info._DrawPoses_WS[i].x);
                fs.Write(bytes, 0, bytes.Length);
                bytes = System.BitConverter.GetBytes(t_info._DrawPoses_WS[i].y);
                fs.Write(bytes, 0, bytes.Length);
                bytes = System.BitConverter.GetBytes(t_info._DrawPoses_WS[i].z);
                fs.Write(bytes, 0, bytes.Length);
            }

            //辅助图形宽度
            bytes = System.BitConverter.GetBytes(t_info._ThicknessWS);
            fs.Write(bytes, 0, bytes.Length);
            //辅助图形膨胀方向
            if (t_info._DirOfSwell < 0)
            {
                // Only the sign survives: a negative direction is saved as 0 and reloads as -1,
                // while zero and positive directions are saved as 1 and reload as 1.
                fs.WriteByte(0);
            }
            else
            {
                //辅助图形膨胀方向
                fs.WriteByte(1);
            }

            //辅助图形膨胀的高度
            bytes = System.BitConverter.GetBytes(t_info._HeightOfWell);
            fs.Write(bytes, 0, bytes.Length);
        }
    }

    #endregion
}
