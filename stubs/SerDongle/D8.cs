// Stand-in for the USB dongle SDK (a device): no dongle is ever present, so every call fails with DeviceNotFound.
namespace SerDongle
{
    public class D8
    {
        /// <summary>The code every call returns: no dongle found. 0 would mean success.</summary>
        public const int DeviceNotFound = -1;

        /// <summary>Looks for the index-th dongle; never finds one, and leaves keyPath as it is.</summary>
        public int FindPort(int index, ref string keyPath) => DeviceNotFound;

        public int FindD8(int index, string password, ref string keyPath) => DeviceNotFound;

        public int CheckDate(string now, string keyPath) => DeviceNotFound;

        public int ReadEprom(byte[] outData, int address, uint length, string hKey, string lKey, string keyPath) => DeviceNotFound;
    }
}
