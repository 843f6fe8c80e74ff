/*
 * Shared fixtures for the integration tests. TestDb resets and queries the MySQL test database and
 * inserts device configuration rows. Drives builds the JSON drive data file that S7_DRIVES_FILE
 * points to. ServiceProcess runs the built service as a child process against both, and Broker
 * runs an MQTT broker on a free local port. All files go under one per-run temporary folder, which
 * is deleted at process exit. A typical test calls TestDb.Reset, adds devices with TestDb.Device,
 * builds and saves a Drives tree, then starts ServiceProcess and polls its log or the database
 * with WaitFor.
 */
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Service = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>The test database: reload of db/inverteredge_v4_0_2.sql and small query helpers.</summary>
    public static class TestDb
    {
        /// <summary>
        /// The service's own user and database. Reset uses a root connection without a database
        /// instead, because its script replaces the database.
        /// </summary>
        public const string Conn = "server=127.0.0.1;port=3306;user=edge;password=edge;database=inverteredge_v4_0_2;";

        /// <summary>A folder for this test run's files, removed when the run ends.</summary>
        public static readonly string Temp = MakeTemp();

        private static string MakeTemp()
        {
            string dir = Directory.CreateTempSubdirectory("inverteredge-tests-").FullName;
            // Deletion runs when the test process exits, and IO and access errors are swallowed so
            // that a locked file cannot fail the run.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(dir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { } };
            return dir;
        }

        /// <summary>
        /// A fresh, uniquely named subfolder of Temp, e.g. for one test's settings and log.
        /// </summary>
        public static string NewDir() => Directory.CreateDirectory(Path.Combine(Temp, Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// CallerFilePath gives the compile-time path of the calling source file, and two levels
        /// above tests/InverterEdge.Tests is the repository root holding db/ and the service
        /// project.
        /// </summary>
        public static string Root([CallerFilePath] string file = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

        /// <summary>Drops and loads inverteredge_v4_0_2 as db/ ships it.</summary>
        public static void Reset()
        {
            using var con = new MySqlConnection("server=127.0.0.1;port=3306;user=root;password=root;");
            con.Open();
            // The whole script runs as one command, so the server must accept all its statements
            // in one batch.
            using var cmd = new MySqlCommand(File.ReadAllText(Path.Combine(Root(), "db", "inverteredge_v4_0_2.sql")), con);
            cmd.ExecuteNonQuery();
        }

        public static void Exec(string sql, params object[] args)
        {
            using var con = new MySqlConnection(Conn);
            con.Open();
            using var cmd = new MySqlCommand(sql, con);
            // Arguments bind by position as @p0, @p1 and so on, so the SQL must name them in the
            // same order; Rows binds them the same way.
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            cmd.ExecuteNonQuery();
        }

        public static DataTable Rows(string sql, params object[] args)
        {
            using var con = new MySqlConnection(Conn);
            con.Open();
            using var cmd = new MySqlCommand(sql, con);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            var table = new DataTable();
            // Load reads the whole result before the connection is disposed at the end of the
            // method.
            table.Load(cmd.ExecuteReader());
            return table;
        }

        public static bool TableExists(string name) =>
            Rows("select 1 from information_schema.tables where table_schema=database() and table_name=@p0", name).Rows.Count > 0;

        /// <summary>One inverterconfigfilter row: device, family, IP, CU, infeed, inverter names.</summary>
        public static void Device(string name, string family, string ip, string cu, string infeed, params string[] inverters)
        {
            // Pads the inverter names with empty strings and cuts them to exactly six, one per
            // 逆变器N名称 column. For example, two names give MM1, MM2 and four empty strings.
            var names = inverters.Concat(Enumerable.Repeat("", 6)).Take(6).ToArray();
            // The trace columns get the same fixed values for every device.
            Exec("insert into inverterconfigfilter(设备名称,设备类型,IP地址,控制单元名称,整流单元名称,逆变器1名称,逆变器2名称,逆变器3名称,逆变器4名称,逆变器5名称,逆变器6名称,trace1轴名称,trace2轴名称,trace2速度,trace切换) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,'roll','roll','100','true')",
                new object[] { name, family, ip, cu, infeed }.Concat(names).ToArray());
            // inverterconfig holds the same devices (its shipped first row carries UpdateFlag).
            string columns = "设备名称=@p0,设备类型=@p1,IP地址=@p2,控制单元名称=@p3,整流单元名称=@p4,逆变器1名称=@p5,逆变器2名称=@p6,逆变器3名称=@p7,逆变器4名称=@p8,逆变器5名称=@p9,逆变器6名称=@p10";
            // The shipped script leaves row Id=1 with no device name. The first device fills that
            // row, keeping its UpdateFlag, and later devices are inserted with UpdateFlag '0'.
            bool first = Rows("select Id from inverterconfig where Id=1 and 设备名称 is null").Rows.Count > 0;
            Exec(first ? $"update inverterconfig set {columns} where Id=1" : $"insert into inverterconfig set {columns},UpdateFlag='0'",
                new object[] { name, family, ip, cu, infeed }.Concat(names).ToArray());
        }

        public static void Trial() => Exec("insert into trylicense(tryflag,trycount) values('1','0')");
    }

    /// <summary>
    /// The stand-in drive data file: drive object → parameter → value, filled from the service's own
    /// parameter tables so every parameter the service reads is there.
    /// </summary>
    public class Drives
    {
        public readonly JObject Root = new JObject();
        /// <summary>
        /// The file name is unique per instance, so tests never share a drive file.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(TestDb.Temp, "drives-" + Guid.NewGuid().ToString("N") + ".json");

        /// <summary>A drive: CU on object 1, then one object per (r0107 type, parameter table).</summary>
        public JObject Device(string ip, params (int type, string[,] table)[] objects)
        {
            // The CU is filled first so that the Set calls after it replace padded values.
            var device = new JObject();
            Root[ip] = device;
            // Both lists start with 1 for object 1, and each extra object appends its type and
            // number i+2. For example, objects of types 10, 11, 11 give 107 = [1,10,11,11] and 101
            // = [1,2,3,4].
            var types = new JArray(1);
            var numbers = new JArray(1);
            Fill(device, 1, Service.CUParamters);
            Set(device, 1, "964", new JArray(0, 5001, 4, 0, 0, 0, 1234, 50201));
            // The serial is stored as one character code per array element.
            Set(device, 1, "7843", new JArray("SN123".Select(c => (int)c)));
            Set(device, 1, "2114", new JArray(10, 20));
            for (int i = 0; i < objects.Length; i++)
            {
                types.Add(objects[i].type);
                numbers.Add(i + 2);
                Fill(device, i + 2, objects[i].table);
            }
            Set(device, 1, "107", types);
            Set(device, 1, "101", numbers);
            return device;
        }

        /// <summary>Every (parameter, index) of a table gets a value: index+1 for floats, 0 for integers.</summary>
        public static void Fill(JObject device, int drive, string[,] table)
        {
            for (int k = 0; k < table.GetLength(0); k++)
            {
                // A table row holds the parameter number, the data type and the index.
                int index = Convert.ToInt32(table[k, 2]);
                var values = Values(device, drive, table[k, 0]);
                while (values.Count <= index) values.Add(table[k, 1] == "float" ? new JValue(1.0) : new JValue(0));
            }
            // These seven parameters get one default value (1 for 505, 100.0 for the rest), but
            // only when no table row has already created them.
            foreach (string p in new[] { "306", "505", "2000", "2001", "2002", "2003", "2004" })
                if (Values(device, drive, p).Count == 0) Values(device, drive, p).Add(p == "505" ? new JValue(1) : new JValue(100.0));
        }

        /// <summary>
        /// Set replaces whatever was stored, scalar or array, and creates the drive object first if
        /// needed.
        /// </summary>
        public static void Set(JObject device, int drive, string parameter, JToken value)
        {
            device[drive.ToString()] ??= new JObject();
            device[drive.ToString()][parameter] = value;
        }

        public static JArray Values(JObject device, int drive, string parameter)
        {
            device[drive.ToString()] ??= new JObject();
            // A scalar left by Set is wrapped into a one-element array so callers can index or
            // append. The array is stored back so later changes stay in the tree.
            if (device[drive.ToString()][parameter] is not JArray array)
            {
                array = new JArray();
                if (device[drive.ToString()][parameter] is JValue v) array.Add(v);
                device[drive.ToString()][parameter] = array;
            }
            return array;
        }

        /// <summary>
        /// Only Save puts changes on disk, so a test that edits the tree must save again before the
        /// service reads it.
        /// </summary>
        public void Save() => File.WriteAllText(Path, Root.ToString());
    }

    /// <summary>
    /// The built service run as a child process with its real start: a settings file, the drive data
    /// file and the test database. Ended by its process id.
    /// </summary>
    public sealed class ServiceProcess : IDisposable
    {
        public readonly string Dir = Path.Combine(TestDb.Temp, "svc-" + Guid.NewGuid().ToString("N"));
        private readonly Process proc;

        public ServiceProcess(Drives drives)
        {
            Directory.CreateDirectory(Dir);
            string settings = WriteSettings(Dir);
            // The test binary runs from bin/configuration/framework, so the parent folder's name
            // is the build configuration, and the service dll is taken from that same
            // configuration.
            string config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            string dll = Path.Combine(TestDb.Root(), "002_InverterEdgeV32netcore", "bin", config, "net10.0", "InverterEdgeNetCore.dll");
            var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(dll);
            psi.ArgumentList.Add(settings);
            // Only the child gets the variable; the test process's environment is not changed.
            psi.Environment["S7_DRIVES_FILE"] = drives.Path;
            proc = Process.Start(psi);
            // Output and error are read asynchronously and discarded so the child never blocks on
            // a full pipe. The service's log lands in files under Dir/log through the settings
            // file.
            proc.OutputDataReceived += (s, e) => { };
            proc.ErrorDataReceived += (s, e) => { };
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
        }

        /// <summary>settings.json for the test database, logging into dir/log.</summary>
        public static string WriteSettings(string dir)
        {
            string path = Path.Combine(dir, "settings.json");
            // The credentials match TestDb.Conn and the root user Reset uses, and the log and key
            // files go inside dir.
            File.WriteAllText(path, new JObject { ["SQLhost"] = "127.0.0.1", ["user"] = "edge", ["SQLpassword"] = "edge", ["SQLrootPassword"] = "root", ["LogPath"] = Path.Combine(dir, "log"), ["KeyPath"] = Path.Combine(dir, "key.txt") }.ToString());
            return path;
        }

        public string Log()
        {
            string folder = Path.Combine(Dir, "log");
            if (!Directory.Exists(folder)) return "";
            return string.Concat(Directory.GetFiles(folder).Select(f =>
            {
                // FileShare.ReadWrite allows reading files the service still holds open for
                // writing.
                using var fs = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return new StreamReader(fs).ReadToEnd();
            }));
        }

        /// <summary>Waits until the condition holds (true) or the time is up (false).</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                // A MySqlException counts as "not yet", e.g. while a table the condition queries
                // does not exist.
                try { if (condition()) return true; } catch (MySqlException) { }
                Thread.Sleep(500);
            }
            return false;
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the OS pick a free port, which is released at once for the
            // caller to reuse.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            // GetProcessById throws ArgumentException once the process is gone, and Kill throws
            // InvalidOperationException once it has exited; both leave nothing to stop.
            try { Process.GetProcessById(proc.Id).Kill(entireProcessTree: true); proc.WaitForExit(5000); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            proc.Dispose();
        }
    }

    /// <summary>Debian's mosquitto as a child process on a free 127.0.0.1 port, ended by its id.</summary>
    public sealed class Broker : IDisposable
    {
        /// <summary>
        /// The port is chosen once per broker, so Stop followed by Start brings the broker back on
        /// the same port.
        /// </summary>
        public readonly int Port = ServiceProcess.FreePort();
        private Process process;

        public Broker() => Start();

        public void Start()
        {
            // If the fixed path does not exist, mosquitto is looked up on PATH.
            var psi = new ProcessStartInfo(File.Exists("/usr/sbin/mosquitto") ? "/usr/sbin/mosquitto" : "mosquitto") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add("-p");
            psi.ArgumentList.Add(Port.ToString());
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Start returns only after the port accepts a TCP connection within 10 seconds, and
            // fails the test otherwise.
            Assert.True(ServiceProcess.WaitFor(() => { try { using var c = new TcpClient("127.0.0.1", Port); return true; } catch (SocketException) { return false; } }, 10));
        }

        public void Stop()
        {
            // Only the broker process itself is killed, not a process tree.
            try { Process.GetProcessById(process.Id).Kill(); process.WaitForExit(5000); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            process.Dispose();
        }

        public void Dispose() => Stop();
    }
}
