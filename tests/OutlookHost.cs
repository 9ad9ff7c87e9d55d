/*
 * Builds an Outlook session for the tests with two Exchange stores, each given Calendar, Contacts,
 * Tasks and Inbox folders. The constructor runs in a fixed order: delete the add-in's registry
 * key, optionally write settings, empty the log, create the stores, set the current folder, then
 * connect the add-in. Tests fill share slots with fnShare or fnGoogleShare, run passes with
 * fnClick, and read results with fnItems, fnOrigEntryId and Log. Dispose closes the explorer, runs
 * the add-in's shutdown callbacks and deletes the registry key again.
 */
using System;
using System.IO;
using System.Linq;
using Extensibility;
using Microsoft.Win32;
using OFSbasic;
using Xunit;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

// The add-in's settings live in one registry key and its log in one file: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OFSbasic.Tests
{
    /// <summary>
    /// Outlook as the add-in sees it: the stand-in Application with an Exchange mailbox (the
    /// local side) and a public folder store (the global side), the add-in loaded through
    /// OnConnection and OnStartupComplete. Settings written before the start are what the
    /// add-in reads from the registry.
    /// </summary>
    internal sealed class OutlookHost : IDisposable
    {
        /// <summary>
        /// One fixed file in the temp folder is used by every host, so each constructor empties it.
        /// </summary>
        public static readonly string sLogFile = Path.GetTempPath() + "ofslog.txt";
        public readonly Outlook.Application oOutlook = new Outlook.Application();
        public readonly Connect oAddIn = new Connect();
        /// <summary>
        /// Root folders of the mailbox store, indexed by name, for example oLocal["Calendar"].
        /// </summary>
        public readonly Outlook.Folders oLocal;
        public readonly Outlook.Folders oGlobal;

        public OutlookHost(Action<misReg> fnSettings = null)
        {
            // Passing false means no exception when the key is absent; this clears settings left
            // by an earlier test.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\misOFS", false);
            // With no callback, nothing is written, and the add-in starts from an empty key.
            if (fnSettings != null)
            {
                misReg oSettings = new misReg();
                fnSettings(oSettings);
                oSettings.fnSaveRegistry();
            }
            File.WriteAllText(sLogFile, "");
            oLocal = fnAddStore("Mailbox", Outlook.OlExchangeStoreType.olPrimaryExchangeMailbox);
            oGlobal = fnAddStore("Public Folders", Outlook.OlExchangeStoreType.olExchangePublicFolder);
            // Set before the add-in connects, so the explorer has a current folder from the start.
            Explorer.CurrentFolder = oLocal["Calendar"];
            // The connection methods take the custom array by ref, so an empty one is passed.
            Array aCustom = new object[0];
            oAddIn.OnConnection(oOutlook, ext_ConnectMode.ext_cm_Startup, null, ref aCustom);
            oAddIn.OnStartupComplete(ref aCustom);
        }

        public Outlook.Explorer Explorer { get { return oOutlook.ActiveExplorer(); } }

        public string Log { get { return File.ReadAllText(sLogFile); } }

        /// <summary>Share i between a global and a local folder, as the options form saves it.</summary>
        public misShare fnShare(int i, string sFolderType, string sDirection, Outlook.Folder oGFolder, Outlook.Folder oLFolder)
        {
            misShare oShare = oAddIn.RegInfo.misShares[i];
            oShare.sInUse = "Y";
            oShare.sStoreType = "Exchange";
            oShare.sFolderType = sFolderType;
            oShare.sDirection = sDirection;
            oShare.sGFolderId = oGFolder.EntryID;
            oShare.sGStoreId = oGFolder.StoreID;
            oShare.sLFolderId = oLFolder.EntryID;
            oShare.sLStoreId = oLFolder.StoreID;
            return oShare;
        }

        /// <summary>Share i between a Google feed and a local folder.</summary>
        public misShare fnGoogleShare(int i, string sFolderType, string sDirection, string sFeed, Outlook.Folder oLFolder)
        {
            // The local folder is passed as the global one only to fill the store fields; the
            // global folder id is then replaced with the feed URL.
            misShare oShare = fnShare(i, sFolderType, sDirection, oLFolder, oLFolder);
            oShare.sStoreType = "Google";
            oShare.sGFolder = sFeed;
            oShare.sGFolderId = sFeed;
            return oShare;
        }

        public Office.CommandBarButton fnButton(string sCaption)
        {
            // Searches every control on every command bar of the active explorer and returns the
            // first button whose caption matches exactly, or null; fnClick would then throw on
            // that null.
            return Explorer.CommandBars.Cast<Office.CommandBar>().SelectMany(b => b.Controls.Cast<Office.CommandBarControl>())
                .OfType<Office.CommandBarButton>().FirstOrDefault(c => c.Caption == sCaption);
        }

        public void fnClick(string sCaption) { fnButton(sCaption).Execute(); }

        public static Outlook.AppointmentItem fnAppointment(Outlook.Folder oFolder, string sSubject, int iDaysAhead, string sLocation)
        {
            Outlook.AppointmentItem oItem = (Outlook.AppointmentItem)oFolder.Items.Add(Outlook.OlItemType.olAppointmentItem);
            oItem.Subject = sSubject;
            // Today plus iDaysAhead at 09:00 local, one hour long; for example, 1 gives tomorrow
            // from 09:00 to 10:00.
            oItem.Start = DateTime.Today.AddDays(iDaysAhead).AddHours(9);
            oItem.End = oItem.Start.AddHours(1);
            oItem.Location = sLocation;
            oItem.Save();
            return oItem;
        }

        /// <summary>
        /// Cast throws if any item in the folder is not a T.
        /// </summary>
        public static T[] fnItems<T>(Outlook.Folder oFolder) { return oFolder.Items.Cast<T>().ToArray(); }

        public static string fnOrigEntryId(Outlook.ItemBase oItem)
        {
            Outlook.UserProperty oProperty = oItem.UserProperties.Find("OrigEntryId", null);
            // Returns null when the item has no OrigEntryId property.
            return oProperty == null ? null : oProperty.Value.ToString();
        }

        public void Dispose()
        {
            Array aCustom = new object[0];
            // Mirrors a host shutdown: the explorer is closed before OnBeginShutdown, and
            // OnDisconnection comes last.
            Explorer.Close();
            oAddIn.OnBeginShutdown(ref aCustom);
            oAddIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref aCustom);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\misOFS", false);
        }

        private Outlook.Folders fnAddStore(string sName, Outlook.OlExchangeStoreType eType)
        {
            // Creates the folders by name so tests can index them, as in oLocal["Contacts"].
            Outlook.Folders oFolders = oOutlook.Session.AddStore(sName, eType).GetRootFolder().Folders;
            oFolders.Add("Calendar", Outlook.OlItemType.olAppointmentItem);
            oFolders.Add("Contacts", Outlook.OlItemType.olContactItem);
            oFolders.Add("Tasks", Outlook.OlItemType.olTaskItem);
            oFolders.Add("Inbox", Outlook.OlItemType.olMailItem);
            return oFolders;
        }
    }
}
