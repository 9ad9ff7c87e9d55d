/*
 * Decides whether two Outlook contact items differ, by reading a long fixed list of contact
 * properties from both and then their attachments. The single method fnCompareContactItems returns
 * true as soon as any compared property or attachment file name differs. It returns false when
 * every check passes, or when the shared RegInfo.iCancelSync flag turns non-zero between checks.
 * Each property comparison is followed by a look at that flag, so a cancel request set elsewhere
 * is noticed after at most one more property read. Attachments are checked last, first by count
 * and then pairwise by file name; neither item is modified.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;



using Extensibility;
using Microsoft.Office.Interop.Outlook;
using Outlook=Microsoft.Office.Interop.Outlook;

//Google Data API libraries
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Contacts;
using Google.GData.Calendar;

using System.Xml.Serialization;

//Registry access
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;

namespace OFSbasic
{
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	public partial class Connect
	{
        #region "Contact Compare Items"

        /// <summary>
        /// ContactItem, ContactItem --> bool
        /// </summary>
        /// <param name="oItemA">ContactItem</param>
        /// <param name="oItemB">ContactItem</param>
        /// <returns></returns>
        bool fnCompareContactItems(Outlook.ContactItem oItemA, Outlook.ContactItem oItemB)
        {
            // result stays false until a check finds a difference, and every such check returns at
            // once. So whenever a cancel check runs, result is still false. Trace: if Account
            // matches and RegInfo.iCancelSync is 1, the method returns false at the first cancel
            // check without reading Anniversary.
            bool result = false;


            // Each comparison uses the C# != operator of the property's own type. For string
            // properties that is an ordinal, case-sensitive comparison of contents, so "Smith"
            // against "smith" counts as a difference. A null on one side against an empty string
            // on the other also counts as a difference.
            if (oItemA.Account != oItemB.Account)
                result = true;
            // This set-then-return pair repeats for every property below. Once any property
            // differs, no further properties are read. The order of the list therefore decides how
            // many reads a differing pair costs; a pair that differs only in YomiLastName pays for
            // every read above it.
            if (result)
                return result;
            // A non-zero RegInfo.iCancelSync ends the comparison with false, the same value an
            // identical pair produces. A caller that must tell a cancelled comparison from an
            // equal one has to inspect the flag itself after the call.
            if (RegInfo.iCancelSync != 0)
                return result;

            // Date properties such as Anniversary and Birthday are compared as whole DateTime
            // values, including the time part. Two values on the same calendar day but with
            // different times are reported as different.
            if (oItemA.Anniversary != oItemB.Anniversary)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.AssistantName != oItemB.AssistantName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.AssistantTelephoneNumber != oItemB.AssistantTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BillingInformation != oItemB.BillingInformation)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // Birthday is handled the same way as Anniversary, so any difference in the stored
            // DateTime, even one of a second, makes the items differ.
            if (oItemA.Birthday != oItemB.Birthday)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // Body is compared as its complete text, so a change in whitespace or line endings
            // alone is enough to return true. This is also one of the longer values read from both
            // items.
            if (oItemA.Body != oItemB.Body)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Business2TelephoneNumber != oItemB.Business2TelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // The combined BusinessAddress text is compared here, and then each of its parts
            // (city, country, postal code, post office box, state, street) is compared again in
            // the blocks that follow. A difference caught here returns before the part-by-part
            // checks run. Home, Mailing and Other addresses follow the same pattern further down.
            if (oItemA.BusinessAddress != oItemB.BusinessAddress)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessAddressCity != oItemB.BusinessAddressCity)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessAddressCountry != oItemB.BusinessAddressCountry)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessAddressPostalCode != oItemB.BusinessAddressPostalCode)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessAddressPostOfficeBox != oItemB.BusinessAddressPostOfficeBox)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessAddressState != oItemB.BusinessAddressState)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessAddressStreet != oItemB.BusinessAddressStreet)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // BusinessCardLayoutXml is compared as raw text. Two layouts that differ only in the
            // formatting of their XML are treated as different.
            if (oItemA.BusinessCardLayoutXml != oItemB.BusinessCardLayoutXml)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessFaxNumber != oItemB.BusinessFaxNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessHomePage != oItemB.BusinessHomePage)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.BusinessTelephoneNumber != oItemB.BusinessTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.CallbackTelephoneNumber != oItemB.CallbackTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.CarTelephoneNumber != oItemB.CarTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // Categories is compared as one string, so the same categories listed in a different
            // order count as a difference.
            if (oItemA.Categories != oItemB.Categories)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Children != oItemB.Children)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Companies != oItemB.Companies)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.CompanyMainTelephoneNumber != oItemB.CompanyMainTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // CompanyName and the Companies property checked just above are separate values. A
            // change to either one alone makes the result true.
            if (oItemA.CompanyName != oItemB.CompanyName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.ComputerNetworkName != oItemB.ComputerNetworkName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.CustomerID != oItemB.CustomerID)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Department != oItemB.Department)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // Each of the three e-mail slots is compared through its address, its address type and
            // its display name, one block each. Slots must line up by number, so the same address
            // stored in slot 1 on one item and in slot 2 on the other is a difference.
            if (oItemA.Email1Address != oItemB.Email1Address)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email1AddressType != oItemB.Email1AddressType)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email1DisplayName != oItemB.Email1DisplayName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email2Address != oItemB.Email2Address)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email2AddressType != oItemB.Email2AddressType)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email2DisplayName != oItemB.Email2DisplayName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email3Address != oItemB.Email3Address)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email3AddressType != oItemB.Email3AddressType)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Email3DisplayName != oItemB.Email3DisplayName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // FileAs, FirstName, FullName, LastName, MiddleName, Suffix and Title are all compared
            // separately. Any one of them can make the result true on its own, even when the other
            // name fields match.
            if (oItemA.FileAs != oItemB.FileAs)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.FirstName != oItemB.FirstName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.FTPSite != oItemB.FTPSite)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.FullName != oItemB.FullName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // Gender, like Importance, Sensitivity and SelectedMailingAddress further down, is an
            // enum value compared by its member. Only the chosen member matters.
            if (oItemA.Gender != oItemB.Gender)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.GovernmentIDNumber != oItemB.GovernmentIDNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Hobby != oItemB.Hobby)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Home2TelephoneNumber != oItemB.Home2TelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeAddress != oItemB.HomeAddress)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeAddressCity != oItemB.HomeAddressCity)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeAddressCountry != oItemB.HomeAddressCountry)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeAddressPostalCode != oItemB.HomeAddressPostalCode)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeAddressPostOfficeBox != oItemB.HomeAddressPostOfficeBox)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeAddressState != oItemB.HomeAddressState)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeAddressStreet != oItemB.HomeAddressStreet)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeFaxNumber != oItemB.HomeFaxNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.HomeTelephoneNumber != oItemB.HomeTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.IMAddress != oItemB.IMAddress)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // Importance is compared like the other enum properties; a contact marked with a
            // different importance level differs even if every text field matches.
            if (oItemA.Importance != oItemB.Importance)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Initials != oItemB.Initials)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.InternetFreeBusyAddress != oItemB.InternetFreeBusyAddress)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.ISDNNumber != oItemB.ISDNNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.JobTitle != oItemB.JobTitle)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Language != oItemB.Language)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.LastName != oItemB.LastName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MailingAddress != oItemB.MailingAddress)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MailingAddressCity != oItemB.MailingAddressCity)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MailingAddressCountry != oItemB.MailingAddressCountry)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MailingAddressPostalCode != oItemB.MailingAddressPostalCode)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MailingAddressPostOfficeBox != oItemB.MailingAddressPostOfficeBox)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MailingAddressState != oItemB.MailingAddressState)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MailingAddressStreet != oItemB.MailingAddressStreet)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.ManagerName != oItemB.ManagerName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MiddleName != oItemB.MiddleName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Mileage != oItemB.Mileage)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.MobileTelephoneNumber != oItemB.MobileTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.NickName != oItemB.NickName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // NoAging is a bool, so only the two flags being unequal counts as a difference.
            if (oItemA.NoAging != oItemB.NoAging)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OfficeLocation != oItemB.OfficeLocation)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OrganizationalIDNumber != oItemB.OrganizationalIDNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherAddress != oItemB.OtherAddress)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherAddressCity != oItemB.OtherAddressCity)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherAddressCountry != oItemB.OtherAddressCountry)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherAddressPostalCode != oItemB.OtherAddressPostalCode)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherAddressPostOfficeBox != oItemB.OtherAddressPostOfficeBox)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherAddressState != oItemB.OtherAddressState)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherAddressStreet != oItemB.OtherAddressStreet)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherFaxNumber != oItemB.OtherFaxNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.OtherTelephoneNumber != oItemB.OtherTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.PagerNumber != oItemB.PagerNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.PersonalHomePage != oItemB.PersonalHomePage)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.PrimaryTelephoneNumber != oItemB.PrimaryTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Profession != oItemB.Profession)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.RadioTelephoneNumber != oItemB.RadioTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.ReferredBy != oItemB.ReferredBy)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // SelectedMailingAddress records which address serves as the mailing address.
            // Switching it alone flips the result, even when all address texts are identical.
            if (oItemA.SelectedMailingAddress != oItemB.SelectedMailingAddress)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // Sensitivity differs whenever the two items carry different enum members. No ordering
            // between the levels is taken into account.
            if (oItemA.Sensitivity != oItemB.Sensitivity)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Spouse != oItemB.Spouse)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Subject != oItemB.Subject)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Suffix != oItemB.Suffix)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.TaskCompletedDate != oItemB.TaskCompletedDate)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.TaskDueDate != oItemB.TaskDueDate)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.TaskStartDate != oItemB.TaskStartDate)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.TaskSubject != oItemB.TaskSubject)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.TelexNumber != oItemB.TelexNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.Title != oItemB.Title)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.ToDoTaskOrdinal != oItemB.ToDoTaskOrdinal)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.TTYTDDTelephoneNumber != oItemB.TTYTDDTelephoneNumber)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // User1 to User4 are compared one by one, so swapping text between two of these fields
            // on one item counts as a difference.
            if (oItemA.User1 != oItemB.User1)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.User2 != oItemB.User2)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.User3 != oItemB.User3)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.User4 != oItemB.User4)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // UserCertificate is compared by its stored value through the same operator as the
            // properties above.
            if (oItemA.UserCertificate != oItemB.UserCertificate)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.WebPage != oItemB.WebPage)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.YomiCompanyName != oItemB.YomiCompanyName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            if (oItemA.YomiFirstName != oItemB.YomiFirstName)
                result = true;
            if (result)
                return result;
            if (RegInfo.iCancelSync != 0)
                return result;

            // YomiLastName is the last property compared. Properties not read anywhere in this
            // method, for example EntryID or LastModificationTime, can never make the result true,
            // so two copies of a contact with different identifiers can still compare equal.
            if (oItemA.YomiLastName != oItemB.YomiLastName)
                result = true;
            if (result)
                return result;
            // This last cancel check comes before the attachment collections are touched, so a
            // cancelled comparison never reads them.
            if (RegInfo.iCancelSync != 0)
                return result;

            // B holding more attachments than A is a difference too; the loop below walks only A's.
            if (oItemB.Attachments.Count > oItemA.Attachments.Count)
                return true;

            // Outlook collections are indexed from 1, so i runs from 1 to A's count inclusive.
            // When A has no attachments the body never runs and result stays false. Together with
            // the count check above, this means two items without attachments are equal as far as
            // attachments go.
            for (int i = 1; i < oItemA.Attachments.Count + 1; i++)
            {
                // This branch is reached only when A holds more attachments than B. Example: A has
                // 3 and B has 2, so i=1 and i=2 compare names, then i=3 exceeds B's count and the
                // method reports a difference.
                if (i > oItemB.Attachments.Count)
                {
                    result = true;
                    break;
                }

                // Both items are read at the same position, which means attachments are matched by
                // order, not by name.
                Outlook.Attachment attA = oItemA.Attachments[i];
                // Each attachment is fetched from the collection again on every pass; nothing is
                // cached between iterations.
                Outlook.Attachment attB = oItemB.Attachments[i];

                // Only FileName is compared. Two attachments with the same name but different
                // content count as equal, while a rename alone counts as a difference.
                if (attA.FileName != attB.FileName)
                    result = true;

                // This check runs after each pair, so a differing name ends the loop at once. A
                // cancel request also stops the loop, keeping whatever result holds at that point,
                // which is false if no pair has differed yet.
                if (result || RegInfo.iCancelSync != 0)
                    break;
            }
            // This return gives true when the loop found a count or name difference. It gives
            // false when every pair matched or when the loop was cancelled before any difference.
            return result;
        }

        #endregion "Contact Compare Items"
	}

}
