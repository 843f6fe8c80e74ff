/*
 * Reads fixed configuration values from drives over S7 and hands one row per drive to
 * DataToProtocols, flagged as an update when the inverter-parameter table already holds a row with
 * the same device and vector name, and as an insert otherwise. FixParameters loads that table
 * once, then walks each group of drives. For each group it first reads a preset result that the
 * whole group shares. For each drive it then picks a branch by VectorType, reads that type's fixed
 * parameter table and lays the values out in an ArrayList whose order is what gets handed on. Some
 * branches rescale columns with P505, P2000 or p306 first, and any exception stops the rest of the
 * pass and is logged.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using static InverterEdgeV32netcore.InverterEdgeV32;
using static InverterEdgeV32netcore.EventPublish;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {

        public partial class Program
        {
            /// <summary>
            /// Takes drives as a jagged array: the outer index is a group and the inner index is a
            /// drive in that group. The group's first drive decides how the shared preset is read,
            /// while each drive's own VectorType picks its branch. Every drive's Client and
            /// parameters[0].InverterNo are used, so each drive's parameters must hold at least one
            /// entry.
            /// </summary>
            public static void FixParameters(ThreadParameterStruct[][] Fixparameters)
            {
                // One request object is reused for every drive in every group. Each branch sets
                // the SQL name, the table name, the list and the Update flag on it before each
                // call, and the update paths also set DeviceName and InverterName. The catch block
                // reads whatever list it holds last.
                DataToProtocolStruct SQLParameterSQL = new DataToProtocolStruct();
                try
                {
                    // Read once before any drive is handled, so every match check below looks in
                    // this one table, comparing column 1 with DeviceName and column 2 with
                    // VectorName.
                    DataTable MySQLTable = MySQL.ReadDataFromSQL(SQLname, SQLInverterParameter);
                    for (int i = 0; i < Fixparameters.Count(); i++)
                    {

                        // One request per row of the two-column CUfixparameters table: Length
                        // counts cells, so Length / 2 is the row count, and 10 cells give 5
                        // requests. The array is only filled on the else path below.
                        MethodLibrary.ParameterStruct[] Parameter = new MethodLibrary.ParameterStruct[CUfixparameters.Length / 2];
                        // Empty groups are skipped as a whole, since the preset read needs the
                        // group's first drive.
                        if (Fixparameters[i].Count() != 0)
                        {
                            // Sinamicsreadpreset is filled by one of the two paths below, and
                            // every branch later reads its Readresult[0] and Readresult[1], so
                            // both elements must exist. Sinamicsparameterread only carries the raw
                            // single read.
                            MethodLibrary.ReadWriteResult Sinamicsreadpreset = new MethodLibrary.ReadWriteResult();
                            MethodLibrary.ReadWriteResult Sinamicsparameterread = new MethodLibrary.ReadWriteResult();
                            // Only the group's first drive is checked here. For G220 or S200 the
                            // preset result is built by hand; for any other first drive it is the
                            // CUfixparameters read, which then needs at least two rows.
                            if (Fixparameters[i][0].VectorType == "G220" || Fixparameters[i][0].VectorType == "S200")
                            {
                                // Two slots are made by hand because the single request below
                                // returns one value: slot 0 takes parameter 964 at index 2, and
                                // slot 1 is the fixed string "1".
                                Sinamicsreadpreset.Readresult = new string[2];
                                MethodLibrary.ParameterStruct[] Sinamicsreadpresetpara = new MethodLibrary.ParameterStruct[1];
                                Sinamicsreadpresetpara[0].InverterNo = 1;
                                Sinamicsreadpresetpara[0].ParameterDataType = "u16";
                                Sinamicsreadpresetpara[0].ParameterIndex = 2;
                                Sinamicsreadpresetpara[0].ParameterNo = "964";
                                // Inverter number 1 is fixed here instead of being taken from the
                                // drive, and only Readresult[0] of this read is kept.
                                Sinamicsparameterread = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][0].Client, Sinamicsreadpresetpara);
                                Sinamicsreadpreset.Readresult[0] = Sinamicsparameterread.Readresult[0];
                                Sinamicsreadpreset.Readresult[1] = "1";

                            }
                            else
                            {
                                // Each CU request uses the inverter number of the group's first
                                // drive and index 0. The result is used as it comes back, so its
                                // order follows the CUfixparameters rows.
                                for (int para = 0; para < CUfixparameters.Length / 2; para++)
                                {
                                    Parameter[para].InverterNo = Fixparameters[i][0].parameters[0].InverterNo;
                                    Parameter[para].ParameterNo = CUfixparameters[para, 0];
                                    Parameter[para].ParameterDataType = CUfixparameters[para, 1];
                                    Parameter[para].ParameterIndex = 0;

                                }
                                Sinamicsreadpreset = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][0].Client, Parameter);
                            }
                            // Each drive gets a fresh list that starts with three header entries.
                            // The VectorType tests below are separate ifs, but their strings never
                            // overlap, so at most one branch runs per drive. A type outside all of
                            // them sends nothing for that drive.
                            for (int j = 0; j < Fixparameters[i].Count(); j++)
                            {
                                // Holds one merged value per MMfixparameters row. Indexes 0 to N-1
                                // line up with the table rows even though two separate reads fill
                                // them.
                                MethodLibrary.ParameterStruct[] parameter = new MethodLibrary.ParameterStruct[MMfixparameters.Length / 2];
                                MethodLibrary.ParameterStruct[] S200parameter = new MethodLibrary.ParameterStruct[S200MMfixparameters.Length / 2];
                                // Reassigned to the request array of each read; both the MM branch
                                // and the S200 branch use it.
                                MethodLibrary.ParameterStruct[] parameters;
                                // 使用ArrayList来装数据库的数据
                                ArrayList list = new ArrayList();
                                // Reused for the MM branch's first and second reads and for the
                                // S200 read.
                                MethodLibrary.ReadWriteResult MMreadresult = new MethodLibrary.ReadWriteResult();
                                list.Add(Fixparameters[i][j].DeviceName);
                                list.Add(Fixparameters[i][j].VectorName);
                                // The date is formatted with InvariantCulture as a four-digit
                                // year, month and day joined by slashes, from the local clock.
                                list.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                                // These eight types share one layout built from MMfixparameters,
                                // with a two-read split chosen by p1300. G220 also took the
                                // hand-built preset above if it was the group's first drive.
                                if (Fixparameters[i][j].VectorType == "S120MM" || Fixparameters[i][j].VectorType == "G120" || Fixparameters[i][j].VectorType == "G150MM" || Fixparameters[i][j].VectorType == "G130MM" || Fixparameters[i][j].VectorType == "GL150MM" || Fixparameters[i][j].VectorType == "GM150MM" || Fixparameters[i][j].VectorType == "V90MM" || Fixparameters[i][j].VectorType == "G220")
                                {
                                    // p1300 is read as i16 from this drive's inverter, and its
                                    // value picks the read split below.
                                    MethodLibrary.ParameterStruct[] p1300Parameter = new MethodLibrary.ParameterStruct[1];
                                    p1300Parameter[0].ParameterNo = "1300";
                                    p1300Parameter[0].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    p1300Parameter[0].ParameterDataType = "i16";
                                    p1300Parameter[0].ParameterIndex = 0;
                                    MethodLibrary.ReadWriteResult p1300Result = new MethodLibrary.ReadWriteResult();
                                    p1300Result = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, p1300Parameter);
                                    MethodLibrary.ParameterStruct[] p306Parameter = new MethodLibrary.ParameterStruct[1];
                                    MethodLibrary.ReadWriteResult p306Result = new MethodLibrary.ReadWriteResult();
                                    // G220 skips the p306 read. Its fixed "1" makes the later
                                    // multiplication of list[13] and list[14] keep their numeric
                                    // value.
                                    if (Fixparameters[i][j].VectorType == "G220")
                                    {
                                        p306Result.Readresult = new string[1];
                                        p306Result.Readresult[0] = "1";
                                    }
                                    else
                                    {
                                        p306Parameter[0].ParameterDataType = "u16";
                                        p306Parameter[0].ParameterNo = "306";
                                        p306Parameter[0].ParameterIndex = 0;
                                        p306Parameter[0].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                        p306Result = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, p306Parameter);
                                    }

                                    // firstReadCount is how many leading table rows the first read
                                    // covers, and secondReadStart is where the second read
                                    // resumes. In the three-phase split rows 0 to 12 are read,
                                    // rows 13 to 16 get "0.1", and row 17 onward is read. In the
                                    // other split rows 0 to 15 and then 16 onward are read, so no
                                    // row is skipped.
                                    int firstReadCount = 0;
                                    int secondReadStart = 0;
                                    // p1300 is parsed as Int16 with the current culture, so 19
                                    // gives the three-phase split and 20 or more gives the other
                                    // one. A non-numeric result throws, and the catch then ends
                                    // the whole pass.
                                    bool threePhase = false;
                                    //判断单相还是三相
                                    if (Convert.ToInt16(p1300Result.Readresult[0]) < 20)
                                    {
                                        //三相
                                        firstReadCount = 13;
                                        secondReadStart = 17;
                                        threePhase = true;
                                    }
                                    else
                                    {
                                        //单相
                                        firstReadCount = 16;
                                        secondReadStart = 16;
                                        threePhase = false;
                                    }
                                    // The first request array covers rows 0 to firstReadCount - 1
                                    // of MMfixparameters, each at index 0 on this drive's
                                    // inverter.
                                    parameters = new MethodLibrary.ParameterStruct[firstReadCount];

                                    for (int para = 0; para < firstReadCount; para++)
                                    {
                                        parameters[para].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                        parameters[para].ParameterNo = MMfixparameters[para, 0];
                                        parameters[para].ParameterDataType = MMfixparameters[para, 1];
                                        parameters[para].ParameterIndex = 0;
                                    }
                                    // Results are taken by position: Readresult[k] is used as the
                                    // value of request k. The success flag is not looked at.
                                    MMreadresult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, parameters);
                                    for (int k = 0; k < firstReadCount; k++)
                                    {
                                        // Only the inverter number, parameter number and value are
                                        // copied into the merged array; the data type and index
                                        // stay at their defaults.
                                        parameter[k].InverterNo = parameters[k].InverterNo;
                                        parameter[k].ParameterNo = parameters[k].ParameterNo;
                                        parameter[k].ParameterValue = MMreadresult.Readresult[k];

                                    }
                                    // Only the three-phase split reaches this block. It pads 16 -
                                    // 13 = 3 entries, parameter[13], [14] and [15], with "0.1"
                                    // because those rows are never read.
                                    if (firstReadCount < 16)
                                    {
                                        for (int pad = 0; pad < 16 - firstReadCount; pad++)
                                        {
                                            parameter[firstReadCount + pad].ParameterValue = "0.1";
                                        }
                                    }

                                    // The second read covers entries secondReadStart to N-1 of the MM table,
                                    // where N is the row count. With N = 25 and the three-phase
                                    // split, that is 25 - 17 = 8 entries.
                                    parameters = new MethodLibrary.ParameterStruct[MMfixparameters.Length / 2 - secondReadStart];
                                    MMreadresult = new MethodLibrary.ReadWriteResult();
                                   
                                        // Row 16 is also skipped by the three-phase split, where
                                        // secondReadStart is 17, so it gets the same "0.1". In the
                                        // other split the second read fills it. Either way
                                        // MMfixparameters must have at least 17 rows.
                                        if (threePhase == true)
                                        {
                                            parameter[16].ParameterValue = "0.1";
                                        }
                                    
                                    // The second request array is zero-based, so table row para
                                    // goes to slot para - secondReadStart. In the three-phase
                                    // split, row 17 lands in slot 0.
                                    for (int para = secondReadStart; para < MMfixparameters.Length / 2; para++)
                                    {
                                        parameters[para - secondReadStart].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                        parameters[para - secondReadStart].ParameterNo = MMfixparameters[para, 0];
                                        parameters[para - secondReadStart].ParameterDataType = MMfixparameters[para, 1];
                                        parameters[para - secondReadStart].ParameterIndex = 0;
                                    }
                                    MMreadresult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, parameters);
                                    // Values are put back at their table row index. After this
                                    // every entry of parameter holds either a read value or "0.1".
                                    for (int k = secondReadStart; k < MMfixparameters.Length / 2; k++)
                                    {
                                        parameter[k].InverterNo = parameters[k - secondReadStart].InverterNo;
                                        parameter[k].ParameterNo = parameters[k - secondReadStart].ParameterNo;
                                        parameter[k].ParameterValue = MMreadresult.Readresult[k - secondReadStart];
                                    }
                                    //添加readresult到list中，并上传
                                    list.Add(parameter[0].ParameterValue);
                                    // The list now runs: 0 device name, 1 vector name, 2 date, 3
                                    // and 4 rows 0 and 1, 5 preset element 0. Rows 2 to N-1 follow
                                    // at list index row + 4, and preset element 1 comes last,
                                    // making N + 5 entries. So list[12] is row 8, list[13] and
                                    // [14] are rows 9 and 10, and list[15] to [20] are rows 11 to
                                    // 16.
                                    list.Add(parameter[1].ParameterValue);
                                    list.Add(Sinamicsreadpreset.Readresult[0]);
                                    // For G120 and G220, rows 2 and 3 are overwritten with "0"
                                    // after being read, so list[6] and list[7] carry "0".
                                    if (Fixparameters[i][j].VectorType == "G120" || Fixparameters[i][j].VectorType == "G220")
                                    {
                                        parameter[2].ParameterValue = "0";
                                        parameter[3].ParameterValue = "0";
                                    }
                                    // This loop and the two adds after it append rows 2 to N-1 in
                                    // order. The last two rows are named separately but land right
                                    // after the loop's last entry.
                                    for (int sqllist = 2; sqllist < MMfixparameters.Length / 2 - 2; sqllist++)
                                    {
                                        list.Add(parameter[sqllist].ParameterValue);
                                    }
                                    list.Add(parameter[MMfixparameters.Length / 2 - 2].ParameterValue);
                                    list.Add(parameter[MMfixparameters.Length / 2 - 1].ParameterValue);
                                    list.Add(Sinamicsreadpreset.Readresult[1]);
                                    //判断数据库有无该设备，无则写入，有则更新

                                    Boolean Exitor = false;
                                    // A drive matches an existing row on column 1 = device name
                                    // and column 2 = vector name. The first matching row triggers
                                    // the one update call.
                                    for (int Sqllistmaxrow = 0; Sqllistmaxrow < MySQLTable.Rows.Count; Sqllistmaxrow++)
                                    {
                                        // Cell values are compared as exact strings after
                                        // ToString, so a difference in case or spacing counts as a
                                        // different drive.
                                        if (MySQLTable.Rows[Sqllistmaxrow][1].ToString() == Fixparameters[i][j].DeviceName && MySQLTable.Rows[Sqllistmaxrow][2].ToString() == Fixparameters[i][j].VectorName)
                                        {
                                            SQLParameterSQL.SQLname = SQLname;
                                            SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                            // When the drive's P505 is "2", seven columns are each
                                            // multiplied by one P2000 entry and divided by 100,
                                            // then formatted with two decimals. For example,
                                            // list[15] "50" with P2000[0] "1500" gives 50 * 1500 /
                                            // 100 = 750, written "750.00". In the three-phase
                                            // split, list[17] is the "0.1" pad, so P2000[4] "3000"
                                            // makes it "3.00". P2000 needs at least five entries.
                                            if (Fixparameters[i][j].P505 == "2")
                                            {
                                                // Convert.ToSingle and ToString("0.00") here use the
                                                // current culture, while the SM150MM branch parses
                                                // with InvariantCulture.
                                                list[12] = (Convert.ToSingle(list[12]) * Convert.ToSingle(Fixparameters[i][j].P2000[2]) / 100).ToString("0.00");
                                                list[15] = (Convert.ToSingle(list[15]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                                list[16] = (Convert.ToSingle(list[16]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                                list[17] = (Convert.ToSingle(list[17]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                                list[18] = (Convert.ToSingle(list[18]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                                list[19] = (Convert.ToSingle(list[19]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                                list[20] = (Convert.ToSingle(list[20]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                                SQLParameterSQL.DatatoMySQL = list;
                                            }
                                            else
                                            {
                                                SQLParameterSQL.DatatoMySQL = list;
                                            }
                                            // Only the update path sets DeviceName and
                                            // InverterName. They are taken from this drive, so
                                            // they identify the matched row key.
                                            SQLParameterSQL.Update = true;
                                            SQLParameterSQL.DeviceName = Fixparameters[i][j].DeviceName;
                                            SQLParameterSQL.InverterName = Fixparameters[i][j].VectorName;

                                            // list[13] and list[14], rows 9 and 10, are multiplied
                                            // by the p306 value parsed as Int16. For example,
                                            // "12.5" with p306 "2" gives "25". The plain ToString
                                            // drops any two-decimal format. This happens after
                                            // DatatoMySQL is set but before DataToProtocols runs.
                                            list[13] = (Convert.ToSingle(list[13]) * Convert.ToInt16(p306Result.Readresult[0])).ToString();
                                            list[14] = (Convert.ToSingle(list[14]) * Convert.ToInt16(p306Result.Readresult[0])).ToString();

                                            // The update reaches every row with this key, so
                                            // the first match is enough and nothing is scaled twice.
                                            DataToProtocols(SQLParameterSQL);
                                            Exitor = true;
                                            break;
                                        }
                                    }
                                    // No row matched, so the same P505 scaling and p306
                                    // multiplication run in the same order as on the update path,
                                    // and the list goes out with Update false.
                                    if (!Exitor)
                                    {
                                        SQLParameterSQL.SQLname = SQLname;
                                        SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                        if (Fixparameters[i][j].P505 == "2")
                                        {
                                            list[12] = (Convert.ToSingle(list[12]) * Convert.ToSingle(Fixparameters[i][j].P2000[2]) / 100).ToString("0.00");
                                            list[15] = (Convert.ToSingle(list[15]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                            list[16] = (Convert.ToSingle(list[16]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                            list[17] = (Convert.ToSingle(list[17]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                            list[18] = (Convert.ToSingle(list[18]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                            list[19] = (Convert.ToSingle(list[19]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                            list[20] = (Convert.ToSingle(list[20]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                            SQLParameterSQL.DatatoMySQL = list;
                                        }
                                        else
                                        {
                                            SQLParameterSQL.DatatoMySQL = list;
                                        }
                                          

                                        // A p306 result that is not a whole number fitting Int16
                                        // throws here and ends the pass.
                                        list[13] = (Convert.ToSingle(list[13]) * Convert.ToInt16(p306Result.Readresult[0])).ToString();
                                        list[14] = (Convert.ToSingle(list[14]) * Convert.ToInt16(p306Result.Readresult[0])).ToString();

                                        SQLParameterSQL.Update = false;
                                        DataToProtocols(SQLParameterSQL);
                                    }
                                    list.Clear();
                                }
                                // Reads every row of SL150MMfixparameters in one request, then
                                // reads 1641 and 390 as floats to build one derived value. Nothing
                                // is rescaled by P505 in this branch.
                                if (Fixparameters[i][j].VectorType == "SL150MM")
                                {
                                    MethodLibrary.ParameterStruct[] SL150MMparameter = new MethodLibrary.ParameterStruct[SL150MMfixparameters.Length / 2];
                                    MethodLibrary.ReadWriteResult SL150MMread;
                                    for (int SL150MMP = 0; SL150MMP < SL150MMfixparameters.Length / 2; SL150MMP++)
                                    {
                                        SL150MMparameter[SL150MMP].ParameterDataType = SL150MMfixparameters[SL150MMP, 1];
                                        SL150MMparameter[SL150MMP].ParameterIndex = 0;
                                        SL150MMparameter[SL150MMP].ParameterNo = SL150MMfixparameters[SL150MMP, 0];
                                        SL150MMparameter[SL150MMP].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    }
                                    SL150MMread = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, SL150MMparameter);

                                    // Both requests use index 0 on this drive's inverter; only
                                    // their parameter numbers differ.
                                    MethodLibrary.ParameterStruct[] THsensorpara = new MethodLibrary.ParameterStruct[2];
                                    for (int SL150MMP = 0; SL150MMP < 2; SL150MMP++)
                                    {
                                        THsensorpara[SL150MMP].ParameterIndex = 0;
                                        THsensorpara[SL150MMP].ParameterDataType = "float";
                                        THsensorpara[SL150MMP].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    }
                                    THsensorpara[0].ParameterNo = "1641";
                                    THsensorpara[1].ParameterNo = "390";
                                    MethodLibrary.ReadWriteResult THsensor = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, THsensorpara);
                                    // PC_HEATSINKC is the 1641 value times the 390 value divided
                                    // by 100, with two decimals, so 50 and 80 give "40.00". When
                                    // this read fails, "0" takes its place and the rest of the row
                                    // is still sent.
                                    if (THsensor.success)
                                    {
                                        string PC_HEATSINKC = (Convert.ToSingle(THsensor.Readresult[0]) * Convert.ToSingle(THsensor.Readresult[1]) / 100).ToString("0.00");
                                        list.Add(PC_HEATSINKC);
                                    }
                                    else
                                    {
                                        list.Add("0");
                                    }
                                    // After the three header entries the list runs: 3 the derived
                                    // value, 4 "0", 5 preset element 1, 6 and 7 rows 0 and 1, 8
                                    // and 9 "0". Then come rows 2 to M-2, a "0", row M-1 and
                                    // preset element 0 last, where M is the SL150MM row count. The
                                    // two preset elements sit in the opposite places from the MM
                                    // branch.
                                    list.Add("0");
                                    list.Add(Sinamicsreadpreset.Readresult[1]);
                                    list.Add(SL150MMread.Readresult[0]);
                                    list.Add(SL150MMread.Readresult[1]);
                                    list.Add("0");
                                    list.Add("0");
                                    // The bound M - 3 with offset 2 covers rows 2 to M-2. For M =
                                    // 10 that adds rows 2 to 8, and row 9 follows after the extra
                                    // "0".
                                    for (int SL150MMP = 0; SL150MMP < SL150MMfixparameters.Length / 2 - 3; SL150MMP++)
                                    {
                                        list.Add(SL150MMread.Readresult[SL150MMP + 2]);
                                    }
                                    list.Add("0");
                                    list.Add(SL150MMread.Readresult[SL150MMfixparameters.Length / 2 - 1]);
                                    list.Add(Sinamicsreadpreset.Readresult[0]);

                                    //判断数据库有无该设备，无则写入，有则更新

                                    Boolean Exitor = false;
                                    // This loop has no break, so each row whose columns 1 and 2
                                    // match sends its own update call with the same list.
                                    for (int Sqllistmaxrow = 0; Sqllistmaxrow < MySQLTable.Rows.Count; Sqllistmaxrow++)
                                    {
                                        if (MySQLTable.Rows[Sqllistmaxrow][1].ToString() == Fixparameters[i][j].DeviceName && MySQLTable.Rows[Sqllistmaxrow][2].ToString() == Fixparameters[i][j].VectorName)
                                        {
                                            SQLParameterSQL.SQLname = SQLname;
                                            SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                            SQLParameterSQL.DatatoMySQL = list;
                                            SQLParameterSQL.Update = true;
                                            SQLParameterSQL.DeviceName = Fixparameters[i][j].DeviceName;
                                            SQLParameterSQL.InverterName = Fixparameters[i][j].VectorName;

                                            DataToProtocols(SQLParameterSQL);
                                            Exitor = true;
                                        }
                                    }
                                    // The insert goes out only when no row matched during the
                                    // whole loop above.
                                    if (!Exitor)
                                    {
                                        SQLParameterSQL.SQLname = SQLname;
                                        SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                        SQLParameterSQL.DatatoMySQL = list;
                                        SQLParameterSQL.Update = false;
                                        DataToProtocols(SQLParameterSQL);
                                    }
                                    list.Clear();
                                }
                                // Reads one request per SM150MMfixparameters row and builds a
                                // layout like the SL150MM one, but without the derived heatsink
                                // value. It always applies the P2000 scaling.
                                if (Fixparameters[i][j].VectorType == "SM150MM")
                                {
                                    MethodLibrary.ParameterStruct[] SL150MMparameter = new MethodLibrary.ParameterStruct[SM150MMfixparameters.Length / 2];
                                    MethodLibrary.ReadWriteResult SL150MMread;
                                    for (int SM150MMP = 0; SM150MMP < SM150MMfixparameters.Length / 2; SM150MMP++)
                                    {
                                        SL150MMparameter[SM150MMP].ParameterDataType = SL150MMfixparameters[SM150MMP, 1];
                                        SL150MMparameter[SM150MMP].ParameterIndex = 0;
                                        SL150MMparameter[SM150MMP].ParameterNo = SL150MMfixparameters[SM150MMP, 0];
                                        SL150MMparameter[SM150MMP].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    }
                                    SL150MMread = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, SL150MMparameter);
                                    // The list after the header runs: 3 and 4 rows 0 and 1, 5
                                    // preset element 1, 6 and 7 rows 2 and 3, 8 and 9 "0", then
                                    // row 4 onward from index 10. So list[12] is row 6, [15] and
                                    // [16] are rows 9 and 10, [17] and [18] are rows 11 and 12,
                                    // and [19] and [20] are rows 13 and 14.
                                    list.Add(SL150MMread.Readresult[0]);
                                    list.Add(SL150MMread.Readresult[1]);
                                    list.Add(Sinamicsreadpreset.Readresult[1]);
                                    list.Add(SL150MMread.Readresult[2]);
                                    list.Add(SL150MMread.Readresult[3]);
                                    list.Add("0");
                                    list.Add("0");
                                    // The bound M - 5 with offset 4 covers rows 4 to M-2, leaving
                                    // row M-1 for the end of the list.
                                    for (int SL150MMP = 0; SL150MMP < SM150MMfixparameters.Length / 2 - 5; SL150MMP++)
                                    {
                                        list.Add(SL150MMread.Readresult[SL150MMP + 4]);
                                    }
                                    // Scaling here does not depend on P505 and parses with
                                    // InvariantCulture. It runs before the last three entries are
                                    // added, so the list then holds 10 + (M - 5) entries. List
                                    // index 20 exists only when M is at least 16; a smaller table
                                    // throws and ends the pass.
                                    list[12] = (Convert.ToSingle(list[12],System.Globalization.CultureInfo.InvariantCulture) * Convert.ToSingle(Fixparameters[i][j].P2000[2],System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00");
                                    list[15] = (Convert.ToSingle(list[15], System.Globalization.CultureInfo.InvariantCulture) * Convert.ToSingle(Fixparameters[i][j].P2000[0], System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00");
                                    list[16] = (Convert.ToSingle(list[16], System.Globalization.CultureInfo.InvariantCulture) * Convert.ToSingle(Fixparameters[i][j].P2000[0], System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00");
                                    list[17] = (Convert.ToSingle(list[17], System.Globalization.CultureInfo.InvariantCulture) * Convert.ToSingle(Fixparameters[i][j].P2000[4], System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00");
                                    list[18] = (Convert.ToSingle(list[18], System.Globalization.CultureInfo.InvariantCulture) * Convert.ToSingle(Fixparameters[i][j].P2000[4], System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00");
                                    list[19] = (Convert.ToSingle(list[19], System.Globalization.CultureInfo.InvariantCulture) * Convert.ToSingle(Fixparameters[i][j].P2000[3], System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00");
                                    list[20] = (Convert.ToSingle(list[20], System.Globalization.CultureInfo.InvariantCulture) * Convert.ToSingle(Fixparameters[i][j].P2000[3], System.Globalization.CultureInfo.InvariantCulture) / 100).ToString("0.00");
                                    // The tail is a "0", row M-1 and preset element 0, which also
                                    // gives this branch a different length from the MM layout.
                                    list.Add("0");
                                    list.Add(SL150MMread.Readresult[SM150MMfixparameters.Length / 2 - 1]);
                                    list.Add(Sinamicsreadpreset.Readresult[0]);

                                    //判断数据库有无该设备，无则写入，有则更新

                                    Boolean Exitor = false;
                                    // No break here either, so each matching row sends its own
                                    // update call.
                                    for (int Sqllistmaxrow = 0; Sqllistmaxrow < MySQLTable.Rows.Count; Sqllistmaxrow++)
                                    {
                                        if (MySQLTable.Rows[Sqllistmaxrow][1].ToString() == Fixparameters[i][j].DeviceName && MySQLTable.Rows[Sqllistmaxrow][2].ToString() == Fixparameters[i][j].VectorName)
                                        {
                                            SQLParameterSQL.SQLname = SQLname;
                                            SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                            SQLParameterSQL.DatatoMySQL = list;
                                            SQLParameterSQL.Update = true;
                                            SQLParameterSQL.DeviceName = Fixparameters[i][j].DeviceName;
                                            SQLParameterSQL.InverterName = Fixparameters[i][j].VectorName;

                                            DataToProtocols(SQLParameterSQL);
                                            Exitor = true;
                                        }
                                    }
                                    if (!Exitor)
                                    {
                                        SQLParameterSQL.SQLname = SQLname;
                                        SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                        SQLParameterSQL.DatatoMySQL = list;
                                        SQLParameterSQL.Update = false;
                                        DataToProtocols(SQLParameterSQL);
                                    }
                                    list.Clear();
                                }
                                // Reads every GH150MMfixparameters row and builds its list with no
                                // rescaling. List entries 3 and 4 are the fixed strings "500" and
                                // "2000", not read values.
                                if (Fixparameters[i][j].VectorType == "GH150MM")
                                {
                                    MethodLibrary.ParameterStruct[] GH150MMparameter = new MethodLibrary.ParameterStruct[GH150MMfixparameters.Length / 2];
                                    MethodLibrary.ReadWriteResult GH150MMread;
                                    for (int GH150MMP = 0; GH150MMP < GH150MMfixparameters.Length / 2; GH150MMP++)
                                    {
                                        GH150MMparameter[GH150MMP].ParameterDataType = GH150MMfixparameters[GH150MMP, 1];
                                        GH150MMparameter[GH150MMP].ParameterIndex = 0;
                                        GH150MMparameter[GH150MMP].ParameterNo = GH150MMfixparameters[GH150MMP, 0];
                                        GH150MMparameter[GH150MMP].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    }
                                    GH150MMread = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, GH150MMparameter);
                                    list.Add("500");
                                    list.Add("2000");
                                    // After the two fixed strings come preset element 1, rows 0
                                    // and 1, three "0" entries, rows 2 to M-2 from index 11, a
                                    // "0", row M-1, and preset element 0 last.
                                    list.Add(Sinamicsreadpreset.Readresult[1]);
                                    list.Add(GH150MMread.Readresult[0]);
                                    list.Add(GH150MMread.Readresult[1]);
                                    list.Add("0");
                                    list.Add("0");
                                    list.Add("0");
                                    for (int GH150MMP = 0; GH150MMP < GH150MMfixparameters.Length / 2 - 3; GH150MMP++)
                                    {
                                        list.Add(GH150MMread.Readresult[GH150MMP + 2]);
                                    }
                                    list.Add("0");
                                    list.Add(GH150MMread.Readresult[GH150MMfixparameters.Length / 2 - 1]);
                                    list.Add(Sinamicsreadpreset.Readresult[0]);

                                    //判断数据库有无该设备，无则写入，有则更新

                                    Boolean Exitor = false;
                                    // No break, so each matching row triggers its own update call.
                                    for (int Sqllistmaxrow = 0; Sqllistmaxrow < MySQLTable.Rows.Count; Sqllistmaxrow++)
                                    {
                                        if (MySQLTable.Rows[Sqllistmaxrow][1].ToString() == Fixparameters[i][j].DeviceName && MySQLTable.Rows[Sqllistmaxrow][2].ToString() == Fixparameters[i][j].VectorName)
                                        {
                                            SQLParameterSQL.SQLname = SQLname;
                                            SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                            SQLParameterSQL.DatatoMySQL = list;
                                            SQLParameterSQL.Update = true;
                                            SQLParameterSQL.DeviceName = Fixparameters[i][j].DeviceName;
                                            SQLParameterSQL.InverterName = Fixparameters[i][j].VectorName;

                                            DataToProtocols(SQLParameterSQL);
                                            Exitor = true;
                                        }
                                    }
                                    if (!Exitor)
                                    {
                                        SQLParameterSQL.SQLname = SQLname;
                                        SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                        SQLParameterSQL.DatatoMySQL = list;
                                        SQLParameterSQL.Update = false;
                                        DataToProtocols(SQLParameterSQL);
                                    }
                                    list.Clear();
                                }

                                // Reads DCMfixparameters and sends a row only when the read
                                // reports success. Several columns are products of two read
                                // values.
                                if (Fixparameters[i][j].VectorType == "DCM")
                                {
                                    MethodLibrary.ParameterStruct[] DCMparameter = new MethodLibrary.ParameterStruct[DCMfixparameters.Length / 2];
                                    MethodLibrary.ReadWriteResult DCMread;
                                    for (int DCMP = 0; DCMP < DCMfixparameters.Length / 2; DCMP++)
                                    {
                                        DCMparameter[DCMP].ParameterDataType = DCMfixparameters[DCMP, 1];

                                        // Row 5 of DCMfixparameters is read at index 1; every
                                        // other row is read at index 0.
                                        if (DCMP == 5)
                                        {
                                            DCMparameter[DCMP].ParameterIndex = 1;
                                        }
                                        else
                                        {
                                            DCMparameter[DCMP].ParameterIndex = 0;
                                        }
                                        DCMparameter[DCMP].ParameterNo = DCMfixparameters[DCMP, 0];
                                        DCMparameter[DCMP].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    }
                                    DCMread = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, DCMparameter);
                                    // On a failed read nothing is sent for this drive in this
                                    // pass, and no update or insert happens.
                                    if (DCMread.success)
                                    {
                                        // Entries 3 and 4 are rows 0 and 1 times row 13, and
                                        // entries 19 and 20 are rows 9 and 10 times row 12, so
                                        // "2.5" times "4" gives "10". The products use the default
                                        // ToString, and the read must return at least 14 values.
                                        list.Add((Convert.ToSingle(DCMread.Readresult[0].ToString()) * Convert.ToSingle(DCMread.Readresult[13].ToString())).ToString());
                                        list.Add((Convert.ToSingle(DCMread.Readresult[1].ToString()) * Convert.ToSingle(DCMread.Readresult[13].ToString())).ToString());
                                        // Preset element 0 sits at index 5 and element 1 at the
                                        // end, index 26, as in the MM and S200 layouts, for 27
                                        // entries in all.
                                        list.Add(Sinamicsreadpreset.Readresult[0].ToString());
                                        list.Add(DCMread.Readresult[2].ToString());
                                        list.Add(DCMread.Readresult[3].ToString());
                                        list.Add("0");
                                        list.Add("0");
                                        list.Add("0");
                                        list.Add(DCMread.Readresult[4].ToString());
                                        list.Add(DCMread.Readresult[5].ToString());
                                        list.Add(DCMread.Readresult[6].ToString());
                                        list.Add("0");
                                        list.Add(DCMread.Readresult[7].ToString());
                                        list.Add(DCMread.Readresult[8].ToString());
                                        list.Add("0");
                                        list.Add("0");
                                        list.Add((Convert.ToSingle(DCMread.Readresult[9].ToString()) * Convert.ToSingle(DCMread.Readresult[12].ToString())).ToString());
                                        list.Add((Convert.ToSingle(DCMread.Readresult[10].ToString()) * Convert.ToSingle(DCMread.Readresult[12].ToString())).ToString());
                                        list.Add(DCMread.Readresult[11].ToString());
                                        list.Add(DCMread.Readresult[12].ToString());
                                        list.Add("0");
                                        list.Add("0");
                                        list.Add(DCMread.Readresult[13].ToString());
                                        list.Add(Sinamicsreadpreset.Readresult[1].ToString());
                                    
                                        //判断数据库有无该设备，无则写入，有则更新

                                        Boolean Exitor = false;
                                        // No break, so each matching row sends its own update call
                                        // with the same list.
                                        for (int Sqllistmaxrow = 0; Sqllistmaxrow < MySQLTable.Rows.Count; Sqllistmaxrow++)
                                        {
                                            if (MySQLTable.Rows[Sqllistmaxrow][1].ToString() == Fixparameters[i][j].DeviceName && MySQLTable.Rows[Sqllistmaxrow][2].ToString() == Fixparameters[i][j].VectorName)
                                            {
                                                SQLParameterSQL.SQLname = SQLname;
                                                SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                                SQLParameterSQL.DatatoMySQL = list;
                                                SQLParameterSQL.Update = true;
                                                SQLParameterSQL.DeviceName = Fixparameters[i][j].DeviceName;
                                                SQLParameterSQL.InverterName = Fixparameters[i][j].VectorName;

                                                DataToProtocols(SQLParameterSQL);
                                                Exitor = true;
                                            }
                                        }
                                        if (!Exitor)
                                        {
                                            SQLParameterSQL.SQLname = SQLname;
                                            SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                            SQLParameterSQL.DatatoMySQL = list;
                                            SQLParameterSQL.Update = false;
                                            DataToProtocols(SQLParameterSQL);
                                        }
                                        list.Clear();
                                    }
                                }
                                // Reads S200MMfixparameters in one request and places the values
                                // between fixed "0" entries. It uses the same P505 scaling and
                                // break-on-first-match pattern as the MM branch.
                                if (Fixparameters[i][j].VectorType == "S200")
                                {
                                    MethodLibrary.ParameterStruct[] S200Sinamicsreadpreset = new MethodLibrary.ParameterStruct[1];
                                    //S200没有预设值源，从结果可以看出来
                                    MethodLibrary.ReadWriteResult S200Sinamicsreadpreset1 = new MethodLibrary.ReadWriteResult();
                                    // The fixed "1" is the multiplier for list[13] and list[14]
                                    // below, so those two keep their numeric value.
                                    S200Sinamicsreadpreset1.Readresult = new string[1];
                                    S200Sinamicsreadpreset1.Readresult[0] = "1";

                                    // One request per S200MMfixparameters row at index 0. The
                                    // layout below reads Readresult[0] to [12], so the table needs
                                    // at least 13 rows.
                                    parameters = new MethodLibrary.ParameterStruct[S200MMfixparameters.Length / 2];
                                    for (int para = 0; para < S200MMfixparameters.Length / 2; para++)
                                    {
                                        parameters[para].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                        parameters[para].ParameterNo = S200MMfixparameters[para, 0];
                                        parameters[para].ParameterDataType = S200MMfixparameters[para, 1];
                                        parameters[para].ParameterIndex = 0;
                                    }
                                    MMreadresult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, parameters);
                                    // The list after the header runs: 3 and 4 rows 0 and 1, 5
                                    // preset element 0, 6 and 7 "0", 8 to 10 rows 2 to 4, 11 and
                                    // 12 "0", 13 row 5, 14 "0", 15 and 16 rows 6 and 7. Then come
                                    // 17 and 18 "0", 19 to 22 rows 8 to 11, 23 and 24 "0", 25 row
                                    // 12, and 26 preset element 1.
                                    list.Add(MMreadresult.Readresult[0].ToString());
                                    list.Add(MMreadresult.Readresult[1].ToString());
                                    list.Add(Sinamicsreadpreset.Readresult[0]);
                                    list.Add("0");
                                    list.Add("0");
                                    list.Add(MMreadresult.Readresult[2].ToString());
                                    list.Add(MMreadresult.Readresult[3].ToString());
                                    list.Add(MMreadresult.Readresult[4].ToString());
                                    list.Add("0");
                                    list.Add("0");
                                    list.Add(MMreadresult.Readresult[5].ToString());
                                    list.Add("0");
                                    list.Add(MMreadresult.Readresult[6].ToString());
                                    list.Add(MMreadresult.Readresult[7].ToString());
                                    list.Add("0");
                                    list.Add("0");
                                    list.Add(MMreadresult.Readresult[8].ToString());
                                    list.Add(MMreadresult.Readresult[9].ToString());
                                    list.Add(MMreadresult.Readresult[10].ToString());
                                    list.Add(MMreadresult.Readresult[11].ToString());
                                    list.Add("0");
                                    list.Add("0");
                                    list.Add(MMreadresult.Readresult[12].ToString());
                                    list.Add(Sinamicsreadpreset.Readresult[1]);

                                    //判断数据库有无该设备，无则写入，有则更新

                                    Boolean Exitor = false;
                                    for (int Sqllistmaxrow = 0; Sqllistmaxrow < MySQLTable.Rows.Count; Sqllistmaxrow++)
                                    {
                                        if (MySQLTable.Rows[Sqllistmaxrow][1].ToString() == Fixparameters[i][j].DeviceName && MySQLTable.Rows[Sqllistmaxrow][2].ToString() == Fixparameters[i][j].VectorName)
                                        {
                                            SQLParameterSQL.SQLname = SQLname;
                                            SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                            //以下为特殊处理
                                            if (Fixparameters[i][j].P505 == "2")
                                            {
                                                // Under P505 "2" the real scaled values are rows 6
                                                // and 7 at list[15] and [16], and rows 8 and 9 at
                                                // list[19] and [20]. List[12], [17] and [18] hold
                                                // "0" and become "0.00".
                                                list[12] = (Convert.ToSingle(list[12]) * Convert.ToSingle(Fixparameters[i][j].P2000[2]) / 100).ToString("0.00");
                                                list[15] = (Convert.ToSingle(list[15]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                                list[16] = (Convert.ToSingle(list[16]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                                list[17] = (Convert.ToSingle(list[17]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                                list[18] = (Convert.ToSingle(list[18]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                                list[19] = (Convert.ToSingle(list[19]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                                list[20] = (Convert.ToSingle(list[20]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                                SQLParameterSQL.DatatoMySQL = list;
                                            }
                                            else
                                            {
                                                SQLParameterSQL.DatatoMySQL = list;
                                            }
                                            // As in the MM branch, only the update path sets
                                            // DeviceName and InverterName on the shared request.
                                            SQLParameterSQL.Update = true;
                                            SQLParameterSQL.DeviceName = Fixparameters[i][j].DeviceName;
                                            SQLParameterSQL.InverterName = Fixparameters[i][j].VectorName;

                                            // This multiplication by 1 runs after the P505 scaling
                                            // and still turns the columns back into default float
                                            // strings. The update reaches every row with this key,
                                            // so the first match is enough.
                                            list[13] = (Convert.ToSingle(list[13]) * Convert.ToInt16(S200Sinamicsreadpreset1.Readresult[0])).ToString();
                                            list[14] = (Convert.ToSingle(list[14]) * Convert.ToInt16(S200Sinamicsreadpreset1.Readresult[0])).ToString();
                                            DataToProtocols(SQLParameterSQL);
                                            Exitor = true;
                                            break;
                                        }
                                    }
                                    // No row matched, so the same scaling and multiplication by 1
                                    // run before the list is sent with Update false.
                                    if (!Exitor)
                                    {
                                        SQLParameterSQL.SQLname = SQLname;
                                        SQLParameterSQL.SQLTableName = SQLInverterParameter;
                                        //以下为特殊处理
                                        if (Fixparameters[i][j].P505 == "2")
                                        {
                                            list[12] = (Convert.ToSingle(list[12]) * Convert.ToSingle(Fixparameters[i][j].P2000[2]) / 100).ToString("0.00");
                                            list[15] = (Convert.ToSingle(list[15]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                            list[16] = (Convert.ToSingle(list[16]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                            list[17] = (Convert.ToSingle(list[17]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                            list[18] = (Convert.ToSingle(list[18]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                            list[19] = (Convert.ToSingle(list[19]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                            list[20] = (Convert.ToSingle(list[20]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                            SQLParameterSQL.DatatoMySQL = list;
                                        }
                                        else
                                        {
                                            SQLParameterSQL.DatatoMySQL = list;
                                        }

                                        // list[14] is a fixed "0" here, so only list[13], row 5,
                                        // carries a read value through this multiplication.
                                        list[13] = (Convert.ToSingle(list[13]) * Convert.ToInt16(S200Sinamicsreadpreset1.Readresult[0])).ToString();
                                        list[14] = (Convert.ToSingle(list[14]) * Convert.ToInt16(S200Sinamicsreadpreset1.Readresult[0])).ToString();
                                        SQLParameterSQL.Update = false;
                                        DataToProtocols(SQLParameterSQL);
                                    }
                                    list.Clear();

                                }


                            }
                        }

                    }
                }
            
            
                catch (Exception e)
                {
                    // Any exception from a read, a parse or an index ends the whole pass, so
                    // groups and drives not yet handled are skipped. The log line adds the method
                    // name and the entries of whatever DatatoMySQL holds at that moment, joined by
                    // commas, or nothing when it is still null.
                    logger.WriteLog(e.ToString() + "FixParameters" + string.Join(",", (string[])SQLParameterSQL.DatatoMySQL?.ToArray(typeof(string)) ?? new string[0]));
                }
            }
        }

    }
}
