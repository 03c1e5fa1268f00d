using System;

namespace MelsaBex.Types
{
    /// <summary>
    /// Enum representing the type of peripherals.
    /// </summary>
    public enum PeripheralType
    {
        /// <summary>
        /// Only PeripheralType.Monitor is set by the models shown here.
        /// </summary>
        Monitor,
        Unknown
    }
}
