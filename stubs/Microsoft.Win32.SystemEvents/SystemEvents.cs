// Stand-in for Microsoft.Win32.SystemEvents, Windows' system event notifications, which throws
// PlatformNotSupportedException off Windows. Only the tests use it, so that PeripheralModel can be
// constructed on Linux; the program itself keeps the real assembly of the WPF framework.
namespace Microsoft.Win32
{
    public static class SystemEvents
    {
        /// <summary>
        /// Never raised: a machine with no displays never changes their settings, so a handler is
        /// taken and dropped.
        /// </summary>
        public static event EventHandler DisplaySettingsChanged
        {
            add { }
            remove { }
        }
    }
}
