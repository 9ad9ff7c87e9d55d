// Stand-in for Outlook, the host program (Microsoft.Office.Interop.Outlook), which is not
// rebuilt here: a plain in-memory object model with only the members the add-in calls.
// Stores hold folders, folders hold items. An item joins its folder and gets an EntryID when
// it is first saved; Save sets LastModificationTime; Close with olDiscard drops what was changed
// since the last save. Find and Restrict evaluate the filter strings the add-in writes. Store and
// folder ids are made from their names and paths, so they are the same from run to run.
// NameSpace.AddStore and Folders.Add(name, item type) are how a host sets up the stores.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using OfficeCore = Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Items keep a clone of their last saved state so that a discard can restore it, and filters
    /// and sorts read properties by name through reflection. Most properties are plain stored
    /// values, without the links Outlook keeps between them; the differences that matter are noted
    /// on the members.
    /// </summary>
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3 }

    public enum OlExchangeStoreType { olPrimaryExchangeMailbox = 0, olExchangeMailbox = 1, olExchangePublicFolder = 2, olNotExchange = 3 }

    public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1 }

    public enum OlUserPropertyType { olText = 1 }

    public enum OlAttachmentType { olByValue = 1 }

    public enum OlBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3 }

    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }

    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1 }

    public enum OlGender { olUnspecified = 0, olFemale = 1, olMale = 2 }

    public enum OlMailingAddress { olNone = 0, olHome = 1, olBusiness = 2, olOther = 3 }

    public enum OlTaskStatus { olTaskNotStarted = 0, olTaskInProgress = 1, olTaskComplete = 2 }

    public enum OlRecurrenceType { olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3, olRecursYearly = 5, olRecursYearNth = 6 }

    [Flags]
    public enum OlDaysOfWeek { olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64 }

    public delegate void ExplorerEvents_10_CloseEventHandler();

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public class Application
    {
        private ExplorerClass oExplorer = new ExplorerClass();
        private Inspectors oInspectors = new Inspectors();
        private NameSpace oSession;

        public Application() { oSession = new NameSpace(this); }

        public NameSpace Session { get { return oSession; } }
        public Inspectors Inspectors { get { return oInspectors; } }

        /// <summary>
        /// Always the same explorer and never null, where Outlook returns null when no explorer
        /// window is open.
        /// </summary>
        public Explorer ActiveExplorer() { return oExplorer; }
    }

    public class NameSpace
    {
        private Application oApplication;
        private Stores oStores = new Stores();
        private Folders oFolders = new Folders(null);

        internal NameSpace(Application oApp) { oApplication = oApp; }

        public Stores Stores { get { return oStores; } }

        /// <summary>The top folder of every store, named as the store is.</summary>
        public Folders Folders { get { return oFolders; } }

        /// <summary>Host set-up, not an Outlook member: adds a store with an empty top folder.</summary>
        public Store AddStore(string DisplayName, OlExchangeStoreType ExchangeStoreType)
        {
            Store oStore = new Store(DisplayName, ExchangeStoreType);
            oStores.aStores.Add(oStore);
            oFolders.aFolders.Add(oStore.GetRootFolder());
            return oStore;
        }

        public Folder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
        {
            foreach (Folder oFolder in fnAllFolders(EntryIDStore))
            {
                if (oFolder.EntryID == EntryIDFolder) { return oFolder; }
            }
            throw new COMException("The folder " + EntryIDFolder + " could not be found.");
        }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore)
        {
            foreach (Folder oFolder in fnAllFolders(EntryIDStore))
            {
                foreach (ItemBase oItem in oFolder.aItems)
                {
                    if (oItem.EntryID == EntryIDItem) { return oItem; }
                }
            }
            throw new COMException("The item " + EntryIDItem + " could not be found.");
        }

        /// <summary>The folder the user picks: the one the explorer is showing.</summary>
        public Folder PickFolder() { return oApplication.ActiveExplorer().CurrentFolder; }

        private IEnumerable<Folder> fnAllFolders(object oStoreId)
        {
            foreach (Store oStore in oStores.aStores)
            {
                if (oStoreId is string && (string)oStoreId != oStore.StoreID) { continue; }
                foreach (Folder oFolder in oStore.GetRootFolder().fnSelfAndBelow()) { yield return oFolder; }
            }
        }

        internal static string fnIdFromText(string sText)
        {
            using (MD5 oMd5 = MD5.Create())
            {
                return BitConverter.ToString(oMd5.ComputeHash(Encoding.UTF8.GetBytes(sText))).Replace("-", "");
            }
        }
    }

    public class Stores : IEnumerable
    {
        internal List<Store> aStores = new List<Store>();

        public int Count { get { return aStores.Count; } }

        public IEnumerator GetEnumerator() { return aStores.ToArray().GetEnumerator(); }
    }

    public class Store
    {
        private Folder oRoot;

        internal Store(string sDisplayName, OlExchangeStoreType eType)
        {
            DisplayName = sDisplayName;
            ExchangeStoreType = eType;
            StoreID = NameSpace.fnIdFromText("store:" + sDisplayName);
            oRoot = new Folder(this, null, sDisplayName, OlItemType.olMailItem);
        }

        public string DisplayName { get; private set; }
        public string StoreID { get; private set; }
        public OlExchangeStoreType ExchangeStoreType { get; private set; }

        public Folder GetRootFolder() { return oRoot; }
    }

    public class Folder
    {
        private Store oStore;
        private Folders oFolders;
        internal List<ItemBase> aItems = new List<ItemBase>();

        internal Folder(Store oParentStore, Folder oParent, string sName, OlItemType eType)
        {
            oStore = oParentStore;
            oFolders = new Folders(this);
            Name = sName;
            DefaultItemType = eType;
            FolderPath = (oParent == null ? "\\\\" : oParent.FolderPath + "\\") + sName;
            EntryID = NameSpace.fnIdFromText("folder:" + FolderPath);
        }

        public string Name { get; private set; }
        public string EntryID { get; private set; }
        public string FolderPath { get; private set; }
        public OlItemType DefaultItemType { get; private set; }
        public string StoreID { get { return oStore.StoreID; } }
        public Folders Folders { get { return oFolders; } }

        /// <summary>The folder's saved items, as they stand now.</summary>
        public Items Items { get { return new Items(this, aItems); } }

        internal Store Store { get { return oStore; } }

        internal IEnumerable<Folder> fnSelfAndBelow()
        {
            yield return this;
            foreach (Folder oChild in oFolders.aFolders)
            {
                foreach (Folder oFolder in oChild.fnSelfAndBelow()) { yield return oFolder; }
            }
        }
    }

    public class Folders : IEnumerable
    {
        private Folder oParent;
        internal List<Folder> aFolders = new List<Folder>();

        internal Folders(Folder oOwner) { oParent = oOwner; }

        public int Count { get { return aFolders.Count; } }

        /// <summary>A folder by its name, or by its place counted from 1.</summary>
        public Folder this[object Index]
        {
            get
            {
                Folder oFolder = Index is int ? aFolders.ElementAtOrDefault((int)Index - 1) : aFolders.Find(f => f.Name == Convert.ToString(Index));
                if (oFolder == null) { throw new COMException("The folder " + Index + " could not be found."); }
                return oFolder;
            }
        }

        /// <summary>Adds a subfolder that holds items of the given type.</summary>
        public Folder Add(string Name, OlItemType Type)
        {
            Folder oFolder = new Folder(oParent.Store, oParent, Name, Type);
            aFolders.Add(oFolder);
            return oFolder;
        }

        public IEnumerator GetEnumerator() { return aFolders.ToArray().GetEnumerator(); }
    }

    public class Items : IEnumerable
    {
        private Folder oFolder;
        private List<ItemBase> aList;
        private static readonly Regex oCondition = new Regex(@"^\s*\[([^\]]+)\]\s*(<>|<=|>=|=|<|>)\s*'([^']*)'\s*$");

        /// <summary>
        /// The list is copied once, so items saved or deleted afterwards do not show in this
        /// collection, where Outlook's Items follows the folder's contents.
        /// </summary>
        internal Items(Folder oOwner, IEnumerable<ItemBase> aItems) { oFolder = oOwner; aList = aItems.ToList(); }

        public int Count { get { return aList.Count; } }
        /// <summary>
        /// Only stored: enumeration, Find and Restrict never expand a recurring appointment into
        /// its occurrences, which Outlook does when this is true and the items are sorted by Start.
        /// </summary>
        public bool IncludeRecurrences { get; set; }

        /// <summary>A new, unsaved item that joins this folder when it is saved.</summary>
        public object Add(object Type)
        {
            ItemBase oItem;
            switch ((OlItemType)Convert.ToInt32(Type))
            {
                case OlItemType.olAppointmentItem: oItem = new AppointmentItem(); break;
                case OlItemType.olContactItem: oItem = new ContactItem(); break;
                case OlItemType.olTaskItem: oItem = new TaskItem(); break;
                default: oItem = new MailItem(); break;
            }
            oItem.oFolder = oFolder;
            return oItem;
        }

        public object Find(string Filter) { return aList.FirstOrDefault(oItem => fnMatches(oItem, Filter)); }

        public Items Restrict(string Filter) { return new Items(oFolder, aList.Where(oItem => fnMatches(oItem, Filter))); }

        public void Sort(string Property, object Descending = null)
        {
            string sName = Property.Trim().Trim('[', ']');
            Func<ItemBase, object> fnKey = oItem => { object oValue; oItem.fnTryGetValue(sName, out oValue); return oValue; };
            aList = (Descending is bool && (bool)Descending ? aList.OrderByDescending(fnKey, Comparer<object>.Default) : aList.OrderBy(fnKey, Comparer<object>.Default)).ToList();
        }

        public IEnumerator GetEnumerator() { return aList.ToArray().GetEnumerator(); }

        /// <summary>Conditions "[Prop] op 'value'" joined by Or and And, And binding first.</summary>
        private static bool fnMatches(ItemBase oItem, string sFilter)
        {
            foreach (string sAny in Regex.Split(sFilter.Trim(), @"\s+Or\s+", RegexOptions.IgnoreCase))
            {
                if (Regex.Split(sAny, @"\s+And\s+", RegexOptions.IgnoreCase).All(sAll => fnCondition(oItem, sAll))) { return true; }
            }
            return false;
        }

        private static bool fnCondition(ItemBase oItem, string sCondition)
        {
            Match oMatch = oCondition.Match(sCondition);
            if (!oMatch.Success) { throw new COMException("Cannot parse condition " + sCondition); }
            object oValue;
            if (!oItem.fnTryGetValue(oMatch.Groups[1].Value, out oValue)) { return false; }
            string sValue = oMatch.Groups[3].Value;
            int iCompare = oValue is DateTime
                ? ((DateTime)oValue).CompareTo(DateTime.Parse(sValue, CultureInfo.CurrentCulture))
                : string.Compare(Convert.ToString(oValue, CultureInfo.CurrentCulture), sValue, StringComparison.OrdinalIgnoreCase);
            switch (oMatch.Groups[2].Value)
            {
                case "=": return iCompare == 0;
                case "<>": return iCompare != 0;
                case "<": return iCompare < 0;
                case ">": return iCompare > 0;
                case "<=": return iCompare <= 0;
                default: return iCompare >= 0;
            }
        }
    }

    /// <summary>
    /// What the stand-in's items share: identity, saving, user properties and attachments.
    /// </summary>
    public abstract class ItemBase
    {
        internal Folder oFolder;
        private ItemBase oSaved;
        private UserProperties oUserProperties = new UserProperties();
        private Attachments oAttachments = new Attachments();

        public string EntryID { get; private set; }
        public DateTime LastModificationTime { get; private set; }
        public UserProperties UserProperties { get { return oUserProperties; } }
        public Attachments Attachments { get { return oAttachments; } }

        public void Save()
        {
            if (oFolder != null && !oFolder.aItems.Contains(this))
            {
                EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
                oFolder.aItems.Add(this);
            }
            LastModificationTime = OFSstubs.StubClock.fnNow();
            oSaved = fnClone();
        }

        /// <summary>
        /// The item is dropped from the store outright, where Outlook moves an item that lies
        /// outside Deleted Items into that folder.
        /// </summary>
        public void Delete()
        {
            if (oFolder != null) { oFolder.aItems.Remove(this); }
        }

        /// <summary>olSave saves; olDiscard puts back what was there at the last save.</summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (SaveMode == OlInspectorClose.olSave) { Save(); return; }
            if (oSaved == null) { return; }
            ItemBase oKept = oSaved;
            ItemBase oFrom = oSaved.fnClone();
            for (Type oType = GetType(); oType != typeof(object); oType = oType.BaseType)
            {
                foreach (FieldInfo oField in oType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    oField.SetValue(this, oField.GetValue(oFrom));
                }
            }
            oSaved = oKept;
        }

        /// <summary>A saved duplicate in the same folder.</summary>
        public object Copy()
        {
            ItemBase oCopy = fnClone();
            oCopy.EntryID = null;
            oCopy.Save();
            return oCopy;
        }

        /// <summary>Moves the item to another folder, where it gets a new EntryID.</summary>
        public object Move(Folder DestFldr)
        {
            // The same object is returned, where Outlook returns a new item object for the moved
            // item.
            Delete();
            oFolder = DestFldr;
            EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            DestFldr.aItems.Add(this);
            oSaved = fnClone();
            return this;
        }

        internal virtual ItemBase fnClone()
        {
            ItemBase oCopy = (ItemBase)MemberwiseClone();
            oCopy.oUserProperties = oUserProperties.fnClone();
            oCopy.oAttachments = oAttachments.fnClone();
            oCopy.oSaved = null;
            return oCopy;
        }

        /// <summary>A built-in property by name, else a user property by name.</summary>
        internal virtual bool fnTryGetValue(string sName, out object oValue)
        {
            PropertyInfo oProperty = GetType().GetProperty(sName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (oProperty != null)
            {
                oValue = oProperty.GetValue(this, null);
                return true;
            }
            UserProperty oUserProperty = oUserProperties.Find(sName, null);
            oValue = oUserProperty == null ? null : oUserProperty.Value;
            return oUserProperty != null;
        }
    }

    public class TimeZone
    {
        public string ID { get { return TimeZoneInfo.Local.Id; } }
    }

    public class AppointmentItem : ItemBase
    {
        private DateTime dtStart;
        private DateTime dtEnd;
        private RecurrencePattern oPattern;

        public bool AllDayEvent { get; set; }
        public string BillingInformation { get; set; }
        public string Body { get; set; }
        public OlBusyStatus BusyStatus { get; set; }
        public string Categories { get; set; }
        public string Companies { get; set; }
        public bool ConferenceServerAllowExternal { get; set; }
        public string ConferenceServerPassword { get; set; }
        public bool ForceUpdateToAllAttendees { get; set; }
        public OlImportance Importance { get; set; }
        public int InternetCodepage { get; set; }
        public bool IsOnlineMeeting { get; set; }
        public string Location { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public string Mileage { get; set; }
        public string NetShowURL { get; set; }
        public bool NoAging { get; set; }
        public string OptionalAttendees { get; set; }
        public string Organizer { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public bool ReminderOverrideDefault { get; set; }
        public bool ReminderPlaySound { get; set; }
        public bool ReminderSet { get; set; }
        public string ReminderSoundFile { get; set; }
        public DateTime ReplyTime { get; set; }
        public string RequiredAttendees { get; set; }
        public string Resources { get; set; }
        public bool ResponseRequested { get; set; }
        public OlSensitivity Sensitivity { get; set; }
        public string Subject { get; set; }

        /// <summary>Moving the start keeps the duration, as in Outlook.</summary>
        public DateTime Start
        {
            get { return dtStart; }
            set { dtEnd = value + (dtEnd - dtStart); dtStart = value; }
        }
        public DateTime End { get { return dtEnd; } set { dtEnd = value; } }
        public int Duration
        {
            get { return (int)(dtEnd - dtStart).TotalMinutes; }
            set { dtEnd = dtStart.AddMinutes(value); }
        }
        public DateTime StartUTC { get { return dtStart.ToUniversalTime(); } }
        public DateTime EndUTC { get { return dtEnd.ToUniversalTime(); } }
        /// <summary>
        /// Each read gives a fresh object for the machine's zone, and it cannot be set, so StartUTC
        /// and EndUTC always convert through the local zone, where Outlook lets a zone be assigned
        /// and converts through that.
        /// </summary>
        public TimeZone StartTimeZone { get { return new TimeZone(); } }
        public TimeZone EndTimeZone { get { return new TimeZone(); } }
        public bool IsRecurring { get { return oPattern != null; } }

        /// <summary>The item's pattern; asking for it makes the item recur, as in Outlook.</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (oPattern == null) { oPattern = new RecurrencePattern(); }
            return oPattern;
        }

        internal override ItemBase fnClone()
        {
            AppointmentItem oCopy = (AppointmentItem)base.fnClone();
            oCopy.oPattern = oPattern == null ? null : oPattern.fnClone();
            return oCopy;
        }

        /// <summary>[Recurrence] reads '(none)' for an item that does not recur.</summary>
        internal override bool fnTryGetValue(string sName, out object oValue)
        {
            if (string.Equals(sName, "Recurrence", StringComparison.OrdinalIgnoreCase))
            {
                oValue = oPattern == null ? "(none)" : oPattern.RecurrenceType.ToString();
                return true;
            }
            return base.fnTryGetValue(sName, out oValue);
        }
    }

    public class RecurrencePattern
    {
        /// <summary>
        /// Only type, end date and interval are filled here: the day mask stays empty and the start
        /// date and times stay DateTime.MinValue, where Outlook fills them from the appointment's
        /// Start and End.
        /// </summary>
        public RecurrencePattern()
        {
            RecurrenceType = OlRecurrenceType.olRecursWeekly;
            PatternEndDate = new DateTime(4500, 12, 31);
            Interval = 1;
        }

        public OlRecurrenceType RecurrenceType { get; set; }
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int Interval { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public int Instance { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime PatternEndDate { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        internal RecurrencePattern fnClone() { return (RecurrencePattern)MemberwiseClone(); }
    }

    public class ContactItem : ItemBase
    {
        public string Account { get; set; }
        /// <summary>
        /// Unset date properties here and on TaskItem read DateTime.MinValue, where Outlook reports
        /// a far-future placeholder date for an empty date field.
        /// </summary>
        public DateTime Anniversary { get; set; }
        public string AssistantName { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string BillingInformation { get; set; }
        public DateTime Birthday { get; set; }
        public string Body { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressPostOfficeBox { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessCardLayoutXml { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string BusinessHomePage { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string Categories { get; set; }
        public string Children { get; set; }
        public string Companies { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string ComputerNetworkName { get; set; }
        public string CustomerID { get; set; }
        public string Department { get; set; }
        public string Email1Address { get; set; }
        public string Email1AddressType { get; set; }
        public string Email1DisplayName { get; set; }
        public string Email2Address { get; set; }
        public string Email2AddressType { get; set; }
        public string Email2DisplayName { get; set; }
        public string Email3Address { get; set; }
        public string Email3AddressType { get; set; }
        public string Email3DisplayName { get; set; }
        public string FileAs { get; set; }
        public string FirstName { get; set; }
        public string FTPSite { get; set; }
        /// <summary>
        /// Independent of the name parts here, where Outlook builds FullName from FirstName,
        /// MiddleName, LastName and Suffix and splits a FullName that is set into them.
        /// </summary>
        public string FullName { get; set; }
        public OlGender Gender { get; set; }
        public string GovernmentIDNumber { get; set; }
        public string Hobby { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressPostOfficeBox { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeFaxNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string IMAddress { get; set; }
        public OlImportance Importance { get; set; }
        public string Initials { get; set; }
        public string InternetFreeBusyAddress { get; set; }
        public string ISDNNumber { get; set; }
        public string JobTitle { get; set; }
        public string Language { get; set; }
        public string LastName { get; set; }
        public string MailingAddress { get; set; }
        public string MailingAddressCity { get; set; }
        public string MailingAddressCountry { get; set; }
        public string MailingAddressPostalCode { get; set; }
        public string MailingAddressPostOfficeBox { get; set; }
        public string MailingAddressState { get; set; }
        public string MailingAddressStreet { get; set; }
        public string ManagerName { get; set; }
        public string MiddleName { get; set; }
        public string Mileage { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string NickName { get; set; }
        public bool NoAging { get; set; }
        public string OfficeLocation { get; set; }
        public string OrganizationalIDNumber { get; set; }
        public string OtherAddress { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressCountry { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressPostOfficeBox { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherFaxNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PersonalHomePage { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string Profession { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string ReferredBy { get; set; }
        public OlMailingAddress SelectedMailingAddress { get; set; }
        public OlSensitivity Sensitivity { get; set; }
        public string Spouse { get; set; }
        public string Subject { get; set; }
        public string Suffix { get; set; }
        public DateTime TaskCompletedDate { get; set; }
        public DateTime TaskDueDate { get; set; }
        public DateTime TaskStartDate { get; set; }
        public string TaskSubject { get; set; }
        public string TelexNumber { get; set; }
        public string Title { get; set; }
        public DateTime ToDoTaskOrdinal { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
        public string User1 { get; set; }
        public string User2 { get; set; }
        public string User3 { get; set; }
        public string User4 { get; set; }
        public string UserCertificate { get; set; }
        public string WebPage { get; set; }
        public string YomiCompanyName { get; set; }
        public string YomiFirstName { get; set; }
        public string YomiLastName { get; set; }
    }

    public class TaskItem : ItemBase
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public OlTaskStatus Status { get; set; }
        public int PercentComplete { get; set; }
        public OlImportance Importance { get; set; }
        public OlSensitivity Sensitivity { get; set; }
    }

    public class MailItem : ItemBase
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public OlImportance Importance { get; set; }
        public OlSensitivity Sensitivity { get; set; }
    }

    public class UserProperties
    {
        private List<UserProperty> aProperties = new List<UserProperty>();

        public UserProperty this[object Index]
        {
            get { return Index is int ? aProperties[(int)Index - 1] : Find(Convert.ToString(Index), null); }
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserProperty oProperty = Find(Name, null);
            if (oProperty == null)
            {
                oProperty = new UserProperty { Name = Name };
                aProperties.Add(oProperty);
            }
            return oProperty;
        }

        public UserProperty Find(string Name, object Custom)
        {
            return aProperties.Find(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        internal UserProperties fnClone()
        {
            UserProperties oCopy = new UserProperties();
            oCopy.aProperties = aProperties.Select(p => new UserProperty { Name = p.Name, Value = p.Value }).ToList();
            return oCopy;
        }
    }

    public class UserProperty
    {
        public string Name { get; internal set; }
        public object Value { get; set; }
    }

    public class Attachments
    {
        private List<Attachment> aAttachments = new List<Attachment>();

        public int Count { get { return aAttachments.Count; } }

        public Attachment this[object Index] { get { return aAttachments[Convert.ToInt32(Index) - 1]; } }

        /// <summary>Takes the bytes of the file at Source; the file may go afterwards.</summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // Type and Position are ignored: every attachment is copied by value and appended, and
            // Type always reads olByValue, where Outlook can also make links and embedded items.
            string sPath = Source.ToString();
            Attachment oAttachment = new Attachment
            {
                FileName = System.IO.Path.GetFileName(sPath),
                DisplayName = DisplayName is string ? (string)DisplayName : System.IO.Path.GetFileName(sPath),
                aBytes = System.IO.File.ReadAllBytes(sPath)
            };
            aAttachments.Add(oAttachment);
            return oAttachment;
        }

        public void Remove(int Index) { aAttachments.RemoveAt(Index - 1); }

        internal Attachments fnClone()
        {
            Attachments oCopy = new Attachments();
            oCopy.aAttachments.AddRange(aAttachments);
            return oCopy;
        }
    }

    public class Attachment
    {
        internal byte[] aBytes;

        public string FileName { get; internal set; }
        public string DisplayName { get; internal set; }
        public OlAttachmentType Type { get { return OlAttachmentType.olByValue; } }

        public void SaveAsFile(string Path) { System.IO.File.WriteAllBytes(Path, aBytes); }
    }

    public class Selection
    {
        internal List<object> aItems = new List<object>();

        public int Count { get { return aItems.Count; } }

        public object this[object Index] { get { return aItems[Convert.ToInt32(Index) - 1]; } }
    }

    public interface Explorer
    {
        OfficeCore.CommandBars CommandBars { get; }
        Folder CurrentFolder { get; set; }
        Selection Selection { get; }
        void AddToSelection(object Item);
        void Close();
    }

    public class ExplorerClass : Explorer
    {
        private OfficeCore.CommandBars oCommandBars = new OfficeCore.CommandBars();
        private Folder oCurrentFolder;
        private Selection oSelection = new Selection();

        public ExplorerClass() { oCommandBars.Add("Standard", OfficeCore.MsoBarPosition.msoBarTop, false, false); }

        public event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event_Close;

        public OfficeCore.CommandBars CommandBars { get { return oCommandBars; } }
        public Selection Selection { get { return oSelection; } }

        /// <summary>Showing another folder clears the selection, as in Outlook.</summary>
        public Folder CurrentFolder
        {
            get { return oCurrentFolder; }
            set { oCurrentFolder = value; oSelection.aItems.Clear(); }
        }

        public void AddToSelection(object Item) { oSelection.aItems.Add(Item); }

        /// <summary>Closes the window: its Close handlers run.</summary>
        public void Close()
        {
            ExplorerEvents_10_CloseEventHandler oClose = ExplorerEvents_10_Event_Close;
            if (oClose != null) { oClose(); }
        }
    }

    public class Inspectors
    {
#pragma warning disable 67 // Outlook raises it when an item is opened; this stand-in opens none.
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
#pragma warning restore 67
    }

    public class Inspector
    {
        public object CurrentItem { get; set; }
    }
}

namespace OFSstubs
{
    /// <summary>One clock for Outlook's LastModificationTime and Google's Updated: never the
    /// same value twice, so of two saves the later one is always newer.</summary>
    internal static class StubClock
    {
        private static DateTime dtLast;

        internal static DateTime fnNow()
        {
            lock (typeof(StubClock))
            {
                DateTime dtNow = DateTime.Now;
                dtLast = dtNow > dtLast ? dtNow : dtLast.AddTicks(1);
                return dtLast;
            }
        }
    }
}
