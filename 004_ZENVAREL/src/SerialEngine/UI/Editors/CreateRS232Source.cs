/*
 * Describes one way of creating a serial source. It holds an RS232 port name and a resource-based
 * label. Create asks the source manager for a new SharedRS232Port and assigns that port to it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZENVAREL.SerialEngine.UI.Editors;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    class CreateRS232Source : SourceCreator
    {
        public RS232PortName Port { get; private set; }
        
        internal CreateRS232Source (RS232PortName PortName)
            : base (String.Format (Properties.Resources.RS232_Prefix, PortName))
        {
            // The base call has already formatted the label with the port name before this null
            // check runs.
            if (PortName == null)
                throw new ArgumentNullException ("PortName");
            Port = PortName;
        }
        
        internal CreateRS232Source ()
            : base (Properties.Resources.RS232_Default)
        {
            Port = new RS232PortName ();
        }
        
        public override SerialSource Create (SerialSourceManager ssm, ISite Site)
        {
            SharedRS232Port src = ssm.CreateSource<SharedRS232Port> ();
            src.PortName = this.Port;

            return src;
        }
    }
}
