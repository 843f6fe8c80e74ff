/*
 * HTTP GET actions read inverter records from MySQL for one drive axis and return plain text:
 * semicolon-separated tables with a title line, comma-separated KPI summaries, or JSON arrays of
 * row objects. Nearly every action splits a "device:inverter" string at ':' and binds the two
 * parts as @axis1 and @axis2 against the 设备名称 and 变频器名称 columns. Each action then builds a SELECT,
 * fills a DataSet through MySqlDataAdapter and writes the rows in its own format. The table is
 * picked from taskId or axisType, often with a month suffix. The private helpers are shared across
 * the actions: isSafeName screens YearMonth before it joins a table name, addParam numbers the
 * parameters of IN lists, kpiColumns names the summarized columns, and nameArr maps the RealdataN
 * indexes to column names and titles. Failures inside each try block come back as text in the
 * response body, either the exception message or a fixed word, and not as an HTTP error status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using MySqlConnector;
using Newtonsoft.Json;

namespace InverterEdgeV4Core.Controllers
{
    /// <summary>
    /// Each public method is reached at ChartData/&lt;methodName&gt;. The query-string values bind
    /// to the parameters by name, and the string it returns is sent as the response body.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    public class ChartDataController : Controller
    {
        // GET
        [HttpGet]
        public string readRealData1(int taskId, string axisName, string axisType, int sysLan, int realDataNum)
        {
            // readRealData1 returns up to the newest 1000 rows of the current month's table for
            // one axis. The columns come from the request. The suffix from currentYearMonth has
            // the shape yyyy_MM, so the table read is realdata, realdata_alm, realdata_slm or
            // realdata_blm with that suffix appended.
            string strDateName = currentYearMonth();
            StringBuilder strBuilder = new StringBuilder();
            string axis1 = "", axis2 = "";
            int i = 0;
            // axisName is expected as device:inverter. Parts after a second colon are ignored.
            // Without any colon, axisParts[1] throws IndexOutOfRangeException here, before the try
            // block, so the error reaches the framework instead of being returned as text.
            var axisParts = axisName.Split(':');
            axis1 = axisParts[0];
            axis2 = axisParts[1];

            // The table family is chosen by substring tests in a fixed order: ALM, then SLM, then
            // BLM, else the unsuffixed realdata table with the MM column names. A value that
            // contains both "ALM" and "BLM" takes the ALM branch because it is tested first.
            string taskType = axisType;

            string strConn = WebConStr.GetConnStr();
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            string sqlText = "";
            string columnNameStr = "";
            int columnId = 0;

            // Id, 日期 and 时间 always lead the column list. The three fixed entries of the title line
            // later line up with these first three result columns.
            columnNameStr = "SELECT Id,日期,时间,";
            if (taskType.Contains("ALM"))
            {
                // The loop reads the query keys Realdata1 to RealdataN, where N is realDataNum.
                // Each value is a row index into nameArr, and column 0 of that row is the SQL
                // column name. For example, realDataNum=2 with Realdata1=0 and Realdata2=3 gives
                // "SELECT Id,日期,时间,网侧频率,直流母线电压".
                for (i = 0; i < realDataNum; i++)
                {
                    columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                    // An index past the last row of columnNameALM throws IndexOutOfRangeException.
                    // This runs outside the try block, so a bad RealdataN value does not come back
                    // as text.
                    columnNameStr += nameArr.columnNameALM[columnId, 0];
                    if (i < realDataNum - 1)
                        columnNameStr += ",";
                }
                // Only names taken from nameArr and the server-made month suffix enter the SQL
                // text. The two axis values are bound as parameters. ORDER BY ID DESC LIMIT 1000
                // keeps the 1000 highest Ids, which are reversed into ascending order further
                // down.
                sqlText = columnNameStr + " FROM realdata_alm" + strDateName +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }
            else if (taskType.Contains("SLM"))
            {
                // The SLM branch repeats the ALM steps with columnNameSLM, which has nine rows, so
                // valid indexes are 0 to 8.
                for (i = 0; i < realDataNum; i++)
                {
                    columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                    columnNameStr += nameArr.columnNameSLM[columnId, 0];
                    if (i < realDataNum - 1)
                        columnNameStr += ",";
                }
                // The table is realdata_slm plus the current-month suffix, with the same filter,
                // order and limit as the ALM branch.
                sqlText = columnNameStr + " FROM realdata_slm" + strDateName +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }
            else if (taskType.Contains("BLM"))
            {
                // The BLM branch repeats the same steps with columnNameBLM, which has three rows,
                // so valid indexes are 0 to 2.
                for (i = 0; i < realDataNum; i++)
                {
                    columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                    columnNameStr += nameArr.columnNameBLM[columnId, 0];
                    if (i < realDataNum - 1)
                        columnNameStr += ",";
                }
                // The table is realdata_blm plus the current-month suffix.
                sqlText = columnNameStr + " FROM realdata_blm" + strDateName +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }
            else
            {
                // Every axisType that contains none of the three markers lands here and uses
                // columnNameMM, whose valid indexes are 0 to 21.
                for (i = 0; i < realDataNum; i++)
                {
                    columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                    columnNameStr += nameArr.columnNameMM[columnId, 0];
                    if (i < realDataNum - 1)
                        columnNameStr += ",";
                }
                // This branch uses the table realdata plus the suffix, with no family infix.
                sqlText = columnNameStr + " FROM realdata" + strDateName +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }

            // From here on, a database or formatting failure is caught, and its message becomes
            // the whole response body.
            try
            {
                mySqlCon.Open();
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlText, mySqlCon);
                adapter.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                adapter.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                // The connection is closed as soon as the DataSet holds the rows. The using
                // declaration still disposes it when the method returns.
                mySqlCon.Close();

                // One SELECT fills exactly one table, so Tables[0] holds the whole result.
                int columnCounter = ds.Tables[0].Columns.Count;
                int rowCounter = ds.Tables[0].Rows.Count;

                // An empty result returns "no Data" without a title line.
                if (rowCounter <= 0)
                {
                    strBuilder.Append("no Data");
                }
                else
                {
                    string titleStr = "";
                    // sysLan 0 selects the Chinese labels and any other value the English ones for
                    // the three fixed titles. The per-column titles below index nameArr by sysLan,
                    // so only 0 and 1 are valid there. A value of 2 throws inside the try block,
                    // and the exception message is returned.
                    if (sysLan == 0)
                        titleStr = "ID;日期;时间;";
                    else
                        titleStr = "ID;Date;Time;";

                    // The title pass takes the same branch as the SQL pass and re-reads the same
                    // RealdataN keys. This keeps title n paired with result column n+3.
                    if (taskType.Contains("ALM"))
                    {
                        for (i = 0; i < realDataNum; i++)
                        {
                            columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                            // The titles arrays have the same row order as the columnName arrays,
                            // so the same columnId gives the label of the column selected above.
                            titleStr += nameArr.titlesALM[columnId, sysLan];
                            if (i < realDataNum - 1)
                                titleStr += ";";
                        }
                    }
                    else if (taskType.Contains("SLM"))
                    {
                        for (i = 0; i < realDataNum; i++)
                        {
                            columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                            titleStr += nameArr.titlesSLM[columnId, sysLan];
                            if (i < realDataNum - 1)
                                titleStr += ";";
                        }
                    }
                    else if (taskType.Contains("BLM"))
                    {
                        for (i = 0; i < realDataNum; i++)
                        {
                            columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                            titleStr += nameArr.titlesBLM[columnId, sysLan];
                            if (i < realDataNum - 1)
                                titleStr += ";";
                        }
                    }
                    else
                    {
                        for (i = 0; i < realDataNum; i++)
                        {
                            columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                            titleStr += nameArr.titlesMM[columnId, sysLan];
                            if (i < realDataNum - 1)
                                titleStr += ";";
                        }
                    }

                    strBuilder.Append(titleStr);
                    strBuilder.Append("\r\n");

                    // Rows arrived newest first. Walking ks down from the last index writes them
                    // oldest first. For example, Ids fetched as 500, 499, 498 are written as 498,
                    // 499, 500. Nothing follows the final row, because the line break is skipped
                    // when ks reaches 0.
                    for (int ks = rowCounter - 1; ks >= 0; ks--)
                    {
                        for (int kl = 0; kl < columnCounter; kl++)
                        {
                            // Append(object) writes each value's ToString form in the current
                            // culture, and a database NULL (DBNull) writes nothing between the
                            // separators.
                            strBuilder.Append(ds.Tables[0].Rows[ks][kl]);
                            if (kl != columnCounter - 1)
                                strBuilder.Append(";");
                        }
                        if (ks != 0)
                            strBuilder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is appended after any text already built, so a failure part way
                // through returns the partial output followed by the message.
                strBuilder.Append(ex.Message);
            }
            // The result is one string: a title line and data lines separated by CRLF, with no
            // trailing line break.
            return strBuilder.ToString();
        }

        //GET
        [HttpGet]
        public string readRealBigData1(
            int taskId,
            string axisName,
            string YearMonth,
            string tDay,
            int openId,
            int endId,
            int tHour,
            int openHour,
            int endHour,
            int sysLan,
            ushort AIDI,
            int realDataNum)
        {
            // YearMonth is appended to a table name, so it must pass isSafeName, which allows only
            // letters, digits and '_'. A null value passes, and string concatenation then adds
            // nothing to the table name.
            if (!isSafeName(YearMonth))
                return "no Data";

            // The hour span counts both ends, so openHour 8 and endHour 11 make four hours. An
            // endHour below openHour is rejected.
            if ((endHour - openHour + 1) <= 0)
                return "Wrong Hour";

            // endId below openId is rejected. Equal ids give a window of the single Id openId.
            int sumOfIds = endId - openId;
            if (sumOfIds < 0)
                return "Wrong Ids";

            // The id range is divided evenly across the hours and rounded up. For example, openId
            // 1000, endId 1240 and hours 8 to 11 give 240/4 = 60 ids per hour, and tHour 10 then
            // asks for Id 1120 to 1180. A remainder raises the step, so 250 ids over 4 hours gives
            // 63.
            double exactIdsPerHour = Convert.ToDouble(sumOfIds) / Convert.ToDouble(endHour - openHour + 1);
            int idsPerHour = Convert.ToInt32(Math.Ceiling(exactIdsPerHour));

            // BETWEEN includes both ends, so each window holds idsPerHour + 1 ids and shares its
            // last id with the next hour's first. tHour is not checked against the hour range, so
            // an out-of-range hour yields ids outside openId..endId.
            int objOpenId = openId + idsPerHour * (tHour - openHour);
            int objEndId = objOpenId + idsPerHour;

            string columnNameStr = "";
            string titles = "";

            int columnId = 0;

            // numData collects the 1-based channel numbers that are set in AIDI, stored as boxed
            // ints.
            ArrayList numData = new ArrayList();
            StringBuilder rparastr = new StringBuilder();
            StringBuilder datafields = new StringBuilder();

            // AIDI is a 16-bit mask in which bit i selects channel i+1. For example, AIDI 5 has
            // bits 0 and 2 set, so numData holds 1 and 3, datafields becomes "data1,data3" and
            // rparastr becomes the para1 and para3 query values joined by ';'.
            if (AIDI > 0)
            {
                for (int i = 0; i < 16; i++)
                {
                    // The loop stops at 16 because a ushort has no higher bits.
                    if ((AIDI & (1 << i)) > 0)
                    {
                        numData.Add(i + 1);
                    }
                }
                for (int i = 0; i < numData.Count; i++)
                {
                    datafields.Append("data" + numData[i].ToString());
                    // The para values are copied as given into the title line and never into the
                    // SQL. Only the dataN column names, built from numbers, go into the query.
                    rparastr.Append(HttpContext.Request.Query["para" + numData[i].ToString()].ToString());

                    if (i != numData.Count - 1)
                    {
                        datafields.Append(',');
                        rparastr.Append(';');
                    }
                }
            }
            else
            {
                // The user-defined table needs at least one selected channel. The other taskIds
                // ignore AIDI completely.
                if (taskId == 21)
                {
                    return "no Data";
                }
            }

            columnNameStr = "SELECT Id,日期,时间,";
            // The title line starts with the three fixed columns in the language chosen by sysLan,
            // where 0 is Chinese and anything else is English.
            titles = sysLan == 0 ? "Id;日期;时间;" : "Id;Date;Time;";

            string sourceTable = null;
            // taskId picks the table family. 10 reads realdata_blm, 11 reads realdata with the MM
            // names, 12 reads realdata_alm, 13 reads realdata_slm and 21 reads userdefined, each
            // followed by YearMonth. Any other id returns "no Data" before the database is
            // touched.
            switch (taskId)
            {
                case 10:
                    // Columns and titles are built in one loop. The last title ends with CRLF
                    // instead of ';', so titles already carries its line break when the rows are
                    // appended after it.
                    for (int i = 0; i < realDataNum; i++)
                    {
                        columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                        columnNameStr += nameArr.columnNameBLM[columnId, 0];
                        titles += nameArr.titlesBLM[columnId, sysLan];
                        if (i < realDataNum - 1)
                        {
                            columnNameStr += ",";
                            titles += ";";
                        }
                        else
                            titles += "\r\n";
                    }
                    // At this point sourceTable holds a complete SELECT without its WHERE clause,
                    // and the WHERE is added further down.
                    sourceTable = columnNameStr + " FROM realdata_blm" + YearMonth;
                    break;

                case 11:
                    for (int i = 0; i < realDataNum; i++)
                    {
                        columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                        columnNameStr += nameArr.columnNameMM[columnId, 0];
                        titles += nameArr.titlesMM[columnId, sysLan];
                        if (i < realDataNum - 1)
                        {
                            columnNameStr += ",";
                            titles += ";";
                        }
                        else
                            titles += "\r\n";
                    }
                    // taskId 11 uses columnNameMM and titlesMM, so its RealdataN indexes run from
                    // 0 to 21.
                    sourceTable = columnNameStr + " FROM realdata" + YearMonth;
                    break;

                case 12:
                    for (int i = 0; i < realDataNum; i++)
                    {
                        columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                        columnNameStr += nameArr.columnNameALM[columnId, 0];
                        titles += nameArr.titlesALM[columnId, sysLan];
                        if (i < realDataNum - 1)
                        {
                            columnNameStr += ",";
                            titles += ";";
                        }
                        else
                            titles += "\r\n";
                    }
                    // taskId 12 uses the ALM tables, so its indexes run from 0 to 10.
                    sourceTable = columnNameStr + " FROM realdata_alm" + YearMonth;
                    break;

                case 13:
                    for (int i = 0; i < realDataNum; i++)
                    {
                        columnId = Convert.ToInt32(Request.Query["Realdata" + (i + 1).ToString()]);
                        columnNameStr += nameArr.columnNameSLM[columnId, 0];
                        titles += nameArr.titlesSLM[columnId, sysLan];
                        if (i < realDataNum - 1)
                        {
                            columnNameStr += ",";
                            titles += ";";
                        }
                        else
                            titles += "\r\n";
                    }
                    // taskId 13 uses the SLM tables, so its indexes run from 0 to 8.
                    sourceTable = columnNameStr + " FROM realdata_slm" + YearMonth;
                    break;

                case 21:
                    // For the user-defined table, both the column list and the titles come from
                    // the AIDI-derived lists. The titles built so far are replaced, and
                    // realDataNum is not used.
                    sourceTable = $"SELECT Id,日期,时间,{datafields} FROM userdefined" + YearMonth;
                    if (sysLan == 0)
                        titles = $"Id;日期;时间;{rparastr}\r\n";
                    else
                        titles = $"Id;Date;Time;{rparastr}\r\n";
                    break;

                default:
                    return "no Data";
            }

            var builder = new StringBuilder();
            // axisName must hold a colon, as in device:inverter. Without one, reading axisParts[1] throws
            // outside the try block.
            var axisParts = axisName.Split(':');
            string axis1 = axisParts[0];
            string axis2 = axisParts[1];

            string strConn = WebConStr.GetConnStr();
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            // The two Id bounds are ints formatted straight into the SQL, while the axis values
            // stay parameters. There is no LIMIT, so the window size alone decides how many rows
            // come back, in ascending Id order.
            string sqlStr = $"{sourceTable} WHERE 设备名称=@axis1 AND 变频器名称=@axis2 AND Id BETWEEN {objOpenId} AND {objEndId} ORDER BY ID";

            try
            {
                mySqlCon.Open();
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlStr, mySqlCon);
                // CommandTimeout is raised to 600 seconds so that wide Id windows on large monthly
                // tables can finish.
                adapter.SelectCommand.CommandTimeout = 600;
                adapter.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                adapter.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                mySqlCon.Close();

                int columnCounter = ds.Tables[0].Columns.Count;
                int rowCounter = ds.Tables[0].Rows.Count;
                // Zero rows gives "no Data" with no title line.
                if (rowCounter == 0)
                {
                    builder.Append("no Data");
                }
                else
                {
                    // The rows are written in query order, ascending by Id, right after the title
                    // line, which already ends with CRLF.
                    builder.Append(titles);
                    for (int i = 0; i < rowCounter; i++)
                    {
                        for (int j = 0; j < columnCounter; j++)
                        {
                            builder.Append(ds.Tables[0].Rows[i][j]);
                            if (j != columnCounter - 1) builder.Append(";");
                        }
                        if (i != rowCounter - 1) builder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                // Database errors, including a missing monthly table, come back as the exception
                // message.
                builder.Append(ex.Message);
            }
            return builder.ToString();
        }

        //GET
        [HttpGet]
        public string readRealData0(string axisName, string axisType, int sysLan)
        {
            // readRealData0 returns up to the newest 1000 rows of a fixed column set from the
            // temp111 tables, using the same axisType substring tests as readRealData1.
            string strDateName = currentYearMonth();

            StringBuilder strBuilder = new StringBuilder();
            string axis1 = "";
            string axis2 = "";

            // As in the other actions, axisName without a colon throws here, outside the try
            // block.
            var axisParts = axisName.Split(':');
            axis1 = axisParts[0];
            axis2 = axisParts[1];

            string taskType = axisType;
            string strConn = WebConStr.GetConnStr();
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);
            string sqlText = "";

            // Each family has a fixed column list, so nothing from the request besides the two
            // axis values reaches the query.
            if (taskType.Contains("ALM"))
            {
                // ALM and SLM select the same four measured columns from their own temp111 tables.
                sqlText = "SELECT Id,日期,时间,网侧频率,实际电流,实际功率,直流母线电压 FROM realdata_almtemp111" +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }
            else if (taskType.Contains("SLM"))
            {
                sqlText = "SELECT Id,日期,时间,网侧频率,实际电流,实际功率,直流母线电压 FROM realdata_slmtemp111" +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }
            else if (taskType.Contains("BLM"))
            {
                // BLM selects only the control word, the status word and the DC link voltage.
                sqlText = "SELECT Id,日期,时间,控制字,状态字,直流母线电压 FROM realdata_blmtemp111" +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }
            else
            {
                // Every other axisType reads realdatatemp111 with eleven columns, eight of them
                // after the three fixed ones.
                sqlText = "SELECT Id,日期,时间,速度给定值,速度实际值,转矩给定,转矩实际值,实际电流,实际功率,直流母线电压,状态 FROM realdatatemp111" +
                          " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1000";
            }

            try
            {
                mySqlCon.Open();
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlText, mySqlCon);
                adapter.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                adapter.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                mySqlCon.Close();

                int columnCounter = ds.Tables[0].Columns.Count;
                int rowCounter = ds.Tables[0].Rows.Count;
                // An empty result returns "no Data" without titles.
                if (rowCounter <= 0)
                {
                    strBuilder.Append("no Data");
                }
                else
                {
                    // The title tests mirror the SQL tests, but they add a DCM case. A DCM
                    // axisType still reads realdatatemp111 through the else branch above and gets
                    // a title line with the same eleven entries, differing in one label.
                    if (taskType.Contains("ALM"))
                    {
                        if (sysLan == 0)
                            strBuilder.Append("ID;日期;时间;网侧频率(Hz);实际电流(A);实际功率(kW);直流母线电压(V)");
                        else
                            strBuilder.Append("ID;Date;Time;Input Frequency(Hz);Motor Current(A);Active Power(kW);DC Link Voltage(V)");
                    }
                    else if (taskType.Contains("SLM"))
                    {
                        if (sysLan == 0)
                            strBuilder.Append("ID;日期;时间;网侧频率(Hz);实际电流(A);实际功率(kW);直流母线电压(V)");
                        else
                            strBuilder.Append("ID;Date;Time;Input Frequency(Hz);Motor Current(A);Active Power(kW);DC Link Voltage(V)");
                    }
                    else if (taskType.Contains("BLM"))
                    {
                        if (sysLan == 0)
                            strBuilder.Append("ID;日期;时间;控制字;状态字;直流母线电压(V)");
                        else
                            strBuilder.Append("ID;Date;Time;Control Word;Status Word;DC Link Voltage(V)");
                    }
                    else if (taskType.Contains("DCM"))
                    {
                        // The DCM title matches the realdatatemp111 columns one-to-one in count,
                        // so the header stays aligned with the row values.
                        if (sysLan == 0)
                            strBuilder.Append("ID;日期;时间;速度给定值(rpm);速度实际值(rpm);转矩给定值(Nm);转矩实际值(Nm);实际电流(A);实际功率(kW);进线电压(V);变频器状态");
                        else
                            strBuilder.Append("ID;Date;Time;Speed Setpoint(rpm);Actual Speed(rpm);Torque Setpoint(Nm);Acutal Torque(Nm);Motor Current(A);Active Power(kW);Line Voltage(V);Inverter Status");
                    }
                    else
                    {
                        if (sysLan == 0)
                            strBuilder.Append("ID;日期;时间;速度给定值(rpm);速度实际值(rpm);转矩给定值(Nm);转矩实际值(Nm);实际电流(A);实际功率(kW);直流母线电压(V);变频器状态");
                        else
                            strBuilder.Append("ID;Date;Time;Speed Setpoint(rpm);Actual Speed(rpm);Torque Setpoint(Nm);Acutal Torque(Nm);Motor Current(A);Active Power(kW);DC Link Voltage(V);Inverter Status");
                    }

                    strBuilder.Append("\r\n");

                    // As in readRealData1, the rows are written oldest first by walking the
                    // newest-first result backwards.
                    for (int ks = rowCounter - 1; ks >= 0; ks--)
                    {
                        for (int kl = 0; kl < columnCounter; kl++)
                        {
                            strBuilder.Append(ds.Tables[0].Rows[ks][kl]);
                            if (kl != columnCounter - 1)
                                strBuilder.Append(";");
                        }
                        if (ks != 0)
                            strBuilder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                strBuilder.Append(ex.Message);
            }
            return strBuilder.ToString();
        }

        //GET
        [HttpGet]
        public string readRealData(int taskId, string axisName, string tDay)
        {
            // readRealData returns one day's rows for an axis from a table without a month suffix.
            // taskId picks the SELECT, a Chinese-only title line and the table used for the Id
            // lookup.
            string sqlStr, titles, sourcesTable;
            switch (taskId)	
            {
                // taskId 10 reads realdata_blm, whose three measured columns match three title
                // entries after the fixed ones.
                case 10:
                    sqlStr = "SELECT Id,日期,时间,控制字,状态字,直流母线电压 FROM realdata_blm";
                    titles = "ID;日期;时间;控制字;状态字;直流母线电压\r\n";
                    sourcesTable = "realdata_blm";
                    break;

                // taskId 11 reads realdata with eight measured columns and an eight-entry title
                // tail.
                case 11:
                    sqlStr = "SELECT Id,日期,时间,速度给定值,速度实际值,转矩给定,转矩实际值,实际电流,实际功率,直流母线电压,状态 FROM realdata";
                    titles = "ID;日期;时间;速度给定值(rpm);速度实际值(rpm);转矩给定值(Nm);转矩实际值(Nm);电流实际值（A);实际功率(kW);直流母线电压(V);变频器状态\r\n";
                    sourcesTable = "realdata";
                    break;

                case 12:
                    sqlStr = "SELECT Id,日期,时间,实际功率,实际电流,网侧频率,直流母线电压 FROM realdata_alm";
                    titles = "Id;日期;时间;有功功率实际值;输入电流实际值;网侧频率;直流母线电压\r\n";
                    sourcesTable = "realdata_alm";
                    break;

                case 13:
                    sqlStr = "SELECT Id,日期,时间,实际功率,实际电流,网侧频率,直流母线电压 FROM realdata_slm";
                    titles = "Id;日期;时间;有功功率实际值;输入电流实际值;进线电压瞬时值;直流母线电压\r\n";
                    sourcesTable = "realdata_slm";
                    break;

                default:
                    return "no Data";

            }

            StringBuilder strBuilder	= new StringBuilder();
            string axis1="",axis2="";
            var axisParts = axisName.Split (':');
            axis1 = axisParts[0]; 
            axis2 = axisParts[1];			

            string strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串		
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            // The day is found in three steps. The first query gets the smallest Id whose 日期
            // equals tDay, the second gets the largest, and the third fetches the axis rows in
            // that Id range. For example, day rows with Ids 300 to 900 lead to BETWEEN 300 AND
            // 900, and the WHERE clause then drops the rows of other axes in that range.
            string sqlText = "SELECT Id FROM " + sourcesTable +
                " WHERE 日期=@tDay ORDER BY Id LIMIT 1";
            try
            {
                // The same connection object is opened and closed around each of the three fills,
                // because each Fill here runs on an open connection that is then closed.
                mySqlCon.Open();
                MySqlDataAdapter mySqlDaObj = new MySqlDataAdapter(sqlText, mySqlCon);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@tDay", tDay);
                DataSet mySqlDs = new DataSet();
                mySqlDaObj.Fill(mySqlDs);
                mySqlCon.Close();

                int rowCounter = mySqlDs.Tables[0].Rows.Count;
                if (rowCounter <= 0)
                {
                    strBuilder.Append("no Data");
                }
                else
                {
                    // Id is converted to int, which bounds the range values that can be formatted
                    // into the SQL below.
                    int minID = Convert.ToInt32(mySqlDs.Tables[0].Rows[0][0]);

                    sqlText = "SELECT Id FROM " + sourcesTable +
                        " WHERE 日期=@tDay ORDER BY Id DESC LIMIT 1";

                    // The second lookup runs only when the first found a row for the day, so it
                    // finds at least that row.
                    mySqlCon.Open();
                    MySqlDataAdapter mySqlDaObj2 = new MySqlDataAdapter(sqlText, mySqlCon);
                    mySqlDaObj2.SelectCommand.Parameters.AddWithValue("@tDay", tDay);
                    DataSet mySqlDs2 = new DataSet();
                    mySqlDaObj2.Fill(mySqlDs2);
                    mySqlCon.Close();

                    int rowCounte2 = mySqlDs2.Tables[0].Rows.Count;
                    // The Id lookups filter on the date only, not on the axis. The range can
                    // therefore include other axes' rows, and the final query removes them.
                    int maxID = Convert.ToInt32(mySqlDs2.Tables[0].Rows[0][0]);

                    // minID and maxID come from the database as ints and are written into the SQL
                    // text. The axis values are bound as parameters.
                    sqlText = $"{sqlStr} WHERE 设备名称=@axis1 AND 变频器名称=@axis2 AND Id BETWEEN {minID} AND {maxID} ORDER BY ID";

                    mySqlCon.Open();
                    MySqlDataAdapter mySqlDaObj3 = new MySqlDataAdapter(sqlText, mySqlCon);
                    // The day range can be large, so this fill gets the 600-second timeout.
                    mySqlDaObj3.SelectCommand.CommandTimeout = 600;
                    mySqlDaObj3.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                    mySqlDaObj3.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                    DataSet mySqlDs3 = new DataSet();
                    mySqlDaObj3.Fill(mySqlDs3);
                    mySqlCon.Close();

                    // The title line is written before the row count is checked, so a day with no
                    // rows for this axis returns the titles alone instead of "no Data".
                    strBuilder.Append(titles);

                    int columnCounter = mySqlDs3.Tables[0].Columns.Count;
                    // rowCounter is reused for the final result, and from here on it counts the
                    // axis rows, not the lookup result.
                    rowCounter = mySqlDs3.Tables[0].Rows.Count;
                    for (int i = 0; i < rowCounter; i++)
                    {
                        for (int j = 0; j < columnCounter; j++)
                        {
                            strBuilder.Append(mySqlDs3.Tables[0].Rows[i][j]);
                            if (j != columnCounter - 1)
                                strBuilder.Append(";");
                        }
                        if (i != rowCounter - 1) strBuilder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure returns the fixed text "noNewData!", and the exception message is
                // not sent.
                string exInfo = ex.Message;
                strBuilder.Append("noNewData!");
            }
            return strBuilder.ToString();
        }

        //GET
        [HttpGet]
        public string readRealBigData(int taskId, string axisName, string YearMonth, string tDay, int openId, int endId, int tHour, int openHour, int endHour, int sysLan, ushort AIDI)
        {
            // readRealBigData uses the same validation and hourly Id window as readRealBigData1.
            // The difference is that each taskId has a fixed column set and title line, and no
            // RealdataN keys are used.
            if (!isSafeName(YearMonth))
                return "no Data";

            if ((endHour - openHour + 1) <= 0)
                return "Wrong Hour";

            int sumOfIds = endId - openId;
            if (sumOfIds < 0) 
                return "Wrong Ids";

            // As another example, ids 0 to 100 over hours 0 to 2 give 100/3 = 33.3, rounded up to
            // 34. tHour 2 then asks for Ids 68 to 102, so rounding up can push the last window
            // past endId.
            double exactIdsPerHour = Convert.ToDouble(sumOfIds) / Convert.ToDouble(endHour - openHour + 1);
            int idsPerHour = Convert.ToInt32(Math.Ceiling(exactIdsPerHour));

            // The window start moves one step of idsPerHour for each hour past openHour. The end
            // is one step further.
            int objOpenId = openId + idsPerHour * (tHour - openHour);
            int objEndId = objOpenId + idsPerHour;
            string titles = "";

            ArrayList  numData = new ArrayList();
            StringBuilder rparastr = new StringBuilder();
            StringBuilder datafields = new StringBuilder();

            // The AIDI bits select the userdefined channels exactly as in readRealBigData1. Bit i
            // maps to data(i+1) and to the query value para(i+1).
            if (AIDI > 0)
            {
                for (int i = 0; i < 16; i++)
                {
                    if((AIDI & (1 << i)) > 0)
                    {
                        numData.Add(i+1);
                       
                    }
                }

                // The column list and the title text use the same order and the same ';' or ','
                // separators, so title n names column n+3.
                for (int j = 0; j < numData.Count; j++)
                {
                    datafields.Append("data" + numData[j].ToString());
                    rparastr.Append(HttpContext.Request.Query["para" + numData[j].ToString()].ToString());

                    if (j != numData.Count - 1)
                    {
                        datafields.Append(',');
                        rparastr.Append(';');
                    }
                }
            }
            else
            {
                // Without any AIDI bit, taskId 21 has no columns to select and returns "no Data".
                // Other taskIds continue.
                if(taskId == 21)
                    return "no Data";
            }

            string sourceTable = null;

            // These ids are the same as in readRealBigData1: 10 BLM, 11 MM, 12 ALM, 13 SLM, 21
            // userdefined. Each title string ends with CRLF.
            switch (taskId)
            {
                case 10:
                    // In both languages the title count equals the selected column count. For
                    // example, taskId 10 has six columns and six titles.
                    sourceTable = "SELECT Id,日期,时间,控制字,状态字,直流母线电压 FROM realdata_blm" + YearMonth;
                    if (sysLan == 0)
                        titles = "ID;日期;时间;控制字;状态字;直流母线电压(V)\r\n";
                    else
                        titles = "ID;Date;Time;STW;ZSW;Vdc(V)\r\n";
                    break;

                case 11:
                    sourceTable = "SELECT Id,日期,时间,速度给定值,速度实际值,转矩给定,转矩实际值,实际电流,实际功率,直流母线电压,状态 FROM realdata" + YearMonth;
                    if (sysLan == 0)
                        titles = "ID;日期;时间;速度给定值(rpm);速度实际值(rpm);转矩给定值(Nm);转矩实际值(Nm);电流实际值(A);实际功率(kW);直流母线电压(V);变频器状态\r\n";
                    else
                        titles = "ID;Date;Time;Setpoint(rpm);Speed(rpm);Torque*(Nm);Torque(Nm);I(A);P(kW);Vdc(V);Status\r\n";
                    break;

                case 12:
                    sourceTable = "SELECT Id,日期,时间,实际功率,实际电流,网侧频率,直流母线电压 FROM realdata_alm" + YearMonth;
                    if (sysLan == 0)
                        titles = "Id;日期;时间;有功功率实际值(kW);输入电流实际值(A);网侧频率(Hz);直流母线电压(V)\r\n";
                    else
                        titles = "Id;Date;Time;P(kW);I_grid(A);f_grid(Hz);Vdc(V)\r\n";
                    break;

                case 13:
                    sourceTable = "SELECT Id,日期,时间,实际功率,实际电流,网侧频率,直流母线电压 FROM realdata_slm" + YearMonth;
                    if (sysLan == 0)
                        titles = "Id;日期;时间;有功功率实际值(kW);输入电流实际值(A);网侧频率(Hz);直流母线电压(V)\r\n";
                    else
                        titles = "Id;Date;Time;P(kW);I_grid(A);f_grid(Hz);Vdc(V)\r\n";
                    break;

                case 21:
                    // The userdefined SELECT splices in datafields, which holds only "dataN" names
                    // built from bit positions.
                    sourceTable = $"SELECT Id,日期,时间,{datafields} FROM userdefined" + YearMonth;
                    if (sysLan == 0)
                        titles = $"Id;日期;时间;{rparastr}\r\n";
                    else
                        titles = $"Id;Date;Time;{rparastr}\r\n";
                    break;

                default:
                    return "no Data";
            }

            var builder = new StringBuilder();

            var axisParts = axisName.Split(':');
            string axis1 = axisParts[0];
            string axis2 = axisParts[1];

            string strConn = WebConStr.GetConnStr();
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            // The Id bounds are computed ints written into the SQL. There is no LIMIT, so the
            // hourly window decides the size of the result.
            string sqlStr = $"{sourceTable} WHERE 设备名称=@axis1 AND 变频器名称=@axis2 AND Id BETWEEN {objOpenId} AND {objEndId} ORDER BY ID";

            try
            {
                mySqlCon.Open();
                MySqlDataAdapter mySqlDaObj = new MySqlDataAdapter(sqlStr, mySqlCon);
                mySqlDaObj.SelectCommand.CommandTimeout = 600;
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                DataSet mySqlDs = new DataSet();
                mySqlDaObj.Fill(mySqlDs);
                mySqlCon.Close();

                int columnCounter = mySqlDs.Tables[0].Columns.Count;
                int rowCounter = mySqlDs.Tables[0].Rows.Count;
                // An empty window returns "no Data" without titles.
                if (rowCounter == 0)
                {
                    builder.Append("no Data");
                }
                else
                {
                    // Rows follow the title line in ascending Id order, with CRLF between rows and
                    // none after the last.
                    builder.Append(titles);
                    for (int i = 0; i < rowCounter; i++)
                    {
                        for (int j = 0; j < columnCounter; j++)
                        {
                            builder.Append(mySqlDs.Tables[0].Rows[i][j]);
                            if (j != columnCounter - 1)
                                builder.Append(";");
                        }
                        if (i != rowCounter - 1) builder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                builder.Append(ex.Message);
            }
            return builder.ToString();
        }

        //GET
        [HttpGet]
        public string readTraceData(int taskId, string axisName, string YearMonth, string tDay, int openId, int endId, int sysLan) 
        {
            // readTraceData returns the fault-record rows of one axis whose Id lies in openId to
            // endId, from a fault-record table for the month in YearMonth.
            if (!isSafeName(YearMonth))
                return "no Data";

            string titles, sqlText;

            // taskId 14 reads infeedfaultrecord and 15 reads inverterfaultrecord, each with
            // YearMonth appended. Other ids return "no Data".
            switch(taskId)
            {
                case 14:
                    // SELECT * returns the table's columns in table order. The thirteen titles
                    // below are written to match that order, starting with Id, the two name
                    // columns, 日期 and 时间.
                    sqlText = "SELECT * FROM infeedfaultrecord" + YearMonth;

                    // These title entries are also the column names that kpiColumns looks up.
                    // Renaming a table column therefore affects both the header and the KPI
                    // output.
                    if(sysLan==0)
                        titles = "Id;设备名称;变频器名称;日期;时间;进线频率r66;实际功率r82;实际无功电流r76;直流母线电压r70;实际电流r68;输入电压r72" +
                            ";U1_U2电压r3661;U2_U3电压r3662\r\n";
                    else
                        titles = "Id;Device Name;Inverter Name;Date;Time;fgrid_r66;P_r82;Ireact_r76;Vdc_r70;I_r68;Ugrid_r72" +
                             ";Uuv_r3661;Uvw_r3662\r\n"; 
                    break;

                case 15:
                    // The inverter table's titles name eight measured columns after the five
                    // leading columns.
                    sqlText = "SELECT * FROM inverterfaultrecord" + YearMonth;

                    if (sysLan == 0)
                        titles = "Id;设备名称;变频器名称;日期;时间;速度给定r62;速度实际值r63;直流母线电压r70;转矩给定r79;实际电流r68;当前故障r2131" +
                            ";励磁电流给定r75;转矩电流给定r77\r\n";
                    else
                        titles = "Id;Device Name;Inverter Name;Date;Time;Setpoing_r62;Speed_r63;Vdc_r70;Torque*_r79;I_r68;Fault_r2131" +
                            ";Id_r75;Iq_r77\r\n";
                    break;

                default:
                    return "no Data";
            }

            StringBuilder strBuilder = new StringBuilder();
            string axis1 = "", axis2 = "";

            var axisParts = axisName.Split(':');
            axis1 = axisParts[0];
            axis2 = axisParts[1];

            string strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串		
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            // openId and endId are used directly as the Id bounds, with no hourly split. LIMIT
            // 100000 caps the rows returned, and they come in ascending Id order.
            sqlText = sqlText + " WHERE 设备名称=@axis1 AND 变频器名称=@axis2" +
                " AND Id BETWEEN " + openId + " AND " + endId + " ORDER BY ID LIMIT 100000";

            try
            {
                mySqlCon.Open();
                MySqlDataAdapter mySqlDaObj = new MySqlDataAdapter(sqlText, mySqlCon);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                DataSet mySqlDs = new DataSet();
                // Fill runs with the default command timeout, unlike the 600 seconds set in the
                // windowed readers.
                mySqlDaObj.Fill(mySqlDs);
                mySqlCon.Close();

                int columnCounter = mySqlDs.Tables[0].Columns.Count;
                int rowCounter = mySqlDs.Tables[0].Rows.Count;

                // An empty range returns "no Data".
                if (rowCounter <= 0)
                {
                    strBuilder.Append("no Data");
                }
                else
                {
                    // Every column of SELECT * is written for each row, so the number of values
                    // per line follows the table and not the title list.
                    strBuilder.Append(titles);

                    for (int i = 0; i < rowCounter; i++)
                    {
                        for (int j = 0; j < columnCounter; j++)
                        {
                            strBuilder.Append(mySqlDs.Tables[0].Rows[i][j]);
                            if (j != columnCounter - 1)
                                strBuilder.Append(";");
                        }
                        if (i != rowCounter - 1) strBuilder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                strBuilder.Append(ex.Message);
            }
            return strBuilder.ToString();
        }

        //GET
        [HttpGet]
        public string readTraceData1(int taskId, string axisName, string YearMonth, string tDay, int openId, int endId, int sysLan)
        {
            // readTraceData1 runs the same validation, queries and formatting as readTraceData and
            // returns the same text for the same arguments.
            if (!isSafeName(YearMonth))
                return "no Data";

            string titles, sqlText;

            // The table choice is the same as in readTraceData: 14 reads infeedfaultrecord and 15
            // reads inverterfaultrecord, both with YearMonth appended.
            switch (taskId)
            {
                case 14:
                    sqlText = "SELECT * FROM infeedfaultrecord" + YearMonth;

                    if (sysLan == 0)
                        titles = "Id;设备名称;变频器名称;日期;时间;进线频率r66;实际功率r82;实际无功电流r76;直流母线电压r70;实际电流r68;输入电压r72" +
                            ";U1_U2电压r3661;U2_U3电压r3662\r\n";
                    else
                        titles = "Id;Device Name;Inverter Name;Date;Time;fgrid_r66;P_r82;Ireact_r76;Vdc_r70;I_r68;Ugrid_r72" +
                             ";Uuv_r3661;Uvw_r3662\r\n";
                    break;

                case 15:
                    sqlText = "SELECT * FROM inverterfaultrecord" + YearMonth;

                    if (sysLan == 0)
                        titles = "Id;设备名称;变频器名称;日期;时间;速度给定r62;速度实际值r63;直流母线电压r70;转矩给定r79;实际电流r68;当前故障r2131" +
                            ";励磁电流给定r75;转矩电流给定r77\r\n";
                    else
                        titles = "Id;Device Name;Inverter Name;Date;Time;Setpoing_r62;Speed_r63;Vdc_r70;Torque*_r79;I_r68;Fault_r2131" +
                            ";Id_r75;Iq_r77\r\n";
                    break;

                default:
                    return "no Data";
            }

            StringBuilder strBuilder = new StringBuilder();
            string axis1 = "", axis2 = "";

            var axisParts = axisName.Split(':');
            axis1 = axisParts[0];
            axis2 = axisParts[1];

            string strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串		
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            // The Id range and the 100000-row cap are as in readTraceData.
            sqlText = sqlText + " WHERE 设备名称=@axis1 AND 变频器名称=@axis2" +
                " AND Id BETWEEN " + openId + " AND " + endId + " ORDER BY ID LIMIT 100000";

            try
            {
                mySqlCon.Open();
                MySqlDataAdapter mySqlDaObj = new MySqlDataAdapter(sqlText, mySqlCon);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                DataSet mySqlDs = new DataSet();
                mySqlDaObj.Fill(mySqlDs);
                mySqlCon.Close();

                int columnCounter = mySqlDs.Tables[0].Columns.Count;
                int rowCounter = mySqlDs.Tables[0].Rows.Count;

                if (rowCounter <= 0)
                {
                    strBuilder.Append("no Data");
                }
                else
                {
                    strBuilder.Append(titles);

                    for (int i = 0; i < rowCounter; i++)
                    {
                        for (int j = 0; j < columnCounter; j++)
                        {
                            strBuilder.Append(mySqlDs.Tables[0].Rows[i][j]);
                            if (j != columnCounter - 1)
                                strBuilder.Append(";");
                        }
                        if (i != rowCounter - 1) strBuilder.Append("\r\n");
                    }
                }
            }
            catch(Exception ex)
            {
                strBuilder.Append(ex.Message);
            }
            return strBuilder.ToString();
        }

        //GET
        [HttpGet]
        public string readTraceDataKPI(int taskId, string axisName, string YearMonth, string tDay, int openId, int endId, int sysLan)
        {
            // readTraceDataKPI sums up an axis's fault-record rows in the Id range. For each KPI
            // column it reports the maximum, minimum and mean, one line per column.
            if (!isSafeName(YearMonth))
                return "no Data";

            string sqlText;

            // Only the table differs between the two taskIds. The KPI column names come from
            // kpiColumns with the same taskId.
            switch (taskId)
            {
                case 14:
                    sqlText = "SELECT * FROM infeedfaultrecord" + YearMonth;
                    break;

                case 15:
                    sqlText = "SELECT * FROM inverterfaultrecord" + YearMonth;
                    break;

                default:
                    return "no Data";
            }

            StringBuilder strBuilder = new StringBuilder();

            // An axisName without a colon throws at parts[1], before the try block.
            var parts = axisName.Split(':');
            string axis1 = parts[0];
            string axis2 = parts[1];

            string strConn = WebConStr.GetConnStr();

            // The returns inside the try block leave the using block, so the connection is
            // disposed on those paths as well, even though Close is never called.
            using (MySqlConnection mySqlCon = new MySqlConnection(strConn))
            {
                // The Id bounds are ints written into the SQL, and the names are bound as
                // parameters.
                string finalSql = $"{sqlText} WHERE 设备名称=@axis1 AND 变频器名称=@axis2 AND Id BETWEEN {openId} AND {endId} ORDER BY ID LIMIT 100000";

                try
                {
                    mySqlCon.Open();
                    MySqlDataAdapter adapter = new MySqlDataAdapter(finalSql, mySqlCon);
                    adapter.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                    adapter.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);

                    int columnCounter = ds.Tables[0].Columns.Count;
                    int rowCounter = ds.Tables[0].Rows.Count;

                    // With no rows there is nothing to summarize, so "no Data" is returned and no
                    // KPI lines are written.
                    if (rowCounter <= 0)
                    {
                        return "no Data";
                    }

                    // Each KPI name is matched to a result column by exact ColumnName equality. A
                    // name not found keeps index -1 and later prints "-,-,-".
                    string[] targetColumns = kpiColumns(taskId);
                    int[] columnIndexes = new int[targetColumns.Length];

                    // The lookup is linear per name. With eight names and thirteen columns it
                    // makes at most 104 comparisons, done once before the row scan.
                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        columnIndexes[i] = -1;
                        for (int j = 0; j < columnCounter; j++)
                        {
                            if (ds.Tables[0].Columns[j].ColumnName == targetColumns[i])
                            {
                                columnIndexes[i] = j;
                                break;
                            }
                        }
                    }

                    // The four arrays are parallel to targetColumns, so entry i of each belongs to
                    // KPI name i.
                    double[] maxVals = new double[targetColumns.Length];
                    double[] minVals = new double[targetColumns.Length];
                    double[] sumVals = new double[targetColumns.Length];
                    int[] countVals = new int[targetColumns.Length];

                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        // The starting values of MinValue and MaxValue are replaced by the first
                        // value parsed, so a column with one value reports it as both max and min.
                        maxVals[i] = double.MinValue;
                        minVals[i] = double.MaxValue;
                        sumVals[i] = 0;
                        countVals[i] = 0;
                    }

                    // Every row is visited for every KPI that has a column. The cost is rows times
                    // KPI count, with at most 100000 rows because of the LIMIT.
                    for (int row = 0; row < rowCounter; row++)
                    {
                        for (int i = 0; i < targetColumns.Length; i++)
                        {
                            int index = columnIndexes[i];
                            if (index >= 0)
                            {
                                // Each cell is read through ToString, so NULLs become empty
                                // strings. Empty strings fail TryParse and are left out of the
                                // count.
                                string cellValue = ds.Tables[0].Rows[row][index].ToString();
                                double val;
                                // double.TryParse uses the current culture. Text that fails to
                                // parse is skipped, not counted as zero, so the mean covers only
                                // the parsed cells.
                                if (double.TryParse(cellValue, out val))
                                {
                                    if (val > maxVals[i]) maxVals[i] = val;
                                    if (val < minVals[i]) minVals[i] = val;
                                    sumVals[i] += val;
                                    countVals[i]++;
                                }
                            }
                        }
                    }

                    // Each KPI gives one line of the form "name,max,min,mean", with two decimals.
                    // For example, the values 10, 20 and 30 give "实际电流r68,30.00,10.00,20.00".
                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        strBuilder.Append(targetColumns[i]);
                        strBuilder.Append(",");
                        // countVals of 0 means no parsed value, either because the column is
                        // absent or because no cell parsed. The line then shows placeholders
                        // instead of the seed values.
                        if (countVals[i] > 0)
                        {
                            strBuilder.Append(maxVals[i].ToString("F2"));
                            strBuilder.Append(",");
                            strBuilder.Append(minVals[i].ToString("F2"));
                            strBuilder.Append(",");
                            strBuilder.Append((sumVals[i] / countVals[i]).ToString("F2"));
                        }
                        else
                        {
                            // The three dashes keep four comma-separated fields on every line.
                            strBuilder.Append("-,-,-");
                        }
                        // Unlike the table readers, every line here ends with CRLF, including the
                        // last.
                        strBuilder.Append("\r\n");
                    }
                }
                catch (Exception ex)
                {
                    // On failure only the exception message is returned, and any KPI text built so
                    // far is dropped.
                    return ex.Message;
                }
            }

            // The lines follow the order of kpiColumns, so callers can read them by position.
            return strBuilder.ToString();
        }


        [HttpGet]
        public string readRealData2(int taskId, string axisName, string YearMonth, string tDay, int openId, int endId, int sysLan)
        {
            // readRealData2 returns, for one axis, up to 1000 rows that follow its most recent
            // fault row in a monthly realdata table.
            if (!isSafeName(YearMonth))
                return "no Data";

            // sqlhead keeps the bare table name, because the subquery below has to name the same
            // table again.
            string titles, sqlText, sqlhead;

            switch (taskId)
            {
                case 14:
                    // taskId 14 reads realdata_alm plus YearMonth, and 15 reads realdata plus
                    // YearMonth. Other ids return "no Data".
                    sqlhead = "realdata_alm" + YearMonth;
                    sqlText = "SELECT * FROM " + sqlhead;

                    if (sysLan == 0)
                        titles = "Id;设备名称;变频器名称;日期;时间;进线频率r66;实际功率r82;实际无功电流r76;直流母线电压r70;实际电流r68;输入电压r72" +
                            ";U1_U2电压r3661;U2_U3电压r3662\r\n";
                    else
                        titles = "Id;Device Name;Inverter Name;Date;Time;fgrid_r66;P_r82;Ireact_r76;Vdc_r70;I_r68;Ugrid_r72" +
                             ";Uuv_r3661;Uvw_r3662\r\n";
                    break;

                case 15:
                    // The titles for taskId 15 name 故障代码 among the columns, which is the column
                    // the subquery tests.
                    sqlhead = "realdata" + YearMonth;
                    sqlText = "SELECT * FROM " + sqlhead;

                    // As with the other SELECT * readers, the title order is tied to the table's
                    // column order.
                    if (sysLan == 0)
                        titles = "Id;设备名称;变频器名称;日期;时间;速度给定r62;速度实际值r63;直流母线电压r70;转矩给定r79;实际电流r68;故障代码;励磁电流实际值r76" +
                            ";转矩电流实际值r78\r\n";
                    else
                        titles = "Id;Device Name;Inverter Name;Date;Time;Setpoing_r62;Speed_r63;Vdc_r70;Torque*_r79;I_r68;Fault" +
                            ";Id_r76;Iq_r78\r\n";
                    break;

                default:
                    return "no Data";
            }

            StringBuilder strBuilder = new StringBuilder();
            string axis1 = "", axis2 = "";

            var axisParts = axisName.Split(':');
            axis1 = axisParts[0];
            axis2 = axisParts[1];

            string strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串		
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

           

            // Rows after the axis's latest fault row (故障代码 "F<code>-...", "0" = none) among its last 10000 rows.
            string record = $"{sqlText} WHERE 设备名称 = @axis1 AND 变频器名称 = @axis2 AND id > (  SELECT id FROM ( SELECT id, 故障代码  FROM {sqlhead}  WHERE 设备名称 = @axis1 AND 变频器名称 = @axis2 ORDER BY id DESC LIMIT 10000) AS recent_records WHERE 故障代码 LIKE 'F%' ORDER BY id DESC LIMIT 1) ORDER BY id LIMIT 1000;  ";

            try
            {
                // When none of the last 10000 rows has a 故障代码 starting with 'F', the subquery
                // returns no row, so its value is NULL. id > NULL is never true in SQL, the result
                // is empty, and "no Data" is returned.
                mySqlCon.Open();
                MySqlDataAdapter mySqlDaObj = new MySqlDataAdapter(record, mySqlCon);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                mySqlDaObj.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                DataSet mySqlDs = new DataSet();
                mySqlDaObj.Fill(mySqlDs);
                mySqlCon.Close();

                int columnCounter = mySqlDs.Tables[0].Columns.Count;
                // The rows are in ascending Id order starting just after the fault row, with at
                // most 1000 of them.
                int rowCounter = mySqlDs.Tables[0].Rows.Count;

                if (rowCounter <= 0)
                {
                    strBuilder.Append("no Data");
                }
                else
                {
                    // The title line is written before the rows only when at least one row exists.
                    strBuilder.Append(titles);

                    for (int i = 0; i < rowCounter; i++)
                    {
                        for (int j = 0; j < columnCounter; j++)
                        {
                            strBuilder.Append(mySqlDs.Tables[0].Rows[i][j]);
                            if (j != columnCounter - 1)
                                strBuilder.Append(";");
                        }
                        if (i != rowCounter - 1) strBuilder.Append("\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                strBuilder.Append(ex.Message);
            }
            return strBuilder.ToString();
        }

        [HttpGet]
        public string readRealDataKPI(int taskId, string axisName, string YearMonth, string tDay, int openId, int endId, int sysLan)
        {
            // readRealDataKPI reads the same tables with the same filter and statistics as
            // readTraceDataKPI, and returns the same text for the same arguments.
            if (!isSafeName(YearMonth))
                return "no Data";

            string sqlText;

            // As in readTraceDataKPI, 14 reads infeedfaultrecord and 15 reads inverterfaultrecord.
            // Other ids return "no Data".
            switch (taskId)
            {
                case 14:
                    sqlText = "SELECT * FROM infeedfaultrecord" + YearMonth;
                    break;

                case 15:
                    sqlText = "SELECT * FROM inverterfaultrecord" + YearMonth;
                    break;

                default:
                    return "no Data";
            }

            StringBuilder strBuilder = new StringBuilder();

            var parts = axisName.Split(':');
            string axis1 = parts[0];
            string axis2 = parts[1];

            string strConn = WebConStr.GetConnStr();

            // The using block disposes the connection on every return inside it, including the
            // early "no Data" and the error message.
            using (MySqlConnection mySqlCon = new MySqlConnection(strConn))
            {
                string finalSql = $"{sqlText} WHERE 设备名称=@axis1 AND 变频器名称=@axis2 AND Id BETWEEN {openId} AND {endId} ORDER BY ID LIMIT 100000";

                try
                {
                    mySqlCon.Open();
                    MySqlDataAdapter adapter = new MySqlDataAdapter(finalSql, mySqlCon);
                    adapter.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                    adapter.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);

                    int columnCounter = ds.Tables[0].Columns.Count;
                    int rowCounter = ds.Tables[0].Rows.Count;

                    // An empty range returns "no Data" instead of a list of placeholder lines.
                    if (rowCounter <= 0)
                    {
                        return "no Data";
                    }

                    // Statistics are taken for the named columns of the table taskId selects
                    // (14 infeedfaultrecord, 15 inverterfaultrecord), as in readTraceDataKPI.
                    string[] targetColumns = kpiColumns(taskId);
                    int[] columnIndexes = new int[targetColumns.Length];

                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        columnIndexes[i] = -1;
                        for (int j = 0; j < columnCounter; j++)
                        {
                            if (ds.Tables[0].Columns[j].ColumnName == targetColumns[i])
                            {
                                columnIndexes[i] = j;
                                break;
                            }
                        }
                    }

                    double[] maxVals = new double[targetColumns.Length];
                    double[] minVals = new double[targetColumns.Length];
                    double[] sumVals = new double[targetColumns.Length];
                    int[] countVals = new int[targetColumns.Length];

                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        maxVals[i] = double.MinValue;
                        minVals[i] = double.MaxValue;
                        sumVals[i] = 0;
                        countVals[i] = 0;
                    }

                    // Cells are parsed in the current culture, and cells that do not parse are
                    // skipped, exactly as in readTraceDataKPI.
                    for (int row = 0; row < rowCounter; row++)
                    {
                        for (int i = 0; i < targetColumns.Length; i++)
                        {
                            int index = columnIndexes[i];
                            if (index >= 0)
                            {
                                string cellValue = ds.Tables[0].Rows[row][index].ToString();
                                double val;
                                if (double.TryParse(cellValue, out val))
                                {
                                    if (val > maxVals[i]) maxVals[i] = val;
                                    if (val < minVals[i]) minVals[i] = val;
                                    sumVals[i] += val;
                                    countVals[i]++;
                                }
                            }
                        }
                    }

                    // The output has one "name,max,min,mean" line per KPI with two decimals, or
                    // "name,-,-,-" when nothing parsed.
                    for (int i = 0; i < targetColumns.Length; i++)
                    {
                        strBuilder.Append(targetColumns[i]);
                        strBuilder.Append(",");
                        if (countVals[i] > 0)
                        {
                            strBuilder.Append(maxVals[i].ToString("F2"));
                            strBuilder.Append(",");
                            strBuilder.Append(minVals[i].ToString("F2"));
                            strBuilder.Append(",");
                            strBuilder.Append((sumVals[i] / countVals[i]).ToString("F2"));
                        }
                        else
                        {
                            strBuilder.Append("-,-,-");
                        }
                        strBuilder.Append("\r\n");
                    }
                }
                catch (Exception ex)
                {
                    // Failures return only the exception message.
                    return ex.Message;
                }
            }

            return strBuilder.ToString();
        }


        //GET
        [HttpGet]
        public string readFaultAllData(string axisName, string tYear, string tMonth, string tWeek) 
        {
            // readFaultAllData counts and totals the faultrecord rows of one axis for each
            // distinct data1 value. It works over a year, month or week filter and reports at most
            // ten values.
            string strYear = tYear;
            string strMonth = tMonth;
            string strWeek = tWeek;
            StringBuilder strBuilder = new StringBuilder();
            string strCmd = "";	
            // data1 is used as the grouping key and data7 as the numeric value that is summed for
            // each key.
            string selectHead = "SELECT data1, data7 FROM faultrecord ";	

            string 	strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串
            using MySqlConnection 	mySqlCon = new MySqlConnection(strConn);

            var axisParts=axisName.Split (':');
            string axis1 = axisParts[0];
            string axis2 = axisParts[1];

            // The axis parameters are added first, so the parameters made by addParam start at
            // @p2.
            List<MySqlParameter> sqlParams = new List<MySqlParameter>();
            sqlParams.Add(new MySqlParameter("@axis1", axis1));
            sqlParams.Add(new MySqlParameter("@axis2", axis2));

            // The filter modes are: tYear "0" is rejected; month and week both "0" filter by year;
            // a month with week "0" filters by year/month; a month with a week filters by week. A
            // week given with month "0" falls through to "Wrong filter".
            if (strYear == "0")
            {
                return "Wrong filter";
            }
            // Lists within a filter are separated by '^'.
            if ((strMonth == "0") && (strWeek == "0"))
            {
                // Each year string becomes a numbered parameter. Two years, for example, give "IN
                // (@p2,@p3)".
                var yearArray = strYear.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    yeartStr.Append(addParam(sqlParams, yearArray[i]));
                    if (i != yearArray.Length - 1)
                    {
                        yeartStr.Append(",");
                    }
                }
                yeartStr.Append(")");

                // SUBSTR(日期,1,4) compares the first four characters of 日期 with each year value.
                // ORDER BY ID DESC LIMIT 1000 limits the statistics to the newest 1000 matching
                // rows.
                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                " AND 变频器名称=@axis2 AND SUBSTR(日期,1,4) IN " + yeartStr.ToString() +
                " ORDER BY ID DESC LIMIT 1000";
            }
            else if ((strMonth != "0") && (strWeek == "0"))
            {
                // Years and months are combined as a cross product. Two years and two months give
                // four "year/month" parameters, @p2 to @p5, in year-major order.
                var yearArray = strYear.Split('^');
                var monthArray = strMonth.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    for (int j = 0; j < monthArray.Length; j++)
                    {
                        // For a match, each value must equal the first seven characters of 日期, the
                        // yyyy/MM prefix of the form the week branch writes. A one-digit month
                        // text does not match that prefix.
                        yeartStr.Append(addParam(sqlParams, yearArray[i] + "/" + monthArray[j]));
                        if (i != yearArray.Length - 1 || j != monthArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                // The month filter uses the same newest-1000 limit as the year filter.
                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                " AND 变频器名称=@axis2 AND SUBSTR(日期,1,7) IN " + yeartStr.ToString() +
                " ORDER BY ID DESC LIMIT 1000";
            }

            else if ((strMonth != "0") && (strWeek != "0"))
            {
                // Each '^'-separated entry is a week start given as year/month/day. Each start
                // expands to seven quoted dates.
                var weekArray = strWeek.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");

                for (int i = 0; i < weekArray.Length; i++)
                {
                    var ymdstr = weekArray[i].Split('/');
                    // int.Parse and the DateTime constructor throw on malformed or impossible
                    // dates. This happens outside the try block, so the error is not returned as
                    // text.
                    int year = int.Parse(ymdstr[0]);
                    int month = int.Parse(ymdstr[1]);
                    int day = int.Parse(ymdstr[2]);

                    // AddDays crosses month and year ends. A start on the 30th of a 31-day month
                    // yields the 30th, the 31st, and then the 1st to the 5th of the next month.
                    DateTime dateTime = new DateTime(year, month, day);
                    for (int j = 0; j < 7; j++)
                    {
                        yeartStr.Append("'");                        
                        // The dates are written into the SQL as literals, not as parameters. They
                        // come only from DateTime formatting with the invariant culture, so they
                        // contain only digits and '/'.
                        yeartStr.Append(dateTime.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                        yeartStr.Append("'");
                        if (j != 6 || i != weekArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                // Two week starts give 14 literals in one IN list, compared with the full 日期
                // value.
                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                    " AND 变频器名称=@axis2 AND 日期 IN " + yeartStr.ToString() +
                    " ORDER BY ID DESC LIMIT 1000";
            }
            else return "Wrong filter";

            try
            {
                mySqlCon.Open();
                MySqlDataAdapter 	mySqlDaObj = new MySqlDataAdapter(strCmd, mySqlCon);
                // The parameter list already holds @axis1, @axis2 and any @pN made above, so every
                // placeholder in strCmd has a value.
                mySqlDaObj.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
                DataSet 	mySqlDs = new DataSet();

                mySqlDaObj.Fill(mySqlDs);

                mySqlCon.Close();

                int clmCount = mySqlDs.Tables[0].Columns.Count;
                int rowCount = mySqlDs.Tables[0].Rows.Count;
                // An empty result returns "no Data" before any counting.
                if (rowCount == 0) return "no Data";
                string[] faultTotal = new string[rowCount];
                for (int i = 0; i < rowCount; i++)
                {
                    faultTotal[i] = mySqlDs.Tables[0].Rows[i][0].ToString();
                }
                // Distinct keeps the first occurrence of each code. Because rows come newest
                // first, faultBrief lists codes by their most recent appearance. For example,
                // codes in the order B, A, B, C give B, A, C.
                string[] faultBrief = faultTotal.Distinct().ToArray();

                // Only the first ten codes of that order are reported, which are the ten seen most
                // recently, not the ten most frequent.
                int faultKind;
                if (faultBrief.Length > 10) faultKind = 10;
                else faultKind = faultBrief.Length;

                string[,] faultRes = new string[faultKind, 3];

                // Each reported code is counted over all fetched rows and its data7 values are
                // summed. For example, three rows of code A with data7 1.5, 2.25 and 0.3 give the
                // line "3;4.05;A".
                for (int i = 0; i < faultKind; i++)
                {
                    int counts = 0;
                    double totalValue = 0;
                    for (int j = 0; j < rowCount; j++)
                    {
                        if (mySqlDs.Tables[0].Rows[j][0].ToString() == faultBrief[i])
                        {
                            counts = counts + 1;
                            // Double.Parse throws on a data7 that is empty or not a number in the
                            // current culture. The catch then appends the exception message.
                            double tempValue = Double.Parse(mySqlDs.Tables[0].Rows[j][1].ToString());
                            totalValue = totalValue + tempValue;
                        }
                    }
                    // Each line is ordered count, total rounded to two places, then code.
                    faultRes[i, 0] = counts.ToString();
                    faultRes[i, 1] = (Math.Round(totalValue, 2)).ToString();
                    faultRes[i, 2] = faultBrief[i];
                }

                // The lines are written in the same most-recent-first code order.
                for (int i = 0; i < faultKind; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        strBuilder.Append(faultRes[i, j]);
                        if (j != 2)
                            strBuilder.Append(";");
                        else
                            strBuilder.Append("\r\n");
                    }
                }
                // The last two characters removed are the CRLF after the final line. At least one
                // line exists, because rowCount > 0 makes faultKind at least 1.
                strBuilder.Remove(strBuilder.Length - 2, 2);
            }

            catch (Exception ex)
            {
                // Because of the catch, a partly built output is followed by the exception text.
                strBuilder.Append(ex.Message);
            }
            return strBuilder.ToString();
        }		

        //GET
        [HttpGet]
        public string readFaultByDay(string axisName, string tYear, string tMonth, string tWeek)
        {
            // readFaultByDay produces a matrix of the summed data7 values, with one row per 日期 and
            // one column per data1 code, over the same year, month or week filters as
            // readFaultAllData.
            string strYear = tYear;
            string strMonth = tMonth;
            string strWeek = tWeek;
            StringBuilder strBuilder = new StringBuilder();
            string strCmd = "";
            // 日期 is selected first, so column 0 is the date, column 1 is the code and column 2 is
            // the value.
            string selectHead = "SELECT 日期, data1, data7 FROM faultrecord ";	
            string 	strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串
            using MySqlConnection 	mySqlCon = new MySqlConnection(strConn);

            var axisParts = axisName.Split(':');
            string axis1 = axisParts[0];
            string axis2 = axisParts[1];

            List<MySqlParameter> sqlParams = new List<MySqlParameter>();
            sqlParams.Add(new MySqlParameter("@axis1", axis1));
            sqlParams.Add(new MySqlParameter("@axis2", axis2));

            if (strYear == "0")
            {
                return "Wrong filter";
            }
            // The filter branches build the same IN lists as readFaultAllData. The differences are
            // that the order is ascending by ID and there is no LIMIT.
            if ((strMonth == "0") && (strWeek == "0"))
            {
                var yearArray = strYear.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    yeartStr.Append(addParam(sqlParams, yearArray[i]));
                    if (i != yearArray.Length - 1)
                    {
                        yeartStr.Append(",");
                    }
                }
                yeartStr.Append(")");

                // Without a LIMIT, every matching row in the chosen years is read into memory.
                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                " AND 变频器名称=@axis2 AND SUBSTR(日期,1,4) IN " + yeartStr.ToString() +
                " ORDER BY ID";
            }
            else if ((strMonth != "0") && (strWeek == "0"))
            {
                var yearArray = strYear.Split('^');
                var monthArray = strMonth.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    for (int j = 0; j < monthArray.Length; j++)
                    {
                        yeartStr.Append(addParam(sqlParams, yearArray[i] + "/" + monthArray[j]));
                        if (i != yearArray.Length - 1 || j != monthArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                " AND 变频器名称=@axis2 AND SUBSTR(日期,1,7) IN " + yeartStr.ToString() +
                " ORDER BY ID";
            }

            else if ((strMonth != "0") && (strWeek != "0"))
            {
                var weekArray = strWeek.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");

                for (int i = 0; i < weekArray.Length; i++)
                {
                    var ymdstr = weekArray[i].Split('/');
                    int year = int.Parse(ymdstr[0]);
                    int month = int.Parse(ymdstr[1]);
                    int day = int.Parse(ymdstr[2]);

                    DateTime dateTime = new DateTime(year, month, day);
                    for (int j = 0; j < 7; j++)
                    {
                        yeartStr.Append("'");
                        yeartStr.Append(dateTime.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                        yeartStr.Append("'");
                        if (j != 6 || i != weekArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                    " AND 变频器名称=@axis2 AND 日期 IN " + yeartStr.ToString() +
                    " ORDER BY ID";
            }
            else return "Wrong filter";

            try
            {
                mySqlCon.Open();
                MySqlDataAdapter 	mySqlDaObj = new MySqlDataAdapter(strCmd, mySqlCon);
                mySqlDaObj.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
                DataSet 	mySqlDs = new DataSet();

                mySqlDaObj.Fill(mySqlDs);

                mySqlCon.Close();
                int clmCount = mySqlDs.Tables[0].Columns.Count;
                int rowCount = mySqlDs.Tables[0].Rows.Count;
                // An empty result returns "no Data" before the matrix is built.
                if (rowCount == 0) return "no Data";

                string[] faultTotal = new string[rowCount];
                string[] datesTotal = new string[rowCount];
                for (int i = 0; i < rowCount; i++)
                {
                    datesTotal[i] = mySqlDs.Tables[0].Rows[i][0].ToString();
                    faultTotal[i] = mySqlDs.Tables[0].Rows[i][1].ToString();
                }
                // Dates and codes each keep their order of first appearance in ascending Id, so
                // the matrix rows follow the order of the data.
                string[] faultBrief = faultTotal.Distinct().ToArray();
                string[] datesBrief = datesTotal.Distinct().ToArray();

                // There is no cap here on the number of distinct codes, unlike the top ten in
                // readFaultAllData.
                int faultKind = faultBrief.Length;
                int datesKind = datesBrief.Length;

                // New double arrays start at 0. Each cell [date, code] collects the data7 sum for
                // that pair.
                double[,] faultRes = new double[datesKind, faultKind];

                for (int i = 0; i < datesKind; i++)
                {
                    for (int j = 0; j < faultKind; j++)
                    {
                        faultRes[i, j] = 0;
                    }
                }

                // For each distinct date, all rows are scanned, so the work grows with dates times
                // rows.
                for (int i = 0; i < datesKind; i++)
                {
                    int j;
                    double rowValue;
                    string faultCode = "";
                    for (j = 0; j < rowCount; j++)
                    {
                        string rowDate = mySqlDs.Tables[0].Rows[j][0].ToString();
                        if (rowDate == datesBrief[i])
                        {
                            faultCode = mySqlDs.Tables[0].Rows[j][1].ToString();
                            // IndexOf always finds the code, because faultBrief was built from
                            // these same rows.
                            int faultColumn = Array.IndexOf(faultBrief, faultCode);

                            // A data7 that is not a number throws here. The catch then appends "no
                            // Data" after any text already built.
                            rowValue = Double.Parse(mySqlDs.Tables[0].Rows[j][2].ToString());
                            faultRes[i, faultColumn] += rowValue;
                        }
                    }
                }

                // For example, dates D1 and D2, codes A and B, and the rows (D1,A,2), (D1,A,1.5),
                // (D2,B,4) give the header "timeStmp;A;B" and the lines "D1;3.5;0" and "D2;0;4".
                strBuilder.Append("timeStmp;");

                for (int i = 0; i < faultKind; i++)
                {
                    strBuilder.Append(faultBrief[i]);
                    if (i < faultKind - 1)
                        strBuilder.Append(";");
                    else
                        strBuilder.Append("\r\n");
                }

                // Each line starts with the date and then holds one rounded sum per code, in
                // header order.
                for (int i = 0; i < datesKind; i++)
                {
                    strBuilder.Append(datesBrief[i]).Append(";");
                    for (int j = 0; j < faultKind; j++)
                    {
                        strBuilder.Append(Math.Round(faultRes[i, j], 2).ToString());
                        if (j < faultKind - 1)
                            strBuilder.Append(";");
                        else
                            strBuilder.Append("\r\n");
                    }
                }
                // This removes the CRLF after the last matrix line. At least one line exists,
                // because rowCount > 0 gives at least one date.
                strBuilder.Remove(strBuilder.Length - 2, 2);
            }

            catch (Exception ex)
            {
                // Every failure appends the fixed text "no Data", and the exception message is
                // dropped.
                string exInfo = ex.Message;
                strBuilder.Append("no Data");
            }
            return strBuilder.ToString();
        }		

        //GET
        [HttpGet]
        public string readFaultTable(string axisName, string tYear, string tMonth, string tWeek)
        {
            // readFaultTable returns the matching faultrecord rows of one axis as a JSON array of
            // objects, newest first, using the same year, month or week filters.
            string strYear = tYear;
            string strMonth = tMonth;
            string strWeek = tWeek;
            StringBuilder strBuilder = new StringBuilder();
            string strCmd = "";	//存sql语句
            // The eleven selected columns line up by position with the eleven names in jsonKeys
            // below.
            string selectHead = "SELECT Id,设备名称,变频器名称,机械类型,日期,时间,data1,data2,data3,data4,data7 FROM faultrecord ";	

            string 	strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串
            using MySqlConnection 	mySqlCon = new MySqlConnection(strConn);

            var axisParts = axisName.Split(':');
            string axis1 = axisParts[0];
            string axis2 = axisParts[1];

            List<MySqlParameter> sqlParams = new List<MySqlParameter>();
            sqlParams.Add(new MySqlParameter("@axis1", axis1));
            sqlParams.Add(new MySqlParameter("@axis2", axis2));

            if (strYear == "0")
            {
                return "Wrong filter";
            }
            // The year, month and week branches build their IN lists as in readFaultAllData, but
            // they have no row limit.
            if ((strMonth == "0") && (strWeek == "0"))
            {
                var yearArray = strYear.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    yeartStr.Append(addParam(sqlParams, yearArray[i]));
                    if (i != yearArray.Length - 1)
                    {
                        yeartStr.Append(",");
                    }
                }
                yeartStr.Append(")");

                // ORDER BY ID DESC without a LIMIT returns every matching row, newest first.
                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                " AND 变频器名称=@axis2 AND SUBSTR(日期,1,4) IN " + yeartStr.ToString() +
                " ORDER BY ID DESC";
            }
            else if ((strMonth != "0") && (strWeek == "0"))
            {
                var yearArray = strYear.Split('^');
                var monthArray = strMonth.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    for (int j = 0; j < monthArray.Length; j++)
                    {
                        yeartStr.Append(addParam(sqlParams, yearArray[i] + "/" + monthArray[j]));
                        if (i != yearArray.Length - 1 || j != monthArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                " AND 变频器名称=@axis2 AND SUBSTR(日期,1,7) IN " + yeartStr.ToString() +
                " ORDER BY ID DESC";
            }

            else if ((strMonth != "0") && (strWeek != "0"))
            {
                var weekArray = strWeek.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");

                for (int i = 0; i < weekArray.Length; i++)
                {
                    var ymdstr = weekArray[i].Split('/');
                    int year = int.Parse(ymdstr[0]);
                    int month = int.Parse(ymdstr[1]);
                    int day = int.Parse(ymdstr[2]);

                    DateTime dateTime = new DateTime(year, month, day);
                    for (int j = 0; j < 7; j++)
                    {
                        yeartStr.Append("'");
                        yeartStr.Append(dateTime.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                        yeartStr.Append("'");
                        if (j != 6 || i != weekArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                strCmd = selectHead + " WHERE 设备名称=@axis1" +
                    " AND 变频器名称=@axis2 AND 日期 IN " + yeartStr.ToString() +
                    " ORDER BY ID DESC";
            }
            else return "Wrong filter";				
			
            try
            {
                mySqlCon.Open();
                MySqlDataAdapter 	mySqlDaObj = new MySqlDataAdapter(strCmd, mySqlCon);
                // The parameters added by addParam in the chosen branch are bound together with
                // the two axis parameters.
                mySqlDaObj.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
                DataSet 	mySqlDs = new DataSet();

                mySqlDaObj.Fill(mySqlDs);

                mySqlCon.Close();

                // The keys are paired with result columns by index. Adding a column to selectHead
                // without a key here makes jsonKeys[j] throw.
                string[] jsonKeys = {"Id","DeviceName","AxisName","MachineType","FaultDate",
                                     "FaultTime","FaultCode","FaultValue","FaultUpTime","FaultDownTime","FaultDuration"};

                ArrayList bannerReturn = new ArrayList();

                int clmCount = mySqlDs.Tables[0].Columns.Count;	//11个数据
                int rowCount = mySqlDs.Tables[0].Rows.Count;
                // An empty result returns "no Data" instead of an empty JSON array.
                if(rowCount <= 0)
                {
                    strBuilder.Append("no Data");
                    return strBuilder.ToString();
                }

                // Each row becomes a dictionary of key to string value. Newtonsoft serializes it
                // as a JSON object, and the ArrayList becomes the enclosing array.
                for (int i = 0; i < rowCount; i++)//多行读取数据 
                {
                    Dictionary<string, object> rowDict = new Dictionary<string, object>();
                    for (int j = 0; j < clmCount; j++)
                    {
                        rowDict.Add(jsonKeys[j], mySqlDs.Tables[0].Rows[i][j].ToString());
                    }
                    bannerReturn.Add(rowDict);
                }
                // Every value is a string in the JSON, numbers included, because each cell is
                // passed through ToString first.
                strBuilder.Append(JsonConvert.SerializeObject(bannerReturn));
            }
            catch (Exception ex)
            {
                // A failure appends the exception message, which cannot be parsed as JSON by the
                // caller.
                strBuilder.Append(ex.Message);
            }
            return strBuilder.ToString();
        }
        [HttpGet]
        public string readFaultTable1(string errorAxislist)
        {
            // readFaultTable1 returns, for each listed axis, the newest realtime row with its
            // fault and alarm codes split into code and description lists, as a JSON array.
            string[] targetAxes = Array.Empty<string>();

            if (!string.IsNullOrEmpty(errorAxislist))
            {
                // The value is URL-unescaped once more after model binding, so an escaped comma or
                // colon in the query is turned back into a separator before the split.
                string decoded = Uri.UnescapeDataString(errorAxislist);
                targetAxes = decoded.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }

            // An absent, empty or all-comma list returns "no Data".
            if (targetAxes.Length == 0)
                return "no Data";

            StringBuilder strBuilder = new StringBuilder();

            string strConn = WebConStr.GetConnStr();
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            try
            {
                string[] jsonKeys = { "Id", "DeviceName", "AxisName", "MachineType", "FaultDate",
                              "FaultTime", "FaultCode", "FaultValue" };

                var bannerReturn = new ArrayList();

                // Each entry must be device:inverter. An entry without a colon throws at split[1],
                // and the catch returns the message for the whole request.
                for (int i = 0; i < targetAxes.Length; i++)
                {
                    string axisPair = targetAxes[i];
                    // A single connection is reused for every axis, opened and closed once per
                    // loop pass.
                    var split = axisPair.Split(':');
                    string axis1 = split[0];
                    string axis2 = split[1];

                    string faultname = "";
                    string faultdesc = "";
                    // With sourceTable set to "MM", the chain below selects realdatatemp111.
                    string sourceTable = "MM";
                    string showTable = "";

                    Dictionary<string, object> rowDict = new Dictionary<string, object>();

                    // The substring tests match the table families used by readRealData0, which
                    // read the same temp111 tables.
                    if (sourceTable.Contains("ALM"))
                        showTable = "realdata_almtemp111";
                    else if (sourceTable.Contains("BLM"))
                        showTable = "realdata_blmtemp111";
                    else if (sourceTable.Contains("SLM"))
                        showTable = "realdata_slmtemp111";
                    else
                        showTable = "realdatatemp111";

                    // The seven columns are Id, the two names, 日期, 时间, 故障代码 and 报警代码. Only the
                    // newest row for the axis is read.
                    string sqlText = "SELECT Id,设备名称,变频器名称,日期,时间,故障代码,报警代码" +
                                     " FROM " + showTable +
                                     " WHERE 设备名称=@axis1 AND 变频器名称=@axis2 ORDER BY ID DESC LIMIT 1";

                    // Open and Close around each Fill keep the connection closed between axes.
                    mySqlCon.Open();
                    MySqlDataAdapter adapter = new MySqlDataAdapter(sqlText, mySqlCon);
                    adapter.SelectCommand.Parameters.AddWithValue("@axis1", axis1);
                    adapter.SelectCommand.Parameters.AddWithValue("@axis2", axis2);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    mySqlCon.Close();
                    // The adapter is disposed after each axis, because a new one is created on
                    // every pass.
                    adapter.Dispose();

                    int clmCount = ds.Tables[0].Columns.Count;
                    int rowCount = ds.Tables[0].Rows.Count;

                    // Axes with no row are left out of the JSON, so the array can be shorter than
                    // the list of requested axes.
                    if (rowCount > 0)
                    {
                        // Result columns 0 to 2 map to Id, DeviceName and AxisName.
                        for (int k = 0; k < 3; k++)
                        {
                            rowDict.Add(jsonKeys[k], ds.Tables[0].Rows[0][k].ToString());
                        }

                        // MachineType is always the literal "I" and is not read from the database.
                        rowDict.Add(jsonKeys[3], "I");

                        // With clmCount 7, k runs over 3 and 4, so 日期 goes to FaultDate and 时间 to
                        // FaultTime. The shift by one leaves room for MachineType.
                        for (int k = 3; k < clmCount - 2; k++)
                        {
                            rowDict.Add(jsonKeys[k + 1], ds.Tables[0].Rows[0][k].ToString());
                        }

                        // The last column is 报警代码 and the one before it is 故障代码. A 报警代码 other than
                        // "0" is joined after the fault code with ':'.
                        if (ds.Tables[0].Rows[0][clmCount - 1].ToString() != "0")
                        {
                            faultname = ds.Tables[0].Rows[0][clmCount - 2].ToString()
                                        + ":"
                                        + ds.Tables[0].Rows[0][clmCount - 1].ToString();
                        }
                        else
                        {
                            faultname = ds.Tables[0].Rows[0][clmCount - 2].ToString();
                        }

                        // Each ':' part is split on '-' into a code and a description. For
                        // example, "F1-X:A2" gives the codes "F1,A2" and the descriptions
                        // "X,-/-/-".
                        var faultCodes = faultname.Split(':');

                        // The code is the text before the first '-', or the whole part when it has
                        // no dash.
                        string[] codeArr = faultCodes.Select(s => s.Split('-')[0]).ToArray();
                        // The description is the text between the first and second '-'. A missing
                        // or empty one becomes "-/-/-", so both lists keep the same length.
                        string[] descArr = faultCodes.Select(s =>
                        {
                            var parts = s.Split('-');
                            return (parts.Length > 1 && !string.IsNullOrEmpty(parts[1])) ? parts[1] : "-/-/-";
                        }).ToArray();

                        // With clmCount 7, these keys are jsonKeys[6], FaultCode, and jsonKeys[7],
                        // FaultValue. Each holds a comma-joined list.
                        rowDict.Add(jsonKeys[clmCount - 1], string.Join(",", codeArr));
                        rowDict.Add(jsonKeys[clmCount], string.Join(",", descArr));

                        bannerReturn.Add(rowDict);
                    }
                }

                // The result is serialized once, after all axes have been read.
                strBuilder.Append(JsonConvert.SerializeObject(bannerReturn));
            }
            catch (Exception ex)
            {
                // Clear drops any partial text, so a failure returns only the exception message.
                strBuilder.Clear().Append(ex.Message);
            }

            return strBuilder.ToString();
        }



        //GET
        [HttpGet]
        public string searchFaultRecords(string axisName, string tYear, string tMonth, string tWeek, string fCode)
        {
            // searchFaultRecords works like readFaultTable, with an added filter on data1 against
            // a list of fault codes.
            string strYear = tYear;
            string strMonth = tMonth;
            string strWeek = tWeek;
            string faultCodes = fCode;

            StringBuilder strBuilder = new StringBuilder();
            string strCmd = "";
            // The selected columns and jsonKeys are the same as in readFaultTable, so the JSON has
            // the same shape.
            string selectHead = "SELECT Id,设备名称,变频器名称,机械类型,日期,时间,data1,data2,data3,data4,data7 FROM faultrecord ";

            string strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            var axisParts = axisName.Split(':');
            string axis1 = axisParts[0];
            string axis2 = axisParts[1];
            string realCondition = null;
            StringBuilder faultCond = new StringBuilder();

            List<MySqlParameter> sqlParams = new List<MySqlParameter>();
            sqlParams.Add(new MySqlParameter("@axis1", axis1));
            sqlParams.Add(new MySqlParameter("@axis2", axis2));

            // The codes in fCode are separated by ':'. A value without a colon becomes a
            // one-element list.
            string[] faultArray;
            if (faultCodes.Contains(":"))
                faultArray = faultCodes.Split(':');
            else
                faultArray = new string[1] {faultCodes };

            // The first entry "All" turns off the code filter, whatever follows it.
            if (faultArray.Length == 0 || faultArray[0]=="All")
            {
                realCondition = "All";
            }

            // The code parameters are added before the date parameters. With two codes the list is
            // "(@p2,@p3)" and the date values continue from @p4.
            if(realCondition!= "All")
            {
                faultCond.Append("(");

                for(int i=0;i< faultArray.Length;i++)
                {
                    // Each code is bound as a parameter, so code text never enters the SQL
                    // directly.
                    faultCond.Append(addParam(sqlParams, faultArray[i]));
                    if (i != faultArray.Length - 1)
                    {
                        faultCond.Append(",");
                    }
                }
                faultCond.Append(")");
            }

            // Year "0" is rejected after the code parameters are built. The early return discards
            // them.
            if (strYear == "0")
            {
                return "Wrong filter";
            }
            if ((strMonth == "0") && (strWeek == "0"))
            {
                var yearArray = strYear.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    yeartStr.Append(addParam(sqlParams, yearArray[i]));
                    if (i != yearArray.Length - 1)
                    {
                        yeartStr.Append(",");
                    }
                }
                yeartStr.Append(")");

                // With "All", the WHERE clause keeps only the axis and date conditions.
                if (realCondition == "All")
                {
                    strCmd = selectHead + "WHERE 设备名称=@axis1" +
                   " AND 变频器名称=@axis2 AND SUBSTR(日期,1,4) IN " + yeartStr.ToString() +
                  " ORDER BY ID DESC";
                }
                else
                {
                    // Otherwise the code condition comes before the date condition. Both IN lists
                    // refer to parameters that are already in sqlParams.
                    strCmd = selectHead + "WHERE 设备名称=@axis1" +
                   " AND 变频器名称=@axis2 AND data1 IN " + faultCond.ToString() + " AND SUBSTR(日期,1,4) IN " + yeartStr.ToString() +
                  " ORDER BY ID DESC";
                }
            }
            else if ((strMonth != "0") && (strWeek == "0"))
            {
                var yearArray = strYear.Split('^');
                var monthArray = strMonth.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    for (int j = 0; j < monthArray.Length; j++)
                    {
                        yeartStr.Append(addParam(sqlParams, yearArray[i] + "/" + monthArray[j]));
                        if (i != yearArray.Length - 1 || j != monthArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                // The month branch builds its WHERE the same way, with the 7-character date
                // prefix.
                if (realCondition == "All")
                {
                    strCmd = selectHead + "WHERE 设备名称=@axis1" +
                   " AND 变频器名称=@axis2 AND SUBSTR(日期,1,7) IN " + yeartStr.ToString() +
                  " ORDER BY ID DESC";
                }
                else
                {
                    strCmd = selectHead + "WHERE 设备名称=@axis1" +
                   " AND 变频器名称=@axis2 AND data1 IN " + faultCond.ToString() + " AND SUBSTR(日期,1,7) IN " + yeartStr.ToString() +
                  " ORDER BY ID DESC";
                }
            }

            else if ((strMonth != "0") && (strWeek != "0"))
            {
                var weekArray = strWeek.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");

                for (int i = 0; i < weekArray.Length; i++)
                {
                    var ymdstr = weekArray[i].Split('/');
                    int year = int.Parse(ymdstr[0]);
                    int month = int.Parse(ymdstr[1]);
                    int day = int.Parse(ymdstr[2]);

                    DateTime dateTime = new DateTime(year, month, day);
                    for (int j = 0; j < 7; j++)
                    {
                        yeartStr.Append("'");
                        yeartStr.Append(dateTime.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                        yeartStr.Append("'");
                        if (j != 6 || i != weekArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                // The week branch compares full 日期 values against the seven literals per week
                // start.
                if (realCondition == "All")
                {
                    strCmd = selectHead + "WHERE 设备名称=@axis1" +
                   " AND 变频器名称=@axis2 AND 日期 IN " + yeartStr.ToString() +
                  " ORDER BY ID DESC";
                }
                else
                {
                    strCmd = selectHead + "WHERE 设备名称=@axis1" +
                   " AND 变频器名称=@axis2 AND data1 IN " + faultCond.ToString() + " AND 日期 IN " + yeartStr.ToString() +
                  " ORDER BY ID DESC";
                }
            }
            else return "Wrong filter";

 			
            try
            {
                mySqlCon.Open();
                MySqlDataAdapter mySqlDaObj = new MySqlDataAdapter(strCmd, mySqlCon);
                // The parameter list holds the axis, code and date parameters, in the order they
                // were created.
                mySqlDaObj.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
                DataSet mySqlDs = new DataSet();

                mySqlDaObj.Fill(mySqlDs);

                mySqlCon.Close();

                // These are the same eleven keys as in readFaultTable, paired by position with the
                // eleven selected columns.
                string[] jsonKeys = {"Id","DeviceName","AxisName","MachineType","FaultDate", "FaultTime","FaultCode","FaultValue","FaultUpTime","FaultDownTime","FaultDuration"};

                ArrayList bannerReturn = new ArrayList();

                int clmCount = mySqlDs.Tables[0].Columns.Count;	//11个数据
                int rowCount = mySqlDs.Tables[0].Rows.Count;

                // An empty result returns "no Data" instead of an empty JSON array.
                if(rowCount <= 0)
                {
                    strBuilder.Append("no Data");
                    return strBuilder.ToString();
                }

                for (int i = 0; i < rowCount; i++)//多行读取数据 
                {
                    Dictionary<string, object> rowDict = new Dictionary<string, object>();
                    for (int j = 0; j < clmCount; j++)
                    {
                        rowDict.Add(jsonKeys[j], mySqlDs.Tables[0].Rows[i][j].ToString());
                    }
                    bannerReturn.Add(rowDict);
                }
                strBuilder.Append(JsonConvert.SerializeObject(bannerReturn));
            }
            catch (Exception ex)
            {
                strBuilder.Append(ex.Message);
            }


            return strBuilder.ToString();
        }		

        //GET
        [HttpGet]
        public string readTrend(int taskId, string axisName, string tYear, string tMonth, string tWeek, int sysLan)
        {
            // readTrend returns one line per datarecord row for an axis. The row holds 日期 and five
            // (or, for 21, four) statistic columns chosen by taskId, filtered by year, month or
            // week.
            string strYear = tYear;
            string strMonth = tMonth;
            string strWeek = tWeek;

            string titles="";
            bool wpercent = false;
            string columnNameStr="";
            // taskId 21 to 26 each pick a fixed set of dataN columns and a title line. wpercent
            // decides whether the values are rounded before output. Other ids return "no Data".
            switch(taskId)
            {
                case 21:  //综合 	
                    // taskId 21 selects four columns after 日期, and its title line has four entries
                    // after the date.
                    columnNameStr = "SELECT 日期,data54,data55,data56,data57 FROM datarecord ";
                    if (sysLan==0) 
                         titles = "日期;综合健康度;利用率;运行质量;运行性能\r\n";
                    else 
                         titles = "Date;Health Level;Utilization;Operation Quality;Operation Performance\r\n";
                    wpercent = true;
                    break;

                case 22:  //母线电压 	
                    // The title order follows the SELECT order data29, data30, data31, data33,
                    // data32, so the fourth title belongs to data33.
                    columnNameStr = "SELECT 日期,data29,data30,data31,data33,data32 FROM datarecord ";
                    if (sysLan == 0) 
                         titles = "日期;直流母线电压最大值;最小值;平均值;上限;下限\r\n";
                    else 
                         titles = "Date;Vdc Max;Vdc Min;Vdc Average;Upper Limit;Lower Limit\r\n";
                    wpercent = false;
                    break;

                case 23:  //变频器温度 	
                    columnNameStr = "SELECT 日期,data39,data40,data41,data42,data43 FROM datarecord ";
                    if (sysLan == 0) 
                         titles = "日期;变频器温度最大值;最小值;平均值;报警值;故障值\r\n";
                    else 
                         titles = "Date;Inverter Temperature Max;Min;Average;Alarm Value;Fault Value\r\n";
                    wpercent = false;
                    break;

                case 24:  //电机温度 	
                    columnNameStr = "SELECT 日期,data34,data35,data36,data37,data38 FROM datarecord ";
                    if (sysLan == 0) 
                         titles = "日期;电机温度最大值;最小值;平均值;报警值;故障值\r\n";
                    else 
                         titles = "Date;Motor Temperature Max;Min;Average;Alarm Value;Fault Value\r\n";
                    wpercent = false;
                    break;

                // wpercent is true for 21, 25 and 26, the cases whose titles describe rates, so
                // those values are parsed and rounded.
                case 25:  //变频器负荷率 	
                    columnNameStr = "SELECT 日期,data44,data45,data46,data47,data48 FROM datarecord ";
                    if (sysLan == 0) 
                         titles = "日期;变频器负荷率最大值;最小值;平均值;上限;下限\r\n";
                    else 
                         titles = "Date;Inverter Load Rate Max;Min;Average;Upper Limit;Lower Limit\r\n";
                    wpercent = true;
                    break;

                case 26:  //电机负荷率 	
                    columnNameStr = "SELECT 日期,data49,data50,data51,data52,data53 FROM datarecord ";
                    if (sysLan == 0) 
                         titles = "日期;电机负荷率最大值;最小值;平均值;上限;下限\r\n";
                    else 
                         titles = "Date;Motor Load Rate Max;Min;Average;Upper Limit;Lower Limit\r\n";
                    wpercent = true;
                    break;

                default:  //no Data    
                    return "no Data";


            }

            // From here on, the filter and query steps match the fault readers. The results come
            // from datarecord in ascending Id order.
            StringBuilder strBuilder = new StringBuilder();	
            string sqlText	="";
            string 	strConn = WebConStr.GetConnStr();	//配置文件内写入数据库连接字符串
            using MySqlConnection mySqlCon = new MySqlConnection(strConn);

            var axisParts = axisName.Split(':');
            string axis1 = axisParts[0];
            string axis2 = axisParts[1];

            // The axis parameters come first, so the filter values get @p2 onward.
            List<MySqlParameter> sqlParams = new List<MySqlParameter>();
            sqlParams.Add(new MySqlParameter("@axis1", axis1));
            sqlParams.Add(new MySqlParameter("@axis2", axis2));

            if (strYear== "0")
            {
                return "Wrong filter";
            }
            // The same year, month and week modes as the fault readers apply. A week without a
            // month returns "Wrong filter".
            if ((strMonth== "0") && (strWeek== "0"))
            {
                var yearArray = strYear.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    yeartStr.Append(addParam(sqlParams, yearArray[i]));
                    if (i != yearArray.Length - 1)
                    {
                        yeartStr.Append(",");
                    }
                }
                yeartStr.Append(")");

               // Without a LIMIT, every matching datarecord row for the chosen years is returned.
               sqlText = columnNameStr+" WHERE 设备名称=@axis1" +
                 " AND 变频器名称=@axis2 AND SUBSTR(日期,1,4) IN "+ yeartStr.ToString() +" ORDER BY ID";
            }
            else if ((strMonth != "0") && (strWeek == "0"))
            {
                var yearArray = strYear.Split('^');
                var monthArray = strMonth.Split('^');

                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");
                for (int i = 0; i < yearArray.Length; i++)
                {
                    for(int j = 0; j < monthArray.Length; j++)
                    {
                        yeartStr.Append(addParam(sqlParams, yearArray[i] + "/" + monthArray[j]));
                        if (i != yearArray.Length - 1 || j != monthArray.Length - 1)
                        {
                            yeartStr.Append(",");
                        }
                    }                   
                }
                yeartStr.Append(")");

                // Month values are compared with the 7-character prefix of 日期, as in the other
                // readers.
                sqlText = columnNameStr + " WHERE 设备名称=@axis1" +
                " AND 变频器名称=@axis2 AND SUBSTR(日期,1,7) IN " + yeartStr.ToString() + " ORDER BY ID";
            }

            else if ((strMonth != "0") && (strWeek != "0")) 
            {
                var weekArray = strWeek.Split('^');
                
                StringBuilder yeartStr = new StringBuilder();
                yeartStr.Append("(");

                for (int i = 0; i < weekArray.Length; i++)
                {
                    var ymdstr = weekArray[i].Split('/');
                    int year = int.Parse(ymdstr[0]);
                    int month = int.Parse(ymdstr[1]);
                    int day = int.Parse(ymdstr[2]);

                    DateTime dateTime = new DateTime(year, month, day);
                    for (int j = 0; j < 7; j++)
                    {
                        yeartStr.Append("'");                        
                        yeartStr.Append(dateTime.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                        yeartStr.Append("'");
                        if(j!=6|| i!= weekArray.Length-1)
                        {
                            yeartStr.Append(",");
                        }
                    }
                }
                yeartStr.Append(")");

                // The week literals are written into the SQL as in the fault readers.
                sqlText = columnNameStr + " WHERE 设备名称=@axis1" +
                    " AND 变频器名称=@axis2 AND 日期 IN " + yeartStr.ToString() +
                    " ORDER BY ID";
            }
            else return "Wrong filter";			
			
            try
            {
                mySqlCon.Open();
                MySqlDataAdapter mySqlDaObj = new MySqlDataAdapter(sqlText, mySqlCon);
                mySqlDaObj.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
                DataSet mySqlDs = new DataSet();

                mySqlDaObj.Fill(mySqlDs);

                mySqlCon.Close();

                 
                int clmCount = mySqlDs.Tables[0].Columns.Count;
                int rowCount = mySqlDs.Tables[0].Rows.Count;				

                if (rowCount <= 0)
                {
                    strBuilder.Append("no Data");
                }
                else
                {
                    strBuilder.Append(titles);
                    // In rounded mode, column 0 (the date) is written as text and every other
                    // column is parsed as a double and rounded.
                    if (wpercent)
                    {
                        for (int i = 0; i < rowCount; i++)
                        {
                            strBuilder.Append(mySqlDs.Tables[0].Rows[i][0].ToString()).Append(";");   //为读取日期
                            for (int j = 1; j < clmCount; j++)
                            {
                                // Double.Parse throws on an empty or non-numeric cell. The catch
                                // then appends the exception message after the output built so
                                // far.
                                double tempDouble = Double.Parse(mySqlDs.Tables[0].Rows[i][j].ToString());
                                // Math.Round with two digits uses its default to-even rounding on
                                // exact midpoints. For example, 87.456 becomes 87.46.
                                tempDouble = Math.Round(tempDouble, 2);				
                                strBuilder.Append(tempDouble.ToString());
                                if (j != clmCount - 1)
                                    strBuilder.Append(";");
                            }
                            if (i != rowCount - 1)
                                strBuilder.Append("\r\n");
                        }
                    }
                    else
                    {
                        // In plain mode every column, the date included, is written with ToString
                        // and no rounding.
                        for (int i = 0; i < rowCount; i++)
                        {
                            for (int j = 0; j < clmCount; j++)
                            {
                                strBuilder.Append(mySqlDs.Tables[0].Rows[i][j].ToString());
                                if (j != clmCount - 1)
                                    strBuilder.Append(";");
                            }
                            if (i != rowCount - 1)
                                strBuilder.Append("\r\n");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strBuilder.Append(ex.Message);
            }
            return strBuilder.ToString();
        }


        /// <summary>
        /// This uses local server time. The yyyy_MM result is appended straight to table names by
        /// readRealData1 and readRealData0.
        /// </summary>
        private string currentYearMonth() // 获取当前年月
        {
            return DateTime.Now.ToString("yyyy_MM");
        }

        /// <summary>
        /// The two strings are exchanged through a temporary, so both variables passed by ref
        /// change.
        /// </summary>
        private void swapVar(ref string x1, ref string x2)	//this will swap the two strings for use
        {	
            string temp = x1;
            x1 = x2;
            x2 = temp;
        }

        /// <summary>
        /// The callers match these names by exact ColumnName equality. They must therefore spell
        /// the table columns exactly as the trace titles do.
        /// </summary>
        private static string[] kpiColumns(int taskId)
        {
            // The KPI columns of an infeed table (taskId 14) or an inverter table (otherwise).
            return taskId == 14
                ? new[] { "进线频率r66", "实际功率r82", "实际无功电流r76", "直流母线电压r70", "实际电流r68", "输入电压r72", "U1_U2电压r3661", "U2_U3电压r3662" }
                : new[] { "速度给定r62", "速度实际值r63", "直流母线电压r70", "转矩给定r79", "实际电流r68", "励磁电流给定r75", "转矩电流给定r77" };
        }

        /// <summary>
        /// This checks each char with char.IsLetterOrDigit, so letters outside ASCII also pass.
        /// Anything else, such as a space, quote or dot, fails.
        /// </summary>
        private static bool isSafeName(string name)
        {
            return name == null || name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        private static string addParam(List<MySqlParameter> sqlParams, string value)
        {
            string paramName = "@p" + sqlParams.Count;
            sqlParams.Add(new MySqlParameter(paramName, value));
            return paramName;
        }

        /// <summary>
        /// Each array row is one selectable value, indexed by a RealdataN number. In the columnName
        /// arrays, column 0 is the SQL column name. In the titles arrays, column sysLan (0 or 1) is
        /// the label.
        /// </summary>
        private class nameArr
        {
            /// <summary>
            /// The 22 rows of columnNameMM pair row by row with the 22 rows of titlesMM. For
            /// example, index 6 selects 直流母线电压, which is titled "直流母线电压(V)" or "DC Link
            /// Voltage(V)".
            /// </summary>
            public static string[,] columnNameMM =
               {{"速度给定值","Speed Setpoint"}, {"速度实际值","Actual Speed Value"},
                {"转矩给定","Torque Setpoint"}, {"转矩实际值","Actual Torque Value"},
                {"实际电流","Actual Current Value"},{"实际功率","Actual Power"},
                {"直流母线电压","DC Link Voltage"}, {"状态","Converter Status"},
                {"变频器进风口温度","Ambient Temperature"}, {"电机温度","Motor Temperature"},
                {"变频器温度","Converter Temperature"},
                {"实际励磁电流","Actual Excitation Current"},{"实际转矩电流","Actual Torque Current"},
                {"实际运行时间","Actual Run Time"},{"变频器散热器温度","Temperature of the inverter heat sink"},				
                {"变频器负荷率","Inverter Load Rate"}, {"电机负荷率","Motor Load Rate"},
                {"脉冲频率","Pulse Frequency"},{"电动能量消耗","Energy Drawn"}, {"回馈能量消耗","Energy Fed Back"},{"控制字","Control Word"},{"状态字","Status Word"}};

            /// <summary>
            /// The 11 rows of columnNameALM pair with the 11 rows of titlesALM, so valid ALM
            /// indexes run from 0 to 10.
            /// </summary>
            public static string[,] columnNameALM =
                { {"网侧频率","Line frequency"}, {"实际电流","Actual Current Value"}, {"实际功率","Actual Power"},
                    {"直流母线电压","DC Link Voltage"},{"整流状态字","Infeed Status Word"}, {"线电压UV","Line Voltage UW"},
                    {"线电压VW","Line Voltage VW"}, {"调制深度","Modulation Depth"}, {"电压给定","DC Link Voltage setpoint"},{"控制字","Control Word"},{"状态字","Status Word"} };
       
            /// <summary>
            /// The 9 rows of columnNameSLM pair with the 9 rows of titlesSLM.
            /// </summary>
            public static string[,] columnNameSLM =
                { {"网侧频率","Line frequency"}, {"实际电流","Actual Current Value"}, {"实际功率","Actual Power"},
                {"直流母线电压","DC Link Voltage"},{"整流状态字","Infeed Status Word"}, {"线电压UV","Line Voltage UW"},
                {"线电压VW","Line Voltage VW"},{"控制字","Control Word"},{"状态字","Status Word"}};
           
            /// <summary>
            /// The 3 rows of columnNameBLM pair with the 3 rows of titlesBLM.
            /// </summary>
            public static string[,] columnNameBLM =
                { {"控制字","Control Word"}, {"状态字","Status Word"}, {"直流母线电压","DC link voltage"}  };

            /// <summary>
            /// Column 0 holds the Chinese labels and column 1 the English ones. The callers index
            /// [columnId, sysLan], so any other sysLan value throws.
            /// </summary>
            public static string[,] titlesMM =
              {{"速度给定值(rpm)","Speed Setpoint(rpm)"}, {"速度实际值(rpm)","Actual Speed Value(rpm)"},
                {"转矩给定值(Nm)","Torque Setpoint(Nm)"}, {"转矩实际值(Nm)","Actual Torque Value(Nm)"},
                {"实际电流(A)","Actual Current Value(A)"},{"实际功率(kW)","Actual Power(kW)"},
                {"直流母线电压(V)","DC Link Voltage(V)"}, {"变频器状态","Converter Status"},
                {"环境温度(℃)","Ambient Temperature(℃)"}, {"电机温度(℃)","Motor Temperature(℃)"},
                {"变频器温度(℃)","Converter Temperature(℃)"},
                {"实际励磁电流(A)","Actual Excitation Current(A)"},
                {"实际转矩电流(A)","Actual Torque Current(A)"},
                {"实际运行时间(H)","Actual Run Time(H)"},
                {"变频器散热器温度(℃)","Temperature of the inverter heat sink(℃)"},
                {"变频器负荷率(%)","Inverter Load Rate(%)"}, {"电机负荷率(%)","Motor Load Rate(%)"},
                {"脉冲频率(kHz)","Pulse Frequency(kHz)"},{"电动能量消耗(kWh)","Electric energy consumption(kWh)"},
                {"回馈能量消耗(kWh)","Regenerative energy consumption(kWh)"},{"控制字","Control Word"},{"状态字","Status Word"}};

            /// <summary>
            /// This is the ALM title table, in the same row order as columnNameALM.
            /// </summary>
            public static string[,] titlesALM =
              { {"网侧频率(Hz)","Line frequency(Hz)"}, {"实际电流(A)","Actual Current Value(A)"}, {"实际功率(kW)","Actual Power(kW)"},
                    {"直流母线电压(V)","DC Link Voltage(V)"},{"整流状态字","Infeed Status Word"}, {"线电压UV(V)","Line Voltage UW(V)"},
                    {"线电压VW(V)","Line Voltage VW(V)"}, {"调制深度(%)","Modulation Depth(%)"}, {"电压给定(V)","DC Link Voltage setpoint(V)"},{"控制字","Control Word"},{"状态字","Status Word"} };
                
            /// <summary>
            /// This is the SLM title table, in the same row order as columnNameSLM.
            /// </summary>
            public static string[,] titlesSLM =
              { {"网侧频率(Hz)","Line frequency(Hz)"}, {"实际电流(A)","Actual Current Value"}, {"实际功率(kW)","Actual Power(kW)"},
                {"直流母线电压(V)","DC Link Voltage(V)"},{"整流状态字","Infeed Status Word"}, {"线电压UV(V)","Line Voltage UW(V)"},
                {"线电压VW(V)","Line Voltage VW(V)"},{"控制字","Control Word"},{"状态字","Status Word"}};
                
            /// <summary>
            /// This is the BLM title table, in the same row order as columnNameBLM.
            /// </summary>
            public static string[,] titlesBLM =
              { {"控制字","Control Word"}, {"状态字","Status Word"}, {"直流母线电压(V)","DC link voltage(V)"}  };

            /// <summary>
            /// titlesHV has the same [row, language] shape as titlesMM, with 22 rows, but some of
            /// its labels differ from those in titlesMM.
            /// </summary>
            public static string[,] titlesHV =
                {{"速度给定值(rpm)","Speed Setpoint(rpm)"}, {"速度实际值(rpm)","Actual Speed Value(rpm)"},
                {"转矩给定值(Nm)","Torque Setpoint(Nm)"}, {"转矩实际值(Nm)","Actual Torque Value(Nm)"},
                {"实际电流(A)","Actual Current Value(A)"},{"实际功率(kW)","Actual Power(kW)"},
                {"脉冲调制宽度(%)","Pulse Modulation Width(%)"}, {"变频器状态","Converter Status"},
                {"环境温度(℃)","Ambient Temperature(℃)"}, {"励磁实际值(A)","Actual Excitation(A)"},
                {"变频器温度(℃)","Converter Temperature(℃)"},{"实际励磁电流(A)","Actual Excitation Current(A)"},{"实际转矩电流(A)","Actual Torque Current(A)"},
                {"实际运行时间(H)","Actual Run Time(H)"},
                {"变频器散热器温度(℃)","Temperature of the inverter heat sink(℃)"},
                {"变频器负荷率(%)","Inverter Load Rate(%)"}, {"电机负荷率(%)","Motor Load Rate(%)"},
                {"脉冲频率(Hz)","Pulse Frequency(Hz)"},{"电动能量消耗(kWh)","Energy Drawn(kWh)"},
                {"回馈能量消耗(kWh)","Energy Fed Back(kWh)"},{"控制字","Control Word"},{"状态字","Status Word"}};
        }
    }
}
