namespace SyvoZo.UI
{
    /// <summary>
    /// Whether a modal window is open; screens ignore their own keys while it is.
    /// </summary>
    public class ModalWindowManager : MonoSingleton<ModalWindowManager>
    {
        public bool isOn;
    }
}
