/*
 * A command's work is called through ICommand only. The architecture's SendCommand first gives the
 * command the architecture and then calls Execute on it.
 */
namespace SyvoZo
{
    public interface ICommand : ICanSetArchitecture, ICanGetModel, ICanGetSystem, ICanGetUtility, ICanSendCommand,
        ICanSendEvent, ICanSendQuery
    {
        void Execute();
    }

    /// <summary>
    /// A change sent through the architecture; OnExecute does the work.
    /// </summary>
    public abstract class AbstractCommand : ICommand
    {
        private IArchitecture mArchitecture;

        public IArchitecture GetArchitecture() => mArchitecture;

        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;

        /// <summary>
        /// The explicit implementation keeps Execute off the class's public surface, and OnExecute
        /// does nothing unless a subclass overrides it.
        /// </summary>
        void ICommand.Execute() => OnExecute();

        protected virtual void OnExecute()
        {
        }
    }
}
