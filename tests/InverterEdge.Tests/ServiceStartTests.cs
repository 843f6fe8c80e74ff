/*
 * Runs the service's start from its configuration tables and checks what it produces. Two tests
 * run it as a child process, with and without a trial licence row. A third runs it in-process
 * through LoadSettings and ReadNumberInfo to inspect the DataToThread rows it builds. Each test
 * rebuilds the database and the drive file through TwoDevices.
 */
using System.Data;
using Service = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>The service's start (S1), run as a child process, and the devices it builds.</summary>
    public class ServiceStartTests
    {
        /// <summary>
        /// Suffix of the per-month tables the start creates, year and month joined by an
        /// underscore.
        /// </summary>
        private static readonly string Month = DateTime.Now.ToString("yyyy_MM");

        /// <summary>Device dev1 on 127.0.0.1 (CU, ALM, two S120 motor modules); dev2 on an IP the drive file lacks.</summary>
        public static Drives TwoDevices()
        {
            TestDb.Reset();
            // dev1's configured address carries :102, while the drive file key has no port, and
            // the tests expect dev1 to be read anyway.
            TestDb.Device("dev1", "S120", "127.0.0.1:102", "CU1", "ALM1", "MM1", "MM2");
            TestDb.Device("dev2", "S120", "127.0.0.2", "CU2", "ALM2", "MM3");
            var drives = new Drives();
            // The three objects become drive objects 2, 3 and 4 after the CU.
            drives.Device("127.0.0.1", (10, Service.ALMParamters), (11, Service.S120MMParamters), (11, Service.S120MMParamters));
            drives.Save();
            return drives;
        }

        [Fact]
        public void WithoutTrialWaitsForLicenceAndCollectsNothing()
        {
            var drives = TwoDevices();
            using var service = new ServiceProcess(drives);
            Assert.True(ServiceProcess.WaitFor(() => service.Log().Contains("开始读取授权"), 60), service.Log());
            // The three extra seconds leave time for tables or worker threads to show up if the
            // start went on past the licence check.
            Thread.Sleep(3000);
            Assert.False(TestDb.TableExists("realdata" + Month));
            Assert.DoesNotContain("线程0", service.Log());
        }

        [Fact]
        public void TrialStartsThreadsTablesAndAssets()
        {
            var drives = TwoDevices();
            TestDb.Trial();
            using var service = new ServiceProcess(drives);
            // The wait allows 90 seconds for the full start. The asset rows must include dev2 even
            // though its address is not in the drive file.
            Assert.True(ServiceProcess.WaitFor(() => service.Log().Contains("线程0"), 90), service.Log());
            Assert.True(TestDb.TableExists("realdata" + Month));
            Assert.True(TestDb.TableExists("eventrecord" + Month));
            var assets = TestDb.Rows("select 设备名称, 变频器名称 from assetrecord");
            Assert.Contains(assets.AsEnumerable(), r => r[0].ToString() == "dev1" && r[1].ToString() == "MM1");
            Assert.Contains(assets.AsEnumerable(), r => r[0].ToString() == "dev2" && r[1].ToString() == "MM3");
        }

        [Fact]
        public void DevicesAreBuiltFromTheDrivesAndOfflineRowsListed()
        {
            var drives = TwoDevices();
            Environment.SetEnvironmentVariable("S7_DRIVES_FILE", drives.Path);
            Service.LoadSettings(ServiceProcess.WriteSettings(TestDb.NewDir()));
            Service.ReadNumberInfo();

            // Only one row is expected. Its entries are the CU followed by each object in order,
            // with drive numbers 1 to 4.
            var row = Assert.Single(Service.DataToThread);
            Assert.Equal(new[] { "S120CU", "ALM", "S120MM", "S120MM" }, row.Select(e => e.VectorType));
            Assert.Equal(new[] { "CU1", "ALM1", "MM1", "MM2" }, row.Select(e => e.VectorName));
            Assert.Equal(new[] { 1, 2, 3, 4 }, row.Select(e => e.parameters[0].InverterNo));
            Assert.All(row, e => Assert.Equal(new object[] { 1 }, e.OfflineNO.Cast<object>()));
            // The trace-1 axis list holds every object except the CU.
            Assert.Equal(new object[] { "ALM1", "MM1", "MM2" }, row[0].trace1.VectorName.Cast<object>());
            // CUinfo and the serial come from the r964 and r7843 values that Drives.Device sets.
            Assert.Equal("CU320-2 PN", row[0].CUinfo);
            Assert.Equal("SN123", row[0].r7843SNnumber);
        }
    }
}
