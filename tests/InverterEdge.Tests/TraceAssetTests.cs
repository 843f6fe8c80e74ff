/*
 * Calls the trace set-up and asset record steps directly in the test process. Each test resets the
 * database, writes device rows and a drive file, and runs Start to rebuild the shared static
 * DataToThread. It then calls Trace1Active or AessettoMySQL and checks the drive file or the
 * assetrecord table. Trace checks re-read the saved file, because writes go through the S7 client,
 * not into the in-memory Drives tree. The asset test runs the job three times on one database,
 * checking that rows are updated in place and dropped when a unit leaves the configuration.
 */
using System.Data;
using Newtonsoft.Json.Linq;
using Service = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>
    /// Trace set-up on the drives (S5, Trace1Active) and the asset records (S6, AessettoMySQL), called
    /// in-process with the DataToThread the start builds from the test configuration and drive data file.
    /// </summary>
    public class TraceAssetTests
    {
        /// <summary>A trace signal word: parameter number, drive object, index/source (r&lt;&lt;16 | DO&lt;&lt;10 | source).</summary>
        private static long Word(int parameter, int drive, int source) => parameter << 16 | drive << 10 | source;

        /// <summary>The start's device set-up: settings, drive data file, ReadNumberInfo.</summary>
        private static void Start(Drives drives)
        {
            // The file is saved and the variable set before ReadNumberInfo, which builds
            // DataToThread from the configuration and the drives.
            drives.Save();
            Environment.SetEnvironmentVariable("S7_DRIVES_FILE", drives.Path);
            Service.LoadSettings(ServiceProcess.WriteSettings(TestDb.NewDir()));
            Service.ReadNumberInfo();
        }

        /// <summary>Trace1Active for one trace-1 axis, called as AuxThread1 calls it.</summary>
        private static bool Trace1(string device, string axis)
        {
            // Element 0 of a device's row carries the trace-1 lists. The axis must be among them,
            // because its position k indexes the parallel arrays passed on.
            var unit = Service.DataToThread.Single(r => r[0].DeviceName == device)[0];
            int k = unit.trace1.VectorName.IndexOf(axis);
            return Service.Trace1Active(unit.trace1.TraceS7Client, Convert.ToInt16(unit.trace1.TraceInverterNo[k]), unit.trace1.VectorType[k].ToString(), unit.trace1.VectorName[k].ToString(), unit.HostIP, unit.CUinfo);
        }

        /// <summary>The CU (drive object 1) of an IP as the drive data file now holds it.</summary>
        private static JObject Cu(Drives drives, string ip) => (JObject)JObject.Parse(File.ReadAllText(drives.Path))[ip]["1"];

        /// <summary>
        /// Reads count consecutive parameters starting at first, e.g. 4730 to 4737 for eight words.
        /// Each word is Word(parameter, object, source); for example Word(62, 2, 0) = 62·65536 +
        /// 2·1024 = 4065280.
        /// </summary>
        private static long[] Words(JObject cu, int first, int count) =>
            Enumerable.Range(first, count).Select(p => (long)cu[p.ToString()]).ToArray();

        [Fact]
        public void BatchSqlStoresEveryRowPastItsCommitAt1500()
        {
            TestDb.Reset();
            Service.LoadSettings(ServiceProcess.WriteSettings(TestDb.NewDir()));
            // 1502 rows cross the batch boundary at 1500, so the last two rows must be committed
            // as well.
            InverterEdgeV32netcore.MySQL.BatchSQL(Service.SQLname, "currentrecord", Enumerable.Range(0, 1502).Select(i => $"dev1,MM1,2024/05/10,{i},1,2,3,4").ToList());
            Assert.Equal(1502, TestDb.Rows("select Id from currentrecord").Rows.Count);
        }

        [Fact]
        public void Trace1ActiveWritesTheS120AxisTraceAndReportsTheDriveState()
        {
            TestDb.Reset();
            TestDb.Device("dev1", "S120", "127.0.0.1:102", "CU1", "ALM1", "MM1", "MM2");
            var drives = new Drives();
            // The objects here are MM, ALM, MM, so MM1 is drive object 2 and every signal word
            // carries object 2.
            var device = drives.Device("127.0.0.1", (11, Service.S120MMParamters), (10, Service.ALMParamters), (11, Service.S120MMParamters));
            Drives.Set(device, 1, "4705", 1);
            Start(drives);

            // Trace1Active returns true here with r4705 = 1 on the CU; the branch test also gets
            // true with 2 and false with 0.
            Assert.True(Trace1("dev1", "MM1"));
            var cu = Cu(drives, "127.0.0.1");
            Assert.Equal(1, (int)cu["4700"]);
            Assert.Equal(new[] { 62, 63, 70, 79, 68, 2131, 75, 77 }.Select(p => Word(p, 2, 0)), Words(cu, 4730, 8));
            Assert.Equal(new[] { 6.0, 8, 8, 4, 4096, -2048, 4 }, new[] { "4710", "4715", "4716", "4720", "4721", "4722", "4723" }.Select(p => (double)cu[p]));
            Assert.Equal(140183555, (long)cu["4711"]); // 2139, drive object 2, source 3
        }

        [Fact]
        public void Trace1ActiveBranchesForG120CU250SInfeedsAndOtherControlUnits()
        {
            TestDb.Reset();
            TestDb.Device("g1", "G120", "127.0.0.3", "G120A", "", "INV1");
            TestDb.Device("g2", "G120", "127.0.0.4", "G120B", "", "INV2");
            TestDb.Device("a1", "S120", "127.0.0.5", "CU5", "ALM5", "MM5");
            TestDb.Device("l1", "S120", "127.0.0.6", "CU6", "SLM6", "MM6");
            var drives = new Drives();
            foreach (var (ip, r964, r4705) in new[] { ("127.0.0.3", 6363, 0), ("127.0.0.4", 6213, 1) })
            {
                // Each G120 drive gets only a CU, filled from the G120 table; the two differ in
                // r964[1] and r4705.
                var g120 = drives.Device(ip);
                Drives.Fill(g120, 1, Service.G120Paramters);
                Drives.Values(g120, 1, "964")[1] = r964; // 6363 CU250S-2, 6213 CU240E-2
                Drives.Set(g120, 1, "4705", r4705);
            }
            Drives.Set(drives.Device("127.0.0.5", (10, Service.ALMParamters), (11, Service.S120MMParamters)), 1, "4705", 2);
            Drives.Set(drives.Device("127.0.0.6", (20, Service.SLMParamters), (11, Service.S120MMParamters)), 1, "4705", 1);
            Start(drives);

            // G120 with CU250S takes the motor-module set-up; 4705 = 0 answers false.
            Assert.False(Trace1("g1", "G120A"));
            Assert.Equal(1, (int)Cu(drives, "127.0.0.3")["4700"]);
            Assert.Equal(Word(2139, 1, 3), (long)Cu(drives, "127.0.0.3")["4711"]);
            // Any other G120 control unit gets no trace.
            Assert.False(Trace1("g2", "G120B"));
            // 4700 being absent shows that nothing was written for this control unit.
            Assert.Null(Cu(drives, "127.0.0.4")["4700"]);

            Assert.True(Trace1("a1", "ALM5"));
            var alm = Cu(drives, "127.0.0.5");
            Assert.Equal(new[] { 66, 82, 2131, 70, 68, 72, 3661, 3662 }.Select(p => Word(p, 2, 0)), Words(alm, 4730, 8));
            Assert.Equal(new[] { 6.0, 4096, -2048 }, new[] { "4710", "4721", "4722" }.Select(p => (double)alm[p]));
            Assert.Equal(Word(2139, 2, 3), (long)alm["4711"]);
            Assert.Equal(1, (int)alm["4700"]);

            Assert.True(Trace1("l1", "SLM6"));
            var slm = Cu(drives, "127.0.0.6");
            // This infeed fills four signal words, and the test expects the other four to be
            // written as 0.
            Assert.Equal(new[] { 3661, 3662, 68, 3405 }.Select(p => Word(p, 2, 0)).Concat(new long[4]), Words(slm, 4730, 8));
            Assert.Equal(new[] { 2000.0, -1000 }, new[] { "4721", "4722" }.Select(p => (double)slm[p]));
            Assert.Equal(Word(2139, 2, 0), (long)slm["4711"]);
        }

        /// <summary>Identity of a drive: CU r2 = 1 (non-zero: serial numbers are read), serial number in
        /// r9208 and per drive object 2, 3, ... the part code r0200 (r0203 = 100, p0121 = component).</summary>
        private static void Identify(JObject device, string serial, params int[] r200)
        {
            // Objects start at 2, so r200[0] belongs to the first object after the CU.
            Drives.Set(device, 1, "2", 1);
            Drives.Set(device, 1, "9208", new JArray(serial.Select(c => (int)c)));
            for (int k = 0; k < r200.Length; k++)
            {
                Drives.Set(device, k + 2, "121", k + 2);
                Drives.Set(device, k + 2, "203", 100);
                Drives.Set(device, k + 2, "200", r200[k]);
            }
        }

        /// <summary>One start of the service's asset job: devices from the configuration, then AessettoMySQL.</summary>
        private static Dictionary<string, DataRow> AssetRun(Drives drives)
        {
            Start(drives);
            Service.AessettoMySQL(Service.DataToThread);
            // Ordering by Id keeps the dictionary in insertion order, which the key and value
            // sequence checks rely on.
            var rows = TestDb.Rows("select * from assetrecord order by Id").AsEnumerable().ToList();
            // ToDictionary fails on a duplicate key, so each device/unit pair must have exactly
            // one row.
            var byUnit = rows.ToDictionary(r => r["设备名称"] + "/" + r["变频器名称"]);
            Assert.Equal(rows.Count, byUnit.Count);
            return byUnit;
        }

        [Fact]
        public void AessettoMySQLKeepsOneRowPerUnitUpdatesItAndDropsRemovedUnits()
        {
            TestDb.Reset();
            TestDb.Device("dev1", "S120", "127.0.0.1:102", "CU1", "ALM1", "MM1", "MM2");
            TestDb.Device("dev2", "S120", "127.0.0.2", "CU2", "", "MM3");
            var drives = new Drives();
            var dev1 = drives.Device("127.0.0.1", (10, Service.ALMParamters), (11, Service.S120MMParamters), (11, Service.S120MMParamters));
            var dev2 = drives.Device("127.0.0.2", (11, Service.S120MMParamters));
            // Part codes go to objects 2, 3 and 4, which are ALM1, MM1 and MM2.
            Identify(dev1, "T-DEV1-000000001", 10015, 10003, 10004);
            Identify(dev2, "T-DEV2-000000002", 10011);

            var first = AssetRun(drives);
            Assert.Equal(new[] { "dev1/CU1", "dev1/ALM1", "dev1/MM1", "dev1/MM2", "dev2/CU2", "dev2/MM3" }, first.Keys);
            Assert.Equal(new[] { "6SL3040-1MA01-0AA0", "6SL3130-7TE21-6AXX", "6SL3120-1TE21-0AXX", "6SL3120-1TE21-8AXX", "6SL3040-1MA01-0AA0", "6SL3120-2TE13-0AXX" },
                first.Values.Select(r => r["物料编码"].ToString()));
            Assert.Equal(new[] { "T-DEV1-000000001", "T-DEV1-000000001", "T-DEV1-000000001", "T-DEV1-000000001", "T-DEV2-000000002", "T-DEV2-000000002" },
                first.Values.Select(r => r["序列号"].ToString()));
            // Unread fields hold "-"; empty configuration fields (服务请求, dev2's infeed) are NULL.
            Assert.All(first.Values, r => Assert.Equal(DBNull.Value, r["服务请求"]));
            // Skip(1) leaves out Id. Each dev2 row has one string fewer because its empty infeed
            // column is NULL.
            Assert.Equal(new[] { 18, 18, 18, 18, 17, 17 }, first.Values.Select(r => r.ItemArray.Skip(1).Count(v => v is string)));

            // New CU and MM1 part on dev1, whose CU now reads r2 = 0 (serial kept from the record);
            // dev2 reads a new serial number.
            Drives.Values(dev1, 1, "964")[1] = 5000;
            Drives.Set(dev1, 3, "200", 10041);
            Identify(dev2, "T-DEV2-000000099", 10011);
            // With r2 = 0 the new r9208 is not read, so dev1 keeps the serial already recorded.
            Drives.Set(dev1, 1, "2", 0);
            Drives.Set(dev1, 1, "9208", new JArray("X-NEW".Select(c => (int)c)));
            var second = AssetRun(drives);
            Assert.Equal(first.Keys, second.Keys);
            // Equal Ids show that the second run updated the existing rows instead of inserting
            // new ones.
            Assert.Equal(first.Values.Select(r => r["Id"]), second.Values.Select(r => r["Id"]));
            Assert.Equal("6SL3120-1TE21-8ACX", second["dev1/MM1"]["物料编码"]);
            Assert.Equal(new[] { "CU320-2 DP", "6SL3040-1MA00-0AA0" }, new[] { "控制单元型号", "物料编码" }.Select(c => second["dev1/CU1"][c].ToString()));
            Assert.Equal("T-DEV1-000000001", second["dev1/MM2"]["序列号"]);
            Assert.Equal("T-DEV2-000000099", second["dev2/MM3"]["序列号"]);

            // MM2 leaves the configuration.
            TestDb.Exec("update inverterconfig set 逆变器2名称='' where 设备名称='dev1'");
            TestDb.Exec("update inverterconfigfilter set 逆变器2名称='' where 设备名称='dev1'");
            var third = AssetRun(drives);
            Assert.Equal(new[] { "dev1/CU1", "dev1/ALM1", "dev1/MM1", "dev2/CU2", "dev2/MM3" }, third.Keys);
        }
    }
}
