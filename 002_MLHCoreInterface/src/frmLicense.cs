/*
 * Shows a modal dialog with up to two RTF license texts, a standard one and a custom one. Each is
 * read from the application's startup folder or, failing that, from the current project's folder
 * when a project service is available. The constructor loads whichever files exist, then
 * SelectLicense shows one split-container panel and checks the matching button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZENVAREL.Project;
using ZENVAREL.Services;
using ZENVAREL.Shell;
using System.IO;

namespace MLH.CoreInterface
{
	public partial class frmLicense : Form
	{
		public static void ShowLicense(Form frmParent)
		{
			// The using block disposes the form once the modal dialog returns.
			using (frmLicense frmNewLicense = new frmLicense())
			{
				frmNewLicense.ShowDialog(frmParent);
			}
		}

		private const string StandardLicenseFilename = "License Agreement.rtf";
		private const string CustomLicenseFilename = "Custom License Agreement.rtf";

		/// <summary>
		/// Initializes the license form
		/// </summary>
		public frmLicense()
		{
			InitializeComponent();

			this.ApplyDefaultIcon();

			bool bStandard = false;
			bool bCustom = false;

			string strLicenseFilename = Path.Combine(Application.StartupPath, StandardLicenseFilename);

			// Look for the standard license
			if (File.Exists(strLicenseFilename))
			{
         bStandard = true;
				rtcLicense.LoadFile(strLicenseFilename);
			}
			else
			{
				// Are we running a plugin?
				IProjectFile iProjectFile = AppServices.GetService<IProjectFile>();
				// The project folder is only a fallback, tried when the startup folder lacks the
				// file and a project service is registered.
				if (iProjectFile != null)
				{ // Then check the project folder
					strLicenseFilename = Path.Combine(iProjectFile.ProjectFolder, StandardLicenseFilename);
					if (File.Exists(strLicenseFilename))
					{
            bStandard = true;
						rtcLicense.LoadFile(strLicenseFilename);
					}
				}
			}

      strLicenseFilename = Path.Combine(Application.StartupPath, CustomLicenseFilename);
      if (File.Exists(strLicenseFilename))
      {
        bCustom = true;
        rtcCustomLicense.LoadFile(strLicenseFilename);
      }
      else
      {
        // Are we running a plugin?
        IProjectFile iProjectFile = AppServices.GetService<IProjectFile>();
        if (iProjectFile != null)
        { // Then check the project folder
          strLicenseFilename = Path.Combine(iProjectFile.ProjectFolder, CustomLicenseFilename);
          if (File.Exists(strLicenseFilename))
          {
            bCustom = true;
            rtcCustomLicense.LoadFile(strLicenseFilename);
          }
        }
      }

      // Switching only makes sense when both texts loaded, so the buttons stay hidden otherwise.
      chkCustomLicense.Visible = bCustom && bStandard;
      chkStandardLicense.Visible = bCustom && bStandard;

      // The custom license wins when found. If only the standard file exists, bCustom is false, so
      // SelectLicense(true) shows panel one.
      SelectLicense(!bCustom);

		}

    /// <summary>
    /// Show either the standard or the custom license
    /// </summary>
    private void SelectLicense(bool bStandard)
    {
      scLicenses.Panel1Collapsed = !bStandard;
      scLicenses.Panel2Collapsed = bStandard;

      // Both buttons have AutoCheck off, so this is the only place their Checked state changes.
      chkStandardLicense.Checked = bStandard;
      chkCustomLicense.Checked = !bStandard;
    }

    private void chkCustomLicense_CheckedChanged(object sender, EventArgs e)
    {

    }

    private void chkMLHLicense_CheckedChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Clicking an already checked button still calls SelectLicense, which leaves the state as it
    /// was.
    /// </summary>
    private void chkStandardLicense_Click(object sender, EventArgs e)
    {
      SelectLicense(true);
    }

    private void chkCustomLicense_Click(object sender, EventArgs e)
    {
      SelectLicense(false);
    }
  }
}
