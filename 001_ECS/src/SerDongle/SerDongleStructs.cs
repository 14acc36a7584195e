/*
 * Declares managed copies of Windows device-setup and HID structures so they can pass through the
 * interop marshaler to native calls. No struct names a StructLayout, so each gets sequential
 * layout: field order and field types set the native byte layout. Reordering or retyping a field
 * changes what native code reads.
 */
using System;
using System.Runtime.InteropServices;

namespace SerDongle
{
    public struct GUID
    {
        /// <summary>
        /// Sixteen bytes in runs of 4, 2, 2 and 8; Data1 to Data3 hold raw bytes in memory order,
        /// not as numbers.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Data1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Data2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }

    public struct HIDD_ATTRIBUTES
    {
        /// <summary>
        /// Native callers expect Size to be set to this struct's byte size before the call.
        /// </summary>
        public int Size;
        public ushort VendorID;
        public ushort ProductID;
        public ushort VersionNumber;
    }

    public struct HIDP_CAPS
    {
        public short Usage;
        public short UsagePage;
        public short InputReportByteLength;
        public short OutputReportByteLength;
        public short FeatureReportByteLength;
        /// <summary>
        /// A ByValArray field must hold exactly SizeConst elements when marshaled to native memory,
        /// or the marshaler throws an ArgumentException.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public short[] Reserved;
        public short NumberLinkCollectionNodes;
        public short NumberInputButtonCaps;
        public short NumberInputValueCaps;
        public short NumberInputDataIndices;
        public short NumberOutputButtonCaps;
        public short NumberOutputValueCaps;
        public short NumberOutputDataIndices;
        public short NumberFeatureButtonCaps;
        public short NumberFeatureValueCaps;
        public short NumberFeatureDataIndices;
    }

    public struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        public int cbSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        public byte[] DevicePath;
    }

    public struct SP_DEVINFO_DATA
    {
        public int cbSize;
        public GUID ClassGuid;
        public int DevInst;
        /// <summary>
        /// IntPtr is pointer-sized, so this struct is larger in a 64-bit process. Measure its
        /// cbSize in the running process, for example with Marshal.SizeOf.
        /// </summary>
        public IntPtr Reserved;
    }

    public struct SP_INTERFACE_DEVICE_DATA
    {
        public int cbSize;
        public GUID InterfaceClassGuid;
        public int Flags;
        public IntPtr Reserved;
    }
}
