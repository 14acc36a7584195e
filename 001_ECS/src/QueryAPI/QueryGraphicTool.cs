using System.Threading.Tasks;
using EditorMode.Model.Environment;
using SyvoZo;

namespace QueryAPI
{
    /// <summary>
    /// The drawing tool of the UI root.
    /// </summary>
    public class QueryGraphicTool : AbstractQuery<GraphicTool>
    {
        protected override Task<GraphicTool> OnDo()
        {
            return Task.FromResult(this.GetSystem<UISystem>().UiRoot.GetComponentInChildren<GraphicTool>(true));
        }
    }
}
