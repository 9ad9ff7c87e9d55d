using System;
using System.IO;
using Microsoft.Win32;

namespace OFSbasic
{
	/// <summary>
	/// misShare
	/// one share: an Outlook folder (local) kept in step with a global folder or feed
	/// </summary>
	public class misShare
	{
		// "Y" when the share is synced
		public string sInUse = "N";
		// "Exchange" or "Google"
		public string sStoreType = "Exchange";
		// "Calendar", "Contacts", "Tasks" or "Email"
		public string sFolderType = "Calendar";
		// "Both", "Global To Local Only" or "Local to Global Only"
		public string sDirection = "Both";
		// days ahead that a calendar sync looks
		public string sDays = "30";
		// global folder path (Exchange) or feed address (Google)
		public string sGFolder = "";
		// "none" until a folder is chosen
		public string sGFolderId = "none";
		public string sGStoreId = "none";
		public string sLFolderId = "none";
		public string sLStoreId = "none";
		public string sGoogleUser = "";
		public string sGooglePswd = "";
		// batch offsets: global to local, local to global
		public int iLastSyncNo = 0;
		public int iLastGSyncNo = 0;
	}

	/// <summary>
	/// misReg
	/// the settings of the add-in, kept in the registry under HKEY_CURRENT_USER\Software\misOFS
	/// </summary>
	public class misReg
	{
		private const string sRegKey = "Software\\misOFS";

		public misShare[] misShares = new misShare[] { new misShare(), new misShare() };
		// set by Cancel, cleared when a sync ends
		public int iCancelSync = 0;
		// 1 writes the detail and error lines to the log
		public int iPromptErrors = 0;
		// timer ticks (minutes) between timed syncs
		public int iRefreshRate = 15;
		public string sExpDate = "";
		public string sPrivateHash = "";
		// the registration key and activation code the user entered
		public string sKeyCode = "";
		public string sActCode = "";

		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// misReg
		/// loads the settings, a new install keeps the defaults
		/// </summary>
		public misReg()
		{
			fnLoadRegistry();
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnLoadRegistry
		/// read the settings from the registry
		/// </summary>
		public void fnLoadRegistry()
		{
			try
			{
				using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(sRegKey))
				{
					if (oKey == null)
					{
						return;
					}
					iPromptErrors = Convert.ToInt32(oKey.GetValue("PromptErrors", iPromptErrors));
					iRefreshRate = Convert.ToInt32(oKey.GetValue("RefreshRate", iRefreshRate));
					sExpDate = (string)oKey.GetValue("ExpDate", sExpDate);
					sPrivateHash = (string)oKey.GetValue("PrivateHash", sPrivateHash);
					sKeyCode = (string)oKey.GetValue("KeyCode", sKeyCode);
					sActCode = (string)oKey.GetValue("ActCode", sActCode);
					for (int i = 0; i < misShares.Length; i++)
					{
						using (RegistryKey oShareKey = oKey.OpenSubKey("Share" + i))
						{
							if (oShareKey == null)
							{
								continue;
							}
							misShare oShare = misShares[i];
							oShare.sInUse = (string)oShareKey.GetValue("InUse", oShare.sInUse);
							oShare.sStoreType = (string)oShareKey.GetValue("StoreType", oShare.sStoreType);
							oShare.sFolderType = (string)oShareKey.GetValue("FolderType", oShare.sFolderType);
							oShare.sDirection = (string)oShareKey.GetValue("Direction", oShare.sDirection);
							oShare.sDays = (string)oShareKey.GetValue("Days", oShare.sDays);
							oShare.sGFolder = (string)oShareKey.GetValue("GFolder", oShare.sGFolder);
							oShare.sGFolderId = (string)oShareKey.GetValue("GFolderId", oShare.sGFolderId);
							oShare.sGStoreId = (string)oShareKey.GetValue("GStoreId", oShare.sGStoreId);
							oShare.sLFolderId = (string)oShareKey.GetValue("LFolderId", oShare.sLFolderId);
							oShare.sLStoreId = (string)oShareKey.GetValue("LStoreId", oShare.sLStoreId);
							oShare.sGoogleUser = (string)oShareKey.GetValue("GoogleUser", oShare.sGoogleUser);
							oShare.sGooglePswd = (string)oShareKey.GetValue("GooglePswd", oShare.sGooglePswd);
							oShare.iLastSyncNo = Convert.ToInt32(oShareKey.GetValue("LastSyncNo", oShare.iLastSyncNo));
							oShare.iLastGSyncNo = Convert.ToInt32(oShareKey.GetValue("LastGSyncNo", oShare.iLastGSyncNo));
						}
					}
				}
			}
			catch (System.Exception e)
			{
				fnWriteMessageToLogFile("Error in fnLoadRegistry (" + e.ToString() + ")");
			}
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnSaveRegistry
		/// write the settings back to the registry
		/// </summary>
		public void fnSaveRegistry()
		{
			try
			{
				using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(sRegKey))
				{
					oKey.SetValue("PromptErrors", iPromptErrors);
					oKey.SetValue("RefreshRate", iRefreshRate);
					oKey.SetValue("ExpDate", sExpDate);
					oKey.SetValue("PrivateHash", sPrivateHash);
					oKey.SetValue("KeyCode", sKeyCode);
					oKey.SetValue("ActCode", sActCode);
					for (int i = 0; i < misShares.Length; i++)
					{
						using (RegistryKey oShareKey = oKey.CreateSubKey("Share" + i))
						{
							misShare oShare = misShares[i];
							oShareKey.SetValue("InUse", oShare.sInUse);
							oShareKey.SetValue("StoreType", oShare.sStoreType);
							oShareKey.SetValue("FolderType", oShare.sFolderType);
							oShareKey.SetValue("Direction", oShare.sDirection);
							oShareKey.SetValue("Days", oShare.sDays);
							oShareKey.SetValue("GFolder", oShare.sGFolder);
							oShareKey.SetValue("GFolderId", oShare.sGFolderId);
							oShareKey.SetValue("GStoreId", oShare.sGStoreId);
							oShareKey.SetValue("LFolderId", oShare.sLFolderId);
							oShareKey.SetValue("LStoreId", oShare.sLStoreId);
							oShareKey.SetValue("GoogleUser", oShare.sGoogleUser);
							oShareKey.SetValue("GooglePswd", oShare.sGooglePswd);
							oShareKey.SetValue("LastSyncNo", oShare.iLastSyncNo);
							oShareKey.SetValue("LastGSyncNo", oShare.iLastGSyncNo);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				fnWriteMessageToLogFile("Error in fnSaveRegistry (" + e.ToString() + ")");
			}
		}
		//---------------------------------------------------
		//---------------------------------------------------
		/// <summary>
		/// fnWriteMessageToLogFile
		/// append a line to ofslog.txt in the temp folder
		/// </summary>
		public void fnWriteMessageToLogFile(string sMsg)
		{
			FileStream oFileStream = new FileStream(Path.GetTempPath() + "ofslog.txt", FileMode.Append);
			StreamWriter oStreamWriter = new StreamWriter(oFileStream);

			oStreamWriter.WriteLine(sMsg);
			oStreamWriter.Close();
			oFileStream.Close();
		}
	}
}
