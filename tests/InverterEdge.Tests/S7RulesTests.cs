/*
 * Exercises MethodLibrary's S7 reads and writes against a JSON drive data file. Each test builds a
 * Drives tree, and Connect saves it, sets S7_DRIVES_FILE to it and opens an S7Struct whose client
 * and both multi-variable helpers share one connection. Assertions compare the strings the library
 * returns. Writes are checked by reading the same parameters back through the same S7Struct. The
 * trace test checks the values left in the saved file.
 */
using Newtonsoft.Json.Linq;
using InverterEdgeV32netcore;
using static InverterEdgeV32netcore.MethodLibrary;
using Service = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>MethodLibrary's S7 read and write rules through the Sharp7 stand-in and its drive data file.</summary>
    public class S7RulesTests
    {
        /// <summary>
        /// The tree is saved and S7_DRIVES_FILE is set before ConnectTo, so the connection sees
        /// this test's data. The connect code is passed out so a test can assert 0 for a known
        /// address and non-zero otherwise.
        /// </summary>
        private static S7Struct Connect(Drives drives, string ip, out int result)
        {
            drives.Save();
            Environment.SetEnvironmentVariable("S7_DRIVES_FILE", drives.Path);
            // The logger is created once for the test process and kept by later tests.
            Service.logger ??= new Logger(Path.Combine(TestDb.Temp, "s7log"));
            var s7 = new S7Struct { client = new Sharp7.S7Client() };
            result = s7.client.ConnectTo(ip, 0, 0);
            // Both multi-variable helpers wrap the same client, so they share its connection
            // state.
            s7.s7multivar = new Sharp7.S7MultiVar(s7.client);
            s7.s7Drvmutivar = new Sharp7.S7DrvMultiVar(s7.client);
            return s7;
        }

        /// <summary>
        /// Shorthand for one parameter request: drive object defaults to 2, index to 0, and value
        /// is only needed for writes.
        /// </summary>
        private static ParameterStruct P(string no, string type, int index = 0, int drive = 2, string value = null) =>
            new ParameterStruct { InverterNo = drive, ParameterNo = no, ParameterDataType = type, ParameterIndex = index, ParameterValue = value };

        [Fact]
        public void ReadDecodesEachTypeAndWriteReadsBack()
        {
            var drives = new Drives();
            var device = new JObject();
            drives.Root["127.0.0.1"] = device;
            Drives.Set(device, 2, "10", -1234);
            Drives.Set(device, 2, "11", 65000);
            Drives.Set(device, 2, "12", new JArray(0, -70000));
            Drives.Set(device, 2, "13", 3000000000L);
            Drives.Set(device, 2, "14", 12.5);
            var s7 = Connect(drives, "127.0.0.1", out int connect);
            Assert.Equal(0, connect);

            // Each request decodes by its type string. The i32 request reads index 1 of the
            // two-element array, and the float comes back with two decimals, so 12.5 becomes
            // "12.50".
            var read = ReadInverterParameterwithIndexbyS7(s7, new[] { P("10", "i16"), P("11", "u16"), P("12", "i32", 1), P("13", "u32"), P("14", "float") });
            Assert.True(read.success);
            Assert.Equal(new[] { "-1234", "65000", "-70000", "3000000000", "12.50" }, read.Readresult);

            var write = WriteInverterParameterwithIndexbyS7(s7, new[] { P("10", "i16", value: "321"), P("14", "float", value: "7.25") });
            Assert.True(write.success);
            // Reading back after the batch write shows that both values landed.
            Assert.Equal(new[] { "321", "7.25" }, ReadInverterParameterwithIndexbyS7(s7, new[] { P("10", "i16"), P("14", "float") }).Readresult);

            // WriteParamterbyS7 writes one parameter per call, indexed ones included; 2.5 reads
            // back as "2.50".
            Assert.True(WriteParamterbyS7(s7, P("12", "i32", 1, value: "70000")).success);
            Assert.True(WriteParamterbyS7(s7, P("14", "float", value: "2.5")).success);
            Assert.Equal(new[] { "70000", "2.50" }, ReadInverterParameterwithIndexbyS7(s7, new[] { P("12", "i32", 1), P("14", "float") }).Readresult);
        }

        [Fact]
        public void MaxReadReturnsTheBlockByIndex()
        {
            var drives = new Drives();
            var device = new JObject();
            drives.Root["127.0.0.1"] = device;
            Drives.Set(device, 2, "4790", new JArray(1.5, 2.5, 3.5, 4.5));
            var s7 = Connect(drives, "127.0.0.1", out _);

            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Under a decimal-comma culture the expected "2.5000" still uses a point; the old
            // culture is restored in finally even if an assertion fails.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // decimal comma
            try
            {
                // Start index 1 and count 3 return array elements 1 to 3, each with four decimals.
                var block = Service.ReadInverterParameterMaxbyS7Single(s7, P("4790", "float"), 1, 3);
                Assert.True(block.success);
                Assert.Equal(new[] { "2.5000", "3.5000", "4.5000" }, block.Readresult);
                // Parameter 4791 is absent from the file, and the test expects result code 1 for
                // it.
                Assert.Equal(1, ReadInverterParameterMaxbyS7(s7, new[] { P("4791", "float") }, 2)[0].result);
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void UnknownDriveIpFails()
        {
            var drives = new Drives();
            drives.Root["127.0.0.1"] = new JObject();
            // The file holds only one address, so connecting to another fails and the client stays
            // disconnected.
            var s7 = Connect(drives, "127.0.0.2", out int connect);
            Assert.NotEqual(0, connect);
            Assert.False(s7.client.Connected);
            Assert.False(ReadInverterParameterwithIndexbyS7(s7, new[] { P("2", "i16") }).success);
            // An S7Struct with no client yields result 1 and a non-null Readresult instead of an
            // exception.
            var unset = ReadInverterParameterwithIndexbyS7(new S7Struct(), new[] { P("2", "i16") });
            Assert.Equal(1, unset.result);
            Assert.NotNull(unset.Readresult);
        }

        [Fact]
        public void Trace1FunctionReadsThroughItsOwnConnection()
        {
            var drives = new Drives();
            var device = new JObject();
            drives.Root["192.168.169.26"] = device;
            Drives.Set(device, 1, "4720", 4.0);
            Drives.Set(device, 1, "4723", 4.0);
            // Connect is used here only to save the file and set the variable. Trace1Function gets
            // an empty S7Struct and is expected to open its own connection.
            Connect(drives, "192.168.169.26", out _);

            Trace1Function(new S7Struct(), new Trace { Pretrigger = "100" });
            // The values Trace1Function wrote are read back from the saved file under drive object
            // 1.
            var cu = JObject.Parse(File.ReadAllText(drives.Path))["192.168.169.26"]["1"];
            Assert.Equal(8, (int)cu["4710"]);
            Assert.Equal(100.0, (double)cu["4722"]);
        }

        [Fact]
        public void TimeCalibrationCountsTheBaseDays()
        {
            Service.logger ??= new Logger(Path.Combine(TestDb.Temp, "s7log"));
            // TimeConverter's files sit in the working directory, so they are deleted before and
            // after the test. Two calibrations whose second argument advances by 1 across one real
            // second must give a drift rate within ±0.5.
            File.Delete("time_config.json");
            var converter = new TimeConverter();
            converter.CalibrateTime(100, 1000);
            Thread.Sleep(1000);
            converter.CalibrateTime(100, 1001);
            Assert.InRange(converter.GetCalibrationRecords().Last().DriftRate, -0.5, 0.5);
            File.Delete("time_config.json");
            File.Delete("calibration_log.json");
        }
    }
}
