// The host's part and no more: plays Outlook for the add-in. It sets up the stand-in Outlook
// (an Exchange mailbox and an Exchange public folder store, each with Calendar, Contacts, Tasks
// and Inbox), loads OFSbasic.Connect as Outlook does, and runs the Windows Forms message loop.
// Each line on standard input is the caption of a toolbar button, which it clicks; "quit" or the
// end of input closes the explorer and unloads the add-in.
using System;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Outlook.Application oOutlook = new Outlook.Application();
            Outlook.Folder oMailboxCalendar = fnAddStore(oOutlook, "Mailbox", Outlook.OlExchangeStoreType.olPrimaryExchangeMailbox);
            fnAddStore(oOutlook, "Public Folders", Outlook.OlExchangeStoreType.olExchangePublicFolder);
            Outlook.Explorer oExplorer = oOutlook.ActiveExplorer();
            oExplorer.CurrentFolder = oMailboxCalendar;

            OFSbasic.Connect oAddIn = new OFSbasic.Connect();
            Array aCustom = new object[0];
            oAddIn.OnConnection(oOutlook, ext_ConnectMode.ext_cm_Startup, oAddIn, ref aCustom);
            oAddIn.OnStartupComplete(ref aCustom);
            Console.WriteLine("Outlook started; type a button caption (Sync Now, Sync Delete, Cancel, OFS Properties) or quit.");

            Control oUiThread = new Control();
            oUiThread.CreateControl();
            Thread oInput = new Thread(() =>
            {
                string sLine;
                while ((sLine = Console.ReadLine()) != null && sLine.Trim() != "quit")
                {
                    string sCaption = sLine.Trim();
                    oUiThread.Invoke((MethodInvoker)(() => fnClick(oExplorer, sCaption)));
                }
                oUiThread.Invoke((MethodInvoker)(() =>
                {
                    Array aEnd = new object[0];
                    oExplorer.Close();
                    oAddIn.OnBeginShutdown(ref aEnd);
                    oAddIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref aEnd);
                    Console.WriteLine("Outlook closed");
                    Application.ExitThread();
                }));
            });
            oInput.IsBackground = true;
            oInput.Start();
            Application.Run();
        }

        private static Outlook.Folder fnAddStore(Outlook.Application oOutlook, string sName, Outlook.OlExchangeStoreType eType)
        {
            Outlook.Folders oFolders = oOutlook.Session.AddStore(sName, eType).GetRootFolder().Folders;
            Outlook.Folder oCalendar = oFolders.Add("Calendar", Outlook.OlItemType.olAppointmentItem);
            oFolders.Add("Contacts", Outlook.OlItemType.olContactItem);
            oFolders.Add("Tasks", Outlook.OlItemType.olTaskItem);
            oFolders.Add("Inbox", Outlook.OlItemType.olMailItem);
            return oCalendar;
        }

        private static void fnClick(Outlook.Explorer oExplorer, string sCaption)
        {
            foreach (Office.CommandBar oBar in oExplorer.CommandBars)
            {
                foreach (Office.CommandBarControl oControl in oBar.Controls)
                {
                    if (oControl.Caption == sCaption && oControl is Office.CommandBarButton)
                    {
                        Console.WriteLine("clicked " + sCaption);
                        ((Office.CommandBarButton)oControl).Execute();
                        return;
                    }
                }
            }
            Console.WriteLine("no button " + sCaption);
        }
    }
}
