/*
 * Sets up and reads a drive trace over an S7 connection, and turns drive status values, fault
 * codes and alarm codes into Chinese and English event records. Trace2Active arms the trace in a
 * fixed order: it writes 0 to P4700 index 1, writes trigger and mode parameters, then writes 1.
 * RecordCurrentTraceData later reads 1024 indexed samples and batch-writes them to MySQL. Eventr2,
 * EventFault and EventAlarm map a status value or numeric code to text, optionally filled in from
 * SQL tables read on each call. AuxEvent reads r2, 2131 and 2132 for every configured channel and
 * hands each successful read to EventToSQL. The parameter tables, SQL names and logger are shared
 * by these methods rather than passed in.
 */
using System.Collections;
using Microsoft.Playwright;
using static InverterEdgeV32netcore.EventPublish;
using System.Net.Sockets;
using InverterEdgeV32netcore;
using System.Data;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// Only the S120MM, G130MM and G150MM types do anything here; any other inverterType
            /// returns without a read or write. All trace writes go to inverter number 1, while
            /// inverterNO is packed into the values and is used to read P311. When speed is null,
            /// the P311 value is read and scaled instead of using the given text.
            /// </summary>
            public static void Trace2Active(MethodLibrary.S7Struct TraceS7client, int inverterNO, string inverterType, string speed)
            {
                // Multiplier applied to the raw P311 float when no speed is given; for example, a
                // raw 150000 becomes 1500.
                float speedunit = 0.01f;//put the speed conversion factor here
                if (inverterType == "S120MM" || inverterType == "G130MM" || inverterType == "G150MM")
                {
                    //write P4700=0
                    MethodLibrary.ParameterStruct[] para4700 = new MethodLibrary.ParameterStruct[1];
                    // P4700 index 1 is written as 0 first so the trigger and mode parameters are
                    // changed while the trace is off; the same struct is reused at the end to
                    // write 1.
                    para4700[0].InverterNo = 1;//controller P4700 so inverter no=1
                    para4700[0].ParameterNo = "4700";
                    para4700[0].ParameterDataType = "i16";
                    para4700[0].ParameterIndex = 1;
                    para4700[0].ParameterValue = "0";

                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, para4700);

                    //write mm datablocks
                    MethodLibrary.ParameterStruct[] inverterMMFaultTriggerParameter = new MethodLibrary.ParameterStruct[inverterTrace2FaultTriggerMMParameterNo.Length / 2];
                    // One parameter per row of the two-column trigger table. The parameter number
                    // and type come from row i of inverterTrace1SettingSignalParameterNo, so that
                    // table needs at least as many rows as the trigger table.
                    for (int i = 0; i < inverterTrace2FaultTriggerMMParameterNo.Length / 2; i++)
                    {
                        inverterMMFaultTriggerParameter[i].InverterNo = 1;//controller P4700 so inverter no=1
                        inverterMMFaultTriggerParameter[i].ParameterNo = inverterTrace1SettingSignalParameterNo[i, 0];
                        inverterMMFaultTriggerParameter[i].ParameterDataType = inverterTrace1SettingSignalParameterNo[i, 1];
                        inverterMMFaultTriggerParameter[i].ParameterIndex = 1;
                        // The signal number is converted to binary without padding, so it ends up
                        // in the high bits above the 16 bits that follow.
                        string BinaryReadSignalNo = Convert.ToString(Convert.ToInt32(inverterTrace2FaultTriggerMMParameterNo[i, 0]), 2);

                        //binary fill 
                        string BinaryInverterNo = Convert.ToString(inverterNO, 2).PadLeft(6, '0'); // pad to 6 digits
                        // The axis is padded to 10 bits and the inverter number to 6 bits. An
                        // inverter number above 63 or an axis above 1023 widens its field and
                        // shifts every field to its left.
                        string BinaryInverterAxis = Convert.ToString(Convert.ToInt32(inverterTrace2FaultTriggerMMParameterNo[i, 1]), 2).PadLeft(10, '0');
                        // Parsing the joined digits as base 2 gives signal*65536 + inverterNO*1024
                        // + axis. For example, signal 5, inverter 2 and axis 3 give
                        // "101"+"000010"+"0000000011" = 327680+2048+3 = 329731. A signal of 65536
                        // or more makes the string longer than 32 digits, and Convert.ToInt32 then
                        // throws.
                        inverterMMFaultTriggerParameter[i].ParameterValue = Convert.ToInt32(BinaryReadSignalNo + BinaryInverterNo + BinaryInverterAxis, 2).ToString();
                    }
                    // All trigger parameters go out in one batched write before the mode
                    // parameters are built.
                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, inverterMMFaultTriggerParameter);

                    //write trace mode
                    MethodLibrary.ParameterStruct[] inverterMMTrace2SettingParameter = new MethodLibrary.ParameterStruct[inverterTrace2SettingParameterNo.Length / 3];
                    // The mode table has three columns: number, type and index text. Values are
                    // taken by position from inverterTrace2SettingParameterValue, so both tables
                    // must line up row by row. Entry 1 and the last entry are overwritten below
                    // before the write.
                    for (int i = 0; i < inverterTrace2SettingParameterNo.Length / 3; i++)
                    {
                        inverterMMTrace2SettingParameter[i].InverterNo = 1;//controller P4700 so inverter no=1
                        inverterMMTrace2SettingParameter[i].ParameterNo = inverterTrace2SettingParameterNo[i, 0];
                        inverterMMTrace2SettingParameter[i].ParameterDataType = inverterTrace2SettingParameterNo[i, 1];
                        // Convert.ToInt32 throws on a non-numeric index cell, and that aborts the
                        // whole arming before P4700 is set back to 1.
                        inverterMMTrace2SettingParameter[i].ParameterIndex = Convert.ToInt32(inverterTrace2SettingParameterNo[i, 2]);
                        inverterMMTrace2SettingParameter[i].ParameterValue = inverterTrace2SettingParameterValue[i];
                    }
                    //read P311 
                    MethodLibrary.ParameterStruct[] inverterSpeedSettingParameter = new MethodLibrary.ParameterStruct[1];
                    // P311 is read from the real inverterNO at index 0, even when a speed is
                    // passed in, because the read comes before the null check.
                    MethodLibrary.ReadWriteResult inverterSpeedSettingResult = new MethodLibrary.ReadWriteResult();
                    inverterSpeedSettingParameter[0].InverterNo = inverterNO;
                    inverterSpeedSettingParameter[0].ParameterNo = "311";
                    inverterSpeedSettingParameter[0].ParameterDataType = "float";
                    inverterSpeedSettingParameter[0].ParameterIndex = 0;
                    string speedsetting = "";
                    // The read result is used only when speed is null.
                    inverterSpeedSettingResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(TraceS7client, inverterSpeedSettingParameter);
                    if (speed == null)
                    {
                        // float.Parse uses the current culture, so the text from the read must
                        // match its decimal separator. The scaled value is turned back into text
                        // for the write.
                        speedsetting = (float.Parse(inverterSpeedSettingResult.Readresult[0]) * speedunit).ToString();//rpm
                    }
                    else
                    {
                        speedsetting = speed;
                    }
                    // Entry 1 of the mode table always receives the speed, so that table needs at
                    // least two rows.
                    inverterMMTrace2SettingParameter[1].ParameterValue = speedsetting;

                    //no source selection:63;job mode selection :inverter no+ axis number
                    string BinaryReadSignalNoSourceSelect = Convert.ToString(Convert.ToInt32("63"), 2);
                    // The same 16+6+10 bit packing as the trigger values, with signal 63 and axis
                    // 0. For inverterNO 2 this gives 63*65536 + 2*1024 = 4130816, stored in the
                    // table's last entry.
                    string BinaryInverterNoSpeedMode = Convert.ToString(inverterNO, 2).PadLeft(6, '0'); // pad to 6 digits
                    string BinaryInverterAxisMode = Convert.ToString(0, 2).PadLeft(10, '0');
                    inverterMMTrace2SettingParameter[inverterTrace2SettingParameterNo.Length / 3 - 1].ParameterValue = Convert.ToInt32(BinaryReadSignalNoSourceSelect + BinaryInverterNoSpeedMode + BinaryInverterAxisMode, 2).ToString();

                    // All mode parameters, including the speed and packed selection, go out in one
                    // batched write.
                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, inverterMMTrace2SettingParameter);

                    //write trace active
                    para4700[0].ParameterValue = "1";
                    // P4700 goes back to 1 only after every earlier write has been issued, which
                    // turns the configured trace on.
                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, para4700);
                }
            }

            // record tracer2.0
            public static void RecordCurrentTraceData(MethodLibrary.S7Struct InverterS7client, string DeviceName, string InverterName, string InverterType)
            {

                // Elapsed time is measured across all 1024 reads and the SQL batch write.
                Stopwatch stopwatch = new Stopwatch();

                // 记录开始时间
                stopwatch.Start();

                // dataToMysql collects the fields of one row and is cleared after each sample.
                // DataList collects the comma-joined rows for the batch insert.
                ArrayList dataToMysql = new ArrayList();
                List<string> DataList = new List<string>();
                // Each pass j reads sample j of every recorded signal, so the 1024 passes walk
                // indexes 0 to 1023 of the trace buffer.
                for (int j = 0; j < 1024; j++)
                {
                    dataToMysql.Add(DeviceName);
                    dataToMysql.Add(InverterName);
                    // The date uses the invariant culture. The time part is seconds plus an
                    // unpadded millisecond count with an "ms" suffix, so 7 ms appears as "7ms" and
                    // not "007ms".
                    dataToMysql.Add(DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                    dataToMysql.Add(string.Format("{0:HH:mm:ss}", (DateTime.Now.ToLocalTime())) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");//时间  

                    // Fixed at eight slots, so inverterTrace2RecordParameterNo may hold at most
                    // eight entries or the loop below goes out of range. Slots it does not fill
                    // keep default values and are still sent in the read.
                    MethodLibrary.ParameterStruct[] Read_data_parameter = new MethodLibrary.ParameterStruct[8];
                    MethodLibrary.ReadWriteResult Read_Data_Result = new MethodLibrary.ReadWriteResult();
                    for (int i = 0; i < (inverterTrace2RecordParameterNo.Length); i++)
                    {
                        Read_data_parameter[i].InverterNo = 1;//controller P4700 so inverter no=1
                        Read_data_parameter[i].ParameterNo = inverterTrace2RecordParameterNo[i];
                        Read_data_parameter[i].ParameterDataType = "float";
                        // The sample number j is the parameter index, so every signal is read at
                        // the same point of the buffer.
                        Read_data_parameter[i].ParameterIndex = j;

                    }
                    // One batched read per sample, which means 1024 S7 round trips for a full
                    // recording.
                    Read_Data_Result = MethodLibrary.ReadInverterParameterwithIndexbyS7(InverterS7client, Read_data_parameter);


                    // Only the first four read results become columns of the row, whatever number
                    // of parameters was read.
                    for (int i = 0; i < 4; i++)
                    {
                        dataToMysql.Add(Read_Data_Result.Readresult[i]);
                    }

                    //add one to a list
                    DataList.Add(string.Join(",", (string[])dataToMysql.ToArray(typeof(string))));
                    // With exactly one row added per pass, the count reaches 1024 only on the last
                    // pass, so the whole recording goes to SQLCurrentRecord as a single batch.
                    if (DataList.Count >= 1024)
                    {
                        MySQL.BatchSQL(SQLname, SQLCurrentRecord, DataList);
                        DataList.Clear();
                    }
                    //write by batch SQL lib
                    dataToMysql.Clear();

                }
                // 停止计时器
                stopwatch.Stop();

                // 获取经过的时间
                string elapsedMilliseconds = stopwatch.ElapsedMilliseconds.ToString();
            }

            /// <param name="version"> 1 means 使用IBMS AI对flash版本警告做描述，0用公司自身表格描述</param>
            public static String[] Eventr2(bool version, String DeviceType, String drivestatus)
            {

                 // Empty unless version is true; the lookup below uses it only in that case.
                 System.Data.DataTable dtFromSQl  = new System.Data.DataTable();
                //AI翻译文本获取
                        //SQLname为自定义设备名
                        //SQLeventinfo代表存放data表的名字
                if (version)
                {
                    // The event table is read again on every call, and column 1 holds the E code
                    // to match.
                    dtFromSQl = MySQL.ReadDataFromSQL(SQLname, SQLeventidinfo);
                }
                
                // Nine slots: [0] Chinese text, [1] English text, and [2] to [8] filled only from
                // the SQL row. When version is false or no row matches, [2] to [8] stay null.
                String[] gettodatalist = new String[9];
                String feedbackReadvalue = "0";
                // drivestatus is compared as exact text, so "08" or " 8" falls through to the
                // default E0246. Each case sets one E code plus built-in text, and that text is
                // the result when the SQL lookup does not replace it.
                switch (drivestatus)
                {
                    case "0":
                        feedbackReadvalue = "E0200";
                        gettodatalist[0] = "运行";
                        gettodatalist[1] = "Running";
                        break;
                    case "8":
                        feedbackReadvalue = "E0248";
                        gettodatalist[0] = "脉冲封锁"; gettodatalist[1] = "Inhabit";
                        break;
                    case "9":
                        feedbackReadvalue = "E0249";
                        gettodatalist[0] = "准备就绪";
                        gettodatalist[1] = "Ready";
                        break;
                    case "10":
                        // Status 10 means something different for control units (S120CU, G130CU,
                        // G150CU, SL150CU) than for other device types, so the E code depends on
                        // DeviceType.
                        if (DeviceType == "S120CU" || DeviceType == "G130CU" || DeviceType == "G150CU" || DeviceType == "SL150CU")
                        {
                            feedbackReadvalue = "E0201";
                            gettodatalist[0] = "运行就绪";
                            gettodatalist[1] = "Ready";
                        }
                        else
                        {
                            feedbackReadvalue = "E0202";
                            gettodatalist[0] = "运行-将“使能设定值”设置为“1” (p1142-p1152)";
                            gettodatalist[1] = "Operation - set (enable  setpoint) = 1 (p1142-p1152)";
                        }
                        break;
                    case "11":
                        feedbackReadvalue = "E0203";
                        gettodatalist[0] = "运行-将“使能速度控制”设置为“1” (p0856)";
                        gettodatalist[1] = "Operation - set (enable speed controller) = 1 (p0856)";
                        break;
                    case "12":
                        feedbackReadvalue = "E0204";
                        gettodatalist[0] = "运行-冻结斜波发生器-将“斜波发生器启动”设为“1” (p1141)";
                        gettodatalist[1] = "Operation RFG frozen set (RFG start) = 1 (p1141)";
                        break;
                    case "13":
                        feedbackReadvalue = "E0205";
                        gettodatalist[0] = "运行-将“使能斜波发生器”设置为“1” (p1140)";
                        gettodatalist[1] = "Operation - set (enable RFG) = 1 (p1140)";
                        break;
                    case "14":
                        feedbackReadvalue = "E0206";
                        gettodatalist[0] = "运行-MotID-励磁或制动开启-SS2-STOP-C";
                        gettodatalist[1] = "Oper. - MotID excit running and/or  brake opens SS2 STOP C";
                        break;
                    case "15":
                        feedbackReadvalue = "E0207";
                        gettodatalist[0] = "运行-打开制动(p1215)";
                        gettodatalist[1] = "Operation - open brake (p1215)";
                        break;
                    case "16":
                        feedbackReadvalue = "E0208";
                        gettodatalist[0] = "运行-通过信号将(ON/OFF1)=1 取消(OFF1)制动";
                        gettodatalist[1] = "Operation - withdraw braking with OFF1 using (ON/OFF1) = 1";
                        break;
                    case "17":
                        feedbackReadvalue = "E0209";
                        gettodatalist[0] = "运行-只能通过OFF2中断OFF3制动";
                        gettodatalist[1] = "Operation - braking with OFF3 can only be interrupted with OFF2";
                        break;
                    case "18":
                        feedbackReadvalue = "E0210";
                        gettodatalist[0] = "运行-在故障时制动-消除故障原因-应答故障";
                        gettodatalist[1] = "Operation - brake on fault -remove fault- acknowledge";
                        break;
                    case "19":
                        feedbackReadvalue = "E0211";
                        gettodatalist[0] = "运行-电枢短路/直流制动生效(p1230,p1231)";
                        gettodatalist[1] = "Operation - armature short-circ./DC brake act. (p1230, p1231)";
                        break;
                    case "20":
                        feedbackReadvalue = "E0212";
                        gettodatalist[0] = "等待启动";
                        gettodatalist[1] = "Wait for run-up";
                        break;
                    case "21":
                        feedbackReadvalue = "E0213";
                        gettodatalist[0] = "运行就绪- 设置“使能运行” = “1” (p0852)";
                        gettodatalist[1] = "Ready for operation - set (Enable operation) = 1 (p0852)";
                        break;
                    case "22":
                        feedbackReadvalue = "E0214";
                        gettodatalist[0] = "运行就绪- 正在去磁(p0347)";
                        gettodatalist[1] = "Ready for operation - de-magnetizing running (p0347)";
                        break;
                    case "23":
                        feedbackReadvalue = "E0215";
                        gettodatalist[0] = "运行就绪- 设置“供电运行” = “1” (p0864)";
                        gettodatalist[1] = "Ready for operation - set (Infeed operation)=1 (p0864)";
                        break;
                    case "25":
                        feedbackReadvalue = "E0216";
                        gettodatalist[0] = "等待 Drive-CliQ 组件自动进行固件升级";
                        gettodatalist[1] = "Wait for automatic FW update of DRIVE-CLiQ components";
                        break;
                    case "31":
                        // Status 31 has three meanings: control units get E0217, the BLM, SLM, ALM
                        // and BLM_MV types get E0218, and all others get E0219.
                        if (DeviceType == "S120CU" || DeviceType == "G130CU" || DeviceType == "G150CU" || DeviceType == "SL150CU")
                        {
                            feedbackReadvalue = "E0217";
                            gettodatalist[0] = "结束调试";
                            gettodatalist[1] = "Commissioning tool download active";
                        }
                        else if (DeviceType == "BLM" || DeviceType == "SLM" || DeviceType == "ALM" || DeviceType == "BLM_MV")
                        {
                            feedbackReadvalue = "E0218";
                            gettodatalist[0] = "接通就绪-预充电正在进行(p0857)";
                            gettodatalist[1] = "Ready for switching on - precharging running (p0857)";
                        }
                        else
                        {
                            feedbackReadvalue = "E0219";
                            gettodatalist[0] = "接通就绪-设置(ON/OFF1) = “0/1” (p0840)";
                            gettodatalist[1] = "Ready for switching on - set (ON/OFF1) =0/1 (p0840)";
                        }
                        break;
                    case "32":
                        feedbackReadvalue = "E0220";
                        gettodatalist[0] = " 接通就绪-设置(ON/OFF1) = “0/1” (p0840)";
                        gettodatalist[1] = "Ready for switching on - set (ON/OFF1）=0/1 (p0840)";
                        break;
                    case "33":
                        feedbackReadvalue = "E0221";
                        gettodatalist[0] = " 移除-复位拓扑结构的错误";
                        gettodatalist[1] = "Remove/acknowledge topology error";
                        break;
                    case "35":
                        if (DeviceType == "S120CU" || DeviceType == "G130CU" || DeviceType == "G150CU" || DeviceType == "SL150CU")
                        {
                            feedbackReadvalue = "E0222";
                            gettodatalist[0] = "执行初步调试";
                            gettodatalist[1] = "Carry out first commissioning";
                        }
                        else
                        {
                            feedbackReadvalue = "E0223";
                            gettodatalist[0] = "接通禁止-执行初步调试(p0010)";
                            gettodatalist[1] = "Switching on inhibited - carry out first commissioning (p0010)";
                        }
                        break;
                    case "41":
                        feedbackReadvalue = "E0224";
                        gettodatalist[0] = "接通禁止-设置(ON/OFF1) = “0” (p0840)";
                        gettodatalist[1] = " Switching on inhibited - set （ON/OFF1 ）=0  (p0840)";
                        break;
                    case "42":
                        feedbackReadvalue = "E0225";
                        gettodatalist[0] = "接通禁止-设置(ON/OFF2) = “0” (p0844-p0845)";
                        gettodatalist[1] = "Switching on inhibited - set (ON/OFF2)=1  (p0844-p0845)";
                        break;
                    case "43":
                        feedbackReadvalue = "E0226";
                        gettodatalist[0] = "接通禁止-设置(ON/OFF3) = “0” (p0848-p0849)";
                        gettodatalist[1] = "Switching on inhibited - set (OC/OFF3)=1 (p0848-p0849)";
                        break;
                    case "44":
                        // Status 44 checks the line module types only, so control units fall into
                        // the E0228 STO branch.
                        if (DeviceType == "BLM" || DeviceType == "SLM" || DeviceType == "ALM" || DeviceType == "BLM_MV")
                        {
                            feedbackReadvalue = "E0227";
                            gettodatalist[0] = "接通禁止-给端子EP提供24V电压(硬件)";
                            gettodatalist[1] = "Switching on inhibited - connect 24 V to terminal EP (hardware)";
                        }
                        else
                        {
                            feedbackReadvalue = "E0228";
                            gettodatalist[0] = "接通禁止-给STO端子提供24V电压(硬件)";
                            gettodatalist[1] = "Switching on inhibited - supply STO terminal w/ 24 V (hardware)";
                        }
                        break;
                    case "45":
                        feedbackReadvalue = "E0229";
                        gettodatalist[0] = "接通禁止-消除故障原因-应答故障";
                        gettodatalist[1] = "Switching on inhibited - remove fault cause-acknowledge fault";
                        break;
                    case "46":
                        feedbackReadvalue = "E0230";
                        gettodatalist[0] = "接通禁止-结束调试模式(p0009-p0010)";
                        gettodatalist[1] = "Switching on inhibited - exit commissioning mode (p0009-p0010)";
                        break;
                    case "60":
                        if (DeviceType == "BLM" || DeviceType == "SLM" || DeviceType == "ALM" || DeviceType == "BLM_MV")
                        {
                            feedbackReadvalue = "E0231";
                            gettodatalist[0] = "整流单元禁用/不可运行";
                            gettodatalist[1] = "Infeed deactivated/not operational";
                        }
                        else
                        {
                            feedbackReadvalue = "E0232";
                            gettodatalist[0] = "驱动对象禁用 / 不可运行";
                            gettodatalist[1] = "Drive object deactivated/not operational";
                        }
                        break;
                    case "70":
                        feedbackReadvalue = "E0233";
                        gettodatalist[0] = "初始化";
                        gettodatalist[1] = "Initialization";
                        break;
                    case "71":
                        feedbackReadvalue = "E0234";
                        gettodatalist[0] = "准备就绪";
                        gettodatalist[1] = "Ready";
                        break;
                    case "80":
                        feedbackReadvalue = "E0235";
                        gettodatalist[0] = "正在复位";
                        gettodatalist[1] = "Reset active";
                        break;
                    case "99":
                        feedbackReadvalue = "E0236";
                        gettodatalist[0] = "软件内部错误";
                        gettodatalist[1] = "Internal software error";
                        break;
                    case "101":
                        feedbackReadvalue = "E0237";
                        gettodatalist[0] = "设定拓扑结构";
                        gettodatalist[1] = "Specify topology";
                        break;
                    case "111":
                        feedbackReadvalue = "E0238";
                        gettodatalist[0] = "插入传动对象";
                        gettodatalist[1] = "Insert drive object";
                        break;
                    case "112":
                        feedbackReadvalue = "E0239";
                        gettodatalist[0] = "删除传动对象";
                        gettodatalist[1] = "Delete drive object";
                        break;
                    case "113":
                        feedbackReadvalue = "E0240";
                        gettodatalist[0] = "修改传动对象号";
                        gettodatalist[1] = "Change drive object number";
                        break;
                    case "114":
                        feedbackReadvalue = "E0241";
                        gettodatalist[0] = "修改组件号";
                        gettodatalist[1] = "Change component number";
                        break;
                    case "115":
                        feedbackReadvalue = "E0242";
                        gettodatalist[0] = "执行参数下载";
                        gettodatalist[1] = "Run parameter download";
                        break;
                    case "117":
                        feedbackReadvalue = "E0243";
                        gettodatalist[0] = "删除组件";
                        gettodatalist[1] = "Delete component";
                        break;
                    case "200":
                        feedbackReadvalue = "E0244";
                        gettodatalist[0] = "等待启动/子系统启动";
                        gettodatalist[1] = "Wait for booting/partial booting";
                        break;
                    case "250":
                        feedbackReadvalue = "E0245";
                        gettodatalist[0] = "设备报告拓扑结构错误";
                        gettodatalist[1] = " Device signals a topology error";
                        break;
                    default:
                        // Any status value not listed, including null, ends up here with a message
                        // pointing the user to r2.
                        feedbackReadvalue = "E0246";
                        gettodatalist[0] = "无法识别装置状态请查看r2";
                        gettodatalist[1] = "Unable to identify device status- please check r2";
                        break;

                }
                //逐一匹配遍历存进gettodatalist
                //AI文本获取
                if (version)
                {
                    // Every row is scanned with no break, so when several rows share the E code,
                    // the last one wins.
                    for (int i = 0; i < dtFromSQl.Rows.Count; i++)
                    {
                        // The comparison is on the text form of column 1, which must equal the E
                        // code exactly.
                        if (feedbackReadvalue == dtFromSQl.Rows[i][1].ToString())
                        {
                            // Columns 7 and 8 replace the built-in Chinese and English text, and
                            // columns 3, 5, 6, 9 and 10 fill slots 3 to 7.
                            gettodatalist[0] = dtFromSQl.Rows[i][7].ToString();
                            gettodatalist[1] = dtFromSQl.Rows[i][8].ToString();
                            gettodatalist[2] = feedbackReadvalue;
                            gettodatalist[3] = dtFromSQl.Rows[i][3].ToString();
                            gettodatalist[4] = dtFromSQl.Rows[i][5].ToString();
                            gettodatalist[5] = dtFromSQl.Rows[i][6].ToString();
                            gettodatalist[6] = dtFromSQl.Rows[i][9].ToString();
                            gettodatalist[7] = dtFromSQl.Rows[i][10].ToString();
                            // Slot 8 is the raw status value that was passed in, so callers can
                            // see the input next to its code.
                            gettodatalist[8] = drivestatus.ToString();
                        }
                    }
                }
                
                // Slots 0 and 1 are set in every case, but slots 2 to 8 can be null.
                return gettodatalist;
                

            }


            /// <returns>返回故障中文中文,英文,编码代码0，故障类型3，中文解释，英文解释</returns>
            public static String[] EventFault(String faultcode)
            {
                // Layout: [0] Chinese name, [1] English name, [2] code with F prefix, [3] type
                // "0", [4] and [5] category text, [6] Chinese explanation, [7] English
                // explanation.
                string[] conversioEventinfo = new string[8];
                // The prefix is added only for the returned code; matching below uses faultcode
                // without it.
                string faultcodeE = "F" + faultcode;
                // Both the Chinese and English solution tables are read from SQL on every call, so
                // each lookup costs two full table reads.
                System.Data.DataTable dtFaultsolution = MySQL.ReadDataFromSQL(SQLname, SQLFaultsolution);
                System.Data.DataTable dtFaultsolutionEn = MySQL.ReadDataFromSQL(SQLname, SQLFaultsolutionen);
                // Slots 2 to 5 are fixed before the lookup, so they are filled even when no row
                // matches.
                conversioEventinfo[2] = faultcodeE;
                conversioEventinfo[3] = "0";
                conversioEventinfo[4] = "装置故障";
                conversioEventinfo[5] = "Device Fault";

                for (int i = 0; i < dtFaultsolution.Rows.Count; i++)
                {

                    // All non-digit characters are removed from column 1 before the exact text
                    // match. A row "F07801" becomes "07801", which matches faultcode "07801" but
                    // not "7801", so leading zeros matter.
                    if (faultcode == Regex.Replace(dtFaultsolution.Rows[i][1].ToString(), @"\D", ""))
                    {
                        conversioEventinfo[0] = dtFaultsolution.Rows[i][2].ToString();
                        conversioEventinfo[6] = dtFaultsolution.Rows[i][4].ToString();
                        // The first matching row wins. Without any match, slots 0 and 6 stay null.
                        break;
                    }
                }
                // The English table is searched separately with the same rule, so a code can have
                // Chinese text but no English text, or the other way round.
                for (int i = 0; i < dtFaultsolutionEn.Rows.Count; i++)
                {

                    if (faultcode == Regex.Replace(dtFaultsolutionEn.Rows[i][1].ToString(), @"\D", ""))
                    {
                        conversioEventinfo[1] = dtFaultsolutionEn.Rows[i][2].ToString();
                        conversioEventinfo[7] = dtFaultsolutionEn.Rows[i][4].ToString();
                        break;
                    }
                }
                // Slots 0, 1, 6 and 7 are null wherever their table had no matching row.
                return conversioEventinfo;
            }

            // 方法：输入一个字符串，按冒号断开
            public static string[] SplitByColon(string input)
            {
                // Returns one element per colon-separated piece, including empty pieces. "a::b"
                // gives three elements, an empty input gives one empty element, and null throws.
                return input.Split(':');
            }
            /// <returns>返回报警中文中文,英文,编码代码2，故障类型3，中文解释，英文解释</returns>
            public static String[] EventAlarm(String Alarmcode)
            {
                // Same layout as EventFault, but with an A prefix, type "2", and alarm category
                // text.
                string[] conversioEventinfo = new string[8];
                string AlarmcodeA = "A" + Alarmcode;

                // The same solution tables as for faults are searched, so fault and alarm codes
                // share one table and are told apart only by the digits in column 1.
                System.Data.DataTable dtFaultsolution = MySQL.ReadDataFromSQL(SQLname, SQLFaultsolution);
                System.Data.DataTable dtFaultsolutionEn = MySQL.ReadDataFromSQL(SQLname, SQLFaultsolutionen);
                conversioEventinfo[2] = AlarmcodeA;
                // Type "2" marks an alarm, where EventFault uses "0".
                conversioEventinfo[3] = "2";
                conversioEventinfo[4] = "装置报警";
                conversioEventinfo[5] = "Device Alarm";

                // Each row that does not match writes the unknown-alarm text, and a match
                // overwrites it and stops. The result is the match text when one exists, the
                // placeholder when the table has rows but none match, and null when the table is
                // empty.
                for (int i = 0; i < dtFaultsolution.Rows.Count; i++)
                {

                    if (Alarmcode == Regex.Replace(dtFaultsolution.Rows[i][1].ToString(), @"\D", ""))
                    {
                        conversioEventinfo[0] = dtFaultsolution.Rows[i][2].ToString();
                        conversioEventinfo[6] = dtFaultsolution.Rows[i][4].ToString();
                        break;
                    }
                    //未知报警
                    else
                    {
                        // Written again on every non-matching row, so only its value after the
                        // loop counts.
                        conversioEventinfo[0] = "未知报警";
                        conversioEventinfo[6] = "未知报警";
                    }
                }
                // The English search follows the same rule on its own. The placeholder written
                // here is also the Chinese text "未知报警", not English.
                for (int i = 0; i < dtFaultsolutionEn.Rows.Count; i++)
                {
                    if (Alarmcode == Regex.Replace(dtFaultsolutionEn.Rows[i][1].ToString(), @"\D", ""))
                    {
                        conversioEventinfo[1] = dtFaultsolutionEn.Rows[i][2].ToString();
                        conversioEventinfo[7] = dtFaultsolutionEn.Rows[i][4].ToString();
                        break;
                    }
                    //未知报警
                    else
                    {
                        // Slots 1 and 7 get this text when the English table has rows but none
                        // match.
                        conversioEventinfo[1] = "未知报警";
                        conversioEventinfo[7] = "未知报警";
                    }
                }
                // The returned array has the same layout as the one from EventFault.
                return conversioEventinfo;

            }
            /// <summary>
            /// 装置运行、故障、报警V4.1->>写入Mysql数据库
            /// </summary>
            /// <param name="EventToSQLAux"></param>
            public static void AuxEvent(ThreadParameterStruct[][] EventToSQLAux)
            {
                //字符串数组DeviceName：InverterName：YYYY-MM-DD：HH:mm:ss ms:状态代码

                ArrayList SendMysql = new ArrayList();
                // DataToPublish, SendMysqlAux and DataToPublishAux are created but not filled in
                // this method.
                DataToProtocolStruct DataToPublish = new DataToProtocolStruct();

                ArrayList SendMysqlAux = new ArrayList();
                DataToProtocolStruct DataToPublishAux = new DataToProtocolStruct();
                // Not used by the loop below.
                string[] SXunitparameter = new string[2];

                // One try around both loops: an exception on any channel stops processing of every
                // channel after it, and it is logged only once.
                try
                {
                    // The outer array groups channels and the inner arrays hold one entry per
                    // channel; each entry brings its own S7 client and inverter number.
                    for (int j = 0; j < EventToSQLAux.Count(); j++)
                    {
                        for (int i = 0; i < EventToSQLAux[j].Count(); i++)
                        {
                            // SendMysql is filled for each entry and never cleared inside the
                            // loop, so it grows across all channels of one call.
                            SendMysql.Add(EventToSQLAux[j][i].DeviceName);
                            SendMysql.Add(EventToSQLAux[j][i].VectorName);

                            string Date = "";
                            // Local date in the invariant culture. Uploadmonth takes its first
                            // seven characters, so "yyyy/MM/dd" becomes "yyyy_MM".
                            Date = DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture); ; ;//日期，防止数据库查询
                            string Uploadmonth = Date.ToString().Substring(0, 7).Replace("/", "_");//上传月份
                            SendMysql.Add(Date);                                           //时间  
                            SendMysql.Add(string.Format("{0:HH:mm:ss}", (DateTime.Now.ToLocalTime())) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");       //时间  
                            #region 读状态参数32+控制字+辅助读
                            //--32+状态字94E
                            //--32+控制字0E4            
                            //--1+报警代码2 
                            //--825+故障代码3 
                            MethodLibrary.ParameterStruct[] Read_Parameter = new MethodLibrary.ParameterStruct[3];
                            MethodLibrary.ReadWriteResult Read_Result = new MethodLibrary.ReadWriteResult();
                            // Row order sets the order of the results: 0 is r2 as i16, 1 is 2131
                            // and 2 is 2132, both u16. The fields below depend on this order.
                            string[,] eventParameters = new string[,]
                                {//84:32+状态字94E
                            {"2", "i16" },//1:32+控制字0E4 辅助读存在点表中

                            {"2131", "u16" },
                            {"2132", "u16" },
                                };

                            // The loop runs three times, matching the three rows of
                            // eventParameters, all at index 0.
                            for (int k = 0; k < 3; k++)
                            {
                                Read_Parameter[k].ParameterNo = eventParameters[k, 0];
                                Read_Parameter[k].ParameterIndex = 0;
                                Read_Parameter[k].ParameterDataType = eventParameters[k, 1];
                                // The inverter number comes from the first entry of the channel's
                                // own parameters array, so each channel needs at least one
                                // parameter.
                                Read_Parameter[k].InverterNo = EventToSQLAux[j][i].parameters[0].InverterNo;
                            }

                            // One batched read per channel on that channel's S7 client.
                            Read_Result = MethodLibrary.ReadInverterParameterwithIndexbyS7(EventToSQLAux[j][i].Client, Read_Parameter);
                            // Only a successful read produces an event; a failed read is logged
                            // and that channel is skipped for this pass.
                            if (Read_Result.success == true)
                            {
                                // Status takes r2 (result 0), Faultcode takes 2131 (result 1) and
                                // Alarmcode takes 2132 (result 2). Controlvalid is the fixed text
                                // "0E4", and Version is set from V41.
                                DataToEnventSQL EventToSQLTmp = new DataToEnventSQL
                                {
                                    Devicename = EventToSQLAux[j][i].DeviceName,
                                    //--新增版本判断
                                    Version = V41,

                                    //--通道名称
                                    Vectorname = EventToSQLAux[j][i].VectorName,

                                    //--32+状态字
                                    //--EDr0r 直接读
                                    Status = Read_Result.Readresult[0].ToString(),

                                    //--辅助读 0E4 报警 故障
                                    Controlvalid = "0E4",

                                    Alarmcode = Read_Result.Readresult[2].ToString(),

                                    Faultcode = Read_Result.Readresult[1].ToString(),

                                    //--vectortype类型
                                    VectorType = EventToSQLAux[j][i].VectorType
                                };

                                // Each channel produces one call to EventToSQL, which handles the
                                // record from here on.
                                EventToSQL(EventToSQLTmp);
                            }
                            else
                            {
                                // The message includes the read log text so the failed channel can
                                // be traced.
                                logger.WriteLog("辅助线程读取故障代码有误" + Read_Result.log);
                            }
                            #endregion
                           






                        }

                    }
                }




                catch (Exception ex)
                {

                    // The exception text gets the method name added, because one catch covers
                    // every channel.
                    logger.WriteLog(ex.ToString() + "AuxEvent");

                }

            }



        }
    }
}
