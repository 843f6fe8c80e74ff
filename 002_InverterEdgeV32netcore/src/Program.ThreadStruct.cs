/*
 * Runs the service's background jobs from timer callbacks and threads that share the envent
 * signal. AuxThread1 is gated by the time since its last run. It checks the license, runs the
 * event, fault, fixed-parameter and cleanup tasks, then advances each device's trace axis. While
 * it works it holds envent reset, which parks each ThreadDefined loop at WaitOne. The one-argument
 * AuxThread2, AuxThread3 and AuxThread4 each start a MyTimer whose Elapsed event calls the
 * two-argument overload of the same name. ThreadCustomerDefined turns the user configuration into
 * per-group S7 read lists and starts one ThreadDefined thread per group, which reads, lays out and
 * publishes a 20-entry row each cycle.
 */
using Capacitor_V2._1;
using static InverterEdgeV32netcore.EventPublish;
using Newtonsoft.Json;
using Sharp7;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics.X86;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text.Json;
using System.Threading;
using System.Timers;
using static InverterEdgeV32netcore.MethodLibrary;
using static NPOI.HSSF.Util.HSSFColor;
using static NPOI.SS.Formula.Functions.Rows;
using static System.Net.WebRequestMethods;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            public partial class ThreadStruct
            {
                /// <summary>
                /// 辅助线程 1 - 改进版
                /// 记录事件；故障记录；固定参数读写；切换trace轴
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                public void AuxThread1(object sender, ElapsedEventArgs e)
                {
                    // The timer's Tag carries the ThreadAuxSet whose DataToAux array feeds every
                    // task below; the cast throws if sender is not a MyTimer.
                    MyTimer timer = (MyTimer)sender; // 先获取定时器对象
                    object timerTag = timer.Tag;     // 从定时器的Tag中获取ThreadAuxSet
                    ThreadAuxSet threadAuxSet = (ThreadAuxSet)timerTag;

                    // 安全获取变量  
                    // 计算当前时间参数
                    int hour = e.SignalTime.Hour;
                    int minute = e.SignalTime.Minute;
                    int second = e.SignalTime.Second;

                    // Every tick waits one second before any check, including ticks that return
                    // early below.
                    MethodLibrary.Delayms(1000);

                    // 安全检查
                    if (timer.Tag == null)
                    {
                        logger.WriteLog("timer.Tag为空，无法获取ThreadAuxSet");
                        return;
                    }

                    threadAuxSet = (ThreadAuxSet)timer.Tag;

                    // 使用时间戳确保间隔至少1小时
                    DateTime currentTime = e.SignalTime;
                    // Elapsed time is measured between timer signal times, not the current clock,
                    // so the one-second wait above does not shift the comparison.
                    TimeSpan timeSinceLastExecute = currentTime - _lastExecuteTime;

                    // 首次运行检查
                    if (_isFirstRun)
                    {
                        // The first tick only stores its signal time and returns, so the tasks
                        // first run on a later tick once the threshold below is met; _isFirstRun
                        // and _lastExecuteTime keep their values across ticks.
                        _lastExecuteTime = currentTime; // 初始化时间标记
                        _isFirstRun = false;
                        logger.WriteLog("首次运行，初始化时间标记，不执行任务");
                        return;
                    }

                    // The threshold is Aux1time less 180000 ms (three minutes), so a tick that
                    // arrives slightly early still qualifies; for example, if Aux1time were
                    // 3,600,000 ms, a tick 3,420,000 ms or more after the last run executes.
                    if (timeSinceLastExecute.TotalMilliseconds >= Aux1time-180000)
                    {
                        // Resetting envent parks every ThreadDefined recorder at its WaitOne, so
                        // user-defined recording pauses while this job runs; the finally block
                        // below sets it again.
                        envent.Reset();

                        MethodLibrary.Delayms(1000);

                        logger.WriteLog("辅助线程1开始执行 " + DateTime.Now.ToString("yyyy-MM-dd hh-mm-ss fff"));

                        // 更新上次执行时间
                        _lastExecuteTime = currentTime;

                        // _lastExecuteTime was updated before the try, so a run that throws still
                        // counts as a run and the next attempt waits for the full threshold.
                        try
                        {
                            MySQL.ReadDataFromSQL(SQLname, "licensekey");
                            logger.WriteLog("授权检测");
                            // Only a temporary license is re-validated here: CheckLicenseOK
                            // replaces LicenseStatus, while a permanent one is left unchanged.
                            if (LicenseStatus.TempLicesence)
                            {
                                logger.WriteLog("非永久授权");
                                LicenseStatus = CheckLisence.CheckLicenseOK(LogPath);
                            }
                            else
                            {
                                logger.WriteLog("永久授权");
                            }

                            // Either a passing check or the permanent flag enables the work below;
                            // otherwise the process-killing branch runs.
                            if (LicenseStatus.LicesenceOK || LicenseStatus.PermanentLicesence)
                            {
                                // DataToAux is read as data[j][0] for each device row below, and
                                // data[0][0] also carries OfflineNO, the configuration row indexes
                                // of offline devices.
                                ThreadParameterStruct[][] data = threadAuxSet.DataToAux;

                                // 记录事件
                                logger.WriteLog("事件记录");
                                // AuxEvent, FaultAlarmRecord, FixParameters and DelValidData run
                                // in this order on the same array; an exception in any of them
                                // skips the rest and the trace switching and lands in the catch
                                // below.
                                AuxEvent(data);

                                // 记录故障
                                logger.WriteLog("辅助1故障记录");
                                FaultAlarmRecord(data);

                                // 读写固定参数
                                logger.WriteLog("辅助1固定参数写入");
                                FixParameters(data);

                                // 删除无效数据
                                logger.WriteLog("删除无效数据");
                                DelValidData();

                                // 获取设备配置数据
                                DataTable dt = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfigKey);
                                if (data[0][0].OfflineNO.Count != 0)
                                {
                                    // Walking OfflineNO from its last entry back keeps earlier
                                    // indexes valid when the list is ascending, e.g. with [1, 3]
                                    // row 3 goes first, whereas removing row 1 first would shift
                                    // the old row 3 to index 2.
                                    for (int i = data[0][0].OfflineNO.Count - 1; i >= 0; i--) //倒序遍历离线设备
                                    {
                                        int index = (int)data[0][0].OfflineNO[i];
                                        // Indexes outside the table are skipped instead of
                                        // throwing.
                                        if (index >= 0 && index < dt.Rows.Count) // 边界检查
                                        {
                                            dt.Rows.RemoveAt(index); // 直接删除行
                                        }
                                    }
                                }
                                // Clone copies only the schema; the loop then imports every row
                                // whose column 1 is not the excluded controller type, so dt1 holds
                                // the devices that take part in trace switching.
                                DataTable dt1 = dt.Clone();

                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    if (dt.Rows[i][1].ToString() != "Simotion")
                                    {
                                        dt1.ImportRow(dt.Rows[i]);
                                    }
                                }
                                // 309更改为循环读，按上次的时间差判断切换trace
                                logger.WriteLog("切换trace轴");
                                int[] vectorChange = new int[(int)dt1.Rows.Count]; // 切换trace变量
                                if (dt1 != null)
                                {
                                    // 自增
                                    for (int j = 0; j < dt1.Rows.Count; j++)
                                    {
                                        if (data[j][0].trace1.VectorType.ToString() == "S120MM")
                                        {
                                            vectorChange[j]++;
                                        }
                                    }
                                    //trace自定义
                                    string[] VectorName1 = new string[dt1.Rows.Count];
                                    string[] VectorName2 = new string[dt1.Rows.Count];
                                    string[] VectorRoll_slow = new string[dt1.Rows.Count];
                                    // From here row j of dt1 is paired with data[j], so data must
                                    // have at least as many entries as dt1 has rows, in the same
                                    // order.
                                    for (int j = 0; j < dt1.Rows.Count; j++)
                                    {
                                        // Column 16 is compared as text: any value other than the
                                        // exact lowercase false, including False or an empty
                                        // string, turns trace setting on for this device.
                                        if (dt1.Rows[j][16].ToString() != "false")
                                        {
                                            VectorName1[j] = dt1.Rows[j][12].ToString(); //自定义vector名称
                                            VectorName2[j] = dt1.Rows[j][13].ToString(); //自定义vector名称
                                            VectorRoll_slow[j] = dt1.Rows[j][14].ToString(); //自定义vector速度
                                            // A name of roll or empty means rotate: Auxnumber[j]
                                            // advances by one per run and wraps to 0 when it
                                            // reaches the trace-1 inverter count, e.g. with 3
                                            // entries it goes 1, 2, 0, 1; with an empty
                                            // TraceInverterNo it is not wrapped.
                                            if (VectorName1[j] == "roll" || VectorName1[j] == "")
                                            {
                                                Auxnumber[j]++; //1轴自动运行自增
                                                if (data[j][0].trace1.TraceInverterNo.Count != 0)
                                                {

                                                    if (Auxnumber[j] < data[j][0].trace1.TraceInverterNo.Count)
                                                    {
                                                        // 保持原有变化
                                                        Auxnumber[j] = Auxnumber[j];
                                                    }
                                                    else
                                                    {
                                                        // 重置计数器
                                                        Auxnumber[j] = 0;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Any other name selects the trace-1 vector with
                                                // exactly that name: its index becomes both
                                                // TraceByCustomer and Auxnumber[j], and if no name
                                                // matches, Auxnumber[j] keeps its previous value.
                                                for (int i = 0; i < data[j][0].trace1.VectorName.Count; i++)
                                                {
                                                    if (data[j][0].trace1.VectorName[i].ToString() == VectorName1[j])
                                                    {
                                                        data[j][0].trace1.TraceByCustomer = i;
                                                        Auxnumber[j] = i;
                                                        break;
                                                    }
                                                }
                                            }

                                            // The second axis follows the same rotate-or-select
                                            // rule, using Auxnumber2 and the trace2 lists.
                                            if (VectorName2[j] == "roll" || VectorName2[j] == "")
                                            {
                                                Auxnumber2[j]++; //2轴自动运行自增
                                                if (data[j][0].trace2.TraceInverterNo.Count != 0)
                                                {
                                                    if (Auxnumber2[j] < data[j][0].trace2.TraceInverterNo.Count)
                                                    {
                                                        // 保持原有变化
                                                        Auxnumber2[j] = Auxnumber2[j];
                                                    }
                                                    else
                                                    {
                                                        // 重置计数器
                                                        Auxnumber2[j] = 0;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                for (int i = 0; i < data[j][0].trace2.VectorName.Count; i++)
                                                {
                                                    if (data[j][0].trace2.VectorName[i].ToString() == VectorName2[j])
                                                    {
                                                        data[j][0].trace2.TraceByCustomer = i;
                                                        Auxnumber2[j] = i;
                                                        break;
                                                    }
                                                }
                                            }

                                            // The same Auxnumber[j] indexes VectorName, VectorType
                                            // and TraceInverterNo, so all three trace-1 lists need
                                            // an entry at that index; a shorter list throws and
                                            // ends this run in the catch.
                                            logger.WriteLog("trace设置," + Auxnumber[j].ToString() + "," + data[j][0].trace1.VectorName[Auxnumber[j]].ToString());
                                            // Trace1Active receives the trace-1 S7 client, the
                                            // selected inverter number narrowed to Int16, that
                                            // entry's vector type and name, and the device's
                                            // HostIP and CUinfo.
                                            Trace1Active(data[j][0].trace1.TraceS7Client, Convert.ToInt16(data[j][0].trace1.TraceInverterNo[Auxnumber[j]]), data[j][0].trace1.VectorType[Auxnumber[j]].ToString(), data[j][0].trace1.VectorName[Auxnumber[j]].ToString(), data[j][0].HostIP, data[j][0].CUinfo);

                                            // Trace 2 is only set when the selected trace-1 vector
                                            // has the type tested here; it uses the separately
                                            // rotated Auxnumber2[j] and the speed text from column
                                            // 14.
                                            if (data[j][0].trace1.VectorType[Auxnumber[j]].ToString() == "S120MM")
                                            {
                                                Trace2Active(data[j][0].trace2.TraceS7Client, Convert.ToInt16(data[j][0].trace2.TraceInverterNo[Auxnumber2[j]]), data[j][0].trace2.VectorType[Auxnumber2[j]].ToString(), VectorRoll_slow[j]);
                                                logger.WriteLog("trace2设置，" + Auxnumber2[j].ToString() + "," + data[j][0].trace2.VectorName[Auxnumber2[j]].ToString()
                                                    + "，自定义速度：" + VectorRoll_slow[j]);

                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    logger.WriteLog("请检查配置数据库");
                                }
                                // envent stays reset for five more seconds after the trace
                                // settings before the recorders are released.
                                MethodLibrary.Delayms(5000);
                                envent.Set();

                            }
                            else
                            {
                                logger.WriteLog("授权不正确");

                                // 查找名称包含程序名的进程
                                foreach (var process in Process.GetProcesses().Where(p =>
                                {
                                    // The filter matches any process whose name contains the
                                    // program's name string, ignoring case, so this process is
                                    // among those killed if its own name contains it; a process
                                    // whose name cannot be read is skipped.
                                    try
                                    {
                                        // 检查进程名是否包含特定字符串（不区分大小写）
                                        return !string.IsNullOrEmpty(p.ProcessName) &&
                                               p.ProcessName.Contains("InverterEdge", StringComparison.OrdinalIgnoreCase);
                                    }
                                    catch
                                    {
                                        // 忽略无法访问的进程（如系统进程）
                                        return false;
                                    }
                                }).ToList())
                                {
                                    // Each match is killed separately; a failed Kill is logged and
                                    // the loop moves on, and the Process object is disposed either
                                    // way.
                                    try
                                    {
                                        try
                                        {
                                            // 终止进程
                                            process.Kill();
                                            logger.WriteLog($"已杀死进程 {process.ProcessName} (ID:{process.Id})");
                                        }
                                        catch (Exception ex)
                                        {
                                            // 记录可能的错误
                                            logger.WriteLog("杀死进程失败：" + ex.Message);
                                        }
                                    }
                                    finally
                                    {
                                        // 释放资源
                                        process.Dispose();
                                    }
                                }

                            }

                            logger.WriteLog("辅助线程1结束");
                            envent.Set();


                        }
                        catch (Exception ex)
                        {
                            logger.WriteLog(ex.ToString() + "辅助线程1错误");
                            // After an error the gate stays closed for five more seconds before
                            // being set.
                            System.Threading.Thread.Sleep(5000);
                            envent.Set();
                        }
                        finally
                        {
                            // The finally block sets envent on every exit from the try, including
                            // an exception, so every run that reaches the try releases the
                            // recorder threads.
                            envent.Set();
                        }
                    }
                }

                /// <summary>
                /// 辅助线程2为周期创建月份表格
                /// </summary>
                /// <param name="sender"></param>
                public void AuxThread2(object sender)
                {
                    // The passed object goes into the new timer's Tag, and the two-argument
                    // AuxThread2 is attached to Elapsed so it runs at the Aux2time interval; the
                    // handler is attached after Start.
                    MyTimer myTimer = new MyTimer(1);
                    myTimer.Tag = sender;
                    myTimer.Enabled = true;//使用 Start() 方法启动 
                    myTimer.Interval = Aux2time;
                    myTimer.Start();
                    myTimer.Elapsed += new ElapsedEventHandler(AuxThread2);

                }
                /// <summary>
                /// 创建新表格
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                public void AuxThread2(object sender, ElapsedEventArgs e)
                {

                    logger.WriteLog("进入辅助线程2");
                    Stopwatch stopWatch = Stopwatch.StartNew();
                    try
                    {
                        var now = DateTime.Now;//当前时间
                        now = now.ToLocalTime();
                        // Works out the next month's table suffix from "yyyy_MM_dd".
                        // Substring(5,2) is the month. For example, "2024_05_10" gives month 5,
                        // and the suffix becomes "2024_" + "06" = "2024_06"; in December it is
                        // January of the next year, "2025_01".
                        var today = now.ToString("yyyy_MM_dd");
                        var Nextmonth = Convert.ToInt32(today.Substring(5, 2)) + 1;
                        string nextmonthUpdate = "0";
                        if (Nextmonth <= 12)
                        {
                            nextmonthUpdate = today.Substring(0, 5) + Nextmonth.ToString("00");
                        }
                        else                        {
                            nextmonthUpdate = (Convert.ToInt32(today.Substring(0, 4)) + 1).ToString() + "_01";
                        }

                        //搜索sq数据库是否存在，不存在则添加
                        if (!MySQL.GetAllTableName(SQLname, SQLRealDataSheetName + nextmonthUpdate).ContainSheetName)
                        {
                            // Only next month's real-data table is probed; when it is missing,
                            // CreatNewTableOneYear is called for all nine base names, including
                            // the user-defined table that ThreadDefined writes to.
                            MySQL.CreatNewTableOneYear(SQLRealDataSheetName);
                            MySQL.CreatNewTableOneYear(SQLRealData_ALMSheetName);
                            MySQL.CreatNewTableOneYear(SQLRealData_BLMSheetName);
                            MySQL.CreatNewTableOneYear(SQLRealData_CUSheetName);
                            MySQL.CreatNewTableOneYear(SQLRealData_SLMSheetName);
                            MySQL.CreatNewTableOneYear(SQLUserDefined);
                            MySQL.CreatNewTableOneYear(SQLInfeedFaultSheetName);
                            MySQL.CreatNewTableOneYear(SQLinverterFaultSheetName);
                            MySQL.CreatNewTableOneYear(SQLEventDataSheetName);
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.WriteLog("添加月份表格有误" + ex.ToString());
                    }
                }
                /// <summary>
                /// 辅助线程3为整理表格
                /// </summary>
                /// <param name="sender"></param>
                public void AuxThread3(object sender)
                {
                    // Same timer pattern as AuxThread2, at the Aux3time interval, driving Backup
                    // through the overload below.
                    MyTimer myTimer = new MyTimer(1);
                    myTimer.Tag = sender;
                    myTimer.Enabled = true;//使用 Start() 方法启动 
                    myTimer.Interval = Aux3time;//数据库备份 
                    myTimer.Start();
                    myTimer.Elapsed += new ElapsedEventHandler(AuxThread3);
                }
                /// <summary>
                /// 辅助线程3为建立表格
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                public void AuxThread3(object sender, ElapsedEventArgs e)
                {
                    logger.WriteLog("进入辅助线程3，建立数据表格");
                    Stopwatch stopWatch = Stopwatch.StartNew();
                    // Backup runs synchronously inside the timer callback, and the time it takes
                    // is logged in milliseconds.
                    Backup();
                    stopWatch.Stop();
                    logger.WriteLog("建立数据表格时间" + stopWatch.ElapsedMilliseconds.ToString());
                }
                /// <summary>
                /// 独立数据记录采集
                /// </summary>
                /// <param name="sender"></param>
                public void AuxThread4(object sender)
                {
                    MyTimer myTimer = new MyTimer(1);
                    myTimer.Tag = sender;
                    myTimer.Enabled = true;//使用 Start() 方法启动 
                    // The interval is 20 * 60 * 1000.0 * 6 = 7,200,000, which is 120 minutes
                    // expressed in milliseconds.
                    myTimer.Interval = 20 * 60 * 1000.0 * 6;
                    myTimer.Start();
                    myTimer.Elapsed += new ElapsedEventHandler(AuxThread4);
                }
                /// <summary>
                /// 数据记录采集
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                public void AuxThread4(object sender, ElapsedEventArgs e)
                {
                    // The second row (index 1) of the protocol settings controls MQTT recording:
                    // column 2 must read exactly 1, and the table needs at least two rows or the
                    // indexer throws inside this callback.
                    var protocolTable = MySQL.ReadDataFromSQL(SQLname, DataInterface.SQLprotocolSet);
                    if (protocolTable.Rows[1][2].ToString() == "1")
                    {
                        WriteDatarecordByMQTT();
                    }
                }

                #region 自定义数据记录
                /// <summary>
                /// 创建记录线程
                /// </summary>
                /// <param name="data">数据：类型ThreadAuxSet</param>
                public void ThreadCustomerDefined(Object data)
                {

                    MyTimer myTimer = new MyTimer(1);
                    myTimer.Enabled = true;//使用 Start() 方法启动 
                    myTimer.AutoReset = true;//系统循环执行
                    myTimer.Start();

                    ThreadParameterStruct[][] Data = ((ThreadAuxSet)data).DataToAux;

                    DataTable SQLUserConfigData = MySQL.ReadDataFromSQL(SQLname, SQLUserConfig);

                    DataView DataViewSQLUserGroup = new DataView(SQLUserConfigData);

                    DataTable dt_All = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfigKey);
                    // Offline rows are removed from the device table in the same reverse order as
                    // in AuxThread1, before CU addresses are looked up in it.
                    if (Data[0][0].OfflineNO.Count != 0)
                    {
                        for (int i = Data[0][0].OfflineNO.Count - 1; i >= 0; i--) //倒序遍历离线设备
                        {
                            int index = (int)Data[0][0].OfflineNO[i];
                            if (index >= 0 && index < dt_All.Rows.Count) // 边界检查
                            {
                                dt_All.Rows.RemoveAt(index); // 直接删除行
                            }
                        }
                    }
                    List<string> strings = new List<string>();
                    List<string> stringsIP = new List<string>();
                    ArrayList array = new ArrayList();
                    DataToProtocolStruct DataToMySQLStruc = new DataToProtocolStruct();
                    // With an empty user configuration nothing is built and no recorder thread
                    // starts.
                    if (SQLUserConfigData.Rows.Count != 0)
                    {
                        try
                        {
                            // Distinct pairs of device name and inverter name become the groups;
                            // each group gets one UserDefinedStruct and later its own recorder
                            // thread.
                            var groups = DataViewSQLUserGroup.ToTable(true, new String[] { "设备名称", "变频器名称" });
                            UserDefinedStruct[] userDefinedStruct = new UserDefinedStruct[groups.Rows.Count]; //SQLUserGroup分组后共有几组，几个double数组
                            ReadWriteResult[][] result = new ReadWriteResult[groups.Rows.Count][];
                            for (int i = 0; i < groups.Rows.Count; i++)
                            {
                                List<string> strings1 = new List<string>();
                                userDefinedStruct[i].DeviceName = groups.Rows[i][0].ToString(); //SQLUserGroup表格中，设备名称
                                userDefinedStruct[i].VectorName = groups.Rows[i][1].ToString(); //SQLUserGroup表格中，VectorName名称

                                //搜索分组后组数总共多少
                                for (int h = 0; h < SQLUserConfigData.Rows.Count; h++)
                                {
                                    // Columns 1 and 2 of the raw rows are matched against the
                                    // group's device and vector names, so they must hold the same
                                    // values as the two grouping columns; column 5 names the CU.
                                    if (
                                         userDefinedStruct[i].DeviceName == SQLUserConfigData.Rows[h][1].ToString()
                                        && userDefinedStruct[i].VectorName == SQLUserConfigData.Rows[h][2].ToString()
                                        )
                                    {
                                        strings1.Add(SQLUserConfigData.Rows[h][5].ToString()); //找到同一设备名称和VectorName的CU，存在strings1中
                                    }
                                }
                                // Distinct keeps one entry per CU, so a CU listed on several
                                // parameter rows gets a single UserCU slot and a single client.
                                strings1 = strings1.Distinct().ToList();
                                userDefinedStruct[i].UserCU = new UserParameters[strings1.Count]; //找到了设备和VectorName相同的CU
                                int[] userDefinedStructCount = new int[strings1.Count]; //找到了设备和VectorName相同的CU

                                for (int j = 0; j < strings1.Count; j++) //对strings1进行遍历，遍历叠加重复的,cu的名称
                                {
                                    // Each CU slot gets its own new S7Client plus the
                                    // multi-variable helpers bound to it, so no two CU slots share
                                    // a client.
                                    userDefinedStruct[i].UserCU[j].UserS7Client.client = new S7Client();
                                    userDefinedStruct[i].UserCU[j].UserS7Client.s7multivar = new S7MultiVar(userDefinedStruct[i].UserCU[j].UserS7Client.client);
                                    userDefinedStruct[i].UserCU[j].UserS7Client.s7Drvmutivar = new S7DrvMultiVar(userDefinedStruct[i].UserCU[j].UserS7Client.client);
                                    userDefinedStruct[i].UserCU[j].CUName = strings1[j].ToString(); //遍历叠加重复的,cu的名称

                                    for (int g = 0; g < dt_All.Rows.Count; g++)
                                    {

                                        // The CU is found by name in column 3 of the device table;
                                        // column 2 is trimmed and cut at the first ':' so text
                                        // like host:port yields host, and ConnectTo uses rack 0,
                                        // slot 0. Several matches connect in turn; with no match
                                        // CUIP stays unset and nothing connects.
                                        if (strings1[j] == dt_All.Rows[g][3].ToString()) //在所有信息中找到了cu信息dt
                                        {
                                            userDefinedStruct[i].UserCU[j].CUIP = dt_All.Rows[g][2].ToString().Trim().Split(':')[0]; //dt中的cuIP
                                            userDefinedStruct[i].UserCU[j].UserS7Client.client.ConnectTo(userDefinedStruct[i].UserCU[j].CUIP, 0, 0);
                                        }
                                    }

                                    UserDefindParameters userDefindParameters = new UserDefindParameters();
                                    userDefindParameters.parameterNo = new List<string>(); //2761
                                    userDefindParameters.InverterNO = new List<int>(); //1
                                    userDefindParameters.parameterIndex = new List<int>(); //1： 单台变频器只有1条DataRecord份
                                    userDefindParameters.parameterDataType = new List<string>(); //数据类型
                                    userDefindParameters.IsBool = new List<bool>(); //是否为bool
                                    userDefindParameters.BoolBit = new List<int>(); //bool位

                                    // Parameter rows are collected in table order; the six lists
                                    // stay in step because each matching row adds one entry to
                                    // each list, including one from every type case.
                                    for (int h = 0; h < SQLUserConfigData.Rows.Count; h++) //SQLUserConfigData表格中找到了该VectorName的该CU的所有参数加入
                                    {
                                        if (userDefinedStruct[i].VectorName == SQLUserConfigData.Rows[h][2].ToString()
                                        && userDefinedStruct[i].DeviceName == SQLUserConfigData.Rows[h][1].ToString()
                                        && userDefinedStruct[i].UserCU[j].CUName == SQLUserConfigData.Rows[h][5].ToString())
                                        {
                                            userDefindParameters.parameterNo.Add(SQLUserConfigData.Rows[h][7].ToString()); //2761
                                            // Columns 6 and 8 go through Convert.ToInt16, so a
                                            // value outside the Int16 range throws
                                            // OverflowException, which the outer catch logs, and
                                            // then no recorder thread is started at all.
                                            userDefindParameters.InverterNO.Add((int)Convert.ToInt16(SQLUserConfigData.Rows[h][6])); //1
                                            userDefindParameters.parameterIndex.Add((int)Convert.ToInt16(SQLUserConfigData.Rows[h][8])); //1： 单台变频器只有1条DataRecord
                                            // Column 9 maps the configured type to a read type:
                                            // signed 8 and 16 bit to i16, unsigned 8 and 16 bit to
                                            // u16, Int32 to i32, Uint32 to u32 and Float to float;
                                            // Bool reads a u16 word and keeps the bit number from
                                            // column 11, and unknown names fall back to u16 with a
                                            // log line.
                                            switch (SQLUserConfigData.Rows[h][9].ToString())
                                            {
                                                case "Float":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("float");
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        break;
                                                    }

                                                case "Int8":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("i16");
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        break;
                                                    }

                                                case "Int16":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("i16");
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        break;
                                                    }

                                                case "Int32":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("i32");
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        break;
                                                    }

                                                case "Uint8":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("u16");
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        break;
                                                    }

                                                case "Uint16":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("u16");
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        break;
                                                    }

                                                case "Uint32":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("u32");
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        break;
                                                    }

                                                case "Bool":
                                                    {
                                                        userDefindParameters.parameterDataType.Add("u16");
                                                        userDefindParameters.IsBool.Add(true);
                                                        userDefindParameters.BoolBit.Add(Convert.ToInt32(SQLUserConfigData.Rows[h][11])); //bool位
                                                        break;
                                                    }

                                                default:
                                                    {
                                                        userDefindParameters.parameterDataType.Add("u16"); //默认为u16
                                                        userDefindParameters.IsBool.Add(false);
                                                        userDefindParameters.BoolBit.Add(0);
                                                        logger.WriteLog("数据类型不对:" + SQLUserConfigData.Rows[h][9].ToString());
                                                        break;
                                                    }
                                            }
                                        }
                                    }
                                    //搜索出了数据和param写入内存
                                    userDefinedStruct[i].UserCU[j].parameters = new ParameterStruct[userDefindParameters.parameterNo.Count];

                                    for (int g = 0; g < userDefindParameters.parameterNo.Count; g++)//搜索出了数据和param写入内存
                                    {
                                        userDefinedStruct[i].UserCU[j].parameters[g].ParameterNo = userDefindParameters.parameterNo[g];
                                        userDefinedStruct[i].UserCU[j].parameters[g].ParameterIndex = userDefindParameters.parameterIndex[g];
                                        userDefinedStruct[i].UserCU[j].parameters[g].InverterNo = userDefindParameters.InverterNO[g];
                                        userDefinedStruct[i].UserCU[j].parameters[g].ParameterDataType = userDefindParameters.parameterDataType[g];
                                        if (userDefindParameters.IsBool[g])
                                        {
                                            userDefinedStruct[i].UserCU[j].parameters[g].IsBool = true;
                                            userDefinedStruct[i].UserCU[j].parameters[g].BitBool = userDefindParameters.BoolBit[g];
                                        }
                                    }
                                }
                            }
                            // One thread per group runs ThreadDefined on a fresh ThreadStruct
                            // instance, with that group's UserDefinedStruct as the start argument;
                            // ThreadDefined loops without end.
                            ParameterizedThreadStart[] threadStarts = new ParameterizedThreadStart[userDefinedStruct.Count()];
                            Thread[] threads = new Thread[userDefinedStruct.Count()];//分多少线程
                            ThreadStruct threadStruct = new ThreadStruct();
                            for (int j = 0; j < userDefinedStruct.Count(); j++)
                            {
                                threadStarts[j] = new ParameterizedThreadStart(threadStruct.ThreadDefined);
                                threads[j] = new Thread(threadStarts[j]);
                                threads[j].Start(userDefinedStruct[j]);
                            }
                        }
                        catch (Exception ex)
                        {

                            logger.WriteLog("获取自定义数据失败" + ex?.ToString());
                        }

                    }

                }

                /// <summary>
                /// 创建记录线程
                /// </summary>
                /// <param name="sender"></param>
                //变频器层级
                public void ThreadDefined(object sender)
                {

                    UserDefinedStruct userDefinedStruct = new UserDefinedStruct();
                    userDefinedStruct = (UserDefinedStruct)sender;
                    // Setting envent on entry lets the first WaitOne pass.
                    envent.Set();//允许读取

                    while (true)
                    {
                        // The loop blocks here while AuxThread1 holds envent reset; once it is
                        // set, each cycle also waits 400 ms before reading.
                        envent.WaitOne(); //如果没有信号则阻塞，仿佛世界静止
                        MethodLibrary.Delayms(400);

                        ReadWriteResult[] result = new ReadWriteResult[userDefinedStruct.UserCU.Count()];
                        DataToProtocolStruct Data = new DataToProtocolStruct();
                        result = new ReadWriteResult[userDefinedStruct.UserCU.Count()];

                        ArrayList DataForMySQL = new ArrayList();
                        // Row layout: entries 0 to 3 are device name, vector name, date and time,
                        // numeric values follow up to entry 11, and bool bits fill entries 12 to
                        // 19.
                        DataForMySQL.Add(userDefinedStruct.DeviceName);
                        DataForMySQL.Add(userDefinedStruct.VectorName);

                        var time = DateTime.Now;
                        time = time.ToLocalTime();
                        // The invariant culture keeps '/' as a literal separator, giving
                        // yyyy/MM/dd, which the table name below relies on.
                        var date = time.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                        DataForMySQL.Add(date);
                        // The time text is HH:mm:ss, a space, the millisecond count without zero
                        // padding, then ms, e.g. 14:03:07 52ms.
                        DataForMySQL.Add(string.Format("{0:HH:mm:ss}", System.DateTime.Now.ToLocalTime()) + " " + System.DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                        //获取数据
                        for (int j = 0; j < userDefinedStruct.UserCU.Count(); j++) //先遍历cu个数
                        {
                            result[j] = new ReadWriteResult();
                            // All of a CU's parameters are read in one call, and index i of
                            // Readresult is paired with parameters[i] in both loops below.
                            result[j] = ReadInverterParameterwithIndexbyS7(userDefinedStruct.UserCU[j].UserS7Client, userDefinedStruct.UserCU[j].parameters);
                            // A CU whose read fails adds "0" for each of its values, so the values
                            // after it keep their columns.
                            if (result[j].success)
                            {
                                for (int i = 0; i < result[j].Readresult.Count(); i++) //i为参数个数
                                {
                                    if (!userDefinedStruct.UserCU[j].parameters[i].IsBool)  //整数存为整数，Bool后续添加
                                    {
                                        DataForMySQL.Add(result[j].Readresult[i]);
                                    }
                                }
                            }
                            else
                            {
                                DataForMySQL.AddRange(userDefinedStruct.UserCU[j].parameters.Where(p => !p.IsBool).Select(p => "0").ToArray());
                            }
                        }

                        //补全12个0
                        int numericPadding = 12 - DataForMySQL.Count;
                        // Pads to 12 entries: 4 header entries plus 3 numeric values make 7, so 5
                        // zeros are added; more than 8 numeric values make the count negative, no
                        // zeros are added, and the bool bits start later.
                        for (int i = 0; i < numericPadding; i++)
                        {
                            DataForMySQL.Add("0");
                        }

                        //整理bool参数存储
                        for (int j = 0; j < userDefinedStruct.UserCU.Count(); j++) //先遍历cu个数
                        {
                            for (int i = 0; i < result[j].Readresult.Count(); i++) //i为参数个数
                            {
                                if (userDefinedStruct.UserCU[j].parameters[i].IsBool)
                                {
                                    // Only Bool parameters are emitted here, each as its
                                    // configured bit of the reading converted to Int32, in CU
                                    // order and then parameter order.
                                    int bitValue = MethodLibrary.GetbitValue(Convert.ToInt32(result[j].Readresult[i]), userDefinedStruct.UserCU[j].parameters[i].BitBool);
                                    DataForMySQL.Add(bitValue.ToString());
                                }
                            }
                        }

                        //补全20个0
                        int boolPadding = 20 - DataForMySQL.Count;
                        // Pads to 20 entries, e.g. 12 entries plus 2 bits make 14, so 6 zeros
                        // follow; with a full numeric block there is room for 8 bits.
                        for (int i = 0; i < boolPadding; i++)
                        {
                            DataForMySQL.Add("0");
                        }

                        Data.SQLname = SQLname;
                        // The table name is SQLUserDefined plus yyyy_MM, taken from the first
                        // seven characters of the date with '/' replaced by '_', which matches the
                        // monthly suffix that AuxThread2 prepares.
                        Data.SQLTableName = SQLUserDefined + date.Substring(0, 7).Replace(@"/", @"_");
                        Data.DatatoMySQL = DataForMySQL;
                        Data.Update = false;
                        Data.DeviceName = DataForMySQL[0].ToString();
                        Data.InverterName = DataForMySQL[1].ToString();
                        // The row goes to EventPublish.DataToProtocols with the target database
                        // and table, and with device and inverter names taken from entries 0 and
                        // 1.
                        EventPublish.DataToProtocols(Data);
                        DataForMySQL.Clear();
                    }

                }
                /// <summary>
                /// 创建备份表格
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                public void ThreadCustomerDefinedBackup(object sender, ElapsedEventArgs e)
                {
                    var time = ((MyTimer)sender).Tag;
                    int hour = e.SignalTime.Hour;
                    int minute = e.SignalTime.Minute;
                    int second = e.SignalTime.Second;

                    if (hour == 0 && minute == 0)
                    {
                    }
                }
                /// <summary>
                /// 判断是否让数据记录到新的表格
                /// </summary>
                public static void IsBackupUserDefined()
                {

                    string DateForMySQL;
                    var tempData = DateTime.Now;
                    tempData = tempData.ToLocalTime();
                    // currentMonth has the form yyyy/MM, built by cutting yyyy-MM-dd to seven
                    // characters and swapping '-' for '/', for comparison with the value
                    // GetDateForSendRealdatarecord returns.
                    var currentMonth = tempData.ToString("yyyy-MM-dd").Substring(0, 7).Replace(@"-", @"/");


                    DateForMySQL = MySQL.GetDateForSendRealdatarecord(SQLname, SQLUserDefined);


                    if (currentMonth != DateForMySQL)
                    {
                    }

                }
                #endregion

                #region 电容辅助
                public void AuxThreadCapacitor(object send)
                {
                    
                    logger.WriteLog("电容辅助线程");
                    try
                    {
                        // Any exception from creating or running the capacitor entry point is
                        // logged here and does not reach the caller.
                        capacitor_alone_dll.Capacitor capacitor = new capacitor_alone_dll.Capacitor();
                        capacitor.Main_entry();
                    }
                    catch (Exception ex)
                    {
                        logger.WriteLog("电容："+ex?.ToString());
                    }
                }
                #endregion

                #region 试用线程
                /// <summary>
                /// try用的定时器
                /// </summary>
                /// <param name="sender"></param>
                public void AuxThreadTry(object sender)
                {
                    // The timer starts at tryinterval with the ThreadAuxSet as Tag, but its
                    // Elapsed handler AuxTry is attached only when the stored trial count is 30 or
                    // less.
                    MyTimer myTimer = new MyTimer(1);
                    myTimer.Tag = sender;
                    ThreadAuxSet threadAuxSet = (ThreadAuxSet)sender;
                    myTimer.Enabled = true;//使用 Start() 方法启动 
                    myTimer.Interval = tryinterval;
                    myTimer.Start();

                    int trytime = 0;
                    EventPublish.DataToProtocolStruct DataToMySQLStruc = new DataToProtocolStruct();
                    DataToMySQLStruc.SQLname = SQLname;
                    DataToMySQLStruc.Update = true;
                    DataToMySQLStruc.SQLTableName = "trylicense";
                    DataToMySQLStruc.DatatoMySQL = new ArrayList();
                    try
                    {
                        // Row 0, column 2 of the trylicense table holds the trial count; if
                        // reading it or converting it to Int16 throws, only the error is logged
                        // and AuxTry is never attached.
                        trytime = Convert.ToInt16(MySQL.ReadDataFromSQL(SQLname, "trylicense").Rows[0][2]);
                        logger.WriteLog("读到的试用时长" + trytime.ToString());
                        // Above 30, e.g. 31, the row is rewritten with 0 and the count, trylicense
                        // is cleared, the executable in the application base directory is started
                        // minimized, and the current process is killed.
                        if (trytime > 30)
                        {
                            DataToMySQLStruc.DatatoMySQL.Add("0");
                            DataToMySQLStruc.DatatoMySQL.Add(trytime);
                            MySQL.UpdateTryDataToMysql(SQLname, "trylicense", DataToMySQLStruc.DatatoMySQL);
                            trylicense = false;
                            logger.WriteLog("试用期结束，请购买正式版本");
                            Process.Start(new ProcessStartInfo()
                            {
                                FileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe",
                                Arguments = "", //启动参数
                                WindowStyle = ProcessWindowStyle.Minimized,
                            });
                            Process.GetCurrentProcess().Kill();
                        }
                        else
                        {
                            myTimer.Elapsed += new ElapsedEventHandler(AuxTry);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.WriteLog("测试线程出错。" + ex?.ToString());
                    }
                }
                #endregion
            }
        }
    }
}
