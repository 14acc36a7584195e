using System.Threading.Tasks;

namespace SyvoZo
{
    public interface IQuery<TResult> : ICanSetArchitecture, ICanGetModel, ICanGetSystem, ICanSendQuery
    {
        Task<TResult> Do();
    }

    /// <summary>
    /// A question sent through the architecture; its answer is awaited or read as Result.
    /// </summary>
    public abstract class AbstractQuery<TResult> : IQuery<TResult>
    {
        private IArchitecture mArchitecture;

        public IArchitecture GetArchitecture() => mArchitecture;

        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;

        public Task<TResult> Do() => OnDo();

        protected abstract Task<TResult> OnDo();
    }
}
