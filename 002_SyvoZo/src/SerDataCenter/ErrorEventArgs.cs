namespace SerDataCenter.ClientEngine
{
    /// <summary>The connection could not be made.</summary>
    public class ErrorEventArgs : System.EventArgs
    {
    }
}
