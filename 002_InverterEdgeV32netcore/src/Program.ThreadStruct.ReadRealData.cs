/*
 * Runs an endless polling loop for one group of drive units that share a device connection, passed
 * in as a ThreadParameterStruct array. Each pass waits on envent and then walks the units in
 * order. While the first unit's client is connected, it reads that unit's parameters over S7 and
 * builds a flat ArrayList row: device name, vector name, date, time, then values. It rewrites the
 * fault and alarm slots, feeds the per-type StatusClass and FaultClass trackers, and hands the row
 * to EventPublish.DataToProtocols for a table named with a yyyy_MM suffix. VectorType selects the
 * reads and the row layout; G120, S200 and G220 go through two branches per pass. DCvoltage, taken
 * from slot 9 of later branches, persists across units and passes and gates the trace arming done
 * in the CU branch.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using Dec;
using System.Numerics;
using static InverterEdgeV32netcore.MethodLibrary;
using System.Collections.Immutable;
using System.Net.Mail;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {

            public partial class ThreadStruct
            {
                //创建线程读取实时数据的函数
                public void ThreadReadRealData(object data)
                {
                    // The thread argument must be a ThreadParameterStruct array, or this cast
                    // throws before the loop starts. Per-unit work reads parameter[a]. The
                    // connection check, reconnects and most trace calls use parameter[0], so the
                    // first unit's client and host address act as the connection for the whole
                    // group.
                    ThreadParameterStruct[] parameter = (ThreadParameterStruct[])data;
                    // r2PerUnit holds one r2 per unit, and these per-unit trackers are sized to the
                    // number of units. Their index a must match parameter's index.
                    ArrayList[] r2PerUnit = new ArrayList[parameter.Count()];             
                    // Holds the outcome of the last Trace1Active call, or the flag set from
                    // parameters 4705 and 4710 in the CU branch. It is declared outside the loop,
                    // so its value survives from pass to pass.
                    bool triggeron = false;
                    // Kept as text and shared by all units and passes. The BLM, SLM and ALM
                    // branches and the three drive branches further down overwrite it with slot 9
                    // of their row. The starting "100" fails every "> 500" test in the CU branch,
                    // so the voltage-gated trace steps stay idle until such a row has been read.
                    string DCvoltage = "100";
                    // Counts unit iterations that found the connection down. It is reset to 0 the
                    // moment any unit finds it up, and it limits how many offline event rows a
                    // single outage can publish.
                    int WarnningRecoveryCount = 0;
                    for (int a = 0; a < parameter.Count(); a++)
                    {
                        r2PerUnit[a] = new ArrayList {
                            parameter[a].r2
                        };
                    }
                    // One shared status tracker for every CU-type unit and for the S200 and G220
                    // CU-style record. All status trackers here are wired to r2Changed. Every
                    // branch fills r2Data before it assigns MyValue, so a handler raised by that
                    // assignment can read this unit's row and type.
                    StatusClass statusClass = new StatusClass();
                    statusClass.OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    // Single tracker used by the SL150CU, GL150CU, GM150CU, GH150CU and SM150CU
                    // branch; all such units in the group share it.
                    StatusClass statusClass_MM = new StatusClass();
                    statusClass_MM.OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    // Status tracker for BLM and BLM_MV rows. It is updated only when slot 7 of
                    // the row is not "0".
                    StatusClass statusClass_BLM = new StatusClass();
                    statusClass_BLM.OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    // Status tracker for SLM rows. Like BLM, it is updated only when slot 7 is not
                    // "0".
                    StatusClass statusClass_SLM = new StatusClass();
                    statusClass_SLM.OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    // Status tracker for ALM and ALM_MV rows, gated on slot 7 in the same way.
                    StatusClass statusClass_ALM = new StatusClass();
                    statusClass_ALM.OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    // Per-unit trackers indexed by a and used by the SL150MM branch. Sizing them
                    // to parameter.Count() keeps each unit's last status apart, so one unit's
                    // value never masks another's change.
                    StatusClass[] statusClass_MM1 = new StatusClass[parameter.Count()];
                    // A single tracker shared by every DCM unit in the group, unlike the per-unit
                    // arrays around it.
                    StatusClass statusClass_MM1FF = new StatusClass();
                    statusClass_MM1FF.OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    // Each per-unit tracker gets its own r2Changed subscription. An index without
                    // one would never reach the handler.
                    for (int a = 0; a < parameter.Count(); a++)
                    {
                        statusClass_MM1[a] = new StatusClass();
                        statusClass_MM1[a].OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    }
                    // Per-unit trackers used by the branch for S120MM, G120, G130MM, G150MM,
                    // GL150MM, GM150MM, GH150MM, V90MM, SM150MM, G220 and S200.
                    StatusClass[] statusClass_MM2 = new StatusClass[parameter.Count()];
                    for (int a = 0; a < parameter.Count(); a++)
                    {
                        statusClass_MM2[a] = new StatusClass();
                        statusClass_MM2[a].OnMyValueChanged += new StatusClass.MyValueChanged(r2Changed);
                    }
                    // Fault trackers are wired to FaultAlarmRecord. Each takes the formatted slot
                    // 5 text as MyValue and a one-element jagged array wrapping parameter as
                    // r2Data. FaultClassCU serves the CU branch and the S200/G220 branch.
                    FaultClass FaultClassCU = new FaultClass();
                    FaultClassCU.OnMyValueChanged += new FaultClass.MyValueChanged(FaultAlarmRecord);
                    // Fault tracker for ALM and ALM_MV, fed only when slot 7 is not "0".
                    FaultClass FaultClassAlm = new FaultClass();
                    FaultClassAlm.OnMyValueChanged += new FaultClass.MyValueChanged(FaultAlarmRecord);
                    // Fault tracker for BLM and BLM_MV, gated on slot 7 like the BLM status
                    // tracker.
                    FaultClass FaultClassBLM = new FaultClass();
                    FaultClassBLM.OnMyValueChanged += new FaultClass.MyValueChanged(FaultAlarmRecord);
                    // Fault tracker for SLM, gated on slot 7.
                    FaultClass FaultClassSLM = new FaultClass();
                    FaultClassSLM.OnMyValueChanged += new FaultClass.MyValueChanged(FaultAlarmRecord);
                    // Per-unit fault trackers fed by the drive branch that also uses
                    // statusClass_MM2.
                    FaultClass[] FaultClassMM1 = new FaultClass[parameter.Count()];
                    // Single fault tracker shared by all DCM units.
                    FaultClass FaultClassMM1FF = new FaultClass();
                    FaultClassMM1FF.OnMyValueChanged += new FaultClass.MyValueChanged(FaultAlarmRecord);
                    for (int a = 0; a < parameter.Count(); a++)
                    {
                        FaultClassMM1[a] = new FaultClass();
                        FaultClassMM1[a].OnMyValueChanged += new FaultClass.MyValueChanged(FaultAlarmRecord);
                    }
                    // Per-unit fault trackers fed by the SL150MM branch together with
                    // statusClass_MM1.
                    FaultClass[] FaultClassMM2 = new FaultClass[parameter.Count()];
                    for (int a = 0; a < parameter.Count(); a++)
                    {
                        FaultClassMM2[a] = new FaultClass();
                        FaultClassMM2[a].OnMyValueChanged += new FaultClass.MyValueChanged(FaultAlarmRecord);
                    }
                    // The loop body never calls Set on envent itself. Every pass after the first
                    // proceeds only when envent is signalled again from outside this method.
                    envent.Set();
                    // Wait in milliseconds after parameter 4700 index 0 is written with 0 when the
                    // alarm slot shows A2050 or A2070. It blocks the whole group for that time.
                    int tracedelayms = 50;
                    // Last values seen at parameter 4797 indices 1 and 0. A trace is recorded only
                    // when both differ from these, so the same pair is not stored twice across
                    // passes.
                    string Traceon1st = "0";
                    string Traceon2nd = "0";
                    // Gates all trace handling for CU-type units whose CUinfo does not contain
                    // "X". It starts false.
                    bool Halarmtrigger1st = false;
                    // Pass counter. It is reset when it passes 10000, so it stays in range and
                    // cannot overflow.
                    int passCount = 0;
                    // Captured once. Converting UtcNow through TimeZoneInfo.Local yields local
                    // wall-clock time, which is used for the date slot, the time slot and the
                    // monthly table suffix.
                    TimeZoneInfo appTimeZone = TimeZoneInfo.Local;

                    // This loop has no exit. Exceptions inside a pass are caught below, so a bad
                    // read costs one pass rather than the thread.
                    while (true)
                    {
                        // Incremented before the wait, so it counts passes that were started,
                        // including ones still blocked on envent.
                        passCount++;
                        // On the pass where it reaches 10001, it is set back to 0, so it cycles
                        // through 0 to 10000.
                        if (passCount > 10000)
                        {
                            passCount = 0;
                        }
                        
                        // Each pass waits on envent. It is set at startup, before the loop, so the
                        // first pass runs at once.
                        envent.WaitOne();
                        // A fresh row list for each pass. Each type branch fills it from slot 0,
                        // publishes it and clears it, so it is empty again when the next unit
                        // starts.
                        ArrayList dataRow = new ArrayList { };
                        // Created once per pass and reused for every unit. Fields set by one
                        // branch, such as DeviceName, InverterName or MQTTtopic, stay set for
                        // units published after it in the same pass, unless the offline path
                        // replaces data1.
                        EventPublish.DataToProtocolStruct data1 = new EventPublish.DataToProtocolStruct { } ;
                        // This try wraps the whole unit loop. An exception from a branch without
                        // its own try, such as BLM, SLM or the three drive branches, skips the
                        // remaining units of this pass; the loop resumes at the next pass.
                        try
                        {
                            // Units are handled in array order. The DCvoltage that a CU unit sees
                            // comes from the latest BLM, SLM, ALM or drive row, which may belong
                            // to an earlier unit in this pass or to the previous pass.
                            for (int a = 0; a < parameter.Count(); a++)
                            {
                                // Only the first unit's client is checked, so every unit in the
                                // group is treated as up or down together, even though the reads
                                // below go through parameter[a].Client.
                                if (parameter[0].Client.client.Connected)
                                {
                                    // Any connected unit clears the offline counter, so the next
                                    // outage starts its event limit from zero again.
                                    WarnningRecoveryCount = 0;
                                    //启动秒表 计时
                                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                                    // The stopwatch is started for each unit iteration, and a new
                                    // one is created each time.
                                    sw.Start();
                                    // Sized to the unit's parameter count. Each branch replaces it
                                    // with the array it actually reads, so the initial size has no
                                    // effect on the reads.
                                    MethodLibrary.ParameterStruct[] sourceCU = new MethodLibrary.ParameterStruct[parameter[a].parameters.Count()];
                                    // Slots 0 to 3 are the same in every record: device name,
                                    // vector name, date and time. Branches append read values from
                                    // slot 4 on, so every fixed index used below, up to 27, counts
                                    // these four fields.
                                    dataRow.Add(parameter[a].DeviceName);
                                    dataRow.Add(parameter[a].VectorName);
                                    // Read once per unit, so all slots of this record share one
                                    // timestamp. The date string and the month suffix are cut from
                                    // it.
                                    DateTime deviceTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, appTimeZone);
                                    // The "yyyy_MM_dd" form has ten characters. Its first seven,
                                    // "yyyy_MM", become ToDatebaseMuch and select the monthly
                                    // table.
                                    string ToDatebase = deviceTime.ToString("yyyy_MM_dd");
                                    string ToDatebaseMuch = ToDatebase.Substring(0, 7);
                                    // Slot 2 uses slashes in place of underscores; the underscore
                                    // form is kept only for table names.
                                    dataRow.Add(ToDatebase.Replace("_", "/"));
                                    // Milliseconds are not zero-padded, so 7 ms is written as
                                    // "HH:mm:ss 7ms" and 123 ms as "HH:mm:ss 123ms".
                                    dataRow.Add(deviceTime.ToString("HH:mm:ss") + " " + deviceTime.Millisecond.ToString() + "ms");
                                    // CU-type units. G120 is matched here and again by the drive
                                    // branch below: this branch writes its own CU record first,
                                    // then the drive branch rebuilds the header. The single |
                                    // operator evaluates every comparison, which does not change
                                    // the result.
                                    if (parameter[a].VectorType == "S120CU" | parameter[a].VectorType == "G130CU" |

                                        parameter[a].VectorType == "G150CU" | parameter[a].VectorType == "V90CU" | parameter[a].VectorType == "G120" | parameter[a].VectorType == "DCMCU")
                                    {
                                        try
                                        {
                                            // Uses the separate CUparameters list, not parameters.
                                            // An empty list skips the read, the record and all
                                            // trace handling for this unit.
                                            sourceCU = parameter[a].CUparameters;
                                            if (sourceCU.Count() > 0)
                                            {
                                                // One batched read. Results come back in sourceCU
                                                // order, so entry i of sourceCU ends up in slot 4 +
                                                // i.
                                                ReadWriteResult resultCU = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                                // A null first result is treated as a failed read.
                                                // Only the log is written and no values are added,
                                                // so the row still has just the four header fields.
                                                if (resultCU.Readresult[0] == null)
                                                {
                                                    // The log joins the read's own log text with the
                                                    // unit names and the live Connected flag, so a drop
                                                    // can be told apart from a bad parameter.
                                                    logger.WriteLog(resultCU.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "CU读写错误," + parameter[a].Client.client.Connected);
                                                }
                                                else
                                                {
                                                    // Every result except the last is copied raw; the
                                                    // last one is held back and stored divided by 100.
                                                    // With eight CU parameters, slots 4 to 10 take raw
                                                    // values and slot 11 holds the last one, so 5000
                                                    // becomes "50.00".
                                                    for (int b = 0; b < resultCU.Readresult.Count() - 1; b++)
                                                    {
                                                        dataRow.Add(resultCU.Readresult[b]);
                                                    }
                                                }
                                                // This line runs even when the read failed. If
                                                // Readresult[0] was null, the last slot is normally
                                                // null as well, Convert.ToSingle(null) gives 0, and
                                                // "0.00" is added to a record that has only four
                                                // fields. The dataRow[5] access below then throws,
                                                // and the catch clears the list.
                                                dataRow.Add((Convert.ToSingle(resultCU.Readresult[resultCU.Readresult.Count() - 1]) / 100).ToString("0.00"));
                                                // formattedRow is the same list object as dataRow, not a
                                                // copy, so every edit made through formattedRow below
                                                // also changes the record that is published as
                                                // dataRow.
                                                ArrayList formattedRow = dataRow;
                                                // Slot 5 holds the fault code read from the device.
                                                // When it is not "0", it is replaced by text listing
                                                // up to eight entries from the fault buffer.
                                                if (dataRow[5].ToString() != "0")
                                                {
                                                    // Emptied before the loop below appends to it. If
                                                    // the first buffer code is "0", the slot ends up
                                                    // empty rather than "0".
                                                    formattedRow[5] = "";
                                                    // Builds eight reads of parameter 947, indices 0 to
                                                    // 7, as u32. All are addressed to the inverter
                                                    // number of the unit's first parameter entry.
                                                    MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        faultCodeSource[i].ParameterNo = "947";
                                                        faultCodeSource[i].ParameterIndex = i;
                                                        faultCodeSource[i].ParameterDataType = "u32";
                                                        faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                    }
                                                    // One batched read for all eight codes.
                                                    // Readresult[i] lines up with index i.
                                                    ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                    // Matching reads of parameter 949 at the same
                                                    // indices, so faultValues.Readresult[i] pairs with
                                                    // faultCodes.Readresult[i].
                                                    MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        faultValueSource[i].ParameterNo = "949";
                                                        faultValueSource[i].ParameterIndex = i;
                                                        faultValueSource[i].ParameterDataType = "u32";
                                                        faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                    }
                                                    // A second round trip, so the pair is read at two
                                                    // slightly different moments.
                                                    ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                    // Walks the pairs in index order and stops at the
                                                    // first code of "0". Entries after an empty one are
                                                    // never shown.
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        if (faultCodes.Readresult[i] == "0")
                                                        {
                                                            break;
                                                        }
                                                        // int.Parse is applied to a u32 value, so any value
                                                        // above 2147483647 throws OverflowException and the
                                                        // branch's catch drops this unit's record.
                                                        // Convert.ToString(x, 2) writes binary without
                                                        // leading zeros, so 10 becomes "1010".
                                                        string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                        // The decimal part is the raw text as read, with no
                                                        // parsing.
                                                        string decimaly = faultValues.Readresult[i];
                                                        // Base 16 in upper case, so 10 becomes "A" and 255
                                                        // becomes "FF".
                                                        string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                        // Each entry is F plus the code, a dash, then
                                                        // binary/decimal/hex of the value. For example, code
                                                        // 7900 with value 10 gives "F7900-1010/10/A".
                                                        var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                        // Slot 5 is typed object, so += concatenates its
                                                        // string form with the entry. Two entries give
                                                        // "F1-1/1/1:F2-10/2/2:" before the trailing colon is
                                                        // trimmed.
                                                        formattedRow[5] += faultEntry + ":";
                                                    }
                                                    // This strips the trailing ':' from the list. If the
                                                    // very first code is "0", slot 5 stays "".
                                                    formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                                }
                                                if (dataRow[6].ToString() != "0")
                                                {
                                                    // Non-zero alarm codes get an "A" prefix. For
                                                    // example, 2050 is stored as "A2050". The comparison
                                                    // below reads dataRow[6], which is the same slot, so
                                                    // it compares the prefixed text.
                                                    formattedRow[6] = ("A" + formattedRow[6].ToString());
                                                }
                                                // Slot 4, the first value read, is the status fed to
                                                // the tracker. The three r2Data fields are filled
                                                // before MyValue is assigned, so a change handler
                                                // finds this unit's row and type.
                                                statusClass.r2Data.r2status = dataRow[4].ToString();
                                                statusClass.r2Data.DataToSQL = formattedRow;
                                                statusClass.r2Data.VectorType = parameter[a].VectorType;
                                                statusClass.MyValue = dataRow[4].ToString();
                                                // FaultClass.r2Data is a jagged array, so the unit
                                                // array is wrapped as its only element.
                                                ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                                // temp[0] references the live parameter
                                                // array itself.
                                                temp[0] = parameter;
                                                FaultClassCU.r2Data = temp;
                                                // Assigned after slot 5 is rewritten, so the fault
                                                // tracker sees the formatted entry text. With no
                                                // fault, slot 5 is still "0" and that value is
                                                // passed on.
                                                FaultClassCU.MyValue = dataRow[5].ToString();
                                                //形成文件结果
                                                data1.SQLname = SQLname;
                                                // The table name is the CU sheet base plus the
                                                // yyyy_MM suffix, so each month's records go to
                                                // their own table.
                                                data1.SQLTableName = SQLRealData_CUSheetName + ToDatebaseMuch;
                                                // This is the same list as formattedRow, so the
                                                // published record carries the reformatted slots 5
                                                // and 6.
                                                data1.DatatoMySQL = dataRow;
                                                data1.Update = false;
                                                // Published before the trace handling below. A
                                                // failure in the trace reads or writes cannot stop
                                                // this record, but it skips the Clear below, which
                                                // the catch then does.
                                                EventPublish.DataToProtocols(data1);
                                                // This compares slot 6 after it has already been
                                                // prefixed, because dataRow and formattedRow share
                                                // storage.
                                                if (dataRow[6].ToString() == "A2050" | dataRow[6].ToString() == "A2070")
                                                {
                                                    // One write of "0" to parameter 4700 index 0 as i16,
                                                    // addressed to inverter number 1 rather than to the
                                                    // unit's own number.
                                                    MethodLibrary.ParameterStruct[] source = new MethodLibrary.ParameterStruct[1];
                                                    source[0].ParameterValue = "0";
                                                    source[0].InverterNo = 1;
                                                    source[0].ParameterIndex = 0;
                                                    source[0].ParameterNo = "4700";
                                                    source[0].ParameterDataType = "i16";
                                                    // Uses the array-based write on this unit's client.
                                                    MethodLibrary.WriteInverterParameterwithIndexbyS7(parameter[a].Client, source);
                                                    // Blocks this polling thread for tracedelayms (50
                                                    // ms), which delays every later unit in the pass.
                                                    System.Threading.Thread.Sleep(tracedelayms);
                                                }
                                                else if (Halarmtrigger1st && !(parameter[a].CUinfo.Contains("X")))
                                                {
                                                    // Three reads: 4705 indices 0 and 1, then 4710 index
                                                    // 0, all i16, addressed to the first unit's first
                                                    // inverter number. Readresult[0], [1] and [2] below
                                                    // are these three, in that order.
                                                    MethodLibrary.ParameterStruct[] source1 = new MethodLibrary.ParameterStruct[3];
                                                    for (int i = 0; i < 2; i++)
                                                    {
                                                        source1[i].InverterNo = parameter[0].parameters[0].InverterNo;
                                                        source1[i].ParameterNo = "4705";
                                                        source1[i].ParameterDataType = "i16";
                                                        source1[i].ParameterIndex = i;
                                                    }
                                                    source1[2].InverterNo = parameter[0].parameters[0].InverterNo;
                                                    source1[2].ParameterNo = "4710";
                                                    source1[2].ParameterDataType = "i16";
                                                    source1[2].ParameterIndex = 0;
                                                    ReadWriteResult result1 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, source1);
                                                    // 4705 index 0 of "2" together with 4710 of "8" or
                                                    // "6" only sets triggeron; nothing is written to the
                                                    // device at this point.
                                                    if (result1.Readresult[0] == "2")
                                                    {
                                                        if (result1.Readresult[2] == "8" | result1.Readresult[2] == "6")
                                                        {
                                                            triggeron = true;
                                                        }
                                                    }
                                                    // State "4" leads to the trace record check based on
                                                    // parameter 4797.
                                                    if (result1.Readresult[0] == "4")
                                                    {
                                                        // Two reads of 4797, indices 0 and 1, as u32 on
                                                        // inverter 1.
                                                        MethodLibrary.ParameterStruct[] source2 = new MethodLibrary.ParameterStruct[2];
                                                        for (int i = 0; i < 2; i++)
                                                        {
                                                            source2[i].InverterNo = 1;
                                                            source2[i].ParameterDataType = "u32";
                                                            source2[i].ParameterNo = "4797";
                                                            source2[i].ParameterIndex = i;
                                                        }
                                                        ReadWriteResult result2 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, source2);
                                                        // Index 1 is compared with Traceon1st and index 0
                                                        // with Traceon2nd, and both must differ. If only one
                                                        // has changed, the trace counts as already read and
                                                        // is only re-armed below.
                                                        if ((result2.Readresult[1].ToString() != Traceon1st) && result2.Readresult[0].ToString() != Traceon2nd)
                                                        {
                                                            // Logged before the pair is stored and the trace
                                                            // data is pulled.
                                                            logger.WriteLog("读取trace数据");
                                                            // The pair is stored before recording starts. If
                                                            // recording throws, the same pair is still treated
                                                            // as read on the next pass.
                                                            Traceon2nd = result2.Readresult[0].ToString();
                                                            Traceon1st = result2.Readresult[1].ToString();
                                                            triggeron = false;
                                                            // Records with the first unit's client and device
                                                            // name. The vector name and type are picked from
                                                            // trace1 through Auxnumber[a], which maps a unit
                                                            // index to a trace slot and needs an entry for every
                                                            // a that reaches this point.
                                                            RecordInverterFaultTriggerTraceDataByAll(parameter[0].Client, parameter[0].DeviceName, parameter[0].trace1.VectorName[Auxnumber[a]].ToString(), parameter[0].trace1.VectorType[Auxnumber[a]].ToString());
                                                            // Re-arms the trace after recording. The returned
                                                            // bool replaces triggeron.
                                                            triggeron = Trace1Active(parameter[a].Client, Convert.ToInt16(parameter[0].trace1.TraceInverterNo[Auxnumber[a]]), parameter[0].trace1.VectorType[Auxnumber[a]].ToString(), parameter[0].DeviceName,parameter[0].HostIP, parameter[0].CUinfo);
                                                        }
                                                        else
                                                        {
                                                            // The pair matched the last one seen, so nothing is
                                                            // recorded, but the trace is armed again.
                                                            logger.WriteLog("读取trace数据重复");
                                                            triggeron = Trace1Active(parameter[a].Client, Convert.ToInt16(parameter[0].trace1.TraceInverterNo[Auxnumber[a]]), parameter[0].trace1.VectorType[Auxnumber[a]].ToString(), parameter[0].DeviceName, parameter[0].HostIP, parameter[0].CUinfo);
                                                        }
                                                    }
                                                    // When 4710 reads "2", the trace is re-armed only if
                                                    // DCvoltage is above 500, after a 1 s wait that
                                                    // stalls the whole group.
                                                    if (result1.Readresult[2] == "2")
                                                    {
                                                        // Converted on each check, so DCvoltage must always
                                                        // hold numeric text, or this throws and the CU catch
                                                        // drops the rest of this unit's handling.
                                                        if(Convert.ToSingle(DCvoltage) > 500)
                                                        {
                                                            System.Threading.Thread.Sleep(1000);
                                                            triggeron = Trace1Active(parameter[a].Client, Convert.ToInt16(parameter[0].trace1.TraceInverterNo[Auxnumber[a]]), parameter[0].trace1.VectorType[Auxnumber[a]].ToString(), parameter[0].VectorName,parameter[0].HostIP, parameter[0].CUinfo);
                                                            logger.WriteLog("更改了电容trace，主线程激活trace" + triggeron.ToString());
                                                        }
                                                    }
                                                    else if (result1.Readresult[0] != "1" & result1.Readresult[0] != "2" &
                                                        result1.Readresult[0] != "3" & parameter[a].traceon &
                                                        Convert.ToSingle(DCvoltage) > 500)
                                                    {
                                                        // Reached for any 4705 index 0 outside "1" to "3",
                                                        // including "4" and "0", when the unit's traceon
                                                        // flag is set and DCvoltage is above 500. A "4"
                                                        // state can therefore arm here right after the 4797
                                                        // step. The log lists the state, the unit, the
                                                        // address, the trace slot and the voltage.
                                                        logger.WriteLog("主线程trace的状态：" + result1.Readresult[0] + "," + parameter[a].VectorName + "," + parameter[a].HostIP + "," + Auxnumber[a].ToString() + ",电压" + DCvoltage);
                                                        if(Convert.ToSingle(DCvoltage) > 500)
                                                        {
                                                            // A 5 s wait before arming. No other unit in the
                                                            // group is read during it.
                                                            System.Threading.Thread.Sleep(5000);
                                                            triggeron = Trace1Active(parameter[a].Client, Convert.ToInt16(parameter[0].trace1.TraceInverterNo[Auxnumber[a]]), parameter[0].trace1.VectorType[Auxnumber[a]].ToString(), parameter[0].VectorName, parameter[0].HostIP, parameter[0].CUinfo);
                                                            logger.WriteLog("主线程激活trace" + triggeron.ToString());
                                                        }                                                        
                                                    }
                                                    //结束条件
                                                    MethodLibrary.ParameterStruct[] source3 = new MethodLibrary.ParameterStruct[1];
                                                    // Builds a write of "0" to 4700 index 1 on inverter
                                                    // 1. It is built every time but sent only in the "0"
                                                    // case below.
                                                    source3[0].InverterNo = 1;
                                                    source3[0].ParameterIndex = 1;
                                                    source3[0].ParameterValue = "0";
                                                    source3[0].ParameterDataType = "i16";
                                                    source3[0].ParameterNo = "4700";
                                                    // When 4705 index 1 reads "4", the current trace is
                                                    // recorded for this unit's trace slot, using
                                                    // trace1.DeviceName rather than the unit's own
                                                    // DeviceName.
                                                    if (result1.Readresult[1] == "4")
                                                    {
                                                        RecordCurrentTraceData(parameter[0].Client, parameter[0].trace1.DeviceName, parameter[0].trace1.VectorName[Auxnumber[a]].ToString(),parameter[0].trace1.VectorType[Auxnumber[a]].ToString());
                                                    }
                                                    // With 4705 index 0 at "0" and DC voltage above 500,
                                                    // triggeron is cleared and the stop write is sent.
                                                    if ((result1.Readresult[0] == "0") && (Convert.ToSingle(DCvoltage) > 500))
                                                    {
                                                        logger.WriteLog("r4705=0,看看其他参数");
                                                        triggeron = false;
                                                        // WriteParamterbyS7 takes a single struct, unlike
                                                        // the array-based write above.
                                                        ReadWriteResult writeresult = MethodLibrary.WriteParamterbyS7(parameter[0].Client, source3[0]);
                                                        // The log records the write's success flag, which is
                                                        // the only place that outcome is reported.
                                                        logger.WriteLog("停止trace" + writeresult.success.ToString());
                                                    }
                                                }
                                                // Clearing here matters because dataRow is reused by
                                                // every later type check in the same pass.
                                                dataRow.Clear();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Logs the exception for this unit only; the other
                                            // units in the pass still run.
                                            logger.WriteLog("读写CU参数有误1" + ex.ToString());
                                            // Clears the row, so a failed CU read leaves nothing
                                            // behind for the type checks that follow for this
                                            // unit.
                                            dataRow.Clear();
                                        }
                                    }

                                    // S200 and G220 also match the drive branch further down. Each
                                    // such unit produces a CU-style record here and a drive record
                                    // there in the same pass.
                                    if (parameter[a].VectorType == "S200" | parameter[a].VectorType == "G220")
                                    {
                                        try
                                        {
                                            sourceCU = parameter[a].CUparameters;
                                            // For S200 and G220 the last configured CU parameter
                                            // is dropped before the read. Its value is not read,
                                            // and "1.00" is added in its place below.
                                            if (sourceCU != null && sourceCU.Length > 0)
                                            {
                                                // 创建新数组（长度-1）
                                                MethodLibrary.ParameterStruct[] trimmedArray = new MethodLibrary.ParameterStruct[sourceCU.Length - 1];

                                                // 复制原数组除最后一个元素外的所有元素
                                                Array.Copy(sourceCU, trimmedArray, trimmedArray.Length);

                                                // 替换原数组
                                                sourceCU = trimmedArray;
                                            }
                                            // A CU list of zero or one entry is empty after
                                            // trimming, and this check then skips the unit's
                                            // CU-style record.
                                            if (sourceCU.Count() > 0)
                                            {
                                                // Same batched read as the CU branch, on the trimmed
                                                // list.
                                                ReadWriteResult resultCU = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                                // A null first result adds no values, and the
                                                // dataRow[5] access below then throws into this
                                                // branch's catch.
                                                if (resultCU.Readresult[0] == null)
                                                {
                                                    logger.WriteLog(resultCU.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "CU读写错误," + parameter[a].Client.client.Connected);
                                                }
                                                else
                                                {
                                                    // Every result is copied here, because the trimmed
                                                    // entry was never read. The constant below fills the
                                                    // last slot, so for the same list size this record
                                                    // has as many fields as a CU record.
                                                    for (int b = 0; b < resultCU.Readresult.Count(); b++)
                                                    {
                                                        dataRow.Add(resultCU.Readresult[b]);
                                                    }
                                                }
                                                dataRow.Add("1.00");
                                                // formattedRow and dataRow are the same list here too, so
                                                // the F and A reformatting of slots 5 and 6 is what
                                                // gets published.
                                                ArrayList formattedRow = dataRow;
                                                // Same fault expansion as the CU branch: up to eight
                                                // 947/949 pairs become "F<code>-<bin>/<dec>/<hex>"
                                                // entries joined by ':'.
                                                if (dataRow[5].ToString() != "0")
                                                {
                                                    formattedRow[5] = "";
                                                    MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        faultCodeSource[i].ParameterNo = "947";
                                                        faultCodeSource[i].ParameterIndex = i;
                                                        faultCodeSource[i].ParameterDataType = "u32";
                                                        faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                    }
                                                    ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                    MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        faultValueSource[i].ParameterNo = "949";
                                                        faultValueSource[i].ParameterIndex = i;
                                                        faultValueSource[i].ParameterDataType = "u32";
                                                        faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                    }
                                                    ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        if (faultCodes.Readresult[i] == "0")
                                                        {
                                                            break;
                                                        }
                                                        string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                        string decimaly = faultValues.Readresult[i];
                                                        string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                        var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                        formattedRow[5] += faultEntry + ":";
                                                    }
                                                    formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                                }
                                                // A non-zero alarm code gets an "A" prefix, as in
                                                // the CU branch.
                                                if (dataRow[6].ToString() != "0")
                                                {
                                                    formattedRow[6] = ("A" + formattedRow[6].ToString());
                                                }
                                                // Shares statusClass with the CU branch, so CU units
                                                // and S200/G220 units in one group update the same
                                                // tracker.
                                                statusClass.r2Data.r2status = dataRow[4].ToString();
                                                statusClass.r2Data.DataToSQL = formattedRow;
                                                statusClass.r2Data.VectorType = parameter[a].VectorType;
                                                statusClass.MyValue = dataRow[4].ToString();
                                                ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                                temp[0] = parameter;
                                                // Shares FaultClassCU with the CU branch for the
                                                // same reason.
                                                FaultClassCU.r2Data = temp;
                                                FaultClassCU.MyValue = dataRow[5].ToString();
                                                //形成文件结果
                                                data1.SQLname = SQLname;
                                                // Written to the same monthly CU table as the CU
                                                // branch.
                                                data1.SQLTableName = SQLRealData_CUSheetName + ToDatebaseMuch;
                                                data1.DatatoMySQL = dataRow;
                                                data1.Update = false;
                                                // Published without any trace handling; the
                                                // A2050/A2070 write and the 4705 checks run only in
                                                // the CU branch.
                                                EventPublish.DataToProtocols(data1);
                                                dataRow.Clear();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Logs with its own prefix and clears, so the drive
                                            // branch below starts from an empty row and adds the
                                            // header again.
                                            logger.WriteLog("读写G220CU参数有误1" + ex.ToString());
                                            dataRow.Clear();
                                        }
                                    }

                                    // These CU types read their ordinary parameters list rather
                                    // than CUparameters, and their results are stored straight
                                    // away without a size check.
                                    if ((parameter[a].VectorType == "SL150CU") | (parameter[a].VectorType == "GL150CU") | (parameter[a].VectorType == "GM150CU") | (parameter[a].VectorType == "GH150CU") | (parameter[a].VectorType == "SM150CU"))
                                    {
                                        try
                                        {
                                            sourceCU = parameter[a].parameters;
                                            // One batched read of the whole list.
                                            ReadWriteResult resultCU = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                            if (resultCU.Readresult[0] == null)
                                            {
                                                logger.WriteLog(resultCU.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "CU读写错误," + parameter[a].Client.client.Connected);
                                            }
                                            else
                                            {
                                                // All but the last result are copied raw, as in the
                                                // CU branch.
                                                for (int b = 0; b < resultCU.Readresult.Count() - 1; b++)
                                                {
                                                    dataRow.Add(resultCU.Readresult[b]);
                                                }
                                            }
                                            // The last value is divided by 100f, so 1234 becomes
                                            // "12.34". On a failed read the dataRow[5] access
                                            // below throws into the catch.
                                            dataRow.Add((Convert.ToSingle(resultCU.Readresult[resultCU.Readresult.Count() - 1]) / 100f).ToString("0.00"));
                                            // This is an alias of dataRow, so changes to slots 5
                                            // and 6 through formattedRow show up in the record passed
                                            // to DataToProtocols.
                                            ArrayList formattedRow = dataRow;
                                            //更改实时数据
                                            if (dataRow[5].ToString() != "0")
                                            {
                                                // Same fault expansion as the CU branch, built into
                                                // slot 5.
                                                formattedRow[5] = "";
                                                MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultCodeSource[i].ParameterNo = "947";
                                                    faultCodeSource[i].ParameterIndex = i;
                                                    faultCodeSource[i].ParameterDataType = "u32";
                                                    faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultValueSource[i].ParameterNo = "949";
                                                    faultValueSource[i].ParameterIndex = i;
                                                    faultValueSource[i].ParameterDataType = "u32";
                                                    faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    if (faultCodes.Readresult[i] == "0")
                                                    {
                                                        break;
                                                    }
                                                    string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                    string decimaly = faultValues.Readresult[i];
                                                    string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                    var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                    formattedRow[5] += faultEntry + ":";
                                                }
                                                formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                            }
                                            // A non-zero alarm code gets an "A" prefix.
                                            if (dataRow[6].ToString() != "0")
                                            {
                                                formattedRow[6] = ("A" + formattedRow[6].ToString());
                                            }
                                            // statusClass_MM is updated, but no FaultClass is, so
                                            // fault changes on these units reach only the status
                                            // handler.
                                            statusClass_MM.r2Data.DataToSQL = formattedRow;
                                            statusClass_MM.r2Data.VectorType = parameter[a].VectorType;
                                            statusClass_MM.r2Data.r2status = dataRow[4].ToString();
                                            statusClass_MM.MyValue = dataRow[4].ToString();
                                            //形成文件结果
                                            data1.SQLname = SQLname;
                                            // Stored in the monthly CU table, like the other CU
                                            // types.
                                            data1.SQLTableName = SQLRealData_CUSheetName + ToDatebaseMuch;
                                            data1.DatatoMySQL = dataRow;
                                            data1.Update = false;
                                            // Published and then cleared; this branch has no slot
                                            // 7 gate.
                                            EventPublish.DataToProtocols(data1);
                                            dataRow.Clear();
                                        }
                                        catch (Exception ex)
                                        {
                                            // Logs and clears, so no partial row from this branch
                                            // carries into later branches.
                                            logger.WriteLog("写入SL150CU出错" + ex.ToString());
                                            dataRow.Clear();
                                        }
                                    }
                                    // BLM rows have no try of their own. An error here ends the
                                    // pass through the outer catch, and the remaining units are
                                    // not read.
                                    if (parameter[a].VectorType == "BLM" || parameter[a].VectorType == "BLM_MV")
                                    {
                                        sourceCU = parameter[a].parameters;
                                        // One batched read of the unit's parameters.
                                        ReadWriteResult result = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                        // Null results are logged and stored as "0", so every
                                        // later value keeps its slot index, such as 7 and 9.
                                        for (int b = 0; b < result.Readresult.Length; b++)
                                        {
                                            if (result.Readresult[b] == null)
                                            {
                                                // One log line is written for each null value.
                                                logger.WriteLog(result.log);
                                                dataRow.Add("0");
                                            }
                                            else
                                            {
                                                dataRow.Add(result.Readresult[b]);
                                            }
                                        }
                                        // Slot 7 acts as a gate. When it is "0", the row is
                                        // neither reformatted nor published, but slot 9 still
                                        // updates DCvoltage below.
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            // This aliases dataRow, so the reformatted fault and
                                            // alarm slots replace the raw codes in the published
                                            // BLM record.
                                            ArrayList formattedRow = dataRow;
                                            // Same fault expansion into slot 5 as the CU branch.
                                            if (dataRow[5].ToString() != "0")
                                            {
                                                formattedRow[5] = "";
                                                MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultCodeSource[i].ParameterNo = "947";
                                                    faultCodeSource[i].ParameterIndex = i;
                                                    faultCodeSource[i].ParameterDataType = "u32";
                                                    faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultValueSource[i].ParameterNo = "949";
                                                    faultValueSource[i].ParameterIndex = i;
                                                    faultValueSource[i].ParameterDataType = "u32";
                                                    faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    if (faultCodes.Readresult[i] == "0")
                                                    {
                                                        break;
                                                    }
                                                    string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                    string decimaly = faultValues.Readresult[i];
                                                    string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                    var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                    formattedRow[5] += faultEntry + ":";
                                                }
                                                formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                            }
                                            // A non-zero alarm code gets an "A" prefix.
                                            if (dataRow[6].ToString() != "0")
                                            {
                                                formattedRow[6] = ("A" + formattedRow[6].ToString());
                                            }
                                            // The status tracker receives the formatted row and
                                            // slot 4.
                                            statusClass_BLM.r2Data.DataToSQL = formattedRow;
                                            statusClass_BLM.r2Data.VectorType = parameter[a].VectorType;
                                            statusClass_BLM.r2Data.r2status = dataRow[4].ToString();
                                            statusClass_BLM.MyValue = dataRow[4].ToString();
                                            //错误1
                                            ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                            temp[0] = parameter;
                                            // The BLM fault tracker receives the wrapped unit
                                            // array and the formatted slot 5 text.
                                            FaultClassBLM.r2Data = temp;
                                            FaultClassBLM.MyValue = dataRow[5].ToString();
                                        }
                                        // Stored in the monthly BLM table.
                                        data1.SQLname = SQLname;
                                        data1.SQLTableName = SQLRealData_BLMSheetName + ToDatebaseMuch;
                                        // When P505 is "2", slot 9 is multiplied by P2000[1] and
                                        // divided by 100. For example, 80 with P2000[1] of 700
                                        // becomes "560.00". Otherwise the raw value is kept.
                                        if (parameter[a].P505 == "2")
                                        {
                                            dataRow[9] = (Convert.ToSingle(dataRow[9]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                            data1.DatatoMySQL = dataRow;
                                        }
                                        else
                                        {
                                            data1.DatatoMySQL = dataRow;
                                        }
                                        data1.Update = false;
                                        // DCvoltage takes slot 9 after the rescale, so the "> 500"
                                        // checks compare the scaled value when P505 is "2".
                                        DCvoltage = dataRow[9].ToString();
                                        // Published only when slot 7 is not "0", the same gate as
                                        // the reformatting above.
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            EventPublish.DataToProtocols(data1);
                                        }
                                        // Cleared whether or not the row was published.
                                        dataRow.Clear();
                                    }

                                    // SLM follows the BLM pattern, with no try of its own.
                                    if (parameter[a].VectorType == "SLM")
                                    {
                                        // One batched read of the unit's parameters.
                                        ReadWriteResult result = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, parameter[a].parameters);
                                        for (int b = 0; b < result.Readresult.Length; b++)
                                        {
                                            // Null values are logged and stored as "0", so later
                                            // slots keep their index.
                                            if (result.Readresult[b] == null)
                                            {
                                                logger.WriteLog(result.log);
                                                dataRow.Add("0");
                                            }
                                            else
                                            {
                                                dataRow.Add(result.Readresult[b]);
                                            }
                                        }
                                        // Slot 7 gates reformatting, the trackers and publishing.
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            ArrayList formattedRow = dataRow;
                                            // Same fault expansion into slot 5.
                                            if (dataRow[5].ToString() != "0")
                                            {
                                                formattedRow[5] = "";
                                                MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultCodeSource[i].ParameterNo = "947";
                                                    faultCodeSource[i].ParameterIndex = i;
                                                    faultCodeSource[i].ParameterDataType = "u32";
                                                    faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultValueSource[i].ParameterNo = "949";
                                                    faultValueSource[i].ParameterIndex = i;
                                                    faultValueSource[i].ParameterDataType = "u32";
                                                    faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    if (faultCodes.Readresult[i] == "0")
                                                    {
                                                        break;
                                                    }
                                                    string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                    string decimaly = faultValues.Readresult[i];
                                                    string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                    var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                    formattedRow[5] += faultEntry + ":";
                                                }
                                                formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                            }
                                            // A non-zero alarm code gets an "A" prefix.
                                            if (dataRow[6].ToString() != "0")
                                            {
                                                formattedRow[6] = ("A" + formattedRow[6].ToString());
                                            }
                                            // The status tracker receives the formatted row and
                                            // slot 4.
                                            statusClass_SLM.r2Data.DataToSQL = formattedRow;
                                            statusClass_SLM.r2Data.VectorType = parameter[a].VectorType;
                                            statusClass_SLM.r2Data.r2status = dataRow[4].ToString();
                                            statusClass_SLM.MyValue = dataRow[4].ToString();
                                            //错误1
                                            ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                            temp[0] = parameter;
                                            // The SLM fault tracker receives the wrapped unit
                                            // array and the formatted slot 5 text.
                                            FaultClassSLM.r2Data = temp;
                                            FaultClassSLM.MyValue = dataRow[5].ToString();
                                        }
                                        data1.SQLname = SQLname;
                                        // Stored in the monthly SLM table.
                                        data1.SQLTableName = SQLRealData_SLMSheetName + ToDatebaseMuch;
                                        // The P505 rescale covers slots 9, 14 and 15 with
                                        // P2000[1], slot 10 with P2000[0], slot 11 with P2000[2]
                                        // and slot 12 with P2000[4]. Each value is multiplied by
                                        // its factor, divided by 100 and written with two
                                        // decimals, so P2000 needs at least five entries.
                                        if (parameter[a].P505 == "2")
                                        {
                                            dataRow[9] = (Convert.ToSingle(dataRow[9]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                            dataRow[10] = (Convert.ToSingle(dataRow[10]) * Convert.ToSingle(parameter[a].P2000[0]) / 100f).ToString("0.00");
                                            dataRow[11] = (Convert.ToSingle(dataRow[11]) * Convert.ToSingle(parameter[a].P2000[2]) / 100f).ToString("0.00");
                                            dataRow[12] = (Convert.ToSingle(dataRow[12]) * Convert.ToSingle(parameter[a].P2000[4]) / 100f).ToString("0.00");
                                            dataRow[14] = (Convert.ToSingle(dataRow[14]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                            dataRow[15] = (Convert.ToSingle(dataRow[15]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                            data1.DatatoMySQL = dataRow;
                                        }
                                        else
                                        {
                                            data1.DatatoMySQL = dataRow;
                                        }
                                        data1.Update = false;
                                        // DeviceName and InverterName on data1 come from slots 0
                                        // and 1. The BLM branch does not set them, so a BLM record
                                        // inherits whatever an earlier unit in the pass left
                                        // there.
                                        data1.DeviceName = dataRow[0].ToString();
                                        data1.InverterName = dataRow[1].ToString();
                                        // DCvoltage takes the possibly rescaled slot 9.
                                        DCvoltage = dataRow[9].ToString();
                                        // Published only when slot 7 is not "0".
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            EventPublish.DataToProtocols(data1);
                                        }
                                        dataRow.Clear();
                                    }

                                    // ALM and ALM_MV have their own try, so a failure here drops
                                    // only this unit's record.
                                    if (parameter[a].VectorType == "ALM" || parameter[a].VectorType == "ALM_MV")
                                    {
                                        try
                                        {
                                            // One batched read of the unit's parameters.
                                            ReadWriteResult result = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, parameter[a].parameters);
                                            // On a null first result nothing is added. The slot 7
                                            // check below then has only four fields to index and
                                            // throws, and the catch logs and clears.
                                            if (result.Readresult[0] == null)
                                            {
                                                logger.WriteLog(result.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "alm读写错误," + parameter[a].Client.client.Connected);
                                            }
                                            else
                                            {
                                                // Unlike BLM and SLM, later null values are added as
                                                // they are rather than replaced by "0".
                                                for (int b = 0; b < result.Readresult.Length; b++)
                                                {
                                                    dataRow.Add(result.Readresult[b]);
                                                }
                                            }
                                            // Slot 7 gates reformatting, the trackers and
                                            // publishing.
                                            if (dataRow[7].ToString() != "0")
                                            {
                                                ArrayList formattedRow = dataRow;
                                                // Same fault expansion into slot 5.
                                                if (dataRow[5].ToString() != "0")
                                                {
                                                    formattedRow[5] = "";
                                                    MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        faultCodeSource[i].ParameterNo = "947";
                                                        faultCodeSource[i].ParameterIndex = i;
                                                        faultCodeSource[i].ParameterDataType = "u32";
                                                        faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                    }
                                                    ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                    MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        faultValueSource[i].ParameterNo = "949";
                                                        faultValueSource[i].ParameterIndex = i;
                                                        faultValueSource[i].ParameterDataType = "u32";
                                                        faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                    }
                                                    ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        if (faultCodes.Readresult[i] == "0")
                                                        {
                                                            break;
                                                        }
                                                        string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                        string decimaly = faultValues.Readresult[i];
                                                        string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                        var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                        formattedRow[5] += faultEntry + ":";
                                                    }
                                                    formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                                }
                                                // A non-zero alarm code gets an "A" prefix.
                                                if (dataRow[6].ToString() != "0")
                                                {
                                                    formattedRow[6] = ("A" + formattedRow[6].ToString());
                                                }
                                                // The status tracker receives the formatted row and
                                                // slot 4.
                                                statusClass_ALM.r2Data.DataToSQL = formattedRow;
                                                statusClass_ALM.r2Data.VectorType = parameter[a].VectorType;
                                                statusClass_ALM.r2Data.r2status = dataRow[4].ToString();
                                                statusClass_ALM.MyValue = dataRow[4].ToString();
                                                //错误1
                                                ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                                temp[0] = parameter;
                                                // The ALM fault tracker receives the wrapped unit
                                                // array and the formatted slot 5 text.
                                                FaultClassAlm.r2Data = temp;
                                                FaultClassAlm.MyValue = dataRow[5].ToString();
                                            }
                                            data1.SQLname = SQLname;
                                            // Stored in the monthly ALM table.
                                            data1.SQLTableName = SQLRealData_ALMSheetName + ToDatebaseMuch;
                                            // Same rescale as SLM, plus slot 17 with P2000[1]. The
                                            // row therefore needs at least 18 fields when P505 is
                                            // "2".
                                            if (parameter[a].P505 == "2")
                                            {
                                                dataRow[9] = (Convert.ToSingle(dataRow[9]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                                dataRow[10] = (Convert.ToSingle(dataRow[10]) * Convert.ToSingle(parameter[a].P2000[0]) / 100f).ToString("0.00");
                                                dataRow[11] = (Convert.ToSingle(dataRow[11]) * Convert.ToSingle(parameter[a].P2000[2]) / 100f).ToString("0.00");
                                                dataRow[12] = (Convert.ToSingle(dataRow[12]) * Convert.ToSingle(parameter[a].P2000[4]) / 100f).ToString("0.00");
                                                dataRow[14] = (Convert.ToSingle(dataRow[14]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                                dataRow[15] = (Convert.ToSingle(dataRow[15]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                                dataRow[17] = (Convert.ToSingle(dataRow[17]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                                data1.DatatoMySQL = dataRow;
                                            }
                                            else
                                            {
                                                data1.DatatoMySQL = dataRow;                  
                                            }
                                            data1.Update = false;
                                            data1.DeviceName = dataRow[0].ToString();
                                            data1.InverterName = dataRow[1].ToString();
                                            // DCvoltage takes the possibly rescaled slot 9.
                                            DCvoltage = dataRow[9].ToString();
                                            // Set on data1 and not reset on the connected path, so
                                            // units published later in the same pass also carry
                                            // this topic unless their branch changes it.
                                            data1.MQTTtopic = "Realdata_ALM";
                                            // Published only when slot 7 is not "0".
                                            if (dataRow[7].ToString() != "0")
                                            {
                                                EventPublish.DataToProtocols(data1);
                                            }
                                            dataRow.Clear();
                                        }
                                        catch (Exception ex)
                                        {
                                            // The row is joined into the log. The (string[]) cast
                                            // works while every slot holds a string.
                                            logger.WriteLog("ALM读写有误," + string.Join(",", (string[])dataRow.ToArray(typeof(string))) + ex.ToString());
                                            dataRow.Clear();
                                        }
                                    }

                                    //定义传动MM
                                    if ((parameter[a].VectorType == "S120MM") | (parameter[a].VectorType == "G120") |
                                        (parameter[a].VectorType == "G130MM") |
                                        (parameter[a].VectorType == "G150MM") | (parameter[a].VectorType == "GL150MM") |

                                        (parameter[a].VectorType == "GM150MM") | (parameter[a].VectorType == "GH150MM") |

                                        (parameter[a].VectorType == "V90MM") | (parameter[a].VectorType == "SM150MM") | (parameter[a].VectorType == "G220") | (parameter[a].VectorType == "S200"))
                                    {
                                        // G120, S200 and G220 went through a CU-type branch that
                                        // cleared dataRow, so the four header fields are added
                                        // again. For the other drive types they are still in place
                                        // from the start of this unit. The time here comes from
                                        // DateTime.Now, so it can differ by a few milliseconds
                                        // from the CU-style record of the same unit.
                                        if ((parameter[a].VectorType == "G120")| parameter[a].VectorType == "S200" | parameter[a].VectorType == "G220")
                                        {
                                            dataRow.Add(parameter[a].DeviceName);
                                            dataRow.Add(parameter[a].VectorName);
                                            dataRow.Add(ToDatebase.Replace("_", "/"));
                                            dataRow.Add(String.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                        }
                                        // The first 15 entries are read as one batch and fill
                                        // slots 4 to 18. parameters must hold more than 15
                                        // entries, or this copy or the next array size fails and
                                        // ends the pass.
                                        sourceCU = new MethodLibrary.ParameterStruct[15];
                                        for (int i = 0; i < 15; i++)
                                        {
                                            sourceCU[i] = parameter[a].parameters[i];
                                        }
                                        // First batched read, on the unit's own client.
                                        ReadWriteResult result = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                        // A null first result adds nothing, which shifts every
                                        // later slot. The fixed indices below then point at the
                                        // wrong values or throw.
                                        if (result.Readresult[0] == null)
                                        {
                                            logger.WriteLog(result.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "MM1读写错误," + parameter[a].Client.client.Connected);
                                        }
                                        else
                                        {
                                            for (int b = 0; b < result.Readresult.Count(); b++)
                                            {
                                                dataRow.Add(result.Readresult[b]);
                                            }
                                        }
                                        // The remaining entries form a second batch. With eight of
                                        // them, the loop below adds the first three as slots 19 to
                                        // 21. Entries 3 and 4 feed posilmt and negalmt, and
                                        // entries 5 to 7 are appended at the end as slots 25 to
                                        // 27.
                                        sourceCU = new MethodLibrary.ParameterStruct[parameter[a].parameters.Count() - 15];
                                        for (int i = 15; i < parameter[a].parameters.Count(); i++)
                                        {
                                            sourceCU[i - 15] = parameter[a].parameters[i];
                                        }
                                        // Second batched read, on the same client.
                                        ReadWriteResult result1 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                        if (result1.Readresult[0] == null)
                                        {
                                            logger.WriteLog(result1.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "MM2读写错误," + parameter[a].Client.client.Connected);
                                        }
                                        else
                                        {
                                            // All but the last five results are added. Those five
                                            // are used by index below, not in order.
                                            for (int b = 0; b < result1.Readresult.Count() - 5; b++)
                                            {
                                                dataRow.Add(result1.Readresult[b]);
                                            }
                                        }
                                        // Slot 8 of "0" is taken as a lost link: the unit's client
                                        // is disconnected and ConnectTo is called with the first
                                        // unit's host and 0, 0. The branch then carries on with
                                        // the values already read.
                                        if (dataRow[8].ToString() == "0")
                                        {
                                            logger.WriteLog("断线了，重新连接一次,IP地址" + parameter[0].HostIP + "," + dataRow[0]?.ToString() + "," + dataRow[1]?.ToString());
                                            parameter[a].Client.client.Disconnect();
                                            parameter[a].Client.client.ConnectTo(parameter[0].HostIP, 0, 0);
                                        }
                                        // Entry 3 of the second batch, kept as raw text.
                                        string posilmt = result1.Readresult[3];
                                        MethodLibrary.ParameterStruct[] sourceP306 = new MethodLibrary.ParameterStruct[1];
                                        ReadWriteResult resultP306 = new ReadWriteResult { };
                                        string negalmt = "";
                                        // G220 and S200 take entry 4 as it is, normalised through
                                        // float. Other types multiply it by parameter 306, read as
                                        // u16. For example, entry 4 of 50 and 306 of 2 give "100".
                                        if (parameter[a].VectorType == "G220" | parameter[a].VectorType == "S200")
                                        {
                                            negalmt = Convert.ToSingle(result1.Readresult[4]).ToString();
                                        }
                                        else
                                        {
                                            sourceP306[0].InverterNo = parameter[a].parameters[0].InverterNo;
                                            sourceP306[0].ParameterNo = "306";
                                            sourceP306[0].ParameterDataType = "u16";
                                            sourceP306[0].ParameterIndex = 0;
                                            // A separate single read of 306 index 0 on the unit's
                                            // inverter. A null result makes the ToString call
                                            // throw.
                                            resultP306 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceP306);
                                            negalmt = (Convert.ToSingle(result1.Readresult[4]) * Convert.ToSingle(resultP306.Readresult[0].ToString())).ToString();
                                        }
                                        //更改实时数据、输出
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            // This aliases dataRow, so the fault text built below
                                            // replaces the raw code in slot 5 before the ratios
                                            // are appended.
                                            ArrayList formattedRow = dataRow;
                                            // Same fault expansion into slot 5.
                                            if (dataRow[5].ToString() != "0")
                                            {
                                                formattedRow[5] = "";
                                                MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultCodeSource[i].ParameterNo = "947";
                                                    faultCodeSource[i].ParameterIndex = i;
                                                    faultCodeSource[i].ParameterDataType = "u32";
                                                    faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultValueSource[i].ParameterNo = "949";
                                                    faultValueSource[i].ParameterIndex = i;
                                                    faultValueSource[i].ParameterDataType = "u32";
                                                    faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    if (faultCodes.Readresult[i] == "0")
                                                    {
                                                        break;
                                                    }
                                                    string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                    string decimaly = faultValues.Readresult[i];
                                                    string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                    var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                    formattedRow[5] += faultEntry + ":";
                                                }
                                                formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                            }
                                            // A non-zero alarm code gets an "A" prefix.
                                            if (dataRow[6].ToString() != "0")
                                            {
                                                formattedRow[6] = ("A" + formattedRow[6].ToString());
                                            }
                                            // statusClass_MM2[a] keeps this unit's status apart
                                            // from other drive units in the group.
                                            statusClass_MM2[a].r2Data.r2status = dataRow[4].ToString();
                                            statusClass_MM2[a].r2Data.DataToSQL = formattedRow;
                                            statusClass_MM2[a].r2Data.VectorType = parameter[a].VectorType;
                                            statusClass_MM2[a].MyValue = dataRow[4].ToString();
                                            //错误1
                                            ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                            temp[0] = parameter;
                                            // FaultClassMM1[a] is fed from this branch, so each
                                            // unit's fault text is tracked on its own.
                                            FaultClassMM1[a].r2Data = temp;
                                            FaultClassMM1[a].MyValue = dataRow[5].ToString();
                                        }
                                        //moment比值
                                        MethodLibrary.ParameterStruct[] sourceR1R2 = new MethodLibrary.ParameterStruct[QualityParameter.Length / 2];
                                        // Placeholder, replaced by the read below.
                                        ReadWriteResult resultR1R2 = new ReadWriteResult { };
                                        // QualityParameter is a two-column table of parameter
                                        // number and data type. Length / 2 gives its row count,
                                        // and each row becomes one read at index 0.
                                        for (int i = 0; i < QualityParameter.Length / 2; i++)
                                        {
                                            sourceR1R2[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                            sourceR1R2[i].ParameterNo = QualityParameter[i, 0];
                                            sourceR1R2[i].ParameterDataType = QualityParameter[i, 1];
                                            sourceR1R2[i].ParameterIndex = 0;
                                        }
                                        // Batched read of the QualityParameter rows.
                                        resultR1R2 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceR1R2);
                                        // Only the first result is kept, as slot 22. A failed read
                                        // stores "0", so later slot positions do not move.
                                        if (resultR1R2.success)
                                        {
                                            dataRow.Add(resultR1R2.Readresult[0]);
                                        }
                                        else
                                        {
                                            dataRow.Add("0");
                                        }
                                        // Both ratios start at 0, so a zero limit leaves "0.00".
                                        float ratio1 = 0;
                                        float ratio2 = 0;
                                        // With P505 "2", slot 12 is rescaled by P2000[2] before
                                        // the ratios, so the ratios use the scaled value. The
                                        // rescale block below leaves slot 12 alone.
                                        if (parameter[a].P505 == "2")
                                        {
                                            dataRow[12] = (Convert.ToSingle(dataRow[12]) * Convert.ToSingle(parameter[a].P2000[2]) / 100).ToString("0.00");
                                        }
                                        // ratio1 is slot 12 × 100 / posilmt, so 30 and 60 give
                                        // 50.00. Convert.ToSingle of a null string gives 0, so a
                                        // missing limit also skips the division.
                                        if (Convert.ToSingle(posilmt) != 0)
                                        {
                                            ratio1 = (Convert.ToSingle(dataRow[12]) * 100) / Convert.ToSingle(posilmt);
                                        }
                                        // ratio2 uses negalmt the same way, so a negative limit
                                        // gives a negative ratio: 30 and -60 give -50.00.
                                        if (Convert.ToSingle(negalmt) != 0)
                                        {
                                            ratio2 = (Convert.ToSingle(dataRow[12]) * 100) / Convert.ToSingle(negalmt);
                                        }
                                        // Slots 23 and 24 hold the ratios and slots 25 to 27 hold
                                        // entries 5 to 7 of the second batch, for 28 fields with
                                        // eight trailing parameters.
                                        dataRow.Add(ratio1.ToString("0.00"));
                                        dataRow.Add(ratio2.ToString("0.00"));
                                        dataRow.Add(result1.Readresult[5]);
                                        dataRow.Add(result1.Readresult[6]);
                                        dataRow.Add(result1.Readresult[7]);
                                        data1.SQLname = SQLname;
                                        // Drive rows go to the shared real-data sheet with the
                                        // month suffix.
                                        data1.SQLTableName = SQLRealDataSheetName + ToDatebaseMuch;
                                        // Rescale for P505 "2": slot 9 by P2000[1], slots 10 and
                                        // 11 by P2000[0], slots 13 and 14 by P2000[3], and slots
                                        // 19 and 20 by P2000[2]. Slot 12 was already handled
                                        // above.
                                        if (parameter[a].P505 == "2")
                                        {
                                            dataRow[9] = (Convert.ToSingle(dataRow[9]) * Convert.ToSingle(parameter[a].P2000[1]) / 100f).ToString("0.00");
                                            dataRow[10] = (Convert.ToSingle(dataRow[10]) * Convert.ToSingle(parameter[a].P2000[0]) / 100f).ToString("0.00");
                                            dataRow[11] = (Convert.ToSingle(dataRow[11]) * Convert.ToSingle(parameter[a].P2000[0]) / 100f).ToString("0.00");
                                            dataRow[13] = (Convert.ToSingle(dataRow[13]) * Convert.ToSingle(parameter[a].P2000[3]) / 100f).ToString("0.00");
                                            dataRow[14] = (Convert.ToSingle(dataRow[14]) * Convert.ToSingle(parameter[a].P2000[3]) / 100f).ToString("0.00");
                                            dataRow[19] = (Convert.ToSingle(dataRow[19]) * Convert.ToSingle(parameter[a].P2000[2]) / 100f).ToString("0.00");
                                            dataRow[20] = (Convert.ToSingle(dataRow[20]) * Convert.ToSingle(parameter[a].P2000[2]) / 100f).ToString("0.00");
                                            data1.DatatoMySQL = dataRow;
                                        }
                                        else
                                        {
                                            data1.DatatoMySQL = dataRow;
                                        }
                                        data1.Update = false;
                                        // DeviceName and InverterName come from slots 0 and 1,
                                        // which the header rebuild guarantees for G120, S200 and
                                        // G220.
                                        data1.DeviceName = dataRow[0].ToString();
                                        data1.InverterName = dataRow[1].ToString();
                                        // DCvoltage takes slot 9 after any rescale.
                                        DCvoltage = dataRow[9].ToString();



                                        Convert.ToDouble(dataRow[7]);
                                        Convert.ToDouble(dataRow[25]);
                                        

                                        // For S200, slot 25 is forced to "1" after data1 already
                                        // holds dataRow. Because it is the same list, the
                                        // published record carries "1".
                                        if (parameter[a].VectorType == "S200")
                                        {
                                            dataRow[25] = "1";
                                        }
                                            // This branch publishes without the slot 7 gate used
                                            // by the others, so rows with slot 7 of "0" are stored
                                            // too.
                                            EventPublish.DataToProtocols(data1);
                                        // The row is cleared only after publishing.
                                        dataRow.Clear();
                                    }


                                    // Same two-batch layout as the drive branch above, but negalmt
                                    // is taken straight from entry 4, and several slots are always
                                    // rescaled without a P505 check.
                                    if (parameter[a].VectorType == "SL150MM")
                                    {
                                        // The first 15 entries fill slots 4 to 18. Fewer than 16
                                        // entries in parameters ends the pass.
                                        sourceCU = new MethodLibrary.ParameterStruct[15];
                                        for (int i = 0; i < 15; i++)
                                        {
                                            sourceCU[i] = parameter[a].parameters[i];
                                        }
                                        // First batched read.
                                        ReadWriteResult result = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                        if (result.Readresult[0] == null)
                                        {
                                            logger.WriteLog(result.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "MM1读写错误," + parameter[a].Client.client.Connected);
                                        }
                                        else
                                        {
                                            for (int b = 0; b < result.Readresult.Count(); b++)
                                            {
                                                dataRow.Add(result.Readresult[b]);
                                            }
                                        }
                                        sourceCU = new MethodLibrary.ParameterStruct[parameter[a].parameters.Count() - 15];
                                        for (int i = 15; i < parameter[a].parameters.Count(); i++)
                                        {
                                            sourceCU[i - 15] = parameter[a].parameters[i];
                                        }
                                        // Second batched read. All but its last five results go to
                                        // slots 19 onward.
                                        ReadWriteResult result1 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                        if (result1.Readresult[0] == null)
                                        {
                                            logger.WriteLog(result1.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "MM2读写错误," + parameter[a].Client.client.Connected);
                                        }
                                        else
                                        {
                                            for (int b = 0; b < result1.Readresult.Count() - 5; b++)
                                            {
                                                dataRow.Add(result1.Readresult[b]);
                                            }
                                        }
                                        // The same reconnect on slot 8 of "0" as in the drive
                                        // branch.
                                        if (dataRow[8].ToString() == "0")
                                        {
                                            logger.WriteLog("断线了，重新连接一次,IP地址" + parameter[0].HostIP + "," + dataRow[0]?.ToString() + "," + dataRow[1]?.ToString());
                                            parameter[a].Client.client.Disconnect();
                                            parameter[a].Client.client.ConnectTo(parameter[0].HostIP, 0, 0);
                                        }
                                        string posilmt = result1.Readresult[3];
                                        // Used raw; no 306 read is made for this type.
                                        string negalmt = result1.Readresult[4];
                                        //更改实时数据、输出
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            ArrayList formattedRow = dataRow;
                                            // Same fault expansion into slot 5.
                                            if (dataRow[5].ToString() != "0")
                                            {
                                                formattedRow[5] = "";
                                                MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultCodeSource[i].ParameterNo = "947";
                                                    faultCodeSource[i].ParameterIndex = i;
                                                    faultCodeSource[i].ParameterDataType = "u32";
                                                    faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultValueSource[i].ParameterNo = "949";
                                                    faultValueSource[i].ParameterIndex = i;
                                                    faultValueSource[i].ParameterDataType = "u32";
                                                    faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    if (faultCodes.Readresult[i] == "0")
                                                    {
                                                        break;
                                                    }
                                                    string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                    string decimaly = faultValues.Readresult[i];
                                                    string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                    var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                    formattedRow[5] += faultEntry + ":";
                                                }
                                                formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                            }
                                            // A non-zero alarm code gets an "A" prefix.
                                            if (dataRow[6].ToString() != "0")
                                            {
                                                formattedRow[6] = ("A" + formattedRow[6].ToString());
                                            }
                                            // statusClass_MM1[a] holds this unit's status for
                                            // SL150MM.
                                            statusClass_MM1[a].r2Data.r2status = dataRow[4].ToString();
                                            statusClass_MM1[a].r2Data.DataToSQL = formattedRow;
                                            statusClass_MM1[a].r2Data.VectorType = parameter[a].VectorType;
                                            statusClass_MM1[a].MyValue = dataRow[4].ToString();
                                            //错误1
                                            ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                            temp[0] = parameter;
                                            // FaultClassMM2[a] receives this unit's formatted
                                            // fault text.
                                            FaultClassMM2[a].r2Data = temp;
                                            FaultClassMM2[a].MyValue = dataRow[5].ToString();
                                        }
                                        //moment比值
                                        MethodLibrary.ParameterStruct[] sourceR1R2 = new MethodLibrary.ParameterStruct[QualityParameter.Length / 2];
                                        ReadWriteResult resultR1R2 = new ReadWriteResult { };
                                        for (int i = 0; i < QualityParameter.Length / 2; i++)
                                        {
                                            sourceR1R2[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                            sourceR1R2[i].ParameterNo = QualityParameter[i, 0];
                                            sourceR1R2[i].ParameterDataType = QualityParameter[i, 1];
                                            sourceR1R2[i].ParameterIndex = 0;
                                        }
                                        // DCvoltage is taken before slot 9 is replaced below.
                                        DCvoltage = dataRow[9].ToString();
                                        // Batched read of the QualityParameter rows.
                                        resultR1R2 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceR1R2);
                                        // Only the first result is kept, as slot 22, with "0" on
                                        // failure.
                                        if (resultR1R2.success)
                                        {
                                            dataRow.Add(resultR1R2.Readresult[0]);
                                        }
                                        else
                                        {
                                            dataRow.Add("0");
                                        }
                                        float ratio1 = 0;
                                        float ratio2 = 0;
                                        // Slot 12 is always rescaled by P2000[2] here. Together
                                        // with the P2000[3] uses below, P2000 needs at least four
                                        // entries for this type, whatever P505 holds.
                                        dataRow[12] = (Convert.ToSingle(dataRow[12]) * Convert.ToSingle(parameter[a].P2000[2]) / 100).ToString("0.00");
                                        if (Convert.ToSingle(posilmt) != 0)
                                        {
                                            // Dividing before multiplying by 100 gives the same
                                            // ratio as the drive branch: 30 / 60 × 100 is 50.
                                            ratio1 = Convert.ToSingle(dataRow[12]) / Convert.ToSingle(posilmt) * 100;
                                        }
                                        if (Convert.ToSingle(negalmt) != 0)
                                        {
                                            ratio2 = Convert.ToSingle(dataRow[12]) / Convert.ToSingle(negalmt) * 100;
                                        }
                                        // Slots 23 to 27 are filled in the same order as in the
                                        // drive branch.
                                        dataRow.Add(ratio1.ToString("0.00"));
                                        dataRow.Add(ratio2.ToString("0.00"));
                                        dataRow.Add(result1.Readresult[5]);
                                        dataRow.Add(result1.Readresult[6]);
                                        dataRow.Add(result1.Readresult[7]);
                                        // A further read of parameters 252 (u32) and 74, 1641 and
                                        // 390 (float) on the unit's inverter. Results 1 to 3
                                        // replace slots 9 and 19 below.
                                        MethodLibrary.ParameterStruct[] sourceCU1 = new MethodLibrary.ParameterStruct[4];
                                        sourceCU1[0].ParameterNo = "252";
                                        sourceCU1[0].InverterNo = parameter[a].parameters[0].InverterNo;
                                        sourceCU1[0].ParameterDataType = "u32";
                                        sourceCU1[0].ParameterIndex = 0;
                                        sourceCU1[1].ParameterNo = "74";
                                        sourceCU1[1].InverterNo = parameter[a].parameters[0].InverterNo;
                                        sourceCU1[1].ParameterDataType = "float";
                                        sourceCU1[1].ParameterIndex = 0;
                                        sourceCU1[2].ParameterNo = "1641";
                                        sourceCU1[2].InverterNo = parameter[a].parameters[0].InverterNo;
                                        sourceCU1[2].ParameterDataType = "float";
                                        sourceCU1[2].ParameterIndex = 0;
                                        sourceCU1[3].ParameterNo = "390";
                                        sourceCU1[3].InverterNo = parameter[a].parameters[0].InverterNo;
                                        sourceCU1[3].ParameterDataType = "float";
                                        sourceCU1[3].ParameterIndex = 0;
                                        // Result 0 of this read is not placed in the row.
                                        ReadWriteResult resultCU = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU1);
                                        data1.SQLname = SQLname;
                                        // Stored in the shared real-data sheet with the month
                                        // suffix.
                                        data1.SQLTableName = SQLRealDataSheetName + ToDatebaseMuch;
                                        // Slot 9 is overwritten with 74 after DCvoltage was
                                        // already captured above, so trace arming uses the
                                        // earlier value.
                                        dataRow[9] = resultCU.Readresult[1].ToString();
                                        // Slots 10 and 11 are scaled by P2000[0], and slots 13 and
                                        // 14 below by P2000[3]. Each is multiplied by its factor,
                                        // divided by 100 and written with two decimals, regardless
                                        // of P505.
                                        dataRow[10] = (Convert.ToSingle(dataRow[10]) * Convert.ToSingle(parameter[a].P2000[0]) / 100f).ToString("0.00");
                                        dataRow[11] = (Convert.ToSingle(dataRow[11]) * Convert.ToSingle(parameter[a].P2000[0]) / 100f).ToString("0.00");
                                        dataRow[13] = (Convert.ToSingle(dataRow[13]) * Convert.ToSingle(parameter[a].P2000[3]) / 100f).ToString("0.00");
                                        dataRow[14] = (Convert.ToSingle(dataRow[14]) * Convert.ToSingle(parameter[a].P2000[3]) / 100f).ToString("0.00");
                                        // Slot 19 is scaled here and then overwritten below,
                                        // so only the product of 1641 and 390 divided by 100
                                        // is kept. For example, 200 × 50 / 100 gives "100.00".
                                        dataRow[19] = (Convert.ToSingle(dataRow[19]) * Convert.ToSingle(parameter[a].P2000[2]) / 100f).ToString("0.00");
                                        // Slot 20 is scaled by P2000[2]. Unlike slot 19, it keeps
                                        // this value.
                                        dataRow[20] = (Convert.ToSingle(dataRow[20]) * Convert.ToSingle(parameter[a].P2000[2]) / 100f).ToString("0.00");
                                        dataRow[19] = (Convert.ToSingle(resultCU.Readresult[2]) * Convert.ToSingle(resultCU.Readresult[3]) / 100f).ToString("0.00");
                                        data1.DatatoMySQL = dataRow;
                                        data1.Update = false;
                                        // DeviceName and InverterName come from slots 0 and 1.
                                        data1.DeviceName = dataRow[0].ToString();
                                        data1.InverterName = dataRow[1].ToString();
                                        // Published only when slot 7 is not "0".
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            EventPublish.DataToProtocols(data1);
                                        }
                                        dataRow.Clear();
                                    }

                                    //定义传动DCM
                                    if (parameter[a].VectorType == "DCM")
                                    {
                                        // DCM reads its first 15 parameters as one batch.
                                        sourceCU = new MethodLibrary.ParameterStruct[15];
                                        for (int i = 0; i < 15; i++)
                                        {
                                            sourceCU[i] = parameter[a].parameters[i];
                                        }
                                        // First batched read. On a null first result nothing is
                                        // added, and the fixed slots below shift.
                                        ReadWriteResult result = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                        if (result.Readresult[0] == null)
                                        {
                                            logger.WriteLog(result.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "MM1读写错误," + parameter[a].Client.client.Connected);
                                        }
                                        else
                                        {
                                            // DCM reads 15 values but lays them out in 17 slots to
                                            // match the drive layout. Results 0 to 10 go to slots
                                            // 4 to 14, a fixed "20" sits at slot 15, result 11 at
                                            // 16, another "20" at 17, and results 12 to 14 at 18
                                            // to 20.
                                            for (int i = 0; i < 11; i++)
                                            {
                                                dataRow.Add(result.Readresult[i]);
                                            }
                                            dataRow.Add("20");
                                            dataRow.Add(result.Readresult[11]);
                                            dataRow.Add("20");
                                            dataRow.Add(result.Readresult[12]);
                                            dataRow.Add(result.Readresult[13]);
                                            dataRow.Add(result.Readresult[14]);
                                        }


                                        // The remaining entries form the second batch. Only
                                        // entries 0 to 3 are used below.
                                        sourceCU = new MethodLibrary.ParameterStruct[parameter[a].parameters.Count() - 15];
                                        for (int i = 15; i < parameter[a].parameters.Count(); i++)
                                        {
                                            sourceCU[i - 15] = parameter[a].parameters[i];
                                        }
                                        ReadWriteResult result1 = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, sourceCU);
                                        if (result1.Readresult[0] == null)
                                        {
                                            logger.WriteLog(result1.log + "," + parameter[a].VectorName + "," + parameter[a].DeviceName + "MM2读写错误," + parameter[a].Client.client.Connected);
                                        }
                                        else
                                        {
                                            // Entry 0 becomes slot 21.
                                            dataRow.Add(result1.Readresult[0]);
                                            // Slot 22 is entry 3 unless it reads "0", in which
                                            // case the fixed "20" is stored.
                                            if (result1.Readresult[3].ToString() != "0")
                                            {
                                                dataRow.Add(result1.Readresult[3]);
                                            }
                                            else
                                            {
                                                dataRow.Add("20");
                                            }
                                        }
                                        // The same reconnect on slot 8 of "0" as in the drive
                                        // branches.
                                        if (dataRow[8].ToString() == "0")
                                        {
                                            logger.WriteLog("断线了，重新连接一次,IP地址" + parameter[0].HostIP + "," + dataRow[0]?.ToString() + "," + dataRow[1]?.ToString());
                                            parameter[a].Client.client.Disconnect();
                                            parameter[a].Client.client.ConnectTo(parameter[0].HostIP, 0, 0);
                                        }
                                        // Here the limits come from entries 1 and 2 of the second
                                        // batch, not from entries 3 and 4 as in the drive
                                        // branches.
                                        string posilmt = result1.Readresult[1];
                                        string negalmt = result1.Readresult[2];
                                        //更改实时数据、输出
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            ArrayList formattedRow = dataRow;
                                            // Same fault expansion into slot 5.
                                            if (dataRow[5].ToString() != "0")
                                            {
                                                formattedRow[5] = "";
                                                MethodLibrary.ParameterStruct[] faultCodeSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultCodeSource[i].ParameterNo = "947";
                                                    faultCodeSource[i].ParameterIndex = i;
                                                    faultCodeSource[i].ParameterDataType = "u32";
                                                    faultCodeSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultCodes = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultCodeSource);
                                                MethodLibrary.ParameterStruct[] faultValueSource = new MethodLibrary.ParameterStruct[8];
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    faultValueSource[i].ParameterNo = "949";
                                                    faultValueSource[i].ParameterIndex = i;
                                                    faultValueSource[i].ParameterDataType = "u32";
                                                    faultValueSource[i].InverterNo = parameter[a].parameters[0].InverterNo;
                                                }
                                                ReadWriteResult faultValues = MethodLibrary.ReadInverterParameterwithIndexbyS7(parameter[a].Client, faultValueSource);
                                                for (int i = 0; i < 8; i++)
                                                {
                                                    if (faultCodes.Readresult[i] == "0")
                                                    {
                                                        break;
                                                    }
                                                    string binaryv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 2);
                                                    string decimaly = faultValues.Readresult[i];
                                                    string hexv = Convert.ToString((int.Parse(faultValues.Readresult[i])), 16).ToUpper();
                                                    var faultEntry = $"{("F" + faultCodes.Readresult[i])}-{binaryv}/{decimaly}/{hexv}";
                                                    formattedRow[5] += faultEntry + ":";
                                                }
                                                formattedRow[5] = formattedRow[5].ToString().TrimEnd(':');
                                            }
                                            // A non-zero alarm code gets an "A" prefix.
                                            if (dataRow[6].ToString() != "0")
                                            {
                                                formattedRow[6] = ("A" + formattedRow[6].ToString());
                                            }
                                            // One tracker for all DCM units, so two DCM units in a
                                            // group report into the same status.
                                            statusClass_MM1FF.r2Data.r2status = dataRow[4].ToString();
                                            statusClass_MM1FF.r2Data.DataToSQL = formattedRow;
                                            statusClass_MM1FF.r2Data.VectorType = parameter[a].VectorType;
                                            statusClass_MM1FF.MyValue = dataRow[4].ToString();
                                            //错误1
                                            ThreadParameterStruct[][] temp = new ThreadParameterStruct[1][];
                                            temp[0] = parameter;
                                            // FaultClassMM1FF is likewise shared by all DCM units.
                                            FaultClassMM1FF.r2Data = temp;
                                            FaultClassMM1FF.MyValue = dataRow[5].ToString();
                                        }
                                        //moment比值
                                        DCvoltage = dataRow[9].ToString();
                                        // The ratios use slot 12, which here is result 8 of the
                                        // first batch. No P2000 rescale is applied in this branch.
                                        float ratio1 = 0;
                                        float ratio2 = 0;
                                        if (Convert.ToSingle(posilmt) != 0)
                                        {
                                            ratio1 = Convert.ToSingle(dataRow[12]) / Convert.ToSingle(posilmt) * 100;
                                        }
                                        if (Convert.ToSingle(negalmt) != 0)
                                        {
                                            ratio2 = Convert.ToSingle(dataRow[12]) / Convert.ToSingle(negalmt) * 100;
                                        }
                                        // The two ratios go to slots 23 and 24, then three "0"
                                        // fields fill 25 to 27, so a DCM row also has 28 fields.
                                        dataRow.Add(ratio1.ToString("0.00"));
                                        dataRow.Add(ratio2.ToString("0.00"));
                                        dataRow.Add("0");
                                        dataRow.Add("0");
                                        dataRow.Add("0");
                                        // A status of "1" or "2" in slot 4 is published as "0".
                                        // The status tracker above has already received the
                                        // unchanged value.
                                        if(dataRow[4].ToString() == "1" | dataRow[4].ToString() == "2")
                                        {
                                            dataRow[4] ="0";
                                        }
                                        data1.SQLname = SQLname;
                                        // Stored in the shared real-data sheet with the month
                                        // suffix.
                                        data1.SQLTableName = SQLRealDataSheetName + ToDatebaseMuch;
                                        data1.DatatoMySQL = dataRow;
                                        data1.Update = false;
                                        data1.DeviceName = dataRow[0].ToString();
                                        data1.InverterName = dataRow[1].ToString();
                                        // Published only when slot 7 is not "0".
                                        if (dataRow[7].ToString() != "0")
                                        {
                                            EventPublish.DataToProtocols(data1);
                                        }
                                        dataRow.Clear();
                                    }
                                    // Final clear for this unit. For a VectorType that matched no
                                    // branch, it drops the four header fields so they do not carry
                                    // into the next unit's row.
                                    dataRow.Clear();
                                }
                                else
                                {
                                    // Counts per unit, not per pass. With three units all offline,
                                    // each pass adds 3, so the last event rows go out in pass 33
                                    // and later passes publish none.
                                    WarnningRecoveryCount++;
                                    // The offline event is published only while the counter is
                                    // below 100. The counter goes back to 0 once the device is
                                    // connected again, so after 99 offline passes of one outage
                                    // only the reconnect and the delay still run.
                                    if (WarnningRecoveryCount < 100)
                                    {
                                        // Offline event row of 12 fields: device name, vector
                                        // name, date and time, then fixed texts, the code E0247
                                        // and fixed values for the event table.
                                        ArrayList arrwarn = new ArrayList { };
                                        //得到读取时间
                                        DateTime warningTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, appTimeZone);
                                        string ToDatebaseWarn = warningTime.ToString("yyyy_MM_dd");
                                        string ToDatebaseMuchWarn = ToDatebaseWarn.Substring(0, 7);
                                        // data1 is replaced, so no field from a connected unit's
                                        // record, such as MQTTtopic, leaks into the event.
                                        data1 = new EventPublish.DataToProtocolStruct { };
                                        arrwarn.Add(parameter[a].DeviceName);
                                        arrwarn.Add(parameter[a].VectorName);
                                        arrwarn.Add(ToDatebaseWarn.Replace("_", "/"));
                                        arrwarn.Add(warningTime.ToString("HH:mm:ss") + " " + warningTime.Millisecond.ToString() + "ms");
                                        arrwarn.Add("装置状态");
                                        arrwarn.Add("Device Status");
                                        arrwarn.Add("E0247");
                                        arrwarn.Add("0");
                                        arrwarn.Add("1");
                                        arrwarn.Add("-");
                                        arrwarn.Add("此变频器未上电或变频器掉线");
                                        arrwarn.Add("The converter is either not powered on or offline");
                                        data1.SQLname = SQLname;
                                        // Events go to the event sheet with this check's month
                                        // suffix.
                                        data1.SQLTableName = SQLEventDataSheetName + ToDatebaseMuchWarn;
                                        data1.DatatoMySQL = arrwarn;
                                        data1.Update = false;
                                        // Published at once for each offline unit while the
                                        // counter allows it.
                                        EventPublish.DataToProtocols(data1);
                                        // The list is emptied after publishing; a new one is made
                                        // on the next offline iteration.
                                        arrwarn.Clear();
                                        logger.WriteLog("断线重新连接" + parameter[0].HostIP + DateTime.Now.ToString());
                                    }
                                    // A reconnect to the first unit's host is tried on every
                                    // offline unit iteration, including after the event limit is
                                    // reached.
                                    parameter[0].Client.client.ConnectTo(parameter[0].HostIP, 0, 0);
                                    // The 5000 delay runs once per unit, so a pass with n units
                                    // offline lasts at least n times this delay, plus connect
                                    // time.
                                    MethodLibrary.Delayms(5000);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Casting to string[] throws if a non-string slot has been added.
                            // Because dataRow is cleared after the log call, the next pass still
                            // starts empty only if this call completes.
                            logger.WriteLog(ex + "---" + ex.StackTrace + "采集数据出错表格" + data1.SQLTableName + string.Join(",", (string[])dataRow.ToArray(typeof(string))));
                            // Clears the row after logging, so the next pass starts from an empty
                            // list once this log call completes.
                            dataRow.Clear();
                        }

                        // A short Delayms(1) between passes, after which the loop waits on envent
                        // again.
                        MethodLibrary.Delayms(1);

                    }
                }
            }
        }
    }
}
