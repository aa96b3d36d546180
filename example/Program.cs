/*
 * Runs each SystemTools helper and then a short db_class session on the command-line arguments,
 * printing every result. args[0] is a URL, args[1] text, args[2] a number and args[3] a connection
 * string. The database part creates a goods table, inserts two rows, lists them and prints their
 * price total.
 */
using System;
using System.Data;

namespace 服务器IP更新工具
{
    /// <summary>
    /// 示例：逐个调用 SystemTools 和 db_class 的功能，打印结果
    /// 用法: example.exe 网址 文本 数字 连接字符串
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("GetIP: " + SystemTools.GetIP(args[0]));
            Console.WriteLine("注册号: " + SystemTools.GetSerialNumber());
            Console.WriteLine("MD5: " + SystemTools.GetMD5Encording(args[1]));
            // Applying XorTransform a second time to its own output gives back the original text,
            // so the line prints both forms.
            string xor = SystemTools.XorTransform(args[1]);
            Console.WriteLine("异或: " + xor + "  还原: " + SystemTools.XorTransform(xor));
            decimal price = SystemTools.StringToDecimal(args[2]);
            Console.WriteLine("StringToDecimal: " + price);

            #region 数据库
            // The connection string is set before any db_class is built, as the tests also do.
            SystemTools.ConnectionString = args[3];
            Console.WriteLine("建表: " + new db_class("create table goods(id int, name varchar(20), price decimal(10,2))").GetRunRowNum());
            for (int i = 1; i <= 2; i++)
            {
                // Each insert gets a fresh db_class; parameters are added without the @ prefix and
                // match @id, @name and @price in the SQL.
                db_class db = new db_class("insert into goods values(@id, @name, @price)");
                db.AddIntParameter("id", i);
                db.AddStringParameter("name", args[1] + i);
                // Row i costs price times i, e.g. 12.5 gives 12.5 and 25.
                db.AddDecimalParameter("price", price * i);
                Console.WriteLine("插入: " + db.GetRunRowNum());
            }
            foreach (DataRowView row in new db_class("select * from goods").GetDataView())
            {
                Console.WriteLine(row["id"] + "  " + row["name"] + "  " + row["price"]);
            }
            // A NULL sum, as from an empty table, prints the fallback 无.
            Console.WriteLine("总价: " + new db_class("select sum(price) from goods").GetOneString("无"));
            #endregion
        }
    }
}
