/*
 * Commands that save or delete a specification in GoodSpeciModelMgr, which then rewrites its file,
 * and afterwards send GoodSpecModelCntChangeEvent so the selection list reloads and drops its
 * current selection.
 */
using SyvoZo;
using UnityEngine;

public class GoodSpecSaveCom : AbstractCommand
{
    public GoodSpecificationModel CurModel;

    protected override void OnExecute()
    {
        base.OnExecute();
        this.GetModel<GoodSpeciModelMgr>().UpdateOrAddModel(CurModel);

        this.SendEvent<GoodSpecModelCntChangeEvent>();
    }
}

public class GoodSpecDeleteCom : AbstractCommand
{
    public GoodSpecificationModel CurModel;

    protected override void OnExecute()
    {
        base.OnExecute();
        this.GetModel<GoodSpeciModelMgr>().DeleteModel(CurModel);

        this.SendEvent<GoodSpecModelCntChangeEvent>();
    }
}
