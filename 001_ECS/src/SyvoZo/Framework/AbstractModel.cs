namespace SyvoZo
{
    public interface IModel : ICanSetArchitecture, ICanGetUtility, ICanSendEvent
    {
        void Init();
    }

    /// <summary>
    /// Holds application data; OnInit runs once its architecture initialises it.
    /// </summary>
    public abstract class AbstractModel : IModel
    {
        private IArchitecture mArchitecture;

        public IArchitecture GetArchitecture() => mArchitecture;

        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;

        void IModel.Init() => OnInit();

        protected abstract void OnInit();
    }
}
