using System;
using System.IO;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Interface to managed serial ports.
    /// </summary>
    public interface ISerialPort :IDisposable
    {
        /// <summary>
        /// Expose a data stream for communications.
        /// </summary>
        Stream BaseStream { get; }
        /// <summary>
        /// Get or set the serial port baud rate.
        /// </summary>
        Int32 BaudRate { get; set; }
        /// <summary>
        /// Indicate if the device is connected and ready for data communications.
        /// </summary>
        Boolean IsOpen { get; }
        /// <summary>
        /// Open the port and prepare for communications.
        /// </summary>
        void Open();
        /// <summary>
        /// Close the port and break the connection.
        /// </summary>
        void Close();
        /// <summary>
        /// Configure the port as desired.
        /// </summary>
        /// <param name="cfg">Configuration object.</param>
        void ApplyConfiguration(RS232PortConfiguration cfg);
        /// <summary>
        /// Indicate if the port can issue a device reset.
        /// </summary>
        Boolean CanResetDevice { get; }
        /// <summary>
        /// Issue a device reset command.
        /// </summary>
        void ResetDevice();
        /// <summary>
        /// Send the data buffer via the managed port.
        /// </summary>
        /// <param name="abyBuffer">Data source.</param>
        /// <param name="nOffset">Offset into buffer.</param>
        /// <param name="nCount">Byte count to send.</param>
        void Write(Byte[] abyBuffer, Int32 nOffset, Int32 nCount);
    }
}
