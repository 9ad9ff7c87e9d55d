/*
 * Decides whether two Outlook appointments differ. The single method reads the same property from
 * both items in a fixed order and stops at the first mismatch, returning true; when every compared
 * property matches it returns false. Before each property it reads the shared RegInfo.iCancelSync
 * flag, and any non-zero value ends the comparison at once with false, so a cancelled comparison
 * reports the items as equal. Recurrence patterns and attachment file names are checked last,
 * after the scalar properties have all matched.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Win32;
using System.Security.Cryptography;
using Outlook = Microsoft.Office.Interop.Outlook;
using Google.GData.Calendar;
using Google.GData.Client;
using Google.GData.Extensions;

namespace OFSbasic {
    public partial class Connect : Extensibility.IDTExtensibility2 {

        /// <summary>
        /// Returns true as soon as oItemA and oItemB disagree on one compared property, false
        /// otherwise. bFound only ever goes from false to true and each such change is followed by
        /// a return, so every return taken at a cancel check yields false. Both arguments are
        /// dereferenced straight away, so neither may be null.
        /// </summary>
        private bool fnCompareCalendarItems( Microsoft.Office.Interop.Outlook.AppointmentItem oItemA, Microsoft.Office.Interop.Outlook.AppointmentItem oItemB ) {
            bool bFound = false;
            // A non-zero iCancelSync is taken as a request to stop; it is read again before each
            // property so the comparison can end mid-way, still returning false.
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.AllDayEvent != oItemB.AllDayEvent ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.BillingInformation != oItemB.BillingInformation ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            // Body, Categories, the attendee lists and the other text properties are strings, so
            // != compares their contents ordinally; a change in case or whitespace, or the same
            // attendees listed in another order, counts as a difference.
            if ( oItemA.Body != oItemB.Body ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.BusyStatus != oItemB.BusyStatus ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Categories != oItemB.Categories ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Companies != oItemB.Companies ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ConferenceServerAllowExternal != oItemB.ConferenceServerAllowExternal ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ConferenceServerPassword != oItemB.ConferenceServerPassword ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ForceUpdateToAllAttendees != oItemB.ForceUpdateToAllAttendees ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Importance != oItemB.Importance ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.InternetCodepage != oItemB.InternetCodepage ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.IsOnlineMeeting != oItemB.IsOnlineMeeting ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Location != oItemB.Location ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            // Enum and bool properties such as MeetingStatus, Importance and Sensitivity differ
            // only when their values differ.
            if ( oItemA.MeetingStatus != oItemB.MeetingStatus ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Mileage != oItemB.Mileage ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.NetShowURL != oItemB.NetShowURL ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.NoAging != oItemB.NoAging ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.OptionalAttendees != oItemB.OptionalAttendees ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            // An integer compared exactly, for example 15 minutes on one item against 10 on the
            // other returns true.
            if ( oItemA.ReminderMinutesBeforeStart != oItemB.ReminderMinutesBeforeStart ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ReminderOverrideDefault != oItemB.ReminderOverrideDefault ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ReminderPlaySound != oItemB.ReminderPlaySound ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ReminderSet != oItemB.ReminderSet ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ReminderSoundFile != oItemB.ReminderSoundFile ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            // DateTime values are compared to the tick, so any difference in ReplyTime, even of a
            // second, is reported.
            if ( oItemA.ReplyTime != oItemB.ReplyTime ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.RequiredAttendees != oItemB.RequiredAttendees ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Resources != oItemB.Resources ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.ResponseRequested != oItemB.ResponseRequested ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Sensitivity != oItemB.Sensitivity ) bFound = true;
            if ( bFound == true ) { return bFound; }

            // even more found fields

            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            // Start and End are compared exactly as DateTime values, so 09:00:00 against 09:00:01
            // counts as a change; Duration is compared separately as its own value.
            if ( oItemA.Start != oItemB.Start ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.End != oItemB.End ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Duration != oItemB.Duration ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.Subject != oItemB.Subject ) bFound = true;
            if ( bFound == true ) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            // Checking the counts here lets the final loop index oItemB.Attachments at the same
            // positions as oItemA without going past its end, because the counts are already known
            // to be equal when the loop runs.
            if ( oItemA.Attachments.Count != oItemB.Attachments.Count ) bFound = true;
            if ( bFound == true ) { return bFound; }
			if (RegInfo.iCancelSync != 0) { return bFound; }
			// Equal IsRecurring values mean that when oItemA is recurring oItemB is too, so both
			// pattern reads below are made on recurring items.
			if (oItemA.IsRecurring != oItemB.IsRecurring) bFound = true;
			if (bFound == true) { return bFound; }
            if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            if ( oItemA.IsRecurring == true ) {
                // Only these seven pattern properties are compared. Any other pattern property can
                // differ without being reported.
                Microsoft.Office.Interop.Outlook.RecurrencePattern oRecurrencePatternA = oItemA.GetRecurrencePattern();
                // The comparisons below put pattern B on the left, but != is symmetric so the
                // order has no effect on the result.
                Microsoft.Office.Interop.Outlook.RecurrencePattern oRecurrencePatternB = oItemB.GetRecurrencePattern();
                if ( oRecurrencePatternB.PatternStartDate != oRecurrencePatternA.PatternStartDate ) bFound = true;
                if ( bFound == true ) { return bFound; }
                if ( RegInfo.iCancelSync != 0 ) { return bFound; }
                if ( oRecurrencePatternB.PatternEndDate != oRecurrencePatternA.PatternEndDate ) bFound = true;
                if ( bFound == true ) { return bFound; }
                if ( RegInfo.iCancelSync != 0 ) { return bFound; }
                if ( oRecurrencePatternB.StartTime != oRecurrencePatternA.StartTime ) bFound = true;
                if ( bFound == true ) { return bFound; }
                if ( RegInfo.iCancelSync != 0 ) { return bFound; }
                if ( oRecurrencePatternB.EndTime != oRecurrencePatternA.EndTime ) bFound = true;
                if ( bFound == true ) { return bFound; }
                if ( RegInfo.iCancelSync != 0 ) { return bFound; }
                if ( oRecurrencePatternB.RecurrenceType != oRecurrencePatternA.RecurrenceType ) bFound = true;
                if ( bFound == true ) { return bFound; }
                if ( RegInfo.iCancelSync != 0 ) { return bFound; }
                // DayOfWeekMask is compared as a whole value, so a pattern on Monday and Wednesday
                // against one on Monday alone counts as a difference.
                if ( oRecurrencePatternB.DayOfWeekMask != oRecurrencePatternA.DayOfWeekMask ) bFound = true;
                if ( bFound == true ) { return bFound; }
                if ( RegInfo.iCancelSync != 0 ) { return bFound; }
                // Interval is the step between occurrences, for example every 1 week against every
                // 2 weeks returns true.
                if ( oRecurrencePatternB.Interval != oRecurrencePatternA.Interval ) bFound = true;
                if ( bFound == true ) { return bFound; }
                if ( RegInfo.iCancelSync != 0 ) { return bFound; }
            }

            // lastly check attachments name for equality

            for ( int iItem = 1; iItem < oItemA.Attachments.Count + 1; iItem ++ ) {
                // Outlook collections start at index 1, so the loop runs from 1 to Count
                // inclusive; with zero attachments the body never runs. Attachments are matched by
                // position, so the same names in a different order count as a difference.
                Microsoft.Office.Interop.Outlook.Attachment oAttachSrc = oItemA.Attachments[ iItem ];
                Microsoft.Office.Interop.Outlook.Attachment oAttachDest = oItemB.Attachments[ iItem ];
                // File names are compared as strings, so a change only in letter case is reported.
                if ( oAttachSrc.FileName != oAttachDest.FileName ) bFound = true;
                // One break covers both cases: a mismatch leaves bFound true, while a cancel
                // leaves it false.
                if ( bFound == true || RegInfo.iCancelSync != 0 ) { break; }
            }
            // True here only when an attachment name differed; false when everything matched or a
            // cancel was seen inside the loop.
            return bFound;
        }

    }
}
