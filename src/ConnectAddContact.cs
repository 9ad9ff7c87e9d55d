/*
 * Copies one Outlook contact into a given folder as a new contact item, field by field and then
 * attachment by attachment, inside the partial Connect add-in class. A shared cancel flag,
 * RegInfo.iCancelSync, is checked at several points, and a nonzero value deletes the partly built
 * copy and returns false. After saving, the two items can be linked through a text user property
 * named "OrigEntryId", written either on the copy (holding the source's EntryID) or on the source
 * (holding the copy's EntryID). Exceptions are logged and turned into a false result rather than
 * rethrown.
 */
using System;
using System.Windows.Forms;
using Extensibility;
using System.IO;
using System.Timers;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Google.GData.Client;
using Google.GData.Calendar;

namespace OFSbasic
{
	public partial class Connect : Extensibility.IDTExtensibility2
	{
		/// <summary>
		/// Add ContactItem into an existing ContactFolder
		/// </summary>
		/// <returns>true/false</returns>
		private bool fnAddContactItem(Outlook.Folder oFolder, Outlook.ContactItem oItem, bool bSetLocalId, bool bUpdLocalId)
		{
			Outlook.ContactItem oContact;
			Outlook.Attachment oAttach;
			string sTempFileName;
			Outlook.UserProperty oUserProperty;
			// retVal stays false on every path except the one that reaches the end of the success
			// branch, so every early return and the catch report failure.
			bool retVal = false;
			oContact = null;
			try
			{
				// Items.Add creates the item directly in oFolder; the as cast gives null if the
				// created item is not a ContactItem, which leads to the logging branch instead of
				// the copy.
				oContact = oFolder.Items.Add(Outlook.OlItemType.olContactItem) as Outlook.ContactItem;
				if (oContact != null)
				{
					// Checked before any field is copied, so a cancel that is already pending
					// costs only the empty new item, which is deleted so no blank contact is left
					// in the folder.
					if (RegInfo.iCancelSync != 0)
					{
						oContact.Delete();
						return (retVal);
					}
					// Straight one-to-one property copy from source to new item; an exception from
					// any setter jumps to the catch at the end and the method returns false.
					oContact.Account = oItem.Account;
					oContact.Anniversary = oItem.Anniversary;
					oContact.AssistantName = oItem.AssistantName;
					oContact.AssistantTelephoneNumber = oItem.AssistantTelephoneNumber;
					oContact.BillingInformation = oItem.BillingInformation;
					oContact.Birthday = oItem.Birthday;
					oContact.Body = oItem.Body;
					oContact.Business2TelephoneNumber = oItem.Business2TelephoneNumber;
					oContact.BusinessAddress = oItem.BusinessAddress;
					oContact.BusinessAddressCity = oItem.BusinessAddressCity;
					oContact.BusinessAddressCountry = oItem.BusinessAddressCountry;
					oContact.BusinessAddressPostalCode = oItem.BusinessAddressPostalCode;
					oContact.BusinessAddressPostOfficeBox = oItem.BusinessAddressPostOfficeBox;
					oContact.BusinessAddressState = oItem.BusinessAddressState;
					oContact.BusinessAddressStreet = oItem.BusinessAddressStreet;
					oContact.BusinessCardLayoutXml = oItem.BusinessCardLayoutXml;
					oContact.BusinessFaxNumber = oItem.BusinessFaxNumber;
					oContact.BusinessHomePage = oItem.BusinessHomePage;
					oContact.BusinessTelephoneNumber = oItem.BusinessTelephoneNumber;
					oContact.CallbackTelephoneNumber = oItem.CallbackTelephoneNumber;
					oContact.CarTelephoneNumber = oItem.CarTelephoneNumber;
					oContact.Categories = oItem.Categories;
					oContact.Children = oItem.Children;
					oContact.Companies = oItem.Companies;
					oContact.CompanyMainTelephoneNumber = oItem.CompanyMainTelephoneNumber;
					oContact.CompanyName = oItem.CompanyName;
					oContact.ComputerNetworkName = oItem.ComputerNetworkName;
					oContact.CustomerID = oItem.CustomerID;
					oContact.Department = oItem.Department;
					oContact.Email1Address = oItem.Email1Address;
					oContact.Email1AddressType = oItem.Email1AddressType;
					oContact.Email1DisplayName = oItem.Email1DisplayName;
					oContact.Email2Address = oItem.Email2Address;
					oContact.Email2AddressType = oItem.Email2AddressType;
					oContact.Email2DisplayName = oItem.Email2DisplayName;
					oContact.Email3Address = oItem.Email3Address;
					oContact.Email3AddressType = oItem.Email3AddressType;
					oContact.Email3DisplayName = oItem.Email3DisplayName;
					oContact.FileAs = oItem.FileAs;
					oContact.FirstName = oItem.FirstName;
					oContact.FTPSite = oItem.FTPSite;
					oContact.FullName = oItem.FullName;
					oContact.Gender = oItem.Gender;
					oContact.GovernmentIDNumber = oItem.GovernmentIDNumber;
					oContact.Hobby = oItem.Hobby;
					oContact.Home2TelephoneNumber = oItem.Home2TelephoneNumber;
					oContact.HomeAddress = oItem.HomeAddress;
					oContact.HomeAddressCity = oItem.HomeAddressCity;
					oContact.HomeAddressCountry = oItem.HomeAddressCountry;
					oContact.HomeAddressPostalCode = oItem.HomeAddressPostalCode;
					oContact.HomeAddressPostOfficeBox = oItem.HomeAddressPostOfficeBox;
					oContact.HomeAddressState = oItem.HomeAddressState;
					oContact.HomeAddressStreet = oItem.HomeAddressStreet;
					oContact.HomeFaxNumber = oItem.HomeFaxNumber;
					oContact.HomeTelephoneNumber = oItem.HomeTelephoneNumber;
					oContact.IMAddress = oItem.IMAddress;
					oContact.Importance = oItem.Importance;
					oContact.Initials = oItem.Initials;
					oContact.InternetFreeBusyAddress = oItem.InternetFreeBusyAddress;
					oContact.ISDNNumber = oItem.ISDNNumber;
					oContact.JobTitle = oItem.JobTitle;
					oContact.Language = oItem.Language;
					oContact.LastName = oItem.LastName;
					oContact.MailingAddress = oItem.MailingAddress;
					oContact.MailingAddressCity = oItem.MailingAddressCity;
					oContact.MailingAddressCountry = oItem.MailingAddressCountry;
					oContact.MailingAddressPostalCode = oItem.MailingAddressPostalCode;
					oContact.MailingAddressPostOfficeBox = oItem.MailingAddressPostOfficeBox;
					oContact.MailingAddressState = oItem.MailingAddressState;
					oContact.MailingAddressStreet = oItem.MailingAddressStreet;
					oContact.ManagerName = oItem.ManagerName;
					oContact.MiddleName = oItem.MiddleName;
					oContact.Mileage = oItem.Mileage;
					oContact.MobileTelephoneNumber = oItem.MobileTelephoneNumber;
					oContact.NickName = oItem.NickName;
					oContact.NoAging = oItem.NoAging;
					oContact.OfficeLocation = oItem.OfficeLocation;
					oContact.OrganizationalIDNumber = oItem.OrganizationalIDNumber;
					oContact.OtherAddress = oItem.OtherAddress;
					oContact.OtherAddressCity = oItem.OtherAddressCity;
					oContact.OtherAddressCountry = oItem.OtherAddressCountry;
					oContact.OtherAddressPostalCode = oItem.OtherAddressPostalCode;
					oContact.OtherAddressPostOfficeBox = oItem.OtherAddressPostOfficeBox;
					oContact.OtherAddressState = oItem.OtherAddressState;
					oContact.OtherAddressStreet = oItem.OtherAddressStreet;
					oContact.OtherFaxNumber = oItem.OtherFaxNumber;
					oContact.OtherTelephoneNumber = oItem.OtherTelephoneNumber;
					oContact.PagerNumber = oItem.PagerNumber;
					oContact.PersonalHomePage = oItem.PersonalHomePage;
					oContact.PrimaryTelephoneNumber = oItem.PrimaryTelephoneNumber;
					oContact.Profession = oItem.Profession;
					oContact.RadioTelephoneNumber = oItem.RadioTelephoneNumber;
					oContact.ReferredBy = oItem.ReferredBy;
					oContact.SelectedMailingAddress = oItem.SelectedMailingAddress;
					oContact.Sensitivity = oItem.Sensitivity;
					oContact.Spouse = oItem.Spouse;
					oContact.Subject = oItem.Subject;
					oContact.Suffix = oItem.Suffix;
					oContact.TaskCompletedDate = oItem.TaskCompletedDate;
					oContact.TaskDueDate = oItem.TaskDueDate;
					oContact.TaskStartDate = oItem.TaskStartDate;
					oContact.TaskSubject = oItem.TaskSubject;
					oContact.TelexNumber = oItem.TelexNumber;
					oContact.Title = oItem.Title;
					oContact.ToDoTaskOrdinal = oItem.ToDoTaskOrdinal;
					oContact.TTYTDDTelephoneNumber = oItem.TTYTDDTelephoneNumber;
					oContact.User1 = oItem.User1;
					oContact.User2 = oItem.User2;
					oContact.User3 = oItem.User3;
					oContact.User4 = oItem.User4;
					oContact.UserCertificate = oItem.UserCertificate;
					oContact.WebPage = oItem.WebPage;
					oContact.YomiCompanyName = oItem.YomiCompanyName;
					oContact.YomiFirstName = oItem.YomiFirstName;
					oContact.YomiLastName = oItem.YomiLastName;
					// Second cancel check, placed after the field copy and before the attachment
					// loop, which writes to disk for each attachment.
					if (RegInfo.iCancelSync != 0)
					{
						oContact.Delete();
						return (retVal);
					}
					// Outlook collections are 1-based, so iCount runs from 1 to Count inclusive;
					// with 3 attachments it visits 1, 2 and 3. Only by-value attachments are
					// copied, and any other type is skipped.
					for (int iCount = 1; iCount < oItem.Attachments.Count + 1; iCount++)
					{
						oAttach = oItem.Attachments[iCount];
						if (oAttach.Type == Outlook.OlAttachmentType.olByValue)
						{
							// Each attachment goes through a temp file named after the
							// attachment's own file name, which is removed again right after it
							// has been added to the copy, or has failed to be.
							sTempFileName = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(oAttach.FileName);
							oAttach.SaveAsFile(sTempFileName);
							try
							{
								// System.Type.Missing leaves the position argument at its default,
								// and the source attachment's display name is carried over to the
								// copy.
								oContact.Attachments.Add(sTempFileName, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, System.Type.Missing, oAttach.DisplayName);
							}
							finally
							{
								// The finally block removes the temp file even when Add throws;
								// the exception then still reaches the outer catch.
								System.IO.File.Delete(sTempFileName);
							}
							// Breaking stops after the current attachment, and the check just
							// below then deletes the copy.
							if (RegInfo.iCancelSync != 0)
								break;
						}
						oAttach = null;
					}
					if (RegInfo.iCancelSync != 0)
					{
						oContact.Delete();
						return (retVal);
					}
					// The copy is saved before the id linking because Outlook assigns an item its
					// EntryID only when it is first saved, and the else branch reads
					// oContact.EntryID.
					oContact.Save();
					// When both flags are true only this branch runs, so bUpdLocalId matters only
					// when bSetLocalId is false.
					if (bSetLocalId == true)
					{
						// The false argument keeps the property out of the folder's field list, so
						// it is stored on this item only.
						oContact.UserProperties.Add("OrigEntryId", Outlook.OlUserPropertyType.olText, false, System.Type.Missing);
						oContact.UserProperties["OrigEntryId"].Value = oItem.EntryID;
					}
					else
					{
						if (bUpdLocalId == true)
						{
							// Find returns null when the source has no such property yet; in that
							// case it is added first, and either way it ends up holding the copy's
							// EntryID.
							oUserProperty = oItem.UserProperties.Find("OrigEntryId", System.Type.Missing);
							if (oUserProperty == null)
							{
								oItem.UserProperties.Add("OrigEntryId", Outlook.OlUserPropertyType.olText, false, System.Type.Missing);
								oItem.UserProperties["OrigEntryId"].Value = oContact.EntryID;
							}
							else
							{
								oItem.UserProperties["OrigEntryId"].Value = oContact.EntryID;
							}
							// The source is saved here because its property was changed; without
							// this the link to the copy would not persist.
							oItem.Save();
							oUserProperty = null;
						}
					}
					// The second save stores the property set on the copy in the bSetLocalId
					// branch; Close with olSave then releases the item.
					oContact.Save();
					oContact.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);
					oContact = null;
					retVal = true;
				}
				else
				{
					// Logs the source's FileAs value so the failed contact can be identified, and
					// returns false.
					RegInfo.fnWriteMessageToLogFile("Failed to Create Item for Contact=[" + oItem.FileAs + "]");
				}
			}
			catch (Exception e)
			{
				// e.ToString() includes the exception type and stack trace; errors from creating,
				// copying, attaching or saving all end here, and the method returns false.
				fnWriteMessageToLogFile("Error in AddContactItem (" + e.ToString() + ")");
			}
			return (retVal);
		}

	}
}
