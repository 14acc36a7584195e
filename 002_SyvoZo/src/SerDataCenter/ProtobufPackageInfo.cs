namespace SerDataCenter.Client.Protocol
{
    /// <summary>
    /// One package of the data centre, both ways: who sends it (session, project), the command, the
    /// tag the answer carries back (EventArgs) and the data.
    /// </summary>
    public class ProtobufPackageInfo
    {
        public string SessionId;
        public string Project;
        public string Command;
        public string EventArgs;
        public string Data;
    }
}
