/*
 * Keeps an undo and redo history of editor operations as small binary files in
 * GlobalData._OperationPath, with at most five of them referenced as live steps at a time.
 * SaveOperationDataToBin writes one record per operation: the operation name, a list of member
 * strings, one content string, and a type-specific tail that snapshots the selection, transforms
 * or colors from the ECS systems. DoLastStepOperation and DoNextStepOperation move
 * currApplyStepIndex over the operationFileName slots, set isDoLastStep and call
 * ReadOperationDataFromBin. Its per-type handlers read that same record either backward for undo
 * or forward for redo. Initialized must run before anything else, because it creates the folder,
 * allocates the slots and caches the InteractionsSystem that the save and replay helpers use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// One shared history for the whole program is reached through
/// Singleton&lt;OperationHistoryMgr&gt;. Record files are named by the running counter
/// savedStepsNum ("0", "1", "2" and so on). Only the names held in operationFileName count as live
/// steps; other files in the folder are removed only by ClearTheOperationData or
/// RemoveTheTargetFile.
/// </summary>
public class OperationHistoryMgr : Singleton<OperationHistoryMgr>
{
    /// <summary>
    /// Operation kinds are persisted by name through ToString and read back with Enum.TryParse, not
    /// by number. Reordering the members is therefore harmless to stored records, but renaming one
    /// makes its existing records unreadable: ReadOperationDataFromBin logs an error and returns
    /// false for them.
    /// </summary>
    public enum E_OperationType
    {
        /// <summary>
        /// ReadDataOfSwitchState reads this kind with the exited state names as members and the
        /// entered state name as content. No tail is written for it.
        /// </summary>
        SwitchState,
        /// <summary>
        /// ReadDateOfCreateEntityOperation reads this kind as four members (model table name, goods
        /// ID, integer position string, integer euler string), the new entity's ID as text in the
        /// content, and a tail with the selected IDs.
        /// </summary>
        CreateEntity,
        DragMove,           // 拖拽移动
        DragRotate,         // 拖拽旋转
        DragScale,          // 拖拽缩放
        SelectedEntity,     // 选中实体
        AddSelectedEntity,  // 新增选中实体
        RemoveSelectedEntity,   // 移除已选中的实体
        AlignEntity,
        /// <summary>
        /// The tail holds the selection that was cleared. The record must have no members and empty
        /// content, because the reader skips both fields as bare 4-byte values.
        /// </summary>
        NullSelected,
        /// <summary>
        /// The members are the source entity IDs as text. The tail IDs become the IDs of the copies
        /// when the copy is redone.
        /// </summary>
        CopyEntitys,
        DeleteEntitys,
        FreezeEntitys,
        FreezeOtherEntitys,
        /// <summary>
        /// The members are the component name, the parameter name and, for AppearanceComponent, a
        /// third name. The content is the value string.
        /// </summary>
        UISetTheParameter,
        /// <summary>
        /// The record needs exactly two members, the color applied on undo and the color applied on
        /// redo, and empty content. The tail holds every appearance entity's first part color.
        /// </summary>
        ChangeMainColor,
        DragMoveCopy,
        HideEntitys,
        HideOtherEntitys,
    }

    /// <summary>
    /// Holds five slots of live step file names, oldest first. Slots below currApplyStepIndex,
    /// which ranges from 0 to the array length, are steps that undo can reverse. Non-null slots at
    /// or above it are steps that redo can replay, and the first null slot ends that redo run.
    /// </summary>
    string[] operationFileName;
    /// <summary>
    /// 当前执行到了第几步
    /// </summary>
    int currApplyStepIndex;
    /// <summary>
    /// 一共保存了多少条记录
    /// </summary>
    uint savedStepsNum;

    /// <summary>
    /// Direction flag read by every replay handler: true while DoLastStepOperation replays a record
    /// backward, false while DoNextStepOperation replays it forward. It is set before
    /// ReadOperationDataFromBin runs, so a direct call to that method reuses whatever direction was
    /// set last.
    /// </summary>
    bool isDoLastStep;
    /// <summary>
    /// Cached in Initialized. The save helpers read its selectedEntities and the replay handlers
    /// change the selection through it, so any save or replay before Initialized dereferences null.
    /// </summary>
    ECS.InteractionsSystem _interactionsSystem;

    /// <summary>
    /// Prepares the history for a fresh session. The directory is created before
    /// ClearTheOperationData runs, because that method sets attributes on the directory itself and
    /// those calls throw when it is missing.
    /// </summary>
    public void Initialized()
    {
        if (Directory.Exists(GlobalData._OperationPath) == false)
        {
            Directory.CreateDirectory(GlobalData._OperationPath);
        }
        // Five slots bound the history. Once all five are filled and the index sits at the end,
        // each new save deletes the oldest file and shifts the names left, as the else branch in
        // SaveOperationDataToBin does.
        operationFileName = new string[5];
        ClearTheOperationData();
        // Fetched last. The reset above does not need it, but every save helper and replay handler
        // does.
        _interactionsSystem = ECS.Coordinator.Instance.GetSystem<ECS.InteractionsSystem>();
    }

    /// <summary>
    /// Undo steps the index back first and then replays the record at the new index, so the step
    /// reversed is the newest one before the current position. Example: with slots "0", "1" and "2"
    /// filled and the index at 3, the first call moves to 2, replays file "2" backward and returns
    /// true. The third call reaches index 0 and returns false, even though it still undid a step.
    /// </summary>
    public bool DoLastStepOperation()
    {
        // Nothing is left to undo, so no file is read and the index stays at 0.
        if (currApplyStepIndex == 0)
        {
            return false;
        }
        
        currApplyStepIndex--;
        // Set before the read so that every handler takes its undo branch.
        isDoLastStep = true;
        // The result of the read is not checked, so the index has already moved even if the file
        // cannot be opened or parsed.
        ReadOperationDataFromBin();

        // 如果回退到了第一个操作，那么就返回false
        // 用以让上层停止操作索引的回退
        if (currApplyStepIndex == 0)
        {
            // A false result tells the caller that no earlier step remains, so it can stop
            // stepping back.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Redo replays the record at the current index forward and then advances, mirroring the
    /// decrement-then-read order of DoLastStepOperation. The result says whether another redo is
    /// possible afterwards. Example: with slots "0", "1" and "2" and the index at 1, the call
    /// replays "1", moves to 2 and returns true. The next call replays "2", moves to 3, finds slot
    /// 3 null and returns false.
    /// </summary>
    public bool DoNextStepOperation()
    {
        // All slots lie behind the index, so there is nothing to redo. This is also the state
        // after the full history has shifted, where the index stays equal to the array length.
        if (currApplyStepIndex == operationFileName.Length)
        {
            return false;
        }
        // A null slot marks the end of the redo run. Each new save nulls the later slots through
        // ClearOverTheCurrStepData, so steps undone before a new save cannot be redone.
        if (operationFileName[currApplyStepIndex] == null)
        {
            return false;
        }
        // Cleared before the read so every handler takes its forward branch. As with undo, the
        // read's result is not checked before the index moves.
        isDoLastStep = false;
        ReadOperationDataFromBin();
        currApplyStepIndex++;

        // These two checks repeat the guards above for the next index, turning the return value
        // into "can redo again".
        if (currApplyStepIndex == operationFileName.Length)
        {
            return false;
        }
        if (operationFileName[currApplyStepIndex] == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 重置操作管理器
    /// 清空保存的所有数据
    /// </summary>
    public void ClearTheOperationData()
    {
        // Deletes every file in the history folder, not only the files named in operationFileName,
        // and resets both counters so that the next save is written as file "0". Both attribute
        // calls run before the Directory.Exists check, so they throw if the folder is missing;
        // Initialized creates it first for that reason.
        var dirInfo = new DirectoryInfo(GlobalData._OperationPath);
        dirInfo.Attributes = 0;
        string m_dir = GlobalData._OperationPath;
        File.SetAttributes(m_dir, FileAttributes.Normal);
        if (Directory.Exists(m_dir))
        {
            // Directory.GetFiles is not recursive, so subfolders and their contents stay in place.
            string[] files = Directory.GetFiles(m_dir);
            foreach (string str in files)
            {
                File.Delete(str);
            }
        }

        // The index returns to the start of the slots and file naming restarts at "0". Because the
        // files were just deleted, the FileMode.OpenOrCreate in the next save starts from an empty
        // file rather than an old record.
        currApplyStepIndex = 0;
        savedStepsNum = 0;
    }

    /// <summary>
    /// Discards the redo branch by deleting the file of every slot from currApplyStepIndex up to
    /// the first null slot and nulling those slots. It returns false when it stops at a null slot
    /// and true only when it runs to the end of the array. Example: with slots "0" to "4" and the
    /// index at 4, it deletes file "4", nulls slot 4 and returns true.
    /// </summary>
    bool ClearOverTheCurrStepData()
    {
        for (int i = currApplyStepIndex; i < operationFileName.Length; i++)
        {
            if (operationFileName[i] == null)
            {
                // Stops at the first null slot, since the slots after it are already empty in
                // normal use.
                return false;
            }
            // The path is built by plain concatenation of the folder and the slot name, the same
            // way SaveOperationDataToBin and ReadOperationDataFromBin build it.
            RemoveTheTargetFile(GlobalData._OperationPath + operationFileName[i]);
            operationFileName[i] = null;
        }
        return true;
    }

    /// <summary>
    /// Deletes one history file if it exists. A missing file counts as success. Only an exception
    /// from File.Exists or File.Delete is logged and reported as false. Callers in this class do
    /// not check the result.
    /// </summary>
    public bool RemoveTheTargetFile(string t_path)
    {
        try
        {
            if (File.Exists(t_path))
            {
                File.Delete(t_path);
            }
            return true;
        }
        catch (System.Exception ex)
        {
            // The message text is the library exception's message, prefixed with a fixed note that
            // deleting the file failed.
            SepLog.Log(LogCategory.Error, "删除文件时发生错误: " + ex.Message);
            return false;
        }
    }

    bool DeleteTheTargetFile(string t_fileName, DirectoryInfo[] t_files)
    {
        foreach (var file in t_files)
        {
            if (file.Name.Equals(t_fileName))
            {
                file.Delete(true);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 保存操作数据
    /// </summary>
    /// <param name="t_operationType"></param>
    /// <param name="t_members"></param>
    /// <returns></returns>
    public bool SaveOperationDataToBin(E_OperationType t_operationType, string[] t_members = null, string t_content = null, string environmentData = null, string offset = null)
    {
        // Writes one record under the name savedStepsNum and then registers it as the newest step.
        // The three optional strings collapse to the first non-null of t_content, environmentData
        // and offset, so they are interchangeable ways to pass the single content string and any
        // later ones are dropped. Example: a DragMove saved with offset "150,0,-50,90" writes 4+8
        // bytes of name, a member count of 0, then 4+12 bytes of content: 32 bytes in all, with no
        // tail.
        t_content = t_content ?? environmentData ?? offset;
        try
        {
            // The counter keeps growing while the slots shift, so a live file's name can be larger
            // than the number of slots. For example, slots "1" to "5" after the sixth save.
            string fileName = savedStepsNum.ToString();
            using (FileStream fs = new FileStream(GlobalData._OperationPath + fileName, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // The record starts with the operation's enum name as UTF-8, preceded by its byte
                // length. Every reader depends on this name coming first.
                string str = t_operationType.ToString();
                byte[] bytes = Encoding.UTF8.GetBytes(str);

                // Every length and count in the record is a 4-byte BitConverter integer in the
                // platform's byte order. The readers decode them with BitConverter.ToInt32 from
                // the same offsets.
                fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                fs.Write(bytes, 0, bytes.Length);
                // 存储需要使用的数据
                // 1. 存储 成员数量 
                // 2. 存储 每个数据的长度，再存储数据
                if (t_members == null || t_members.Length == 0)
                {
                    // A null member array and an empty one both store a count of 0, and nothing
                    // else is written for members.
                    bytes = BitConverter.GetBytes(0);
                    fs.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    // The member count comes first, then each member as its UTF-8 byte length
                    // followed by the bytes. Byte lengths can exceed character counts for
                    // non-ASCII text.
                    bytes = BitConverter.GetBytes(t_members.Length);
                    fs.Write(bytes, 0, bytes.Length);
                    for (int i = 0; i < t_members.Length; i++)
                    {
                        str = t_members[i];
                        bytes = Encoding.UTF8.GetBytes(str);
                        fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                        fs.Write(bytes, 0, bytes.Length);
                    }
                }

                // Null content is written as a zero length with no bytes. Readers such as
                // ReadDateOfNullSelectedOperation and ReadDateOfAdditionalSelectedOperation rely
                // on this when they skip the content as a bare 4-byte field.
                if (t_content == null)
                {
                    bytes = Encoding.UTF8.GetBytes("");
                }
                else
                {
                    bytes = Encoding.UTF8.GetBytes(t_content);
                }

                // The content is written the same way as a member: a 4-byte length, then the UTF-8
                // bytes.
                fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                fs.Write(bytes, 0, bytes.Length);
                // Appends the type-specific tail. Seven kinds get no tail: DragMove, DragRotate,
                // DragScale, AddSelectedEntity, RemoveSelectedEntity, UISetTheParameter and
                // SwitchState. Their readers stop after the content.
                switch (t_operationType)
                {
                    case E_OperationType.DeleteEntitys:
                        // A delete keeps full snapshots of the selected entities so that the undo
                        // can rebuild them through ReadAndSetTheEntityData.
                        SaveTheSelectedEntitiesData(fs, ref bytes);
                        break;
                    case E_OperationType.AlignEntity:
                        // An align keeps the selected entities' IDs and transforms; the undo
                        // restores the positions from them.
                        SaveTheSelectedEntityTransformData(fs, ref bytes);
                        break;
                    case E_OperationType.CreateEntity:
                    case E_OperationType.SelectedEntity:
                    case E_OperationType.NullSelected:
                    case E_OperationType.CopyEntitys:
                    case E_OperationType.FreezeEntitys:
                    case E_OperationType.FreezeOtherEntitys:
                    case E_OperationType.DragMoveCopy:
                    case E_OperationType.HideEntitys:
                    case E_OperationType.HideOtherEntitys:
                        // These kinds store only the IDs selected at save time. Depending on the
                        // kind, the replay restores them as the selection, makes them interactable
                        // or visible again, or reuses them as the IDs of recreated copies.
                        SaveTheSelectedEntitiesID(fs);
                        break;
                    case E_OperationType.ChangeMainColor:
                        // A color change keeps every appearance entity's first part color so the
                        // undo can paint each one back.
                        SaveTheAllEntitiesIDAndMainColor(fs);
                        break;
                }
                // Flushed before the slot bookkeeping, so the complete file is written out before
                // it becomes a live step.
                fs.Flush();
                // When a free slot exists at the index, the name goes there, the index advances
                // and any redo steps beyond it are dropped.
                if (currApplyStepIndex < operationFileName.Length)
                {
                    operationFileName[currApplyStepIndex] = fileName;
                    currApplyStepIndex++;
                    // Runs after the increment so that the slot just filled is kept and only the
                    // later slots are cleared. Example: slots "0" to "4" with the index undone
                    // back to 3; saving file "5" puts it in slot 3, moves the index to 4, then
                    // deletes file "4" and nulls slot 4.
                    ClearOverTheCurrStepData();
                }
                else
                {
                    // All slots are behind the index: the oldest step's file is deleted, the names
                    // shift one slot left and the new name takes the last slot, while the index
                    // stays at the array length. Example: slots "0" to "4" plus a new file "5"
                    // give slots "1" to "5", and file "0" is removed.
                    int i = 0;
                    RemoveTheTargetFile(GlobalData._OperationPath + operationFileName[i]);
                    for (; i < operationFileName.Length - 1; i++)
                    {
                        operationFileName[i] = operationFileName[i + 1];
                    }
                    operationFileName[i] = fileName;
                }

                // Incremented only after the write and bookkeeping succeed. After a failure, the
                // next save opens the same file name again with OpenOrCreate.
                savedStepsNum++;
                // Fired on every successful save, inside the using block, with no payload.
                EventManager.Instance.TriggerEvent(EventManager.EventEnum.PlayerIsOperation, null);
            }
        }
        catch (Exception e)
        {
            // Any I/O error, or an exception while taking a snapshot, is logged and reported as
            // false. The slots change only after the tail is written, so a failure while writing
            // leaves them untouched.
            SepLog.Log(LogCategory.Error, e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes full snapshots of the selected entities for the DeleteEntitys undo, in exactly the
    /// order ReadAndSetTheEntityData reads them back. Per entity: the ID; four length-prefixed
    /// strings; position, euler and size as integers and scale as floats; an interactable byte;
    /// adsorption links; and one block per name in UIInteractionComponents. The ref bytes argument
    /// is scratch space shared with the caller.
    /// </summary>
    void SaveTheSelectedEntitiesData(FileStream fs, ref byte[] bytes)
    {
        var adsorptS = ECS.Coordinator.Instance.GetSystem<ECS.AdsorptionSystem>();
        // The count is written before the loop, so the number of snapshots read back equals the
        // size of the selection at save time.
        fs.Write(BitConverter.GetBytes(_interactionsSystem.selectedEntities.Count), 0, 4);
        foreach (ECS.TransformComponent t_comp in _interactionsSystem.selectedEntities.Values)
        {
            // 先保存ID
            var entity = t_comp.Owner;
            // The ID is read back as a uint and reused when the entity is rebuilt, so selection
            // tails and adsorption links recorded in other steps can refer to it again.
            fs.Write(BitConverter.GetBytes(entity.ID), 0, 4);
            bytes = Encoding.UTF8.GetBytes(entity.ModelTableID);
            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            fs.Write(bytes, 0, bytes.Length);
            bytes = Encoding.UTF8.GetBytes(entity.ModelTableName);
            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            fs.Write(bytes, 0, bytes.Length);
            bytes = Encoding.UTF8.GetBytes(entity.modelName.Value);
            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            fs.Write(bytes, 0, bytes.Length);
            bytes = Encoding.UTF8.GetBytes(entity.modelID.Value);
            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            fs.Write(bytes, 0, bytes.Length);
            // 先保存Transform中的数据
            // 先保存Position数据
            fs.Write(BitConverter.GetBytes(t_comp.Position.Value.x), 0, 4);
            // Position, EulerAngles and Size are read back with ToInt32 and Scale with ToSingle,
            // so each field's stored type must match these readers.
            fs.Write(BitConverter.GetBytes(t_comp.Position.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Position.Value.z), 0, 4);
            // 在保存Euler数据
            fs.Write(BitConverter.GetBytes(t_comp.EulerAngles.Value.x), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.EulerAngles.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.EulerAngles.Value.z), 0, 4);
            // 接着保存Size数据
            fs.Write(BitConverter.GetBytes(t_comp.Size.Value.x), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Size.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Size.Value.z), 0, 4);
            // 最后保存Scale数据
            fs.Write(BitConverter.GetBytes(t_comp.Scale.Value.x), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Scale.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Scale.Value.z), 0, 4);

            var canInteractionsComp = ECS.Coordinator.Instance.GetComponent<ECS.TransformComponent>(entity);
            // On rebuild the byte can only turn CanInteractions on. A stored 0 leaves the
            // recreated entity with whatever value CreateAndInitializedEntity gives it.
            if (t_comp == null || canInteractionsComp.CanInteractions == false)
            {
                fs.WriteByte(0);
            }
            else
            {
                fs.WriteByte(1);
            }

            // 接吸附系统的数据是否是空的
            ECS.AdsorptionSystem.AdsorptionInfo _adsorptionInfo = null;
            // Flag 1 is followed by the link count and that many linked entity IDs. Flag 0 means
            // the entity has no entry in AdsorptionSystem.entitys. When the flag is 1, the reader
            // needs the rebuilt entity to have an entry under the same ID.
            if (adsorptS.entitys.TryGetValue(entity.ID, out _adsorptionInfo))
            {
                // 如果不为空，存储吸附的实体ID
                fs.WriteByte(1);
                fs.Write(BitConverter.GetBytes(_adsorptionInfo._InterfaceLinkedID.Count), 0, 4);
                for (int i = 0; i < _adsorptionInfo._InterfaceLinkedID.Count; i++)
                {
                    fs.Write(BitConverter.GetBytes(_adsorptionInfo._InterfaceLinkedID[i]), 0, 4);
                }
            }
            else
            {
                fs.WriteByte(0);
            }

            // 那么需要读出其数据，选择是否将该数据进行保存
            for (int i = 0; i < t_comp.UIInteractionComponents.Count; i++)
            {
                // Each listed component gets a presence byte, 0 when the entity lacks the
                // component with nothing else after it, then its fields. Names not handled in this
                // switch write nothing. The reader walks the rebuilt entity's own list, so both
                // lists must name the same components in the same order or every later offset
                // drifts.
                string t_compName = t_comp.UIInteractionComponents[i];
                switch (t_compName)
                {
                    case "AnimatorComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.AnimatorComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            // One 4-byte value per speed, with no count stored. The reader relies
                            // on the rebuilt component having a Speeds array of the same length.
                            for (int k = 0; k < comp.Speeds.Length; k++)
                            {
                                fs.Write(BitConverter.GetBytes(comp.Speeds[k]), 0, 4);
                            }
                        }
                        break;
                    case "Shelves_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.Shelves_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            // Here gridTable is written as two values, while GroundShelves and
                            // RgvShelves write three. Each reader case matches its own writer.
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.shelvesLegsHeight.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._shelvesInterval.Value), 0, 4);
                            bytes = Encoding.UTF8.GetBytes(comp.goodsName.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsRetentionRate.Value), 0, 4);
                        }
                        break;
                    case "GroundShelves_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.GroundShelves_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._shelvesInterval.Value), 0, 4);
                            bytes = Encoding.UTF8.GetBytes(comp.goodsName.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsRetentionRate.Value), 0, 4);
                        }
                        break;
                    case "LinearRGV_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.LinearRGV_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfRgv.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfRgv.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfRgv.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._LengthOfTrack.Value), 0, 4);
                            // _RgvNum and _RgvType are written as one byte each with WriteByte, so
                            // only values from 0 to 255 survive the round trip.
                            fs.WriteByte(comp._RgvNum.Value);
                            fs.WriteByte(comp._RgvType.Value);
                        }
                        break;
                    case "CircularRGV_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.CircularRGV_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfRgv.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfRgv.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfRgv.Value.z), 0, 4);
                            fs.WriteByte(comp._RgvNum.Value);
                            fs.WriteByte(comp._RgvType.Value);
                        }
                        break;
                    case "AppearanceComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.AppearanceComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            // The part count is cast to a single byte, so it must stay below 256
                            // for the reader to stay aligned. Each color keeps only r, g and b,
                            // and the reader restores alpha as 1. Three parts write 1 + 3 × 12 =
                            // 37 bytes after the presence byte.
                            fs.WriteByte((byte)comp._PartsColors.Count);
                            for (int k = 0; k < comp._PartsColors.Count; k++)
                            {
                                var tmpColor = comp._PartsColors[k];
                                fs.Write(BitConverter.GetBytes(tmpColor.r), 0, 4);
                                fs.Write(BitConverter.GetBytes(tmpColor.g), 0, 4);
                                fs.Write(BitConverter.GetBytes(tmpColor.b), 0, 4);
                            }
                        }
                        break;
                    case "ForkStacker_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.ForkStacker_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfForkStacker.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfForkStacker.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfForkStacker.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._TrackLength.Value), 0, 4);
                            // The bool is stored as one byte: 1 for true, 0 for false.
                            if (comp._EnableTopTrack.Value == true)
                            {
                                fs.WriteByte(1);
                            }
                            else
                            {
                                fs.WriteByte(0);
                            }
                        }
                        break;
                    case "GroundStacking_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.GroundStacking_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._goodsInterval.Value), 0, 4);
                            bytes = Encoding.UTF8.GetBytes(comp.goodsName.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            // goodsDir sits between goodsName and goodsRetentionRate, the order
                            // GroundStacking_DefComponent is read back in.
                            fs.Write(BitConverter.GetBytes(comp.goodsDir.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsRetentionRate.Value), 0, 4);
                        }
                        break;
                    case "Type_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.Type_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            // Written as four bytes. The reader takes only the first of them as
                            // the value and then skips all four.
                            fs.Write(BitConverter.GetBytes(comp._Type.Value), 0, 4);
                        }
                        break;
                    case "WrappingMachine_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.WrappingMachine_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfChild.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfChild.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._SizeOfChild.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._HeightOfWrappingMachine.Value), 0, 4);
                        }
                        break;
                    case "CurveTrack_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.CurveTrack_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp._CircleRadius.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._TrackWidth.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._CurveAngle.Value), 0, 4);
                        }
                        break;
                    case "SpiralElevator_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.SpiralElevator_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }
                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp._PillarRadius.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._TrackWidth.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._CurveAngle.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._ElevatorHeight.Value), 0, 4);
                            // Six values in total, later passed to
                            // Call_SetAllValuesOfAllParameters in this same order.
                            // _ElevatorTotalAngle is written directly rather than through .Value.
                            fs.Write(BitConverter.GetBytes(comp._ElevatorTotalAngle), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp._HeightOfElevator2Ground.Value), 0, 4);
                        }
                        break;
                    case "RgvShelves_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.RgvShelves_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }

                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridTable.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.shelvesLegsHeight.Value), 0, 4);
                            bytes = Encoding.UTF8.GetBytes(comp.goodsName.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsRetentionRate.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.carCnt.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.carMaxSpeed.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.liftingSpeed.Value), 0, 4);
                        }
                        break;
                    case "VariableRgvShelves_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.VariableRgvShelves_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }

                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp.aisleNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.rowsNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.levelNumber.Value), 0, 4);
                            // The list count precedes the entries. The reader writes the entries
                            // back by index into the rebuilt component's existing colsGridNumber,
                            // which must already hold at least that many items.
                            fs.Write(BitConverter.GetBytes(comp.colsGridNumber.Count), 0, 4);
                            for (int l = 0; l < comp.colsGridNumber.Count; l++)
                            {
                                fs.Write(BitConverter.GetBytes(comp.colsGridNumber[l]), 0, 4);
                            }
                            fs.Write(BitConverter.GetBytes(comp.shelvesLegsHeight.Value), 0, 4);
                            bytes = Encoding.UTF8.GetBytes(comp.goodsName.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsRetentionRate.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.carCnt.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.ParentCarMaxSpeed.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.ChildCarMaxSpeed.Value), 0, 4);
                        }
                        break;
                    case "MultiRgvShelves_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.MultiRgvShelves_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }

                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.levelNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.rowsNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.aisleNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.posNumberOfGrid.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.shelvesLegsHeight.Value), 0, 4);
                            bytes = Encoding.UTF8.GetBytes(comp.goodsName.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsRetentionRate.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.carCnt.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.carMaxSpeed.Value), 0, 4);
                        }
                        break;
                    case "CommonShelves_DefComponent":
                        {
                            var comp = ECS.Coordinator.Instance.GetComponent<ECS.CommonShelves_DefComponent>(entity);
                            if (comp == null)
                            {
                                fs.WriteByte(0);
                                continue;
                            }

                            fs.WriteByte(1);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.gridSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.levelNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.rowsNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.aisleNumber.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.aisleWidth.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.posNumberOfGrid.Value), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.shelvesLegsHeight.Value), 0, 4);
                            // shelvesType is written before goodsName, and the reader takes the
                            // two strings in that order.
                            bytes = Encoding.UTF8.GetBytes(comp.shelvesType.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            bytes = Encoding.UTF8.GetBytes(comp.goodsName.Value);
                            fs.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.x), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.y), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsSize.Value.z), 0, 4);
                            fs.Write(BitConverter.GetBytes(comp.goodsRetentionRate.Value), 0, 4);
                        }
                        break;
                    // Component names without a case write nothing, matching the reader's default.
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Writes the AlignEntity tail: the count, then per selected entity its ID and 12 transform
    /// values, 52 bytes each. The align undo restores only the position and skips the other 36
    /// bytes, so the snapshot is useful only if taken while the entities still stand where they
    /// were before the alignment.
    /// </summary>
    void SaveTheSelectedEntityTransformData(FileStream fs, ref byte[] bytes)
    {
        // The count and the enumeration order of selectedEntities.Values set how many entries the
        // undo loop reads and in what order.
        fs.Write(BitConverter.GetBytes(_interactionsSystem.selectedEntities.Count), 0, 4);
        foreach (ECS.TransformComponent t_comp in _interactionsSystem.selectedEntities.Values)
        {
            var entity = t_comp.Owner;
            // 先保存ID
            fs.Write(BitConverter.GetBytes(entity.ID), 0, 4);
            // 先保存Transform中的数据
            // 先保存Position数据
            fs.Write(BitConverter.GetBytes(t_comp.Position.Value.x), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Position.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Position.Value.z), 0, 4);
            // 在保存Euler数据
            fs.Write(BitConverter.GetBytes(t_comp.EulerAngles.Value.x), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.EulerAngles.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.EulerAngles.Value.z), 0, 4);
            // 接着保存Size数据
            fs.Write(BitConverter.GetBytes(t_comp.Size.Value.x), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Size.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Size.Value.z), 0, 4);
            // 最后保存Scale数据
            fs.Write(BitConverter.GetBytes(t_comp.Scale.Value.x), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Scale.Value.y), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp.Scale.Value.z), 0, 4);
        }
    }

    /// <summary>
    /// Writes the ChangeMainColor tail: the number of entities in AppearanceSystem, then per entity
    /// its ID and the r, g, b and a of part color 0, 20 bytes each. Index 0 is read with no check,
    /// so every such entity must have at least one part color.
    /// </summary>
    void SaveTheAllEntitiesIDAndMainColor(FileStream fs)
    {
        var appearanceS = ECS.Coordinator.Instance.GetSystem<ECS.AppearanceSystem>();
        // The count covers all appearance entities, not just the selection, so the undo can
        // restore colors scene-wide.
        fs.Write(BitConverter.GetBytes(appearanceS.Entities.Count), 0, 4);
        foreach (var t_comp in appearanceS.Entities.Values)
        {
            // 先保存ID
            fs.Write(BitConverter.GetBytes(t_comp.Owner.ID), 0, 4);

            // Only the first part color is stored, and the undo writes it back as part 0.
            fs.Write(BitConverter.GetBytes(t_comp._PartsColors[0].r), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp._PartsColors[0].g), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp._PartsColors[0].b), 0, 4);
            fs.Write(BitConverter.GetBytes(t_comp._PartsColors[0].a), 0, 4);
        }
    }

    /// <summary>
    /// Writes the shortest tail: the selection count, then each selected entity's ID as 4 bytes, in
    /// the enumeration order of selectedEntities.Values. Example: a selection of IDs 7 and 12
    /// writes 12 bytes.
    /// </summary>
    void SaveTheSelectedEntitiesID(FileStream fs)
    {
        // Readers either rebuild the selection from these IDs or pair them by index with the
        // current selection, as the copy handlers do.
        fs.Write(BitConverter.GetBytes(_interactionsSystem.selectedEntities.Count), 0, 4);
        foreach (ECS.TransformComponent t_comp in _interactionsSystem.selectedEntities.Values)
        {
            fs.Write(BitConverter.GetBytes(t_comp.Owner.ID), 0, 4);
        }
    }


    /// <summary>
    /// Replays the record named in slot currApplyStepIndex in the direction set by isDoLastStep;
    /// both Do methods position the index before calling it. The file is read into one buffer, and
    /// an int offset is passed by ref through the handlers, each of which must advance it by
    /// exactly the bytes its record holds. Any exception, such as an empty slot, a missing file or
    /// a read past the end, is logged and returns false.
    /// </summary>
    public bool ReadOperationDataFromBin()
    {
        // An empty slot gives a null name, so the path is just the folder and File.Open throws
        // inside the try.
        string fileName = operationFileName[currApplyStepIndex];
        try
        {
            using (FileStream fs = File.Open(GlobalData._OperationPath + fileName, FileMode.Open, FileAccess.Read))
            {
                // The whole file is read at once, and every handler then parses from memory.
                byte[] bytes = new byte[fs.Length];

                fs.Read(bytes, 0, (int)fs.Length);
                // The stream is no longer needed after the read. Disposing it here and again at
                // the end of the using block is harmless, since FileStream allows repeated
                // Dispose.
                fs.Dispose();
                int index = 0;
                // Passed to the handlers that move or rebuild entities, so that adsorption links
                // follow the change.
                var adsorptS = ECS.Coordinator.Instance.GetSystem<ECS.AdsorptionSystem>();
                // 首先读取的必然是操作的类型
                int strLen = BitConverter.ToInt32(bytes, index);
                index += 4;
                // The name is decoded with the byte length written just before it, the same way
                // every string in the record is read.
                string str = Encoding.UTF8.GetString(bytes, index, strLen);
                index += strLen;
                // 将字符串转为枚举类型
                if (Enum.TryParse(str, out E_OperationType t_type) == false)
                {
                    // A name that no longer matches an E_OperationType member stops the replay
                    // here, and no handler runs.
                    SepLog.Log(LogCategory.Error, "读取操作类型失败");
                    return false;
                }

                // Each handler starts with the offset just past the name, at the member count, and
                // decides for itself which fields to use or skip.
                switch (t_type)
                {
                    case E_OperationType.SwitchState:
                        ReadDataOfSwitchState(bytes, ref index, adsorptS);
                        break;
                    case E_OperationType.CopyEntitys:
                        ReadTheCopyData(bytes, ref index);
                        break;
                    case E_OperationType.DragMoveCopy:
                        ReadTheDragMoveCopyData(bytes, ref index);
                        break;
                    case E_OperationType.DeleteEntitys:
                        ReadTheDeleteData(bytes, ref index, adsorptS);
                        break;
                    case E_OperationType.AlignEntity:
                        ReadTheAlignData(bytes, ref index, adsorptS);
                        break;
                    case E_OperationType.CreateEntity:
                        ReadDateOfCreateEntityOperation(bytes, ref index, adsorptS);
                        break;
                    case E_OperationType.DragMove:
                        ReadDateOfDragMoveOperation(bytes, ref index, adsorptS);
                        break;
                    case E_OperationType.DragRotate:
                        ReadDateOfDragRotateOperation(bytes, ref index, adsorptS);
                        break;
                    case E_OperationType.DragScale:
                        ReadDateOfDragScaleOperation(bytes, ref index);
                        break;
                    case E_OperationType.NullSelected:
                        ReadDateOfNullSelectedOperation(bytes, ref index);
                        break;
                    case E_OperationType.SelectedEntity:
                        ReadDateOfSelectedOperation(bytes, ref index);
                        break;
                    case E_OperationType.AddSelectedEntity:
                        ReadDateOfAdditionalSelectedOperation(bytes, ref index);
                        break;
                    case E_OperationType.RemoveSelectedEntity:
                        ReadDateOfRemoveSelectedOperation(bytes, ref index);
                        break;
                    case E_OperationType.FreezeEntitys:
                        ReadTheFreezeData(bytes, ref index);
                        break;
                    case E_OperationType.FreezeOtherEntitys:
                        ReadTheFreezeOthersData(bytes, ref index);
                        break;
                    case E_OperationType.UISetTheParameter:
                        ReadTheUISetParameter(bytes, ref index);
                        break;
                    case E_OperationType.ChangeMainColor:
                        ReadDateOfChangeMainColorOperation(bytes, ref index);
                        break;
                    case E_OperationType.HideEntitys:
                        ReadTheHideEntitysData(bytes, ref index);
                        break;
                    case E_OperationType.HideOtherEntitys:
                        ReadTheHideOtherEntitysData(bytes, ref index);
                        break;
                    default:
                        break;
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions from the handlers land here too. Changes a handler made before the
            // exception stay applied.
            SepLog.Log(LogCategory.Error, e.Message);
            return false;
        }
        // True only means no exception occurred. Handlers that return early for missing data still
        // count as success.
        return true;
    }

    /// <summary>
    /// Rebuilds one entity from a SaveTheSelectedEntitiesData snapshot and advances t_binStartIndex
    /// past it, so a loop can read snapshots back to back. It creates the entity with its saved ID,
    /// restores names, euler, interactability, adsorption links and component parameters, and sets
    /// position, size and scale last. Every read must mirror the writer exactly, or the following
    /// snapshot is misread.
    /// </summary>
    ECS.Entity ReadAndSetTheEntityData(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS)
    {
        uint ID = BitConverter.ToUInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        int strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // id and name hold ModelTableID and ModelTableName and go to CreateAndInitializedEntity.
        // tmpName and tmpID are modelName and modelID.
        string id = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
        t_binStartIndex += strLen;
        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string name = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
        t_binStartIndex += strLen;

        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string tmpName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
        t_binStartIndex += strLen;

        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string tmpID = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
        t_binStartIndex += strLen;

        // Position, euler and size are read as integers and scale as floats, mirroring the
        // writer's field types.
        Vector3Int tmpInitPos = Vector3Int.zero;
        tmpInitPos.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitPos.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitPos.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        Vector3Int tmpInitEuler = Vector3Int.zero;
        tmpInitEuler.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitEuler.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitEuler.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        Vector3Int tmpInitSize = Vector3Int.zero;
        tmpInitSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        Vector3 tmpInitScale = Vector3.zero;
        tmpInitScale.x = BitConverter.ToSingle(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitScale.y = BitConverter.ToSingle(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        tmpInitScale.z = BitConverter.ToSingle(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        // The interactable byte is read here and applied after the entity exists.
        byte canInteractionsByte = t_datas[t_binStartIndex];
        t_binStartIndex += 1;

        // Despite its name, this is the world position: stored integer positions are in hundredths
        // of a unit. Example: a stored (250, 0, -100) creates the entity at (2.5, 0, -1).
        Vector3 scale = Vector3.one;
        scale.x = tmpInitPos.x * 0.01f;
        scale.y = tmpInitPos.y * 0.01f;
        scale.z = tmpInitPos.z * 0.01f;
        // The saved ID is reused, so IDs recorded in other history steps, such as selection tails
        // and adsorption links, resolve to the rebuilt entity.
        var entity = ECS.Coordinator.Instance.CreateAndInitializedEntity(scale, ID, id, name);
        entity.modelName.Value = tmpName;
        entity.modelID.Value = tmpID;

        var transformComp = ECS.Coordinator.Instance.GetComponent<ECS.TransformComponent>(entity);
        transformComp.EulerAngles.Value = tmpInitEuler;
        // Only true is applied. A stored 0 keeps the value the creation gave.
        if (canInteractionsByte == 1)
        {
            transformComp.CanInteractions = true;
        }

        // The variable is reused for the adsorption flag that follows.
        canInteractionsByte = t_datas[t_binStartIndex];
        t_binStartIndex += 1;
        // 接吸附系统的数据是否是空的
        if (canInteractionsByte == 1)
        {
            // The dictionary indexer throws if creating the entity did not add an adsorption entry
            // under the same ID. The exception ends the replay in ReadOperationDataFromBin.
            var info = t_adsorptS.entitys[ID];
            int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            // Pads the link list with GlobalData.MaxEntity up to the stored count, then overwrites
            // the first t_len entries. Example: two existing links and a stored count of four add
            // two placeholders and then set all four. Six existing links keep their last two
            // unchanged.
            for (int i = info._InterfaceLinkedID.Count; i < t_len; i++)
            {
                info._InterfaceLinkedID.Add(GlobalData.MaxEntity);
            }
            for (int i = 0; i < t_len; i++)
            {
                uint eid = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                info._InterfaceLinkedID[i] = eid;
            }
        }

        // Walks the rebuilt entity's own component list. Each block starts with the presence byte,
        // and a value other than 1 means no fields follow for that component.
        for (int i = 0; i < transformComp.UIInteractionComponents.Count; i++)
        {
            string t_compName = transformComp.UIInteractionComponents[i];
            switch (t_compName)
            {
                case "AnimatorComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.AnimatorComponent>(entity);
                        // The number of speeds read comes from the rebuilt array's length, as no
                        // count was stored.
                        for (int k = 0; k < comp.Speeds.Length; k++)
                        {
                            comp.Speeds[k] = BitConverter.ToInt32(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                        }
                    }
                    break;
                case "Shelves_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.Shelves_DefComponent>(entity);
                        // The deformation function's OnEnterTheFuncs runs before the parameters
                        // are assigned, the same order CopyTheDataOfEntityToOther uses.
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.ShelvesDeformation>(entity);
                        compS.OnEnterTheFuncs(transformComp);

                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridSize.Value = gridSize;
                        // Two values for gridTable, matching the Shelves_DefComponent writer.
                        Vector2Int gridTable = Vector2Int.zero;
                        gridTable.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridTable.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridTable.Value = gridTable;
                        comp.shelvesLegsHeight.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp._shelvesInterval.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsSize.Value = gridSize;
                        comp.goodsRetentionRate.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                case "LinearRGV_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.LinearRGV_DefComponent>(entity);
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.LinearRGVDeformation>(entity);
                        compS.OnEnterTheFuncs(transformComp);

                        Vector3Int size = Vector3Int.zero;
                        size.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        size.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        size.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp._SizeOfRgv.Value = size;
                        comp._LengthOfTrack.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        // Single bytes, matching the WriteByte calls of the writer.
                        comp._RgvNum.Value = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        comp._RgvType.Value = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                    }
                    break;
                case "CircularRGV_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.CircularRGV_DefComponent>(entity);
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.CircularRGVDeformation>(entity);
                        compS.OnEnterTheFuncs(transformComp);
                        Vector3Int size = Vector3Int.zero;
                        size.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        size.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        size.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp._SizeOfRgv.Value = size;
                        comp._RgvNum.Value = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        comp._RgvType.Value = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                    }
                    break;
                case "AppearanceComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        // The part count is a single byte here, matching the cast in the writer.
                        byte t_len = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.AppearanceComponent>(entity);
                        for (int k = 0; k < t_len; k++)
                        {
                            Color color = Color.white;
                            color.r = BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            color.g = BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            color.b = BitConverter.ToSingle(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                            // Alpha was not stored, so every restored part color is opaque.
                            color.a = 1.0f;
                            comp.SetThePartsColor(color, k);
                        }
                    }
                    break;
                case "ForkStacker_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.ForkStacker_DefComponent>(entity);
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.ForkStackerDeformation>(entity);
                        compS.OnEnterTheFuncs(transformComp);
                        Vector3Int size = Vector3Int.zero;
                        size.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        size.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        size.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp._SizeOfForkStacker.Value = size;
                        comp._TrackLength.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        canInteractionsByte = t_datas[t_binStartIndex];
                        // Any non-zero byte restores the flag as true.
                        comp._EnableTopTrack.Value = (canInteractionsByte == 0 ? false : true);
                        t_binStartIndex += 1;
                    }
                    break;
                case "GroundStacking_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.GroundStacking_DefComponent>(entity);
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.GroundStackingDeformation>(entity);
                        compS.OnEnterTheFuncs(transformComp);

                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsSize.Value = gridSize;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridTable.Value = gridSize;
                        comp._goodsInterval.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        comp.goodsDir.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsRetentionRate.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                case "GroundShelves_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.GroundShelves_DefComponent>(entity);
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.GroundShelvesDeformation>(entity);
                        compS.OnEnterTheFuncs(transformComp);

                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridSize.Value = gridSize;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridTable.Value = gridSize;
                        comp._shelvesInterval.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsSize.Value = gridSize;
                        comp.goodsRetentionRate.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                case "Type_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.Type_DefComponent>(entity);
                        // Takes only the first of the four stored bytes as the value, then skips
                        // all four to stay aligned.
                        comp._Type.Value = t_datas[t_binStartIndex];
                        t_binStartIndex += 4;
                    }
                    break;
                case "WrappingMachine_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.WrappingMachine_DefComponent>(entity);
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.CombinedMachineDef>(entity);
                        compS.OnEnterTheFuncs(transformComp);

                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp._SizeOfChild.Value = gridSize;
                        comp._HeightOfWrappingMachine.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                case "CurveTrack_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.CurveTrack_DefComponent>(entity);
                        var compS = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.CurveModelDeformation>(entity);
                        compS.OnEnterTheFuncs(transformComp);
                        int t_param1 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        int t_param2 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        int t_param3 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        // The three values go through one setter call rather than the individual
                        // properties, in the order they were written.
                        comp.Call_SetAllValuesOfAllParameters(t_param1,
                            t_param2,
                            t_param3
                            );
                    }
                    break;
                case "SpiralElevator_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.SpiralElevator_DefComponent>(entity);
                        int t_param1 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        int t_param2 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        int t_param3 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        int t_param4 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        int t_param5 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        int t_param6 = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        // Six values in the writer's order; the fifth is the one written from
                        // _ElevatorTotalAngle.
                        comp.Call_SetAllValuesOfAllParameters(t_param1,
                            t_param2,
                            t_param3,
                            t_param4,
                            t_param5,
                            t_param6
                            );
                    }
                    break;
                case "RgvShelves_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.RgvShelves_DefComponent>(entity);

                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridTable.Value = gridSize;
                        comp.shelvesLegsHeight.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsSize.Value = gridSize;
                        comp.goodsRetentionRate.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.carCnt.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.carMaxSpeed.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.liftingSpeed.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                case "VariableRgvShelves_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.VariableRgvShelves_DefComponent>(entity);
                        int t_number = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.aisleNumber.Value = t_number;
                        t_number = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.rowsNumber.Value = t_number;
                        t_number = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.levelNumber.Value = t_number;
                        t_number = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        // Entries are written by index into the existing list, so it must already
                        // hold at least t_number items.
                        for (int l = 0; l < t_number; l++)
                        {
                            comp.colsGridNumber[l] = BitConverter.ToInt32(t_datas, t_binStartIndex);
                            t_binStartIndex += 4;
                        }
                        comp.shelvesLegsHeight.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsSize.Value = gridSize;
                        comp.goodsRetentionRate.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.carCnt.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.ParentCarMaxSpeed.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.ChildCarMaxSpeed.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                case "MultiRgvShelves_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.MultiRgvShelves_DefComponent>(entity);

                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridSize.Value = gridSize;
                        comp.levelNumber.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.rowsNumber.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.aisleNumber.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.posNumberOfGrid.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.shelvesLegsHeight.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsSize.Value = gridSize;
                        comp.goodsRetentionRate.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.carCnt.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.carMaxSpeed.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                case "CommonShelves_DefComponent":
                    {
                        // 接取数据，判断是否有对应的组件
                        canInteractionsByte = t_datas[t_binStartIndex];
                        t_binStartIndex += 1;
                        if (canInteractionsByte != 1)
                        {
                            continue;
                        }
                        var comp = ECS.Coordinator.Instance.GetComponent<ECS.CommonShelves_DefComponent>(entity);

                        Vector3Int gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.gridSize.Value = gridSize;
                        comp.levelNumber.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.rowsNumber.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.aisleNumber.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.aisleWidth.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.posNumberOfGrid.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.shelvesLegsHeight.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.shelvesType.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsName.Value = Encoding.UTF8.GetString(t_datas, t_binStartIndex, strLen);
                        t_binStartIndex += strLen;
                        gridSize = Vector3Int.zero;
                        gridSize.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        gridSize.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                        comp.goodsSize.Value = gridSize;
                        comp.goodsRetentionRate.Value = BitConverter.ToInt32(t_datas, t_binStartIndex);
                        t_binStartIndex += 4;
                    }
                    break;
                default:
                    break;
            }
        }
        // Position, size and scale are assigned after all component parameters, as the last writes
        // to this transform.
        transformComp.Position.Value = tmpInitPos;
        transformComp.Size.Value = tmpInitSize;
        transformComp.Scale.Value = tmpInitScale;

        // The caller collects the rebuilt entities and selects them together.
        return entity;
    }
    void ReadAndSetTheEntityData(byte[] t_datas, ref int t_binStartIndex)
    {
        uint ID = BitConverter.ToUInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        int strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += strLen;
        strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += strLen;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        t_binStartIndex += 1;
        byte canInteractionsByte = t_datas[t_binStartIndex];
        t_binStartIndex += 1;

        if (canInteractionsByte == 1)
        {
            int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            for (int i = 0; i < t_len; i++)
            {
                t_binStartIndex += 4;
            }
        }
    }

    /// <summary>
    /// Replays a move. The content is "x,y,z,angle": an integer offset in hundredths and a turn in
    /// degrees around world up. Undo subtracts the offset from the gizmo and each selected entity
    /// and turns by -angle; redo adds and turns by +angle. It acts on whatever is selected at
    /// replay time, so the selection must be the entities that were moved.
    /// </summary>
    void ReadDateOfDragMoveOperation(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS)
    {
        // Skips the member count. A DragMove record must have no members, or the next read would
        // not be the content length.
        t_binStartIndex += 4;
        int t_strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_strLen);
        t_binStartIndex += t_strLen;
        Vector3Int t_targetPos = Vector3Int.zero;
       

        // A field that fails int.TryParse becomes 0. Fewer than four fields throws, which ends the
        // replay through the outer catch.
        string[] st = str.Split(",");
        int.TryParse(st[0], out t_strLen);
        t_targetPos.x = t_strLen;
        int.TryParse(st[1], out t_strLen);
        t_targetPos.y = t_strLen;
        int.TryParse(st[2], out t_strLen);
        t_targetPos.z = t_strLen;
        int t_angle = 0;
        int.TryParse(st[3], out t_angle);

        // The offset in world units. Example: "150,0,-50,90" moves by (1.5, 0, -0.5) and turns 90
        // degrees, while each integer Position changes by (150, 0, -50).
        Vector3 t_scale = Vector3.zero;
        t_scale.x = t_targetPos.x * 0.01f;
        t_scale.y = t_targetPos.y * 0.01f;
        t_scale.z = t_targetPos.z * 0.01f;
        Vector3Int t_euler = Vector3Int.zero;

        // Call_StartDragMove runs before the transforms change and Call_OnAutoBind after, on both
        // the undo and redo paths.
        t_adsorptS.Call_StartDragMove();
        if (isDoLastStep)
        {
            // The gizmo moves first, so the rotation below pivots on the gizmo's position after
            // the move.
            GameGizmos.Instance.TransformGizmos.transform.position -= t_scale;
            foreach (ECS.TransformComponent entity in _interactionsSystem.selectedEntities.Values)
            {
                // Both the integer position and the model rotation change. The model's own
                // position change from RotateAround is not read back into Position here.
                entity.Position.Value -= t_targetPos;
                entity.Owner.ModelTrans.RotateAround(GameGizmos.Instance.TransformGizmos.transform.position,
                    Vector3.up, -t_angle);
                // Euler is read back from the rotated model and rounded to whole degrees, because
                // the component stores integers.
                t_euler.x = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.x);
                t_euler.y = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.y);
                t_euler.z = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.z);
                entity.EulerAngles.Value = t_euler;
            }
        }
        else
        {
            GameGizmos.Instance.TransformGizmos.transform.position += t_scale;
            foreach (ECS.TransformComponent entity in _interactionsSystem.selectedEntities.Values)
            {
                entity.Position.Value += t_targetPos;
                entity.Owner.ModelTrans.RotateAround(GameGizmos.Instance.TransformGizmos.transform.position,
                    Vector3.up, t_angle);
                t_euler.x = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.x);
                t_euler.y = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.y);
                t_euler.z = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.z);
                entity.EulerAngles.Value = t_euler;
            }
        }
        t_adsorptS.Call_OnAutoBind();
    }

    /// <summary>
    /// Replays creating one entity. Redo recreates it from the four members with the ID from the
    /// content and selects only that entity. Undo destroys every selected entity and then selects
    /// the tail IDs. The undo therefore assumes that the selection at replay time is the created
    /// entity.
    /// </summary>
    void ReadDateOfCreateEntityOperation(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS)
    {
        int t_len;
        if (isDoLastStep)
        {
            // Skips the member count, the four members and the content; only the tail is needed
            // when undoing.
            t_binStartIndex += 4;
            // 需要将生成的实体删除
            // 那么要获取所有实体的ID，逐一进行删除
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_binStartIndex += t_len;
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_binStartIndex += t_len;
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_binStartIndex += t_len;
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_binStartIndex += t_len;
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            t_binStartIndex += t_len;
            // A copy of the selection is destroyed, last entry first, so the loop never enumerates
            // selectedEntities itself while entities are destroyed.
            List<ECS.TransformComponent> entities = new List<ECS.TransformComponent>(_interactionsSystem.selectedEntities.Values);
            for (int i = entities.Count - 1; i > -1; i--)
            {
                ECS.Coordinator.Instance.DestroyEntity(entities[i].Owner);
            }
            entities.Clear();
            entities = null;
            // The tail follows the content directly, so the offset after the five skipped strings
            // points at its count.
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            uint[] t_ids = new uint[t_len];
            for (int i = 0; i < t_len; i++)
            {
                t_ids[i] = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
            }
            // The selection becomes exactly the tail IDs recorded when the step was saved.
            _interactionsSystem.ReplaceAllEntityFromSelected(t_ids);
            return;
        }
        // Skips the member count. The four members and the content are then read in order.
        t_binStartIndex += 4;
        // 首先获取生成数据
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_tableName = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_goodsID = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_str1 = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;
        // The stored strings are integer vectors in hundredths, parsed by
        // GlobalMath.TransformStringToVec3Int.
        var t_initTargetPos = GlobalMath.TransformStringToVec3Int(t_str1);

        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_eulerStr = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;
        var t_initEuler = GlobalMath.TransformStringToVec3Int(t_eulerStr);

        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_idStr = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;
        // A content that does not parse leaves the ID at 0.
        uint t_id = 0;
        uint.TryParse(t_idStr, out t_id);

        // Converts to world units. Example: "300,0,150" creates the entity at (3, 0, 1.5) and
        // stores (300, 0, 150) in its component.
        Vector3 t_position = Vector3.zero;
        t_position.x = t_initTargetPos.x * 0.01f;
        t_position.y = t_initTargetPos.y * 0.01f;
        t_position.z = t_initTargetPos.z * 0.01f;
        // The table name and goods ID go to CreateAndInitializedEntity in the same argument
        // positions that ReadAndSetTheEntityData uses for ModelTableID and ModelTableName.
        var t_entity = ECS.Coordinator.Instance.CreateAndInitializedEntity(t_position, t_id, t_tableName, t_goodsID);
        var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.TransformComponent>(t_entity);
        // Set after creation, so the component holds the exact integer values from the record.
        t_comp.Position.Value = t_initTargetPos;
        t_comp.EulerAngles.Value = t_initEuler;        

        // Skips the tail: its count, then 4 bytes per ID.
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += 4 * t_len;

        _interactionsSystem.ReplaceAllEntityFromSelected(new ECS.Entity[] { t_entity });
    }

    /// <summary>
    /// Replays a rotation. The content is "ax,ay,az,deg", with the first three values parsed as
    /// floats. Following Transform.RotateAround(point, axis, angle), t_angle is the axis and t_axis
    /// the angle in degrees, and the pivot is the gizmo's position; undo negates the angle. The
    /// turn swings models around the pivot, so both euler and position are read back from each
    /// model afterwards.
    /// </summary>
    void ReadDateOfDragRotateOperation(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS)
    {
        t_binStartIndex += 4;
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;

        // A string with fewer than four fields throws on the missing index, which ends the replay.
        string[] st = t_str.Split(",");
        Vector3 t_angle = Vector3.zero;
        // The invariant culture keeps "." as the decimal mark whatever the system locale is, so
        // "0.5" parses the same everywhere.
        float.TryParse(st[0], NumberStyles.Float, CultureInfo.InvariantCulture, out t_angle.x);
        float.TryParse(st[1], NumberStyles.Float, CultureInfo.InvariantCulture, out t_angle.y);
        float.TryParse(st[2], NumberStyles.Float, CultureInfo.InvariantCulture, out t_angle.z);
        int t_axis = 0;
        // The fourth field must be an integer: "45.5" fails int.TryParse and gives 0, which makes
        // the rotation a no-op.
        int.TryParse(st[3], out t_axis);

        Vector3Int t_euler = Vector3Int.zero;

        t_adsorptS.Call_StartDragMove();
        if (isDoLastStep)
        {
            foreach (ECS.TransformComponent entity in _interactionsSystem.selectedEntities.Values)
            {
                // Example: content "0,1,0,45" turns each selected model 45 degrees about world Y
                // through the gizmo on redo, and -45 degrees on undo.
                entity.Owner.ModelTrans.RotateAround(GameGizmos.Instance.TransformGizmos.transform.position,
                    t_angle, -t_axis);
                t_euler.x = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.x);
                t_euler.y = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.y);
                t_euler.z = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.z);
                entity.EulerAngles.Value = t_euler;

                // Position is converted back to hundredths and rounded. Example: a model ending at
                // (1.234, 0, 2.5) stores (123, 0, 250).
                t_euler.x = Mathf.RoundToInt(entity.Owner.ModelTrans.position.x * 100);
                t_euler.y = Mathf.RoundToInt(entity.Owner.ModelTrans.position.y * 100);
                t_euler.z = Mathf.RoundToInt(entity.Owner.ModelTrans.position.z * 100);
                entity.Position.Value = t_euler;
            }
        }
        else
        {
            foreach (ECS.TransformComponent entity in _interactionsSystem.selectedEntities.Values)
            {
                entity.Owner.ModelTrans.RotateAround(GameGizmos.Instance.TransformGizmos.transform.position,
                    t_angle, t_axis);
                t_euler.x = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.x);
                t_euler.y = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.y);
                t_euler.z = Mathf.RoundToInt(entity.Owner.ModelTrans.eulerAngles.z);
                entity.EulerAngles.Value = t_euler;

                t_euler.x = Mathf.RoundToInt(entity.Owner.ModelTrans.position.x * 100);
                t_euler.y = Mathf.RoundToInt(entity.Owner.ModelTrans.position.y * 100);
                t_euler.z = Mathf.RoundToInt(entity.Owner.ModelTrans.position.z * 100);
                entity.Position.Value = t_euler;
            }
        }
        t_adsorptS.Call_OnAutoBind();
    }

    /// <summary>
    /// Replays a scale change. The content is a vector string that GlobalMath.TransformStringToVec3
    /// turns into a delta. Undo subtracts it from each selected entity's Scale and redo adds it.
    /// Example: a delta of (0.5, 0, 0) turns scale (1, 1, 1) into (1.5, 1, 1), and undo turns it
    /// back.
    /// </summary>
    void ReadDateOfDragScaleOperation(byte[] t_datas, ref int t_binStartIndex)
    {
        // Reads and discards the member count. The record must have no members, since the next
        // value is read as the content length.
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;

        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_str1 = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;
        // The delta is a float vector, unlike the integer offsets of moves.
        var t_scale = GlobalMath.TransformStringToVec3(t_str1);

        if (isDoLastStep)
        {
            foreach (ECS.TransformComponent entity in _interactionsSystem.selectedEntities.Values)
            {
                // The same delta applies to every selected entity, so each one keeps its own base
                // scale.
                entity.Scale.Value = entity.Scale.Value - t_scale;
            }
        }
        else
        {
            foreach (ECS.TransformComponent entity in _interactionsSystem.selectedEntities.Values)
            {
                entity.Scale.Value = entity.Scale.Value + t_scale;
            }
        }
    }

    /// <summary>
    /// Replays clearing the selection. The record must have no members and empty content, because
    /// both fields are skipped as bare 4-byte values. The tail holds the selection that was
    /// cleared. Undo clears and re-adds those IDs; redo clears and skips the tail.
    /// </summary>
    void ReadDateOfNullSelectedOperation(byte[] t_datas, ref int t_binStartIndex)
    {
        // The first skip is the member count and the second the content length. A non-empty
        // content would leave the offset inside its bytes.
        t_binStartIndex += 4;
        t_binStartIndex += 4;
        if (isDoLastStep)
        {
            // Cleared first, so after the undo the selection is exactly the recorded IDs.
            _interactionsSystem.RemoveAllEntityFromSelected();
            int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            uint[] t_entityID = new uint[t_len];
            for (int i = 0; i < t_len; i++)
            {
                t_entityID[i] = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
            }
            // The recorded IDs are added in one call after the whole tail has been read.
            _interactionsSystem.AddEntityToSelected(t_entityID);
        }
        else
        {
            // Redo needs no IDs, but the tail is still stepped over so that the offset ends after
            // the record.
            _interactionsSystem.RemoveAllEntityFromSelected();
            int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            for (int i = 0; i < t_len; i++)
            {
                t_binStartIndex += 4;
            }
        }
    }

    /// <summary>
    /// Replays selecting one entity. The content is its ID as text and the tail holds the selection
    /// at save time. Redo selects only the content ID. Undo replaces the selection with the tail
    /// IDs, so it restores exactly what the tail recorded.
    /// </summary>
    void ReadDateOfSelectedOperation(byte[] t_datas, ref int t_binStartIndex)
    {
        // Skips the member count, which must be 0 for the content length to follow.
        t_binStartIndex += 4;
        int t_strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_strLen);
        t_binStartIndex += t_strLen;
        if (isDoLastStep)
        {
            t_strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            uint[] t_entityID = new uint[t_strLen];
            for (int i = 0; i < t_strLen; i++)
            {
                t_entityID[i] = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
            }
            // Replacing rather than adding drops anything selected after the step.
            _interactionsSystem.ReplaceAllEntityFromSelected(t_entityID);
        }
        else
        {
            uint t_id = 0;
            // A content that does not parse selects ID 0.
            uint.TryParse(str, out t_id);
            _interactionsSystem.ReplaceAllEntityFromSelected(new uint[] { t_id });
            // The tail is stepped over on redo, 4 bytes per ID.
            t_strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            for (int i = 0; i < t_strLen; i++)
            {
                t_binStartIndex += 4;
            }
        }
    }

    /// <summary>
    /// Replays adding entities to the selection. The member count is the number of IDs, and each
    /// member is one ID as text. The content must be empty, because only its 4-byte length is
    /// skipped. Undo removes those IDs and redo adds them; IDs that do not parse become 0.
    /// </summary>
    void ReadDateOfAdditionalSelectedOperation(byte[] t_datas, ref int t_binStartIndex)
    {
        // For this kind the member count is the ID count, unlike most other kinds, which skip it.
        int t_entityCount = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        uint t_id = 0;
        uint[] t_entityID = new uint[t_entityCount];
        for (int i = 0; i < t_entityCount; i++)
        {
            int t_strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            string str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_strLen);
            t_binStartIndex += t_strLen;
            t_id = 0;
            // Parsing starts from 0 each time, so a bad entry does not inherit the previous ID.
            uint.TryParse(str, out t_id);
            t_entityID[i] = t_id;
        }
        // Skips the content length, which must be 0 for the record to end here.
        t_binStartIndex += 4;
        if (isDoLastStep)
        {
            // The same ID array serves both directions; only the call changes.
            _interactionsSystem.RemoveEntityFromSelected(t_entityID);
        }
        else
        {
            _interactionsSystem.AddEntityToSelected(t_entityID);
        }
    }

    /// <summary>
    /// Mirrors the add case for one entity. The record has no members and the content is the ID as
    /// text. Undo adds it back and redo removes it again.
    /// </summary>
    void ReadDateOfRemoveSelectedOperation(byte[] t_datas, ref int t_binStartIndex)
    {
        // Skips the member count, which must be 0 for the content length to follow.
        t_binStartIndex += 4;
        int t_strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_strLen);
        t_binStartIndex += t_strLen;

        if (isDoLastStep)
        {
            uint t_id = 0;
            uint.TryParse(str, out t_id);
            // Undo restores the removed entity to the selection by its parsed ID, 0 if it does not
            // parse.
            _interactionsSystem.AddEntityToSelected(t_id);
        }
        else
        {
            uint t_id = 0;
            uint.TryParse(str, out t_id);
            _interactionsSystem.RemoveEntityFromSelected(t_id);
        }
    }

    /// <summary>
    /// Replays a state switch. The members are the states exited when the switch happened and the
    /// content is the state entered. An empty content makes the replay a no-op. Delete, Copy,
    /// Freeze, FreezeOthers and Unfreeze are routed to data handlers; every other state only raises
    /// UI state events through SetTheState.
    /// </summary>
    void ReadDataOfSwitchState(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS)
    {
        // Remembers where the member count starts, so the offset can be rewound before a data
        // handler runs.
        int t_memberStartIndex = t_binStartIndex;
        int t_strLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;


        // One slot per member; each member is a state name.
        StatesManager.E_StateType[] t_savedExitState = new StatesManager.E_StateType[t_strLen];
        for (int i = 0; i < t_strLen; i++)
        {
            int t_stateNameLen = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            string str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_stateNameLen);
            t_binStartIndex += t_stateNameLen;
            // A name that does not parse leaves that entry at the enum's default value, since
            // Enum.TryParse sets the out value to default on failure.
            Enum.TryParse(str, out t_savedExitState[i]);
        }

        int t_strLen2 = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string str2 = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_strLen2);
        t_binStartIndex += t_strLen2;

        // Returns before any state is touched when the entered-state string is empty.
        if (t_strLen2 == 0)
        {
            return;
        }

        // An unknown state name is logged and ends this replay without further changes.
        if (Enum.TryParse(str2, out StatesManager.E_StateType t_enterState) == false)
        {
            SepLog.Log(LogCategory.Error, "获取进入状态失败");
            return;
        }

        // The matching data handlers read the record again from its member count.
        t_binStartIndex = t_memberStartIndex;
        switch (t_enterState)
        {
            case StatesManager.E_StateType.State_Delete:
                ReadTheDeleteData(t_datas, ref t_binStartIndex, t_adsorptS);
                break;
            case StatesManager.E_StateType.State_Copy:
                ReadTheCopyData(t_datas, ref t_binStartIndex);
                break;
            case StatesManager.E_StateType.State_Freeze:
                ReadTheFreezeData(t_datas, ref t_binStartIndex);
                break;
            case StatesManager.E_StateType.State_FreezeOthers:
                ReadTheFreezeOthersData(t_datas, ref t_binStartIndex);
                break;
            case StatesManager.E_StateType.State_Unfreeze:
                ReadTheUnFreezeData(t_datas, ref t_binStartIndex);
                break;
            default:
                // The remaining states carry no data and only switch the UI state.
                SetTheState(t_enterState, t_savedExitState);
                break;
        }
    }

    /// <summary>
    /// Undo raises UI_ExitStatus for the entered state, then UI_EnterState once per saved exit
    /// state, in the saved order. Redo raises UI_EnterState for the entered state only. Example: a
    /// record with exits [A] and entered state B undoes as "exit B, enter A" and redoes as "enter
    /// B".
    /// </summary>
    void SetTheState(StatesManager.E_StateType t_enterState, StatesManager.E_StateType[] t_savedExitState)
    {
        if (isDoLastStep)
        {
            // The state that was entered is left first, before the earlier states are entered
            // again.
            EventManager.Instance.TriggerEvent(EventManager.EventEnum.UI_ExitStatus,
               t_enterState);

            // 更新顶部UI显示
            foreach (var type in t_savedExitState)
            {
                EventManager.Instance.TriggerEvent(
                   EventManager.EventEnum.UI_EnterState, type);
            }
        }
        else
        {
            // Redo raises only the entered state; the exit states are not used in this direction.
            EventManager.Instance.TriggerEvent
                (EventManager.EventEnum.UI_EnterState,
                 t_enterState);
        }
    }

    /// <summary>
    /// Replays a copy. The members are the source IDs as text, the content is skipped and the tail
    /// lists the IDs the copies had. Undo deletes the current selection through the Delete state
    /// and selects the sources again. Redo recreates one copy per selected entity, shifted one
    /// world unit on x and z, with the tail IDs.
    /// </summary>
    void ReadTheCopyData(byte[] t_datas, ref int t_binStartIndex)
    {
        // The member count equals the number of source IDs.
        int t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        int t_len;
        uint[] t_sourceIDs = new uint[t_cnt];
        for (int i = 0; i < t_cnt; i++)
        {
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            string t_iDStr = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
            t_binStartIndex += t_len;
            uint.TryParse(t_iDStr, out t_sourceIDs[i]);
        }

        // Skips the content; a copy record does not use it.
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += t_len;

        if (isDoLastStep)
        {
            // Skips the tail count. The undo needs no copy IDs, because it deletes whatever is
            // selected, which is expected to be the copies.
            t_binStartIndex += 4;
            // 需要将生成的实体删除
            Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_Delete).ApplyTheState();
            // After the copies are gone, the sources become the selection again, which is the
            // state the redo starts from.
            _interactionsSystem.ReplaceAllEntityFromSelected(t_sourceIDs);
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            return;
        }
        // 首先读取复制数量
        Vector3 t_dir = new Vector3(1, 0, 1);
        // Copies pair by index with the selection's key order: the i-th selected entity gets the
        // i-th tail ID. The tail count itself is skipped, so the selection must hold as many
        // entities as the tail lists.
        var t_selectedEntities = new List<uint>(_interactionsSystem.selectedEntities.Keys);
        ECS.Entity[] entitys = new ECS.Entity[t_selectedEntities.Count];
        // Skips the tail count to reach the first stored copy ID.
        t_binStartIndex += 4;
        Vector3 t_pos = Vector3.zero;
        for (int i = 0; i < t_selectedEntities.Count; i++)
        {
            // The stored ID becomes the copy's ID, so later history steps that refer to the copy
            // find it again.
            uint t_targetID = BitConverter.ToUInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            uint t_oldID = t_selectedEntities[i];
            var t_oldTransComp = _interactionsSystem.selectedEntities[t_oldID];
            // World offset (1, 0, 1) and integer offset (100, 0, 100) describe the same shift,
            // since integer positions are in hundredths.
            t_pos = t_oldTransComp.Owner.ModelTrans.position + t_dir;
            var t_entity = ECS.Coordinator.Instance.CreateAndInitializedEntity(
                t_pos, t_targetID, t_oldTransComp.Owner.ModelTableID, t_oldTransComp.Owner.ModelTrans.name);
            // The copy's TransformComponent is looked up by the reused ID in
            // InteractionsSystem.Entities, so creating the entity must have registered it there.
            var t_newTransC = _interactionsSystem.Entities[t_targetID];
            // Copies rotation, interactability, component parameters, size and scale, then sets
            // the shifted integer position.
            CopyTheDataOfEntityToOther(t_oldTransComp, t_newTransC, t_oldTransComp.Position.Value + new Vector3Int(100, 0, 100));
            entitys[i] = t_entity;
        }

        // The copies replace the sources as the selection, so an undo of this step deletes them.
        _interactionsSystem.ReplaceAllEntityFromSelected(entitys);
        // The gizmo moves by the same world offset, so it stays with the shifted selection.
        GameGizmos.Instance.TransformGizmos.transform.position += t_dir;
        // Refreshes the entity info in the UI, which the drag-copy replay does not do.
        _interactionsSystem.UpdateTheEntityInfoToUI();
        Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
    }

    /// <summary>
    /// Like ReadTheCopyData, except that the shift comes from the content string "x,y,z,angle" in
    /// hundredths instead of a fixed one. Example: "200,0,0,0" places each copy two units further
    /// along x and adds 200 to its integer x.
    /// </summary>
    void ReadTheDragMoveCopyData(byte[] t_datas, ref int t_binStartIndex)
    {
        // 首先读取复制的数量
        int t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        int t_len;
        uint[] t_sourceIDs = new uint[t_cnt];
        for (int i = 0; i < t_cnt; i++)
        {
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            string t_iDStr = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
            t_binStartIndex += t_len;
            uint.TryParse(t_iDStr, out t_sourceIDs[i]);
        }

        // Unlike the plain copy, the content is needed here because it carries the shift.
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;

        Vector3Int t_tmpPos = Vector3Int.zero;

        // A field that fails int.TryParse becomes 0; fewer than four fields throws and ends the
        // replay.
        string[] st = t_str.Split(",");
        int.TryParse(st[0], out t_len);
        t_tmpPos.x = t_len;
        int.TryParse(st[1], out t_len);
        t_tmpPos.y = t_len;
        int.TryParse(st[2], out t_len);
        t_tmpPos.z = t_len;
        int t_angle = 0;
        int.TryParse(st[3], out t_angle);

        // World-unit form of the shift, used for the new models and the gizmo.
        Vector3 t_position = Vector3.zero;
        t_position.x = t_tmpPos.x * 0.01f;
        t_position.y = t_tmpPos.y * 0.01f;
        t_position.z = t_tmpPos.z * 0.01f;

        if (isDoLastStep)
        {
            // Undo destroys a copy of the selection, last entry first, then selects the sources
            // again.
            List<ECS.TransformComponent> entities = new List<ECS.TransformComponent>(_interactionsSystem.selectedEntities.Values);
            for (int i = entities.Count - 1; i > -1; i--)
            {
                ECS.Coordinator.Instance.DestroyEntity(entities[i].Owner);
                // Steps over one tail ID per destroyed entity.
                t_binStartIndex += 4;
            }
            entities.Clear();
            entities = null;
            // The sources become the selection again, the state a later redo starts from.
            _interactionsSystem.ReplaceAllEntityFromSelected(t_sourceIDs);
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            return;
        }
        // As in ReadTheCopyData, copies pair by index with the selection's key order and take the
        // tail IDs.
        var t_selectedEntities = new List<uint>(_interactionsSystem.selectedEntities.Keys);
        ECS.Entity[] entitys = new ECS.Entity[t_selectedEntities.Count];
        t_binStartIndex += 4;
        Vector3 t_pos = Vector3.zero;
        for (int i = 0; i < t_selectedEntities.Count; i++)
        {
            uint t_targetID = BitConverter.ToUInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            uint t_oldID = t_selectedEntities[i];
            var t_oldTransComp = _interactionsSystem.selectedEntities[t_oldID];
            // The new model is placed at the source model's world position plus the shift.
            t_pos = t_oldTransComp.Owner.ModelTrans.position + t_position;
            var t_entity = ECS.Coordinator.Instance.CreateAndInitializedEntity(
                t_pos, t_targetID, t_oldTransComp.Owner.ModelTableID, t_oldTransComp.Owner.ModelTrans.name);
            var t_newTransC = _interactionsSystem.Entities[t_targetID];
            // The integer position is the source's plus the shift in hundredths, matching the
            // world placement above.
            CopyTheDataOfEntityToOther(t_oldTransComp, t_newTransC, t_oldTransComp.Position.Value + t_tmpPos);
            entitys[i] = t_entity;
        }

        _interactionsSystem.ReplaceAllEntityFromSelected(entitys);
        GameGizmos.Instance.TransformGizmos.transform.position += t_position;
        Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
    }

    // 将数据复制到另一个数据上
    void CopyTheDataOfEntityToOther(ECS.TransformComponent t_transC_Source, ECS.TransformComponent t_transC_target, Vector3Int t_pos)
    {
        // Copies rotation, interactability and the parameters of every component named in the
        // source's UIInteractionComponents onto a freshly created target, then its size, scale and
        // the given position t_pos. In most cases the target's deformation function is entered
        // before its fields are written. A component missing on the source is skipped.
        t_transC_target.EulerAngles.Value = t_transC_Source.EulerAngles.Value;
        t_transC_target.CanInteractions = t_transC_Source.CanInteractions;

        // The source's list decides which components are copied, and the target is expected to
        // carry the same components.
        for (int i = 0; i < t_transC_Source.UIInteractionComponents.Count; i++)
        {
            string t_compName = t_transC_Source.UIInteractionComponents[i];
            switch (t_compName)
            {
                case "AnimatorComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.AnimatorComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.AnimatorComponent>(t_transC_target.Owner);
                        // Exactly three speeds are copied, so both Speeds arrays need at least
                        // three entries.
                        compT.Speeds[0] = sourceCmp.Speeds[0];
                        compT.Speeds[1] = sourceCmp.Speeds[1];
                        compT.Speeds[2] = sourceCmp.Speeds[2];
                    }
                    break;
                case "Shelves_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.Shelves_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        // The deformation function is entered on the target before its fields are
                        // assigned.
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.ShelvesDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.Shelves_DefComponent>(t_transC_target.Owner);
                        compT.gridSize.Value = sourceCmp.gridSize.Value;
                        compT.gridTable.Value = sourceCmp.gridTable.Value;
                        compT.shelvesLegsHeight.Value = sourceCmp.shelvesLegsHeight.Value;
                        compT._shelvesInterval.Value = sourceCmp._shelvesInterval.Value;
                        compT.goodsName.Value = sourceCmp.goodsName.Value;
                        compT.goodsRetentionRate.Value = sourceCmp.goodsRetentionRate.Value;
                    }
                    break;
                case "GroundStacking_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.GroundStacking_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.GroundStackingDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.GroundStacking_DefComponent>(t_transC_target.Owner);
                        compT.goodsSize.Value = sourceCmp.goodsSize.Value;
                        compT.gridTable.Value = sourceCmp.gridTable.Value;
                        compT._goodsInterval.Value = sourceCmp._goodsInterval.Value;
                        compT.goodsName.Value = sourceCmp.goodsName.Value;
                        compT.goodsDir.Value = sourceCmp.goodsDir.Value;
                        compT.goodsRetentionRate.Value = sourceCmp.goodsRetentionRate.Value;
                    }
                    break;
                case "GroundShelves_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.GroundShelves_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.GroundShelvesDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.GroundShelves_DefComponent>(t_transC_target.Owner);
                        compT.gridSize.Value = sourceCmp.gridSize.Value;
                        compT.gridTable.Value = sourceCmp.gridTable.Value;
                        compT._shelvesInterval.Value = sourceCmp._shelvesInterval.Value;
                        compT.goodsName.Value = sourceCmp.goodsName.Value;
                        compT.goodsRetentionRate.Value = sourceCmp.goodsRetentionRate.Value;
                    }
                    break;
                case "LinearRGV_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.LinearRGV_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.LinearRGVDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.LinearRGV_DefComponent>(t_transC_target.Owner);
                        compT._LengthOfTrack.Value = sourceCmp._LengthOfTrack.Value;
                        compT._RgvType.Value = sourceCmp._RgvType.Value;
                        compT._RgvNum.Value = sourceCmp._RgvNum.Value;
                        compT._SizeOfRgv.Value = sourceCmp._SizeOfRgv.Value;
                    }
                    break;
                case "CircularRGV_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.CircularRGV_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.CircularRGVDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.CircularRGV_DefComponent>(t_transC_target.Owner);
                        compT._RgvType.Value = sourceCmp._RgvType.Value;
                        compT._RgvNum.Value = sourceCmp._RgvNum.Value;
                        compT._SizeOfRgv.Value = sourceCmp._SizeOfRgv.Value;
                    }
                    break;
                case "AppearanceComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.AppearanceComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.AppearanceComponent>(t_transC_target.Owner);
                        for (int k = 0; k < sourceCmp._PartsColors.Count; k++)
                        {
                            compT.SetThePartsColor(sourceCmp._PartsColors[k], k);
                        }
                    }
                    break;
                case "ForkStacker_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.ForkStacker_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.ForkStackerDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.ForkStacker_DefComponent>(t_transC_target.Owner);
                        compT._SizeOfForkStacker.Value = sourceCmp._SizeOfForkStacker.Value;
                        compT._TrackLength.Value = sourceCmp._TrackLength.Value;
                        compT._EnableTopTrack.Value = sourceCmp._EnableTopTrack.Value;
                    }
                    break;
                case "Type_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.Type_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.SwitchTypeDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.Type_DefComponent>(t_transC_target.Owner);
                        compT._Type.Value = sourceCmp._Type.Value;
                    }
                    break;
                case "WrappingMachine_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.WrappingMachine_DefComponent>(t_transC_Source.Owner);
                        // In this case the deformation function is looked up and entered even when
                        // the source lacks the component, with a null check on the function that
                        // the other cases do not have.
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.CombinedMachineDef>(t_transC_target.Owner);
                        if (funcStem != null)
                        {
                            funcStem.OnEnterTheFuncs(t_transC_target);
                        }
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.WrappingMachine_DefComponent>(t_transC_target.Owner);
                        compT._SizeOfChild.Value = sourceCmp._SizeOfChild.Value;
                        compT._HeightOfWrappingMachine.Value = sourceCmp._HeightOfWrappingMachine.Value;
                    }
                    break;
                case "CurveTrack_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.CurveTrack_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.CurveModelDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.CurveTrack_DefComponent>(t_transC_target.Owner);
                        compT.Call_SetAllValuesOfAllParameters(sourceCmp._CircleRadius.Value,
                            sourceCmp._TrackWidth.Value,
                            sourceCmp._CurveAngle.Value);
                    }
                    break;
                case "SpiralElevator_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.SpiralElevator_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.SpiralElevatorDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.SpiralElevator_DefComponent>(t_transC_target.Owner);
                        compT.Call_SetAllValuesOfAllParameters(sourceCmp._PillarRadius.Value,
                            sourceCmp._TrackWidth.Value,
                            sourceCmp._CurveAngle.Value,
                            sourceCmp._ElevatorHeight.Value,
                            sourceCmp._ElevatorTotalAngle,
                            sourceCmp._HeightOfElevator2Ground.Value
                            );
                    }
                    break;
                case "RgvShelves_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.RgvShelves_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.RgvShelvesDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.RgvShelves_DefComponent>(t_transC_target.Owner);
                        compT.gridTable.Value = sourceCmp.gridTable.Value;
                        compT.shelvesLegsHeight.Value = sourceCmp.shelvesLegsHeight.Value;
                        compT.goodsName.Value = sourceCmp.goodsName.Value;
                        compT.goodsRetentionRate.Value = sourceCmp.goodsRetentionRate.Value;
                        compT.goodsSize.Value = sourceCmp.goodsSize.Value;
                        compT.carCnt.Value = sourceCmp.carCnt.Value;
                        compT.carMaxSpeed.Value = sourceCmp.carMaxSpeed.Value;
                        compT.liftingSpeed.Value = sourceCmp.liftingSpeed.Value;
                        // The source's lifting poses are appended to the target's list, after
                        // which Call_ResetTheLiftingPoses runs on the result.
                        for (int t = 0; t < sourceCmp.liftingPoses.Count; t++)
                        {
                            compT.liftingPoses.Add(sourceCmp.liftingPoses[t]);
                        }
                        compT.Call_ResetTheLiftingPoses();
                    }
                    break;
                case "VariableRgvShelves_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.VariableRgvShelves_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.VariableRgvShelvesDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.VariableRgvShelves_DefComponent>(t_transC_target.Owner);
                        // levelCnt is copied as a plain field, not through .Value.
                        compT.levelCnt = sourceCmp.levelCnt;
                        compT.aisleNumber.Value = sourceCmp.aisleNumber.Value;
                        compT.rowsNumber.Value = sourceCmp.rowsNumber.Value;
                        compT.levelNumber.Value = sourceCmp.levelNumber.Value;
                        // The items are copied, so each entity keeps its own colsGridNumber list.
                        for (int l = 0; l < sourceCmp.colsGridNumber.Count; l++)
                        {
                            compT.colsGridNumber[l] = sourceCmp.colsGridNumber[l];
                        }
                        compT.shelvesLegsHeight.Value = sourceCmp.shelvesLegsHeight.Value;
                        compT.goodsName.Value = sourceCmp.goodsName.Value;
                        compT.goodsRetentionRate.Value = sourceCmp.goodsRetentionRate.Value;
                        compT.goodsSize.Value = sourceCmp.goodsSize.Value;
                        compT.carCnt.Value = sourceCmp.carCnt.Value;
                        compT.ParentCarMaxSpeed.Value = sourceCmp.ParentCarMaxSpeed.Value;
                        compT.ChildCarMaxSpeed.Value = sourceCmp.ChildCarMaxSpeed.Value;
                    }
                    break;
                case "MultiRgvShelves_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.MultiRgvShelves_DefComponent>(t_transC_Source.Owner);
                        if (sourceCmp == null)
                        {
                            continue;
                        }
                        var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.MultiRgvShelvesDeformation>(t_transC_target.Owner);
                        funcStem.OnEnterTheFuncs(t_transC_target);
                        var compT = ECS.Coordinator.Instance.GetComponent<ECS.MultiRgvShelves_DefComponent>(t_transC_target.Owner);
                        compT.gridSize.Value = sourceCmp.gridSize.Value;
                        compT.levelNumber.Value = sourceCmp.levelNumber.Value;
                        compT.rowsNumber.Value = sourceCmp.rowsNumber.Value;
                        compT.aisleNumber.Value = sourceCmp.aisleNumber.Value;
                        compT.posNumberOfGrid.Value = sourceCmp.posNumberOfGrid.Value;
                        compT.shelvesLegsHeight.Value = sourceCmp.shelvesLegsHeight.Value;
                        compT.goodsName.Value = sourceCmp.goodsName.Value;
                        compT.goodsSize.Value = sourceCmp.goodsSize.Value;
                        compT.goodsRetentionRate.Value = sourceCmp.goodsRetentionRate.Value;
                        compT.carCnt.Value = sourceCmp.carCnt.Value;
                        compT.carMaxSpeed.Value = sourceCmp.carMaxSpeed.Value;
                    }
                    break;
                case "CommonShelves_DefComponent":
                    {
                        var sourceCmp = ECS.Coordinator.Instance.GetComponent<ECS.CommonShelves_DefComponent>(t_transC_Source.Owner);
                        // The same steps as the other cases, written as a positive check instead
                        // of continue.
                        if (sourceCmp != null)
                        {
                            var funcStem = ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.CommonShelvesDeformation>(t_transC_target.Owner);
                            funcStem.OnEnterTheFuncs(t_transC_target);

                            var compT = ECS.Coordinator.Instance.GetComponent<ECS.CommonShelves_DefComponent>(t_transC_target.Owner);
                            compT.gridSize.Value = sourceCmp.gridSize.Value;
                            compT.levelNumber.Value = sourceCmp.levelNumber.Value;
                            compT.rowsNumber.Value = sourceCmp.rowsNumber.Value;
                            compT.aisleNumber.Value = sourceCmp.aisleNumber.Value;
                            compT.aisleWidth.Value = sourceCmp.aisleWidth.Value;
                            compT.posNumberOfGrid.Value = sourceCmp.posNumberOfGrid.Value;
                            compT.shelvesLegsHeight.Value = sourceCmp.shelvesLegsHeight.Value;
                            compT.shelvesType.Value = sourceCmp.shelvesType.Value;
                            compT.goodsName.Value = sourceCmp.goodsName.Value;
                            compT.goodsSize.Value = sourceCmp.goodsSize.Value;
                            compT.goodsRetentionRate.Value = sourceCmp.goodsRetentionRate.Value;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        // 先设置尺寸
        ECS.Coordinator.Instance.GetSystem<ECS.DeformationSystem>().Call_SetTheSizeOfSizeDeformation(
            t_transC_target,
            t_transC_Source.Size.Value
            );
        // 之后再设置transform参数
        t_transC_target.Scale.Value = t_transC_Source.Scale.Value;
        // The position comes from the t_pos parameter rather than from the source, which is how
        // the callers apply their shift.
        t_transC_target.Position.Value = t_pos;
    }

    /// <summary>
    /// Replays a deletion. The record must have no members, since the content length is read
    /// straight after the member count. Its tail is the full snapshot from
    /// SaveTheSelectedEntitiesData. Undo rebuilds every snapshot in order and selects the rebuilt
    /// entities. Redo applies the Delete state to the current selection.
    /// </summary>
    void ReadTheDeleteData(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS)
    {
        // The member count is read only to move past it.
        int t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += t_len;

        if (isDoLastStep)
        {
            // The tail count is the number of entity snapshots that follow back to back.
            t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            ECS.Entity[] t_entitys = new ECS.Entity[t_cnt];
            for (int i = 0; i < t_cnt; i++)
            {
                // Each call advances the offset past one whole snapshot, so the next call starts
                // at the next entity.
                t_entitys[i] = ReadAndSetTheEntityData(t_datas, ref t_binStartIndex, t_adsorptS);
            }
            // The rebuilt entities become the selection, which is what a redo of this step then
            // deletes.
            _interactionsSystem.ReplaceAllEntityFromSelected(t_entitys);
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            return;
        }

        // Redo deletes whatever is selected, which after the undo above is the rebuilt set.
        Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_Delete).ApplyTheState();
    }

    /// <summary>
    /// Replays an alignment. On redo, the content "0", "1" or "2" chooses left, center or right
    /// alignment of the current selection, and any other string does nothing. Undo reads the
    /// AlignEntity tail and puts each selected entity back at its saved integer position, matched
    /// by ID, then rebinds adsorption.
    /// </summary>
    void ReadTheAlignData(byte[] t_datas, ref int t_binStartIndex, ECS.AdsorptionSystem t_adsorptS)
    {
        // The member count is read only to move past it; the record must have no members.
        int t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        // 接排列类型
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_alignType = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;
        // Undo uses the stored transforms; redo reapplies the alignment itself, so it does not
        // need them.
        if (isDoLastStep)
        {
            t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            Vector3Int t_tmpPos = Vector3Int.zero;
            for (int i = 0; i < t_cnt; i++)
            {
                uint t_entityID = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_tmpPos.x = BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_tmpPos.y = BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_tmpPos.z = BitConverter.ToInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                // Skips euler, size and scale, 12 bytes each, which the undo does not restore.
                t_binStartIndex += 12;
                t_binStartIndex += 12;
                t_binStartIndex += 12;
                // Matching is by ID against the current selection. A saved ID that is no longer
                // selected is passed over.
                foreach (ECS.TransformComponent entity in _interactionsSystem.selectedEntities.Values)
                {
                    if (entity.Owner.ID == t_entityID)
                    {
                        entity.Position.Value = t_tmpPos;
                        break;
                    }
                }
                // Adsorption is restarted and rebound for every selected entity after each
                // restored position.
                foreach (ECS.TransformComponent t_entity in _interactionsSystem.selectedEntities.Values)
                {
                    t_adsorptS.Call_StartDragMove(t_entity.Owner);
                    t_adsorptS.Call_OnAutoBind();
                }
            }
            // The gizmo's visibility is refreshed once, after all positions are restored.
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            return;
        }
        // The alignment is recomputed on the current selection rather than read from stored
        // positions.
        switch (t_alignType)
        {
            case "0":
                Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_LeftAlign).ApplyTheState();
                break;
            case "1":
                Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_CenterAlign).ApplyTheState();
                break;
            case "2":
                Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_RightAlign).ApplyTheState();
                break;
        }
    }

    /// <summary>
    /// Replays freezing. The record has no members and empty content, and its tail holds the frozen
    /// IDs. Undo makes each of them interactable again and adds them to the selection. Redo applies
    /// the Freeze state to the current selection.
    /// </summary>
    void ReadTheFreezeData(byte[] t_datas, ref int t_binStartIndex)
    {
        // Skips the member count; the content length follows and is skipped next.
        t_binStartIndex += 4;
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += t_len;
        if (isDoLastStep)
        {
            // Reads the tail count, the number of frozen IDs that follow.
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            uint[] entityIDs = new uint[t_len];
            for (int i = 0; i < t_len; i++)
            {
                uint t_id = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                entityIDs[i] = t_id;
                t_binStartIndex += 4;
                // The dictionary indexer throws if an ID no longer exists, which ends the replay.
                var t_comp = _interactionsSystem.Entities[t_id];
                t_comp.CanInteractions = true;
            }
            // The unfrozen entities are added to the current selection, not swapped in for it.
            _interactionsSystem.AddEntityToSelected(entityIDs);
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            return;
        }

        // Redo freezes whatever is selected.
        Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_Freeze).ApplyTheState();
    }

    /// <summary>
    /// Replays freezing all other entities. Undo makes every entity in InteractionsSystem.Entities
    /// interactable, and redo applies the FreezeOthers state. The tail is not read in either
    /// direction.
    /// </summary>
    void ReadTheFreezeOthersData(byte[] t_datas, ref int t_binStartIndex)
    {
        t_binStartIndex += 4;
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += t_len;

        if (isDoLastStep)
        {
            // Every entity is set interactable, whichever ones this step froze.
            foreach (var t_comp in _interactionsSystem.Entities.Values)
            {
                t_comp.CanInteractions = true;
            }
            return;
        }

        // The FreezeOthers state is applied to the current selection.
        Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_FreezeOthers).ApplyTheState();
    }

    void ReadTheUnFreezeData(byte[] t_datas, ref int t_binStartIndex)
    {

    }

    /// <summary>
    /// Replays one parameter edit on the first selected entity. The members name the component and
    /// parameter, plus a third name for AppearanceComponent, and the content is the value string.
    /// The same string is passed in both directions; the final bool is true on redo and false on
    /// undo, and the component decides what each direction means.
    /// </summary>
    void ReadTheUISetParameter(byte[] t_datas, ref int t_binStartIndex)
    {
        // Needs at least two members, or three for AppearanceComponent. Fewer throws on the
        // missing index and ends the replay.
        int t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        int t_len;
        string t_str;
        string[] paraNames = new string[t_cnt];
        for (int i = 0; i < t_cnt; i++)
        {
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            paraNames[i] = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
            t_binStartIndex += t_len;
        }

        // The value string is read as the content.
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;

        // Only the first entity in the enumeration order of selectedEntities is edited.
        ECS.Entity t_entity = null;
        foreach (var comp in _interactionsSystem.selectedEntities.Values)
        {
            t_entity = comp.Owner;
            break;
        }
        // With nothing selected there is no target entity, and the record is ignored.
        if (t_entity == null)
        {
            return;
        }
        // With no members there is no component name to dispatch on.
        if (t_cnt == 0)
        {
            return;
        }
        // The first member picks the component; an unknown name does nothing.
        switch (paraNames[0])
        {
            case "Shelves_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.Shelves_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    // The second member is the parameter name, and the bool carries the direction.
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "GroundStacking_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.GroundStacking_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "SimpleGroundStacking_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.SimpleGroundStacking_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "GroundShelves_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.GroundShelves_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "LinearRGV_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.LinearRGV_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "CircularRGV_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.CircularRGV_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "Size_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.Size_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "AnimatorComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.AnimatorComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    // The animator takes the edit through SetTheSpeed, with the same argument
                    // order.
                    t_comp.SetTheSpeed(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "AppearanceComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.AppearanceComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    // Appearance takes two names before the value, so its record carries three
                    // members.
                    t_comp.Call_SetTheUIParameter(paraNames[1], paraNames[2],
                        t_str, isDoLastStep == false);
                }
                break;
            case "ForkStacker_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.ForkStacker_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "Type_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.Type_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "WrappingMachine_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.WrappingMachine_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "CurveTrack_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.CurveTrack_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "SpiralElevator_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.SpiralElevator_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "VariableRgvShelves_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.VariableRgvShelves_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "RgvShelves_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.RgvShelves_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "MultiRgvShelves_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.MultiRgvShelves_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            case "CommonShelves_DefComponent":
                {
                    var t_comp = ECS.Coordinator.Instance.GetComponent<ECS.CommonShelves_DefComponent>(t_entity);
                    if (t_comp == null)
                    {
                        return;
                    }
                    t_comp.Call_SetTheUIParameter(paraNames[1],
                        t_str, isDoLastStep == false);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Replays a main color change. The record must have two members, the color string applied on
    /// undo and the one applied on redo, and empty content, because only 4 bytes are skipped after
    /// the two strings before the tail count. Undo restores the system's global color and each
    /// entity's part-0 color from the tail. Redo paints all entities with the second color.
    /// </summary>
    void ReadDateOfChangeMainColorOperation(byte[] t_datas, ref int t_binStartIndex)
    {
        // Skips the member count, which must be 2 for the two strings below to be the members.
        t_binStartIndex += 4;
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_str = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;

        // The second member, used only by redo.
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        string t_str2 = Encoding.UTF8.GetString(t_datas, t_binStartIndex, t_len);
        t_binStartIndex += t_len;

        // Skips the content length, which must be 0 for the tail count to follow.
        t_binStartIndex += 4;
        Color t_globalColor;
        var appearanceS = ECS.Coordinator.Instance.GetSystem<ECS.AppearanceSystem>();

        if (isDoLastStep)
        {
            // The first member becomes the system's global color again before the per-entity
            // colors are restored.
            t_globalColor = GlobalMath.TransformStringToColor(t_str);
            appearanceS.SetTheGlobalColorOfSystem(t_globalColor);
            // Reads the tail count: the number of appearance entities when the step was saved.
            int t_cnt = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            for (int i = 0; i < t_cnt; i++)
            {
                uint t_id = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_globalColor.r = BitConverter.ToSingle(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_globalColor.g = BitConverter.ToSingle(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_globalColor.b = BitConverter.ToSingle(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                t_globalColor.a = BitConverter.ToSingle(t_datas, t_binStartIndex);
                t_binStartIndex += 4;
                // Each entry restores part 0 with all four channels, including the stored alpha.
                appearanceS.SetTheColorOfEntity(t_id, t_globalColor, 0);
            }
            return;
        }
        // Redo paints every entity with the second member color through
        // SetTheMainColorOfAllEntity.
        t_globalColor = GlobalMath.TransformStringToColor(t_str2);
        appearanceS.SetTheMainColorOfAllEntity(t_globalColor);

        // Steps over the tail, 20 bytes per entry: the ID and four floats.
        int t_c = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        for (int i = 0; i < t_c; i++)
        {
            t_binStartIndex += 4;
            t_binStartIndex += 4;
            t_binStartIndex += 4;
            t_binStartIndex += 4;
            t_binStartIndex += 4;
        }
    }

    /// <summary>
    /// Replays hiding entities. The record has no members and empty content, and its tail holds the
    /// hidden IDs. Undo makes each of them interactable and active again and adds them to the
    /// selection. Redo steps over the tail and applies the hide state.
    /// </summary>
    void ReadTheHideEntitysData(byte[] t_datas, ref int t_binStartIndex)
    {
        // Skips the member count; the content length follows and is skipped next.
        t_binStartIndex += 4;
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += t_len;
        if (isDoLastStep)
        {
            // Reads the tail count, the number of hidden IDs that follow.
            t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
            t_binStartIndex += 4;
            uint[] entityIDs = new uint[t_len];
            for (int i = 0; i < t_len; i++)
            {
                uint t_id = BitConverter.ToUInt32(t_datas, t_binStartIndex);
                entityIDs[i] = t_id;
                t_binStartIndex += 4;
                // The dictionary indexer throws if an ID no longer exists, which ends the replay.
                var t_comp = _interactionsSystem.Entities[t_id];
                t_comp.CanInteractions = true;
                // Reactivates the model's GameObject so the entity is visible again.
                t_comp.Owner.ModelTrans.gameObject.SetActive(true);
            }
            _interactionsSystem.AddEntityToSelected(entityIDs);
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            return;
        }

        // Redo needs no IDs, but the tail is still stepped over so that the offset ends after the
        // record.
        t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        for (int i = 0; i < t_len; i++)
        {
            t_binStartIndex += 4;
        }
        // Redo of a hide replays the hide state on the selection, which the undo restored.
        Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_HideEntitys).ApplyTheState();
    }

    /// <summary>
    /// Replays hiding all other entities. Undo shows and unlocks every entity in
    /// InteractionsSystem.Entities rather than a recorded list. The tail is not read in either
    /// direction.
    /// </summary>
    void ReadTheHideOtherEntitysData(byte[] t_datas, ref int t_binStartIndex)
    {
        t_binStartIndex += 4;
        int t_len = BitConverter.ToInt32(t_datas, t_binStartIndex);
        t_binStartIndex += 4;
        t_binStartIndex += t_len;

        if (isDoLastStep)
        {
            // Every entity is made interactable and its GameObject active, whichever ones this
            // step hid.
            foreach (var t_comp in _interactionsSystem.Entities.Values)
            {
                t_comp.CanInteractions = true;
                t_comp.Owner.ModelTrans.gameObject.SetActive(true);
            }
            return;
        }

        // Redo of hide-others replays the hide-others state.
        Singleton<StatesManager>.Instance.Call_GetTheTargetState(StatesManager.E_StateType.State_HideOtherEntitys).ApplyTheState();
    }
}
