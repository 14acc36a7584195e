using System.Threading.Tasks;
using SyvoZo;
using UnityEngine;

namespace QueryAPI
{
    /// <summary>
    /// The scale the canvas gives the UI root.
    /// </summary>
    public class QueryUIRootScale : AbstractQuery<Vector3>
    {
        protected override Task<Vector3> OnDo()
        {
            return Task.FromResult(this.GetSystem<UISystem>().UiRoot.transform.localScale);
        }
    }
}
