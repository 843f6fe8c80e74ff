// Stand-in for the Sharp7 S7 client library (S7Client, S7MultiVar, S7DrvMultiVar, static S7).
// This is NOT the real library: it opens no network connection. It reads and writes the
// in-process drive stand-in (DriveStore.cs, a JSON data file). Only the members the service
// calls are here. Values are big-endian as on the wire; word length 5 = 2 bytes (int),
// 7 = 4 bytes (dint), 8 = 4 bytes (real); result 0 = success, ErrorText(0) = "OK".
using System.Globalization;

namespace Sharp7
{
    /// <summary>Result codes and word lengths used by the stand-in.</summary>
    internal static class S7Codes
    {
        public const int errTCPConnectionFailed = 0x00000003;
        public const int errTCPConnectionReset = 0x00000008;
        public const int errTCPNotConnected = 0x00000009;
        public const int errCliInvalidParams = 0x00200000;
        public const int errCliInvalidWordLen = 0x00500000;
        public const int errCliAddressOutOfRange = 0x00900000;
        public const int errCliItemNotAvailable = 0x00C00000;
        public const int errCliInvalidValue = 0x00D00000;

        public const int S7AreaDB = 0x84;

        /// <summary>Bytes per element for a word length, 0 if the stand-in does not support it.</summary>
        public static int ElementSize(int wordLen)
        {
            switch (wordLen)
            {
                case 4: // Word
                case 5: // Int
                    return 2;
                case 6: // DWord
                case 7: // DInt
                case 8: // Real
                    return 4;
                default:
                    return 0;
            }
        }

        public static string Text(int error)
        {
            switch (error)
            {
                case 0: return "OK";
                case errTCPConnectionFailed: return "TCP : Connection failed";
                case errTCPConnectionReset: return "TCP : Connection reset by the peer";
                case errTCPNotConnected: return "CLI : Client not connected";
                case errCliInvalidParams: return "CLI : Invalid parameter(s) supplied";
                case errCliInvalidWordLen: return "CLI : Invalid word length";
                case errCliAddressOutOfRange: return "CPU : Address out of range";
                case errCliItemNotAvailable: return "CPU : Item not available";
                case errCliInvalidValue: return "CPU : Invalid value supplied";
                default: return "CLI : Unknown error (0x" + error.ToString("X8", CultureInfo.InvariantCulture) + ")";
            }
        }
    }

    /// <summary>One read or write of a drive parameter (by drive object, parameter, index).</summary>
    internal sealed class DrvItem
    {
        public int Drive;
        public int Parameter;
        public int Index;
        public int Count;
        public int WordLen;     // 0 = the drive's own type (DB-style access that gives only a size)
        public int ElementSize; // bytes per element
        public byte[] Buffer;
        public int PresetError; // non-zero: the item is refused before it reaches the drive
    }

    public class S7Client
    {
        private readonly object sync = new object();
        private DriveStore store;
        private string ip;
        private bool connected;

        public int ConnectTo(string Address, int Rack, int Slot)
        {
            lock (sync)
            {
                connected = false;
                ip = Address?.Trim();
                store = DriveStore.Current;
                if (string.IsNullOrEmpty(ip) || !store.HasIp(ip))
                {
                    return S7Codes.errTCPConnectionFailed;
                }
                connected = true;
                return 0;
            }
        }

        public int Disconnect()
        {
            lock (sync)
            {
                connected = false;
                return 0;
            }
        }

        /// <summary>True while connected and the IP is still in the drive data file.</summary>
        public bool Connected
        {
            get
            {
                lock (sync)
                {
                    if (connected && !store.HasIp(ip))
                    {
                        connected = false;
                    }
                    return connected;
                }
            }
        }

        public string ErrorText(int Error)
        {
            return S7Codes.Text(Error);
        }

        /// <summary>
        /// DB-style write as the service uses it for drive parameters: DBNumber = parameter number,
        /// Start = drive object * 1024 + index, Size = 2 or 4 bytes (a multiple of 4 writes
        /// consecutive indexes). The value type is the parameter's own (see DriveStore).
        /// </summary>
        public int DBWrite(int DBNumber, int Start, int Size, byte[] Buffer)
        {
            DrvItem item = DbItem(DBNumber, Start, Size, Buffer);
            int[] results;
            int code = Run(new List<DrvItem> { item }, true, out results);
            return code != 0 ? code : results[0];
        }

        /// <summary>Reads Amount consecutive indexes of a drive parameter, starting at Start.</summary>
        public int ReadDrvArea(int DONumber, int ParameterNumber, int Start, int Amount, int WordLen, byte[] Buffer)
        {
            DrvItem item = DrvItemOf(DONumber, ParameterNumber, WordLen, Start, Amount, Buffer);
            int[] results;
            int code = Run(new List<DrvItem> { item }, false, out results);
            return code != 0 ? code : results[0];
        }

        internal static DrvItem DrvItemOf(int drive, int parameter, int wordLen, int index, int amount, byte[] buffer)
        {
            DrvItem item = new DrvItem
            {
                Drive = drive,
                Parameter = parameter,
                Index = index,
                Count = amount,
                WordLen = wordLen,
                ElementSize = S7Codes.ElementSize(wordLen),
                Buffer = buffer
            };
            if (item.ElementSize == 0)
            {
                item.PresetError = S7Codes.errCliInvalidWordLen;
            }
            else if (amount < 1 || index < 0 || buffer == null || buffer.Length < amount * item.ElementSize)
            {
                item.PresetError = S7Codes.errCliInvalidParams;
            }
            return item;
        }

        internal static DrvItem DbItem(int db, int start, int size, byte[] buffer)
        {
            int elementSize = size == 2 ? 2 : 4;
            DrvItem item = new DrvItem
            {
                Drive = start / 1024,
                Parameter = db,
                Index = start % 1024,
                Count = size / elementSize,
                WordLen = 0,
                ElementSize = elementSize,
                Buffer = buffer
            };
            if (size < 2 || size % elementSize != 0 || start < 0 || buffer == null || buffer.Length < size)
            {
                item.PresetError = S7Codes.errCliInvalidParams;
            }
            return item;
        }

        /// <summary>Runs a batch against the drives; returns 0 or a connection error.</summary>
        internal int Run(List<DrvItem> items, bool write, out int[] results)
        {
            lock (sync)
            {
                int code = 0;
                results = null;
                if (!connected)
                {
                    code = S7Codes.errTCPNotConnected;
                }
                else
                {
                    // One request to a drive takes a few milliseconds on the wire.
                    Thread.Sleep(2);
                    results = store.Run(ip, items, write);
                    if (results == null)
                    {
                        connected = false;
                        code = S7Codes.errTCPConnectionReset;
                    }
                }
                if (code != 0)
                {
                    results = new int[items.Count];
                    for (int i = 0; i < results.Length; i++)
                    {
                        results[i] = code;
                    }
                }
                return code;
            }
        }
    }

    /// <summary>Batch of DB-area items (the service reads drive parameters as DB = parameter,
    /// start = drive object * 1024 + index).</summary>
    public class S7MultiVar
    {
        private readonly S7Client client;
        private readonly List<DrvItem> items = new List<DrvItem>();
        public int[] Results = new int[20];

        public S7MultiVar(S7Client Client)
        {
            client = Client;
        }

        public bool Add(int Area, int WordLen, int DBNumber, int Start, int Amount, ref byte[] Buffer)
        {
            int unit = WordLen == 1 || WordLen == 2 || WordLen == 3 ? 1 : S7Codes.ElementSize(WordLen);
            DrvItem item = S7Client.DbItem(DBNumber, Start, Amount * unit, Buffer);
            if (unit == 0)
            {
                item.PresetError = S7Codes.errCliInvalidWordLen;
            }
            else if (Area != S7Codes.S7AreaDB)
            {
                item.PresetError = S7Codes.errCliInvalidParams;
            }
            lock (items)
            {
                items.Add(item);
            }
            return true;
        }

        public int Read()
        {
            return BatchRunner.Run(client, items, false, r => Results = r);
        }
    }

    /// <summary>Batch of drive-parameter items (drive object, parameter, index).</summary>
    public class S7DrvMultiVar
    {
        private readonly S7Client client;
        private readonly List<DrvItem> items = new List<DrvItem>();
        public int[] Results = new int[20];

        public S7DrvMultiVar(S7Client Client)
        {
            client = Client;
        }

        public bool DrvAdd(int DONumber, int ParameterNumber, int WordLen, int Index, int Amount, ref byte[] Buffer)
        {
            DrvItem item = S7Client.DrvItemOf(DONumber, ParameterNumber, WordLen, Index, Amount, Buffer);
            lock (items)
            {
                items.Add(item);
            }
            return true;
        }

        public int ReadDrv()
        {
            return BatchRunner.Run(client, items, false, r => Results = r);
        }

        public int WriteDrv()
        {
            return BatchRunner.Run(client, items, true, r => Results = r);
        }
    }

    internal static class BatchRunner
    {
        /// <summary>Takes the batch (and clears it), runs it, hands on per-item results.</summary>
        public static int Run(S7Client client, List<DrvItem> items, bool write, Action<int[]> setResults)
        {
            List<DrvItem> batch;
            lock (items)
            {
                batch = new List<DrvItem>(items);
                items.Clear();
            }
            int[] results;
            int code;
            if (batch.Count == 0)
            {
                code = S7Codes.errCliInvalidParams;
                results = new int[] { code };
            }
            else if (client == null)
            {
                code = S7Codes.errTCPNotConnected;
                results = Enumerable.Repeat(code, batch.Count).ToArray();
            }
            else
            {
                code = client.Run(batch, write, out results);
            }
            int[] padded = new int[Math.Max(20, results.Length)];
            Array.Copy(results, padded, results.Length);
            setResults(padded);
            return code;
        }
    }

    /// <summary>Big-endian value helpers (the ones the service calls).</summary>
    public static class S7
    {
        public static short GetIntAt(byte[] Buffer, int Pos)
        {
            return (short)((Buffer[Pos] << 8) | Buffer[Pos + 1]);
        }

        public static ushort GetUIntAt(byte[] Buffer, int Pos)
        {
            return (ushort)((Buffer[Pos] << 8) | Buffer[Pos + 1]);
        }

        public static int GetDIntAt(byte[] Buffer, int Pos)
        {
            return (Buffer[Pos] << 24) | (Buffer[Pos + 1] << 16) | (Buffer[Pos + 2] << 8) | Buffer[Pos + 3];
        }

        public static uint GetUDIntAt(byte[] Buffer, int Pos)
        {
            return (uint)GetDIntAt(Buffer, Pos);
        }

        public static float GetRealAt(byte[] Buffer, int Pos)
        {
            return BitConverter.Int32BitsToSingle(GetDIntAt(Buffer, Pos));
        }

        public static void SetIntAt(byte[] Buffer, int Pos, short Value)
        {
            SetWordAt(Buffer, Pos, (ushort)Value);
        }

        public static void SetUIntAt(byte[] Buffer, int Pos, ushort Value)
        {
            SetWordAt(Buffer, Pos, Value);
        }

        public static void SetWordAt(byte[] Buffer, int Pos, ushort Value)
        {
            Buffer[Pos] = (byte)(Value >> 8);
            Buffer[Pos + 1] = (byte)Value;
        }

        public static void SetDIntAt(byte[] Buffer, int Pos, int Value)
        {
            SetDWordAt(Buffer, Pos, (uint)Value);
        }

        public static void SetUDIntAt(byte[] Buffer, int Pos, uint Value)
        {
            SetDWordAt(Buffer, Pos, Value);
        }

        public static void SetDWordAt(byte[] Buffer, int Pos, uint Value)
        {
            Buffer[Pos] = (byte)(Value >> 24);
            Buffer[Pos + 1] = (byte)(Value >> 16);
            Buffer[Pos + 2] = (byte)(Value >> 8);
            Buffer[Pos + 3] = (byte)Value;
        }

        public static void SetRealAt(byte[] Buffer, int Pos, float Value)
        {
            SetDWordAt(Buffer, Pos, (uint)BitConverter.SingleToInt32Bits(Value));
        }
    }
}
