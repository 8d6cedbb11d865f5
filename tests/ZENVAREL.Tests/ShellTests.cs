/*
 * Drives the main window end to end: it clicks menus, panel check boxes and toolbar items, then
 * checks the effect on the composition's source manager. The first test runs two sessions against
 * one temporary project path, and the second session reads back what the first left there. The
 * second test connects a new serial source on one end of a pseudo-terminal pair from the toolbar.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.UI;
using ZENVAREL.SerialEngine.UI.Editors;
using ZENVAREL.Shell;

namespace ZENVAREL.Tests
{
	public class ShellTests
	{
		/// <summary>
		/// Looks only at fields declared on the object's own runtime type, so a control declared in
		/// a base class is not found and the cast then fails on null.
		/// </summary>
		private static T Field<T>(object o, string strName) =>
			(T)o.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

		private static void WaitFor(Func<bool> fnDone)
		{
			// Up to 500 rounds of 10 ms sleep plus message pumping, about five seconds, so
			// UI-thread updates and continuations run while waiting.
			for (int i = 0; i < 500 && !fnDone(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(fnDone());
		}

		[Fact]
		public void TheProgramAddsALoopbackEchoesALineAndBringsItBackConnectedAndMonitored()
		{
			int nMonitored;
			// A fresh temporary file per run; the finally block deletes it, and File.Delete does
			// not throw if it was never written.
			string strProject = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zvp");
			try
			{
				using (var App = new Composition { ProjectPath = strProject })
				using (var Window = new MainWindow(App))
				{
					Window.Show();
					var mnuAdd = Field<ToolStripMenuItem>(Window, "mnuAdd");
					var AddLoopback = mnuAdd.DropDownItems.Cast<ToolStripItem>().Single(x => x.Text == "Loopback");
					AddLoopback.PerformClick();
					AddLoopback.PerformClick();
					// Two clicks add two loopbacks, and the last in sorted order is taken as the
					// second; its Id finds it again in the second session.
					var Source = App.SourceManager.SortedSources.Last();
					nMonitored = Source.Id;

					// Connect the second from its compact panel.
					var Panel = Field<FlowLayoutPanel>(Window, "pnlSources").Controls.OfType<ccGenericSourcePanel>().Last();
					var chkConnect = Field<CheckBox>(Panel, "chkConnect");
					// CheckBox has no PerformClick, so the protected OnClick is invoked to raise
					// Click as a user click would.
					typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chkConnect, new object[] { EventArgs.Empty });
					WaitFor(() => Source.IsConnected);

					// Choose it in the Source menu, then send a line from the monitor.
					var mnuSource = Field<ToolStripMenuItem>(Window, "mnuSource");
					// The drop-down is shown before its source items are read, as opening the menu
					// would.
					mnuSource.ShowDropDown();
					mnuSource.DropDownItems.OfType<ToolStripSourceItem>().Last().PerformClick();
					Field<TextBox>(Window, "txtSend").Text = "ping";
					Field<Button>(Window, "bttnSend").PerformClick();
					var txtReceived = Field<TextBox>(Window, "txtReceived");
					WaitFor(() => txtReceived.Text.Contains("ping"));
					Window.Close();
				}

				using (var App = new Composition { ProjectPath = strProject })
				using (var Window = new MainWindow(App))
				{
					Window.Show();
					Assert.True(App.SourceManager.TryGetSource(nMonitored, out var Source));
					WaitFor(() => Source.IsConnected);
					// The source picked from the Source menu in the first session must come back
					// as the default source.
					Assert.Equal(Source, App.SourceManager.DefaultSource);
					Assert.Equal(2, Field<FlowLayoutPanel>(Window, "pnlSources").Controls.OfType<ccLoopback>().Count());

					// The monitor comes back on the source chosen, and its label follows a rename.
					Source.DisplayName = "Renamed";
					Assert.Equal("Monitor: Renamed", Field<Label>(Window, "lblMonitor").Text);
					Window.Close();
				}
			}
			finally
			{
				File.Delete(strProject);
			}
		}

		[Fact]
		public void TheToolbarsFirstConnectOpensANewSerialSourceOnThePortAndBaudRatePicked()
		{
			using (var Pair = new PtyPair())
			using (var App = new Composition())
			using (var Window = new MainWindow(App))
			{
				Window.Show();
				Field<ToolStripPortSelector>(Window, "tsPort").SelectedPort = new RS232PortName(Pair.PortName);
				Field<ToolStripBaudRateSelector>(Window, "tsBaudRate").SelectedBaudRate = 19200;
				// A failed connect reports in a modal box; close it so the test ends.
				using (var Closer = new System.Windows.Forms.Timer { Interval = 2000, Enabled = true })
				{
					// Every two seconds this closes each open form except the main window, so a
					// modal error box cannot keep PerformClick from returning.
					Closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(x => x != Window).ToList().ForEach(x => x.Close());
					Field<ToolStripButtonConnect>(Window, "tsConnect").PerformClick();
				}
				// Single also proves the connect created exactly one serial source.
				var Source = App.SourceManager.Sources.OfType<SharedRS232Port>().Single();
				WaitFor(() => Source.IsConnected);
				Assert.Equal(Pair.PortName, Source.PortName.Port);
				Assert.Equal(19200, Source.BaudRate);
				Window.Close();
			}
		}
	}
}
