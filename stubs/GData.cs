// Stand-in for Google's GData client library and for Google's calendar and contacts service,
// neither of which can be had here: the members the add-in calls, with the service kept in
// memory. The entries are shared by every service object in the process and kept by feed
// address. Insert gives an entry a SelfUri under its feed and sets Updated; Update sets it again.
// A query on a feed address returns its entries (events within StartDate..EndDate, by start
// time in the requested order) in pages linked by NextChunk; a query on an entry's SelfUri
// returns that entry alone. What a query returns is a copy: a change reaches the service only
// through Update. setUserCredentials is a plain sign-in stand-in that checks nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Google.GData.Client
{
    public enum AtomPersonType { Author, Contributor }

    [Serializable]
    public class AtomPerson
    {
        public AtomPerson(AtomPersonType type, string name) { Type = type; Name = name; }

        public AtomPersonType Type { get; set; }
        public string Name { get; set; }
    }

    [Serializable]
    public class AtomTextConstruct
    {
        public AtomTextConstruct() { Text = ""; }

        public string Text { get; set; }
    }

    [Serializable]
    public class AtomContent
    {
        public AtomContent() { Content = ""; }

        public string Content { get; set; }
    }

    [Serializable]
    public class AtomUri
    {
        private string sUri;

        public AtomUri(string uri) { sUri = uri; }

        public override string ToString() { return sUri; }
    }

    [Serializable]
    public class AtomEntry
    {
        public AtomEntry()
        {
            Title = new AtomTextConstruct();
            Summary = new AtomTextConstruct();
            Content = new AtomContent();
            Authors = new List<AtomPerson>();
        }

        public AtomTextConstruct Title { get; set; }
        public AtomTextConstruct Summary { get; set; }
        public AtomContent Content { get; set; }
        public List<AtomPerson> Authors { get; private set; }
        public AtomUri SelfUri { get; set; }
        public DateTime Updated { get; set; }

        /// <summary>Sends the entry's changes to the service.</summary>
        public AtomEntry Update() { return FeedStore.fnUpdate(this); }

        /// <summary>What the service fills in on an entry that leaves it out.</summary>
        internal virtual void fnApplyDefaults() { }
    }

    public class AtomFeed
    {
        public AtomFeed() { Entries = new List<AtomEntry>(); }

        public List<AtomEntry> Entries { get; private set; }
        public string NextChunk { get; set; }
    }

    public class FeedQuery
    {
        public Uri Uri { get; set; }

        /// <summary>Which of a feed's entries the query asks for, and in what order.</summary>
        internal virtual IEnumerable<AtomEntry> fnSelect(IEnumerable<AtomEntry> aEntries) { return aEntries; }
    }

    public class Service
    {
        public Service(string applicationName) { ApplicationName = applicationName; }

        public string ApplicationName { get; private set; }
        public string UserName { get; private set; }

        /// <summary>
        /// This stub keeps only the user name and ignores the password, whereas the library's
        /// Service keeps both as credentials for its later requests.
        /// </summary>
        public void setUserCredentials(string username, string password) { UserName = username; }

        public TEntry Insert<TEntry>(Uri feedUri, TEntry entry) where TEntry : AtomEntry
        {
            // This stub keeps the entry in a process-wide dictionary instead of posting it to the
            // feed address, so nothing leaves the process.
            return (TEntry)FeedStore.fnInsert(feedUri, entry);
        }

        internal TFeed fnQuery<TFeed>(FeedQuery oQuery) where TFeed : AtomFeed, new()
        {
            // The library sends the query over HTTP. Here FeedStore filters and pages the stored
            // entries in memory.
            return FeedStore.fnQuery<TFeed>(oQuery);
        }
    }

    /// <summary>The service's entries, by feed address.</summary>
    internal static class FeedStore
    {
        private const int iPageSize = 25;
        private static Dictionary<string, List<AtomEntry>> aFeeds = new Dictionary<string, List<AtomEntry>>();

        internal static AtomEntry fnInsert(Uri oFeedUri, AtomEntry oEntry)
        {
            lock (aFeeds)
            {
                string sFeed = fnAddress(oFeedUri);
                AtomEntry oStored = fnCopy(oEntry);
                oStored.fnApplyDefaults();
                oStored.SelfUri = new AtomUri(sFeed + "/" + Guid.NewGuid().ToString("N"));
                oStored.Updated = OFSstubs.StubClock.fnNow();
                if (!aFeeds.ContainsKey(sFeed)) { aFeeds[sFeed] = new List<AtomEntry>(); }
                aFeeds[sFeed].Add(oStored);
                return fnCopy(oStored);
            }
        }

        internal static AtomEntry fnUpdate(AtomEntry oEntry)
        {
            lock (aFeeds)
            {
                foreach (List<AtomEntry> aEntries in aFeeds.Values)
                {
                    // An entry is found by SelfUri across every feed. An address that is in no
                    // feed throws InvalidOperationException.
                    int iAt = aEntries.FindIndex(e => e.SelfUri.ToString() == Convert.ToString(oEntry.SelfUri));
                    if (iAt < 0) { continue; }
                    oEntry.Updated = OFSstubs.StubClock.fnNow();
                    aEntries[iAt] = fnCopy(oEntry);
                    return fnCopy(oEntry);
                }
                throw new InvalidOperationException("No entry at " + oEntry.SelfUri);
            }
        }

        internal static TFeed fnQuery<TFeed>(FeedQuery oQuery) where TFeed : AtomFeed, new()
        {
            lock (aFeeds)
            {
                string sAddress = fnAddress(oQuery.Uri);
                List<AtomEntry> aFound;
                if (aFeeds.ContainsKey(sAddress))
                {
                    aFound = oQuery.fnSelect(aFeeds[sAddress]).ToList();
                }
                else
                {
                    aFound = aFeeds.Values.SelectMany(a => a).Where(e => e.SelfUri.ToString() == sAddress).ToList();
                }
                string sQuery = oQuery.Uri.Query;
                // Only a query string that begins with start-index is read. For example,
                // "?start-index=26" gives entries 26 to 50 of the selection, and any other query
                // string starts at 1.
                int iStart = sQuery.StartsWith("?start-index=") ? int.Parse(sQuery.Substring(13)) : 1;
                TFeed oFeed = new TFeed();
                oFeed.Entries.AddRange(aFound.Skip(iStart - 1).Take(iPageSize).Select(fnCopy));
                if (iStart - 1 + iPageSize < aFound.Count)
                {
                    oFeed.NextChunk = sAddress + "?start-index=" + (iStart + iPageSize);
                }
                return oFeed;
            }
        }

        private static string fnAddress(Uri oUri) { return oUri.GetLeftPart(UriPartial.Path).TrimEnd('/'); }

        /// <summary>
        /// A BinaryFormatter round trip gives a deep copy. Changing a returned entry therefore
        /// leaves the stored one as it was until Update is called.
        /// </summary>
        private static AtomEntry fnCopy(AtomEntry oEntry)
        {
            using (MemoryStream oStream = new MemoryStream())
            {
                BinaryFormatter oFormatter = new BinaryFormatter();
                oFormatter.Serialize(oStream, oEntry);
                oStream.Position = 0;
                return (AtomEntry)oFormatter.Deserialize(oStream);
            }
        }
    }
}

namespace Google.GData.Extensions
{
    [Serializable]
    public class Where
    {
        public string ValueString { get; set; }
    }

    [Serializable]
    public class When
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    [Serializable]
    public class Reminder
    {
        public enum ReminderMethod { unspecified, alert, email, sms }

        public ReminderMethod Method { get; set; }
        public int Minutes { get; set; }
    }

    [Serializable]
    public class Recurrence
    {
        public string Value { get; set; }
    }

    [Serializable]
    public class Organization
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public bool Primary { get; set; }
        public string Rel { get; set; }
    }

    [Serializable]
    public class EMail
    {
        public string Address { get; set; }
        public bool Primary { get; set; }
        public string Rel { get; set; }
    }

    [Serializable]
    public class PostalAddress
    {
        public string Value { get; set; }
        public bool Primary { get; set; }
        public string Rel { get; set; }
    }

    [Serializable]
    public class PhoneNumber
    {
        public string Value { get; set; }
        public bool Primary { get; set; }
        public string Rel { get; set; }
    }
}

namespace Google.GData.Calendar
{
    using Google.GData.Client;
    using Google.GData.Extensions;

    public enum CalendarSortOrder { ascending, descending }

    public class CalendarService : Service
    {
        public CalendarService(string applicationName) : base(applicationName) { }

        public EventFeed Query(EventQuery feedQuery) { return fnQuery<EventFeed>(feedQuery); }
    }

    public class EventQuery : FeedQuery
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public CalendarSortOrder SortOrder { get; set; }

        /// <summary>Events that overlap StartDate..EndDate (a series always), by start time.</summary>
        internal override IEnumerable<AtomEntry> fnSelect(IEnumerable<AtomEntry> aEntries)
        {
            IEnumerable<EventEntry> aEvents = aEntries.Cast<EventEntry>().Where(e => e.Times.Count == 0 ||
                ((EndDate == default(DateTime) || e.Times[0].StartTime < EndDate) &&
                 (StartDate == default(DateTime) || e.Times[0].EndTime > StartDate)));
            Func<EventEntry, DateTime> fnStart = e => e.Times.Count > 0 ? e.Times[0].StartTime : DateTime.MinValue;
            return SortOrder == CalendarSortOrder.descending ? aEvents.OrderByDescending(fnStart) : aEvents.OrderBy(fnStart);
        }
    }

    public class EventFeed : AtomFeed { }

    [Serializable]
    public class EventEntry : AtomEntry
    {
        [Serializable]
        public class EventStatus
        {
            public string Value { get; set; }
        }

        [Serializable]
        public class Visibility
        {
            public string Value { get; set; }
        }

        public EventEntry()
        {
            Locations = new List<Where>();
            Times = new List<When>();
            Reminders = new List<Reminder>();
        }

        public EventStatus Status { get; set; }
        public Visibility EventVisibility { get; set; }
        public List<Where> Locations { get; private set; }
        public List<When> Times { get; private set; }
        public List<Reminder> Reminders { get; private set; }
        public Recurrence Recurrence { get; set; }

        /// <summary>The service's own choice for an event that names none: confirmed, default visibility.</summary>
        internal override void fnApplyDefaults()
        {
            if (Status == null) { Status = new EventStatus { Value = "http://schemas.google.com/g/2005#event.confirmed" }; }
            if (EventVisibility == null) { EventVisibility = new Visibility { Value = "http://schemas.google.com/g/2005#event.default" }; }
        }
    }
}

namespace Google.GData.Contacts
{
    using Google.GData.Client;
    using Google.GData.Extensions;

    public class ContactsService : Service
    {
        public ContactsService(string applicationName) : base(applicationName) { }

        public ContactsFeed Query(ContactsQuery feedQuery) { return fnQuery<ContactsFeed>(feedQuery); }
    }

    public class ContactsQuery : FeedQuery { }

    public class ContactsFeed : AtomFeed { }

    [Serializable]
    public class ContactEntry : AtomEntry
    {
        public ContactEntry()
        {
            Organizations = new List<Organization>();
            Emails = new List<EMail>();
            PostalAddresses = new List<PostalAddress>();
            Phonenumbers = new List<PhoneNumber>();
        }

        public List<Organization> Organizations { get; private set; }
        public List<EMail> Emails { get; private set; }
        public List<PostalAddress> PostalAddresses { get; private set; }
        public List<PhoneNumber> Phonenumbers { get; private set; }
    }
}
