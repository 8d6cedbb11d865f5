using System;
using System.Collections.Generic;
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
        /// Notification that a port has been removed from the ports available.
        /// </summary>
        event EventHandler<PortEventArgs> PortRemoved;
        /// <summary>
        /// Notification that the description of a known port has changed.
        /// </summary>
        event EventHandler<PortDescriptionChangedEventArgs> DescriptionChanged;
    }
}
