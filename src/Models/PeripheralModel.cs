using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Management;
using MelsaBex.Types;

namespace MelsaBex.Models
{
    /// <summary>
    /// Holds the monitors found through WMI and the subset the user has selected in the list view.
    /// </summary>
    public class PeripheralModel
    {
        /// <summary>
        /// Observable so a bound list view updates as the collection is cleared and refilled.
        /// </summary>
        public ObservableCollection<PeripheralInformation> Peripherals { get; } = new ObservableCollection<PeripheralInformation>();
        public List<PeripheralInformation> SelectedPeripherals { get; } = new List<PeripheralInformation>();

        public PeripheralModel()
        {
            // Runs through the virtual method, so a subclass override is what fills the list
            // during construction.
            GetMonitorIDs();
            
            // Subscribe to display settings change event to auto-refresh monitor list.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
        }

        private void OnDisplaySettingsChanged(object? sender, EventArgs e)
        {
            // Refresh monitor list automatically when display settings change.
            GetMonitorIDs();
        }

        /// <summary>
        /// Rebuilds the list from scratch on every call; on any failure the list stays empty or
        /// partly filled and the error is only written to the console.
        /// </summary>
        internal virtual void GetMonitorIDs()
        {
            Peripherals.Clear();

            try
            {
                // Create a WMI query searcher for *root/wmi.WmiMonitorID* - This is the standard way to
                // get monitor information from Windows via WMI. It is typically used in PowerShell scripts or WMI tools.
                // The searcher, the collection and each object hold WMI handles, released on
                // every rebuild.
                using var searcher = new System.Management.ManagementObjectSearcher("root\\wmi", "SELECT * FROM WmiMonitorID");

                // Invoke the get-operation on the query.
                using ManagementObjectCollection queryCollection = searcher.Get();

                foreach (ManagementObject mo in queryCollection)
                {
                    // Released at the end of each pass, a skipped monitor included.
                    using var managementObject = mo;
                    // The WMI string properties come back as UInt16 arrays padded with zeros, not
                    // as strings.
                    var serialNumberIDArr = (ushort[])mo["SerialNumberID"];
                    if(serialNumberIDArr != null && serialNumberIDArr.Length != 0)
                    {
                        string serialNumber = GetStringFromUInt16Array(serialNumberIDArr);
                        // After trimming the zero padding, serials shorter than two characters are
                        // treated as no usable monitor and skipped.
                        if (serialNumber.Length < 2) continue; // Skip idle monitor info.

                        var userFriendlyNameArr = (ushort[])mo["UserFriendlyName"];
                        // A missing or empty name array yields a null Name rather than an empty
                        // string.
                        string? userFriendlyName = userFriendlyNameArr != null && userFriendlyNameArr.Length != 0 ? GetStringFromUInt16Array(userFriendlyNameArr) : null;

                        var peripheralInfo = new PeripheralInformation()
                        {
                            SerialNumber = serialNumber, 
                            Name = userFriendlyName, 
                            DeviceType = Types.PeripheralType.Monitor
                        };                       

                        Peripherals.Add(peripheralInfo);
                    }                    
                }
            }
            catch (Exception ex) 
            {
                Console.WriteLine("An error occurred while retrieving monitor information: " + ex.Message);
            }
        }

        /// <summary>
        /// Each UInt16 becomes one UTF-16 char; only trailing zeros are trimmed, e.g.
        /// {0x41,0x42,0,0} gives "AB".
        /// </summary>
        private static string GetStringFromUInt16Array(ushort[] array)
        {
            // Convert ushort to char and trim null characters
            return new string(Array.ConvertAll(array, x => (char)x)).TrimEnd('\0');
        }
    }
}
