/*
 * Discovers serial ports on Windows and fills in their device descriptions. The constructor starts
 * a background thread that first refreshes the known ports. The thread then waits for port names
 * queued by UpdatePortInfo, looks them up with a WMI query of Plug and Play devices, and passes
 * matches to SetDescription. Separately, a window can register for device-change broadcasts; its
 * message loop must route messages through FilterDeviceChangeNotifiedMessages, which turns port
 * arrival and removal into DeviceAdded and DeviceRemoved calls. Dispose signals the thread to
 * stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine
{
    /// <summary>This class does device discovery on Windows. It's built with some P/Invoke operations. The
    /// P/Invoke operations will silently fail on platforms other than Windows, but attempting to create an
    /// instance of this class outside of a windows environment will fail.</summary>
    public class PortManager_Windows : PortManager
    {
        /// <summary>
        /// Guards m_NamesToFind and the reset of m_evtNewPorts, which are shared between callers of
        /// UpdatePortInfo and the discovery thread.
        /// </summary>
        readonly object m_oPMWLock = new object();
        readonly Thread m_NameDiscoveryService;
        readonly List<string> m_NamesToFind = new List<string>();
        /// <summary>
        /// Tells the discovery thread to exit; it is also checked between WMI results so a long
        /// query can stop early.
        /// </summary>
        readonly ManualResetEvent m_evtTerminate = new ManualResetEvent(false);
        readonly ManualResetEvent m_evtNewPorts = new ManualResetEvent(false);

        public PortManager_Windows()
        {
            // A background thread does not keep the process alive if Dispose is never called.
            m_NameDiscoveryService = new Thread(PortNameDiscoverService) { Name = "PortNameDiscoveryService", IsBackground = true };
            m_NameDiscoveryService.Start();
        }

        protected override void Dispose(bool disposing)
        {
            m_evtTerminate.Set();
            // Waits at most one second; if the thread is still inside a WMI call, it is left
            // running.
            m_NameDiscoveryService.Join(1000);
            base.Dispose(disposing);
        }

        protected override void UpdatePortInfo(string strPort)
        {
            lock (m_oPMWLock)
            {
                // Names queue up until the thread wakes; a name added twice is matched and
                // reported twice.
                m_NamesToFind.Add(strPort);
                m_evtNewPorts.Set();
            }
        }

        void PortNameDiscoverService()
        {
            var waiters = new WaitHandle[2] { m_evtTerminate, m_evtNewPorts };
            UpdateKnownSerialPorts();
            // WaitAny returns the index of the signalled handle; index 0 is the terminate event,
            // and it wins when both events are set, which ends the loop.
            while (WaitHandle.WaitAny(waiters) != 0)
            {
                List<string> lstNamesToFind;
                lock (m_oPMWLock)
                {
                    lstNamesToFind = new List<string>(m_NamesToFind);
                    m_NamesToFind.Clear();
                    // UpdatePortInfo adds and sets under this same lock, so a name queued after
                    // the copy sets the event again after this reset and is never missed.
                    m_evtNewPorts.Reset();
                }

                // The WMI query runs outside the lock so new names can be queued meanwhile; one
                // query serves the whole batch.
                var lstPortDetails = FindPorts();
                foreach (var strPortId in lstNamesToFind)
                {
                    var ps = lstPortDetails.FirstOrDefault(x => string.Equals(x.PortName, strPortId, StringComparison.OrdinalIgnoreCase));
                    if (ps != null)
                    {
                        // Names with no matching device are dropped, not retried.
                        SetDescription(strPortId, ps.DeviceDescription, ps.DeviceId);
                    }
                }
            }
        }

        List<PortState> FindPorts()
        {
            var lstResults = new List<PortState>();

            // Doing port discovery on Windows is so much easier...
            try
            {
                var connection = new System.Management.ConnectionOptions();
                connection.Impersonation = System.Management.ImpersonationLevel.Impersonate;
                connection.Authentication = System.Management.AuthenticationLevel.Default;
                connection.EnablePrivileges = true;
                var wmiScope = new System.Management.ManagementScope();
                wmiScope.Path = new System.Management.ManagementPath("\\\\" + Environment.MachineName + "\\root\\CIMV2");
                wmiScope.Options = connection;
                wmiScope.Connect();
                var objectQuery = new System.Management.ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\"");
                using (var searcher = new System.Management.ManagementObjectSearcher(wmiScope, objectQuery))
                {
                    foreach (System.Management.ManagementObject tmpResult in searcher.Get())
                    {
                        // Checked per result so Dispose is not held up; an early stop returns an
                        // empty list.
                        if (m_evtTerminate.WaitOne(0))
                        {
                            return new List<PortState>();
                        }

                        if (tmpResult == null) { continue; }

                        var strCaption = tmpResult["Caption"]?.ToString();
                        var (strPort, strDesc) = ExtractPortAndDescription(strCaption);
                        var strDeviceId = tmpResult["DeviceId"]?.ToString();
                        if (!string.IsNullOrEmpty(strPort))
                        {
                            var ps = new PortState(strPort, true) { DeviceDescription = strDesc, DeviceId = strDeviceId };
                            lstResults.Add(ps);
                        }
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException cx)
            {
                // Each of the three handled failures is logged, and whatever ports were collected
                // before it are still returned.
                NLog.LogManager.GetCurrentClassLogger().Warn(cx, "Failed to retrieve device descriptions");
            }
            catch (System.Management.ManagementException mx)
            {
                NLog.LogManager.GetCurrentClassLogger().Warn(mx, "Failed to retrieve device descriptions");
            }
            catch (UnauthorizedAccessException uax)
            {
                NLog.LogManager.GetCurrentClassLogger().Warn(uax, "Failed to retrieve device descriptions");
            }

            return lstResults;
        }

        private (string, string) ExtractPortAndDescription(string strCaption)
        {
            if (!string.IsNullOrEmpty(strCaption))
            {
                // For a caption such as "USB Serial Device (COM3)", nStart points at "(COM", the
                // port becomes "COM3" and the description "USB Serial Device". A caption that
                // starts with "(COM" or lacks it yields (null, null), and the device is skipped.
                int nStart = strCaption.LastIndexOf("(COM");
                if (nStart > 0)
                {
                    string strPort = strCaption.Substring(nStart).Replace("(", string.Empty).Replace(")", string.Empty);
                    string strDesc = strCaption.Substring(0, nStart).Trim();
                    return (strPort, strDesc);
                }
            }
            return (null, null);
        }

        #region Windows DEVICE_INTERFACE registration header defs

        /// <summary>
        /// Mirrors the Windows DEV_BROADCAST_DEVICEINTERFACE layout, with Name standing for the
        /// start of the variable-length name field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct DevBroadcastDeviceinterface
        {
            internal int Size;
            internal int DeviceType;
            internal int Reserved;
            internal Guid ClassGuid;
            internal short Name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, Int32 flags);

        [DllImport("user32.dll")]
        static extern bool UnregisterDeviceNotification(IntPtr handle);

        const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
        const int WM_DEVICECHANGE = 0x0219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        const int DBT_DEVNODES_CHANGED = 0x0007;
        const int DBT_DEVTYP_PORT = 0x0003;

        #endregion

        public override IntPtr RegisterNotifications(Form frmRecipient)
        {
            return RegisterNotifications(frmRecipient.Handle);
        }

        public IntPtr RegisterNotifications(IntPtr hReceiver)
        {
            IntPtr deviceNotificationHandle = IntPtr.Zero;
            try
            {
                var guidInterfaceClass = new Guid(635162193, 27791, 19058, 138, 109, 181, 76, 43, 79, 200, 53);
                var devBroadcastDeviceInterface = new DevBroadcastDeviceinterface {
                        DeviceType = DBT_DEVTYP_DEVICEINTERFACE,
                        ClassGuid = guidInterfaceClass, 
                        Name = 0, 
                        Reserved = 0 
                };
                // Size holds the marshalled byte size, computed from the struct itself.
                devBroadcastDeviceInterface.Size = Marshal.SizeOf(devBroadcastDeviceInterface);

                deviceNotificationHandle = Marshal.AllocHGlobal(devBroadcastDeviceInterface.Size);
                Marshal.StructureToPtr(devBroadcastDeviceInterface, deviceNotificationHandle, false);
                // Flags 0 means hReceiver is a window handle, so notifications arrive as
                // WM_DEVICECHANGE messages to that window; the returned handle is zero on failure.
                return RegisterDeviceNotification(hReceiver, deviceNotificationHandle, 0);
            }
            finally
            {
                if (deviceNotificationHandle != IntPtr.Zero)
                {
                    // The filter buffer is only needed during the call, so it is freed whether or
                    // not registration succeeds.
                    Marshal.FreeHGlobal(deviceNotificationHandle);
                }
            }
        }

        public override void UnregisterNotifications(IntPtr hNotificationHandle)
        {
            if (hNotificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(hNotificationHandle);
            }
        }
	
        public override void FilterDeviceChangeNotifiedMessages(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                switch (m.WParam.ToInt32())
                {
                    // Device-tree changes carry no port name and are ignored.
                    case DBT_DEVNODES_CHANGED:
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                    case DBT_DEVICEARRIVAL:
                        {
                            // Each broadcast starts with a header holding the size and then the
                            // device type, so offset 4 is the device type.
                            int devType = Marshal.ReadInt32(m.LParam, 4);
                            if (devType == DBT_DEVTYP_PORT)
                            {
                                // For a port broadcast, the header is size, type and a reserved
                                // field of four bytes each, so the port name text starts at offset
                                // 12.
                                string strPortName = Marshal.PtrToStringAuto((IntPtr)(m.LParam.ToInt64() + 12));
                                if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL)
                                {
                                    DeviceAdded(strPortName);
                                }
                                else if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                                {
                                    DeviceRemoved(strPortName);
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
}
