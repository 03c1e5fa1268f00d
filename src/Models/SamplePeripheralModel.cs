/*
 * Replaces the WMI query with two fixed monitors; the base constructor calls GetMonitorIDs, so
 * this runs on construction and on each display settings change.
 */
using MelsaBex.Types;

namespace MelsaBex.Models
{
    public class SamplePeripheralModel : PeripheralModel
    {
        internal override void GetMonitorIDs()
        {
            // Clearing first keeps repeated refreshes from duplicating entries.
            Peripherals.Clear();

            Peripherals.Add(new PeripheralInformation
            {
                SerialNumber = "123456789",
                Name = "Sample Monitor 1",
                DeviceType = PeripheralType.Monitor
            });

            Peripherals.Add(new PeripheralInformation
            {
                SerialNumber = "987654321",
                Name = "Sample Monitor 2",
                DeviceType = PeripheralType.Monitor
            });
        }
    }
}
