// Stand-in for the outside IPAddressControlLib library (not served by any package registry):
// an IPv4 address box with the members its callers use. The text is "a.b.c.d"; a blank or
// unreadable field reads as 0, so a blank box reads 0.0.0.0.
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace IPAddressControlLib
{
	public class IPAddressControl : TextBox
	{
		public bool AllowInternalTab { get; set; }

		public bool AutoHeight { get; set; }

		public IPAddress IPAddress
		{
			get
			{
				var astrFields = (Text ?? "").Split('.');
				return new IPAddress(Enumerable.Range(0, 4)
					.Select(i => i < astrFields.Length && byte.TryParse(astrFields[i].Trim(), out var by) ? by : (byte)0)
					.ToArray());
			}
			set
			{
				Text = value == null ? "..." : value.ToString();
			}
		}
	}
}
