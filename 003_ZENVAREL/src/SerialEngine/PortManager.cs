using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;

using ZENVAREL.SerialEngine.Simulation;
using ZENVAREL.SerialEngine.Properties;

// ReSharper disable LocalizableElement

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Provides access to the current list of serial ports present on the system and notification
    /// of port insertion and removal.
    /// </summary>
    public class PortManager : Component, IPortManager
    {
        ///<summary>
        /// Creates an instance of the platform specific port manager for the running platform.
        ///</summary>
        ///<returns>The created port manager.</returns>
        public static PortManager Create()
        {
            // Windows-family platforms get the notification-capable subclass. All other platforms
            // get this base class, whose notification methods do nothing.
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.Win32NT:
                case PlatformID.WinCE:
                    return new PortManager_Windows();
                default:
                    // Other platforms get the base class.
                    return new PortManager();
            }
        }

        #region Lifecycle

        /// <summary>
        /// Keyed by the port name as returned by SerialPort.GetPortNames. Once a port is added it
        /// is never removed; it is only marked as not present. All access must hold m_oLock.
        /// </summary>
        private readonly Dictionary<string, PortState> m_KnownSerialPorts = new Dictionary<string, PortState>();
        private readonly object m_oLock = new object();

        /// <summary>
        /// Basic constructor; should only ever be called by derived classes!
        /// </summary>
        protected PortManager()
        {
        }
        
        /// <summary>
        /// Whenever the site changes, this instance is re-registered as the IPortManager service on
        /// the new site's container and removed from the old one. This is how site-based lookups
        /// find it.
        /// </summary>
        public override ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                // The old site has to be captured before base.Site is replaced so its registration
                // can be withdrawn.
                var oldSite = base.Site;

                if (oldSite != null)
                {
                    oldSite.Optionally<IServiceContainer>(sc => sc.RemoveService(typeof(IPortManager)));
                }

                base.Site = value;

                if (value != null)
                {
                    value.Optionally<IServiceContainer>(sc => sc.AddService(typeof(IPortManager), this));
                }
            }
        }

        #endregion

        #region Public Methods (IPortManager)

        /// <summary>
        /// Requests that the serial port manager actively listen for serial port add/remove
        /// notifications.
        /// </summary>
        /// <param name="frmRecipient">The form which needs to receive the notifications.</param>
        /// <remarks>
        /// Some platforms require the use of a form's message handler to receive the serial port
        /// add/remove notifications, so we do our best to abstract out the platform's dependencies
        /// here.  Platforms that can listen for notifications independent of forms can simply
        /// pass <code>null</code> for this argument.
        /// </remarks>
        public virtual IntPtr RegisterNotifications(Form frmRecipient)
        {
            // The base class has no platform hook, so it returns a zero handle.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Disables the notification system.
        /// </summary>
        /// <param name="hNotificationHandle">The system-specific notification handle.</param>
        public virtual void UnregisterNotifications(IntPtr hNotificationHandle)
        {
        }

        /// <summary>
        /// Provides notifications to the port manager so that it can react to new serial ports
        /// being inserted or removed from the system.
        /// </summary>
        /// <remarks>
        /// To use this notification, you must pass a non-null argument for
        /// <code>frmRecipient</code> when you register for notifications.
        /// </remarks>
        /// <param name="m">The message filtered from the form's message processor.</param>
        public virtual void FilterDeviceChangeNotifiedMessages(ref Message m)
        {
        }

        /// <summary>
        /// Adds the specified serial port to the list of tracked ports.  The indicated port may
        /// or may not be currently present on the system.
        /// </summary>
        /// <param name="NewPort">The specification of the port to add.</param>
        /// <returns>
        /// Returns an updated structure containing the description of the named port and an
        /// indication as to whether or not the port is currently present.
        /// </returns>
        public RS232PortInfo AddPort(RS232PortName NewPort)
        {
            // nb: This shouldn't be an override since no derived class may implement this
            // differently.
            if (NewPort.Type == RS232PortName.EPortType.None || string.IsNullOrEmpty(NewPort.Port))
            {
                // Requests with no type or an empty name resolve to the no-port entry. That entry
                // is reported as present.
                return new RS232PortInfo(new RS232PortName(), true);
            }

            // Only fixed ports are tracked and checked against the live port list. A known entry
            // keeps its stored description and device id.
            if (NewPort.Type == RS232PortName.EPortType.Fixed)
            {
                lock (m_oLock)
                {
                    var strKey = NewPort.Port;
                    if (m_KnownSerialPorts.TryGetValue(strKey, out PortState portState))
                    {
                        NewPort = new RS232PortName(NewPort.Port, portState.DeviceDescription, portState.DeviceId);
                    }
                    else
                    {
                        // An unknown fixed port starts out as missing. The GetPortNames check
                        // below then sets the real state.
                        portState = new PortState(strKey, false);
                        m_KnownSerialPorts.Add(strKey, portState);
                    }

                    var strPortNames = SerialPort.GetPortNames();
                    portState.Present = strPortNames.Contains(strKey);

                    return new RS232PortInfo(NewPort, portState.Present);
                }
            }

            // Virtual ports are not tracked and are always reported as present.
            if (NewPort.Type == RS232PortName.EPortType.Virtual)
            {
                return new RS232PortInfo(NewPort, true);
            }

            // Reached only for an enum value outside None, Fixed and Virtual.
            throw new InvalidEnumArgumentException(nameof(NewPort), (int) NewPort.Type, typeof(RS232PortName.EPortType));
        }

        /// <summary>
        /// Returns the state of the indicated port.
        /// </summary>
        /// <param name="NewPort">The specification of the port to retrieve.</param>
        /// <returns>
        /// Returns an updated structure containing the description of the named port and an
        /// indication as to whether or not the port is currently present.
        /// </returns>
        public RS232PortInfo GetPort(RS232PortName NewPort)
        {
            // Looking up a fixed port also starts tracking it, because this call goes through
            // AddPort.
            return AddPort(NewPort);
        }

        /// <summary>
        /// Records the addition of a new serial port and raises <code>PortAdded</code> events for
        /// the recording clients.
        /// </summary>
        /// <param name="strPort">
        /// The verbose name of the serial port added to the system, as provided by
        /// <code>System.IO.Ports.SerialPort.GetPortNames()</code>.
        /// </param>
        protected void DeviceAdded(string strPort)
        {
            // The event is raised after the lock is released, so handlers that call back into the
            // manager cannot deadlock.
            RS232PortName added = null;

            lock (m_oLock)
            {
                // A brand-new port has no description yet. A port that reappears keeps the one it
                // had before.
                if (!m_KnownSerialPorts.TryGetValue(strPort, out PortState portState))
                {
                    portState = new PortState(strPort, true);
                    m_KnownSerialPorts.Add(strPort, portState);

                    added = new RS232PortName(strPort);
                }
                else if (!portState.Present)
                {
                    portState.Present = true;

                    added = new RS232PortName(portState.PortName, portState.DeviceDescription, portState.DeviceId);
                }
            }

            // UpdatePortInfo runs even when no event fires, so dependent data is refreshed before
            // subscribers see the addition.
            UpdatePortInfo(strPort);

            if (added != null)
                RaisePortAddedEvent(added);
        }

        /// <summary>
        /// Records the removal of a serial port and raises <code>PortRemoved</code> events for the
        /// recording clients.
        /// </summary>
        /// <param name="strPort">
        /// The verbose name of the serial port removed from the system, as provided by
        /// <code>System.IO.Ports.SerialPort.GetPortNames()</code>.
        /// </param>
        protected void DeviceRemoved(string strPort)
        {
            RS232PortName removed = null;
            lock (m_oLock)
            {
                // A removal for a port that was never seen is still recorded, as a missing port,
                // and it still raises PortRemoved.
                if (!m_KnownSerialPorts.TryGetValue(strPort, out PortState portState))
                {
                    portState = new PortState(strPort, false);
                    m_KnownSerialPorts.Add(strPort, portState);

                    removed = new RS232PortName(strPort);
                }
                else if (portState.Present)
                {
                    portState.Present = false;
                    removed = new RS232PortName(portState.PortName, portState.DeviceDescription, portState.DeviceId);
                }
            }

            if (removed != null)
                RaisePortRemovedEvent(removed);
        }

        /// <summary>
        /// Platforms that break up the act of port removal and addition need to call the following
        /// routine (when ports are added and removed) so that any dependent data can be updated.
        /// </summary>
        /// <param name="strPort">The port that has changed.</param>
        protected virtual void UpdatePortInfo(string strPort)
        {
        }

        /// <summary>
        /// Provides the current list of known serial ports along with an indication as to whether
        /// the returned port is (or ever was) currently present on the system.
        /// </summary>
        /// <param name="bIncludeNone">
        /// True to indicate that a no-port entry should be included in the returned list.
        /// </param>
        /// <param name="bIncludeMissing">
        /// True to indicate that non-present ports should be included in the returned list.
        /// </param>
        /// <param name="bIncludeVirtual">
        /// True to indicate that virtual streams should be included in the returned list.
        /// </param>
        /// <param name="Source">Reference to the port manager</param>
        /// <returns>Returns the list of known ports.</returns>
        public List<RS232PortInfo> GetSerialPortNames(bool bIncludeNone, bool bIncludeMissing, bool bIncludeVirtual, SharedRS232Port Source)
        {
            // The refresh runs outside the lock because it may raise events. It means the list
            // reflects the ports present right now.
            UpdateKnownSerialPorts();
            lock (m_oLock)
            {
                var lsPortNames = new List<RS232PortInfo>();

                if (bIncludeNone)
                {
                    // The default-constructed info is the no-port entry, and it always comes
                    // first.
                    lsPortNames.Add(new RS232PortInfo());
                }

                // Present ports are sorted by name. Missing ports follow them in dictionary order,
                // unsorted.
                var lsCurrentPorts = m_KnownSerialPorts.Values.Where(x => x.Present).OrderBy(x => x.PortName).Select(x => new RS232PortInfo(new RS232PortName(x.PortName, x.DeviceDescription, x.DeviceId), true));
                lsPortNames.AddRange(lsCurrentPorts);

                if (bIncludeMissing)
                {
                    var lsMissingPorts = m_KnownSerialPorts.Values.Where(x => !x.Present).Select(x => new RS232PortInfo(new RS232PortName(x.PortName, x.DeviceDescription, x.DeviceId), false));
                    lsPortNames.AddRange(lsMissingPorts);
                }

                if (bIncludeVirtual)
                {
                    // Virtual streams are listed only when the site provides an
                    // IVirtualStreamManager. Otherwise none are added.
                    var vsManager = Site?.GetService<IVirtualStreamManager>();
                    var lsVirtualPorts = vsManager?
                        .GetStreamsFor(Source)
                        .Select(x => new RS232PortInfo(new RS232PortName(x.Name, RS232PortName.EPortType.Virtual), true));

                    if (lsVirtualPorts != null)
                    {
                        lsPortNames.AddRange(lsVirtualPorts);
                    }
                }

                return lsPortNames;
            }
        }

        /// <summary>
        /// Directly cause a known port state update to occur
        /// </summary>
        protected void UpdateKnownSerialPorts()
        {
            // The port list is read before taking the lock, so the system query does not block
            // other callers.
            var strPortNames = SerialPort.GetPortNames();
            var lsAdditions = new List<RS232PortInfo>();
            var lsNeedsUpdate = new List<string>();

            lock (m_oLock)
            {
                foreach (var portState in m_KnownSerialPorts.Values)
                {
                    var bPresent = strPortNames.Contains(portState.PortName);
                    if (bPresent && !portState.Present)
                    {
                        // Only ports changing from missing to present need their details
                        // refreshed. Removals only change their flag.
                        lsNeedsUpdate.Add(portState.PortName);
                    }

                    if (bPresent != portState.Present)
                    {
                        portState.Present = bPresent;
                        // The info captures Present after it has been updated, so the dispatch
                        // below can use it to choose between added and removed.
                        lsAdditions.Add(new RS232PortInfo(portState));
                    }
                }
 
                // Now check for any port names that we don't have in our cache.
                foreach (var strPort in strPortNames)
                {
                    if (!m_KnownSerialPorts.ContainsKey(strPort))
                    {
                        var portState = new PortState(strPort, true);

                        m_KnownSerialPorts.Add(strPort, portState);

                        lsNeedsUpdate.Add(strPort);
                        lsAdditions.Add(new RS232PortInfo(portState));
                    }
                }
            }

            // Both the refresh and the events happen outside the lock, for the same reentrancy
            // reason as in DeviceAdded.
            foreach (var strPort in lsNeedsUpdate)
            {
                UpdatePortInfo(strPort);
            }

            if (lsAdditions.Any())
            {
                foreach (var serialPortInfo in lsAdditions)
                {
                    if (serialPortInfo.Present)
                    {
                        RaisePortAddedEvent(serialPortInfo.Name);
                    }
                    else
                    {
                        RaisePortRemovedEvent(serialPortInfo.Name);
                    }
                }
            }
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Raised when a new port is inserted into the system.
        /// </summary>
        public event EventHandler<PortEventArgs> PortAdded;

        /// <summary>
        /// Raised when a port is removed from the system.
        /// </summary>
        public event EventHandler<PortEventArgs> PortRemoved;

        /// <summary>
        /// Raised when a port description changes.
        /// </summary>
        public event EventHandler<PortDescriptionChangedEventArgs> DescriptionChanged;

        #endregion

        #region Event Dispatch Functions
        /// <summary>
        /// EventHelper receives a factory, so the args object is built only when there are
        /// subscribers.
        /// </summary>
        private void RaisePortRemovedEvent(RS232PortName Port)
        {
            EventHelper.Dispatch(PortRemoved, this, () => new PortEventArgs(Port));
        }

        private void RaisePortAddedEvent(RS232PortName Port)
        {
            EventHelper.Dispatch(PortAdded, this, () => new PortEventArgs(Port));
        }

        private void RaiseDescriptionChanged(RS232PortName Port, bool bAvailable)
        {
            EventHelper.Dispatch(DescriptionChanged, this, () => new PortDescriptionChangedEventArgs(Port, bAvailable));
        }

        #endregion

        #region Internal State Mutators

        /// <summary>
        /// Sets the (human readable) description for a serial port.
        /// </summary>
        /// <param name="strPortId">
        /// The verbose name of the serial port as provided by
        /// <code>System.IO.Ports.SerialPort.GetPortNames()</code>.
        /// </param>
        /// <param name="strDescription">
        /// The human readable device (control panel) description for the named serial port.
        /// </param>
        /// <param name="strDeviceId">The platform specific device identifier for this port.</param>
        protected void SetDescription(string strPortId, string strDescription, string strDeviceId)
        {
            bool bPresent = false;
            bool bFireEvent = false;
            lock (m_oLock)
            {
                // The comparison is culture-invariant and case-sensitive. A description that has
                // not changed raises no event.
                if (m_KnownSerialPorts.TryGetValue(strPortId, out PortState portState) &&
                    !string.Equals(portState.DeviceDescription, strDescription, StringComparison.InvariantCulture))
                {
                    // A null description is stored as empty. The raised event, however, carries
                    // the original value.
                    portState.DeviceDescription = strDescription ?? string.Empty;
                    portState.DeviceId = strDeviceId;
                    bPresent = portState.Present;
                    bFireEvent = true;
                }
            }

            // The event is raised for tracked ports only. Calls for unknown port ids are ignored.
            if (bFireEvent)
                RaiseDescriptionChanged(new RS232PortName(strPortId, strDescription, strDeviceId), bPresent);
        }

        #endregion
    }
}
