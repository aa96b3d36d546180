using System;
using System.Data;
using Xunit;

namespace 服务器IP更新工具
{
    /// <summary>
    /// 需要 stubs/sqlserver.py 在 14330 端口运行
    /// </summary>
    public class DbClassTests
    {
        static db_class Db(string sql)
        {
            SystemTools.ConnectionString = "Data Source=127.0.0.1,14330;User ID=sa;Password=x;Connect Timeout=3";
            return new db_class(sql);
        }

        [Fact]
        public void 带参数插入后读回()
        {
            Assert.Equal(-1, Db("create table goods(id int, name varchar(20), price decimal(10,2))").GetRunRowNum());
            string[] names = { "服务器", "pc" };
            for (int i = 0; i < 2; i++)
            {
                db_class db = Db("insert into goods values(@id, @name, @price)");
                db.AddIntParameter("id", i + 1);
                db.AddStringParameter("name", names[i]);
                db.AddDecimalParameter("price", 12.5m * (i + 1));
                Assert.Equal(1, db.GetRunRowNum());
            }
            // The order by id makes dv[0] the row with id 1 and dv[1] the row with id 2.
            DataView dv = Db("select * from goods order by id").GetDataView();
            Assert.Equal(2, dv.Count);
            Assert.Equal(2, Convert.ToInt32(dv[1]["id"]));
            Assert.Equal("服务器", dv[0]["name"]);
            // The second row's price is 12.5 × 2 = 25.
            Assert.Equal(25m, Convert.ToDecimal(dv[1]["price"]));
        }

        [Fact]
        public void 取一个值()
        {
            Assert.Equal("3", Db("select 1 + 2").GetOneString("无"));
            // With one argument, a NULL value returns that argument and a failing query returns
            // null.
            Assert.Equal("无", Db("select null").GetOneString("无"));
            Assert.Null(Db("select * from nowhere").GetOneString("无"));
            // With two arguments, NULL becomes an empty string and a failing query returns the
            // second argument.
            Assert.Equal("", Db("select null").GetOneString("无", "错"));
            Assert.Equal("错", Db("select * from nowhere").GetOneString("无", "错"));
            // A statement that fails returns -2 instead of a row count.
            Assert.Equal(-2, Db("delete from nowhere").GetRunRowNum());
        }

        [Fact]
        public void 连不上时ok为false()
        {
            // SystemTools.conis is cleared before switching to port 1, where nothing listens;
            // construction is then expected to leave ok false.
            SystemTools.conis = null;
            SystemTools.ConnectionString = "Data Source=127.0.0.1,1;User ID=sa;Password=x;Connect Timeout=3";
            Assert.False(new db_class("select 1").ok);
        }
    }
}
