using System;
using System.Windows.Forms;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.IO;
using OFSbasic;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;





namespace OFSbasic
{
    /// <summary>
    ///   The object for implementing an Add-in.
    /// </summary>
    /// <seealso class='IDTExtensibility2' />
    public partial class Connect : Object, Extensibility.IDTExtensibility2
    {
        /// <summary>
        ///        This routine actually creates the new appointment item and populates it with the data contained in the 
        ///        source appointment item.
        ///         </summary>
        ///          <param name="oFolder">
        ///          The folder in which we want to create the new appointment
        ///           </param>
        /// <param name="oItem">
        ///	The appointment item from which we are going to copy the data
        ///       </param>
        /// <param name="bSetLocalId">
        /// Should we populate the EntryID in the new appointment item.  This is done when we Sync the source 
        /// folder (Inbox or OFS).  This allows us to determine if we even need to bother checking to see if we
        /// need to update this task when syncing.  If we are syncing the destination folder (Inbox or OFS) this 
        /// is also set to add the EntryID property to the new appointment based on the EntryID of the source 
        /// appointment item.  When this is done, the logic will go use the EntryID of the appointment item in the
        /// source folder to find which task we need to update instead of searching all of the appointment items
        /// in the folder.  When performing manual syncs the logic will remove this existing EntryID property
        /// from the appointment items in the source folder and the logic to search all of the tasks will need
        /// to be reinvoked.
        /// 
        /// NOTE:  The EntryID of an appointment changes if we move the appointment to a different folder even
        ///        in the same database.
        /// 
        /// </param>
        /// <param name="bUpdLocalId">
        /// This is set to true normally when syncing the destination folder.  This tells the logic to update
        /// the available EntryID userProperty parameter in the corresponding item in the source folder so
        /// that we can find it reliably.
        /// 
        /// </param>
        private bool fnAddCalendarItem(Outlook.Folder oFolder, Outlook.AppointmentItem oItem, bool bSetLocalId, bool bUpdLocalId)
        {
            // Stays false on cancel, on a failed create, or on any exception. It becomes true only
            // after the copy is saved and closed.
            bool bRetValue = false;

            Outlook.AppointmentItem oNewItem = null;


            try
            {
                // The "as" cast yields null if Add returns anything but an appointment. That case
                // is logged below and returns false.
                oNewItem = oFolder.Items.Add(Outlook.OlItemType.olAppointmentItem) as Outlook.AppointmentItem;

                if (oNewItem != null)
                {
                    // A cancel is checked before copying, after the recurrence, and after the
                    // attachments. At each point the new item is deleted, so a cancelled sync
                    // leaves no partial copy behind.
                    if (RegInfo.iCancelSync != 0)
                    {
                        oNewItem.Delete();
                        return bRetValue;
                    }

                    // Copy data from appointment item to new tsak item.

                    oNewItem.AllDayEvent = oItem.AllDayEvent;
                    oNewItem.BillingInformation = oItem.BillingInformation;
                    oNewItem.Body = oItem.Body;
                    oNewItem.BusyStatus = oItem.BusyStatus;
                    oNewItem.Categories = oItem.Categories;
                    oNewItem.Companies = oItem.Companies;
                    oNewItem.ConferenceServerAllowExternal = oItem.ConferenceServerAllowExternal;
                    oNewItem.ConferenceServerPassword = oItem.ConferenceServerPassword;
                    oNewItem.ForceUpdateToAllAttendees = oItem.ForceUpdateToAllAttendees;
                    oNewItem.Importance = oItem.Importance;
                    oNewItem.InternetCodepage = oItem.InternetCodepage;
                    oNewItem.IsOnlineMeeting = oItem.IsOnlineMeeting;
                    oNewItem.Location = oItem.Location;
                    oNewItem.MeetingStatus = oItem.MeetingStatus;
                    oNewItem.Mileage = oItem.Mileage;
                    oNewItem.NetShowURL = oItem.NetShowURL;
                    oNewItem.NoAging = oItem.NoAging;
                    oNewItem.OptionalAttendees = oItem.OptionalAttendees;
                    oNewItem.ReminderMinutesBeforeStart = oItem.ReminderMinutesBeforeStart;
                    oNewItem.ReminderOverrideDefault = oItem.ReminderOverrideDefault;
                    oNewItem.ReminderPlaySound = oItem.ReminderPlaySound;
                    oNewItem.ReminderSet = oItem.ReminderSet;
                    oNewItem.ReminderSoundFile = oItem.ReminderSoundFile;
                    oNewItem.ReplyTime = oItem.ReplyTime;
                    oNewItem.RequiredAttendees = oItem.RequiredAttendees;
                    oNewItem.Resources = oItem.Resources;
                    oNewItem.ResponseRequested = oItem.ResponseRequested;
                    oNewItem.Sensitivity = oItem.Sensitivity;
                    oNewItem.Start = oItem.Start;
                    oNewItem.End = oItem.End;
                    oNewItem.Duration = oItem.Duration;
                    oNewItem.Subject = oItem.Subject;

                    if (oItem.IsRecurring)
                    {
                        // This code fixes the issue of associates where a recurring 
                        // task does not have a rcurring appointment in OFS before and
                        // after synchronization.
                        Outlook.RecurrencePattern recurrenceP = oItem.GetRecurrencePattern();
                        Outlook.RecurrencePattern recurrenceN = oNewItem.GetRecurrencePattern();
                        recurrenceN.RecurrenceType = recurrenceP.RecurrenceType;
                        recurrenceN.DayOfWeekMask = recurrenceP.DayOfWeekMask;
                        // Every Nth day, week, month or year, and the day of the month, the month
                        // and the Nth weekday where the pattern's type uses them (0 where not).
                        recurrenceN.Interval = recurrenceP.Interval;
                        if (recurrenceP.DayOfMonth > 0) recurrenceN.DayOfMonth = recurrenceP.DayOfMonth;
                        if (recurrenceP.MonthOfYear > 0) recurrenceN.MonthOfYear = recurrenceP.MonthOfYear;
                        if (recurrenceP.Instance > 0) recurrenceN.Instance = recurrenceP.Instance;
                        recurrenceN.PatternStartDate = recurrenceP.PatternStartDate;

                        // Limit the recurrance patter end date to 20 years in the future.
                        DateTime dtMaximum = recurrenceP.PatternEndDate;
                        // The source end date is copied only if its year is no more than 20 past
                        // the current year. With current year Y, an end in Y+20 is copied and one
                        // in Y+21 is not, leaving the new pattern's own end date.
                        if (dtMaximum.Year <= (DateTime.Now.Year + 20))
                        {
                            recurrenceN.PatternEndDate = recurrenceP.PatternEndDate;
                        }

                        recurrenceN.StartTime = oItem.Start;
                        recurrenceN.EndTime = oItem.End;
                    }

                    if (RegInfo.iCancelSync != 0)
                    {
                        oNewItem.Delete();
                        return bRetValue;
                    }

                    // Create and Copy any attachments to the destination context, test
                    // for sync cancelation on each iteration.
                    for (var iCurAtt = 1; iCurAtt < oItem.Attachments.Count + 1; iCurAtt++)
                    {
                        Outlook.Attachment myAttachment = oItem.Attachments[iCurAtt];
                        if (myAttachment.Type == Outlook.OlAttachmentType.olByValue)
                        {
                            string sTmpDir = Path.GetTempPath();
                            // Path.GetFileName drops any folder part of the attachment name. If
                            // the full path still lands outside the temp folder (for a name such
                            // as ".."), a random file name is used instead, so the file is always
                            // written directly inside the temp folder.
                            string sTmpFileName = Path.GetFullPath(Path.Combine(sTmpDir, Path.GetFileName(myAttachment.FileName)));
                            if (!string.Equals(Path.GetDirectoryName(sTmpFileName), Path.GetFullPath(sTmpDir).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                            {
                                sTmpFileName = Path.Combine(sTmpDir, Path.GetRandomFileName());
                            }
                            myAttachment.SaveAsFile(sTmpFileName);
                            oNewItem.Attachments.Add(sTmpFileName, Outlook.OlAttachmentType.olByValue, Type.Missing, myAttachment.DisplayName);
                            // Attachments.Add has already taken the file's contents, so the temp
                            // file can go before the next attachment reuses the folder.
                            File.Delete(sTmpFileName);

                            // Test for sync cancel request by user.
                            if (RegInfo.iCancelSync != 0)
                            {
                                // This only leaves the loop. The cancel check below discards the
                                // partly built copy.
                                break;
                            }
                        }
                    }

                    if (RegInfo.iCancelSync != 0)
                    {
                        oNewItem.Delete();
                        return bRetValue;
                    }

                    // The new item is saved before the identifier is linked. Outlook assigns
                    // EntryID only when an item is saved, and the bUpdLocalId branch writes
                    // oNewItem.EntryID into the source item.
                    oNewItem.Save();
                    // Save the current item first then get the entryID of the new item
                    // and save it to the current item if the UserProperty has does not  
                    // exist.  Changed 10/26/11 because we really need to simulate an 
                    // ID for appointment items that spans across folders and different
                    // Outlook Profile Personal Folder Files in the same profile.
                    if (bSetLocalId)
                    {
                        // Tag the item with the Outlook Object property.
                        oNewItem.UserProperties.Add("OrigEntryId", Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        oNewItem.UserProperties["OrigEntryId"].Value = oItem.EntryID;
                    }
                    else if (bUpdLocalId)
                    {
                        // Find returns null when the property is absent. The property is added
                        // only then, and both branches write the new item's EntryID.
                        Outlook.UserProperty oOP = oItem.UserProperties.Find("OrigEntryId", Type.Missing);
                        if (oOP == null)
                        {
                            // Tag the item with the Outlook Object property.
                            oItem.UserProperties.Add("OrigEntryId", Outlook.OlUserPropertyType.olText, false, Type.Missing);
                            oItem.UserProperties["OrigEntryId"].Value = oNewItem.EntryID;
                        }
                        else
                        {
                            oItem.UserProperties["OrigEntryId"].Value = oNewItem.EntryID;
                        }
                        // Save the source item so the link to the copy persists.
                        oItem.Save();
                        oOP = null;
                    }

                    oNewItem.Save();
                    oNewItem.Close(Outlook.OlInspectorClose.olSave);

                    oNewItem = null;
                    bRetValue = true;
                }
                else
                {
                    RegInfo.fnWriteMessageToLogFile("Failed to Create Item for Appointment = [" + oItem.Subject + "]");
                }
            }
            catch (Exception er)
            {
                // Exceptions are logged and swallowed, so the caller sees only the false return
                // value.
                fnWriteMessageToLogFile("Error in AddCalendarItem (" + er.ToString() + ")");
            }
            return bRetValue;
        }

    }
}
