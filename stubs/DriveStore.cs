// Stand-in for the drives (SINAMICS control units) behind the Sharp7 stand-in. Not a real
// drive and no network: one JSON data file, path from the environment variable S7_DRIVES_FILE
// (default drives.json in the current working directory), keyed by
// IP -> drive object number -> parameter number -> number, or array of numbers (by index).
// Reads return the file's values encoded as the word length asks; writes store into the file.
// The file is re-read when its last-write time or length changes, so a test can add or drop
// an IP while the service runs.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sharp7
{
    internal sealed class DriveStore
    {
        public const string PathVariable = "S7_DRIVES_FILE";

        private static readonly Dictionary<string, DriveStore> stores = new Dictionary<string, DriveStore>();

        private readonly object sync = new object();
        private readonly string path;
        private JObject root = new JObject();
        private DateTime stamp = DateTime.MinValue;
        private long length = -1;

        private DriveStore(string path)
        {
            this.path = path;
        }

        /// <summary>The store for the file S7_DRIVES_FILE names now.</summary>
        public static DriveStore Current
        {
            get
            {
                string name = Environment.GetEnvironmentVariable(PathVariable);
                string full = Path.GetFullPath(string.IsNullOrWhiteSpace(name) ? "drives.json" : name);
                lock (stores)
                {
                    DriveStore store;
                    if (!stores.TryGetValue(full, out store))
                    {
                        store = new DriveStore(full);
                        stores[full] = store;
                    }
                    return store;
                }
            }
        }

        public bool HasIp(string ip)
        {
            lock (sync)
            {
                Refresh();
                return ip != null && root[ip] is JObject;
            }
        }

        /// <summary>Runs the items against one IP. Returns per-item results, or null when the IP
        /// is not (any more) in the file.</summary>
        public int[] Run(string ip, List<DrvItem> items, bool write)
        {
            lock (sync)
            {
                Refresh();
                JObject device = ip == null ? null : root[ip] as JObject;
                if (device == null)
                {
                    return null;
                }
                int[] results = new int[items.Count];
                bool changed = false;
                for (int i = 0; i < items.Count; i++)
                {
                    DrvItem item = items[i];
                    if (item.PresetError != 0)
                    {
                        results[i] = item.PresetError;
                    }
                    else if (write)
                    {
                        results[i] = WriteItem(device, item);
                        changed |= results[i] == 0;
                    }
                    else
                    {
                        results[i] = ReadItem(device, item);
                    }
                }
                if (changed)
                {
                    Save();
                }
                return results;
            }
        }

        private void Refresh()
        {
            FileInfo info = new FileInfo(path);
            if (!info.Exists)
            {
                root = new JObject();
                stamp = DateTime.MinValue;
                length = -1;
                return;
            }
            if (info.LastWriteTimeUtc == stamp && info.Length == length)
            {
                return;
            }
            try
            {
                JObject loaded = JObject.Parse(File.ReadAllText(path));
                root = loaded;
                stamp = info.LastWriteTimeUtc;
                length = info.Length;
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is InvalidCastException)
            {
                // Half-written or unreadable: keep the data held so far and try again next time.
            }
        }

        private void Save()
        {
            string temp = path + "." + Environment.ProcessId.ToString(CultureInfo.InvariantCulture) + ".tmp";
            try
            {
                // Written whole, then moved over the file, so a reader never sees half a file.
                File.WriteAllText(temp, root.ToString(Formatting.Indented));
                File.Move(temp, path, true);
                FileInfo info = new FileInfo(path);
                stamp = info.LastWriteTimeUtc;
                length = info.Length;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The file cannot be written: the values stay in memory until the file changes.
            }
        }

        private static string Key(int number)
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        private static JToken Element(JToken parameter, int index)
        {
            if (parameter is JArray array)
            {
                return index < array.Count ? array[index] : null;
            }
            return index == 0 ? parameter : null;
        }

        private static bool IsNumber(JToken value)
        {
            return value != null && (value.Type == JTokenType.Integer || value.Type == JTokenType.Float);
        }

        private int ReadItem(JObject device, DrvItem item)
        {
            JObject drive = device[Key(item.Drive)] as JObject;
            JToken parameter = drive?[Key(item.Parameter)];
            if (parameter == null || parameter.Type == JTokenType.Null)
            {
                return S7Codes.errCliItemNotAvailable;
            }
            byte[] bytes = new byte[item.Count * item.ElementSize];
            for (int k = 0; k < item.Count; k++)
            {
                JToken value = Element(parameter, item.Index + k);
                if (value == null)
                {
                    return S7Codes.errCliAddressOutOfRange;
                }
                if (!IsNumber(value))
                {
                    return S7Codes.errCliItemNotAvailable;
                }
                int wordLen = item.WordLen != 0 ? item.WordLen
                    : item.ElementSize == 2 ? 5 : value.Type == JTokenType.Float ? 8 : 7;
                int pos = k * item.ElementSize;
                try
                {
                    switch (wordLen)
                    {
                        case 4:
                        case 5:
                            S7.SetWordAt(bytes, pos, unchecked((ushort)ToLong(value)));
                            break;
                        case 6:
                        case 7:
                            S7.SetDWordAt(bytes, pos, unchecked((uint)ToLong(value)));
                            break;
                        default:
                            S7.SetRealAt(bytes, pos, (float)value.Value<double>());
                            break;
                    }
                }
                catch (Exception ex) when (ex is OverflowException || ex is InvalidCastException || ex is FormatException)
                {
                    return S7Codes.errCliInvalidValue;
                }
            }
            Array.Copy(bytes, 0, item.Buffer, 0, bytes.Length);
            return 0;
        }

        private static long ToLong(JToken value)
        {
            if (value.Type == JTokenType.Float)
            {
                return unchecked((long)Math.Round(value.Value<double>()));
            }
            return value.Value<long>();
        }

        private int WriteItem(JObject device, DrvItem item)
        {
            string driveKey = Key(item.Drive);
            JObject drive = device[driveKey] as JObject;
            if (drive == null)
            {
                drive = new JObject();
                device[driveKey] = drive;
            }
            string parameterKey = Key(item.Parameter);
            for (int k = 0; k < item.Count; k++)
            {
                int index = item.Index + k;
                JToken old = Element(drive[parameterKey], index);
                if (!IsNumber(old))
                {
                    old = null;
                }
                int pos = k * item.ElementSize;
                int wordLen = item.WordLen != 0 ? item.WordLen : GuessWordLen(old, item.Buffer, pos, item.ElementSize);
                Store(drive, parameterKey, index, Decode(item.Buffer, pos, wordLen, old));
            }
            return 0;
        }

        /// <summary>Type of a write that gives only its size: the parameter's own type if the
        /// file has it (a number with a decimal point is a real), else a guess from the bits.</summary>
        private static int GuessWordLen(JToken old, byte[] buffer, int pos, int elementSize)
        {
            if (elementSize == 2)
            {
                return 5;
            }
            if (old != null)
            {
                return old.Type == JTokenType.Float ? 8 : 7;
            }
            int asInt = S7.GetDIntAt(buffer, pos);
            float asReal = S7.GetRealAt(buffer, pos);
            if (asInt >= -(1 << 24) && asInt <= (1 << 24))
            {
                return 7;
            }
            float magnitude = Math.Abs(asReal);
            return float.IsFinite(asReal) && magnitude >= 1e-6f && magnitude <= 1e9f ? 8 : 7;
        }

        private static JValue Decode(byte[] buffer, int pos, int wordLen, JToken old)
        {
            long oldInteger = old != null && old.Type == JTokenType.Integer ? ToLong(old) : 0;
            switch (wordLen)
            {
                case 4:
                    return new JValue(S7.GetUIntAt(buffer, pos));
                case 5:
                    // A parameter the file holds above the int16 range is kept unsigned.
                    return oldInteger > short.MaxValue
                        ? new JValue(S7.GetUIntAt(buffer, pos))
                        : new JValue(S7.GetIntAt(buffer, pos));
                case 6:
                    return new JValue(S7.GetUDIntAt(buffer, pos));
                case 7:
                    return oldInteger > int.MaxValue
                        ? new JValue(S7.GetUDIntAt(buffer, pos))
                        : new JValue(S7.GetDIntAt(buffer, pos));
                default:
                    float real = S7.GetRealAt(buffer, pos);
                    // Shortest text of the float, so the file shows 1.1 rather than 1.100000023841858.
                    return new JValue(double.Parse(real.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            }
        }

        private static void Store(JObject drive, string parameterKey, int index, JValue value)
        {
            JToken parameter = drive[parameterKey];
            if (index == 0 && !(parameter is JArray))
            {
                drive[parameterKey] = value;
                return;
            }
            JArray array = parameter as JArray;
            if (array == null)
            {
                array = new JArray();
                if (parameter != null && parameter.Type != JTokenType.Null)
                {
                    array.Add(parameter);
                }
                drive[parameterKey] = array;
            }
            while (array.Count <= index)
            {
                array.Add(0);
            }
            array[index] = value;
        }
    }
}
