using ECS;
using SyvoZo;

namespace ComsAPI
{
    /// <summary>
    /// Shows or hides the direction planes of the placed models.
    /// </summary>
    public class SetActiveOfPlaneObjCom : AbstractCommand
    {
        private readonly bool mIsOn;

        public SetActiveOfPlaneObjCom(bool isOn)
        {
            mIsOn = isOn;
        }

        protected override void OnExecute()
        {
            Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>().SetTheActiveOfDirPlaneObj(mIsOn);
        }
    }
}
