/*
 * Reads a physical disk's serial number by opening \\.\PhysicalDriveN through kernel32 and sending
 * one storage property query with DeviceIoControl. The serial is a zero-terminated ASCII string
 * found at an offset given inside the returned descriptor. The handle is closed in finally, on
 * success and on every throw after the open.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace 服务器IP更新工具
{
    /// <summary>
    /// 不经WMI读取物理硬盘序列号
    /// </summary>
    class IDE
    {
        #region kernel32
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern IntPtr CreateFile(string name, uint access, uint share, IntPtr security, uint mode, uint flags, IntPtr template);

        [DllImport("kernel32")]
        static extern bool DeviceIoControl(IntPtr handle, uint code, byte[] inBuffer, int inSize, byte[] outBuffer, int outSize, out int returned, IntPtr overlapped);

        [DllImport("kernel32")]
        static extern bool CloseHandle(IntPtr handle);
        #endregion

        //读取第 drive 块物理硬盘的序列号，打不开或读不出时抛出异常
        public static string Read(int drive)
        {
            //共享读写(3)，打开已有(3)
            IntPtr h = CreateFile(@"\\.\PhysicalDrive" + drive, 0, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
            // CreateFile signals failure with INVALID_HANDLE_VALUE (-1), not zero.
            if (h == new IntPtr(-1))
            {
                throw new IOException("无法打开硬盘 " + drive);
            }
            try
            {
                //STORAGE_PROPERTY_QUERY：StorageDeviceProperty, PropertyStandardQuery
                byte[] query = new byte[12];
                // The descriptor and its strings go into this 1024-byte buffer; n receives how
                // many bytes were actually written.
                byte[] buffer = new byte[1024];
                int n;
                //IOCTL_STORAGE_QUERY_PROPERTY
                if (!DeviceIoControl(h, 0x2D1400, query, query.Length, buffer, buffer.Length, out n, IntPtr.Zero))
                {
                    throw new IOException("无法读取硬盘 " + drive);
                }
                //STORAGE_DEVICE_DESCRIPTOR 第24字节是 SerialNumberOffset，序列号以0结尾
                int start = BitConverter.ToInt32(buffer, 24);
                // The scan stops at the first zero byte or at the end of the returned data, e.g.
                // start 100 with a zero at 112 yields 12 characters.
                int end = start;
                while (end < n && buffer[end] != 0) end++;
                // Trim removes the spaces that may pad the serial.
                return System.Text.Encoding.ASCII.GetString(buffer, start, end - start).Trim();
            }
            finally
            {
                CloseHandle(h);
            }
        }
    }
}
