/*
 * Compares a Google contact entry with an Outlook contact to decide whether the online copy needs
 * an update, and creates a new online entry from an Outlook contact. Both methods share one field
 * mapping: the first organization, e-mail, postal address and phone carry the work or business
 * values, with placeholders for missing ones, while later entries carry a Rel that
 * fnGetContactFieldByRel turns back into the matching home, other, fax or mobile field. The
 * comparison checks its field groups in order and returns at the first group that shows a
 * difference. Both read shared RegInfo state: the comparison polls iCancelSync, and the add method
 * logs when iPromptErrors is 1, posts to the folder URI of the chosen share and can store the
 * created entry's self URI on the Outlook item.
 */
using System;
using Extensibility;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;

namespace OFSbasic
{
    /// <summary>
    /// The object for implementing an Add-in.
    /// </summary>
    public partial class Connect : Object, Extensibility.IDTExtensibility2
    {
        //To compare contact items and return if an update is needed
        private bool fnCompareGoogleContactItems(Google.GData.Contacts.ContactEntry oItemA, ContactItem oItemB)
        {
            // The result stays false until some field differs, and every cancel check returns
            // whatever has been found so far, so a cancel before any difference reports that no
            // update is needed.
            bool bRetVal = false;

            if (RegInfo.iCancelSync != 0)
                return bRetVal;

            // fnAddGoogleContactItem writes FileAs into Title, so an item added by it and left
            // unchanged matches here.
            if (oItemA.Title.Text != oItemB.FileAs)
                bRetVal = true;

            if (bRetVal == true)
                return bRetVal;

            // The first entry of each online list is compared with its fixed Outlook field, and
            // a null Outlook value with the placeholder the writers upload for it. The entries
            // after it are matched to Outlook fields by Rel, as fnUpdLocalGoogleContactItem reads
            // them. Entries past the last compared position are never compared, and a missing
            // entry skips its Outlook field.
            if (oItemA.Organizations.Count > 0)
            {
                Google.GData.Extensions.Organization oOrgItem1 = oItemA.Organizations[0];
                // The same placeholders as the add method are used, so a contact with no company,
                // uploaded as Name " ", compares " " with " " and counts as unchanged.
                if (oOrgItem1.Name != (oItemB.CompanyName ?? " "))
                    bRetVal = true;

                if (RegInfo.iCancelSync != 0)
                    return bRetVal;

                if (oOrgItem1.Title != (oItemB.JobTitle ?? " "))
                    bRetVal = true;

                // Once both organization fields are checked, a difference ends the comparison and
                // the later groups are skipped.
                if (bRetVal == true)
                    return bRetVal;
            }

            if (oItemA.Emails.Count > 0)
            {
                Google.GData.Extensions.EMail oEmail1 = oItemA.Emails[0];
                // Unlike the organization group, the e-mail group checks all its entries before
                // the early return below, apart from the cancel checks.
                if (oEmail1.Address != (oItemB.Email1Address ?? "unknown"))
                    bRetVal = true;

                if (RegInfo.iCancelSync != 0)
                    return bRetVal;

                if (oItemA.Emails.Count > 1)
                {
                    Google.GData.Extensions.EMail oEmail2 = oItemA.Emails[1];
                    // For example, an entry with Rel home is compared with Email2Address, and one
                    // with an unknown Rel gets its own address back and so counts as equal. If the
                    // Outlook field is null, the != comparison with the online string counts as a
                    // change.
                    if (oEmail2.Address != fnGetContactFieldByRel(oItemB, "E", oEmail2.Rel, oEmail2.Address))
                        bRetVal = true;

                    if (RegInfo.iCancelSync != 0)
                        return bRetVal;
                }
                if (oItemA.Emails.Count > 2)
                {
                    Google.GData.Extensions.EMail oEmail3 = oItemA.Emails[2];
                    if (oEmail3.Address != fnGetContactFieldByRel(oItemB, "E", oEmail3.Rel, oEmail3.Address))
                        bRetVal = true;

                    if (RegInfo.iCancelSync != 0)
                        return bRetVal;
                }
            }

            if (bRetVal == true)
                return bRetVal;

            // Position 0 is compared with BusinessAddress, 1 and 2 with HomeAddress or
            // OtherAddress by Rel.
            if (oItemA.PostalAddresses.Count > 0)
            {
                Google.GData.Extensions.PostalAddress oPostAdd1 = oItemA.PostalAddresses[0];
                // A null BusinessAddress is compared as "unknown", the value the add method
                // uploads for it.
                if (oPostAdd1.Value != (oItemB.BusinessAddress ?? "unknown"))
                    bRetVal = true;

                if (RegInfo.iCancelSync != 0)
                    return bRetVal;

                if (oItemA.PostalAddresses.Count > 1)
                {
                    Google.GData.Extensions.PostalAddress oPostAdd2 = oItemA.PostalAddresses[1];
                    if (oPostAdd2.Value != fnGetContactFieldByRel(oItemB, "A", oPostAdd2.Rel, oPostAdd2.Value))
                        bRetVal = true;

                    if (RegInfo.iCancelSync != 0)
                        return bRetVal;
                }
                if (oItemA.PostalAddresses.Count > 2)
                {
                    Google.GData.Extensions.PostalAddress oPostAdd3 = oItemA.PostalAddresses[2];
                    if (oPostAdd3.Value != fnGetContactFieldByRel(oItemB, "A", oPostAdd3.Rel, oPostAdd3.Value))
                        bRetVal = true;

                    if (RegInfo.iCancelSync != 0)
                        return bRetVal;
                }
            }

            if (bRetVal == true)
                return bRetVal;

            // Position 0 maps to the business phone, positions 1 to 3 to business fax, home
            // phone, home fax or mobile by Rel. A fifth online number is not compared.
            if (oItemA.Phonenumbers.Count > 0)
            {
                Google.GData.Extensions.PhoneNumber oPhone1 = oItemA.Phonenumbers[0];
                // A null business number is compared as "000-000-0000", as uploaded by the add
                // method.
                if (oPhone1.Value != (oItemB.BusinessTelephoneNumber ?? "000-000-0000"))
                    bRetVal = true;

                if (RegInfo.iCancelSync != 0)
                    return bRetVal;

                if (oItemA.Phonenumbers.Count > 1)
                {
                    Google.GData.Extensions.PhoneNumber oPhone2 = oItemA.Phonenumbers[1];
                    if (oPhone2.Value != fnGetContactFieldByRel(oItemB, "P", oPhone2.Rel, oPhone2.Value))
                        bRetVal = true;

                    if (RegInfo.iCancelSync != 0)
                        return bRetVal;
                }

                if (oItemA.Phonenumbers.Count > 2)
                {
                    Google.GData.Extensions.PhoneNumber oPhone3 = oItemA.Phonenumbers[2];
                    if (oPhone3.Value != fnGetContactFieldByRel(oItemB, "P", oPhone3.Rel, oPhone3.Value))
                        bRetVal = true;

                    if (RegInfo.iCancelSync != 0)
                        return bRetVal;
                }

                if (oItemA.Phonenumbers.Count > 3)
                {
                    Google.GData.Extensions.PhoneNumber oPhone4 = oItemA.Phonenumbers[3];
                    if (oPhone4.Value != fnGetContactFieldByRel(oItemB, "P", oPhone4.Rel, oPhone4.Value))
                        bRetVal = true;

                    if (RegInfo.iCancelSync != 0)
                        return bRetVal;
                }
            }

            if (bRetVal == true)
                return bRetVal;

            // This check still matters when no earlier group had entries, because then no cancel
            // check has run since the one before the organizations.
            if (RegInfo.iCancelSync != 0)
                return bRetVal;

            // The body is compared last and directly, with no placeholder for a null value.
            if (oItemA.Content.Content != oItemB.Body)
                bRetVal = true;

            return bRetVal;
        }

        // The Outlook field that fnUpdLocalGoogleContactItem fills from an online e-mail (E),
        // postal address (A) or phone number (P) after the first, chosen by its Rel. An entry of a
        // type it does not copy is not compared, so its own value comes back.
        private string fnGetContactFieldByRel(ContactItem oItem, string sKind, string sRel, string sValue)
        {
            // The one-letter kind is prefixed to the Rel so that the same Rel maps to a different
            // field per type. For example, "P" plus the mobile Rel gives MobileTelephoneNumber,
            // while "E" plus the home Rel gives Email2Address and "A" plus the home Rel gives
            // HomeAddress.
            switch (sKind + sRel)
            {
                case "Ehttp://schemas.google.com/g/2005#home": return oItem.Email2Address;
                case "Ehttp://schemas.google.com/g/2005#other": return oItem.Email3Address;
                case "Ahttp://schemas.google.com/g/2005#home": return oItem.HomeAddress;
                case "Ahttp://schemas.google.com/g/2005#other": return oItem.OtherAddress;
                case "Phttp://schemas.google.com/g/2005#work_fax": return oItem.BusinessFaxNumber;
                case "Phttp://schemas.google.com/g/2005#home": return oItem.HomeTelephoneNumber;
                case "Phttp://schemas.google.com/g/2005#home_fax": return oItem.HomeFaxNumber;
                case "Phttp://schemas.google.com/g/2005#mobile": return oItem.MobileTelephoneNumber;
                // Returning the caller's own value makes the caller's != test false, so an entry
                // with an unmapped Rel never marks the contact as changed.
                default: return sValue;
            }
        }

        //add item to gContacts
        private bool fnAddGoogleContactItem(Google.GData.Contacts.ContactsService cs, int iShareNo, ContactItem oItem, bool bSetLocalId, bool bUpdLocalId)
        { 
            // Stays false unless the whole try block finishes, so the caller gets false on any
            // exception.
            bool bRetVal = false;
            Google.GData.Contacts.ContactEntry oNewContactEntry = new Google.GData.Contacts.ContactEntry();

            if (RegInfo.iPromptErrors == 1) RegInfo.fnWriteMessageToLogFile("Start of fnAddGoogleContactItem");
            try
            {
            
                // Both Title and Summary take FileAs; the comparison reads only Title.
                oNewContactEntry.Title.Text = oItem.FileAs;
                oNewContactEntry.Summary.Text = oItem.FileAs;

                // Organization
                Google.GData.Extensions.Organization oOrg = new Google.GData.Extensions.Organization();
                // The organization is added even when company and job title are both null, with "
                // " placeholders that the comparison's ?? " " expects.
                if (oItem.CompanyName != null)
                    oOrg.Name = oItem.CompanyName;
                else
                    oOrg.Name = " ";

                // A missing job title is written as a blank title.
                if (oItem.JobTitle != null)
                    oOrg.Title = oItem.JobTitle;
                else
                    oOrg.Title = " ";
                // The organization, the first e-mail, the first address and the first phone are
                // each marked primary with the work Rel, and each is added first, as the entry at
                // position 0 that the comparison reads against the business fields.
                oOrg.Primary = true;
                oOrg.Rel = "http://schemas.google.com/g/2005#work";
                oNewContactEntry.Organizations.Add(oOrg);

                // Email
                Google.GData.Extensions.EMail oEmail1 = new Google.GData.Extensions.EMail();
                // The first e-mail is added even without an address, using "unknown", so a new
                // online entry always has at least one e-mail.
                if (oItem.Email1Address != null)
                    oEmail1.Address = oItem.Email1Address;
                else
                    oEmail1.Address = "unknown";
                oEmail1.Primary = true;
                oEmail1.Rel = "http://schemas.google.com/g/2005#work";
                oNewContactEntry.Emails.Add(oEmail1);

                // Secondary values are added only when non-empty, so an empty Outlook field
                // creates no online entry and the comparison has nothing to check at that
                // position. The Rel set here is the key fnGetContactFieldByRel uses to find this
                // field again.
                if (oItem.Email2Address != null && oItem.Email2Address.Length > 0) {
                    Google.GData.Extensions.EMail oEmail2 = new Google.GData.Extensions.EMail();
                    oEmail2.Address = oItem.Email2Address;
                    oEmail2.Rel = "http://schemas.google.com/g/2005#home";
                   oNewContactEntry.Emails.Add(oEmail2);
                }
                
                if (oItem.Email3Address != null && oItem.Email3Address.Length > 0)
                {
                    Google.GData.Extensions.EMail oEmail3 = new Google.GData.Extensions.EMail();
                    oEmail3.Address = oItem.Email3Address;
                    oEmail3.Rel = "http://schemas.google.com/g/2005#other";
                    oNewContactEntry.Emails.Add(oEmail3);
                }

                // Addresses
                Google.GData.Extensions.PostalAddress oAddress1 = new Google.GData.Extensions.PostalAddress();
                // A missing business address is uploaded as "unknown", matching the comparison's
                // placeholder.
                if (oItem.BusinessAddress != null)
                    oAddress1.Value = oItem.BusinessAddress;
                else
                    oAddress1.Value = "unknown";
                oAddress1.Primary = true;
                oAddress1.Rel = "http://schemas.google.com/g/2005#work";
                oNewContactEntry.PostalAddresses.Add(oAddress1);

                if (oItem.HomeAddress != null && oItem.HomeAddress.Length > 0)
                {
                    Google.GData.Extensions.PostalAddress oAddress2 = new Google.GData.Extensions.PostalAddress();
                    oAddress2.Value = oItem.HomeAddress;
                    oAddress2.Rel = "http://schemas.google.com/g/2005#home";
                    oNewContactEntry.PostalAddresses.Add(oAddress2);
                }

                if (oItem.OtherAddress != null && oItem.OtherAddress.Length > 0)
                {
                    Google.GData.Extensions.PostalAddress oAddress3 = new Google.GData.Extensions.PostalAddress();
                    oAddress3.Value = oItem.OtherAddress;
                    oAddress3.Rel = "http://schemas.google.com/g/2005#other";
                    oNewContactEntry.PostalAddresses.Add(oAddress3);
                }

                // Telephone numbers
                Google.GData.Extensions.PhoneNumber oPhone1 = new Google.GData.Extensions.PhoneNumber();
                // A missing business phone is uploaded as "000-000-0000", matching the
                // comparison's placeholder.
                if (oItem.BusinessTelephoneNumber != null)
                    oPhone1.Value = oItem.BusinessTelephoneNumber;
                else
                    oPhone1.Value = "000-000-0000";
                oPhone1.Primary = true;
                oPhone1.Rel = "http://schemas.google.com/g/2005#work";
                oNewContactEntry.Phonenumbers.Add(oPhone1);

                // Up to four numbers follow the business one, in the order work fax, home, home
                // fax, mobile; a contact with all five present gets a fifth entry that the
                // comparison does not read.
                if (oItem.BusinessFaxNumber != null && oItem.BusinessFaxNumber.Length > 0)
                {
                    Google.GData.Extensions.PhoneNumber oPhone2 = new Google.GData.Extensions.PhoneNumber();
                    oPhone2.Value = oItem.BusinessFaxNumber;
                    oPhone2.Rel = "http://schemas.google.com/g/2005#work_fax";
                    oNewContactEntry.Phonenumbers.Add(oPhone2);
                }

                if (oItem.HomeTelephoneNumber != null && oItem.HomeTelephoneNumber.Length > 0)
                {
                    Google.GData.Extensions.PhoneNumber oPhone3 = new Google.GData.Extensions.PhoneNumber();
                    oPhone3.Value = oItem.HomeTelephoneNumber;
                    oPhone3.Rel = "http://schemas.google.com/g/2005#home";
                    oNewContactEntry.Phonenumbers.Add(oPhone3);
                }

                if (oItem.HomeFaxNumber != null && oItem.HomeFaxNumber.Length > 0)
                {
                    Google.GData.Extensions.PhoneNumber oPhone4 = new Google.GData.Extensions.PhoneNumber();
                    oPhone4.Value = oItem.HomeFaxNumber;
                    oPhone4.Rel = "http://schemas.google.com/g/2005#home_fax";
                    oNewContactEntry.Phonenumbers.Add(oPhone4);
                }

                if (oItem.MobileTelephoneNumber != null && oItem.MobileTelephoneNumber.Length > 0)
                {
                    Google.GData.Extensions.PhoneNumber oPhone5 = new Google.GData.Extensions.PhoneNumber();
                    oPhone5.Value = oItem.MobileTelephoneNumber;
                    oPhone5.Rel = "http://schemas.google.com/g/2005#mobile";
                    oNewContactEntry.Phonenumbers.Add(oPhone5);
                }

                // The body goes into the entry content, which the comparison checks against Body
                // without a placeholder.
                oNewContactEntry.Content.Content = oItem.Body;


                if (RegInfo.iPromptErrors == 1) RegInfo.fnWriteMessageToLogFile("Adding Contact [" + oNewContactEntry.Title.Text + "]");
                // iShareNo indexes RegInfo.misShares, and that share's sGFolder must be a
                // well-formed absolute URI; a bad index or URI throws here and ends in the catch
                // below.
                Uri postUri = new Uri(RegInfo.misShares[iShareNo].sGFolder);
                if (RegInfo.iPromptErrors == 1) RegInfo.fnWriteMessageToLogFile("Using Feed [" + postUri.AbsoluteUri + "]");
                // Insert posts the entry to the feed and returns the entry as created online,
                // whose SelfUri is the identifier stored below.
                Google.GData.Contacts.ContactEntry createdEntry = cs.Insert<Google.GData.Contacts.ContactEntry>(postUri, oNewContactEntry);  

                // When requested, the online entry's self URI is kept on the Outlook contact in
                // the text user property "OrigEntryId", linking the two copies.
                if (bUpdLocalId == true)
                {
                    // Find returns null when the property does not exist yet, so it is created
                    // before its value is set; otherwise the existing value is overwritten.
                    Microsoft.Office.Interop.Outlook.UserProperty oUProp = oItem.UserProperties.Find("OrigEntryId", Type.Missing);

                    if (oUProp == null)
                    {
                        oItem.UserProperties.Add("OrigEntryId", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        oItem.UserProperties["OrigEntryId"].Value = createdEntry.SelfUri.ToString();
                    }
                    else
                        oItem.UserProperties["OrigEntryId"].Value = createdEntry.SelfUri.ToString();

                    // Saving writes the new user property back to the Outlook item; without it the
                    // link would not be persisted.
                    oItem.Save();
                    oUProp = null;
                }

                oNewContactEntry = null;
                createdEntry = null;
                postUri = null;
                // Reached only after the insert and any identifier write succeeded.
                bRetVal = true;

            }
            catch (System.Exception e)
            {
                // Any exception, from building, posting or saving, is logged and the method
                // returns false. If the failure comes after Insert, the online entry already
                // exists even though false is returned.
                fnWriteMessageToLogFile("Error in AddGoogleContactItem (" + e.ToString() + ")");
            }

            if (RegInfo.iPromptErrors == 1) RegInfo.fnWriteMessageToLogFile("End of fnAddGoogleContactItem");
            return bRetVal;
        }
    }
}
