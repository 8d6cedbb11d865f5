using System;
using System.Windows.Forms;
using ZENVAREL.ErrorHandling;

namespace ZENVAREL.SerialEngine.UI
{
	/// <summary>
	/// ToolStripSourceItem class.
	/// </summary>
	/// <remarks>
	/// A tool-strip item for a serial engine source.
	/// </remarks>
	public class ToolStripSourceItem : ToolStripControlHost
	{
		public ToolStripSourceItem(SerialSource src, SerialSource srcCurrent)
			: base(new ccSourceMenuItem(src, srcCurrent))
		{
			// The source id is kept in Tag so handlers can tell which source was picked.
			Tag = src.Id;
		}

		public event EventHandler ApplyAll;
		public event EventHandler ApplyMatching;

		/// <summary>
		/// Events of the hosted menu item are forwarded so subscribers see this tool-strip item as
		/// the sender.
		/// </summary>
		protected override void OnSubscribeControlEvents(Control control)
		{
			base.OnSubscribeControlEvents(control);

			// Control is read instead of the parameter; the cast is checked because the hosted
			// control may not be a ccSourceMenuItem.
			var ssmi = Control as ccSourceMenuItem; // may be null.
			if (ssmi != null)
			{
				ssmi.Click += SourceItem_Click;
			    ssmi.ApplyMatching += SourceItem_ApplyMatching;
				ssmi.ApplyAll += SourceItem_ApplyAll;
			}
        }

        private void SourceItem_ApplyAll(object sender, EventArgs e)
        {
            EventHelper.Dispatch(ApplyAll, this);
        }

        private void SourceItem_ApplyMatching(object sender, EventArgs e)
		{
            EventHelper.Dispatch(ApplyMatching, this);
        }

        private void SourceItem_Click(object sender, EventArgs e)
		{
            // A click on the hosted control is raised as this item's own Click.
            OnClick(e);
		}

		protected override void OnUnsubscribeControlEvents(Control control)
		{
			// Handlers attached in OnSubscribeControlEvents are not detached here.
			base.OnUnsubscribeControlEvents(control);
		}
	}

	/// <summary>
	/// Exception indicating that a source with specified id does not exist.
	/// Could have been deleted.
	/// </summary>
	public class UnknownSourceException : Exception
	{
		/// <remarks>
		/// ID not found.
		/// </remarks>
		public int SourceId { get; private set; }
		/// <summary>
		/// Constructor.
		/// </summary>
		public UnknownSourceException(int nSourceId) :
			base(string.Format("Unknown source (Id = {0})", nSourceId))
		{
		    // The id is kept so callers can tell which source was missing, for example one that
		    // was deleted.
		    SourceId = nSourceId;
		}
	}
}
