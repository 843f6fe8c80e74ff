/*
 * Startup runs in a fixed order: it loads JSON settings, then waits until the database answers,
 * then connects to each configured device over S7 and builds the unit arrays. After that it picks
 * the trial or licence path, creates the tables, writes assets and starts the thread scheduler
 * with the current time. ReadNumberInfo drives DeviceElements, which in turn uses Element,
 * ToParameters and ReadIndexed to fill the shared static DataToThread and CUnumber. LoadSettings
 * must come first because the logger and the MySQL login fields it sets are used by every later
 * step.
 */
using Capacitor_V2._1;
using System.Collections;
using System.Data;
using Newtonsoft.Json.Linq;
using static InverterEdgeV32netcore.MethodLibrary;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// 程序入口：读配置文件，连接数据库，按inverterconfigfilter建立装置，检查授权/试用，建表，写资产，启动线程
            /// </summary>
            public static void Main(string[] args)
            {
                // With no argument the file is settings.json relative to the working directory,
                // and a missing file or bad JSON throws before anything else runs.
                LoadSettings(args.Length > 0 ? args[0] : "settings.json");
                // There is no limit on the retries, with a Delayms(5000) pause between checks, so
                // startup blocks until the database answers.
                while (!MySQL.MySQLStatus(SQLname))
                {
                    MethodLibrary.Delayms(5000);
                }
                // DataToThread has to be filled here because both licence branches below hand it
                // on.
                ReadNumberInfo();
                DataTable tryTable = MySQL.ReadDataFromSQL(SQLname, "trylicense");
                ThreadAuxSet threadAuxSet = new ThreadAuxSet();
                threadAuxSet.DataToAux = DataToThread;
                // The trial path needs a first row whose column 1 is "1" and whose column 2 is 30
                // or less, so a row (x, "1", 12) takes the trial and (x, "1", 31) or an empty
                // table goes to the licence check. Because of short-circuiting, column 2 is only
                // converted when the first two tests pass.
                if (tryTable.Rows.Count > 0 && tryTable.Rows[0][1].ToString() == "1" && Convert.ToInt32(tryTable.Rows[0][2]) <= 30)
                {
                    trylicense = true;
                    new ThreadStruct().AuxThreadTry(threadAuxSet);
                }
                else
                {
                    CheckLicenceFromMySQL(DataToThread);
                }
                // The licence status is fetched after either branch, so it is set in trial mode
                // too.
                LicenseStatus = CheckLisence.CheckLicenseOK(LogPath);
                CreatNewAllTableOneYear();
                AessettoMySQL(DataToThread);
                DateTime now = DateTime.Now;
                Thread(now.Hour, now.Minute, now.Second);
            }

            /// <summary>
            /// 读取配置文件（JSON）：数据库登录、日志路径、key路径
            /// </summary>
            public static void LoadSettings(string path)
            {
                // A key that is absent casts to null, so a missing entry gives a null field rather
                // than an error here.
                JObject settings = JObject.Parse(File.ReadAllText(path));
                MySQL.SQLhost = (string)settings["SQLhost"];
                MySQL.user = (string)settings["user"];
                MySQL.SQLpassword = (string)settings["SQLpassword"];
                MySQL.SQLrootPassword = (string)settings["SQLrootPassword"];
                LogPath = (string)settings["LogPath"];
                KeyPath = (string)settings["KeyPath"];
                MySQL.Logpath = LogPath;
                // The logger is built last from LogPath, and ReadNumberInfo writes to it.
                logger = new MethodLibrary.Logger(LogPath);
            }

            /// <summary>
            /// 按inverterconfigfilter逐行连接装置，读取驱动对象（r0107类型，r0101编号），生成DataToThread；
            /// 无法连接的行号记入OfflineNO
            /// </summary>
            public static void ReadNumberInfo()
            {
                DataTable config = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfigKey);
                List<ThreadParameterStruct[]> rows = new List<ThreadParameterStruct[]>();
                ArrayList offline = new ArrayList();
                for (int i = 0; i < config.Rows.Count; i++)
                {
                    string family = config.Rows[i][1].ToString().Trim();
                    string ip = config.Rows[i][2].ToString().Trim().Split(':')[0];
                    S7Struct client = new S7Struct();
                    client.client = new Sharp7.S7Client();
                    // Simotion rows are counted as offline without trying a connection, because
                    // short-circuiting skips ConnectTo, and any non-zero ConnectTo result also
                    // counts as offline.
                    if (family == "Simotion" || client.client.ConnectTo(ip, 0, 0) != 0)
                    {
                        logger.WriteLog("装置无法连接," + config.Rows[i][0] + "," + ip);
                        // The config row index is stored, not a DataToThread index: when row 1 is
                        // offline, row 2 becomes DataToThread[1].
                        offline.Add(i);
                        continue;
                    }
                    client.s7multivar = new Sharp7.S7MultiVar(client.client);
                    client.s7Drvmutivar = new Sharp7.S7DrvMultiVar(client.client);
                    rows.Add(DeviceElements(config.Rows[i], family, ip, client));
                }
                // Only devices that connected are counted.
                CUnumber = rows.Count;
                DataToThread = rows.ToArray();
                foreach (ThreadParameterStruct[] row in DataToThread)
                {
                    for (int j = 0; j < row.Length; j++)
                    {
                        // Every unit of every device gets the same ArrayList instance.
                        row[j].OfflineNO = offline;
                    }
                }
            }

            /// <summary>
            /// 一个装置的所有单元：第0个为CU，其后每个驱动对象一个
            /// </summary>
            private static ThreadParameterStruct[] DeviceElements(DataRow config, string family, string ip, S7Struct client)
            {
                List<ThreadParameterStruct> units = new List<ThreadParameterStruct>();
                // DCM gives "DCMCU" and other families add "CU", so S120 gives "S120CU".
                string cuType = family == "DCM" ? "DCMCU" : family + "CU";
                // These families skip the r107 scan and become one unit on drive object 1, named
                // from column 3, whose type is the family name itself.
                if (family == "G120" || family == "G220" || family == "S200")
                {
                    units.Add(Element(config, family, config[3].ToString(), 1, G120Paramters, ip, client));
                }
                else
                {
                    // Indexes 0..13 of r107 (object type) and r101 (object number) describe up to
                    // 14 drive objects, and entries that fail to read are null.
                    string[] types = ReadIndexed(client, "107", "i16", 14);
                    string[] numbers = ReadIndexed(client, "101", "u16", 14);
                    int inverter = 0;
                    for (int j = 0; j < 14; j++)
                    {
                        // A null number counts as drive object 0.
                        int number = Convert.ToInt32(numbers[j] ?? "0");
                        switch (types[j])
                        {
                            case null:
                            case "0":
                                break;
                            case "1":
                            case "2":
                            case "102":
                                // The CU is inserted at position 0 so it comes first whichever
                                // slot r107 lists it in, and later code takes units[0] as the CU.
                                units.Insert(0, Element(config, cuType, config[3].ToString(), number, CUParamters, ip, client));
                                break;
                            case "10":
                                // Rectifier-type units (ALM, SLM, BLM) are all named from column
                                // 4.
                                units.Add(Element(config, "ALM", config[4].ToString(), number, ALMParamters, ip, client));
                                break;
                            case "20":
                                units.Add(Element(config, "SLM", config[4].ToString(), number, SLMParamters, ip, client));
                                break;
                            case "30":
                                units.Add(Element(config, "BLM", config[4].ToString(), number, BLMParamters, ip, client));
                                break;
                            default:
                                string mmType = family == "DCM" ? "DCM" : family + "MM";
                                string[,] table = family == "DCM" ? DCMParameters : family == "SL150" ? SL150MMParamters
                                    : family == "GL150" || family == "GM150" || family == "GH150" || family == "SM150" ? GH150MMParamters : S120MMParamters;
                                // Motor modules take their names from columns 5..10 in the order
                                // found, so the third one is named from column 7 and any after the
                                // sixth get an empty name.
                                units.Add(Element(config, mmType, inverter < 6 ? config[5 + inverter].ToString() : "", number, table, ip, client));
                                inverter++;
                                break;
                        }
                    }
                }
                // cu is read out, filled with the CU-only fields and written back at index 0, and
                // its CUinfo is then copied to every unit below.
                ThreadParameterStruct cu = units[0];
                string[] r964 = ReadIndexed(client, "964", "u16", 7);
                cu.CUinfo = AessetType(r964)[0] ?? "";
                // Null words are replaced with "0" before SNnumber builds the serial from
                // r7843[0..19].
                cu.r7843SNnumber = SNnumber(ReadIndexed(client, "7843", "u16", 20).Select(v => v ?? "0").ToArray());
                cu.SNnumber = cu.r7843SNnumber;
                cu.CUOperateTime = ReadIndexed(client, "2114", "u32", 1)[0] ?? "0";
                units[0] = cu;
                // There are two trace sets per device, both using the device's S7 client.
                TraceStruct trace1 = NewTrace(config, client);
                TraceStruct trace2 = NewTrace(config, client);
                foreach (ThreadParameterStruct unit in units)
                {
                    // The match is on the exact type string, so a G220 or S200 unit (typed "G220"
                    // or "S200") joins neither trace, and trace2 takes only motor module types.
                    if (unit.VectorType == "S120MM" || unit.VectorType == "G130MM" || unit.VectorType == "G150MM" || unit.VectorType == "G120" || unit.VectorType == "ALM" || unit.VectorType == "SLM")
                    {
                        trace1.VectorName.Add(unit.VectorName);
                        trace1.VectorType.Add(unit.VectorType);
                        // parameters[0].InverterNo is the unit's drive object number, the same for
                        // all of its parameters.
                        trace1.TraceInverterNo.Add(unit.parameters[0].InverterNo);
                    }
                    if (unit.VectorType == "S120MM" || unit.VectorType == "G130MM" || unit.VectorType == "G150MM")
                    {
                        trace2.VectorName.Add(unit.VectorName);
                        trace2.VectorType.Add(unit.VectorType);
                        trace2.TraceInverterNo.Add(unit.parameters[0].InverterNo);
                    }
                }
                ThreadParameterStruct[] elements = units.ToArray();
                for (int j = 0; j < elements.Length; j++)
                {
                    elements[j].CUinfo = cu.CUinfo;
                    elements[j].trace1 = trace1;
                    elements[j].trace2 = trace2;
                    // Unlike OfflineNO, each unit gets its own new list.
                    elements[j].invaidNO = new ArrayList();
                }
                return elements;
            }

            private static TraceStruct NewTrace(DataRow config, S7Struct client)
            {
                TraceStruct trace = new TraceStruct();
                trace.DeviceName = config[0].ToString();
                trace.VectorName = new ArrayList();
                trace.VectorType = new ArrayList();
                trace.TraceInverterNo = new ArrayList();
                trace.TraceS7Client = client;
                // Column 14 of the config row is passed on as text.
                trace.speed = config[14].ToString();
                return trace;
            }

            /// <summary>
            /// 一个单元：名称、类型、驱动对象号、实时参数表、r2、p505、p2000..p2004
            /// </summary>
            private static ThreadParameterStruct Element(DataRow config, string type, string name, int inverterNo, string[,] table, string ip, S7Struct client)
            {
                ThreadParameterStruct element = new ThreadParameterStruct();
                element.Client = client;
                element.DeviceName = config[0].ToString();
                element.VectorName = name;
                element.VectorType = type;
                element.HostIP = ip;
                element.parameters = ToParameters(table, inverterNo);
                // The CU table is addressed with this unit's drive object number, not the CU's.
                element.CUparameters = ToParameters(CUParamters, inverterNo);
                // r2 and p505 are read at index 0 of this drive object, with "0" and "" as
                // defaults when a read fails.
                element.r2 = ReadIndexed(client, "2", "i16", 1, inverterNo)[0] ?? "0";
                element.P505 = ReadIndexed(client, "505", "u16", 1, inverterNo)[0] ?? "";
                element.P2000 = new string[5];
                for (int k = 0; k < 5; k++)
                {
                    // p2000..p2004 are read as floats into slots 0..4, and a failed read gives
                    // "0".
                    element.P2000[k] = ReadIndexed(client, (2000 + k).ToString(), "float", 1, inverterNo)[0] ?? "0";
                }
                element.SNnumber = "";
                element.r7843SNnumber = "";
                element.CUOperateTime = "0";
                return element;
            }

            private static ParameterStruct[] ToParameters(string[,] table, int inverterNo)
            {
                // Each table row maps to one entry, with columns 0, 1 and 2 giving the number,
                // type and index; a non-numeric index column throws.
                ParameterStruct[] parameters = new ParameterStruct[table.GetLength(0)];
                for (int k = 0; k < parameters.Length; k++)
                {
                    parameters[k].InverterNo = inverterNo;
                    parameters[k].ParameterNo = table[k, 0];
                    parameters[k].ParameterDataType = table[k, 1];
                    parameters[k].ParameterIndex = Convert.ToInt32(table[k, 2]);
                }
                return parameters;
            }

            /// <summary>
            /// 读一个参数的下标0..count-1
            /// </summary>
            private static string[] ReadIndexed(S7Struct client, string parameterNo, string dataType, int count, int inverterNo = 1)
            {
                // The entries are built as count copies of one parameter with indexes 0..count-1,
                // so ("107", "i16", 14) reads r107[0..13].
                ParameterStruct[] parameters = new ParameterStruct[count];
                for (int k = 0; k < count; k++)
                {
                    parameters[k].InverterNo = inverterNo;
                    parameters[k].ParameterNo = parameterNo;
                    parameters[k].ParameterDataType = dataType;
                    parameters[k].ParameterIndex = k;
                }
                // When no result comes back, an array of count nulls is returned, and callers turn
                // those nulls into defaults with ??.
                return ReadInverterParameterwithIndexbyS7(client, parameters).Readresult ?? new string[count];
            }
        }
    }
}
