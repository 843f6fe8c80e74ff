using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MQTTnet;
using Newtonsoft.Json.Linq;
using Edge = InverterEdgeV32netcore.InverterEdgeV32;
using Service = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>
    /// The service's background jobs: table clean-up (S8), user-defined recording (S9), datarecord rows to
    /// MQTT (S10) and the trial count (S11).
    /// </summary>
    public class UpkeepTests
    {
        private static readonly string Month = DateTime.Now.ToString("yyyy_MM");

        /// <summary>Settings for in-process calls: test database, log in dir/log.</summary>
        private static string Settings()
        {
            string dir = TestDb.NewDir();
            Service.LoadSettings(ServiceProcess.WriteSettings(dir));
            return dir;
        }

        private static string Log(string dir)
        {
            string folder = Path.Combine(dir, "log");
            if (!Directory.Exists(folder)) return "";
            return string.Concat(Directory.GetFiles(folder).Select(f =>
            {
                using var fs = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return new StreamReader(fs).ReadToEnd();
            }));
        }

        [Fact]
        public void BackupDropsOnlyPastMonthlyTablesOldestFirst()
        {
            TestDb.Reset();
            string dir = Settings();
            int year = DateTime.Now.Year;
            string lastMonth = "realdata" + DateTime.Now.AddMonths(-1).ToString("yyyy_MM");
            string lastYearDecember = $"realdata_alm{year - 1}_12";
            string oldest = $"userdefined{year - 2}_01";

            // Past months only (a later month number of an earlier year is past too); the current and
            // next month, the temp111 tables, the base tables and other families stay.
            var names = new List<string> { "realdata" + Month, lastYearDecember, "realdatatemp111", lastMonth,
                "realdata" + DateTime.Now.AddMonths(1).ToString("yyyy_MM"), oldest, $"eventrecord{year - 2}_01", "realdata" };
            Assert.Equal(new[] { lastYearDecember, lastMonth, oldest }, Service.FilterTables(names));

            foreach (string table in new[] { "realdata" + Month, lastMonth, lastYearDecember, oldest, $"eventrecord{year - 2}_01" })
                TestDb.Exec($"create table if not exists {table} like {System.Text.RegularExpressions.Regex.Replace(table, @"\d{4}_\d{2}$", "")}");
            // The service's log disk (/mnt/InverterEdge/20_log) is absent here: its free space is unknown
            // and Backup drops nothing.
            Service.Backup();
            Assert.DoesNotContain("drop table", Log(dir));
            Assert.True(TestDb.TableExists(lastMonth));

            // A df that reports 10 blocks free (0 G), below the 50 G threshold: Backup drops past tables
            // until none is left.
            string bin = Directory.CreateDirectory(Path.Combine(dir, "bin")).FullName, path = Environment.GetEnvironmentVariable("PATH");
            File.WriteAllText(Path.Combine(bin, "df"), "#!/bin/sh\necho 'Filesystem 1024-blocks Used Available Capacity Mounted on'\necho '/dev/x 100 90 10 90% /'\n");
            File.SetUnixFileMode(Path.Combine(bin, "df"), (UnixFileMode)0x1ED);
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try { Service.Backup(); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }

            string log = Log(dir);
            int[] order = new[] { oldest, lastYearDecember, lastMonth }.Select(t => log.IndexOf("drop table " + t)).ToArray();
            Assert.All(order, i => Assert.True(i >= 0, log));
            Assert.Equal(order.OrderBy(i => i), order);
            Assert.Contains("实在没有可以删除的数据了", log);
            Assert.False(TestDb.TableExists(lastMonth));
            Assert.True(TestDb.TableExists("realdata" + Month));
            Assert.True(TestDb.TableExists($"eventrecord{year - 2}_01"));
            Assert.True(TestDb.TableExists("realdatatemp111"));
        }

        [Fact]
        public void ConfigurationChangeClearsTheFlagAndRestarts()
        {
            TestDb.Reset();
            TestDb.Device("dev1", "S120", "127.0.0.1", "CU1", "ALM1", "MM1");
            var drives = new Drives();
            drives.Device("127.0.0.1", (10, Service.ALMParamters), (11, Service.S120MMParamters));
            drives.Save();
            TestDb.Trial();
            TestDb.Exec("update inverterconfig set UpdateFlag='1' where Id=1");
            using var service = new ServiceProcess(drives);
            try
            {
                // Thread() looks at the flag about every 510 s.
                Assert.True(ServiceProcess.WaitFor(() => service.Log().Contains("配置发生变化"), 660), service.Log());
                Assert.Equal("0", TestDb.Rows("select UpdateFlag from inverterconfig where Id=1").Rows[0][0]);
                // The new instance starts with the same settings and logs its worker thread again.
                Assert.True(ServiceProcess.WaitFor(() => service.Log().Split("线程0").Length > 2, 120), service.Log());
            }
            finally
            {
                // The restarted instance is no child of the test: end it by its id.
                foreach (string proc in Directory.GetDirectories("/proc"))
                {
                    try
                    {
                        if (int.TryParse(Path.GetFileName(proc), out int id) && File.ReadAllText(Path.Combine(proc, "cmdline")).Contains(service.Dir))
                            Process.GetProcessById(id).Kill();
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                    catch (ArgumentException) { }
                }
            }
        }

        [Fact]
        public void UserDataConfigRowIsRecordedWithTheDrivesValues()
        {
            TestDb.Reset();
            TestDb.Device("dev1", "S120", "127.0.0.1:102", "CU1", "ALM1", "MM1", "MM2");
            TestDb.Device("dev2", "S120", "127.0.0.9", "CU9", "");   // offline: its CU can't be read
            var drives = new Drives();
            var device = drives.Device("127.0.0.1", (10, Service.ALMParamters), (11, Service.S120MMParamters), (11, Service.S120MMParamters));
            Drives.Set(device, 3, "8000", new JArray(0.0, 42.5));
            Drives.Set(device, 3, "8001", 123456);
            Drives.Set(device, 3, "8002", 4);
            drives.Save();
            TestDb.Trial();
            const string row = "insert into userdataconfig(设备名称,变频器名称,参数名称,参数描述,控制单元名称,驱动对象号,参数号,参数索引,数据类型,单位,位) values('dev1','MM1',@p0,'',@p1,'3',@p2,@p3,@p4,'',@p5)";
            TestDb.Exec(row, "spare", "CU9", "8000", "1", "Float", "");
            TestDb.Exec(row, "speed", "CU1", "8000", "1", "Float", "");
            TestDb.Exec(row, "count", "CU1", "8001", "0", "Int32", "");
            TestDb.Exec(row, "ready", "CU1", "8002", "0", "Bool", "2");

            using var service = new ServiceProcess(drives);
            string table = "userdefined" + Month;
            Assert.True(ServiceProcess.WaitFor(() => TestDb.TableExists(table) && TestDb.Rows($"select Id from {table}").Rows.Count > 0, 90), service.Log());
            DataRow first = TestDb.Rows($"select * from {table} order by Id limit 1").Rows[0];
            Assert.Equal(new object[] { "dev1", "MM1", DateTime.Now.ToString("yyyy/MM/dd") }, new[] { first[1], first[2], first[3] });
            // Numeric values first (data1..8, "0" for the CU that can't be read, padded with "0"), then the bits (data9..16).
            Assert.Equal(new[] { "0", "42.50", "123456", "0", "0", "0", "0", "0", "1", "0", "0", "0", "0", "0", "0", "0" },
                Enumerable.Range(1, 16).Select(i => first["data" + i].ToString()));

            // The recording goes on (the service did not stop at its first record).
            int count = TestDb.Rows($"select Id from {table}").Rows.Count;
            Assert.True(ServiceProcess.WaitFor(() => TestDb.Rows($"select Id from {table}").Rows.Count > count + 2, 20), service.Log());
        }

        [Fact]
        public void MonthlyTablesOfTheNextMonthAreMadeAhead()
        {
            TestDb.Reset();
            Settings();
            TestDb.Exec($"create table realdata{DateTime.Now.Year}_01 like realdata");   // there all year
            new Service.ThreadStruct().AuxThread2(null, null);
            Assert.True(TestDb.TableExists("realdata" + DateTime.Now.AddMonths(1).ToString("yyyy_MM")));
        }

        [Fact]
        public void DatarecordRowsOfTheLatestDayArePublishedToTheBroker()
        {
            TestDb.Reset();
            string dir = Settings();
            const string insert = "insert into datarecord(设备名称,变频器名称,日期,data1,data83) values('dev1',@p0,@p1,@p2,@p3)";
            TestDb.Exec(insert, "MM1", "2024/05/09", 9.5, 9.5);
            TestDb.Exec(insert, "MM1", "2024/05/10", 1.5, 83.5);
            TestDb.Exec(insert, "MM2", "2024/05/10", 2.5, 84.5);
            using var broker = new Broker();
            TestDb.Exec("update protocoloptions set 是否启用='1', 地址='127.0.0.1', 端口=@p0 where Id=2", broker.Port.ToString());

            var received = new List<JObject>();
            var factory = new MqttClientFactory();
            using var subscriber = factory.CreateMqttClient();
            subscriber.ApplicationMessageReceivedAsync += e =>
            {
                lock (received) received.Add(JObject.Parse(e.ApplicationMessage.ConvertPayloadToString()));
                return Task.CompletedTask;
            };
            subscriber.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", broker.Port).Build()).Wait();
            subscriber.SubscribeAsync(factory.CreateSubscribeOptionsBuilder().WithTopicFilter("DataRecord").Build()).Wait();

            // One tick of AuxThread4: protocoloptions row 1 is enabled, so it sends the datarecord rows.
            new Service.ThreadStruct().AuxThread4(null, null);

            Assert.True(ServiceProcess.WaitFor(() => Log(dir).Contains("第2条数据发送后，局部MQTT客户端已断开"), 20), Log(dir));
            Thread.Sleep(500);
            subscriber.DisconnectAsync().Wait();
            lock (received)
            {
                Assert.Equal(2, received.Count);
                Assert.Equal(new[] { "MM1", "MM2" }, received.Select(m => (string)m["values"][1]["v"]));
                var values = (JArray)received[0]["values"];
                Assert.Equal(("Date", "2024/05/10"), ((string)values[2]["id"], (string)values[2]["v"]));
                Assert.Equal(("ForwardMaxSpeed", 1.5), ((string)values[3]["id"], (double)values[3]["v"]));
                Assert.Equal(("TempOverloadTimes", 83.5), ((string)values.Last["id"], (double)values.Last["v"]));
            }
        }

        [Fact]
        public void TrialCountsUpPerTickAndEndsPast30()
        {
            TestDb.Reset();
            Settings();
            TestDb.Exec("insert into trylicense(tryflag,trycount) values('1','30')");
            // AuxTry is the Elapsed handler of the trial timer; the timer here is never started.
            using var timer = new Edge.MyTimer(Service.tryinterval) { Tag = new Edge.ThreadAuxSet() };
            var threadStruct = new Service.ThreadStruct();
            // On Linux the trial end's restart target (…\InverterEdgeNetCore.exe) does not exist, so its
            // Process.Start throws before the Kill and this test process goes on.
            Assert.False(File.Exists(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe"));
            try
            {
                Service.trylicense = true;
                threadStruct.AuxTry(timer, null);
                Assert.Equal(new object[] { "1", "31" }, TestDb.Rows("select tryflag, trycount from trylicense").Rows[0].ItemArray);
                Assert.True(Service.trylicense);

                threadStruct.AuxTry(timer, null);
                Assert.Equal(new object[] { "0", "31" }, TestDb.Rows("select tryflag, trycount from trylicense").Rows[0].ItemArray);
                Assert.False(Service.trylicense);
            }
            finally
            {
                Service.trylicense = false;
            }
        }
    }
}
