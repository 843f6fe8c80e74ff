/*
 * Turns one inverter change record into event rows and passes each row to
 * EventPublish.DataToProtocols, writing to a table chosen by the current month. r2Changed maps the
 * positional DataToSQL list into a DataToEnventSQL and calls EventToSQL. EventToSQL first cleans
 * up the alarm and fault codes. It then picks a branch from the control-valid flag, the vector
 * type and whether each code is zero, and builds every row in one ArrayList that is published and
 * then cleared. The Version flag chooses between a twelve-field layout, filled from the Eventr2,
 * EventFault and EventAlarm lookups, and a ten-field layout of fixed labels and raw codes.
 */
using Dec;
using static InverterEdgeV32netcore.MethodLibrary;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Reflection.PortableExecutable;
using System.ComponentModel.Design.Serialization;
using Microsoft.Playwright;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// Publishes zero or more rows for one record. Every row starts with four header
            /// fields: device, vector, date and time. The branches are grouped first by
            /// Controlvalid: either Controlvalid is "0" and VectorType contains "LM", or
            /// Controlvalid is not "0". Within each group, the branch depends on which of Alarmcode
            /// and Faultcode is "0". A record whose Controlvalid is "0" but whose VectorType lacks
            /// "LM" matches no branch, so nothing is published. Any exception ends the call in the
            /// catch below, and rows already published stay published.
            /// </summary>
            public static void EventToSQL(DataToEnventSQL r2EventToSQL)
            {
                // A single list is reused for every row of this call. Each row is built in it,
                // handed to DataToProtocols, and cleared before the next row is built.
                ArrayList arraylist = new ArrayList();
                EventPublish.DataToProtocolStruct p = new EventPublish.DataToProtocolStruct();
                // The size of nine only matters until the first lookup replaces the array. The
                // status rows read index 8, so a lookup result must have at least nine entries
                // there.
                String[] eventInfo = new string[9];

                String date;
                String monthSuffix;
                // The date is taken once at entry and reused by every row of this call. The
                // time-of-day field, by contrast, is read again each time a header is rebuilt.
                DateTime dateTime = DateTime.Now;
                dateTime = dateTime.ToLocalTime();
                date = dateTime.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
                // Keeps the first seven characters of the date, so yyyy/MM/dd gives the suffix
                // yyyy_MM and there is one event table per month. The invariant culture keeps the
                // '/' whatever the current culture's date separator is.
                monthSuffix = date.ToString().Substring(0, 7).Replace("/", "_");
                arraylist.Add(r2EventToSQL.Devicename);
                arraylist.Add(r2EventToSQL.Vectorname);
                arraylist.Add(date);
                // The milliseconds are not zero-padded. A time of 9:05:07 and 7 ms becomes
                // "09:05:07 7ms", and at 120 ms the same second becomes "09:05:07 120ms".
                arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                // These target fields are set once and shared by every row published from this
                // call. Update is false for all of them.
                p.DeviceName = r2EventToSQL.Devicename.ToString();
                p.InverterName = r2EventToSQL.Vectorname.ToString();
                p.SQLname = InverterEdgeV32.Program.SQLname;
                p.SQLTableName = SQLEventDataSheetName + monthSuffix;
                p.Update = false;
                try
                {
                    // Normalizes both codes, so every later test only compares with "0". "0.000",
                    // "30000" and any value containing an upper-case "F" all become "0". A null
                    // code throws at Contains, which sends the call to the catch before anything
                    // is published.
                    if (r2EventToSQL.Alarmcode == "0.000" || r2EventToSQL.Alarmcode.Contains("F") || r2EventToSQL.Alarmcode == "30000")
                    {
                        r2EventToSQL.Alarmcode = "0";
                    }
                    if (r2EventToSQL.Faultcode == "0.000" || r2EventToSQL.Faultcode.Contains("F") || r2EventToSQL.Faultcode == "30000")
                    {
                        r2EventToSQL.Faultcode = "0";
                    }
                    // The first group handles an invalid control flag, and only for LM vectors.
                    // The checks inside it are separate ifs, but at most one of them matches,
                    // because the codes do not change after normalization.
                    if (r2EventToSQL.Controlvalid == "0" && r2EventToSQL.VectorType.Contains("LM"))
                    {
                        // With neither code set, one status row is written. Its content comes from
                        // Eventr2, which works from the Version flag, the vector type and the
                        // status.
                        if (r2EventToSQL.Alarmcode == "0" && r2EventToSQL.Faultcode == "0")
                        {
                            eventInfo = Eventr2(r2EventToSQL.Version, r2EventToSQL.VectorType, r2EventToSQL.Status);

                            if (r2EventToSQL.Version)
                            {
                                // The Version layout puts eventInfo[4], [5] and [2] in fields 5 to
                                // 7. It puts eventInfo[8] in the eighth field, which alarm rows
                                // use for the count and fault rows for the detail. It ends with
                                // eventInfo[3], "-", eventInfo[0] and eventInfo[1].
                                arraylist.Add(eventInfo[4]);
                                arraylist.Add(eventInfo[5]);
                                arraylist.Add(eventInfo[2]);
                                arraylist.Add(eventInfo[8]);
                                arraylist.Add(eventInfo[3]);
                                arraylist.Add("-");
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                            }
                            else
                            {
                                // The short layout keeps only the first two lookup values,
                                // followed by three "0" placeholders and "-", giving ten fields
                                // with the header.
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                                arraylist.Add("0");
                                arraylist.Add("0");
                                arraylist.Add("0");
                                arraylist.Add("-");
                            }
                            // p.DatatoMySQL refers to this same list object. Clearing it right
                            // after publishing therefore also empties what p holds. The next row
                            // is then built from an empty list.
                            p.DatatoMySQL = arraylist;
                            EventPublish.DataToProtocols(p);
                            arraylist.Clear();
                        }
                        // When only a fault is set, the Version path writes one row per fault
                        // entry. The other path writes a single row carrying the whole fault code.
                        if (r2EventToSQL.Alarmcode == "0" && r2EventToSQL.Faultcode != "0")
                        {

                            if (r2EventToSQL.Version)
                            {
                                // Drops the four header fields added at entry, because each fault
                                // row below rebuilds its own header.
                                arraylist.Clear();
                                // Each entry from SplitByColon becomes its own twelve-field record
                                // with its own header and timestamp. An entry is split at '-': the
                                // part before is the code, and the part after fills the detail
                                // field. An entry with no '-' throws on faultParts[1], and faults
                                // already published in this loop stay published.
                                foreach (String faultEntry in SplitByColon(r2EventToSQL.Faultcode))
                                {
                                    String[] faultParts = faultEntry.ToString().Split('-');

                                    // Only the digits of the code part are passed to EventFault.
                                    // For example, the entry "E21-3" looks up "21", and "3" goes
                                    // into the detail field.
                                    eventInfo = EventFault(Regex.Replace(faultParts[0], @"\D", ""));
                                    arraylist.Add(r2EventToSQL.Devicename);
                                    arraylist.Add(r2EventToSQL.Vectorname);
                                    arraylist.Add(date);
                                    arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                    arraylist.Add(eventInfo[4]);
                                    arraylist.Add(eventInfo[5]);
                                    arraylist.Add(eventInfo[2]);
                                    arraylist.Add(faultParts[1].ToString());
                                    arraylist.Add(eventInfo[3]);
                                    arraylist.Add("-");
                                    arraylist.Add(eventInfo[0]);
                                    arraylist.Add(eventInfo[1]);
                                    p.DatatoMySQL = arraylist;
                                    EventPublish.DataToProtocols(p);
                                    arraylist.Clear();
                                }
                            }
                            else
                            {

                                // Short fault row: a Chinese label and the English "Fault", then
                                // the normalized fault code, "0", and "2" in the ninth field.
                                // Alarm rows put "1" in that field.
                                arraylist.Add("故障");
                                arraylist.Add("Fault");
                                arraylist.Add(r2EventToSQL.Faultcode);
                                arraylist.Add("0");
                                arraylist.Add("2");
                                arraylist.Add("-");
                                p.DatatoMySQL = arraylist;
                                EventPublish.DataToProtocols(p);
                                arraylist.Clear();


                            }

                        }
                        if (r2EventToSQL.Alarmcode != "0" && r2EventToSQL.Faultcode == "0")
                        {
                            // The count is looked up by the alarm's event ID, device and vector
                            // name, in this month's table only. It is read before anything from
                            // this call is published.
                            int alarmCodeCountSQL = MySQL.GetAlarmFromEventRecord(SQLname, p.SQLTableName, r2EventToSQL.Alarmcode, r2EventToSQL.Devicename, r2EventToSQL.Vectorname);
                            if (r2EventToSQL.Version)
                            {
                                // Only the digits of the alarm code are passed to EventAlarm. For
                                // example, "A17" looks up "17".
                                eventInfo = EventAlarm(Regex.Replace(r2EventToSQL.Alarmcode, @"\D", ""));
                                // Both branches add one, so a first alarm (0 from the lookup) is
                                // written as 1 and an earlier count of 3 as 4.
                                if (alarmCodeCountSQL == -1)
                                {
                                    alarmCodeCountSQL++;
                                }
                                else
                                {
                                    alarmCodeCountSQL++;
                                }

                                arraylist.Add(eventInfo[4]);
                                arraylist.Add(eventInfo[5]);
                                arraylist.Add(eventInfo[2]);
                                arraylist.Add(alarmCodeCountSQL.ToString());
                                arraylist.Add(eventInfo[3]);
                                arraylist.Add("-");
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                            }
                            else
                            {
                                // Short alarm row. It carries the looked-up count without the
                                // increment. It also carries DataToSQL[6], which r2Changed also
                                // copied into Alarmcode, so this field holds the code as read
                                // before the normalization above.
                                arraylist.Add("报警");
                                arraylist.Add("Alarm");
                                arraylist.Add(alarmCodeCountSQL.ToString());
                                arraylist.Add(r2EventToSQL.DataToSQL[6].ToString());
                                arraylist.Add("1");
                                arraylist.Add("-");
                            }

                            p.DatatoMySQL = arraylist;
                            EventPublish.DataToProtocols(p);
                            arraylist.Clear();
                        }
                        // When both codes are set, the fault rows are written first and the alarm
                        // row last. The alarm count is read before any of these rows are
                        // published.
                        if (r2EventToSQL.Alarmcode != "0" && r2EventToSQL.Faultcode != "0")
                        {
                            int alarmCodeCountSQL = MySQL.GetAlarmFromEventRecord(SQLname, p.SQLTableName, r2EventToSQL.Alarmcode, r2EventToSQL.Devicename, r2EventToSQL.Vectorname);
                            if (r2EventToSQL.Version)
                            {


                                // Clears the entry header, as in the fault-only case, because each
                                // fault row carries its own.
                                arraylist.Clear();
                                foreach (String faultEntry in SplitByColon(r2EventToSQL.Faultcode))
                                {
                                    String[] faultParts = faultEntry.ToString().Split('-');
                                    eventInfo = EventFault(Regex.Replace(faultParts[0], @"\D", ""));
                                    arraylist.Add(r2EventToSQL.Devicename);
                                    arraylist.Add(r2EventToSQL.Vectorname);
                                    arraylist.Add(date);
                                    arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                    arraylist.Add(eventInfo[4]);
                                    arraylist.Add(eventInfo[5]);
                                    arraylist.Add(eventInfo[2]);
                                    arraylist.Add(faultParts[1].ToString());
                                    arraylist.Add(eventInfo[3]);
                                    arraylist.Add("-");
                                    arraylist.Add(eventInfo[0]);
                                    arraylist.Add(eventInfo[1]);
                                    p.DatatoMySQL = arraylist;
                                    EventPublish.DataToProtocols(p);
                                    arraylist.Clear();
                                }


                                // The fault loop leaves the list empty. The alarm row therefore
                                // rebuilds its header here, with a fresh time of day.
                                arraylist.Add(r2EventToSQL.Devicename);
                                arraylist.Add(r2EventToSQL.Vectorname);
                                arraylist.Add(date);
                                arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");

                                eventInfo = EventAlarm(Regex.Replace(r2EventToSQL.Alarmcode, @"\D", ""));
                                if (alarmCodeCountSQL == -1)
                                {
                                    alarmCodeCountSQL++;
                                }
                                else
                                {
                                    alarmCodeCountSQL++;
                                }

                                arraylist.Add(eventInfo[4]);
                                arraylist.Add(eventInfo[5]);
                                arraylist.Add(eventInfo[2]);
                                arraylist.Add(alarmCodeCountSQL.ToString());
                                arraylist.Add(eventInfo[3]);
                                arraylist.Add("-");
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                            }
                            else
                            {
                                // The short fault row takes DataToSQL[5], which is the fault code
                                // as passed in, before normalization.
                                arraylist.Add("故障");
                                arraylist.Add("Fault");
                                arraylist.Add(r2EventToSQL.DataToSQL[5].ToString());
                                arraylist.Add("0");
                                arraylist.Add("2");
                                arraylist.Add("-");
                                p.DatatoMySQL = arraylist;
                                EventPublish.DataToProtocols(p);
                                arraylist.Clear();
                                // The short alarm row takes its four header fields from the first
                                // four entries of DataToSQL, not from the values built at entry.
                                // The count and the raw alarm code then follow.
                                arraylist.Add(r2EventToSQL.DataToSQL[0]);
                                arraylist.Add(r2EventToSQL.DataToSQL[1]);
                                arraylist.Add(r2EventToSQL.DataToSQL[2]);
                                arraylist.Add(r2EventToSQL.DataToSQL[3]);
                                arraylist.Add("报警");
                                arraylist.Add("Alarm");
                                arraylist.Add(alarmCodeCountSQL.ToString());
                                arraylist.Add(r2EventToSQL.DataToSQL[6].ToString());
                                arraylist.Add("1");
                                arraylist.Add("-");
                            }

                            // Publishes the alarm row left in the list by either branch above.
                            p.DatatoMySQL = arraylist;
                            EventPublish.DataToProtocols(p);
                            arraylist.Clear();
                        }
                    }


                    // The second group covers any non-"0" control flag, whatever the vector type.
                    // It has the same four cases as the first group. Its short alarm rows differ,
                    // though: they carry "0" and the normalized alarm code instead of the count
                    // and DataToSQL[6].
                    if (r2EventToSQL.Controlvalid != "0")
                    {
                        // With neither code set, the status row is built the same way as in the LM
                        // group.
                        if (r2EventToSQL.Alarmcode == "0" && r2EventToSQL.Faultcode == "0")
                        {
                            eventInfo = Eventr2(r2EventToSQL.Version, r2EventToSQL.VectorType, r2EventToSQL.Status);

                            if (r2EventToSQL.Version)
                            {
                                arraylist.Add(eventInfo[4]);
                                arraylist.Add(eventInfo[5]);
                                arraylist.Add(eventInfo[2]);
                                arraylist.Add(eventInfo[8]);
                                arraylist.Add(eventInfo[3]);
                                arraylist.Add("-");
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                            }
                            else
                            {
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                                arraylist.Add("0");
                                arraylist.Add("0");
                                arraylist.Add("0");
                                arraylist.Add("-");
                            }
                            p.DatatoMySQL = arraylist;
                            EventPublish.DataToProtocols(p);
                            arraylist.Clear();
                        }
                        // When only a fault is set, this case behaves the same as the fault-only
                        // case of the LM group.
                        if (r2EventToSQL.Alarmcode == "0" && r2EventToSQL.Faultcode != "0")
                        {

                            if (r2EventToSQL.Version)
                            {
                                arraylist.Clear();
                                foreach (String faultEntry in SplitByColon(r2EventToSQL.Faultcode))
                                {
                                    String[] faultParts = faultEntry.ToString().Split('-');

                                    eventInfo = EventFault(Regex.Replace(faultParts[0], @"\D", ""));
                                    arraylist.Add(r2EventToSQL.Devicename);
                                    arraylist.Add(r2EventToSQL.Vectorname);
                                    arraylist.Add(date);
                                    arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                    arraylist.Add(eventInfo[4]);
                                    arraylist.Add(eventInfo[5]);
                                    arraylist.Add(eventInfo[2]);
                                    arraylist.Add(faultParts[1].ToString());
                                    arraylist.Add(eventInfo[3]);
                                    arraylist.Add("-");
                                    arraylist.Add(eventInfo[0]);
                                    arraylist.Add(eventInfo[1]);
                                    p.DatatoMySQL = arraylist;
                                    EventPublish.DataToProtocols(p);
                                    arraylist.Clear();
                                }
                            }
                            else
                            {
                                arraylist.Add("故障");
                                arraylist.Add("Fault");
                                arraylist.Add(r2EventToSQL.Faultcode);
                                arraylist.Add("0");
                                arraylist.Add("2");
                                arraylist.Add("-");
                                p.DatatoMySQL = arraylist;
                                EventPublish.DataToProtocols(p);
                                arraylist.Clear();


                            }

                        }
                        // The count is looked up for both layouts, but only the Version branch
                        // writes it.
                        if (r2EventToSQL.Alarmcode != "0" && r2EventToSQL.Faultcode == "0")
                        {
                            int alarmCodeCountSQL = MySQL.GetAlarmFromEventRecord(SQLname, p.SQLTableName, r2EventToSQL.Alarmcode, r2EventToSQL.Devicename, r2EventToSQL.Vectorname);
                            if (r2EventToSQL.Version)
                            {
                                // Only the digits of the alarm code reach EventAlarm. The count
                                // then gets the same increment as above.
                                eventInfo = EventAlarm(Regex.Replace(r2EventToSQL.Alarmcode, @"\D", ""));
                                if (alarmCodeCountSQL == -1)
                                {
                                    alarmCodeCountSQL++;
                                }
                                else
                                {
                                    alarmCodeCountSQL++;
                                }

                                arraylist.Add(eventInfo[4]);
                                arraylist.Add(eventInfo[5]);
                                arraylist.Add(eventInfo[2]);
                                arraylist.Add(alarmCodeCountSQL.ToString());
                                arraylist.Add(eventInfo[3]);
                                arraylist.Add("-");
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                            }
                            else
                            {
                                // This short alarm row writes a fixed "0" where the LM group
                                // writes the count. The code it writes has already been
                                // normalized.
                                arraylist.Add("报警");
                                arraylist.Add("Alarm");
                                arraylist.Add("0");
                                arraylist.Add(r2EventToSQL.Alarmcode);
                                arraylist.Add("1");
                                arraylist.Add("-");
                            }

                            p.DatatoMySQL = arraylist;
                            EventPublish.DataToProtocols(p);
                            arraylist.Clear();
                        }
                        // When both codes are set, each branch publishes its own rows. Nothing is
                        // published after the if/else in this case.
                        if (r2EventToSQL.Alarmcode != "0" && r2EventToSQL.Faultcode != "0")
                        {
                            int alarmCodeCountSQL = MySQL.GetAlarmFromEventRecord(SQLname, p.SQLTableName, r2EventToSQL.Alarmcode, r2EventToSQL.Devicename, r2EventToSQL.Vectorname);
                            if (r2EventToSQL.Version)
                            {
                                // Clears the entry header before the per-fault rows, each of which
                                // builds its own header.
                                arraylist.Clear();
                                foreach (String faultEntry in SplitByColon(r2EventToSQL.Faultcode))
                                {
                                    String[] faultParts = faultEntry.ToString().Split('-');
                                    eventInfo = EventFault(Regex.Replace(faultParts[0], @"\D", ""));
                                    arraylist.Add(r2EventToSQL.Devicename);
                                    arraylist.Add(r2EventToSQL.Vectorname);
                                    arraylist.Add(date);
                                    arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                    arraylist.Add(eventInfo[4]);
                                    arraylist.Add(eventInfo[5]);
                                    arraylist.Add(eventInfo[2]);
                                    arraylist.Add(faultParts[1].ToString());
                                    arraylist.Add(eventInfo[3]);
                                    arraylist.Add("-");
                                    arraylist.Add(eventInfo[0]);
                                    arraylist.Add(eventInfo[1]);
                                    p.DatatoMySQL = arraylist;
                                    EventPublish.DataToProtocols(p);
                                    arraylist.Clear();
                                }

                                // After the fault loop, the alarm row gets a newly built header
                                // from the record's own fields.
                                arraylist.Add(r2EventToSQL.Devicename);
                                arraylist.Add(r2EventToSQL.Vectorname);
                                arraylist.Add(date);
                                arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");

                                eventInfo = EventAlarm(Regex.Replace(r2EventToSQL.Alarmcode, @"\D", ""));
                                if (alarmCodeCountSQL == -1)
                                {
                                    alarmCodeCountSQL++;
                                }
                                else
                                {
                                    alarmCodeCountSQL++;
                                }

                                arraylist.Add(eventInfo[4]);
                                arraylist.Add(eventInfo[5]);
                                arraylist.Add(eventInfo[2]);
                                arraylist.Add(alarmCodeCountSQL.ToString());
                                arraylist.Add(eventInfo[3]);
                                arraylist.Add("-");
                                arraylist.Add(eventInfo[0]);
                                arraylist.Add(eventInfo[1]);
                                // Publishes the alarm row inside the Version branch, because this
                                // case has no shared publish after the if/else.
                                p.DatatoMySQL = arraylist;
                                EventPublish.DataToProtocols(p);
                                arraylist.Clear();
                            }
                            else
                            {
                                // Short layout with both codes: a fault row with the normalized
                                // fault code is published first. An alarm row follows, with a
                                // rebuilt header, "0" and the normalized alarm code.
                                arraylist.Add("故障");
                                arraylist.Add("Fault");
                                arraylist.Add(r2EventToSQL.Faultcode);
                                arraylist.Add("0");
                                arraylist.Add("2");
                                arraylist.Add("-");
                                p.DatatoMySQL = arraylist;
                                EventPublish.DataToProtocols(p);
                                arraylist.Clear();
                                arraylist.Add(r2EventToSQL.Devicename);
                                arraylist.Add(r2EventToSQL.Vectorname);
                                arraylist.Add(date);
                                arraylist.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                arraylist.Add("报警");
                                arraylist.Add("Alarm");
                                arraylist.Add("0");
                                arraylist.Add(r2EventToSQL.Alarmcode);
                                arraylist.Add("1");
                                arraylist.Add("-");
                                p.DatatoMySQL = arraylist;
                                EventPublish.DataToProtocols(p);
                                arraylist.Clear();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Writes to the log only the fields gathered so far for the row in progress,
                    // joined with commas. The exception itself is not written. If the failure
                    // happens just after a Clear, the logged line is empty.
                    logger.WriteLog(string.Join(",",(String[])arraylist.ToArray(typeof(string))));
                }
            }
            /// <summary>
            /// Adapts a raw change record to EventToSQL. The layout flag always comes from V41, not
            /// from the record.
            /// </summary>
            public static void r2Changed(DataToEvent r2EventToSQL)
            {

                try
                {
                    // Reads DataToSQL by position: 0 is the device, 1 the vector, 4 the status, 5
                    // the fault code, 6 the alarm code and 7 the control-valid flag. The whole
                    // list is also passed on, because the short-layout branches read entries 0 to
                    // 3, 5 and 6 directly. A list with fewer than eight entries, or a null among
                    // these entries, throws here before EventToSQL runs.
                    EventToSQL(new DataToEnventSQL()
                    {

                        Devicename = r2EventToSQL.DataToSQL[0].ToString(),
                        Version = V41,
                        Vectorname = r2EventToSQL.DataToSQL[1].ToString(),
                        Status = r2EventToSQL.DataToSQL[4].ToString(),
                        Controlvalid = r2EventToSQL.DataToSQL[7].ToString(),
                        Alarmcode = r2EventToSQL.DataToSQL[6].ToString(),
                        Faultcode = r2EventToSQL.DataToSQL[5].ToString(),
                        VectorType = r2EventToSQL.VectorType,
                        DataToSQL = r2EventToSQL.DataToSQL,
                    });
                    return;

                }
                catch (Exception e)
                {
                    // Logs a fixed prefix, the first two DataToSQL entries joined by "--" (usually
                    // the device and vector names), and the exception. A null list is logged as an
                    // empty list instead of throwing again inside the handler.
                    logger.WriteLog("记录事件错误" + string.Join("--", (r2EventToSQL.DataToSQL ?? new ArrayList()).ToArray().Take(2)) + e);
                }
            }
        }
    }
}
