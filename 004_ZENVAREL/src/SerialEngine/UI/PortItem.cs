/*
 * Wraps a port name with an availability flag; ToString adds a "- " prefix only for unavailable
 * ports whose Port is set.
 */
namespace ZENVAREL.SerialEngine.UI
{
	internal class PortItem
	{
		public RS232PortName Name;
		public bool Available;

		public PortItem(RS232PortName Port, bool bAvailable)
		{
			Name = Port;
			Available = bAvailable;
		}

		public override string ToString()
		{
			if (Available == false && Name.Port != null)
			{
				return "- " + Name;
			}
			return Name.ToString();
		}
	}
}
