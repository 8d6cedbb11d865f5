using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Abstract manager of serial ports.
    /// </summary>
    public interface IPortManager
    {
        /// <summary>
        /// Adds a port by name and returns its info.
        /// </summary>
        RS232PortInfo AddPort(RS232PortName NewPort);
        RS232PortInfo GetPort(RS232PortName NewPort);
        /// <summary>
        /// The flags choose which ports to list: a None entry, missing ports and virtual ports.
        /// </summary>
        List<RS232PortInfo> GetSerialPortNames(Boolean bIncludeNone, Boolean bIncludeMissing, Boolean bIncludeVirtual, SharedRS232Port Source);
        /// <summary>
        /// Device-change notifications go to the form's window handle. The handle returned here
        /// must be passed to UnregisterNotifications later.
        /// </summary>
        IntPtr RegisterNotifications(Form frmRecipient);
        void UnregisterNotifications(IntPtr hNotificationHandle);
        /// <summary>
        /// Call this from the form's WndProc so device-change messages raise PortAdded and
        /// PortRemoved.
        /// </summary>
        void FilterDeviceChangeNotifiedMessages(ref Message m);
        /// <summary>
        /// Notification that a port has been added to the ports available.
        /// </summary>
        event EventHandler<PortEventArgs> PortAdded;
        /// <summary>
        ///  Notification that a port has been added to the ports available.
        /// </summary>
        event EventHandler<PortEventArgs> PortRemoved;
        /// <summary>
        /// Notification that the description of a known port has changed.
        /// </summary>
        event EventHandler<PortDescriptionChangedEventArgs> DescriptionChanged;
    }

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
