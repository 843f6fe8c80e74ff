/*
 * A static data layer over a MySQL server for inverter monitoring data. It inserts and updates
 * rows, reads whole tables, single values and date ranges, prunes old rows, and creates, copies
 * and drops tables named with a month suffix. It also sets up the database password on first run,
 * either over a connection or through docker commands. Every method builds its own connection
 * string from the static host, user and password fields and opens a fresh connection, so those
 * fields must be assigned before the first call. Most methods catch errors, write them to
 * Program.logger and return an empty list, empty table, 0, false or "". Table names are spliced
 * into the SQL text, while row values are passed as parameters.
 */
using static InverterEdgeV32netcore.InverterEdgeV32;
using MySqlConnector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace InverterEdgeV32netcore
{
    public class MySQL
    {

        #region MySqlconfig

        public static string Logpath;
        /// <summary>
        /// SQLhost, user and SQLpassword are read each time a method builds a connection string. A
        /// new value therefore takes effect on the next call. Port 3306 is written into every
        /// connection string in this class.
        /// </summary>
        public static string SQLpassword;
        public static string SQLhost;
        public static string user;
        /// <summary>
        /// Only CreatNewTable, GetAllTableName, DropTable, GetInverterConfigs, GetAssetRecords and
        /// DeleteAssetRecords use this field. They log in as root with it instead of using user and
        /// SQLpassword.
        /// </summary>
        public static string SQLrootPassword;
        public static string SQLinfo = string.Empty;

        #region 方法




        /// <summary>
        /// Inserts one row into sheetName, taking the values from insertList in column order. The
        /// column list comes from a fixed list when the table name contains "realdata". For any
        /// other table it is read from information_schema without primary-key columns. Only
        /// MySqlException is caught and logged; other exceptions reach the caller after the finally
        /// block closes the connection.
        /// </summary>
        public static void WriteInverterDataToMysql(string SQLname, string sheetName, ArrayList insertList)
        {
            // The pool settings belong to this exact connection string. MySqlConnector keys its
            // pools by connection string, so this method and ReadDataFromSQL share one pool, and
            // the shorter strings elsewhere use another.
            string SQLconnection = $"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};" +
                 $"Connect Timeout=30;ConnectionLifeTime=3600;Max Pool Size=100;Min Pool Size=5;ConnectionIdleTimeout=300;";
            MySqlConnection mySqlConnection = new MySqlConnection(SQLconnection);
            try
            {
                // Flattens the values into one comma-joined string and writes an empty value as
                // the word null. For example, {"A", "", "3"} becomes "A,null,3" after the trailing
                // comma is trimmed.
                int myCount = insertList.Count;
                string insertValue = "";
                for (int i = 0; i < myCount; i++)
                {
                    string temp = insertList[i].ToString();
                    if (temp == "")
                        insertValue += "null,";
                    else
                        insertValue = insertValue + temp + ",";
                }
                insertValue = insertValue.TrimEnd(',');

                // Primary-key columns are excluded, so the server fills the key itself. Ordering
                // by ordinal_position makes the names line up with the value order in insertList.
                string sql = "select COLUMN_NAME from information_schema.columns where table_name=@sheetName and table_schema=@SQLname " +
                  "and COLUMN_KEY!='PRI'" +
                 "order by ordinal_position";
                mySqlConnection.Open();
                var TableFieldNameList = new List<string>();
                // Tables whose name contains "realdata" skip the schema query and use one of the
                // fixed column lists below.
                if (sheetName.Contains("realdata"))
                {
                    // Cuts off the last seven characters, the length of a "yyyy_MM" month suffix
                    // or of "temp111". For example, "realdata_cu" followed by a month suffix
                    // becomes "realdata_cu", and "realdatatemp111" becomes "realdata". If no case
                    // matches, the list stays empty.
                    switch (sheetName.Substring(0, sheetName.Length - 7))
                    {
                        case "realdata":
                            TableFieldNameList = new List<string>() { "设备名称","变频器名称", "日期", "时间", "状态", "故障代码", "报警代码", "控制字", "状态字", "直流母线电压" ,
                                "速度给定值", "速度实际值", "实际电流","转矩给定","转矩实际值",  "变频器进风口温度", "电机温度","变频器温度","实际功率","实际励磁电流","实际转矩电流","实际运行时间" ,"变频器散热器温度","变频器负荷率","电机负荷率","脉冲频率","电动能量消耗","回馈能量消耗"};
                            break;
                        case "realdata_cu": TableFieldNameList = new List<string>() { "设备名称", "变频器名称", "日期", "时间", "状态", "故障代码", "报警代码", "控制单元负荷率" }; break;
                        case "realdata_alm": TableFieldNameList = new List<string>() { "设备名称", "变频器名称", "日期", "时间", "状态", "故障代码", "报警代码", "控制字", "状态字", "直流母线电压", "网侧频率", "实际电流", "实际功率", "整流状态字", "线电压UV", "线电压VW", "调制深度", "电压给定" }; break;
                        case "realdata_slm": TableFieldNameList = new List<string>() { "设备名称", "变频器名称", "日期", "时间", "状态", "故障代码", "报警代码", "控制字", "状态字", "直流母线电压", "网侧频率", "实际电流", "实际功率", "整流状态字", "线电压UV", "线电压VW" }; break;
                        case "realdata_blm": TableFieldNameList = new List<string>() { "设备名称", "变频器名称", "日期", "时间", "状态", "故障代码", "报警代码", "控制字", "状态字", "直流母线电压" }; break;
                        // lowrealdata and hightrealdata share one list of ten generic data
                        // columns.
                        case "lowrealdata":
                        case "hightrealdata": TableFieldNameList = new List<string>() { "设备名称", "日期", "时间", "data1", "data2", "data3", "data4", "data5", "data6", "data7", "data8", "data9", "data10" }; break;
                        case "test": TableFieldNameList = new List<string>() { "设备名称", "日期", "时间", "data1", "data2", "data3", "data4", "data5", "data6", "data7", "data8", "data9", "data10" }; break;
                    }
                }
                else
                {
                    // This path handles every other table. It reads the non-key column names for
                    // this schema and table, in order.
                    MySqlCommand command = new MySqlCommand(sql, mySqlConnection);
                    command.Parameters.AddWithValue("@sheetName", sheetName);
                    command.Parameters.AddWithValue("@SQLname", SQLname);
                    MySqlDataReader rdr = command.ExecuteReader();
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            string columnName = rdr.GetString(0);
                            TableFieldNameList.Add(columnName);
                        }
                    }
                    command.Dispose();
                    // The reader must be closed before the insert command below runs on the same
                    // connection, because a connection serves one open reader at a time.
                    rdr.Close();
                }

                // Quotes every column name with backticks in three steps. For [a, b, c], the join
                // and replace give "a`,`b`,`c", the next step prepends one backtick and the one
                // after appends one, giving "`a`,`b`,`c`". An empty list gives "", and Replace
                // with an empty old value throws ArgumentException, which the MySqlException
                // handler does not catch.
                string myTableFieldNameStr = string.Join(",", TableFieldNameList.ToArray()).Replace(",", "`,`");

                myTableFieldNameStr = myTableFieldNameStr.Replace(myTableFieldNameStr, "`" + myTableFieldNameStr);

                string myTableFieldNameListStr = myTableFieldNameStr.Replace(myTableFieldNameStr, myTableFieldNameStr + "`");

                // Splits the joined string back into values, one @p parameter each. The number of
                // values must equal the number of columns, or the server rejects the insert and
                // the error is logged.
                string[] insertValues = insertValue.Split(',');
                MySqlCommand mySqlCommand = new MySqlCommand("insert into " + sheetName + " ("+ myTableFieldNameListStr + ")values (" +
                    string.Join(",", insertValues.Select((value, index) => "@p" + index)) + ")", mySqlConnection);
                // Any value that is exactly "null", including the marker written for empty inputs,
                // is sent as DBNull. All other values are sent as strings.
                for (int i = 0; i < insertValues.Length; i++)
                    mySqlCommand.Parameters.AddWithValue("@p" + i, insertValues[i] == "null" ? DBNull.Value : insertValues[i]);

                mySqlCommand.ExecuteNonQuery();
                mySqlCommand.Dispose();
                mySqlConnection.Close();
            }
            catch (MySqlException ex)
            {
                mySqlConnection.Close();
                // The log line holds the exception, the method name, the database, the table and
                // the raw values, separated by commas.
                Program.logger.WriteLog(ex.ToString() + ",WriteInverterDataToMysql," + SQLname + "," + sheetName + "," + string.Join(",", (string[])insertList.ToArray(typeof(string))));
            }
            
            finally
            {
                // Close runs on every path. Calling it on a connection that is already closed has
                // no effect.
                if (mySqlConnection != null)
                    mySqlConnection.Close();
            }
        }
        /// <summary>
        /// Returns the id of the newest row, found by sorting on id descending and taking one row.
        /// If the ids are 1 to 250 it returns 250. It returns 0 when the table is empty or a
        /// MySqlException occurs.
        /// </summary>
        public static int SQLCount(string SQLname,string sheetName)
        {
            int count = 0;
            string SQLconnection = $"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};";
            MySqlConnection mySqlConnection = new MySqlConnection(SQLconnection);
            try
            {
                mySqlConnection.Open();
                string query = $"SELECT id FROM " + sheetName+" ORDER BY id DESC LIMIT 1;";
                MySqlCommand mySqlCommand = new MySqlCommand(query, mySqlConnection);
                object result = mySqlCommand.ExecuteScalar();
                if (result != null)
                count = Convert.ToInt32(result);
                mySqlCommand.Dispose();
                mySqlConnection.Close();
            }
            catch (MySqlException ex)
            {
                Program.logger.WriteLog("读取数量有问题" + sheetName + ex.ToString());
               mySqlConnection.Close();
            }
            finally
            {
                mySqlConnection.Close();
            }
            return count;
        }
        /// <summary>
        /// Deletes every row whose id is below count. With count 500, ids 1 to 499 go and id 500
        /// and above stay. Any exception is swallowed without a log entry.
        /// </summary>
        public static void SQLdell(string SQLname, string sheetName,int count)
        {
            string SQLconnection = $"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};";
            MySqlConnection mySqlConnection = new MySqlConnection(SQLconnection);
            try
            {
                mySqlConnection.Open();
                MySqlCommand mySqlCommand = new MySqlCommand(
        $"DELETE FROM {sheetName} WHERE id <{count};",
        mySqlConnection);
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                mySqlConnection.Close();
               
            }
            finally
            {
                mySqlConnection.Close();
            }
        }
        /// <summary>
        ///密码修改
        /// </summary>

        public static bool ChangePassword()
        {
            // Logs in as user with the fixed initial password and no database selected, then
            // changes root's password for any host. If that fails, it tries to log in with the new
            // password instead. It returns true if either step succeeds, so true means the server
            // now accepts the new password.
            bool ret = false;
            string SQLconnection = $"server={SQLhost};port=3306;user={user};password=admin;";

            MySqlConnection mySqlConnection = new MySqlConnection(SQLconnection);

            try
            {
                mySqlConnection.Open();
                Program.logger.WriteLog("第一次进入数据库");

                // The account is 'root'@'%', the wildcard-host entry. It may differ from the user
                // field used to log in.
                MySqlCommand command = new MySqlCommand("ALTER USER  'root'@'%'  IDENTIFIED  BY 'YOUR_DB_PASSWORD';", mySqlConnection);
                command.ExecuteNonQuery();
                ret = true;
                Program.logger.WriteLog("MySQL数据库密码修改成功！");

            }
            catch (Exception ex)
            {
             
                ret = false;
                // The fallback login with the new password tells a server whose password was
                // already changed apart from one that accepts neither password.
                try
                {
                    string SQLconnection1 = $"server={SQLhost};port=3306;user={user};password=YOUR_DB_PASSWORD;";
                    System.Data.Common.DbConnection mySqlConnection1 = new MySqlConnection(SQLconnection1);
                    mySqlConnection1.Open();
                    ret = true;
                    mySqlConnection1.Close();
                    Program.logger.WriteLog("数据库启动正常");
                }
                catch (Exception)
                {
                    Program.logger.WriteLog("密码都不对"+ ex.Message);

                } 

                // This failure message is logged whenever the first attempt fails, even when the
                // fallback login then succeeds.
                Program.logger.WriteLog("第一次MySQL数据库密码修改失败：" + ex.Message);
                
            }
            finally
            {
                mySqlConnection.Close();
            }
            return ret;

        }
       /// <summary>
       /// 导入数据库和修改数据库密码
       /// </summary>
       /// <returns></returns>
        public static bool ChangPasswordandImport()
        {
            // Runs two docker commands against the container named datamysql. The first changes
            // root's localhost password inside the container, and the second copies ./111.sql,
            // relative to the working directory, into the container. It returns false only if
            // starting a process throws, because the exit codes are not read.
            bool ret = false;
            // 定义参数
            string dockerCommand = "docker";
            string dockerContainerName = "datamysql";
            string mysqladminPassword = "admin";
            string mysqlsiemensPassword = "YOUR_DB_PASSWORD";
            string mysqlDumpFile = "/docker-entrypoint-initdb.d/111.sql"  ;// 挂载的 SQL 文件路径
        
            // The command uses two layers of quoting. The outer double quotes pass everything
            // after sh -c as one argument. The backslash-escaped inner quotes keep the ALTER USER
            // statement together as the single value of mysql -e when sh parses it.
            string changePasswordCommand = $"exec {dockerContainerName} sh -c \"mysql -uroot -p{mysqladminPassword} -e \\\"ALTER USER 'root'@'localhost' IDENTIFIED BY '{mysqlsiemensPassword}';\\\"\"";
      
            try
            {
                // 修改密码
                 RunDockerCommand(dockerCommand, changePasswordCommand);
                Program.logger.WriteLog("修改数据库密码成功");

                // docker cp takes the form source then container:path. The destination here is the
                // path held in mysqlDumpFile.
                string copyDumpCommand = $"cp ./111.sql {dockerContainerName}:{mysqlDumpFile}";
                RunDockerCommand(dockerCommand, copyDumpCommand);
                Program.logger.WriteLog("导入数据库成功");
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Starts the given executable with the argument string and echoes every non-empty line of
        /// its standard output and standard error to the console. It blocks until the process
        /// exits. The exit code is not checked, so a failing command does not throw here.
        /// </summary>
        private static void RunDockerCommand(string dockerCommand, string command)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo(dockerCommand, command);
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardError = true;
            processInfo.UseShellExecute = false;

            Process process = new Process
            {
                StartInfo = processInfo
            };

            // The handlers run on thread-pool threads as lines arrive. Empty or null lines,
            // including the null sent at end of stream, are skipped.
            process.OutputDataReceived += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(e.Data))
                {
                    Console.WriteLine(e.Data);
                }
            };

            process.ErrorDataReceived += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(e.Data))
                {
                    Console.WriteLine(e.Data);
                }
            };

            // BeginOutputReadLine and BeginErrorReadLine may only be called after Start. Both
            // streams are read asynchronously, so neither pipe can fill up and stall the child
            // before WaitForExit returns.
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.WaitForExit();
        }

        /// <summary>
        /// 更新静态数据进数据
        /// </summary>
        public static void UpdateInverterDataToMysql(string SQLname, string sheetName, ArrayList insertList, string DeviceName, string InvertName)
        {
            // Updates the row whose first two columns equal DeviceName and InvertName. Values from
            // insertList are assigned to the table's columns in ordinal order, with the ID column
            // left out. Any exception is logged, and the connection is disposed in the finally
            // block.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                // The field list is read over a separate connection opened and closed inside
                // GetTableFieldNameListFromMysql. If that lookup fails, it returns an empty list
                // and the indexing below throws.
                List<string> TableFieldNameList = GetTableFieldNameListFromMysql(SQLname, sheetName);
                mySqlConnection.Open();

                int myCount = insertList.Count;
                string updateValue = null;

                // Builds one assignment per value. With fields [设备名称, 变频器名称, X] and three values,
                // the text becomes "设备名称=@p0,变频器名称=@p1,X=@p2". If there are more values than
                // fields, ArgumentOutOfRangeException is thrown and logged.
                for (int i = 0; i < myCount; i++)
                {
                    updateValue += TableFieldNameList[i] + "=@p" + i + ",";
                }

                // An empty insertList leaves updateValue null. TrimEnd then throws
                // NullReferenceException, which the catch block logs.
                updateValue = updateValue.TrimEnd(',');

                // The WHERE clause reuses the first two field names as the key, whatever those
                // columns are called in this table.
                var update = $"update " + sheetName + " set " + updateValue + " where" +
                        " " + TableFieldNameList[0] + "= @DeviceName " + "and" +
                        " " + TableFieldNameList[1] + "= @InvertName" + " ";

                MySqlCommand mySqlCommand = new MySqlCommand(update, mySqlConnection);
                // Every value is sent as its ToString text. Unlike WriteInverterDataToMysql, empty
                // values are not turned into DBNull.
                for (int i = 0; i < myCount; i++)
                    mySqlCommand.Parameters.AddWithValue("@p" + i, insertList[i].ToString());
                mySqlCommand.Parameters.AddWithValue("@DeviceName", DeviceName);
                mySqlCommand.Parameters.AddWithValue("@InvertName", InvertName);
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("UpdateInverterDataToMysql," + SQLname + "," + sheetName + "," + string.Join(",", insertList.ToArray()) + ex.ToString());
                mySqlConnection.Close();
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }

        }
        /// <summary>
        /// 更新试用时间
        /// </summary>
        public static void UpdateTryDataToMysql(string SQLname, string sheetName, ArrayList insertList)
        {
            // Builds the same SET list as UpdateInverterDataToMysql, but always targets the single
            // row with Id 1.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                List<string> TableFieldNameList = GetTableFieldNameListFromMysql(SQLname, sheetName);

                mySqlConnection.Open();

                int myCount = insertList.Count;
                string updateValue = null;
                for (int i = 0; i < myCount; i++)
                {
                    updateValue += TableFieldNameList[i] + "=@p" + i + ",";
                }

                updateValue = updateValue.TrimEnd(',');

                var update = $"update " + sheetName + "   set " + updateValue + "   where Id= '1'";
                MySqlCommand mySqlCommand = new MySqlCommand(update, mySqlConnection);
                for (int i = 0; i < myCount; i++)
                    mySqlCommand.Parameters.AddWithValue("@p" + i, insertList[i].ToString());
                mySqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("UpdateInverterDataToMysql," + SQLname + "," + sheetName + "," + string.Join(",", insertList.ToArray()) + ex.ToString());
                mySqlConnection.Close();
            }

            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
        }
        /// <summary>
        /// 从数据库-获取表格的数据-保存到DataTable
        /// </summary>
        public static DataTable ReadDataFromSQL(string SQLname, string Sheetname)
        {
            // Reads the whole table into a DataTable. It returns an empty DataTable when the query
            // or the connection fails.
            DataTable dt = new DataTable();
            string SQLconnection = $"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};" +
                    $"Connect Timeout=30;ConnectionLifeTime=3600;Max Pool Size=100;Min Pool Size=5;ConnectionIdleTimeout=300;";
            MySqlConnection mySqlConnection = new MySqlConnection(SQLconnection);
            MySqlDataAdapter sda = new MySqlDataAdapter("select * from " + Sheetname, mySqlConnection);
            DataSet ds = new DataSet();
            try
            {
                mySqlConnection.Open();
                // The filled table gets Sheetname as its name. It is the only table in the
                // DataSet, so Tables[0] further down refers to the same table.
                sda.Fill(ds, Sheetname);
                string[] myarrary = new string[ds.Tables[Sheetname].Rows.Count];
                for (int i = 0; i < ds.Tables[Sheetname].Rows.Count; i++)
                {
                    myarrary[i] = ds.Tables[Sheetname].Rows[i][2].ToString();
                }
                mySqlConnection.Close();
                dt = ds.Tables[0];
            }
            catch (Exception ex)
            {
                 
                Program.logger.WriteLog(ex.ToString() + "ReadDataFromSQL,," + SQLname + "," + Sheetname);
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
            return dt;
        }
        /// <summary>
        /// 把DataTable写入数据库表格
        /// </summary>
        public static void WriteTableToSQL(string SQLname, string Sheetname, DataTable dt)
        {
            // Inserts every row of dt with one multi-row INSERT statement, one parameter per cell.
            // The DataTable's column names must match the target table's columns exactly, and they
            // are used unquoted. Any failure is logged and not rethrown.
            try
            {
                using (MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};AllowLoadLocalInfile=true"))
                {
                    mySqlConnection.Open();

                    string insertSql = "INSERT INTO " + Sheetname + " (";
                    List<string> columnNames = new List<string>();
                    foreach (DataColumn column in dt.Columns)
                    {
                        columnNames.Add(column.ColumnName);
                    }
                    insertSql = insertSql + string.Join(",", columnNames) + ") VALUES (";

                    List<MySqlParameter> parameters = new List<MySqlParameter>();
                    foreach (DataRow row in dt.Rows)
                    {
                        List<string> paramNames = new List<string>();
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // The name takes the row's index as a suffix: column 0 of row 7
                            // gives @param_0_7, so every name is unique.
                            string paramName = $"@param_{i}_{dt.Rows.IndexOf(row)}";
                            paramNames.Add(paramName);
                            parameters.Add(new MySqlParameter(paramName, row[i]));
                        }
                        insertSql = insertSql + string.Join(",", paramNames) + "),(";
                    }
                    // Removes the dangling "(" and "," left after the last row. "...@param_1_1),("
                    // becomes "...@param_1_1)". For a table with no rows, only "VALUES " remains,
                    // the server rejects the statement and the error is logged.
                    insertSql = insertSql.TrimEnd('(', ',') + ";";

                    using (MySqlCommand command = new MySqlCommand(insertSql, mySqlConnection))
                    {
                        // All parameters are bound to the one command, so one ExecuteNonQuery
                        // writes every row. The using blocks dispose the command and the
                        // connection even when the insert throws.
                        command.Parameters.AddRange(parameters.ToArray());
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("写入新配置表有误" + ex.ToString());
            }
        }
        /// <summary>
        /// 从数据库-获取某一天的数据-保存到DataTable
        /// </summary>
        public static DataTable ReadDatarecordFromSQL(string SQLname, string Sheetname)
        {
            // Reads the newest row by id and takes its value at column index 3 as a 日期 value. It
            // then returns every row with that 日期. If the table is empty or a query fails, it
            // returns an empty DataTable.
            DataTable dt = new DataTable();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            MySqlDataAdapter sda = new MySqlDataAdapter("select * from " + Sheetname + " order by id desc limit 1 "
               , mySqlConnection);
            DataTable dataTable = new DataTable();
            DataSet ds = new DataSet();
            try
            {
                mySqlConnection.Open();

                sda.Fill(ds, Sheetname);
                string[] myarrary = new string[ds.Tables[Sheetname].Rows.Count];
                for (int i = 0; i < ds.Tables[Sheetname].Rows.Count; i++)
                {
                    myarrary[i] = ds.Tables[Sheetname].Rows[i][2].ToString();
                }
                dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // Index 3 is a position, not a name. The table's fourth column must hold the
                    // date for this filter to match.
                    var date = dt.Rows[0][3].ToString();

                    // The second query runs on the same open connection, because the first adapter
                    // has finished and its reader is closed.
                    MySqlDataAdapter sda1 = new MySqlDataAdapter($"select * from {Sheetname} where 日期=@date"
               , mySqlConnection);
                    sda1.SelectCommand.Parameters.AddWithValue("@date", date);

                    DataSet ds1 = new DataSet();

                    sda1.Fill(ds1, Sheetname);
                    string[] myarrary1 = new string[ds1.Tables[Sheetname].Rows.Count];
                    for (int i = 0; i < ds1.Tables[Sheetname].Rows.Count; i++)
                    {
                        myarrary1[i] = ds1.Tables[Sheetname].Rows[i][2].ToString();
                    }
                    mySqlConnection.Close();
                    dataTable = ds1.Tables[0];
                }
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "ReadDatarecordFromSQL读取日期" + SQLname + Sheetname);
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
            // The result is the table for that whole day. The single-row table dt is not returned.
            return dataTable;
        }
        #region 获取MysqlTable表中字段的名称-data，资产等excel的字段
        /// <summary>
        /// 获取MysqlTable表中字段的名称
        /// </summary>
        /// <returns></returns>
        public static List<string> GetTableFieldNameListFromMysql(string SQLname,string sheetname)
        {
            // Returns the table's column names in ordinal order, leaving out the column named ID.
            // On failure it logs the error and returns whatever names were read so far, usually
            // none. UpdateInverterDataToMysql, UpdateTryDataToMysql, CopyTable and CopyTableToday
            // build their SQL from this list.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            // 读取字段
            List<string> TableFieldNameList = new List<string>();
            MySqlCommand command = new MySqlCommand("select COLUMN_NAME from information_schema.columns where table_name=@sheetname and table_schema=@SQLname " +
                "and COLUMN_NAME!='ID'" +
               "order by ordinal_position", mySqlConnection);
            command.Parameters.AddWithValue("@sheetname", sheetname);
            command.Parameters.AddWithValue("@SQLname", SQLname);
            try
            {
                mySqlConnection.Open();
                MySqlDataReader rdr = command.ExecuteReader();
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        string columnName = rdr.GetString(0);
                        TableFieldNameList.Add(columnName);
                    }
                }
                rdr.Close();
                mySqlConnection.Close();
                return TableFieldNameList;
              
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "GetTableFieldNameListFromMysql" + SQLname + sheetname);
                return TableFieldNameList;
              
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Close();
            }
        }
        #endregion

        /// <summary>
        /// MySQL数据库是否正在运行
        /// </summary>
        public static bool MySQLStatus(string SQLname)
        {
            // Returns true if a connection to the given database opens, which shows that the
            // server is reachable and the credentials work. Only MySqlException is caught; other
            // exceptions reach the caller after disposal.
            bool ret = false;
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            try
            {
                mySqlConnection.Open();

                ret = true;
                mySqlConnection.Close();
            }
            catch (MySqlException ex)
            {
                Program.logger.WriteLog(ex.ToString() + "请确保MySQL服务器已经启动");
                ret = false;
                mySqlConnection.Close();
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// 批处理SQL语句
        /// </summary>
        public static void BatchSQL(string SQLname, string SheetName, List<string> SQLStringList)
        {
            // Inserts one row per comma-separated string in SQLStringList. The columns are every
            // column except ID, in ordinal order, and all inserts share one connection and run
            // inside transactions committed in batches. Any exception is logged, and the
            // connection is then disposed.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            List<string> fieldNames = new List<string>();
            MySqlCommand Selectcommand = new MySqlCommand("select COLUMN_NAME from information_schema.columns where table_name=@SheetName and table_schema=@SQLname " +
               "and COLUMN_NAME!='ID'" +
              "order by ordinal_position", mySqlConnection);
            Selectcommand.Parameters.AddWithValue("@SheetName", SheetName);
            Selectcommand.Parameters.AddWithValue("@SQLname", SQLname);
            try
            {
                mySqlConnection.Open();
                MySqlDataReader rdr = Selectcommand.ExecuteReader();
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        string columnName = rdr.GetString(0);
                        fieldNames.Add(columnName);
                    }
                }
                rdr.Close();

                // Quotes the names with backticks, as in WriteInverterDataToMysql. An empty field
                // list makes Replace throw ArgumentException, which is logged here.
                string myTableFieldNameStr = string.Join(",", fieldNames.ToArray()).Replace(",", "`,`");

                myTableFieldNameStr = myTableFieldNameStr.Replace(myTableFieldNameStr, "`" + myTableFieldNameStr);

                string myTableFieldNameListStr = myTableFieldNameStr.Replace(myTableFieldNameStr, myTableFieldNameStr + "`");

                List<string> sqlList = new List<string>();
                // Each statement gets as many @p placeholders as its own string has
                // comma-separated parts. "1,2,3" gives "@p0,@p1,@p2".
                for (int i = 0; i < SQLStringList.Count; i++)
                {
                    var sqlString = "insert into " + SheetName + " (" + myTableFieldNameListStr + ")values (" +
                      string.Join(",", SQLStringList[i].Split(',').Select((value, index) => "@p" + index)) + ")";

                    sqlList.Add(sqlString);
                }

                MySqlCommand cmd = new MySqlCommand();
                cmd.Connection = mySqlConnection;
                MySqlTransaction tx = mySqlConnection.BeginTransaction();
                cmd.Transaction = tx;

                for (int i = 0; i < sqlList.Count; i++)
                {
                    var insertSql = sqlList[i].ToString();
                    if (insertSql.Trim().Length > 1)
                    {
                        cmd.CommandText = insertSql;
                        cmd.Parameters.Clear();
                        // The string is split again to fill the parameters. Empty parts are sent
                        // as empty strings, not as DBNull.
                        string[] values = SQLStringList[i].Split(',');
                        for (int j = 0; j < values.Length; j++)
                            cmd.Parameters.AddWithValue("@p" + j, values[j]);
                        cmd.ExecuteNonQuery();
                    }
                    // A commit happens at each index that is a positive multiple of 1500, and at
                    // the last index. With 3001 strings (indexes 0 to 3000), commits run after
                    // index 1500 and after index 3000. A single string commits at index 0 because
                    // it is also the last one.
                    if (i > 0 || i == sqlList.Count - 1)
                    {
                        if (i % 1500 == 0 || i == sqlList.Count - 1)
                        {
                            tx.Commit();
                            // A new transaction starts right after each commit. The one opened
                            // after the final commit stays empty.
                            tx = mySqlConnection.BeginTransaction();
                            cmd.Transaction = tx;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows inserted after the last commit are not committed by this method when an
                // exception interrupts the loop.
                mySqlConnection.Close();
                Program.logger.WriteLog("BatchSQL," + ex.ToString() + SQLname + SheetName + "," + ex.ToString());
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
        }
        #region  获取Mysql安装路径
        public static string GetMySqlInstallPath(string SQLname)
        {
            string path = string.Empty;
            string GetSqlBasepath = "select @@basedir as basePath from dual ";
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            try
            {
                MySqlCommand mysqlcommand = new MySqlCommand(GetSqlBasepath, mySqlConnection);
                mySqlConnection.Open();
                MySqlDataReader reader = mysqlcommand.ExecuteReader();

                // The query yields one row. If several rows came back, the last one read would
                // win.
                while (reader.Read())
                {
                    path = reader[0].ToString();
                }
                reader.Close();
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                mySqlConnection.Close();
                Program.logger.WriteLog("GetMySqlInstallPath" + ex.ToString());
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }

            path = path.Replace("/", "\\");
            return path;
        }
        #endregion
        /// <summary>
        /// 删除实时数据-只保留最近两天的信息
        /// </summary>
        public static void DelRealData(string SQLname, string[] SQLRealDataList)
        {
            // For each table in SQLRealDataList that holds more than two distinct 日期 values, keeps
            // only the two newest days. It copies those rows into a fresh table, swaps the names
            // and drops the old table. Tables with two or fewer days are left untouched.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                string[] mySClist = new string[SQLRealDataList.Count()];
                for (int i = 0; i < SQLRealDataList.Count(); i++)
                {
                    List<string> dates = new List<string>();
                    // Sorting descending puts the newest day first, so dates[0] and dates[1] are
                    // the two newest. The order follows the 日期 column's type.
                    mySClist[i] = "select distinct 日期 from " + SQLRealDataList[i] + " order by 日期 desc";

                    MySqlCommand mySqlCommand = new MySqlCommand(mySClist[i], mySqlConnection);
                    mySqlConnection.Open();
                    var myMySqlDataReader = mySqlCommand.ExecuteReader();
                    while (myMySqlDataReader.Read())
                    {
                        dates.Add(myMySqlDataReader["日期"].ToString());
                    }
                    mySqlConnection.Close();

                    if (dates.Count > 2)
                    {
                        // t_copy and t_old are fixed names shared by every table in the loop.
                        // Tables are handled one after another, and the rename and drop free both
                        // names before the next table starts.
                        string backupsheetName = $"t_copy";
                        string oldsheetName = $"t_old";
                        string sheetName = $"{SQLRealDataList[i]}";
                        try
                        {
                            mySqlConnection.Open();                      
                            // CREATE TABLE LIKE copies the column definitions and indexes of the
                            // live table, but no rows.
                            MySqlCommand mySqlCommand1 = new MySqlCommand("create table if not exists "+ backupsheetName + " like "+ sheetName, mySqlConnection);
                            mySqlCommand1.ExecuteNonQuery();
                            mySqlConnection.Close();
                            mySqlConnection.Open();
                            var backupCmd1 = new MySqlCommand($"insert into {backupsheetName} select * from {sheetName} where 日期=@date0" +
                                $" or 日期=@date1", mySqlConnection);
                            backupCmd1.Parameters.AddWithValue("@date0", dates[0]);
                            backupCmd1.Parameters.AddWithValue("@date1", dates[1]);
                            // CommandTimeout is in seconds, so this copy may run for up to ten
                            // minutes.
                            backupCmd1.CommandTimeout = 600;
                            backupCmd1.ExecuteNonQuery();
                            mySqlConnection.Close();
                            mySqlConnection.Open();
                            // A single RENAME TABLE swaps both names in one statement. The live
                            // name therefore never points to a missing table.
                            new MySqlCommand("RENAME TABLE " + sheetName + " TO " + oldsheetName+ ", "+ backupsheetName+" TO "+ sheetName, mySqlConnection).ExecuteNonQuery();
                            mySqlConnection.Close();
                            mySqlConnection.Open();
                            new MySqlCommand("DROP TABLE " + oldsheetName, mySqlConnection).ExecuteNonQuery();
                            mySqlConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            // A failure for one table is logged, and the loop goes on to the next
                            // table.
                            mySqlConnection.Close();
                            Program.logger.WriteLog(ex + "备份数据库失败");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mySqlConnection.Close();
                Program.logger.WriteLog(ex.ToString() + "DelRealData");
            }
            finally
            {
                mySqlConnection.Close();
            }
        }
        #region  统计数据
        /// <summary>
        /// 获取所有日期最大值
        /// </summary>
        /// <returns></returns>
        public static List<float> GetMaxInMysqlByDate(string SQLname, string sheetname, string DeviceName, string ObjName, string date, string fieldname)
        {
            // Returns every parsed value of fieldname from the rows matching the device, the
            // inverter, the date and 变频器状态 '0'. It does not compute a maximum. If a value fails
            // float.Parse, which uses the current culture, the error is logged and the values read
            // so far are returned.
            List<float> OutList = new List<float>();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                mySqlConnection.Open();

                string InvertStatus = "0";

                MySqlCommand command = new MySqlCommand("select * from (" + sheetname + ") where 设备名称=@DeviceName and 变频器名称=" +
                    "@ObjName and 变频器状态='" + InvertStatus + "' and 日期=@date"
                   , mySqlConnection);
                command.Parameters.AddWithValue("@DeviceName", DeviceName);
                command.Parameters.AddWithValue("@ObjName", ObjName);
                command.Parameters.AddWithValue("@date", date);
                MySqlDataReader mySqlReader = command.ExecuteReader();
                while (mySqlReader.Read())
                {
                    OutList.Add(float.Parse(mySqlReader[fieldname].ToString()));
                }
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("GetMaxInMysqlByDate" + ex.ToString() + sheetname + DeviceName + ObjName + date + fieldname);
                mySqlConnection.Close();
            }
            finally
            {
                mySqlConnection.Close();
            }
            return OutList;
        }
        /// <summary>
        /// 获取数据库日期-fieldname,和中文保持一致-EventRecord记录的失效时间
        /// </summary>
        /// <param name="SQLname"></param>
        /// <param name="sheetname"></param>
        /// <returns></returns>
        public static List<string> GetDateInMysqlByFieldname(string SQLname, string sheetname, string fieldname)
        {
            // Returns fieldname's value from every row of the table, in the order the server
            // returns the rows. It returns an empty list on failure.
            List<string> outData = new List<string>();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                mySqlConnection.Open();

                MySqlCommand command = new MySqlCommand("select * from (" + sheetname + ")",
                   mySqlConnection);
                MySqlDataReader mySqlReader = command.ExecuteReader();
                while (mySqlReader.Read())
                {
                    outData.Add(mySqlReader[fieldname].ToString());
                }
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("GetDateInDbByDatemysql" + ex.ToString() + sheetname + fieldname);
                mySqlConnection.Close();
            }
            finally
            {
                mySqlConnection.Close();
            }
            return outData;
        }
        /// <summary>
        /// GetDateInMysqlByDate-用来计算周平均负荷率，取出一周每天最后一条的负荷率
        /// </summary>
        /// <param name="SQLname"></param>
        /// <param name="sheetname"></param>
        /// <returns></returns>
        public static List<string> GetDataInMysqlByFieldname(string SQLname, string sheetname, string DeviceName, string ObjName, string fieldname)
        {
            // Returns the distinct values of fieldname for one device and inverter, sorted
            // descending. The field name is placed into the SQL text, both in the select list and
            // in ORDER BY.
            List<string> outData = new List<string>();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                mySqlConnection.Open();


                MySqlCommand command = new MySqlCommand($"select distinct {fieldname} from  {sheetname} where 设备名称=@DeviceName and 变频器名称=@ObjName" +
                    $" order by {fieldname} desc",
                   mySqlConnection);
                command.Parameters.AddWithValue("@DeviceName", DeviceName);
                command.Parameters.AddWithValue("@ObjName", ObjName);
                MySqlDataReader mySqlReader = command.ExecuteReader();
                while (mySqlReader.Read())
                {
                    outData.Add(mySqlReader[fieldname].ToString());
                }
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("GetDateInMysqlByDate" + ex.ToString() + sheetname + DeviceName + ObjName + fieldname);
                mySqlConnection.Close();
            }
            finally
            {
                mySqlConnection.Close();
            }
            return outData;




        }
        /// <summary>
        /// GetDateInMysqlByDate-用来计算周平均负荷率，取出一周每天最后一条的负荷率
        /// </summary>
        /// <param name="SQLname"></param>
        /// <param name="sheetname"></param>
        /// <returns></returns>
        public static List<string> GetDateInMysqlByTime(string SQLname, string sheetname, string DeviceName, string ObjName, string fieldname, string date)
        {
            // Returns fieldname's value as text for every row matching the device, the inverter
            // and the date. Nothing is parsed, so unlike the float variants, empty values are
            // returned as they are.
            List<string> outData = new List<string>();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                mySqlConnection.Open();

                MySqlCommand command = new MySqlCommand("select * from (" + sheetname + ") where 设备名称=@DeviceName and 变频器名称=" +
                    "@ObjName and 日期=@date"
                   , mySqlConnection);
                command.Parameters.AddWithValue("@DeviceName", DeviceName);
                command.Parameters.AddWithValue("@ObjName", ObjName);
                command.Parameters.AddWithValue("@date", date);
                MySqlDataReader mySqlReader = command.ExecuteReader();
                while (mySqlReader.Read())
                {
                    outData.Add(mySqlReader[fieldname].ToString());
                }
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("GetDateInMysqlByDate" + ex.ToString() + sheetname + DeviceName + ObjName + fieldname + date);
                mySqlConnection.Close();
            }
            finally
            {
                mySqlConnection.Close();
            }
            return outData;
        }
        /// <summary>
        /// 待机状态-取出某一天的-有功功率示数-电流示数-最大、平均值放到List中
        /// </summary>
        /// <returns></returns>
        public static List<float> GetListForPerformancemysql(string SQLname, string sheetname, string DeviceName, string ObjName, string date, string fieldname)
        {
            // Returns every float value of fieldname for the rows matching the device, the
            // inverter, the date and 变频器状态 '0'. On a parse or query error, it returns the values
            // read so far.
            List<float> OutList = new List<float>();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                mySqlConnection.Open();
                string Status = "0";
                // The 变频器状态 '0' condition appears twice with the same value, so the second copy
                // does not narrow the result.
                MySqlCommand command = new MySqlCommand("select * from (" + sheetname + ") where 设备名称=@DeviceName and 变频器名称=" +
                    "@ObjName and 变频器状态='" + Status + "' and 日期=@date and 变频器状态='0'"
                   , mySqlConnection);
                command.Parameters.AddWithValue("@DeviceName", DeviceName);
                command.Parameters.AddWithValue("@ObjName", ObjName);
                command.Parameters.AddWithValue("@date", date);
                MySqlDataReader mySqlReader = command.ExecuteReader();
                while (mySqlReader.Read())
                {
                    OutList.Add(float.Parse(mySqlReader[fieldname].ToString()));
                }
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("GetListForPerformancemysql" + ex.ToString() + sheetname + DeviceName + ObjName + date + fieldname);
                mySqlConnection.Close();
            }
            finally
            {
                mySqlConnection.Close();
            }
            return OutList;
        }
        #endregion
        #region 日期筛选
        /// <summary>
        ///从数据库中获取所有
        /// </summary>
        /// <returns></returns>
        public static MySQLReturnDate GetDateFromMySQL(string SQLname, string sheetname)
        {

            // Finds the newest and oldest distinct 日期 in the table and the whole number of days
            // between them. LastDay and FirstDay stay null unless there are more than two distinct
            // dates.
            MySQLReturnDate result = new MySQLReturnDate();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            string mySC = "select distinct 日期 from " + sheetname + " order by 日期 desc";
            List<string> dates = new List<string>() { };
            try
            {
                mySqlConnection.Open();

                MySqlCommand mySqlCommand = new MySqlCommand(mySC, mySqlConnection);
                var myMySqlDataReader = mySqlCommand.ExecuteReader();
                while (myMySqlDataReader.Read())
                {
                    dates.Add(myMySqlDataReader["日期"].ToString());
                }

                if (dates.Count > 2)
                {
                    result.LastDay = dates[0];
                    result.FirstDay = dates[dates.Count - 1];
                }
                // Convert.ToDateTime on a null string gives DateTime.MinValue. With two or fewer
                // dates, both values are MinValue and DateDiff is 0.
                DateTime lastDate = Convert.ToDateTime(result.LastDay);
                DateTime firstDate = Convert.ToDateTime(result.FirstDay);
                // Duration makes the span positive whichever date is later, and Days drops any
                // partial day. For example, a newest day ten days after the oldest gives DateDiff
                // 10.
                TimeSpan span = firstDate.Subtract(lastDate);
                span = span.Duration();
                result.DateDiff = span.Days;

                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                mySqlConnection.Close();
                Program.logger.WriteLog(ex.ToString() + "GetDateFromMySQL 获取日期数据失败");
            }
            finally
            {
                mySqlConnection.Close();
            }
            return result;
        }
        /// <summary>
        /// 查询某一张表第一天数据，最后一天数据，
        /// </summary>
        /// <returns></returns>
        public static MySQLReturnDate SQLDataExistDay(string SQLname, string Sheetname)
        {
            // Reads the 日期 of the row with the highest Id and of the row with the lowest Id, and
            // reports the day difference between them. If the table is empty, it returns default
            // values.
            MySQLReturnDate result = new MySQLReturnDate();
            string mysqlConn = $"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};";
            MySqlConnection mySqlConnection = new MySqlConnection(mysqlConn);
            string mySC = "SELECT 日期 FROM " + Sheetname + " ORDER BY Id DESC LIMIT 1";
            string mySB = "SELECT 日期 FROM " + Sheetname + " ORDER BY Id ASC LIMIT 1";
            try
            {
                mySqlConnection.Open();

                // Both adapters get the connection string, so each opens and closes its own
                // connection. They do not use the one opened above.
                MySqlDataAdapter sda2 = new MySqlDataAdapter(mySC, mysqlConn);
                DataSet ds2 = new DataSet();
                sda2.Fill(ds2);
                if (ds2.Tables[0].Rows.Count > 0)
                {
                    var lastDay = ds2.Tables[0].Rows[0][0].ToString();

                    MySqlDataAdapter sda1 = new MySqlDataAdapter(mySB, mysqlConn);

                    // The second Fill appends to the same default table in ds2 instead of
                    // replacing it. Row 0 is therefore the newest row and row 1 the oldest. For a
                    // table with one row, both rows are that row and DateDiff is 0.
                    sda1.Fill(ds2);
                    if (ds2.Tables[0].Rows.Count > 1)
                    {
                        var firstDay = ds2.Tables[0].Rows[1][0].ToString();

                        DateTime lastDate = Convert.ToDateTime(lastDay);
                        DateTime firstDate = Convert.ToDateTime(firstDay);
                        result.FirstDay = firstDay;
                        result.LastDay = lastDay;
                        TimeSpan span = firstDate.Subtract(lastDate);
                        span = span.Duration();
                        result.DateDiff = span.Days;
                    }
                }
                mySqlConnection.Close();

            }
            catch (Exception ex)
            {
                mySqlConnection.Close();
                Program.logger.WriteLog(ex.ToString() + "，SQLDataExistDay获取日期数据失败");
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }

            return result;
        }
        /// <summary>
        /// DelSQLRealData-根据传入的日期参数删除数据
        /// </summary>
        /// <returns></returns>
        public static bool DelSQLRealData(string SQLname, string Sheetname, MySQLReturnDate date)
        {
            // Deletes the rows whose 日期 lies between date.FirstDay and FirstDay plus DelDays. It
            // returns true once the delete has run.
            bool ret = false;
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            DateTime firstDate = Convert.ToDateTime(date.FirstDay);
            // The invariant culture makes the slash in this format a literal slash, as in the
            // stored 日期 text. FirstDay is converted outside the try, so a value that does not
            // parse throws to the caller.
            var lastDay = firstDate.AddDays(date.DelDays).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                // BETWEEN includes both ends. With DelDays 3, four days are removed: FirstDay and
                // the three days after it. The comparison uses the two text values against the
                // column's type.
                string mySC = "delete  from " + Sheetname + " where 日期 between @firstDay and @lastDay";

                mySqlConnection.Open();
                MySqlCommand command = new MySqlCommand(mySC, mySqlConnection);
                command.Parameters.AddWithValue("@firstDay", date.FirstDay);
                command.Parameters.AddWithValue("@lastDay", lastDay);
                // This timeout is in seconds and allows a very long delete on large tables.
                command.CommandTimeout = 600000;
                command.ExecuteNonQuery();
                mySqlConnection.Close();

                ret = true;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "，DelSQLRealData删除数据失败");
                ret = false;
                mySqlConnection.Close();

            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }

            return ret;
        }
        /// <summary>
        ///DelSQLFiledvalue-根据字段和字段值删除数据，主要是删除Simotion传送过来的变频器错误数据
        /// </summary>
        public static void DelSQLFiledvalue(string SQLname, string Sheetname, string filedname, string filednamevalue, string simotion)
        {
            // Deletes the rows where the given field equals the given value. The last parameter
            // decides whether only rows with 功率单元类型 equal to the fixed literal are removed, or
            // only rows with any other value. Errors are logged, and the finally block disposes
            // the connection.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                string mySC = "";
                // In SQL, a NULL 功率单元类型 satisfies neither = nor !=. Rows with NULL there are
                // deleted by neither branch.
                if (simotion == "Simotion")
                {
                    mySC = $"delete  from {Sheetname} where  {filedname} = @filednamevalue and 功率单元类型 = 'Simotion' ";
                }
                else
                {
                    mySC = $"delete  from {Sheetname} where  {filedname} = @filednamevalue and 功率单元类型 != 'Simotion' ";
                }
               
                mySqlConnection.Open();
                MySqlCommand command = new MySqlCommand(mySC, mySqlConnection);
                command.Parameters.AddWithValue("@filednamevalue", filednamevalue);
                command.ExecuteNonQuery();
                mySqlConnection.Close();

            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "，删除字段数据失败");
                
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
        }
        /// <summary>
        /// 删除某一天的数据，状态字为0的
        /// </summary>
        public static void DelWrongStatus(string SQLname, string Sheetname, string date)
        {
            // Deletes the rows of one day whose 状态字 is '0'. A BETWEEN with the same value at both
            // ends matches exactly that 日期.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                string mySC = $"delete  from {Sheetname} where 日期  between @date and @date and 状态字='0'";
                mySqlConnection.Open();
                MySqlCommand command = new MySqlCommand(mySC, mySqlConnection);
                command.Parameters.AddWithValue("@date", date);
                // CommandTimeout is in seconds.
                command.CommandTimeout = 60000;
                command.ExecuteNonQuery();
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + ",删除错误状态数据" + Sheetname + "错误日期" + date);
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
        }

        /// <summary>
        /// 更新器件的有效天数
        /// </summary>
        /// <returns></returns>
        public static void UpdateLifeDays(string SQLname, string Sheetname, string filedname, string keyname, string value)
        {
            // Sets one column to value in the row whose id equals keyname. Both values are passed
            // as parameters, and the column name is spliced into the text.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");
            try
            {
                mySqlConnection.Open();
                MySqlCommand command = new MySqlCommand($"update {Sheetname} set {filedname}=@value where id=@keyname", mySqlConnection);
                command.Parameters.AddWithValue("@value", value);
                command.Parameters.AddWithValue("@keyname", keyname);
                command.ExecuteNonQuery();
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "，更新有效天数失败," + SQLname + "," + Sheetname + "," + filedname + "," + keyname + "," + value);
                mySqlConnection.Close();
               
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
        }
        /// <summary>
        /// 获取变频器报警次数
        /// </summary>
        /// <param name="SQLname"></param>
        /// <param name="Sheetname"></param>
        public static int GetAlarmFromEventRecord(string SQLname, string Sheetname, string AlarmCode, string Devicename, string Invertername)
        {
            // Returns the count stored in the newest matching event row, or 0 when no row matches
            // or the lookup fails.
            int Alarm = 0;


            string mysqlConn = $"server={MySQL.SQLhost};port=3306;user={user};password={MySQL.SQLpassword};database={SQLname};";

            MySqlConnection mySqlConnection = new MySqlConnection(mysqlConn);
            string select = "";
            // When Program.V41 is set, the match uses 事件ID plus device and inverter names.
            // Otherwise it uses 报警代码 alone, and the two name parameters are bound but not
            // referenced in the SQL.
            if (Program.V41)
            {
               
                select = $"SELECT * FROM {Sheetname} where 事件ID=@AlarmCode and 设备名称=@Devicename and 变频器名称=@Invertername ORDER BY Id DESC LIMIT 1";
            }
            else
            {
                
                select = $"SELECT * FROM {Sheetname} where 报警代码=@AlarmCode ORDER BY Id DESC LIMIT 1";
            }
            try
            {
                mySqlConnection.Open();

              
                // The adapter gets the connection string, so Fill opens its own connection. The
                // connection opened above only confirms that the server can be reached.
                MySqlDataAdapter sda = new MySqlDataAdapter(select, mysqlConn);
                // 事件ID holds the looked-up code ("A" + the digits of the reading), as EventToSQL stores it.
                sda.SelectCommand.Parameters.AddWithValue("@AlarmCode", Program.V41 ? "A" + System.Text.RegularExpressions.Regex.Replace(AlarmCode, @"\D", "") : AlarmCode);
                sda.SelectCommand.Parameters.AddWithValue("@Devicename", Devicename);
                sda.SelectCommand.Parameters.AddWithValue("@Invertername", Invertername);
                DataSet dtSet = new DataSet();
                sda.Fill(dtSet);
                if (dtSet.Tables[0].Rows.Count > 0)
                {
                    // Column index 8 (事件信息) of the newest matching row holds the count
                    // EventToSQL stored; no earlier row counts 0.
                    Alarm = Convert.ToInt32(dtSet.Tables[0].Rows[0][8].ToString());
                }
                else
                {
                    Alarm = 0;

                }
                mySqlConnection.Close();

               
            }

            catch (Exception ex)
            {
                // If the query fails, or column 8 does not convert to an int, the assignment never
                // happens and 0 is returned.
                Program.logger.WriteLog($"获取报警数量有误，{Sheetname}--{AlarmCode}---{select}" + ex.ToString());
                mySqlConnection.Close();
              
            }
          

            return Alarm;
        }

        /// <summary>
        /// 获取datarecord-sheet最新一条记录的日期
        /// </summary>
        /// <param name="SQLname"></param>
        /// <param name="Sheetname"></param>
        /// <returns></returns>
        public static string GetDateForSendDatarecord(string SQLname, string Sheetname)
        {
            // Returns the 日期 of the row with the highest Id. On an empty table, Rows[0] throws,
            // the error is logged, and "" is returned.
            string date = "";

            string mysqlConn = $"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};";

            MySqlConnection mySqlConnection = new MySqlConnection(mysqlConn);
            string mySC = "SELECT 日期 FROM " + Sheetname + " ORDER BY Id DESC LIMIT 1";
            try
            {
                mySqlConnection.Open();

                MySqlDataAdapter sda2 = new MySqlDataAdapter(mySC, mysqlConn);
                DataSet ds2 = new DataSet();
                sda2.Fill(ds2);
                date = ds2.Tables[0].Rows[0][0].ToString();
                mySqlConnection.Close();


            }

            catch (Exception ex)
            {
                Program.logger.WriteLog("获取datarecord记录日期，" + ex.ToString());
                mySqlConnection.Close();
              
            }

            return date;
        }
        /// <summary>
        /// 获取realdata_sheet id最小的那一天
        /// </summary>
        /// <param name="SQLname"></param>
        /// <param name="Sheetname"></param>
        /// <returns></returns>
        public static string GetDateForSendRealdatarecord(string SQLname, string Sheetname)
        {
            // Returns the 日期 of the row with the lowest Id, which is the oldest stored row. An
            // empty table is logged and gives "".
            string date = "";

            string mysqlConn = $"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};";

            MySqlConnection mySqlConnection = new MySqlConnection(mysqlConn);
            string mySC = "SELECT 日期 FROM " + Sheetname + " ORDER BY Id ASC LIMIT 1";
            try
            {
                mySqlConnection.Open();

                MySqlDataAdapter sda2 = new MySqlDataAdapter(mySC, mysqlConn);
                DataSet ds2 = new DataSet();
                sda2.Fill(ds2);
                if (ds2.Tables[0].Rows.Count > 0)
                {
                    date = ds2.Tables[0].Rows[0][0].ToString();
                 
                }
                else
                {
                    Program.logger.WriteLog("获取数据库日期最远一天，数据为空" + Sheetname);
                }
                mySqlConnection.Close();


            }

            catch (Exception ex)
            {
                Program.logger.WriteLog("获取数据库日期最远一天，" + Sheetname + "," + ex.ToString());
                mySqlConnection.Close();
              
            }

            return date;
        }
        /// <summary>
        /// 传送datarecord-数据
        /// </summary>
        /// <param name="SQLname"></param>
        /// <param name="Sheetname"></param>
        /// <param name="date"></param>
        public static DataTable GetDatarecord(string SQLname, string Sheetname, string date)
        {
            // Returns every row with the given 日期, or an empty DataTable on failure. The
            // connection is never opened here, and Fill opens a closed connection itself and
            // closes it again.
            DataTable dt = new DataTable();

            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            string mySC = $"SELECT * FROM {Sheetname} where 日期=@date";

            try
            {
                MySqlDataAdapter sda2 = new MySqlDataAdapter(mySC, mySqlConnection);
                sda2.SelectCommand.Parameters.AddWithValue("@date", date);
                DataSet ds2 = new DataSet();
                sda2.Fill(ds2, Sheetname);
                string[] myarrary = new string[ds2.Tables[Sheetname].Rows.Count];
                for (int i = 0; i < ds2.Tables[Sheetname].Rows.Count; i++)
                {
                    myarrary[i] = ds2.Tables[Sheetname].Rows[i][2].ToString();
                }
                dt = ds2.Tables[0];
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("获取datarecord数据失败，" + ex.ToString());
            }
            return dt;
        }
        #endregion
        #region 清空表格以及备份大的表格
        /// <summary>
        /// 清空表格数据
        /// </summary>
        public static bool TruncateTable(string SQLname, string Sheetname)
        {
            // Removes every row of the table with TRUNCATE. It returns true on success and false
            // after logging a failure.
            bool ret = false;
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            try
            {
                mySqlConnection.Open();

                MySqlCommand command = new MySqlCommand("truncate table " + Sheetname, mySqlConnection);
                command.ExecuteNonQuery();
                mySqlConnection.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "，删除表格失败" + Sheetname);
                mySqlConnection.Close();
                ret = false;
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
            return ret;
        }

        #region

        /// <summary>
        /// //新建表，从模板表复制
        /// </summary>
        /// <returns></returns>
        public static void CreatNewTable(string SQLname, string Sheetname, string OldSheetname)
        {
            // Creates Sheetname with the same structure as OldSheetname, logging in as root. No
            // rows are copied. If Sheetname already exists, the server refuses and the error is
            // logged.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user=root;password={SQLrootPassword};database={SQLname};");

            try
            {
                mySqlConnection.Open();
                string sql = $"CREATE TABLE {Sheetname} like {OldSheetname} ;";
                MySqlCommand mySqlCommand = new MySqlCommand(sql, mySqlConnection);

                mySqlCommand.ExecuteNonQuery();
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "，新建备份表格失败" + Sheetname);
                mySqlConnection.Close();
               
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }

        }
        /// <summary>
        /// 新建一年表格
        /// </summary>
        public static void CreatNewTableOneYear(string SheetName)
        {
            // Makes sure the month tables for the current month and the next eleven exist, each
            // created from SheetName as a template. For faultrecord, only the table
            // faultrecordtemp111 is made. Names containing realdata or eventrecord also get a
            // temp111 table. Each table is created only if show tables does not already list that
            // exact name.
            List<string> dataTables = new List<string>();

            if(SheetName!= "faultrecord")
            {
                for (int i = 0; i < 12; i++)
                {
                    // "yyyy_MM_dd" cut to its first seven characters gives "yyyy_MM". For
                    // "realdata" at offset i, the name is "realdata" followed by the year, an
                    // underscore and the month, i months from the local current date.
                    dataTables.Add(SheetName + DateTime.Now.AddMonths(i).ToString("yyyy_MM_dd").Substring(0, 7));
                }
            }
           
            if (SheetName== "faultrecord")
            {
                var getTableNames = GetAllTableName(Program.SQLname, "faultrecordtemp111");

                if (!getTableNames.ContainSheetName)
                {
                    CreatNewTable(Program.SQLname, "faultrecordtemp111", SheetName);
                }
            }
            else
            {
                int Number = 12;
                // Number grows from 12 to 13, so the loop also reaches the temp111 name appended
                // at index 12.
                if (SheetName.Contains("realdata")|| SheetName.Contains("eventrecord"))
                {
                    Number++;
                    dataTables.Add(SheetName+"temp111");
                }
                // Each check runs show tables again over a new root connection. If GetAllTableName
                // fails, ContainSheetName is false, and CreatNewTable is tried anyway.
                for (int i = 0; i < Number; i++)
                {
                    var getTableNames = GetAllTableName(Program.SQLname, dataTables[i]);

                    if (!getTableNames.ContainSheetName)
                    {
                        CreatNewTable(Program.SQLname, dataTables[i], SheetName);
                    }

                }
            }
        }
        /// <summary>
        /// 删除几个月前的表格
        /// </summary>
        public static void DelHistoryTable(string SheetName, int StayMonthNumber)
        {
            // Drops the month tables of SheetName that are older than StayMonthNumber months.
            // Nothing is dropped unless the table for the cutoff month itself exists.
            var dataTablesName= new List<string>();

            // The cutoff month is the local current month minus StayMonthNumber. With 3, the
            // cutoff is SheetName followed by the "yyyy_MM" of three months back.
            var cutoffSheetName = SheetName + DateTime.Now.AddMonths(-StayMonthNumber).ToString("yyyy_MM_dd").Substring(0, 7);

            var getTableData = new GetTableData();

            getTableData = GetAllTableName(Program.SQLname, cutoffSheetName);
            if (getTableData.ContainSheetName)
            {
                for (int i = 0; i < getTableData.TableNumber; i++)
                {
                    // A table is kept as a candidate only if its name contains SheetName followed
                    // by the first two digits of the current year. temp111 tables and other bases
                    // do not match this pattern.
                    if (getTableData.TableNames[i].Contains(SheetName + DateTime.Now.ToString("yyyy_MM_dd").Substring(0, 2)))
                    {
                        dataTablesName.Add(getTableData.TableNames[i]);

                    }
                }
                // Candidates are visited in the order show tables returned them. Each one before
                // the cutoff name is dropped, and the loop stops at the cutoff, so the cutoff
                // table and every candidate listed after it remain.
                for (int i = 0; i < dataTablesName.Count; i++)
                {
                    if (dataTablesName[i] == cutoffSheetName)
                    {
                        break;
                    }
                    else
                    {
                        Program.logger.WriteLog("删除数据库：" + dataTablesName[i]);
                        DropTable(Program.SQLname, dataTablesName[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 获取table表的表名称
        /// </summary>
        /// <returns></returns>
        public static GetTableData GetAllTableName(string SQLname, string SheetName)
        {
            // Lists every table in the database, logged in as root, and sets ContainSheetName when
            // a name equals SheetName exactly. If the query fails, the result keeps its defaults:
            // false, a TableNumber of 0 and a null TableNames.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user=root;password={SQLrootPassword};database={SQLname};");

            GetTableData getTableData = new GetTableData();
            getTableData.ContainSheetName = false;

            try
            {
                mySqlConnection.Open();
                List<string> tableNames = new List<string>();
                string sql = "show tables";
                MySqlCommand command = new MySqlCommand(sql, mySqlConnection);
                MySqlDataReader rdr = command.ExecuteReader();
                if (rdr.HasRows)
                {
                    tableNames = new List<string>();
                    while (rdr.Read())
                    {
                        string tableName = rdr.GetString(0);

                        if (tableName == SheetName)
                        {
                            getTableData.ContainSheetName = true;
                        }
                        tableNames.Add(tableName);
                    }
                }
                getTableData.TableNames = tableNames;
                getTableData.TableNumber = tableNames.Count;
                rdr.Close();
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {

                Program.logger.WriteLog(ex.ToString() + "，获取所有表名失败");
                mySqlConnection.Close();
             
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }

            return getTableData;
        }

        /// <summary>
        /// 拷贝表格
        /// </summary>
        /// <returns></returns>
        public static bool CopyTable(string SQLname, string Sheetname, string OldSheetname)
        {
            // Appends every row of OldSheetname into Sheetname through INSERT ... SELECT with the
            // same column list on both sides. It returns true if the statement completes.
            bool ret = false;
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            List<string> fieldNames = new List<string>();

            try
            {
                // The list leaves out the ID column, so copied rows do not carry their ID values
                // over. If the lookup returns no names, the SQL is invalid and false is returned.
                fieldNames = GetTableFieldNameListFromMysql(SQLname, OldSheetname);   //OldSheetname，经常读取
                string myTableFieldNameListStr = string.Join(",", fieldNames.ToArray());
                mySqlConnection.Open();
                MySqlCommand command = new MySqlCommand($"INSERT INTO {Sheetname} ({myTableFieldNameListStr}) SELECT {myTableFieldNameListStr} FROM {OldSheetname}   " ,
                    mySqlConnection);
                command.CommandTimeout = 600000;
                command.ExecuteNonQuery();
                mySqlConnection.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "，拷贝表格失败" + Sheetname);
                mySqlConnection.Close();
                ret = false;
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// 拷贝表格
        /// </summary>
        public static bool CopyTableToday(string SQLname, string Sheetname, string OldSheetname, string Date)
        {
            // Works like CopyTable, but copies only the rows of OldSheetname whose 日期 equals Date.
            bool ret = false;
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            List<string> fieldNames = new List<string>();

            try
            {
                fieldNames = GetTableFieldNameListFromMysql(SQLname, OldSheetname);   //OldSheetname，经常读取
                string myTableFieldNameListStr = string.Join(",", fieldNames.ToArray());
                mySqlConnection.Open();
                MySqlCommand command = new MySqlCommand($"INSERT INTO {Sheetname} ({myTableFieldNameListStr}) SELECT {myTableFieldNameListStr} FROM {OldSheetname} where 日期=@Date  ",
                    mySqlConnection);
                command.Parameters.AddWithValue("@Date", Date);
                command.CommandTimeout = 600000;
                command.ExecuteNonQuery();
                mySqlConnection.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString() + "，拷贝表格失败" + Sheetname);
                mySqlConnection.Close();
                ret = false;
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// 拷贝表格
        /// </summary>
        /// <returns></returns>
        public static void CopyTable1(string SQLname, string Sheetname, string OldSheetname)
        {
            // Copies the rows through a file on the server. It exports OldSheetname with SELECT
            // INTO OUTFILE, then loads that file into Sheetname with LOAD DATA INFILE. Both files
            // are read and written by the server process on its own host.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            try
            {
                mySqlConnection.Open();
                //析出数据
                string filePath = @"c:\\mysql\\mysql.txt";
                // The path is a verbatim string, so each backslash stays doubled in the SQL text.
                // MySQL's literal escaping then reads each pair as one backslash.
                MySqlCommand exportCommand = new MySqlCommand($"select * from {OldSheetname} into outfile '{filePath}'",
               mySqlConnection);
                exportCommand.CommandTimeout = 600000;
                exportCommand.ExecuteNonQuery();

                //导入数据
                MySqlCommand importCommand = new MySqlCommand($"load data infile '{filePath}' into table {Sheetname}",
              mySqlConnection);
                importCommand.CommandTimeout = 600000;
                importCommand.ExecuteNonQuery();
                mySqlConnection.Close();

            }
            catch (Exception ex)
            {

                Program.logger.WriteLog(ex.ToString() + "，拷贝表格失败" + Sheetname);
                mySqlConnection.Close();
               
            }
            finally
            {
                if (mySqlConnection != null)
                    mySqlConnection.Dispose();

                // This check looks for mysql.txt relative to the process's working directory, not
                // at the server path used above.
                if (File.Exists("mysql.txt"))
                {
                    File.Delete("mysql.txt");
                }

            }
        }

        /// <summary>
        /// 获取实时数据有哪些天数
        /// </summary>
        /// <returns></returns>
        public static List<string> GetRealdataDate(string SQLname, string SheetName)
        {
            // Returns the distinct 日期 values of the table in the order the server returns them. It
            // returns an empty list on failure.
            List<string> dates = new List<string>();
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={SQLname};");

            try
            {
                mySqlConnection.Open();
                string sql = "select distinct 日期 from " + SheetName + ";";
                MySqlCommand command = new MySqlCommand(sql, mySqlConnection);
                MySqlDataReader rdr = command.ExecuteReader();

                if (rdr.HasRows)
                {
                    dates = new List<string>();
                    while (rdr.Read())
                    {
                        string date = rdr.GetString(0);
                        dates.Add(date);
                    }
                }
                mySqlConnection.Close();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("获取实时数据天数" + ex.ToString());
                mySqlConnection.Close();
             
            }

            return dates;
        }
        /// <summary>
        /// 删除表格
        /// </summary>
        /// <returns></returns>
        public static void DropTable(string SQLname, string SheetName)
        {
            // Drops the table, logged in as root, and writes the executed SQL to the log on
            // success. A failure is logged and not rethrown.
            MySqlConnection mySqlConnection = new MySqlConnection($"server={SQLhost};port=3306;user=root;password={SQLrootPassword};database={SQLname};");

            try
            {
                mySqlConnection.Open();
                string sql = $"drop table {SheetName}";
                MySqlCommand mySqlCommand = new MySqlCommand(sql, mySqlConnection);

                mySqlCommand.ExecuteNonQuery();
                mySqlConnection.Close();
                Program.logger.WriteLog(sql);
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog("丢弃表格失败：" + SheetName + ex.ToString());
                mySqlConnection.Close();
            }


        }
        #region 实时查询资产表所有设备配置信息
        /// <summary>
        /// 实时查询inverterconfig表所有设备配置信息
        /// </summary>
        /// <returns></returns>
        public static List<InverterConfig> GetInverterConfigs()
        {
            // Reads every inverterconfig row into an InverterConfig. Exceptions are not caught and
            // reach the caller, and the using blocks dispose the reader, command and connection.
            List<InverterConfig> configs = new List<InverterConfig>();

            using (MySqlConnection conn = new MySqlConnection($"server={SQLhost};port=3306;user=root;password={SQLrootPassword};database={Program.SQLname};"))
            {
                conn.Open();

                // The line breaks and spaces inside the SQL text are only whitespace to the
                // server.
                using (MySqlCommand cmd = new MySqlCommand(
                  "SELECT 设备名称, 设备类型, IP地址, 控制单元名称, 整流单元名称, \r\n                                 逆变器1名称, 逆变器2名称, 逆变器3名称, \r\n                                 逆变器4名称, 逆变器5名称, 逆变器6名称 \r\n                            FROM inverterconfig",
                  conn))
                {
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each of the six inverter-name columns fills one list slot, in order
                            // 1 to 6. A NULL column becomes "", because DBNull.ToString returns an
                            // empty string.
                            configs.Add(new InverterConfig
                            {
                                DeviceName = reader["设备名称"].ToString(),
                                DeviceType = reader["设备类型"].ToString(),
                                IpAddress = reader["IP地址"].ToString(),
                                ControlUnitName = reader["控制单元名称"].ToString(),
                                RectifierUnitName = reader["整流单元名称"].ToString(),
                                InverterNames = new List<string>
                                {
                                    reader["逆变器1名称"].ToString(),
                                    reader["逆变器2名称"].ToString(),
                                    reader["逆变器3名称"].ToString(),
                                    reader["逆变器4名称"].ToString(),
                                    reader["逆变器5名称"].ToString(),
                                    reader["逆变器6名称"].ToString()
                                }
                            });
                        }
                    }
                }
            }

            return configs;
        }

        #endregion
        #region 查询并删除资产表多余配置信息
        public static List<AssetRecord> GetAssetRecords()
        {
            // Reads the Id, device name, inverter name and IP address of every assetrecord row.
            // Exceptions reach the caller.
            var records = new List<AssetRecord>();

            using (MySqlConnection conn = new MySqlConnection($"server={SQLhost};port=3306;user=root;password={SQLrootPassword};database={Program.SQLname};"))
            {
                conn.Open();

                using (MySqlCommand cmd = new MySqlCommand(
                             "SELECT Id, 设备名称, 设备类型, 变频器名称, IP地址 FROM assetrecord",
                             conn))
                {
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            records.Add(new AssetRecord
                            {
                                Id = reader.GetInt32("Id"),
                                DeviceName = reader["设备名称"].ToString(),
                                InverterName = reader["变频器名称"].ToString(),
                                IpAddress = reader["IP地址"].ToString()
                            });
                        }
                    }
                }
            }

            return records;
        }
        /// <summary>
        /// Deletes the given records by Id inside one transaction, so either all the deletes are
        /// committed or, on any failure, all are rolled back and the exception is rethrown. An
        /// empty list commits an empty transaction. A duplicate Id deletes nothing the second time
        /// and raises no error.
        /// </summary>
        public static void DeleteAssetRecords(List<AssetRecord> records)
        {
            using (MySqlConnection conn = new MySqlConnection($"server={SQLhost};port=3306;user=root;password={SQLrootPassword};database={Program.SQLname};"))
            {
                conn.Open();
                using (MySqlTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        using (var cmd = new MySqlCommand(
                            "DELETE FROM assetrecord WHERE Id = @Id",
                            conn,
                            transaction))
                        {
                            // One typed parameter is declared once and given a new value per
                            // record, so the same command text runs once per Id.
                            cmd.Parameters.Add("@Id", MySqlDbType.Int32);

                            foreach (var record in records)
                            {
                                cmd.Parameters["@Id"].Value = record.Id;
                                cmd.ExecuteNonQuery();
                            }
                        }

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        #endregion
        #endregion
        #endregion              

        /// <summary>
        /// Result of GetAllTableName: whether the exact name was found, how many tables there are,
        /// and their names in show tables order.
        /// </summary>
        public struct GetTableData
        {
            /// <summary>
            /// 是否包含sheetname
            /// </summary>
            public bool ContainSheetName;
            /// <summary>
            /// 表格数量
            /// </summary>
            public int TableNumber;
            /// <summary>
            /// 表格名称列表
            /// </summary>
            public List<string> TableNames;
        }

        /// <summary>
        /// INVERTMETERS-MySQL数据中获取的最新日期和最久日期
        /// </summary>
        public struct MySQLReturnDate
        {
            /// <summary>
            /// 表格最新日期
            /// </summary>
            public string LastDay;
            /// <summary>
            /// 表格最久日期
            /// </summary>
            public string FirstDay;
            /// <summary>
            /// 两个日期相差天数
            /// </summary>
            public int DateDiff;
            /// <summary>
            /// The number of days after FirstDay that DelSQLRealData includes in its delete range.
            /// No method in this class sets it.
            /// </summary>
            public int DelDays;
        }

        #endregion
        #endregion
    }
}
