/*
 * Merges the contents of one Outlook appointment into another existing one and saves the target.
 * The target's attachments are cleared first, then the scalar properties are copied, then either
 * the recurrence pattern or the single start, end and duration. By-value attachments are then
 * copied across through temporary files. RegInfo.iCancelSync is checked at several points, and a
 * nonzero value discards the target's changes and yields false. The source item is closed with
 * discard at the end.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;
using Extensibility;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

using GData = Google.GData.Extensions;


namespace OFSbasic
{
    public partial class Connect : Extensibility.IDTExtensibility2
    {
        /// <summary>Updates an Outlook appointment with the changes of another one</summary>
        /// <param name="oItemM">Input Outlook Calendar item to Merge Changes to.</param>
        /// <param name="oItem">Changes to Outlook Calendar Entry.</param>
        /// <returns>
        /// True when the merged item was saved
        /// </returns>
        private bool fnUpdCalendarItem(Outlook.AppointmentItem oItemM, Outlook.AppointmentItem oItem)
        {
            // *** fnUpdCalendarItem
            bool bRet = false;
            // Read once before the loop, because removing attachments changes Attachments.Count
            // while the loop runs.
            int iNumAttach;

            //Remove attachments
            iNumAttach = oItemM.Attachments.Count;
            // The Outlook collection is 1-based and shifts down after each removal, so index 1 is
            // removed every time; with 3 attachments, Remove(1) runs three times and leaves none.
            for (int i = 1; i <= iNumAttach; ++i)
            {
                oItemM.Attachments.Remove(1);
            }

            //Manual transfer of properties
            oItemM.AllDayEvent = oItem.AllDayEvent;
            oItemM.BillingInformation = oItem.BillingInformation;
            oItemM.Body = oItem.Body;
            oItemM.BusyStatus = oItem.BusyStatus;
            oItemM.Categories = oItem.Categories;
            oItemM.Companies = oItem.Companies;
            oItemM.ConferenceServerAllowExternal = oItem.ConferenceServerAllowExternal;
            oItemM.ConferenceServerPassword = oItem.ConferenceServerPassword;
            oItemM.ForceUpdateToAllAttendees = oItem.ForceUpdateToAllAttendees;
            oItemM.Importance = oItem.Importance;
            oItemM.InternetCodepage = oItem.InternetCodepage;
            oItemM.IsOnlineMeeting = oItem.IsOnlineMeeting;
            oItemM.Location = oItem.Location;
            oItemM.MeetingStatus = oItem.MeetingStatus;
            oItemM.Mileage = oItem.Mileage;
            oItemM.NetShowURL = oItem.NetShowURL;
            oItemM.NoAging = oItem.NoAging;
            oItemM.OptionalAttendees = oItem.OptionalAttendees;
            oItemM.ReminderMinutesBeforeStart = oItem.ReminderMinutesBeforeStart;
            oItemM.ReminderOverrideDefault = oItem.ReminderOverrideDefault;
            oItemM.ReminderPlaySound = oItem.ReminderPlaySound;
            oItemM.ReminderSet = oItem.ReminderSet;
            oItemM.ReminderSoundFile = oItem.ReminderSoundFile;
            oItemM.ReplyTime = oItem.ReplyTime;
            oItemM.RequiredAttendees = oItem.RequiredAttendees;
            oItemM.Resources = oItem.Resources;
            oItemM.ResponseRequested = oItem.ResponseRequested;
            oItemM.Sensitivity = oItem.Sensitivity;
            oItemM.Subject = oItem.Subject;

            if (oItem.IsRecurring == true)
            {
                // Patterns are only copied when the source recurs; a non-recurring source falls to
                // the else branch instead.
                Microsoft.Office.Interop.Outlook.RecurrencePattern rp = oItem.GetRecurrencePattern();
                Microsoft.Office.Interop.Outlook.RecurrencePattern rpm = oItemM.GetRecurrencePattern();

                rpm.RecurrenceType = rp.RecurrenceType;
                rpm.DayOfWeekMask = rp.DayOfWeekMask;
                // As fnAddCalendarItem copies them: the interval, and the day of the month, the
                // month and the Nth weekday where the pattern's type uses them.
                rpm.Interval = rp.Interval;
                if (rp.DayOfMonth > 0) rpm.DayOfMonth = rp.DayOfMonth;
                if (rp.MonthOfYear > 0) rpm.MonthOfYear = rp.MonthOfYear;
                if (rp.Instance > 0) rpm.Instance = rp.Instance;
                rpm.PatternStartDate = rp.PatternStartDate;

                // The end date is copied only if its year is at most the current year plus 20;
                // otherwise rpm keeps its own end date. With the current year Y, an end in year
                // Y+21 is not copied.
                if (rp.PatternEndDate.Year <= (System.DateTime.Now.Year + 20))
                {
                    rpm.PatternEndDate = rp.PatternEndDate;
                };

                // On a recurrence pattern these set each occurrence's times from the source's
                // Start and End.
                rpm.StartTime = oItem.Start;
                rpm.EndTime = oItem.End;

            }
            else
            {
                // Duration is assigned after Start and End, so the end time follows from Start
                // plus this duration.
                oItemM.Start = oItem.Start;
                oItemM.End = oItem.End;
                oItemM.Duration = oItem.Duration;
            }

            // A cancel here discards every change made above and returns false before any
            // attachment is copied.
            if (RegInfo.iCancelSync != 0)
            {
                oItemM.Close(OlInspectorClose.olDiscard);
                return bRet; 

            }

            //Import Attachments
            for (int i = 1; i < oItem.Attachments.Count + 1; i++)
            {
                Microsoft.Office.Interop.Outlook.Attachment att = oItem.Attachments[i];
                // Only by-value attachments are copied; other attachment types are skipped.
                if (att.Type == Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue)
                {
                    string tempDir = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
                    // GetFileName drops any directory part of the attachment's file name, so the
                    // path is meant to sit directly in the temp folder.
                    string attFilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempDir, System.IO.Path.GetFileName(att.FileName)));
                    // If the resolved file would not sit directly in the temp directory, that
                    // attachment is skipped without notice.
                    if (string.Equals(System.IO.Path.GetDirectoryName(attFilePath), tempDir.TrimEnd(System.IO.Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                    {
                        att.SaveAsFile(attFilePath);
                        oItemM.Attachments.Add(attFilePath, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, System.Reflection.Missing.Value, att.DisplayName);
                        // The temp copy is deleted once Outlook has added it, so the target does
                        // not depend on it.
                        System.IO.File.Delete(attFilePath);
                    }
                    //Attachments can contain many items... thus a cancel check below
                    if (RegInfo.iCancelSync != 0)
                    {
                        // The attachments not yet copied are skipped, and the cancel check below
                        // then discards the target.
                        break;
                    }
                }
                att = null;
            }

            // *** end fnUpdCalendarItem
            if (RegInfo.iCancelSync == 0)
            {
                // Save is called before closing with olSave, and only this path sets the result to
                // true.
                oItemM.Save();
                bRet = true;
                oItemM.Close(OlInspectorClose.olSave);

            }
            else
            {
                oItemM.Close(OlInspectorClose.olDiscard);
            }

            oItemM = null;
            // The source item is closed without saving, so edits made to it are not kept.
            oItem.Close(OlInspectorClose.olDiscard);
                return bRet; 
        }
    }
}
