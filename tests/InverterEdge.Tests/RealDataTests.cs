/*
 * Runs the real service process against a simulated drives file and a test database and checks
 * what it writes or sends for each drive type. Helpers build devices (S120Device, InService,
 * PerUnit) and read back the newest row of a table for one drive name. WaitFor polls until the
 * service has written, because the service runs in its own process and creates the monthly tables
 * itself. The HTTP and MQTT tests start a local receiver, FormListener or an MQTTnet subscriber on
 * a Broker, and compare what arrives. Two tests call the service's MySQL and EventPublish code
 * directly, without the process.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MQTTnet;
using Newtonsoft.Json.Linq;
using Service = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>
    /// Real-time data of every drive type (S2) and its hand-on to the platform by HTTP POST and
    /// MQTT (S3), each through the running service (its real start, an active trial row).
    /// </summary>
    public class RealDataTests
    {
        /// <summary>
        /// Suffix of the month-named tables the service creates.
        /// </summary>
        private static readonly string Month = DateTime.Now.ToString("yyyy_MM");

        /// <summary>Control word and status word non-zero: the drive object is in service.</summary>
        private static void InService(JObject device, params int[] drives)
        {
            // 1151 in r0898 and 60209 in r0899 reappear as the Ctrl and StatusWord values in the
            // expected rows.
            foreach (int d in drives)
            {
                Drives.Set(device, d, "898", 1151);
                Drives.Set(device, d, "899", 60209);
            }
        }

        /// <summary>Per-unit scaling on (p0505 = 2) with the reference values p2000..p2004.</summary>
        private static void PerUnit(JObject device, int drive)
        {
            // With p0505 = 2, percent values are scaled by a reference, e.g. r0070 80.0 × p2001
            // 600 / 100 = 480.00 and r0062 50.0 × p2000 1500 / 100 = 750.00.
            Drives.Set(device, drive, "505", 2);
            Drives.Set(device, drive, "2000", 1500.0);
            Drives.Set(device, drive, "2001", 600.0);
            Drives.Set(device, drive, "2002", 200.0);
            Drives.Set(device, drive, "2003", 1000.0);
            Drives.Set(device, drive, "2004", 120.0);
        }

        /// <summary>dev1 (S120 on 127.0.0.1): CU on object 1, ALM on 2, motor module MM1 on 3.</summary>
        private static Drives S120Device(out JObject device)
        {
            // Reset, then one device row naming CU1, ALM1 and MM1; Trial adds the active trial row
            // the real start needs.
            TestDb.Reset();
            TestDb.Device("dev1", "S120", "127.0.0.1", "CU1", "ALM1", "MM1");
            var drives = new Drives();
            // (10, ALMParamters) fills object 2 and (11, S120MMParamters) fills object 3.
            device = drives.Device("127.0.0.1", (10, Service.ALMParamters), (11, Service.S120MMParamters));
            InService(device, 2, 3);
            TestDb.Trial();
            return drives;
        }

        private static DataRow Latest(string table, string inverter) =>
            TestDb.Rows($"select * from {table} where 变频器名称=@p0 order by Id desc limit 1", inverter).AsEnumerable().FirstOrDefault();

        /// <summary>
        /// TableExists comes first because a monthly table appears only once the service writes,
        /// and selecting from a missing table fails.
        /// </summary>
        private static bool Has(string table, string inverter) => TestDb.TableExists(table) && Latest(table, inverter) != null;

        /// <summary>
        /// Skips the five leading columns: Id, device, drive, date and time, the order the
        /// WriteInverterDataToMysql list below also uses.
        /// </summary>
        private static string[] Values(DataRow row) => row.ItemArray.Skip(5).Select(v => v.ToString()).ToArray();

        [Fact]
        public void MotorModuleInfeedAndCuRowsCarryTheScaledDriveValues()
        {
            var drives = S120Device(out var d);
            PerUnit(d, 2);
            PerUnit(d, 3);
            Drives.Set(d, 1, "9976", 4523.0);                       // CU load, stored /100
            Drives.Set(d, 3, "2131", 7011);                         // fault: codes r0947, values r0949
            Drives.Set(d, 3, "947", new JArray(7011, 0, 0, 0, 0, 0, 0, 0));
            Drives.Set(d, 3, "949", new JArray(26, 0, 0, 0, 0, 0, 0, 0));
            Drives.Set(d, 3, "2132", 7900);                         // alarm
            Drives.Set(d, 1, "2132", 2050);                         // CU alarm A2050: the service writes p4700[0] = 0
            Drives.Set(d, 1, "4700", new JArray(5, 5));
            // Percent values for MM1; with PerUnit they become e.g. r0068 25.0 × p2002 200 / 100 =
            // 50.00.
            foreach (var (p, v) in new[] { ("70", 80.0), ("62", 50.0), ("63", 40.0), ("68", 25.0), ("79", 10.0), ("80", 20.0), ("35", 45.0),
                ("32", 75.5), ("76", 5.0), ("78", 7.5), ("207", 100.0), ("305", 125.0), ("1801", 4.0) })
                Drives.Set(d, 3, p, v);
            // Array parameters: only some elements reach the row, e.g. r0039 [0, 11, 3] ends the
            // row with 11.00 and 3.00.
            Drives.Set(d, 3, "37", new JArray(40.0, 55.0, 0.0, 30.0));
            Drives.Set(d, 3, "39", new JArray(0.0, 11.0, 3.0));
            Drives.Set(d, 3, "251", 123456);
            Drives.Set(d, 3, "306", 2);
            Drives.Set(d, 2, "70", 80.0);
            Drives.Set(d, 2, "66", 50.0);
            Drives.Set(d, 2, "88", 90.0);
            drives.Save();
            // From here the service reads the file and writes the monthly and temp111 tables.
            using var service = new ServiceProcess(drives);
            // Waits on the temp111 tables; the monthly rows are read afterwards.
            Assert.True(ServiceProcess.WaitFor(() => Has("realdatatemp111", "MM1") && Has("realdata_almtemp111", "ALM1") && Has("realdata_cutemp111", "CU1"), 90), service.Log());

            // 480.00 = 80 % of p2001 600 and 750.00 = 50 % of p2000 1500; the fault text is built
            // from r2131, r0947 and r0949.
            var expectedMM = new[] { "0", "F7011-11010/26/1A", "A7900", "1151", "60209", "480.00", "750.00", "600.00", "50.00", "100.00", "200.00",
                "30.00", "45.00", "55.00", "75.50", "10.00", "15.00", "123456", "40.00", "50.00", "20.00", "4.00", "11.00", "3.00" };
            // Both the monthly and the temp111 table must hold the same newest row.
            foreach (string table in new[] { "realdata" + Month, "realdatatemp111" })
            {
                var row = Latest(table, "MM1");
                Assert.Equal("dev1", row["设备名称"]);
                Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), row["日期"]);
                Assert.Equal(expectedMM, Values(row));
            }
            var alm = Latest("realdata_alm" + Month, "ALM1");
            // 480.00 and 750.00 come from r0070 80 and r0066 50 with the same references as MM1.
            Assert.Equal(new[] { "0", "0", "0", "1151", "60209", "480.00", "750.00", "2.00", "1.20", "0", "6.00", "6.00", "1.00", "540.00" }, Values(alm));
            Assert.Equal(Values(alm), Values(Latest("realdata_almtemp111", "ALM1")));
            // CU row: alarm A2050 from r2132 and load 4523 / 100 = 45.23.
            Assert.Equal(new[] { "0", "0", "A2050", "45.23" }, Values(Latest("realdata_cu" + Month, "CU1")));
            // The service writes p4700[0] back into the file; polled for up to 10.
            Assert.True(ServiceProcess.WaitFor(() => (int)JObject.Parse(File.ReadAllText(drives.Path))["127.0.0.1"]["1"]["4700"][0] == 0, 10), service.Log());
        }

        [Fact]
        public void DriveThatGoesAwayGetsItsOfflineRowAndIsReadAgainWhenBack()
        {
            var drives = S120Device(out var d);
            drives.Save();
            using var service = new ServiceProcess(drives);
            Assert.True(ServiceProcess.WaitFor(() => Has("realdatatemp111", "MM1"), 90), service.Log());

            // Without its address in the file no object of dev1 can be read.
            drives.Root.Remove("127.0.0.1");
            drives.Save();
            string offline = $"select 变频器名称, 事件类型, 事件等级 from eventrecord{Month} where 设备名称='dev1' and 事件ID='E0247'";
            // E0247 is the offline event the service records for a drive of dev1.
            Assert.True(ServiceProcess.WaitFor(() => TestDb.TableExists("eventrecord" + Month) && TestDb.Rows(offline).Rows.Count > 0, 30), service.Log());
            var row = TestDb.Rows(offline).Rows[0];
            // Any of the three drives may be recorded first.
            Assert.Contains(row[0].ToString(), new[] { "CU1", "ALM1", "MM1" });
            Assert.Equal(new object[] { "装置状态", "1" }, row.ItemArray.Skip(1));
            string lastId = "select max(Id) from realdata" + Month;
            // Highest Id before the device comes back; a larger one later proves rows were written
            // after reconnection.
            long before = Convert.ToInt64(TestDb.Rows(lastId).Rows[0][0]);

            // The same JObject put back restores every value.
            drives.Root["127.0.0.1"] = d;
            drives.Save();
            Assert.True(ServiceProcess.WaitFor(() => Convert.ToInt64(TestDb.Rows(lastId).Rows[0][0]) > before, 30), service.Log());
            // The log reports reconnection to the address.
            Assert.Contains("断线重新连接127.0.0.1", service.Log());
        }

        /// <summary>The platform: a local HTTP listener that keeps every form post it receives.</summary>
        private sealed class FormListener : IDisposable
        {
            /// <summary>
            /// Content type, parsed timestamp and plc field of each request, in arrival order;
            /// concurrent because the loop runs on a pool thread.
            /// </summary>
            public readonly ConcurrentQueue<(string type, DateTime time, string plc)> Posts = new();
            private readonly HttpListener listener = new HttpListener();

            public FormListener(int port)
            {
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext context;
                        // Close in Dispose makes GetContextAsync throw, which ends the loop.
                        try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        // timestamp=yyyy-MM-dd HH:mm:ss&plc={...}, read as a form
                        var form = System.Web.HttpUtility.ParseQueryString(body);
                        Posts.Enqueue((context.Request.ContentType, DateTime.Parse(form["timestamp"]), form["plc"]));
                        // Answering 200 closes each request as delivered.
                        context.Response.StatusCode = 200;
                        context.Response.Close();
                    }
                });
            }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void HttpPostHandsOnTheSelectedVariablesAndQueuedPostsFollowWhenThePlatformAnswers()
        {
            var drives = S120Device(out var d);
            PerUnit(d, 3);
            Drives.Set(d, 3, "70", 80.0);
            Drives.Set(d, 3, "68", 25.0);
            // dev2 at a second address: CU2 and an SLM on object 2, no motor module.
            TestDb.Device("dev2", "S120", "127.0.0.2", "CU2", "SLM2");
            var slm = drives.Device("127.0.0.2", (20, Service.SLMParamters));
            InService(slm, 2);
            Drives.Set(slm, 2, "70", 600.0);
            drives.Save();
            // Nothing listens on this port yet, so the first posts fail.
            int port = ServiceProcess.FreePort();
            // 端口 holds the eqpId that heads each posted item (EQP1).
            TestDb.Exec("update protocoloptions set 是否启用='1', 地址=@p0, 端口='EQP1' where 协议名称='HTTP'", $"http://127.0.0.1:{port}/");
            // protocolpost: group by group (KPI, MOMO, ALM, SLM, BLM), each in the order of its table's values.
            var variables = new[] { ("MOMO", "Status", "0"), ("MOMO", "Fault", "0"), ("MOMO", "Alarm", "0"), ("MOMO", "Ctrl", "0"), ("MOMO", "StatusWord", "0"),
                ("MOMO", "Udc", "1"), ("MOMO", "nSet", "0"), ("MOMO", "nAct", "0"), ("MOMO", "Iact", "1"), ("ALM", "Status", "1"), ("ALM", "Fault", "0"),
                ("SLM", "Status", "1"), ("SLM", "Fault", "0"), ("SLM", "Alarm", "0"), ("SLM", "Ctrl", "0"), ("SLM", "StatusWord", "0"), ("SLM", "Udc", "1") };
            // The name goes into both 变量名称 and 发送名称; 是否发送 '1' selects MOMO Udc and Iact, ALM
            // Status and SLM Status and Udc.
            foreach (var (group, name, send) in variables)
                TestDb.Exec("insert into protocolpost(变量名称,变量描述,发送名称,数据分组,是否发送) values(@p0,'',@p0,@p1,@p2)", name, group, send);

            using var service = new ServiceProcess(drives);
            // The platform is down: the posts fail and are queued.
            Assert.True(ServiceProcess.WaitFor(() => service.Log().Contains("离线数据数量"), 90), service.Log());
            Thread.Sleep(2000);
            // Taken after a pause so queued posts carry timestamps from before it.
            DateTime up = DateTime.Now;
            using var platform = new FormListener(port);
            // Needs a queued MM1 post (stamped more than 1 s before up), a live MM1 post and an
            // SLM2 post.
            Assert.True(ServiceProcess.WaitFor(() => platform.Posts.Any(p => p.plc.Contains("dev1_MM1") && p.time < up.AddSeconds(-1))
                && platform.Posts.Any(p => p.plc.Contains("dev1_MM1") && p.time >= up.AddSeconds(-1)) && platform.Posts.Any(p => p.plc.Contains("dev2_SLM2")), 30), service.Log());
            // First MM1 post in arrival order, i.e. a queued one, which must match the live
            // format.
            var post = platform.Posts.First(p => p.plc.Contains("dev1_MM1"));
            Assert.Equal("application/x-www-form-urlencoded", post.type);
            // Keys are device_drive plus the send name; Udc 80 % × 600 = 480.00, Iact 25 % × 200 =
            // 50.00.
            Assert.Equal("{\"data\":[{\"eqpId\":\"EQP1\",\"dev1_MM1Udc\":\"480.00\",\"dev1_MM1Iact\":\"50.00\"}]}", post.plc);
            Assert.Equal("{\"data\":[{\"eqpId\":\"EQP1\",\"dev1_ALM1Status\":\"0\"}]}", platform.Posts.First(p => p.plc.Contains("dev1_ALM1")).plc);
            // 600.00 is r0070 as set, since dev2 has no PerUnit.
            Assert.Equal("{\"data\":[{\"eqpId\":\"EQP1\",\"dev2_SLM2Status\":\"0\",\"dev2_SLM2Udc\":\"600.00\"}]}", platform.Posts.First(p => p.plc.Contains("dev2_SLM2")).plc);
        }

        [Fact]
        public void FormPostThatFailsBeforeSendingKeepsItsDataQueued()
        {
            // A resend can run before the message's URL is set: the post must not drop its data.
            Service.logger ??= new InverterEdgeV32netcore.MethodLibrary.Logger(TestDb.NewDir());
            // EventPublish is reached by reflection; its static Post and offlinedata are used
            // directly.
            var publish = typeof(Service).Assembly.GetType("InverterEdgeV32netcore.EventPublish");
            var dic = new Dictionary<string, string> { { "timestamp", "2024-05-01 10:00:00" }, { "plc", "{}" } };
            // Post is invoked with null in place of the message and the form fields as second
            // argument.
            publish.GetMethod("Post").Invoke(null, new object[] { null, dic });
            // ArrayList.Contains uses Equals, which for a Dictionary means this very object was
            // queued.
            Assert.True(((System.Collections.ArrayList)publish.GetField("offlinedata").GetValue(null)).Contains(dic));
        }

        /// <summary>An MQTTnet 5 client subscribed to the real-data topics; keeps (topic, payload).</summary>
        private static async Task<IMqttClient> Subscribe(int port, ConcurrentQueue<(string topic, JObject payload)> received)
        {
            // The handler is attached before connecting so no message is missed.
            var client = new MqttClientFactory().CreateMqttClient();
            client.ApplicationMessageReceivedAsync += e =>
            {
                received.Enqueue((e.ApplicationMessage.Topic, JObject.Parse(e.ApplicationMessage.ConvertPayloadToString())));
                return Task.CompletedTask;
            };
            await client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", port).Build());
            // Only the MM and ALM real-data topics.
            await client.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("Realdata_MM").WithTopicFilter("Realdata_ALM").Build());
            return client;
        }

        /// <summary>
        /// First throws when no entry has that id, so a missing point fails the test.
        /// </summary>
        private static string Point(JObject payload, string id) => (string)payload["values"].First(v => (string)v["id"] == id)["v"];

        [Fact]
        public async Task MqttPublishesEachTableOnItsTopicAndReconnectsToTheBroker()
        {
            var drives = S120Device(out var d);
            PerUnit(d, 3);
            Drives.Set(d, 3, "70", 80.0);
            drives.Save();
            using var broker = new Broker();
            // 发送周期 1s; 端口 carries the broker's port.
            TestDb.Exec("update protocoloptions set 是否启用='1', 发送周期='1s', 地址='127.0.0.1', 端口=@p0 where 协议名称='MQTT'", broker.Port.ToString());
            var received = new ConcurrentQueue<(string topic, JObject payload)>();
            using var subscriber = await Subscribe(broker.Port, received);
            using var service = new ServiceProcess(drives);
            // Matches by topic and the InverterName point.
            bool Got(string topic, string inverter) => received.Any(m => m.topic == topic && Point(m.payload, "InverterName") == inverter);
            Assert.True(ServiceProcess.WaitFor(() => Got("Realdata_MM", "MM1") && Got("Realdata_ALM", "ALM1"), 90), service.Log());
            var mm = received.First(m => m.topic == "Realdata_MM").payload;
            Assert.Equal(("dev1", "480.00", "1151"), (Point(mm, "DeviceName"), Point(mm, "DCVoltage"), Point(mm, "ControlWord")));
            // The MM payload holds 28 points.
            Assert.Equal(28, mm["values"].Count());
            // ALM1 data must go only to Realdata_ALM.
            Assert.DoesNotContain(received, m => m.topic == "Realdata_MM" && Point(m.payload, "InverterName") == "ALM1");

            // The broker goes away and comes back on the same port: the service connects again.
            broker.Stop();
            // The pause after Stop drops the service's connection before the broker comes back on
            // the same port.
            Thread.Sleep(3000);
            broker.Start();
            // Old messages cleared and a new subscriber made, since the first client lost its
            // connection with the broker.
            received.Clear();
            using var again = await Subscribe(broker.Port, received);
            Assert.True(ServiceProcess.WaitFor(() => Got("Realdata_MM", "MM1"), 40), service.Log());
            // Once its reconnect attempts are over the service holds one connection (with "again" and this counter: 3).
            var connected = new ConcurrentQueue<string>();
            using var counter = new MqttClientFactory().CreateMqttClient();
            counter.ApplicationMessageReceivedAsync += e => { connected.Enqueue(e.ApplicationMessage.ConvertPayloadToString()); return Task.CompletedTask; };
            await counter.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", broker.Port).Build());
            await counter.SubscribeAsync("$SYS/broker/clients/connected");
            Thread.Sleep(25000);                                    // mosquitto counts every 10 s
            // Last count 3: the service, again and counter; the first subscriber is no longer
            // connected.
            Assert.Equal("3", connected.Last());
        }

        [Fact]
        public void EmptyItemIsStoredAsNullAndTableRowsEndingAlikeAreAllWritten()
        {
            TestDb.Reset();
            // Settings only, no service start; they supply Service.SQLname for both MySQL calls
            // below.
            Service.LoadSettings(ServiceProcess.WriteSettings(TestDb.NewDir()));
            // The sixth item is an empty string and lands in 故障代码.
            InverterEdgeV32netcore.MySQL.WriteInverterDataToMysql(Service.SQLname, "realdata_blmtemp111",
                new System.Collections.ArrayList { "dev1", "BLM1", "2024/05/10", "10:00:00", "0", "", "0", "1", "2", "3" });
            // The empty item is stored as NULL and reads back as DBNull.
            Assert.Equal(DBNull.Value, Latest("realdata_blmtemp111", "BLM1")["故障代码"]);

            var table = new DataTable();
            table.Columns.Add("变频器名称");
            table.Columns.Add("日期");
            table.Rows.Add("BLM1", "2024/05/10");
            table.Rows.Add("BLM2", "2024/05/10");
            // Two rows with the same date in their last column.
            InverterEdgeV32netcore.MySQL.WriteTableToSQL(Service.SQLname, "realdata_blm", table);
            Assert.Equal(2, TestDb.Rows("select Id from realdata_blm").Rows.Count);
        }

        [Fact]
        public void EveryOtherDriveTypeWritesItsOwnRow()
        {
            TestDb.Reset();
            // Five more types: SL150, DCM, G220, GH150 and S200; G220 and S200 have only the first
            // name.
            TestDb.Device("dev2", "SL150", "127.0.0.3", "CU2", "SLM2", "MM2");
            TestDb.Device("dev3", "DCM", "127.0.0.4", "CU3", "", "DC3");
            TestDb.Device("dev4", "G220", "127.0.0.5", "G4", "", "");
            TestDb.Device("dev5", "GH150", "127.0.0.6", "CU5", "BLM5", "MM5");
            TestDb.Device("dev6", "S200", "127.0.0.7", "S6", "", "");
            var drives = new Drives();
            // SL150: SLM (20) on object 2, SL150 module on object 3.
            var sl = drives.Device("127.0.0.3", (20, Service.SLMParamters), (11, Service.SL150MMParamters));
            InService(sl, 2, 3);
            Drives.Set(sl, 2, "70", 600.0);
            Drives.Set(sl, 3, "2000", 1500.0);
            Drives.Set(sl, 3, "252", 7);                           // SL150 reads r0252, r0074, r1641, r0390 besides its table
            foreach (var (p, v) in new[] { ("74", 650.0), ("1641", 200.0), ("390", 50.0), ("62", 10.0) })
                Drives.Set(sl, 3, p, v);
            var dcm = drives.Device("127.0.0.4", (11, Service.DCMParameters));
            InService(dcm, 2);
            Drives.Set(dcm, 2, "2", 1);                             // r0002 1 and 2 are stored as 0
            foreach (string ip in new[] { "127.0.0.5", "127.0.0.7" })      // G220, S200: one element on object 1
            {
                var single = drives.Device(ip);
                // Fill gives object 1 the whole G120 table, since these devices have no separate
                // module object.
                Drives.Fill(single, 1, Service.G120Paramters);
                InService(single, 1);
            }
            var gh = drives.Device("127.0.0.6", (30, Service.BLMParamters), (11, Service.GH150MMParamters));
            InService(gh, 2, 3);
            // PerUnit on the BLM only: its r0070 80 becomes 80 % × 600 = 480.00.
            PerUnit(gh, 2);
            Drives.Set(gh, 2, "70", 80.0);
            // r0042 [0, 11, 3] gives MM5's last two values, 11.00 and 3.00.
            Drives.Set(gh, 3, "42", new JArray(0.0, 11.0, 3.0));
            drives.Save();
            TestDb.Trial();
            using var service = new ServiceProcess(drives);
            string[] inverters = { "MM2", "DC3", "G4", "MM5", "S6" };
            // Waits for every drive row, the SLM and BLM rows and the five CU rows.
            Assert.True(ServiceProcess.WaitFor(() => inverters.All(n => Has("realdatatemp111", n)) && Has("realdata_slm" + Month, "SLM2")
                && Has("realdata_blm" + Month, "BLM5") && new[] { "CU2", "CU3", "G4", "CU5", "S6" }.All(n => Has("realdata_cu" + Month, n)), 90), service.Log());

            // Every type fills the same 24 value columns.
            foreach (string n in inverters) Assert.Equal(24, Values(Latest("realdata" + Month, n)).Length);
            var sl150 = Latest("realdata" + Month, "MM2");
            // 650.00 is r0074; 150.00 equals 10 % of p2000 1500.
            Assert.Equal(("650.00", "150.00", "100.00"), (sl150["直流母线电压"], sl150["速度给定值"], sl150["实际励磁电流"]));
            var dc = Latest("realdata" + Month, "DC3");
            Assert.Equal(("0", "20", "20", "0"), (dc["状态"], dc["变频器进风口温度"], dc["变频器温度"], dc["脉冲频率"]));
            Assert.Equal("1", Latest("realdata" + Month, "S6")["脉冲频率"]);
            Assert.Equal(new[] { "11.00", "3.00" }, Values(Latest("realdata" + Month, "MM5")).TakeLast(2));
            Assert.Equal(new[] { "0", "0", "0", "1151", "60209", "600.00", "1.00", "1.00", "1.00", "0", "1.00", "1.00" }, Values(Latest("realdata_slm" + Month, "SLM2")));
            Assert.Equal(new[] { "0", "0", "0", "1151", "60209", "480.00" }, Values(Latest("realdata_blm" + Month, "BLM5")));
            // G220/S200 have no CU load: their CU row keeps the alarm code and puts 1.00 as load.
            Assert.Equal(new[] { "0", "0", "0", "1.00" }, Values(Latest("realdata_cu" + Month, "G4")));
            // CU2 of the SL150 gets 0.01 as load, unlike the 1.00 of G220/S200.
            Assert.Equal(new[] { "0", "0", "0", "0.01" }, Values(Latest("realdata_cu" + Month, "CU2")));
        }
    }
}
