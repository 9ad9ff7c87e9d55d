/*
 * Copies contact data in both directions between Outlook contact items and Google GData contact
 * entries. fnUpdGoogleContactItem writes an Outlook contact's name, organisation, e-mails, postal
 * addresses, phone numbers and body onto an existing Google entry and sends it with Update.
 * fnAddLocalGoogleContactItem builds a new Outlook contact in a given folder from a Google entry.
 * In both, slot 0 of each Google collection pairs with the Outlook business or first field, and
 * later slots are matched by their Rel value. Each method returns true only when every step
 * finishes; any exception is logged and turned into false.
 */
using System;
using System.Security.Cryptography;
using Extensibility;
using System.Reflection;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;
using Google.GData.Client;
using Google.GData.Calendar;
using Google.GData.Extensions;
using Google.GData.Contacts;

namespace OFSbasic
{
	/// <summary>
	/// The object for implementing an Add-in.
	/// </summary>
	public partial class Connect : Object, Extensibility.IDTExtensibility2
	{
		/// <summary>
		/// Overwrites the Google entry from the Outlook item, collection by collection, and
		/// finishes by calling oItem.Update(). Slot 0 of each collection is always rewritten. A
		/// secondary Outlook field is only copied when it is non-empty, so an empty Outlook value
		/// leaves the matching Google entry unchanged rather than clearing it.
		/// </summary>
		private bool fnUpdGoogleContactItem( Google.GData.Contacts.ContactsService cs, Google.GData.Contacts.ContactEntry oItem, Outlook.ContactItem oItemB )
		{
			// Set to true only after Update returns, so any earlier exception leaves it false.
			bool bResult = false;
			
			// Reused by every secondary block below; true means no entry with the wanted Rel was
			// found and a new one must be appended.
			bool bAssign = true;
			
			try  // Handling Results from Called Procedure
			{
				// Build the Google Item Contact Title & Summary
				oItem.Title.Text   = oItemB.FileAs;
				// Title and Summary both take FileAs, so the Outlook filing name becomes the
				// Google display text.
				oItem.Summary.Text = oItemB.FileAs;
				
				// An existing first organisation is overwritten in place; a null company or job
				// title is replaced by a single space rather than left null.
				if( oItem.Organizations.Count > 0 )
				{
					if( oItemB.CompanyName != null )
						oItem.Organizations[0].Name  = oItemB.CompanyName;
					else
						oItem.Organizations[0].Name  = " ";
					
					if( oItemB.JobTitle != null )
						oItem.Organizations[0].Title = oItemB.JobTitle;
					else
						oItem.Organizations[0].Title = " ";
				}
				else  // Add New Entry
				{
					// A new organisation copies CompanyName and JobTitle as they are, so either
					// may be null here, unlike the update branch.
					Google.GData.Extensions.Organization oOrg   = new Google.GData.Extensions.Organization();
				    oOrg.Name    = oItemB.CompanyName;
					oOrg.Title   = oItemB.JobTitle;
					oOrg.Primary = true;
					oOrg.Rel     = "http://schemas.google.com/g/2005#work";
					oItem.Organizations.Add( oOrg );
				}

				// Slot 0 always holds Email1Address; a null address is written as the literal
				// "unknown".
				if( oItem.Emails.Count > 0 )
				{
					if( oItemB.Email1Address != null )
						oItem.Emails[0].Address = oItemB.Email1Address;
					else
						oItem.Emails[0].Address = "unknown";
				}
				else  // Add New E-Mail Entry
				{
					Google.GData.Extensions.EMail oEMail = new Google.GData.Extensions.EMail();
					if( oItemB.Email1Address != null )
						oEMail.Address = oItemB.Email1Address;
					else
						oEMail.Address = "unknown";
					oEMail.Primary = true;
					oEMail.Rel     = "http://schemas.google.com/g/2005#work";
					oItem.Emails.Add( oEMail );
				}

				// Check if E-mail Email2Address Has Been Used

				if( oItemB.Email2Address != null && oItemB.Email2Address.Length > 0 )
				{
					bAssign = true;
					// The scan starts at 1, so slot 0 is never matched even if its Rel is home.
					// Example: Emails = [work, home] gives a match at t=1, the address is
					// overwritten and the loop breaks; Emails = [work] skips the loop and a new
					// home entry is appended.
					for( int t=1; t<oItem.Emails.Count; t++ )
					{
						if( oItem.Emails[t].Rel == "http://schemas.google.com/g/2005#home" )
						{
							bAssign = false;
							oItem.Emails[t].Address = oItemB.Email2Address;
							// Rel is set to the value it was just matched on, so matching is
							// unaffected.
							oItem.Emails[t].Rel     = "http://schemas.google.com/g/2005#home";
						}
						if( !bAssign )
							break;
					}
					// The appended home e-mail is not marked Primary.
					if( bAssign )
					{
						Google.GData.Extensions.EMail oEMail = new Google.GData.Extensions.EMail();
						oEMail.Address = oItemB.Email2Address;
						oEMail.Rel     = "http://schemas.google.com/g/2005#home";
						oItem.Emails.Add( oEMail );
				    }
				}
							
				// Check if E-mail Email3Address Has Been Used
				
				if( oItemB.Email3Address != null && oItemB.Email3Address.Length > 0 )
				{
					// Same scan as for Email2Address, keyed on the other Rel and fed from
					// Email3Address.
					bAssign = true;
					for( int t=1; t<oItem.Emails.Count; t++ )
					{
						if( oItem.Emails[t].Rel == "http://schemas.google.com/g/2005#other" )
						{
							bAssign = false;
							oItem.Emails[t].Address = oItemB.Email3Address;
							oItem.Emails[t].Rel     = "http://schemas.google.com/g/2005#other";
						}
						if( !bAssign )
							break;
					}
					if( bAssign )
					{
						Google.GData.Extensions.EMail oEMail = new Google.GData.Extensions.EMail();
						oEMail.Address = oItemB.Email3Address;
						oEMail.Rel     = "http://schemas.google.com/g/2005#other";
						oItem.Emails.Add( oEMail );
				    }
				}
							
				// Check if Postal Address is Applicable

				if( oItem.PostalAddresses.Count > 0 )
				{
					// Slot 0 gets BusinessAddress, or "unknown" if null; unlike the phone block,
					// the existing entry's Rel is left as it was.
					if( oItemB.BusinessAddress != null )
						oItem.PostalAddresses[0].Value = oItemB.BusinessAddress;
					else
						oItem.PostalAddresses[0].Value = "unknown";
				}
				else  // Add New Postal Address Entry
				{
					Google.GData.Extensions.PostalAddress oAddress = new Google.GData.Extensions.PostalAddress();
					if( oItemB.BusinessAddress != null )
						oAddress.Value = oItemB.BusinessAddress;
					else
						oAddress.Value = "unknown";
					oAddress.Primary = true;	
					oAddress.Rel     = "http://schemas.google.com/g/2005#work";
					oItem.PostalAddresses.Add( oAddress );
				}
						
				// Check if Postal Address "Home" Has Been Used
				
				if( oItemB.HomeAddress != null && oItemB.HomeAddress.Length > 0 )
				{
					bAssign = true;
					// Home address uses the same scan from slot 1; only the first entry with the
					// home Rel is updated.
					for( int t=1; t<oItem.PostalAddresses.Count; t++ )
					{
						if( oItem.PostalAddresses[t].Rel == "http://schemas.google.com/g/2005#home" )
						{
							bAssign = false;
							oItem.PostalAddresses[t].Value = oItemB.HomeAddress;
							oItem.PostalAddresses[t].Rel   = "http://schemas.google.com/g/2005#home";
						}
						if( !bAssign )
							break;
					}
					if( bAssign )
					{
						Google.GData.Extensions.PostalAddress oAddress = new Google.GData.Extensions.PostalAddress();
						oAddress.Value = oItemB.HomeAddress;
						oAddress.Rel   = "http://schemas.google.com/g/2005#home";
						oItem.PostalAddresses.Add( oAddress );
				    }
				}
							
				// Check if Postal Address "Other" Has Been Used
			
				if( oItemB.OtherAddress != null && oItemB.OtherAddress.Length > 0 )
				{
					bAssign = true;
					// Other address follows the same pattern with the other Rel.
					for( int t=1; t<oItem.PostalAddresses.Count; t++ )
					{
						if( oItem.PostalAddresses[t].Rel == "http://schemas.google.com/g/2005#other" )
						{
							bAssign = false;
							oItem.PostalAddresses[t].Value = oItemB.OtherAddress;
							oItem.PostalAddresses[t].Rel   = "http://schemas.google.com/g/2005#other";
						}
						if( !bAssign )
							break;
					}
					if( bAssign )
					{
						Google.GData.Extensions.PostalAddress oAddress = new Google.GData.Extensions.PostalAddress();
						oAddress.Value = oItemB.OtherAddress;
						oAddress.Rel   = "http://schemas.google.com/g/2005#other";
						oItem.PostalAddresses.Add( oAddress );
				    }
				}
							
				// Check if Phone Number is Applicable
				
				if( oItem.Phonenumbers.Count > 0 )
				{
					// A null business number becomes "000-000-0000"; the next step also forces
					// slot 0's Rel to work whatever it held before.
					if( oItemB.BusinessTelephoneNumber != null )
						oItem.Phonenumbers[0].Value = oItemB.BusinessTelephoneNumber;
					else
						oItem.Phonenumbers[0].Value = "000-000-0000";
					oItem.Phonenumbers[0].Rel = "http://schemas.google.com/g/2005#work";
				}
				else  // Add New Phone Number Entry
				{
					Google.GData.Extensions.PhoneNumber oPhone = new Google.GData.Extensions.PhoneNumber();		
					if( oItemB.BusinessTelephoneNumber != null )
						oPhone.Value = oItemB.BusinessTelephoneNumber;
					else
						oPhone.Value = "000-000-0000";
					oPhone.Primary = true;
					oPhone.Rel     = "http://schemas.google.com/g/2005#work";	
					oItem.Phonenumbers.Add( oPhone );
				}
								
				// Check if Phone Number Fax Has Been Used
								
				if( oItemB.BusinessFaxNumber != null && oItemB.BusinessFaxNumber.Length > 0 )
				{
					bAssign = true;
					// Fax scan from slot 1 on the work_fax Rel; an appended fax entry is marked
					// Primary, unlike appended e-mails and addresses.
					for( int t=1; t<oItem.Phonenumbers.Count; t++ )
					{
						if( oItem.Phonenumbers[t].Rel == "http://schemas.google.com/g/2005#work_fax" )
						{
							bAssign = false;
							oItem.Phonenumbers[t].Value = oItemB.BusinessFaxNumber;
							oItem.Phonenumbers[t].Rel   = "http://schemas.google.com/g/2005#work_fax";
						}
						if( !bAssign )
							break;
					}
					if( bAssign )
					{
						Google.GData.Extensions.PhoneNumber oPhone = new Google.GData.Extensions.PhoneNumber();
						oPhone.Value   = oItemB.BusinessFaxNumber;
						oPhone.Primary = true;
						oPhone.Rel     = "http://schemas.google.com/g/2005#work_fax";
						oItem.Phonenumbers.Add( oPhone );
			    	}
				}
							
				// Check if Phone Number Home Has Been Used
				
				if( oItemB.HomeTelephoneNumber != null && oItemB.HomeTelephoneNumber.Length > 0 )
				{
					bAssign = true;
					// Home telephone number, matched and appended on the home Rel in the same way.
					for( int t=1; t<oItem.Phonenumbers.Count; t++ )
					{
						if( oItem.Phonenumbers[t].Rel == "http://schemas.google.com/g/2005#home" )
						{
							bAssign = false;
							oItem.Phonenumbers[t].Value = oItemB.HomeTelephoneNumber;
							oItem.Phonenumbers[t].Rel   = "http://schemas.google.com/g/2005#home";
						}
						if( !bAssign )
							break;
					}
					if( bAssign )
					{
						Google.GData.Extensions.PhoneNumber oPhone = new Google.GData.Extensions.PhoneNumber();
						oPhone.Value   = oItemB.HomeTelephoneNumber;
						oPhone.Primary = true;
						oPhone.Rel     = "http://schemas.google.com/g/2005#home";
						oItem.Phonenumbers.Add( oPhone );
				    }
				}
				
				// Check if Phone Number FaxHome Has Been Used
				
				if( oItemB.HomeFaxNumber != null && oItemB.HomeFaxNumber.Length > 0 )
				{
					bAssign = true;
					// Home fax number, matched and appended on the home_fax Rel.
					for( int t=1; t<oItem.Phonenumbers.Count; t++ )
					{
						if( oItem.Phonenumbers[t].Rel == "http://schemas.google.com/g/2005#home_fax" )
						{
							bAssign = false;
							oItem.Phonenumbers[t].Value = oItemB.HomeFaxNumber;
							oItem.Phonenumbers[t].Rel   = "http://schemas.google.com/g/2005#home_fax";
						}
						if( !bAssign )
							break;
					}
					if( bAssign )
					{
						Google.GData.Extensions.PhoneNumber oPhone = new Google.GData.Extensions.PhoneNumber();
						oPhone.Value   = oItemB.HomeFaxNumber;
						oPhone.Primary = true;
						oPhone.Rel     = "http://schemas.google.com/g/2005#home_fax";
						oItem.Phonenumbers.Add( oPhone );
				    }
				}
			
				// Check if Phone Number Mobile Has Been Used
					
				if( oItemB.MobileTelephoneNumber != null && oItemB.MobileTelephoneNumber.Length > 0 )
				{
					bAssign = true;
					// Mobile number, matched and appended on the mobile Rel.
					for( int t=1; t<oItem.Phonenumbers.Count; t++ )
					{
						if( oItem.Phonenumbers[t].Rel == "http://schemas.google.com/g/2005#mobile" )
						{
							bAssign = false;
							oItem.Phonenumbers[t].Value = oItemB.MobileTelephoneNumber;
							oItem.Phonenumbers[t].Rel   = "http://schemas.google.com/g/2005#mobile";
						}
						if( !bAssign )
							break;
					}
					if( bAssign )
					{
						Google.GData.Extensions.PhoneNumber oPhone = new Google.GData.Extensions.PhoneNumber();
						oPhone.Value   = oItemB.MobileTelephoneNumber;
						oPhone.Primary = true;
						oPhone.Rel     = "http://schemas.google.com/g/2005#mobile";
						oItem.Phonenumbers.Add( oPhone );
				    }
				}
							
				// Copy the Body
					
				oItem.Content.Content = oItemB.Body;

				// Update it
				oItem.Update();

				// Indicate True
				bResult = true;
			}
			catch( System.Exception e )  // Catch Faults/Errors Here
			{
				// The full exception text is logged and bResult stays false, so a failed Update
				// reports false to the caller instead of throwing.
				fnWriteMessageToLogFile( "Error in fnUpdGoogleContactItem (" + e.ToString() + ")" );
			}
			
			return( bResult );
		} // Close Function	fnUpdGoogleContactItem
										
		/// <summary>
		/// Creates and saves a new Outlook contact in oFolder from a Google entry. Slot 0 of each
		/// collection fills Email1Address, BusinessAddress or BusinessTelephoneNumber regardless of
		/// its Rel. Slots 1 and 2 of e-mails and addresses, and slots 1 to 4 of phone numbers, are
		/// routed by Rel; later slots and unlisted Rel values are ignored. With bSetLocalId the
		/// entry's SelfUri is stored on the item as the text property OrigEntryId.
		/// </summary>
		private bool fnAddLocalGoogleContactItem( Outlook.Folder oFolder, Google.GData.Contacts.ContactEntry oItem, bool bSetLocalId, bool bUpdLocalId )
		{
			bool bResult = false;

			// Stays null if Items.Add returns something that is not a ContactItem, since the
			// as-cast yields null rather than throwing.
			Outlook.ContactItem newContact = null;
			
			try  // Handling Results from Called Procedure
			{
				// Create the Contact Item

				newContact = oFolder.Items.Add( Outlook.OlItemType.olContactItem ) as Outlook.ContactItem;  
				
				// A null item is logged through RegInfo.fnWriteMessageToLogFile and the method
				// returns false.
				if( newContact != null ) 
				{
					// Check for Cancel Flag & Return False
					if( RegInfo.iCancelSync != 0 )
					{
						// With a cancel pending before any field is set, the new unsaved item is
						// deleted so no empty contact is left behind, and false is returned.
						newContact.Delete();
						return ( bResult );
					}
					
					// The Google title becomes both FileAs and FullName.
					newContact.FileAs = oItem.Title.Text;
					newContact.FullName = oItem.Title.Text;

					if( oItem.Organizations.Count > 0 )
					{
						// Copied as-is, so a single-space value written by fnUpdGoogleContactItem
						// comes back as a space.
						newContact.CompanyName = oItem.Organizations[0].Name;
						newContact.JobTitle    = oItem.Organizations[0].Title;
					}
						
					if( oItem.Emails.Count > 0 )
					{
						// Slot 0 goes to Email1Address, matching fnUpdGoogleContactItem, which
						// writes Email1Address to slot 0.
						newContact.Email1Address = oItem.Emails[0].Address;
					}

					if( oItem.Emails.Count > 1 )
					{
						// Example: Emails = [work a, other b, home c] gives Email3Address = b at
						// slot 1 and Email2Address = c at slot 2. If slots 1 and 2 share a Rel,
						// slot 2 wins because it is applied later.
						switch( oItem.Emails[1].Rel )
						{
							case "http://schemas.google.com/g/2005#home":
								newContact.Email2Address = oItem.Emails[1].Address;
								break;
							case "http://schemas.google.com/g/2005#other":
								newContact.Email3Address = oItem.Emails[1].Address;
								break;
						}
					}
						
					// Second and last secondary e-mail slot; a fourth e-mail is never read.
					if( oItem.Emails.Count > 2 )
					{
						switch( oItem.Emails[2].Rel )
						{
							case "http://schemas.google.com/g/2005#home":
								newContact.Email2Address = oItem.Emails[2].Address;
								break;
							case "http://schemas.google.com/g/2005#other":
								newContact.Email3Address = oItem.Emails[2].Address;
								break;
						}
					}
												
					// Slot 0 becomes BusinessAddress whatever its Rel.
					if( oItem.PostalAddresses.Count > 0 )
					{
						newContact.BusinessAddress = oItem.PostalAddresses[0].Value;
					}
						
					// Slots 1 and 2 fill HomeAddress or OtherAddress by Rel; an address with any
					// other Rel is dropped.
					if( oItem.PostalAddresses.Count > 1 )
					{
						switch( oItem.PostalAddresses[1].Rel )
						{
							case "http://schemas.google.com/g/2005#home":
								newContact.HomeAddress = oItem.PostalAddresses[1].Value;
								break;
							case "http://schemas.google.com/g/2005#other":
								newContact.OtherAddress = oItem.PostalAddresses[1].Value;
								break;
						}
					}
						
					if( oItem.PostalAddresses.Count > 2 )
					{
						switch( oItem.PostalAddresses[2].Rel )
						{
							case "http://schemas.google.com/g/2005#home":
								newContact.HomeAddress = oItem.PostalAddresses[2].Value;
								break;
							case "http://schemas.google.com/g/2005#other":
								newContact.OtherAddress = oItem.PostalAddresses[2].Value;
								break;
						}
					}
								
					// Slot 0 becomes BusinessTelephoneNumber whatever its Rel.
					if( oItem.Phonenumbers.Count > 0 )
					{
						newContact.BusinessTelephoneNumber =  oItem.Phonenumbers[0].Value;
					}

					// Slots 1 to 4 cover exactly the four secondary kinds that
					// fnUpdGoogleContactItem can append, so a full entry of five numbers maps
					// completely; a sixth number is ignored.
					if( oItem.Phonenumbers.Count > 1 )
					{
						switch( oItem.Phonenumbers[1].Rel )
						{
							case "http://schemas.google.com/g/2005#work_fax":
								newContact.BusinessFaxNumber =  oItem.Phonenumbers[1].Value;
								break;
							case "http://schemas.google.com/g/2005#home":
								newContact.HomeTelephoneNumber =  oItem.Phonenumbers[1].Value;
								break;
							case "http://schemas.google.com/g/2005#home_fax":
								newContact.HomeFaxNumber =  oItem.Phonenumbers[1].Value;
								break;
							case "http://schemas.google.com/g/2005#mobile":
								newContact.MobileTelephoneNumber =  oItem.Phonenumbers[1].Value;
								break;
						}
					}
					
					if( oItem.Phonenumbers.Count > 2 )
					{
						switch( oItem.Phonenumbers[2].Rel )
						{
							case "http://schemas.google.com/g/2005#work_fax":
								newContact.BusinessFaxNumber =  oItem.Phonenumbers[2].Value;
								break;
							case "http://schemas.google.com/g/2005#home":
								newContact.HomeTelephoneNumber =  oItem.Phonenumbers[2].Value;
								break;
							case "http://schemas.google.com/g/2005#home_fax":
								newContact.HomeFaxNumber =  oItem.Phonenumbers[2].Value;
								break;
							case "http://schemas.google.com/g/2005#mobile":
								newContact.MobileTelephoneNumber =  oItem.Phonenumbers[2].Value;
								break;
						}
					}
					
					if( oItem.Phonenumbers.Count > 3 )
					{
						switch( oItem.Phonenumbers[3].Rel )
						{
							case "http://schemas.google.com/g/2005#work_fax":
								newContact.BusinessFaxNumber =  oItem.Phonenumbers[3].Value;
								break;
							case "http://schemas.google.com/g/2005#home":
								newContact.HomeTelephoneNumber =  oItem.Phonenumbers[3].Value;
								break;
							case "http://schemas.google.com/g/2005#home_fax":
								newContact.HomeFaxNumber =  oItem.Phonenumbers[3].Value;
								break;
							case "http://schemas.google.com/g/2005#mobile":
								newContact.MobileTelephoneNumber =  oItem.Phonenumbers[3].Value;
								break;
						}
					}
						
					if( oItem.Phonenumbers.Count > 4 )
					{
						switch( oItem.Phonenumbers[4].Rel )
						{
							case "http://schemas.google.com/g/2005#work_fax":
								newContact.BusinessFaxNumber =  oItem.Phonenumbers[4].Value;
								break;
							case "http://schemas.google.com/g/2005#home":
								newContact.HomeTelephoneNumber =  oItem.Phonenumbers[4].Value;
								break;
							case "http://schemas.google.com/g/2005#home_fax":
								newContact.HomeFaxNumber =  oItem.Phonenumbers[4].Value;
								break;
							case "http://schemas.google.com/g/2005#mobile":
								newContact.MobileTelephoneNumber =  oItem.Phonenumbers[4].Value;
								break;
						}
					}
					
					// The Google content text becomes the Outlook body.
					newContact.Body = oItem.Content.Content;  // Add the Contact Item Body

					// Check for Cancel Flag & Return False
					if( RegInfo.iCancelSync != 0 )
					{
						// A second cancel check after mapping but before the first Save, so a
						// cancelled item is discarded without ever being stored.
						newContact.Delete();
						return ( bResult );
					}
					
					// Save the Contact Item
					newContact.Save(); 

					// Store the ID of the Google Item in the Local Item
					
					// Add the Object GoogleCloud ID as a User Defined Property in the Contact Item

					if( bSetLocalId )
					{
						// The property is added to the item only, not to the folder fields (third
						// argument false), and holds the Google entry's self URI as text. The
						// following Save is unconditional, so the item is saved twice even when
						// bSetLocalId is false.
						newContact.UserProperties.Add("OrigEntryId", Outlook.OlUserPropertyType.olText, false, System.Type.Missing );
						newContact.UserProperties["OrigEntryId"].Value = oItem.SelfUri.ToString();
					}
					// Resave the Contact Item with Object GoogleCloud ID included
					newContact.Save(); 

					// Close the Outlook Inspector Object
					newContact.Close( Outlook.OlInspectorClose.olDiscard );

					// Release the Microsoft.Office.Interop.Outlook.ContactItem
					newContact = null;
					
					// Indicate True
					bResult = true;
				}
				else  // Could Not Create Contact Item!
				{
					// Reached only when the folder did not yield a ContactItem; bResult stays
					// false.
					RegInfo.fnWriteMessageToLogFile ( "Failed to Create Item for Contact = [" + oItem.Title + "]" );
				}
			}
			catch( System.Exception e )  // Catch Faults/Errors Here
			{
				// An exception after the first Save leaves a saved contact in the folder, for
				// example one without OrigEntryId, while the method still returns false.
				fnWriteMessageToLogFile( "Error in AddLocalGoogleContactItem (" + e.ToString() + ")" );
			}

			// True only when the item was created, saved and closed without a cancel or an
			// exception.
			return ( bResult );
		} // Close Function	fnAddLocalGoogleContactItem
	} // Close Class
} // Close Namespace
