/*
 * Checks Exchange shares between a global and a local folder for calendar, contact, task and mail
 * items. Each test registers one share through the host, creates items with the local helpers or
 * the host's fnAppointment, clicks Sync Now and reads both folders back. A second round edits a
 * source item, saves it and syncs again, to show that the change updates the existing copy rather
 * than adding another. The link between an item and its copy is read with fnOrigEntryId. The last
 * test watches the share's iLastGSyncNo while a folder is worked through ten items per pass.
 */
using System;
using System.Linq;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OFSbasic.Tests
{
    /// <summary>Exchange shares of each folder type through Sync Now.</summary>
    public class ExchangeTests
    {
        [Fact]
        public void CalendarGlobalToLocalCopiesAndFollowsChanges()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                // iValid is set straight to 2 so Sync Now runs without registration codes; the
                // other tests here do the same.
                oHost.oAddIn.iValid = 2;
                oHost.fnShare(0, "Calendar", "Global To Local Only", oHost.oGlobal["Calendar"], oHost.oLocal["Calendar"]);
                Outlook.AppointmentItem oGlobal = OutlookHost.fnAppointment(oHost.oGlobal["Calendar"], "Planning", 1, "Room 1");
                oHost.fnClick("Sync Now");
                // Assert.Single also proves the pass made exactly one copy.
                Outlook.AppointmentItem oLocal = Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"]));
                Assert.Equal("Planning", oLocal.Subject);
                Assert.Equal(oGlobal.Start, oLocal.Start);
                Assert.Equal(oGlobal.End, oLocal.End);
                Assert.Equal("Room 1", oLocal.Location);
                // The local copy carries the EntryID of the global item it came from, which ties
                // the pair together.
                Assert.Equal(oGlobal.EntryID, OutlookHost.fnOrigEntryId(oLocal));

                // An all-day change on the global item reaches its copy.
                oGlobal.AllDayEvent = true;
                oGlobal.Location = "Room 2";
                oGlobal.Save();
                oHost.fnClick("Sync Now");
                // Still a single item: the change updated the copy instead of adding a second one.
                oLocal = Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"]));
                Assert.True(oLocal.AllDayEvent);
                Assert.Equal("Room 2", oLocal.Location);
            }
        }

        [Fact]
        public void CalendarCopiesKeepTheirSeriesSchedule()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                oHost.fnShare(0, "Calendar", "Global To Local Only", oHost.oGlobal["Calendar"], oHost.oLocal["Calendar"]);
                // Every other month on the second Tuesday.
                Outlook.AppointmentItem oGlobal = OutlookHost.fnAppointment(oHost.oGlobal["Calendar"], "Board", 1, "Room 1");
                // GetRecurrencePattern turns the appointment into a series; the pattern is filled
                // in and the item saved before the sync.
                Outlook.RecurrencePattern oPattern = oGlobal.GetRecurrencePattern();
                oPattern.RecurrenceType = Outlook.OlRecurrenceType.olRecursMonthNth;
                oPattern.DayOfWeekMask = Outlook.OlDaysOfWeek.olTuesday;
                oPattern.Instance = 2;
                oPattern.Interval = 2;
                // Start and end times come from the item, so every occurrence keeps the item's
                // times.
                oPattern.StartTime = oGlobal.Start;
                oPattern.EndTime = oGlobal.End;
                oGlobal.Save();
                oHost.fnClick("Sync Now");
                Outlook.RecurrencePattern oCopy = Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"])).GetRecurrencePattern();
                // The copy must carry the same nth-weekday monthly rule, not just a single
                // occurrence.
                Assert.Equal(Outlook.OlRecurrenceType.olRecursMonthNth, oCopy.RecurrenceType);
                Assert.Equal(2, oCopy.Instance);
                Assert.Equal(2, oCopy.Interval);

                // A change of the interval alone reaches the copy.
                oGlobal.GetRecurrencePattern().Interval = 3;
                oGlobal.Save();
                oHost.fnClick("Sync Now");
                Assert.Equal(3, Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"])).GetRecurrencePattern().Interval);
            }
        }

        [Fact]
        public void CalendarLocalToGlobalCopiesAndFollowsChanges()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                // In this direction the local item is the source and the global folder receives
                // the copy.
                oHost.fnShare(0, "Calendar", "Local to Global Only", oHost.oGlobal["Calendar"], oHost.oLocal["Calendar"]);
                Outlook.AppointmentItem oLocal = OutlookHost.fnAppointment(oHost.oLocal["Calendar"], "Planning", 1, "Room 1");
                // A private item stays on its side.
                Outlook.AppointmentItem oPrivate = OutlookHost.fnAppointment(oHost.oLocal["Calendar"], "Doctor", 1, "Clinic");
                oPrivate.Sensitivity = Outlook.OlSensitivity.olPrivate;
                oPrivate.Save();
                oHost.fnClick("Sync Now");
                // Single shows that the private appointment was left out of the global folder.
                Outlook.AppointmentItem oGlobal = Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oGlobal["Calendar"]));
                Assert.Equal("Planning", oGlobal.Subject);
                Assert.Equal(oLocal.Start, oGlobal.Start);
                // The link is read from the local source item and matches the global copy, so in
                // this direction too the local side holds the pair's EntryID.
                Assert.Equal(oGlobal.EntryID, OutlookHost.fnOrigEntryId(oLocal));

                oLocal.Subject = "Planning moved";
                // Moving the start two hours changes a field besides the subject, so both edits
                // must travel in one pass.
                oLocal.Start = oLocal.Start.AddHours(2);
                oLocal.Save();
                oHost.fnClick("Sync Now");
                oGlobal = Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oGlobal["Calendar"]));
                Assert.Equal("Planning moved", oGlobal.Subject);
                Assert.Equal(oLocal.Start, oGlobal.Start);
            }
        }

        private static Outlook.ContactItem fnContact(Outlook.Folder oFolder, string sFileAs, string sJobTitle)
        {
            Outlook.ContactItem oItem = (Outlook.ContactItem)oFolder.Items.Add(Outlook.OlItemType.olContactItem);
            oItem.FileAs = sFileAs;
            oItem.JobTitle = sJobTitle;
            oItem.Email1Address = sFileAs.Replace(", ", ".") + "@example.com";
            oItem.Save();
            return oItem;
        }

        [Fact]
        public void ContactsSyncBothWaysAndFollowChanges()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                // Both directions: each side's new contact must appear on the other.
                oHost.fnShare(1, "Contacts", "Both", oHost.oGlobal["Contacts"], oHost.oLocal["Contacts"]);
                Outlook.ContactItem oGlobal = fnContact(oHost.oGlobal["Contacts"], "Doe, Ann", "Engineer");
                Outlook.ContactItem oLocal = fnContact(oHost.oLocal["Contacts"], "Roe, Bob", "Buyer");
                oHost.fnClick("Sync Now");
                // Sorting makes the comparison independent of the order in which the folder
                // returns its items.
                Assert.Equal(new[] { "Doe, Ann", "Roe, Bob" }, OutlookHost.fnItems<Outlook.ContactItem>(oHost.oLocal["Contacts"]).Select(c => c.FileAs).OrderBy(s => s));
                Outlook.ContactItem oCopy = OutlookHost.fnItems<Outlook.ContactItem>(oHost.oGlobal["Contacts"]).Single(c => c.FileAs == "Roe, Bob");
                Assert.Equal("Buyer", oCopy.JobTitle);
                Assert.Equal("Roe.Bob@example.com", oCopy.Email1Address);

                // One edit is made on each side before the same pass, and each must reach the
                // other side without being overwritten.
                oGlobal.JobTitle = "Manager";
                oGlobal.Save();
                oLocal.JobTitle = "Chief Buyer";
                oLocal.Save();
                oHost.fnClick("Sync Now");
                Assert.Equal("Manager", OutlookHost.fnItems<Outlook.ContactItem>(oHost.oLocal["Contacts"]).Single(c => c.FileAs == "Doe, Ann").JobTitle);
                Assert.Equal("Chief Buyer", OutlookHost.fnItems<Outlook.ContactItem>(oHost.oGlobal["Contacts"]).Single(c => c.FileAs == "Roe, Bob").JobTitle);
                // Counts stay at two on both sides, so the edits updated the pairs rather than
                // creating new copies.
                Assert.Equal(2, OutlookHost.fnItems<object>(oHost.oGlobal["Contacts"]).Length);
                Assert.Equal(2, OutlookHost.fnItems<object>(oHost.oLocal["Contacts"]).Length);

                // An attachment added to the newer side alone is a difference.
                string sFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "card.txt");
                System.IO.File.WriteAllText(sFile, "Ann");
                oGlobal.Attachments.Add(sFile, Outlook.OlAttachmentType.olByValue, Type.Missing, "card.txt");
                oGlobal.Save();
                oHost.fnClick("Sync Now");
                // Outlook attachment collections are 1-based, so [1] is the first attachment.
                Assert.Equal("card.txt", OutlookHost.fnItems<Outlook.ContactItem>(oHost.oLocal["Contacts"]).Single(c => c.FileAs == "Doe, Ann").Attachments[1].FileName);
            }
        }

        /// <summary>
        /// Creates and saves a task with a body and a due date three days ahead, giving the sync
        /// two fields to copy besides the subject.
        /// </summary>
        private static Outlook.TaskItem fnTask(Outlook.Folder oFolder, string sSubject)
        {
            Outlook.TaskItem oItem = (Outlook.TaskItem)oFolder.Items.Add(Outlook.OlItemType.olTaskItem);
            oItem.Subject = sSubject;
            oItem.Body = "About " + sSubject;
            oItem.DueDate = DateTime.Today.AddDays(3);
            oItem.Save();
            return oItem;
        }

        [Fact]
        public void TasksSyncBothWaysStayPairedAndFollowChanges()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                oHost.fnShare(0, "Tasks", "Both", oHost.oGlobal["Tasks"], oHost.oLocal["Tasks"]);
                Outlook.TaskItem oGlobal = fnTask(oHost.oGlobal["Tasks"], "Order paper");
                Outlook.TaskItem oLocal = fnTask(oHost.oLocal["Tasks"], "Call Bob");
                // Two passes in a row: the first copies each task across, and the second finds the
                // pairs already in step.
                oHost.fnClick("Sync Now");
                oHost.fnClick("Sync Now");
                Outlook.TaskItem oCopy = OutlookHost.fnItems<Outlook.TaskItem>(oHost.oLocal["Tasks"]).Single(t => t.Subject == "Order paper");
                Assert.Equal("About Order paper", oCopy.Body);
                Assert.Equal(oGlobal.DueDate, oCopy.DueDate);
                Assert.Equal(oGlobal.EntryID, OutlookHost.fnOrigEntryId(oCopy));
                Assert.Equal(2, OutlookHost.fnItems<object>(oHost.oGlobal["Tasks"]).Length);
                // A pass that finds nothing changed leaves the items where they are.
                Assert.Contains(oLocal, OutlookHost.fnItems<Outlook.TaskItem>(oHost.oLocal["Tasks"]));
                Assert.Contains(oCopy, OutlookHost.fnItems<Outlook.TaskItem>(oHost.oLocal["Tasks"]));

                // A status change on the local task and a subject change on the global one travel
                // in opposite directions in the same pass.
                oLocal.Status = Outlook.OlTaskStatus.olTaskComplete;
                oLocal.Save();
                oGlobal.Subject = "Order more paper";
                oGlobal.Save();
                oHost.fnClick("Sync Now");
                Assert.Equal(Outlook.OlTaskStatus.olTaskComplete, OutlookHost.fnItems<Outlook.TaskItem>(oHost.oGlobal["Tasks"]).Single(t => t.Subject == "Call Bob").Status);
                // The renamed global task renames its copy; no copy under the old name remains.
                Assert.Equal(new[] { "Call Bob", "Order more paper" }, OutlookHost.fnItems<Outlook.TaskItem>(oHost.oLocal["Tasks"]).Select(t => t.Subject).OrderBy(s => s));
            }
        }

        [Fact]
        public void EmailsSyncBothWaysAndFollowChanges()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                // The share pairs the two inboxes in both directions.
                oHost.fnShare(0, "Email", "Both", oHost.oGlobal["Inbox"], oHost.oLocal["Inbox"]);
                Outlook.MailItem oGlobal = (Outlook.MailItem)oHost.oGlobal["Inbox"].Items.Add(Outlook.OlItemType.olMailItem);
                oGlobal.Subject = "Minutes";
                oGlobal.To = "team@example.com";
                oGlobal.Save();
                Outlook.MailItem oLocal = (Outlook.MailItem)oHost.oLocal["Inbox"].Items.Add(Outlook.OlItemType.olMailItem);
                oLocal.Subject = "Agenda";
                oLocal.Save();
                oHost.fnClick("Sync Now");
                // The recipient line must survive the copy, not only the subject.
                Assert.Equal("team@example.com", OutlookHost.fnItems<Outlook.MailItem>(oHost.oLocal["Inbox"]).Single(m => m.Subject == "Minutes").To);
                Assert.Single(OutlookHost.fnItems<Outlook.MailItem>(oHost.oGlobal["Inbox"]), m => m.Subject == "Agenda");

                oLocal.Body = "1. Budget";
                oLocal.Save();
                oHost.fnClick("Sync Now");
                Assert.Equal("1. Budget", OutlookHost.fnItems<Outlook.MailItem>(oHost.oGlobal["Inbox"]).Single(m => m.Subject == "Agenda").Body);
                // Two items on the global side: the body change updated the Agenda copy in place.
                Assert.Equal(2, OutlookHost.fnItems<object>(oHost.oGlobal["Inbox"]).Length);
            }
        }

        [Fact]
        public void APassHandlesTenItemsAndTheNextGoesOnFromThere()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                // The returned share is kept so the test can read its iLastGSyncNo between passes.
                misShare oShare = oHost.fnShare(0, "Tasks", "Local to Global Only", oHost.oGlobal["Tasks"], oHost.oLocal["Tasks"]);
                for (int i = 0; i < 12; i++)
                {
                    // Twelve tasks named 'Task 00' to 'Task 11'; the two-digit format makes the
                    // sorted subjects match the order of Enumerable.Range.
                    fnTask(oHost.oLocal["Tasks"], "Task " + i.ToString("00"));
                }
                oHost.fnClick("Sync Now");
                // The first pass stops after ten items and stores 10 in iLastGSyncNo as the
                // position to resume from.
                Assert.Equal(10, OutlookHost.fnItems<object>(oHost.oGlobal["Tasks"]).Length);
                Assert.Equal(10, oShare.iLastGSyncNo);
                oHost.fnClick("Sync Now");
                // The second pass copies the remaining two, Task 10 and Task 11, leaving all
                // twelve with no duplicates.
                Assert.Equal(Enumerable.Range(0, 12).Select(i => "Task " + i.ToString("00")), OutlookHost.fnItems<Outlook.TaskItem>(oHost.oGlobal["Tasks"]).Select(t => t.Subject).OrderBy(s => s));
                // Reaching the end of the folder resets the position to 0, so a later pass starts
                // from the beginning.
                Assert.Equal(0, oShare.iLastGSyncNo);
            }
        }
    }
}
