using Xunit;

namespace MelsaBex.Tests
{
    /// <summary>
    /// The monitor list, through PeripheralModel as PlaceDataModel creates it, on a folder of EDID
    /// blocks laid out as /sys/class/drm, which the WMI stand-in in stubs/ reads.
    /// </summary>
    public class PeripheralModelTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("melsabex-edid-").FullName;
        private readonly string? _previousFolder = Environment.GetEnvironmentVariable("MELSABEX_EDID_DIR");

        public PeripheralModelTests()
        {
            AddConnector("card0-DP-1", Edid(serial: "SN-0042", name: "Office 27"));
            AddConnector("card0-DP-2", Edid(serial: "7", name: "Idle"));
            AddConnector("card0-DP-3", Edid(serial: "SN-0099", name: null));
            // A connector with no monitor attached has an empty EDID.
            AddConnector("card0-HDMI-A-1", Array.Empty<byte>());
            Environment.SetEnvironmentVariable("MELSABEX_EDID_DIR", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MELSABEX_EDID_DIR", _previousFolder);
            Directory.Delete(_folder, true);
        }

        private void AddConnector(string connector, byte[] edid)
        {
            string path = Directory.CreateDirectory(Path.Combine(_folder, connector)).FullName;
            File.WriteAllBytes(Path.Combine(path, "edid"), edid);
        }

        /// <summary>
        /// A 128-byte EDID base block: a timing descriptor first, then the serial and name display
        /// descriptors where given, each text ended by 0x0A and padded with spaces.
        /// </summary>
        private static byte[] Edid(string serial, string? name)
        {
            var edid = new byte[128];
            new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 }.CopyTo(edid, 0);
            edid[54] = 0x01; // A detailed timing descriptor has a non-zero pixel clock.
            Descriptor(edid, 72, 0xFF, serial);
            if (name != null)
                Descriptor(edid, 90, 0xFC, name);
            return edid;
        }

        private static void Descriptor(byte[] edid, int offset, byte tag, string text)
        {
            edid[offset + 3] = tag;
            var bytes = (text + "\n").PadRight(13).Select(c => (byte)c).ToArray();
            bytes.CopyTo(edid, offset + 5);
        }

        [Fact]
        public void Monitors_AreListedWithSerialAndName_SkippingOneCharacterSerials()
        {
            var model = new PlaceDataModel();

            var monitors = model.PeripheralModel.Peripherals;
            Assert.Equal(new[] { "SN-0042", "SN-0099" }, monitors.Select(m => m.SerialNumber));
            Assert.Equal("Office 27", monitors[0].Name);
            Assert.Null(monitors[1].Name);
            Assert.All(monitors, m => Assert.Equal(MelsaBex.Types.PeripheralType.Monitor, m.DeviceType));
        }

        [Fact]
        public void ListedMonitor_AssignedToADesk_IsFoundOnThatDesk()
        {
            var model = new PlaceDataModel();
            string csv = Path.Combine(_folder, "places.csv");
            File.WriteAllLines(csv, new[]
            {
                "LocationId,LocationName,LevelId,LevelName,ZoneId,ZoneName,PlaceId,PlaceName,SerialNumber",
                "S1,Site,1,Ground,Z1,North,P1,Desk 1,",
            });
            model.LoadPlaces(csv);
            model.SelectedPlace = model.Locations[0].Levels[0].Zones[0].Places[0];
            model.PeripheralModel.SelectedPeripherals.Add(model.PeripheralModel.Peripherals[0]);

            // As the Assign button does.
            model.AssignSerials(model.PeripheralModel.SelectedPeripherals.Select(p => p.SerialNumber).ToList(), model.SelectedPlace);

            Assert.Same(model.SelectedPlace, model.PlaceFor("SN-0042"));
        }
    }
}
