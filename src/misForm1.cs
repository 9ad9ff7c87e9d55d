/*
 * The options dialog for the add-in's two shares and its general settings. Load copies each share
 * of RegInfo into the controls of its page and keeps the folder and store ids in the four id
 * arrays. The Browse buttons change only those arrays and the path boxes. OK writes every control
 * and id back into the same misReg object and saves it to the registry, while Cancel closes
 * without writing anything. Every per-share array is indexed by share number 0 or 1.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OFSbasic
{
	/// <summary>
	/// misForm1
	/// the options panel: the two shares and the general settings, saved on OK
	/// </summary>
	public partial class misForm1 : Form
	{
		private Outlook.Application _Application;
		/// <summary>
		/// This is the caller's own misReg object, not a copy, so OK changes the settings the
		/// add-in is already using.
		/// </summary>
		public misReg RegInfo;
		// iValid = 0 Not Registered, iValid = 2 Valid, iValid = 3 Expired
		private int iValid;
		private bool bUsingExchange;
		// the folders chosen with Browse, kept until OK
		private string[] sGFolderId = new string[2];
		private string[] sGStoreId = new string[2];
		private string[] sLFolderId = new string[2];
		private string[] sLStoreId = new string[2];

		public misForm1(Outlook.Application Application, ref misReg RegA, int iValidA, bool bUsingExchangeA)
		{
			InitializeComponent();
			_Application = Application;
			RegInfo = RegA;
			iValid = iValidA;
			bUsingExchange = bUsingExchangeA;
		}

		private void misForm1_Load(object sender, EventArgs e)
		{
			for (int i = 0; i < 2; i++)
			{
				misShare oShare = RegInfo.misShares[i];
				// Exchange is offered only when the session has an Exchange store.
				if (bUsingExchange)
				{
					// Exchange goes in before Google. Without an Exchange store the list holds
					// only Google, so a saved "Exchange" is not found and fnSelectItem falls back
					// to Google.
					cboStoreType[i].Items.Add("Exchange");
				}
				cboStoreType[i].Items.Add("Google");
				chkInUse[i].Checked = oShare.sInUse == "Y";
				// Setting SelectedIndex raises cboStoreType_SelectedIndexChanged, which enables or
				// locks this page's Google and browse controls.
				fnSelectItem(cboStoreType[i], oShare.sStoreType);
				fnSelectItem(cboFolderType[i], oShare.sFolderType);
				fnSelectItem(cboDirection[i], oShare.sDirection);
				txtDays[i].Text = oShare.sDays;
				txtGFolder[i].Text = oShare.sGFolder;
				txtGoogleUser[i].Text = oShare.sGoogleUser;
				txtGooglePswd[i].Text = oShare.sGooglePswd;
				sGFolderId[i] = oShare.sGFolderId;
				sGStoreId[i] = oShare.sGStoreId;
				sLFolderId[i] = oShare.sLFolderId;
				sLStoreId[i] = oShare.sLStoreId;
				// The box shows "none" when no folder was chosen or the id no longer resolves. The
				// ids kept in sLFolderId and sLStoreId stay as loaded either way.
				txtLFolder[i].Text = fnGetFolderPath(oShare.sLFolderId, oShare.sLStoreId);
			}
			txtRefreshRate.Text = RegInfo.iRefreshRate.ToString();
			chkPromptErrors.Checked = RegInfo.iPromptErrors == 1;
			txtKeyCode.Text = RegInfo.sKeyCode;
			txtActCode.Text = RegInfo.sActCode;
			switch (iValid)
			{
				case 2:
					lblRegStatus.Text = "Registration Valid";
					break;
				case 3:
					lblRegStatus.Text = "Registration Expired";
					break;
				default:
					lblRegStatus.Text = "Not Registered";
					break;
			}
		}

		private void fnSelectItem(ComboBox oCombo, string sValue)
		{
			// IndexOf gives -1 for a value that is not in the list, and Math.Max turns that into
			// the first item. For example, "Email" selects 3, while an empty or unknown value
			// selects 0.
			oCombo.SelectedIndex = Math.Max(oCombo.Items.IndexOf(sValue), 0);
		}

		private string fnGetFolderPath(string sFolderId, string sStoreId)
		{
			// "none" is the unset value that misShare starts with, so it is shown as it is and not
			// looked up.
			if (sFolderId == "none")
			{
				return "none";
			}
			try
			{
				return _Application.Session.GetFolderFromID(sFolderId, sStoreId).FolderPath;
			}
			catch (System.Exception e)
			{
				RegInfo.fnWriteMessageToLogFile("Error Finding Folder (" + e.Message + ")");
				return "none";
			}
		}

		/// <summary>
		/// A Google share is given its feed and sign-in here; an Exchange share browses for its folder.
		/// </summary>
		private void cboStoreType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This finds which page raised the event, 0 or 1, by looking for the sender in the
			// combo array.
			int i = Array.IndexOf(cboStoreType, sender);
			bool bGoogle = cboStoreType[i].Text == "Google";
			// A Google share takes a typed feed address and sign-in. An Exchange share gets a
			// read-only path that only Browse can fill.
			btnBrowseGlobal[i].Enabled = !bGoogle;
			txtGFolder[i].ReadOnly = !bGoogle;
			txtGoogleUser[i].Enabled = bGoogle;
			txtGooglePswd[i].Enabled = bGoogle;
		}

		private void btnBrowseGlobal_Click(object sender, EventArgs e)
		{
			// fnNewBrowse puts the share number in Tag as a boxed int.
			int i = (int)((Control)sender).Tag;
			misFormBrowseGlobalExch oBrowse = new misFormBrowseGlobalExch(_Application, ref RegInfo, cboFolderType[i].Text);
			oBrowse.ShowDialog(this);
			// When the dialog closes with no folder chosen, the earlier ids and path are kept.
			if (oBrowse.oSelFolder != null)
			{
				sGFolderId[i] = oBrowse.oSelFolder.EntryID;
				sGStoreId[i] = oBrowse.oSelFolder.StoreID;
				txtGFolder[i].Text = oBrowse.oSelFolder.FolderPath;
			}
			oBrowse.Dispose();
		}

		private void btnBrowseLocal_Click(object sender, EventArgs e)
		{
			int i = (int)((Control)sender).Tag;
			// When PickFolder returns null, or something that is not a Folder, the earlier choice
			// stands.
			Outlook.Folder oFolder = _Application.Session.PickFolder() as Outlook.Folder;
			if (oFolder != null)
			{
				sLFolderId[i] = oFolder.EntryID;
				sLStoreId[i] = oFolder.StoreID;
				txtLFolder[i].Text = oFolder.FolderPath;
			}
		}

		/// <summary>
		/// Saves into the add-in's settings and the registry. New codes are checked at the next start.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < 2; i++)
			{
				misShare oShare = RegInfo.misShares[i];
				oShare.sInUse = chkInUse[i].Checked ? "Y" : "N";
				oShare.sStoreType = cboStoreType[i].Text;
				oShare.sFolderType = cboFolderType[i].Text;
				oShare.sDirection = cboDirection[i].Text;
				oShare.sDays = txtDays[i].Text;
				oShare.sGFolder = txtGFolder[i].Text;
				oShare.sGoogleUser = txtGoogleUser[i].Text;
				oShare.sGooglePswd = txtGooglePswd[i].Text;
				// For Google the typed feed address becomes the folder id. An empty box gives
				// "none", and sGStoreId is left as it was.
				if (oShare.sStoreType == "Google")
				{
					// The feed address is the Google share's folder.
					sGFolderId[i] = oShare.sGFolder.Length > 0 ? oShare.sGFolder : "none";
				}
				oShare.sGFolderId = sGFolderId[i];
				oShare.sGStoreId = sGStoreId[i];
				oShare.sLFolderId = sLFolderId[i];
				oShare.sLStoreId = sLStoreId[i];
			}
			int iRefreshRate;
			// Text that does not parse as a number keeps the old rate. For example, "abc" leaves
			// 15 in place.
			if (int.TryParse(txtRefreshRate.Text, out iRefreshRate))
			{
				RegInfo.iRefreshRate = iRefreshRate;
			}
			RegInfo.iPromptErrors = chkPromptErrors.Checked ? 1 : 0;
			RegInfo.sKeyCode = txtKeyCode.Text.Trim();
			RegInfo.sActCode = txtActCode.Text.Trim();
			// Everything is saved, including the batch offsets, which this form leaves unchanged.
			RegInfo.fnSaveRegistry();
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
