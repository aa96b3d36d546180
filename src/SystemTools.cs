/*
 * Static helpers plus the settings and the single SqlConnection that db_class shares. GetIP
 * downloads a page and returns the first dotted-quad address found in it. GetSerialNumber reads a
 * disk serial and passes it to GetReg, which builds a numeric registration code from the tail of
 * its GetMD5Encording hash. The other helpers parse decimals leniently, hash text as MD5 hex, and
 * XOR text with a repeating key.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data;
using System.Net;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;

namespace 服务器IP更新工具
{
    public  class SystemTools
    {
        

        #region 基础变量
        /// <summary>
        /// db_class copies this into the shared connection before every Open, so set it before the
        /// first query.
        /// </summary>
        public static string ConnectionString = "";
        public static string Title = "超管软件";
        /// <summary>
        /// Created by the first db_class and reused by every later one.
        /// </summary>
        public static SqlConnection conis;

       public static string  GetIP(string strUrl)
        {
            try
            {
                Uri uri = new Uri(strUrl);
                WebRequest webreq = WebRequest.Create(uri);
                String all;
                using (WebResponse res = webreq.GetResponse())
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), System.Text.Encoding.Default))
                {
                    all = sr.ReadToEnd(); //读取网站的数据
                }
                string p = @"([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3})";
                return Regex.Match(all, p).Groups[1].Value;
            }
            catch
            {
                // Every failure, from a bad URL to a network error, returns this same text.
                return "错误";
            }
           
        }

        #endregion

       
        #region 系统注册管理


        //根据硬盘序列号获取注册号
        public static string GetSerialNumber()
        {
          // Only the first disk WMI lists is read. If its serial is missing, the exception falls
          // through to the IDE.Read(0) value.
          try
            {
              ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
              string xuliehao = null;
              foreach (ManagementObject wmi_HD in searcher.Get())
              {
                  xuliehao = wmi_HD["SerialNumber"].ToString().Trim();
                  break;
              }

              return GetReg(xuliehao, 10);
            }
          catch (Exception )
          {
              return GetReg(IDE.Read(0),10);
             
          }
           
        }

        //用硬盘序列号得到注册号

        public static string GetReg(string xlh, int nn)
        {
            // The hash is 32 hex characters, so nn can be at most 32. The key bytes must also
            // number at least nn.
            string strx = GetMD5Encording(xlh);
            strx=strx.Substring(strx.Length - nn);
            byte[] c = System.Text.Encoding.Default.GetBytes(strx);
            byte[] mm = System.Text.Encoding.Default.GetBytes("REG_SALT_PLACEHOLDER");
            string result="";
            // Runs from the last index down to 0, so the digit for c[nn-1] comes first. If c[9] is
            // 0x41 (65) after the XOR, the result starts with 5.
            for (int i = nn-1; i >=0 ; i--)
            {
              
                c[i] = (byte)(c[i] ^ mm[i]);
                int a=c[i]%10;
                result += a.ToString();
            }

            return result;
        }




        #endregion





        public static decimal StringToDecimal(string stris)
        {
            // A null argument throws here, because Trim runs outside the try.
            if (stris.Trim() == "") return 0;
            try
            {
                // Parses with the current culture. Text that cannot be parsed, such as "12a",
                // returns 0.
                return decimal.Parse(stris.Trim());
            }
            catch(Exception err)
            {
                err.ToString();
                return 0;
            }
        }

       

       

       

       

     

        #region 加密开始  *****业务系统用密码加密******

        public static string GetMD5Encording(string str)
        {
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // Encoding.Default is the system code page, so non-ASCII input can hash differently on
            // another machine.
            byte[] data = System.Text.Encoding.Default.GetBytes(str);
            byte[] result = md5.ComputeHash(data);
            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                // "x2" turns each of the 16 bytes into two lowercase hex digits.
                sBuilder.Append(result[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        #endregion


        #region 异或
       public  static string XorTransform(string p)
       {
           byte[] c = System.Text.Encoding.Default.GetBytes(p);
           byte[] mm = System.Text.Encoding.Default.GetBytes("XOR_KEY_PLACEHOLDER");
           for (int i = 0; i < c.Length; i++)
           {
               // The key repeats through i % mm.Length, so applying this twice with the same key
               // gives back the original bytes.
               c[i] = (byte)(c[i] ^ mm[i % mm.Length]);
           }
           return System.Text.Encoding.Default.GetString(c);

       }

       #endregion
    }
}
