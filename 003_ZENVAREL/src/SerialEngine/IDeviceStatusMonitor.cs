using System;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Watches devices through window messages sent to a form handle.
    /// </summary>
    public interface IDeviceStatusMonitor : IDisposable
    {
        /// <summary>
        /// Register for device change notifications.
        /// </summary>
        /// <param name="frmReceiver">Callback</param>
        /// <remarks>
        /// Uses Form.Handle to access HWND.
        /// </remarks>
        void RegisterNotificationReceiver(Form frmReceiver);
        /// <summary>
        /// Register for device change notifications.
        /// </summary>
        /// <param name="hReceiver">HWND of client</param>
        void RegisterNotificationReceiver(IntPtr hReceiver);

        /// <summary>
        /// Call before the receiving window is destroyed.
        /// </summary>
        void UnregisterNotificationReceiver();

        /// <summary>
        /// Feed WndProc messages here.
        /// </summary>
        void FilterDeviceChangeNotifiedMessages(ref Message m);
    }
}
