/*
 * Builds one asset row per drive unit and publishes it towards the asset table. It reads the
 * inverter configuration table and the asset table, and writes dash-filled placeholder rows for
 * offline units. It then removes those offline rows from the in-memory configuration and deletes
 * assetrecord entries that no configuration entry still describes. For each remaining device it
 * reads identification parameters over S7, following the type text in configuration column 1. Each
 * row goes to EventPublish.DataToProtocols as an update when an asset row with the same device and
 * unit name exists, otherwise as an insert. The method reuses the shared DataMySQL list,
 * DataToProtocolStruct and Numberlist, clearing them after each row or device.
 */
using Microsoft.Playwright;
using MQTTnet;
using MQTTnet.Protocol;
using MySqlConnector;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text.Json;
using System.Transactions;
using static InverterEdgeV32netcore.InverterEdgeV32;
using static InverterEdgeV32netcore.MethodLibrary;
using DataTable = System.Data.DataTable;
using EventPublish = InverterEdgeV32netcore.EventPublish;
using FileAccess = System.IO.FileAccess;
using FileStream = System.IO.FileStream;
using IWorkbook = NPOI.SS.UserModel.IWorkbook;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Timer = System.Timers.Timer;


namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        
        public partial class Program
        {
            /// <summary>
            /// Deviceinfo[i] is paired with the i-th configuration row left after offline rows are
            /// removed. Deviceinfo[i][j] is paired with the j-th drive object accepted from the
            /// P107 scan. Deviceinfo[0][0].OfflineNO carries the configuration row indices of
            /// offline devices. Nothing is returned: every result leaves through
            /// EventPublish.DataToProtocols or MySQL.DeleteAssetRecords.
            /// </summary>
            public static void AessettoMySQL(ThreadParameterStruct[][] Deviceinfo)
            {
                // Any exception inside the block is logged once by the catch at the end of the
                // method. That includes a short parameter read, a missing array element or a
                // database error. The devices not yet processed in that call are then skipped.
                try
                {
                    //2024.1.20更新 在ReadNumberInfo方法的列表第一项添加了OfflineNO的列表
                    //用来存储离线装置的Excel对应的行号 参数编号是第0行
                    DataTable configuration = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfigKey);
                    // The asset table is read once, before any publishing, so every later
                    // existence check sees the table as it was at this point. Its columns 1 and 2
                    // are compared with row positions 0 and 1. Stored column n therefore lines up
                    // with row position n-1, and stored column 14 holds the value kept for
                    // position 13.
                    DataTable assetinfomysql = MySQL.ReadDataFromSQL(SQLname, SQLAsset);//assetinfo表中的数据

                    // Offline devices are handled first: each of their units gets a placeholder
                    // asset row if none exists yet. Their configuration rows are then dropped, so
                    // the per-device loop below never reaches them.
                    if (Deviceinfo[0][0].OfflineNO.Count != 0)//2024.1.20修改 离线装置就将configuration对应数据行清除
                    {
                        // One struct and one ValueList serve every placeholder row. The list is
                        // refilled for each unit and cleared after it is handled.
                        EventPublish.DataToProtocolStruct DataToProtocolStruct3 = new EventPublish.DataToProtocolStruct();
                        ArrayList ValueList = new ArrayList();
                        for (int i = 0; i < Deviceinfo[0][0].OfflineNO.Count; i++)
                        {
                            // Columns 4 to 10 of an offline configuration row are scanned, giving
                            // at most seven placeholder rows per offline device, one per non-empty
                            // column.
                            for (int j = 0; j < 7; j++)
                            {
                                // A unit column that is empty produces no row. A configuration row
                                // whose column 2 contains ':' produces no placeholder rows at all.
                                if (configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][4 + j].ToString() != "" && !(configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][2].ToString().Contains(":")))
                                {
                                    // Placeholder layout: device name from column 0, the unit name
                                    // from the scanned column, today's date, columns 2, 3 and 4, a
                                    // '-', column 1, then eleven '-' entries. That is 19 values in
                                    // total.
                                    ValueList.Add(configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][0]);
                                    ValueList.Add(configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][4 + j]);//ValueList[0]:TerminalNo ValueList[1]:InverterName
                                    // The date is taken from the UTC clock converted to local time
                                    // and formatted with the invariant culture. The text therefore
                                    // always has the yyyy/MM/dd shape, for example 2024/03/05,
                                    // whatever the machine's culture.
                                    ValueList.Add(TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                    ValueList.Add(configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][2]);
                                    ValueList.Add(configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][3]);
                                    ValueList.Add(configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][4]);
                                    ValueList.Add("-");
                                    ValueList.Add(configuration.Rows[(int)Deviceinfo[0][0].OfflineNO[i]][1]);
                                    for (int k = 0; k < 11; k++)
                                    {
                                        ValueList.Add("-");
                                    }
                                    // A placeholder is inserted only when no asset row already has
                                    // the same device name in column 1 and the same unit name in
                                    // column 2. An existing row for an offline unit is left
                                    // untouched.
                                    bool HaveData = false;
                                    for (int m = 0; m < assetinfomysql.Rows.Count; m++)
                                    {
                                        if (assetinfomysql.Rows[m][1].ToString() == ValueList[0].ToString() && assetinfomysql.Rows[m][2].ToString() == ValueList[1].ToString())
                                        {
                                            HaveData = true;
                                            break;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    // Update=false marks the publish as an insert. Only the insert
                                    // path is used for offline units.
                                    if (HaveData == false)
                                    {
                                        DataToProtocolStruct3.SQLname = SQLname;
                                        DataToProtocolStruct3.SQLTableName = SQLAsset;
                                        DataToProtocolStruct3.DatatoMySQL = ValueList;
                                        DataToProtocolStruct3.Update = false;
                                        EventPublish.DataToProtocols(DataToProtocolStruct3);
                                    }
                                    // Resetting the flag and clearing ValueList prepares both for
                                    // the next scanned column.
                                    HaveData = false;
                                    ValueList.Clear();
                                }
                            }
                        }

                        // The offline index list is walked from its end. When it is in ascending
                        // order, each removal happens above the indices still to be removed, so
                        // those stay valid. For example, [2, 5] removes row 5 first and then row
                        // 2.
                        for (int i = Deviceinfo[0][0].OfflineNO.Count - 1; i >= 0; i--)
                        {
                            int index = (int)Deviceinfo[0][0].OfflineNO[i];
                            // Indices outside the current row range are skipped instead of
                            // throwing.
                            if (index >= 0 && index < configuration.Rows.Count)
                            {
                                configuration.Rows.RemoveAt(index);
                            }
                        }


                    }//2024.1.20修改 新增了这个判断 主需要将数据库中的这些行数据删掉 是(2024.9.19将不删除的装置的服务请求设置为-)
                    // NameList collects column 0 of every remaining configuration row. IpList
                    // collects columns 3 to 10 of every row, with empty entries removed. IpList is
                    // never reset between rows, so it accumulates across the whole table.
                    List<string> NameList = new List<string>();
                    List<string> IpList = new List<string>();
                    for (int i = 0; i < configuration.Rows.Count; i++)
                    {
                        NameList.Add(configuration.Rows[i][0].ToString());
                        for (int m = 0; m < 8; m++)
                        {
                            IpList.Add(configuration.Rows[i][m + 3].ToString());
                        }
                        // Each removal increments count, so m - count points at the element that
                        // slid into the removed slot. The bound IpList.Count + count keeps the
                        // number of passes equal to the list length at loop start. Trace for ["a",
                        // "", "b"]: m=0 keeps "a"; m=1 removes "" and count becomes 1; m=2 looks
                        // at index 1, "b", and keeps it.
                        int count = 0;
                        for (int m = 0; m < IpList.Count + count; m++)
                        {
                            if (IpList[m - count] == "" || IpList[m - count] == null)
                            {
                                IpList.RemoveAt(m - count);
                                count++;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    // ParameterNum is the number of indices read from each P107 parameter, here 0
                    // to 13. This gives 14 slots to scan for drive objects in the V90 and fallback
                    // branches.
                    int ParameterNum = 14;//每个装置需要读取的参数个数 原来是18个,现在先是14个
                    //2025.8.13新增 同步assetrecord表格 存储装置历史表格
                    //第一步 取出intverterconfig表格中所有的数据：
                    List<InverterConfig> Inverterinfos = MySQL.GetInverterConfigs();//取出的行数据 是整行的信息 包括SQL数据库
                    // With no inverterconfig entries the method returns here. The assetrecord
                    // cleanup and all per-device asset rows are skipped, although the offline
                    // placeholders above have already been published.
                    if (!Inverterinfos.Any())
                    {
                        Console.WriteLine("inverterconfig表中无配置数据，无法同步assetrecord");
                        return;
                    }
                    List<AssetRecord> AssetRecords = MySQL.GetAssetRecords();
                    // An empty assetrecord list only prints a message and does not return. The
                    // filter below then yields nothing to delete, and the per-device work still
                    // runs.
                    if (!AssetRecords.Any())
                    {
                        Console.WriteLine("assetrecord表中无数据，无需清理");
                    }
                    // A record is kept only if at least one configuration entry matches it on
                    // device name, IP host part and unit name. Every other record is collected for
                    // deletion.
                    var needDeleteAssetRecords = AssetRecords.Where(ar =>
                    {
                        var exists = false;
                        foreach (var inv in Inverterinfos)
                        {
                            // Names are trimmed and compared without regard to case, with null
                            // treated as an empty string. Two missing names therefore match each
                            // other.
                            bool nameMatch = string.Equals(inv.DeviceName?.Trim() ?? "", ar.DeviceName?.Trim() ?? "", StringComparison.OrdinalIgnoreCase);
                            if (nameMatch)
                            {
                                // Only the text before the first ':' of the recorded address is
                                // kept. A record with no address becomes "", which matches a
                                // configuration entry that also has no address.
                                string recordIp = (ar.IpAddress?.Trim() ?? "").Split(':')[0].Trim();
                                string configIp = inv.IpAddress?.Trim() ?? "";
                                // Only the part before ':' is compared on both sides. Example: a
                                // configured "host:102" matches a recorded "host:102" or "host".
                                string configIpOnly = string.IsNullOrEmpty(configIp) ? "" : configIp.Split(':')[0].Trim();
                                bool ipMatch = string.Equals(recordIp, configIpOnly, StringComparison.OrdinalIgnoreCase);
                                if (ipMatch)
                                {
                                    // The allowed unit names are the control unit name, the
                                    // rectifier unit name and every inverter name. Each is
                                    // trimmed, and empty ones are dropped. Because of that, a
                                    // record whose InverterName is empty or whitespace never
                                    // matches and is always deleted.
                                    var allConfigNames = new List<string> { inv.ControlUnitName?.Trim() ?? "", inv.RectifierUnitName?.Trim() ?? "", }.Concat(inv.InverterNames.Select(n => n?.Trim() ?? "")).Where(n => !string.IsNullOrEmpty(n)).ToList();
                                    string recordName = ar.InverterName?.Trim() ?? "";
                                    bool recordNameExist = allConfigNames.Contains(recordName, StringComparer.OrdinalIgnoreCase);
                                    if (recordNameExist)
                                    {
                                        exists = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // exists stays false unless all three checks pass for one configuration
                        // entry. The first full match ends the search.
                        return !exists;
                    }).ToList();
                    // DeleteAssetRecords is called only when there is something to remove.
                    if (needDeleteAssetRecords.Any())
                    {
                        MySQL.DeleteAssetRecords(needDeleteAssetRecords);
                    }
                    List<string> FieldName;
                    // The asset table's column count sets the length of the AssetRow arrays built
                    // in the V90, DCM and fallback branches. Positions those branches never assign
                    // stay null.
                    FieldName = MySQL.GetTableFieldNameListFromMysql(SQLname, SQLAsset);
                    // ParameterInf holds one request array per row of P107, but only the first two
                    // rows are ever sent. Row 0 gives the type of each slot and row 1 gives the
                    // drive object number used as InverterNo.
                    ParameterStruct[][] ParameterInf = new ParameterStruct[P107.Length / 2][];
                    ReadWriteResult[] ReadWriteResult1 = new ReadWriteResult[2];
                    // DataMySQL is the single row buffer for every published asset row. It is
                    // filled, handed to DataToProtocolStruct and then cleared before the next row
                    // is built.
                    ArrayList DataMySQL = new ArrayList();
                    EventPublish.DataToProtocolStruct DataToProtocolStruct = new EventPublish.DataToProtocolStruct();
                    // Numberlist records which of the 14 P107 slots were accepted as drive objects
                    // for the current device. It is cleared at the end of each device, so it
                    // always lines up index for index with that device's DO list.
                    ArrayList Numberlist = new ArrayList();
                    // The device type in configuration column 1 picks the branch. G120 and S200
                    // are matched exactly after trimming, and G120 also in lower case. G220 is
                    // matched exactly, while V90 and DCM only need to appear anywhere in the text.
                    // Everything else goes to the last branch.
                    for (int i = 0; i < Deviceinfo.Count(); i++)
                    {
                        if (configuration.Rows[i][1].ToString().Trim() == "G120" || configuration.Rows[i][1].ToString().Trim() == "g120")
                        {
                            // G120 row layout: name, column 5, date, IP, port, '-', vector type
                            // (positions 0 to 6). Four AessetType values follow (7 to 10), then
                            // type, order number and serial (11 to 13), then motor data, and
                            // column 11 last.
                            DataMySQL.Add(configuration.Rows[i][0].ToString().Trim());//名称
                            DataMySQL.Add(configuration.Rows[i][5].ToString().Trim());//盘柜
                            DataMySQL.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                            DataMySQL.Add(configuration.Rows[i][2].ToString().Trim());//IP
                            DataMySQL.Add(configuration.Rows[i][3].ToString().Trim());//端口
                            DataMySQL.Add("-");
                            DataMySQL.Add(Deviceinfo[i][0].VectorType);
                            // Parameter 964 is read at indices 0 to 6 on drive object 1.
                            // AessetType turns the seven values into the entries stored at
                            // positions 7 to 10 here and in the other branches.
                            ParameterStruct[] ParametersInf1 = new ParameterStruct[7];
                            for (int m = 0; m < 7; m++)
                            {
                                ParametersInf1[m].ParameterNo = "964";
                                ParametersInf1[m].ParameterDataType = "u16";
                                ParametersInf1[m].ParameterIndex = m;
                                ParametersInf1[m].InverterNo = 1;
                            }
                            ReadWriteResult AssetTypeResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParametersInf1);
                            string[] Answer = new string[4];
                            Answer = AessetType(AssetTypeResult.Readresult);
                            for (int m = 0; m < 4; m++)
                            {
                                DataMySQL.Add(Answer[m]);
                            }
                            string[] Answer1 = new string[20];
                            ParameterStruct[] Parameter = new ParameterStruct[2];
                            ParameterStruct[] P7758Parameters = new ParameterStruct[16];
                            ParameterStruct[] P8820Parameters;
                            string Answer2;
                            string Answer3;
                            // When the first AessetType entry contains 'X', type, order number and
                            // serial come from parameter 8820 instead of from the asset table and
                            // 7758.
                            if (Answer[0].ToString().Contains("X"))
                            {
                                // Indices 12 to 29 of parameter 8820 (18 values) are joined by
                                // SNnumber into the entry stored at position 12, after the fixed
                                // G120X type text.
                                P8820Parameters = new ParameterStruct[18];
                                for (int m = 0; m < 18; m++)
                                {
                                    P8820Parameters[m].ParameterNo = "8820";
                                    P8820Parameters[m].ParameterDataType = "i16";
                                    P8820Parameters[m].ParameterIndex = m + 12;
                                    P8820Parameters[m].InverterNo = 1;
                                }
                                Answer2 = SNnumber(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, P8820Parameters).Readresult);
                                DataMySQL.Add("SINAMICS G120X/G120XA");
                                DataMySQL.Add(Answer2);
                                // A second read of 8820 at indices 32 to 47 (16 values) supplies
                                // the entry at position 13. Both paths of this branch therefore
                                // add exactly three values.
                                P8820Parameters = new ParameterStruct[16];
                                for (int m = 0; m < 16; m++)
                                {
                                    P8820Parameters[m].ParameterNo = "8820";
                                    P8820Parameters[m].ParameterDataType = "i16";
                                    P8820Parameters[m].ParameterIndex = m + 32;
                                    P8820Parameters[m].InverterNo = 1;
                                }
                                Answer3 = SNnumber(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, P8820Parameters).Readresult);
                                DataMySQL.Add(Answer3);
                            }
                            else
                            {
                                // The first two rows of the asset table, parameter number and data
                                // type, are read at index 0. OrderNumber's first two results
                                // become positions 11 and 12.
                                for (int m = 0; m < 2; m++)
                                {
                                    Parameter[m].ParameterNo = asset[m, 0];
                                    Parameter[m].ParameterDataType = asset[m, 1];
                                    Parameter[m].ParameterIndex = 0;
                                    Parameter[m].InverterNo = 1;
                                }
                                Answer1 = OrderNumber(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Parameter).Readresult);//名称 物料编码 SN
                                DataMySQL.Add(Answer1[0]);
                                DataMySQL.Add(Answer1[1]);
                                // Parameter 7758 at indices 0 to 15 is joined by SNnumber into the
                                // value at position 13.
                                for (int m = 0; m < 16; m++)
                                {
                                    P7758Parameters[m].ParameterNo = "7758";
                                    P7758Parameters[m].ParameterDataType = "u16";
                                    P7758Parameters[m].ParameterIndex = m;
                                    P7758Parameters[m].InverterNo = 1;
                                }
                                Answer2 = SNnumber(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, P7758Parameters).Readresult);
                                DataMySQL.Add(Answer2);
                            }


                            // Rows 2 onward of the asset table are the motor parameters. All
                            // values returned by MotorData are appended in order, so the row
                            // length follows that method's result.
                            ParameterStruct[] ParameterInf2 = new ParameterStruct[asset.Length / 2 - 2];
                            for (int m = 0; m < (asset.Length / 2 - 2); m++)
                            {
                                ParameterInf2[m].ParameterNo = asset[m + 2, 0];
                                ParameterInf2[m].ParameterDataType = asset[m + 2, 1];
                                ParameterInf2[m].ParameterIndex = 0;
                                ParameterInf2[m].InverterNo = 1;

                            }
                            string[] motorinfo = MotorData(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf2).Readresult);
                            for (int m = 0; m < motorinfo.Count(); m++)
                            {
                                DataMySQL.Add(motorinfo[m]);
                            }
                            // Configuration column 11 is always the last value of the row.
                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                            bool HaveAssetdata = false;
                            // This loop has no break, so each asset row matching name and column 5
                            // triggers its own update publish. A row is inserted only when nothing
                            // matches.
                            for (int j = 0; j < assetinfomysql.Rows.Count; j++)
                            {
                                if (assetinfomysql.Rows[j][1].ToString() == DataMySQL[0].ToString() && assetinfomysql.Rows[j][2].ToString() == DataMySQL[1].ToString())
                                {
                                    DataToProtocolStruct.SQLname = SQLname;
                                    DataToProtocolStruct.SQLTableName = SQLAsset;
                                    DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                    DataToProtocolStruct.Update = true;
                                    DataToProtocolStruct.DeviceName = assetinfomysql.Rows[j][1].ToString();
                                    DataToProtocolStruct.InverterName = assetinfomysql.Rows[j][2].ToString();
                                    EventPublish.DataToProtocols(DataToProtocolStruct);
                                    HaveAssetdata = true;
                                }
                            }
                            if (HaveAssetdata == false)
                            {
                                DataToProtocolStruct.SQLname = SQLname;
                                DataToProtocolStruct.SQLTableName = SQLAsset;
                                DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                DataToProtocolStruct.Update = false;
                                EventPublish.DataToProtocols(DataToProtocolStruct);
                            }
                            // Clearing the buffer here is what keeps the next device's row from
                            // starting with this device's values.
                            DataMySQL.Clear();
                        }
                        else if (configuration.Rows[i][1].ToString().Trim() == "G220")
                        {
                            // G220 uses the same header, 964 read and motor read as G120. The type
                            // comes from OrderNumber, but order number and serial are taken from
                            // the values already held in Deviceinfo[i][0].
                            DataMySQL.Add(configuration.Rows[i][0].ToString().Trim());//名称
                            DataMySQL.Add(configuration.Rows[i][5].ToString().Trim());//盘柜
                            DataMySQL.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                            DataMySQL.Add(configuration.Rows[i][2].ToString().Trim());//IP
                            DataMySQL.Add(configuration.Rows[i][3].ToString().Trim());//端口
                            DataMySQL.Add("-");
                            DataMySQL.Add(Deviceinfo[i][0].VectorType);
                            ParameterStruct[] ParametersInf1 = new ParameterStruct[7];
                            for (int m = 0; m < 7; m++)
                            {
                                ParametersInf1[m].ParameterNo = "964";
                                ParametersInf1[m].ParameterDataType = "u16";
                                ParametersInf1[m].ParameterIndex = m;
                                ParametersInf1[m].InverterNo = 1;
                            }
                            ReadWriteResult AssetTypeResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParametersInf1);
                            string[] Answer = new string[4];
                            Answer = AessetType(AssetTypeResult.Readresult);
                            for (int m = 0; m < 4; m++)
                            {
                                DataMySQL.Add(Answer[m]);
                            }
                            ParameterStruct[] Parameter = new ParameterStruct[2];

                            for (int m = 0; m < 2; m++)
                            {
                                Parameter[m].ParameterNo = asset[m, 0];
                                Parameter[m].ParameterDataType = asset[m, 1];
                                Parameter[m].ParameterIndex = 0;
                                Parameter[m].InverterNo = 1;
                            }
                            string[] Answer1 = new string[20];
                            Answer1 = OrderNumber(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Parameter).Readresult);//名称 物料编码 SN
                            DataMySQL.Add(Answer1[0]);
                            // Only OrderNumber's first result is used; the two values below
                            // replace the drive-read order number and serial.
                            DataMySQL.Add(Deviceinfo[i][0].DeviceArticleNumber);
                            DataMySQL.Add(Deviceinfo[i][0].DeviceSerialNumber);
                            ParameterStruct[] ParameterInf2 = new ParameterStruct[asset.Length / 2 - 2];
                            for (int m = 0; m < (asset.Length / 2 - 2); m++)
                            {
                                ParameterInf2[m].ParameterNo = asset[m + 2, 0];
                                ParameterInf2[m].ParameterDataType = asset[m + 2, 1];
                                ParameterInf2[m].ParameterIndex = 0;
                                ParameterInf2[m].InverterNo = 1;
                            }
                            string[] motorinfo = MotorData(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf2).Readresult);
                            for (int m = 0; m < motorinfo.Count(); m++)
                            {
                                DataMySQL.Add(motorinfo[m]);
                            }
                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                            bool HaveAssetdata = false;
                            // The upsert works as in the G120 branch: every matching asset row
                            // gets an update, and a row is inserted only when none matches.
                            for (int j = 0; j < assetinfomysql.Rows.Count; j++)
                            {
                                if (assetinfomysql.Rows[j][1].ToString() == DataMySQL[0].ToString() && assetinfomysql.Rows[j][2].ToString() == DataMySQL[1].ToString())
                                {
                                    DataToProtocolStruct.SQLname = SQLname;
                                    DataToProtocolStruct.SQLTableName = SQLAsset;
                                    DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                    DataToProtocolStruct.Update = true;
                                    DataToProtocolStruct.DeviceName = assetinfomysql.Rows[j][1].ToString();
                                    DataToProtocolStruct.InverterName = assetinfomysql.Rows[j][2].ToString();
                                    EventPublish.DataToProtocols(DataToProtocolStruct);
                                    HaveAssetdata = true;
                                }
                            }
                            if (HaveAssetdata == false)
                            {
                                DataToProtocolStruct.SQLname = SQLname;
                                DataToProtocolStruct.SQLTableName = SQLAsset;
                                DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                DataToProtocolStruct.Update = false;
                                EventPublish.DataToProtocols(DataToProtocolStruct);
                            }
                            DataMySQL.Clear();
                        }
                        else if (configuration.Rows[i][1].ToString().Trim() == "S200")
                        {
                            // S200 reads nothing from the drive except parameter 964. The
                            // remaining values come from Deviceinfo[i][0] or are fixed.
                            DataMySQL.Add(configuration.Rows[i][0].ToString().Trim());//名称
                            DataMySQL.Add(configuration.Rows[i][5].ToString().Trim());//盘柜
                            DataMySQL.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                            DataMySQL.Add(configuration.Rows[i][2].ToString().Trim());//IP
                            DataMySQL.Add(configuration.Rows[i][3].ToString().Trim());//端口
                            DataMySQL.Add("-");
                            DataMySQL.Add(Deviceinfo[i][0].VectorType);
                            ParameterStruct[] ParametersInf1 = new ParameterStruct[7];
                            for (int m = 0; m < 7; m++)
                            {
                                ParametersInf1[m].ParameterNo = "964";
                                ParametersInf1[m].ParameterDataType = "u16";
                                ParametersInf1[m].ParameterIndex = m;
                                ParametersInf1[m].InverterNo = 1;
                            }
                            ReadWriteResult AssetTypeResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParametersInf1);
                            string[] Answer = new string[4];
                            Answer = AessetType(AssetTypeResult.Readresult);
                            for (int m = 0; m < 4; m++)
                            {
                                DataMySQL.Add(Answer[m]);
                            }
                            // The type is always the literal S200. The article and serial numbers
                            // fall back to '-' when they are null.
                            DataMySQL.Add("S200");
                            if (Deviceinfo[i][0].DeviceArticleNumber != null)
                            {
                                DataMySQL.Add(Deviceinfo[i][0].DeviceArticleNumber);
                            }
                            else
                            {
                                DataMySQL.Add("-");
                            }
                            if (Deviceinfo[i][0].DeviceSerialNumber != null)
                            {
                                DataMySQL.Add(Deviceinfo[i][0].DeviceSerialNumber);
                            }
                            else
                            {
                                DataMySQL.Add("-");
                            }
                            // MotorType "2120" and "2121" map to the two fixed series texts. Any
                            // other value, null included, maps to the unknown-series text.
                            switch (Deviceinfo[i][0].MotorType)
                            {
                                case "2120":
                                    DataMySQL.Add("1F2系列");
                                    break;
                                case "2121":
                                    DataMySQL.Add("1F1系列");
                                    break;
                                default:
                                    DataMySQL.Add("S200未知系列");
                                    break;
                            }
                            // Motor serial is added before motor article, and neither gets a '-'
                            // substitute. Position 16 is a fixed '-' and column 11 follows.
                            DataMySQL.Add(Deviceinfo[i][0].MotorSerialNumber);
                            DataMySQL.Add(Deviceinfo[i][0].MotorArticleNumber);
                            DataMySQL.Add("-");
                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                            // The same multi-match upsert as G120 and G220 is used, keyed on name
                            // and configuration column 5.
                            bool HaveAssetdata = false;
                            for (int j = 0; j < assetinfomysql.Rows.Count; j++)
                            {
                                if (assetinfomysql.Rows[j][1].ToString() == DataMySQL[0].ToString() && assetinfomysql.Rows[j][2].ToString() == DataMySQL[1].ToString())
                                {
                                    DataToProtocolStruct.SQLname = SQLname;
                                    DataToProtocolStruct.SQLTableName = SQLAsset;
                                    DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                    DataToProtocolStruct.Update = true;
                                    DataToProtocolStruct.DeviceName = assetinfomysql.Rows[j][1].ToString();
                                    DataToProtocolStruct.InverterName = assetinfomysql.Rows[j][2].ToString();
                                    EventPublish.DataToProtocols(DataToProtocolStruct);
                                    HaveAssetdata = true;
                                }
                            }
                            if (HaveAssetdata == false)
                            {
                                DataToProtocolStruct.SQLname = SQLname;
                                DataToProtocolStruct.SQLTableName = SQLAsset;
                                DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                DataToProtocolStruct.Update = false;
                                EventPublish.DataToProtocols(DataToProtocolStruct);
                            }
                            DataMySQL.Clear();

                        }
                        else if (configuration.Rows[i][1].ToString().Contains("V90") || configuration.Rows[i][1].ToString().Contains("V90"))
                        {
                            ///输出的列数与id有关系 输出的列为0.1.2.3.4为固定列 分别名称 设备网关 注册日期 IP 端口 P12 P13 P14 P15 S12 S13 这九列数据 均是从json中提取到 并且不变
                            ///输出的6.7.8.9 分别为盘柜号 确认的工程信息(id=11 或者id=600时从860 2 V1230 V1231中提取出来) 物料编码 SN
                            ///剩余的为名称 请求工厂置为0 则变为soft label 名称
                            string[] AssetRow = new string[FieldName.Count];
                            // AssetRow positions 0 and 2 to 5 are shared by every unit row of this
                            // device. Position 1 (unit name), 6 (vector type) and 11 to 17 are
                            // rewritten per unit.
                            AssetRow[0] = configuration.Rows[i][0].ToString().Trim();
                            AssetRow[2] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime());
                            AssetRow[3] = configuration.Rows[i][2].ToString().Trim();
                            AssetRow[4] = configuration.Rows[i][3].ToString().Trim();
                            AssetRow[5] = configuration.Rows[i][4].ToString().Trim();
                            // Each P107 row becomes a 14-entry request for indices 0 to 13 on
                            // drive object 1.
                            for (int j = 0; j < P107.Length / 2; j++)
                            {
                                ParameterInf[j] = new ParameterStruct[ParameterNum];
                                for (int m = 0; m < ParameterNum; m++)
                                {
                                    ParameterInf[j][m].InverterNo = 1;
                                    ParameterInf[j][m].ParameterNo = P107[j, 0];
                                    ParameterInf[j][m].ParameterDataType = P107[j, 1];
                                    ParameterInf[j][m].ParameterIndex = m;
                                }
                            }
                            // Only P107 rows 0 and 1 are read. Slot k of the first result is a
                            // type code and slot k of the second is the matching drive object
                            // number.
                            for (int j = 0; j < 2; j++)
                            {
                                ReadWriteResult1[j] = new ReadWriteResult();
                                ReadWriteResult1[j] = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf[j]);
                            }
                            int NumberofMotor = 0;
                            ArrayList DO = new ArrayList();
                            // Slots typed "11" or "600" are counted and their drive object numbers
                            // kept in DO. For example, types ["11", "0", "600", …] give
                            // NumberofMotor=2 and Numberlist=[0, 2].
                            for (int j = 0; j < ParameterNum; j++)
                            {
                                if (ReadWriteResult1[0].Readresult[j] == "11" || ReadWriteResult1[0].Readresult[j] == "600")
                                {
                                    NumberofMotor++;
                                    DO.Add(ReadWriteResult1[1].Readresult[j]);
                                    Numberlist.Add(j);
                                }
                            }
                            //只用取出P960作为SN号用 不用重启
                            ParameterStruct[] ParametersInf1 = new ParameterStruct[7];
                            for (int m = 0; m < 7; m++)
                            {
                                ParametersInf1[m].ParameterNo = "964";
                                ParametersInf1[m].ParameterDataType = "u16";
                                ParametersInf1[m].ParameterIndex = m;
                                ParametersInf1[m].InverterNo = 1;
                            }
                            //2024.9.4同样命名template的名称失效 采用下一步方案：先去读取变频器的actualvalue第一位 判断矢控或V/F 再用关键字“S2,S7,Fn.vn,FN”命名
                            ReadWriteResult AssetTypeResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParametersInf1);
                            string[] Answer = new string[4];
                            Answer = AessetType(AssetTypeResult.Readresult);
                            // Parameter 29018 at index 0, read as float, supplies the text that
                            // replaces the second AessetType entry.
                            ParameterStruct[] ParameterVersion = new ParameterStruct[1];
                            ParameterVersion[0] = new ParameterStruct();
                            ParameterVersion[0].ParameterDataType = "float";
                            ParameterVersion[0].InverterNo = 1;
                            ParameterVersion[0].ParameterIndex = 0;
                            ParameterVersion[0].ParameterNo = "29018";
                            ReadWriteResult VersionResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterVersion);
                            // The text is split as first character, next two, next two. A reading
                            // of "51003" becomes "V5.10.03". A result shorter than five characters
                            // makes Substring throw, which ends the run in the catch.
                            Answer[1] = "V" + VersionResult.Readresult[0][0].ToString() + "." + VersionResult.Readresult[0].Substring(1, 2) + "." + VersionResult.Readresult[0].Substring(3, 2);
                            // Positions 7 to 10 receive the four AessetType entries, with the
                            // version text at position 8.
                            for (int m = 0; m < 4; m++)
                            {
                                AssetRow[m + 7] = Answer[m];
                            }
                            //在V90这里读模块信息 业务逻辑如下:若是无论是S120还是V90 都只读取整流器和主轴的模块信息 不读取变频器的模块信息 而且一个柜子内整流器和主轴只用读取矢量和SN一次即可
                            //所有的物料编码和SN信息都取自Template模版
                            //读取出的SN号 若大于13位则取前13位
                            string[] NumberTemplate = new string[NumberofMotor];
                            string[] NumberSN = new string[NumberofMotor];
                            //2024.10.10
                            //查询驱动的的模块信息 方法如下：
                            ParameterStruct[] Parameter1_S = new ParameterStruct[2];//增加S120支持 2024.9.17
                            // The first two asset-table parameters are read on drive object 2, not
                            // 1.
                            for (int m = 0; m < 2; m++)
                            {
                                Parameter1_S[m].ParameterNo = asset[m, 0];
                                Parameter1_S[m].ParameterDataType = asset[m, 1];
                                Parameter1_S[m].ParameterIndex = 0;
                                Parameter1_S[m].InverterNo = 2;
                            }
                            ReadWriteResult OrderResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Parameter1_S);
                            // V90OrderNumber gets the two order-number reads plus the second raw
                            // 964 value. Its first two results become positions 11 and 12.
                            string[] Answer1 = V90OrderNumber(new string[3]{OrderResult.Readresult[0], OrderResult.Readresult[1],AssetTypeResult.Readresult[1]});//名称 物料编码 SN
                            ParameterStruct[] ParameterInf2 = new ParameterStruct[16];
                            for (int m = 0; m < 16; m++)
                            {
                                ParameterInf2[m].ParameterNo = "7758";
                                ParameterInf2[m].ParameterDataType = "u16";
                                ParameterInf2[m].ParameterIndex = m;
                                ParameterInf2[m].InverterNo = 1;
                            }
                            // Parameter 7758 at indices 0 to 15 on drive object 1 gives a single
                            // value for position 13.
                            string Answer2 = SNnumber(ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf2).Readresult);
                            // Only element 0 of NumberTemplate and NumberSN is filled in this
                            // branch; every type-11 unit takes NumberTemplate[0].
                            NumberTemplate[0] = Answer2;
                            NumberSN[0] = Answer1[1];
                            // Num counts the type-11 units seen so far and picks the configuration
                            // column for each unit name.
                            int Num = 0;
                            for (int j = 0; j < NumberofMotor; j++)
                            {
                                // Only slots typed "11" produce a row. Slots accepted as "600" are
                                // counted and keep their place in DO, but publish nothing.
                                if (ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "11")
                                {
                                    AssetRow[6] = Deviceinfo[i][j].VectorType;
                                    string Identify = configuration.Rows[i][4].ToString().Trim();
                                    // Unit names come from consecutive configuration columns
                                    // starting at 5. The first type-11 unit takes column 5 and the
                                    // second takes column 6.
                                    AssetRow[1] = configuration.Rows[i][Num + 5].ToString().Trim();
                                    Num++;
                                    ParameterStruct[] Parameter = new ParameterStruct[2];
                                    AssetRow[11] = Answer1[0];
                                    AssetRow[12] = Answer1[1];
                                    // The motor parameters, asset rows 2 onward, are read on this
                                    // unit's own drive object number from DO.
                                    ParameterInf2 = new ParameterStruct[asset.Length / 2 - 2];
                                    for (int m = 0; m < (asset.Length / 2 - 2); m++)
                                    {
                                        ParameterInf2[m].ParameterNo = asset[m + 2, 0];
                                        ParameterInf2[m].ParameterDataType = asset[m + 2, 1];
                                        ParameterInf2[m].ParameterIndex = 0;
                                        ParameterInf2[m].InverterNo = System.Convert.ToInt32(DO[j]);

                                    }
                                    ReadWriteResult ReadWrite = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf2);
                                    string[] motorinfo = MotorData(ReadWrite.Readresult);

                                    // Every type-11 unit gets the single 7758 value as its
                                    // position 13, unless a stored value replaces it below.
                                    AssetRow[13] = NumberTemplate[0];

                                    if (ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "16" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "13" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "14" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "18")
                                    {
                                        AssetRow[13] = NumberSN[j];
                                    }
                                    for (int m = 0; m < 4; m++)
                                    {
                                        // Only the first four MotorData values are copied, into
                                        // positions 14 to 17.
                                        AssetRow[14 + m] = motorinfo[m];
                                    }
                                    bool HaveAssetdata = false;
                                    // An existing asset row matches when its column 1 equals the
                                    // device name and its column 2 equals this unit's name.
                                    for (int m1 = 0; m1 < assetinfomysql.Rows.Count; m1++)
                                    {
                                        
                                        if (assetinfomysql.Rows[m1][1].ToString() == AssetRow[0].ToString() && assetinfomysql.Rows[m1][2].ToString() == AssetRow[1].ToString())
                                        {
                                            //2024.10.18新增读取驱动控制单元的SN
                                            if (System.Convert.ToInt32(Deviceinfo[i][0].r2) == 0)//等于0继续使用原来数据库中的SN 不等于0读取实际的SN
                                            {
                                                // When r2 converts to 0, position 13 takes the value
                                                // stored in asset column 14 instead of the value
                                                // just read.
                                                AssetRow[13] = assetinfomysql.Rows[m1][14].ToString();//SN号
                                            }
                                            // Only the first 18 positions are published, whatever
                                            // the asset table's column count.
                                            for (int m = 0; m < 18; m++)
                                            {
                                                DataMySQL.Add(AssetRow[m]);
                                            }
                                            // Null positions, such as those never assigned, are
                                            // sent as '-'.
                                            for (int m = 0; m < DataMySQL.Count; m++)
                                            {
                                                if (DataMySQL[m] == null)
                                                {
                                                    DataMySQL[m] = "-";
                                                }
                                            }
                                            // Configuration column 11 is appended as the 19th
                                            // value.
                                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                            DataToProtocolStruct.SQLname = SQLname;
                                            DataToProtocolStruct.SQLTableName = SQLAsset;
                                            DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                            DataToProtocolStruct.Update = true;
                                            DataToProtocolStruct.DeviceName = assetinfomysql.Rows[m1][1].ToString();
                                            DataToProtocolStruct.InverterName = assetinfomysql.Rows[m1][2].ToString();
                                            EventPublish.DataToProtocols(DataToProtocolStruct);
                                            HaveAssetdata = true;
                                            // The break means at most one existing row is updated
                                            // per unit, unlike the G120, G220 and S200 branches.
                                            break;

                                        }
                                    }

                                    // Insert path: the same 18 positions, '-' for null and column
                                    // 11, with Update=false.
                                    if (HaveAssetdata == false)
                                    {
                                        for (int m = 0; m < 18; m++)
                                        {
                                            DataMySQL.Add(AssetRow[m]);
                                        }
                                        for (int m = 0; m < DataMySQL.Count; m++)
                                        {
                                            if (DataMySQL[m] == null)
                                            {
                                                DataMySQL[m] = "-";
                                            }
                                        }
                                        DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                        DataToProtocolStruct.SQLname = SQLname;
                                        DataToProtocolStruct.SQLTableName = SQLAsset;
                                        DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                        DataToProtocolStruct.Update = false;
                                        EventPublish.DataToProtocols(DataToProtocolStruct);
                                    }
                                    DataMySQL.Clear();

                                }
                            }

                        }
                        else if (configuration.Rows[i][1].ToString().Contains("DCM"))
                        {
                            // DCM row: header from configuration columns 0, 5, 2 and 3, then fixed
                            // '-' and "DCM" at positions 5 and 6. Positions 7 to 10 come from
                            // AessetType, and 11 is "DCM".
                            string[] AssetRow = new string[FieldName.Count];
                            AssetRow[0] = configuration.Rows[i][0].ToString().Trim();
                            AssetRow[1] = configuration.Rows[i][5].ToString().Trim();
                            AssetRow[2] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime());
                            AssetRow[3] = configuration.Rows[i][2].ToString().Trim();
                            AssetRow[4] = configuration.Rows[i][3].ToString().Trim();
                            AssetRow[5] = "-";
                            AssetRow[6] = "DCM";

                            ParameterStruct[] ParameterInf1 = new ParameterStruct[7];
                            for (int m = 0; m < 7; m++)
                            {
                                ParameterInf1[m].ParameterNo = "964";
                                ParameterInf1[m].ParameterDataType = "u16";
                                ParameterInf1[m].ParameterIndex = m;
                                ParameterInf1[m].InverterNo = 1;
                            }
                            ReadWriteResult DCMResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf1);
                            string[] Answer = new string[4];
                            Answer = AessetType(DCMResult.Readresult);
                            for (int m = 0; m < 4; m++)
                            {
                                AssetRow[7 + m] = Answer[m];
                            }
                            AssetRow[11] = "DCM";
                            // Both ParameterValue assignments run on each pass. Afterwards, index
                            // 1 of 9206 carries "2" and index 2 carries "24".
                            ParameterStruct[] ParametersInf1 = new ParameterStruct[2];
                            for (int m = 0; m < 2; m++)
                            {
                                ParametersInf1[m].ParameterNo = "9206";
                                ParametersInf1[m].ParameterDataType = "u32";
                                ParametersInf1[m].ParameterIndex = m + 1;
                                ParametersInf1[m].InverterNo = 1;
                                ParametersInf1[0].ParameterValue = "2";
                                ParametersInf1[1].ParameterValue = "24";
                            }
                            // Delayms(30) separates writing 9206 from reading 9208. Each 9208 read
                            // follows its own write.
                            WriteInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParametersInf1);
                            Delayms(30);
                            ParameterInf1 = new ParameterStruct[16];
                            for (int m = 0; m < 16; m++)
                            {
                                ParameterInf1[m].ParameterNo = "9208";
                                ParameterInf1[m].ParameterDataType = "i16";
                                ParameterInf1[m].ParameterIndex = m;
                                ParameterInf1[m].InverterNo = 1;
                            }
                            // With "24" written, 9208 indices 0 to 15 are joined by SNnumber into
                            // position 13.
                            DCMResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf1);
                            string[] Answer1 = new string[1];
                            Answer1[0] = SNnumber(DCMResult.Readresult);
                            AssetRow[13] = Answer1[0];

                            // The second write differs only in the value "23". The read after it
                            // fills position 12.
                            ParametersInf1 = new ParameterStruct[2];
                            for (int m = 0; m < 2; m++)
                            {
                                ParametersInf1[m].ParameterNo = "9206";
                                ParametersInf1[m].ParameterDataType = "u32";
                                ParametersInf1[m].ParameterIndex = m + 1;
                                ParametersInf1[m].InverterNo = 1;
                                ParametersInf1[0].ParameterValue = "2";
                                ParametersInf1[1].ParameterValue = "23";
                            }
                            WriteInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParametersInf1);
                            Delayms(30);
                            // This read covers 9208 indices 0 to 17, two more than the read for
                            // position 13.
                            ParameterInf1 = new ParameterStruct[18];
                            for (int m = 0; m < 18; m++)
                            {
                                ParameterInf1[m].ParameterNo = "9208";
                                ParameterInf1[m].ParameterDataType = "i16";
                                ParameterInf1[m].ParameterIndex = m;
                                ParameterInf1[m].InverterNo = 1;
                            }
                            DCMResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf1);
                            string[] Answer2 = new string[1];
                            Answer2[0] = SNnumber(DCMResult.Readresult);
                            AssetRow[12] = Answer2[0];


                            // Every DCMasset row is read at index 0 on drive object 2.
                            // DCMMotorData's first four results fill positions 14 to 17.
                            ParameterStruct[] ParameterInf2 = new ParameterStruct[DCMasset.Length / 2];
                            for (int m = 0; m < DCMasset.Length / 2; m++)
                            {
                                ParameterInf2[m].ParameterNo = DCMasset[m, 0];
                                ParameterInf2[m].ParameterDataType = DCMasset[m, 1];
                                ParameterInf2[m].ParameterIndex = 0;
                                ParameterInf2[m].InverterNo = 2;

                            }
                            DCMResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf2);
                            string[] motorinfo = DCMMotorData(DCMResult.Readresult);

                            for (int m = 0; m < 4; m++)
                            {
                                AssetRow[14 + m] = motorinfo[m];

                            }
                            // The DCM row publishes the whole AssetRow (FieldName.Count entries),
                            // with index 18 set to "0". Configuration column 11 is not appended
                            // here.
                            AssetRow[18] = "0";
                            // An existing DCM row matches on name and configuration column 5. As
                            // elsewhere, r2 equal to 0 keeps the stored value at position 13.
                            bool HaveAssetdata = false;
                            for (int m = 0; m < assetinfomysql.Rows.Count; m++)
                            {
                                if (assetinfomysql.Rows[m][1].ToString() == AssetRow[0].ToString() && assetinfomysql.Rows[m][2].ToString() == AssetRow[1].ToString())
                                {
                                    if (System.Convert.ToInt32(Deviceinfo[i][0].r2) == 0)//等于0继续使用原来数据库中的SN 不等于0读取实际的SN
                                    {
                                        AssetRow[13] = assetinfomysql.Rows[m][14].ToString();//SN号
                                    }
                                    // Here every AssetRow position is published, with no '-'
                                    // substitution for null and no configuration column 11.
                                    for (int j = 0; j < AssetRow.Count(); j++)
                                    {
                                        DataMySQL.Add(AssetRow[j]);
                                    }
                                    DataToProtocolStruct.SQLname = SQLname;
                                    DataToProtocolStruct.SQLTableName = SQLAsset;
                                    DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                    DataToProtocolStruct.Update = true;
                                    DataToProtocolStruct.DeviceName = assetinfomysql.Rows[m][1].ToString();
                                    DataToProtocolStruct.InverterName = assetinfomysql.Rows[m][2].ToString();
                                    EventPublish.DataToProtocols(DataToProtocolStruct);
                                    HaveAssetdata = true;
                                    break;

                                }
                            }
                            if (HaveAssetdata == false)
                            {
                                for (int j = 0; j < AssetRow.Count(); j++)
                                {
                                    DataMySQL.Add(AssetRow[j]);
                                }
                                DataToProtocolStruct.SQLname = SQLname;
                                DataToProtocolStruct.SQLTableName = SQLAsset;
                                DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                DataToProtocolStruct.Update = false;
                                EventPublish.DataToProtocols(DataToProtocolStruct);
                            }
                            // Only one row is published per DCM device, so the buffer is cleared
                            // once.
                            DataMySQL.Clear();
                        }
                        else//将S120和S150统一成一个变量 S120:20    S150:30
                        {
                            // The final branch covers all other types. It uses the same header and
                            // 14-slot P107 scan as V90, but accepts more slot types and builds
                            // rows per type group.
                            string[] AssetRow = new string[FieldName.Count];
                            AssetRow[0] = configuration.Rows[i][0].ToString().Trim();
                            AssetRow[2] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime());
                            AssetRow[3] = configuration.Rows[i][2].ToString().Trim();
                            AssetRow[4] = configuration.Rows[i][3].ToString().Trim();
                            AssetRow[5] = configuration.Rows[i][4].ToString().Trim();
                            for (int j = 0; j < P107.Length / 2; j++)
                            {
                                ParameterInf[j] = new ParameterStruct[ParameterNum];
                                for (int m = 0; m < ParameterNum; m++)
                                {
                                    ParameterInf[j][m].InverterNo = 1;
                                    ParameterInf[j][m].ParameterNo = P107[j, 0];
                                    ParameterInf[j][m].ParameterDataType = P107[j, 1];
                                    ParameterInf[j][m].ParameterIndex = m;
                                }
                            }
                            for (int j = 0; j < 2; j++)
                            {
                                ReadWriteResult1[j] = new ReadWriteResult();
                                ReadWriteResult1[j] = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf[j]);
                            }
                            int NumberofMotor = 0;
                            ArrayList DO = new ArrayList();
                            for (int j = 0; j < ParameterNum; j++)
                            {
                                // Fifteen type codes are accepted. Each of them falls into exactly
                                // one of the four row-building blocks below, so every accepted
                                // slot produces at most one row.
                                if (ReadWriteResult1[0].Readresult[j] == "12" || ReadWriteResult1[0].Readresult[j] == "11" || ReadWriteResult1[0].Readresult[j] == "10" || ReadWriteResult1[0].Readresult[j] == "20" || ReadWriteResult1[0].Readresult[j] == "30" || ReadWriteResult1[0].Readresult[j] == "1" || ReadWriteResult1[0].Readresult[j] == "2" || ReadWriteResult1[0].Readresult[j]=="102" || ReadWriteResult1[0].Readresult[j] == "41" || ReadWriteResult1[0].Readresult[j] == "16" || ReadWriteResult1[0].Readresult[j] == "13" || ReadWriteResult1[0].Readresult[j] == "14" || ReadWriteResult1[0].Readresult[j] == "18" || ReadWriteResult1[0].Readresult[j] == "40" || ReadWriteResult1[0].Readresult[j] == "15")
                                {
                                    NumberofMotor++;
                                    DO.Add(ReadWriteResult1[1].Readresult[j]);
                                    Numberlist.Add(j);
                                }
                            }
                            //只用取出P960作为SN号用 不用重启
                            ParameterStruct[] ParametersInf1 = new ParameterStruct[7];
                            for (int m = 0; m < 7; m++)
                            {
                                ParametersInf1[m].ParameterNo = "964";
                                ParametersInf1[m].ParameterDataType = "u16";
                                ParametersInf1[m].ParameterIndex = m;
                                ParametersInf1[m].InverterNo = 1;
                            }
                            // The 964 values fill positions 7 to 10. The result array is also used
                            // later at index 4 for the types 1, 2 and 102.
                            ReadWriteResult AssetTypeResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParametersInf1);
                            string[] Answer = new string[4];
                            Answer = AessetType(AssetTypeResult.Readresult);
                            for (int m = 0; m < 4; m++)
                            {
                                AssetRow[m + 7] = Answer[m];
                            }
                            //在S120这里读模块信息 业务逻辑如下:若是无论是S120还是V90 都只读取整流器和主轴的模块信息 不读取变频器的模块信息 而且一个柜子内整流器和主轴只用读取矢量和SN一次即可
                            //所有的物料编码和SN信息都取自Template模版
                            //读取出的SN号 若大于13位则取前13位

                            string[] NumberTemplate = new string[NumberofMotor];
                            string[] NumberSN = new string[NumberofMotor];
                            // Serial data is read for each accepted unit before any row is built.
                            // NumberTemplate[j] and NumberSN[j] are indexed like DO and
                            // Numberlist.
                            for (int j = 0; j < NumberofMotor; j++)
                            {
                                ReadWriteResult P121Result = new ReadWriteResult();
                                ParameterStruct[] P121Parameter = new ParameterStruct[1];
                                P121Parameter[0].ParameterNo = "121";
                                P121Parameter[0].ParameterDataType = "u16";
                                P121Parameter[0].ParameterIndex = 0;
                                // Parameter 121 is read on the unit's own drive object. For drive
                                // object 1 it is not read, and "1" is used instead.
                                P121Parameter[0].InverterNo = System.Convert.ToInt16(DO[j]);
                                if (P121Parameter[0].InverterNo != 1)
                                {
                                    P121Result = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, P121Parameter);
                                }
                                else
                                {
                                    P121Result.Readresult = new string[1];
                                    P121Result.Readresult[0] = "1";
                                }
                                // When r2 converts to a non-zero value, the drive is queried. When
                                // it is 0, both values become "--" and the stored value is reused
                                // at publish time.
                                if (System.Convert.ToInt32(Deviceinfo[i][0].r2) != 0)
                                {
                                    ParameterStruct[] parameters3 = new ParameterStruct[2];
                                    for (int m = 0; m < 2; m++)
                                    {
                                        parameters3[m].ParameterNo = "9206";
                                        parameters3[m].ParameterDataType = "u32";
                                        parameters3[m].ParameterIndex = m + 1;
                                        parameters3[m].InverterNo = 1;
                                        // The first value written to 9206 is this unit's parameter
                                        // 121 result. The second is "24", as in the DCM branch.
                                        parameters3[0].ParameterValue = P121Result.Readresult[0].ToString();
                                        parameters3[1].ParameterValue = "24";
                                    }
                                    WriteInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, parameters3);
                                    Delayms(30);
                                    parameters3 = new ParameterStruct[16];
                                    for (int m = 0; m < 16; m++)
                                    {
                                        parameters3[m].ParameterNo = "9208";
                                        parameters3[m].ParameterDataType = "i16";
                                        parameters3[m].ParameterIndex = m;
                                        parameters3[m].InverterNo = 1;
                                    }
                                    ReadWriteResult SNResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, parameters3);
                                    // With "24" written, the 16 values of 9208 give
                                    // NumberTemplate[j].
                                    NumberTemplate[j] = SNnumber(SNResult.Readresult);
                                    parameters3 = new ParameterStruct[2];
                                    for (int m = 0; m < 2; m++)
                                    {
                                        parameters3[m].ParameterNo = "9206";
                                        parameters3[m].ParameterDataType = "u32";
                                        parameters3[m].ParameterIndex = m + 1;
                                        parameters3[m].InverterNo = 1;
                                        parameters3[0].ParameterValue = P121Result.Readresult[0].ToString();
                                        parameters3[1].ParameterValue = "23";
                                    }
                                    // Rewriting 9206 with "23" and waiting again comes before the
                                    // longer 18-value read.
                                    WriteInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, parameters3);
                                    Delayms(30);
                                    parameters3 = new ParameterStruct[18];
                                    for (int m = 0; m < 18; m++)
                                    {
                                        parameters3[m].ParameterNo = "9208";
                                        parameters3[m].ParameterDataType = "i16";
                                        parameters3[m].ParameterIndex = m;
                                        parameters3[m].InverterNo = 1;
                                    }
                                    SNResult = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, parameters3);
                                    // The 18-value read gives NumberSN[j]. It is used only for
                                    // types 16, 13, 14 and 18.
                                    NumberSN[j] = SNnumber(SNResult.Readresult);
                                }
                                else
                                {
                                    NumberTemplate[j] = "--";
                                    NumberSN[j] = "--";
                                }



                            }
                            // Num numbers the motor units, types 11 to 18, that take their names
                            // from columns 5 onward.
                            int Num = 0;
                            // Numberlist[j] is the P107 slot of the j-th accepted unit, so the
                            // type tested in each block is that unit's slot value.
                            for (int j = 0; j < NumberofMotor; j++)
                            {
                                // Types 1, 2 and 102 get a row named from configuration column 3,
                                // with '-' for order data and motor data.
                                if (ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "1" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "102" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "2")//2025.9.23新增创建102类型 用于整流单元主动直流侧无模块
                                {
                                    AssetRow[1] = configuration.Rows[i][3].ToString().Trim();

                                    AssetRow[6] = Deviceinfo[i][j].VectorType;
                                    for (int m = 0; m < 7; m++)
                                    {
                                        AssetRow[11 + m] = "-";

                                    }
                                    // Position 12 takes the fifth AessetType entry, which the
                                    // other branches never copy. Position 13 takes this unit's
                                    // NumberTemplate value.
                                    AssetRow[12] = Answer[4];
                                    AssetRow[13] = NumberTemplate[j];

                                    bool HaveAssetdata = false;
                                    for (int m1 = 0; m1 < assetinfomysql.Rows.Count; m1++)
                                    {
                                        if (assetinfomysql.Rows[m1][1].ToString() == AssetRow[0].ToString() && assetinfomysql.Rows[m1][2].ToString() == AssetRow[1].ToString())
                                        {
                                            if (System.Convert.ToInt32(Deviceinfo[i][0].r2) == 0)//等于0继续使用原来数据库中的SN 不等于0读取实际的SN
                                            {
                                                //2024.10.18新增读取没更换之前的SN号 然后赋值给AssetRow
                                                AssetRow[13] = assetinfomysql.Rows[m1][14].ToString();
                                                // When the stored value is kept, the unit name and
                                                // that value are written to the log.
                                                logger.WriteLog("原来装置：" + AssetRow[1].ToString() + "的SN号：" + AssetRow[13]);
                                            }
                                            for (int m = 0; m < 18; m++)
                                            {
                                                DataMySQL.Add(AssetRow[m]);
                                            }
                                            // Rows of this block are published even when the unit
                                            // name is empty.
                                            for (int m = 0; m < DataMySQL.Count; m++)
                                            {
                                                if (DataMySQL[m] == null)
                                                {
                                                    DataMySQL[m] = "-";
                                                }
                                            }
                                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                            DataToProtocolStruct.SQLname = SQLname;
                                            DataToProtocolStruct.SQLTableName = SQLAsset;
                                            DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                            DataToProtocolStruct.Update = true;
                                            DataToProtocolStruct.DeviceName = assetinfomysql.Rows[m1][1].ToString();
                                            DataToProtocolStruct.InverterName = assetinfomysql.Rows[m1][2].ToString();
                                            EventPublish.DataToProtocols(DataToProtocolStruct);
                                            HaveAssetdata = true;
                                            break;

                                        }
                                    }

                                    if (HaveAssetdata == false)
                                    {
                                        for (int m = 0; m < 18; m++)
                                        {
                                            DataMySQL.Add(AssetRow[m]);
                                        }
                                        for (int m = 0; m < DataMySQL.Count; m++)
                                        {
                                            if (DataMySQL[m] == null)
                                            {
                                                DataMySQL[m] = "-";
                                            }
                                        }
                                        DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                        DataToProtocolStruct.SQLname = SQLname;
                                        DataToProtocolStruct.SQLTableName = SQLAsset;
                                        DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                        DataToProtocolStruct.Update = false;
                                        EventPublish.DataToProtocols(DataToProtocolStruct);
                                    }

                                    DataMySQL.Clear();


                                }
                                // Types 10, 20, 30 and 40 are named from configuration column 4.
                                // Their order data is read on their own drive object, with no
                                // motor parameters.
                                if (ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "10" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "20" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "30" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "40")
                                {
                                    AssetRow[1] = configuration.Rows[i][4].ToString().Trim();
                                    AssetRow[6] = Deviceinfo[i][j].VectorType;
                                    ParameterStruct[] Parameter = new ParameterStruct[2];
                                    for (int m = 0; m < 2; m++)
                                    {
                                        Parameter[m].ParameterNo = asset[m, 0];
                                        Parameter[m].ParameterDataType = asset[m, 1];
                                        Parameter[m].ParameterIndex = 0;
                                        Parameter[m].InverterNo = System.Convert.ToInt32(DO[j]);

                                    }
                                    ReadWriteResult ReadWrite = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Parameter);


                                    string[] Answer1 = OrderNumber(ReadWrite.Readresult);//名称 物料编码 SN
                                    AssetRow[11] = Answer1[0];
                                    AssetRow[12] = Answer1[1];

                                    // NumberTemplate[j] is used whatever the type, and is "--"
                                    // when r2 is 0 and no stored row matches.
                                    AssetRow[13] = NumberTemplate[j];

                                    // Motor positions 14 to 17 are fixed '-' for this group.
                                    for (int m = 0; m < 4; m++)
                                    {
                                        AssetRow[14 + m] = "-";

                                    }


                                    bool HaveAssetdata = false;
                                    for (int m = 0; m < assetinfomysql.Rows.Count; m++)
                                    {
                                        if (assetinfomysql.Rows[m][1].ToString() == AssetRow[0].ToString() && assetinfomysql.Rows[m][2].ToString() == AssetRow[1].ToString())
                                        {
                                            if (System.Convert.ToInt32(Deviceinfo[i][0].r2) == 0)//等于0继续使用原来数据库中的SN 不等于0读取实际的SN
                                            {
                                                AssetRow[13] = assetinfomysql.Rows[m][14].ToString();//SN号
                                            }
                                            for (int j2 = 0; j2 < 18; j2++)
                                            {
                                                DataMySQL.Add(AssetRow[j2]);
                                            }
                                            for (int j2 = 0; j2 < DataMySQL.Count; j2++)
                                            {
                                                if (DataMySQL[j2] == null)
                                                {
                                                    DataMySQL[j2] = "-";
                                                }
                                            }
                                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                            DataToProtocolStruct.SQLname = SQLname;
                                            DataToProtocolStruct.SQLTableName = SQLAsset;
                                            DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                            DataToProtocolStruct.Update = true;
                                            DataToProtocolStruct.DeviceName = assetinfomysql.Rows[m][1].ToString();
                                            DataToProtocolStruct.InverterName = assetinfomysql.Rows[m][2].ToString();
                                            // The publish is skipped when the unit name taken from
                                            // column 4 is empty. The row is still treated as
                                            // found, so no insert follows.
                                            if (DataMySQL[1].ToString() != "")
                                            {
                                                EventPublish.DataToProtocols(DataToProtocolStruct);
                                            }

                                            HaveAssetdata = true;
                                            break;

                                        }
                                    }


                                    if (HaveAssetdata == false)
                                    {
                                        for (int j2 = 0; j2 < 18; j2++)
                                        {
                                            DataMySQL.Add(AssetRow[j2]);
                                        }
                                        for (int j2 = 0; j2 < DataMySQL.Count; j2++)
                                        {
                                            if (DataMySQL[j2] == null)
                                            {
                                                DataMySQL[j2] = "-";
                                            }
                                        }
                                        DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                        DataToProtocolStruct.SQLname = SQLname;
                                        DataToProtocolStruct.SQLTableName = SQLAsset;
                                        DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                        DataToProtocolStruct.Update = false;
                                        // On the insert path the same empty-name check suppresses
                                        // the publish entirely.
                                        if (DataMySQL[1].ToString() != "")
                                        {
                                            EventPublish.DataToProtocols(DataToProtocolStruct);
                                        }

                                    }
                                    DataMySQL.Clear();
                                }
                                // Type 41 uses a fixed type text and '-' for positions 12 to 17.
                                // Only a stored value, when r2 is 0, can replace position 13.
                                if (ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "41")
                                {
                                    AssetRow[1] = configuration.Rows[i][4].ToString().Trim();
                                    AssetRow[6] = Deviceinfo[i][j].VectorType;
                                    AssetRow[11] = "SINAMIVS GH150 BLMMV";
                                    for (int m = 0; m < 6; m++)
                                    {
                                        AssetRow[12 + m] = "-";

                                    }


                                    bool HaveAssetdata = false;
                                    for (int m = 0; m < assetinfomysql.Rows.Count; m++)
                                    {
                                        if (assetinfomysql.Rows[m][1].ToString() == AssetRow[0].ToString() && assetinfomysql.Rows[m][2].ToString() == AssetRow[1].ToString())
                                        {
                                            if (System.Convert.ToInt32(Deviceinfo[i][0].r2) == 0)//等于0继续使用原来数据库中的SN 不等于0读取实际的SN
                                            {
                                                AssetRow[13] = assetinfomysql.Rows[m][14].ToString();//SN号
                                            }
                                            for (int j2 = 0; j2 < 18; j2++)
                                            {
                                                DataMySQL.Add(AssetRow[j2]);
                                            }
                                            for (int j2 = 0; j2 < DataMySQL.Count; j2++)
                                            {
                                                if (DataMySQL[j2] == null)
                                                {
                                                    DataMySQL[j2] = "-";
                                                }
                                            }
                                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                            DataToProtocolStruct.SQLname = SQLname;
                                            DataToProtocolStruct.SQLTableName = SQLAsset;
                                            DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                            DataToProtocolStruct.Update = true;
                                            DataToProtocolStruct.DeviceName = assetinfomysql.Rows[m][1].ToString();
                                            DataToProtocolStruct.InverterName = assetinfomysql.Rows[m][2].ToString();
                                            if (DataMySQL[1].ToString() != "")
                                            {
                                                EventPublish.DataToProtocols(DataToProtocolStruct);
                                            }

                                            HaveAssetdata = true;
                                            break;

                                        }
                                    }


                                    if (HaveAssetdata == false)
                                    {
                                        for (int j2 = 0; j2 < 18; j2++)
                                        {
                                            DataMySQL.Add(AssetRow[j2]);
                                        }
                                        for (int j2 = 0; j2 < DataMySQL.Count; j2++)
                                        {
                                            if (DataMySQL[j2] == null)
                                            {
                                                DataMySQL[j2] = "-";
                                            }
                                        }
                                        DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                        DataToProtocolStruct.SQLname = SQLname;
                                        DataToProtocolStruct.SQLTableName = SQLAsset;
                                        DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                        DataToProtocolStruct.Update = false;
                                        if (DataMySQL[1].ToString() != "")
                                        {
                                            EventPublish.DataToProtocols(DataToProtocolStruct);
                                        }

                                    }
                                    DataMySQL.Clear();

                                }
                                // Motor unit types 11 to 16 and 18 read order data and motor data
                                // on their own drive object. Their names come from consecutive
                                // configuration columns starting at 5.
                                if (ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "12" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "11" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "13" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "16" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "14" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "15" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "18")
                                {
                                    AssetRow[6] = Deviceinfo[i][j].VectorType;
                                    string Identify = configuration.Rows[i][4].ToString().Trim();
                                    // The column depends on how many motor units came before, not
                                    // on j. Types 1 and 10 in front of the first motor unit do not
                                    // shift it.
                                    AssetRow[1] = configuration.Rows[i][Num + 5].ToString().Trim();
                                    Num++;
                                    ParameterStruct[] Parameter = new ParameterStruct[2];
                                    for (int m = 0; m < 2; m++)
                                    {
                                        Parameter[m].ParameterNo = asset[m, 0];
                                        Parameter[m].ParameterDataType = asset[m, 1];
                                        Parameter[m].ParameterIndex = 0;
                                        Parameter[m].InverterNo = System.Convert.ToInt32(DO[j]);
                                    }
                                    ReadWriteResult ReadWrite = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Parameter);


                                    string[] Answer1 = OrderNumber(ReadWrite.Readresult);//名称 物料编码 SN
                                    AssetRow[11] = Answer1[0];
                                    AssetRow[12] = Answer1[1];


                                    ParameterStruct[] ParameterInf2 = new ParameterStruct[asset.Length / 2 - 2];
                                    for (int m = 0; m < (asset.Length / 2 - 2); m++)
                                    {
                                        ParameterInf2[m].ParameterNo = asset[m + 2, 0];
                                        ParameterInf2[m].ParameterDataType = asset[m + 2, 1];
                                        ParameterInf2[m].ParameterIndex = 0;
                                        ParameterInf2[m].InverterNo = System.Convert.ToInt32(DO[j]);
                                    }
                                    ReadWrite = ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, ParameterInf2);
                                    string[] motorinfo = MotorData(ReadWrite.Readresult);
                                    AssetRow[13] = NumberTemplate[j];

                                    // Types 16, 13, 14 and 18 take the 18-value NumberSN reading
                                    // instead of NumberTemplate.
                                    if (ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "16" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "13" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "14" || ReadWriteResult1[0].Readresult[System.Convert.ToInt16(Numberlist[j])] == "18")
                                    {
                                        AssetRow[13] = NumberSN[j];
                                    }
                                    for (int m = 0; m < 4; m++)
                                    {
                                        AssetRow[14 + m] = motorinfo[m];
                                    }

                                    bool HaveAssetdata = false;
                                    for (int m1 = 0; m1 < assetinfomysql.Rows.Count; m1++)
                                    {
                                        if (assetinfomysql.Rows[m1][1].ToString() == AssetRow[0].ToString() && assetinfomysql.Rows[m1][2].ToString() == AssetRow[1].ToString())
                                        {
                                            if (System.Convert.ToInt32(Deviceinfo[i][0].r2) == 0)//等于0继续使用原来数据库中的SN 不等于0读取实际的SN
                                            {
                                                AssetRow[13] = assetinfomysql.Rows[m1][14].ToString();//SN号
                                            }
                                            for (int j2 = 0; j2 < 18; j2++)
                                            {
                                                DataMySQL.Add(AssetRow[j2]);
                                            }
                                            for (int j2 = 0; j2 < DataMySQL.Count; j2++)
                                            {
                                                if (DataMySQL[j2] == null)
                                                {
                                                    DataMySQL[j2] = "-";
                                                }
                                            }
                                            DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                            DataToProtocolStruct.SQLname = SQLname;
                                            DataToProtocolStruct.SQLTableName = SQLAsset;
                                            DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                            DataToProtocolStruct.Update = true;
                                            DataToProtocolStruct.DeviceName = assetinfomysql.Rows[m1][1].ToString();
                                            DataToProtocolStruct.InverterName = assetinfomysql.Rows[m1][2].ToString();
                                            // As for types 10 to 40, an empty unit name suppresses
                                            // the update while still preventing an insert.
                                            if (DataMySQL[1].ToString() != "")
                                            {
                                                EventPublish.DataToProtocols(DataToProtocolStruct);
                                            }

                                            HaveAssetdata = true;
                                            break;

                                        }
                                    }


                                    if (HaveAssetdata == false)
                                    {
                                        for (int j2 = 0; j2 < 18; j2++)
                                        {
                                            DataMySQL.Add(AssetRow[j2]);
                                        }
                                        for (int j2 = 0; j2 < DataMySQL.Count; j2++)
                                        {
                                            if (DataMySQL[j2] == null)
                                            {
                                                DataMySQL[j2] = "-";
                                            }
                                        }
                                        DataMySQL.Add(configuration.Rows[i][11].ToString().Trim());
                                        DataToProtocolStruct.SQLname = SQLname;
                                        DataToProtocolStruct.SQLTableName = SQLAsset;
                                        DataToProtocolStruct.DatatoMySQL = DataMySQL;
                                        DataToProtocolStruct.Update = false;
                                        if (DataMySQL[1].ToString() != "")
                                        {
                                            EventPublish.DataToProtocols(DataToProtocolStruct);
                                        }

                                    }
                                    DataMySQL.Clear();

                                }
                            }
                        }
                        // Numberlist is the only per-device list declared outside the loop, so it
                        // is cleared here for every device type.
                        Numberlist.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // The log entry holds the exception text, its stack trace and the method name.
                    // Nothing is rethrown.
                    logger.WriteLog(ex.ToString() + "----" + ex.StackTrace.ToString() + "AessettoMySQL");
                }

            }
        }
    }
}
