/*
 * Tests the licence dialog by writing agreement files where the form looks for them, then reading
 * its controls back by name. The test class registers itself as the IProjectFile service. The form
 * then finds the custom agreement in a temporary project folder, while the standard agreement sits
 * in the application's startup folder. Each test gets a fresh folder and service container, and
 * Dispose removes both.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MLH.CoreInterface;
using Xunit;
using ZENVAREL.Project;
using ZENVAREL.Services;

namespace ZENVAREL.Tests
{
	public class LicenceTests : IDisposable, IProjectFile
	{
		private readonly string m_strProgramFile = Path.Combine(Application.StartupPath, "License Agreement.rtf");

		public string ProjectFolder { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public LicenceTests()
		{
			Directory.CreateDirectory(ProjectFolder);
			var Services = new ServiceContainer();
			// Registering the test object itself as IProjectFile makes ProjectFolder the folder
			// the form searches for the custom agreement.
			Services.AddService(typeof(IProjectFile), this);
			AppServices.Services = Services;
		}

		public void Dispose()
		{
			// File.Delete does not throw for a missing file, so this also works after the test
			// that writes no agreement.
			File.Delete(m_strProgramFile);
			Directory.Delete(ProjectFolder, true);
			AppServices.Services = null;
		}

		/// <summary>
		/// Searches all nested controls. An unknown name leaves the result empty, and indexing [0]
		/// then throws and fails the test.
		/// </summary>
		private static T Find<T>(Form frm, string strName) where T : Control => (T)frm.Controls.Find(strName, true)[0];

		[Fact]
		public void BothAgreementsShowCustomFirstAndToggle()
		{
			File.WriteAllText(m_strProgramFile, @"{\rtf1 Standard terms}");
			File.WriteAllText(Path.Combine(ProjectFolder, "Custom License Agreement.rtf"), @"{\rtf1 Custom terms}");
			using (var frm = new frmLicense())
			{
				frm.Show();
				var Split = Find<SplitContainer>(frm, "scLicenses");
				var Standard = Find<CheckBox>(frm, "chkStandardLicense");
				Assert.Contains("Custom terms", Find<RichTextBox>(frm, "rtcCustomLicense").Text);
				Assert.True(Split.Panel1Collapsed && !Split.Panel2Collapsed);
				Assert.True(Standard.Visible && Find<CheckBox>(frm, "chkCustomLicense").Visible);

				// OnClick is protected, so reflection raises the click as a user would. Clicking
				// should swap the visible panel to the standard agreement and check the box.
				typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Standard, new object[] { EventArgs.Empty });
				Assert.True(!Split.Panel1Collapsed && Split.Panel2Collapsed && Standard.Checked);
				Assert.Contains("Standard terms", Find<RichTextBox>(frm, "rtcLicense").Text);
			}
		}

		[Fact]
		public void NeitherAgreementSaysNotFound()
		{
			using (var frm = new frmLicense())
			{
				frm.Show();
				// With neither file present, the standard panel stays open to show the not-found
				// text, and both toggles are hidden.
				Assert.False(Find<SplitContainer>(frm, "scLicenses").Panel1Collapsed);
				Assert.Equal("The license could not be found.", Find<RichTextBox>(frm, "rtcLicense").Text);
				Assert.False(Find<CheckBox>(frm, "chkStandardLicense").Visible || Find<CheckBox>(frm, "chkCustomLicense").Visible);
			}
		}
	}
}
