/*
 * Shared static helpers for drive parameters over S7, addressed by parameter number, drive number
 * and index, plus several routines built on them. Reads go through the driver multi-variable
 * request, the standard multi-variable reader or whole index ranges, and writes go through DBWrite
 * or the driver request. Both report through ReadWriteResult. Higher-level routines combine
 * ReadInverterParameterwithIndexbyS7 for reads with WriteInverterParameterwithIndexbyS7 for
 * writes: the clock sync, the licence check against a key file and the two trace setups. The file
 * also holds a daily log writer that drops repeated messages, spreadsheet loading and filtering
 * into DataTable, cmd.exe helpers for restarting the mysql service, and a converter from a
 * device's relative day/second counter to UTC+8 time. Apart from the trace routines, which build
 * and connect their own client, callers pass an S7Struct whose client is already connected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;

using Dec;

using static InverterEdgeV32netcore.InverterEdgeV32;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

using Sharp7;

namespace InverterEdgeV32netcore
{
    /// <summary>
    /// Everything is static except RemoveArray, and S7Struct arguments are passed by value, so a
    /// member replaced inside a method never reaches the caller's copy.
    /// </summary>
    public class MethodLibrary
    {
        public static string loginfo = "";
        public static string MethodLibLogpath;                                                      //Method Library日志路径				
        public static string MethodLibLoginfo;
        /// <summary>
        /// Single shared instance; CheckLicence passes it each encrypted key-file line and uses the
        /// decrypted text it returns.
        /// </summary>
        private static Enc enc = new Enc();
        /// <summary>
        /// 自定义数据类型，参考InVecCon_V1.2项目
        /// </summary>
        public struct ReadWriteResult
        {
            /// <summary>
            /// The read methods overwrite this as they go, so the last assignment wins; for
            /// example, a later missing-value message replaces 读取参数成功.
            /// </summary>
            public string log;//减地址log记录
            /// <summary>
            /// Besides 0, 1 and 2, WriteInverterParameterwithIndexbyS7 returns -1 for empty input,
            /// 8 when the client is not connected and -2 after an exception.
            /// </summary>
            public int result;//0正常，1是读写出错，2是没有值
            /// <summary>
            /// One string per requested parameter, in the same order as the input array; an entry
            /// stays null when no decoder matched its type.
            /// </summary>
            public string[] Readresult;//读取参数的值
            public bool success;//读取成功或失败

        }
        public struct DataToEvent
        {
            public ArrayList DataToSQL;
            public string VectorType;
            public string r2status;
        }
        /// <summary>
        /// InverterNo and ParameterIndex form the offset InverterNo*1024+ParameterIndex on the
        /// DBWrite and standard multi-var paths, and are passed separately on the driver path.
        /// ParameterNo is a decimal string converted to int, ParameterDataType must be i16, u16,
        /// i32, u32 or float, and ParameterValue holds the text to write.
        /// </summary>
        public struct ParameterStruct
        {
            public int InverterNo;
            public string ParameterNo;
            public string ParameterDataType;
            public int ParameterIndex;
            public string ParameterValue;
            public bool IsBool;
            public int BitBool;
        }
        /// <summary>
        /// 自定义数据类型，判断基础类型，设备哪个变频器，IP名字等。重载设备时间，重载基础类型，升级核心程序，设备实时状态，重载到EEPRom，恢复出厂设置
        /// </summary>
        public struct S7Struct
        {
            /// <summary>
            /// The two multi-var members are constructed from this same client, as the trace
            /// routines do, so all three talk over one connection.
            /// </summary>
            public S7Client client;
            public S7MultiVar s7multivar;
            public S7DrvMultiVar s7Drvmutivar;
        }
        public struct SQLData
        {
            public string SQLPath;
            public string SheetName;
            public ArrayList Data;
        }
        public struct USSreturn
        {
            public bool ReadOK;
            public string result;
        }
        /// <summary>
        /// 日志方法
        /// </summary>
        public class Logger
        {
            /// <summary>
            /// Directory for the daily files; WriteLog creates it on the first write if it is
            /// missing.
            /// </summary>
            private readonly string path;
            private string loginfo = "";
            /// <summary>
            /// Every message this instance has written. A message found here is never written
            /// again, even on a later day, and the set only grows.
            /// </summary>
            private HashSet<string> loggedMessages = new HashSet<string>();

            public Logger(string path)
            {
                this.path = path;
            }
            public void WriteLog(string info)
            {
                // Once anything has been written, loginfo is also in loggedMessages, so the set
                // test decides. For example, A, B, A writes only A and B. An empty message is
                // never written because it equals loginfo's initial value.
                if (loginfo != info && !loggedMessages.Contains(info))
                {
                    // One file per local day, named Data_yyyyMMdd.txt, which is the pattern DelLog
                    // slices its dates from.
                    string logFilePath = @$"Data_{DateTime.Now.ToLocalTime():yyyyMMdd}.txt";
                    logFilePath = path + "//" + logFilePath;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // 打开或创建日志文件
                    FileStream fs;
                    // An existing file is opened for append with FileShare.ReadWrite, so other
                    // handles may stay open. A new file is created without sharing.
                    if (File.Exists(logFilePath))
                    {
                        fs = new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                    }
                    else
                    {
                        fs = new FileStream(logFilePath, FileMode.Create, FileAccess.Write);
                    }

                    StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                    // Hours, minutes and seconds are separated by dashes, and the millisecond
                    // follows as an unpadded number, so 7 ms prints 7, not 007.
                    sw.WriteLine($"{DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH-mm-ss")} {DateTime.Now.ToLocalTime().Millisecond.ToString()}   ---   " + info);
                    sw.Close();
                    fs.Close();
                    // Set only after the line is written. An exception while opening or writing
                    // the file propagates to the caller, and that message was not added to the
                    // set, so it can be written later.
                    loginfo = info;
                    // 将已记录的信息添加到哈希集合中
                    loggedMessages.Add(info);
                }

            }
        }

        /// <summary>
        /// Keeps the newest LogValidity daily files and deletes the rest. For example, with 10
        /// files and LogValidity 7, the three oldest dates are removed.
        /// </summary>
        private static void DelLog(string path, int LogValidity)
        {
            System.IO.DirectoryInfo DirInfo = new DirectoryInfo(path);
            ArrayList fileNames = new ArrayList();
            // Every file in the directory is counted, not only log files, so any other file raises
            // the count and must also have a name long enough for the date slice.
            foreach (System.IO.FileInfo item in DirInfo.GetFiles())
            {
                fileNames.Add(item.Name);
            }
            if (fileNames.Count > LogValidity)
            {
                string[] fileDates = new string[fileNames.Count];
                for (int i = 0; i < fileNames.Count; i++)
                {
                    // Takes the eight characters after a five-character prefix, which matches
                    // Data_yyyyMMdd.txt. A name shorter than 13 characters throws
                    // ArgumentOutOfRangeException.
                    fileDates[i] = fileNames[i].ToString().Substring(5, 8);
                }

                // yyyyMMdd text sorts chronologically, so descending order puts the newest date
                // first and the oldest at the end.
                string[] fileDatesDesc = (from x in fileDates orderby x descending select x).ToArray();

                string[] datesToDelete = new string[fileDatesDesc.Count() - LogValidity];

                if (fileDatesDesc.Count() >= LogValidity)
                {
                    // The inner loop fills every slot in one pass while advancing i, and the outer
                    // loop then ends. With 10 files and LogValidity 7, the slots receive entries
                    // 7, 8 and 9 of the descending list.
                    for (int i = LogValidity; i <= fileDatesDesc.Count(); i++)
                    {
                        for (int x = 0; x < datesToDelete.Count(); x++)
                        {
                            datesToDelete[x] = fileDatesDesc[i];
                            i = i + 1;
                        }
                    }
                }
                for (int i = 0; i < datesToDelete.Count(); i++)
                {
                    // The full name is rebuilt from the date slice. File.Delete does nothing when
                    // that name does not exist.
                    File.Delete(path + "//" + "Data_" + datesToDelete[i] + ".txt");
                }
            }
        }
        public struct UserDefindParameters
        {
            public List<string> parameterNo;
            public List<int> parameterIndex;
            public List<int> InverterNO;
            public List<string> parameterDataType;
            public List<bool> IsBool;
            public List<int> BoolBit;
        }

        /// <summary>
        /// Loads one sheet into a DataTable: row 0 supplies the column names and each later row
        /// becomes a DataRow of cell texts. The result is null when the file is missing or the
        /// extension is not exactly .xls or .xlsx (case-sensitive, so .XLSX also gives null).
        /// Errors such as a non-text header cell or a blank row inside the range are logged, and
        /// the table built so far is returned.
        /// </summary>
        public static DataTable ReadAnySheetofExcelFile(string filePath, int sheetIndex)
        {
            //根据路径通过工厂创建工作簿
            IWorkbook workBook = null;

            //选中具体sheet
            ISheet sheet;

            DataTable dt = null;
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    using FileStream file = fileInfo.OpenRead();
                    //判断文件格式
                    switch (fileInfo.Extension)
                    {
                        case ".xls":
                            workBook = new HSSFWorkbook(file);
                            break;
                        case ".xlsx":
                            workBook = new XSSFWorkbook(file);
                            break;
                        default:
                            break;
                    }
                    file.Close();
                }
                if (workBook != null)
                {
                    //获取excel中指定的sheet
                    sheet = workBook.GetSheetAt(sheetIndex);

                    dt = new DataTable();

                    //获取第一行,第一行是定义的Column
                    IRow row = sheet.GetRow(0);
                    // LastCellNum is one past the last used column. Headers in A to D give
                    // FirstCellNum 0 and LastCellNum 4, which makes four columns.
                    int cellCount = row.LastCellNum;

                    for (int j = row.FirstCellNum; j < cellCount; j++)
                    {
                        //创建Column，因为我的excel第一行都是统计项目的名字，都是通过把每个数据调到一个Column里方便读取。
                        DataColumn column = new DataColumn(row.GetCell(j).StringCellValue);
                        dt.Columns.Add(column);
                    }
                    // Data rows start right after FirstRowNum, and LastRowNum is inclusive, so a
                    // header plus 3 rows loops over rows 1 to 3.
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        IRow excelRow = sheet.GetRow(i);
                        DataRow dataRow = dt.NewRow();
                        // The loop stops at the header's cellCount, so cells right of the last
                        // header column are dropped. A cell at column j goes into DataTable column
                        // j, and columns before the row's FirstCellNum stay DBNull.
                        for (int j = excelRow.FirstCellNum; j < cellCount; j++)
                        {
                            if (excelRow.GetCell(j) == null)
                            {
                                dataRow[j] = ""; //如果excel中的该单元格没有值的时候，因为dataRow不允许为Null，如果不加以控制会出错。
                            }
                            else
                            {
                                // Every value is stored as text, so numeric and date cells keep
                                // their ToString form and callers must parse them back.
                                dataRow[j] = excelRow.GetCell(j).ToString();
                            }
                        }  //把每行的值循环添加到dataRow里。dataRow[0]第一列，dataRow[1]第二列...

                        dt.Rows.Add(dataRow);
                    }
                }

                return dt;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.Message + "ReadAnySheetofExcelFile");
                // Null if the failure came before the DataTable was created; otherwise a table
                // holding the rows added before the exception.
                return dt;
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                }
                workBook = null;
                sheet = null;
            }
        }

        public struct ThreadParameterStruct
        {
            public S7Struct Client;
            public ParameterStruct[] lowparameters;
            public ParameterStruct[] higparameters;
            public SQLData insertdata;
            public string DeviceName;
            public string VectorName;
            public string VectorType;
            public int vectornumber;
            public string HostIP;
        }

        public struct UserDefinedStruct
        {
            public string DeviceName;
            public string VectorName;
            public UserParameters[] UserCU;
        }
        public struct UserParameters
        {
            public string CUName;
            public string CUIP;
            public List<int> VectorNumbers;
            public S7Struct UserS7Client;
            public ParameterStruct[] parameters;
        }
        //计时器结构体
        public struct TraceStruct
        {
            public string DeviceName;
            public ArrayList VectorName;
            public ArrayList VectorType;
            public ArrayList TraceInverterNo;
            public int TraceByCustomer;
            public S7Struct TraceS7Client;
            public string speed;
        }
        /// <summary>
        /// Reads a batch of parameters in one driver request. Each entry is queued on
        /// ClientName.s7Drvmutivar with DrvAdd, using its drive number, parameter number, a length
        /// code chosen by type and its index, into its own 4-byte buffer. ReadDrv then sends the
        /// batch and each buffer is decoded into Readresult. result is 0 on success, 1 when the
        /// request reports an error and 2 when any entry has no decoded text; success is true only
        /// for 0. The clock sync, licence check and trace routines all read through this method.
        /// </summary>
        public static ReadWriteResult ReadInverterParameterwithIndexbyS7(S7Struct ClientName, ParameterStruct[] Paramters)
        {
            ReadWriteResult RWresult = new ReadWriteResult();
            string info = @$"读参数{ClientName.ToString()}";
            RWresult.log = info;
            int s7Result;
            int result;

            // Readresult keeps the order of Paramters, and each entry stays null until its buffer
            // is decoded.
            string[] Readresult = new string[Paramters.Count()];
            byte[][] Bytes = new byte[Paramters.Count()][];
            byte[] singlebytes = new byte[4];
            int parameterno = 0;
            try
            {
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    Bytes[i] = new byte[4];
                    // ParameterNo must be a decimal integer string; anything else throws
                    // FormatException and goes to the catch.
                    parameterno = Convert.ToInt32(Paramters[i].ParameterNo);
                    int datalen = 0;
                    // Length code passed to DrvAdd: i16 and u16 use 5, i32 and u32 use 7, float
                    // uses 8. An unknown type keeps 0, is logged, and is still queued.
                    switch (Paramters[i].ParameterDataType)
                    {
                        case "i16":
                        case "u16":
                            datalen = 5;
                            break;
                        case "i32":
                        case "u32":
                            datalen = 7;
                            break;
                        case "float":
                            datalen = 8;
                            break;
                        default:
                            Program.logger.WriteLog(@$"数据类型未知" + Paramters[i].ParameterNo);
                            break;

                    }
                    // Each buffer is passed by ref; the decoding below reads Bytes[i] only after
                    // ReadDrv has returned.
                    ClientName.s7Drvmutivar.DrvAdd(Paramters[i].InverterNo, parameterno, datalen, Paramters[i].ParameterIndex, 1, ref Bytes[i]);
                }
                // One round trip for the whole batch. s7Result is used only in log text; the
                // outcome comes from Results.
                s7Result = ClientName.s7Drvmutivar.ReadDrv();
               
                bool success = false;
                // Only Results[0], the first queued item, decides success for the whole batch:
                // ErrorText must read OK and the code must be 0.
                string status = ClientName.client.ErrorText(ClientName.s7Drvmutivar.Results[0]);
                int errorCode = ClientName.s7Drvmutivar.Results[0];
                if (status == "OK" && errorCode == 0)
                {
                    result = 0;
                    success = true;
                    info = @$"读取参数成功";
                    RWresult.log = info;
                    for (int i = 0; i < Paramters.Count(); i++)
                    {
                        singlebytes = Bytes[i];
                        // Sharp7's Get*At helpers read big-endian from offset 0. i16 and u16 use
                        // the first two bytes, i32, u32 and float use all four. For example, bytes
                        // 01 2C 00 00 read as i16 give 300.
                        if (Paramters[i].ParameterDataType == "i16")
                        {
                            Readresult[i] = Sharp7.S7.GetIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "u16")
                        {
                            Readresult[i] = Sharp7.S7.GetUIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "i32")
                        {
                            Readresult[i] = Sharp7.S7.GetDIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "u32")
                        {
                            Readresult[i] = Sharp7.S7.GetUDIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "float")
                        {
                            // 4720 and 4723 keep the full float text, because the trace routines
                            // convert 4720 back with Convert.ToSingle. Other floats are rounded to
                            // two decimals.
                            if (Paramters[i].ParameterNo == "4720" || Paramters[i].ParameterNo == "4723")
                            {
                                Readresult[i] = Sharp7.S7.GetRealAt(singlebytes, 0).ToString();
                            }
                            else if (Paramters[i].ParameterNo == "29018")
                            {
                                // For 29018 the four bytes are assembled little-endian as an
                                // unsigned value. For example, 10 27 00 00 gives 0x2710 = 10000.
                                Readresult[i] = ((UInt32)singlebytes[3] << 24 | (UInt32)singlebytes[2] << 16 |
                    (UInt32)singlebytes[1] << 8 | singlebytes[0]).ToString(); ;
                            }
                            else
                            {
                                Readresult[i] = Sharp7.S7.GetRealAt(singlebytes, 0).ToString("0.00");
                            }
                        }
                    }
                    // Logs the connection state when the first entry is 4705 and reads 0. The
                    // trace routines read the same parameter and treat 2 as success.
                    if (Paramters[0].ParameterNo == "4705" && Readresult[0] == "0")
                        Program.logger.WriteLog(@$"连接状态," + ClientName.client.Connected.ToString() + "，读写状态" + status);
                }
                else
                {
                    success = false;
                    ArrayList parameterno2 = new ArrayList();
                    for (int i = 0; i < Paramters.Count(); i++)
                    {
                        parameterno2.Add(Paramters[i].ParameterNo);
                    }
                    // The log joins the parameter numbers with ---, for example 3100---3101, and
                    // adds the drive number of the last entry.
                    info = @$"{ClientName.client.Connected.ToString()},{status},参数号：{string.Join("---", (string[])parameterno2.ToArray(typeof(string)))},最后一个参数InverterNO:{Paramters[Paramters.Count() - 1].InverterNo}";
                    result = 1;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log + @$"S7client连接状态=" + ClientName.client.Connected.ToString() + @$",S7result=" + s7Result);
                }
                // Runs after both branches. After a failed request nothing was decoded, so every
                // entry is null and result changes from 1 to 2. After a successful one, any entry
                // whose type matched no decoder also sets result 2 and success false.
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    if (Readresult[i] == null)
                    {
                        result = 2;
                        info = @$"{Paramters}{parameterno}读取数据成功，但没有数值，检查数据类型的设置,S7client连接状态=" + ClientName.client.Connected.ToString() + @$",S7result=" + s7Result;
                        RWresult.log = info;
                        success = false;
                    }
                }
                RWresult.result = result;
                RWresult.Readresult = Readresult;
                RWresult.success = success;
            }
            catch (Exception ex)
            {
                // On an exception success keeps its default false, result becomes 1 and the partly
                // filled Readresult is returned.
                RWresult.result = 1;
                RWresult.Readresult = Readresult;
                Program.logger.WriteLog(@$"读参数错误" + ex.ToString() + "," + Paramters[0].ParameterNo);
            }
            return RWresult;
        }
        /// <summary>
        /// Same decoding, first-item success rule and result codes as
        /// ReadInverterParameterwithIndexbyS7. Here each entry is queued on the standard
        /// multi-variable reader s7multivar, with the parameter number as block number,
        /// InverterNo*1024+ParameterIndex as start and always four bytes, so the data type does not
        /// change the request.
        /// </summary>
        public static ReadWriteResult ReadInverterParameterwithIndexbyS7sharp71(S7Struct ClientName, ParameterStruct[] Paramters)
        {
            ReadWriteResult RWresult = new ReadWriteResult();
            string info = @$"读参数{ClientName.ToString()}";
            RWresult.log = info;
            int s7Result;
            int result;
            string[] Readresult = new string[Paramters.Count()];
            byte[][] Bytes = new byte[Paramters.Count()][];
            byte[] singlebytes = new byte[4];
            int parameterno = 0;
            try
            {
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    Bytes[i] = new byte[4];
                    parameterno = Convert.ToInt32(Paramters[i].ParameterNo);
                    // For example, drive 2, index 3 reads from offset 2*1024+3 = 2051 of the block
                    // numbered by the parameter.
                    ClientName.s7multivar.Add(132, 2, parameterno, Paramters[i].InverterNo * 1024 + Paramters[i].ParameterIndex, 4, ref Bytes[i]);
                }
                s7Result = ClientName.s7multivar.Read();
                bool success = false;
                string status = ClientName.client.ErrorText(ClientName.s7multivar.Results[0]);
                int errorCode = ClientName.s7multivar.Results[0];
                // The same rule as the driver read: only the first item's result is checked.
                if (status == "OK" && errorCode == 0)
                {
                    result = 0;
                    success = true;
                    info = @$"读取参数成功";
                    RWresult.log = info;
                    for (int i = 0; i < Paramters.Count(); i++)
                    {
                        singlebytes = Bytes[i];
                        if (Paramters[i].ParameterDataType == "i16")
                        {
                            Readresult[i] = Sharp7.S7.GetIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "u16")
                        {
                            Readresult[i] = Sharp7.S7.GetUIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "i32")
                        {
                            Readresult[i] = Sharp7.S7.GetDIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "u32")
                        {
                            Readresult[i] = Sharp7.S7.GetUDIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "float")
                        {
                            if (Paramters[i].ParameterNo == "4720" || Paramters[i].ParameterNo == "4723")
                            {
                                Readresult[i] = Sharp7.S7.GetRealAt(singlebytes, 0).ToString();
                            }
                            else if (Paramters[i].ParameterNo == "29018")
                            {
                                Readresult[i] = ((UInt32)singlebytes[3] << 24 | (UInt32)singlebytes[2] << 16 |
                    (UInt32)singlebytes[1] << 8 | singlebytes[0]).ToString(); ;
                            }
                            else
                            {
                                Readresult[i] = Sharp7.S7.GetRealAt(singlebytes, 0).ToString("0.00");
                            }
                        }
                    }
                    if (Paramters[0].ParameterNo == "4705" && Readresult[0] == "0")
                        Program.logger.WriteLog(@$"连接状态," + ClientName.client.Connected.ToString() + "，读写状态" + status);
                }
                else
                {
                    success = false;
                    ArrayList parameterno2 = new ArrayList();
                    for (int i = 0; i < Paramters.Count(); i++)
                    {
                        parameterno2.Add(Paramters[i].ParameterNo);
                    }
                    info = @$"{ClientName.client.Connected.ToString()},{status},参数号：{string.Join("---", (string[])parameterno2.ToArray(typeof(string)))},最后一个参数InverterNO:{Paramters[Paramters.Count() - 1].InverterNo}";
                    result = 1;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log + @$"S7client连接状态=" + ClientName.client.Connected.ToString() + @$",S7result=" + s7Result);
                }
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    if (Readresult[i] == null)
                    {
                        result = 2;
                        info = @$"{Paramters}{parameterno}读取数据成功，但没有数值，检查数据类型的设置,S7client连接状态=" + ClientName.client.Connected.ToString() + @$",S7result=" + s7Result;
                        RWresult.log = info;
                        success = false;
                    }
                }
                RWresult.result = result;
                RWresult.Readresult = Readresult;
                RWresult.success = success;
            }
            catch (Exception ex)
            {
                RWresult.result = 1;
                RWresult.Readresult = Readresult;
                // This catch logs only the client text, so it needs no element of Paramters.
                Program.logger.WriteLog(@$"读参数错误" + ex.ToString() + "," + ClientName.client?.ToString());
            }
            return RWresult;
        }
        /// <summary>
        /// Same as ReadInverterParameterwithIndexbyS7, except that it first gives its copy of the
        /// struct a new S7DrvMultiVar on the same client. DrvAdd calls made earlier on the caller's
        /// object are therefore not part of this request, and the caller's S7Struct keeps its own
        /// object.
        /// </summary>
        public static ReadWriteResult ReadInverterParameterwithIndexbyS7Drv(S7Struct ClientName, ParameterStruct[] Paramters)
        {
            ReadWriteResult RWresult = new ReadWriteResult();
            string info = @$"读参数{ClientName.ToString()}";
            RWresult.log = info;
            int s7Result;
            int result;

            string[] Readresult = new string[Paramters.Count()];
            byte[][] Bytes = new byte[Paramters.Count()][];
            byte[] singlebytes = new byte[4];
            int parameterno = 0;
            // The replacement lives only in this method's copy of ClientName, because S7Struct is
            // a value type.
            ClientName.s7Drvmutivar = new S7DrvMultiVar(ClientName.client);
            try
            {
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    Bytes[i] = new byte[4];
                    parameterno = Convert.ToInt32(Paramters[i].ParameterNo);
                    int datalen = 0;
                    switch (Paramters[i].ParameterDataType)
                    {
                        case "i16":
                        case "u16":
                            datalen = 5;
                            break;
                        case "i32":
                        case "u32":
                            datalen = 7;
                            break;
                        case "float":
                            datalen = 8;
                            break;
                        default:
                            Program.logger.WriteLog(@$"数据类型未知" + Paramters[i].ParameterNo);
                            break;

                    }
                    ClientName.s7Drvmutivar.DrvAdd(Paramters[i].InverterNo, parameterno, datalen, Paramters[i].ParameterIndex, 1, ref Bytes[i]);
                }
                s7Result = ClientName.s7Drvmutivar.ReadDrv();
               
                bool success = false;
                string status = ClientName.client.ErrorText(ClientName.s7Drvmutivar.Results[0]);
                int errorCode = ClientName.s7Drvmutivar.Results[0];
                if (status == "OK" && errorCode == 0)
                {
                    result = 0;
                    success = true;
                    info = @$"读取参数成功";
                    RWresult.log = info;
                    for (int i = 0; i < Paramters.Count(); i++)
                    {
                        singlebytes = Bytes[i];
                        if (Paramters[i].ParameterDataType == "i16")
                        {
                            Readresult[i] = Sharp7.S7.GetIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "u16")
                        {
                            Readresult[i] = Sharp7.S7.GetUIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "i32")
                        {
                            Readresult[i] = Sharp7.S7.GetDIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "u32")
                        {
                            Readresult[i] = Sharp7.S7.GetUDIntAt(singlebytes, 0).ToString();
                        }
                        if (Paramters[i].ParameterDataType == "float")
                        {
                            if (Paramters[i].ParameterNo == "4720" || Paramters[i].ParameterNo == "4723")
                            {
                                Readresult[i] = Sharp7.S7.GetRealAt(singlebytes, 0).ToString();
                            }
                            else if (Paramters[i].ParameterNo == "29018")
                            {
                                Readresult[i] = ((UInt32)singlebytes[3] << 24 | (UInt32)singlebytes[2] << 16 |
                    (UInt32)singlebytes[1] << 8 | singlebytes[0]).ToString(); ;
                            }
                            else
                            {
                                Readresult[i] = Sharp7.S7.GetRealAt(singlebytes, 0).ToString("0.00");
                            }
                        }
                    }
                    if (Paramters[0].ParameterNo == "4705" && Readresult[0] == "0")
                        Program.logger.WriteLog(@$"连接状态," + ClientName.client.Connected.ToString() + "，读写状态" + status);
                }
                else
                {
                    success = false;
                    ArrayList parameterno2 = new ArrayList();
                    for (int i = 0; i < Paramters.Count(); i++)
                    {
                        parameterno2.Add(Paramters[i].ParameterNo);
                    }
                    info = @$"{ClientName.client.Connected.ToString()},{status},参数号：{string.Join("---", (string[])parameterno2.ToArray(typeof(string)))},最后一个参数InverterNO:{Paramters[Paramters.Count() - 1].InverterNo}";
                    result = 1;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log + @$"S7client连接状态=" + ClientName.client.Connected.ToString() + @$",S7result=" + s7Result);
                }
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    if (Readresult[i] == null)
                    {
                        result = 2;
                        info = @$"{Paramters}{parameterno}读取数据成功，但没有数值，检查数据类型的设置,S7client连接状态=" + ClientName.client.Connected.ToString() + @$",S7result=" + s7Result;
                        RWresult.log = info;
                        success = false;
                    }
                }
                RWresult.result = result;
                RWresult.Readresult = Readresult;
                RWresult.success = success;
            }
            catch (Exception ex)
            {
                RWresult.result = 1;
                RWresult.Readresult = Readresult;
                Program.logger.WriteLog(@$"读参数错误" + ex.ToString() + "," + ClientName.client?.ToString());
            }
            return RWresult;
        }

        /// <summary>
        /// Reads indexnumber consecutive values of each parameter, one ReadDrvArea call per
        /// parameter, and returns one ReadWriteResult per parameter in the same order. The first
        /// ReadDrvArea argument is fixed at 1 here; ReadInverterParameterMaxbyS7Single fills it
        /// from InverterNo. A failed call leaves that entry's Readresult null, and an exception
        /// ends the loop with later entries left at their defaults.
        /// </summary>
        public static ReadWriteResult[] ReadInverterParameterMaxbyS7(S7Struct ClientName, ParameterStruct[] Paramters, int indexnumber)//读CU参数要传高低参数，indexnumber传1024或者60
        {
            ReadWriteResult[] RWresult = new ReadWriteResult[Paramters.Count()];
            string info = @$"读参数{ClientName.ToString()}";
            int result;
            string[] Readresult = new string[indexnumber];
            bool success;
            // One buffer serves every parameter; each successful call overwrites it before it is
            // sliced.
            byte[] singlebytes = new byte[indexnumber * 4];
            string[][] Readresults = new string[Paramters.Count()][];
            try
            {
                for (int eachpara = 0; eachpara < Paramters.Count(); eachpara++)
                {
                    Readresults[eachpara] = new string[indexnumber];
                    // A new array per parameter, so each returned entry keeps its own values.
                    Readresult = new string[indexnumber];
                    int s7Result = ClientName.client.ReadDrvArea(1, Convert.ToInt32(Paramters[eachpara].ParameterNo), 0, indexnumber, 8, singlebytes);//0是抓到的参数存储byte位置
                    if (s7Result == 0)
                    {
                        result = 0;
                        success = true;
                        for (int i = 0; i < indexnumber; i++)
                        {
                            byte[] singlerow = new byte[4];
                            for (int eachbyte = 0; eachbyte < 4; eachbyte++)
                            {
                                // Slot i covers bytes 4i to 4i+3; for example, i = 2 copies bytes
                                // 8 to 11.
                                singlerow[eachbyte] = singlebytes[eachbyte + 4 * i];
                            }
                            // Reversing turns the big-endian slot into the order BitConverter
                            // reads on a little-endian host. For i16 and u16 only the first two
                            // reversed bytes count, which are the last two of the slot: 00 00 01
                            // 2C reverses to 2C 01 00 00 and gives 300.
                            Array.Reverse(singlerow);
                            if (Paramters[eachpara].ParameterDataType == "i16")
                            {
                                Readresult[i] = BitConverter.ToInt16(singlerow, 0).ToString();
                            }
                            if (Paramters[eachpara].ParameterDataType == "u16")
                            {
                                Readresult[i] = BitConverter.ToUInt16(singlerow, 0).ToString();
                            }
                            if (Paramters[eachpara].ParameterDataType == "i32")
                            {
                                Readresult[i] = BitConverter.ToInt32(singlerow, 0).ToString();
                            }
                            if (Paramters[eachpara].ParameterDataType == "u32")
                            {
                                Readresult[i] = BitConverter.ToUInt32(singlerow, 0).ToString();
                            }
                            if (Paramters[eachpara].ParameterDataType == "float")
                            {
                                // Floats are widened to double and formatted with two decimals;
                                // ReadInverterParameterMaxbyS7Single uses four.
                                Readresult[i] = ((double)(BitConverter.ToSingle(singlerow, 0))).ToString("0.00");
                            }
                        }
                        Readresults[eachpara] = Readresult;
                        RWresult[eachpara].Readresult = Readresult;
                        RWresult[eachpara].success = success;
                        RWresult[eachpara].result = result;
                    }
                    else
                    {
                        success = false;
                        // The message names the first parameter and its drive number, whichever
                        // entry failed.
                        info = ClientName.client?.ToString() + "," + Paramters[0].ParameterNo + "," + Paramters[0].InverterNo.ToString() + "参数读写错误,函数ReadInverterParameterwithIndexbyS7";
                        result = 1;
                        RWresult[eachpara].log = info;
                        RWresult[eachpara].result = result;
                        Program.logger.WriteLog(RWresult[eachpara].log + @$"S7client连接状态=" + ClientName.client.Connected.ToString() + @$",S7result=" + s7Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(@$"批量读参数错误" + ex.ToString() + "," + ClientName.client?.ToString());
            }
            return RWresult;
        }
        /// <summary>
        /// 读取最大索引参数，采用s7 DRV读取参数
        /// </summary>
        /// <param name="ClientName"></param>
        /// <param name="Paramters"></param>
        /// <param name="StartIndex"></param>
        /// <param name="indexnumber"></param>
        /// <returns></returns>
        public static ReadWriteResult ReadInverterParameterMaxbyS7Single(S7Struct ClientName, ParameterStruct Paramters, int StartIndex, int indexnumber)//读CU参数要传高低参数，indexnumber传1024或者60
        {
            // Single-parameter version of ReadInverterParameterMaxbyS7, with a chosen start index
            // and the parameter's own drive number; floats keep four decimals. log is never set.
            // On an exception only the log line is written, so success stays false and Readresult
            // stays null.
            ReadWriteResult RWresult = new ReadWriteResult();
            int result;
            bool success;
            byte[] singlebytes = new byte[indexnumber * 4];
            try
            {
                int s7Result = ClientName.client.ReadDrvArea(Paramters.InverterNo, Convert.ToInt32(Paramters.ParameterNo), StartIndex, indexnumber, 8, singlebytes);
                if (s7Result == 0)
                {
                    string[] Readresult = new string[indexnumber];
                    result = 0;
                    success = true;
                    for (int i = 0; i < indexnumber; i++)
                    {
                        byte[] singlerow = new byte[4];
                        for (int eachbyte = 0; eachbyte < 4; eachbyte++)
                        {
                            singlerow[eachbyte] = singlebytes[eachbyte + 4 * i];
                        }
                        Array.Reverse(singlerow);
                        if (Paramters.ParameterDataType == "i16")
                        {
                            Readresult[i] = BitConverter.ToInt16(singlerow, 0).ToString();
                        }
                        if (Paramters.ParameterDataType == "u16")
                        {
                            Readresult[i] = BitConverter.ToUInt16(singlerow, 0).ToString();
                        }
                        if (Paramters.ParameterDataType == "i32")
                        {
                            Readresult[i] = BitConverter.ToInt32(singlerow, 0).ToString();
                        }
                        if (Paramters.ParameterDataType == "u32")
                        {
                            Readresult[i] = BitConverter.ToUInt32(singlerow, 0).ToString();
                        }
                        if (Paramters.ParameterDataType == "float")
                        {
                            Readresult[i] = ((double)(BitConverter.ToSingle(singlerow, 0))).ToString("0.0000");
                        }
                    }
                    RWresult.Readresult = Readresult;
                }
                else
                {
                    success = false;
                    result = 1;
                    // On failure Readresult stays null, and the log carries the numeric code with
                    // its ErrorText, the drive number, the parameter number and the requested
                    // count.
                    Program.logger.WriteLog(@"批量读取参数失败，result值是：" + s7Result.ToString() + ClientName.client.ErrorText(s7Result) + "对象号：" + Paramters.InverterNo.ToString() + "参数号：" + Convert.ToInt32(Paramters.ParameterNo) + "数量，" + indexnumber.ToString());
                }
                RWresult.success = success;
                RWresult.result = result;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(@$"批量读参数错误" + ex.ToString() + "," + ClientName.client?.ToString());
            }
            return RWresult;
        }

        /// <summary>
        /// 写变频器参数，采用的是Sharpc7库
        /// </summary>
        /// <param name="ClientName">S7读写的数据结构，可以是导入数据或客户S7client</param>
        /// <param name="Paramters">参数结构</param>
        /// <returns></returns>
        public static ReadWriteResult WriteInverterParameterwithIndexbyS71(S7Struct ClientName, ParameterStruct[] Paramters)
        {
            // Writes a batch through the driver request. Each value is parsed by type and encoded
            // big-endian into its own 4-byte buffer, queued with DrvAdd using the same length
            // codes as the reads (5, 7, 8), and sent with one WriteDrv. As with the reads, only
            // Results[0] decides success. A value that does not parse throws out of the loop into
            // the catch, which logs and returns with success false.
            ReadWriteResult RWresult = new ReadWriteResult();
            byte[][] Bytes = new byte[Paramters.Count()][];
            int result;
            string info = @$"WriteInverterParameterwithIndexbyS7" + ClientName.client?.ToString();
            RWresult.log = info;
            try
            {
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    // Every buffer is four bytes; the 16-bit types fill only the first two.
                    Bytes[i] = new byte[4];
                }
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    //注意当CU上无索引参数是，直接设置索引和偏置字节为0

                    int datalen = 0;
                    switch (Paramters[i].ParameterDataType)//写这段用到变频器PLC近似格式，存在CU上做好的模块最好使用smod模式
                    {
                        case "i16":
                        case "u16":
                            datalen = 5;
                            break;
                        case "i32":
                        case "u32":
                            datalen = 7;
                            break;
                        case "float":
                            datalen = 8;
                            break;
                        default:
                            Program.logger.WriteLog(@$"数据类型未知" + Paramters[i].ParameterNo);
                            break;

                    }

                    if (Paramters[i].ParameterDataType == "i16")
                    {
                        // Int16.Parse rejects values outside -32768..32767 with OverflowException,
                        // which ends the whole batch in the catch before anything is sent.
                        Sharp7.S7.SetIntAt(Bytes[i], 0, Int16.Parse(Paramters[i].ParameterValue));
                    }
                    if (Paramters[i].ParameterDataType == "u16")
                    {
                        Sharp7.S7.SetUIntAt(Bytes[i], 0, UInt16.Parse(Paramters[i].ParameterValue));
                    }
                    if (Paramters[i].ParameterDataType == "i32")
                    {
                        Sharp7.S7.SetDIntAt(Bytes[i], 0, int.Parse(Paramters[i].ParameterValue));
                    }
                    if (Paramters[i].ParameterDataType == "u32")
                    {
                        Sharp7.S7.SetUDIntAt(Bytes[i], 0, UInt32.Parse(Paramters[i].ParameterValue));
                    }
                    if (Paramters[i].ParameterDataType == "float")
                    {
                        Sharp7.S7.SetRealAt(Bytes[i], 0, float.Parse(Paramters[i].ParameterValue));
                    }
                    int parameterno = Convert.ToInt32(Paramters[i].ParameterNo);
                    ClientName.s7Drvmutivar.DrvAdd(Paramters[i].InverterNo, parameterno, datalen, Paramters[i].ParameterIndex, 1, ref Bytes[i]);
                }
                // The WriteDrv return value is not used; the outcome is read from Results[0].
                ClientName.s7Drvmutivar.WriteDrv();
                string statue = ClientName.client.ErrorText(ClientName.s7Drvmutivar.Results[0]);
                if (statue == "OK" && ClientName.s7Drvmutivar.Results[0] == 0)
                {
                    result = 0;
                    RWresult.success = true;
                    info = Paramters + @$"写入参数成功";
                    RWresult.log = info;
                }
                else
                {
                    info = @$"写入参数错误，status={statue},错误代码，" + ClientName.s7Drvmutivar.Results[0].ToString() + @$"，参数号第一个" + Paramters[0].ParameterNo;
                    result = 1;
                    RWresult.success = false;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log);
                }
                RWresult.result = result;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(@$"写参数错误" + ex.ToString() + ClientName.client?.ToString());
            }
            return RWresult;
        }

        /// <summary>
        /// Writes each parameter with its own DBWrite call, using the parameter number as block
        /// number and InverterNo*1024+ParameterIndex as byte offset. Entries with a bad number,
        /// type or value are skipped with a note while the others are still written, so a partial
        /// write can happen. result is 0 when all entries were written and 1 when any failed, with
        /// one log line per failure. Only the empty-input, not-connected and exception cases go to
        /// Program.logger.
        /// </summary>
        public static ReadWriteResult WriteInverterParameterwithIndexbyS7(
            S7Struct s7Ctx,
            ParameterStruct[] parameters)
        {
            // These defaults are what the empty-input return hands back: result -1 and an empty
            // Readresult.
            ReadWriteResult result = new ReadWriteResult
            {
                success = false,
                log = "",
                result = -1,
                Readresult = Array.Empty<string>()
            };

            if (parameters == null || parameters.Length == 0)
            {
                Program.logger.WriteLog("错误：写入参数数组为空！");
                return result;
            }

            // Checked only once, before the loop.
            if (s7Ctx.client == null || !s7Ctx.client.Connected)
            {
                Program.logger.WriteLog("错误：S7客户端未连接！");
                result.result = 8;
                return result;
            }

            StringBuilder errorLog = new StringBuilder();
            try
            {
                foreach (var param in parameters)
                {
                    // The parameter number doubles as the block number, so it must parse as int.
                    if (!int.TryParse(param.ParameterNo, out int dbNo))
                    {
                        errorLog.AppendLine($"参数{param.ParameterNo}格式错误！");
                        continue;
                    }

                    // For example, drive 1, index 1 gives offset 1025.
                    int startAddr = param.InverterNo * 1024 + param.ParameterIndex;
                    (int s7DataType, int wordLen) = MapCustomDataTypeToS7(param.ParameterDataType);
                    if (s7DataType == -1)
                    {
                        errorLog.AppendLine($"参数{param.ParameterNo}数据类型不支持！支持的类型：i16/u16/i32/u32/float");
                        continue;
                    }

                    // Sized by the byte length from MapCustomDataTypeToS7: 2 for i16 and u16, 4
                    // for i32, u32 and float. 16-bit values therefore write two bytes here, while
                    // WriteInverterParameterwithIndexbyS71 always encodes four.
                    byte[] buffer = new byte[wordLen];
                    if (!ConvertValueToBuffer(param, buffer, s7DataType))
                    {
                        errorLog.AppendLine($"参数{param.ParameterNo}值{param.ParameterValue}转换失败！请检查值与类型匹配度");
                        continue;
                    }

                    // Writes wordLen bytes at startAddr of block dbNo; a nonzero return is an S7
                    // code that ErrorText turns into text.
                    int result_write = s7Ctx.client.DBWrite(dbNo, startAddr, wordLen, buffer);
                    if (result_write != 0)
                    {
                        string s7Error = s7Ctx.client.ErrorText(result_write);
                        string errorType = result_write switch
                        {
                            5 => "DB块不存在",
                            6 => "地址越界",
                            7 => "无写入权限",
                            _ => "未知错误"
                        };
                        errorLog.AppendLine($"参数{param.ParameterNo}写入失败（{errorType}）：{s7Error}");
                        result.success = false;
                    }
                }

                // Success depends only on whether any line was added to errorLog, which covers
                // parse, type, encoding and write failures alike.
                result.success = errorLog.Length == 0;
                result.result = result.success ? 0 : 1;
                result.log = errorLog.ToString();
            }
            catch (Exception ex)
            {
                errorLog.AppendLine($"写入异常：{ex.ToString()}");
                result.log = errorLog.ToString();
                result.success = false;
                result.result = -2;
                Program.logger.WriteLog(result.log);
            }

            return result;
        }

        /// <summary>
        /// Maps the type name, case-insensitively, to the code ConvertValueToBuffer switches on and
        /// to the number of bytes to write. Null or unknown names give (-1, 0), which the caller
        /// treats as unsupported.
        /// </summary>
        private static (int s7DataType, int wordLen) MapCustomDataTypeToS7(string customDataType)
        {
            switch (customDataType?.ToLower())
            {
                case "i16":
                    return (2, 2);
                case "u16":
                    return (1, 2);
                case "i32":
                    return (4, 4);
                case "u32":
                    return (3, 4);
                case "float":
                    return (5, 4);
                default:
                    return (-1, 0);
            }
        }

        /// <summary>
        /// Parses ParameterValue for the given code and writes it big-endian at offset 0 of buffer
        /// with the Sharp7 setters. It returns false for text that is not a number of that type or
        /// is out of range, for example 70000 for i16. A null value throws ArgumentNullException,
        /// which is not caught here and reaches the caller's catch.
        /// </summary>
        private static bool ConvertValueToBuffer(ParameterStruct param, byte[] buffer, int s7DataType)
        {
            try
            {
                switch (s7DataType)
                {
                    case 2:
                        // 尝试将字符串转换为 short (i16)
                        Sharp7.S7.SetIntAt(buffer, 0, short.Parse(param.ParameterValue));
                        break;
                    case 1:
                        // 尝试将字符串转换为 ushort (u16)
                        Sharp7.S7.SetWordAt(buffer, 0, ushort.Parse(param.ParameterValue));
                        break;
                    case 4:
                        // 尝试将字符串转换为 int (i32)
                        Sharp7.S7.SetDIntAt(buffer, 0, int.Parse(param.ParameterValue));
                        break;
                    case 3:
                        // 尝试将字符串转换为 uint (u32)
                        Sharp7.S7.SetDWordAt(buffer, 0, uint.Parse(param.ParameterValue));
                        break;
                    case 5:
                        // 尝试将字符串转换为 float (Real)
                        Sharp7.S7.SetRealAt(buffer, 0, float.Parse(param.ParameterValue));
                        break;
                    default:
                        return false;
                }
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }
        /// <summary>
        /// 单行一个参数写入，通过Sharp7库
        /// </summary>
        /// <param name="ClientName">S7读写的数据结构</param>
        /// <param name="Paramter">参数结构</param>
        /// <returns></returns>
        public static ReadWriteResult WriteParamterbyS7(S7Struct ClientName, ParameterStruct Paramter)
        {
            // Writes one parameter with DBWrite at offset InverterNo*1024+ParameterIndex of the
            // block named by ParameterNo, sizing the buffer by type. Parse and conversion errors
            // are not caught and propagate to the caller. success is true only when DBWrite
            // returns 0, and result and log are never set.
            ReadWriteResult RWresult = new ReadWriteResult();
            byte[] Bytes = new byte[2];
            switch (Paramter.ParameterDataType)
            {
                case "i16":
                case "u16":
                    Bytes = new byte[2];
                    // u16 uses the signed setter. The cast to short keeps the bit pattern, so
                    // 40000 becomes -25536 and is sent as 9C 40, the same bytes as unsigned 40000.
                    Sharp7.S7.SetIntAt(Bytes, 0, (short)Convert.ToInt32(Paramter.ParameterValue));
                    break;
                case "i32":
                case "u32":
                    Bytes = new byte[4];
                    // u32 works the same way: the value is read as a long and cast to int, so
                    // 3000000000 keeps its bytes B2 D0 5E 00.
                    Sharp7.S7.SetDIntAt(Bytes, 0, (int)Convert.ToInt64(Paramter.ParameterValue));
                    break;
                case "float":
                    Bytes = new byte[4];
                    Sharp7.S7.SetRealAt(Bytes, 0, Convert.ToSingle(Paramter.ParameterValue));
                    break;
                default:
                    // An unknown type leaves the initial two zero bytes, and they are still
                    // written.
                    break;
            }//写这段用到变频器PLC近似格式，存在CU上做好的模块最好使用smod模式
            // Convert.ToInt16 limits parameter numbers to 32767; larger ones throw
            // OverflowException.
            if (ClientName.client.DBWrite(Convert.ToInt16(Paramter.ParameterNo), (Paramter.InverterNo * 1024 + Paramter.ParameterIndex), Bytes.Length, Bytes) == 0)
            {
                RWresult.success = true;
            }
            return RWresult;
        }
        /// <summary>
        /// 同步变频器时间
        /// </summary>
        /// <param name="ClientName"></param>
        public static void SynchronizationInverterSystemTime(S7Struct ClientName)
        {
            // Sends the host clock to drive 1 as a day count plus a millisecond-of-day value, but
            // only when parameter 3100 reads 1. Both values go to parameter 3101 in one
            // WriteInverterParameterwithIndexbyS7 call: days at index 1, milliseconds at index 0.
            // A failed read or write is only logged, and nothing is returned.
            string info = "";
            info = "同步时间";

            // The epoch base has unspecified kind, so ConvertTime treats it as local time before
            // converting it to the named zone.
            DateTime epoch1970 = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1), TimeZoneInfo.FindSystemTimeZoneById("China Standard Time"));
            DateTime timenow = DateTime.Now.ToLocalTime();
            // Whole days elapsed, rounded down; for example, 2.7 days gives 2.
            uint day = Convert.ToUInt32(Math.Floor((timenow - epoch1970).TotalDays));// 转后类型同时获取更精确小数
            // Milliseconds since local midnight; for example, 08:30:15.250 gives
            // (8*3600+30*60+15)*1000+250 = 30615250.
            uint ms = Convert.ToUInt32((timenow.Hour * 3600 + timenow.Minute * 60 + timenow.Second) * 1000 + timenow.Millisecond);

            ReadWriteResult readResult = new ReadWriteResult();
            ReadWriteResult RWresult = new ReadWriteResult();
            ParameterStruct[] Paramters = new ParameterStruct[1];
            //读参数3100，看是否是1，1的话写时间
            ParameterStruct[] timeParameters = new ParameterStruct[2];
            Paramters[0].ParameterNo = "3100";
            Paramters[0].ParameterIndex = 0;
            Paramters[0].ParameterDataType = "u16";
            Paramters[0].InverterNo = 1;
            Paramters[0].ParameterValue = "1";

            // Entry 1 carries the millisecond value at index 0 and entry 0 the day count at index
            // 1, both as u32.
            timeParameters[1].ParameterNo = "3101";//写
            timeParameters[1].ParameterIndex = 0;
            timeParameters[1].ParameterDataType = "u32";
            timeParameters[1].InverterNo = 1;
            timeParameters[1].ParameterValue = ms.ToString();
            timeParameters[0].ParameterNo = "3101";
            timeParameters[0].ParameterIndex = 1;
            timeParameters[0].ParameterDataType = "u32";
            timeParameters[0].InverterNo = 1;
            timeParameters[0].ParameterValue = day.ToString();
            readResult = ReadInverterParameterwithIndexbyS7(ClientName, Paramters);//读参数3100，如果为1，则写入时间
            // If the read failed, Readresult[0] is null, so no write happens and only the failure
            // message below is logged.
            if (readResult.Readresult[0] == "1")
            {
                // The write goes through DBWrite, while the 3100 read went through the driver
                // request.
                RWresult = WriteInverterParameterwithIndexbyS7(ClientName, timeParameters);
                info = RWresult.log + "同步时间";
                Program.logger.WriteLog(info);
            }
            // RWresult keeps its default result 0 when no write was attempted, so in that case
            // only the read can trigger the failure log.
            if (readResult.result != 0 || RWresult.result != 0)
            {
                readResult.log = "时间同步失败";
                info = readResult.log;
                Program.logger.WriteLog(info);
            }
        }
        /// <summary>
        /// 检查设备授权
        /// </summary>
        /// <param name="KeyPath"></param>
        /// <param name="ClientName"></param>
        public static ReadWriteResult CheckLicence(string KeyPath, S7Struct ClientName)
        {
            // Compares a character string read from parameter 7758 with the one held encrypted in
            // the key file, then checks two limits: an end date taken from the key and a maximum
            // number of days counted from a value stored as the file's third line. success is true
            // only when the strings match, the end date is still ahead and the day count is below
            // the limit; otherwise Readresult[0] and log give the reason. The key file must exist
            // and have at least two lines.
            ReadWriteResult RWresult = new ReadWriteResult();
            RWresult.Readresult = new string[1];
            bool success;
            string DeviceSN;
            string sn = null;
            ParameterStruct[] Paramters = new ParameterStruct[21];
            string DateAndTimeNow;
            string daynow;
            string HardwareSN;
            string DecryptedHardwareSN;
            string days;
            // Entry 0 reads parameter 2114 index 1 as u32. Its decimal text is used below as a day
            // number and is also what gets stored as the third line on first use.
            Paramters[0].ParameterNo = "2114";
            Paramters[0].ParameterDataType = "u32";
            Paramters[0].InverterNo = 1;
            Paramters[0].ParameterIndex = 1;
            // Entries 1 to 20 read indices 0 to 19 of parameter 7758, one character code each.
            for (int i = 1; i <= 20; i++)
            {
                Paramters[i].ParameterNo = "7758";
                Paramters[i].ParameterDataType = "u16";
                Paramters[i].InverterNo = 1;
                Paramters[i].ParameterIndex = i - 1;
            }
            // A failed request leaves every entry null. Convert then turns each null into 0, so sn
            // ends up empty.
            ReadWriteResult RW = ReadInverterParameterwithIndexbyS7(ClientName, Paramters);
            DateAndTimeNow = RW.Readresult[0];
            for (int i = 1; i < RW.Readresult.Count(); i++)
            {
                // Each u16 value becomes one char: 65, 66, 0 gives A, B and a NUL that the next
                // line strips. sn starts null, and += on a null string treats it as empty.
                sn += (char)Convert.ToInt16(RW.Readresult[i]);
            }
            sn = sn.Replace("\0", "");
            // FileMode.Open requires the key file to exist; the reader and the writer share this
            // one stream.
            FileStream fs = new FileStream(KeyPath, FileMode.Open);
            StreamReader sr = new StreamReader(fs);
            StreamWriter sw = new StreamWriter(fs);
            List<string> lineofstring = new List<string>();
            string inline;
            while ((inline = sr.ReadLine()) != null)
            {
                lineofstring.Add(inline);
            }
            string deviceSNEncrypt = lineofstring[0].ToString();
            string companycodeEncrypt = lineofstring[1].ToString();
            // With only the two key lines, the current drive value is appended as the third line
            // and used directly. On later runs the stored third line is read back instead.
            if (lineofstring.Count <= 2)
            {
                lineofstring.Add(DateAndTimeNow);                                                //授权日期              
                daynow = lineofstring[2];
                // The reader has already consumed the file, so the writer appends at the end of
                // the stream.
                sw.Write(Environment.NewLine);
                sw.Write(lineofstring[2]);
            }
            else
            {
                daynow = lineofstring[2];
            }
            // Closing the writer flushes the appended line and also closes fs, so the later Close
            // calls find it already closed.
            sw.Close();//关闭数据流
            sr.Close();//关闭数据流
            fs.Close();
            string DeviceSNDecrypted = enc.DesDecrypt(deviceSNEncrypt);
            // The decrypted first line splits into its last eight characters and the rest. A
            // 20-character text, for example, gives a 12-character part compared with sn and an
            // 8-character part compared with the first eight characters of the decrypted second
            // line. Text shorter than eight characters throws.
            HardwareSN = DeviceSNDecrypted.Substring(String.Concat(DeviceSNDecrypted).Length - 8);
            DecryptedHardwareSN = DeviceSNDecrypted.Substring(0, String.Concat(DeviceSNDecrypted).Length - 8);
            DeviceSN = enc.DesDecrypt(companycodeEncrypt).Substring(0, 8); ;
            if (HardwareSN == DeviceSN && DecryptedHardwareSN == sn)
            {
                // The decrypted second line holds the 8 characters compared above, then 10
                // characters of end date parsed by Convert.ToDateTime, then the validity in days
                // as the remainder.
                string enddate = enc.DesDecrypt(companycodeEncrypt).Substring(8, 10);
                int daysvalidity = Convert.ToInt32(enc.DesDecrypt(companycodeEncrypt).Substring(18));
                days = enc.DesDecrypt(daynow);//读取的日期是加密的，需要解密
                // Days used = current drive value minus the stored one; for example, 20150 - 20000
                // = 150.
                int usingdays = Convert.ToInt32(DateAndTimeNow) - Convert.ToInt32(days);//授权使用天数
                // Today's date at midnight, built by formatting to yyyy-MM-dd and parsing back.
                DateTime dt1 = Convert.ToDateTime(DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd"));
                DateTime dt2 = Convert.ToDateTime(enddate);
                TimeSpan ts = dt2.Subtract(dt1);
                // Days from today to the end date; on the end date itself this is 0, which the
                // checks below treat as expired.
                int remaingdays = Convert.ToInt32(ts.TotalDays.ToString());
                string info = "";
                // Each check only sets the message, and later matching checks overwrite it, so the
                // last applicable one is what gets returned.
                if (remaingdays <= 30 && remaingdays > 0)
                {
                    info = @"授权还有" + remaingdays.ToString() + @"天即将到期，请重新购买授权";
                    RWresult.Readresult[0] = info;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log);
                }
                if (usingdays >= daysvalidity - 30)
                {
                    info = @"授权还有" + (daysvalidity - usingdays).ToString() + @"天即将到期，请重新购买授权";
                    RWresult.Readresult[0] = info;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log);
                }
                if (remaingdays <= 0)
                {
                    info = "授权到期，请重新购买授权";
                    RWresult.Readresult[0] = info;
                    success = false;
                    RWresult.success = success;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log);
                }
                if (usingdays >= daysvalidity)
                {
                    info = "授权到期，请重新购买授权";
                    RWresult.Readresult[0] = info;
                    success = false;
                    RWresult.success = success;
                    RWresult.log = info;
                }
                // Final decision. With remaingdays 10 and usingdays 150 of 365 it succeeds, with
                // the 30-day warning as log. With usingdays 365 it fails and the message becomes
                // 有效期 followed by both numbers run together, here 10365.
                if (remaingdays > 0 && usingdays < daysvalidity)
                {
                    success = true;
                    RWresult.success = success;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log);
                }
                else
                {
                    success = false;
                    info = "有效期" + remaingdays.ToString() + usingdays.ToString();
                    RWresult.Readresult[0] = info;
                    RWresult.success = success;
                    RWresult.log = info;
                    Program.logger.WriteLog(RWresult.log);
                }
            }
            else
            {
                // A mismatch returns immediately with success false; the log lists both
                // 8-character parts, the rest of the key and sn.
                success = false;
                RWresult.success = success;
                string info = @"装置ID" + HardwareSN + @"装置ID" + DeviceSN + @"KEYSN" + DecryptedHardwareSN + @"硬件SN" + sn;
                RWresult.log = info;
                Program.logger.WriteLog(RWresult.log);
                return RWresult;
            }
            return RWresult;
        }
        /// <summary>
        /// //写无索引参数结构
        /// </summary>
        /// <param name="VectorNo"></param>
        /// <param name="ParameterNo"></param>
        /// <param name="DataType"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static ParameterStruct WriteParametersStruct(int VectorNo, string ParameterNo, string DataType, int index)
        {
            // ParameterValue, IsBool and BitBool keep their defaults (null, false, 0), so the
            // result suits reads rather than writes.
            ParameterStruct parameter = new ParameterStruct();
            parameter.InverterNo = VectorNo;
            parameter.ParameterNo = ParameterNo;
            parameter.ParameterDataType = DataType;
            parameter.ParameterIndex = index;
            return parameter;
        }
        /// <summary>
        /// 移除数组
        /// </summary>
        /// <param name="array"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public string[] RemoveArray(string[] array, string item)
        {
            // Copies the array into a list and removes the first element equal to item: a, b, a
            // with item a gives b, a. With no match an equal copy is returned. A null element
            // throws on ToString.
            List<string> list = new List<string>();
            for (int i = 0; i < array.Length; i++)
            {
                list.Add(array[i].ToString());
            }
            list.Remove(item);
            return list.ToArray();
        }
        /// <summary>
        /// 只能读两进制，比如只能是2的倍数，十进制
        /// </summary>
        /// <param name="value">触发字节位，十进制数</param>
        /// <param name="index">设定第几个字节</param>
        /// <returns></returns>
        public static int GetbitValue(int value, int index)
        {
            //右移n位
            string binStr = System.Convert.ToString(value >> index, 2);	//二进制字符串
            // Returns bit number index of value, the last binary digit after the shift. Value 10
            // (1010) with index 1 gives 101 and returns 1; with index 2 it gives 10 and returns 0.
            // The result equals (value >> index) & 1, and C# masks the shift count to five bits,
            // so index 33 acts like 1.
            return System.Convert.ToInt16(binStr.Substring(binStr.Length - 1, 1));
        }
        /// <summary>
        /// Settings consumed by Trace1Function and Trace2Function. The four signal arrays are
        /// parallel, one position per recorded signal. RecordTime and Pretrigger are decimal
        /// strings converted with Convert.ToSingle, TraceType is the value written to 4710, and the
        /// trigger fields feed 4711 to 4716.
        /// </summary>
        public struct Trace
        {
            public string[] TraceSignal;
            public string[] TraceSignalType;
            public int[] TraceSignalIndex;
            public int[] TraceSignalInverterNO;
            public string RecordTime;
            public int TraceType;
            public string TriggerVariable;
            public string Pretrigger;
            public int BitMask;
            public int BitPattern;
            public int TriggerInverterNO;
            public string TriggerThread;
            public string MaxTriggerThread;
            public string MinTriggerThread;
        }
        //采样5个变量
        public static void Trace1Function(S7Struct TraceS7client, Trace Traceparamters)
        {
            // Builds and connects its own client on the local copy of TraceS7client, then sets up
            // a trace on drive 1 at index 0. It writes 0 to 4700, fills the eight signal slots
            // 4730 to 4737, writes the record time to 4721 and checks it against a limit derived
            // from 4720. Then it writes the mode and its trigger settings and the pretrigger to
            // 4722, writes 1 to 4700, and after one second expects 4705 to read 2. Most settings
            // are fixed here and overwrite the caller's; TriggerThread, MaxTriggerThread,
            // MinTriggerThread and Pretrigger still come from the caller.
            TraceS7client.client = new S7Client();
            TraceS7client.s7multivar = new S7MultiVar(TraceS7client.client);
            TraceS7client.s7Drvmutivar = new S7DrvMultiVar(TraceS7client.client);
            // Rack 0, slot 0. The return code is not checked, so a failed connection appears later
            // as failed reads and writes.
            TraceS7client.client.ConnectTo("192.168.169.26", 0, 0);
            int Num;
            int totalTraceSignal = 5;
            Traceparamters.TraceSignal = new string[totalTraceSignal];
            Traceparamters.TraceSignalType = new string[totalTraceSignal];
            Traceparamters.TraceSignalInverterNO = new int[totalTraceSignal];
            Traceparamters.TraceSignalIndex = new int[totalTraceSignal];
            Traceparamters.RecordTime = "500";//写死的传入变量
            Traceparamters.TraceType = 8;//模式，上升，下降，触发，触发不触发
            Traceparamters.BitMask = 8;//位掩码，过滤掉不需要的数据，用两个字节写，注意十六进制换算
            Traceparamters.BitPattern = 8;//位掩码，过滤掉不需要的数据
            Traceparamters.TriggerInverterNO = 1;
            Traceparamters.TriggerVariable = "2139";//触发变量，根据这个变量触发
            for (Num = 0; Num < totalTraceSignal; Num++)
            {
                Traceparamters.TraceSignal[Num] = (70 + Num).ToString();//需要记录的参数，先用数值测试
                Traceparamters.TraceSignalInverterNO[Num] = 2;
                Traceparamters.TraceSignalIndex[Num] = 0;
            }
            //写代码之前，先读参数，判断参数是否是设置中
            ParameterStruct[] readingCU1 = new ParameterStruct[1];
            readingCU1[0].InverterNo = 1;
            readingCU1[0].ParameterNo = "4705";
            readingCU1[0].ParameterDataType = "i16";
            readingCU1[0].ParameterIndex = 0;
            ReadWriteResult read4210 = ReadInverterParameterwithIndexbyS7(TraceS7client, readingCU1);
            ParameterStruct[] readingCU4 = new ParameterStruct[1];
            readingCU4[0].InverterNo = 1;
            readingCU4[0].ParameterNo = "4721";
            readingCU4[0].ParameterDataType = "float";
            readingCU4[0].ParameterIndex = 0;
            ReadInverterParameterwithIndexbyS7(TraceS7client, readingCU4);
            try
            {
                ParameterStruct[] TraceStoptoCU = new ParameterStruct[1];

                TraceStoptoCU[0].InverterNo = 1;
                TraceStoptoCU[0].ParameterNo = "4700";
                TraceStoptoCU[0].ParameterDataType = "i16";
                TraceStoptoCU[0].ParameterIndex = 0;
                TraceStoptoCU[0].ParameterValue = "0";
                WriteInverterParameterwithIndexbyS7(TraceS7client, TraceStoptoCU);
                ParameterStruct[] TraceSetCU = new ParameterStruct[8];
                for (int i = 0; i < totalTraceSignal; i++)//sampleCU，幅度等
                {
                    //变量是2026，写入就是2026268，读出来就是2026268,转化成2026
                    TraceSetCU[i].InverterNo = 1;
                    TraceSetCU[i].ParameterNo = (4730 + i).ToString();
                    TraceSetCU[i].ParameterDataType = "u32";
                    TraceSetCU[i].ParameterIndex = 0;
                    //需要取成8位二进制，不够的向前补足
                    string traceValue = Convert.ToString(Convert.ToInt32(Traceparamters.TraceSignal[i]), 2);//10进制转二进制
                    string StratInverterNO = Convert.ToString(Traceparamters.TraceSignalInverterNO[i], 2).PadLeft(6, '0');//10进制转2进制
                    string StratIndex = Convert.ToString(Traceparamters.TraceSignalIndex[i], 2).PadLeft(10, '0');//10进制转2进制
                    // Packs the signal as parameter<<16 | drive<<10 | index. For example, 70 on
                    // drive 2 at index 0 gives 70*65536 + 2*1024 = 4589568. The drive must fit in
                    // six bits and the index in ten. Convert.ToInt32 on the binary text throws
                    // beyond 32 digits, which happens for parameter numbers of 65536 and up.
                    TraceSetCU[i].ParameterValue = Convert.ToInt32(traceValue + StratInverterNO + StratIndex, 2).ToString();
                }
                for (int i = totalTraceSignal; i < 8; i++)//sampleCU，8个收集变量
                {
                    //变量是2026，写入就是2026268，读出来就是2026268,转化成2026
                    TraceSetCU[i].InverterNo = 1;
                    TraceSetCU[i].ParameterNo = (4730 + i).ToString();
                    TraceSetCU[i].ParameterDataType = "u32";
                    TraceSetCU[i].ParameterIndex = 0;
                    //需要取成8位二进制，不够的向前补足
                    string traceValue = Convert.ToString(0, 2);//10进制转二进制
                    string StratInverterNO = Convert.ToString(0, 2).PadLeft(6, '0');//10进制转2进制
                    string StratIndex = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                    // Unused slots pack to 0 and are written like the others, so all eight slots
                    // are always overwritten.
                    TraceSetCU[i].ParameterValue = Convert.ToInt32(traceValue + StratInverterNO + StratIndex, 2).ToString();
                }
                WriteInverterParameterwithIndexbyS7(TraceS7client, TraceSetCU);
                // Reads the slots back; the result is not examined.
                ReadInverterParameterwithIndexbyS7(TraceS7client, TraceSetCU);
                //两个参数电表有问题，否则会读到现成的电表数值
                if (Enumerable.Count(Traceparamters.TraceSignal) > 4)
                {

                    //超过4个参数，可能会读出来现成的电表数值
                    ParameterStruct[] meterCalibration = new ParameterStruct[2];
                    // Each pass assigns 4723 and 4720 to the two entries, and both are written as
                    // float 4. With five signals the more-than-four condition always holds here.
                    for (int i = 0; i < 2; i++)
                    {
                        meterCalibration[i].InverterNo = 1;
                        meterCalibration[0].ParameterNo = "4723";
                        meterCalibration[1].ParameterNo = "4720";
                        meterCalibration[i].ParameterDataType = "float";
                        meterCalibration[i].ParameterIndex = 0;
                        meterCalibration[i].ParameterValue = "4";
                    }
                    WriteInverterParameterwithIndexbyS7(TraceS7client, meterCalibration);
                }
                ParameterStruct[] totaltracesamples = new ParameterStruct[2];                          //V1.2没有该参数，V4.1新增加4720,4723采样点数量
                totaltracesamples[0].ParameterNo = "4720";
                totaltracesamples[0].ParameterIndex = 0;
                totaltracesamples[0].ParameterDataType = "float";
                totaltracesamples[0].InverterNo = 1;
                totaltracesamples[1].ParameterNo = "4723";
                totaltracesamples[1].ParameterIndex = 0;
                totaltracesamples[1].ParameterDataType = "float";
                totaltracesamples[1].InverterNo = 1;
                // Readresult[0] is 4720's value at full float precision, which the limit below
                // uses.
                ReadWriteResult ReadSet = ReadInverterParameterwithIndexbyS7(TraceS7client, totaltracesamples);
                ParameterStruct[] tracetimeset = new ParameterStruct[1];
                tracetimeset[0].InverterNo = 1;
                tracetimeset[0].ParameterNo = "4721";
                tracetimeset[0].ParameterDataType = "float";
                tracetimeset[0].ParameterIndex = 0;
                tracetimeset[0].ParameterValue = Traceparamters.RecordTime.ToString();
                WriteInverterParameterwithIndexbyS7(TraceS7client, tracetimeset);
                // Limit = v*16384/n - v, with v from 4720 and n signals. For v = 0.25 and five
                // signals, 0.25*16384/5 - 0.25 = 818.95, so RecordTime 500 passes. A failed read
                // leaves Readresult[0] null, Convert.ToSingle gives 0, the limit becomes 0, and
                // setup ends with the sampling-time message.
                float maxrecordtime = Convert.ToSingle(ReadSet.Readresult[0]) * 16384 / Enumerable.Count(Traceparamters.TraceSignal) - Convert.ToSingle(ReadSet.Readresult[0]);
                if (Convert.ToSingle(Traceparamters.RecordTime) < maxrecordtime)
                {
                    ParameterStruct[] ParameterSet = new ParameterStruct[1];
                    ParameterSet[0].InverterNo = 1;
                    ParameterSet[0].ParameterNo = "4710";
                    ParameterSet[0].ParameterDataType = "i16";
                    ParameterSet[0].ParameterIndex = 0;
                    // TraceType values 1 to 5 and 8 write their number to 4710 along with their
                    // trigger settings. Any other value writes nothing here and setup still
                    // continues to the pretrigger step.
                    switch (Traceparamters.TraceType)
                    {
                        case 1://总是记录                                             //V1.2里面 4512=4710参数     
                            ParameterSet[0].ParameterValue = "1";
                            WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);
                            break;
                        case 2:
                        case 3://上升沿触发，下降沿触发
                            if (Traceparamters.TraceType == 2)
                            { ParameterSet[0].ParameterValue = "2"; }
                            else { ParameterSet[0].ParameterValue = "3"; }
                            WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);
                            ParameterStruct[] CUTriggerParameters = new ParameterStruct[2];
                            CUTriggerParameters[0].InverterNo = 1;
                            CUTriggerParameters[0].InverterNo = 1;
                            CUTriggerParameters[0].ParameterNo = "4711";
                            CUTriggerParameters[0].ParameterDataType = "u32";
                            CUTriggerParameters[0].ParameterIndex = 0;
                            string traceValue = Convert.ToString(Convert.ToInt32(Traceparamters.TriggerVariable), 2);//10进制转2进制
                            string StratInverterNO = Convert.ToString(Traceparamters.TriggerInverterNO, 2).PadLeft(6, '0');//10进制转2进制
                            string StratIndex = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                            CUTriggerParameters[0].ParameterValue = Convert.ToInt32(traceValue + StratInverterNO + StratIndex, 2).ToString();
                            CUTriggerParameters[1].InverterNo = 1;
                            CUTriggerParameters[1].ParameterNo = "4712";
                            CUTriggerParameters[1].ParameterDataType = "float";
                            CUTriggerParameters[1].ParameterIndex = 0;
                            CUTriggerParameters[1].ParameterValue = Traceparamters.TriggerThread;
                            WriteInverterParameterwithIndexbyS7(TraceS7client, CUTriggerParameters);                          //V1.2里面 1231=4711参数，采样索引/数量 1232=4712阈值      
                            break;
                        case 4:
                        case 5:
                            if (Traceparamters.TraceType == 4)
                            { ParameterSet[0].ParameterValue = "4"; }
                            else { ParameterSet[0].ParameterValue = "5"; }
                            WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);                          //V1.2里面 4512=4710参数
                            ParameterStruct[] WindowTrigger = new ParameterStruct[3];
                            WindowTrigger[0].InverterNo = 1;
                            WindowTrigger[0].InverterNo = 1;
                            WindowTrigger[0].ParameterNo = "4711";
                            WindowTrigger[0].ParameterDataType = "u32";
                            WindowTrigger[0].ParameterIndex = 0;
                            string traceValue2 = Convert.ToString(Convert.ToInt32(Traceparamters.TriggerVariable), 2);//10进制转二进制
                            string StratInverterNO2 = Convert.ToString(Traceparamters.TriggerInverterNO, 2).PadLeft(6, '0');//10进制转2进制
                            string StratIndex2 = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                            WindowTrigger[0].ParameterValue = Convert.ToInt32(traceValue2 + StratInverterNO2 + StratIndex2, 2).ToString();

                            for (int i = 1; i < 3; i++)
                            {
                                WindowTrigger[i].InverterNo = 1;
                                WindowTrigger[i].ParameterDataType = "float";
                                WindowTrigger[i].ParameterIndex = 0;
                            }
                            WindowTrigger[1].ParameterNo = "4713";
                            WindowTrigger[2].ParameterNo = "4714";
                            WindowTrigger[1].ParameterValue = Traceparamters.MaxTriggerThread;
                            WindowTrigger[2].ParameterValue = Traceparamters.MinTriggerThread;
                            WriteInverterParameterwithIndexbyS7(TraceS7client, WindowTrigger);                                //V1.2里面 1341=2029参数，警报最大值
                            break;
                        case 8:
                            ParameterSet[0].ParameterValue = "8";
                            WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);                          //V1.2里面 4512=4710参数 Value-8
                            ParameterStruct[] AlarmTrigger = new ParameterStruct[3];
                            AlarmTrigger[0].InverterNo = 1;
                            AlarmTrigger[0].ParameterNo = "4711";
                            AlarmTrigger[0].ParameterDataType = "u32";                                              //V1.2里面触发参数，该参数确定不改 1231=4711参数 3 2，可以改为1001为整定机架V2.1的trace
                            AlarmTrigger[0].ParameterIndex = 0;
                            string traceValue3 = Convert.ToString(Convert.ToInt32(Traceparamters.TriggerVariable), 2);//10进制转二进制
                            string StratInverterNO3 = Convert.ToString(Traceparamters.TriggerInverterNO, 2).PadLeft(6, '0');//10进制转2进制
                            string StratIndex3 = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                            // The trigger variable uses the same packing with index 0: 2139 on
                            // drive 1 gives 2139*65536 + 1*1024 = 140182528.
                            AlarmTrigger[0].ParameterValue = Convert.ToInt32(traceValue3 + StratInverterNO3 + StratIndex3, 2).ToString();

                            for (int i = 1; i < 3; i++)
                            {
                                AlarmTrigger[i].InverterNo = 1;
                                // Indices 1 and 2 give 4715 and 4716, written as u32 from BitMask
                                // and BitPattern, here 8 each.
                                AlarmTrigger[i].ParameterNo = (4714 + i).ToString();                               //1341=2029 1342 = 2030 参数警报最大值和最小值
                                AlarmTrigger[i].ParameterDataType = "u32";
                                AlarmTrigger[i].ParameterIndex = 0;
                            }
                            AlarmTrigger[1].ParameterValue = Traceparamters.BitMask.ToString();
                            AlarmTrigger[2].ParameterValue = Traceparamters.BitPattern.ToString();
                            WriteInverterParameterwithIndexbyS7(TraceS7client, AlarmTrigger);
                            break;

                    }

                    ParameterStruct[] Pretrigger = new ParameterStruct[1];
                    Pretrigger[0].InverterNo = 1;
                    Pretrigger[0].ParameterNo = "4722";                                  //V1.2里面是4722，1236=4712 预触发标志位
                    Pretrigger[0].ParameterDataType = "float";
                    Pretrigger[0].ParameterIndex = 0;
                    // The pretrigger must also be below the limit; Convert.ToSingle of a null
                    // Pretrigger gives 0, which passes.
                    if (Convert.ToSingle(Traceparamters.Pretrigger) < maxrecordtime)
                    {
                        Pretrigger[0].ParameterValue = Traceparamters.Pretrigger;
                        WriteInverterParameterwithIndexbyS7(TraceS7client, Pretrigger);
                        TraceStoptoCU[0].ParameterValue = "1";
                        WriteInverterParameterwithIndexbyS7(TraceS7client, TraceStoptoCU);   //V1.2里面是4700，1216=4700 trace控制字
                        // The one-second wait comes before reading 4705 back; only the value 2 is
                        // logged as success.
                        Delayms(1000);
                        ReadWriteResult read4710 = ReadInverterParameterwithIndexbyS7(TraceS7client, readingCU1);
                        if (read4710.Readresult[0] == "2")
                        {
                            Program.logger.WriteLog(@"trace设置成功，等待触发");
                        }
                        else
                        {
                            Program.logger.WriteLog(@"trace设置不成功，" + read4710.Readresult[0]);
                        }
                    }
                    else
                    {
                        Program.logger.WriteLog(@"预触发设置时间错误" + Traceparamters.Pretrigger + "最大时间" + maxrecordtime);
                    }
                }
                else
                {
                    Program.logger.WriteLog(@"采样时间设置错误，最大采样时间=" + maxrecordtime + "设置的时间是：" + Traceparamters.RecordTime);
                }
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(@"trace设置错误：" + ex?.ToString());
            }
            // Runs after the catch as well, so the client is disconnected on both paths.
            TraceS7client.client.Disconnect();
        }
        /// <summary>
        /// c#延时
        /// </summary>
        /// <param name="ms"></param>
        public static void Delayms(int ms)
        {
            // Blocks the calling thread for the whole interval.
            Thread.Sleep(ms);
        }
        /// <summary>
        /// Maps x inversely onto the range Min..Max. With Max 100 and Min 0, x = 25 gives 0.75. x
        /// above Max gives 0.01, x below Min gives 1, and x equal to Max gives 0. If Max equals Min
        /// and x equals both, the division is 0/0 and returns NaN.
        /// </summary>
        public static float GetPercent(float x, float Max, float Min)
        {



            if (x > Max)
            {
                return (float)0.01;
            }
            else
            if (x < Min)
            {
                return 1;
            }
            else
            {
                return 1 - (x - Min) / (Max - Min);
            }


        }
        /// <summary>
        /// Builds twelve yyyy_MM texts, the first seven characters of yyyy_MM_dd, for this month
        /// and the next eleven; the list stays local to the method.
        /// </summary>
        public static void RealdataTime()
        {
            List<string> lisDate = new List<string>();
            for (int i = 0; i < 12; i++)
            {
                lisDate.Add(DateTime.Now.ToLocalTime().AddMonths(i).ToString("yyyy_MM_dd").Substring(0, 7));
            }
        }

        /// <summary>
        /// Same sequence as Trace1Function, with these differences: one signal, record time 1000,
        /// mask and pattern 10, trigger 2129 on drive 2, and every address at index 1 instead of 0.
        /// It also reads 4711, 4715 and 4716 before writing 0 to 4700 and has no 4720/4723 write.
        /// There is no try/catch, so an exception, such as a Pretrigger that is not a number,
        /// propagates and skips the Disconnect at the end.
        /// </summary>
        public static void Trace2Function(S7Struct TraceS7client, Trace Traceparamters)
        {
            TraceS7client.client = new S7Client();
            TraceS7client.s7multivar = new S7MultiVar(TraceS7client.client);
            TraceS7client.s7Drvmutivar = new S7DrvMultiVar(TraceS7client.client);
            TraceS7client.client.ConnectTo("192.168.169.29", 0, 0);
            int Num;
            int totalTraceSignal = 1;
            Traceparamters.TraceSignal = new string[totalTraceSignal];
            Traceparamters.TraceSignalType = new string[totalTraceSignal];
            Traceparamters.TraceSignalInverterNO = new int[totalTraceSignal];
            Traceparamters.TraceSignalIndex = new int[totalTraceSignal];
            Traceparamters.RecordTime = "1000";//写死的传入变量
            Traceparamters.TraceType = 8;//模式，上升，下降，触发，触发不触发
            Traceparamters.BitMask = 10;//位掩码，过滤掉不需要的数据，
            Traceparamters.BitPattern = 10;//位掩码，过滤掉不需要的数据
            Traceparamters.TriggerInverterNO = 2;
            Traceparamters.TriggerVariable = "2129";//触发变量，根据这个变量触发
            for (Num = 0; Num < totalTraceSignal; Num++)
            {
                Traceparamters.TraceSignal[Num] = (70 + Num).ToString();//需要记录的参数，先用数值测试
                Traceparamters.TraceSignalInverterNO[Num] = 2;
                Traceparamters.TraceSignalIndex[Num] = 0;
            }
            ParameterStruct[] readingCU1 = new ParameterStruct[1];
            readingCU1[0].InverterNo = 1;
            readingCU1[0].ParameterNo = "4705";
            readingCU1[0].ParameterDataType = "i16";
            // Index 1 here, where Trace1Function uses 0; the same entry is read back after the
            // final 4700 write.
            readingCU1[0].ParameterIndex = 1;
            ReadWriteResult read4210 = ReadInverterParameterwithIndexbyS7(TraceS7client, readingCU1);
            ParameterStruct[] triggerSettings = new ParameterStruct[3];
            triggerSettings[0].ParameterNo = "4711";
            triggerSettings[0].ParameterDataType = "u32";
            triggerSettings[0].ParameterIndex = 1;
            // Sets drive 1, type u32 and index 1 on all three entries; the parameter numbers are
            // filled in afterwards.
            for (int i = 0; i < 3; i++)
            {
                triggerSettings[i].InverterNo = 1;
                triggerSettings[i].ParameterDataType = "u32";
                triggerSettings[i].ParameterIndex = 1;
            }
            triggerSettings[1].ParameterNo = "4715";
            triggerSettings[2].ParameterNo = "4716";
            ReadInverterParameterwithIndexbyS7(TraceS7client, triggerSettings);
            ParameterStruct[] TraceStoptoCU = new ParameterStruct[1];

            TraceStoptoCU[0].InverterNo = 1;
            TraceStoptoCU[0].ParameterNo = "4700";
            TraceStoptoCU[0].ParameterDataType = "i16";
            TraceStoptoCU[0].ParameterIndex = 1;
            TraceStoptoCU[0].ParameterValue = "0";
            WriteInverterParameterwithIndexbyS7(TraceS7client, TraceStoptoCU);

            ParameterStruct[] TraceSetCU = new ParameterStruct[8];
            for (int i = 0; i < totalTraceSignal; i++)//sampleCU，幅度等
            {
                //变量是2026，写入就是2026268，读出来就是2026268,转化成2026
                TraceSetCU[i].InverterNo = 1;
                TraceSetCU[i].ParameterNo = (4730 + i).ToString();
                TraceSetCU[i].ParameterDataType = "u32";
                TraceSetCU[i].ParameterIndex = 1;
                //需要取成8位二进制，不够的向前补足
                string traceValue = Convert.ToString(Convert.ToInt32(Traceparamters.TraceSignal[i]), 2);//10进制转二进制
                string StratInverterNO = Convert.ToString(Traceparamters.TraceSignalInverterNO[i], 2).PadLeft(6, '0');//10进制转2进制
                string StratIndex = Convert.ToString(Traceparamters.TraceSignalIndex[i], 2).PadLeft(10, '0');//10进制转2进制
                // The single signal 70 on drive 2 at index 0 packs to 4589568, as in
                // Trace1Function.
                TraceSetCU[i].ParameterValue = Convert.ToInt32(traceValue + StratInverterNO + StratIndex, 2).ToString();
            }
            for (int i = totalTraceSignal; i < 8; i++)//sampleCU，另外8个收集变量，都填0
            {
                //变量是2026，写入就是2026268，读出来就是2026268,转化成2026
                TraceSetCU[i].InverterNo = 1;
                TraceSetCU[i].ParameterNo = (4730 + i).ToString();
                TraceSetCU[i].ParameterDataType = "u32";
                TraceSetCU[i].ParameterIndex = 1;
                //需要取成8位二进制，不够的向前补足
                string traceValue = Convert.ToString(0, 2);//10进制转二进制
                string StratInverterNO = Convert.ToString(0, 2).PadLeft(6, '0');//10进制转2进制
                string StratIndex = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                TraceSetCU[i].ParameterValue = Convert.ToInt32(traceValue + StratInverterNO + StratIndex, 2).ToString();
            }
            WriteInverterParameterwithIndexbyS7(TraceS7client, TraceSetCU);
            ReadInverterParameterwithIndexbyS7(TraceS7client, TraceSetCU);
            ParameterStruct[] totaltracesamples = new ParameterStruct[2];                          //无论是采样数量变化还是采样时间，都需要重新计算参数
            totaltracesamples[0].ParameterNo = "4720";
            totaltracesamples[0].ParameterIndex = 1;
            totaltracesamples[0].ParameterDataType = "float";
            totaltracesamples[0].InverterNo = 1;
            totaltracesamples[1].ParameterNo = "4723";
            totaltracesamples[1].ParameterIndex = 1;
            totaltracesamples[1].ParameterDataType = "float";
            totaltracesamples[1].InverterNo = 1;
            ReadWriteResult ReadSet = ReadInverterParameterwithIndexbyS7(TraceS7client, totaltracesamples);

            ParameterStruct[] tracetimeset = new ParameterStruct[1];
            tracetimeset[0].InverterNo = 1;

            tracetimeset[0].ParameterNo = "4721";

            tracetimeset[0].ParameterDataType = "float";
            tracetimeset[0].ParameterIndex = 1;
            tracetimeset[0].ParameterValue = Traceparamters.RecordTime.ToString();
            WriteInverterParameterwithIndexbyS7(TraceS7client, tracetimeset);

            // With one signal the limit is v*16384 - v; for example, v = 0.25 gives 4095.75, so
            // 1000 passes.
            float maxrecordtime = Convert.ToSingle(ReadSet.Readresult[0]) * 16384 / Enumerable.Count(Traceparamters.TraceSignal) - Convert.ToSingle(ReadSet.Readresult[0]);
            if (Convert.ToSingle(Traceparamters.RecordTime) < maxrecordtime)
            {
                ParameterStruct[] ParameterSet = new ParameterStruct[1];
                ParameterSet[0].InverterNo = 1;
                ParameterSet[0].ParameterNo = "4710";
                ParameterSet[0].ParameterDataType = "i16";
                ParameterSet[0].ParameterIndex = 1;
                switch (Traceparamters.TraceType)
                {
                    case 1://总是记录                                             //1214里面 4710
                        ParameterSet[0].ParameterValue = "1";
                        WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);
                        break;
                    case 2:
                    case 3://上升沿触发，下降沿触发
                        if (Traceparamters.TraceType == 2)
                        { ParameterSet[0].ParameterValue = "2"; }
                        else { ParameterSet[0].ParameterValue = "3"; }
                        WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);
                        ParameterStruct[] CUTriggerParameters = new ParameterStruct[2];
                        //1215里面 4711就是CU触发的信号参数变量，这个参数里面包含了变频器号和索引
                        CUTriggerParameters[0].InverterNo = 1;
                        CUTriggerParameters[0].InverterNo = 1;
                        CUTriggerParameters[0].ParameterNo = "4711";
                        CUTriggerParameters[0].ParameterDataType = "u32";
                        CUTriggerParameters[0].ParameterIndex = 1;

                        string traceValue = Convert.ToString(Convert.ToInt32(Traceparamters.TriggerVariable), 2);//10进制转二进制
                        string StratInverterNO = Convert.ToString(Traceparamters.TriggerInverterNO, 2).PadLeft(6, '0');//10进制转2进制
                        string StratIndex = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                        CUTriggerParameters[0].ParameterValue = Convert.ToInt32(traceValue + StratInverterNO + StratIndex, 2).ToString();
                        CUTriggerParameters[1].InverterNo = 1;
                        CUTriggerParameters[1].ParameterNo = "4712";
                        CUTriggerParameters[1].ParameterDataType = "float";
                        CUTriggerParameters[1].ParameterIndex = 1;                                                        //1231=4711参数，采样索引/数量 1232=4712阈值
                        CUTriggerParameters[1].ParameterValue = Traceparamters.TriggerThread;
                        WriteInverterParameterwithIndexbyS7(TraceS7client, CUTriggerParameters);
                        break;
                    case 4:
                    case 5:
                        if (Traceparamters.TraceType == 4)
                        { ParameterSet[0].ParameterValue = "4"; }
                        else { ParameterSet[0].ParameterValue = "5"; }
                        WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);
                        ParameterStruct[] WindowTrigger = new ParameterStruct[3];
                        WindowTrigger[0].InverterNo = 1;
                        WindowTrigger[0].InverterNo = 1;
                        WindowTrigger[0].ParameterNo = "4711";
                        WindowTrigger[0].ParameterDataType = "u32";
                        WindowTrigger[0].ParameterIndex = 1;

                        string traceValue2 = Convert.ToString(Convert.ToInt32(Traceparamters.TriggerVariable), 2);//10进制转二进制
                        string StratInverterNO2 = Convert.ToString(Traceparamters.TriggerInverterNO, 2).PadLeft(6, '0');//10进制转2进制
                        string StratIndex2 = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                        WindowTrigger[0].ParameterValue = Convert.ToInt32(traceValue2 + StratInverterNO2 + StratIndex2, 2).ToString();
                        for (int i = 1; i < 3; i++)
                        {
                            WindowTrigger[i].InverterNo = 1;
                            WindowTrigger[i].ParameterDataType = "float";
                            WindowTrigger[i].ParameterIndex = 1;
                        }
                        WindowTrigger[1].ParameterNo = "4713";
                        WindowTrigger[2].ParameterNo = "4714";                                                          //1231=4711参数，采样索引/数量 1232=4712阈值 1233=4713参数(警报最大值) 1234=4714参数(警报最小值)
                        WindowTrigger[1].ParameterValue = Traceparamters.MaxTriggerThread;
                        WindowTrigger[2].ParameterValue = Traceparamters.MinTriggerThread;
                        WriteInverterParameterwithIndexbyS7(TraceS7client, WindowTrigger);
                        break;
                    case 8:
                        ParameterSet[0].ParameterValue = "8";
                        WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterSet);                         //1214里面 4511-4710，这边原来是504，这个设定的就是参数的值 1231=4711参数 触发变量赋值给2
                        ParameterStruct[] AlarmTrigger = new ParameterStruct[3];                                     //1215里面 4711,上边504  1231=4711参数 所有的trace通用 警报通用不用改
                        AlarmTrigger[0].InverterNo = 1;
                        AlarmTrigger[0].ParameterNo = "4711";
                        AlarmTrigger[0].ParameterDataType = "u32";
                        AlarmTrigger[0].ParameterIndex = 1;

                        string traceValue3 = Convert.ToString(Convert.ToInt32(Traceparamters.TriggerVariable), 2);//10进制转二进制
                        string StratInverterNO3 = Convert.ToString(Traceparamters.TriggerInverterNO, 2).PadLeft(6, '0');//10进制转2进制
                        string StratIndex3 = Convert.ToString(0, 2).PadLeft(10, '0');//10进制转2进制
                        // 2129 on drive 2 packs to 2129*65536 + 2*1024 = 139528192.
                        AlarmTrigger[0].ParameterValue = Convert.ToInt32(traceValue3 + StratInverterNO3 + StratIndex3, 2).ToString();
                        for (int i = 1; i < 3; i++)
                        {
                            AlarmTrigger[i].InverterNo = 1;
                            AlarmTrigger[i].ParameterNo = (4714 + i).ToString();
                            AlarmTrigger[i].ParameterDataType = "u32";                                                 //1231=4711参数，采样索引/数量 1232=4712阈值 1233=4713参数(警报最大值) 1234=4714参数(警报最小值)
                            AlarmTrigger[i].ParameterIndex = 1;
                        }
                        AlarmTrigger[1].ParameterValue = Traceparamters.BitMask.ToString();
                        AlarmTrigger[2].ParameterValue = Traceparamters.BitPattern.ToString();
                        WriteInverterParameterwithIndexbyS7(TraceS7client, AlarmTrigger);
                        break;
                }


                ParameterStruct[] Pretrigger = new ParameterStruct[1];
                Pretrigger[0].InverterNo = 1;
                Pretrigger[0].ParameterNo = "4722";                                                 //1214=4710 预触发，转载这个预触发一个时间，到最小时间触发一次，然后半圈触发一次 1216=4712 预触发标志位
                Pretrigger[0].ParameterDataType = "float";
                Pretrigger[0].ParameterIndex = 1;
                if (Convert.ToSingle(Traceparamters.Pretrigger) < maxrecordtime)
                {
                    Pretrigger[0].ParameterValue = Traceparamters.Pretrigger;
                    WriteInverterParameterwithIndexbyS7(TraceS7client, Pretrigger);
                    TraceStoptoCU[0].ParameterValue = "1";
                    WriteInverterParameterwithIndexbyS7(TraceS7client, TraceStoptoCU);//写参数
                    Delayms(1000);
                    ReadWriteResult read4710 = ReadInverterParameterwithIndexbyS7(TraceS7client, readingCU1);
                    if (read4710.Readresult[0] == "2")
                    {
                        Program.logger.WriteLog(@"trace设置成功，等待触发");
                    }
                    else
                    {
                        Program.logger.WriteLog(@"trace设置不成功，" + read4710.Readresult[0]);
                    }
                }
                else
                {
                    Program.logger.WriteLog(@"预触发设置时间错误" + Traceparamters.Pretrigger + "最大时间" + maxrecordtime);
                }

            }
            else
            {
                Program.logger.WriteLog(@"采样时间设置错误，最大采样时间=" + maxrecordtime + "设置的时间是：" + Traceparamters.RecordTime);
            }
            // Reached only when nothing above threw.
            TraceS7client.client.Disconnect();
        }

        /// <summary>
        /// 重启mysql
        /// </summary>
        public static void restartmysql()
        {
            // Logs the private memory of the first mysqld process in KB (bytes/1024, rounded
            // down). It then stops the mysql service, starts it and retries the start while it
            // keeps failing, and finally logs the new process's memory if the start succeeded.
            // Each step's outcome comes from CMD's exit-code check, and the stop result is
            // ignored.
            var processes = Process.GetProcessesByName("mysqld");
            if (processes.Length > 0)
            {
                var process = processes[0];
                var memorySizeBeforeRestart = process.PrivateMemorySize64;
                Program.logger.WriteLog($"MySQL进程重启前的内存使用大小：{memorySizeBeforeRestart / 1024} KB");
            }
            else
            {
                Program.logger.WriteLog("未找到MySQL进程");
            }
            CMD("net stop mysql"); //安全停止
            var restartCommand = "net start mysql";
            var started = CMD(restartCommand);
            // The loop runs three times but calls CMD only while started is false, so there are at
            // most four start attempts in all.
            for (int i = 0; i < 3; i++)
            {
                if (!started)
                {
                    started = CMD(restartCommand);
                }
            }
            // Looked up again because the restarted service runs as a new process.
            processes = Process.GetProcessesByName("mysqld");
            if (started && processes.Length > 0)
            {
                var process = processes[0];
                var memorySizeAfterRestart = process.PrivateMemorySize64;
                Program.logger.WriteLog($"MySQL进程的重启后内存使用大小：{memorySizeAfterRestart / 1024} KB");
            }
        }
        /// <summary>
        /// Runs one command through cmd.exe without a window and returns true when the exit code is
        /// 0. The appended &amp;exit makes the shell end after the command, so reading the output
        /// to its end can finish. stderr is always logged and stdout only for ipconfig; both result
        /// messages name the command. Any exception is logged and gives false.
        /// </summary>
        public static bool CMD(string command)
        {
            try
            {
                // 创建一个新的进程
                Process p = new Process
                {
                    StartInfo =
                        {
                            FileName = "cmd.exe", // 命令行程序名
                            UseShellExecute = false, // 不使用操作系统的Shell启动进程
                            RedirectStandardInput = true, // 重定向输入流
                            RedirectStandardOutput = true, // 重定向输出流
                            RedirectStandardError = true, // 重定向错误流
                            CreateNoWindow = true, // 不创建窗口
                        }
                };

                // 启动进程
                p.Start();

                // 向命令行输入命令
                p.StandardInput.WriteLine(command + "&exit");

                // 设置进程的输入流设置为不缓冲
                p.StandardInput.AutoFlush = true;

                // 读取命令行输出
                string output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                Program.logger.WriteLog(error);
                // 等待进程退出
                p.WaitForExit();
                int exitCode = p.ExitCode;

                // 关闭进程
                p.Close();
                if (command == "ipconfig")
                {
                    Program.logger.WriteLog(output);
                }
                // The success and failure log texts are the same for every command, whatever it
                // does.
                if (exitCode == 0)
                {
                    Program.logger.WriteLog("执行数据库成功！" + command);
                    return true;
                }
                else
                {
                    Program.logger.WriteLog("执行数据库失败！" + command);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Program.logger.WriteLog(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Copies the schema, keeps the rows that pass the test below, and, when columnCount is
        /// between 1 and the number of columns, sorts by every column and keeps only the first
        /// columnCount columns. A table with fewer than ten columns throws during the row test.
        /// Blank cells that ReadAnySheetofExcelFile stored as empty strings count as values.
        /// </summary>
        public static DataTable FilterAndSortDataTable(DataTable dataTable, int columnCount)
        {
            DataTable filteredTable = new DataTable();
            foreach (DataColumn column in dataTable.Columns)
            {
                filteredTable.Columns.Add(column.ColumnName, column.DataType);
            }
            //第5到第10列中有值的行才保留
            foreach (DataRow row in dataTable.Rows)
            {
                bool hasValue = false;
                for (int i = 4; i < 10; i++)
                {
                    if (row[i] != DBNull.Value)
                    {
                        hasValue = true;
                        break;
                    }
                }
                if (hasValue)
                {
                    filteredTable.Rows.Add(row.ItemArray);
                }
            }
            if (columnCount > 0 && columnCount <= filteredTable.Columns.Count)
            {
                // The sort string lists every column name, for example A,B,C, so rows are ordered
                // ascending by the first column, then by the second for ties, and so on.
                filteredTable.DefaultView.Sort = string.Join(",", filteredTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // ToTable(false, ...) keeps duplicate rows and copies the sorted view with only
                // the first columnCount columns, for example 3 of 12.
                filteredTable = filteredTable.DefaultView.ToTable(false, filteredTable.Columns.Cast<DataColumn>().Take(columnCount).Select(c => c.ColumnName).ToArray());
            }
            return filteredTable;
        }
        /// <summary>
        /// Makes sure rtPath exists and holds fileName, copying it from tpDir when it is absent. An
        /// existing file is never overwritten, and a missing template makes File.Copy throw.
        /// </summary>
        private static void CheckforFile(string rtPath, string tpDir, string fileName)
        {
            //检查实时数据存放路径

            if (!Directory.Exists(rtPath))
            {
                Directory.CreateDirectory(rtPath);
                string sourceFile = Path.Combine(tpDir, fileName);
                string desFile = Path.Combine(rtPath, fileName);
                File.Copy(sourceFile, desFile, false);

            }
            else
            {
                //检查文件夹是否存在模板文件
                if (!File.Exists(rtPath + "//" + fileName))
                {
                    string sourceFile = Path.Combine(tpDir, fileName);
                    string desFile = Path.Combine(rtPath, fileName);
                    File.Copy(sourceFile, desFile, false);
                }
            }
        }
        /// <summary>
        /// Maps a device's relative time (days plus seconds) to UTC+8 wall time. The first
        /// CalibrateTime call stores the current UTC+8 time and the device reading as the base.
        /// Later calls compare how far the device moved with how far the wall clock moved, record
        /// the drift rate, and reset the base when the rate exceeds 0.0001. ConvertToBeijingTime
        /// adds the offset from the base, scaled by the last recorded drift. State is kept in
        /// time_config.json, and each calibration is appended to calibration_log.json, both
        /// relative to the working directory.
        /// </summary>
        public class TimeConverter
        {
            private const string ConfigPath = "time_config.json";
            private const string CalibrationLogPath = "calibration_log.json";
            private TimeConfig config;

            public TimeConverter()
            {
                LoadConfig();
            }

            // 时间偏移补偿方法
            public void CalibrateTime(int currentRelativeDays, int currentRelativeSeconds)
            {
                // A fixed +8 hours from UTC with no daylight saving.
                DateTime nowBeijing = DateTime.UtcNow.AddHours(8);
                if (config == null)
                {
                    config = new TimeConfig
                    {
                        BaseBeijingTime = nowBeijing,
                        BaseRelativeDays = currentRelativeDays,
                        BaseRelativeSeconds = currentRelativeSeconds
                    };
                    Program.logger.WriteLog($"首次初始化: 基准时间 {nowBeijing:yyyy-MM-dd HH:mm:ss}, 相对时间 {currentRelativeDays}天{currentRelativeSeconds}秒");
                }
                else
                {
                    // Wall-clock seconds since the current base was set.
                    double elapsedSeconds = (nowBeijing - config.BaseBeijingTime).TotalSeconds;
                    double calculatedRelativeDays = config.BaseRelativeDays + elapsedSeconds / 86400.0;
                    double calculatedRelativeSeconds = config.BaseRelativeSeconds + elapsedSeconds;
                    // Drift = (device seconds moved - wall seconds moved) / wall seconds. For
                    // example, with base 100 days 0 s, an hour later the device reports 100 days
                    // 3601 s: (0*86400 + 3601 - 3600) / 3600 ≈ 0.000278, above 0.0001, so the base
                    // is reset. Two calls at the same instant make elapsedSeconds 0 and the rate
                    // non-finite.
                    double driftRate = ((currentRelativeDays - config.BaseRelativeDays) * 86400 + currentRelativeSeconds - calculatedRelativeSeconds) / elapsedSeconds;

                    var record = new CalibrationRecord
                    {
                        CalibrationTime = nowBeijing,
                        DeviceRelativeDays = currentRelativeDays,
                        DeviceRelativeSeconds = currentRelativeSeconds,
                        CalculatedRelativeDays = calculatedRelativeDays,
                        CalculatedRelativeSeconds = calculatedRelativeSeconds,
                        DriftRate = driftRate
                    };
                    // The record is kept even when the base is reset, so ConvertToBeijingTime
                    // still scales by this rate afterwards.
                    config.CalibrationRecords.Add(record);

                    if (Math.Abs(driftRate) > 0.0001)
                    {
                        // Rebases to now and the current reading, so later drift is measured from
                        // this point.
                        AdjustBaseTime(currentRelativeDays, currentRelativeSeconds);
                    }

                    Program.logger.WriteLog($"校准完成: 北京时间 {nowBeijing:yyyy-MM-dd HH:mm:ss}, 设备相对时间 {currentRelativeDays}天{currentRelativeSeconds}秒, 漂移率 {driftRate:P6}");
                    LogCalibration(record);
                }

                // Saved after both branches, so the first call also persists its new base.
                SaveConfig();
            }

            private void AdjustBaseTime(int currentRelativeDays, int currentRelativeSeconds)
            {
                // The clock is read again rather than reusing CalibrateTime's value, so the new
                // base time can be slightly later than the recorded CalibrationTime.
                DateTime adjustedBeijingTime = DateTime.UtcNow.AddHours(8);
                DateTime oldBaseBeijingTime = config.BaseBeijingTime;
                int oldBaseRelativeDays = config.BaseRelativeDays;
                int oldBaseRelativeSeconds = config.BaseRelativeSeconds;

                config.BaseBeijingTime = adjustedBeijingTime;
                config.BaseRelativeDays = currentRelativeDays;
                config.BaseRelativeSeconds = currentRelativeSeconds;

                Program.logger.WriteLog($"基准时间已调整: {oldBaseBeijingTime:yyyy-MM-dd HH:mm:ss} " +
                                      $"({oldBaseRelativeDays}天{oldBaseRelativeSeconds}秒) -> " +
                                      $"{adjustedBeijingTime:yyyy-MM-dd HH:mm:ss} " +
                                      $"({currentRelativeDays}天{currentRelativeSeconds}秒)");
            }

            // 时间转换方法
            public DateTime ConvertToBeijingTime(int relativeDays, int relativeSeconds)
            {
                // Requires a config loaded from file or created by CalibrateTime; otherwise it
                // throws InvalidOperationException.
                if (config == null)
                    throw new InvalidOperationException("请先初始化时间校准");

                if (config.CalibrationRecords.Count > 0)
                {
                    var lastCalibration = config.CalibrationRecords.Last();
                    // The offset is computed in int before widening, so a day difference above
                    // 24855 overflows and wraps.
                    double totalOffset = (relativeDays - config.BaseRelativeDays) * 86400 + (relativeSeconds - config.BaseRelativeSeconds);
                    // For example, one day after the base with drift 0.0001: 86400 * 0.9999 =
                    // 86391.36 seconds are added to the base time.
                    double compensatedOffset = totalOffset * (1 - lastCalibration.DriftRate);
                    return config.BaseBeijingTime.AddSeconds(compensatedOffset);
                }

                int offsetSeconds = (relativeDays - config.BaseRelativeDays) * 86400 + (relativeSeconds - config.BaseRelativeSeconds);
                return config.BaseBeijingTime.AddSeconds(offsetSeconds);
            }

            // 辅助方法
            public List<CalibrationRecord> GetCalibrationRecords()
            {
                // Returns the live list, so changes made by the caller reach the next save. When
                // there is no config, a new empty list is returned.
                return config?.CalibrationRecords ?? new List<CalibrationRecord>();
            }

            private void SaveConfig()
            {
                try
                {
                    // Writes the whole config including every calibration record, so the file
                    // grows with each calibration.
                    string json = JsonSerializer.Serialize(config);
                    File.WriteAllText(ConfigPath, json);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLog($"保存配置失败: {ex.Message}");
                }
            }

            private void LoadConfig()
            {
                try
                {
                    if (File.Exists(ConfigPath))
                    {
                        string json = File.ReadAllText(ConfigPath);
                        // A missing file leaves config null, and the next CalibrateTime starts
                        // over with a new base. An unreadable file is logged and also leaves
                        // config null.
                        config = JsonSerializer.Deserialize<TimeConfig>(json);
                    }
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLog($"加载配置失败: {ex.Message}");
                }
            }

            private void LogCalibration(CalibrationRecord record)
            {
                try
                {
                    // Reads the whole JSON array, appends one record and rewrites the file. A file
                    // holding JSON null starts a new list, while malformed JSON is logged and that
                    // record is not saved.
                    var logs = new List<CalibrationRecord>();

                    if (File.Exists(CalibrationLogPath))
                    {
                        string existingJson = File.ReadAllText(CalibrationLogPath);
                        logs = JsonSerializer.Deserialize<List<CalibrationRecord>>(existingJson) ?? new List<CalibrationRecord>();
                    }

                    logs.Add(record);

                    string updatedJson = JsonSerializer.Serialize(logs);
                    File.WriteAllText(CalibrationLogPath, updatedJson);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLog($"记录校准日志失败: {ex.Message}");
                }
            }

            // 配置类
            public class TimeConfig
            {
                /// <summary>
                /// UTC+8 wall time at the base, paired with the device reading BaseRelativeDays and
                /// BaseRelativeSeconds taken at the same moment.
                /// </summary>
                public DateTime BaseBeijingTime { get; set; }
                public int BaseRelativeDays { get; set; }
                public int BaseRelativeSeconds { get; set; }
                /// <summary>
                /// Initialized so that a deserialized config without this property still has a list
                /// to add to.
                /// </summary>
                public List<CalibrationRecord> CalibrationRecords { get; set; } = new List<CalibrationRecord>();
            }

            // 校准记录类
            public class CalibrationRecord
            {
                /// <summary>
                /// One calibration: the device reading, the values predicted from the base at that
                /// moment, and the drift rate computed from them.
                /// </summary>
                public DateTime CalibrationTime { get; set; }
                public int DeviceRelativeDays { get; set; }
                public int DeviceRelativeSeconds { get; set; }
                public double CalculatedRelativeDays { get; set; }
                public double CalculatedRelativeSeconds { get; set; }
                public double DriftRate { get; set; }
            }
        }
    }
}
