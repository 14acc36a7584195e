namespace SyvoZo
{
    /// <summary>
    /// A view or behaviour that uses the architecture; it names its architecture in GetArchitecture.
    /// </summary>
    public interface IController : ICanGetModel, ICanGetSystem, ICanGetUtility, ICanSendCommand, ICanSendEvent,
        ICanSendQuery, ICanRegisterEvent
    {
    }
}
