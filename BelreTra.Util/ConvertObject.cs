/*
 * Copies values between marshalled structures and byte arrays through a temporary unmanaged buffer
 * sized by Marshal.SizeOf. Each method frees that buffer in a finally block, even when copying
 * throws. The byte layout follows the type's marshalling rules, so StructToBytes output read back
 * by BytesToStruct with the same type gives an equal value.
 */
using System;
using System.Runtime.InteropServices;

namespace BelreTra.Util
{//公共方法
    public static class ConvertObject
    {
        /// <summary>
        /// 结构体转数组
        /// </summary>
        /// <param name="structure"></param>
        /// <returns></returns>
        public static byte[] StructToBytes(object structure)
        {
            int size = Marshal.SizeOf(structure);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // fDeleteOld is false because the buffer was just allocated and holds no earlier
                // structure to release.
                Marshal.StructureToPtr(structure, buffer, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
        /// <summary>
        /// 数组转结构体
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="strcutType"></param>
        /// <returns></returns>
        public static object BytesToStruct(byte[] bytes, Type strcutType)
        {
            int size = Marshal.SizeOf(strcutType);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // bytes must hold at least SizeOf(strcutType) bytes, or Marshal.Copy throws; any
                // extra bytes are ignored. The result is boxed and must be cast.
                Marshal.Copy(bytes, 0, buffer, size);
                return Marshal.PtrToStructure(buffer, strcutType);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
        /// <summary>
        /// 数组转结构体
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="startindex"></param>
        /// <param name="strcutType"></param>
        /// <returns></returns>
        public static object BytesToStruct(byte[] bytes, int startindex, Type strcutType)
        {
            int size = Marshal.SizeOf(strcutType);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Reads SizeOf(strcutType) bytes starting at startindex, so the array must extend
                // that far past it.
                Marshal.Copy(bytes, startindex, buffer, size);
                return Marshal.PtrToStructure(buffer, strcutType);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
