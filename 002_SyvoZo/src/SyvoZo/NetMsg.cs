/*
 * A plain reply envelope deserialized from server JSON. Reset blanks the status and text fields
 * but keeps both paging counts.
 */
namespace SyvoZo
{
    public class NetMsg
    {
        public string EventName;
        public int result;
        public string Msg;
        public string Data;
        public int ToTalCount;
        public int ToTalPages;
        public void Reset()
        {
            result = 0;
            Msg = string.Empty;
            Data = string.Empty;
            EventName = string.Empty;
        }

    }
}
