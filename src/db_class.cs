/*
 * Runs one SQL command text over the connection shared through SystemTools.conis. The constructor
 * creates that connection on first use, opens it if it is not open, and binds cmd to it. Callers
 * check ok, add parameters, then call one execute method. Each execute method catches its own
 * exceptions and returns a marker value instead (null, the caller's error string, or -2).
 */
using System.Data;
using System.Data.SqlClient;
using System;

namespace 服务器IP更新工具
{
    /// <summary>
    /// 公用类  用于数据库连接；数据获取
    /// </summary>
    class db_class
    {
        public SqlConnection conis;
        public SqlCommand cmd;
        public bool ok = false;
        string cmdtext = "";

        /// <param name="cmdstr">要执行的SQL</param>
        public db_class(string cmdstr)
        {
            // When ok is false, cmd stays null, so adding a parameter throws. GetDataView then
            // returns null.
            cmdtext = cmdstr;
            //初始化连接
            if (SystemTools.conis == null)
            {
                try
                {
                    SystemTools.conis = new SqlConnection(SystemTools.ConnectionString);
                }
                catch
                {
                    ok = false;
                    return;
                }
            }
            //不可用
            if (SystemTools.conis.State != ConnectionState.Open)
            {
                try
                {
                    // Copies in the current SystemTools.ConnectionString before opening, so a
                    // changed setting takes effect on the next reopen.
                    SystemTools.conis.ConnectionString = SystemTools.ConnectionString;
                    SystemTools.conis.Open();
                }
                catch
                {
                    ok = false;
                    return;
                }
            }
            conis = SystemTools.conis;
            cmd = new SqlCommand(cmdtext, conis);
            ok = true;
        }

        /// <summary>
        /// 返回一张表
        /// </summary>
        public DataView GetDataView()
        {
            try
            {
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                // The results always go into a table named "tb". Only the first result set is
                // wrapped.
                da.Fill(ds, "tb");
                return new DataView(ds.Tables["tb"]);
            }
            catch (System.Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// 获取一个值,如果是null或空返回 no,出错返回 null
        /// </summary>
        public string GetOneString(string no)
        {
            try
            {
                object myobj = cmd.ExecuteScalar();
                if (myobj == null)
                {
                    // No rows give null here. A database NULL arrives as DBNull, whose text is "",
                    // so it also returns no, at the check below.
                    return no;
                }
                if (myobj.ToString() == "")
                {
                    return no;
                }
                return myobj.ToString();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取一个值,有错返回 error
        /// </summary>
        public string GetOneString(string no, string error)
        {
            try
            {
                object myobj = cmd.ExecuteScalar();
                // Unlike the one-argument overload, a database NULL is not caught here and returns
                // "" rather than no.
                if (myobj == null) return no;
                return myobj.ToString();
            }
            catch (System.Exception err)
            {
                err.ToString();
                return error;
            }

        }
        /// <summary>
        /// 执行无返回值的
        /// </summary>
        public int GetRunRowNum()
        {
            try
            {
                // Gives the affected row count, or -1 for statements that report no count. -2
                // therefore marks only a failure.
                return cmd.ExecuteNonQuery();
            }
            catch (System.Exception)
            {
                return -2;
            }

        }


        /// <summary>
        /// 加入参数
        /// </summary>
        /// <param name="mc">参数名称</param>
        public void AddIntParameter(String mc, Int32 value)
        {
            // "@" is added to the name, so pass "id" to fill @id in the SQL.
            cmd.Parameters.Add("@" + mc, SqlDbType.Int).Value = value;
        }

        public void AddStringParameter(String mc, String value)
        {
            cmd.Parameters.Add("@" + mc, SqlDbType.VarChar).Value = value;
        }

        public void AddDecimalParameter(String mc, Decimal value)
        {
            cmd.Parameters.Add("@" + mc, SqlDbType.Decimal).Value = value;
        }
    }
}
