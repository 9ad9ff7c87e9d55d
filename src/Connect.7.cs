using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using Microsoft.Win32;
using System.IO;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;
using Google.GData.Client;
using Google.GData.Calendar;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Google.GData.Extensions.Location;

namespace OFSbasic
{
    /// <summary>
    ///   The object for implementing an Add-in.
    /// </summary>
    /// <seealso class='IDTExtensibility2' />
    public partial class Connect : Object, Extensibility.IDTExtensibility2
    {
        #region Sharing functions

        /// <summary>
        /// Copies every listed field and all by-value attachments from oItem onto oItemM. Returns
        /// true only when the copy finished without a cancel and oItemM was saved; any cancel
        /// closes oItemM with its changes discarded.
        /// </summary>
        private Boolean fnUpdContactItem(Outlook.ContactItem oItemM, Outlook.ContactItem oItem)
        {
            Boolean fnUpdContactItem = false;
            Outlook.Attachment oAttachment;
            int lAttCount;
            int i;
            // The count is taken once, before any removal, so the loop below runs exactly as many
            // times as there were attachments.
            lAttCount = oItemM.Attachments.Count;
            for (i = 1; i < (lAttCount + 1); i++)
            {
                // Attachments is 1-based and shifts down after each removal, so index 1 is always
                // the next one left. Example: with 3 attachments, three Remove(1) calls leave 0.
                oItemM.Attachments.Remove(1);
            }
            oItemM.Account = oItem.Account;
            oItemM.Anniversary = oItem.Anniversary;
            oItemM.AssistantName = oItem.AssistantName;
            oItemM.AssistantTelephoneNumber = oItem.AssistantTelephoneNumber;
            oItemM.BillingInformation = oItem.BillingInformation;
            oItemM.Birthday = oItem.Birthday;
            oItemM.Body = oItem.Body;
            oItemM.Business2TelephoneNumber = oItem.Business2TelephoneNumber;
            oItemM.BusinessAddress = oItem.BusinessAddress;
            oItemM.BusinessAddressCity = oItem.BusinessAddressCity;
            oItemM.BusinessAddressCountry = oItem.BusinessAddressCountry;
            oItemM.BusinessAddressPostalCode = oItem.BusinessAddressPostalCode;
            oItemM.BusinessAddressPostOfficeBox = oItem.BusinessAddressPostOfficeBox;
            oItemM.BusinessAddressState = oItem.BusinessAddressState;
            oItemM.BusinessAddressStreet = oItem.BusinessAddressStreet;
            oItemM.BusinessCardLayoutXml = oItem.BusinessCardLayoutXml;
            oItemM.BusinessFaxNumber = oItem.BusinessFaxNumber;
            oItemM.BusinessHomePage = oItem.BusinessHomePage;
            oItemM.BusinessTelephoneNumber = oItem.BusinessTelephoneNumber;
            oItemM.CallbackTelephoneNumber = oItem.CallbackTelephoneNumber;
            oItemM.CarTelephoneNumber = oItem.CarTelephoneNumber;
            oItemM.Categories = oItem.Categories;
            oItemM.Children = oItem.Children;
            oItemM.Companies = oItem.Companies;
            oItemM.CompanyMainTelephoneNumber = oItem.CompanyMainTelephoneNumber;
            oItemM.CompanyName = oItem.CompanyName;
            oItemM.ComputerNetworkName = oItem.ComputerNetworkName;
            oItemM.CustomerID = oItem.CustomerID;
            oItemM.Department = oItem.Department;
            oItemM.Email1Address = oItem.Email1Address;
            oItemM.Email1AddressType = oItem.Email1AddressType;
            oItemM.Email1DisplayName = oItem.Email1DisplayName;
            oItemM.Email2Address = oItem.Email2Address;
            oItemM.Email2AddressType = oItem.Email2AddressType;
            oItemM.Email2DisplayName = oItem.Email2DisplayName;
            oItemM.Email3Address = oItem.Email3Address;
            oItemM.Email3AddressType = oItem.Email3AddressType;
            oItemM.Email3DisplayName = oItem.Email3DisplayName;
            oItemM.FileAs = oItem.FileAs;
            oItemM.FirstName = oItem.FirstName;
            oItemM.FTPSite = oItem.FTPSite;
            oItemM.FullName = oItem.FullName;
            oItemM.Gender = oItem.Gender;
            oItemM.GovernmentIDNumber = oItem.GovernmentIDNumber;
            oItemM.Hobby = oItem.Hobby;
            oItemM.Home2TelephoneNumber = oItem.Home2TelephoneNumber;
            oItemM.HomeAddress = oItem.HomeAddress;
            oItemM.HomeAddressCity = oItem.HomeAddressCity;
            oItemM.HomeAddressCountry = oItem.HomeAddressCountry;
            oItemM.HomeAddressPostalCode = oItem.HomeAddressPostalCode;
            oItemM.HomeAddressPostOfficeBox = oItem.HomeAddressPostOfficeBox;
            oItemM.HomeAddressState = oItem.HomeAddressState;
            oItemM.HomeAddressStreet = oItem.HomeAddressStreet;
            oItemM.HomeFaxNumber = oItem.HomeFaxNumber;
            oItemM.HomeTelephoneNumber = oItem.HomeTelephoneNumber;
            oItemM.IMAddress = oItem.IMAddress;
            oItemM.Importance = oItem.Importance;
            oItemM.Initials = oItem.Initials;
            oItemM.InternetFreeBusyAddress = oItem.InternetFreeBusyAddress;
            oItemM.ISDNNumber = oItem.ISDNNumber;
            oItemM.JobTitle = oItem.JobTitle;
            oItemM.Language = oItem.Language;
            oItemM.LastName = oItem.LastName;
            oItemM.MailingAddress = oItem.MailingAddress;
            oItemM.MailingAddressCity = oItem.MailingAddressCity;
            oItemM.MailingAddressCountry = oItem.MailingAddressCountry;
            oItemM.MailingAddressPostalCode = oItem.MailingAddressPostalCode;
            oItemM.MailingAddressPostOfficeBox = oItem.MailingAddressPostOfficeBox;
            oItemM.MailingAddressState = oItem.MailingAddressState;
            oItemM.MailingAddressStreet = oItem.MailingAddressStreet;
            oItemM.ManagerName = oItem.ManagerName;
            oItemM.MiddleName = oItem.MiddleName;
            oItemM.Mileage = oItem.Mileage;
            oItemM.MobileTelephoneNumber = oItem.MobileTelephoneNumber;
            oItemM.NickName = oItem.NickName;
            oItemM.NoAging = oItem.NoAging;
            oItemM.OfficeLocation = oItem.OfficeLocation;
            oItemM.OrganizationalIDNumber = oItem.OrganizationalIDNumber;
            oItemM.OtherAddress = oItem.OtherAddress;
            oItemM.OtherAddressCity = oItem.OtherAddressCity;
            oItemM.OtherAddressCountry = oItem.OtherAddressCountry;
            oItemM.OtherAddressPostalCode = oItem.OtherAddressPostalCode;
            oItemM.OtherAddressPostOfficeBox = oItem.OtherAddressPostOfficeBox;
            oItemM.OtherAddressState = oItem.OtherAddressState;
            oItemM.OtherAddressStreet = oItem.OtherAddressStreet;
            oItemM.OtherFaxNumber = oItem.OtherFaxNumber;
            oItemM.OtherTelephoneNumber = oItem.OtherTelephoneNumber;
            oItemM.PagerNumber = oItem.PagerNumber;
            oItemM.PersonalHomePage = oItem.PersonalHomePage;
            oItemM.PrimaryTelephoneNumber = oItem.PrimaryTelephoneNumber;
            oItemM.Profession = oItem.Profession;
            oItemM.RadioTelephoneNumber = oItem.RadioTelephoneNumber;
            oItemM.ReferredBy = oItem.ReferredBy;
            oItemM.SelectedMailingAddress = oItem.SelectedMailingAddress;
            oItemM.Sensitivity = oItem.Sensitivity;
            oItemM.Spouse = oItem.Spouse;
            oItemM.Subject = oItem.Subject;
            oItemM.Suffix = oItem.Suffix;
            oItemM.TaskCompletedDate = oItem.TaskCompletedDate;
            oItemM.TaskDueDate = oItem.TaskDueDate;
            oItemM.TaskStartDate = oItem.TaskStartDate;
            oItemM.TaskSubject = oItem.TaskSubject;
            oItemM.TelexNumber = oItem.TelexNumber;
            oItemM.Title = oItem.Title;
            oItemM.ToDoTaskOrdinal = oItem.ToDoTaskOrdinal;
            oItemM.TTYTDDTelephoneNumber = oItem.TTYTDDTelephoneNumber;
            oItemM.User1 = oItem.User1;
            oItemM.User2 = oItem.User2;
            oItemM.User3 = oItem.User3;
            oItemM.User4 = oItem.User4;
            oItemM.UserCertificate = oItem.UserCertificate;
            oItemM.WebPage = oItem.WebPage;
            oItemM.YomiCompanyName = oItem.YomiCompanyName;
            oItemM.YomiFirstName = oItem.YomiFirstName;
            oItemM.YomiLastName = oItem.YomiLastName;
            // A cancel raised while the fields were copied discards them and returns false before
            // any attachment is touched.
            if (RegInfo.iCancelSync != 0)
            {
                oItemM.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                return fnUpdContactItem;
            }
            // Count is read on every pass and indexing starts at 1, as Outlook collections do.
            for (i = 1; i < (oItem.Attachments.Count + 1); i++)
            {
                oAttachment = oItem.Attachments[i] as Outlook.Attachment;
                // Only by-value attachments are carried over. Other types are not copied, so after
                // the removal above the target ends up without them.
                if (oAttachment.Type == Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue)
                {
                    string TempFileName;
                    // Only the file name is kept, so an attachment's own path never decides where
                    // the temporary copy is written. Two attachments with the same name reuse one
                    // path, which works because each file is deleted before the next pass.
                    TempFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(oAttachment.FileName));
                    oAttachment.SaveAsFile(TempFileName);
                    oItemM.Attachments.Add(TempFileName, Outlook.OlAttachmentType.olByValue, System.Reflection.Missing.Value, oAttachment.DisplayName);
                    // The temporary file is deleted only after Add has been given it.
                    System.IO.File.Delete(TempFileName);
                    // A cancel stops after the current attachment. The partial set is then
                    // discarded below, not saved.
                    if (RegInfo.iCancelSync != 0)
                    {
                        break;
                    }
                }
                oAttachment = null;
            }
            // The cancel flag is checked once more so that a cancel during the attachment loop
            // discards both the field and the attachment changes.
            if (RegInfo.iCancelSync == 0)
            {
                oItemM.Save();
                fnUpdContactItem = true;
                oItemM.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);
            }
            else
            {
                oItemM.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
            }
            oItemM = null;
            // On every path that reaches this point, the source item is closed with olSave,
            // whether oItemM was saved or discarded.
            oItem.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);
            return fnUpdContactItem;
        }

        /// <summary>
        /// Each task and e-mail sync routine only clears the cancel flag for share iShareNo. Errors
        /// are logged and never thrown to the caller.
        /// </summary>
        private void SyncExchGlobalToLocalTasks(int iShareNo)
        {
            try
            {
                // Clearing the flag first stops a cancel left over from an earlier run from ending
                // this one.
                RegInfo.iCancelSync = 0;
            }
            catch (Exception exla)
            {
                // Errors are written to the log only when iPromptErrors is exactly 1. Any other
                // value drops them silently.
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchGlobalToLocalTasks (" + exla.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Same as the global-to-local task routine: it clears the cancel flag and logs errors only
        /// when iPromptErrors is 1.
        /// </summary>
        private void SyncExchLocalToGlobalTasks(int iShareNo)
        {
            try
            {
                RegInfo.iCancelSync = 0;
            }
            catch (Exception exla)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchLocalToGlobalTasks (" + exla.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Same pattern for e-mails from the shared store to the local folder.
        /// </summary>
        private void SyncExchGlobalToLocalEmails(int iShareNo)
        {
            try
            {
                RegInfo.iCancelSync = 0;
            }
            catch (Exception exla)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchGlobalToLocalEmails (" + exla.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Same pattern for e-mails from the local folder to the shared store.
        /// </summary>
        private void SyncExchLocalToGlobalEmails(int iShareNo)
        {
            try
            {
                RegInfo.iCancelSync = 0;
            }
            catch (Exception exla)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchLocalToGlobalEmails (" + exla.ToString() + ")");
                }
            }
        }
        #endregion
    }
}
