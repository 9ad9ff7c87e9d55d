/*
 * Copies one Google contact entry onto an Outlook contact item, then resolves an Outlook folder
 * from a backslash-separated path. The copy step maps the entry's title, organization, e-mails,
 * postal addresses, phone numbers and content onto Outlook fields. Only after all fields are set
 * does it save or discard the item, depending on the shared RegInfo.iCancelSync flag. The folder
 * lookup starts from _Application.Session and walks down one path segment at a time, turning any
 * failure into null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Extensibility;
using Google.GData.Contacts;
using Google.GData.Client;
using GDataExt = Google.GData.Extensions;

namespace OFSbasic
{
    public partial class Connect : Extensibility.IDTExtensibility2
    {
        /// <summary>
        /// Returns true only when the item was saved. Outlook fields with no matching Google entry
        /// are not cleared, so they keep whatever value the item already had.
        /// </summary>
        private bool fnUpdLocalGoogleContactItem(ContactItem oItemM, ContactEntry oItem)
        {
            bool bRetVal = false;

            oItemM.FileAs = oItem.Title.Text;

            // Only the first organization is used; any further organizations are ignored.
            if (oItem.Organizations.Count > 0)
            {
                oItemM.CompanyName = oItem.Organizations[0].Name;
                oItemM.JobTitle = oItem.Organizations[0].Title;
            }

            // The first e-mail goes to Email1 whatever its Rel. Entries 1 and 2 are placed by Rel
            // instead.
            if (oItem.Emails.Count > 0)
                oItemM.Email1Address = oItem.Emails[0].Address;

            if (oItem.Emails.Count > 1)
            {
                // A home Rel fills Email2 and an other Rel fills Email3. Any other Rel, such as
                // work, is skipped. If entries 1 and 2 share a Rel, entry 2 runs later and
                // overwrites entry 1.
                switch ( oItem.Emails[1].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.Email2Address = oItem.Emails[1].Address;
                        break;
                    case "http://schemas.google.com/g/2005#other":
                        oItemM.Email3Address = oItem.Emails[1].Address;
                        break;
                }
            }

            if (oItem.Emails.Count > 2)
            {
               switch ( oItem.Emails[2].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.Email2Address = oItem.Emails[2].Address;
                        break;
                    case "http://schemas.google.com/g/2005#other":
                        oItemM.Email3Address = oItem.Emails[2].Address;
                        break;
                }
            }

            // Mirrors the e-mail scheme. Address 0 always becomes BusinessAddress, and addresses 1
            // and 2 go to Home or Other by Rel. Addresses past index 2 are never read.
            if (oItem.PostalAddresses.Count > 0)
                oItemM.BusinessAddress = oItem.PostalAddresses[0].Value;

            if (oItem.PostalAddresses.Count > 1)
            {
                switch ( oItem.PostalAddresses[1].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.HomeAddress = oItem.PostalAddresses[1].Value;
                        break;
                    case "http://schemas.google.com/g/2005#other":
                        oItemM.OtherAddress = oItem.PostalAddresses[1].Value;
                        break;
                }
            }

            if (oItem.PostalAddresses.Count > 2)
            {
                switch ( oItem.PostalAddresses[2].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.HomeAddress = oItem.PostalAddresses[2].Value;
                        break;
                    case "http://schemas.google.com/g/2005#other":
                        oItemM.OtherAddress = oItem.PostalAddresses[2].Value;
                        break;
                }
                
            }

            // Phone 0 always becomes the business number regardless of its Rel. Phones 1 to 4 are
            // placed by Rel into fax, home or mobile fields. A sixth or later number is ignored. A
            // work Rel at index 1 to 4 matches no case and is dropped.
            if (oItem.Phonenumbers.Count > 0)
            {
                oItemM.BusinessTelephoneNumber = oItem.Phonenumbers[0].Value;
            }

            if (oItem.Phonenumbers.Count > 1)
            {
                switch ( oItem.Phonenumbers[1].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#work_fax":
                        oItemM.BusinessFaxNumber = oItem.Phonenumbers[1].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.HomeTelephoneNumber = oItem.Phonenumbers[1].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home_fax":
                        oItemM.HomeFaxNumber = oItem.Phonenumbers[1].Value;
                        break;
                    case "http://schemas.google.com/g/2005#mobile":
                        oItemM.MobileTelephoneNumber = oItem.Phonenumbers[1].Value;
                        break;
                }
            }

            if (oItem.Phonenumbers.Count > 2)
            {
                switch ( oItem.Phonenumbers[2].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#work_fax":
                        oItemM.BusinessFaxNumber = oItem.Phonenumbers[2].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.HomeTelephoneNumber = oItem.Phonenumbers[2].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home_fax":
                        oItemM.HomeFaxNumber = oItem.Phonenumbers[2].Value;
                        break;
                    case "http://schemas.google.com/g/2005#mobile":
                        oItemM.MobileTelephoneNumber = oItem.Phonenumbers[2].Value;
                        break;
                }
            }

            if (oItem.Phonenumbers.Count > 3)
            {
                switch ( oItem.Phonenumbers[3].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#work_fax":
                        oItemM.BusinessFaxNumber = oItem.Phonenumbers[3].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.HomeTelephoneNumber = oItem.Phonenumbers[3].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home_fax":
                        oItemM.HomeFaxNumber = oItem.Phonenumbers[3].Value;
                        break;
                    case "http://schemas.google.com/g/2005#mobile":
                        oItemM.MobileTelephoneNumber = oItem.Phonenumbers[3].Value;
                        break;
                }
            }

            if (oItem.Phonenumbers.Count > 4)
            {
                switch ( oItem.Phonenumbers[4].Rel ) 
                {
                    case "http://schemas.google.com/g/2005#work_fax":
                        oItemM.BusinessFaxNumber = oItem.Phonenumbers[4].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home":
                        oItemM.HomeTelephoneNumber = oItem.Phonenumbers[4].Value;
                        break;
                    case "http://schemas.google.com/g/2005#home_fax":
                        oItemM.HomeFaxNumber = oItem.Phonenumbers[4].Value;
                        break;
                    case "http://schemas.google.com/g/2005#mobile":
                        oItemM.MobileTelephoneNumber = oItem.Phonenumbers[4].Value;
                        break;
                }
            }

            // The entry's content text becomes the note body.
            oItemM.Body = oItem.Content.Content;

            // The cancel flag is checked only here, after every field has been written. A cancel
            // therefore takes effect by discarding the edits rather than by stopping the mapping.
            if ( RegInfo.iCancelSync == 0 )
            {
                oItemM.Save();
                bRetVal = true;            
                // Close runs after an explicit Save, so the olSave option does not decide whether
                // the changes persist.
                oItemM.Close(OlInspectorClose.olSave);            
            }
            else
            {
                oItemM.Close(OlInspectorClose.olDiscard);            
            }
            oItemM = null;
            return bRetVal;
        }

        /// <summary>
        /// Returns null for any path that cannot be fully resolved, rather than throwing.
        /// </summary>
        private Folder fnGetExchangeFolder(string sFolder)
        {
            Folder oReturn;
            string sDelimiter;

            sDelimiter = "\\";

            try
            {
                // The literal "\\\\" is two backslash characters. For example, \\Mailbox\Inbox\Sub
                // becomes Mailbox\Inbox\Sub and then splits into the segments Mailbox, Inbox and
                // Sub. A path without the prefix is split as it stands.
                if (sFolder.StartsWith(("\\\\")))
                    sFolder = sFolder.Remove(0, 2);

                // Segment 0 names a top-level folder in the session. Each later segment names a
                // child of the folder found so far.
                Array arrFolders = sFolder.Split(sDelimiter.ToCharArray());
                //first pass
                oReturn = _Application.Session.Folders[arrFolders.GetValue(0)] as Folder;
                //deep dive
                if (oReturn != null)
                {
                    // GetUpperBound(0) is the last index, so a one-segment path skips the loop and
                    // returns the top-level folder itself.
                    for (int i = 1; i <= arrFolders.GetUpperBound(0); i++)
                    {
                        Folders oSubFolders;
                        oSubFolders = oReturn.Folders;
                        oReturn = oSubFolders[arrFolders.GetValue(i)] as Folder;
                        // A segment that does not resolve to a Folder ends the walk with null.
                        // Later segments are not tried.
                        if (oReturn == null)
                            return null;
                    }
                }
                return oReturn;
            }
            catch
            {
                // Any exception raised anywhere during the split or the walk is swallowed and
                // reported as null.
                return null;
            }
        }
    }
}
