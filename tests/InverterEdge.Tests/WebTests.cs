/*
 * Tests the web endpoints end to end: each test inserts rows shaped like the service's own, calls
 * the shared host's endpoints through Get, and compares the exact response text. Row binds values
 * by position to a table's non-key columns and records the table in touched; Month ensures a
 * monthly table exists and records it in made when this call created it. xUnit builds a new
 * instance for each test and calls Dispose after it, so the two lists hold only that test's
 * tables. Dispose then deletes the rows of device Dev from the touched tables and drops the made
 * ones.
 */
using MySqlConnector;
using Xunit;

namespace InverterEdge.Tests
{
    /// <summary>
    /// Jobs W1..W8 of the web part (001) through the real host: each test puts rows into the
    /// databases in the form the service writes them, asks the endpoints and removes its rows.
    /// </summary>
    public class WebTests : IClassFixture<WebHost>, IDisposable
    {
        /// <summary>
        /// Dispose removes rows by 设备名称 = Dev, so every inserted row must use Dev as its device
        /// name. Axis is the "device:inverter" form the endpoints take as axisName.
        /// </summary>
        private const string Dev = "wtDev", Inv = "wtInv", Line = "wtLine", Axis = "wtDev:wtInv", Machine = "风机";
        private readonly WebHost host;
        /// <summary>
        /// Tables this test inserted into; at the end their rows for Dev are deleted, not the
        /// table.
        /// </summary>
        private readonly List<(string conn, string table)> touched = new();
        /// <summary>
        /// Tables this test created; Dispose drops them whole instead of deleting rows.
        /// </summary>
        private readonly List<(string conn, string table)> made = new();

        public WebTests(WebHost host) { this.host = host; }

        /// <summary>Inserts one row positionally over the non-key columns, as MySQL.WriteInverterDataToMysql does.</summary>
        private long Row(string conn, string table, params object[] values)
        {
            // Each (connection, table) pair is added once, so Dispose issues one DELETE per table.
            if (!touched.Contains((conn, table))) touched.Add((conn, table));
            var cols = new List<string>();
            using (var con = new MySqlConnection(conn))
            {
                con.Open();
                // Primary-key columns are excluded, so the auto-increment Id is not filled; values
                // start at the first column after it. For the W3 spectrum table this gives 产线名称,
                // 设备名称, 机械类型, 日期, 时间, X, Y, and seven values fill them all.
                using var q = new MySqlCommand("SELECT COLUMN_NAME FROM information_schema.columns WHERE table_schema=DATABASE() AND table_name=@t AND COLUMN_KEY!='PRI' ORDER BY ordinal_position", con);
                q.Parameters.AddWithValue("@t", table);
                using var r = q.ExecuteReader();
                while (r.Read()) cols.Add(r.GetString(0));
            }
            // Only the first values.Length columns are named, so a shorter call leaves the
            // trailing columns at their defaults; W7 fills 7 columns of realdatatemp111 this way.
            string names = string.Join(",", cols.Take(values.Length).Select(c => "`" + c + "`"));
            // Placeholders @p0..@pN-1 follow the value order, as in the file's hand-written
            // inserts passed to WebHost.Exec.
            string ps = string.Join(",", values.Select((v, i) => "@p" + i));
            // The tests use the returned number as the new row's Id and expect it in the
            // responses.
            return WebHost.Exec(conn, $"INSERT INTO `{table}` ({names}) VALUES ({ps})", values);
        }

        private string Month(string conn, string table, string baseTable)
        {
            // Only a table created by this call goes into made; an existing table only has its Dev
            // rows deleted later.
            if (WebHost.EnsureMonthTable(conn, table, baseTable)) made.Add((conn, table));
            return table;
        }

        private string Get(string path) => host.Get(path);
        /// <summary>
        /// Used for query values such as Machine, whose Chinese text must be percent-encoded.
        /// </summary>
        private static string E(string s) => Uri.EscapeDataString(s);

        public void Dispose()
        {
            // Made tables are skipped here because the drop below removes them with their rows.
            foreach (var (conn, table) in touched)
                if (!made.Contains((conn, table))) WebHost.Exec(conn, $"DELETE FROM `{table}` WHERE 设备名称=@p0", Dev);
            foreach (var (conn, table) in made) WebHost.Exec(conn, $"DROP TABLE IF EXISTS `{table}`");
        }

        [Fact]
        public void W1_GaugesAndLabels()
        {
            // datarecord is filled by explicit column names rather than through Row, so the table
            // is added to touched by hand.
            string ins = "INSERT INTO datarecord (设备名称,变频器名称,日期,data1,data4,data9,data21,data24,data29,data34,data39,data44,data49,data59,data60,data62) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15)";
            touched.Add((WebHost.Db, "datarecord"));
            // In order these values go to data1, 4, 9, 21, 24, 29, 34, 39, 44, 49, 59, 60, 62.
            WebHost.Exec(WebHost.Db, ins, Dev, Inv, "2024/05/06", 1500, -1490, 60, 1200, -1100, 650, 70.25, 55.5, 0.5, 0.8, 71, 1480, 1475);
            WebHost.Exec(WebHost.Db, ins, Dev, Inv, "2024/05/20", 1400, -1300, 55, 1100, -1000, 640, 65, 60.126, 0.25, 0.9, 70, 1490, 1485);
            WebHost.Exec(WebHost.Db, ins, Dev, Inv, "2024/06/02", 1600, -1600, 99, 1300, -1200, 700, 99, 99, 0.99, 0.99, 72, 1500, 1499);
            // The last value, 45.678, comes back as the heatsink value rounded to 45.68.
            Row(WebHost.Db, "inverterparameter", Dev, Inv, "2024/06/02", "1", "2", "3", "45.678");

            // Month May: the MAX of both May rows; data44/data49 shown as percent.
            Assert.Equal("60.13;70.25;50;90", Get($"/CUData/readGaugeData?axisName={Axis}&tYear=2024&tMonth=05&tWeek=0"));
            // Latest row (June) for the current values, heatsink from inverterparameter, extremes of the week from 2024/05/06.
            Assert.Equal("1500;72;1499;45.68;1500;-1490;60;1200;-1100;650",
                Get($"/CUData/readLabelData?axisName={Axis}&tYear=2024&tMonth=05&tWeek=2024/05/06"));
        }

        [Fact]
        public void W2_VibrationTrends()
        {
            // DE and NDE are the two channel names: readChannel returns them and they prefix the
            // vRSM, aRSM and DKW titles.
            Row(WebHost.DbDT, "asset", Line, Dev, Machine, "DE", "NDE", "", null);
            // Responses show two decimals: the first four values (1.11 to 4.11) are vRSM, values 9
            // to 12 are aRSM and values 17 and 18 are DKW.
            var vals = Enumerable.Range(1, 24).Select(i => (object)(i + 0.111)).ToList();   // vRSM 1.11.., aRSM 9.11.., DKW 17.11..
            Row(WebHost.DbDT, "realdatacalcu", new object[] { Line, Dev, Machine, "2024/05/06", "12:00:00" }.Concat(vals).ToArray());
            // The June row adds 100 to every value, so each series shows which date a value came
            // from.
            Row(WebHost.DbDT, "realdatacalcu", new object[] { Line, Dev, Machine, "2024/06/03", "12:00:00" }.Concat(vals.Select(v => (object)((double)v + 100))).ToArray());
            string q = $"axisName={Line}:{Dev}&MachineType={E(Machine)}";

            // tMonth=0 and tWeek=0 select the whole year, so both dates appear on the x axis.
            Assert.Equal("{\"titles\":[\"DE_vRSM_Max\",\"DE_vRSM_Avg\",\"NDE_vRSM_Max\",\"NDE_vRSM_Avg\"],\"xdata\":[\"2024/05/06\",\"2024/06/03\"],"
                + "\"ydata\":[[\"1.11\",\"101.11\"],[\"2.11\",\"102.11\"],[\"3.11\",\"103.11\"],[\"4.11\",\"104.11\"]]}",
                Get($"/CUData/readvRSM?{q}&tYear=2024&tMonth=0&tWeek=0"));
            // tMonth=06 keeps only the June row: aRSM values 9.111 to 12.111 plus 100 give 109.11
            // to 112.11.
            Assert.Equal("{\"titles\":[\"DE_aRSM_Max\",\"DE_aRSM_Avg\",\"NDE_aRSM_Max\",\"NDE_aRSM_Avg\"],\"xdata\":[\"2024/06/03\"],"
                + "\"ydata\":[[\"109.11\"],[\"110.11\"],[\"111.11\"],[\"112.11\"]]}",
                Get($"/CUData/readaRSM?{q}&tYear=2024&tMonth=06&tWeek=0"));
            // The week from 2024/05/06 keeps only the May row, whose DKW values are 17.11 and
            // 18.11.
            Assert.Contains("\"xdata\":[\"2024/05/06\"],\"ydata\":[[\"17.11\"],[\"18.11\"]", Get($"/CUData/readDKW?{q}&tYear=2024&tMonth=05&tWeek=2024/05/06"));
            Assert.Equal("{\"channel1\":\"DE\",\"channel2\":\"NDE\"}", Get($"/CUData/readChannel?taskId=1&{q}"));
            // A zero year is refused with the text "Wrong filter", not an empty chart.
            Assert.Equal("Wrong filter", Get($"/CUData/readvRSM?{q}&tYear=0&tMonth=0&tWeek=0"));
        }

        [Fact]
        public void W3_SpectrumDrillDown()
        {
            // No base table ships for the spectrum tables (db/motoredge_v1.sql); this one is made as documented there.
            string t = "wtspec2024_05";
            // Recorded in made before creation, so Dispose drops the table even if a later step
            // fails.
            made.Add((WebHost.DbDT, t));
            WebHost.Exec(WebHost.DbDT, $"CREATE TABLE IF NOT EXISTS {t} (Id INT AUTO_INCREMENT PRIMARY KEY, 产线名称 VARCHAR(255), 设备名称 VARCHAR(255), "
                + "机械类型 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255), X DOUBLE, Y DOUBLE)");
            // Y 0.0001234 is expected back as "0.00012" in readVAE.
            Row(WebHost.DbDT, t, Line, Dev, Machine, "2024/05/06", "12:00:00", 10, 0.0001234);
            Row(WebHost.DbDT, t, Line, Dev, Machine, "2024/05/06", "12:00:00", 20, 0.5);
            Row(WebHost.DbDT, t, Line, Dev, Machine, "2024/05/07", "13:00:00", 10, 0.2);
            string q = $"taskId=14&axisName={Line}:{Dev}";

            // The month comes from the yyyy_MM suffix of the table names with prefix wtspec:
            // 2024_05 becomes 2024/05.
            Assert.Equal("2024/05", Get($"/CUData/readYearMonth?{q}&tableNamePrefix=wtspec"));
            // Dates are listed newest first.
            Assert.Equal("[\"2024/05/07\",\"2024/05/06\"]", Get($"/CUData/readDatesFromYM?{q}&tableName={t}&machineType={E(Machine)}"));
            // The two rows at 12:00:00 on 2024/05/06 give one time in the list.
            Assert.Equal("[\"12:00:00\"]", Get($"/CUData/readTimes?{q}&tableName={t}&date=2024/05/06&machineType={E(Machine)}"));
            // Both 12:00:00 rows of 2024/05/06 form the spectrum: X 10 and 20 on the x axis, their
            // Y values on the y axis.
            Assert.Equal("{\"titles\":[\"Vibration Velocity Spectrum\"],\"xdata\":[\"10\",\"20\"],\"ydata\":[[\"0.00012\",\"0.5\"]]}",
                Get($"/CUData/readVAE?taskChannel=14&axisName={Line}:{Dev}&tableName={t}&date=2024/05/06&time=12:00:00&machineType={E(Machine)}&sysLan=1"));
        }

        [Fact]
        public void W4_LiveData()
        {
            // The live ALM table of the current month; when it is missing it is created from
            // realdata_alm and dropped at the end.
            string alm = Month(WebHost.Db, "realdata_alm" + DateTime.Now.ToString("yyyy_MM"), "realdata_alm");
            string day = DateTime.Now.ToString("yyyy/MM/dd");
            // 网侧频率 is the seventh value (50.01) and 实际功率 the ninth (120.5); these are the two
            // columns selected below.
            long a1 = Row(WebHost.Db, alm, Dev, Inv, day, "10:00:00 5ms", "运行", "0", "0", "047F", "EFB1", "600.5", "50.01", "20.5", "120.5", "1", "400", "401", "80", "600");
            long a2 = Row(WebHost.Db, alm, Dev, Inv, day, "10:00:01 7ms", "运行", "0", "0", "047F", "EFB1", "601.5", "49.99", "21.5", "121.5", "1", "400", "401", "80", "600");
            // readRealData0 with sysLan=1 reorders these: setpoint 1500, speed 1498.5, torque
            // setpoint 80, torque 79.5, current 12.3, power 11.2, Vdc 560.5, then the status text.
            long m1 = Row(WebHost.Db, "realdatatemp111", Dev, Inv, day, "10:00:00 5ms", "运行", "0", "0", "047F", "EFB1", "560.5",
                "1500", "1498.5", "12.3", "80", "79.5", "30", "65", "40", "11.2", "3.1", "8.2", "1234", "45", "0.55", "0.6", "4", "100", "2");

            // Realdata1=0 / Realdata2=2 pick 网侧频率 and 实际功率; rows oldest first.
            Assert.Equal($"ID;日期;时间;网侧频率(Hz);实际功率(kW)\r\n{a1};{day};10:00:00 5ms;50.01;120.5\r\n{a2};{day};10:00:01 7ms;49.99;121.5",
                Get($"/ChartData/readRealData1?taskId=12&axisName={Axis}&axisType=ALM&sysLan=0&realDataNum=2&Realdata1=0&Realdata2=2"));
            Assert.Equal($"ID;Date;Time;Speed Setpoint(rpm);Actual Speed(rpm);Torque Setpoint(Nm);Acutal Torque(Nm);Motor Current(A);Active Power(kW);DC Link Voltage(V);Inverter Status\r\n"
                + $"{m1};{day};10:00:00 5ms;1500;1498.5;80;79.5;12.3;11.2;560.5;运行",
                Get($"/ChartData/readRealData0?axisName={Axis}&axisType=MM&sysLan=1"));
        }

        [Fact]
        public void W5_HistoryByDayAndIdWindow()
        {
            // The response reorders the values: power 110, current 20, voltage 50, DC link voltage
            // 600.
            long s1 = Row(WebHost.Db, "realdata_slm", Dev, Inv, "2024/05/06", "10:00:00 5ms", "运行", "0", "0", "047F", "EFB1", "600", "50", "20", "110", "1", "400", "401");
            Assert.Equal($"Id;日期;时间;有功功率实际值;输入电流实际值;进线电压瞬时值;直流母线电压\r\n{s1};2024/05/06;10:00:00 5ms;110;20;50;600",
                Get($"/ChartData/readRealData?taskId=13&axisName={Axis}&tDay=2024/05/06"));

            // realdata rows: the second holds a fault, as the service writes it ("F<code>-<bin>/<dec>/<hex>").
            string mm = Month(WebHost.Db, "realdata2024_05", "realdata");
            // Row k has speed 1500+k and time 10:00:0k, so each output line shows which row it
            // came from; the ids ascend in insertion order.
            var ids = new[] { "0", "F7011-11010/26/1A", "0", "0" }.Select((f, k) => Row(WebHost.Db, mm, Dev, Inv, "2024/05/06", $"10:00:0{k} 5ms", "运行", f, "0", "047F", "EFB1",
                "560", (1500 + k).ToString(), "1498", "12.3", "80", "79.5", "30", "65", "40", "11.2", "3.1", "8.2", "1234", "45", "0.55", "0.6", "4", "100", "2")).ToArray();
            // Two hours over ids[0]..ids[0]+2: hour 1 is the window ids[1]..ids[2].
            string big = Get($"/ChartData/readRealBigData?taskId=11&axisName={Axis}&YearMonth=2024_05&tDay=2024/05/06&openId={ids[0]}&endId={ids[0] + 2}&tHour=1&openHour=0&endHour=1&sysLan=1&AIDI=0");
            // Of ids[0]..ids[0]+2 split into two hours, hour 1 holds ids[1] and ids[2], so ids[0]
            // is left out.
            Assert.Equal($"ID;Date;Time;Setpoint(rpm);Speed(rpm);Torque*(Nm);Torque(Nm);I(A);P(kW);Vdc(V);Status\r\n"
                + $"{ids[1]};2024/05/06;10:00:01 5ms;1501;1498;80;79.5;12.3;11.2;560;运行\r\n{ids[2]};2024/05/06;10:00:02 5ms;1502;1498;80;79.5;12.3;11.2;560;运行", big);
            // readRealData2: the rows after the latest fault row.
            string after = Get($"/ChartData/readRealData2?taskId=15&axisName={Axis}&YearMonth=2024_05&tDay=2024/05/06&openId=0&endId=0&sysLan=0");
            Assert.StartsWith("Id;设备名称;变频器名称;日期;时间;", after);
            // ids[1] carries the fault, so only ids[2] and ids[3] come after it.
            Assert.Equal(new[] { ids[2], ids[3] }, after.Split("\r\n").Skip(1).Select(l => long.Parse(l.Split(';')[0])));

            string ud = Month(WebHost.Db, "userdefined2024_05", "userdefined");
            // Values go to data1..data4: 1500, 2, 65.5, 4.
            long u1 = Row(WebHost.Db, ud, Dev, Inv, "2024/05/06", "10:00:00 5ms", "1500", "2", "65.5", "4");
            // AIDI 5 = bits 0 and 2: data1 and data3 under the para1 / para3 headers.
            Assert.Equal($"Id;日期;时间;Speed;Temp\r\n{u1};2024/05/06;10:00:00 5ms;1500;65.5",
                Get($"/ChartData/readRealBigData1?taskId=21&axisName={Axis}&YearMonth=2024_05&tDay=2024/05/06&openId={u1}&endId={u1}&tHour=0&openHour=0&endHour=0&sysLan=0&AIDI=5&realDataNum=0&para1=Speed&para3=Temp"));

            string inv = Month(WebHost.Db, "inverterfaultrecord2024_05", "inverterfaultrecord");
            // Each KPI line is name, maximum, minimum, mean with two decimals: speed setpoint 1500
            // and 1400 give 1500.00, 1400.00, 1450.00.
            long f1 = Row(WebHost.Db, inv, Dev, Inv, "2024/05/06", "10:00:00 5ms", "1500", "1490", "600", "80", "12", "7011", "3", "10");
            long f2 = Row(WebHost.Db, inv, Dev, Inv, "2024/05/06", "10:00:00 7ms", "1400", "1390", "610", "90", "14", "7011", "5", "12");
            // The two rows f1..f2 give each line; for the DC link voltage, 600 and 610 give
            // 610.00, 600.00, 605.00.
            Assert.Equal("速度给定r62,1500.00,1400.00,1450.00\r\n速度实际值r63,1490.00,1390.00,1440.00\r\n直流母线电压r70,610.00,600.00,605.00\r\n"
                + "转矩给定r79,90.00,80.00,85.00\r\n实际电流r68,14.00,12.00,13.00\r\n励磁电流给定r75,5.00,3.00,4.00\r\n转矩电流给定r77,12.00,10.00,11.00\r\n",
                Get($"/ChartData/readRealDataKPI?taskId=15&axisName={Axis}&YearMonth=2024_05&tDay=2024/05/06&openId={f1}&endId={f2}&sysLan=0"));
        }

        [Fact]
        public void W6_FaultTraces()
        {
            string inv = Month(WebHost.Db, "inverterfaultrecord2024_05", "inverterfaultrecord");
            string inf = Month(WebHost.Db, "infeedfaultrecord2024_05", "infeedfaultrecord");
            // The inverter trace below spans only v1, so the table holds one row.
            long v1 = Row(WebHost.Db, inv, Dev, Inv, "2024/05/06", "10:00:00 5ms", "1500", "1490", "600", "80", "12", "7011", "3", "10");
            long n1 = Row(WebHost.Db, inf, Dev, Inv, "2024/05/06", "10:00:00 5ms", "50", "100", "5", "600", "20", "400", "401", "402");
            // n1..n2 covers both infeed rows; with sysLan=1 the headers are the English short
            // names.
            long n2 = Row(WebHost.Db, inf, Dev, Inv, "2024/05/06", "10:00:00 7ms", "49", "110", "7", "610", "22", "398", "399", "400");

            Assert.Equal($"Id;设备名称;变频器名称;日期;时间;速度给定r62;速度实际值r63;直流母线电压r70;转矩给定r79;实际电流r68;当前故障r2131;励磁电流给定r75;转矩电流给定r77\r\n"
                + $"{v1};{Dev};{Inv};2024/05/06;10:00:00 5ms;1500;1490;600;80;12;7011;3;10",
                Get($"/ChartData/readTraceData?taskId=15&axisName={Axis}&YearMonth=2024_05&tDay=2024/05/06&openId={v1}&endId={v1}&sysLan=0"));
            Assert.Equal($"Id;Device Name;Inverter Name;Date;Time;fgrid_r66;P_r82;Ireact_r76;Vdc_r70;I_r68;Ugrid_r72;Uuv_r3661;Uvw_r3662\r\n"
                + $"{n1};{Dev};{Inv};2024/05/06;10:00:00 5ms;50;100;5;600;20;400;401;402\r\n{n2};{Dev};{Inv};2024/05/06;10:00:00 7ms;49;110;7;610;22;398;399;400",
                Get($"/ChartData/readTraceData1?taskId=14&axisName={Axis}&YearMonth=2024_05&tDay=2024/05/06&openId={n1}&endId={n2}&sysLan=1"));
            // Same maximum, minimum, mean format: frequency 50 and 49 give 50.00, 49.00, 49.50.
            Assert.Equal("进线频率r66,50.00,49.00,49.50\r\n实际功率r82,110.00,100.00,105.00\r\n实际无功电流r76,7.00,5.00,6.00\r\n直流母线电压r70,610.00,600.00,605.00\r\n"
                + "实际电流r68,22.00,20.00,21.00\r\n输入电压r72,400.00,398.00,399.00\r\nU1_U2电压r3661,401.00,399.00,400.00\r\nU2_U3电压r3662,402.00,400.00,401.00\r\n",
                Get($"/ChartData/readTraceDataKPI?taskId=14&axisName={Axis}&YearMonth=2024_05&tDay=2024/05/06&openId={n1}&endId={n2}&sysLan=0"));
        }

        [Fact]
        public void W7_FaultStatisticsAndLists()
        {
            // faultrecord: the 12 values of FaultAlarmRecord (names, date, time, code, value, up, down, two raw, duration, "-").
            long r1 = Row(WebHost.Db, "faultrecord", Dev, Inv, "2024/05/06", "10:00:00 5ms", "F7011", "26", "2024/05/06 09:58:00", "2024/05/06 10:00:00", "0", "0", "2.5", "-");
            // Together with r1 the code F7011 has two rows with durations 2.5 and 1.5, so its sum
            // is 4.
            long r2 = Row(WebHost.Db, "faultrecord", Dev, Inv, "2024/05/06", "11:00:00 5ms", "F7011", "26", "2024/05/06 10:58:00", "2024/05/06 11:00:00", "0", "0", "1.5", "-");
            // F30001 appears once, on another day, with duration 1.25.
            long r3 = Row(WebHost.Db, "faultrecord", Dev, Inv, "2024/05/08", "09:00:00 5ms", "F30001", "1", "2024/05/08 08:59:00", "2024/05/08 09:00:00", "0", "0", "1.25", "-");
            // A live row with status 故障: its fault text splits at '-' into code F7011 and
            // 11010/26/1A; the alarm A2050 has no '-' and shows as -/-/-.
            long t1 = Row(WebHost.Db, "realdatatemp111", Dev, Inv, "2024/05/08", "09:00:00 5ms", "故障", "F7011-11010/26/1A", "A2050");

            // count;summed duration;code, newest code first.
            Assert.Equal("1;1.25;F30001\r\n2;4;F7011", Get($"/ChartData/readFaultAllData?axisName={Axis}&tYear=2024&tMonth=0&tWeek=0"));
            // Durations are summed per day and code: on 2024/05/06 F7011 has 2.5+1.5=4, and a code
            // absent on a day shows 0.
            Assert.Equal("timeStmp;F7011;F30001\r\n2024/05/06;4;0\r\n2024/05/08;0;1.25", Get($"/ChartData/readFaultByDay?axisName={Axis}&tYear=2024&tMonth=05&tWeek=0"));
            string table = Get($"/ChartData/readFaultTable?axisName={Axis}&tYear=2024&tMonth=05&tWeek=2024/05/06");
            // The newest row, r3 of 2024/05/08, comes first in the week from 2024/05/06.
            Assert.StartsWith($"[{{\"Id\":\"{r3}\",\"DeviceName\":\"{Dev}\",\"AxisName\":\"{Inv}\",\"MachineType\":\"-\",\"FaultDate\":\"2024/05/08\",\"FaultTime\":\"09:00:00 5ms\","
                + "\"FaultCode\":\"F30001\",\"FaultValue\":\"1\",\"FaultUpTime\":\"2024/05/08 08:59:00\",\"FaultDownTime\":\"2024/05/08 09:00:00\",\"FaultDuration\":\"1.25\"}", table);
            Assert.Contains($"\"Id\":\"{r1}\"", table);
            // fCode filters by code, so the F30001 row must be absent.
            string found = Get($"/ChartData/searchFaultRecords?axisName={Axis}&tYear=2024&tMonth=0&tWeek=0&fCode=F7011");
            Assert.Contains($"\"Id\":\"{r2}\"", found);
            Assert.DoesNotContain("F30001", found);
            // Latest live row: fault and alarm joined, each split into code and description.
            Assert.Equal($"[{{\"Id\":\"{t1}\",\"DeviceName\":\"{Dev}\",\"AxisName\":\"{Inv}\",\"MachineType\":\"I\",\"FaultDate\":\"2024/05/08\",\"FaultTime\":\"09:00:00 5ms\","
                + "\"FaultCode\":\"F7011,A2050\",\"FaultValue\":\"11010/26/1A,-/-/-\"}]", Get($"/ChartData/readFaultTable1?errorAxislist={E(Axis)}"));
        }

        [Fact]
        public void W8_KpiTrend()
        {
            touched.Add((WebHost.Db, "datarecord"));
            // data54..57 feed the health trend and data29..33 the DC link trend.
            WebHost.Exec(WebHost.Db, "INSERT INTO datarecord (设备名称,变频器名称,日期,data29,data30,data31,data32,data33,data54,data55,data56,data57) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11)",
                Dev, Inv, "2024/05/06", 650, 540, 600.5, 500, 700, 0.956, 0.8, 0.9, 0.85);
            // 0.956 comes back rounded to 0.96.
            Assert.Equal("日期;综合健康度;利用率;运行质量;运行性能\r\n2024/05/06;0.96;0.8;0.9;0.85",
                Get($"/ChartData/readTrend?taskId=21&axisName={Axis}&tYear=2024&tMonth=0&tWeek=0&sysLan=0"));
            // Columns are reordered: max 650, min 540, mean 600.5, upper limit 700 from data33,
            // lower limit 500 from data32.
            Assert.Equal("Date;Vdc Max;Vdc Min;Vdc Average;Upper Limit;Lower Limit\r\n2024/05/06;650;540;600.5;700;500",
                Get($"/ChartData/readTrend?taskId=22&axisName={Axis}&tYear=2024&tMonth=05&tWeek=0&sysLan=1"));
        }

        /// <summary>A failing query hands its connection back: repeated errors open no new server connections.</summary>
        [Fact]
        public void FailedQueries_ReleaseTheirConnection()
        {
            // Counts the server connections of user edge; the connection this count opens is in
            // both readings, so it cancels out in the difference.
            static long Threads() { using var c = new MySqlConnection(WebHost.Db); c.Open(); return Convert.ToInt64(new MySqlCommand("SELECT COUNT(*) FROM information_schema.processlist WHERE user='edge'", c).ExecuteScalar()); }
            // Both failing calls run once before the baseline, so connections the first errors
            // open are already counted.
            Get($"/ChartData/readTraceData?taskId=15&axisName={Axis}&YearMonth=1999_01&openId=1&endId=2&sysLan=0");
            Get($"/CUData/readVAE?taskChannel=14&axisName={Line}:{Dev}&tableName=wtnone1999_01&date=x&time=x&machineType=x&sysLan=0");
            long before = Threads();
            for (int i = 0; i < 10; i++)
            {
                // Each request hits a missing table and gets the server error text back.
                Assert.Contains("doesn't exist", Get($"/ChartData/readTraceData?taskId=15&axisName={Axis}&YearMonth=1999_01&openId=1&endId=2&sysLan=0"));
                Assert.Contains("doesn't exist", Get($"/CUData/readVAE?taskChannel=14&axisName={Line}:{Dev}&tableName=wtnone1999_01&date=x&time=x&machineType=x&sysLan=0"));
            }
            // Twenty failing requests may add fewer than five connections; one connection per
            // failure would add about twenty.
            Assert.True(Threads() - before < 5);
        }

        /// <summary>The input checks of the jobs: refused before any row is read.</summary>
        [Theory]
        [InlineData("/CUData/readGaugeData?axisName=wtDev:wtInv&tYear=0&tMonth=05&tWeek=0", "Wrong filter")]                  // W1 no year
        [InlineData("/CUData/readLabelData?axisName=wtDev:wtInv&tYear=2024&tMonth=0&tWeek=2024/05/06", "Wrong filter")]     // W1 week without month
        [InlineData("/CUData/readDatesFromYM?taskId=14&axisName=wtLine:wtDev&tableName=wtspec2024_05%20x&machineType=x", "no Data")] // W3 unsafe table name
        [InlineData("/ChartData/readRealBigData?taskId=11&axisName=wtDev:wtInv&YearMonth=2024_05&openId=1&endId=10&tHour=0&openHour=5&endHour=4&AIDI=0", "Wrong Hour")] // W5
        [InlineData("/ChartData/readRealBigData1?taskId=11&axisName=wtDev:wtInv&YearMonth=2024_05&openId=10&endId=5&tHour=0&openHour=0&endHour=0&AIDI=0", "Wrong Ids")]  // W5
        [InlineData("/ChartData/readTraceData?taskId=15&axisName=wtDev:wtInv&YearMonth=2024_05%3Bx&openId=1&endId=2", "no Data")]   // W6 unsafe month
        [InlineData("/ChartData/readFaultAllData?axisName=wtDev:wtInv&tYear=0&tMonth=0&tWeek=0", "Wrong filter")]         // W7
        [InlineData("/ChartData/readFaultTable1?errorAxislist=", "no Data")]                                               // W7 empty list
        [InlineData("/ChartData/readTrend?taskId=99&axisName=wtDev:wtInv&tYear=2024&tMonth=0&tWeek=0&sysLan=0", "no Data")] // W8 unknown task
        public void WrongInput_IsRefused(string path, string expected)
        {
            // Each bad input must return exactly this message text.
            Assert.Equal(expected, Get(path));
        }
    }
}
