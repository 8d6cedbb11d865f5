// Stand-in for the host's mDNS service browser, which learns the services that devices advertise
// on the network. This machine cannot reach such devices, so the advertised services are read from
// a text file instead: one service a line, "host-name service-type address port".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine
{
	public sealed class FileMDNSService : IMDNSService
	{
		/// <summary>
		/// Names the services file in place of mdns-services.txt beside the program.
		/// </summary>
		public const string PathVariable = "ZENVAREL_MDNS_SERVICES";

		private KeyValuePair<MulticastDNSServiceName, IPEndPoint>[] m_Services = new KeyValuePair<MulticastDNSServiceName, IPEndPoint>[0];

		public string FilePath { get; } = Environment.GetEnvironmentVariable(PathVariable) ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mdns-services.txt");

		/// <summary>
		/// The first entry of that name; null before browsing or when no entry has it.
		/// </summary>
		public IPEndPoint ResolveService(MulticastDNSServiceName Name)
		{
			return m_Services.FirstOrDefault(x => x.Key.Equals(Name)).Value;
		}

		public IReadOnlyCollection<string> GetServiceFilters()
		{
			return m_Services.Select(x => x.Key.ServiceType).Distinct().ToArray();
		}

		public IReadOnlyCollection<MulticastDNSServiceName> GetAdvertisedServices()
		{
			return m_Services.Select(x => x.Key).ToArray();
		}

		public void Manage(IWin32Window hParent)
		{
			MessageBox.Show(hParent, $"Advertised services are read from {FilePath}, one a line: host-name service-type address port.", Application.ProductName);
		}

		/// <summary>
		/// Reads the file again on every call; lines that are not four fields with an address and a
		/// port are passed over, and a missing file advertises nothing.
		/// </summary>
		public void AutoStartBrowsing()
		{
			var Services = new List<KeyValuePair<MulticastDNSServiceName, IPEndPoint>>();
			if (File.Exists(FilePath))
			{
				foreach (var astrPart in File.ReadAllLines(FilePath).Select(x => x.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
				{
					if (astrPart.Length == 4 && IPAddress.TryParse(astrPart[2], out var Address) && ushort.TryParse(astrPart[3], out var nPort))
						Services.Add(new KeyValuePair<MulticastDNSServiceName, IPEndPoint>(new MulticastDNSServiceName(astrPart[0], astrPart[1]), new IPEndPoint(Address, nPort)));
				}
			}
			m_Services = Services.ToArray();
		}
	}
}
