using SyvoZo;

namespace ComsAPI
{
    /// <summary>
    /// Sent when the custom models change, so the model library shows them.
    /// </summary>
    public class ReloadModelSelectScrollViewCom : AbstractCommand
    {
        protected override void OnExecute()
        {
            this.SendEvent<OnReloadModelSelectScrollViewEvent>();
        }
    }
}
