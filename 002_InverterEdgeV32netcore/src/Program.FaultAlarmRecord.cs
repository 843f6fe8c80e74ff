/*
 * Records drive faults and alarms. For each group of drives, it compares each drive's last fault
 * values with that drive's row in a stored summary table. It publishes inserts or updates of that
 * row, and a history row for each fault or alarm entry it judges new, all through
 * EventPublish.DataToProtocols. A first pass handles faults by reading history parameters over S7.
 * A second pass handles alarms for the drives the first pass left unflagged, except types
 * containing CU. KeepFaultStable, the decision arrays and ARI, all filled in the first pass, carry
 * per-drive state into the second, and any exception ends the call and is logged.
 */
using Newtonsoft.Json.Linq;
using NPOI.HPSF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using static InverterEdgeV32netcore.InverterEdgeV32;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// Fault holds one array of drives per group. Each group's S7 reads all go through the
            /// Client of its first entry, Fault[i][0], with InverterNo choosing the drive. The
            /// compaction below replaces Fault[i] in place, so the caller's array also ends up
            /// without the dropped entries.
            /// </summary>
            public static void FaultAlarmRecord(ThreadParameterStruct[][] Fault)
            {
                // Drops every entry whose VectorName equals the empty string. An entry with a null
                // name still passes the != test and is kept. A group can end up with no entries;
                // the later loops then run zero times for it, and the type check below guards its
                // index 0.
                for (int i = 0; i < Fault.Length; i++)
                {
                    List<ThreadParameterStruct> result = new List<ThreadParameterStruct>();
                    for (int j = 0; j < Fault[i].Length; j++)
                    {
                        if (Fault[i][j].VectorName != "")
                        {
                            result.Add(Fault[i][j]);
                        }
                    }
                    Fault[i] = result.ToArray();
                }
                    // Shared row buffers: FaultRecord builds fault history rows, OpenRecord builds
                    // summary rows and CloseRecord builds alarm history rows. Each is cleared
                    // after publishing so the next row starts at position 0.
                    ArrayList FaultRecord = new ArrayList();
                ArrayList OpenRecord = new ArrayList();
                ArrayList CloseRecord = new ArrayList();

                // The summary table is read once here, and the fault pass compares against this
                // snapshot. The alarm pass rereads the table before each summary write so it sees
                // rows this call has already changed.
                System.Data.DataTable storedSummaries = MySQL.ReadDataFromSQL(SQLname, SQLLastFaultSheetName);

                // faultParameterNo is a two-dimensional table read as [n,0] for the parameter
                // number and [n,1] for its data type. Length counts every cell, so Length / 2 is
                // its row count. Param[n] holds the entries read for row n.
                MethodLibrary.ParameterStruct[][] Param = new MethodLibrary.ParameterStruct[faultParameterNo.Length/2][];

                // Parameter is the request array handed to each S7 read and is reallocated to the
                // size of each request below.
                MethodLibrary.ParameterStruct[] Parameter = new MethodLibrary.ParameterStruct[20];

                MethodLibrary.ParameterStruct[][] Param1 = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2][];

                MethodLibrary.ParameterStruct[] Parameter1 = new MethodLibrary.ParameterStruct[20];

                // One read result per fault parameter row; slot n keeps the sampled read of row n
                // for the drive being processed.
                MethodLibrary.ReadWriteResult[] FaultReadresult = new MethodLibrary.ReadWriteResult[faultParameterNo.Length / 2];

                MethodLibrary.ReadWriteResult[] AlarmReadresult = new MethodLibrary.ReadWriteResult[faultParameterNo.Length / 2];
                //预先存储数据库稳定和Alarm000相关数据
                string[][] decisionFaultNo2111 = new string[Fault.Count()][];
                // Per-drive copies of the stored alarm columns 7, 9 and 8, compared with each
                // alarm entry in the second pass.
                string[][] decisionAlarmfunctionType = new string[Fault.Count()][];
                string[][] decisionAlarmseverity2111 = new string[Fault.Count()][];
                bool[][] KeepAlarmStable = new bool[Fault.Count()][];
                // Set true when a drive has no last-fault data or its summary row already matches.
                // Such a drive is skipped by the fault history read and by the whole alarm pass.
                bool[][] KeepFaultStable = new bool[Fault.Count()][];
                // structObj carries summary-table writes and structObj1 carries history-table
                // writes. Both are reused across drives, so each publish sets the fields it needs
                // before calling DataToProtocols.
                EventPublish.DataToProtocolStruct structObj = new EventPublish.DataToProtocolStruct();
                EventPublish.DataToProtocolStruct structObj1 = new EventPublish.DataToProtocolStruct();
                Stopwatch stopwatch = new Stopwatch();
                // Starts as "" for every drive. If the value is still "" when the alarm pass
                // writes the summary, "0" is written in its place.
                string[][] ARI = new string[Fault.Count()][];
                try
                {
                    for (int i = 0; i < Fault.Count(); i++)
                    {
                        // A group is synchronized once per call, through its first entry's client,
                        // when that entry's type contains S120 or DCM. The Length check keeps an
                        // emptied group from indexing entry 0.
                        if (Fault[i].Length != 0 && (Fault[i][0].VectorType.Contains("S120") || Fault[i][0].VectorType.Contains("DCM")))
                        {
                            SynchronizationInverterSystemTimeS120(Fault[i][0].Client);
                        }
                        // Per-drive arrays are sized to the group after compaction, so [i][j]
                        // lines up with Fault[i][j] in both passes.
                        KeepAlarmStable[i] = new bool[Fault[i].Count()];
                        KeepFaultStable[i] = new bool[Fault[i].Count()];
                        decisionFaultNo2111[i] = new string[Fault[i].Count()];
                        decisionAlarmfunctionType[i] = new string[Fault[i].Count()];
                        decisionAlarmseverity2111[i] = new string[Fault[i].Count()];
                        ARI[i] = Enumerable.Repeat("", Fault[i].Count()).ToArray();
                        for (int j = 0; j < Fault[i].Count(); j++)
                        {
                            bool SummaryChange = false;
                            // Looks up the summary row by device name and drive name. Only dr[0]
                            // is read, so any further matching rows are ignored.
                            System.Data.DataRow[] dr = storedSummaries.Select("设备名称 = '" + Fault[i][j].DeviceName + " ' and 变频器名称 = '" + Fault[i][j].VectorName + "'");
                            int FaultNo = 0;
                            string FaultNo2111, FaultSeverity, FaultFunctionType;
                            // Columns 4, 5 and 6 give the stored fault values checked against the
                            // sampled fault history. Columns 7 to 9 give the stored alarm values
                            // kept for the second pass.
                            if (dr.Count() != 0)
                            {
                                FaultNo2111 = dr[0].ItemArray[4].ToString();
                                FaultSeverity = dr[0].ItemArray[6].ToString();
                                FaultFunctionType = dr[0].ItemArray[5].ToString();
                                //Alarm000故障类型
                                decisionFaultNo2111[i][j] = dr[0].ItemArray[7].ToString();
                                decisionAlarmfunctionType[i][j] = dr[0].ItemArray[9].ToString();
                                decisionAlarmseverity2111[i][j] = dr[0].ItemArray[8].ToString();
                            }
                            else
                            {
                                // Without a summary row, the LastFault comparisons use these fixed
                                // values instead of stored columns.
                                FaultNo2111 = "1";
                                FaultSeverity = "0";
                                FaultFunctionType = "0";
                                decisionFaultNo2111[i][j] = "1";
                                decisionAlarmfunctionType[i][j] = "0";
                                decisionAlarmseverity2111[i][j] = "0";
                            }

                            // GetLastFaultValue returns the drive's current values. A null first
                            // element means nothing was read, and the drive is then marked stable
                            // and skipped. Elements 0 to 7 are used below.
                            string[] LastFaultValue = GetLastFaultValue(Fault[i][j].Client, Fault[i][j].parameters[0].InverterNo);
                            if (LastFaultValue[0] != null)
                            {
                                // ARI keeps each drive's eighth summary value. The alarm pass
                                // later writes it into that drive's summary when it updates it.
                                ARI[i][j] = LastFaultValue[7];
                                //故障数据写入SQL
                                OpenRecord.Add(Fault[i][j].DeviceName);
                                OpenRecord.Add(Fault[i][j].VectorName);
                                // The invariant culture keeps the yyyy/MM/dd HH:mm:ss timestamp in
                                // the same shape on any machine's regional settings.
                                OpenRecord.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToLocalTime()));
                                // Record layout: 0 device, 1 drive, 2 timestamp, 3 to 10
                                // LastFaultValue[0..7], then 11 and 12. Position p lines up with
                                // table column p + 1; for example, LastFaultValue[0] sits at
                                // position 3 and is compared with column 4.
                                for (int n = 0; n < 8; n++)
                                {
                                    OpenRecord.Add(LastFaultValue[n]);
                                }
                                // Positions 11 and 12 start as "0". An update of an existing row
                                // copies stored column 13 back into position 12.
                                OpenRecord.Add("0");
                                OpenRecord.Add("0");
                                // With no stored row, the record is published as an insert (Update
                                // = false) and the drive counts as changed.
                                if (dr.Count() == 0)
                                {
                                    SummaryChange = true;
                                    // An empty first value suppresses the insert. SummaryChange
                                    // stays true, and the fault history read below still runs for
                                    // this drive.
                                    if (LastFaultValue[0] != "")
                                    {
                                        structObj.SQLname = SQLname;
                                        structObj.SQLTableName = SQLLastFaultSheetName;
                                        structObj.DatatoMySQL = OpenRecord;
                                        structObj.Update = false;
                                        EventPublish.DataToProtocols(structObj);
                                        OpenRecord.Clear();
                                    }

                                }
                                else
                                {
                                    // The fault part counts as changed when stored column 4 or 5
                                    // differs from LastFaultValue[0] or [1].
                                    if ((dr[0].ItemArray[4].ToString() != LastFaultValue[0].ToString()) || (dr[0].ItemArray[5].ToString() != LastFaultValue[1].ToString()))
                                    {
                                        SummaryChange = true;
                                    }
                                    if ((dr[0].ItemArray[7].ToString() != LastFaultValue[3].ToString()) || (dr[0].ItemArray[8].ToString() != LastFaultValue[4].ToString()))
                                    {
                                        KeepAlarmStable[i][j] = true;
                                    }
                                    // Any change in the fault part, or in the alarm part (columns
                                    // 7 and 8 against LastFaultValue[3] and [4]), rewrites the
                                    // stored row. Otherwise the drive is marked stable and skipped
                                    // from here on.
                                    if ((dr[0].ItemArray[4].ToString() != LastFaultValue[0].ToString()) || (dr[0].ItemArray[5].ToString() != LastFaultValue[1].ToString())|| (dr[0].ItemArray[7].ToString() != LastFaultValue[3].ToString()) || (dr[0].ItemArray[8].ToString() != LastFaultValue[4].ToString())  )
                                    {
                                        structObj.SQLname = SQLname;
                                        structObj.SQLTableName = SQLLastFaultSheetName;
                                        // Positions 6, 7, 8, 10 and 12 take back stored columns 7,
                                        // 8, 9, 11 and 13, so the stored alarm fields survive this
                                        // write and only the alarm pass rewrites them. Positions 3
                                        // to 5 and 9 keep the fresh LastFaultValue entries; for
                                        // example, position 6 would otherwise hold
                                        // LastFaultValue[3].
                                        OpenRecord[6] = dr[0].ItemArray[7].ToString();
                                        OpenRecord[7] = dr[0].ItemArray[8].ToString();
                                        OpenRecord[8] = dr[0].ItemArray[9].ToString();
                                        OpenRecord[10] = dr[0].ItemArray[11].ToString();
                                        OpenRecord[12] = dr[0].ItemArray[13].ToString();
                                        structObj.DatatoMySQL = OpenRecord;
                                        // Update = true marks this as a change to an existing row,
                                        // with DeviceName and InverterName set to this drive's
                                        // names.
                                        structObj.Update = true;
                                        structObj.InverterName = Fault[i][j].VectorName;
                                        structObj.DeviceName = Fault[i][j].DeviceName;
                                        EventPublish.DataToProtocols(structObj);
                                        SummaryChange = true;
                                        OpenRecord.Clear();
                                    }
                                    else
                                    {
                                        KeepFaultStable[i][j] = true;
                                    }

                                }
                                // Clears leftovers when no write happened, such as after an empty
                                // first value or a matching row, so the next drive's record starts
                                // empty.
                                OpenRecord.Clear();
                            }
                            else
                            {
                                KeepFaultStable[i][j] = true;
                            }
                            // For a changed drive, each fault parameter row is first sampled at
                            // every eighth index, and the sample then sets how many entries are
                            // read in full.
                            if (!KeepFaultStable[i][j])
                            {
                                // Rows 1 and up are sampled. Row 1 values become the "F" code,
                                // rows 2, 5 and 6 are copied into history rows, and rows 3, 4, 7
                                // and 8 are passed to FaultTime.
                                for (int n = 1; n < faultParameterNo.Length / 2; n++)
                                {
                                    // 64 slots cover the largest full read. HasFaultNo tops out at
                                    // 56, so at most 63 entries, indices 0 to 62, are filled.
                                    Param[n] = new MethodLibrary.ParameterStruct[64];
                                    Parameter = new MethodLibrary.ParameterStruct[1];
                                    Param[0] = new MethodLibrary.ParameterStruct[1];
                                    Param[0][0].InverterNo = Fault[i][j].parameters[0].InverterNo;
                                    Param[0][0].ParameterNo = faultParameterNo[0, 0];
                                    Param[0][0].ParameterIndex = 0;
                                    Param[0][0].ParameterDataType = faultParameterNo[0, 1];
                                    Parameter[0] = Param[0][0];
                                    Param[0][0].ParameterValue = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter).Readresult[0];

                                    Parameter = new MethodLibrary.ParameterStruct[8];

                                    // Eight samples at indices 0, 8, ..., 56, fetched in one
                                    // request per row.
                                    for (int k = 0; k < 8; k++)
                                    {
                                        Param[n][k] = new MethodLibrary.ParameterStruct();
                                        Param[n][k].InverterNo = Fault[i][j].parameters[0].InverterNo;
                                        Param[n][k].ParameterNo = faultParameterNo[n, 0];
                                        Param[n][k].ParameterDataType = faultParameterNo[n, 1];
                                        Param[n][k].ParameterIndex = 8 * k;
                                        Parameter[k] = Param[n][k];
                                    }

                                    // For S200 drives, row 5 is not read while sampling; its eight
                                    // samples are set to "0".
                                    if (n == 5)
                                    {
                                        if (Fault[i][j].VectorType == "S200")
                                        {
                                            FaultReadresult[n].Readresult = new string[Parameter.Count()];
                                            for (int h = 0; h < Parameter.Count(); h++)
                                            {
                                                FaultReadresult[n].Readresult[h] = "0";
                                            }

                                        }
                                        else
                                        {
                                            FaultReadresult[n] = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                        }
                                    }
                                    else
                                    {
                                        FaultReadresult[n] = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                    }

                                    for (int k = 0; k < 8; k++)
                                    {
                                        Param[n][k].ParameterValue = FaultReadresult[n].Readresult[k];
                                    }
                                }
                                // FaultNo counts the nonzero samples in row 1 wherever they occur
                                // among the eight. For example, codes at indices 0, 8 and 16 give
                                // FaultNo = 3.
                                for (int k = 0; k < 8; k++)
                                {
                                    Param[1][k].ParameterValue = FaultReadresult[1].Readresult[k];
                                    if (FaultReadresult[1].Readresult[k] != "0")
                                    {
                                        FaultNo++;
                                    }
                                }
                                int HasFaultNo = 0;
                                // Find the newest fault already known to the database among the
                                // sampled codes. A match at sample k sits at index 8*k, so
                                // HasFaultNo becomes 8*k - 8; for example, a match at k = 3 (index
                                // 24) gives 16. With no match, it becomes 8 per counted code, or
                                // one block fewer when sample 0 holds a code. An empty sample is
                                // never the known fault, so an empty summary does not match it.
                                for (int k = 0; k <= FaultNo; k++)
                                {
                                    // With FaultNo = 0, the loop runs once, for k = 0, and leaves
                                    // HasFaultNo at 0.
                                    if (FaultNo != 0)
                                    {
                                        // A sample counts as the known fault only when its code is
                                        // nonzero and LastFault accepts it, given rows 7 and 3 of
                                        // the same entry and the stored columns 4, 6 and 5.
                                        if (Param[1][k].ParameterValue != "0" && LastFault(Param[1][k].ParameterValue, FaultNo2111, Param[7][k].ParameterValue, Param[3][k].ParameterValue, FaultSeverity, FaultFunctionType))
                                        {
                                            
                                            if (Param[1][k].ParameterIndex > 8)
                                            {
                                                HasFaultNo = Param[1][k].ParameterIndex - 8;
                                                break;
                                            }
                                            else
                                            {
                                                HasFaultNo = 0;
                                                break;
                                            }

                                        }
                                        else
                                        {
                                            if (Param[1][0].ParameterValue == "0")
                                            {
                                                HasFaultNo = 8 * FaultNo;
                                            }
                                            else
                                            {
                                                HasFaultNo = 8 * (FaultNo - 1);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        HasFaultNo = 0;
                                    }
                                }
                                if ((HasFaultNo != 0 && HasFaultNo != 8) || (SummaryChange))
                                {
                                    for (int n = 1; n < faultParameterNo.Length / 2; n++)
                                    {
                                        // Entries are rebuilt at contiguous indices 0 to
                                        // HasFaultNo + 6, replacing the sampled ones. For example,
                                        // HasFaultNo = 16 covers indices 0 to 22.
                                        for (int k = 0; k < HasFaultNo + 7; k++)
                                        {
                                            Param[n][k] = new MethodLibrary.ParameterStruct();
                                            Param[n][k].InverterNo = Fault[i][j].parameters[0].InverterNo;
                                            Param[n][k].ParameterNo = faultParameterNo[n, 0];
                                            Param[n][k].ParameterDataType = faultParameterNo[n, 1];
                                            Param[n][k].ParameterIndex = k;
                                        }
                                        // Reads go out in requests of at most 16 entries.
                                        // HasFaultNo is always a multiple of 8, so the count is 7,
                                        // 15, 23, ..., 63 and never equals 16, 32 or 48, values
                                        // none of these range tests accept. A count below 16 goes
                                        // in one request.
                                        if (HasFaultNo + 7 < 16)
                                        {
                                            Parameter = new MethodLibrary.ParameterStruct[HasFaultNo + 7];
                                            for (int k = 0; k < HasFaultNo + 7; k++)
                                            {
                                                Parameter[k] = Param[n][k];
                                            }
                                            MethodLibrary.ReadWriteResult ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 0; k < HasFaultNo + 7; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k];
                                            }
                                        }
                                        // Example: HasFaultNo = 16 gives 23 entries, read as 16
                                        // and then 7.
                                        if (HasFaultNo + 7 < 32 && HasFaultNo + 7 > 16)
                                        {
                                            Parameter = new MethodLibrary.ParameterStruct[16];
                                            for (int k = 0; k < 16; k++)
                                            {
                                                Parameter[k] = Param[n][k];
                                            }
                                            MethodLibrary.ReadWriteResult ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            Parameter = new MethodLibrary.ParameterStruct[HasFaultNo + 7 - 16];
                                            for (int k = 0; k < 16; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k];
                                            }
                                            for (int k = 16; k < HasFaultNo + 7; k++)
                                            {
                                                Parameter[k - 16] = Param[n][k];
                                            }
                                            ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 16; k < HasFaultNo + 7; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k - 16];
                                            }
                                        }
                                        // Example: HasFaultNo = 32 gives 39 entries, read as 16,
                                        // 16 and then 7.
                                        if (HasFaultNo + 7 < 48 && HasFaultNo + 7 > 32)
                                        {
                                            Parameter = new MethodLibrary.ParameterStruct[16];
                                            for (int k = 0; k < 16; k++)
                                            {
                                                Parameter[k] = Param[n][k];
                                            }
                                            MethodLibrary.ReadWriteResult ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 0; k < 16; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k];
                                            }
                                            for (int k = 16; k < 32; k++)
                                            {
                                                Parameter[k - 16] = Param[n][k];
                                            }
                                            ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 16; k < 32; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k - 16];
                                            }
                                            Parameter = new MethodLibrary.ParameterStruct[HasFaultNo + 7 - 32];
                                            for (int k = 32; k < HasFaultNo + 7; k++)
                                            {
                                                Parameter[k - 32] = Param[n][k];
                                            }
                                            ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 32; k < HasFaultNo + 7; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k - 32];
                                            }
                                        }
                                        // Counts 55 and 63 are read as three requests of 16 and a
                                        // last one of 7 or 15.
                                        if (HasFaultNo + 7 > 48)
                                        {
                                            Parameter = new MethodLibrary.ParameterStruct[16];
                                            for (int k = 0; k < 16; k++)
                                            {
                                                Parameter[k] = Param[n][k];
                                            }
                                            MethodLibrary.ReadWriteResult ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 0; k < 16; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k];
                                            }
                                            for (int k = 16; k < 32; k++)
                                            {
                                                Parameter[k - 16] = Param[n][k];
                                            }
                                            ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 16; k < 32; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k - 16];
                                            }
                                            for (int k = 32; k < 48; k++)
                                            {
                                                Parameter[k - 32] = Param[n][k];
                                            }
                                            ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 32; k < 48; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k - 32];
                                            }
                                            Parameter = new MethodLibrary.ParameterStruct[HasFaultNo + 7 - 48];
                                            for (int k = 48; k < HasFaultNo + 7; k++)
                                            {
                                                Parameter[k - 48] = Param[n][k];
                                            }
                                            ChunkResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter);
                                            for (int k = 48; k < HasFaultNo + 7; k++)
                                            {
                                                Param[n][k].ParameterValue = ChunkResult.Readresult[k - 48];
                                            }
                                        }

                                    }
                                    // Each nonzero code among the HasFaultNo + 7 entries becomes
                                    // one history row of twelve fields: device, drive, date, time,
                                    // "F" code, row 2, two FaultTime results, row 5, row 6, a
                                    // third FaultTime result and "-".
                                    for (int k = 0; k < HasFaultNo + 7; k++)
                                    {
                                        if (Param[1][k].ParameterValue != "0")
                                        {

                                            FaultRecord.Add(Fault[i][j].DeviceName);
                                            FaultRecord.Add(Fault[i][j].VectorName);
                                            FaultRecord.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                                            // The time has no culture argument and ends with
                                            // unpadded milliseconds, for example 14:05:09 7ms.
                                            FaultRecord.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+ "ms");
                                            FaultRecord.Add("F" + Param[1][k].ParameterValue);
                                            FaultRecord.Add(Param[2][k].ParameterValue);
                                            // FaultTime gets the group client, the drive type and
                                            // the entry's row 7, 8, 3 and 4 values. Its results 0,
                                            // 1 and 2 fill three fields of the row.
                                            string[] FaultTimes = FaultTime(Fault[i][0].Client, Fault[i][0].VectorType, Param[7][k].ParameterValue, Param[8][k].ParameterValue, Param[3][k].ParameterValue, Param[4][k].ParameterValue);
                                            // When FaultTimes[1] is "0", nothing is published for
                                            // this entry.
                                            if (FaultTimes[1] != "0")
                                            {
                                                FaultRecord.Add(FaultTimes[0]);
                                                FaultRecord.Add(FaultTimes[1]);
                                                // S200 drives get "0" for the row 5 field, as in the
                                                // sampling step.
                                                if (Fault[i][j].VectorType == "S200")
                                                {
                                                    FaultRecord.Add("0");

                                                }
                                                else
                                                {
                                                    FaultRecord.Add(Param[5][k].ParameterValue);

                                                }
                                                FaultRecord.Add(Param[6][k].ParameterValue);
                                                FaultRecord.Add(FaultTimes[2]);
                                                FaultRecord.Add("-");
                                                // History rows are published as inserts into the
                                                // fault table.
                                                structObj1.SQLname = SQLname;
                                                structObj1.SQLTableName = SQLFaultSheetName;
                                                structObj1.DatatoMySQL = FaultRecord;
                                                structObj1.Update = false;
                                                EventPublish.DataToProtocols(structObj1);
                                                FaultRecord.Clear();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }



                    stopwatch.Restart();

                    //写入报警信息
                    for (int i = 0; i < Fault.Count(); i++)
                    {
                        for (int j = 0; j < Fault[i].Count(); j++)
                        {
                            //该设备变频器类型非CU数据

                            if (Fault[i][j].VectorType.IndexOf("CU", StringComparison.OrdinalIgnoreCase) < 0 && !KeepFaultStable[i][j])
                            {
                                // The alarm pass runs only for drives whose type lacks "CU" in any
                                // letter case and that the fault pass did not mark stable.
                                int AlarmNo = 0;
                                bool knownAlarm = false;
                                // Alarm row 0 is read at index 0. A value other than "0" enables
                                // the alarm reads for this drive.
                                Param1[0] = new MethodLibrary.ParameterStruct[1];
                                Parameter1 = new MethodLibrary.ParameterStruct[1];
                                Param1[0][0].InverterNo = Fault[i][j].parameters[0].InverterNo;
                                Param1[0][0].ParameterNo = alarmParameterNo[0, 0];
                                Param1[0][0].ParameterIndex = 0;
                                Param1[0][0].ParameterDataType = alarmParameterNo[0, 1];
                                Parameter1[0] = Param1[0][0];
                                Param1[0][0].ParameterValue = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter1).Readresult[0];

                                Parameter1 = new MethodLibrary.ParameterStruct[8];
                                //通过参数索引获取     
                                if (Param1[0][0].ParameterValue != "0")
                                {
                                    // Samples alarm row 1 at indices 0, 8, ..., 56 in one request,
                                    // and AlarmNo counts its nonzero values.
                                    Param1[1] = new MethodLibrary.ParameterStruct[8];
                                    for (int k = 0; k < 8; k++)
                                    {
                                        Param1[1][k] = new MethodLibrary.ParameterStruct();
                                        Param1[1][k].InverterNo = Fault[i][j].parameters[0].InverterNo;
                                        Param1[1][k].ParameterNo = alarmParameterNo[1, 0];
                                        Param1[1][k].ParameterDataType = alarmParameterNo[1, 1];
                                        Param1[1][k].ParameterIndex = k * 8;
                                        Parameter1[k] = Param1[1][k];
                                    }
                                    AlarmReadresult[1] = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, Parameter1);
                                    for (int k = 0; k < 8; k++)
                                    {
                                        Param1[1][k].ParameterValue = AlarmReadresult[1].Readresult[k];
                                    }
                                    for (int k = 0; k < 8; k++)
                                    {
                                        if (Param1[1][k].ParameterValue != "0")
                                        {
                                            AlarmNo++;
                                        }
                                        Param1[k] = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                                    }
                                    bool knownAlarmFound = false;
                                    bool summaryUpdated = false;
                                    // Walks the first alarm block from index 7 down to 0, with one
                                    // request per entry covering every alarm parameter row at that
                                    // index. Example: entries 7 and 6 hold "0", 5 is unknown and 4
                                    // is known. Entry 5 is then recorded and written to the
                                    // summary, and the walk stops at 4.
                                    for (int k = 7; k >= 0; k--)
                                    {
                                        MethodLibrary.ParameterStruct[] AlarmParameter = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                                        MethodLibrary.ReadWriteResult alarmEntry = new MethodLibrary.ReadWriteResult();
                                        for (int n = 0; n < alarmParameterNo.Length / 2; n++)
                                        {
                                            AlarmParameter[n] = new MethodLibrary.ParameterStruct();
                                            AlarmParameter[n].InverterNo = Fault[i][j].parameters[0].InverterNo;
                                            AlarmParameter[n].ParameterNo = alarmParameterNo[n, 0];
                                            // The parameter numbered "2111" is always read at
                                            // index 0, whatever entry is being fetched.
                                            if (AlarmParameter[n].ParameterNo == "2111")
                                            {
                                                AlarmParameter[n].ParameterIndex = 0;
                                            }
                                            else
                                            {
                                                AlarmParameter[n].ParameterIndex = k;
                                            }
                                            AlarmParameter[n].ParameterDataType = alarmParameterNo[n, 1];
                                        }
                                        // Readresult[n] is the value for alarm table row n. Value
                                        // 1 is the code, 3, 4, 7 and 8 go to FaultTime, and 2, 5
                                        // and 6 are copied into the history row.
                                        alarmEntry = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, AlarmParameter);
                                        // knownAlarm is true when this alarm matches the one stored in
                                        // the summary. Reaching it ends the walk, since older
                                        // entries were already recorded.
                                        knownAlarm = LastFault(alarmEntry.Readresult[1], decisionFaultNo2111[i][j], alarmEntry.Readresult[7], alarmEntry.Readresult[3], decisionAlarmfunctionType[i][j], decisionAlarmseverity2111[i][j]);
                                        // After the walk, this holds the last entry checked: true
                                        // after a break on a known alarm, otherwise the result for
                                        // index 0. False sends the scan on to indices 8 and up.
                                        knownAlarmFound = knownAlarm;
                                        // summaryUpdated lets the summary row be rewritten at most once per
                                        // drive, with the first unknown alarm found.
                                        if ((!summaryUpdated) && alarmEntry.Readresult[1] != "0")
                                        {
                                            if (!knownAlarm)
                                            {
                                                // Rereads the table so the row reflects this call's
                                                // fault-pass write. dr[0] requires the row to exist;
                                                // if it does not, the exception ends the call
                                                // through the catch.
                                                System.Data.DataTable freshSummaries = MySQL.ReadDataFromSQL(SQLname, SQLLastFaultSheetName);
                                                summaryUpdated = true;
                                                System.Data.DataRow[] dr = freshSummaries.Select("设备名称 = '" + Fault[i][j].DeviceName + " ' and 变频器名称 = '" + Fault[i][j].VectorName + "'");
                                                OpenRecord = new ArrayList();
                                                OpenRecord.Add(Fault[i][j].DeviceName);

                                                OpenRecord.Add(Fault[i][j].VectorName);
                                                // This summary write stores only the time with
                                                // milliseconds, without the date the fault pass
                                                // writes.
                                                OpenRecord.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+ "ms");
                                                // The layout follows the fault pass. Positions 3 to
                                                // 5 keep stored columns 4 to 6, and 6 to 8 take the
                                                // alarm code and rows 3 and 7, lining up with
                                                // columns 7 to 9 that the decision arrays hold.
                                                // Position 9 keeps column 10, position 10 takes ARI,
                                                // and 11 and 12 are "0".
                                                OpenRecord.Add(dr[0].ItemArray[4].ToString());
                                                OpenRecord.Add(dr[0].ItemArray[5].ToString());
                                                OpenRecord.Add(dr[0].ItemArray[6].ToString());
                                                OpenRecord.Add(alarmEntry.Readresult[1]);
                                                OpenRecord.Add(alarmEntry.Readresult[3]);
                                                OpenRecord.Add(alarmEntry.Readresult[7]);
                                                OpenRecord.Add(dr[0].ItemArray[10].ToString());
                                                // Logs rows 3 and 7 of the alarm entry and the
                                                // stored fault code, joined by underscores.
                                                logger.WriteLog(alarmEntry.Readresult[3] + "_" + alarmEntry.Readresult[7]+"_"+ dr[0].ItemArray[4].ToString());
                                                if (ARI[i][j]!="")
                                                {
                                                    OpenRecord.Add(ARI[i][j]);
                                                }
                                                else
                                                {
                                                    OpenRecord.Add("0");

                                                }
                                                OpenRecord.Add("0");
                                                OpenRecord.Add("0");
                                                structObj.SQLname = SQLname;
                                                structObj.SQLTableName = SQLLastFaultSheetName;
                                                structObj.DatatoMySQL = OpenRecord;
                                                structObj.DeviceName = Fault[i][j].DeviceName;
                                                structObj.InverterName = Fault[i][j].VectorName;
                                                structObj.Update = true;
                                                EventPublish.DataToProtocols(structObj);
                                                OpenRecord.Clear();
                                            }
                                        }
                                        // A known alarm ends the walk and an unknown one is
                                        // recorded. An entry with code "0" is passed over and the
                                        // walk goes on.
                                        if (alarmEntry.Readresult[1] != "0")
                                        {
                                            if (knownAlarm)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                // Alarm history rows use the fault row layout with
                                                // "A" before the code. In this walk, Readresult[5]
                                                // is copied for every drive type.
                                                CloseRecord.Add(Fault[i][j].DeviceName);
                                                CloseRecord.Add(Fault[i][j].VectorName);
                                                CloseRecord.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                                                CloseRecord.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+ "ms");
                                                CloseRecord.Add("A" + alarmEntry.Readresult[1]);
                                                CloseRecord.Add(alarmEntry.Readresult[2]);
                                                string[] AlarmTimes = FaultTime(Fault[i][0].Client, Fault[i][0].VectorType, alarmEntry.Readresult[7], alarmEntry.Readresult[8], alarmEntry.Readresult[3], alarmEntry.Readresult[4]);
                                                CloseRecord.Add(AlarmTimes[0]);
                                                CloseRecord.Add(AlarmTimes[1]);
                                                CloseRecord.Add(alarmEntry.Readresult[5]);
                                                CloseRecord.Add(alarmEntry.Readresult[6]);
                                                // decimal.Parse uses the current culture and throws
                                                // on text it cannot read; the catch below then logs
                                                // it, and the rest of this call is skipped. A parsed
                                                // 1.5 is written as 1.50.
                                                CloseRecord.Add(decimal.Parse(AlarmTimes[2]).ToString("0.00"));
                                                CloseRecord.Add("-");
                                                structObj1.SQLname = SQLname;
                                                structObj1.SQLTableName = SQLFaultSheetName;
                                                structObj1.DatatoMySQL = CloseRecord;
                                                structObj1.Update = false;
                                                EventPublish.DataToProtocols(structObj1);
                                                CloseRecord.Clear();
                                            }
                                        }

                                    }

                                    // When no known alarm turned up at indices 0 to 7, scanning
                                    // goes on in blocks of eight at indices 8 to 63 until a known
                                    // alarm or a "0" code.
                                    if (!knownAlarmFound)
                                    {
                                        bool stopScan = false;
                                        for (int m = 1; m < 8; m++)
                                        {
                                            for (int k = 0; k < 8; k++)
                                            {
                                                MethodLibrary.ParameterStruct[] AlarmParameter = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                                                MethodLibrary.ReadWriteResult alarmEntry = new MethodLibrary.ReadWriteResult();
                                                for (int n = 0; n < alarmParameterNo.Length / 2; n++)
                                                {
                                                    AlarmParameter[n] = new MethodLibrary.ParameterStruct();
                                                    AlarmParameter[n].InverterNo = Fault[i][j].parameters[0].InverterNo;
                                                    AlarmParameter[n].ParameterNo = alarmParameterNo[n, 0];
                                                    if (AlarmParameter[n].ParameterNo == "2111")
                                                    {
                                                        AlarmParameter[n].ParameterIndex = 0;
                                                    }
                                                    else
                                                    {
                                                        // Entry k of block m sits at index m * 8 + k; for
                                                        // example, m = 2 and k = 3 read index 19.
                                                        AlarmParameter[n].ParameterIndex = m * 8 + k;
                                                    }
                                                    AlarmParameter[n].ParameterDataType = alarmParameterNo[n, 1];
                                                }
                                                alarmEntry = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[i][0].Client, AlarmParameter);
                                                knownAlarm = LastFault(alarmEntry.Readresult[1], decisionFaultNo2111[i][j], alarmEntry.Readresult[7], alarmEntry.Readresult[3], decisionAlarmfunctionType[i][j], decisionAlarmseverity2111[i][j]);
                                                knownAlarmFound = knownAlarm;
                                                // Record each unknown, non-empty alarm. A known
                                                // alarm or a "0" code stops the scan of all
                                                // remaining blocks through stopScan.
                                                if ((!knownAlarm) && alarmEntry.Readresult[1] != "0")
                                                {
                                                    CloseRecord.Add(Fault[i][j].DeviceName);
                                                    CloseRecord.Add(Fault[i][j].VectorName);
                                                    CloseRecord.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                                                    CloseRecord.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+ "ms");
                                                    CloseRecord.Add("A" + alarmEntry.Readresult[1]);
                                                    CloseRecord.Add(alarmEntry.Readresult[2]);
                                                    string[] AlarmTimes = FaultTime(Fault[i][0].Client, Fault[i][0].VectorType, alarmEntry.Readresult[7], alarmEntry.Readresult[8], alarmEntry.Readresult[3], alarmEntry.Readresult[4]);
                                                    CloseRecord.Add(AlarmTimes[0]);
                                                    CloseRecord.Add(AlarmTimes[1]);
                                                    // In this scan, S200 drives get "0" for the row 5
                                                    // field.
                                                    if (Fault[i][j].VectorType == "S200")
                                                    {
                                                        CloseRecord.Add("0");

                                                    }
                                                    else
                                                    {
                                                         CloseRecord.Add(alarmEntry.Readresult[5]);

                                                    }
                                                    CloseRecord.Add(alarmEntry.Readresult[6]);
                                                    CloseRecord.Add(decimal.Parse(AlarmTimes[2]).ToString("0.00"));
                                                    CloseRecord.Add("-");
                                                    structObj1.SQLname = SQLname;
                                                    structObj1.SQLTableName = SQLFaultSheetName;
                                                    structObj1.DatatoMySQL = CloseRecord;
                                                    structObj1.Update = false;
                                                    EventPublish.DataToProtocols(structObj1);
                                                    CloseRecord.Clear();
                                                }
                                                else
                                                {
                                                    stopScan = true;
                                                    break;
                                                }

                                                // The summary takes the first unknown alarm found
                                                // here only if the first walk wrote none. That
                                                // happens when indices 0 to 7 held only "0" codes.
                                                if ((!summaryUpdated) && alarmEntry.Readresult[1] != "0")
                                                {
                                                    summaryUpdated = true;

                                                    System.Data.DataTable freshSummaries = MySQL.ReadDataFromSQL(SQLname, SQLLastFaultSheetName);
                                                    System.Data.DataRow[] dr = freshSummaries.Select("设备名称 = '" + Fault[i][j].DeviceName + " ' and 变频器名称 = '" + Fault[i][j].VectorName + "'");
                                                    OpenRecord = new ArrayList();
                                                    OpenRecord.Add(Fault[i][j].DeviceName);

                                                    OpenRecord.Add(Fault[i][j].VectorName);
                                                    OpenRecord.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+ "ms");
                                                    OpenRecord.Add(dr[0].ItemArray[4].ToString());
                                                    OpenRecord.Add(dr[0].ItemArray[5].ToString());
                                                    OpenRecord.Add(dr[0].ItemArray[6].ToString());
                                                    OpenRecord.Add(alarmEntry.Readresult[1]);
                                                    OpenRecord.Add(alarmEntry.Readresult[3]);
                                                    OpenRecord.Add(alarmEntry.Readresult[7]);
                                                    OpenRecord.Add(dr[0].ItemArray[10].ToString());
                                                    logger.WriteLog(alarmEntry.Readresult[3]+ "_" + alarmEntry.Readresult[7]+"_"+ dr[0].ItemArray[4].ToString());
                                                    if (ARI[i][j] != "")
                                                    {
                                                        OpenRecord.Add(ARI[i][j]);
                                                    }
                                                    else
                                                    {
                                                        OpenRecord.Add("0");
                                                    }
                                                    OpenRecord.Add("0");
                                                    OpenRecord.Add("0");
                                                    structObj.SQLname = SQLname;
                                                    structObj.SQLTableName = SQLLastFaultSheetName;
                                                    structObj.DatatoMySQL = OpenRecord;
                                                    structObj.DeviceName = Fault[i][j].DeviceName;
                                                    structObj.InverterName = Fault[i][j].VectorName;
                                                    structObj.Update = true;
                                                    EventPublish.DataToProtocols(structObj);
                                                    OpenRecord.Clear();
                                                }
                                            }
                                            // Carries the stop out of the block loop, so no later
                                            // block is read for this drive.
                                            if (stopScan)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, from an S7 read, a summary lookup or a parse, ends both
                    // passes at that point. It is logged with a fixed suffix appended.
                    Program.logger.WriteLog(ex.ToString() + "故障报警记录");
                }
            }
        }
    }
}
