/*
 * Resets the editor to an empty scene. CreateTheNewScene rejects a name whose file already exists
 * under GlobalData._ScenePath. It holds the play mode at Unload while ClearTheSceneDatas empties
 * the scene and the new name is set, then returns to Editor and raises the creation event.
 * ClearTheSceneDatas also works on its own: it drops undo history, resets and destroys every
 * entity the interactions system holds, clears six systems and reports zero selected entities.
 */
using System.Collections.Generic;
using System.IO;
using SyvoZo;
using UnityEngine;
using ECS;
using EditorMode;
using EditorMode.Model;
using EditorMode.Model.Environment;
using UniRx;
public partial class BinaryFileManager : Singleton<BinaryFileManager>
{
    /// <summary>
    /// 创建新工程
    /// </summary>
    /// <returns></returns>
    public bool CreateTheNewScene(string t_newSceneName)
    {
        //查找是否同名文件是否存在
        if (File.Exists(GlobalData._ScenePath + t_newSceneName))
        {
            SepLog.Log(LogCategory.Warning, "存在重复文件" + t_newSceneName);
            return false;
        }

        // Unload stays in force until the scene is both emptied and renamed; Editor is set again
        // only after both steps.
        GlobalConfig.GetPlayMode = PlayMode.Unload;
        //清空场景
        ClearTheSceneDatas();
        // Null or empty names pass the duplicate check above and take this branch.
        if (string.IsNullOrEmpty(t_newSceneName))
        {
            // A nameless scene gets a random three-digit suffix.
            GlobalConfig.SceneName.Value = "未命名" + MathUtil.GetRandomCodeOnlyNum(3);
        }
        else
        {
            GlobalConfig.SceneName.Value = t_newSceneName;
        }

        GlobalConfig.GetPlayMode = PlayMode.Editor;
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.CompleteCreateSceneProject);
        GlobalData.isChanged = false;
        return true;
    }

    /// <summary>
    /// 清除场景数据
    /// </summary>
    /// <returns></returns>
    public void ClearTheSceneDatas()
    {
        Singleton<OperationHistoryMgr>.Instance.ClearTheOperationData();
        DeformationSystem t_deformationS = Coordinator.Instance.GetSystem<DeformationSystem>();
        AnimatorSystem t_AnimatorS = Coordinator.Instance.GetSystem<AnimatorSystem>();
        MotionSimulationSystem t_PathS = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        AdsorptionSystem t_AdsorptionSys = Coordinator.Instance.GetSystem<AdsorptionSystem>();
        InteractionsSystem t_transformS = Coordinator.Instance.GetSystem<InteractionsSystem>();
        ECS.AppearanceSystem t_appearanceSys = Coordinator.Instance.GetSystem<ECS.AppearanceSystem>();
        // Entities are copied to a list first, so destroying them does not change the collection
        // being walked.
        List<TransformComponent> t_list = new List<TransformComponent>(t_transformS.Entities.Values);
        for (int i = t_list.Count - 1; i > -1; --i)
        {
            t_deformationS.ResetTheDeformationData(t_list[i]);
            Coordinator.Instance.DestroyEntity(t_list[i].Owner);
        }

        t_deformationS.ClearData();
        t_AnimatorS.ClearData();
        t_PathS.ClearData();
        t_AdsorptionSys.ClearData();
        t_transformS.ClearData();
        t_appearanceSys.ClearData();
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
        GlobalData.isChanged = false;
    }
}
