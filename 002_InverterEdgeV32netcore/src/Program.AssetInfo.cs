/*
 * Helper methods on Program that turn raw device data into display values for an asset.
 * Assetisrepeat compares two name lists with spaces ignored. AessetType maps a parameter string
 * array to a five-slot result: model label, firmware version, serial text and two pass-through or
 * lookup strings. SNnumber turns a list of numeric codes into text. The methods share no state;
 * only AessetType uses the class-level logger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// Returns the items of the longer list that have no match in the shorter one, with all
            /// spaces removed before comparing. When the counts are equal, aesset is treated as the
            /// longer list. Except also drops duplicates. For example, config ["A B","C"] and
            /// aesset ["AB"] give ["C"].
            /// </summary>
            public static List<string> Assetisrepeat(List<string> config, List<string> aesset)
            {
                List<string> assetisrepeat = new List<string>();
                if (config.Count > aesset.Count)
                {
                    assetisrepeat = config.Select(c => c.Replace(" ", "")).Except(aesset.Select(a => a.Replace(" ", "")))
                        .ToList();
                }
                else
                {
                    assetisrepeat = aesset.Select(a => a.Replace(" ", "")).Except(config.Select(c => c.Replace(" ", ""))).ToList();
                }
                return assetisrepeat;
            }
            /// <summary>
            /// Slot 0 gets a model label and slot 4 a matching part string, both chosen from the
            /// code in r964[1]. Unknown codes get a fallback label and "_". Any missing index or
            /// too-short string is logged. The array is then returned partly filled, with unset
            /// slots left null.
            /// </summary>
            public static string[] AessetType(string[] r964)
            {
                string[] StringAessettype = new string[5];
             
                try
                {
                    if (r964[1] == "5000" || r964[1] == "5200" || r964[1] == "5531" || r964[1] == "5210" || r964[1] == "5250") { StringAessettype[0] = "CU320-2 DP"; StringAessettype[4] = "6SL3040-1MA00-0AA0"; }
                    else if (r964[1] == "5001" || r964[1] == "5532" || r964[1] == "5201" || r964[1] == "5211" || r964[1] == "5251") { StringAessettype[0] = "CU320-2 PN"; StringAessettype[4] = "6SL3040-1MA01-0AA0"; }
                    else if (r964[1] == "5010") { StringAessettype[0] = "CU310-2 DP"; StringAessettype[4] = "6SL3040-1LA00-0AA0"; }
                    else if (r964[1] == "5011") { StringAessettype[0] = "CU310-2 PN"; StringAessettype[4] = "6SL3040-1LA01-0AA0"; }
                    else if (r964[1] == "6210") { StringAessettype[0] = "CU240E-2_DP"; StringAessettype[4] = "6SL3244-0BB12-1PA1"; }
                    else if (r964[1] == "6211") { StringAessettype[0] = "CU240E-2_PN"; StringAessettype[4] = "6SL3244-0BB12-1FA0"; }
                    else if (r964[1] == "6213") { StringAessettype[0] = "CU240E-2"; StringAessettype[4] = "6SL3244-0BB12-1BA1"; }
                    else if (r964[1] == "6220") { StringAessettype[0] = "CU240E-2_DP_F"; StringAessettype[4] = "6SL3244-0BB13-1PA1"; }
                    else if (r964[1] == "6221") { StringAessettype[0] = "CU240E-2_PN_F"; StringAessettype[4] = "6SL3244-0BB13-1FA0"; }
                    else if (r964[1] == "6223") { StringAessettype[0] = "CU240E-2_F"; StringAessettype[4] = "6SL3244-0BB13-1BA1"; }
                    else if (r964[1] == "6363") { StringAessettype[0] = "CU250S-2"; StringAessettype[4] = "6SL3246-0BA22-1BA0"; }
                    else if (r964[1] == "6360") { StringAessettype[0] = "CU250S-2_DP"; StringAessettype[4] = "6SL3246-0BA22-1PA0"; }
                    else if (r964[1] == "6361") { StringAessettype[0] = "CU250S-2_PN"; StringAessettype[4] = "6SL3246-0BA22-1FA0"; }
                    else if (r964[1] == "6362") { StringAessettype[0] = "CU250S-2_CAN"; StringAessettype[4] = "6SL3246-0BA22-1CA0"; }
                    else if (r964[1] == "6511") { StringAessettype[0] = "G120C_PN"; StringAessettype[4] = "_"; }
                    else if (r964[1] == "6510") { StringAessettype[0] = "G120C_DP"; StringAessettype[4] = "_"; }
                    else if (r964[1] == "6513") { StringAessettype[0] = "G120C_USS"; StringAessettype[4] = "_"; }
                    else if (r964[1] == "5403") { StringAessettype[0] = "V90_PN"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "5402") { StringAessettype[0] = "V90_PTI"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "5713") { StringAessettype[0] = "G120XA_USS"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "5720") { StringAessettype[0] = "G120X_DP"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "5721") { StringAessettype[0] = "G120X(A)_PN"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "5723") { StringAessettype[0] = "G120X_USS"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "5490") { StringAessettype[0] = "DCM CUD"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "10000") { StringAessettype[0] = "G220"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "10010") { StringAessettype[0] = "G220 Clean Power"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "11200") { StringAessettype[0] = "S200 PN"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "11202") { StringAessettype[0] = "S200 PTI"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "11210") { StringAessettype[0] = "S200 Basic PN"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "11212") { StringAessettype[0] = "S200 Basic PTI"; StringAessettype[4] = "-"; }
                    else if (r964[1] == "11230") { StringAessettype[0] = "S200C"; StringAessettype[4] = "-"; }
                    else { StringAessettype[0] = "无法识别"; StringAessettype[4] = "_"; }
                    // Puts a dot before the last two characters of r964[6], so "1234" becomes
                    // "12.34". Values of two characters or fewer are kept unchanged.
                    string p965;
                    if (r964[6].Length > 2)
                    {
                        p965 = r964[6].Remove(r964[6].Length - 2, 2) + "." + r964[6].Substring(r964[6].Length - 2, 2);
                    }
                    else
                    {
                        p965 = r964[6];
                    }
                    if (r964.Length > 7)
                    {
                        StringAessettype[1] = "V" + r964[7][0] + "." + r964[7].Substring(1, 2) + "." + r964[7].Substring(3, 2);
                    }
                    else
                    {
                        StringAessettype[1] = "V" + r964[2].Substring(0, 1) + "." + r964[2].Substring(1) + "." + p965;
                    }
                    // Moves the last two characters of r964[4] to the front. With r964[3]="X" and
                    // r964[4]="123456AB", slot 2 becomes "X-AB-123456".
                    var serialnumber = r964[4].Remove(r964[4].Length - 2, 2);
                    StringAessettype[2] = r964[3] + "-" + r964[4].Substring(r964[4].Length - 2, 2) + "-" + serialnumber;
                    StringAessettype[3] = r964[5];
                }
                catch (Exception e)
                {
                    logger.WriteLog(e + "AessetType");
                }
               
                return StringAessettype;
            }
            /// <summary>
            /// Each element is parsed as an integer and cast to a char, so ["65","66","0"] gives
            /// "AB". Non-numeric input throws here and is not caught.
            /// </summary>
            public static string SNnumber(string[] SN)
            {
                char character = (char)0x0;
                ArrayList characters = new ArrayList();
                for (int j = 0; j < SN.Count(); j++)
                {
                    character = (char)Convert.ToInt32(SN[j]);
                    characters.Add(character.ToString());
                }
                // Joining with commas and then removing every comma also drops any decoded comma
                // characters (code 44). Removing "\0" drops zero codes, which is what a null
                // element becomes.
                return string.Join(",", (string[])characters.ToArray(typeof(string))).Replace(",", "").Replace("\0", "");
            }
        }
    }
}
