/*
 * Simulates S120 drive objects through a saved JSON drives file and a freshly reset test database,
 * then checks what the service writes for faults, alarms, events and fixed parameters. Each test
 * builds its drives with OneDrive, edits parameter arrays with SetAt or SetFirst, and saves the
 * file. It then either runs Start and calls the service's static record methods on
 * Service.DataToThread, or launches the whole service through ServiceProcess and polls the
 * database. Start is called once per test, after the devices exist; a later Save is enough for the
 * next direct call to see changed values, as the first test's second pass shows. Rows are read
 * back as string arrays so expected values can be written as text.
 */
using System.Data;
using Newtonsoft.Json.Linq;
using InverterEdgeV32netcore;
using Service = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>
    /// Faults, alarms and events (S4) and the fixed parameters (S7): FaultAlarmRecord, AuxEvent and
    /// FixParameters called with the DataToThread the start builds, and the worker's r0002 events.
    /// </summary>
    public class FaultEventTests : IDisposable
    {
        /// <summary>Each test leaves the database as db/ ships it.</summary>
        public void Dispose() => TestDb.Reset();

        /// <summary>
        /// Suffix of the month-named tables such as eventrecord{Month}: year and month joined by an
        /// underscore.
        /// </summary>
        private static readonly string Month = DateTime.Now.ToString("yyyy_MM");
        /// <summary>
        /// Local date in the same text form the service writes into 日期 and into record times.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToString("yyyy/MM/dd");
        /// <summary>
        /// Days since the Unix epoch for today's local date, the day unit of the drive clock
        /// p3101[1] and of the buffer day parameters such as r2130.
        /// </summary>
        private static readonly int Day = (int)(DateTime.Today - new DateTime(1970, 1, 1)).TotalDays;

        /// <summary>dev1 (S120): CU1 on drive object 1, MM1 on 2 (MM2 on 3 ...); fault and alarm buffers empty (64 entries).</summary>
        private static Drives OneDrive(out JObject device, int inverters = 1)
        {
            // Reset first so the device rows added here are the only ones; the empty string leaves
            // out the slot that holds ALM1 in RealDataTests.
            TestDb.Reset();
            // Drive names MM1..MMn, e.g. inverters = 2 gives MM1, MM2.
            string[] names = Enumerable.Range(1, inverters).Select(n => "MM" + n).ToArray();
            TestDb.Device("dev1", "S120", "127.0.0.1", "CU1", "", names);
            var drives = new Drives();
            // One (11, S120MMParamters) pair per module, taken in name order, so MM1 lands on
            // object 2 and MM2 on object 3.
            device = drives.Device("127.0.0.1", names.Select(n => (11, Service.S120MMParamters)).ToArray());
            // Objects 1 to inverters + 1 cover the CU and each module, so every object gets the
            // buffers.
            foreach (int drive in Enumerable.Range(1, inverters + 1))
                for (int k = 0; k < Service.faultParameterNo.GetLength(0); k++)
                {
                    // Each buffer parameter in column 0 of the service's tables becomes 64 zeros,
                    // so SetAt can write any index below 64 and the buffers start empty.
                    Drives.Set(device, drive, Service.faultParameterNo[k, 0], JArray.FromObject(new int[64]));
                    Drives.Set(device, drive, Service.alarmParameterNo[k, 0], JArray.FromObject(new int[64]));
                }
            // Written to disk once here; every later edit to device needs its own Save to reach
            // the service.
            drives.Save();
            return drives;
        }

        /// <summary>The start's own steps in-process: settings, then devices from inverterconfigfilter + drives.</summary>
        private static void Start(Drives drives)
        {
            // Points the service's drive reads at this test's file; the variable stays set in the
            // process for later tests.
            Environment.SetEnvironmentVariable("S7_DRIVES_FILE", drives.Path);
            // Settings come from a fresh directory; ReadNumberInfo then builds
            // Service.DataToThread, which every direct call below passes back in.
            Service.LoadSettings(ServiceProcess.WriteSettings(TestDb.NewDir()));
            Service.ReadNumberInfo();
        }

        /// <summary>
        /// Replaces one element; the index must already exist, as in the 64-entry buffers, or
        /// JArray throws.
        /// </summary>
        private static void SetAt(JObject device, int drive, string parameter, int index, JToken value) =>
            Drives.Values(device, drive, parameter)[index] = value;

        /// <summary>
        /// Unlike SetAt it also works on a parameter whose array is still empty, by appending the
        /// first element.
        /// </summary>
        private static void SetFirst(JObject device, int drive, string parameter, JToken value)
        {
            var values = Drives.Values(device, drive, parameter);
            if (values.Count == 0) values.Add(value); else values[0] = value;
        }

        /// <summary>
        /// Every cell goes through ToString, so DBNull becomes an empty string and numbers compare
        /// as their stored text.
        /// </summary>
        private static string[][] Strings(DataTable table) =>
            table.AsEnumerable().Select(r => r.ItemArray.Select(v => v.ToString()).ToArray()).ToArray();

        [Fact]
        public void FaultThatComesAndGoesGivesOpenAndClosedRecord()
        {
            var drives = OneDrive(out var mm);
            // F7860 comes on MM1 at 10:00:00 today: actual fault case, index 0 (r952 fault cases counter 1).
            SetAt(mm, 2, "952", 0, 1);
            SetAt(mm, 2, "945", 0, 7860);
            SetAt(mm, 2, "949", 0, 42);
            // 36000000 ms of the day / 3600000 = 10 h, which gives 10:00:00 in data3; r2130
            // supplies the day.
            SetAt(mm, 2, "948", 0, 36000000);
            SetAt(mm, 2, "2130", 0, Day);
            drives.Save();
            Start(drives);

            // First pass: the case is still active, so the record gets the epoch text as end time
            // in data4 and duration 0, and inforecord takes counter r952 = 1.
            Service.FaultAlarmRecord(Service.DataToThread);

            var open = Assert.Single(Strings(TestDb.Rows("select 设备名称, 变频器名称, data1, data2, data3, data4, data7 from faultrecord")));
            Assert.Equal(new[] { "dev1", "MM1", "F7860", "42", Today + " 10:00:00", "1970/01/01 00:00:00", "0" }, open);
            Assert.Equal("dev1|MM1|1", string.Join("|", Strings(TestDb.Rows("select 设备名称, 变频器名称, 故障计数 from inforecord")).Single()));
            // The drive clock was set first: time source p3100/p3103, then p3101 = [ms of the day, day].
            var cu = JObject.Parse(File.ReadAllText(drives.Path))["127.0.0.1"]["1"];
            Assert.Equal(new[] { 1, 2 }, new[] { (int)cu["3100"], (int)cu["3103"] });
            // The day written into p3101[1] is accepted as today or the day before.
            Assert.InRange((int)cu["3101"][1], Day - 1, Day);

            // Removed and acknowledged at 10:02:30: the case moves into the history (index 8), the actual case is empty.
            foreach (string p in new[] { "945", "949", "948", "2130" })
            {
                // Index 8 copies the actual value before index 0 is zeroed; in the other order the
                // history would receive 0.
                SetAt(mm, 2, p, 8, Drives.Values(mm, 2, p)[0]);
                SetAt(mm, 2, p, 0, 0);
            }
            // r2109 removal time 36150000 ms = 10:02:30, 150000 ms after the fault came.
            SetAt(mm, 2, "2109", 8, 36150000);
            SetAt(mm, 2, "2136", 8, Day);
            // r952 rises from 1 to 2 and ends up as 故障计数 2 in inforecord.
            SetAt(mm, 2, "952", 0, 2);
            // Meanwhile A7850 came at 10:05:00 and went at 10:06:00 (alarm buffer index 0, r2111 alarm counter 1).
            foreach (var (p, v) in new[] { ("2111", 1), ("2122", 7850), ("2124", 5), ("2123", 36300000), ("2125", 36360000), ("2145", Day), ("2146", Day) })
                SetAt(mm, 2, p, 0, v);
            drives.Save();

            // Second pass on the same DataToThread: the open record stays, and the closed fault
            // and the alarm are appended after it.
            Service.FaultAlarmRecord(Service.DataToThread);

            var rows = Strings(TestDb.Rows("select data1, data2, data3, data4, data7 from faultrecord order by Id"));
            // Three rows in Id order: the open record of the first pass, the closed fault, then
            // the alarm.
            Assert.Equal(3, rows.Length);
            // data7 is the duration in minutes: (36150000 − 36000000) / 60000 = 2.50.
            Assert.Equal(new[] { "F7860", "42", Today + " 10:00:00", Today + " 10:02:30", "2.50" }, rows[1]);
            // (36360000 − 36300000) / 60000 = 1.00 minute.
            Assert.Equal(new[] { "A7850", "5", Today + " 10:05:00", Today + " 10:06:00", "1.00" }, rows[2]);
            Assert.Equal("7860|7850|2", string.Join("|", Strings(TestDb.Rows("select 故障代码, 报警代码, 故障计数 from inforecord")).Single()));
            // The temp111 copy fills in later than faultrecord, so it is polled with a limit of 10
            // instead of read once.
            Assert.True(ServiceProcess.WaitFor(() => TestDb.Rows("select * from faultrecordtemp111").Rows.Count == 3, 10));
        }

        [Fact]
        public void AlarmSummaryOfEachDriveStaysInItsOwnRowAndDriveClockTakesLocalDay()
        {
            // Two modules: MM1 on object 2, MM2 on object 3.
            var drives = OneDrive(out var device, 2);
            // A second device on the same address with no drive names; only two inforecord rows
            // are expected below.
            TestDb.Device("dev2", "S120", "127.0.0.1", "", ""); // no named drive
            // MM1: alarm counter 1, A7850 among the actual alarms (index 0); MM2: counter 2, A7851 in the history (index 8).
            foreach (var (drive, index, code) in new[] { (2, 0, 7850), (3, 8, 7851) })
            {
                SetAt(device, drive, "952", 0, 1);
                // drive − 1 gives counter 1 for MM1 and 2 for MM2, so each inforecord row shows
                // which drive it came from.
                SetAt(device, drive, "2111", 0, drive - 1);
                foreach (var (p, v) in new[] { ("2122", code), ("2124", 5), ("2123", 36300000), ("2125", 36360000), ("2145", Day), ("2146", Day) })
                    SetAt(device, drive, p, index, v);
            }
            drives.Save();
            Start(drives);
            // Kept so the finally block can restore the zone for later tests.
            string tz = Environment.GetEnvironmentVariable("TZ");
            // A zone whose date differs from the UTC date just now.
            Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour < 12 ? "Etc/GMT+12" : "Etc/GMT-14");
            // Drops the cached local zone so DateTime.Now and DateTime.Today pick up the new TZ.
            TimeZoneInfo.ClearCachedData();
            try
            {
                Service.FaultAlarmRecord(Service.DataToThread);
                // DateTime.Today is taken in the shifted zone here, so the clock day must follow
                // local time, not the UTC date.
                Assert.Equal((DateTime.Today - new DateTime(1970, 1, 1)).Days, (int)JObject.Parse(File.ReadAllText(drives.Path))["127.0.0.1"]["1"]["3101"][1]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }

            // Ordered by Id: one row per module, each with its own alarm code and counter.
            Assert.Equal(new[] { "MM1|7850|1", "MM2|7851|2" }, Strings(TestDb.Rows("select 变频器名称, 报警代码, 报警计数 from inforecord order by Id")).Select(r => string.Join("|", r)));
        }

        [Fact]
        public void AlarmAndStateGiveEventRowsWithLookedUpTextAndAlarmCount()
        {
            var drives = OneDrive(out var device);
            Drives.Set(device, 2, "2132", 7850); // r2132: alarm A7850 on MM1; CU1 has r0002 = 0 and no alarm
            drives.Save();
            // Look-up rows for A7850 in the Chinese and English tables supply 事件描述 and 事件描述EN.
            TestDb.Exec("insert into faultsolution(故障代码,故障名称,故障类别,原因及处理) values('A7850','外部报警 1','报警','检查外部信号')");
            TestDb.Exec("insert into faultsolution_en(故障代码,故障名称,故障类别,原因及处理) values('A7850','External alarm 1','Alarm','Check the external signal')");
            Start(drives);
            // Makes sure eventrecord{Month} exists before AuxEvent writes into it.
            MySQL.CreatNewTableOneYear(Service.SQLEventDataSheetName);

            // Three passes with unchanged values; each writes one MM1 alarm row and one CU state
            // row.
            for (int n = 0; n < 3; n++) Service.AuxEvent(Service.DataToThread);

            var rows = Strings(TestDb.Rows($"select 变频器名称, 日期, 事件类型, 事件类型EN, 事件ID, 事件信息, 事件等级, 事件描述, 事件描述EN from eventrecord{Month} order by Id"));
            // For the alarm, 事件信息 counts up 1, 2, 3, one step per pass.
            Assert.Equal(new[] { "1", "2", "3" }, rows.Where(r => r[0] == "MM1").Select(r => r[5]));
            Assert.All(rows.Where(r => r[0] == "MM1"), r => Assert.Equal(new[] { "MM1", Today, "装置报警", "Device Alarm", "A7850", r[5], "2", "外部报警 1", "External alarm 1" }, r));
            Assert.All(rows.Where(r => r[0] == "CU1"), r => Assert.Equal(new[] { "CU1", Today, "装置状态", "Device Status", "E0200", "0", "0", "运行", "Running" }, r));
            // 3 MM1 rows + 3 CU rows.
            Assert.Equal(6, rows.Length);
            Assert.True(ServiceProcess.WaitFor(() => TestDb.Rows("select * from eventrecordtemp111").Rows.Count == 6, 10));
            // r0002 = 31 on a control unit: commissioning download, not the switch-on state.
            var cu31 = Service.Eventr2(true, "S120CU", "31");
            Assert.Equal(new[] { "E0217", "Commissioning tool download active" }, new[] { cu31[2], cu31[1] });
        }

        [Fact]
        public void FixParametersWritesOneRowPerDriveAndUpdatesIt()
        {
            var drives = OneDrive(out var device);
            Drives.Set(device, 1, "9976", 35.5); // CU presets: temperature, r18
            Drives.Set(device, 1, "18", 1234);
            SetFirst(device, 2, "1300", 0);     // three-phase: 1530..1539 are not read (0.1)
            SetFirst(device, 2, "306", 1);
            // k + 1 for integer and k + 1.25 for float parameters, so each column of the row shows
            // its table position and type.
            for (int k = 0; k < Service.MMfixparameters.GetLength(0); k++)
                SetFirst(device, 2, Service.MMfixparameters[k, 0], Service.MMfixparameters[k, 1] == "float" ? new JValue(k + 1.25) : new JValue(k + 1));
            drives.Save();
            Start(drives);

            Service.FixParameters(Service.DataToThread);

            // After device, drive and date: the data columns in table order with 35.50 (CU
            // temperature) in third place, four 0.1 for the unread 1530.. parameters and r18 last.
            var expected = new[] { "dev1", "MM1", Today, "1", "2", "35.50", "3", "4", "5", "6", "7.25", "8.25", "9.25", "10.25", "11.25", "12.25", "13.25",
                "0.1", "0.1", "0.1", "0.1", "18.25", "19.25", "20.25", "21.25", "22", "1234" };
            // Skip(1) drops the Id column.
            Assert.Equal(expected, Assert.Single(Strings(TestDb.Rows("select * from inverterparameter"))).Skip(1));

            // A changed p296 on the next call updates the existing row; no second row appears.
            SetFirst(device, 2, "296", 99);
            drives.Save();
            Service.FixParameters(Service.DataToThread);

            Assert.Equal(new[] { "MM1", "99" }, Assert.Single(Strings(TestDb.Rows("select 变频器名称, data1 from inverterparameter"))));

            // Two rows with the same key: p306 = 2 scales data11 once for both, not once per row.
            SetFirst(device, 2, "306", 2);
            drives.Save();
            // A second row with the same device and drive name.
            TestDb.Exec("insert into inverterparameter(设备名称, 变频器名称) values('dev1', 'MM1')");
            Service.FixParameters(Service.DataToThread);

            // data11 was 10.25 with p306 = 1; with p306 = 2 each row shows 10.25 × 2 = 20.5, where
            // a second multiplication would give 41.
            Assert.Equal(new[] { "20.5", "20.5" }, TestDb.Rows("select data11 from inverterparameter").AsEnumerable().Select(r => r[0].ToString()));
        }

        [Fact]
        public void RunningServiceRecordsStateChangeAndFaultOfTheDrive()
        {
            var drives = OneDrive(out var mm);
            // MM1 starts in r0002 = 45 (fault F7860 active, r2131 and r947 show it), control word r898 set.
            SetAt(mm, 2, "952", 0, 1);
            SetAt(mm, 2, "945", 0, 7860);
            SetAt(mm, 2, "948", 0, 36000000);
            SetAt(mm, 2, "2130", 0, Day);
            Drives.Set(mm, 2, "947", JArray.FromObject(new[] { 7860, 0, 0, 0, 0, 0, 0, 0 }));
            SetFirst(mm, 2, "2", 45);
            SetFirst(mm, 2, "2131", 7860);
            SetFirst(mm, 2, "898", 1151);
            drives.Save();
            // Adds the active trial row the service's real start needs.
            TestDb.Trial();
            // Only MM1's events, in write order.
            string events = $"select 事件ID, 事件信息, 事件描述EN from eventrecord{Month} where 变频器名称='MM1' order by Id";
            // Runs the real service on the saved drives file for the rest of the test.
            using var service = new ServiceProcess(drives);
            // Up to 90 for start-up; the monthly table is checked before being queried, and one
            // state event plus the open fault record are expected. service.Log() becomes the
            // failure message.
            Assert.True(ServiceProcess.WaitFor(() => TestDb.TableExists("eventrecord" + Month) && TestDb.Rows(events).Rows.Count == 1 && TestDb.Rows("select * from faultrecord").Rows.Count == 1, 90), service.Log());

            // Acknowledged: the fault case moves into the history, MM1 runs (r0002 = 0).
            foreach (string p in new[] { "945", "948", "2130" })
            {
                SetAt(mm, 2, p, 8, Drives.Values(mm, 2, p)[0]);
                SetAt(mm, 2, p, 0, 0);
            }
            SetAt(mm, 2, "2109", 8, 36150000);
            SetAt(mm, 2, "2136", 8, Day);
            SetAt(mm, 2, "952", 0, 2);
            // r947 back to eight zeros, matching the acknowledged fault.
            Drives.Set(mm, 2, "947", JArray.FromObject(new int[8]));
            SetFirst(mm, 2, "2131", 0);
            SetFirst(mm, 2, "2", 0);
            drives.Save();

            // Shorter wait once the service is already running.
            Assert.True(ServiceProcess.WaitFor(() => TestDb.Rows(events).Rows.Count == 2 && TestDb.Rows("select * from faultrecord").Rows.Count == 2, 30), service.Log());
            // State 45 gave E0229; state 0 gives E0200.
            Assert.Equal(new[] { new[] { "E0229", "45", "Switching on inhibited - remove fault cause-acknowledge fault" }, new[] { "E0200", "0", "Running" } }, Strings(TestDb.Rows(events)));
            // The open record from start-up stays; the closed one ends at 10:02:30 after 2.50
            // minutes.
            Assert.Equal(new[] { new[] { "F7860", "1970/01/01 00:00:00", "0" }, new[] { "F7860", Today + " 10:02:30", "2.50" } },
                Strings(TestDb.Rows("select data1, data4, data7 from faultrecord order by Id")));
            // Still a single inforecord row for MM1.
            Assert.Equal("MM1|7860", string.Join("|", Strings(TestDb.Rows("select 变频器名称, 故障代码 from inforecord")).Single()));
        }
    }
}
