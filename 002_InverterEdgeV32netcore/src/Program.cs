/*
 * Starts one reader thread per group of configured inverter connections and six auxiliary threads,
 * then loops forever on the calling thread, polling a configuration flag in the database and
 * restarting the process when the flag is set. The trace methods configure and read back an
 * inverter trace over S7 parameter access. Trace1Active writes a reset, trigger words, settings
 * and a control word, and then judges success only from p4705. RecordInverterFaultTriggerTraceData
 * reads one sample index per request and publishes each row through EventPublish.
 * RecordInverterFaultTriggerTraceDataByAll reads parameters 4740–4747 as whole blocks through
 * ReadInverterParameterMaxbyS7Single and writes all rows in one batch to a monthly table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using static InverterEdgeV32netcore.MethodLibrary;
using InverterEdgeV32netcore;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// 线程处理部分
            /// </summary>
            /// <param name="hour"></param>
            /// <param name="minute"></param>
            /// <param name="second"></param>
            public static void Thread(int hour, int minute, int second)
            {
                // Compacts every group in place before any thread starts. Only entries whose
                // VectorName is exactly "" are dropped; a null VectorName is not equal to "" and
                // is kept.
                for (int i = 0; i < DataToThread.Length; i++)
                {
                    List<ThreadParameterStruct> conndevice = new List<ThreadParameterStruct>();
                    for (int j = 0; j < DataToThread[i].Length; j++)
                    {
                        if (DataToThread[i][j].VectorName != "")
                        {
                            conndevice.Add(DataToThread[i][j]);
                        }
                    }
                    // Replaces the inner array with the compacted one, so later indexes in the
                    // group shift down. Every later loop over DataToThread, including the
                    // disconnect loop, sees only the kept entries.
                    DataToThread[i] = conndevice.ToArray();

                }
                #region 线程部分
                /// <summary>
                /// 辅助线程参数
                /// </summary>
                ThreadAuxSet threadAuxStruct = new ThreadAuxSet();
                // The hour, minute and second passed to Thread travel only through this object,
                // which is handed to each of the six auxiliary threads.
                threadAuxStruct.hour = hour;
                threadAuxStruct.minute = minute;
                threadAuxStruct.second = second;
                /// <summary>
                /// 创建线程
                /// </summary>
                Thread[] thread = new Thread[DataToThread.Length];

                try
                {

                    // Six auxiliary threads and delegates, one per auxiliary routine below. The
                    // reader threads are held separately in thread[], indexed by group.
                    Thread[] auxThread = new Thread[6];
                    ThreadStruct threadst = new ThreadStruct();
                    ParameterizedThreadStart[] aux = new ParameterizedThreadStart[6];

                    //  启动子线程
                    for (int i = 0; i < DataToThread.Length; i++)
                    {
                        // A group that became empty after compaction gets no thread, and its slot
                        // in thread[] stays null.
                        if (DataToThread[i].Count() != 0)
                        {
                            ThreadParameterStruct[] threads = new ThreadParameterStruct[DataToThread[i].Count()];
                            for (int j = 0; j < DataToThread[i].Count(); j++)
                            {
                                // ThreadNumber is set on the array element before it is copied
                                // into threads on the next line. The value the worker receives
                                // therefore carries its group index, whether entries are copied or
                                // shared.
                                DataToThread[i][j].ThreadNumber = i;
                                threads[j] = DataToThread[i][j];
                            }
                            // This assigns the same compacted DataToThread on every pass, so the
                            // auxiliary threads started later see the filtered groups. If every
                            // group is empty, this line never runs and DataToAux is left unset.
                            threadAuxStruct.DataToAux = DataToThread;
                            // Each reader thread gets only its own group's array as the start
                            // argument. BelowNormal priority keeps the polling threads below the
                            // monitoring loop and other normal-priority work.
                            thread[i] = new Thread(new ParameterizedThreadStart(threadst.ThreadReadRealData));
                            thread[i].Priority = ThreadPriority.BelowNormal;
                            //启动子线程，传递辅助数据
                            thread[i].Start(threads);
                            logger.WriteLog("线程" + i);
                        }
                    }
                    // The auxiliary threads start only after every reader thread has been started.
                    // Each receives threadAuxStruct as its start argument.
                    aux[0] = new ParameterizedThreadStart(threadst.AuxThread); ;
                    auxThread[0] = new Thread(aux[0]);
                    auxThread[0].Start(threadAuxStruct);

                    aux[1] = new ParameterizedThreadStart(threadst.AuxThread2); ;
                    auxThread[1] = new Thread(aux[1]);
                    auxThread[1].Start(threadAuxStruct);

                    aux[2] = new ParameterizedThreadStart(threadst.AuxThread3); ;
                    auxThread[2] = new Thread(aux[2]);
                    auxThread[2].Start(threadAuxStruct);

                    aux[3] = new ParameterizedThreadStart(threadst.ThreadCustomerDefined); ;
                    auxThread[3] = new Thread(aux[3]);
                    auxThread[3].Start(threadAuxStruct);

                    aux[4] = new ParameterizedThreadStart(threadst.AuxThreadCapacitor);
                    auxThread[4] = new Thread(aux[4]);
                    auxThread[4].Start(threadAuxStruct);

                    aux[5] = new ParameterizedThreadStart(threadst.AuxThread4);
                    auxThread[5] = new Thread(aux[5]);
                    auxThread[5].Start(threadAuxStruct);
                    // trylicense only adds a log line here; nothing in this method limits the
                    // trial run.
                    if (trylicense == true)
                    {
                        logger.WriteLog("试用版本开始运行");
                    }
                    // count paces the configuration check: each pass waits 5000 ms, and the check
                    // runs only once count exceeds 100.
                    int count = 0;
                    while (true)
                    {
                        MethodLibrary.Delayms(5000);
                        // Trace: count is 0 on the first pass, so the first check runs on pass
                        // 102, about 510 s after start. After the reset to 0, the count++ below
                        // makes it 1, so later checks run every 101 passes, about 505 s plus the
                        // database time.
                        if (count > 100)
                        {
                            count = 0;
                            // Reads the inverter configuration table on each check. The flag test
                            // below depends on the column layout of this result.
                            DataTable dataTable = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);

                            // Column 15 of the first row holds the change flag, and "1" triggers
                            // the restart. An empty result (a failed read) is skipped until the
                            // next check.
                            if (dataTable.Rows.Count > 0 && dataTable.Rows[0][15].ToString() == "1")
                            {
                                // The UpdateFlag update is called with the values "1" and "0"
                                // before anything restarts, so the replacement process does not
                                // see the same flag and restart again. The asset table is then
                                // truncated.
                                MySQL.UpdateLifeDays(SQLname, SQLInverterConfig, "UpdateFlag", "1", "0");
                                MySQL.TruncateTable(SQLname, SQLAsset);
                                configChanged = true;
                                logger.WriteLog("配置发生变化");

                                // On Linux, a new dotnet process is started with this process's
                                // command-line arguments, and the current process is killed at
                                // once. The client disconnect and event reset done on the other
                                // branch are not performed here.
                                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                                {
                                    // 在Linux上停止服务
                                    Process.Start("dotnet", Environment.GetCommandLineArgs());
                                    Process.GetCurrentProcess().Kill();
                                }
                                else
                                {

                                    logger.WriteLog("配置发生变化，程序退出");
                                    // Scans every process on the machine. A process whose name
                                    // cannot be read throws, and the catch below logs it and moves
                                    // on to the next process.
                                    foreach (Process process in System.Diagnostics.Process.GetProcesses())
                                    {
                                        try
                                        {
                                            // The substring match also covers the current process
                                            // when its name contains InverterEdge.
                                            if (process.ProcessName.Contains("InverterEdge"))
                                            {
                                                // envent.Reset is the first step of the restart. Per
                                                // its own comment, it stops the worker threads from
                                                // communicating before their clients are
                                                // disconnected.
                                                envent.Reset();    // 第二步：关红灯，开始屏蔽各个子线程通信功能
                                                for (int i = 0; i < DataToThread.Length; i++)
                                                {
                                                    for (int k = 0; k < DataToThread[i].Length; k++)
                                                    {
                                                        // Disconnects the client of every entry in every
                                                        // compacted group. An exception from any entry, such
                                                        // as a null Client, jumps to the catch below and
                                                        // skips the restart for this process.
                                                        DataToThread[i][k].Client.client.Disconnect();
                                                    }
                                                }

                                                for (int i = 0; i < DataToThread.Length; i++)
                                                {
                                                    for (int k = 0; k < DataToThread[i].Length; k++)
                                                    {
                                                        logger.WriteLog(i + "连接情况" + DataToThread[i][k].Client.client.Connected);
                                                    }
                                                }

                                                // The replacement is started from the executable
                                                // path of the current process with an empty argument
                                                // string. Unlike the Linux branch, it does not pass
                                                // on the original arguments.
                                                string exeFileName = Process.GetCurrentProcess().MainModule.FileName;

                                                string args = "";
                                                // 使用ProcessStartInfo类设置启动参数

                                                ProcessStartInfo startInfo = new ProcessStartInfo(exeFileName, args);
                                                startInfo.UseShellExecute = true;
                                                // The new instance is launched before the exit on
                                                // the next line, so a replacement is already running
                                                // when this process ends.
                                                Process.Start(startInfo);

                                                // Environment.Exit ends this process at the first
                                                // matching process name, so no further processes in
                                                // the scan are visited.
                                                Environment.Exit(0);
                                                logger.WriteLog("进程 {0} 已被终止。" + process.ProcessName);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Only the message is logged. The scan then continues
                                            // with the next process.
                                            logger.WriteLog("发生异常：" + ex.Message);
                                        }
                                    }
                                }


                            }
                        }
                        // The increment runs after the check, which is why the reset to 0 above
                        // leaves count at 1 for the following pass.
                        count++;

                    }
                }
                catch (Exception e)
                {
                    // Any exception in the loop ends the monitoring loop and this method. Threads made with new Thread are foreground
                    // by default, so the started workers keep the process alive.
                    logger.WriteLog(e.ToString() + "创建线程");
                }
                #endregion
            }
            #region Trace
            /// <summary>
            /// Trace1设置如下
            /// 1.设备启用,配置设置完成,Trace状态查询触发，快速记录的状态和参数值
            /// 2.获取Trace启用状态
            /// 3.设置trace配置，
            /// 4.故障触发启动Trace2，Trace1设置5：发送指令（状态字）
            /// 5.获取Trace启动状态，完成Trace设置，获取Trace设置完成状态
            /// </summary>
            public static bool Trace1Active(MethodLibrary.S7Struct TraceS7client, int inverterNO, string inverterType, string devicename, string ip, string CUinfo)
            {
                // Only one of the three type branches below can match a given inverterType. A type
                // that matches none skips all writes, leaves traceactive false and logs a failure.
                logger.WriteLog("trace中" + inverterType + devicename + ip);
                //S120MM
                bool traceactive = false;
                bool S120MMboolset = false;
                bool LMboolset = false;

                #region S120MM设置
                // && binds tighter than ||, so a G120 type qualifies only when CUinfo also
                // contains CU250S. S120MM, G150MM and G130MM qualify whatever CUinfo holds.
                if (inverterType == "S120MM" || inverterType == "G150MM" || inverterType == "G130MM" || inverterType.Contains("G120") && CUinfo.Contains("CU250S"))
                {

                    // p4700 is first written with 0 and, once configuration is done, with 1. Both
                    // writes in this branch use WriteParamterbyS7 with a single struct, while the
                    // ALM and SLM branches pass an array to WriteInverterParameterwithIndexbyS7.
                    MethodLibrary.ParameterStruct[] para4700 = new MethodLibrary.ParameterStruct[1];
                    para4700[0].InverterNo = 1;
                    para4700[0].ParameterNo = "4700";
                    para4700[0].ParameterDataType = "i16";
                    para4700[0].ParameterIndex = 0;
                    para4700[0].ParameterValue = "0";


                    //写4700，为0
                    MethodLibrary.ReadWriteResult resetResult = MethodLibrary.WriteParamterbyS7(TraceS7client, para4700[0]);
                    logger.WriteLog("MMP00," + resetResult.success.ToString());
                    //延时
                    MethodLibrary.Delayms(5000);


                    //设置触发信号
                    MethodLibrary.ParameterStruct[] para = new MethodLibrary.ParameterStruct[inverterTrace1FaultTriggerMMParameterNo.Count()];

                    // The loop bound is the MM trigger list, but the parameter number, type and
                    // index come from rows of inverterTrace1SettingSignalParameterNo. The signal
                    // table therefore needs at least as many rows as the trigger list.
                    for (int i = 0; i < inverterTrace1FaultTriggerMMParameterNo.Count(); i++)
                    {
                        //设置触发信号
                        para[i].InverterNo = 1;
                        para[i].ParameterNo = inverterTrace1SettingSignalParameterNo[i, 0];
                        para[i].ParameterDataType = inverterTrace1SettingSignalParameterNo[i, 1];
                        para[i].ParameterIndex = Convert.ToInt32(inverterTrace1SettingSignalParameterNo[i, 2]);

                        // The value packs three fields: the signal number shifted left by 16,
                        // inverterNO in a 6-bit field shifted left by 10, and a 10-bit field of 0.
                        // Example: signal 68 with inverterNO 2 gives 68·65536 + 2·1024 = 4458496.
                        // An inverterNO of 64 or more widens the middle field and shifts the
                        // signal bits.
                        string signalBits = Convert.ToString(Convert.ToInt32(inverterTrace1FaultTriggerMMParameterNo[i]), 2);
                        string digits = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                        string source = Convert.ToString(0, 2).PadLeft(10, '0');
                        para[i].ParameterValue = Convert.ToInt32(signalBits + digits + source, 2).ToString();//设置需要设定的Trace设置信号
                    }
                    //写信号，从trace1开始
                    MethodLibrary.Delayms(1000);

                    MethodLibrary.ReadWriteResult triggerResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para);

                    logger.WriteLog("MMP30," + triggerResult.success.ToString());

                    MethodLibrary.ParameterStruct[] paratime = new MethodLibrary.ParameterStruct[1];
                    paratime[0] = new MethodLibrary.ParameterStruct();
                    paratime[0].InverterNo = 1;
                    paratime[0].ParameterDataType = "float";
                    paratime[0].ParameterNo = "4720";
                    paratime[0].ParameterIndex = 0;

                    ReadWriteResult timeResult = ReadInverterParameterwithIndexbyS7(TraceS7client, paratime);

                    //写入Trace配置参数
                    for (int i = 0; i < 7; i++)
                    {
                        // Seven settings rows are written one at a time with a 1000 ms pause
                        // before each. Index 0 is always used, so both
                        // inverterTrace1SettingParameterNo and inverterTrace1SettingParameterValue
                        // need at least seven rows. Their results are only logged and do not feed
                        // S120MMboolset.
                        MethodLibrary.ParameterStruct[] paraSetting = new MethodLibrary.ParameterStruct[1];
                        paraSetting[0] = new MethodLibrary.ParameterStruct();
                        paraSetting[0].InverterNo = 1;
                        paraSetting[0].ParameterNo = inverterTrace1SettingParameterNo[i, 0];
                        paraSetting[0].ParameterDataType = inverterTrace1SettingParameterNo[i, 1];
                        paraSetting[0].ParameterIndex = 0;
                        paraSetting[0].ParameterValue = inverterTrace1SettingParameterValue[i];
                        MethodLibrary.Delayms(1000);
                        ReadWriteResult settingResult = WriteInverterParameterwithIndexbyS7(TraceS7client, paraSetting);
                        logger.WriteLog("MMp10," + paraSetting[0].ParameterNo + settingResult.success.ToString());
                    }

                    MethodLibrary.ParameterStruct[] para4711 = new MethodLibrary.ParameterStruct[1];
                    para4711[0] = new MethodLibrary.ParameterStruct();
                    para4711[0].InverterNo = 1;
                    para4711[0].ParameterNo = "4711";
                    para4711[0].ParameterIndex = 0;
                    para4711[0].ParameterDataType = "u32";
                    //控制位,把控制的1写入状态位，其中3为激活控制
                    string controlBits = Convert.ToString(Convert.ToInt32("2139"), 2);
                    // The control word for p4711 uses the same packing as the trigger words, with
                    // 2139 in the high field and 3 in the low 10-bit field. Example: inverterNO 2
                    // gives 2139·65536 + 2·1024 + 3 = 140183555.
                    string digitsMM = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                    string sourceMM = Convert.ToString(3, 2).PadLeft(10, '0');
                    para4711[0].ParameterValue = Convert.ToInt32(controlBits + digitsMM + sourceMM, 2).ToString();//设置需要设定的Trace设置信号

                    MethodLibrary.Delayms(1000);
                    //写入配置数据背后激活
                    ReadWriteResult activateResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para4711);
                    logger.WriteLog("MMtrace,11" + activateResult.success.ToString());

                    // 写入4700=1，触发Trace存储工作，如果S120触发则需要开始故障下录波,触发变量
                    para4700[0].ParameterValue = "1";
                    // The start write of 4700=1 comes last, after the triggers, settings and
                    // control word, so the trace starts with the full configuration in place.
                    MethodLibrary.Delayms(1000);
                    //写信号，trace设置完成
                    MethodLibrary.ReadWriteResult startResult = WriteParamterbyS7(TraceS7client, para4700[0]);

                    // The 5000 ms wait gives the trace time to settle before p4705 is read.
                    MethodLibrary.Delayms(5000);

                    //读设置结果4705,以大于1，完成设置，否则失败,当成4705的数值为1或2，则表示设置成功
                    MethodLibrary.ParameterStruct[] para4705 = new MethodLibrary.ParameterStruct[1];
                    // p4705 is read back as i16. Only the string "1" or "2" counts as active, and
                    // this read alone decides the return value.
                    para4705[0].InverterNo = 1;
                    para4705[0].ParameterNo = "4705";
                    para4705[0].ParameterDataType = "i16";
                    para4705[0].ParameterIndex = 0;

                    ReadWriteResult statusResult = ReadInverterParameterwithIndexbyS7(TraceS7client, para4705);
                    logger.WriteLog(DateTime.Now.ToString() + "MMr4705ok," + statusResult.success + "," + statusResult.Readresult[0] + devicename);
                    if (statusResult.Readresult[0] == "2" || statusResult.Readresult[0] == "1")
                    {
                        traceactive = true;
                    }
                    //设置结果
                    if (resetResult.success == true && activateResult.success == true && triggerResult.success == true)
                    {
                        // S120MMboolset needs the reset, trigger and control writes to succeed.
                        // The start write and the settings writes are not part of it, and the flag
                        // is only logged.
                        S120MMboolset = true;
                    }
                }
                #endregion
                #region 设置LM
                // The ALM branch follows the same order as the MM branch: reset, triggers,
                // settings with the control word, start, then the p4705 check. The difference is
                // that the settings and control word go out in a single batch write.
                if (inverterType == "ALM")
                {
                    MethodLibrary.ParameterStruct[] para4700 = new MethodLibrary.ParameterStruct[1];
                    para4700[0].InverterNo = 1;
                    para4700[0].ParameterNo = "4700";
                    para4700[0].ParameterDataType = "i16";
                    para4700[0].ParameterIndex = 0;
                    para4700[0].ParameterValue = "0";
                    // Here the 4700 reset is followed by only 1000 ms instead of the 5000 ms used
                    // in the MM branch.
                    MethodLibrary.Delayms(1000);
                    MethodLibrary.ReadWriteResult resetResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para4700);
                    logger.WriteLog("LMP4700," + resetResult.success.ToString());
                    // The trigger words are packed exactly as in the MM branch, but the signal
                    // numbers come from inverterTrace1FaultTriggerLMParameterNo.
                    MethodLibrary.ParameterStruct[] para = new MethodLibrary.ParameterStruct[inverterTrace1FaultTriggerLMParameterNo.Count()];
                    //设置触发信号
                    for (int i = 0; i < inverterTrace1FaultTriggerLMParameterNo.Count(); i++)
                    {

                        para[i].InverterNo = 1;
                        para[i].ParameterNo = inverterTrace1SettingSignalParameterNo[i, 0];
                        para[i].ParameterDataType = inverterTrace1SettingSignalParameterNo[i, 1];
                        para[i].ParameterIndex = Convert.ToInt32(inverterTrace1SettingSignalParameterNo[i, 2]);
                        string signalBits = Convert.ToString(Convert.ToInt32(inverterTrace1FaultTriggerLMParameterNo[i]), 2);
                        string digits = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                        string source = Convert.ToString(0, 2).PadLeft(10, '0');
                        // The low 10-bit field is 0 for every trigger word. Only the control word
                        // below sets a nonzero value in that field.
                        para[i].ParameterValue = Convert.ToInt32(signalBits + digits + source, 2).ToString();//设置需要设定的Trace设置信号

                    }
                    //写信号，从4730开始
                    MethodLibrary.Delayms(1000);
                    // All trigger words are written in one call, so a single result covers the
                    // whole batch.
                    MethodLibrary.ReadWriteResult triggerResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para);
                    logger.WriteLog("LMP4730," + triggerResult.success.ToString());
                    //写入配置数据背后激活
                    MethodLibrary.ParameterStruct[] para1 = new MethodLibrary.ParameterStruct[inverterTrace1FaultTriggerLMParameterNo.Count()];

                    // Length/3 is the row count of the three-column settings table, while para1 is
                    // sized by the LM trigger list. The trigger list must therefore have at least
                    // as many entries as the settings table has rows. Unlike the MM branch, each
                    // row's ParameterIndex is taken from column 2.
                    for (int i = 0; i < inverterTrace1SettingParameterNo.Length / 3; i++)
                    {
                        para1[i].InverterNo = 1;
                        para1[i].ParameterNo = inverterTrace1SettingParameterNo[i, 0];
                        para1[i].ParameterDataType = inverterTrace1SettingParameterNo[i, 1];
                        para1[i].ParameterIndex = Convert.ToInt32(inverterTrace1SettingParameterNo[i, 2]);
                        para1[i].ParameterValue = inverterTrace1SettingParameterValue[i];
                    }
                    // The last settings row is used as the control parameter. Its table value is
                    // replaced by the packed word (2139, inverterNO, 3) before the batch write.
                    string controlBits = Convert.ToString(Convert.ToInt32("2139"), 2);
                    string digitsALM1 = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                    string sourceALM1 = Convert.ToString(3, 2).PadLeft(10, '0');
                    para1[inverterTrace1SettingParameterNo.Length / 3 - 1].ParameterValue = Convert.ToInt32(controlBits + digitsALM1 + sourceALM1, 2).ToString();
                    // The settings and control word go out in one write. settingResult therefore
                    // stands in the LMboolset test where the MM branch uses its separate
                    // control-word result.
                    MethodLibrary.ReadWriteResult settingResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para1);
                    logger.WriteLog("LMp4710," + settingResult.success.ToString());
                    para4700[0].ParameterValue = "1";
                    MethodLibrary.Delayms(1000);

                    //写信号，trace设置完成
                    MethodLibrary.ReadWriteResult startResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para4700);
                    // The same 5000 ms settle time is used before p4705 is read, as in the MM
                    // branch.
                    MethodLibrary.Delayms(5000);

                    ParameterStruct[] para4705 = new ParameterStruct[1];
                    para4705[0] = new ParameterStruct();
                    para4705[0].InverterNo = 1;
                    para4705[0].ParameterNo = "4705";
                    para4705[0].ParameterDataType = "i16";
                    para4705[0].ParameterIndex = 0;
                    ReadWriteResult statusResult = ReadInverterParameterwithIndexbyS7(TraceS7client, para4705);
                    logger.WriteLog("ALMr4705ok," + statusResult.success + statusResult.Readresult[0]);
                    if (statusResult.Readresult[0] == "2" || statusResult.Readresult[0] == "1")
                    {
                        traceactive = true;
                    }
                    // LMboolset is shared by the ALM and SLM branches and, like S120MMboolset,
                    // only affects the log line at the end.
                    if (resetResult.success == true && settingResult.success == true && triggerResult.success == true)
                    {
                        LMboolset = true;
                    }
                }
                #endregion
                #region SLM
                // The SLM branch replaces both trigger sources and settings values with fixed
                // lists written in this method. Only the parameter numbers, types and indexes
                // still come from the shared tables.
                if (inverterType == "SLM")
                {
                    //写入存储
                    MethodLibrary.ParameterStruct[] para4700 = new MethodLibrary.ParameterStruct[1];
                    para4700[0].InverterNo = 1;
                    para4700[0].ParameterNo = "4700";
                    para4700[0].ParameterDataType = "i16";
                    para4700[0].ParameterIndex = 0;
                    para4700[0].ParameterValue = "0";
                    MethodLibrary.Delayms(1000);
                    MethodLibrary.ReadWriteResult resetResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para4700);
                    logger.WriteLog("LMP4700," + resetResult.success.ToString());
                    // These four signal numbers fill trigger slots 0–3 through rows 0–3 of the
                    // signal table, each packed as signal·65536 + inverterNO·1024.
                    string[] signalIndex = new string[] { "3661", "3662", "68", "3405" };
                    // The trigger batch always has eight entries: four signal words and four
                    // cleared slots.
                    MethodLibrary.ParameterStruct[] para = new MethodLibrary.ParameterStruct[8];
                    //设置触发信号
                    for (int i = 0; i < signalIndex.Count(); i++)
                    {

                        para[i].InverterNo = 1;
                        para[i].ParameterNo = inverterTrace1SettingSignalParameterNo[i, 0];
                        para[i].ParameterDataType = inverterTrace1SettingSignalParameterNo[i, 1];
                        para[i].ParameterIndex = Convert.ToInt32(inverterTrace1SettingSignalParameterNo[i, 2]);
                        string signalBits = Convert.ToString(Convert.ToInt32(signalIndex[i]), 2);
                        string digits = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                        string source = Convert.ToString(0, 2).PadLeft(10, '0');
                        para[i].ParameterValue = Convert.ToInt32(signalBits + digits + source, 2).ToString();//设置需要设定的Trace设置信号

                    }
                    // Slots 4–7 bypass the signal table and address parameters 4734–4737 directly
                    // as u32 with value 0. This clears any trigger left there by an earlier setup.
                    for (int i = signalIndex.Count(); i < 8; i++)
                    {
                        para[i].InverterNo = 1;
                        para[i].ParameterNo = (4730 + i).ToString();
                        para[i].ParameterDataType = "u32";
                        para[i].ParameterIndex = 0;
                        para[i].ParameterValue = Convert.ToString(0);
                    }
                    //写信号，从4730开始
                    MethodLibrary.Delayms(1000);
                    MethodLibrary.ReadWriteResult triggerResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para);
                    logger.WriteLog("LMP4730," + triggerResult.success.ToString());
                    //写入配置数据背后激活
                    MethodLibrary.ParameterStruct[] para1 = new MethodLibrary.ParameterStruct[inverterTrace1SettingParameterNo.Length / 3];
                    // Row i of the settings table receives settingValues[i]. The values therefore
                    // line up with the table's row order, not with fixed parameter numbers.
                    string[] settingValues = new string[] { "6", "8", "8", "4", "2000", "-1000", "4", "0" };

                    // Unlike the ALM branch, para1 here is sized by the settings table itself, so
                    // this loop stays within the array.
                    for (int i = 0; i < inverterTrace1SettingParameterNo.Length / 3; i++)
                    {
                        para1[i].InverterNo = 1;
                        para1[i].ParameterNo = inverterTrace1SettingParameterNo[i, 0];
                        para1[i].ParameterDataType = inverterTrace1SettingParameterNo[i, 1];
                        para1[i].ParameterIndex = Convert.ToInt32(inverterTrace1SettingParameterNo[i, 2]);
                        // settingValues has eight entries, so at most eight settings rows are allowed;
                        // its last entry is overwritten below.
                        para1[i].ParameterValue = settingValues[i];
                    }
                    //存储位
                    string controlBits = Convert.ToString(Convert.ToInt32("2139"), 2);
                    //相应触发所使用的对象
                    string digitsALM1 = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                    //使能位
                    string sourceALM1 = Convert.ToString(0, 2).PadLeft(10, '0');
                    // SLM uses 0 in the low 10-bit field of the control word, where the MM and ALM
                    // branches use 3. Example: inverterNO 2 gives 2139·65536 + 2048 = 140183552.
                    para1[inverterTrace1SettingParameterNo.Length / 3 - 1].ParameterValue = Convert.ToInt32(controlBits + digitsALM1 + sourceALM1, 2).ToString();
                    MethodLibrary.ReadWriteResult settingResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para1);
                    logger.WriteLog("LMp4710," + settingResult.success.ToString());
                    para4700[0].ParameterValue = "1";
                    MethodLibrary.Delayms(1000);

                    //写信号，trace设置完成
                    MethodLibrary.ReadWriteResult startResult = WriteInverterParameterwithIndexbyS7(TraceS7client, para4700);
                    // After the start write, the method waits 5000 ms and then judges activity
                    // from p4705, the same check as the other branches.
                    MethodLibrary.Delayms(5000);

                    ParameterStruct[] para4705 = new ParameterStruct[1];
                    para4705[0] = new ParameterStruct();
                    para4705[0].InverterNo = 1;
                    para4705[0].ParameterNo = "4705";
                    para4705[0].ParameterDataType = "i16";
                    para4705[0].ParameterIndex = 0;
                    ReadWriteResult statusResult = ReadInverterParameterwithIndexbyS7(TraceS7client, para4705);
                    logger.WriteLog("SLMr4705ok," + statusResult.success + statusResult.Readresult[0]);
                    if (statusResult.Readresult[0] == "2" || statusResult.Readresult[0] == "1")
                    {
                        traceactive = true;
                    }
                    // The start write result is not checked here either, so LMboolset can be true
                    // while the trace failed to start.
                    if (resetResult.success == true && settingResult.success == true && triggerResult.success == true)
                    {
                        LMboolset = true;
                    }
                }
                #endregion
                // This line is only written when some branch's writes succeeded. Nothing is logged
                // for write success when every write failed.
                if (S120MMboolset == true || LMboolset == true)
                {
                    logger.WriteLog("Trace参数写入成功 S120MM" + S120MMboolset.ToString() + " LM" + LMboolset.ToString());
                }
                // Success and failure are logged with the type, number and device so the entries
                // can be matched to a unit.
                if (traceactive)
                {
                    logger.WriteLog("Trace1设置成功" + inverterType + " inverterNO=" + inverterNO.ToString() + " " + devicename);
                }
                else { logger.WriteLog("Trace1设置失败" + inverterType + " inverterNO=" + inverterNO.ToString() + " " + devicename); }

                // The result depends only on p4705 after the start write, not on whether the
                // earlier writes succeeded.
                return traceactive;
            }
            /// <summary>
            /// 读取参数
            /// 记录Trace_1的数据
            /// </summary>
            public static void RecordInverterFaultTriggerTraceData(MethodLibrary.S7Struct InverterS7client, string DeviceName, string InverterName, string InverterType)
            {
                // The stopwatch is started and stopped, but its elapsed time is never read.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                ArrayList row = new ArrayList();
                EventPublish.DataToProtocolStruct dataToProduce = new EventPublish.DataToProtocolStruct();
                try
                {
                    // Reads sample indexes 0–1023 with one request per index, each asking for
                    // every record parameter at that index. Each row is published before the next
                    // index is read.
                    for (int j = 0; j < 1024; j++)
                    {
                        row.Add(DeviceName);
                        row.Add(InverterName);
                        // The date uses the invariant culture with the yyyy/MM/dd pattern. The
                        // time is taken when the row is built, not when the drive recorded the
                        // sample.
                        row.Add(DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        // Milliseconds are appended without padding, so 7 ms appears as " 7ms"
                        // after the seconds.
                        row.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");

                        /// for S120 参数
                        MethodLibrary.ParameterStruct[] para1 = new MethodLibrary.ParameterStruct[8];
                        // para1 always has eight slots, but only as many are filled as
                        // inverterTrace1RecordParameterNo has entries. The record list must not
                        // exceed eight.
                        MethodLibrary.ReadWriteResult traceValues = new MethodLibrary.ReadWriteResult();
                        for (int i = 0; i < inverterTrace1RecordParameterNo.Length; i++)
                        {
                            para1[i].InverterNo = 1;
                            para1[i].ParameterNo = inverterTrace1RecordParameterNo[i];
                            para1[i].ParameterDataType = "float";
                            para1[i].ParameterIndex = j;
                        }
                        // All record parameters are read at index j in one batch, so each row
                        // holds the values of one sample across all channels.
                        traceValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(InverterS7client, para1);

                        // Eight values are always appended, whatever the length of the record
                        // list. A failed read throws here and ends the loop through the catch
                        // below.
                        for (int i = 0; i < 8; i++)
                        {
                            row.Add(traceValues.Readresult[i]);
                        }

                        // Only S120MM, G150MM and G130MM go to the inverter fault table; every
                        // other type, G120 included, goes to the infeed table. The ByAll method
                        // routes G120 differently.
                        if (InverterType == "S120MM" || InverterType == "G150MM" || InverterType == "G130MM")
                        {
                            //将其保存到数据库
                            dataToProduce.SQLname = SQLname;
                            dataToProduce.SQLTableName = SQLinverterFaultSheetName;
                            dataToProduce.DatatoMySQL = row;
                            dataToProduce.Update = false;

                            // The row list is handed over and cleared at the end of each pass, so
                            // the same ArrayList is reused for every sample.
                            EventPublish.DataToProtocols(dataToProduce);
                        }
                        else
                        {
                            //将其保存到数据库
                            dataToProduce.SQLname = SQLname;
                            dataToProduce.SQLTableName = SQLInfeedFaultSheetName;
                            dataToProduce.DatatoMySQL = row;
                            dataToProduce.Update = false;
                            EventPublish.DataToProtocols(dataToProduce);

                        }

                        row.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception stops the remaining samples. Rows published before it stay
                    // published.
                    logger.WriteLog(ex.ToString() + "Trace数据记录有误");
                }

                logger.WriteLog("写入trace数据" + DeviceName + " " + InverterName + " " + InverterType);
                sw.Stop();
            }
            /// <param name="InverterS7client"></param>
            /// <param name="DeviceName"></param>
            /// <param name="InverterName"></param>
            /// <param name="InverterType"></param>
            public static void RecordInverterFaultTriggerTraceDataByAll(MethodLibrary.S7Struct InverterS7client, string DeviceName, string InverterName, string InverterType)
            {
                // Unlike the per-index method, this method reads every channel in full first and
                // then builds all rows. Only one database write is made, at the end.
                ArrayList row = new ArrayList();
                EventPublish.DataToProtocolStruct dataToProduce = new EventPublish.DataToProtocolStruct();
                // The block length and the row count are both 1024. Each channel is read from
                // index 0 up to index 1023.
                int sampleCount = 1024;
                //读8个数据字

                MethodLibrary.ReadWriteResult[] traceValues = new MethodLibrary.ReadWriteResult[8];

                // Channels are parameters 4740 to 4747, all decoded as float. ParameterIndex is
                // left at its default because the block read supplies the start index itself.
                MethodLibrary.ParameterStruct[] para = new MethodLibrary.ParameterStruct[8];
                List<string> rows = new List<string>();

                try
                {


                    for (int i = 0; i < 8; i++)
                    {
                        traceValues[i] = new MethodLibrary.ReadWriteResult();
                        para[i] = new MethodLibrary.ParameterStruct();
                        para[i].InverterNo = 1;
                        para[i].ParameterDataType = "float";
                        para[i].ParameterNo = (4740 + i).ToString();
                    }

                    // One block read per channel means eight requests in total, instead of one per
                    // sample.
                    for (int i = 0; i < 8; i++)
                    {
                        traceValues[i] = ReadInverterParameterMaxbyS7Single(InverterS7client, para[i], 0, sampleCount);
                    }


                    // Row n holds sample n from each of the eight channels. All rows get
                    // timestamps from this loop, which runs after the reads, so they are close
                    // together.
                    for (int sample = 0; sample < sampleCount; sample++)
                    {
                        row.Add(DeviceName);
                        row.Add(InverterName);
                        row.Add(DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        row.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");

                        for (int i = 0; i < 8; i++)
                        {
                            // An entry stays null only when its data type was not recognized
                            // during decoding. Such a value is left out of the row, which makes
                            // that row shorter, and an error is logged.
                            if (traceValues[i].Readresult[sample] != null)
                            {
                                row.Add(traceValues[i].Readresult[sample]);
                            }
                            else
                            {
                                logger.WriteLog("读取trace错误，" + sample.ToString());
                            }

                        }
                        // Every item in the row is a string, which the typed ToArray requires. The
                        // fields are joined with commas into one text line per sample.
                        rows.Add(string.Join(",", row.ToArray(typeof(string)) as string[]));

                        row.Clear();
                    }


                    // The table suffix is the first seven characters of yyyy_MM_dd, which is the
                    // year and month joined by an underscore. Each calendar month therefore gets
                    // its own table.
                    DateTime dateTime = DateTime.Now.ToLocalTime();
                    String monthSuffix = dateTime.ToString("yyyy_MM_dd").Substring(0, 7);
                    // Unlike the per-index method, any type containing G120 goes to the inverter
                    // fault table here. Other types go to the infeed table.
                    if (InverterType == "S120MM" || InverterType == "G150MM" || InverterType == "G130MM" || InverterType.Contains("G120"))
                    {
                        //将其保存到数据库
                        MySQL.BatchSQL(SQLname, SQLinverterFaultSheetName + monthSuffix, rows);
                    }
                    else
                    {
                        // All 1024 lines are sent in a single BatchSQL call for the chosen monthly
                        // table.
                        MySQL.BatchSQL(SQLname, SQLInfeedFaultSheetName + monthSuffix, rows);

                    }
                }
                catch (Exception ex)
                {
                    // An exception from any read or from row building stops the method before
                    // BatchSQL, so nothing from this trace is stored.
                    logger.WriteLog("读取故障trace数据错误：" + ex);
                }

            }
            /// <param name="ClientName"></param>
            /// <param name="Paramters"></param>
            /// <param name="StartIndex"></param>
            /// <param name="indexnumber"></param>
            /// <returns></returns>
            public static MethodLibrary.ReadWriteResult ReadInverterParameterMaxbyS7Single(MethodLibrary.S7Struct ClientName, MethodLibrary.ParameterStruct Paramters, int StartIndex, int indexnumber)
            {
                ArrayList datatoSQL1 = new ArrayList();
                EventPublish.DataToProtocolStruct dataToProduce = new EventPublish.DataToProtocolStruct();
                MethodLibrary.ReadWriteResult result = new MethodLibrary.ReadWriteResult();
                //读参数
                string info = "读参数" + ClientName.ToString();
                int resultCode;
                bool success;
                // Each element takes 4 bytes in the buffer whatever its data type. Example:
                // indexnumber 1024 gives a 4096-byte buffer.
                byte[] data = new byte[indexnumber * 4];
                try
                {
                    // Reads indexnumber consecutive indexes of the parameter on the given drive
                    // object, starting at StartIndex, into data. A return code of 0 means success,
                    // and any other code is reported through ErrorText.
                    int readCode = ClientName.client.ReadDrvArea(Paramters.InverterNo, (System.Convert.ToInt32(Paramters.ParameterNo)), StartIndex, indexnumber, 8, data);
                    if (readCode == 0)
                    {
                        string[] saveData = new string[indexnumber];
                        resultCode = 0; success = true;
                        // Decodes each 4-byte group independently. Only the type given in
                        // ParameterDataType produces a value.
                        for (int i = 0; i < indexnumber; i++)
                        {
                            byte[] valueBytes = new byte[4];
                            for (int j = 0; j < 4; j++)
                            {
                                // Element i occupies bytes 4i to 4i+3. Example: element 2 reads
                                // bytes 8–11.
                                valueBytes[j] = data[j + 4 * i];

                            }
                            //大小端转换
                            Array.Reverse(valueBytes);
                            //判断参数类型，并且转换结果

                            if (Paramters.ParameterDataType == "i16")
                            {
                                // After the reversal, 16-bit types read the first two bytes of the
                                // reversed array, which are the last two bytes of the original
                                // group. Example: 00 00 01 2C reverses to 2C 01 00 00 and reads as
                                // 300 on a little-endian host.
                                saveData[i] = BitConverter.ToInt16(valueBytes, 0).ToString();
                            }
                            if (Paramters.ParameterDataType == "u16")
                            {
                                saveData[i] = BitConverter.ToUInt16(valueBytes, 0).ToString();
                            }
                            if (Paramters.ParameterDataType == "i32")
                            {
                                saveData[i] = BitConverter.ToInt32(valueBytes, 0).ToString();
                            }
                            if (Paramters.ParameterDataType == "u32")
                            {
                                saveData[i] = BitConverter.ToUInt32(valueBytes, 0).ToString();
                            }
                            // The value is read as a 32-bit float and widened to double only for
                            // formatting.
                            if (Paramters.ParameterDataType == "float")
                            {
                                double value = BitConverter.ToSingle(valueBytes, 0);
                                // For example, 3F 80 00 00 reads as 1 and prints "1.0000", with a
                                // point whatever the host culture.
                                saveData[i] = value.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture);
                            }


                        }


                        // Readresult is set only on success. On a failed read, the previous value
                        // of result.Readresult is kept.
                        result.Readresult = saveData;
                    }
                    else
                    {
                        // Failure is reported as success false with result code 1; the drive's own
                        // error code appears only in the log.
                        success = false;
                        string information = ClientName.client?.ToString() + "," + Paramters.ParameterNo + "," + Paramters.InverterNo + "参数读写错误,函数ReadInverterParameterwithIndexbyS7";

                        resultCode = 1;
                        logger.WriteLog("批量读取参数失败，result值是：" + readCode.ToString() + ClientName.client.ErrorText(readCode) + "对象号：" + (Paramters.InverterNo).ToString() + "参数号：" + (Convert.ToInt32(Paramters.ParameterNo)).ToString() + "数量，" + indexnumber.ToString());


                    }
                    // These assignments sit inside the try, so after an exception result.success and
                    // result.result keep their defaults.
                    result.success = success;
                    result.result = resultCode;

                    //返回结果

                }
                catch (Exception ex)
                {
                    // After an exception, the result keeps its default success and result code, as
                    // the comment above notes.
                    logger.WriteLog("批量读参数错误" + ex.ToString() + "," + ClientName.client?.ToString());


                }


                // Callers must check success before using Readresult, because it is filled only
                // after a zero return code.
                return result;
            }
            #endregion



        }
    }
}
