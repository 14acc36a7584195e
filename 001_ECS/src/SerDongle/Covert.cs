/*
 * Packs typed values into a byte buffer at caller-chosen offsets and reads them back. It handles
 * scalars, fixed-stride arrays, whole arrays and marshaled structs. Writers take a slot width
 * typeSize and copy that many bytes of BitConverter output, so multi-byte values use the machine's
 * byte order. Array forms call the scalar forms and step pos by the stride, while scalar readers
 * read each type's natural width at pos. Errors go through the static LastErr, which scalar
 * writers clear on entry and only the string writer sets, so it must be read right after the call
 * and is shared by every caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace SerDongle
{ 
    internal class Covert
    { 
        // 上次转换错误代码
        public  static int LastErr = 0;

        // 2进制数据类型转换
        /////////////////////// 单一数据转换为字节数组

        public static void var2Buf(byte[] Buf, int pos, bool InData, int typeSize)
        {
            // Clearing LastErr first means a later check of it reflects only this call.
            LastErr = 0;
            // Ignores typeSize and writes exactly one byte, 1 for true and 0 for false; the array
            // form still advances by typeSize, so any wider slot keeps its other bytes.
            Buf[pos] = (byte)(InData == true ? 1 : 0);
        }

        public static void var2Buf(byte[] Buf, int pos, char InData, int typeSize)
        {
            LastErr = 0;
            // GetBytes for a char yields 2 bytes, so typeSize must be 1 or 2 or Array.Copy throws;
            // a width of 1 keeps only the first byte, which is the low byte on little-endian
            // machines.
            Array.Copy(BitConverter.GetBytes(InData), 0, Buf, pos, typeSize);
        }

        public static void var2Buf(byte[] Buf, int pos, byte InData, int typeSize)
        {
            LastErr = 0;
            // The byte is widened to Int16, giving 2 bytes, so typeSize 1 stores the byte itself
            // on little-endian machines and typeSize 2 adds a zero high byte; for example, 0x7F
            // with typeSize 2 becomes 7F 00 there.
            Array.Copy(BitConverter.GetBytes((Int16)InData), 0, Buf, pos, typeSize);
        }

        public static void var2Buf(byte[] Buf, int pos, Int16 InData, int typeSize)
        {
            LastErr = 0;
            // typeSize may be at most 2; a smaller width keeps only the leading bytes of the
            // machine-order encoding.
            Array.Copy(BitConverter.GetBytes(InData), 0, Buf, pos, typeSize);
        }

        public static void var2Buf(byte[] Buf, int pos, UInt16 InData, int typeSize)
        {
            LastErr = 0;
            Array.Copy(BitConverter.GetBytes(InData), 0, Buf, pos, typeSize);
        }

        public static void var2Buf(byte[] Buf, int pos, Int32 InData, int typeSize)
        {
            LastErr = 0;
            // With typeSize 4 the value 258 is written as 02 01 00 00 on a little-endian machine;
            // a typeSize above 4 makes Array.Copy throw because the source has only 4 bytes.
            Array.Copy(BitConverter.GetBytes(InData), 0, Buf, pos, typeSize);
        }

        public static void var2Buf(byte[] Buf, int pos, UInt32 InData, int typeSize)
        {
            LastErr = 0;
            Array.Copy(BitConverter.GetBytes(InData), 0, Buf, pos, typeSize);
        }

        public static void var2Buf(byte[] Buf, int pos, float InData, int typeSize)
        {
            LastErr = 0;
            // Writes the single-precision bit pattern; with a typeSize under 4 only part of it is
            // stored, and buf2Var cannot rebuild the same value from that.
            Array.Copy(BitConverter.GetBytes(InData), 0, Buf, pos, typeSize);
        }

        public static void var2Buf(byte[] Buf, int pos, double InData, int typeSize)
        {
            LastErr = 0;
            // Doubles need typeSize 8 to store the full bit pattern that buf2Var reads back.
            Array.Copy(BitConverter.GetBytes(InData), 0, Buf, pos, typeSize);
        }
        /// <summary>
        /// Error code stored in LastErr when a string's encoded bytes do not fit its slot.
        /// </summary>
        private static int OVER_STRING_LEN = -8009;
        /// <summary>
        /// Passing this as typeSize to the string writer turns off the length check.
        /// </summary>
        public static int INFINITE = -1;
        public static void var2Buf(byte[] Buf, int pos, string InData, int typeSize)
        {
            LastErr = 0;
            // Encoding.Default decides both the byte count and the bytes themselves, and its code
            // page depends on the runtime, so the reader must decode with the same encoding.
            byte[] tmpBuf = Encoding.Default.GetBytes(InData);
            // The encoded length must be strictly below typeSize, which leaves at least one byte
            // of the slot after the text; for example, typeSize 8 accepts a 7-byte string and
            // rejects an 8-byte one.
            if ((tmpBuf.Length >= typeSize) && (typeSize != INFINITE))
            {
                LastErr = OVER_STRING_LEN;
                // Nothing is written on failure, so the slot keeps its earlier contents.
                return;
            }

            // Only the text bytes are copied, and the bytes after them in the slot are left as
            // they were, so any zero that ends the text comes from the buffer's prior contents.
            Array.Copy(tmpBuf, 0, Buf, pos, tmpBuf.Length);
        }

        ///////////////////////  数组转换为字节数组

        public static void varArray2Buf(byte[] Buf, int pos, string[] InData, int arrSize, int typeSize)
        {
            // Strings are placed typeSize bytes apart, one per slot, starting at pos.
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                if (LastErr != 0)
                {
                    // Stops at the first string that does not fit; earlier strings stay written
                    // and LastErr keeps OVER_STRING_LEN for the caller.
                    return;
                }
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, bool[] InData, int arrSize, int typeSize)
        {
            // arrSize may be smaller than InData.Length to write only a prefix, and a larger value
            // throws IndexOutOfRangeException; no LastErr check is needed because non-string
            // writers only clear it.
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                // Each bool fills one byte, but the cursor still moves by the full typeSize.
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, char[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, byte[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, Int16[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, UInt16[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, Int32[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, UInt32[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, float[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        public static void varArray2Buf(byte[] Buf, int pos, double[] InData, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], typeSize);
                pos += typeSize;
            }
        }

        /////////////////////// 字节数组转换为单一数据

        public static void buf2Var(ref bool OutData, byte[] Buf, int pos)
        {
            // Any nonzero byte reads as true, which matches the 1 or 0 written by var2Buf.
            OutData = (Buf[pos] > 0 ? true : false);
        }

        public static void buf2Var(ref char OutData, byte[] Buf, int pos)
        {
            // Reads 2 bytes at pos no matter what slot width was used when writing.
            OutData = BitConverter.ToChar(Buf, pos);
        }

        public static void buf2Var(ref byte OutData, byte[] Buf, int pos)
        {
            OutData = Buf[pos];
        }

        public static void buf2Var(ref Int16 OutData, byte[] Buf, int pos)
        {
            OutData = BitConverter.ToInt16(Buf, pos);
        }

        public static void buf2Var(ref UInt16 OutData, byte[] Buf, int pos)
        {
            OutData = BitConverter.ToUInt16(Buf, pos);
        }

        public static void buf2Var(ref Int32 OutData, byte[] Buf, int pos)
        {
            // Reads the type's full 4 bytes at pos in machine byte order; if the value was written
            // with a narrower typeSize, the bytes that follow it are read too.
            OutData = BitConverter.ToInt32(Buf, pos);
        }

        public static void buf2Var(ref UInt32 OutData, byte[] Buf, int pos)
        {
            OutData = BitConverter.ToUInt32(Buf, pos);
        }

        public static void buf2Var(ref float OutData, byte[] Buf, int pos)
        {
            OutData = BitConverter.ToSingle(Buf, pos);
        }

        public static void buf2Var(ref double OutData, byte[] Buf, int pos)
        {
            OutData = BitConverter.ToDouble(Buf, pos);
        }

        public static void buf2Var(ref string OutData, byte[] Buf, int pos)
        {
            Encoding utf8 = Encoding.Default;
            // Decodes from pos all the way to the end of the buffer, not just one slot, and then
            // keeps only the text before the first NUL; for example, bytes 61 62 00 63 give "ab".
            OutData = utf8.GetString(Buf, pos, Buf.Length - pos);

            char[] splitChar = { '\0' };
            string[] strSplit = OutData.Split(splitChar);
            // When the bytes hold no NUL, the whole remainder of the buffer becomes the string.
            if (strSplit.Length != 0)
                OutData = strSplit[0];
        }

        ///////////////////////  字节数组转回数组

        public static void buf2VarArray(ref bool[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            // OutDataArray must already hold at least arrSize elements; each element is filled in
            // place through a ref, from one slot every typeSize bytes.
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref char[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref byte[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref Int16[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref UInt16[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref Int32[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref UInt32[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref float[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref double[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        public static void buf2VarArray(ref string[] OutDataArray, byte[] Buf, int pos, int arrSize, int typeSize)
        {
            for (int i = 0; i < arrSize; i++)
            {
                // Each string reads from its slot start up to the first NUL, so a string that
                // fills its whole slot runs on into the next one.
                buf2Var(ref OutDataArray[i], Buf, pos);
                pos += typeSize;
            }
        }

        //将定义好的数组类型的打包数据转化成字节数组

        public static byte[] varArray2Buf(bool[] InData)
        {
            // Unlike the stride writers, each bool becomes exactly one byte with no padding, so
            // the result is InData.Length bytes long.
            byte[] tmpBuf = new byte[InData.Length];
            for (int i = 0; i < InData.Length; i++)
                tmpBuf[i] = (byte)(InData[i] == true ? 1 : 0);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(char[] InData)
        {
            byte[] tmpBuf = new byte[InData.Length * 2];
            // BlockCopy copies the array's raw memory at 2 bytes per char in machine byte order;
            // an empty array gives an empty buffer.
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(byte[] InData)
        {
            byte[] tmpBuf = new byte[InData.Length];
            // Returns a separate copy of the input bytes rather than the same array.
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(Int16[] InData)
        {
            byte[] tmpBuf = new byte[InData.Length * 2];
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(UInt16[] InData)
        {
            byte[] tmpBuf = new byte[InData.Length * 2];
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(Int32[] InData)
        {
            // The byte count is element size times length; for example, 3 Int32 values give 12
            // bytes.
            byte[] tmpBuf = new byte[InData.Length * 4];
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(UInt32[] InData)
        {
            byte[] tmpBuf = new byte[InData.Length * 4];
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(float[] InData)
        {
            byte[] tmpBuf = new byte[InData.Length * 4];
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static byte[] varArray2Buf(double[] InData)
        {
            byte[] tmpBuf = new byte[InData.Length * 8];
            Buffer.BlockCopy(InData, 0, tmpBuf, 0, tmpBuf.Length);
            return tmpBuf;
        }

        public static void var2Buf(byte[] Buf, int pos, object InData, System.Type type)
        {
            // The size comes from the boxed instance, and Marshal.SizeOf throws for a type it
            // cannot marshal.
            int size = Marshal.SizeOf(InData);
            // The struct is marshaled into temporary unmanaged memory, copied into Buf at pos, and
            // the memory is then released; Buf needs size bytes free from pos.
            IntPtr intBuf = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(InData, intBuf, false);
            Marshal.Copy(intBuf, Buf, pos, size);
            Marshal.FreeHGlobal(intBuf);
        }

        public static object buf2Var(byte[] Buf, int pos, System.Type type)
        {
            // The size is taken from type, so exactly Marshal.SizeOf(type) bytes starting at pos
            // are read.
            int size = Marshal.SizeOf(type);
            IntPtr intBuf = Marshal.AllocHGlobal(size);
            Marshal.Copy(Buf, pos, intBuf, size);
            // The result comes back boxed, and callers cast it to the struct type.
            var obj = Marshal.PtrToStructure(intBuf, type);
            Marshal.FreeHGlobal(intBuf);
            return obj;
        }

        public static void varArray2Buf(byte[] Buf, int pos, Object[] InData, int arrSize, System.Type type)
        {
            for (int i = 0; i < arrSize; i++)
            {
                var2Buf(Buf, pos, InData[i], type);
                // Elements are spaced by the size of type, so every element must marshal to that
                // same size; otherwise slots overlap or leave gaps.
                pos += Marshal.SizeOf(type);
            }
        }

        public static Object[] buf2VarArray(byte[] Buf, int pos, int arrSize, System.Type type)
        {
            // Creates a fresh array of boxed structs, one per consecutive slot.
            Object[] OutDataArray = new Object[arrSize];
            for (int i = 0; i < arrSize; i++)
            {
                OutDataArray[i] = buf2Var(Buf, pos, type);
                pos += Marshal.SizeOf(type);
            }

            return OutDataArray;
        }
    }
}
