/*
 * Keeps paired Outlook folders in step, one global and one local for each share in
 * RegInfo.misShares, and mirrors deletions of calendar and contact items between them. A timer
 * handler waits until RegInfo.iRefreshRate ticks have passed. It then runs, for the first two
 * shares, the sync methods chosen by store type, folder type and direction, checking
 * RegInfo.iCancelSync before each call; the cancel button sets that flag and each tick clears it.
 * A local item is tied to its global item by a user property OrigEntryId holding the global
 * EntryID. Each pass handles at most ten items and stores a per-share offset so that later ticks
 * resume there.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Google.GData.Calendar;
using Google.GData.Extensions;
using Google.GData.Client;
using Google.GData.Contacts;
using System.IO.IsolatedStorage;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OFSbasic
{
    /// <summary>
    /// The object for implementing an Add-in.
    /// </summary>
    /// <seealso class='IDTExtensibility2' />
    public partial class Connect : IDTExtensibility2
    {
        /// <summary>
        /// Deletes each item in oSel together with its linked item in the other folder of share
        /// iShareNo. sFolderId is the EntryID of the folder the selection came from. When it equals
        /// the global folder's EntryID, the selected items are treated as global and their local
        /// copies are found by OrigEntryId. For any other ID they are treated as local, and their
        /// OrigEntryId is followed into the global store. Only the "Calendar" and "Contacts" folder
        /// types delete anything. The return value stays false on every path.
        /// </summary>
        private bool fnDeleteFromSharedFolders(string sFolderId, int iShareNo, Microsoft.Office.Interop.Outlook.Selection oSel)
        {
            //
            //  This function verifyes the delete in global folder and deletes from local folder
            //

            bool fnRtn = false;
            // 1 marks the selection as global. 0, the default, sends each item down the local
            // branch, which reads the OrigEntryId link.
            int iRightFolder = 0;
            Microsoft.Office.Interop.Outlook.AppointmentItem oCalItem1;
            Microsoft.Office.Interop.Outlook.AppointmentItem oCalItem2;
            Microsoft.Office.Interop.Outlook.ContactItem oContact1;
            Microsoft.Office.Interop.Outlook.ContactItem oContact2;
            Microsoft.Office.Interop.Outlook.UserProperty oUserP;
            string sOrigEntryId = "";

            Microsoft.Office.Interop.Outlook.NameSpace oNameSpace = _Application.Session;
            // Both folders are opened from the EntryID and StoreID pairs saved for the share,
            // outside any try block, so a failed lookup here ends the method with an exception for
            // the caller.
            Microsoft.Office.Interop.Outlook.Folder oGFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sGFolderId, RegInfo.misShares[iShareNo].sGStoreId) as Microsoft.Office.Interop.Outlook.Folder;
            Microsoft.Office.Interop.Outlook.Folder oLFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Microsoft.Office.Interop.Outlook.Folder;

            if (sFolderId == oGFolder.EntryID)
            {
                iRightFolder = 1;
            }
            // An empty selection returns false without deleting anything.
            if (oSel.Count < 1) { return fnRtn; }
            // Outlook collections are 1-based, so i runs from 1 through Count inclusive; with
            // three selected items it takes 1, 2 and 3.
            for (int i = 1; i < (oSel.Count + 1); i++)
            {
                switch (RegInfo.misShares[iShareNo].sFolderType)
                {
                    case "Calendar":
                        // The direct cast requires each selected item to be an AppointmentItem
                        // when the share holds a calendar. Any other item type throws out of the
                        // method, leaving the earlier items of the selection already deleted.
                        oCalItem1 = (Outlook.AppointmentItem)oSel[i];
                        if (iRightFolder == 1)
                        {
                            try
                            {
                                // Finds the local copy whose OrigEntryId equals this global item's
                                // EntryID. If Find throws, the error is logged and the global item
                                // is still deleted, with no local counterpart removed.
                                oCalItem2 = oLFolder.Items.Find("[OrigEntryId] = '" + oCalItem1.EntryID + "'") as Microsoft.Office.Interop.Outlook.AppointmentItem;
                            }
                            catch (System.Exception e1)
                            {
                                oCalItem2 = null;
                                fnWriteMessageToLogFile("Error in fnDeleteFromSharedForlders e1 (" + e1.ToString() + ")");
                            }
                            if (oCalItem2 != null)
                            {
                                // The copy is deleted before the selected item, and the selected
                                // item is deleted whether or not a copy was found.
                                oCalItem2.Delete();
                            }
                            oCalItem1.Delete();
                        }
                        else
                        {
                            try
                            {
                                // Find returns null when the item has no OrigEntryId property, so
                                // the indexer below is reached only for linked items; an unlinked
                                // local item is simply deleted.
                                oUserP = oCalItem1.UserProperties.Find("OrigEntryId", System.Type.Missing);
                                if (oUserP != null)
                                {
                                    sOrigEntryId = oCalItem1.UserProperties["OrigEntryId"].Value.ToString();
                                    try
                                    {
                                        // The global item is looked up in the global folder's
                                        // store. If it no longer exists, GetItemFromID throws, the
                                        // failure is logged and only the local item is removed.
                                        oCalItem2 = (Microsoft.Office.Interop.Outlook.AppointmentItem)oNameSpace.GetItemFromID(sOrigEntryId, oGFolder.StoreID);
                                    }
                                    catch (System.Exception e4)
                                    {
                                        oCalItem2 = null;
                                        fnWriteMessageToLogFile("Error in fnDeleteFromSharedForlders e4(" + e4.ToString() + ")");
                                    }
                                    if (oCalItem2 != null)
                                    {
                                        oCalItem2.Delete();
                                    }
                                }
                            }
                            catch (System.Exception e5)
                            {
                                oCalItem2 = null;
                                fnWriteMessageToLogFile("Error in fnDeleteFromSharedForlders(" + e5.ToString() + ")");
                            }
                            // This delete sits outside the try, so the selected local item is
                            // removed even when reading or following its link failed.
                            oCalItem1.Delete();
                        }
                        break;
                    case "Contacts":
                        // Same two branches as the calendar case, with ContactItem casts; a
                        // non-contact item in a contacts selection throws out of the method.
                        oContact1 = (Outlook.ContactItem)oSel[i];
                        if (iRightFolder == 1)
                        {
                            try
                            {
                                oContact2 = oLFolder.Items.Find("[OrigEntryId] = '" + oContact1.EntryID + "'") as Microsoft.Office.Interop.Outlook.ContactItem;
                            }
                            catch (System.Exception e3)
                            {
                                oContact2 = null;
                                fnWriteMessageToLogFile("Error in fnDeleteFromSharedForlders e3 (" + e3.ToString() + ")");
                            }
                            if (oContact2 != null)
                            {
                                oContact2.Delete();
                            }
                            oContact1.Delete();
                        }
                        else
                        {
                            try
                            {
                                oUserP = oContact1.UserProperties.Find("OrigEntryId", System.Type.Missing);
                                if (oUserP != null)
                                {
                                    sOrigEntryId = oContact1.UserProperties["OrigEntryId"].Value.ToString();
                                    try
                                    {
                                        oContact2 = (Microsoft.Office.Interop.Outlook.ContactItem)oNameSpace.GetItemFromID(sOrigEntryId, oGFolder.StoreID);
                                    }
                                    catch (System.Exception e2)
                                    {
                                        oContact2 = null;
                                        fnWriteMessageToLogFile("Error in fnDeleteFromSharedForlders e2(" + e2.ToString() + ")");
                                    }
                                    if (oContact2 != null)
                                    {
                                        oContact2.Delete();
                                    }
                                }
                                oUserP = null;
                            }
                            catch (System.Exception e0)
                            {
                                oContact2 = null;
                                fnWriteMessageToLogFile("Error in fnDeleteFromSharedForlders e0 (" + e0.ToString() + ")");
                            }
                            oContact1.Delete();
                        }
                        break;
                }
            }
            // Drops the references to the Outlook COM objects so they can be collected.
            oCalItem1 = null;
            oCalItem2 = null;
            oContact1 = null;
            oContact2 = null;
            oLFolder = null;
            oGFolder = null;
            return fnRtn;
        }

        /// <summary>
        /// Handler for the cancel button. It sets the flag that the timer dispatcher and the sync
        /// loops below test before each step, so a running pass stops at its next check.
        /// TimerEventProcessor clears the flag at the end of every tick, so a click made while no
        /// sync runs is cleared by the next tick. If that tick is the one that starts a sync, the
        /// run breaks out before any share.
        /// </summary>
        private void SyncCancel_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                RegInfo.iCancelSync = 1;
            }
            catch (System.Exception eTime)
            {
                // Errors are logged only when RegInfo.iPromptErrors is 1; otherwise they are
                // dropped.
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncCancel_Click (" + eTime.ToString() + ")");
                }
            }

        }

        /// <summary>
        /// Timer tick handler. Each tick adds one to iCurPass; when it reaches
        /// RegInfo.iRefreshRate, the shares are synced and iCurPass goes back to 0. With a refresh
        /// rate of 5, ticks 1 to 4 only count and tick 5 runs the sync; a rate of 0 or 1 syncs on
        /// every tick. The timer is stopped while the handler runs and restarted after the try
        /// block, so a long sync cannot overlap the next tick and an exception does not leave the
        /// timer off.
        /// </summary>
        private void TimerEventProcessor(System.Object myObject, EventArgs myEventArgs)
        {
            //My error logging code is Called below

            try
            {
                myServiceTimer.Enabled = false;
                iCurPass = iCurPass + 1;  //Each processed Increments one min
                if (iCurPass >= RegInfo.iRefreshRate)
                {
                    RegInfo.fnWriteMessageToLogFile("Starting Synchronization at " + DateTime.Now.ToString());
                    // Only misShares[0] and misShares[1] are visited. The array needs at least two
                    // entries, or the index throws and the catch below ends the run.
                    for (int i = 0; i < 2; i++)
                    {
                        // Breaking here skips all remaining shares. The inner checks use continue,
                        // which comes back to this test on the next iteration.
                        if(RegInfo.iCancelSync != 0){break;} //Check for Cancel Sync
                        // A share runs only when it is marked "Y" and both its global and local
                        // folder IDs hold something other than "none".
                        if (RegInfo.misShares[i].sInUse == "Y" && RegInfo.misShares[i].sGFolderId != "none" && RegInfo.misShares[i].sLFolderId != "none")
                        {
                            // Any store type other than "Exchange" takes the Google branch.
                            if (RegInfo.misShares[i].sStoreType == "Exchange")
                            {
                                // Folder type and direction are matched as exact strings, case
                                // included; a value that matches no label runs nothing for that
                                // share.
                                switch (RegInfo.misShares[i].sFolderType)
                                {
                                    case "Calendar":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            // For "Both", local-to-global runs first and
                                            // global-to-local second, with a cancel check between
                                            // them, so a cancel after the first pass skips the
                                            // second.
                                            case "Both":
                                                // Inside a switch, continue applies to the for loop,
                                                // so a cancel skips the rest of this share and the
                                                // test at the top of the loop then ends the run.
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalCalendar(i);
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalCalendar(i);
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalCalendar(i);
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalCalendar(i);
                                                break;
                                        }
                                        break;
                                    case "Contacts":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            case "Both":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalContacts(i);
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalContacts(i);
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalContacts(i);
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalContacts(i);
                                                break;
                                        }
                                        break;
                                    // Email and Tasks shares follow the same pattern with their
                                    // own pair of methods.
                                    case "Email":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            case "Both":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalEmails(i);
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalEmails(i);
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalEmails(i);
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalEmails(i);
                                                break;
                                        }
                                        break;
                                    case "Tasks":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            case "Both":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalTasks(i);
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalTasks(i);
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchGlobalToLocalTasks(i);
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncExchLocalToGlobalTasks(i);
                                                break;
                                        }
                                        break;
                                }
                            }
                            else   //Must be Google
                            {
                                switch (RegInfo.misShares[i].sFolderType)
                                {
                                    case "Calendar":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            case "Both":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleLocalToGlobalCalendar(i);
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleGlobalToLocalCalendar(i);
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleGlobalToLocalCalendar(i);
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleLocalToGlobalCalendar(i);
                                                break;
                                        }
                                        break;
                                    case "Contacts":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            case "Both":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleLocalToGlobalContact(i);
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleGlobalToLocalContact(i);
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleGlobalToLocalContact(i);
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                SyncGoogleLocalToGlobalContact(i);
                                                break;
                                        }
                                        break;
                                    case "Email":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            case "Both":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                break;
                                        }
                                        break;
                                    case "Tasks":
                                        switch (RegInfo.misShares[i].sDirection)
                                        {
                                            case "Both":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                break;
                                            case "Global To Local Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                break;
                                            case "Local to Global Only":
                                                if (RegInfo.iCancelSync != 0) { continue; } //Check for Cancel Sync
                                                break;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    // Logged after a cancelled run as well.
                    RegInfo.fnWriteMessageToLogFile("Finished Synchronization at " + DateTime.Now.ToString());
                    // Forces a collection once the run is over, so the runtime wrappers of Outlook
                    // objects dropped during the passes can be released.
                    GC.Collect();
                    // iCurPass is reset only after a run that gets this far. If an exception skips
                    // this line, the count stays at or above the rate and the next tick tries
                    // again.
                    iCurPass = 0;
                }
            }
            catch (System.Exception eTime)
            {
                // An exception here skips the remaining shares of this run and is logged only when
                // iPromptErrors is 1.
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Failed in TimerEventProcessor with Error (" + eTime.ToString() + ")");
                }
            }
            // Runs after every tick, whether it synced, only counted or failed, so a cancel does
            // not carry over to later ticks.
            RegInfo.iCancelSync = 0;
            myServiceTimer.Enabled = true;
        }

        /// <summary>
        /// Copies non-private appointments from the share's global folder into its local folder,
        /// ten per call, within a date window set by the share's sDays. For each global item, the
        /// local copy is searched by OrigEntryId. If none is found, a new local item is added. A
        /// global item modified later than its copy is compared and, when different, passed on for
        /// update. An older or equal global item is skipped. iLastSyncNo holds how many eligible
        /// items earlier calls covered, so repeated ticks walk the whole folder.
        /// </summary>
        private void SyncExchGlobalToLocalCalendar(Int32 iShareNo)
        {
            //
            //  This function syncs exchange global calendar to local
            //

            try
            {
                // iValid must be 2 for any sync work. Other values log a message and return from
                // inside the try, so the collection and end message after the catch do not run.
                if (iValid != 2)
                {
                    fnWriteMessageToLogFile("Software No Longer Active!");
                    return;
                }
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Start of SyncExchGlobalToLocalCalendar"); }
                Microsoft.Office.Interop.Outlook.NameSpace oNameSpace = _Application.Session;
                Microsoft.Office.Interop.Outlook.Folder oGFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sGFolderId, RegInfo.misShares[iShareNo].sGStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                Microsoft.Office.Interop.Outlook.Folder oLFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                double dDays = (System.Convert.ToDouble(RegInfo.misShares[iShareNo].sDays));
                Int32 iCntRtn = 0;
                Int32 iCntSkip = 0;
                string sFilter = "";
                DateTime dt = DateTime.Now;
                DateTime dtback = dt.AddDays(-1);
                // The window runs from one day back to sDays ahead: on day D with sDays "30",
                // items ending after day D-1 and before day D+30 pass. Because ToShortDateString
                // drops the time, both bounds fall on midnight, written in the current culture's
                // date format.
                DateTime dtFuture = dt.AddDays(dDays);

                // Return items that end before the sync window closes, or that recur
                sFilter = "[End] < '" + dtFuture.ToShortDateString() + "' Or [Recurrence] <> '(none)' ";
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("SyncExchGlobalToLocalCalendar FilterA = [" + sFilter + "]"); }

                //Want to show the node even if the time has passed
                string sFilterBack = "";
                // Recurring items pass both filters whatever their dates; the loop below drops
                // series whose pattern ended before dtback.
                sFilterBack = "[End] > '" + dtback.ToShortDateString() + "' Or [Recurrence] <> '(none)'";
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("SyncExchGlobalToLocalCalendar FilterB = [" + sFilterBack + "]"); }

                // Restricting the already restricted collection joins the two filters with AND.
                // IncludeRecurrences is false, so each recurring series appears once as its master
                // item rather than once per occurrence.
                Microsoft.Office.Interop.Outlook.Items oItemsA = oGFolder.Items.Restrict(sFilter);
                oItemsA.IncludeRecurrences = false;
                Microsoft.Office.Interop.Outlook.Items oItemsRes = oItemsA.Restrict(sFilterBack);
                oItemsRes.IncludeRecurrences = false;
                // Sorting by Start gives the same order on every call, which the skip offset
                // relies on; items added or removed between calls shift the positions.
                oItemsRes.Sort("[Start]");
                // The foreach casts each element; an element that is not an AppointmentItem
                // throws, and the catch below ends the pass.
                foreach (Microsoft.Office.Interop.Outlook.AppointmentItem oCalItemG in oItemsRes)
                {
                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                    // Private items are left out and not counted in iCntSkip, so they take no
                    // position in the offset.
                    if (oCalItemG.Sensitivity != Microsoft.Office.Interop.Outlook.OlSensitivity.olPrivate)
                    {

                        // A recurring series whose pattern ended before dtback is skipped, also
                        // without being counted.
                        if (oCalItemG.IsRecurring == true)
                        {
                            Outlook.RecurrencePattern rp = oCalItemG.GetRecurrencePattern();
                            if (rp != null)
                            {
                                if (rp.PatternEndDate < dtback)
                                {
                                    continue;
                                } // end if
                            }
                        }
                        // iCntSkip is the position of this item among the eligible ones. With
                        // iLastSyncNo at 20, positions 0 to 19 are passed over and processing
                        // starts at position 20.
                        if (iCntSkip >= RegInfo.misShares[iShareNo].iLastSyncNo) //Check to see if this has been processed
                        {
                            // The limit is tested before any work is done, so at most ten items
                            // are handled and the loop ends when the eleventh is reached.
                            if (iCntRtn >= 10) { break; } //Only do ten at a time. This will provide a better status and if I leave the app going it will process it all
                            //   Looking through all records will be very expensive. So saving in a property all matching key field should 
                            //   speed this Cal up dramatically 
                            Microsoft.Office.Interop.Outlook.AppointmentItem oCalItemL = oLFolder.Items.Find("[OrigEntryId] = '" + oCalItemG.EntryID + "'") as Microsoft.Office.Interop.Outlook.AppointmentItem;
                            if (oCalItemL == null)
                            {
                                if (RegInfo.iPromptErrors == 1)
                                {
                                    RegInfo.fnWriteMessageToLogFile("Adding Local Item Subject=[" + oCalItemG.Subject + "] Start[" + oCalItemG.Start + "] End[" + oCalItemG.End + "]");
                                }
                                // With no local copy yet, fnAddCalendarItem creates one in the
                                // local folder from the global item. The global item is then
                                // closed with olDiscard, which drops any unsaved change to it
                                // instead of saving it.
                                fnAddCalendarItem(oLFolder, oCalItemG, true, false);
                                oCalItemG.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                            }
                            else
                            {
                                if (RegInfo.iPromptErrors == 1)
                                {
                                    RegInfo.fnWriteMessageToLogFile("     Match Found Subject=[" + oCalItemG.Subject + "] Start[" + oCalItemG.Start + "] End[" + oCalItemG.End + "]");
                                    RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oCalItemG.LastModificationTime.ToString() + "] B [" + oCalItemL.LastModificationTime.ToString() + "]");
                                }
                                // Only a global item modified after its local copy is considered;
                                // equal times, or a newer local item, leave the copy as it is.
                                if (oCalItemG.LastModificationTime > oCalItemL.LastModificationTime)
                                {
                                    // A cancel here leaves the loop before iCntRtn counts this
                                    // item.
                                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                                    // A true result means a difference was found, as the else
                                    // branch logs "No Differences Found!". fnUpdCalendarItem is
                                    // then called with the local copy first and the global item
                                    // second, the same order as the compare.
                                    if (fnCompareCalendarItems(oCalItemL, oCalItemG) == true)
                                    {
                                        fnUpdCalendarItem(oCalItemL, oCalItemG);
                                        oCalItemG.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                                    }
                                    else
                                    {
                                        if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      No Differences Found!"); }
                                    }
                                }
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      Local Item Newer! Skipping this Item."); }
                                }
                            }
                            // Every handled item counts, whether it was added, updated, unchanged
                            // or skipped as not newer.
                            iCntRtn++;
                            oCalItemL = null;
                        } // End of end then
                        iCntSkip++;
                    } // End of Private Test
                } // End of For Loop
                // A batch of fewer than nine means the pass reached the end of the eligible items,
                // or stopped early on a cancel. The offset then goes back to 0 and the next call
                // starts over; otherwise it advances by the batch size. With 25 eligible items,
                // calls handle 10, 10 and 5, and the offset goes 10, 20, then 0. If the last batch
                // is exactly 9, the offset grows by 9, and the following call, finding nothing,
                // resets it.
                if (iCntRtn < 9)
                {
                    RegInfo.misShares[iShareNo].iLastSyncNo = 0;
                }
                else
                {
                    RegInfo.misShares[iShareNo].iLastSyncNo = RegInfo.misShares[iShareNo].iLastSyncNo + iCntRtn;
                }
                if (RegInfo.iCancelSync != 0 && RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncExchGlobalToLocalCalendar");
                }
                oItemsA = null;
                oItemsRes = null;
                oLFolder = null;
                oGFolder = null;
            }
            catch (System.Exception e)
            {
                // Any failure in the pass is logged whatever iPromptErrors is, and the offset
                // keeps its old value because the update above is skipped.
                fnWriteMessageToLogFile("Error in SyncExchGlobalToLocalCalendar (" + e.ToString() + ")");
            }
            // Runs after both a finished and a failed pass, but not after the inactive-software
            // return.
            GC.Collect();
            if (RegInfo.iPromptErrors == 1)
            {
                RegInfo.fnWriteMessageToLogFile("End of SyncExchGlobalToLocalCalendar");
            }
            return;
        }

        /// <summary>
        /// The global item that a local item is linked to by its OrigEntryId, or null when it has
        /// no link or the linked item is gone.
        /// </summary>
        private object fnGetLinkedGlobalItem(Microsoft.Office.Interop.Outlook.NameSpace oNameSpace, Microsoft.Office.Interop.Outlook.UserProperties oUserProperties, string sGStoreId)
        {
            // Find, given Type.Missing for its optional second argument, returns null when the
            // item has no OrigEntryId property, so an unlinked item gives null without any store
            // lookup.
            Microsoft.Office.Interop.Outlook.UserProperty oUserP = oUserProperties.Find("OrigEntryId", System.Type.Missing);
            if (oUserP == null)
            {
                return null;
            }
            try
            {
                // GetItemFromID looks the EntryID up in the given store. Callers cast the result
                // with as, so an item of another type also ends up as null there.
                return oNameSpace.GetItemFromID(oUserP.Value.ToString(), sGStoreId);
            }
            catch (System.Exception e1)
            {
                // A missing or unreachable global item throws here. The failure is logged only in
                // verbose mode and treated as no link.
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("No Global Item for OrigEntryId (" + e1.Message + ")"); }
                return null;
            }
        }

        /// <summary>
        /// Mirror of SyncExchGlobalToLocalCalendar with the local folder as the source. Eligible
        /// local appointments in the same window are matched to their global item through
        /// fnGetLinkedGlobalItem. A local item with no link, or whose linked global item can no
        /// longer be found, is added to the global folder, so deleting only the global side makes
        /// the next pass copy it back. A local item modified after its global item is compared and,
        /// when different, passed to fnUpdCalendarItem with the global item first.
        /// </summary>
        private void SyncExchLocalToGlobalCalendar(Int32 iShareNo)
        {
            //
            //  This function syncs the local calendar to the exchange global calendar
            //

            try
            {
                if (iValid != 2)
                {
                    fnWriteMessageToLogFile("Software No Longer Active!");
                    return;
                }
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Start of SyncExchLocalToGlobalCalendar"); }
                Microsoft.Office.Interop.Outlook.NameSpace oNameSpace = _Application.Session;
                Microsoft.Office.Interop.Outlook.Folder oGFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sGFolderId, RegInfo.misShares[iShareNo].sGStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                Microsoft.Office.Interop.Outlook.Folder oLFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                double dDays = (System.Convert.ToDouble(RegInfo.misShares[iShareNo].sDays));
                Int32 iCntRtn = 0;
                Int32 iCntSkip = 0;
                DateTime dt = DateTime.Now;
                DateTime dtback = dt.AddDays(-1);
                DateTime dtFuture = dt.AddDays(dDays);

                // The same window as the global to local pass, on the local folder.
                string sFilter = "[End] < '" + dtFuture.ToShortDateString() + "' Or [Recurrence] <> '(none)' ";
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("SyncExchLocalToGlobalCalendar FilterA = [" + sFilter + "]"); }
                string sFilterBack = "[End] > '" + dtback.ToShortDateString() + "' Or [Recurrence] <> '(none)'";
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("SyncExchLocalToGlobalCalendar FilterB = [" + sFilterBack + "]"); }

                // Restrict runs on the local folder's Items; the second Restrict narrows the
                // first, so both filters must hold.
                Microsoft.Office.Interop.Outlook.Items oItemsA = oLFolder.Items.Restrict(sFilter);
                oItemsA.IncludeRecurrences = false;
                Microsoft.Office.Interop.Outlook.Items oItemsRes = oItemsA.Restrict(sFilterBack);
                oItemsRes.IncludeRecurrences = false;
                oItemsRes.Sort("[Start]");
                foreach (Microsoft.Office.Interop.Outlook.AppointmentItem oCalItemL in oItemsRes)
                {
                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                    // Private local items are neither copied nor counted toward the offset.
                    if (oCalItemL.Sensitivity != Microsoft.Office.Interop.Outlook.OlSensitivity.olPrivate)
                    {
                        if (oCalItemL.IsRecurring == true)
                        {
                            Outlook.RecurrencePattern rp = oCalItemL.GetRecurrencePattern();
                            if (rp != null)
                            {
                                if (rp.PatternEndDate < dtback)
                                {
                                    continue;
                                } // end if
                            }
                        }
                        // iLastGSyncNo is this direction's offset, as in the Google passes.
                        if (iCntSkip >= RegInfo.misShares[iShareNo].iLastGSyncNo) //Check to see if this has been processed
                        {
                            if (iCntRtn >= 10) { break; } //Only do ten at a time
                            // A local item copied to or from the global folder holds the global
                            // item's EntryID in OrigEntryId.
                            Microsoft.Office.Interop.Outlook.AppointmentItem oCalItemG = fnGetLinkedGlobalItem(oNameSpace, oCalItemL.UserProperties, oGFolder.StoreID) as Microsoft.Office.Interop.Outlook.AppointmentItem;
                            // Null covers a local item that was never linked, one whose global
                            // item was deleted and one whose linked item is not an appointment;
                            // all of these are added to the global folder as new.
                            if (oCalItemG == null)
                            {
                                if (RegInfo.iPromptErrors == 1)
                                {
                                    RegInfo.fnWriteMessageToLogFile("Adding Global Item Subject=[" + oCalItemL.Subject + "] Start[" + oCalItemL.Start + "] End[" + oCalItemL.End + "]");
                                }
                                // Called with the global folder as destination and the local item
                                // as source; unlike the other direction, the source item is not
                                // closed afterwards.
                                fnAddCalendarItem(oGFolder, oCalItemL, false, true);
                            }
                            else
                            {
                                if (RegInfo.iPromptErrors == 1)
                                {
                                    RegInfo.fnWriteMessageToLogFile("     Match Found Subject=[" + oCalItemL.Subject + "] Start[" + oCalItemL.Start + "] End[" + oCalItemL.End + "]");
                                    RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oCalItemL.LastModificationTime.ToString() + "] B [" + oCalItemG.LastModificationTime.ToString() + "]");
                                }
                                // Only a local item modified after its global item is pushed;
                                // otherwise the global item is left as it is.
                                if (oCalItemL.LastModificationTime > oCalItemG.LastModificationTime)
                                {
                                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                                    // The destination comes first here as well: the global item,
                                    // then the local one.
                                    if (fnCompareCalendarItems(oCalItemG, oCalItemL) == true)
                                    {
                                        fnUpdCalendarItem(oCalItemG, oCalItemL);
                                    }
                                    else
                                    {
                                        if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      No Differences Found!"); }
                                    }
                                }
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      Global Item Newer! Skipping this Item."); }
                                }
                            }
                            iCntRtn++;
                            oCalItemG = null;
                        } // End of end then
                        iCntSkip++;
                    } // End of Private Test
                } // End of For Loop
                // Same reset-or-advance rule as the other direction, applied to iLastGSyncNo, so
                // the two directions keep separate positions.
                if (iCntRtn < 9)
                {
                    RegInfo.misShares[iShareNo].iLastGSyncNo = 0;
                }
                else
                {
                    RegInfo.misShares[iShareNo].iLastGSyncNo = RegInfo.misShares[iShareNo].iLastGSyncNo + iCntRtn;
                }
                if (RegInfo.iCancelSync != 0 && RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncExchLocalToGlobalCalendar");
                }
                oItemsA = null;
                oItemsRes = null;
                oLFolder = null;
                oGFolder = null;
            }
            catch (System.Exception e)
            {
                fnWriteMessageToLogFile("Error in SyncExchLocalToGlobalCalendar (" + e.ToString() + ")");
            }
            // Runs after both a finished and a failed pass, but not after the inactive-software
            // return.
            GC.Collect();
            if (RegInfo.iPromptErrors == 1)
            {
                RegInfo.fnWriteMessageToLogFile("End of SyncExchLocalToGlobalCalendar");
            }
            return;
        }

        /// <summary>
        /// Copies non-private contacts from the global folder to the local folder, ten per call,
        /// over the whole folder with no date window. Matching by OrigEntryId, adding, the
        /// newer-modification test and the offset in iLastSyncNo work as in
        /// SyncExchGlobalToLocalCalendar. The contact helpers fnAddContactItem,
        /// fnCompareContactItems and fnUpdContactItem take the place of the calendar ones.
        /// </summary>
        private void SyncExchGlobalToLocalContacts(Int32 iShareNo)
        {
            //
            //  This function syncs exchange global contacts to local
            //

            try
            {
                if (iValid != 2)
                {
                    fnWriteMessageToLogFile("Software No Longer Active!");
                    return;
                }
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Start of SyncExchGlobalToLocalContacts"); }
                Microsoft.Office.Interop.Outlook.NameSpace oNameSpace = _Application.Session;
                Microsoft.Office.Interop.Outlook.Folder oGFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sGFolderId, RegInfo.misShares[iShareNo].sGStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                Microsoft.Office.Interop.Outlook.Folder oLFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                Int32 iCntRtn = 0;
                Int32 iCntSkip = 0;

                // The Items collection is held in a variable because Outlook returns a new,
                // unsorted collection on each Folder.Items access; the sort applies only to this
                // object, which the loop then iterates.
                Microsoft.Office.Interop.Outlook.Items oItems = oGFolder.Items;
                // Sorted by FileAs ascending (false means not descending), which fixes the order
                // the skip offset counts in; renaming a contact between calls can move it.
                oItems.Sort("[FileAs]", false);
                // Each element is cast to ContactItem; an item of another type in the folder, such
                // as a distribution list, throws, and the catch ends the pass.
                foreach (Microsoft.Office.Interop.Outlook.ContactItem oContactG in oItems)
                {
                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                    // Private contacts are neither copied nor counted in iCntSkip.
                    if (oContactG.Sensitivity != Microsoft.Office.Interop.Outlook.OlSensitivity.olPrivate)
                    {
                        // Items at positions below iLastSyncNo were handled by earlier calls. With
                        // iLastSyncNo at 10 and a full batch, this call covers positions 10 to 19.
                        if (iCntSkip >= RegInfo.misShares[iShareNo].iLastSyncNo) //Check to see if this has been processed
                        {
                            if (iCntRtn >= 10) { break; } //Only do ten at a time
                            Microsoft.Office.Interop.Outlook.ContactItem oContactL = oLFolder.Items.Find("[OrigEntryId] = '" + oContactG.EntryID + "'") as Microsoft.Office.Interop.Outlook.ContactItem;
                            if (oContactL == null)
                            {
                                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Adding Local Item Contact=[" + oContactG.FileAs + "]"); }
                                fnAddContactItem(oLFolder, oContactG, true, false);
                                // After adding, the global contact is closed with olDiscard; the
                                // update branch below leaves it open.
                                oContactG.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                            }
                            else
                            {
                                if (RegInfo.iPromptErrors == 1)
                                {
                                    RegInfo.fnWriteMessageToLogFile("     Match Found Contact=[" + oContactG.FileAs + "]");
                                    RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oContactG.LastModificationTime.ToString() + "] B [" + oContactL.LastModificationTime.ToString() + "]");
                                }
                                // The local copy is updated only when the global contact changed
                                // after it; equal times skip the item.
                                if (oContactG.LastModificationTime > oContactL.LastModificationTime)
                                {
                                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                                    if (fnCompareContactItems(oContactL, oContactG) == true)
                                    {
                                        fnUpdContactItem(oContactL, oContactG);
                                    }
                                    else
                                    {
                                        if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      No Differences Found!"); }
                                    }
                                }
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      Local Item Newer! Skipping this Item."); }
                                }
                            }
                            iCntRtn++;
                            oContactL = null;
                        }
                        iCntSkip++;
                    } // End of Private Test
                } // End of For Loop
                // Fewer than nine handled resets the offset to 0; nine or ten advance it by that
                // count.
                if (iCntRtn < 9)
                {
                    RegInfo.misShares[iShareNo].iLastSyncNo = 0;
                }
                else
                {
                    RegInfo.misShares[iShareNo].iLastSyncNo = RegInfo.misShares[iShareNo].iLastSyncNo + iCntRtn;
                }
                if (RegInfo.iCancelSync != 0 && RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncExchGlobalToLocalContacts");
                }
                oItems = null;
                oLFolder = null;
                oGFolder = null;
            }
            catch (System.Exception e)
            {
                // Logged whatever iPromptErrors is; the offset is left as it was.
                fnWriteMessageToLogFile("Error in SyncExchGlobalToLocalContacts (" + e.ToString() + ")");
            }
            GC.Collect();
            if (RegInfo.iPromptErrors == 1)
            {
                RegInfo.fnWriteMessageToLogFile("End of SyncExchGlobalToLocalContacts");
            }
            return;
        }

        /// <summary>
        /// Pushes non-private local contacts to the global folder, ten per call, sorted by FileAs,
        /// with iLastGSyncNo as the offset. Each contact's global item is found through
        /// fnGetLinkedGlobalItem. When there is none, including when the linked global contact was
        /// deleted, fnAddContactItem adds the contact to the global folder. When the local contact
        /// changed after its global item, fnCompareContactItems and fnUpdContactItem update the
        /// global one.
        /// </summary>
        private void SyncExchLocalToGlobalContacts(Int32 iShareNo)
        {
            //
            //  This function syncs local contacts to the exchange global contacts
            //

            try
            {
                if (iValid != 2)
                {
                    fnWriteMessageToLogFile("Software No Longer Active!");
                    return;
                }
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Start of SyncExchLocalToGlobalContacts"); }
                Microsoft.Office.Interop.Outlook.NameSpace oNameSpace = _Application.Session;
                Microsoft.Office.Interop.Outlook.Folder oGFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sGFolderId, RegInfo.misShares[iShareNo].sGStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                Microsoft.Office.Interop.Outlook.Folder oLFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                Int32 iCntRtn = 0;
                Int32 iCntSkip = 0;

                Microsoft.Office.Interop.Outlook.Items oItems = oLFolder.Items;
                // The sort applies to this held collection only, so the loop below must iterate
                // this same object for the FileAs order to hold.
                oItems.Sort("[FileAs]", false);
                foreach (Microsoft.Office.Interop.Outlook.ContactItem oContactL in oItems)
                {
                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                    if (oContactL.Sensitivity != Microsoft.Office.Interop.Outlook.OlSensitivity.olPrivate)
                    {
                        // iLastGSyncNo counts positions among non-private local contacts, separate
                        // from the global-to-local offset in iLastSyncNo.
                        if (iCntSkip >= RegInfo.misShares[iShareNo].iLastGSyncNo) //Check to see if this has been processed
                        {
                            if (iCntRtn >= 10) { break; } //Only do ten at a time
                            // Null means no OrigEntryId, a global item that cannot be found, or
                            // one that is not a contact.
                            Microsoft.Office.Interop.Outlook.ContactItem oContactG = fnGetLinkedGlobalItem(oNameSpace, oContactL.UserProperties, oGFolder.StoreID) as Microsoft.Office.Interop.Outlook.ContactItem;
                            if (oContactG == null)
                            {
                                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Adding Global Item Contact=[" + oContactL.FileAs + "]"); }
                                fnAddContactItem(oGFolder, oContactL, false, true);
                            }
                            else
                            {
                                if (RegInfo.iPromptErrors == 1)
                                {
                                    RegInfo.fnWriteMessageToLogFile("     Match Found Contact=[" + oContactL.FileAs + "]");
                                    RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oContactL.LastModificationTime.ToString() + "] B [" + oContactG.LastModificationTime.ToString() + "]");
                                }
                                if (oContactL.LastModificationTime > oContactG.LastModificationTime)
                                {
                                    // A cancel here leaves the loop before this contact is
                                    // counted, so a short batch follows and the offset resets.
                                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                                    if (fnCompareContactItems(oContactG, oContactL) == true)
                                    {
                                        fnUpdContactItem(oContactG, oContactL);
                                    }
                                    else
                                    {
                                        if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      No Differences Found!"); }
                                    }
                                }
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      Global Item Newer! Skipping this Item."); }
                                }
                            }
                            iCntRtn++;
                            oContactG = null;
                        }
                        iCntSkip++;
                    } // End of Private Test
                } // End of For Loop
                // Same reset-or-advance rule as above, kept in iLastGSyncNo so this direction's
                // position is separate from the global-to-local one.
                if (iCntRtn < 9)
                {
                    RegInfo.misShares[iShareNo].iLastGSyncNo = 0;
                }
                else
                {
                    RegInfo.misShares[iShareNo].iLastGSyncNo = RegInfo.misShares[iShareNo].iLastGSyncNo + iCntRtn;
                }
                if (RegInfo.iCancelSync != 0 && RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncExchLocalToGlobalContacts");
                }
                oItems = null;
                oLFolder = null;
                oGFolder = null;
            }
            catch (System.Exception e)
            {
                // Logged whatever iPromptErrors is; the collection and the end message still
                // follow.
                fnWriteMessageToLogFile("Error in SyncExchLocalToGlobalContacts (" + e.ToString() + ")");
            }
            GC.Collect();
            if (RegInfo.iPromptErrors == 1)
            {
                RegInfo.fnWriteMessageToLogFile("End of SyncExchLocalToGlobalContacts");
            }
            return;
        }
    }
}
