/*
 * Declares the shared data shapes and small helpers used by the inverter edge program: value
 * holders that raise an event when their string changes, a helper that runs one shell command
 * through cmd.exe, plain structs that carry per-device and per-thread data, and a timer that can
 * carry an attached object. StatusClass and FaultClass share one pattern: a caller first stores a
 * payload in r2Data, then assigns MyValue, and only a differing string raises OnMyValueChanged
 * with that payload. The structs hold only fields, so copies share their arrays and lists but not
 * their scalar values.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Timers;
using Microsoft.Playwright;
using static InverterEdgeV32netcore.MethodLibrary;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Mail;
using Dec;
using System.Net.Http.Headers;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
         public partial class Program
        {
            /// <summary>
            /// 輔助檢查用之計時器與輔助類別
            /// </summary>
            public partial class ThreadStruct
            {
                private static bool _isFirstRun = true;
                private static MyTimer _auxTimer = null;
                /// <summary>
                /// Starts at DateTime.MinValue, so subtracting it from the current time gives a
                /// span far larger than any interval.
                /// </summary>
                private static DateTime _lastExecuteTime = DateTime.MinValue;
                /// <summary>
                /// Counts milliseconds if used as a System.Timers.Timer interval; it is public,
                /// static and not readonly, so any code can change it at run time.
                /// </summary>
                public static int Aux1CheckInterval = 600000;      // 十分鐘
            }

            /// <summary>
            /// Pairs a status string with a payload, announcing the payload to subscribers whenever
            /// the string changes.
            /// </summary>
            public class StatusClass
            {
                /// <summary>
                /// 事件:拿來給DataToEvent這個型別增加委派功用
                /// </summary> 
                /// 

                public DataToEvent r2Data;

                private string myValue;
                public string MyValue
                {
                    get { return myValue; }
                    //WhenMyValueChange會丟DataToEvent
                    set
                    {
                       
                            // The event fires before the new value is stored, so a handler that
                            // reads MyValue still sees the old string; equality is ordinal, so
                            // assigning the same text again, or null over null, raises nothing,
                            // while the first non-null value after null does.
                            if (value != myValue)
                            {
                                //屬性內定義呼叫內部方法(等於觸發)
                                WhenMyValueChange(r2Data);
                            }
                            myValue = value;
                        
                            
                      
                        
                        
                    }
                }

                public delegate void MyValueChanged(DataToEvent data);
                /// <summary>
                /// Handlers run synchronously inside the MyValue setter, so a handler that throws
                /// stops the assignment and myValue keeps its old value.
                /// </summary>
                public event MyValueChanged OnMyValueChanged;

                // 方法內呼叫委派
                private void WhenMyValueChange(DataToEvent data)
                {
                    // 如果事件不是null
                    if (OnMyValueChanged != null)
                    {
                        // 調用事件
                        OnMyValueChanged(data);
                    }
                }
            }

            /// <summary>
            /// 事件:拿來給ThreadParameterStruct[,]這個型別增加委派功用
            /// </summary> 
            public class FaultClass
            {

                /// <summary>
                /// Set this before assigning MyValue, because the setter sends whatever r2Data
                /// holds at that moment; the array reference is handed over as-is, so handlers see
                /// and can change the same arrays the owner holds.
                /// </summary>
                public ThreadParameterStruct[][] r2Data;

                private string myValue;
                public string MyValue
                {
                    get { return myValue; }
                    //WhenMyValueChange會丟structData
                    set
                    {
                       
                            // Same rule as StatusClass: a change is announced with the current
                            // r2Data before myValue is overwritten.
                            if (value != myValue)
                            {
                                //屬性內定義呼叫內部方法(等於觸發)
                                WhenMyValueChange(r2Data);
                            }
                            myValue = value;
                        
                            
                     
                        
                        
                    }
                    }

                    public delegate void MyValueChanged(ThreadParameterStruct[][] data);
                    /// <summary>
                    /// With no subscribers the setter only stores the value; a throwing handler
                    /// leaves myValue unchanged.
                    /// </summary>
                    public event MyValueChanged OnMyValueChanged;

                    // 方法內呼叫委派
                    private void WhenMyValueChange(ThreadParameterStruct[][] data)
                    {
                        // 如果事件不是null
                        if (OnMyValueChanged != null)
                        {
                            // 調用事件
                            OnMyValueChanged(data);
                        }
                    }
            }

            /// <summary>
            /// cmd command
            /// </summary>
            public class Cmd
            {
                /// <summary>
                /// Blocks the caller until cmd.exe has run the command and exited, and returns
                /// nothing about its output or result.
                /// </summary>
                public static void StartCmd(string workingDirectory, string command)
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "cmd.exe";
                    p.StartInfo.WorkingDirectory = workingDirectory; // 設置 cmd 命令窗口的工作目錄
                    p.StartInfo.UseShellExecute = false; // 是否使用操作系統shell啟動
                    p.StartInfo.RedirectStandardInput = true; // 接受來自調用程序的輸入資訊
                    p.StartInfo.RedirectStandardOutput = true; // 由調用程序獲取輸出資訊
                    p.StartInfo.RedirectStandardError = true; // 重定向標準錯誤輸出
                    p.StartInfo.CreateNoWindow = true; // 不顯示程序窗口
                    p.Start();//啟動程序

                    // The command goes to cmd's standard input as if typed, and the following exit
                    // makes cmd end afterwards; without it cmd would keep its output open and
                    // ReadToEnd would never return.
                    p.StandardInput.WriteLine(command);
                    p.StandardInput.WriteLine("exit");

                    // Output is read to the end but discarded. Standard error is drained in the
                    // background meanwhile, so a command that writes much to stderr cannot fill
                    // that pipe and stall the process.
                    p.BeginErrorReadLine();
                    p.StandardOutput.ReadToEnd();//從输出流取得命令執行結果  


                    // Close frees the process resources without reading an exit code, so the
                    // caller cannot tell whether the command succeeded.
                    p.Close(); p = null;
                }
            }

            /// <summary>
            /// 用來保存資料的暫時性結構
            /// </summary>
            public struct DataToEnventSQL
            {
                public string Devicename;
                public string Vectorname;
                public string VectorType;
                public bool Version;
                /// <summary>
                /// Untyped list, so readers must cast each item.
                /// </summary>
                public ArrayList DataToSQL;
                public string Controlvalid;
                public string Faultcode;
                public string Alarmcode;
                public string Status;
            }

            /// <summary>
            /// 用來保存資料的暫時性結構
            /// </summary>
            public struct DataToEvent
            {
                /// <summary>
                /// The struct is copied into each event handler call, but this list is shared, so
                /// changes made to its contents by one handler are visible to the others.
                /// </summary>
                public ArrayList DataToSQL;
                public string VectorType;
                public string r2status;

            }
        }

        #region 通訊與資料結構
        /// <summary>
        /// Being a struct, assigning it or storing it in an array element copies every field:
        /// string, int and bool fields become independent, while array and ArrayList fields still
        /// point to the same objects in both copies.
        /// </summary>
        public struct ThreadParameterStruct
        {
            public S7Struct Client;
            public ParameterStruct[] parameters;//0和7有值，所以要分開放
            public ParameterStruct[] CUparameters;//0和7有值，所以要分開放
            public SQLData insertdata;
            public string DeviceName;
            public string VectorName;
            public string VectorType;
            public string P505;
            public string[] P2000;
            public string r2;
            public string DCVoltage;
            public string[] TraceVectorType;
            public int[] TraceInverterNO;
            public int[] TraceNO;
            public string[] Trace2VectorType;
            public int[] Trace2InverterNO;
            public int[] Trace2NO;
            public int actualtracenumber;
            public int actualtrace2number;
            public int ThreadNumber;
            public string HostIP;
            public string SNnumber;
            public string r7843SNnumber;//孫悟空的SN就是CU的SN
            public string CUOperateTime;//CU運轉時間
            public string DeviceSerialNumber { get; set; }
            public string DeviceArticleNumber { get; set; }
            public TraceStruct trace1;//記錄斷電追蹤
            public TraceStruct trace2;//記錄斷電追蹤
            public bool traceon;//記錄斷電追蹤
            public bool dataon;//是否正在更新資料
            public bool NoSimotion;//記錄是否有連動
            /// <summary>
            /// Untyped lists; items come back as object and must be cast.
            /// </summary>
            public ArrayList invaidNO; // 0129
            public ArrayList OfflineNO; // 0129
            public bool NoAxis;
            public string MotorType { get; set; }
            public string MotorArticleNumber { get; set; }
            public string MotorSerialNumber { get; set; }
            public string CUinfo;
        }
        #endregion

        //新增計時器與輔助類別
        public class MyTimer : System.Timers.Timer
        {
            /// <summary>
            /// The interval is in milliseconds, as System.Timers.Timer expects, and the base
            /// constructor rejects zero or negative values with an ArgumentException; Tag lets code
            /// attach any object that an Elapsed handler can read back by casting the sender to
            /// MyTimer.
            /// </summary>
            public MyTimer(double interval) : base(interval)
            {
            }

            /// <summary>
            /// 方便使用的屬性
            /// </summary>
            public object Tag { get; set; }
        }

            /// <summary>
            /// 輔助用結構，用來記錄輔助執行計時時間
            /// </summary>
            public struct ThreadAuxSet
        {
            /// <summary>
            /// Jagged array, so the struct copy still refers to the same rows as the caller.
            /// </summary>
            public ThreadParameterStruct[][] DataToAux ;
            /// <summary>
            /// Plain integers with no range checks here; any limit on hour, minute and second must
            /// be kept by the code that fills them.
            /// </summary>
            public int hour;
            public int minute;
            public int second;
        }
    }
}
