/*
 * Copies every field and by-value attachment of one Outlook contact onto another, and runs
 * bounded, resumable passes that mirror tasks and e-mails between a share's global Exchange folder
 * and its local folder. Four thin entry points clear RegInfo.iCancelSync and hand a direction flag
 * to fnSyncExchCopiedItems. That routine reads the folder IDs and saved offsets from
 * RegInfo.misShares[iShareNo] and pairs items through an OrigEntryId user property. It then copies
 * or replaces items with fnAddCopiedItem, decides differences with the fnCompareCopiedItems
 * overloads, and writes the new offset back. RegInfo.iCancelSync is polled throughout, and
 * RegInfo.iPromptErrors gates most logging.
 */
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
        /// Overwrites the contact oItemM with every listed field of oItem and swaps its attachments
        /// for oItem's by-value attachments. It returns true only when no cancel was seen and
        /// oItemM was saved. On a cancel, oItemM is closed with its changes discarded.
        /// </summary>
        private Boolean fnUpdContactItem(Outlook.ContactItem oItemM, Outlook.ContactItem oItem)
        {
            Boolean bRet = false;
            Outlook.Attachment oAttachment;
            int lAttCount;
            int i;
            // The count is taken once before the loop. Attachments are 1-based and shift down
            // after each removal, so removing index 1 that many times empties the collection: with
            // 3 attachments, index 1 is removed three times.
            lAttCount = oItemM.Attachments.Count;
            for (i = 1; i < (lAttCount + 1); i++)
            {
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
            // A cancel after the field copy discards all of oItemM's changes. This early return
            // leaves oItem open, unlike the normal end of the method.
            if (RegInfo.iCancelSync != 0)
            {
                oItemM.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                return bRet;
            }
            // The bound re-reads oItem.Attachments.Count on each step and walks 1-based indexes.
            // Attachments that are not by value, such as links or embedded items, are passed over
            // without being copied.
            for (i = 1; i < (oItem.Attachments.Count + 1); i++)
            {
                oAttachment = oItem.Attachments[i] as Outlook.Attachment;
                if (oAttachment.Type == Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue)
                {
                    string TempFileName;
                    // The temp path is built from the attachment's file name alone. Each file is
                    // added and then deleted before the next one is saved, so two attachments with
                    // the same name reuse the path in turn.
                    TempFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(oAttachment.FileName));
                    oAttachment.SaveAsFile(TempFileName);
                    oItemM.Attachments.Add(TempFileName, Outlook.OlAttachmentType.olByValue, System.Reflection.Missing.Value, oAttachment.DisplayName);
                    System.IO.File.Delete(TempFileName);
                    // A cancel between attachments stops copying. The branch below then discards
                    // the partly rebuilt contact instead of saving it.
                    if (RegInfo.iCancelSync != 0)
                    {
                        break;
                    }
                }
                oAttachment = null;
            }
            if (RegInfo.iCancelSync == 0)
            {
                // The item is saved before the inspector close. bRet becomes true only on this
                // path.
                oItemM.Save();
                bRet = true;
                oItemM.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);
            }
            else
            {
                oItemM.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
            }
            oItemM = null;
            // The source contact is closed with olSave both when the copy succeeded and when it
            // was discarded after a cancel in the attachment loop.
            oItem.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);
            return bRet;
        }

        /// <summary>
        /// Each task and e-mail sync routine clears the cancel flag and runs one pass of
        /// fnSyncExchCopiedItems for share iShareNo. Errors are logged and never thrown to the
        /// caller.
        /// </summary>
        private void SyncExchGlobalToLocalTasks(int iShareNo)
        {
            try
            {
                // Clearing the flag first lets a cancel from an earlier run not stop this pass at
                // its first check.
                RegInfo.iCancelSync = 0;
                fnSyncExchCopiedItems(iShareNo, true, "SyncExchGlobalToLocalTasks");
            }
            catch (Exception e)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchGlobalToLocalTasks (" + e.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Same as the global-to-local task routine, from the local folder to the shared store.
        /// Errors are logged only when iPromptErrors is 1.
        /// </summary>
        private void SyncExchLocalToGlobalTasks(int iShareNo)
        {
            try
            {
                RegInfo.iCancelSync = 0;
                fnSyncExchCopiedItems(iShareNo, false, "SyncExchLocalToGlobalTasks");
            }
            catch (Exception e)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchLocalToGlobalTasks (" + e.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Global-to-local pass for an e-mail share. It mirrors the task routine above, and only
        /// the routine name passed for logging differs.
        /// </summary>
        private void SyncExchGlobalToLocalEmails(int iShareNo)
        {
            try
            {
                RegInfo.iCancelSync = 0;
                fnSyncExchCopiedItems(iShareNo, true, "SyncExchGlobalToLocalEmails");
            }
            catch (Exception e)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchGlobalToLocalEmails (" + e.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Local-to-global pass for an e-mail share. false selects the local folder as source, and
        /// the offset is kept in iLastGSyncNo.
        /// </summary>
        private void SyncExchLocalToGlobalEmails(int iShareNo)
        {
            try
            {
                RegInfo.iCancelSync = 0;
                fnSyncExchCopiedItems(iShareNo, false, "SyncExchLocalToGlobalEmails");
            }
            catch (Exception e)
            {
                if (RegInfo.iPromptErrors == 1)
                {
                    fnWriteMessageToLogFile("Error in SyncExchLocalToGlobalEmails (" + e.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// One bounded pass of an Exchange Tasks or Email share, in the pattern of the calendar
        /// passes: ten items a pass from the direction's saved offset, private items skipped,
        /// pairing by OrigEntryId, the newer side winning. Tasks and e-mails have no field-copy
        /// helpers, so a copy is made with the item's own Copy and Move, and a newer source that
        /// differs replaces its older copy.
        /// </summary>
        private void fnSyncExchCopiedItems(int iShareNo, bool bGlobalToLocal, string sRoutine)
        {
            try
            {
                // When iValid is not 2, the pass logs and returns from inside the try. That skips
                // the GC.Collect and "End of" log at the bottom and leaves both offsets untouched.
                if (iValid != 2)
                {
                    fnWriteMessageToLogFile("Software No Longer Active!");
                    return;
                }
                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Start of " + sRoutine); }
                Outlook.NameSpace oNameSpace = _Application.Session;
                // Both folders are always resolved from the stored folder and store IDs, whichever
                // way the pass runs. A lookup that throws lands in the catch below, and then no
                // offset is saved.
                Outlook.Folder oGFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sGFolderId, RegInfo.misShares[iShareNo].sGStoreId) as Outlook.Folder;
                Outlook.Folder oLFolder = oNameSpace.GetFolderFromID(RegInfo.misShares[iShareNo].sLFolderId, RegInfo.misShares[iShareNo].sLStoreId) as Outlook.Folder;
                // oToFolder is the destination: the local folder for global-to-local, the global
                // folder otherwise.
                Outlook.Folder oToFolder = bGlobalToLocal ? oLFolder : oGFolder;
                // iLastSyncNo is the offset from global to local, iLastGSyncNo the other way.
                int iLastNo = bGlobalToLocal ? RegInfo.misShares[iShareNo].iLastSyncNo : RegInfo.misShares[iShareNo].iLastGSyncNo;
                int iCntRtn = 0;
                int iCntSkip = 0;

                // Sorting by Subject ascending gives the source items a fixed order. Without it,
                // the saved offset would not point at the same position from one pass to the next.
                Outlook.Items oItems = (bGlobalToLocal ? oGFolder : oLFolder).Items;
                oItems.Sort("[Subject]", false);
                // Items are dynamic because the folder may hold tasks or mail. The
                // fnCompareCopiedItems overload is then chosen at run time from the item type, and
                // an item of any other type makes that call throw into the catch.
                foreach (dynamic oItemS in oItems)
                {
                    if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                    // Private items are skipped before iCntSkip advances, so the saved offset
                    // counts only non-private items.
                    if (oItemS.Sensitivity == Outlook.OlSensitivity.olPrivate) { continue; }
                    // Items at positions below iLastNo were handled by earlier passes. They are
                    // counted but not processed.
                    if (iCntSkip >= iLastNo) //Check to see if this has been processed
                    {
                        // This caps a pass at ten processed items. With iLastNo 20, positions 0–19
                        // are skipped, 20–29 are processed, and the loop stops on reaching
                        // position 30.
                        if (iCntRtn >= 10) { break; } //Only do ten at a time
                        // The local item of a pair holds the global item's EntryID in OrigEntryId.
                        dynamic oItemD = bGlobalToLocal
                            ? oLFolder.Items.Find("[OrigEntryId] = '" + oItemS.EntryID + "'")
                            : fnGetLinkedGlobalItem(oNameSpace, oItemS.UserProperties, oGFolder.StoreID);
                        // No partner was found, so the source is copied to the destination and the
                        // pair is linked in fnAddCopiedItem.
                        if (oItemD == null)
                        {
                            if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("Adding Item Subject=[" + oItemS.Subject + "]"); }
                            fnAddCopiedItem(oItemS, oToFolder, bGlobalToLocal);
                        }
                        else
                        {
                            if (RegInfo.iPromptErrors == 1)
                            {
                                RegInfo.fnWriteMessageToLogFile("     Match Found Subject=[" + oItemS.Subject + "]");
                                RegInfo.fnWriteMessageToLogFile("     Comparing LastModificationTime A [" + oItemS.LastModificationTime.ToString() + "] B [" + oItemD.LastModificationTime.ToString() + "]");
                            }
                            // Only a strictly newer source is applied. Equal times or a newer
                            // destination leave both items as they are.
                            if (oItemS.LastModificationTime > oItemD.LastModificationTime)
                            {
                                if (RegInfo.iCancelSync != 0) { break; } //Check for Cancel Sync
                                // When the items differ, the older partner is deleted and a fresh
                                // copy is made rather than updated in place. That copy has a new
                                // EntryID, and fnAddCopiedItem rewrites the link to match.
                                if (fnCompareCopiedItems(oItemD, oItemS) == true)
                                {
                                    oItemD.Delete();
                                    fnAddCopiedItem(oItemS, oToFolder, bGlobalToLocal);
                                }
                                else
                                {
                                    if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      No Differences Found!"); }
                                }
                            }
                            else
                            {
                                if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("      Copy Newer! Skipping this Item."); }
                            }
                        }
                        // Every processed item counts toward the batch of ten, whether it was
                        // added, replaced, or left alone.
                        iCntRtn++;
                        oItemD = null;
                    }
                    iCntSkip++;
                }
                // As in the calendar passes: a short batch starts the next pass from the top.
                iLastNo = iCntRtn < 9 ? 0 : iLastNo + iCntRtn;
                // With iLastNo 20, ten processed gives 30 and nine gives 29, while eight or fewer
                // resets to 0. A cancelled pass keeps the count it reached, so one cancelled early
                // starts again from the top.
                if (bGlobalToLocal)
                {
                    RegInfo.misShares[iShareNo].iLastSyncNo = iLastNo;
                }
                else
                {
                    RegInfo.misShares[iShareNo].iLastGSyncNo = iLastNo;
                }
                // This notes that the offset just saved reflects a cancelled pass.
                if (RegInfo.iCancelSync != 0 && RegInfo.iPromptErrors == 1)
                {
                    RegInfo.fnWriteMessageToLogFile("Processing Cancelled in " + sRoutine);
                }
                // Dropping the references to the Outlook objects lets the collection below reclaim
                // their wrappers.
                oItems = null;
                oLFolder = null;
                oGFolder = null;
            }
            catch (Exception e)
            {
                // Unlike the entry points, this catch always logs, whatever iPromptErrors is set
                // to.
                fnWriteMessageToLogFile("Error in " + sRoutine + " (" + e.ToString() + ")");
            }
            // A collection is forced after both a finished pass and a caught error, so Outlook
            // objects released during the pass do not linger.
            GC.Collect();
            if (RegInfo.iPromptErrors == 1) { RegInfo.fnWriteMessageToLogFile("End of " + sRoutine); }
        }

        /// <summary>
        /// Copies a task or e-mail into oFolder with Copy and Move, and links the pair as
        /// fnAddCalendarItem does: with bSetLocalId the copy holds the original's EntryID,
        /// otherwise the original holds the copy's.
        /// </summary>
        private void fnAddCopiedItem(dynamic oItem, Outlook.Folder oFolder, bool bSetLocalId)
        {
            // Copy makes the duplicate in the source item's folder, and Move puts it in oFolder.
            // The item returned by Move replaces the reference because the moved item's EntryID is
            // the one the link needs.
            dynamic oNewItem = oItem.Copy();
            oNewItem = oNewItem.Move(oFolder);
            // With bSetLocalId true the new copy carries the link. Otherwise the source item does,
            // which is how the local item of a pair always ends up holding the global item's
            // EntryID.
            dynamic oLinked = bSetLocalId ? oNewItem : oItem;
            // Find returns null when the property is absent. Add then creates it as text without
            // adding it to the folder's fields, so the assignment below always has a property to
            // write.
            Outlook.UserProperty oOP = oLinked.UserProperties.Find("OrigEntryId", Type.Missing);
            if (oOP == null)
            {
                oLinked.UserProperties.Add("OrigEntryId", Outlook.OlUserPropertyType.olText, false, Type.Missing);
            }
            // The stored value is the EntryID of the other item of the pair: the original's for
            // global-to-local, the new copy's for local-to-global.
            oLinked.UserProperties["OrigEntryId"].Value = bSetLocalId ? oItem.EntryID : oNewItem.EntryID;
            // Only the item holding the link is saved here, so that the OrigEntryId value
            // persists.
            oLinked.Save();
        }

        /// <summary>
        /// True when the two tasks differ in a synced field. A cancel reports no difference.
        /// </summary>
        private bool fnCompareCopiedItems(Outlook.TaskItem oItemA, Outlook.TaskItem oItemB)
        {
            // A cancel returns false, so the caller takes its "No Differences" branch and neither
            // deletes nor re-copies the item.
            if (RegInfo.iCancelSync != 0) { return false; }
            // Attachments are compared only by count. Two tasks whose attachments differ but
            // number the same are reported as having no difference.
            return oItemA.Subject != oItemB.Subject || oItemA.Body != oItemB.Body ||
                oItemA.StartDate != oItemB.StartDate || oItemA.DueDate != oItemB.DueDate ||
                oItemA.Status != oItemB.Status || oItemA.PercentComplete != oItemB.PercentComplete ||
                oItemA.Importance != oItemB.Importance || oItemA.Attachments.Count != oItemB.Attachments.Count;
        }

        /// <summary>
        /// True when the two e-mails differ in a synced field. A cancel reports no difference.
        /// </summary>
        private bool fnCompareCopiedItems(Outlook.MailItem oItemA, Outlook.MailItem oItemB)
        {
            // As with tasks, a cancel reports no difference, so a pending replace is skipped.
            if (RegInfo.iCancelSync != 0) { return false; }
            // Recipients are compared as the To and CC display strings. Attachments, as for tasks,
            // are compared only by count.
            return oItemA.Subject != oItemB.Subject || oItemA.Body != oItemB.Body ||
                oItemA.To != oItemB.To || oItemA.CC != oItemB.CC ||
                oItemA.Importance != oItemB.Importance || oItemA.Attachments.Count != oItemB.Attachments.Count;
        }
        #endregion
    }
}
