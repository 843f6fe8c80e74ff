/*
 * Reads fault and alarm records and the drive clock from an inverter through MethodLibrary's S7
 * read calls, turns day-and-millisecond stamps into readable times, and writes the PC clock into
 * the drive. GetLastFaultValue makes one read of all fault rows, scans alarm history indices from
 * 7 down, and packs selected results into eight strings. LastFault reports whether a current
 * record matches a stored one. FaultTime turns coming and going stamps into two formatted times
 * and a duration in minutes. SynchronizationInverterSystemTimeS120 checks a source setting before
 * writing the day and millisecond values. Logging goes through the shared static logger, and
 * GetLastFaultValue and FaultTime catch and log exceptions instead of throwing them.
 */
using System;
using System.Numerics;


namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program

        {



            /// <summary>
            /// Shared by the methods below for logging. It has to be assigned before any of them
            /// reaches a WriteLog call, including those in the catch blocks, because a null logger
            /// there throws a NullReferenceException that escapes the catch.
            /// </summary>
            public static MethodLibrary.Logger logger;
            /// <summary>
            /// Returns eight strings, all null unless the check further down passes. Entries 0 to 2
            /// come from fault results 1, 3 and 7, entries 3 to 5 come from the same positions of
            /// the alarm read, and entries 6 and 7 are the first fault and alarm results.
            /// faultParameterNo and alarmParameterNo are used as rows holding a parameter number in
            /// column 0 and a data type in column 1.
            /// </summary>
            public static string[] GetLastFaultValue(MethodLibrary.S7Struct client, int inverterNO)
            {
                string[] laststr = new string[8];
                try
                {
                    MethodLibrary.ReadWriteResult faultResult;
                    // Length of a two-column array counts both columns, so halving it gives the
                    // row count. For example, 8 rows give a Length of 16, so 8 here.
                    MethodLibrary.ParameterStruct[][] GetLastFault = new MethodLibrary.ParameterStruct[faultParameterNo.Length / 2][];
                    MethodLibrary.ParameterStruct[][] GetLastAlarm = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2][];

                    GetLastFault[0] = new MethodLibrary.ParameterStruct[1];
                    GetLastFault[0][0].InverterNo = inverterNO;
                    GetLastFault[0][0].ParameterIndex = 0;
                    GetLastFault[0][0].ParameterNo = faultParameterNo[0, 0];
                    GetLastFault[0][0].ParameterDataType = faultParameterNo[0, 1];
                    // Reads the first fault row alone at index 0, before the full row set is
                    // built.
                    faultResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, GetLastFault[0]);
                    MethodLibrary.ParameterStruct[] UStest = new MethodLibrary.ParameterStruct[1];
                    UStest[0].InverterNo = inverterNO;
                    UStest[0].ParameterDataType = "u16";
                    UStest[0].ParameterIndex = 0;
                    UStest[0].ParameterNo = "945";
                    int faultIndex = 0;
                    if (MethodLibrary.ReadInverterParameterwithIndexbyS7(client, UStest).Readresult[0] != "0")
                    {
                        faultIndex = 8;
                    }
                    else
                    {
                        faultIndex = 8;
                    }
                    // Element 0 keeps row 0 at index 0, and each element i holds row i at
                    // faultIndex, which is 8 at this point. The single read below therefore
                    // returns results in row order.
                    GetLastFault[1] = new MethodLibrary.ParameterStruct[faultParameterNo.Length / 2];
                    for (int i = 1; i < faultParameterNo.Length / 2; i++)
                    {
                        GetLastFault[1][0].InverterNo = inverterNO;
                        GetLastFault[1][0].ParameterIndex = 0;
                        GetLastFault[1][0].ParameterNo = faultParameterNo[0, 0];
                        GetLastFault[1][0].ParameterDataType = faultParameterNo[0, 1];
                        GetLastFault[1][i].InverterNo = inverterNO;
                        GetLastFault[1][i].ParameterIndex = faultIndex;
                        GetLastFault[1][i].ParameterNo = faultParameterNo[i, 0];
                        GetLastFault[1][i].ParameterDataType = faultParameterNo[i, 1];

                    }
                    // One read covers every fault row. Its results replace the single-row result
                    // above, and they are what the final check and laststr use.
                    faultResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, GetLastFault[1]);

                    GetLastAlarm[0] = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                    MethodLibrary.ReadWriteResult alarmResult = new MethodLibrary.ReadWriteResult();
                    // Alarm history indices are scanned from 7 down to 0. The scan stops at the
                    // first index whose first result is empty, or whose second result is non-zero.
                    // alarmResult keeps the last read made.
                    for (int i = 7; i >= 0; i--)
                    {
                        MethodLibrary.ParameterStruct[] ParameterValue = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                        for (int k = 0; k < alarmParameterNo.Length / 2; k++)
                        {
                            GetLastAlarm[0][k].InverterNo = inverterNO;
                            GetLastAlarm[0][k].ParameterNo = alarmParameterNo[k, 0];
                            // Parameter "2111" is always read at index 0, while every other alarm
                            // row follows the scan index i.
                            if (GetLastAlarm[0][k].ParameterNo == "2111")
                            {
                                GetLastAlarm[0][k].ParameterIndex = 0;
                            }
                            else
                            {
                                GetLastAlarm[0][k].ParameterIndex = i;
                            }
                            GetLastAlarm[0][k].ParameterDataType = alarmParameterNo[k, 1];
                        }
                        // The same GetLastAlarm[0] array is reused on each pass, with only its
                        // indices changed before the read.
                        alarmResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, GetLastAlarm[0]);
                        // For example, if index 7 returns a non-zero second result, the loop stops
                        // at once and alarmResult holds the index 7 read. If no index stops the
                        // loop, alarmResult holds the index 0 read.
                        if (alarmResult.Readresult[0].ToString() == "" || alarmResult.Readresult[1].ToString() != "0")
                        {
                            break;
                        }

                    }


                    // && binds tighter than ||, so this passes when the first fault result is not
                    // "0", or when alarm results 0 and 4 are both not "0". When it fails, laststr
                    // is returned with every entry null.
                    if (faultResult.Readresult[0] != "0" || alarmResult.Readresult[0] != "0" && alarmResult.Readresult[4] != "0")
                    {

                        // Empty results at positions below the fault row count become "0". That
                        // same count is also used for the alarm result.
                        for (int i = 0; i < faultParameterNo.Length / 2; i++)
                        {
                            if (faultResult.Readresult[i] == "")
                            {
                                faultResult.Readresult[i] = "0";
                            }
                            if (alarmResult.Readresult[i] == "")
                            {
                                alarmResult.Readresult[i] = "0";
                            }
                        }

                        // Both results need at least eight entries. With fewer, reading position 7
                        // throws, the catch logs it, and the entries already copied stay set.
                        laststr[0] = faultResult.Readresult[1]; laststr[1] = faultResult.Readresult[3]; laststr[2] = faultResult.Readresult[7]; laststr[3] = alarmResult.Readresult[1]; laststr[4] = alarmResult.Readresult[3]; laststr[5] = alarmResult.Readresult[7]; laststr[6] = faultResult.Readresult[0]; laststr[7] = alarmResult.Readresult[0];
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged with the method name and the inverter number and is
                    // not rethrown, so the caller gets laststr as filled so far.
                    logger.WriteLog(ex.ToString() + "GetLastFaultValue," + inverterNO.ToString());
                }


                return laststr;
            }

            /// <summary>
            /// Returns true only when the fault value, its day and its millisecond value all match
            /// the stored ones. The comparison uses ordinal string equality, so two null strings
            /// count as equal.
            /// </summary>
            public static bool LastFault(string FaultNow, string LastFault, string FaultNowDay, string FaultNowms, string LastFaultDay, string LastFaultms)
            {


                bool recordfalut;

                if (FaultNow == LastFault && FaultNowDay == LastFaultDay && FaultNowms == LastFaultms)
                {
                    recordfalut = true;
                }
                else
                {
                    recordfalut = false;

                }


                return recordfalut;
            }
            /// <summary>
            /// Converts a coming record (cometimeday, comtimems) and a going record (gotimeday,
            /// gotimems), each a day count plus milliseconds within the day, into two "yyyy/MM/dd
            /// HH:mm:ss" strings and the span between them. The drive clock is read with InverterNo
            /// fixed at 1, whatever cutype is.
            /// </summary>
            public static string[] FaultTime( MethodLibrary.S7Struct client, string cutype,string cometimeday, string gotimeday, string comtimems, string gotimems)
            {   

                // faulttime[0] is the coming time, faulttime[1] the going time and faulttime[2]
                // the duration in minutes. Any entry not reached before an exception stays null.
                string[] faulttime=new string[3];


                try
                {
                    string[] Nowtime = new string[2];
                    MethodLibrary.ParameterStruct[] GetNowTime = new MethodLibrary.ParameterStruct[2];
                    MethodLibrary.ReadWriteResult[] GetNowTime1 = new MethodLibrary.ReadWriteResult[2];
                    MethodLibrary.ParameterStruct[] GetNowTime2 = new MethodLibrary.ParameterStruct[2];
                    MethodLibrary.ReadWriteResult[] GetNowTime3 = new MethodLibrary.ReadWriteResult[2];
                    // Both read arrays ask for indices 0 and 1 of one u32 parameter: "3102" for
                    // the "S120" case and "2114" for the "G120" case.
                    for (int i = 0; i < 2; i++)
                    {
                        GetNowTime[i].InverterNo = 1;
                        GetNowTime[i].ParameterNo = "3102";
                        GetNowTime[i].ParameterDataType = "u32";
                        GetNowTime[i].ParameterIndex = i;
                        GetNowTime2[i].InverterNo = 1;
                        GetNowTime2[i].ParameterNo = "2114";
                        GetNowTime2[i].ParameterDataType = "u32";
                        GetNowTime2[i].ParameterIndex = i;
                    }
                    switch (cutype)
                    {
                        case "G120":
                            // A single read fetches both indices. Index 0 holds the milliseconds
                            // and index 1 holds the day, as used in spanMs.
                            for (int i = 0; i < 1; i++)
                            {
                                GetNowTime3[i] = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, GetNowTime2);
                                Nowtime[i] = GetNowTime3[i].Readresult[i];
                            }
                            uint g120Day = Convert.ToUInt32(GetNowTime3[0].Readresult[1]);
                            uint g120Ms = Convert.ToUInt32(GetNowTime3[0].Readresult[0]);
                            // The parsed values overwrite what the loop stored, leaving
                            // milliseconds in Nowtime[0] and the day in Nowtime[1], the same
                            // layout the "S120" case produces.
                            Nowtime[0] = g120Ms.ToString();
                            Nowtime[1] = g120Day.ToString();
                            logger.WriteLog(g120Day.ToString() + ":" + GetNowTime3[0].Readresult[1].ToString());
                            break;
                        case "S120":
                            for (int i = 0; i < 2; i++)
                            {
                                // The full pair is read on each pass. Pass 0 keeps the
                                // milliseconds from the first read and pass 1 keeps the day from
                                // the second read, so the two values come from separate reads.
                                GetNowTime1[i] = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, GetNowTime);
                                Nowtime[i] = GetNowTime1[i].Readresult[i];
                            }
                            break;
                        default:
                            // With any other cutype the drive clock counts as day 0. Any positive
                            // cometimeday then makes the day difference negative, and the
                            // epoch-based branch below is taken.
                            Nowtime[0] = "0"; Nowtime[1] = "0";
                            break;
                    }

                    // spanMs is the span in milliseconds from the coming record to the drive's current
                    // clock, counted as whole days plus milliseconds within the day. For example,
                    // now at day 20000 and 3600000 ms, with coming at day 19999 and 0 ms, gives
                    // 86400000 + 3600000 = 90000000 ms. That splits into spanDays = 1 day and spanHours = 1
                    // hour, with 0 minutes and 0 seconds.
                    long spanMs = (Convert.ToInt64(Nowtime[1]) - Convert.ToInt64(cometimeday)) * 86400000 + Convert.ToInt64(Nowtime[0]) - Convert.ToInt64(comtimems);
                    // Only the coming day is checked here. If the drive day is at or after it,
                    // both times are found by stepping back from the PC clock by their span from
                    // the drive clock.
                    if (Convert.ToInt64(Nowtime[1]) - Convert.ToInt64(cometimeday) >= 0)
                    {
                        // These divisions drop milliseconds under one second, so the computed time
                        // has whole seconds.
                        uint spanDays = (uint)(spanMs / 86400000);
                        uint spanHours = (uint)(spanMs % 86400000 / 3600000);
                        uint spanMinutes = (uint)(spanMs % 86400000 % 3600000 / 60000);
                        uint spanSeconds = (uint)(spanMs % 86400000 % 3600000 % 60000 / 1000);
                        DateTime pcTime = DateTime.Now;
                        pcTime = pcTime.ToLocalTime();
                        // Negating a uint yields a long in C#, so each Add call moves the time
                        // back instead of wrapping to a huge positive value.
                        pcTime = pcTime.AddDays(-spanDays);
                        pcTime = pcTime.AddHours(-spanHours);
                        pcTime = pcTime.AddMinutes(-spanMinutes);
                        pcTime = pcTime.AddSeconds(-spanSeconds);


                        // With the invariant culture, the / in the pattern is written as a slash
                        // whatever the PC's regional settings are.
                        faulttime[0] = pcTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        // The going time repeats the same steps against the same drive clock
                        // values, but starts from a fresh DateTime.Now.
                        spanMs = (Convert.ToInt64(Nowtime[1]) - Convert.ToInt64(gotimeday)) * 86400000 + Convert.ToInt64(Nowtime[0]) - Convert.ToInt64(gotimems);
                        spanDays = (uint)(spanMs / 86400000);
                        spanHours = (uint)(spanMs % 86400000 / 3600000);
                        spanMinutes = (uint)(spanMs % 86400000 % 3600000 / 60000);
                        spanSeconds = (uint)(spanMs % 86400000 % 3600000 % 60000 / 1000);
                        pcTime = DateTime.Now;
                        pcTime = pcTime.ToLocalTime();
                        pcTime = pcTime.AddDays(-spanDays);
                        pcTime = pcTime.AddHours(-spanHours);
                        pcTime = pcTime.AddMinutes(-spanMinutes);
                        pcTime = pcTime.AddSeconds(-spanSeconds);
                        faulttime[1] = pcTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // When the drive day is before the coming day, the PC clock is not used.
                        // Each record is instead read as days and milliseconds counted from the
                        // 1970 epoch in UTC.
                        logger.WriteLog("故障时间和系统时间不一致");

                        // The result keeps UTC kind and is formatted as is, with no local
                        // conversion, unlike the branch above, which starts from the local PC
                        // clock.
                        DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                        // 提供毫秒数
                        long millisecondsComing = long.Parse(comtimems);

                        // 转换为总秒数
                        long totalSecondsComing = millisecondsComing / 1000;  // 转换为总秒数

                        // 转换为天、小时、分钟和秒数
                        uint millisecondsDayComing = (uint)Convert.ToInt64(cometimeday);

                        uint millisecondshoursComing = (uint)(totalSecondsComing / 3600);  // 1小时 = 3600秒
                        long remainingSecondshoursComing = totalSecondsComing % 3600;  // 剩余的秒数

                        uint millisecondsMinutesComing = (uint)(remainingSecondshoursComing / 60);  // 1分钟 = 60秒
                        uint millisecondsSecondsComing = (uint)(remainingSecondshoursComing % 60);  // 剩余的秒数

                        // 将相对的时间（天、小时、分钟、秒）转换为具体的时间点
                        DateTime targetTimeComing = origin;
                        // For example, day 2 with 5430000 ms gives 5430 seconds, which split into
                        // 1 hour, 30 minutes and 30 seconds, all added after the 2 days.
                        targetTimeComing = targetTimeComing.AddDays(millisecondsDayComing);
                        targetTimeComing = targetTimeComing.AddHours(millisecondshoursComing);
                        targetTimeComing = targetTimeComing.AddMinutes(millisecondsMinutesComing);
                        origin = targetTimeComing.AddSeconds(millisecondsSecondsComing);
                        // 输出结果
                        faulttime[0] = origin.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                        // 提供毫秒数
                        long totalSecondsGo = long.Parse(gotimems) / 1000;

                        // 转换为天、小时、分钟和秒数
                        long millisecondsDayGo = (uint)Convert.ToInt64(gotimeday);

                        millisecondshoursComing = (uint)(totalSecondsGo / 3600);  // 1小时 = 3600秒
                        remainingSecondshoursComing = totalSecondsGo % 3600;  // 剩余的秒数

                        millisecondsMinutesComing = (uint)(remainingSecondshoursComing / 60);  // 1分钟 = 60秒
                        millisecondsSecondsComing = (uint)(remainingSecondshoursComing % 60);  // 剩余的秒数

                        // 将相对的时间（天、小时、分钟、秒）转换为具体的时间点
                        DateTime origin1 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                       // The going time is built the same way from a fresh epoch value, reusing
                       // the coming-time variables for its hours, minutes and seconds.
                       targetTimeComing= origin1.AddDays(millisecondsDayGo);
                        targetTimeComing = targetTimeComing.AddHours(millisecondshoursComing);
                        targetTimeComing = targetTimeComing.AddMinutes(millisecondsMinutesComing);
                        origin = targetTimeComing.AddSeconds(millisecondsSecondsComing);
                        // 输出结果
                        faulttime[1] = origin.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        // Logs both computed times together with the PC clock.
                        logger.WriteLog(faulttime[0] + faulttime[1] + "---" + DateTime.Now.ToString());


                    }
                    // long.Parse throws on a null or non-numeric day string, which ends the method
                    // in the catch with faulttime[2] still unset.
                    long goDay = long.Parse(gotimeday);
                    long comeDay; comeDay = long.Parse(cometimeday);
                    // The duration is computed only when the going day is the same as the coming
                    // day or up to 49 days after it. Otherwise it is "0" and both day values are
                    // logged.
                    if (50 > goDay - comeDay && goDay - comeDay >= 0)
                    {
                        // A uint difference multiplied by an int literal is widened to long in C#,
                        // so a 49-day gap is not cut to 32 bits. For example, two records on day
                        // 100 with 3600000 and 3690000 ms give 90000 ms, written as 1.50 minutes.
                        spanMs = (Convert.ToUInt32(gotimeday) - Convert.ToUInt32(cometimeday)) * 86400000 + Convert.ToUInt32(gotimems) - Convert.ToUInt32(comtimems);
                        faulttime[2] = (Convert.ToDouble(spanMs) / 60000).ToString("0.00");
                    }
                    else
                    {
                        faulttime[2] = "0";
                        logger.WriteLog("故障时间不对,2130=" + cometimeday + "2136=" + gotimeday);

                    }
                }
                catch (Exception ex) {
                    // The exception is logged and not rethrown, so faulttime comes back with only
                    // the entries set before it.
                    logger.WriteLog(ex.ToString() + "FaultTime");

                }
                return faulttime;
            }

            /// <summary>
            /// Writes the PC's local time into inverter 1 as a day count since 1970 and
            /// milliseconds since midnight, first making sure "3100" reads "1" or writing the
            /// source values. There is no catch here, so an exception from a read or write goes to
            /// the caller.
            /// </summary>
            public static void SynchronizationInverterSystemTimeS120(MethodLibrary.S7Struct client)
            {
                string ResultData = "同步时间";
                DateTime epoch = new DateTime(1970, 01, 01);
                DateTime now = DateTime.Now.ToLocalTime();
                // The day count is the number of whole days between the local clock and the epoch.
                // The part of today that is dropped here is sent as milliseconds instead.
                uint days = Convert.ToUInt32(Math.Floor((now - epoch).TotalDays));
                // For example, 13:45:30.250 gives 46800000 + 2700000 + 30000 + 250 = 49530250. The
                // largest value, just under 86400000, fits in an int, so the sum cannot overflow
                // before the conversion.
                uint ms = Convert.ToUInt32(now.Hour * 3600000 + now.Minute * 60000 + now.Second * 1000 + now.Millisecond);
                MethodLibrary.ReadWriteResult sourceRead, sourceWrite;
                MethodLibrary.ParameterStruct[] Systemtmiesource = new MethodLibrary.ParameterStruct[2];
                MethodLibrary.ParameterStruct[] SynchronizationInverterSystemTimeparameterStructDays = new MethodLibrary.ParameterStruct[1];
                MethodLibrary.ParameterStruct[] SynchronizationInverterSystemTimeparameterStructMs = new MethodLibrary.ParameterStruct[1];
                // Systemtmiesource is read and, if needed, written: "3100" with value 1 and "3103"
                // with value 2.
                Systemtmiesource[0].ParameterNo = "3100";
                Systemtmiesource[0].ParameterIndex = 0;
                Systemtmiesource[0].ParameterDataType = "i16";
                Systemtmiesource[0].InverterNo = 1;
                Systemtmiesource[0].ParameterValue = "1";
                Systemtmiesource[1].ParameterNo = "3103";
                Systemtmiesource[1].ParameterIndex = 0;
                Systemtmiesource[1].ParameterDataType = "i16";
                Systemtmiesource[1].InverterNo = 1;
                Systemtmiesource[1].ParameterValue = "2";
                // Index 1 of "3101" takes the day count, and index 0, set below, takes the
                // milliseconds.
                SynchronizationInverterSystemTimeparameterStructDays[0].ParameterNo = "3101";
                SynchronizationInverterSystemTimeparameterStructDays[0].ParameterIndex = 1;
                SynchronizationInverterSystemTimeparameterStructDays[0].ParameterDataType = "u32";
                SynchronizationInverterSystemTimeparameterStructDays[0].InverterNo = 1;
                SynchronizationInverterSystemTimeparameterStructDays[0].ParameterValue = days.ToString();
                SynchronizationInverterSystemTimeparameterStructMs[0].ParameterNo = "3101";
                SynchronizationInverterSystemTimeparameterStructMs[0].ParameterIndex = 0;
                SynchronizationInverterSystemTimeparameterStructMs[0].ParameterDataType = "u32";
                SynchronizationInverterSystemTimeparameterStructMs[0].InverterNo = 1;
                SynchronizationInverterSystemTimeparameterStructMs[0].ParameterValue = ms.ToString();
                MethodLibrary.ReadWriteResult SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructDays, SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructMs;
                SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructMs = new MethodLibrary.ReadWriteResult();
                // Both source parameters are read together, but only the first result decides
                // which path runs.
                sourceRead = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, Systemtmiesource);
                // When "3100" already reads "1", the day is written first and then the
                // milliseconds. Only the log from the milliseconds write is recorded.
                if (sourceRead.Readresult[0] == "1")
                {
                    SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructDays = MethodLibrary.WriteInverterParameterwithIndexbyS7(client, SynchronizationInverterSystemTimeparameterStructDays);
                    SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructMs = MethodLibrary.WriteInverterParameterwithIndexbyS7(client, SynchronizationInverterSystemTimeparameterStructMs);
                    ResultData = SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructMs.log + "同步时间";
                    logger.WriteLog(ResultData);
                }
                // This check uses the same read as the one above, so exactly one of the two blocks
                // runs.
                if (sourceRead.Readresult[0] != "1")
                {

                    // Both source values are written first. The time is written only if that write
                    // reports success; otherwise a failure message is logged and nothing more is
                    // written.
                    sourceWrite = MethodLibrary.WriteInverterParameterwithIndexbyS7(client, Systemtmiesource);
                    if (sourceWrite.success)
                    {
                        SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructDays = MethodLibrary.WriteInverterParameterwithIndexbyS7(client, SynchronizationInverterSystemTimeparameterStructDays);
                        SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructMs = MethodLibrary.WriteInverterParameterwithIndexbyS7(client, SynchronizationInverterSystemTimeparameterStructMs);
                        ResultData = SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructMs.log + "同步时间" + SynchronizationInverterSystemTimeReadWriteResultSetimeparameterStructMs.success.ToString();
                        logger.WriteLog(ResultData);
                    }
                    else
                    {
                        sourceWrite.log = "时间同步失败";
                        ResultData = sourceWrite.log;
                        logger.WriteLog(ResultData);


                    }
                }

            }
        }
    }
}
