using System;
using System.Linq;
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
        private static string fnNewFeed(string sKind)
        {
            return "https://www.google.com/" + sKind + "/feeds/" + Guid.NewGuid().ToString("N") + "/private/full";
        }

        private static EventEntry[] fnEvents(string sFeed)
        {
            EventQuery oQuery = new EventQuery();
            oQuery.Uri = new Uri(sFeed);
            return new CalendarService("test").Query(oQuery).Entries.Cast<EventEntry>().ToArray();
        }

        private static ContactEntry[] fnContacts(string sFeed)
        {
            ContactsQuery oQuery = new ContactsQuery();
            oQuery.Uri = new Uri(sFeed);
            return new ContactsService("test").Query(oQuery).Entries.Cast<ContactEntry>().ToArray();
        }

        [Fact]
        public void CalendarLocalToGlobalSendsTheAppointment()
        {
            using (OutlookHost oHost = new OutlookHost())
            {
                oHost.oAddIn.iValid = 2;
                string sFeed = fnNewFeed("calendar");
                oHost.fnGoogleShare(0, "Calendar", "Local to Global Only", sFeed, oHost.oLocal["Calendar"]);
                Outlook.AppointmentItem oItem = OutlookHost.fnAppointment(oHost.oLocal["Calendar"], "Planning", 1, "Room 1");
                oHost.fnClick("Sync Now");
                EventEntry oEntry = Assert.Single(fnEvents(sFeed));
                Assert.Equal("Planning", oEntry.Title.Text);
                Assert.Equal(oItem.Start, oEntry.Times[0].StartTime);
                Assert.Equal(oItem.End, oEntry.Times[0].EndTime);
                Assert.Equal("Room 1", oEntry.Locations[0].ValueString);
                Assert.Equal(oEntry.SelfUri.ToString(), OutlookHost.fnOrigEntryId(oItem));

                oItem.Location = "Room 2";
                oItem.Save();
                oHost.fnClick("Sync Now");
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
                oEntry.Times.Add(new When { StartTime = DateTime.Today.AddDays(1).AddHours(9), EndTime = DateTime.Today.AddDays(1).AddHours(10) });
                oEntry = new CalendarService("test").Insert(new Uri(sFeed), oEntry);
                oHost.fnClick("Sync Now");
                Outlook.AppointmentItem oItem = Assert.Single(OutlookHost.fnItems<Outlook.AppointmentItem>(oHost.oLocal["Calendar"]));
                Assert.Equal("Standup", oItem.Subject);
                Assert.Equal("Room 3", oItem.Location);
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
        public void ContactsGoToTheFeedAndBackWithEachFieldInItsPlace()
        {
            using (OutlookHost oHost = new OutlookHost(o => o.iPromptErrors = 1))
            {
                oHost.oAddIn.iValid = 2;
                string sFeed = fnNewFeed("m8");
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
                Assert.Equal(new[] { "1 Work Street", "2 Home Street", "3 Other Street" }, oEntry.PostalAddresses.Select(a => a.Value));

                // Back from the feed into an empty folder.
                oHost.oLocal["Contacts"].Folders.Add("Copies", Outlook.OlItemType.olContactItem);
                Outlook.Folder oCopies = oHost.oLocal["Contacts"].Folders["Copies"];
                oShare.sLFolderId = oCopies.EntryID;
                oShare.sDirection = "Global To Local Only";
                oHost.fnClick("Sync Now");
                Outlook.ContactItem oCopy = Assert.Single(OutlookHost.fnItems<Outlook.ContactItem>(oCopies));
                Assert.Equal("Doe, Jane", oCopy.FileAs);
                Assert.Equal("Engineer", oCopy.JobTitle);
                Assert.Equal("1 Work Street", oCopy.BusinessAddress);
                Assert.Equal("2 Home Street", oCopy.HomeAddress);
                Assert.Equal("3 Other Street", oCopy.OtherAddress);

                // The copy is newer than the entry and the same: the next pass changes nothing.
                oShare.sDirection = "Local to Global Only";
                System.IO.File.WriteAllText(OutlookHost.sLogFile, "");
                oHost.fnClick("Sync Now");
                Assert.Contains("No Differences Found!", oHost.Log);
                Assert.Equal(oEntry.Updated, Assert.Single(fnContacts(sFeed)).Updated);

                // A change to the other address alone is seen.
                oCopy.OtherAddress = "4 Other Street";
                oCopy.Save();
                oHost.fnClick("Sync Now");
                Assert.Equal("4 Other Street", Assert.Single(fnContacts(sFeed)).PostalAddresses[2].Value);
            }
        }
    }
}
