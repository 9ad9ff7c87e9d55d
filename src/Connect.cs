/*
 * Runs an Outlook COM add-in that stores the Outlook application on load. Once startup completes,
 * InitializeAddIn checks the stored registration codes, notes whether any store is Exchange, hooks
 * explorer-close and new-inspector events, builds an "OFS" toolbar and an "OFS Properties" button,
 * and starts a one-minute timer. Toolbar clicks either sync up to two configured shares,
 * dispatched by store type, folder type and direction, or delete the selected items from the share
 * whose folder is being viewed. These paths share RegInfo, iValid (only 2 lets sync or delete run)
 * and the timer, whose Enabled flag also marks a sync in progress. ShutdownAddIn reverses setup
 * behind flags and may run from several host callbacks.
 */
using System;
using System.IO;
using Extensibility;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;

namespace OFSbasic
{
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	[ProgId("OFSbasic.Connect")]
	public partial class Connect : Object, Extensibility.IDTExtensibility2
	{

		#region Private variables - Outlook Items
		/// <summary>
		/// Null until OnConnection, and stays null when the host object is not an
		/// Outlook.Application; its first use in InitializeAddIn then throws into that method's
		/// catch.
		/// </summary>
		private Outlook.Application _Application = null; //used for many items
		/// <summary>
		/// Typed as ExplorerClass so its Close event can be subscribed at startup and removed in
		/// ShutdownAddIn; SyncDelete_Click also reads its Selection and CurrentFolder.
		/// </summary>
		private Outlook.ExplorerClass _Explorer; // used for Delete
		/// <summary>
		/// Held in a field so the NewInspector subscription can be removed in ShutdownAddIn.
		/// </summary>
		private Outlook.Inspectors _Inspectors;
		/// <summary>
		/// The Standard toolbar and the "OFS Properties" button on it; the button is deleted in
		/// ShutdownAddIn only while bHasButton is true.
		/// </summary>
		private Office.CommandBar _cbStandard; // used to add button
		private Office.CommandBarButton _ctlCBarButton; // used to add button
		private object _AddInInstance;

		/// <summary>
		/// The command bar collection, the "OFS" toolbar and its three caption buttons. Keeping the
		/// buttons in fields keeps their Click sinks alive, because a button held only in a local
		/// can be collected and then stop raising Click.
		/// </summary>
		private Office.CommandBars oCommandBars;
		private Office.CommandBar oOFSCommandBar;
		private Office.CommandBarButton oCBButton1; 
		private Office.CommandBarButton oCBButton2;
		private Office.CommandBarButton oCBButton3;

		#endregion

		#region Private variables - OFS
		// misReg  contains all the info from the Registry
		public misReg RegInfo;

		// misForm1 useed for options panel and Synchronization
		public misForm1 frmOptions;

		// public status variabls
		public bool bPause = false;
		// iValid = 0 Not Registered, iValid = 1 Expired, iValid = 2 Valid
		public int iValid = 0;
		// bUsingExchange = false then we are using OutLook
		public bool bUsingExchange = false;
		// bHasButton true if button defined (cbtndelete)
		public bool bHasButton = false;
		// bHasToolbar true if a toolbar
		public bool bHasToolbar = false;
		// iCurPass current sync pass
		private int iCurPass = 0;


		/// <summary>
		/// A Windows Forms timer, so Tick runs on the UI thread. SyncNow_Click also reads Enabled
		/// as a "not busy" flag and turns it off while a sync runs.
		/// </summary>
		private Timer myServiceTimer;
		#endregion
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		///   Implements the constructor for the Add-in object.
		///   Place your initialization code within this method.
		/// </summary>
		public Connect()
		{
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		///      Implements the OnConnection method of the IDTExtensibility2 interface.
		///      Receives notification that the Add-in is being loaded.
		/// </summary>
		/// <param term='application'>
		///      Root object of the host application.
		/// </param>
		/// <param term='connectMode'>
		///      Describes how the Add-in is being loaded.
		/// </param>
		/// <param term='addInInst'>
		///      Object representing this Add-in.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			// The as cast yields null for a host that is not Outlook rather than throwing, so the
			// failure shows up later in InitializeAddIn's log entry.
			_Application = application as Outlook.Application; // used for lots of items
			_AddInInstance = addInInst;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
		///     Receives notification that the Add-in is being unloaded.
		/// </summary>
		/// <param term='disconnectMode'>
		///      Describes how the Add-in is being unloaded.
		/// </param>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			try
			{
				// ShutdownAddIn may already have run from OnBeginShutdown or the explorer Close
				// event; its flags and null checks make this repeat call harmless.
				this.ShutdownAddIn();
			}
			catch (System.Exception e)
			{
				fnWriteMessageToLogFile("Error in OnDisconnection (" + e.ToString());
			}
			// This log write sits outside the try, so an I/O error while opening the log file
			// leaves this method as an exception.
			fnWriteMessageToLogFile("OFS Disconnection at " + System.DateTime.Now.ToString());
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		///      Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
		///      Receives notification that the collection of Add-ins has changed.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		///      Implements the OnStartupComplete method of the IDTExtensibility2 interface.
		///      Receives notification that the host application has completed loading.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom)
		{
			// Setup waits until the host reports startup complete, so the active explorer and its
			// command bars exist when InitializeAddIn reaches them.
			InitializeAddIn();
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// InitializeAddIn
		/// read the settings, check the registration, add the toolbar and start the timer
		/// </summary>
		private void InitializeAddIn()
		{
			// RegInfo must exist before validation and before any helper that reads
			// RegInfo.iPromptErrors to decide whether to log.
			RegInfo = new misReg();
			try
			{
				// Null codes, or an expiry string DateTime.Parse cannot read, throw out of
				// fnValidateRegistration and end up here as iValid 0.
				iValid = fnValidateRegistration(RegInfo.sKeyCode, RegInfo.sActCode);
			}
			catch (System.Exception e)
			{
				iValid = 0;
				fnWriteMessageToLogFile("Error in fnValidateRegistration (" + e.ToString() + ")");
			}
			try
			{
				// Any one store whose ExchangeStoreType is not olNotExchange sets bUsingExchange,
				// and nothing here clears it, so a mix of store types counts as Exchange.
				foreach (Outlook.Store oStore in _Application.Session.Stores)
				{
					if (oStore.ExchangeStoreType != Outlook.OlExchangeStoreType.olNotExchange)
					{
						bUsingExchange = true;
					}
				}
				// Any exception from here on skips every later step, including the timer. Each
				// flag is set only after its own step succeeds, so ShutdownAddIn undoes only what
				// was actually built.
				_Explorer = _Application.ActiveExplorer() as Outlook.ExplorerClass;
				_Explorer.ExplorerEvents_10_Event_Close += new Outlook.ExplorerEvents_10_CloseEventHandler(_Explorer_ExplorerEvents_10_Event_Close);
				_Inspectors = _Application.Inspectors;
				_Inspectors.NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(_Inspectors_NewInspector);

				// the OFS toolbar
				oCommandBars = _Explorer.CommandBars;
				// The arguments are name, position, not a menu bar, and temporary. A temporary bar
				// is discarded by Office when Outlook exits, so a fresh one is added on every
				// start.
				oOFSCommandBar = oCommandBars.Add("OFS", Office.MsoBarPosition.msoBarTop, false, true);
				// Each button is created by fnAddButton and then gets its own Click handler.
				// SyncCancel_Click is attached to the third button.
				oCBButton1 = fnAddButton(oOFSCommandBar, "Sync Now");
				oCBButton1.Click += new Office._CommandBarButtonEvents_ClickEventHandler(SyncNow_Click);
				oCBButton2 = fnAddButton(oOFSCommandBar, "Sync Delete");
				oCBButton2.Click += new Office._CommandBarButtonEvents_ClickEventHandler(SyncDelete_Click);
				oCBButton3 = fnAddButton(oOFSCommandBar, "Cancel");
				oCBButton3.Click += new Office._CommandBarButtonEvents_ClickEventHandler(SyncCancel_Click);
				// bHasToolbar is set only after all three buttons exist, so a failure part-way
				// leaves it false and RemoveToolbar skips the delete.
				oOFSCommandBar.Visible = true;
				this.bHasToolbar = true;

				// the OFS Properties button on the Standard toolbar
				_cbStandard = oCommandBars["Standard"];
				_ctlCBarButton = fnAddButton(_cbStandard, "OFS Properties");
				_ctlCBarButton.Click += new Office._CommandBarButtonEvents_ClickEventHandler(ctlCBarButton_Click);
				// bHasButton is set only after the button exists, so ShutdownAddIn deletes it only
				// once it is there.
				this.bHasButton = true;

				// Each processed Increments one min
				myServiceTimer = new Timer();
				// 60000 ms gives one Tick per minute.
				myServiceTimer.Interval = 60000;
				myServiceTimer.Tick += new EventHandler(TimerEventProcessor);
				// The timer is enabled last, so ticks begin only after the toolbar, button and
				// event hooks are all in place.
				myServiceTimer.Enabled = true;
				fnWriteMessageToLogFile("OFS Connection at " + System.DateTime.Now.ToString());
			}
			catch (System.Exception e)
			{
				// This failure is logged unconditionally, unlike most helpers, which log only when
				// RegInfo.iPromptErrors is 1.
				fnWriteMessageToLogFile("Error in InitializeAddIn (" + e.ToString() + ")");
			}
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnAddButton
		/// add a caption button to a toolbar
		/// </summary>
		private Office.CommandBarButton fnAddButton(Office.CommandBar oBar, string sCaption)
		{
			// The Controls.Add arguments are type, id, parameter, before, temporary. The missing
			// ones take their defaults, which appends the button at the end, and the final true
			// makes the button temporary.
			Office.CommandBarButton oButton = (Office.CommandBarButton)oBar.Controls.Add(Office.MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			oButton.Caption = sCaption;
			// The Tag is set to the caption, so each button's tag is its label text.
			oButton.Tag = sCaption;
			// The caption style shows the text alone, without an icon.
			oButton.Style = Office.MsoButtonStyle.msoButtonCaption;
			oButton.Visible = true;
			return oButton;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// ShutdownAddIn
		/// undo what InitializeAddIn set up, harmless when called again
		/// </summary>
		private void ShutdownAddIn()
		{
			try
			{
				// The timer is null when setup failed before creating it.
				if (myServiceTimer != null)
				{
					myServiceTimer.Enabled = false;
					// Removing a newly built delegate works because delegates for the same method
					// and target compare equal.
					myServiceTimer.Tick -= new EventHandler(TimerEventProcessor);
				}
				RemoveToolbar();
				if (this.bHasButton)
				{
					// The flag is cleared before Delete, so a Delete that throws is not retried on
					// a later call.
					this.bHasButton = false;
					_ctlCBarButton.Delete();
				}
				// The null checks cover a setup that failed before the explorer or inspectors were
				// stored.
				if (_Explorer != null)
				{
					_Explorer.ExplorerEvents_10_Event_Close -= new Outlook.ExplorerEvents_10_CloseEventHandler(_Explorer_ExplorerEvents_10_Event_Close);
				}
				if (_Inspectors != null)
				{
					_Inspectors.NewInspector -= new Outlook.InspectorsEvents_NewInspectorEventHandler(_Inspectors_NewInspector);
				}
			}
			catch (System.Exception e)
			{
				// Everything above shares one catch, so an error in one step skips the steps after
				// it.
				fnWriteMessageToLogFile("Error in ShutdownAddIn (" + e.ToString() + ")");
			}
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		///     Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
		///     Receives notification that the host application is being unloaded.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom)
		{
			// This is one of three routes into ShutdownAddIn, alongside OnDisconnection and the
			// explorer Close event.
			ShutdownAddIn();
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnClearMessageToLogFile
		/// </summary>
		public void fnClearMessageToLogFile(string sLogFile)
		{
			// FileMode.Create makes the file, or truncates an existing one to zero length. Nothing
			// is written, so the named file ends up empty.
			FileStream oFileStream = new FileStream(sLogFile, FileMode.Create);
			StreamWriter oStreamWriter = new StreamWriter(oFileStream);

			oStreamWriter.Close();
			oFileStream.Close();
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnWriteMessageToLogFile
		/// </summary>
		public void fnWriteMessageToLogFile(string sMsg)
		{
			// GetTempPath returns a path that ends in a separator, so plain concatenation forms
			// the file path.
			string sTempPath = System.IO.Path.GetTempPath();

			// Append creates the file when it is missing and writes at the end. Errors opening it,
			// such as a locked file, are not caught here and reach the caller.
			FileStream oFileStream = new FileStream(sTempPath + "ofslog.txt", FileMode.Append);
			StreamWriter oStreamWriter = new StreamWriter(oFileStream);

			oStreamWriter.WriteLine(sMsg);
			// Closing the writer flushes the line before the stream is closed.
			oStreamWriter.Close();
			oFileStream.Close();
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnGeneratePrivateHash
		/// determines the new expire date
		/// </summary>
		private string fnGeneratePrivateHash(string txtKeyCode)
		{
			DateTime txtDateStart = new DateTime();
			DateTime txtDateCopy = new DateTime();
			DateTime txtDateEnd = new DateTime();
			string txtActCode = "";
			string sExpDate = "";
			Int64 dt0;
			Int64 dt1;
			Int64 dt2;
			// Three timestamps are taken: now, now plus 14 days as the expiry, and now plus 2
			// days.
			txtDateStart = DateTime.Now;
			txtDateCopy = DateTime.Now;
			txtDateEnd = DateTime.Now;
			txtDateEnd = txtDateEnd.AddDays(14);
			txtDateCopy = txtDateCopy.AddDays(2);
			// The expiry is stored as month/day/year without zero padding. fnValidateRegistration
			// later reads it with DateTime.Parse, which follows the current culture.
			sExpDate = txtDateEnd.Month + "/" + txtDateEnd.Day + "/" + txtDateEnd.Year;
			RegInfo.sExpDate = sExpDate;
			txtActCode = "";
			try
			{
				dt0 = txtDateStart.ToBinary();
				dt1 = txtDateEnd.ToBinary();
				dt2 = txtDateCopy.ToBinary();
				// The three ToBinary values are written as uppercase hex and joined in the order
				// start, end, copy. fnCheckPrivateHash reads back the middle third, which is the
				// end value when all three hex parts have the same width.
				txtActCode = dt0.ToString("X") + dt1.ToString("X") + dt2.ToString("X");
			}
			catch
			{
				if (RegInfo.iPromptErrors == 1)
				{
					fnWriteMessageToLogFile("Failed Creating Hash");
				}
			}
			// The result is "" when the try failed.
			return txtActCode;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnValidateRegistration
		/// validate the new expiration date or new activation code
		/// </summary>
		private int fnValidateRegistration(string txtKeyCode, string txtActCode)
		{
			// Returns 0 for missing, mismatched or corrupt codes, 2 for valid and 3 for an expired
			// date code; callers treat anything but 2 as inactive. An empty activation code
			// selects the date-code path; a null one throws to the caller.
			string fValid = "";
			string sDateCodeRegNew = "";
			string sDateCodeNew = "";
			string sDateCurrent = "";
			// This local shadows the field of the same name; InitializeAddIn assigns the returned
			// value to the field.
			int iValid = 0;
			// date code (expiration date)
			if (txtActCode.Length == 0)
			{
				//if there is no act code validate the date code
				if (RegInfo.sPrivateHash.Length == 0 || RegInfo.sExpDate.Length == 0)
				{
					// not registered
					if (RegInfo.iPromptErrors == 1)
					{
						fnWriteMessageToLogFile("Hash Missing!");
					}
					// Reached when the private hash or the expiry string is empty.
					return 0;
				}
				DateTime sFullDateNew = new DateTime();
				DateTime sFullDateRegNew = new DateTime();
				// Year.ToString("00") keeps all four digits, so each code is eight characters in
				// yyyyMMdd order and string order matches date order.
				sDateCurrent = DateTime.Now.Year.ToString("00") +
					DateTime.Now.Month.ToString("00") +
					DateTime.Now.Day.ToString("00");

				// This Parse is not inside a try, so an unreadable expiry string throws out of
				// this method.
				sFullDateNew = DateTime.Parse(RegInfo.sExpDate);
				sDateCodeNew = sFullDateNew.Year.ToString("00") +
											sFullDateNew.Month.ToString("00") +
											sFullDateNew.Day.ToString("00");
				// fnCheckPrivateHash returns a default DateTime for short or bad hashes. That
				// builds the code "1"+"01"+"01" = "10101", which never equals an eight-digit code,
				// so the result is "Hash Corrupted!" and 0.
				sFullDateRegNew = fnCheckPrivateHash(RegInfo.sPrivateHash);
				sDateCodeRegNew = sFullDateRegNew.Year.ToString() +
												sFullDateRegNew.Month.ToString("00") +
												sFullDateRegNew.Day.ToString("00");
				// Only the calendar date is compared; the time of day is dropped on both sides.
				if (sDateCodeRegNew == sDateCodeNew)
				{
					// With equal years and months, an expiry day of 10 against today's day 15
					// compares lower, so the method returns 3. An expiry equal to today compares 0
					// and still counts as valid.
					if (string.Compare(sDateCodeNew, sDateCurrent) < 0)
					{
						if (RegInfo.iPromptErrors == 1)
						{
							fnWriteMessageToLogFile("Date Expired! Expire (" + sDateCodeNew +
							") Now (" + sDateCurrent + ")");
						}
						// not valid date has expired
						return 3;
					}
				}
				else
				{
					if (RegInfo.iPromptErrors == 1)
					{
						fnWriteMessageToLogFile("Hash Corrupted!");
					}
					// invalid the hash not valid
					return 0;
				}
				// Reached when the hash date matches the stored expiry and that expiry is today or
				// later.
				iValid = 2;
			}
			else
			{
				//if there is an act code disreguard the date code
				fValid = fnGenActCode(txtKeyCode);
				// The comparison is exact and case-sensitive. fnGenActCode returns "" for a null
				// key, so any non-empty stored code then fails.
				if (fValid != txtActCode)
				{
					iValid = 0;
					if (RegInfo.iPromptErrors == 1)
					{
						this.fnWriteMessageToLogFile("ActCode Failed (" + fValid + ")");
					}
				}
				else
				{
					iValid = 2;
					if (RegInfo.iPromptErrors == 1)
					{
						this.fnWriteMessageToLogFile("ActCode Valid (" + fValid + ")");
					}
				}
			}
			return iValid;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnCheckExpireDate
		/// convert the expire date string to a DateTime
		/// </summary>
		private DateTime fnCheckExpireDate(string txtExpireDate)
		{
			// A default DateTime is returned when the string cannot be parsed.
			DateTime sFullDateNew = new DateTime();
			try
			{
				sFullDateNew = DateTime.Parse(txtExpireDate);
			}
			catch (System.Exception e)
			{
				if (RegInfo.iPromptErrors == 1)
				{
					fnWriteMessageToLogFile("Error (" + e.ToString() + ")");
				}
			}
			return sFullDateNew;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnCheckPrivateHash
		/// take the expire date out of the middle of the private hash
		/// </summary>
		private DateTime fnCheckPrivateHash(string txtPrivateHash)
		{
			string sHexDate = "";
			int iPartLen = 0;
			DateTime sFullDate = new DateTime();
			// Example: a 48-character hash gives iPartLen 16. The first Substring keeps characters
			// 16 to 47 and the second drops the last 16, leaving characters 16 to 31.
			iPartLen = txtPrivateHash.Length / 3;
			// Hashes shorter than 33 characters skip extraction and return the default DateTime.
			if (iPartLen > 10)
			{
				sHexDate = txtPrivateHash.Substring(iPartLen, txtPrivateHash.Length - iPartLen);
				sHexDate = sHexDate.Substring(0, sHexDate.Length - iPartLen);
				try
				{
					// The catch covers a middle slice that is not hex or is too long for Int64.
					sFullDate = fnHexToDate(sHexDate);
				}
				catch (System.Exception e)
				{
					if (RegInfo.iPromptErrors == 1)
					{
						fnWriteMessageToLogFile("Error (" + e.ToString() + ")");
					}
				}
			}
			return sFullDate;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnHexToDate
		/// convert a hex string of a binary DateTime back to a DateTime
		/// </summary>
		public DateTime fnHexToDate(string txtHex)
		{
			DateTime dtResult = new DateTime();
			Int64 iBinary = 0;
			// HexNumber accepts up to 16 hex digits. Sixteen digits with the top bit set parse as
			// a negative Int64, which FromBinary accepts. More digits throw OverflowException and
			// non-hex characters throw FormatException.
			iBinary = Int64.Parse(txtHex, System.Globalization.NumberStyles.HexNumber);
			// FromBinary restores the ticks and the DateTime Kind that ToBinary encoded.
			dtResult = DateTime.FromBinary(iBinary);
			return dtResult;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnGenActCode
		/// given a key return the Activation Code
		/// </summary>
		private string fnGenActCode(string sRegCode)
		{
			// Reads the key two characters at a time. The character at each even index picks a
			// table through GetPosition, the following one picks a position in that table, and
			// GetActCodeFromPos appends one character. For example, key "2S" gives table 1 and
			// position 1. Only indexes 0 to 31 are handled, so at most 16 characters come out, and
			// an unpaired trailing character is ignored.
			int iX = 0;
			string sActCode = "";
			string sTmp = "";
			int iPos1 = 0;
			int iPos2 = 0;

			try
			{
				// get all odd characters
				for (iX = 0; iX < sRegCode.Length; iX++)
				{
					// Each pass reads exactly one character at iX.
					sTmp = sRegCode.Substring(iX, 1);
					switch (iX)
					{
						case 0:
							iPos2 = GetPosition(sTmp);
							break;
						case 1:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 2:
							iPos2 = GetPosition(sTmp);
							break;
						case 3:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 4:
							iPos2 = GetPosition(sTmp);
							break;
						case 5:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 6:
							iPos2 = GetPosition(sTmp);
							break;
						case 7:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 8:
							iPos2 = GetPosition(sTmp);
							break;
						case 9:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 10:
							iPos2 = GetPosition(sTmp);
							break;
						case 11:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 12:
							iPos2 = GetPosition(sTmp);
							break;
						case 13:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 14:
							iPos2 = GetPosition(sTmp);
							break;
						case 15:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 16:
							iPos2 = GetPosition(sTmp);
							break;
						case 17:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 18:
							iPos2 = GetPosition(sTmp);
							break;
						case 19:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 20:
							iPos2 = GetPosition(sTmp);
							break;
						case 21:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 22:
							iPos2 = GetPosition(sTmp);
							break;
						case 23:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 24:
							iPos2 = GetPosition(sTmp);
							break;
						case 25:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 26:
							iPos2 = GetPosition(sTmp);
							break;
						case 27:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 28:
							iPos2 = GetPosition(sTmp);
							break;
						case 29:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						case 30:
							iPos2 = GetPosition(sTmp);
							break;
						case 31:
							iPos1 = GetPosition(sTmp);
							sActCode += this.GetActCodeFromPos(iPos2, iPos1);
							break;
						// Characters past index 31 do nothing.
						default:
							break;
					}

				}
			}
			catch (System.Exception e)
			{
				// A null key throws on its Length inside this try, so "" is returned.
				if (RegInfo.iPromptErrors == 1)
				{
					fnWriteMessageToLogFile("Error (" + e.ToString() + ")");
				}
			}

			// Returns whatever code has been built so far.
			return sActCode;
		}

		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// GetActCodeFromPos
		/// gets the char at position y from code table x
		/// </summary>
		private string GetActCodeFromPos(int x, int y)
		{
			// An x from 0 to 25 selects one of the 26 local tables and y picks one character in
			// it. Any other x leaves "", and a y past the table's end throws, is caught, and also
			// returns "".
			string z = "";
			try
			{
				// These strings are local constants, built again on every call.
				string sAry01 = "A0B1C2D3E4F5G6H7I8J9KLMNOP";
				string sAry02 = "Z9Y8X7W6V5U4T3S2R1Q0PONMLK";
				string sAry03 = "BCDEFGHIJ2LMNOPQRSTUVWXYZA";
				string sAry04 = "0BCDEFGHIJKLMNOPQRSTUVWXYZ";
				string sAry05 = "1C2D3E4F5G6H7I8J9KLMNOPQRS";
				string sAry06 = "E4F5G6H7I8J9KLXMNOPQRSTUVW";
				string sAry07 = "8Z9YA7G6LMNO4X5S2J0EPKCIQU";
				string sAry08 = "D45E6F7G8H9IJMNQRSTUVWXYZ0";
				string sAry09 = "7FGHIJKLM5OPQRST3VWX2ZA0CE";
				string sAry10 = "F9GHI8JKLMNOP6QRST4UVW1XYZ";
				string sAry11 = "HIJK1LMNOPQR2STUV3WXY5ZC6G";
				string sAry12 = "I8JK7LM6NOP5QRS4TUV3WX2YZ1";
				string sAry13 = "K6LMN5OPQ2RST3UVWX1YZ7G0A4";
				string sAry14 = "MN3OPQSTUVW9XYZABCDEF7HJKL";
				string sAry15 = "P6RSTUVW5YZABCDEFGHI4KLMNO";
				string sAry16 = "RSTUV3XYZABC6EFGHIJKLMN9PQ";
				string sAry17 = "T1VWXYZ2BCDEFGHIJ3LMNOP4RS";
				string sAry18 = "5WXYZABCDE7GHIJKLMNO3QRSTU";
				string sAry19 = "X0Z6BCDEFGHIJKLMNOPQRS8UVW";
				string sAry20 = "YZAB1DEFGHIJKL7NOPQRS4UVWX";
				string sAry21 = "OPQRS1UVWXYZABC4EFGHIJK6MN";
				string sAry22 = "4LM8NOPQ9RSTU0VWXGK1JYZA7D";
				string sAry23 = "2IJKLM3NOP4QRST5UVW6XY7ZGB";
				string sAry24 = "EFG4HIJKLMN6OPQRS8TUV0WXYZ";
				string sAry25 = "GH0IJKLMN1OPQRST5UVWXY9Z67";
				string sAry26 = "9BCD1FGHIJKLMN6PQRS7UVW2YZ";

				// GetPosition only produces values from 0 to 25, so every x it supplies matches a
				// case.
				switch (x)
				{
					case 0:
						z = sAry01.Substring(y, 1);
						break;
					case 1:
						z = sAry02.Substring(y, 1);
						break;
					case 2:
						z = sAry03.Substring(y, 1);
						break;
					case 3:
						z = sAry04.Substring(y, 1);
						break;
					case 4:
						z = sAry05.Substring(y, 1);
						break;
					case 5:
						z = sAry06.Substring(y, 1);
						break;
					case 6:
						z = sAry07.Substring(y, 1);
						break;
					case 7:
						z = sAry08.Substring(y, 1);
						break;
					case 8:
						z = sAry09.Substring(y, 1);
						break;
					case 9:
						z = sAry10.Substring(y, 1);
						break;
					case 10:
						z = sAry11.Substring(y, 1);
						break;
					case 11:
						z = sAry12.Substring(y, 1);
						break;
					case 12:
						z = sAry13.Substring(y, 1);
						break;
					case 13:
						z = sAry14.Substring(y, 1);
						break;
					case 14:
						z = sAry15.Substring(y, 1);
						break;
					case 15:
						z = sAry16.Substring(y, 1);
						break;
					case 16:
						z = sAry17.Substring(y, 1);
						break;
					case 17:
						z = sAry18.Substring(y, 1);
						break;
					case 18:
						z = sAry19.Substring(y, 1);
						break;
					case 19:
						z = sAry20.Substring(y, 1);
						break;
					case 20:
						z = sAry21.Substring(y, 1);
						break;
					case 21:
						z = sAry22.Substring(y, 1);
						break;
					case 22:
						z = sAry23.Substring(y, 1);
						break;
					case 23:
						z = sAry24.Substring(y, 1);
						break;
					case 24:
						z = sAry25.Substring(y, 1);
						break;
					case 25:
						z = sAry26.Substring(y, 1);
						break;
				}
			}
			catch (System.Exception e)
			{
				if (RegInfo.iPromptErrors == 1)
				{
					fnWriteMessageToLogFile("Error (" + e.ToString() + ")");
				}
			}
			return z;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// GetPosition
		/// return the position for the char ch
		/// </summary>
		private int GetPosition(string ch)
		{
			// Starts at 0, which is also the result for any character the switch does not list,
			// such as lowercase letters or punctuation.
			int ix = 0;
			try
			{
				// The switch matches exact, case-sensitive strings, and null matches no case.
				// Digits 1 to 9 give 0 to 8, "0" gives 16, A to Q give 9 to 25 and R to Z give 0
				// to 8, so "1" and "R" share 0 and "0" and "H" share 16.
				switch (ch)
				{
					case "0":
						ix = 16;
						break;
					case "1":
						ix = 0;
						break;
					case "2":
						ix = 1;
						break;
					case "3":
						ix = 2;
						break;
					case "4":
						ix = 3;
						break;
					case "5":
						ix = 4;
						break;
					case "6":
						ix = 5;
						break;
					case "7":
						ix = 6;
						break;
					case "8":
						ix = 7;
						break;
					case "9":
						ix = 8;
						break;
					case "A":
						ix = 9;
						break;
					case "B":
						ix = 10;
						break;
					case "C":
						ix = 11;
						break;
					case "D":
						ix = 12;
						break;
					case "E":
						ix = 13;
						break;
					case "F":
						ix = 14;
						break;
					case "G":
						ix = 15;
						break;
					case "H":
						ix = 16;
						break;
					case "I":
						ix = 17;
						break;
					case "J":
						ix = 18;
						break;
					case "K":
						ix = 19;
						break;
					case "L":
						ix = 20;
						break;
					case "M":
						ix = 21;
						break;
					case "N":
						ix = 22;
						break;
					case "O":
						ix = 23;
						break;
					case "P":
						ix = 24;
						break;
					case "Q":
						ix = 25;
						break;
					case "R":
						ix = 0;
						break;
					case "S":
						ix = 1;
						break;
					case "T":
						ix = 2;
						break;
					case "U":
						ix = 3;
						break;
					case "V":
						ix = 4;
						break;
					case "W":
						ix = 5;
						break;
					case "X":
						ix = 6;
						break;
					case "Y":
						ix = 7;
						break;
					case "Z":
						ix = 8;
						break;
				}
			}
			catch (System.Exception e)
			{
				if (RegInfo.iPromptErrors == 1)
				{
					fnWriteMessageToLogFile("Error (" + e.ToString() + ")");
				}
			}
			return ix;
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// RemoveToolbar
		/// remove the toolbar if there is one
		/// </summary>
		private void RemoveToolbar()
		{
			try
			{
				// The flag makes repeat calls skip the delete.
				if (this.bHasToolbar)
				{
					try
					{
						if (oOFSCommandBar != null)
						{
							// The bar is hidden first, so it disappears even if Delete then fails.
							oOFSCommandBar.Visible = false;
							oOFSCommandBar.Delete();
						}
					}
					catch (System.Exception e)
					{
						// The inner catch lets the flag be cleared even when hiding or deleting
						// fails.
						if (RegInfo.iPromptErrors == 1)
						{
							fnWriteMessageToLogFile("Error Deleting Toolbar (" + e.ToString() + ")");
						}
					}
					this.bHasToolbar = false;
				}
			}
			catch (System.Exception e)
			{
				if (RegInfo.iPromptErrors == 1)
				{
					fnWriteMessageToLogFile("Error in RemoveToolbar (" + e.ToString() + ")");
				}
			}
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// SyncNow_Click
		/// sync new/changed calendar/contacts/emails and tasks items
		/// </summary>
		private void SyncNow_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			try
			{
				// A disabled timer means a sync is already running or the add-in has shut down, so
				// the click is ignored.
				if (myServiceTimer.Enabled == false)
				{
					return;
				}
				// Only iValid 2 allows syncing; 0 and 3 stop here.
				if (this.iValid != 2)
				{
					fnWriteMessageToLogFile("Software Not Active!");
					return;
				}
				// Turning the timer off stops ticks during the run and makes further Sync Now
				// clicks return at the check above.
				myServiceTimer.Enabled = false;
				RegInfo.fnWriteMessageToLogFile("Starting SyncNow Synchronization at " + System.DateTime.Now.ToString());
				// Only the first two entries of misShares are examined.
				for (int iShare = 0; iShare < 2; iShare++)
				{
					// A nonzero iCancelSync ends the loop; it is also rechecked before each sync
					// call below.
					if (RegInfo.iCancelSync != 0)
					{
						break;
					}
					// A share runs only when it is marked "Y" and both folder ids are set to
					// something other than "none".
					if (RegInfo.misShares[iShare].sInUse == "Y" &&
						RegInfo.misShares[iShare].sGFolderId != "none" &&
						RegInfo.misShares[iShare].sLFolderId != "none")
					{
						// The store type must equal "Exchange" exactly; any other value takes the
						// SyncGoogle branch.
						if (RegInfo.misShares[iShare].sStoreType == "Exchange")
						{
							switch (RegInfo.misShares[iShare].sFolderType)
							{
								case "Calendar":
									switch (RegInfo.misShares[iShare].sDirection)
									{
										// For "Both", local-to-global runs first, then
										// global-to-local, with the cancel flag checked in
										// between.
										case "Both":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalCalendar(iShare);
											}
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalCalendar(iShare);
											}
											break;
										// Direction strings must match exactly, including the
										// capital "To" here and the lower-case "to" in the next
										// case.
										case "Global To Local Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalCalendar(iShare);
											}
											break;
										case "Local to Global Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalCalendar(iShare);
											}
											break;
										// An unrecognised direction syncs nothing for this share.
										default:
											break;
									}// end direction
									break;
								case "Contacts":
									switch (RegInfo.misShares[iShare].sDirection)
									{
										case "Both":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalContacts(iShare);
											}
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalContacts(iShare);
											}
											break;
										case "Global To Local Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalContacts(iShare);
											}
											break;
										case "Local to Global Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalContacts(iShare);
											}
											break;
										default:
											break;
									}//end direction
									break;
								case "Email":
									switch (RegInfo.misShares[iShare].sDirection)
									{
										case "Both":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalEmails(iShare);
											}
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalEmails(iShare);
											}
											break;
										case "Global To Local Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalEmails(iShare);
											}
											break;
										case "Local to Global Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalEmails(iShare);
											}
											break;
										default:
											break;
									}//end direction
									break;
								case "Tasks":
									switch (RegInfo.misShares[iShare].sDirection)
									{
										case "Both":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalTasks(iShare);
											}
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalTasks(iShare);
											}
											break;
										case "Global To Local Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchGlobalToLocalTasks(iShare);
											}
											break;
										case "Local to Global Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncExchLocalToGlobalTasks(iShare);
											}
											break;
										default:
											break;
									}//end direction
									break;
								default:
									break;
							}//end select foldertype
						}

						
						else
						{
							// This branch handles only Calendar and Contacts; Email and Tasks
							// shares fall to default and are skipped.
							switch (RegInfo.misShares[iShare].sFolderType)
							{
								case "Calendar":
									switch (RegInfo.misShares[iShare].sDirection)
									{
										case "Both":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleLocalToGlobalCalendar(iShare);
											}
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleGlobalToLocalCalendar(iShare);
											}
											break;
										case "Global To Local Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleGlobalToLocalCalendar(iShare);
											}
											break;
										case "Local to Global Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleLocalToGlobalCalendar(iShare);
											}
											break;
										default:
											break;
									}// end direction
									break;
								case "Contacts":
									switch (RegInfo.misShares[iShare].sDirection)
									{
										case "Both":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleLocalToGlobalContact(iShare);
											}
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleGlobalToLocalContact(iShare);
											}
											break;
										case "Global To Local Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleGlobalToLocalContact(iShare);
											}
											break;
										case "Local to Global Only":
											if (RegInfo.iCancelSync == 0)
											{
												this.SyncGoogleLocalToGlobalContact(iShare);
											}
											break;
										default:
											break;
									}//end direction
									break;
								default:
									break;
							}//end select foldertype
						}//end if storetype
					}
				}
			}
			catch (System.Exception e)
			{
				// Errors are logged only when iPromptErrors is 1, and are otherwise swallowed so
				// the cleanup below still runs.
				if (RegInfo.iPromptErrors == 1)
				{
					fnWriteMessageToLogFile("Failed in SyncNow_Click with Error (" + e.ToString() + ")");
				}
			}
			// The cleanup runs after every run, whether it finished, was cancelled or hit an
			// error.
			System.GC.Collect();
			this.iCurPass = 0;
			// Resetting the cancel flag keeps the next run from stopping at once.
			RegInfo.iCancelSync = 0;
			// Re-enabling the timer ends the busy state and lets Sync Now run again.
			myServiceTimer.Enabled = true;
			RegInfo.fnWriteMessageToLogFile("Finished SyncNow Synchronization at " + System.DateTime.Now.ToString());
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// SyncDelete_Click
		/// called by click on Menu Item SyncDelete
		/// </summary>
		private void SyncDelete_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
		{

			// Delete checks only registration, not the timer, so it can run while a sync is in
			// progress.
			if (this.iValid != 2)
			{
				fnWriteMessageToLogFile("Software Not Active!");
				return;
			}

			fnWriteMessageToLogFile("Starting SyncDelete");
			try
			{
				if (_Explorer != null)
				{
					Outlook.Selection aItems = _Explorer.Selection;
					if (aItems != null)
					{
						// The EntryID of the folder on view is matched against both the global and
						// the local folder id of each share.
						int iShare = fnGetShareNumber(_Explorer.CurrentFolder.EntryID);
						if (iShare > -1)
						{
							// The folder id, share index and current selection are handed on
							// together.
							this.fnDeleteFromSharedFolders(_Explorer.CurrentFolder.EntryID,
															iShare,
															aItems);
						}
						else
						{
							fnWriteMessageToLogFile("  No Share Matched Folder Skipping SyncDelete");
						}
					}
					else
					{
						fnWriteMessageToLogFile("  No Selection Skipping SyncDelete");
					}
				}
				else
				{
					fnWriteMessageToLogFile("  No Explorer detected");
				}
			}
			catch (System.Exception e)
			{
				fnWriteMessageToLogFile("Error in SyncDelete_Click (" + e.ToString() + ")");
			}
			fnWriteMessageToLogFile("Exiting SyncDelete");
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnGetShareNumber
		/// return the share number for this share
		/// </summary>
		private int fnGetShareNumber(string sFolderId)
		{
			// Returns the first active share, 0 or 1, whose global or local id equals sFolderId.
			// Share 0 wins when both match, and -1 means no match.
			int iShare = -1;

			for (int j = 0; j < 2; j++)
			{
				if (RegInfo.misShares[j].sInUse == "Y" &&
					RegInfo.misShares[j].sGFolderId != "none" &&
					RegInfo.misShares[j].sLFolderId != "none")
				{
					if (RegInfo.misShares[j].sGFolderId == sFolderId ||
						RegInfo.misShares[j].sLFolderId == sFolderId)
					{
						iShare = j;
						break;
					}
				}
			}
			return iShare;
		}
		#region Outlook Events
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// click on OFS Properties button
		/// opens the options form
		/// </summary>
		private void ctlCBarButton_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			// Any failure in this handler is swallowed without logging.
			try
			{
				// The form is created on first use and again after it has been closed, because a
				// closed form is disposed and cannot be shown again.
				if (frmOptions == null)
				{
					// RegInfo is passed by ref, so the form's constructor can replace the object
					// held in this field.
					frmOptions = new misForm1(_Application, ref this.RegInfo, iValid, this.bUsingExchange);
				}
				else if (frmOptions.IsDisposed)
				{
					frmOptions = new misForm1(_Application, ref this.RegInfo, iValid, this.bUsingExchange);
				}
				this.bPause = true;
				// Show is modeless and returns at once. bPause is set just before it.
				frmOptions.Show();
			}
			catch
			{
			}
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// _Explorer_ExplorerEvents_10_Event_Close  
		/// shut down the add-in when Outlook closes
		/// </summary>
		private void _Explorer_ExplorerEvents_10_Event_Close()
		{
			// This is logged unconditionally, before teardown.
			fnWriteMessageToLogFile("Outlook Closing at (" + System.DateTime.Now.ToString() + ")");
			// Close can arrive before OnBeginShutdown; ShutdownAddIn's flags and null checks make
			// the later calls harmless.
			this.ShutdownAddIn();
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// _Inspectors_NewInspector
		/// get the contact item shown in a new inspector
		/// </summary>
		/// <param name="Inspector"></param>
		void _Inspectors_NewInspector(Outlook.Inspector Inspector)
		{
			// The as cast yields null when the opened item is not a contact, so other item types
			// raise no exception here.
			Outlook.ContactItem myItem = Inspector.CurrentItem as Outlook.ContactItem;
		}
		#endregion
	}
}
