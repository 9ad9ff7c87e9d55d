/*
 * Runs a two-way calendar sync between one Outlook folder and one Google calendar feed for a share
 * in RegInfo.misShares, along with the comparison and insert helpers the sync passes use. Each
 * direction takes items in a window from one day back to sDays ahead. It matches them across the
 * two sides by the OrigEntryId user property, which holds the Google entry's SelfUri, and lets the
 * side with the later modification time win. Each call handles at most three eligible items after
 * skipping the count saved in iLastSyncNo or iLastGSyncNo. It then advances that offset, or resets
 * it to zero when a pass ends with fewer than three. Both passes stop early when
 * RegInfo.iCancelSync is nonzero.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.Office;

using Microsoft.Office.Interop.Outlook;


using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Calendar;
using Google.GData.Contacts;

namespace OFSbasic
{
	public partial class Connect : Extensibility.IDTExtensibility2
	{
        /// <summary>
        /// Pulls Google entries into the Outlook folder. Entries with no local match are added, and
        /// matched ones are updated when Google's Updated time is later and
        /// fnCompareGoogleCalendarItems reports a difference.
        /// </summary>
        private void SyncGoogleGlobalToLocalCalendar(int iShareNo)
        {
            try
			{
				// Any iValid other than 2 returns at once, which also skips the final GC.Collect
				// and the end-of-sync log line.
				if (iValid != 2)
				{
					fnWriteMessageToLogFile("Software No Longer Active!");

					return;
				}
				
				if (RegInfo.iPromptErrors == 1)
					RegInfo.fnWriteMessageToLogFile("Start of SyncGoogleGlobalToLocalCalendar");

		    	EventQuery oQuery = new EventQuery();
		    	// The service authenticates with the share's stored user and password before any
		    	// query, and every chunk request below reuses it.
		    	CalendarService oService = new CalendarService("misOFS");

				if ( RegInfo.iPromptErrors == 1 )
					RegInfo.fnWriteMessageToLogFile( "Using Google Uri [" + RegInfo.misShares[iShareNo].sGFolder + "]" );

				oService.setUserCredentials( RegInfo.misShares[iShareNo].sGoogleUser , RegInfo.misShares[iShareNo].sGooglePswd );

				// sGFolder must be an absolute URI; a malformed value throws here and ends up in
				// the outer catch.
				oQuery.Uri = new Uri( RegInfo.misShares[iShareNo].sGFolder );

                // The folder is looked up by its entry ID and store ID; the as cast yields null if
                // the result is not a Folder.
                Microsoft.Office.Interop.Outlook.Folder oLFolder = _Application.Session.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Microsoft.Office.Interop.Outlook.Folder;
                
                double dDays = System.Convert.ToDouble(RegInfo.misShares[iShareNo].sDays);

				int iSyncCnt = 0;
				int iCntSkip = 0;

				string sRestriction = "";
                string sRestriction2 = "";

                DateTime oToday = System.DateTime.Now;
                // Window runs from one day back to dDays ahead. For example, with sDays "30" on
                // day D, it covers D-1 to D+30.
                DateTime oBackDate = oToday.AddDays(-1);
                DateTime oForwardDate = oToday.AddDays(dDays);

                sRestriction = "[End] < '" + oForwardDate.ToShortDateString() + "'";
                if (RegInfo.iPromptErrors == 1)
                    RegInfo.fnWriteMessageToLogFile("SyncGoogleGlobalToLocalCalendar FilterA = [" + sRestriction + "]");
                sRestriction2 = "[End] > '" + oBackDate.ToShortDateString() + "'";
                if (RegInfo.iPromptErrors == 1)
                    RegInfo.fnWriteMessageToLogFile("SyncGoogleGlobalToLocalCalendar FilterB = [" + sRestriction2 + "]");

                // The Google feed is limited to the same window and sorted ascending, so
                // successive calls walk the entries in the same order when counting the skip
                // offset.
                oQuery.StartDate = oBackDate;
                oQuery.EndDate = oForwardDate;
                oQuery.SortOrder = CalendarSortOrder.ascending;
                // Query returns only the first chunk of the feed; later chunks are fetched through
                // NextChunk at the bottom of the outer loop.
                Google.GData.Calendar.EventFeed calFeed = oService.Query(oQuery);

                // Iterate through each feed, then entry, and print its detail.
                while ((calFeed != null) && (calFeed.Entries.Count > 0))
                {
                    foreach (Google.GData.Calendar.EventEntry oEntry in calFeed.Entries)
                    {
                        // A cancel request breaks only this inner loop; the outer loop still moves
                        // on to the next chunk if there is one.
                        if (RegInfo.iCancelSync != 0)
                            break;

                        if (RegInfo.iPromptErrors == 1)
                            RegInfo.fnWriteMessageToLogFile("Procesing Item Subject=[" + oEntry.Title.Text + "] Status = [" + oEntry.Status.Value + "]");

                        // Cancelled and private entries are skipped before iCntSkip is incremented,
                        // so they never count toward the saved offset.
                        if (oEntry.Status.Value == "http://schemas.google.com/g/2005#event.canceled")
                            continue;
                        
                        if (oEntry.EventVisibility.Value == "http://schemas.google.com/g/2005#event.private")
                            continue;

                        // Skip the number of syncs first processed to allow program to process console messages helping program respond
                        if (iCntSkip >= RegInfo.misShares[iShareNo].iLastSyncNo)
                        {
							// Three items per call. With iLastSyncNo at 6, eligible entries 0 to 5
							// are skipped, entries 6, 7 and 8 are handled, and the ninth breaks
							// out.
							if ( iSyncCnt >= 3 )
								break;

                            if (RegInfo.iPromptErrors == 1)
                                RegInfo.fnWriteMessageToLogFile("Procesing Item Subject=[" + oEntry.Title.Text + "] SelfUri = [" + oEntry.SelfUri + "]");

                            Microsoft.Office.Interop.Outlook.AppointmentItem oItem = null;

                            // First match attempt: a local item whose OrigEntryId user property
                            // equals this entry's SelfUri, as written by fnAddGoogleCalendarItem.
                            oItem = oLFolder.Items.Find("[OrigEntryId] = '" + oEntry.SelfUri + "'") as Microsoft.Office.Interop.Outlook.AppointmentItem;
                            if (oItem == null)
                            {
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("No Match Checking Item Summary for EntryId");
                                // Check if Item originated from local system has been passed back before assuming new item
                                if (oEntry.Locations.Count > 1)
                                {
                                    String sLocalEntryId = "";
                                    // The second location, when present, is read as an Outlook
                                    // EntryID and looked up directly in the folder.
                                    sLocalEntryId = oEntry.Locations[1].ValueString;
                                    if (RegInfo.iPromptErrors == 1)
                                        RegInfo.fnWriteMessageToLogFile("Item Lookup by EntryID =[" + sLocalEntryId + "]");
                                    if (!string.IsNullOrEmpty(sLocalEntryId))
                                        oItem = oLFolder.Items.Find("[EntryID] = '" + sLocalEntryId + "'") as Microsoft.Office.Interop.Outlook.AppointmentItem;
                                }
                            }

                            if (oItem == null)
                            {
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("Adding Local Item Subject=[" + oEntry.Title.Text + "] SelfUri = [" + oEntry.SelfUri + "]");
                                // Neither key matched, so the entry is created as a new local
                                // appointment.
                                fnAddLocalGoogleCalendarItem(oLFolder, oEntry, true, false);
                            }
                            else
                            {
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("     Match Found Subject=[" + oEntry.Title.Text + "]");
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oEntry.Updated.ToString() + "] B [" + oItem.LastModificationTime.ToString() + "]");
                                // Google wins only when its Updated time is strictly later; equal
                                // times leave the local item untouched.
                                if (oEntry.Updated > oItem.LastModificationTime)
                                {
                                    if (RegInfo.iCancelSync != 0)
                                        break;
                                    if (fnCompareGoogleCalendarItems(oEntry, oItem))
                                        fnUpdLocalGoogleCalendarItem(oItem, oEntry);
                                    else
                                        if (RegInfo.iPromptErrors == 1)
                                            RegInfo.fnWriteMessageToLogFile("      No Differences Found!");
                                }
                                else
                                    if (RegInfo.iPromptErrors == 1)
                                        RegInfo.fnWriteMessageToLogFile("      Local Item Newer! Skipping this Item.");

                            }
                            // Counted for every handled entry, whether it was added, updated or
                            // left as it was.
                            iSyncCnt++;
                            oItem = null;
						}
                        // iCntSkip keeps counting across chunks, so it indexes eligible entries in
                        // the whole feed, not just in the current chunk.
                        iCntSkip++;
                    }


                    // Reaching three handled items ends paging, so no further chunk is requested.
                    if (iSyncCnt > 2)
                        break;
                    if (calFeed.NextChunk != null)
                    {
                        oQuery.Uri = new Uri(calFeed.NextChunk);
                        calFeed = oService.Query(oQuery);
                    }
                    else
                        calFeed = null;
                }
                calFeed = null;

                // Rebuild sync numbers;
				if (iSyncCnt < 3) RegInfo.misShares[iShareNo].iLastSyncNo = 0;
				else
					RegInfo.misShares[iShareNo].iLastSyncNo += iSyncCnt;

				// Cancellation is only logged here; the offset above has already been saved either
				// way.
				if (RegInfo.iCancelSync != 0)
					if (RegInfo.iPromptErrors == 1)
						RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncGoogleGlobalToLocalCalendar");

                oLFolder = null;
			}

			catch (System.Exception err)
			{
				// err.ToString() records the exception type, message and stack trace; the error is
				// not rethrown to the caller.
				fnWriteMessageToLogFile("Error in SyncGoogleGlobalToLocalCalendar (" + err.ToString() + ")");
			}

			// Runs after both normal completion and a logged error; the locals nulled above no
			// longer reference their COM wrappers when it collects.
			System.GC.Collect();

			if (RegInfo.iPromptErrors == 1)
				RegInfo.fnWriteMessageToLogFile("End of SyncGoogleGlobalToLocalCalendar");
        }

        /// <summary>
        /// Pushes Outlook appointments to Google. Items with no stored link, or whose linked entry
        /// cannot be fetched, are inserted; linked ones are updated when the local
        /// LastModificationTime is later and the items differ.
        /// </summary>
        private void SyncGoogleLocalToGlobalCalendar(int iShareNo)
        {
            try
			{
				if (iValid != 2)
				{
					fnWriteMessageToLogFile("Software No Longer Active!");
					return;
				}
				
				if (RegInfo.iPromptErrors == 1)
					RegInfo.fnWriteMessageToLogFile("Start of SyncGoogleLocalToGlobalCalendar");

		    	EventQuery oQuery = new EventQuery();
		    	CalendarService oService = new CalendarService("misOFS");

				if ( RegInfo.iPromptErrors == 1 )
					RegInfo.fnWriteMessageToLogFile( "Using Google Uri [" + RegInfo.misShares[iShareNo].sGFolder + "]" );

				oService.setUserCredentials( RegInfo.misShares[iShareNo].sGoogleUser , RegInfo.misShares[iShareNo].sGooglePswd );

				oQuery.Uri = new Uri( RegInfo.misShares[iShareNo].sGFolder );

                Microsoft.Office.Interop.Outlook.Folder oLFolder = _Application.Session.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Microsoft.Office.Interop.Outlook.Folder;

                double dDays = System.Convert.ToDouble(RegInfo.misShares[iShareNo].sDays);
                int iSyncCnt = 0;
				int iCntSkip = 0;

				string sRestriction = "";
                string sRestriction2 = "";

                DateTime oToday = System.DateTime.Now;
                DateTime oBackDate = oToday.AddDays(-1);
                DateTime oForwardDate = oToday.AddDays(dDays);

                // The Or clauses let recurring items through both date filters, and the loop then
                // checks their pattern end date instead.
                sRestriction = "[End] < '" + oForwardDate.ToShortDateString() + "' Or [Recurrence] <> '(none)' ";
                if (RegInfo.iPromptErrors == 1)
                    RegInfo.fnWriteMessageToLogFile("SyncGoogleLocalToGlobalCalendar FilterA = [" + sRestriction + "]");
                sRestriction2 = "[End] > '" + oBackDate.ToShortDateString() + "' Or [Recurrence] <> '(none)'";
                if (RegInfo.iPromptErrors == 1)
                    RegInfo.fnWriteMessageToLogFile("SyncGoogleLocalToGlobalCalendar FilterB = [" + sRestriction2 + "]");
                // The second Restrict is applied to the result of the first, so a non-recurring
                // item must pass both the forward and the backward end-date clauses.
                Microsoft.Office.Interop.Outlook.Items Filtered = oLFolder.Items.Restrict(sRestriction);
                // With IncludeRecurrences false, each series appears once as its master item
                // rather than as separate occurrences.
                Filtered.IncludeRecurrences = false;

                Microsoft.Office.Interop.Outlook.Items Filtered2 = Filtered.Restrict(sRestriction2);
                Filtered2.IncludeRecurrences = false;

                // Sorted by Start ascending (false means not descending), which gives the skip
                // offset a fixed order between calls.
                Filtered2.Sort("[Start]", false);

                // The foreach casts each element to AppointmentItem; a non-appointment item in the
                // folder would throw here and end the pass in the outer catch.
                foreach (Microsoft.Office.Interop.Outlook.AppointmentItem oItem in Filtered2)
                {
                    if (RegInfo.iCancelSync != 0)
                        break;

                    // Private items are skipped before iCntSkip is incremented, so they never
                    // count toward iLastGSyncNo.
                    if (oItem.Sensitivity == Microsoft.Office.Interop.Outlook.OlSensitivity.olPrivate) continue;

                    // Recurrence filter does not work so skip if original re-reccuring
                    if (oItem.IsRecurring == true)
                    {
                        Microsoft.Office.Interop.Outlook.RecurrencePattern oRecur;
                        oRecur = oItem.GetRecurrencePattern();
                        if (oRecur != null)
                        {
                            // A series stays current until its pattern end date. For example, a
                            // weekly meeting whose first instance ended a year ago but whose
                            // pattern runs to next month is kept.
                            if (oRecur.PatternEndDate < oBackDate) continue;
                        }
                        else
                        {
                            if (oItem.End < oBackDate) continue;
                        }
                    }
                    else
                    {
                        // Non-recurring items that ended before yesterday are dropped, matching
                        // the lower bound of the Restrict filter.
                        if (oItem.End < oBackDate) continue;
                    }

                    // Skip the number of syncs first processed to allow program to process messages helping program respond
                    if (iCntSkip >= RegInfo.misShares[iShareNo].iLastGSyncNo)
                    {
						// Uses the same three-per-call limit as the Google-to-Outlook pass,
						// tracked in the separate iLastGSyncNo offset.
						if ( iSyncCnt >= 3 )
							break;
                        // OrigEntryId links the appointment to a Google entry's SelfUri; without
                        // it the item has no known Google entry and is inserted below.
                        Microsoft.Office.Interop.Outlook.UserProperty oUserProp = oItem.UserProperties.Find("OrigEntryId", Type.Missing);
                        if (oUserProp != null)
                        {
                            String sOrigEntryId = (oItem.UserProperties["OrigEntryId"].Value).ToString();

                            Google.GData.Calendar.EventEntry oEntry = null;
                            try
                            {
                                // The stored SelfUri becomes the query address, replacing the
                                // folder URI set earlier on the shared query object.
                                oQuery.Uri = new Uri(sOrigEntryId);
                                Google.GData.Calendar.EventFeed oFeed = oService.Query(oQuery);
                                if ((oFeed != null) && (oFeed.Entries.Count > 0))
                                    oEntry = (Google.GData.Calendar.EventEntry)oFeed.Entries[0];
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1)
                                        RegInfo.fnWriteMessageToLogFile("No match for Subject[" + oItem.Subject + "] Start [" + oItem.Start.ToString() + "]");
                                    oEntry = null;
                                }
                                oFeed = null;
                            }
                            catch
                            {
                                // A fetch that throws is treated the same as an empty feed, so the
                                // item falls through to being inserted as a new entry.
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("Error finding match for Entry [" + sOrigEntryId + "] Subject[" + oItem.Subject + "] Start [" + oItem.Start.ToString() + "]");
                                oEntry = null;
                            }
                            if (oEntry == null)
                            {
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("Adding Global Item Subject=[" + oItem.Subject + "] Start[" + oItem.Start.ToString() + "] End[" + oItem.End.ToString() + "]");
                                // bUpdLocalId is true, so fnAddGoogleCalendarItem writes the new
                                // entry's SelfUri into OrigEntryId and saves the item.
                                fnAddGoogleCalendarItem(oService, iShareNo, oItem, false, true);
                                // Closing with olDiscard drops any unsaved changes on the item;
                                // the OrigEntryId write has already been saved.
                                oItem.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                            }
                            else
                            {
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("     Match Found Subject=[" + oItem.Subject + "] Start[" + oItem.Start.ToString() + "] End[" + oItem.End.ToString() + "]");
                                if (RegInfo.iPromptErrors == 1)
                                    RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oItem.LastModificationTime.ToString() + "] B [" + oEntry.Updated.ToString() + "]");
                                // Local wins only when strictly newer, the mirror of the test in
                                // the Google-to-Outlook pass.
                                if (oItem.LastModificationTime > oEntry.Updated)
                                {
                                    if (fnCompareGoogleCalendarItems(oEntry, oItem))
                                    {
                                        fnUpdGoogleCalendarItem(oEntry, oItem);
                                        oItem.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                                    }
                                    else
                                        if (RegInfo.iPromptErrors == 1)
                                            RegInfo.fnWriteMessageToLogFile("      No Differences Found!");
                                }
                                else
                                    if (RegInfo.iPromptErrors == 1)
                                        RegInfo.fnWriteMessageToLogFile("      Global Item Newer! Skipping this Item.");
                            }
                            oEntry = null;
                        }
                        else
                        {
                            if (RegInfo.iPromptErrors == 1)
                                RegInfo.fnWriteMessageToLogFile("No OrigEntryId for Subject[" + oItem.Subject + "] Start [" + oItem.Start.ToString() + "]");
                            fnAddGoogleCalendarItem(oService, iShareNo, oItem, false, true);
                            oItem.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                        }
                        oUserProp = null;
                        // Counted whether the item was inserted, updated or skipped as unchanged.
                        iSyncCnt++;
                    }
                    iCntSkip++;
                }

                // Rebuild sync numbers;
				if (iSyncCnt < 3) RegInfo.misShares[iShareNo].iLastGSyncNo = 0;
				else
					RegInfo.misShares[iShareNo].iLastGSyncNo += iSyncCnt;

				if (RegInfo.iCancelSync != 0)
					if (RegInfo.iPromptErrors == 1)
						RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncGoogleLocalToGlobalCalendar");


                Filtered = null;
                Filtered2 = null;
                oLFolder = null;
            }

			catch (System.Exception err)
			{
				fnWriteMessageToLogFile("Error in SyncGoogleLocalToGlobalCalendar (" + err.ToString() + ")");
			}

			System.GC.Collect();
            
			if (RegInfo.iPromptErrors == 1)
				RegInfo.fnWriteMessageToLogFile("End of SyncGoogleLocalToGlobalCalendar");
        }

        /// <summary>
        /// Returns true as soon as one field differs, checking in turn the title, first time range,
        /// first location, reminder, visibility against sensitivity, and body. A cancel request
        /// returns false at any checkpoint, which callers read as no differences, so nothing gets
        /// written.
        /// </summary>
        private bool fnCompareGoogleCalendarItems(EventEntry oItemA, Microsoft.Office.Interop.Outlook.AppointmentItem oItemB)
        {
            bool bFound = false;

			if (RegInfo.iCancelSync != 0)
				return bFound;

            if (oItemA.Title.Text != oItemB.Subject) bFound = true;
			if (bFound == true) return bFound;

            // Entries without Times, such as the recurring ones fnAddGoogleCalendarItem builds,
            // skip the start and end comparison.
            if (oItemA.Times.Count > 0)
            {
				if (RegInfo.iCancelSync != 0)
					return bFound;

				if (oItemA.Times[0].StartTime != oItemB.Start) bFound = true;
				if (bFound == true) return bFound;

				if (RegInfo.iCancelSync != 0)
					return bFound;

				if (oItemA.Times[0].EndTime != oItemB.End) bFound = true;
				if (bFound == true) return bFound;
            }

            if (oItemA.Locations.Count > 0)
            {
				if (RegInfo.iCancelSync != 0)
					return bFound;

				// Only the first location is compared; a second one may hold the Outlook EntryID
				// read by the Google-to-Outlook pass.
				if (oItemA.Locations[0].ValueString != oItemB.Location) bFound = true;
                if (bFound == true) return bFound;
            }

            if (oItemA.Reminders != null)
            {
                // Whenever the entry has a Reminders collection and the local item has a reminder
                // set, the pair is reported as different, without comparing minutes.
                if (oItemB.ReminderSet == true)
                {
					if (RegInfo.iCancelSync != 0)
						return bFound;

                        bFound = true;
					if (bFound == true) return bFound;
                }
            }

            int iEEventVisibility = 0;
            int iESensitivity = 0;

            // Visibility and sensitivity are mapped to shared codes: confidential 1, default or
            // normal 2, private 3, public or personal 4. Any unmatched value stays 0.
            switch (oItemA.EventVisibility.Value)
            {
                case "http://schemas.google.com/g/2005#event.confidential":
                    iEEventVisibility = 1;
                    break;
                case "http://schemas.google.com/g/2005#event.default":
                    iEEventVisibility = 2;
                    break;
                case "http://schemas.google.com/g/2005#event.private":
                    iEEventVisibility = 3;
                    break;
                case "http://schemas.google.com/g/2005#event.public":
                    iEEventVisibility = 4;
                    break;
            }

			if (RegInfo.iCancelSync != 0)
				return bFound;

            switch (oItemB.Sensitivity)
            {
                case Microsoft.Office.Interop.Outlook.OlSensitivity.olConfidential:
                    iESensitivity = 1;
                    break;
                case Microsoft.Office.Interop.Outlook.OlSensitivity.olNormal:
                    iESensitivity = 2;
                    break;
                case Microsoft.Office.Interop.Outlook.OlSensitivity.olPrivate:
                    iESensitivity = 3;
                    break;
                case Microsoft.Office.Interop.Outlook.OlSensitivity.olPersonal:
                    iESensitivity = 4;
                    break;

            }

			if (RegInfo.iCancelSync != 0)
				return bFound;

			// For example, a default entry (2) and an olNormal item (2) match, while a public
			// entry (4) against an olPrivate item (3) counts as a difference.
			if (iEEventVisibility != iESensitivity) bFound = true;
			if (bFound == true) return bFound;

			if (RegInfo.iCancelSync != 0)
				return bFound;

			// The body is compared exactly, so any change in whitespace or line endings counts as
			// a difference.
			if (oItemA.Content.Content != oItemB.Body) bFound = true;

            return bFound;
        }

        /// <summary>
        /// Builds a Google entry from an Outlook appointment and inserts it into the share's
        /// sGFolder feed. It then copies the reminder onto the inserted entry and, when bUpdLocalId
        /// is true, stores that entry's SelfUri in the item's OrigEntryId property. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        private bool fnAddGoogleCalendarItem(Google.GData.Calendar.CalendarService calservice, int iShareNo, Microsoft.Office.Interop.Outlook.AppointmentItem oItem, bool bSetLocalId, bool bUpdLocalId)
        {
            bool bFound = false;


            Google.GData.Calendar.EventEntry NewEntry = new Google.GData.Calendar.EventEntry();

			if (RegInfo.iPromptErrors == 1)
				RegInfo.fnWriteMessageToLogFile("Start of fnAddGoogleCalendarItem");

			try
			{
				// The appointment's organizer becomes the entry's author.
				NewEntry.Authors.Add(new AtomPerson(AtomPersonType.Author, oItem.Organizer));

				NewEntry.Title.Text = oItem.Subject;
				NewEntry.Content.Content = oItem.Body;

				Where eventLocation = new Where();
					eventLocation.ValueString = oItem.Location;
				NewEntry.Locations.Add(eventLocation);

				// Every new entry is sent as confirmed with default visibility, whatever the
				// item's sensitivity is.
				if (NewEntry.Status == null)
					NewEntry.Status = new Google.GData.Calendar.EventEntry.EventStatus();
				NewEntry.Status.Value = "http://schemas.google.com/g/2005#event.confirmed";

				if (NewEntry.EventVisibility == null)
					NewEntry.EventVisibility = new Google.GData.Calendar.EventEntry.Visibility();
				NewEntry.EventVisibility.Value = "http://schemas.google.com/g/2005#event.default";

				if (RegInfo.iPromptErrors == 1)
					RegInfo.fnWriteMessageToLogFile("Checking is Recurrence");

				// A recurring item gets a recurrence string from
				// clsRecurrence.BuildGoogleRecurData and no When; a single item gets one When
				// holding its start and end.
				if (oItem.IsRecurring == true)
				{
					clsRecurrence oRecur = new clsRecurrence();

					oRecur.Clear();

					string sRecur = "";
					sRecur = oRecur.BuildGoogleRecurData(oItem);

					if (RegInfo.iPromptErrors == 1)
                        RegInfo.fnWriteMessageToLogFile("Recurrence Data = [" + sRecur + "]");

					if (NewEntry.Recurrence != null)
						NewEntry.Recurrence.Value = sRecur;
					else
					{
						Recurrence oRecurr = new Recurrence();
						oRecurr.Value = sRecur;
						NewEntry.Recurrence = oRecurr;
					}
					bFound = true;
                }
				else
				{
					When oWhen = new When();
					oWhen.StartTime = oItem.Start;
					oWhen.EndTime = oItem.End;
					NewEntry.Times.Add(oWhen);
				}

				if (RegInfo.iPromptErrors == 1)
					RegInfo.fnWriteMessageToLogFile("Adding Appointment");

                // Insert returns the entry as stored by the server; its SelfUri is the link key
                // that both sync passes match on later.
                Google.GData.Calendar.EventEntry insertedEntry = calservice.Insert(new Uri(RegInfo.misShares[iShareNo].sGFolder), NewEntry);

				// Reminders are applied after insertion to the returned entry and sent back with
				// Update, using the item's minutes before start. A 15-minute Outlook reminder
				// becomes a 15-minute alert.
				if (oItem.ReminderSet == true)
				{
					if (insertedEntry.Reminders != null)
					{
						if (insertedEntry.Reminders.Count > 0)
						{
							// An existing reminder on the inserted entry is overwritten rather
							// than having a second one added.
							insertedEntry.Reminders[0].Method = Google.GData.Extensions.Reminder.ReminderMethod.alert;
							insertedEntry.Reminders[0].Minutes = oItem.ReminderMinutesBeforeStart;
 							if (RegInfo.iPromptErrors == 1)
								RegInfo.fnWriteMessageToLogFile("Reminder set"); 
						}
						else
						{
							Google.GData.Extensions.Reminder oReminder = new Google.GData.Extensions.Reminder();
							oReminder.Method = Google.GData.Extensions.Reminder.ReminderMethod.alert;
							oReminder.Minutes = oItem.ReminderMinutesBeforeStart;
							insertedEntry.Reminders.Add(oReminder);
						}
						bFound = true;
					}
					else
					{
						Google.GData.Extensions.Reminder oReminder = new Google.GData.Extensions.Reminder();
						oReminder.Method = Google.GData.Extensions.Reminder.ReminderMethod.alert;
						oReminder.Minutes = oItem.ReminderMinutesBeforeStart;
						insertedEntry.Reminders.Add(oReminder);
						if (RegInfo.iPromptErrors == 1)
							RegInfo.fnWriteMessageToLogFile("Reminder Object Added S2");
					}
					insertedEntry.Update();
				}

				if (bUpdLocalId == true)
				{
                    // The property is added when missing and overwritten otherwise; Save then
                    // stores the link on the Outlook item.
                    Microsoft.Office.Interop.Outlook.UserProperty oUserProp = oItem.UserProperties.Find("OrigEntryId", Type.Missing);
                    if (oUserProp == null)
                    {
                        oItem.UserProperties.Add("OrigEntryId", OlUserPropertyType.olText, false, Type.Missing);
                        oItem.UserProperties["OrigEntryId"].Value = insertedEntry.SelfUri.ToString();
                    }
                    else
                    {
                        oItem.UserProperties["OrigEntryId"].Value = insertedEntry.SelfUri.ToString();
                    }
                    oItem.Save();
                    oUserProp = null;
				}
				NewEntry = null;
				insertedEntry = null;
				bFound = true;
			}

			catch (System.Exception err)
			{
				fnWriteMessageToLogFile("Error in AddGoogleCalendarItem (" + err.ToString() + ")");
			}

			if (RegInfo.iPromptErrors == 1)
				RegInfo.fnWriteMessageToLogFile("End of fnAddGoogleCalendarItem");

			return bFound;
		}
	}
}
