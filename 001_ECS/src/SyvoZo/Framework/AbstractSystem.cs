using System.Threading.Tasks;

namespace SyvoZo
{
    public interface ISystem : ICanSetArchitecture, ICanGetModel, ICanGetSystem, ICanGetUtility, ICanSendEvent,
        ICanRegisterEvent
    {
        void Init();
    }

    /// <summary>
    /// Application logic shared by views. OnInit runs when the architecture initialises it;
    /// OpenSystem and CloseSystem start and stop what it runs.
    /// </summary>
    public abstract class AbstractSystem : ISystem
    {
        private IArchitecture mArchitecture;

        public IArchitecture GetArchitecture() => mArchitecture;

        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;

        void ISystem.Init() => OnInit();

        protected abstract void OnInit();

        public abstract Task OpenSystem(object parma = null);

        public abstract void CloseSystem();
    }
}
