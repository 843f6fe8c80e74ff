/*
 * Turns identification codes and parameter values read from a drive, all passed in as strings,
 * into readable text for an asset record. OrderNumber runs two independent exact-match lookups,
 * one for the device type and one for the part number. V90OrderNumber calls OrderNumber, then lets
 * a third code override the type and replace an unknown or placeholder part number. MotorData and
 * DCMMotorData format raw motor parameters into the same four-slot array, adding units and fixed
 * prefixes. All four methods are static, share no state and build a fresh array per call, so their
 * call order does not matter. Unknown codes and unusable motor input come back as "-" rather than
 * as errors, but a null or too-short array passed to OrderNumber or V90OrderNumber throws.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// 透過訂貨號字串判斷設備型號
            /// </summary>
            /// <param name="ordernumbervalue">訂貨號字串陣列，例如 ["115","10011" ]</param>
            /// <returns>string[] ，第0格為設備型號，第1格為設備訂貨號</returns>
            public static string[] OrderNumber(string[] ordernumbervalue)
            {
                // Slot 0 holds the type name and slot 1 the part number. Both switches below have
                // a default branch, so neither slot is left null on return, and an unrecognized
                // code gives "-" in its own slot only.
                string[] output = new string[2];
                // The type lookup reads only element 0. Matching is an exact ordinal string
                // comparison, so "115" matches but " 115", "0115" or "115.0" fall to the default.
                // A null element also goes to the default instead of throwing. A null array throws
                // here, and an array with one element throws at the second switch, which reads
                // element 1.
                switch (ordernumbervalue[0])
                {
                    // Each type code maps to one fixed display name. The C# compiler rejects
                    // duplicate case labels, so a code can appear only once in this switch, and
                    // adding a code that already exists will not build.
                    case "100":
                        output[0] = "SINAMICS S";
                        break;
                    case "112":
                        output[0] = "PM220 (SINAMICS G120)";
                        break;
                    case "113":
                        output[0] = "PM230 (SINAMICS G120)";
                        break;
                    case "114":
                        output[0] = "PM240 (SINAMICS G120/S120/G220)";
                        break;
                    case "115":
                        output[0] = "PM250 (SINAMICS G120/S120)";
                        break;
                    case "116":
                        output[0] = "PM260 (SINAMICS G120)";
                        break;
                    case "118":
                        output[0] = "SINAMICS G120 Px";
                        break;
                    case "120":
                        output[0] = "PM340 (SINAMICS G120/S120)";
                        break;
                    case "130":
                        output[0] = "PM250D (SINAMICS G120D)";
                        break;
                    case "133":
                        output[0] = "SINAMICS G120C";
                        break;
                    case "140":
                        output[0] = "SINAMICS G120X/G120XA";
                        break;
                    case "142":
                        output[0] = "SINAMICS G115D";
                        break;
                    case "150":
                        output[0] = "SINAMICS G";
                        break;
                    case "151":
                        output[0] = "PM330 (SINAMICS G120)";
                        break;
                    // Case order in a string switch does not affect matching, so these two codes
                    // after "151" are found like any other. When V90OrderNumber sees a PN or PTI
                    // unit code in element 2, it replaces whatever name these cases produced.
                    case "86":
                        output[0] = "V90CU";
                        break;
                    case "137":
                        output[0] = "V90MM";
                        break;
                    // An unlisted type code, null or the empty string ends here. The part-number
                    // lookup below still runs, so a result such as "-" beside a real part string
                    // is possible.
                    default:
                        output[0] = "-";
                        break;
                }

                // This lookup is independent of the first, because the type code does not narrow
                // which part codes are accepted. Any pairing of the two codes is resolved slot by
                // slot. For the documented input ["115","10011"], element 0 hits case "115" and
                // element 1 hits case "10011", giving the case "115" name in slot 0 and
                // "6SL3120-2TE13-0AXX" in slot 1.
                switch (ordernumbervalue[1])
                {
                    // Cases are grouped by the prefix of the part string they return, not by code
                    // value, so the codes are not in numeric order. Search the whole switch before
                    // adding one. Codes 10015 to 10019 run consecutively here, each to the next
                    // "6SL3130-7TE" string.
                    case "10015":
                        output[1] = "6SL3130-7TE21-6AXX";
                        break;
                    case "10016":
                        output[1] = "6SL3130-7TE23-6AXX";
                        break;
                    case "10017":
                        output[1] = "6SL3130-7TE25-5AXX";
                        break;
                    case "10018":
                        output[1] = "6SL3130-7TE28-0AXX";
                        break;
                    case "10019":
                        output[1] = "6SL3130-7TE31-2AXX";
                        break;
                    // 16001 to 16011 are consecutive and map to eleven "6SL3330-7TE" strings, in
                    // the order their digits ascend.
                    case "16001":
                        output[1] = "6SL3330-7TE32-1AAX";
                        break;
                    case "16002":
                        output[1] = "6SL3330-7TE32-6AAX";
                        break;
                    case "16003":
                        output[1] = "6SL3330-7TE33-1AAX";
                        break;
                    case "16004":
                        output[1] = "6SL3330-7TE33-8AAX";
                        break;
                    case "16005":
                        output[1] = "6SL3330-7TE35-0AAX";
                        break;
                    case "16006":
                        output[1] = "6SL3330-7TE36-1AAX";
                        break;
                    case "16007":
                        output[1] = "6SL3330-7TE37-5AAX";
                        break;
                    case "16008":
                        output[1] = "6SL3330-7TE38-4AAX";
                        break;
                    case "16009":
                        output[1] = "6SL3330-7TE41-0AAX";
                        break;
                    case "16010":
                        output[1] = "6SL3330-7TE41-2AAX";
                        break;
                    case "16011":
                        output[1] = "6SL3330-7TE41-4AAX";
                        break;
                    // The "7TG" codes are not consecutive (16213, 16217, 16220, 16221, 16224,
                    // 16225). The "7TH" codes below share their last two digits with four of them
                    // (20, 21, 24, 25) and return the same digits with "TH", for example 16220 and
                    // 16020 both give "...35-8AAX". Because of the gaps, a missing code in either
                    // run cannot be found by counting.
                    case "16213":
                        output[1] = "6SL3330-7TG31-4AAX";
                        break;
                    case "16217":
                        output[1] = "6SL3330-7TG33-1AAX";
                        break;
                    case "16220":
                        output[1] = "6SL3330-7TG35-8AAX";
                        break;
                    case "16221":
                        output[1] = "6SL3330-7TG37-4AAX";
                        break;
                    case "16224":
                        output[1] = "6SL3330-7TG41-0AAX";
                        break;
                    case "16225":
                        output[1] = "6SL3330-7TG41-3AAX";
                        break;
                    case "16020":
                        output[1] = "6SL3330-7TH35-8AAX";
                        break;
                    case "16021":
                        output[1] = "6SL3330-7TH37-4AAX";
                        break;
                    case "16024":
                        output[1] = "6SL3330-7TH41-0AAX";
                        break;
                    case "16025":
                        output[1] = "6SL3330-7TH41-3AAX";
                        break;
                    // 17301 to 17309 map to nine "6SL3331-7TE" strings, again in ascending order.
                    case "17301":
                        output[1] = "6SL3331-7TE35-6AAX";
                        break;
                    case "17302":
                        output[1] = "6SL3331-7TE36-4AAX";
                        break;
                    case "17303":
                        output[1] = "6SL3331-7TE37-5AAX";
                        break;
                    case "17304":
                        output[1] = "6SL3331-7TE38-4AAX";
                        break;
                    case "17305":
                        output[1] = "6SL3331-7TE38-8AAX";
                        break;
                    case "17306":
                        output[1] = "6SL3331-7TE41-0AAX";
                        break;
                    case "17307":
                        output[1] = "6SL3331-7TE41-2AAX";
                        break;
                    case "17308":
                        output[1] = "6SL3331-7TE41-3AAX";
                        break;
                    case "17309":
                        output[1] = "6SL3331-7TE41-4AAX";
                        break;
                    // In the "6SL3120-1TE" run, the consecutive codes 10001 to 10010 give strings
                    // ending in "AXX". The codes 10041, 10044, 10045 and 10042 are placed by part
                    // string among them and give the "ACX" or "ADX" endings. The "2TE" run below
                    // works the same way, with 10043 giving "...21-8ADX".
                    case "10001":
                        output[1] = "6SL3120-1TE13-0AXX";
                        break;
                    case "10002":
                        output[1] = "6SL3120-1TE15-0AXX";
                        break;
                    case "10003":
                        output[1] = "6SL3120-1TE21-0AXX";
                        break;
                    case "10004":
                        output[1] = "6SL3120-1TE21-8AXX";
                        break;
                    case "10041":
                        output[1] = "6SL3120-1TE21-8ACX";
                        break;
                    case "10044":
                        output[1] = "6SL3120-1TE22-4ACX";
                        break;
                    case "10045":
                        output[1] = "6SL3120-1TE22-4ADX";
                        break;
                    case "10005":
                        output[1] = "6SL3120-1TE23-0AXX";
                        break;
                    case "10042":
                        output[1] = "6SL3120-1TE23-0ADX";
                        break;
                    case "10006":
                        output[1] = "6SL3120-1TE24-5AXX";
                        break;
                    case "10007":
                        output[1] = "6SL3120-1TE26-0AXX";
                        break;
                    case "10008":
                        output[1] = "6SL3120-1TE28-5AXX";
                        break;
                    case "10009":
                        output[1] = "6SL3120-1TE31-3AXX";
                        break;
                    case "10010":
                        output[1] = "6SL3120-1TE32-0AXX";
                        break;
                    // 10011 to 10014 give the "2TE" strings with the same digits as 10001 to 10004
                    // in the "1TE" run. For example, 10011 gives "...2TE13-0AXX" and 10001 gives
                    // "...1TE13-0AXX".
                    case "10011":
                        output[1] = "6SL3120-2TE13-0AXX";
                        break;
                    case "10012":
                        output[1] = "6SL3120-2TE15-0AXX";
                        break;
                    case "10013":
                        output[1] = "6SL3120-2TE21-0AXX";
                        break;
                    case "10014":
                        output[1] = "6SL3120-2TE21-8AXX";
                        break;
                    case "10043":
                        output[1] = "6SL3120-2TE21-8ADX";
                        break;
                    // From here the "6SL3210-1P" strings come in pairs that differ only in the
                    // letter after the digits, "A" or "U" in this block. For 5404 to 5412 the "U"
                    // partner is ten higher: 5404 gives "...PB13-0ALX" and 5414 gives
                    // "...PB13-0ULX", up to 5412 and 5422 for "...PC22-8".
                    case "5404":
                        output[1] = "6SL3210-1PB13-0ALX";
                        break;
                    case "5414":
                        output[1] = "6SL3210-1PB13-0ULX";
                        break;
                    case "5405":
                        output[1] = "6SL3210-1PB13-8ALX";
                        break;
                    case "5415":
                        output[1] = "6SL3210-1PB13-8ULX";
                        break;
                    case "5406":
                        output[1] = "6SL3210-1PB15-5ALX";
                        break;
                    case "5416":
                        output[1] = "6SL3210-1PB15-5ULX";
                        break;
                    case "5407":
                        output[1] = "6SL3210-1PB17-4ALX";
                        break;
                    case "5417":
                        output[1] = "6SL3210-1PB17-4ULX";
                        break;
                    case "5408":
                        output[1] = "6SL3210-1PB21-0ALX";
                        break;
                    case "5418":
                        output[1] = "6SL3210-1PB21-0ULX";
                        break;
                    case "5409":
                        output[1] = "6SL3210-1PB21-4ALX";
                        break;
                    case "5419":
                        output[1] = "6SL3210-1PB21-4ULX";
                        break;
                    case "5410":
                        output[1] = "6SL3210-1PB21-8ALX";
                        break;
                    case "5420":
                        output[1] = "6SL3210-1PB21-8ULX";
                        break;
                    case "5411":
                        output[1] = "6SL3210-1PC22-2ALX";
                        break;
                    case "5421":
                        output[1] = "6SL3210-1PC22-2ULX";
                        break;
                    case "5412":
                        output[1] = "6SL3210-1PC22-8ALX";
                        break;
                    case "5422":
                        output[1] = "6SL3210-1PC22-8ULX";
                        break;
                    // 6001 to 6008 have no "A" partner anywhere in the switch. They map only to
                    // "ULX" strings.
                    case "6001":
                        output[1] = "6SL3210-1PC24-2ULX";
                        break;
                    case "6002":
                        output[1] = "6SL3210-1PC25-4ULX";
                        break;
                    case "6003":
                        output[1] = "6SL3210-1PC26-8ULX";
                        break;
                    case "6004":
                        output[1] = "6SL3210-1PC28-0ULX";
                        break;
                    case "6005":
                        output[1] = "6SL3210-1PC31-1ULX";
                        break;
                    case "6006":
                        output[1] = "6SL3210-1PC31-3ULX";
                        break;
                    case "6007":
                        output[1] = "6SL3210-1PC31-6ULX";
                        break;
                    case "6008":
                        output[1] = "6SL3210-1PC31-8ULX";
                        break;
                    // In the "PE" block the "U" partner is usually fifteen above the "A" code,
                    // from 5331 with 5346 through 5341 with 5356. However, 5337 pairs with 5365
                    // and 5338 with 5381, so the offset cannot be used to derive a code.
                    case "5331":
                        output[1] = "6SL3210-1PE11-8ALX";
                        break;
                    case "5346":
                        output[1] = "6SL3210-1PE11-8ULX";
                        break;
                    case "5332":
                        output[1] = "6SL3210-1PE12-3ALX";
                        break;
                    case "5347":
                        output[1] = "6SL3210-1PE12-3ULX";
                        break;
                    case "5333":
                        output[1] = "6SL3210-1PE13-2ALX";
                        break;
                    case "5348":
                        output[1] = "6SL3210-1PE13-2ULX";
                        break;
                    case "5334":
                        output[1] = "6SL3210-1PE14-3ALX";
                        break;
                    case "5349":
                        output[1] = "6SL3210-1PE14-3ULX";
                        break;
                    case "5335":
                        output[1] = "6SL3210-1PE16-1ALX";
                        break;
                    case "5350":
                        output[1] = "6SL3210-1PE16-1ULX";
                        break;
                    case "5336":
                        output[1] = "6SL3210-1PE18-0ALX";
                        break;
                    case "5351":
                        output[1] = "6SL3210-1PE18-0ULX";
                        break;
                    case "5337":
                        output[1] = "6SL3210-1PE21-1ALX";
                        break;
                    case "5365":
                        output[1] = "6SL3210-1PE21-1ULX";
                        break;
                    case "5338":
                        output[1] = "6SL3210-1PE21-4ALX";
                        break;
                    case "5381":
                        output[1] = "6SL3210-1PE21-4ULX";
                        break;
                    case "5339":
                        output[1] = "6SL3210-1PE21-8ALX";
                        break;
                    case "5354":
                        output[1] = "6SL3210-1PE21-8ULX";
                        break;
                    case "5340":
                        output[1] = "6SL3210-1PE22-7ALX";
                        break;
                    case "5355":
                        output[1] = "6SL3210-1PE22-7ULX";
                        break;
                    case "5341":
                        output[1] = "6SL3210-1PE23-3ALX";
                        break;
                    case "5356":
                        output[1] = "6SL3210-1PE23-3ULX";
                        break;
                    // For 6050 to 6062 the partner code is twenty lower. For example, 6050 gives
                    // "...PE23-8ALX" and 6030 gives "...PE23-8ULX".
                    case "6050":
                        output[1] = "6SL3210-1PE23-8ALX";
                        break;
                    case "6030":
                        output[1] = "6SL3210-1PE23-8ULX";
                        break;
                    case "6051":
                        output[1] = "6SL3210-1PE24-5ALX";
                        break;
                    case "6031":
                        output[1] = "6SL3210-1PE24-5ULX";
                        break;
                    case "6052":
                        output[1] = "6SL3210-1PE26-0ALX";
                        break;
                    case "6032":
                        output[1] = "6SL3210-1PE26-0ULX";
                        break;
                    case "6053":
                        output[1] = "6SL3210-1PE27-5ALX";
                        break;
                    case "6033":
                        output[1] = "6SL3210-1PE27-5ULX";
                        break;
                    case "6054":
                        output[1] = "6SL3210-1PE28-8ALX";
                        break;
                    case "6034":
                        output[1] = "6SL3210-1PE28-8ULX";
                        break;
                    case "6055":
                        output[1] = "6SL3210-1PE31-1ALX";
                        break;
                    case "6035":
                        output[1] = "6SL3210-1PE31-1ULX";
                        break;
                    case "6056":
                        output[1] = "6SL3210-1PE31-5ALX";
                        break;
                    case "6036":
                        output[1] = "6SL3210-1PE31-5ULX";
                        break;
                    case "6057":
                        output[1] = "6SL3210-1PE31-8ALX";
                        break;
                    case "6037":
                        output[1] = "6SL3210-1PE31-8ULX";
                        break;
                    case "6058":
                        output[1] = "6SL3210-1PE32-1ALX";
                        break;
                    case "6038":
                        output[1] = "6SL3210-1PE32-1ULX";
                        break;
                    case "6059":
                        output[1] = "6SL3210-1PE32-5ALX";
                        break;
                    case "6039":
                        output[1] = "6SL3210-1PE32-5ULX";
                        break;
                    case "6060":
                        output[1] = "6SL3210-1PE33-0ALX";
                        break;
                    // 6040, 6041 and 6042 end in "CLX" rather than "ULX", even though they keep
                    // the twenty-code pairing with 6060 to 6062.
                    case "6040":
                        output[1] = "6SL3210-1PE33-0CLX";
                        break;
                    case "6061":
                        output[1] = "6SL3210-1PE33-7ALX";
                        break;
                    case "6041":
                        output[1] = "6SL3210-1PE33-7CLX";
                        break;
                    case "6062":
                        output[1] = "6SL3210-1PE34-8ALX";
                        break;
                    case "6042":
                        output[1] = "6SL3210-1PE34-8CLX";
                        break;
                    // The "PH" block has two pairing offsets. 6117 to 6120 ("A") sit four above
                    // 6113 to 6116 ("U"), while 6101 to 6112 sit twenty above 6081 to 6092. For
                    // example, 6117 and 6113 both give "...PH15-0", with "ALX" and "ULX".
                    case "6117":
                        output[1] = "6SL3210-1PH15-0ALX";
                        break;
                    case "6113":
                        output[1] = "6SL3210-1PH15-0ULX";
                        break;
                    case "6118":
                        output[1] = "6SL3210-1PH16-3ALX";
                        break;
                    case "6114":
                        output[1] = "6SL3210-1PH16-3ULX";
                        break;
                    case "6119":
                        output[1] = "6SL3210-1PH18-3ALX";
                        break;
                    case "6115":
                        output[1] = "6SL3210-1PH18-3ULX";
                        break;
                    case "6120":
                        output[1] = "6SL3210-1PH21-1ALX";
                        break;
                    case "6116":
                        output[1] = "6SL3210-1PH21-1ULX";
                        break;
                    case "6101":
                        output[1] = "6SL3210-1PH21-4ALX";
                        break;
                    case "6081":
                        output[1] = "6SL3210-1PH21-4ULX";
                        break;
                    case "6102":
                        output[1] = "6SL3210-1PH22-0ALX";
                        break;
                    case "6082":
                        output[1] = "6SL3210-1PH22-0ULX";
                        break;
                    case "6103":
                        output[1] = "6SL3210-1PH22-3ALX";
                        break;
                    case "6083":
                        output[1] = "6SL3210-1PH22-3ULX";
                        break;
                    case "6104":
                        output[1] = "6SL3210-1PH22-7ALX";
                        break;
                    case "6084":
                        output[1] = "6SL3210-1PH22-7ULX";
                        break;
                    case "6105":
                        output[1] = "6SL3210-1PH23-5ALX";
                        break;
                    case "6085":
                        output[1] = "6SL3210-1PH23-5ULX";
                        break;
                    case "6106":
                        output[1] = "6SL3210-1PH24-2ALX";
                        break;
                    case "6086":
                        output[1] = "6SL3210-1PH24-2ULX";
                        break;
                    case "6107":
                        output[1] = "6SL3210-1PH25-2ALX";
                        break;
                    case "6087":
                        output[1] = "6SL3210-1PH25-2ULX";
                        break;
                    case "6108":
                        output[1] = "6SL3210-1PH26-2ALX";
                        break;
                    case "6088":
                        output[1] = "6SL3210-1PH26-2ULX";
                        break;
                    case "6109":
                        output[1] = "6SL3210-1PH28-0ALX";
                        break;
                    case "6089":
                        output[1] = "6SL3210-1PH28-0ULX";
                        break;
                    case "6110":
                        output[1] = "6SL3210-1PH31-0ALX";
                        break;
                    case "6090":
                        output[1] = "6SL3210-1PH31-0ULX";
                        break;
                    case "6111":
                        output[1] = "6SL3210-1PH31-2ALX";
                        break;
                    case "6091":
                        output[1] = "6SL3210-1PH31-2ULX";
                        break;
                    case "6112":
                        output[1] = "6SL3210-1PH31-4ALX";
                        break;
                    case "6092":
                        output[1] = "6SL3210-1PH31-4ULX";
                        break;
                    // 6093 to 6095 have no "A" partner and end in "CLX", like the last three codes
                    // of the "PE" block.
                    case "6093":
                        output[1] = "6SL3210-1PH31-7CLX";
                        break;
                    case "6094":
                        output[1] = "6SL3210-1PH32-1CLX";
                        break;
                    case "6095":
                        output[1] = "6SL3210-1PH32-5CLX";
                        break;
                    // The "S" strings end in "AXX" or "UXX", and the gap between the two codes of
                    // a pair changes from group to group. It is three for the "SB" codes (5241
                    // with 5238), five for 5205 to 5209 against 5200 to 5204, and three again for
                    // most later groups. The exception is 5230 and 5231, which sit two above 5228
                    // and 5229.
                    case "5241":
                        output[1] = "6SL3210-1SB11-0AXX";
                        break;
                    case "5238":
                        output[1] = "6SL3210-1SB11-0UXX";
                        break;
                    case "5242":
                        output[1] = "6SL3210-1SB12-3AXX";
                        break;
                    case "5239":
                        output[1] = "6SL3210-1SB12-3UXX";
                        break;
                    case "5243":
                        output[1] = "6SL3210-1SB14-0AXX";
                        break;
                    case "5240":
                        output[1] = "6SL3210-1SB14-0UXX";
                        break;
                    case "5205":
                        output[1] = "6SL3210-1SE11-3AXX";
                        break;
                    case "5200":
                        output[1] = "6SL3210-1SE11-3UXX";
                        break;
                    case "5206":
                        output[1] = "6SL3210-1SE11-7AXX";
                        break;
                    case "5201":
                        output[1] = "6SL3210-1SE11-7UXX";
                        break;
                    case "5207":
                        output[1] = "6SL3210-1SE12-2AXX";
                        break;
                    case "5202":
                        output[1] = "6SL3210-1SE12-2UXX";
                        break;
                    case "5208":
                        output[1] = "6SL3210-1SE13-1AXX";
                        break;
                    case "5203":
                        output[1] = "6SL3210-1SE13-1UXX";
                        break;
                    case "5209":
                        output[1] = "6SL3210-1SE14-1AXX";
                        break;
                    case "5204":
                        output[1] = "6SL3210-1SE14-1UXX";
                        break;
                    case "5213":
                        output[1] = "6SL3210-1SE16-0AXX";
                        break;
                    case "5210":
                        output[1] = "6SL3210-1SE16-0UXX";
                        break;
                    case "5214":
                        output[1] = "6SL3210-1SE17-7AXX";
                        break;
                    case "5211":
                        output[1] = "6SL3210-1SE17-7UXX";
                        break;
                    case "5215":
                        output[1] = "6SL3210-1SE21-0AXX";
                        break;
                    case "5212":
                        output[1] = "6SL3210-1SE21-0UXX";
                        break;
                    case "5219":
                        output[1] = "6SL3210-1SE21-8AXX";
                        break;
                    case "5216":
                        output[1] = "6SL3210-1SE21-8UXX";
                        break;
                    case "5220":
                        output[1] = "6SL3210-1SE22-5AXX";
                        break;
                    case "5217":
                        output[1] = "6SL3210-1SE22-5UXX";
                        break;
                    case "5221":
                        output[1] = "6SL3210-1SE23-2AXX";
                        break;
                    case "5218":
                        output[1] = "6SL3210-1SE23-2UXX";
                        break;
                    case "5225":
                        output[1] = "6SL3210-1SE23-8AXX";
                        break;
                    case "5222":
                        output[1] = "6SL3210-1SE23-8UXX";
                        break;
                    case "5226":
                        output[1] = "6SL3210-1SE24-5AXX";
                        break;
                    case "5223":
                        output[1] = "6SL3210-1SE24-5UXX";
                        break;
                    case "5227":
                        output[1] = "6SL3210-1SE26-0AXX";
                        break;
                    case "5224":
                        output[1] = "6SL3210-1SE26-0UXX";
                        break;
                    case "5230":
                        output[1] = "6SL3210-1SE27-5AXX";
                        break;
                    case "5228":
                        output[1] = "6SL3210-1SE27-5UXX";
                        break;
                    case "5231":
                        output[1] = "6SL3210-1SE31-0AXX";
                        break;
                    case "5229":
                        output[1] = "6SL3210-1SE31-0UXX";
                        break;
                    case "5235":
                        output[1] = "6SL3210-1SE31-1AXX";
                        break;
                    case "5232":
                        output[1] = "6SL3210-1SE31-1UXX";
                        break;
                    case "5236":
                        output[1] = "6SL3210-1SE31-5AXX";
                        break;
                    case "5233":
                        output[1] = "6SL3210-1SE31-5UXX";
                        break;
                    case "5237":
                        output[1] = "6SL3210-1SE31-8AXX";
                        break;
                    case "5234":
                        output[1] = "6SL3210-1SE31-8UXX";
                        break;
                    // 14001 to 14006 map to "6SL3310-1TE" strings. The "1TG" codes that follow
                    // skip every other number (14016, 14018, 14020), so 14017 and 14019 return
                    // "-".
                    case "14001":
                        output[1] = "6SL3310-1TE32-1AAX";
                        break;
                    case "14002":
                        output[1] = "6SL3310-1TE32-6AAX";
                        break;
                    case "14003":
                        output[1] = "6SL3310-1TE33-1AAX";
                        break;
                    case "14004":
                        output[1] = "6SL3310-1TE33-8AAX";
                        break;
                    case "14005":
                        output[1] = "6SL3310-1TE35-0AAX";
                        break;
                    case "14006":
                        output[1] = "6SL3310-1TE37-5AAX";
                        break;
                    case "14016":
                        output[1] = "6SL3310-1TG32-6AAX";
                        break;
                    case "14018":
                        output[1] = "6SL3310-1TG34-1AAX";
                        break;
                    case "14020":
                        output[1] = "6SL3310-1TG35-8AAX";
                        break;
                    // 14501 to 14511 map in order to "6SL3320-1TE" strings ending in "AXX".
                    case "14501":
                        output[1] = "6SL3320-1TE32-1AXX";
                        break;
                    case "14502":
                        output[1] = "6SL3320-1TE32-6AXX";
                        break;
                    case "14503":
                        output[1] = "6SL3320-1TE33-1AXX";
                        break;
                    case "14504":
                        output[1] = "6SL3320-1TE33-8AXX";
                        break;
                    case "14505":
                        output[1] = "6SL3320-1TE35-0AXX";
                        break;
                    case "14506":
                        output[1] = "6SL3320-1TE36-1AXX";
                        break;
                    case "14507":
                        output[1] = "6SL3320-1TE37-5AXX";
                        break;
                    case "14508":
                        output[1] = "6SL3320-1TE38-4AXX";
                        break;
                    case "14509":
                        output[1] = "6SL3320-1TE41-0AXX";
                        break;
                    case "14510":
                        output[1] = "6SL3320-1TE41-2AXX";
                        break;
                    case "14511":
                        output[1] = "6SL3320-1TE41-4AXX";
                        break;
                    // 14530 returns the same digits as 14511 ("TE41-4") but with an "ASX" ending.
                    // It is the only "6SL3320-1TE" case outside the consecutive run.
                    case "14530":
                        output[1] = "6SL3320-1TE41-4ASX";
                        break;
                    // The "1TG" codes 14712 to 14728 and the "1TH" codes 14512 to 14527 share
                    // their last two digits with each other. For example, 14712 and 14512 both
                    // give "...28-5AXX", with TG or TH. 14728 has no "TH" counterpart, because
                    // there is no case 14528.
                    case "14712":
                        output[1] = "6SL3320-1TG28-5AXX";
                        break;
                    case "14713":
                        output[1] = "6SL3320-1TG31-0AXX";
                        break;
                    case "14714":
                        output[1] = "6SL3320-1TG31-2AXX";
                        break;
                    case "14715":
                        output[1] = "6SL3320-1TG31-5AXX";
                        break;
                    case "14716":
                        output[1] = "6SL3320-1TG31-8AXX";
                        break;
                    case "14717":
                        output[1] = "6SL3320-1TG32-2AXX";
                        break;
                    case "14718":
                        output[1] = "6SL3320-1TG32-6AXX";
                        break;
                    case "14719":
                        output[1] = "6SL3320-1TG33-3AXX";
                        break;
                    case "14720":
                        output[1] = "6SL3320-1TG34-1AXX";
                        break;
                    case "14721":
                        output[1] = "6SL3320-1TG34-7AXX";
                        break;
                    case "14722":
                        output[1] = "6SL3320-1TG35-8AXX";
                        break;
                    case "14723":
                        output[1] = "6SL3320-1TG37-4AXX";
                        break;
                    case "14724":
                        output[1] = "6SL3320-1TG38-1AXX";
                        break;
                    case "14725":
                        output[1] = "6SL3320-1TG38-8AXX";
                        break;
                    case "14726":
                        output[1] = "6SL3320-1TG41-0AXX";
                        break;
                    case "14727":
                        output[1] = "6SL3320-1TG41-3AXX";
                        break;
                    case "14728":
                        output[1] = "6SL3320-1TG41-5AXX";
                        break;
                    case "14512":
                        output[1] = "6SL3320-1TH28-5AXX";
                        break;
                    case "14513":
                        output[1] = "6SL3320-1TH31-0AXX";
                        break;
                    case "14514":
                        output[1] = "6SL3320-1TH31-2AXX";
                        break;
                    case "14515":
                        output[1] = "6SL3320-1TH31-5AXX";
                        break;
                    case "14516":
                        output[1] = "6SL3320-1TH31-8AXX";
                        break;
                    case "14517":
                        output[1] = "6SL3320-1TH32-2AXX";
                        break;
                    case "14518":
                        output[1] = "6SL3320-1TH32-6AXX";
                        break;
                    case "14519":
                        output[1] = "6SL3320-1TH33-3AXX";
                        break;
                    case "14520":
                        output[1] = "6SL3320-1TH34-1AXX";
                        break;
                    case "14521":
                        output[1] = "6SL3320-1TH34-7AXX";
                        break;
                    case "14522":
                        output[1] = "6SL3320-1TH35-8AXX";
                        break;
                    case "14523":
                        output[1] = "6SL3320-1TH37-4AXX";
                        break;
                    case "14524":
                        output[1] = "6SL3320-1TH38-1AXX";
                        break;
                    case "14525":
                        output[1] = "6SL3320-1TH38-8AXX";
                        break;
                    case "14526":
                        output[1] = "6SL3320-1TH41-0AXX";
                        break;
                    case "14527":
                        output[1] = "6SL3320-1TH41-3AXX";
                        break;
                    // 17201 to 17209 map in order to nine "6SL3321-1TE" strings.
                    case "17201":
                        output[1] = "6SL3321-1TE36-6AXX";
                        break;
                    case "17202":
                        output[1] = "6SL3321-1TE37-4AXX";
                        break;
                    case "17203":
                        output[1] = "6SL3321-1TE38-1AXX";
                        break;
                    case "17204":
                        output[1] = "6SL3321-1TE38-8AXX";
                        break;
                    case "17205":
                        output[1] = "6SL3321-1TE41-0AXX";
                        break;
                    case "17206":
                        output[1] = "6SL3321-1TE41-1AXX";
                        break;
                    case "17207":
                        output[1] = "6SL3321-1TE41-2AXX";
                        break;
                    case "17208":
                        output[1] = "6SL3321-1TE41-3AXX";
                        break;
                    case "17209":
                        output[1] = "6SL3321-1TE41-5AXX";
                        break;
                    // The "6SL3420" run is split in two. 10301 to 10304 give "1TE" strings, and
                    // 10310 to 10312 give "2TE" strings. 10305 to 10309 have no case.
                    case "10301":
                        output[1] = "6SL3420-1TE13-0AXX";
                        break;
                    case "10302":
                        output[1] = "6SL3420-1TE15-0AXX";
                        break;
                    case "10303":
                        output[1] = "6SL3420-1TE21-0AXX";
                        break;
                    case "10304":
                        output[1] = "6SL3420-1TE21-8AXX";
                        break;
                    case "10310":
                        output[1] = "6SL3420-2TE11-7AXX";
                        break;
                    case "10311":
                        output[1] = "6SL3420-2TE13-0AXX";
                        break;
                    case "10312":
                        output[1] = "6SL3420-2TE15-0AXX";
                        break;
                    // Only three codes, 10035, 10036 and 10038, cover the "6SL3130-1TE" strings.
                    // 10037 has no case and returns "-".
                    case "10035":
                        output[1] = "6SL3130-1TE22-0AXX";
                        break;
                    case "10036":
                        output[1] = "6SL3130-1TE24-0AXX";
                        break;
                    case "10038":
                        output[1] = "6SL3130-1TE31-0AXX";
                        break;
                    // In each "6SL3330-1T" group the last code jumps out of the run. 18001 to
                    // 18005 are followed by 18501 for "1TE", and 18011 to 18015 are followed by
                    // 18511 for "1TG". The jumped codes both give strings ending in "AAX".
                    case "18001":
                        output[1] = "6SL3330-1TE34-2AXX";
                        break;
                    case "18002":
                        output[1] = "6SL3330-1TE35-3AXX";
                        break;
                    case "18003":
                        output[1] = "6SL3330-1TE38-2AXX";
                        break;
                    case "18004":
                        output[1] = "6SL3330-1TE41-2AXX";
                        break;
                    case "18005":
                        output[1] = "6SL3330-1TE41-5AXX";
                        break;
                    case "18501":
                        output[1] = "6SL3330-1TE41-8AAX";
                        break;
                    case "18011":
                        output[1] = "6SL3330-1TG33-0AAX";
                        break;
                    case "18012":
                        output[1] = "6SL3330-1TG34-3AAX";
                        break;
                    case "18013":
                        output[1] = "6SL3330-1TG36-8AAX";
                        break;
                    case "18014":
                        output[1] = "6SL3330-1TG41-1AAX";
                        break;
                    case "18015":
                        output[1] = "6SL3330-1TG41-4AAX";
                        break;
                    case "18511":
                        output[1] = "6SL3330-1TG41-8AAX";
                        break;
                    // Three codes give "6SL3130-6TE" strings. Then 17003 to 17007 give
                    // "6SL3330-6TE" strings, and 17012 plus 17014 to 17017 give "6SL3330-6TG"
                    // strings. 17013 has no case.
                    case "10025":
                        output[1] = "6SL3130-6TE21-6AAX";
                        break;
                    case "10026":
                        output[1] = "6SL3130-6TE23-6AAX";
                        break;
                    case "10027":
                        output[1] = "6SL3130-6TE25-5AAX";
                        break;
                    case "17003":
                        output[1] = "6SL3330-6TE35-5AAX";
                        break;
                    case "17004":
                        output[1] = "6SL3330-6TE37-3AAX";
                        break;
                    case "17005":
                        output[1] = "6SL3330-6TE41-1AAX";
                        break;
                    case "17006":
                        output[1] = "6SL3330-6TE41-3AAX";
                        break;
                    case "17007":
                        output[1] = "6SL3330-6TE41-7AAX";
                        break;
                    case "17012":
                        output[1] = "6SL3330-6TG32-4AAX";
                        break;
                    case "17014":
                        output[1] = "6SL3330-6TG35-5AAX";
                        break;
                    case "17015":
                        output[1] = "6SL3330-6TG38-8AAX";
                        break;
                    case "17016":
                        output[1] = "6SL3330-6TG41-2AAX";
                        break;
                    case "17017":
                        output[1] = "6SL3330-6TG41-7AAX";
                        break;
                    // 10325 is the only code that returns a "6SL3430" string.
                    case "10325":
                        output[1] = "6SL3430-6TE21-6AXX";
                        break;
                    // The three "6SL5130" codes are listed by part string, so 10031 comes before
                    // 10030.
                    case "10031":
                        output[1] = "6SL5130-6UE21-6ADX";
                        break;
                    case "10030":
                        output[1] = "6SL5130-6UE22-4ACX";
                        break;
                    case "10032":
                        output[1] = "6SL5130-6UE22-4ADX";
                        break;
                    // The first five "KE" digit groups ("11-8" to "15-8") each have four codes,
                    // one per ending: "AF1" counting up from 5631, "AF2" from 5671, "UF1" from
                    // 5646 and "UF2" from 5681. For example, 5633, 5673, 5648 and 5683 all give
                    // "...KE13-2", each with a different ending.
                    case "5631":
                        output[1] = "6SL3210-1KE11-8AF1";
                        break;
                    case "5671":
                        output[1] = "6SL3210-1KE11-8AF2";
                        break;
                    case "5646":
                        output[1] = "6SL3210-1KE11-8UF1";
                        break;
                    case "5681":
                        output[1] = "6SL3210-1KE11-8UF2";
                        break;
                    case "5632":
                        output[1] = "6SL3210-1KE12-3AF1";
                        break;
                    case "5672":
                        output[1] = "6SL3210-1KE12-3AF2";
                        break;
                    case "5647":
                        output[1] = "6SL3210-1KE12-3UF1";
                        break;
                    case "5682":
                        output[1] = "6SL3210-1KE12-3UF2";
                        break;
                    case "5633":
                        output[1] = "6SL3210-1KE13-2AF1";
                        break;
                    case "5673":
                        output[1] = "6SL3210-1KE13-2AF2";
                        break;
                    case "5648":
                        output[1] = "6SL3210-1KE13-2UF1";
                        break;
                    case "5683":
                        output[1] = "6SL3210-1KE13-2UF2";
                        break;
                    case "5634":
                        output[1] = "6SL3210-1KE14-3AF1";
                        break;
                    case "5674":
                        output[1] = "6SL3210-1KE14-3AF2";
                        break;
                    case "5649":
                        output[1] = "6SL3210-1KE14-3UF1";
                        break;
                    case "5684":
                        output[1] = "6SL3210-1KE14-3UF2";
                        break;
                    case "5635":
                        output[1] = "6SL3210-1KE15-8AF1";
                        break;
                    case "5675":
                        output[1] = "6SL3210-1KE15-8AF2";
                        break;
                    case "5650":
                        output[1] = "6SL3210-1KE15-8UF1";
                        break;
                    case "5685":
                        output[1] = "6SL3210-1KE15-8UF2";
                        break;
                    // From "17-5" on, only the "AF1" and "UF1" endings exist. 5636 to 5642 pair
                    // with 5651 to 5657, fifteen apart, the same gap as 5631 and 5646.
                    case "5636":
                        output[1] = "6SL3210-1KE17-5AF1";
                        break;
                    case "5651":
                        output[1] = "6SL3210-1KE17-5UF1";
                        break;
                    case "5637":
                        output[1] = "6SL3210-1KE18-8AF1";
                        break;
                    case "5652":
                        output[1] = "6SL3210-1KE18-8UF1";
                        break;
                    case "5638":
                        output[1] = "6SL3210-1KE21-3AF1";
                        break;
                    case "5653":
                        output[1] = "6SL3210-1KE21-3UF1";
                        break;
                    case "5639":
                        output[1] = "6SL3210-1KE21-7AF1";
                        break;
                    case "5654":
                        output[1] = "6SL3210-1KE21-7UF1";
                        break;
                    case "5640":
                        output[1] = "6SL3210-1KE22-6AF1";
                        break;
                    case "5655":
                        output[1] = "6SL3210-1KE22-6UF1";
                        break;
                    case "5641":
                        output[1] = "6SL3210-1KE23-2AF1";
                        break;
                    case "5656":
                        output[1] = "6SL3210-1KE23-2UF1";
                        break;
                    case "5642":
                        output[1] = "6SL3210-1KE23-8AF1";
                        break;
                    case "5657":
                        output[1] = "6SL3210-1KE23-8UF1";
                        break;
                    // The last "KE" block pairs 5714 to 5722 ("AF1") with 5700 to 5708 ("UF1"),
                    // fourteen apart.
                    case "5714":
                        output[1] = "6SL3210-1KE24-4AF1";
                        break;
                    case "5700":
                        output[1] = "6SL3210-1KE24-4UF1";
                        break;
                    case "5715":
                        output[1] = "6SL3210-1KE26-0AF1";
                        break;
                    case "5701":
                        output[1] = "6SL3210-1KE26-0UF1";
                        break;
                    case "5716":
                        output[1] = "6SL3210-1KE27-0AF1";
                        break;
                    case "5702":
                        output[1] = "6SL3210-1KE27-0UF1";
                        break;
                    case "5717":
                        output[1] = "6SL3210-1KE28-4AF1";
                        break;
                    case "5703":
                        output[1] = "6SL3210-1KE28-4UF1";
                        break;
                    case "5718":
                        output[1] = "6SL3210-1KE31-1AF1";
                        break;
                    case "5704":
                        output[1] = "6SL3210-1KE31-1UF1";
                        break;
                    case "5719":
                        output[1] = "6SL3210-1KE31-4AF1";
                        break;
                    case "5705":
                        output[1] = "6SL3210-1KE31-4UF1";
                        break;
                    case "5720":
                        output[1] = "6SL3210-1KE31-7AF1";
                        break;
                    case "5706":
                        output[1] = "6SL3210-1KE31-7UF1";
                        break;
                    case "5721":
                        output[1] = "6SL3210-1KE32-1AF1";
                        break;
                    case "5707":
                        output[1] = "6SL3210-1KE32-1UF1";
                        break;
                    case "5722":
                        output[1] = "6SL3210-1KE32-4AF1";
                        break;
                    case "5708":
                        output[1] = "6SL3210-1KE32-4UF1";
                        break;
                    // Code 5870 returns a fixed placeholder text rather than a part string.
                    // V90OrderNumber compares slot 1 against this exact text to decide whether to
                    // substitute a series string. The literal here and the two in V90OrderNumber
                    // must stay identical, or the substitution stops for this code.
                    case "5870":
                        output[1] = "未知V90系列所有情况";
                        break;
                    // Any other part code, including null or a number with surrounding spaces,
                    // gives "-". That is the second value V90OrderNumber treats as replaceable.
                    default:
                        output[1] = "-";
                        break;
                }

                // The array is returned as built. V90OrderNumber writes into it directly, which
                // affects only that call's result, because each call here creates a new array.
                return output;
            }
            /// <summary>
            /// 透過電機參數判斷電機資料
            /// </summary>
            /// <param name="motorvalue">電機參數字串陣列，順序同asset表第2行起：p300 p301 p304 p305 p307 p310 p311 p400</param>
            /// <returns>string[4]，第0格電機類型，第1格額定電壓/電流，第2格額定功率/頻率/轉速，第3格編碼器類型</returns>
            public static string[] MotorData(string[] motorvalue)
            {
                // Always four slots, because the callers copy slots 0 to 3 into asset columns 14
                // to 17. A failed read gives an array of nulls (or no array), and then every slot
                // is "-", like an unknown code in OrderNumber.
                string[] output = new string[] { "-", "-", "-", "-" };
                // Fewer than eight elements would make the indexing below throw, so four "-" are
                // returned instead, and elements past index 7 are ignored. Only element 0 is
                // checked for null. C# concatenates a null in elements 1 to 7 as an empty string,
                // so a null voltage, for example, gives "V/" followed by the current.
                if (motorvalue == null || motorvalue.Length < 8 || motorvalue[0] == null)
                {
                    // Returning before any indexing means an empty or partial read produces four
                    // "-" here instead of an exception.
                    return output;
                }
                // Element 0 selects a fixed text for "0", "1" or "2", compared as exact strings.
                // "1.00" or " 1" is therefore not code 1 and falls to the default.
                switch (motorvalue[0])
                {
                    // Code "0" gives the no-motor text. A bracketed value from element 1 can still
                    // be added to it if element 1 is not "0".
                    case "0":
                        output[0] = "无电机";
                        break;
                    case "1":
                        output[0] = "异步电机";
                        break;
                    case "2":
                        output[0] = "同步电机";
                        break;
                    // Other codes are shown raw after the motor-type prefix, so no value is
                    // dropped. For example, "7" gives the prefix followed by 7.
                    default:
                        output[0] = "电机类型" + motorvalue[0];
                        break;
                }
                // A list motor also has its code number (p301), which is added in brackets.
                if (motorvalue[1] != "0")
                {
                    // Any element 1 other than the exact string "0" adds the brackets, including
                    // "", "0.00" and null; null gives "()" because it concatenates as empty.
                    // Example: ["2","17","230.00","3.10","0.75","50.00","2800.00","3"] gives the
                    // code-2 text followed by "(17)".
                    output[0] = output[0] + "(" + motorvalue[1] + ")";
                }
                // The float values come already formatted as "0.00", so only the units are added,
                // for example "400.00V/10.20A" and "5.50kW/50.00Hz/1450.00rpm".
                output[1] = motorvalue[2] + "V/" + motorvalue[3] + "A";
                // Continuing that example, slot 1 becomes "230.00V/3.10A" and slot 2 becomes
                // "0.75kW/50.00Hz/2800.00rpm". The values are used as given, with no parsing or
                // rounding, so their format is whatever the caller passed.
                output[2] = motorvalue[4] + "kW/" + motorvalue[5] + "Hz/" + motorvalue[6] + "rpm";
                // Element 7 equal to "0" gives the no-encoder text. Anything else is placed after
                // the encoder-type prefix, so "3" in the example gives the prefix followed by 3.
                output[3] = motorvalue[7] == "0" ? "无编码器" : "编码器类型" + motorvalue[7];
                // On this path every slot holds text built from the input, so none keeps the "-"
                // placeholder.
                return output;
            }
            /// <summary>
            /// 透過DCM電機參數判斷電機資料
            /// </summary>
            /// <param name="motorvalue">DCM電機參數字串陣列，順序同DCMasset表：p50101 p50100 p50102 p400</param>
            /// <returns>string[4]，第0格電機類型，第1格額定電樞電壓/電流，第2格額定勵磁電流，第3格編碼器類型</returns>
            public static string[] DCMMotorData(string[] motorvalue)
            {
                // Same four columns as MotorData, so DCM rows line up with the other asset rows.
                string[] output = new string[] { "-", "-", "-", "-" };
                // Four elements, index 0 to 3, are needed. A null array, a shorter array or a null
                // first element gives four "-". As in MotorData, extra elements are ignored and
                // only element 0 is checked for null.
                if (motorvalue == null || motorvalue.Length < 4 || motorvalue[0] == null)
                {
                    // This early return keeps the four-slot shape, so a failed DCM read lines up
                    // with a failed MotorData result.
                    return output;
                }
                // Slot 0 gets the same fixed DC-motor text for every input that passes the guard,
                // because none of the four elements carries a motor type.
                output[0] = "直流电机";
                // Elements 0 and 1 fill the voltage/current slot in the same "V/" and "A" form
                // that MotorData uses. For example, "420" and "30.0" give "420V/30.0A".
                output[1] = motorvalue[0] + "V/" + motorvalue[1] + "A";
                // Slot 2, which holds power, frequency and speed in MotorData, holds only element
                // 2 here, after the excitation prefix. For example, "2.5" becomes the prefix plus
                // "2.5A".
                output[2] = "励磁" + motorvalue[2] + "A";
                // The encoder rule is the same as in MotorData, but it reads element 3 instead of
                // element 7.
                output[3] = motorvalue[3] == "0" ? "无编码器" : "编码器类型" + motorvalue[3];
                return output;
            }
            /// <summary>
            /// 透過訂貨號字串判斷V90設備型號
            /// </summary>
            /// <param name="ordernumbervalue">字串陣列：r203 r200（驅動對象2）及r964[1]，例如 ["137","5870","5403"]</param>
            /// <returns>string[] ，第0格為設備型號，第1格為設備訂貨號</returns>
            public static string[] V90OrderNumber(string[] ordernumbervalue)
            {
                // Slots 0 and 1 come from the OrderNumber tables. All V90 power units give the
                // same part code, so the unit code in slot 2 (5403 PN, 5402 PTI) names the variant
                // and, where the table has no real order number, the order number of the series
                // with X for the rating digits it cannot tell.
                string[] output = OrderNumber(ordernumbervalue);
                // OrderNumber has already read elements 0 and 1, so the array needs at least three
                // elements. With only two, OrderNumber succeeds and the read of element 2 here
                // throws. A null or unlisted element 2 matches no case, and the OrderNumber result
                // is returned unchanged.
                switch (ordernumbervalue[2])
                {
                    // The PN case overwrites slot 0 whatever the type code in element 0 produced.
                    // For example, ["137", ..., "5403"] replaces the case "137" name with the PN
                    // name.
                    case "5403":
                        output[0] = "SINAMICS V90 PN";
                        // Slot 1 is kept when OrderNumber found a real part string. It is replaced
                        // by the "...UFX" series string only when it holds "-" or the case 5870
                        // placeholder. For ["137","5870","5403"], OrderNumber gives the "137" name
                        // and the placeholder, this case sets the PN name, and slot 1 becomes
                        // "6SL3210-5FXXX-XUFX".
                        if (output[1] == "-" || output[1] == "未知V90系列所有情况")
                        {
                            output[1] = "6SL3210-5FXXX-XUFX";
                        }
                        break;
                    // The PTI case works like the PN case but substitutes the "...UAX" series
                    // string.
                    case "5402":
                        output[0] = "SINAMICS V90 PTI";
                        // For ["137","5404","5402"], OrderNumber yields "6SL3210-1PB13-0ALX". That
                        // is neither "-" nor the placeholder, so the part string is kept beside
                        // the PTI name.
                        if (output[1] == "-" || output[1] == "未知V90系列所有情况")
                        {
                            output[1] = "6SL3210-5FXXX-XUAX";
                        }
                        break;
                }
                // The returned array is the one OrderNumber built, changed in place only by the
                // matching case above.
                return output;
            }
        }
    }
}
