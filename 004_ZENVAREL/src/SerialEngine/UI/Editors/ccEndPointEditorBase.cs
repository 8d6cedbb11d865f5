/*
 * Common parent for endpoint editors. Subclasses override SetEndPoint and GetEndPoint, which throw
 * NotImplementedException here, and call RaiseEndPointChanged when the address changes.
 */
using System;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccEndPointEditorBase : UserControl
    {
        public ccEndPointEditorBase()
        {
            InitializeComponent();
        }

        public event EventHandler<EndPointChangedEventArgs> EndPointChanged;
        protected void RaiseEndPointChanged(IInternetAddress NewEndPoint)
        {
            // The args are passed as a factory, so EventHelper.Dispatch decides whether and when
            // to build them.
            EventHelper.Dispatch(EndPointChanged, this, () => new EndPointChangedEventArgs(NewEndPoint));
        }

        public virtual void SetEndPoint(IInternetAddress ep)
        {
            throw new NotImplementedException("Implement in derived class");
        }

        public virtual IInternetAddress GetEndPoint()
        {
            throw new NotImplementedException("Implement in derived class");
        }
    }
}
