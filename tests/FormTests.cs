/*
 * Opens the options form through the OFS Properties button and works its controls by name. It
 * checks that the form shows the stored settings, that OK writes them both to the live
 * registration and to the stored copy a new misReg reads, and that Cancel writes nothing. One test
 * follows a saved Google calendar share through Sync Now by querying its feed with the GData
 * calendar service. The last test drives the Exchange folder browser and answers its error message
 * box from a timer.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Google.GData.Calendar;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OFSbasic.Tests
{
    /// <summary>The options form as OFS Properties opens it, and its browse dialog.</summary>
    public class FormTests
    {
        /// <summary>
        /// Feed address shared by these tests; it serves as both the folder text and the folder id
        /// of the stored share.
        /// </summary>
        private const string sFeed = "https://www.google.com/calendar/feeds/forms/private/full";

        /// <summary>
        /// Find searches nested controls too, and Single throws unless exactly one control of that
        /// name exists, so a renamed or duplicated control fails the test at once.
        /// </summary>
        private static T fnControl<T>(Form oForm, string sName) where T : Control
        {
            return (T)oForm.Controls.Find(sName, true).Single();
        }

        /// <summary>
        /// The add-in keeps the form it opened in frmOptions; the helper checks that the form is
        /// shown before handing it back.
        /// </summary>
        private static misForm1 fnOpenOptions(OutlookHost oHost)
        {
            oHost.fnClick("OFS Properties");
            Assert.NotNull(oHost.oAddIn.frmOptions);
            Assert.True(oHost.oAddIn.frmOptions.Visible);
            return oHost.oAddIn.frmOptions;
        }

        /// <summary>
        /// Passed to OutlookHost as the settings callback, so share 0 and a refresh rate of 7 are
        /// stored before the add-in loads and the form reads them.
        /// </summary>
        private static void fnStoreGoogleShare(misReg oReg)
        {
            misShare oShare = oReg.misShares[0];
            oShare.sInUse = "Y";
            oShare.sStoreType = "Google";
            oShare.sFolderType = "Contacts";
            oShare.sDirection = "Global To Local Only";
            oShare.sGFolder = sFeed;
            oShare.sGFolderId = sFeed;
            oReg.iRefreshRate = 7;
        }

        [Fact]
        public void PropertiesShowsTheStoredShare()
        {
            using (OutlookHost oHost = new OutlookHost(fnStoreGoogleShare))
            {
                misForm1 oForm = fnOpenOptions(oHost);
                Assert.True(fnControl<CheckBox>(oForm, "chkInUse0").Checked);
                Assert.Equal("Google", fnControl<ComboBox>(oForm, "cboStoreType0").Text);
                Assert.Equal("Contacts", fnControl<ComboBox>(oForm, "cboFolderType0").Text);
                Assert.Equal("Global To Local Only", fnControl<ComboBox>(oForm, "cboDirection0").Text);
                Assert.Equal(sFeed, fnControl<TextBox>(oForm, "txtGFolder0").Text);
                // Only share 0 was set up, so the next row stays unchecked.
                Assert.False(fnControl<CheckBox>(oForm, "chkInUse1").Checked);
                Assert.Equal("7", fnControl<TextBox>(oForm, "txtRefreshRate").Text);
                // No codes are stored, so the status label reads 'Not Registered'.
                Assert.Equal("Not Registered", fnControl<Label>(oForm, "lblRegStatus").Text);
                oForm.Close();
            }
        }

        [Fact]
        public void OkSavesTheShareWhichSyncNowThenSyncs()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                misForm1 oForm = fnOpenOptions(oHost);
                fnControl<CheckBox>(oForm, "chkInUse0").Checked = true;
                fnControl<ComboBox>(oForm, "cboStoreType0").SelectedItem = "Google";
                fnControl<ComboBox>(oForm, "cboFolderType0").SelectedItem = "Calendar";
                fnControl<ComboBox>(oForm, "cboDirection0").SelectedItem = "Local to Global Only";
                fnControl<TextBox>(oForm, "txtGFolder0").Text = sFeed + "/ok";
                // The local browse button takes the explorer's current folder, so that folder is
                // set before the click.
                oHost.Explorer.CurrentFolder = oHost.oLocal["Calendar"];
                fnControl<Button>(oForm, "btnBrowseLocal0").PerformClick();
                Assert.Equal(oHost.oLocal["Calendar"].FolderPath, fnControl<TextBox>(oForm, "txtLFolder0").Text);
                fnControl<TextBox>(oForm, "txtRefreshRate").Text = "9";
                fnControl<Button>(oForm, "btnOK").PerformClick();
                // OK hides the form once the settings are taken.
                Assert.False(oForm.Visible);

                misShare oShare = oHost.oAddIn.RegInfo.misShares[0];
                Assert.Equal("Y", oShare.sInUse);
                Assert.Equal("Google", oShare.sStoreType);
                // The share keeps the folder's EntryID, while the form shows the folder's path.
                Assert.Equal(oHost.oLocal["Calendar"].EntryID, oShare.sLFolderId);
                // What the next start reads.
                misReg oStored = new misReg();
                Assert.Equal(sFeed + "/ok", oStored.misShares[0].sGFolderId);
                Assert.Equal("Local to Global Only", oStored.misShares[0].sDirection);
                Assert.Equal(oHost.oLocal["Calendar"].StoreID, oStored.misShares[0].sLStoreId);
                Assert.Equal(9, oStored.iRefreshRate);

                OutlookHost.fnAppointment(oHost.oLocal["Calendar"], "Planning", 1, "Room 1");
                oHost.fnClick("Sync Now");
                // The query on the feed must return exactly one entry, titled with the
                // appointment's subject.
                EventQuery oQuery = new EventQuery();
                oQuery.Uri = new Uri(sFeed + "/ok");
                Assert.Equal("Planning", Assert.Single(new CalendarService("test").Query(oQuery).Entries).Title.Text);
            }
        }

        [Fact]
        public void CancelLeavesTheSettingsAsTheyWere()
        {
            using (OutlookHost oHost = new OutlookHost(fnStoreGoogleShare))
            {
                misForm1 oForm = fnOpenOptions(oHost);
                fnControl<CheckBox>(oForm, "chkInUse0").Checked = false;
                fnControl<TextBox>(oForm, "txtRefreshRate").Text = "1";
                // Cancel must apply nothing: the live RegInfo and a freshly read misReg still hold
                // the earlier values.
                fnControl<Button>(oForm, "btnCancel").PerformClick();
                Assert.False(oForm.Visible);
                Assert.Equal("Y", oHost.oAddIn.RegInfo.misShares[0].sInUse);
                Assert.Equal(7, oHost.oAddIn.RegInfo.iRefreshRate);
                Assert.Equal("Y", new misReg().misShares[0].sInUse);
            }
        }

        /// <summary>
        /// Opens the Exchange folder browser for a folder type and selects the named folder under
        /// the 'Public Folders' store node; the browser receives the add-in's RegInfo by reference.
        /// </summary>
        private static misFormBrowseGlobalExch fnBrowse(OutlookHost oHost, string sFolderType, string sPick)
        {
            misReg oReg = oHost.oAddIn.RegInfo;
            misFormBrowseGlobalExch oBrowse = new misFormBrowseGlobalExch(oHost.oOutlook, ref oReg, sFolderType);
            oBrowse.Show();
            TreeView oTree = fnControl<TreeView>(oBrowse, "treeView1");
            TreeNode oStore = oTree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Public Folders");
            oTree.SelectedNode = oStore.Nodes.Cast<TreeNode>().Single(n => n.Text == sPick);
            return oBrowse;
        }

        [Fact]
        public void BrowseAcceptsOnlyAFolderOfTheSharesType()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                misFormBrowseGlobalExch oBrowse = fnBrowse(oHost, "Tasks", "Tasks");
                fnControl<Button>(oBrowse, "button1").PerformClick();
                // A folder of the matching type is accepted and exposed as oSelFolder, the same
                // object as the host's global Tasks folder.
                Assert.Same(oHost.oGlobal["Tasks"], oBrowse.oSelFolder);

                // The message box is answered as a user would, and its text read.
                oBrowse = fnBrowse(oHost, "Tasks", "Inbox");
                string sMessage = null;
                // The modal message box runs its own message loop, which still delivers this
                // timer's Tick while PerformClick is blocked; the handler finds the box's form by
                // type name, reads its text field by reflection and closes it.
                Timer oUser = new Timer { Interval = 100 };
                oUser.Tick += (s, e) =>
                {
                    foreach (Form oOpen in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        sMessage = (string)oOpen.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oOpen);
                        oOpen.Close();
                    }
                };
                oUser.Start();
                fnControl<Button>(oBrowse, "button1").PerformClick();
                // Stopped once the click returns, so it cannot close a later dialog.
                oUser.Stop();
                Assert.Equal("Folder Type does not Match!", sMessage);
                // A mismatched folder is refused: nothing is selected and the browser stays open
                // for another pick.
                Assert.Null(oBrowse.oSelFolder);
                Assert.True(oBrowse.Visible);
                oBrowse.Close();
            }
        }
    }
}
