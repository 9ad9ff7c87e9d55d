/*
 * Tests that drive the add-in end to end through an OutlookHost and check both Google Calendar and
 * Google Contacts feeds. Each test points share 0 at a new feed URL and a local folder, creates
 * items on one side, presses the "Sync Now" button, and reads the other side through the GData
 * services. Some tests then change the same share's direction and local folder to sync into an
 * empty "Copies" folder. Others clear the log before a pass and expect "No Differences Found!" and
 * an unchanged Updated time on the feed entry. fnInZone runs one test under a different TZ and
 * culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Google.GData.Calendar;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OFSbasic.Tests
{
    /// <summary>Google Calendar and Google Contacts shares through Sync Now.</summary>
    public class GoogleTests
    {
        /// <summary>
        /// Puts a new GUID in "N" format (32 hex digits, no hyphens) in the user segment of the
        /// URL, so no two tests share a feed; sKind is the service segment, "calendar" or "m8"
        /// here.
        /// </summary>
        private static string fnNewFeed(string sKind)
        {
            return "https://www.google.com/" + sKind + "/feeds/" + Guid.NewGuid().ToString("N") + "/private/full";
        }

        /// <summary>
        /// Queries the whole feed through a new CalendarService and returns its entries in feed
        /// order; Cast throws if an entry is not an EventEntry.
        /// </summary>
        private static EventEntry[] fnEvents(string sFeed)
        {
            EventQuery oQuery = new EventQuery();
            oQuery.Uri = new Uri(sFeed);
            return new CalendarService("test").Query(oQuery).Entries.Cast<EventEntry>().ToArray();
        }

        /// <summary>
        /// The contacts counterpart of fnEvents: it queries the whole contacts feed and casts each
        /// entry to ContactEntry.
        /// </summary>
        private static ContactEntry[] fnContacts(string sFeed)
        {
            ContactsQuery oQuery = new ContactsQuery();
            oQuery.Uri = new Uri(sFeed);
            return new ContactsService("test").Query(oQuery).Entries.Cast<ContactEntry>().ToArray();
        }

        [Fact]
        public void CalendarLocalToGlobalSendsTheAppointment()
        {
            // Disposing the host shuts the add-in down and deletes its registry key even when an
            // assertion fails midway.
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                string sFeed = fnNewFeed("calendar");
                // Both this share and the appointment below must exist before the click, or the
                // pass has nothing to send.
                oHost.fnGoogleShare(0, "Calendar", "Local to Global Only", sFeed, oHost.oLocal["Calendar"]);
                // fnAppointment with iDaysAhead 1 gives tomorrow from 09:00 to 10:00 local time.
                Outlook.AppointmentItem oItem = OutlookHost.fnAppointment(oHost.oLocal["Calendar"], "Planning", 1, "Room 1");
                oHost.fnClick("Sync Now");
                // Assert.Single fails on zero or on two events, so a duplicate upload fails here.
                EventEntry oEntry = Assert.Single(fnEvents(sFeed));
                Assert.Equal("Planning", oEntry.Title.Text);
                Assert.Equal(oItem.Start, oEntry.Times[0].StartTime);
                Assert.Equal(oItem.End, oEntry.Times[0].EndTime);
                Assert.Equal("Room 1", oEntry.Locations[0].ValueString);
                // The OrigEntryId user property on the Outlook item must hold the event's SelfUri;
                // this link is what lets the edit below update the same event.
                Assert.Equal(oEntry.SelfUri.ToString(), OutlookHost.fnOrigEntryId(oItem));

                oItem.Location = "Room 2";
                oItem.Save();
                oHost.fnClick("Sync Now");
                // Still exactly one event after the edit, so the second pass updated the event
                // instead of adding one.
                Assert.Equal("Room 2", Assert.Single(fnEvents(sFeed)).Locations[0].ValueString);
            }
        }

        [Fact]
        public void CalendarGlobalToLocalBringsTheEventTimed()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                string sFeed = fnNewFeed("calendar");
                oHost.fnGoogleShare(0, "Calendar", "Global To Local Only", sFeed, oHost.oLocal["Calendar"]);
                EventEntry oEntry = new EventEntry();
                oEntry.Title.Text = "Standup";
                oEntry.Locations.Add(new Where { ValueString = "Room 3" });
                // DateTime.Today has local kind, so this is tomorrow from 09:00 to 10:00 in the
                // machine's zone, the same values checked on the Outlook side.
                oEntry.Times.Add(new When { StartTime = DateTime.Today.AddDays(1).AddHours(9), EndTime = DateTime.Today.AddDays(1).AddHours(10) });
                oEntry = new CalendarService("test").Insert(new Uri(sFeed), oEntry);
                oHost.fnClick("Sync Now");
                Outlook.AppointmentItem oItem = Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"]));
                Assert.Equal("Standup", oItem.Subject);
                Assert.Equal("Room 3", oItem.Location);
                // A timed event must not arrive as an all-day appointment.
                Assert.False(oItem.AllDayEvent);
                Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), oItem.Start);
                Assert.Equal(DateTime.Today.AddDays(1).AddHours(10), oItem.End);
                Assert.Equal(oEntry.SelfUri.ToString(), OutlookHost.fnOrigEntryId(oItem));

                oEntry.Title.Text = "Standup moved";
                oEntry.Update();
                oHost.fnClick("Sync Now");
                Assert.Equal("Standup moved", Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"])).Subject);
            }
        }

        [Fact]
        public void ContactWithEmptyFieldsIsTheSameOnTheNextPass()
        {
            // iPromptErrors = 1 is written to the registry before the add-in connects, so it is in
            // force from the first pass.
            using (OutlookHost oHost = new OutlookHost(o => o.iPromptErrors = 1))
            {
                oHost.oAddIn.iValid = 2;
                string sFeed = fnNewFeed("m8");
                oHost.fnGoogleShare(0, "Contacts", "Local to Global Only", sFeed, oHost.oLocal["Contacts"]);
                // No company, e-mail, business address or phone: placeholders go in their places.
                // The other address and the home phone come second in their lists.
                Outlook.ContactItem oItem = (Outlook.ContactItem)oHost.oLocal["Contacts"].Items.Add(Outlook.OlItemType.olContactItem);
                oItem.FileAs = "Poe, Max";
                oItem.Body = "";
                oItem.OtherAddress = "3 Other Street";
                oItem.HomeTelephoneNumber = "555-0102";
                oItem.MobileTelephoneNumber = "555-0103";
                oItem.Save();
                oHost.fnClick("Sync Now");
                ContactEntry oEntry = Assert.Single(fnContacts(sFeed));
                // The sequence comparison is ordered, so the placeholder must come first and the
                // other address second.
                Assert.Equal(new[] { "unknown", "3 Other Street" }, oEntry.PostalAddresses.Select(a => a.Value));

                // Truncating the shared log means the Contains check below sees only what the next
                // pass writes.
                System.IO.File.WriteAllText(OutlookHost.sLogFile, "");
                oHost.fnClick("Sync Now");
                Assert.Contains("No Differences Found!", oHost.Log);
                // An unchanged Updated value shows that the second pass wrote nothing to the feed.
                Assert.Equal(oEntry.Updated, Assert.Single(fnContacts(sFeed)).Updated);

                // A change to the second number alone is seen.
                oItem.HomeTelephoneNumber = "555-0104";
                oItem.Save();
                oHost.fnClick("Sync Now");
                // Index 1 is the second number in the entry's list.
                Assert.Equal("555-0104", Assert.Single(fnContacts(sFeed)).Phonenumbers[1].Value);
            }
        }

        /// <summary>Runs fnTest with the machine in another time zone and culture.</summary>
        private static void fnInZone(string sZone, string sCulture, Action fnTest)
        {
            // TZ may be unset, so null is kept and restored as null.
            string sOldZone = Environment.GetEnvironmentVariable("TZ");
            CultureInfo oOldCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Environment.SetEnvironmentVariable("TZ", sZone);
                // Clears TimeZoneInfo's cache so that later local-time lookups and conversions use
                // the new TZ value instead of the cached zone.
                TimeZoneInfo.ClearCachedData();
                Thread.CurrentThread.CurrentCulture = new CultureInfo(sCulture);
                fnTest();
            }
            finally
            {
                // Restores in reverse order and clears the cache again so that later tests use the
                // original zone; setting TZ back to null removes the variable.
                Thread.CurrentThread.CurrentCulture = oOldCulture;
                Environment.SetEnvironmentVariable("TZ", sOldZone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void RecurringAppointmentsGoToTheFeedAndBackOnTheirSchedule()
        {
            // A half-hour zone east of UTC with southern daylight saving, and day-month dates.
            fnInZone("Australia/Adelaide", "en-GB", () =>
            {
                using (OutlookHost oHost = new OutlookHost())
                {
                    oHost.oAddIn.iValid = 2;
                    string sFeed = fnNewFeed("calendar");
                    misShare oShare = oHost.fnGoogleShare(0, "Calendar", "Local to Global Only", sFeed, oHost.oLocal["Calendar"]);
                    Outlook.AppointmentItem oItem = OutlookHost.fnAppointment(oHost.oLocal["Calendar"], "Review", 1, "Room 1");
                    Outlook.RecurrencePattern oPattern = oItem.GetRecurrencePattern();
                    // OlDaysOfWeek has one bit per day starting at Sunday = 1, so shifting by
                    // DayOfWeek picks the start's day; a Wednesday start gives 1 << 3 = 8.
                    oPattern.DayOfWeekMask = (Outlook.OlDaysOfWeek)(1 << (int)oItem.Start.DayOfWeek);
                    oPattern.Interval = 2;
                    oPattern.PatternStartDate = oItem.Start.Date;
                    // 56 days are four steps of two weeks, so the end date falls on an occurrence.
                    oPattern.PatternEndDate = oItem.Start.Date.AddDays(56);
                    oItem.Body = "Every other week";
                    oItem.Save();
                    Outlook.AppointmentItem oDaily = OutlookHost.fnAppointment(oHost.oLocal["Calendar"], "Standup", 1, "Room 2");
                    // Only the type is set on the daily series, so it has no end date.
                    oDaily.GetRecurrencePattern().RecurrenceType = Outlook.OlRecurrenceType.olRecursDaily;
                    oDaily.Body = "Every day";
                    oDaily.Save();
                    oHost.fnClick("Sync Now");

                    string sRecurrence = fnEvents(sFeed).Single(e => e.Title.Text == "Review").Recurrence.Value;
                    Assert.Contains(";INTERVAL=2;", sRecurrence);
                    // UNTIL is the last start converted to UTC with a Z suffix; in January
                    // Adelaide is at +10:30, so a 09:00 start becomes 22:30Z on the previous day.
                    Assert.Contains(";UNTIL=" + oItem.Start.AddDays(56).ToUniversalTime().ToString("yyyyMMdd'T'HHmmss") + "Z;", sRecurrence);
                    // The rule text must carry the zone's definition: daylight time from +0930 to
                    // +1030 on the first Sunday of October, and back on the first Sunday of April,
                    // with CRLF line breaks matched exactly.
                    Assert.Contains("BEGIN:DAYLIGHT\r\nTZOFFSETFROM:+0930\r\nTZOFFSETTO:+1030\r\n", sRecurrence);
                    Assert.Contains("RRULE:FREQ=YEARLY;BYMONTH=10;BYDAY=1SU\r\nEND:DAYLIGHT", sRecurrence);
                    Assert.Contains("BEGIN:STANDARD\r\nTZOFFSETFROM:+1030\r\nTZOFFSETTO:+0930\r\n", sRecurrence);
                    Assert.Contains("RRULE:FREQ=YEARLY;BYMONTH=4;BYDAY=1SU\r\nEND:STANDARD", sRecurrence);

                    // Back from the feed into an empty folder, with a series of Google's own that
                    // has no end, and one whose rule ends with UNTIL.
                    fnInsertSeries(sFeed, "Open", "RRULE:FREQ=WEEKLY;BYDAY=MO");
                    // 23:30Z plus 10:30 is 10:00 on 31 January in Adelaide, which is why the
                    // copied series is expected to end on 2027-01-31.
                    fnInsertSeries(sFeed, "Course", "RRULE:FREQ=DAILY;UNTIL=20270130T233000Z");
                    oHost.oLocal["Calendar"].Folders.Add("Copies", Outlook.OlItemType.olAppointmentItem);
                    Outlook.Folder oCopies = oHost.oLocal["Calendar"].Folders["Copies"];
                    // Only the local folder id changes; the store id stays the mailbox's, where
                    // Copies also lives.
                    oShare.sLFolderId = oCopies.EntryID;
                    oShare.sDirection = "Global To Local Only";
                    oHost.fnClick("Sync Now");
                    oHost.fnClick("Sync Now");
                    Outlook.AppointmentItem[] aCopies = OutlookHost.fnItems<Outlook.AppointmentItem>(oCopies);
                    Outlook.RecurrencePattern oCopy = aCopies.Single(a => a.Subject == "Review").GetRecurrencePattern();
                    Assert.Equal(Outlook.OlRecurrenceType.olRecursWeekly, oCopy.RecurrenceType);
                    Assert.Equal(2, oCopy.Interval);
                    Assert.Equal(oPattern.PatternEndDate, oCopy.PatternEndDate);
                    // The copy keeps the exact start time of the original, not just its date.
                    Assert.Equal(oItem.Start, aCopies.Single(a => a.Subject == "Review").Start);
                    Assert.Equal(Outlook.OlRecurrenceType.olRecursDaily, aCopies.Single(a => a.Subject == "Standup").GetRecurrencePattern().RecurrenceType);
                    Outlook.AppointmentItem oOpen = aCopies.Single(a => a.Subject == "Open");
                    Assert.True(oOpen.IsRecurring);
                    // BYDAY=MO must map to the Monday bit alone.
                    Assert.Equal(Outlook.OlDaysOfWeek.olMonday, oOpen.GetRecurrencePattern().DayOfWeekMask);
                    Assert.Equal(new DateTime(2027, 1, 31), aCopies.Single(a => a.Subject == "Course").GetRecurrencePattern().PatternEndDate);
                }
            });
        }

        /// <summary>
        /// Builds the iCalendar text from a fixed 09:00–10:00 slot on Monday 4 January 2027 in
        /// Adelaide time, followed by sRule, with lines joined by CRLF; the stored entry that
        /// Insert returns is not kept.
        /// </summary>
        private static void fnInsertSeries(string sFeed, string sTitle, string sRule)
        {
            EventEntry oEntry = new EventEntry();
            oEntry.Title.Text = sTitle;
            oEntry.Recurrence = new Recurrence { Value = "DTSTART;TZID=Australia/Adelaide:20270104T090000\r\nDTEND;TZID=Australia/Adelaide:20270104T100000\r\n" + sRule };
            new CalendarService("test").Insert(new Uri(sFeed), oEntry);
        }

        [Fact]
        public void ContactsGoToTheFeedAndBackWithEachFieldInItsPlace()
        {
            using (OutlookHost oHost = new OutlookHost(o => o.iPromptErrors = 1))
            {
                oHost.oAddIn.iValid = 2;
                string sFeed = fnNewFeed("m8");
                // The share is kept so that its direction and local folder can be changed later in
                // the test.
                misShare oShare = oHost.fnGoogleShare(0, "Contacts", "Local to Global Only", sFeed, oHost.oLocal["Contacts"]);
                Outlook.ContactItem oItem = (Outlook.ContactItem)oHost.oLocal["Contacts"].Items.Add(Outlook.OlItemType.olContactItem);
                oItem.FileAs = "Doe, Jane";
                oItem.JobTitle = "Engineer";
                oItem.BusinessAddress = "1 Work Street";
                oItem.HomeAddress = "2 Home Street";
                oItem.OtherAddress = "3 Other Street";
                oItem.Save();
                oHost.fnClick("Sync Now");
                ContactEntry oEntry = Assert.Single(fnContacts(sFeed));
                Assert.Equal("Doe, Jane", oEntry.Title.Text);
                Assert.Equal("Engineer", oEntry.Organizations[0].Title);
                // The expected order is business, home, other, regardless of the order in which
                // the fields were set.
                Assert.Equal(new[] { "1 Work Street", "2 Home Street", "3 Other Street" }, oEntry.PostalAddresses.Select(a => a.Value));

                // Back from the feed into an empty folder.
                oHost.oLocal["Contacts"].Folders.Add("Copies", Outlook.OlItemType.olContactItem);
                Outlook.Folder oCopies = oHost.oLocal["Contacts"].Folders["Copies"];
                oShare.sLFolderId = oCopies.EntryID;
                oShare.sDirection = "Global To Local Only";
                oHost.fnClick("Sync Now");
                // The three addresses must come back into their own fields, not just as any three
                // addresses.
                Outlook.ContactItem oCopy = Assert.Single(OutlookHost.fnItems<Outlook.ContactItem>(oCopies));
                Assert.Equal("Doe, Jane", oCopy.FileAs);
                Assert.Equal("Engineer", oCopy.JobTitle);
                Assert.Equal("1 Work Street", oCopy.BusinessAddress);
                Assert.Equal("2 Home Street", oCopy.HomeAddress);
                Assert.Equal("3 Other Street", oCopy.OtherAddress);

                // The copy is newer than the entry and the same: the next pass changes nothing.
                oShare.sDirection = "Local to Global Only";
                // As in the empty-fields test, the log is emptied so that only the next pass's
                // messages are checked.
                System.IO.File.WriteAllText(OutlookHost.sLogFile, "");
                oHost.fnClick("Sync Now");
                Assert.Contains("No Differences Found!", oHost.Log);
                Assert.Equal(oEntry.Updated, Assert.Single(fnContacts(sFeed)).Updated);

                // A change to the other address alone is seen.
                oCopy.OtherAddress = "4 Other Street";
                oCopy.Save();
                oHost.fnClick("Sync Now");
                // Index 2 is the third address, the other address.
                Assert.Equal("4 Other Street", Assert.Single(fnContacts(sFeed)).PostalAddresses[2].Value);
            }
        }
    }
}
