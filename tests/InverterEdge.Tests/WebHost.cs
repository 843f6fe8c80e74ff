/*
 * Starts the built web project as a child dotnet process on a free loopback port and blocks in the
 * constructor until it answers any HTTP request. Its build folder comes from the repository root,
 * which is found from this source file's compile-time path, plus the test assembly's build
 * configuration. Static helpers run one parameterised MySQL statement or create a monthly table
 * from a base table. Dispose ends the child's process tree.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using MySqlConnector;

namespace InverterEdge.Tests
{
    /// <summary>
    /// Starts the built web part (001) as a child process on a free local port, waits until it
    /// answers, and ends that process by its id when the test class is done.
    /// </summary>
    public sealed class WebHost : IDisposable
    {
        public const string Db = "server=127.0.0.1;port=3306;user=edge;password=edge;database=inverteredge_v4_0_2;";
        public const string DbDT = "server=127.0.0.1;port=3306;user=edge;password=edge;database=motoredge_v1;";

        private readonly Process proc;
        public HttpClient Http { get; }

        public WebHost()
        {
            // bin/<Configuration>/net10.0 of the tests gives the configuration the web part was built in.
            string config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            // From a test base directory such as …/bin/Debug/net10.0/, trimming and taking the
            // parent's name gives "Debug".
            string dir = Path.Combine(RepoRoot(), "001_InverterEdgeV4CoreControllers", "bin", config, "net10.0");
            string dll = Path.Combine(dir, "InverterEdgeV4Core.dll");
            if (!File.Exists(dll)) throw new FileNotFoundException("build 001 first", dll);

            // Port 0 lets the OS choose a free port. Stopping the listener releases it so the
            // child can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port;

            var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(dll);
            psi.ArgumentList.Add("--urls");
            psi.ArgumentList.Add(url);
            proc = Process.Start(psi);
            // The empty handlers and the asynchronous reads keep draining the redirected output,
            // so the child does not block on a full pipe.
            proc.OutputDataReceived += (s, e) => { };
            proc.ErrorDataReceived += (s, e) => { };
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();

            Http = new HttpClient { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(30) };
            var until = DateTime.Now.AddSeconds(60);
            while (true)
            {
                // A refused connection is retried every 200 ms until 60 s pass or the child exits.
                // After that the exception leaves the constructor.
                try { Http.GetAsync("/").GetAwaiter().GetResult(); break; }   // any answer (404) means it is up
                catch (HttpRequestException) when (DateTime.Now < until && !proc.HasExited) { Thread.Sleep(200); }
            }
        }

        public string Get(string pathAndQuery) => Http.GetStringAsync(pathAndQuery).GetAwaiter().GetResult();

        /// <summary>Runs one statement with @p0.. parameters and returns LAST_INSERT_ID().</summary>
        public static long Exec(string connStr, string sql, params object[] args)
        {
            using var con = new MySqlConnection(connStr);
            con.Open();
            using var cmd = new MySqlCommand(sql, con);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            cmd.ExecuteNonQuery();
            return cmd.LastInsertedId;
        }

        /// <summary>Makes the monthly table base+yyyy_MM like the service does; true if it was made here.</summary>
        public static bool EnsureMonthTable(string connStr, string table, string baseTable)
        {
            using var con = new MySqlConnection(connStr);
            con.Open();
            using var q = new MySqlCommand("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema=DATABASE() AND table_name=@t", con);
            q.Parameters.AddWithValue("@t", table);
            // An existing table is left untouched and false is returned.
            if (Convert.ToInt32(q.ExecuteScalar()) > 0) return false;
            using var c = new MySqlCommand($"CREATE TABLE IF NOT EXISTS `{table}` LIKE `{baseTable}`", con);
            c.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// The source file sits in tests/InverterEdge.Tests, so two levels up is the repository
        /// root.
        /// </summary>
        private static string RepoRoot([CallerFilePath] string file = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

        public void Dispose()
        {
            Http.Dispose();
            // If the process is already gone, the id lookup throws and the error is ignored.
            try { Process.GetProcessById(proc.Id).Kill(entireProcessTree: true); proc.WaitForExit(5000); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            proc.Dispose();
        }
    }
}
