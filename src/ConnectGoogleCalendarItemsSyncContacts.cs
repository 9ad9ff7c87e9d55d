/*
 * Copies appointments and contacts between Outlook folders and Google Calendar and Contacts feeds,
 * in both directions. The calendar helpers copy subject, location, first reminder, recurrence or
 * first time span, sensitivity and body field by field, and fnGetDayOfWeekMask turns a two-letter
 * day list into the Outlook day mask used when rebuilding daily and weekly patterns. The contact
 * sync methods pair items through an Outlook "OrigEntryId" user property that holds the Google
 * entry's self URI. They update whichever side was modified later and add items that have no
 * partner. Each call handles at most three contacts, resumes from an offset stored in the share
 * settings, and checks RegInfo.iCancelSync throughout.
 */
using System;
using Extensibility;
using Microsoft.Win32;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using Google.GData.Client;
using Google.GData.Extensions;

using GCalendar = Google.GData.Calendar;
using GContact = Google.GData.Contacts;



namespace OFSbasic
{
    /// <summary>
    ///   The object for implementing an Add-in.
    /// </summary>
    public partial class Connect : Extensibility.IDTExtensibility2
    {
        /// <summary>
        /// Copies the Outlook appointment oItemB onto the Google event oItemA and sends the change
        /// with Update. Any exception is written to the log file and is not rethrown to the caller.
        /// </summary>
        private bool fnUpdGoogleCalendarItem(GCalendar.EventEntry oItemA, Outlook.AppointmentItem oItemB)
        {
            bool bChanged = false;

            try
            {
                oItemA.Title.Text = oItemB.Subject;

                // Only the first location is kept in step: an existing Where is overwritten,
                // otherwise a new one is added.
                if (oItemA.Locations.Count > 0)
                {
                    oItemA.Locations[0].ValueString = oItemB.Location;
                }
                else
                {
                    Where oPlace = new Where();
                    oPlace.ValueString = oItemB.Location;
                    oItemA.Locations.Add(oPlace);
                }

                // With an Outlook reminder set, the first Google reminder becomes an alert with
                // Outlook's minutes, or one is added if the list is empty.
                if (oItemB.ReminderSet)
                {
                    if (oItemA.Reminders != null)
                    {
                        if (oItemA.Reminders.Count > 0)
                        {
                            oItemA.Reminders[0].Method = Reminder.ReminderMethod.alert;
                            oItemA.Reminders[0].Minutes = oItemB.ReminderMinutesBeforeStart;
                        }
                        else
                        {
                            Reminder oRemind = new Reminder();
                            oRemind.Method = Reminder.ReminderMethod.alert;
                            oRemind.Minutes = oItemB.ReminderMinutesBeforeStart;

                            oItemA.Reminders.Add(oRemind);
                        }
                    }
                    else
                    {
                        Reminder oRemind = new Reminder();
                        oRemind.Method = Reminder.ReminderMethod.alert;
                        oRemind.Minutes = oItemB.ReminderMinutesBeforeStart;

                        oItemA.Reminders.Add(oRemind);
                    }

                    bChanged = true;
                }
                else
                {
                    // With no Outlook reminder, an existing Google reminder is not removed; its
                    // minutes are still overwritten with Outlook's ReminderMinutesBeforeStart.
                    if (oItemA.Reminders.Count > 0)
                    {
                        oItemA.Reminders[0].Method = Reminder.ReminderMethod.alert;
                        oItemA.Reminders[0].Minutes = oItemB.ReminderMinutesBeforeStart;
                    }
                }

                // A recurring appointment sends a recurrence string built by clsRecurrence from
                // the Outlook item and leaves Times unchanged. A single appointment instead writes
                // Start and End into the first When, creating it if none exists.
                if (oItemB.IsRecurring)
                {
                    clsRecurrence oRecurGC = new clsRecurrence();
                    oRecurGC.Clear();
                    string sRecur = oRecurGC.BuildGoogleRecurData(oItemB);

                    if (oItemA.Recurrence != null)
                    {
                        oItemA.Recurrence.Value = sRecur;
                    }
                    else
                    {
                        Recurrence oRecur = new Recurrence();
                        oRecur.Value = sRecur;
                        oItemA.Recurrence = oRecur;
                    }

                    bChanged = true;
                }
                else
                {
                    if (oItemA.Times.Count > 0)
                    {
                        oItemA.Times[0].StartTime = oItemB.Start;
                        oItemA.Times[0].EndTime = oItemB.End;
                    }
                    else
                    {
                        When oWhen = new When();
                        oWhen.StartTime = oItemB.Start;
                        oWhen.EndTime = oItemB.End;
                        oItemA.Times.Add(oWhen);
                    }
                }


                // Outlook sensitivity becomes a Google visibility value. Personal maps to the
                // public value, and fnAddLocalGoogleCalendarItem maps public back to personal, so
                // the pair survives a round trip.
                switch (oItemB.Sensitivity)
                {
                    case Outlook.OlSensitivity.olConfidential:
                        oItemA.EventVisibility.Value = "http://schemas.google.com/g/2005#event.confidential";
                        break;
                    case Outlook.OlSensitivity.olNormal:
                        oItemA.EventVisibility.Value = "http://schemas.google.com/g/2005#event.default";
                        break;
                    case Outlook.OlSensitivity.olPrivate:
                        oItemA.EventVisibility.Value = "http://schemas.google.com/g/2005#event.private";
                        break;
                    case Outlook.OlSensitivity.olPersonal:
                        oItemA.EventVisibility.Value = "http://schemas.google.com/g/2005#event.public";
                        break;
                }

                // The body is the last field copied, so Update sends every change above in one
                // request.
                oItemA.Content.Content = oItemB.Body;
                oItemA.Update();
                bChanged = true;
            }
            catch (Exception oErr)
            {
                fnWriteMessageToLogFile("Error in fnUpdGoogleCalendarItem (" + oErr.ToString() + ")");
            }


            return bChanged;
        }


        /// <summary>
        /// Creates an Outlook appointment in oFolder from a Google event and returns true only
        /// after it has been saved and closed. With bSetLocalId set, the event's self URI is stored
        /// as OrigEntryId so that later passes can find the pair.
        /// </summary>
        private bool fnAddLocalGoogleCalendarItem(Outlook.Folder oFolder, GCalendar.EventEntry oItem, bool bSetLocalId, bool bUpdLocalId)
        {
            bool bAdded = false;
            Outlook.AppointmentItem oItemB = null;

            try
            {
                oItemB = oFolder.Items.Add(Outlook.OlItemType.olAppointmentItem) as Outlook.AppointmentItem;
                if (oItemB != null)
                {
                    // Cancellation is checked once right after the item is created and again just
                    // before saving. In both cases the unsaved item is deleted and false is
                    // returned.
                    if (RegInfo.iCancelSync != 0)
                    {
                        oItemB.Delete();
                        return bAdded;
                    }

                    oItemB.Body = oItem.Content.Content.ToString();

                    if (oItem.Locations.Count > 0)
                    {
                        oItemB.Location = oItem.Locations[0].ValueString.ToString();
                    }

                    // A Google event without reminders leaves the new item's reminder untouched;
                    // otherwise the first reminder's minutes are used and the reminder is switched
                    // on.
                    if (oItem.Reminders != null)
                    {
                        if (oItem.Reminders.Count > 0)
                        {
                            oItemB.ReminderMinutesBeforeStart = oItem.Reminders[0].Minutes;
                            oItemB.ReminderSet = true;
                        }
                    }

                    // Reverses the visibility mapping; any unrecognised value, including an empty
                    // one, falls back to normal sensitivity.
                    switch (oItem.EventVisibility.Value)
                    {
                        case "http://schemas.google.com/g/2005#event.confidential":
                            oItemB.Sensitivity = Outlook.OlSensitivity.olConfidential;
                            break;
                        case "http://schemas.google.com/g/2005#event.default":
                            oItemB.Sensitivity = Outlook.OlSensitivity.olNormal;
                            break;
                        case "http://schemas.google.com/g/2005#event.private":
                            oItemB.Sensitivity = Outlook.OlSensitivity.olPrivate;
                            break;
                        case "http://schemas.google.com/g/2005#event.public":
                            oItemB.Sensitivity = Outlook.OlSensitivity.olPersonal;
                            break;
                        default:
                            oItemB.Sensitivity = Outlook.OlSensitivity.olNormal;
                            break;
                    }

                    // A recurring event takes its times from the parsed recurrence data rather
                    // than from Times. If LoadRecurrenceData returns false, Start, End and the
                    // pattern are not set here at all.
                    if (oItem.Recurrence != null)
                    {
                        clsRecurrence oRecur = new clsRecurrence();
                        oRecur.Clear();
                        oRecur.RegInfo = RegInfo;
                        string recurData = oItem.Recurrence.Value;
                        if (RegInfo.iPromptErrors == 1)
                        {
                            RegInfo.fnWriteMessageToLogFile("Add Local Google Item Subject= [" + oItem.Title.Text + "] Recurdata ["+recurData+"]");
                        }
                        if (oRecur.LoadRecurrenceData(recurData))
                        {
                            oItemB.Start = oRecur.dtStart;
                            oItemB.End = oRecur.dtEnd;

                            Outlook.RecurrencePattern oRecurPattern = oItemB.GetRecurrencePattern();
                            // DAILY gets a mask of all seven days and WEEKLY uses the parsed day
                            // list. MONTHLY and YEARLY set only the type, and any other frequency
                            // is treated as weekly.
                            switch (oRecur.sFreq)
                            {
                                case "DAILY":
                                    oRecurPattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursDaily;
                                    oRecurPattern.DayOfWeekMask = fnGetDayOfWeekMask("MO,TU,WE,TH,FR,SA,SU");
                                    break;
                                case "WEEKLY":
                                    oRecurPattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursWeekly;
                                    oRecurPattern.DayOfWeekMask = fnGetDayOfWeekMask(oRecur.sDay);
                                    break;
                                case "MONTHLY":
                                    oRecurPattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursMonthly;
                                    break;
                                case "YEARLY":
                                    oRecurPattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursYearNth;
                                    break;
                                default:
                                    oRecurPattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursWeekly;
                                    break;
                            }

                            // Every Nth day, week or month; a yearly series stays every year.
                            if (oRecur.sFreq != "YEARLY")
                            {
                                oRecurPattern.Interval = oRecur.iInterval;
                            }
                            oRecurPattern.PatternStartDate = oRecur.dtStart;

                            // An until date more than twenty years past the current year is not
                            // applied. With current year Y, an until year of Y+20 sets
                            // PatternEndDate, while Y+21 leaves the series without an end date.
                            if (oRecur.dtUntil.Year <= (DateTime.Now.Year + 20))
                            {
                                oRecurPattern.PatternEndDate = oRecur.dtUntil.Date;
                            }
                            // The pattern's start and end times repeat the parsed dtStart and
                            // dtEnd, so each occurrence keeps the first instance's time of day.
                            oRecurPattern.StartTime = oRecur.dtStart;
                            oRecurPattern.EndTime = oRecur.dtEnd;
                        }

                    }
                    else
                    {
                        // A non-recurring event takes Start and End from the first When; with no
                        // When, the item's times are not set.
                        if (oItem.Times.Count > 0)
                        {
                            oItemB.Start = oItem.Times[0].StartTime;
                            oItemB.End = oItem.Times[0].EndTime;
                        }
                    }
                    oItemB.Subject = oItem.Title.Text;

                    if (RegInfo.iCancelSync != 0)
                    {
                        oItemB.Delete();
                        return bAdded;
                    }
                    else
                    {
                        // The item is saved before the OrigEntryId property is added and saved
                        // again after it. The second save and the close run whether or not
                        // bSetLocalId is set.
                        oItemB.Save();
                    }

                    if (bSetLocalId)
                    {
                        // The property is created as text and then given the Google self URI. The
                        // contact sync below searches this same property name with Items.Find to
                        // pair items.
                        oItemB.UserProperties.Add("OrigEntryId", Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        oItemB.UserProperties["OrigEntryId"].Value = oItem.SelfUri.ToString();
                    }

                    oItemB.Save();
                    oItemB.Close(Outlook.OlInspectorClose.olDiscard);
                    oItemB = null;

                    bAdded = true;
                }
                else
                {
                    // Items.Add returned nothing that casts to an AppointmentItem, so no item was
                    // created and false is returned.
                    RegInfo.fnWriteMessageToLogFile("Failed to Create Item for Appointment = [" + oItem.Title.Text + "]");
                }
            }
            catch (Exception oErr)
            {
                fnWriteMessageToLogFile("Error in AddLocalGoogleCalendarItem (" + oErr.ToString() + ")");
            }

            return bAdded;
        }


        /// <summary>
        /// Overwrites an existing Outlook appointment with the Google event's fields and returns
        /// true only when it is saved. There is no try block, so exceptions reach the caller. The
        /// event's recurrence is not applied; only the first When is copied.
        /// </summary>
        private bool fnUpdLocalGoogleCalendarItem(Outlook.AppointmentItem oItemM, GCalendar.EventEntry oItem)
        {
            bool bChanged = false;

            {
                oItemM.Body = oItem.Content.Content.ToString();

                if (oItem.Locations.Count > 0)
                {
                    oItemM.Location = oItem.Locations[0].ValueString.ToString();
                }

                // A Google event with no reminders leaves the Outlook reminder as it was, so a
                // reminder is never switched off here.
                if (oItem.Reminders != null)
                {
                    if (oItem.Reminders.Count > 0)
                    {
                        oItemM.ReminderMinutesBeforeStart = oItem.Reminders[0].Minutes;
                        oItemM.ReminderSet = true;
                    }
                }

                switch (oItem.EventVisibility.Value)
                {
                    case "http://schemas.google.com/g/2005#event.confidential":
                        oItemM.Sensitivity = Outlook.OlSensitivity.olConfidential;
                        break;
                    case "http://schemas.google.com/g/2005#event.default":
                        oItemM.Sensitivity = Outlook.OlSensitivity.olNormal;
                        break;
                    case "http://schemas.google.com/g/2005#event.private":
                        oItemM.Sensitivity = Outlook.OlSensitivity.olPrivate;
                        break;
                    case "http://schemas.google.com/g/2005#event.public":
                        oItemM.Sensitivity = Outlook.OlSensitivity.olPersonal;
                        break;
                    default:
                        oItemM.Sensitivity = Outlook.OlSensitivity.olNormal;
                        break;
                }

                if (oItem.Times.Count > 0)
                {
                    oItemM.Start = oItem.Times[0].StartTime;
                    oItemM.End = oItem.Times[0].EndTime;
                }
                oItemM.Subject = oItem.Title.Text;

                // When not cancelled, the item is saved and closed with save. When cancelled, it
                // is closed with discard, so every field set above is dropped and false is
                // returned.
                if (RegInfo.iCancelSync == 0)
                {
                    oItemM.Save();
                    bChanged = true;

                    oItemM.Close(Outlook.OlInspectorClose.olSave);
                }
                else
                {
                    oItemM.Close(Outlook.OlInspectorClose.olDiscard);
                }
            }
            
            oItemM = null;
            return bChanged;
        }


        /// <summary>
        /// Builds an Outlook day mask from a comma-separated list of two-letter day codes. For
        /// example, "MO,WE,FR" splits into MO, then WE, then FR; the last token has no comma, so
        /// IndexOf returns -1 and the loop stops, giving Monday|Wednesday|Friday.
        /// </summary>
        private Outlook.OlDaysOfWeek fnGetDayOfWeekMask(string sDays)
        {
            Outlook.OlDaysOfWeek iDayMask = 0;

            string sToken = "";
            string sVal = "";
            int iIndX = 0;

            // An empty string returns 0, meaning no days. A null string throws, because Length is
            // read first.
            if (sDays.Length > 0)
            {
                sToken = sDays;
                // At most eight tokens are read; any after the eighth are ignored. Duplicates are
                // harmless because the flags are combined with OR.
                for (int X = 0; X < 8; X++)
                {
                    iIndX = sToken.IndexOf(",");
                    if (iIndX > 0)
                    {
                        sVal = sToken.Substring(0, iIndX);
                        sToken = sToken.Substring((iIndX + 1), sToken.Length - (iIndX + 1));
                    }
                    else
                    {
                        sVal = sToken;
                    }

                    // Unknown codes, lowercase codes, or codes with spaces add no flag.
                    switch (sVal)
                    {
                        case "MO":
                            iDayMask |= Outlook.OlDaysOfWeek.olMonday;
                            break;
                        case "TU":
                            iDayMask |= Outlook.OlDaysOfWeek.olTuesday;
                            break;
                        case "WE":
                            iDayMask |= Outlook.OlDaysOfWeek.olWednesday;
                            break;
                        case "TH":
                            iDayMask |= Outlook.OlDaysOfWeek.olThursday;
                            break;
                        case "FR":
                            iDayMask |= Outlook.OlDaysOfWeek.olFriday;
                            break;
                        case "SA":
                            iDayMask |= Outlook.OlDaysOfWeek.olSaturday;
                            break;
                        case "SU":
                            iDayMask |= Outlook.OlDaysOfWeek.olSunday;
                            break;
                    }

                    if (iIndX < 0)
                    {
                        break;
                    }
                }
            }

            return iDayMask;
        }
        /// <summary>
        /// Pulls contacts from the Google feed of share iShareNo into its Outlook folder, handling
        /// at most three per call. For example, with iLastSyncNo 3, entries 1–3 are only counted
        /// and entries 4–6 are handled, after which the offset becomes 6. Errors are written to the
        /// log file.
        /// </summary>
        private void SyncGoogleGlobalToLocalContact(int iShareNo)
        {
            try
            {
                // Nothing is synced unless iValid equals 2; otherwise a message is logged and the
                // method returns.
                if (iValid != 2)
                {
                    fnWriteMessageToLogFile("Software No Longer Active!");
                    return;
                }

                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Start of SyncGoogleGlobalToLocalContact");
                }

                GContact.ContactsQuery oQuery = new GContact.ContactsQuery();
                GContact.ContactsService oService = new GContact.ContactsService("misOFS");
                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Using Google Uri [" + RegInfo.misShares[iShareNo].sGFolder + "]");
                }
                // The Google login comes from the share's stored user name and password, and the
                // query starts at the share's feed URI.
                oService.setUserCredentials(RegInfo.misShares[iShareNo].sGoogleUser, RegInfo.misShares[iShareNo].sGooglePswd);

                oQuery.Uri = new Uri(RegInfo.misShares[iShareNo].sGFolder);

                // The Outlook folder is found from the share's folder ID and store ID.
                Outlook.Folder oFolder = _Application.Session.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Outlook.Folder;

                double dDays = Convert.ToDouble(RegInfo.misShares[iShareNo].sDays);
                int iCntSkip = 0;

                int iHitCount = 0;
                GContact.ContactsFeed oFeed = oService.Query(oQuery);
                if (oFeed != null)
                {
                    while (oFeed != null && oFeed.Entries.Count > 0)
                    {
                        foreach (GContact.ContactEntry oItem in oFeed.Entries)
                        {
                            // Cancellation stops handling entries; the offset is then saved by the
                            // rules below.
                            if (RegInfo.iCancelSync != 0)
                            {
                                break;
                            }

                            // Entries before the saved offset are only counted in iCntSkip, so
                            // each call walks the feed again from its first page.
                            if (iCntSkip >= RegInfo.misShares[iShareNo].iLastSyncNo)
                            {
                                if (iHitCount >= 3)
                                {
                                    break;
                                }

                                // Pairs a Google contact with an Outlook contact whose OrigEntryId
                                // equals the entry's self URI. If none is found, a new local
                                // contact is created with that link stored.
                                Outlook.ContactItem oFoundItem = oFolder.Items.Find("[OrigEntryId] = '" + oItem.SelfUri + "'") as Outlook.ContactItem;

                                if (oFoundItem == null)
                                {
                                    if (RegInfo.iPromptErrors == 1)
                                    {
                                        RegInfo.fnWriteMessageToLogFile("Adding Local Item Subject=[" + oItem.Title.Text + "]");
                                    }
                                    fnAddLocalGoogleContactItem(oFolder, oItem, true, false);
                                }
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1)
                                    {
                                        RegInfo.fnWriteMessageToLogFile("     Match Found Subject=[" + oItem.Title.Text + "]");
                                    }

                                    if (RegInfo.iPromptErrors == 1)
                                    {
                                        RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oItem.Updated.ToString() + "] B [" + oFoundItem.LastModificationTime.ToString() + "]");
                                    }

                                    // The Google side wins only when its Updated time is later
                                    // than Outlook's LastModificationTime.
                                    // fnCompareGoogleContactItems returning false is logged as no
                                    // differences, so the update runs only on a true result.
                                    if (oItem.Updated > oFoundItem.LastModificationTime)
                                    {
                                        if (RegInfo.iCancelSync != 0)
                                        {
                                            break;
                                        }
                                        if (fnCompareGoogleContactItems(oItem, oFoundItem))
                                        {
                                            fnUpdLocalGoogleContactItem(oFoundItem, oItem);
                                        }
                                        else
                                        {
                                            if (RegInfo.iPromptErrors == 1)
                                            {
                                                RegInfo.fnWriteMessageToLogFile("      No Differences Found!");
                                            }
                                        }
                                        
                                    }
                                    else
                                    {
                                        if (RegInfo.iPromptErrors == 1)
                                        {
                                            RegInfo.fnWriteMessageToLogFile("      Local Item Newer! Skipping this Item.");
                                        }
                                    }
                                }
                                // Every entry past the offset counts as a hit, whether it was
                                // added, updated or skipped as older.
                                iHitCount++;
                                oFoundItem = null;
                            }
                            iCntSkip++;
                        }

                        // Once three entries have been handled, paging stops; otherwise the feed's
                        // NextChunk URI fetches the next page until none is left.
                        if (iHitCount > 2)
                        {
                            break;
                        }

                        if (oFeed.NextChunk != null)
                        {
                            oQuery.Uri = new Uri(oFeed.NextChunk);
                            oFeed = oService.Query(oQuery);
                        }
                        else
                        {
                            oFeed = null;
                        }
                    }
                }
                else
                {
                    if (RegInfo.iPromptErrors == 1)
                    {
                        RegInfo.fnWriteMessageToLogFile("No Items Returned using getting all contacts from Google!");
                    }

                }

                oFeed = null;

                // If fewer than three entries were handled, the end was reached, so the offset
                // resets to 0 and the next call starts over from the first entry. A cancelled pass
                // with fewer than three hits resets it as well.
                if (iHitCount < 3)
                {
                    RegInfo.misShares[iShareNo].iLastSyncNo = 0;
                }
                else
                {
                    RegInfo.misShares[iShareNo].iLastSyncNo += iHitCount;
                }

                if (RegInfo.iCancelSync != 0)
                {
                    if (RegInfo.iPromptErrors == 1)
                    {
                        RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncGoogleGlobalToLocalContact");
                    }
                }

                oFolder = null;


                oQuery = null;
                oService = null;
            }
            catch (Exception oError)
            {
                fnWriteMessageToLogFile("Error in SyncGoogleGlobalToLocalContact (" + oError.ToString() + ")");
            }

            // A full garbage collection runs after the references above are cleared, whether or
            // not an exception was caught.
            System.GC.Collect();
            if (RegInfo.iPromptErrors == 1)
            {
                RegInfo.fnWriteMessageToLogFile("End of SyncGoogleGlobalToLocalContact");
            }
        }

        /// <summary>
        /// Pushes Outlook contacts of share iShareNo to Google, at most three per call, resuming
        /// from iLastGSyncNo. Contacts are paired through OrigEntryId, and the Outlook side wins
        /// only when it was modified after the Google entry's Updated time.
        /// </summary>
        private void SyncGoogleLocalToGlobalContact(int iShareNo)
        {
            try
            {
                if (iValid != 2)
                {
                    fnWriteMessageToLogFile("Software No Longer Active!");
                    return;
                }

                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Start of SyncGoogleLocalToGlobalContact");
                }

                GContact.ContactsQuery oQuery = new GContact.ContactsQuery();
                GContact.ContactsService oService = new GContact.ContactsService("misOFS");
                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Using Google Uri [" + RegInfo.misShares[iShareNo].sGFolder + "]");
                }
                oService.setUserCredentials(RegInfo.misShares[iShareNo].sGoogleUser, RegInfo.misShares[iShareNo].sGooglePswd);

                oQuery.Uri = new Uri(RegInfo.misShares[iShareNo].sGFolder);

                if (RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Using Google Uri [" + RegInfo.misShares[iShareNo].sGFolder + "]");
                }

                Outlook.Folder oFolder = _Application.Session.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Outlook.Folder;

                double dDays = Convert.ToDouble(RegInfo.misShares[iShareNo].sDays);
                int iCntSkip = 0;

                int iHitCount = 0;

                Outlook.Items oItems = oFolder.Items;
                // The folder is sorted by FileAs, ascending, so the saved offset counts positions
                // in that same order on each call.
                oItems.Sort("[FileAs]", false);
                foreach (Outlook.ContactItem oItem in oItems)
                {
                    if (RegInfo.iCancelSync != 0)
                    {
                        break;
                    }

                    // Private contacts are never sent to Google. They also do not advance iCntSkip,
                    // so adding or removing a private contact does not shift the batch offset.
                    if (oItem.Sensitivity != Outlook.OlSensitivity.olPrivate)
                    {
                        if (iCntSkip >= RegInfo.misShares[iShareNo].iLastGSyncNo)
                        {
                            if (iHitCount >= 3)
                            {
                                break;
                            }

                            // When a contact has OrigEntryId, that URI is queried directly and the
                            // first entry returned is taken as its Google partner.
                            Outlook.UserProperty oUserProp = oItem.UserProperties.Find("OrigEntryId", Type.Missing);
                            if (oUserProp != null)
                            {
                                string sLinkToCheck = oItem.UserProperties["OrigEntryId"].Value.ToString();
                                GContact.ContactEntry oGmatchItem = null;
                                // Any exception during the lookup is logged and treated as no
                                // match, so the contact is then added to Google as a new entry.
                                try
                                {
                                    oQuery.Uri = new Uri(sLinkToCheck);
                                    GContact.ContactsFeed oFeed = oService.Query(oQuery);
                                    if (oFeed != null && oFeed.Entries.Count > 0)
                                    {
                                        oGmatchItem = oFeed.Entries[0] as GContact.ContactEntry;
                                    }
                                    else
                                    {
                                        if (RegInfo.iPromptErrors == 1)
                                        {
                                            RegInfo.fnWriteMessageToLogFile("No match for Contact [" + oItem.FileAs + "]");
                                        }
                                        oGmatchItem = null;
                                    }
                                    oFeed = null;
                                }
                                catch
                                {
                                    if (RegInfo.iPromptErrors == 1)
                                    {
                                        RegInfo.fnWriteMessageToLogFile("Error finding match for Entry [" + sLinkToCheck + "] Contact [" + oItem.FileAs + "]");
                                    }
                                    oGmatchItem = null;
                                }
                                if (oGmatchItem == null)
                                {
                                    if (RegInfo.iPromptErrors == 1)
                                    {
                                        RegInfo.fnWriteMessageToLogFile("Adding Global Item Contact [" + oItem.FileAs + "]");
                                    }
                                    // After adding or updating on Google, the Outlook contact is
                                    // closed with discard, so nothing on the local item is saved
                                    // here.
                                    fnAddGoogleContactItem(oService, iShareNo, oItem, false, true);
                                    oItem.Close(Outlook.OlInspectorClose.olDiscard);
                                }
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1)
                                    {
                                        RegInfo.fnWriteMessageToLogFile("     Match Found Contact [" + oItem.FileAs + "]");
                                    }

                                    if (RegInfo.iPromptErrors == 1)
                                    {
                                        RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oItem.LastModificationTime.ToString() + "] B [" + oGmatchItem.Updated.ToString() + "]");
                                    }

                                    // Only a local change newer than the Google entry's Updated
                                    // time is pushed, and only when fnCompareGoogleContactItems
                                    // returns true.
                                    if (oItem.LastModificationTime > oGmatchItem.Updated)
                                    {
                                        if (fnCompareGoogleContactItems(oGmatchItem, oItem))
                                        {
                                            fnUpdGoogleContactItem(oService, oGmatchItem, oItem);
                                            oItem.Close(Outlook.OlInspectorClose.olDiscard);
                                        }
                                        else
                                        {
                                            if (RegInfo.iPromptErrors == 1)
                                            {
                                                RegInfo.fnWriteMessageToLogFile("      No Differences Found!");
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (RegInfo.iPromptErrors == 1)
                                        {
                                            RegInfo.fnWriteMessageToLogFile("      Global Item Newer! Skipping this Item.");
                                        }
                                    }
                                }
                                oGmatchItem = null;
                            }
                            else
                            {
                                // A contact without OrigEntryId has never been paired, so it is
                                // added to Google.
                                if (RegInfo.iPromptErrors == 1)
                                {
                                    RegInfo.fnWriteMessageToLogFile("No OrigEntryId for Contact " + oItem.FileAs + "]");
                                }

                                fnAddGoogleContactItem(oService, iShareNo, oItem, false, true);
                                oItem.Close(Outlook.OlInspectorClose.olDiscard);
                            }
                            oUserProp = null;

                            // Each non-private contact past the offset counts as a hit, whatever
                            // the outcome above.
                            iHitCount++;
                        }
                        iCntSkip++;
                    }
                }

                // Fewer than three hits means the end of the sorted list was reached, so the
                // offset resets to 0. Otherwise it advances by the three contacts just handled.
                if (iHitCount < 3)
                {
                    RegInfo.misShares[iShareNo].iLastGSyncNo = 0;
                }
                else
                {
                    RegInfo.misShares[iShareNo].iLastGSyncNo += iHitCount;
                }

                if (RegInfo.iCancelSync != 0)
                {
                    if (RegInfo.iPromptErrors == 1)
                    {
                        RegInfo.fnWriteMessageToLogFile("Processing Cancelled in SyncGoogleLocalToGlobalContact");
                    }
                }

                oItems = null;
                oFolder = null;


                oQuery = null;
                oService = null;
            }
            catch (Exception oError)
            {
                fnWriteMessageToLogFile("Error in SyncGoogleLocalToGlobalContact (" + oError.ToString() + ")");
            }

            // Runs a full collection after the Outlook and Google references above are cleared,
            // then logs the end of the pass.
            System.GC.Collect();
            if (RegInfo.iPromptErrors == 1)
            {
                RegInfo.fnWriteMessageToLogFile("End of SyncGoogleLocalToGlobalContact");
            }
        }
    }
}
