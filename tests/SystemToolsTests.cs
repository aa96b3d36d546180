/*
 * Checks SystemTools helpers against fixed expected values. GetIP is served by a local
 * HttpListener. The disk serial for GetSerialNumber comes from the DISK_SERIAL environment
 * variable. MD5, XOR and decimal parsing are checked directly.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace 服务器IP更新工具
{
    public class SystemToolsTests
    {
        [Fact]
        public void GetIP读出网页里的第一个地址()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18080/");
            listener.Start();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // The listener answers exactly three requests and then closes. The three GetIP
                // calls to port 18080 use all of them, and the fourth call targets port 1.
                for (int i = 0; i < 3; i++)
                {
                    HttpListenerContext c = listener.GetContext();
                    // The /ip page holds two addresses; GetIP is expected to return only the
                    // first.
                    byte[] body = Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath == "/ip" ? "<p>本机IP：203.0.113.7 , 198.51.100.1</p>" : "<p>没有地址</p>");
                    c.Response.ContentLength64 = body.Length;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
                listener.Close();
            });
            Assert.Equal("203.0.113.7", SystemTools.GetIP("http://127.0.0.1:18080/ip"));
            Assert.Equal("203.0.113.7", SystemTools.GetIP("http://127.0.0.1:18080/ip"));
            // A page with no address gives an empty string.
            Assert.Equal("", SystemTools.GetIP("http://127.0.0.1:18080/none"));
            // When the connection fails, GetIP returns 错误 rather than throwing.
            Assert.Equal("错误", SystemTools.GetIP("http://127.0.0.1:1/"));
        }

        [Fact]
        public void 注册号来自硬盘序列号()
        {
            //md5("WD-SN12345") 末10位 f99d0737bd，逐位异或 "REG_SALT_P" 取个位，倒序
            Environment.SetEnvironmentVariable("DISK_SERIAL", "WD-SN12345");
            Assert.Equal("2197899642", SystemTools.GetSerialNumber());
            Environment.SetEnvironmentVariable("DISK_SERIAL", null);
            // Once DISK_SERIAL is removed, GetSerialNumber is expected to throw.
            Assert.ThrowsAny<Exception>(() => SystemTools.GetSerialNumber());
        }

        [Fact]
        public void MD5为32位小写十六进制()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SystemTools.GetMD5Encording("abc"));
        }

        [Fact]
        public void 异或两次还原()
        {
            //h^X e^O l^R l^_ o^K
            Assert.Equal("0*>3$", SystemTools.XorTransform("hello"));
            // Feeding the output back through XorTransform restores the original text.
            Assert.Equal("hello", SystemTools.XorTransform("0*>3$"));
        }

        [Fact]
        public void 字符串转数字()
        {
            Assert.Equal(12.5m, SystemTools.StringToDecimal("12.5"));
            // Blank and non-numeric input both map to 0.
            Assert.Equal(0m, SystemTools.StringToDecimal(" "));
            Assert.Equal(0m, SystemTools.StringToDecimal("abc"));
        }
    }
}
