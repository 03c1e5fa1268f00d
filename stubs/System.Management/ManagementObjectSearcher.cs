// Stand-in for the System.Management package (WMI, Windows' own), for the tests off Windows. It
// answers the one query PeripheralModel makes, WmiMonitorID in root\wmi, from the monitors' EDID
// blocks as Linux exposes them in /sys/class/drm/*/edid; the environment variable
// MELSABEX_EDID_DIR points it at another folder of that layout. It holds only the members
// PeripheralModel calls, in the shapes of the real package so that the app's compiled calls bind.
namespace System.Management
{
    // The searcher, the collection and the objects are disposable as in the real package; here
    // they hold no handles, so Dispose has nothing to release.
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (!_query.Contains("WmiMonitorID", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("This stand-in answers only WmiMonitorID: " + _query);

            string folder = Environment.GetEnvironmentVariable("MELSABEX_EDID_DIR") ?? "/sys/class/drm";
            var monitors = new List<ManagementBaseObject>();
            if (Directory.Exists(folder))
            {
                foreach (string connector in Directory.GetDirectories(folder).Order(StringComparer.Ordinal))
                {
                    string edidPath = Path.Combine(connector, "edid");
                    if (!File.Exists(edidPath))
                        continue;
                    byte[] edid = File.ReadAllBytes(edidPath);
                    // A connector with no monitor has an empty file; a base block is 128 bytes.
                    if (edid.Length < 128)
                        continue;
                    monitors.Add(new ManagementObject(new Dictionary<string, object?>
                    {
                        ["SerialNumberID"] = DescriptorText(edid, 0xFF),
                        ["UserFriendlyName"] = DescriptorText(edid, 0xFC),
                    }));
                }
            }
            return new ManagementObjectCollection(monitors);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The text of the base block's display descriptor with this tag, up to its 0x0A end, as
        /// WMI gives it: one UInt16 a character, padded with zeros. Null when there is none.
        /// </summary>
        private static ushort[]? DescriptorText(byte[] edid, byte tag)
        {
            // The four 18-byte descriptors start at 54; a display descriptor begins 00 00 00 tag 00
            // and holds 13 bytes of text.
            for (int offset = 54; offset <= 108; offset += 18)
            {
                if (edid[offset] != 0 || edid[offset + 1] != 0 || edid[offset + 3] != tag)
                    continue;
                var text = new ushort[16];
                for (int i = 0; i < 13 && edid[offset + 5 + i] != 0x0A; i++)
                    text[i] = edid[offset + 5 + i];
                return text;
            }
            return null;
        }
    }

    public class ManagementObjectCollection : IDisposable
    {
        private readonly List<ManagementBaseObject> _objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            _objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(_objects);

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            private readonly List<ManagementBaseObject> _objects;
            private int _index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> objects)
            {
                _objects = objects;
            }

            public ManagementBaseObject Current => _objects[_index];

            public bool MoveNext() => ++_index < _objects.Count;

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly Dictionary<string, object?> _properties;

        internal ManagementBaseObject(Dictionary<string, object?> properties)
        {
            _properties = properties;
        }

        public object? this[string propertyName] => _properties[propertyName];

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object?> properties) : base(properties)
        {
        }
    }
}
