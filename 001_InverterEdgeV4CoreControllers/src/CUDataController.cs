/*
 * Serves HTTP GET endpoints that read inverter and vibration records from MySQL and return them as
 * plain text: semicolon-joined numbers, JSON objects with titles/xdata/ydata, JSON string lists,
 * or a short message such as "no Data" or "Wrong filter". Most endpoints follow one path. They
 * split axisName at ':' into two names, turn the tYear/tMonth/tWeek filter into an IN list of
 * years, year/months or days, bind the collected values through AddParams, run the query and
 * format either the first row or every row. The vibration endpoints first call checkChannelName,
 * which reads the asset table to decide which channel columns are selected and what they are
 * called. Table names that come from the caller go through IsValidTableName before they are
 * spliced into SQL. No state is kept between requests; each call opens its own connection, and
 * failures inside a try block come back as the exception message in the response body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Hosting;
using MySqlConnector;
using System.Data;    // dataset
using System.Text;   // StringBuilder
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using System.Text.Json;

namespace InverterEdgeV4Core.Controllers
{
    /// <summary>
    /// Attribute routing with "[controller]/[action]" exposes each public action at
    /// CUData/&lt;method name&gt;, so renaming a method changes its URL.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class CUDataController : Controller
    {

        /// <summary>
        /// Returns the maxima of data39, data34, data44 and data49 for one device:inverter pair
        /// over the chosen period, as four ';'-separated values. The filter mode is picked from
        /// which arguments are "0": year only, year plus month, or week. In week mode tMonth only
        /// has to be something other than "0".
        /// </summary>
        [HttpGet]
		public string readGaugeData(string axisName,string tYear,string tMonth,string tWeek)
        {
			/*
			axisName: 设备名称:变频器名称
			tYear: 2021
			tMonth: 2021/06
			tWeek: 2021/06/01
			*/
			string axisname = axisName;
			string tyear = tYear;
			string tmonth = tMonth;
			string tweek = tWeek;
			// Matches the four aggregate columns below and is used only to size the placeholder
			// output when no row comes back.
			int dataCount = 4;

			StringBuilder sb = new StringBuilder();
			string sql = "";
			// An aggregate with no GROUP BY returns one row even when nothing matches, so an empty
			// period usually shows up as NULL cells rather than zero rows. The formatting loop
			// turns those cells into "-".
			string sql_p1 = "SELECT MAX(data39),MAX(data34),MAX(data44),MAX(data49) FROM datarecord ";
			String myConnStr = WebConStr.GetConnStr();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);
			Dictionary<string, string> sqlParams = new Dictionary<string, string>();

			// axisName must contain ':'. Without it, index 1 throws outside the try block and the
			// request fails instead of returning a message. Anything after a second colon is
			// ignored; for example, "a:b:c" gives device "a" and inverter "b".
			string[] str_axisName = axisname.Split(':');
			string str_deviceName = str_axisName[0];
			string str_inverterName = str_axisName[1];
			sqlParams.Add("@deviceName", str_deviceName);
			sqlParams.Add("@inverterName", str_inverterName);

			// A year of "0" is rejected before any other part of the filter is looked at.
			if (tyear == "0")
			{
				return "Wrong filter";
			}

			if (tmonth=="0" && tweek == "0")     //年筛选
            {
				// Years are separated by '^' and each is bound as its own parameter. For example,
				// "2021^2022" becomes "(@y0,@y1)" with @y0="2021" and @y1="2022", and these are
				// compared with the first four characters of 日期.
				string[] str_tyear = tyear.Split('^');
				int i;
				StringBuilder str_yarr = new StringBuilder();
				str_yarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					str_yarr.Append("@y" + i);
					sqlParams.Add("@y" + i, str_tyear[i]);
					if (i != str_tyear.Length - 1) { str_yarr.Append(","); }
				}
				str_yarr.Append(")");
				// The year test uses SUBSTR on the stored 日期 text, so that column is expected to
				// begin with a four-digit year.
				sql = sql_p1 + "WHERE 设备名称=@deviceName AND 变频器名称=@inverterName AND SUBSTR(日期,1,4) IN " + str_yarr.ToString() + " ORDER BY ID";
			}
			else if(tmonth !="0" && tweek == "0")    //年月筛选
            {
				// Every year is paired with every month. For example, tYear "2021^2022" and tMonth
				// "06^07" give four parameters, @ym0_0="2021/06", @ym0_1="2021/07",
				// @ym1_0="2022/06" and @ym1_1="2022/07", which are matched against the first seven
				// characters of 日期. Months therefore need two digits.
				string[] str_tyear = tyear.Split('^');
				string[] str_tmonth = tmonth.Split('^');

				int i, j;
				StringBuilder str_ymarr = new StringBuilder();
				str_ymarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					for(j=0;j< str_tmonth.Length; j++)
                    {
						str_ymarr.Append("@ym" + i + "_" + j);
						sqlParams.Add("@ym" + i + "_" + j, str_tyear[i] + "/" + str_tmonth[j]);
						// A comma follows every pair except the one where both indexes are at
						// their last value, so the list never ends in a comma.
						if (i != str_tyear.Length - 1 || j != str_tmonth.Length - 1) { str_ymarr.Append(","); }
					}
				}
				str_ymarr.Append(")");
				sql = sql_p1 + "WHERE 设备名称=@deviceName AND 变频器名称=@inverterName AND SUBSTR(日期,1,7) IN " + str_ymarr.ToString() + " ORDER BY ID";
			}
			else if(tmonth !="0" && tweek !="0")    //年月周筛选
            {
				// Each '^'-separated tWeek item is a start date in y/m/d form that expands to
				// seven consecutive days. For example, "2021/06/28" yields 2021/06/28 through
				// 2021/07/04, crossing into the next month. Malformed parts or an impossible date
				// throw from int.Parse or the DateTime constructor, outside the try block.
				string[] str_tweek = tweek.Split('^');
				int i, j;
				StringBuilder str_ymdarr = new StringBuilder();
				str_ymdarr.Append("(");
				for (i = 0; i < str_tweek.Length; i++)
				{
					string[] str_date_one = str_tweek[i].Split('/');
					int y = int.Parse(str_date_one[0]), m = int.Parse(str_date_one[1]), d = int.Parse(str_date_one[2]);
					DateTime dt = new DateTime(y, m, d);   //date foemat = 2021/07/01
					for (j = 0; j < 7; j++)
					{
						str_ymdarr.Append("'");
						// These days are written as quoted literals rather than parameters.
						// InvariantCulture keeps '/' as the separator; under other cultures, '/'
						// in a custom format becomes the local date separator, and the literals
						// would stop matching 日期.
						str_ymdarr.Append(dt.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
						str_ymdarr.Append("'");
						// A comma is skipped only after the seventh day of the last week, so two
						// weeks give fourteen comma-separated literals.
						if (j != 6 || i != str_tweek.Length - 1) { str_ymdarr.Append(","); }
					}
				}
				str_ymdarr.Append(")");
				sql = sql_p1 + "WHERE 设备名称=@deviceName AND 变频器名称=@inverterName AND 日期 IN " + str_ymdarr.ToString() + " ORDER BY ID";
			}
            else
            {
				return "Wrong filter";
			}

            try
			{
				// The connection is closed right after Fill because the rest of the work uses only
				// the in-memory DataSet. The using declaration still disposes it if Fill throws.
				myConn.Open();
				MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
				AddParams(mysqldataadapter, sqlParams);
				DataSet dataset = new DataSet();
				mysqldataadapter.Fill(dataset);
				myConn.Close();

				int k;
				int column = dataset.Tables[0].Columns.Count;
				int row = dataset.Tables[0].Rows.Count;

				// With no row at all, the output is "-;-;-;-;", with a trailing ';', unlike the
				// data branch below.
				if (row == 0)
				{
					for (k = 0; k < dataCount; k++) { sb.Append("-"); sb.Append(";"); }
				}
				else
				{
					for (k = 0; k < column; k++)
					{
						// A NULL aggregate reads as DBNull, whose ToString is empty, so missing
						// maxima appear as "-" instead of breaking double.Parse.
						if(dataset.Tables[0].Rows[0][k].ToString()=="")
                        {
							sb.Append("-");
						}
                        else
                        {
							// double.Parse and the later ToString both use the server's current
							// culture. Columns 2 and 3 (data44 and data49) are scaled to
							// percentages before rounding; for example, 0.4567 becomes 45.67.
							double value = double.Parse(dataset.Tables[0].Rows[0][k].ToString());
							if (k >= 2 && k <= 3) { value = value * 100;   }   //磨损量和剩余寿命显示为百分占比 2,3
							value = Math.Round(value, 2);
							sb.Append(value.ToString());
						}
						// The separator goes between columns only. For example, a result could
						// read "120.5;33;45.67;-".
						if (k != column - 1) { sb.Append(";"); }
					}
				}
			}
			catch (Exception ex)
			{
				// The message is appended after any values already written, so a partial result
				// can be followed by error text.
				sb.Append(ex.Message);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns ten ';'-separated values. The first three (data60, data59, data62) come from the
		/// newest datarecord row and the fourth (data4) from the newest inverterparameter row;
		/// neither query uses the date filter. The last six are period extremes from datarecord.
		/// Missing values print as "-".
		/// </summary>
		[HttpGet]
		public string readLabelData(string axisName, string tYear, string tMonth, string tWeek)
		{
			/*
			axisName: 设备名称:变频器名称
			tYear: 2021
			tMonth: 2021/06
			tWeek: 2021/06/01
			*/
			string axisname = axisName;
			string tyear = tYear;
			string tmonth = tMonth;
			string tweek = tWeek;

			StringBuilder sb = new StringBuilder();
			string sql = "";      //实时刷新最大正反转转速和最大温度，最大电机转速给View显示
			// Four of these columns take MAX and two (data4 and data24) take MIN. The output order
			// follows this column order.
			string sql_p1 = "SELECT MAX(data1),MIN(data4),MAX(data9),MAX(data21),MIN(data24),MAX(data29) FROM datarecord ";
			string sql_p2 = "";   //实时刷新当前正反转转速和当前温度， 及当前电机转速给View显示
			string sql_p3 = "";   //实时刷新逆变单元散热器温度
			String myConnStr = WebConStr.GetConnStr();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);
			Dictionary<string, string> sqlParams = new Dictionary<string, string>();

			string[] str_axisName = axisname.Split(':');
			string str_deviceName = str_axisName[0];
			string str_inverterName = str_axisName[1];
			sqlParams.Add("@deviceName", str_deviceName);
			sqlParams.Add("@inverterName", str_inverterName);
			// "Newest" means the highest ID for this device and inverter, whatever its date.
			sql_p2 = "SELECT data60,data59,data62 FROM datarecord WHERE 设备名称=@deviceName AND 变频器名称=@inverterName  ORDER BY ID DESC LIMIT 1";
			sql_p3 = "SELECT data4 FROM inverterparameter WHERE 设备名称=@deviceName AND 变频器名称=@inverterName  ORDER BY ID DESC LIMIT 1";
			// This check runs after the two latest-row queries are built but before any query is
			// sent, so a bad filter costs no database work.
			if (tyear == "0")
			{
				return "Wrong filter";
			}

			if (tmonth == "0" && tweek == "0")     //年筛选
			{
				string[] str_tyear = tyear.Split('^');
				int i;
				StringBuilder str_yarr = new StringBuilder();
				str_yarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					str_yarr.Append("@y" + i);
					sqlParams.Add("@y" + i, str_tyear[i]);
					if (i != str_tyear.Length - 1) { str_yarr.Append(","); }
				}
				str_yarr.Append(")");
				sql = sql_p1 + "WHERE 设备名称=@deviceName AND 变频器名称=@inverterName AND SUBSTR(日期,1,4) IN " + str_yarr.ToString() + " ORDER BY ID";
			}
			else if (tmonth != "0" && tweek == "0")    //年月筛选
			{
				string[] str_tyear = tyear.Split('^');
				string[] str_tmonth = tmonth.Split('^');

				int i, j;
				StringBuilder str_ymarr = new StringBuilder();
				str_ymarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					for (j = 0; j < str_tmonth.Length; j++)
					{
						str_ymarr.Append("@ym" + i + "_" + j);
						sqlParams.Add("@ym" + i + "_" + j, str_tyear[i] + "/" + str_tmonth[j]);
						if (i != str_tyear.Length - 1 || j != str_tmonth.Length - 1) { str_ymarr.Append(","); }
					}
				}
				str_ymarr.Append(")");
				sql = sql_p1 + "WHERE 设备名称=@deviceName AND 变频器名称=@inverterName AND SUBSTR(日期,1,7) IN " + str_ymarr.ToString() + " ORDER BY ID";
			}
			else if (tmonth != "0" && tweek != "0")    //年月周筛选
			{
				string[] str_tweek = tweek.Split('^');
				int i, j;
				StringBuilder str_ymdarr = new StringBuilder();
				str_ymdarr.Append("(");
				for (i = 0; i < str_tweek.Length; i++)
				{
					string[] str_date_one = str_tweek[i].Split('/');
					int y = int.Parse(str_date_one[0]), m = int.Parse(str_date_one[1]), d = int.Parse(str_date_one[2]);
					DateTime dt = new DateTime(y, m, d);   //date foemat = 2021/07/01
					for (j = 0; j < 7; j++)
					{
						str_ymdarr.Append("'");
						str_ymdarr.Append(dt.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
						str_ymdarr.Append("'");
						if (j != 6 || i != str_tweek.Length - 1) { str_ymdarr.Append(","); }
					}
				}
				str_ymdarr.Append(")");
				sql = sql_p1 + "WHERE 设备名称=@deviceName AND 变频器名称=@inverterName AND 日期 IN " + str_ymdarr.ToString() + " ORDER BY ID";
			}
			else
			{
				return "Wrong filter";
			}

			try
			{
				myConn.Open();
				// The three queries run one after another on the same open connection. The first
				// two bind only the device and inverter, because their SQL uses no filter
				// parameters.
				MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql_p2, myConn);
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@deviceName", str_deviceName);
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@inverterName", str_inverterName);
				DataSet dataset = new DataSet();
				mysqldataadapter.Fill(dataset);

				MySqlDataAdapter mysqldataadapter2 = new MySqlDataAdapter(sql_p3, myConn);
				mysqldataadapter2.SelectCommand.Parameters.AddWithValue("@deviceName", str_deviceName);
				mysqldataadapter2.SelectCommand.Parameters.AddWithValue("@inverterName", str_inverterName);
				DataSet dataset2 = new DataSet();
				mysqldataadapter2.Fill(dataset2);

				MySqlDataAdapter mysqldataadapter3 = new MySqlDataAdapter(sql, myConn);
				AddParams(mysqldataadapter3, sqlParams);
				DataSet dataset3 = new DataSet();
				mysqldataadapter3.Fill(dataset3);
				myConn.Close();


				int k;
				int column = dataset.Tables[0].Columns.Count;
				int row = dataset.Tables[0].Rows.Count;

				// A missing row or fewer than three columns gives "-;-;-;". In the data branch,
				// every value is followed by ';' because more fields always follow.
				if (row == 0 || column<3)
				{
					for (k = 0; k < 3; k++) { sb.Append("-"); sb.Append(";"); }
				}
				else
				{
					for (k = 0; k < column; k++)
					{
						if (dataset.Tables[0].Rows[0][k].ToString() == "")
						{
							sb.Append("-");
						}
						else
						{
							double value = double.Parse(dataset.Tables[0].Rows[0][k].ToString());
							value = Math.Round(value, 2);
							sb.Append(value.ToString());
						}
						sb.Append(";");
					}
				}

				// 逆变散热器

				int column2 = dataset2.Tables[0].Columns.Count;
				int row2 = dataset2.Tables[0].Rows.Count;
				// This part always ends with ';', whether it prints a value or the "-"
				// placeholder.
				if (row2 == 0 || column2 < 1)
				{
					sb.Append("-"); sb.Append(";");
				}
				else
				{
					if (dataset2.Tables[0].Rows[0][0].ToString() == "")
					{
						sb.Append("-");
					}
					else
					{
						double value = double.Parse(dataset2.Tables[0].Rows[0][0].ToString());
						value = Math.Round(value, 2);
						sb.Append(value.ToString());
					}
					sb.Append(";");
				}

				//最大转速读取

				int column3 = dataset3.Tables[0].Columns.Count;
				int row3 = dataset3.Tables[0].Rows.Count;
				// The final six fields have separators only between them, so the whole response
				// never ends with ';'. With no data anywhere it reads "-;-;-;-;-;-;-;-;-;-", which
				// is ten fields.
				if (row3 == 0 || column3 < 6)
				{

					for (k = 0; k < 6; k++) { sb.Append("-");
						if (k != 5) {
							sb.Append(";");
						}
					}
				}
				else
				{
					for (k = 0; k < column3; k++)
					{
						if (dataset3.Tables[0].Rows[0][k].ToString() == "")
						{
							sb.Append("-");
						}
						else
						{
							double value = double.Parse(dataset3.Tables[0].Rows[0][k].ToString());
							value = Math.Round(value, 2);
							sb.Append(value.ToString());
						}
						if (k != column3 - 1) { sb.Append(";"); }
					}
				}
			}
			catch (Exception ex)
			{
				sb.Append(ex.Message);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds a per-day chart of vibration velocity maximum and average from realdatacalcu for
		/// one line:device and machinery type. It selects only the channels the asset row names and
		/// returns JSON with titles, xdata (dates) and ydata (one series per selected column).
		/// </summary>
		[HttpGet]
		public string readvRSM(string axisName, string tYear, string tMonth, string tWeek, string MachineType)
        {
			/*
			axisName: 产线名称:设备名称
			tYear: 2021
			tMonth: 2021/06
			tWeek: 2021/06/01
			machineType: 机械类型   风机/齿轮箱/电机
			*/
			StringBuilder sb = new StringBuilder();

			//axisName  example:  line1:yfp1_1dong & line1:yfp1_1zhong & line1:yfp1_1xia
			string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
			string str_deviceName = str_axisName[1];
			// checkChannelName runs before the filter is checked and outside the try block, so an
			// asset with no matching row fails the request with an exception instead of a message.
			Dictionary<string, string> ChannelName = checkChannelName(axisName, MachineType);
			Dictionary<string, string> sqlParams = new Dictionary<string, string>();
			sqlParams.Add("@lineName", str_lineName);
			sqlParams.Add("@deviceName", str_deviceName);
			sqlParams.Add("@machineType", MachineType);
			string sql = "";
			// The formatted date becomes column 0, the x-axis. %m and %d are zero-padded, so
			// values look like 2021/06/01.
			string sql_p1 = "SELECT DATE_FORMAT(日期,'%Y/%m/%d') as Date";

			// Each named channel adds two columns, aliased "<channel name>_vRSM_Max" and
			// "_vRSM_Avg". The alias is written unquoted, so it works only for names MySQL accepts
			// as a bare identifier. If no channel is named, only the Date column is selected.
			if (!string.IsNullOrWhiteSpace(ChannelName["channel1"])) { sql_p1 += ", 振动速度最大值Channel1 as " + ChannelName["channel1"] + "_vRSM_Max,振动速度平均值Channel1 as " + ChannelName["channel1"] + "_vRSM_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel2"])) { sql_p1 += ", 振动速度最大值Channel2 as " + ChannelName["channel2"] + "_vRSM_Max,振动速度平均值Channel2 as " + ChannelName["channel2"] + "_vRSM_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel3"])) { sql_p1 += ", 振动速度最大值Channel3 as " + ChannelName["channel3"] + "_vRSM_Max,振动速度平均值Channel3 as " + ChannelName["channel3"] + "_vRSM_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel4"])) { sql_p1 += ", 振动速度最大值Channel4 as " + ChannelName["channel4"] + "_vRSM_Max,振动速度平均值Channel4 as " + ChannelName["channel4"] + "_vRSM_Avg "; }

			sql_p1 += " FROM realdatacalcu ";

			string tyear = tYear;
			string tmonth = tMonth;
			string tweek = tWeek;

			if (tyear == "0")
			{
				return "Wrong filter";
			}

			if (tmonth == "0" && tweek == "0")     //年筛选
			{
				string[] str_tyear = tyear.Split('^');
				int i;
				StringBuilder str_yarr = new StringBuilder();
				str_yarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					str_yarr.Append("@y" + i);
					sqlParams.Add("@y" + i, str_tyear[i]);
					if (i != str_tyear.Length - 1) { str_yarr.Append(","); }
				}
				str_yarr.Append(")");
				// Filters here compare against the formatted date string, not the raw column, so
				// the year, year/month and day forms line up with the "%Y/%m/%d" output.
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND SUBSTR(DATE_FORMAT(日期,'%Y/%m/%d'),1,4) IN " + str_yarr.ToString() + " ORDER BY 日期";
			}
			else if (tmonth != "0" && tweek == "0")    //年月筛选
			{
				string[] str_tyear = tyear.Split('^');
				string[] str_tmonth = tmonth.Split('^');

				int i, j;
				StringBuilder str_ymarr = new StringBuilder();
				str_ymarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					for (j = 0; j < str_tmonth.Length; j++)
					{
						str_ymarr.Append("@ym" + i + "_" + j);
						sqlParams.Add("@ym" + i + "_" + j, str_tyear[i] + "/" + str_tmonth[j]);
						if (i != str_tyear.Length - 1 || j != str_tmonth.Length - 1) { str_ymarr.Append(","); }
					}
				}
				str_ymarr.Append(")");
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType  AND SUBSTR(DATE_FORMAT(日期,'%Y/%m/%d'),1,7) IN " + str_ymarr.ToString() + " ORDER BY 日期";
			}
			else if (tmonth != "0" && tweek != "0")    //年月周筛选
			{
				string[] str_tweek = tweek.Split('^');
				int i, j;
				StringBuilder str_ymdarr = new StringBuilder();
				str_ymdarr.Append("(");
				for (i = 0; i < str_tweek.Length; i++)
				{
					string[] str_date_one = str_tweek[i].Split('/');
					int y = int.Parse(str_date_one[0]), m = int.Parse(str_date_one[1]), d = int.Parse(str_date_one[2]);
					DateTime dt = new DateTime(y, m, d);   //date foemat = 2021/07/01
					for (j = 0; j < 7; j++)
					{
						str_ymdarr.Append("'");
						str_ymdarr.Append(dt.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
						str_ymdarr.Append("'");
						if (j != 6 || i != str_tweek.Length - 1) { str_ymdarr.Append(","); }
					}
				}
				str_ymdarr.Append(")");
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND DATE_FORMAT(日期,'%Y/%m/%d') IN " + str_ymdarr.ToString() + " ORDER BY 日期";
			}
			else
			{
				return "Wrong filter";
			}
			// This endpoint reads from the connection string returned by GetConnStr_DT, which is
			// not the one the inverter endpoints above use.
			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);

			try
			{
				myConn.Open();
				MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
				AddParams(mysqldataadapter, sqlParams);
				DataSet dataset = new DataSet();
				mysqldataadapter.Fill(dataset);
				myConn.Close();

				int column = dataset.Tables[0].Columns.Count;
				int row = dataset.Tables[0].Rows.Count;
				// An empty result returns the literal "no Data" rather than JSON.
				if (row <= 0)   //表中没有数据
                {
					sb.Append("no Data");
                }
                else
                {
					int j, i, k;
					// Every column after Date becomes one title and one y series. For example, two
					// named channels give five columns, so four titles and four series, each as
					// long as the number of dates.
					string[] titles = new string[column - 1];   //标题
					string[] xdata = new string[row];  //X轴数据
					string[][] ydata = new string[column - 1][];

					for (j = 0; j < column-1 ; j++)
                    {
						titles[j] = dataset.Tables[0].Columns[j + 1].ColumnName;
					}
					for (k = 0; k < row; k++)
					{
						xdata[k] = dataset.Tables[0].Rows[k][0].ToString();
					}
					for (j = 0; j < column - 1; j++)
					{
						ydata[j] = new string[row];
						for (i = 0; i < row; i++)
						{
							double value = Convert.ToDouble(dataset.Tables[0].Rows[i][j + 1]);
							value = Math.Round(value, 2);
							ydata[j][i] = value.ToString();
						}
					}

					var dict = new Dictionary<string, object>();
					dict.Add("titles", titles);
					dict.Add("xdata", xdata);
					dict.Add("ydata", ydata);

					// Values are serialized as strings, giving a shape like
					// {"titles":["x_vRSM_Max"],"xdata":["2021/06/01"],"ydata":[["1.23"]]}.
					var jsonStr = JsonSerializer.Serialize(dict);
					sb.Append(jsonStr);
				}

			}
			catch (Exception ex)
			{
				sb.Append(ex.Message);
			}
			return sb.ToString();
		}

        /// <summary>
        /// Same flow and output shape as readvRSM, but it reads the vibration acceleration maximum
        /// and average columns and suffixes the titles with _aRSM.
        /// </summary>
        [HttpGet]
        public string readaRSM(string axisName, string tYear, string tMonth, string tWeek, string MachineType)
        {
            /*
            axisName: 产线名称:设备名称
            tYear: 2021
            tMonth: 2021/06
            tWeek: 2021/06/01
            machineType: 机械类型   风机/齿轮箱/电机
            */
            StringBuilder sb = new StringBuilder();

            //axisName  example:  line1:yfp1_1dong & line1:yfp1_1zhong & line1:yfp1_1xia
            string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
            string str_deviceName = str_axisName[1];
            // The asset lookup is repeated on every call; the channel names found there decide
            // both which columns appear and what their titles read.
            Dictionary<string, string> ChannelName = checkChannelName(axisName, MachineType);
			Dictionary<string, string> sqlParams = new Dictionary<string, string>();
			sqlParams.Add("@lineName", str_lineName);
			sqlParams.Add("@deviceName", str_deviceName);
			sqlParams.Add("@machineType", MachineType);
            string sql = "";      //加速度筛选读取数据
            string sql_p1 = "SELECT DATE_FORMAT(日期,'%Y/%m/%d') as Date";

			if (!string.IsNullOrWhiteSpace(ChannelName["channel1"]))
				{ sql_p1 += ", 振动加速度最大值Channel1 as " + ChannelName["channel1"] + "_aRSM_Max,振动加速度平均值Channel1 as " + ChannelName["channel1"] + "_aRSM_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel2"]))
				{ sql_p1 += ", 振动加速度最大值Channel2 as " + ChannelName["channel2"] + "_aRSM_Max,振动加速度平均值Channel2 as " + ChannelName["channel2"] + "_aRSM_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel3"]))
				{ sql_p1 += ", 振动加速度最大值Channel3 as " + ChannelName["channel3"] + "_aRSM_Max,振动加速度平均值Channel3 as " + ChannelName["channel3"] + "_aRSM_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel4"]))
				{ sql_p1 += ", 振动加速度最大值Channel4 as " + ChannelName["channel4"] + "_aRSM_Max,振动加速度平均值Channel4 as " + ChannelName["channel4"] + "_aRSM_Avg "; }

				// The FROM clause is appended only after all channel columns, so the SELECT list
				// always ends before the table name whatever channels exist.
				sql_p1 += " FROM realdatacalcu ";

            string tyear = tYear;
            string tmonth = tMonth;
            string tweek = tWeek;

            if (tyear == "0")
            {
                return "Wrong filter";
            }

			if (tmonth == "0" && tweek == "0")     //年筛选
			{
				string[] str_tyear = tyear.Split('^');
				int i;
				StringBuilder str_yarr = new StringBuilder();
				str_yarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					str_yarr.Append("@y" + i);
					sqlParams.Add("@y" + i, str_tyear[i]);
					if (i != str_tyear.Length - 1) { str_yarr.Append(","); }
				}
				str_yarr.Append(")");
				// Each filter mode binds its own parameter names (@y… or @ym…), added to the same
				// dictionary as the line, device and machinery-type values before AddParams binds
				// them all.
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND SUBSTR(DATE_FORMAT(日期,'%Y/%m/%d'),1,4) IN " + str_yarr.ToString() + " ORDER BY 日期";
			}
			else if (tmonth != "0" && tweek == "0")    //年月筛选
			{
				string[] str_tyear = tyear.Split('^');
				string[] str_tmonth = tmonth.Split('^');

				int i, j;
				StringBuilder str_ymarr = new StringBuilder();
				str_ymarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					for (j = 0; j < str_tmonth.Length; j++)
					{
						str_ymarr.Append("@ym" + i + "_" + j);
						sqlParams.Add("@ym" + i + "_" + j, str_tyear[i] + "/" + str_tmonth[j]);
						if (i != str_tyear.Length - 1 || j != str_tmonth.Length - 1) { str_ymarr.Append(","); }
					}
				}
				str_ymarr.Append(")");
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND SUBSTR(DATE_FORMAT(日期,'%Y/%m/%d'),1,7) IN " + str_ymarr.ToString() + " ORDER BY 日期";
			}
			else if (tmonth != "0" && tweek != "0")    //年月周筛选
			{
				// Week items are expanded to seven days exactly as in the other endpoints; a bad
				// date throws outside the try block.
				string[] str_tweek = tweek.Split('^');
				int i, j;
				StringBuilder str_ymdarr = new StringBuilder();
				str_ymdarr.Append("(");
				for (i = 0; i < str_tweek.Length; i++)
				{
					string[] str_date_one = str_tweek[i].Split('/');
					int y = int.Parse(str_date_one[0]), m = int.Parse(str_date_one[1]), d = int.Parse(str_date_one[2]);
					DateTime dt = new DateTime(y, m, d);   //date foemat = 2021/07/01
					for (j = 0; j < 7; j++)
					{
						str_ymdarr.Append("'");
						str_ymdarr.Append(dt.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
						str_ymdarr.Append("'");
						if (j != 6 || i != str_tweek.Length - 1) { str_ymdarr.Append(","); }
					}
				}
				str_ymdarr.Append(")");
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND DATE_FORMAT(日期,'%Y/%m/%d') IN " + str_ymdarr.ToString() + " ORDER BY 日期";
			}
			else
			{
				return "Wrong filter";
			}
			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);

			try
			{
				myConn.Open();
				MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
				AddParams(mysqldataadapter, sqlParams);
				DataSet dataset = new DataSet();
				mysqldataadapter.Fill(dataset);
				myConn.Close();

				int column = dataset.Tables[0].Columns.Count;
				int row = dataset.Tables[0].Rows.Count;
				// Rows come back ordered by 日期, so xdata and every y series run oldest to newest.
				if (row <= 0)   //表中没有数据
				{
					sb.Append("no Data");
				}
				else
				{
					int j, i, k;
					string[] titles = new string[column - 1];   //标题
					string[] xdata = new string[row];  //X轴数据
					string[][] ydata = new string[column - 1][];

					for (j = 0; j < column - 1; j++)
					{
						titles[j] = dataset.Tables[0].Columns[j + 1].ColumnName;
					}
					for (k = 0; k < row; k++)
					{
						xdata[k] = dataset.Tables[0].Rows[k][0].ToString();
					}
					for (j = 0; j < column - 1; j++)
					{
						ydata[j] = new string[row];
						for (i = 0; i < row; i++)
						{
							// All series are rounded to two decimals, like the velocity chart.
							double value = Convert.ToDouble(dataset.Tables[0].Rows[i][j + 1]);
							value = Math.Round(value, 2);
							ydata[j][i] = value.ToString();
						}
					}

					var dict = new Dictionary<string, object>();
					dict.Add("titles", titles);
					dict.Add("xdata", xdata);
					dict.Add("ydata", ydata);

					var jsonStr = JsonSerializer.Serialize(dict);
					sb.Append(jsonStr);
				}

			}
			catch (Exception ex)
			{
				sb.Append(ex.Message);
			}
			return sb.ToString();
		}

        /// <summary>
        /// Same flow and output shape as readvRSM for the bearing indicator maximum and average
        /// columns, titled with the _DKW suffix.
        /// </summary>
        [HttpGet]
        public string readDKW(string axisName, string tYear, string tMonth, string tWeek, string MachineType)
        {
            /*
			axisName: 产线名称:设备名称
			tYear: 2021
			tMonth: 2021/06
			tWeek: 2021/06/01
			machineType: 机械类型   风机/齿轮箱/电机
			*/
            StringBuilder sb = new StringBuilder();

            //axisName  example:  line1:yfp1_1dong & line1:yfp1_1zhong & line1:yfp1_1xia
            string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
			string str_deviceName = str_axisName[1];
            Dictionary<string, string> ChannelName = checkChannelName(axisName, MachineType);
			Dictionary<string, string> sqlParams = new Dictionary<string, string>();
			sqlParams.Add("@lineName", str_lineName);
			sqlParams.Add("@deviceName", str_deviceName);
			sqlParams.Add("@machineType", MachineType);
            string sql = "";
            string sql_p1 = "SELECT DATE_FORMAT(日期,'%Y/%m/%d') as Date";

			// A channel whose name is null, empty or whitespace is skipped, so the title list may
			// have gaps relative to channel1–channel4.
			if (!string.IsNullOrWhiteSpace(ChannelName["channel1"])) 
				{ sql_p1 += ", 轴承指标最大值Channel1 as " + ChannelName["channel1"] + "_DKW_Max,轴承指标平均值Channel1 as " + ChannelName["channel1"] + "_DKW_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel2"]))
				{ sql_p1 += ", 轴承指标最大值Channel2 as " + ChannelName["channel2"] + "_DKW_Max,轴承指标平均值Channel2 as " + ChannelName["channel2"] + "_DKW_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel3"]))
				{ sql_p1 += ", 轴承指标最大值Channel3 as " + ChannelName["channel3"] + "_DKW_Max,轴承指标平均值Channel3 as " + ChannelName["channel3"] + "_DKW_Avg "; }
			if (!string.IsNullOrWhiteSpace(ChannelName["channel4"]))
				{ sql_p1 += ", 轴承指标最大值Channel4 as " + ChannelName["channel4"] + "_DKW_Max,轴承指标平均值Channel4 as " + ChannelName["channel4"] + "_DKW_Avg "; }

				sql_p1 += " FROM realdatacalcu ";

            string tyear = tYear;
            string tmonth = tMonth;
            string tweek = tWeek;

            if (tyear == "0")
            {
                return "Wrong filter";
            }


            // A filter where tMonth is "0" but tWeek is set falls through to the final else and
            // returns "Wrong filter".
            if (tmonth == "0" && tweek == "0")     //年筛选
			{
				string[] str_tyear = tyear.Split('^');
				int i;
				StringBuilder str_yarr = new StringBuilder();
				str_yarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					str_yarr.Append("@y" + i);
					sqlParams.Add("@y" + i, str_tyear[i]);
					if (i != str_tyear.Length - 1) { str_yarr.Append(","); }
				}
				str_yarr.Append(")");
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND SUBSTR(DATE_FORMAT(日期,'%Y/%m/%d'),1,4) IN " + str_yarr.ToString() + " ORDER BY 日期";
			}
			else if (tmonth != "0" && tweek == "0")    //年月筛选
			{
				string[] str_tyear = tyear.Split('^');
				string[] str_tmonth = tmonth.Split('^');

				int i, j;
				StringBuilder str_ymarr = new StringBuilder();
				str_ymarr.Append("(");
				for (i = 0; i < str_tyear.Length; i++)
				{
					for (j = 0; j < str_tmonth.Length; j++)
					{
						str_ymarr.Append("@ym" + i + "_" + j);
						sqlParams.Add("@ym" + i + "_" + j, str_tyear[i] + "/" + str_tmonth[j]);
						if (i != str_tyear.Length - 1 || j != str_tmonth.Length - 1) { str_ymarr.Append(","); }
					}
				}
				str_ymarr.Append(")");
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND SUBSTR(DATE_FORMAT(日期,'%Y/%m/%d'),1,7) IN " + str_ymarr.ToString() + " ORDER BY 日期";
			}
			else if (tmonth != "0" && tweek != "0")    //年月周筛选
			{
				string[] str_tweek = tweek.Split('^');
				int i, j;
				StringBuilder str_ymdarr = new StringBuilder();
				str_ymdarr.Append("(");
				for (i = 0; i < str_tweek.Length; i++)
				{
					string[] str_date_one = str_tweek[i].Split('/');
					int y = int.Parse(str_date_one[0]), m = int.Parse(str_date_one[1]), d = int.Parse(str_date_one[2]);
					DateTime dt = new DateTime(y, m, d);   //date foemat = 2021/07/01
					for (j = 0; j < 7; j++)
					{
						str_ymdarr.Append("'");
						str_ymdarr.Append(dt.AddDays(j).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
						str_ymdarr.Append("'");
						if (j != 6 || i != str_tweek.Length - 1) { str_ymdarr.Append(","); }
					}
				}
				str_ymdarr.Append(")");
				sql = sql_p1 + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND DATE_FORMAT(日期,'%Y/%m/%d') IN " + str_ymdarr.ToString() + " ORDER BY 日期";
			}
			else
			{
				return "Wrong filter";
			}
			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);


			try
			{
				myConn.Open();
				MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
				AddParams(mysqldataadapter, sqlParams);
				DataSet dataset = new DataSet();
				mysqldataadapter.Fill(dataset);
				myConn.Close();

				// Column count is read from the result, so the number of series follows however
				// many channels were selected.
				int column = dataset.Tables[0].Columns.Count;
				int row = dataset.Tables[0].Rows.Count;
				if (row <= 0)   //表中没有数据
				{
					sb.Append("no Data");
				}
				else
				{
					int j, i, k;
					string[] titles = new string[column - 1];   //标题
					string[] xdata = new string[row];  //X轴数据
					string[][] ydata = new string[column - 1][];

					for (j = 0; j < column - 1; j++)
					{
						titles[j] = dataset.Tables[0].Columns[j + 1].ColumnName;
					}
					for (k = 0; k < row; k++)
					{
						xdata[k] = dataset.Tables[0].Rows[k][0].ToString();
					}
					for (j = 0; j < column - 1; j++)
					{
						ydata[j] = new string[row];
						for (i = 0; i < row; i++)
						{
							// A NULL average or maximum on any day aborts the whole chart with the
							// conversion error message.
							double value = Convert.ToDouble(dataset.Tables[0].Rows[i][j + 1]);
							value = Math.Round(value, 2);
							ydata[j][i] = value.ToString();
						}
					}

					var dict = new Dictionary<string, object>();
					dict.Add("titles", titles);
					dict.Add("xdata", xdata);
					dict.Add("ydata", ydata);

					var jsonStr = JsonSerializer.Serialize(dict);
					sb.Append(jsonStr);
				}

			}
			catch (Exception ex)
			{
				sb.Append(ex.Message);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns only the asset channels that have a non-blank name, as a JSON object keyed
		/// channel1–channel4. Unnamed channels are left out rather than sent as null.
		/// </summary>
		[HttpGet]
		public string readChannel(int taskId, string axisName, string MachineType)
        {
			Dictionary<string, string> names = checkChannelName(axisName, MachineType);
			Dictionary<string, string> res = names.Where(kv => !string.IsNullOrWhiteSpace(kv.Value)).ToDictionary(kv => kv.Key, kv => kv.Value);
			return JsonSerializer.Serialize(res);
		}

		/// <summary>
		/// Lists the "yyyy/MM" months for which a table exists under the given name prefix in the
		/// motoredge_v1 schema. Months after the current one are dropped and results run newest
		/// first, joined with ';'.
		/// </summary>
		[HttpGet]
		public string readYearMonth(int taskId, string axisName, string tableNamePrefix)
        {  //指定表前缀下，查询所有有数据的 "YYYY/MM"
			int prefixLength = tableNamePrefix.Length;
			StringBuilder sb = new StringBuilder();

			//axisName  example:  line1:yfp1_1dong & line1:yfp1_1zhong & line1:yfp1_1xia
			string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
			string str_deviceName = str_axisName[1];

			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);

			// The prefix length is put into the SQL as a number while the prefix itself is bound,
			// so the first prefixLength characters of each table name are compared to it. The schema name is
			// fixed.
			string sql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA='motoredge_v1' AND substr(TABLE_NAME,1," + prefixLength + ")=@prefix ORDER BY TABLE_NAME DESC";
			try
            {
				myConn.Open();
				MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@prefix", tableNamePrefix);
				DataSet dataset = new DataSet();
				mysqldataadapter.Fill(dataset);
				myConn.Close();

				int column = dataset.Tables[0].Columns.Count;
				int row = dataset.Tables[0].Rows.Count;
				if (row <= 0)   //表中没有数据
				{
					sb.Append("no Data");
				}
				else
				{
					// The last seven characters of each table name are read as "yyyy_MM". For
					// example, a name ending "2021_06" gives year 2021 and month 6, and "2021/06"
					// is returned. A shorter or non-numeric suffix throws, and the message is
					// appended to any months already written.
					int i,day=1;
					string tb;
					
					DateTime dtNow = DateTime.Now;
					DateTime dt;
					int y, mm;
					for (i = 0; i < row; i++)
					{
						tb = dataset.Tables[0].Rows[i][0].ToString();
						tb = tb.Substring(tb.Length - 7);
						y = Convert.ToInt32(tb.Split('_')[0]);
						mm = Convert.ToInt32(tb.Split('_')[1]);
						// Day 1 is compared with now, so the current month is kept as soon as it
						// starts while any later month is skipped. For example, on 2021/06/15,
						// 2021_06 is kept and 2021_07 is dropped.
						dt = new DateTime(y, mm, day);
						if (DateTime.Compare(dt, dtNow) <= 0)
                        {

							tb = tb.Replace('_', '/');
							sb.Append(tb);
							if (i != row - 1)
							{
								sb.Append(';');
							}
						}
					}
					// If every table found was in a future month, nothing was appended and the
					// caller gets "no Data".
					if (sb.Length == 0)
					{
						sb.Append("no Data");
					}

				}
			}
			catch (Exception ex)
			{
				sb.Append(ex.Message);
			}

			return sb.ToString();      //返回时间字符串
		}

		/// <summary>
		/// Returns the distinct 日期 values in the named table for one line, device and machinery
		/// type, newest first, as a JSON string list. This endpoint has no try block, so database
		/// errors reach the caller as a failed request.
		/// </summary>
		[HttpGet]
		public string readDatesFromYM(int taskId, string axisName, string tableName, string machineType)
		{  //指定表表名下，查询所有有数据的 "YYYY/MM/DD"，返回json list
			string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
			string str_deviceName = str_axisName[1];
			StringBuilder sb = new StringBuilder();
			// The table name cannot be bound as a parameter, so it is checked against
			// IsValidTableName before being spliced into the SQL. Any name that fails gives "no
			// Data" without a query.
			if (!IsValidTableName(tableName))
			{
				return "no Data";
			}
			string sql = "SELECT distinct 日期 FROM " + tableName + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType ORDER BY 日期 DESC";
			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);
			myConn.Open();
			MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@lineName", str_lineName);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@deviceName", str_deviceName);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@machineType", machineType ?? "");
			DataSet dataset = new DataSet();
			mysqldataadapter.Fill(dataset);
			myConn.Close();

			int column = dataset.Tables[0].Columns.Count;
			int row = dataset.Tables[0].Rows.Count;
			if (row <= 0)   //表中没有数据
			{
				return "no Data";
			}
			else
			{
				// Field<string> needs the column to come back as text; a NULL cell becomes null in
				// the list.
				var dates = dataset.Tables[0].AsEnumerable().Select(r => r.Field<string>("日期")).ToList();
				return JsonSerializer.Serialize(dates);
			}
		}

		/// <summary>
		/// Returns the distinct 时间 values recorded on one date in the named table, in ascending
		/// order, as a JSON string list. It follows the same validation and no-try behavior as
		/// readDatesFromYM.
		/// </summary>
		[HttpGet]
		public string readTimes(int taskId, string axisName, string tableName, string date, string machineType)
		{  //指定表表名下，查询所有有数据的 "xx:xx:xx"，返回json list
			string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
			string str_deviceName = str_axisName[1];
			if (!IsValidTableName(tableName))
			{
				return "no Data";
			}
			// @date is compared with the stored 日期 as-is, so the caller must send the same text
			// readDatesFromYM returned.
			string sql = "SELECT distinct 时间 FROM " + tableName + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 日期=@date AND 机械类型=@machineType ORDER BY 时间";
			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);
			myConn.Open();
			MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@lineName", str_lineName);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@deviceName", str_deviceName);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@date", date ?? "");
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@machineType", machineType ?? "");
			DataSet dataset = new DataSet();
			mysqldataadapter.Fill(dataset);
			myConn.Close();

			int column = dataset.Tables[0].Columns.Count;
			int row = dataset.Tables[0].Rows.Count;
			if (row <= 0)   //表中没有数据
			{
				return "no Data";
			}
			else
			{
				var times = dataset.Tables[0].AsEnumerable().Select(r => r.Field<string>("时间")).ToList();
				return JsonSerializer.Serialize(times);
			}
		}

		/// <summary>
		/// Looks up the asset row for a line:device and machinery type and returns its four channel
		/// names under the keys channel1–channel4. The three chart endpoints use these keys to
		/// choose columns, and readChannel uses them to list named channels.
		/// </summary>
		public Dictionary<string, string> checkChannelName(string axisName, string machineType)
		{// 获取通道名
			string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
			string str_deviceName = str_axisName[1];
			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);
			myConn.Open();
			string sql = "select * from asset where 产线名称=@lineName and 设备名称=@deviceName and 机械类型=@machineType";
			MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@lineName", str_lineName);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@deviceName", str_deviceName);
			mysqldataadapter.SelectCommand.Parameters.AddWithValue("@machineType", machineType ?? "");
			DataSet dataset = new DataSet();
			mysqldataadapter.Fill(dataset);
			myConn.Close();

			// Only the first matching row is used. With no match, Rows[0] throws, and since there
			// is no try here the exception propagates to the calling endpoint.
			DataRow dataRow_Asset = dataset.Tables[0].Rows[0];
			string str_channelName_1 = dataRow_Asset.Field<string>("通道1名称");
			string str_channelName_2 = dataRow_Asset.Field<string>("通道2名称");
			string str_channelName_3 = dataRow_Asset.Field<string>("通道3名称");
			string str_channelName_4 = dataRow_Asset.Field<string>("通道4名称");

			// All four keys are always present, so callers can index them directly. A NULL name
			// arrives as null, which IsNullOrWhiteSpace treats the same as blank.
			return new Dictionary<string, string>() { { "channel1", str_channelName_1 }, { "channel2", str_channelName_2 }, { "channel3", str_channelName_3 }, { "channel4", str_channelName_4 } };
		}

		/// <summary>
		/// Reads one stored spectrum (X against Y) for a given date and time and returns it as
		/// chart JSON with a single series. taskChannel chooses which spectrum title is used.
		/// </summary>
		[HttpGet]
		public string readVAE(int taskChannel, string axisName, string tableName, string date, string time, string machineType, int sysLan)
		{
			// Row index follows taskChannel 14, 15 and 16; the column is picked by sysLan, 0 for
			// the Chinese title and 1 for the English one. Any other sysLan throws when the SQL is
			// built, before the try block.
			string[,] spectrumTitles = { { "振动速度频谱", "Vibration Velocity Spectrum" }, { "振动加速度频谱", "Vibration Acceleration Spectrum" }, { "振动加速度包络频谱", "Vibration Acceleration Envelope spectrum" } };
			StringBuilder sb = new StringBuilder();

			//axisName  example:  line1:yfp1_1dong & line1:yfp1_1zhong & line1:yfp1_1xia

			string[] str_axisName = axisName.Split(':');
			string str_lineName = str_axisName[0];
			string str_deviceName = str_axisName[1];
			string sql = "";      //自定义时间加速度读取数据

			if (!IsValidTableName(tableName))
			{
				return "no Data";
			}
			switch (taskChannel)
			{
				case 14:   // RTP通道-振动速度频谱
					// The title is put in single quotes as the column alias, so the result's
					// second column carries the chosen title text and becomes titles[0].
					sql = "SELECT X,Y as '" + spectrumTitles[0,sysLan] + "' FROM " + tableName + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND 日期 =@date AND 时间=@time";
					break;
				case 15:   // RTP通道-加速度频谱
					sql = "SELECT X,Y as '" + spectrumTitles[1,sysLan] + "' FROM " + tableName + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND 日期 =@date AND 时间=@time";
					break;
				case 16:   // RTP通道-加速度包络频谱
					sql = "SELECT X,Y as '" + spectrumTitles[2,sysLan] + "' FROM " + tableName + " WHERE 产线名称=@lineName AND 设备名称=@deviceName AND 机械类型=@machineType AND 日期 =@date AND 时间=@time";
					break;
				// Any taskChannel other than 14–16 returns "no Data" without opening a connection.
				default:
					return "no Data";
            }
			String myConnStr = WebConStr.GetConnStr_DT();
			using MySqlConnection myConn = new MySqlConnection(myConnStr);
			try
			{
				myConn.Open();
				MySqlDataAdapter mysqldataadapter = new MySqlDataAdapter(sql, myConn);
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@lineName", str_lineName);
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@deviceName", str_deviceName);
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@machineType", machineType ?? "");
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@date", date ?? "");
				mysqldataadapter.SelectCommand.Parameters.AddWithValue("@time", time ?? "");
				DataSet dataset = new DataSet();
				mysqldataadapter.Fill(dataset);
				myConn.Close();

				int column = dataset.Tables[0].Columns.Count;
				int row = dataset.Tables[0].Rows.Count;
				if (row <= 0)   //表中没有数据
				{
					sb.Append("no Data");
				}
				else
				{
					int j, i, k;
					string[] titles = new string[column - 1];   //标题
					string[] xdata = new string[row];  //X轴数据
					string[][] ydata = new string[column - 1][];

					for (j = 0; j < column - 1; j++)
					{
						titles[j] = dataset.Tables[0].Columns[j + 1].ColumnName;
					}
					for (k = 0; k < row; k++)
					{
						// X values are passed through as text without rounding; only the Y series
						// is converted.
						xdata[k] = dataset.Tables[0].Rows[k][0].ToString();
					}
					for (j = 0; j < column - 1; j++)
					{
						ydata[j] = new string[row];
						for (i = 0; i < row; i++)
						{
							double value = Convert.ToDouble(dataset.Tables[0].Rows[i][j + 1]);
							// Spectrum amplitudes keep five decimals, more than the two used for
							// the daily charts, because spectrum values can be much smaller.
							value = Math.Round(value, 5);
							ydata[j][i] = value.ToString();
						}
					}

					var dict = new Dictionary<string, object>();
					dict.Add("titles", titles);
					dict.Add("xdata", xdata);
					dict.Add("ydata", ydata);

					var jsonStr = JsonSerializer.Serialize(dict);
					sb.Append(jsonStr);
				}
			}
			catch (Exception ex)
			{
				sb.Append(ex.Message);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Binds every collected name/value pair to the adapter's select command, turning a null
		/// value into an empty string. Every value is bound as a string, so filters such as years
		/// are compared as text.
		/// </summary>
		private static void AddParams(MySqlDataAdapter adapter, Dictionary<string, string> sqlParams)
		{
			foreach (KeyValuePair<string, string> p in sqlParams)
			{
				adapter.SelectCommand.Parameters.AddWithValue(p.Key, p.Value ?? "");
			}
		}

		/// <summary>
		/// Accepts only non-empty names made entirely of word characters. In .NET, \w covers
		/// Unicode letters, digits and underscore, so names with spaces, dots, quotes or dashes are
		/// rejected.
		/// </summary>
		private static bool IsValidTableName(string tableName)
		{
			return !string.IsNullOrEmpty(tableName) && Regex.IsMatch(tableName, @"^\w+$");
		}
	}
}
