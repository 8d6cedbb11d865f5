using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZENVAREL.Protocols;
using ZENVAREL.Protocols.DataInterface;
using ZENVAREL.Persistence;
using ZENVAREL.SerialEngine;
using ZENVAREL.Shell;

// Tests share AppServices, which the program holds once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENVAREL.Tests
{
	/// <summary>
	/// Collects what a source receives, as the program's handlers do.
	/// </summary>
	public class Received : IBinaryDataReceived
	{
		private readonly BlockingCollection<KeyValuePair<IDataContext, byte[]>> m_Packets = new BlockingCollection<KeyValuePair<IDataContext, byte[]>>();
		private readonly List<byte> m_Bytes = new List<byte>();

		public static Received On(SerialSource Source)
		{
			var r = new Received();
			Source.DataDestinations.Register<IBinaryDataReceived>(r);
			return r;
		}

		public void ProcessData(IDataContext Context, byte[] NewPacket)
		{
			m_Packets.Add(new KeyValuePair<IDataContext, byte[]>(Context, NewPacket));
		}

		/// <summary>
		/// The next packet, with the context it came from; fails after five seconds.
		/// </summary>
		public KeyValuePair<IDataContext, byte[]> Next()
		{
			Assert.True(m_Packets.TryTake(out var p, 5000), "nothing received");
			return p;
		}

		/// <summary>
		/// Bytes received until they make up strExpected (packets may split or join).
		/// </summary>
		public string Text(int nLength)
		{
			while (m_Bytes.Count < nLength)
				m_Bytes.AddRange(Next().Value);
			string s = System.Text.Encoding.ASCII.GetString(m_Bytes.Take(nLength).ToArray());
			m_Bytes.RemoveRange(0, nLength);
			return s;
		}

		public bool Empty(int nWaitMs = 300)
		{
			Thread.Sleep(nWaitMs);
			return m_Packets.Count == 0;
		}
	}

	/// <summary>
	/// Records errors as the program's error window does.
	/// </summary>
	public class Errors : IErrorDestination
	{
		public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();

		public void RaiseError(string strErrorMessage) => Messages.Add(strErrorMessage);
		public void RaiseError(IDataEndPoint Context, string strErrorMessage) => Messages.Add(strErrorMessage);
		public void RaiseException(IDataEndPoint Context, Exception ex) => Messages.Add(ex.Message);
		public void RaiseException(Exception ex) => Messages.Add(ex.Message);

		public string Next()
		{
			Assert.True(Messages.TryTake(out var s, 5000), "no error reported");
			return s;
		}
	}

	/// <summary>
	/// A loopback whose connect reports Connecting and waits until it is let go or cancelled.
	/// </summary>
	public class SlowLoopback : LoopbackSource
	{
		private readonly System.Threading.Tasks.TaskCompletionSource<bool> m_Go = new System.Threading.Tasks.TaskCompletionSource<bool>();
		private bool m_bConnecting;

		public SlowLoopback(ProtocolManager pm) : base(pm) { }

		public override ConnectionState ConnectionState => m_bConnecting ? ConnectionState.Connecting : base.ConnectionState;

		public void Go() => m_Go.TrySetResult(true);

		protected override async System.Threading.Tasks.Task OpenConnectionAsync(CancellationToken ctAbort)
		{
			m_bConnecting = true;
			RaiseConnectionStateChanged();
			try
			{
				using (ctAbort.Register(() => m_Go.TrySetCanceled()))
					await m_Go.Task;
			}
			finally
			{
				m_bConnecting = false;
			}
			await base.OpenConnectionAsync(ctAbort);
		}
	}

	public static class Restart
	{
		/// <summary>
		/// Saves the program's sources into a new project file and loads them into a second
		/// program, as closing and starting again does; fnCheck looks at the second one.
		/// </summary>
		public static void SaveAndLoad(Composition App, Action<Composition> fnCheck)
		{
			string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zvp");
			try
			{
				using (var Store = new ProjectStore(strFile))
				{
					App.Save(Store);
					Store.Commit();
				}

				using (var Other = new Composition())
				using (var Store = new ProjectStore(strFile))
				{
					Other.Load(Store);
					fnCheck(Other);
				}
			}
			finally
			{
				File.Delete(strFile);
			}
		}
	}
}
