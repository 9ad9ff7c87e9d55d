/*
 * Lets the user pick an Outlook folder from the Exchange stores shown in a tree, and stores it in
 * oSelFolder only when its default item type matches the requested kind. On load, the sType string
 * is mapped to an OlItemType, and each Exchange store becomes a root node with its first level of
 * subfolders listed. Expanding a node lists the subfolders of each of its children, so the tree
 * stays one level ahead of what is visible and nodes that have children show an expand glyph.
 * Every lookup turns a node's FullPath back into a Folder with fnGetFolderFromPath, and errors are
 * appended to ofslog.txt in the temp directory.
 */
using OFSbasic;
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace OFSbasic
{
	
	public partial class misFormBrowseGlobalExch : Form
	{   
        // define button for selecting destination folder and start directory list.        
        private TreeView treeView1;
        private Button button1;
        private Button button2;
        public Microsoft.Office.Interop.Outlook.Application OutlookApp;
        public misReg RegInfo;
        public string sFolderType;
        public OlItemType iFolderType;
        /// <summary>
        /// Stays null when the form is closed with Cancel or the window's close box, or when OK is
        /// pressed on a folder of the wrong type.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Folder oSelFolder;

		public misFormBrowseGlobalExch(Microsoft.Office.Interop.Outlook.Application Application, ref misReg RegA, string sType)
		{
			InitializeComponent();
            OutlookApp = Application;
            RegInfo = RegA;
            sFolderType = sType;
            iFolderType = OlItemType.olMailItem;
		}
		
        private void misFormBrowseGlobalExch_Load(object sender, EventArgs e)
        {
			try 
            {
                TreeNode RootNode;

                // button1_Click compares this with the chosen folder's DefaultItemType.
                switch (sFolderType)
                {
                    case "Calendar":
                        iFolderType = OlItemType.olAppointmentItem;
                        break;
                    case "Contacts":
                        iFolderType = OlItemType.olContactItem;
                        break;
                    case "Tasks":
                        iFolderType = OlItemType.olTaskItem;
                        break;
                    case "Email":
                        iFolderType = OlItemType.olMailItem;
                        break;
                    // An unrecognised type keeps olMailItem, so only mail folders are accepted.
                    default:
                        break;
                }
                 treeView1.BeginUpdate();
                 treeView1.Nodes.Clear();

                 foreach (Store oStore in OutlookApp.Session.Stores)
                 {
                     // Stores whose type is olNotExchange are never added to the tree.
                     if (oStore.ExchangeStoreType != OlExchangeStoreType.olNotExchange)
                     {
                         RootNode = new TreeNode(oStore.DisplayName, 0, 0);
                         treeView1.Nodes.Add(RootNode);
                         // Listing the first level now gives the root node an expand glyph.
                         fnListSubFolders(RootNode);
                     }
                 }
            }
			catch(System.Exception E){ fnWriteMessageToLogFile("Error Loading Global SubFolders Root Error [" + E.ToString() + "]"); }
          // Runs after the catch, so the tree redraws even when listing a store throws.
          treeView1.EndUpdate();
        }
		
        void button1_Click(object sender, EventArgs e)
        {
            Folder oFolder;

            TreeNode Node = treeView1.SelectedNode;
            if (Node == null) { return; }
            // For example, FullPath "StoreName\Inbox\Sub" is resolved segment by segment into the
            // Outlook folder with that path.
            oFolder = fnGetFolderFromPath(Node.FullPath);
            // A path that cannot be resolved gives null and takes the mismatch branch, so the form
            // stays open.
            if (oFolder != null && oFolder.DefaultItemType == iFolderType)
            {
                oSelFolder = oFolder;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Folder Type does not Match!");
                return;
            }

            this.Close();
        }

        void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        public void fnWriteMessageToLogFile(string sMsg)
        {
            // FileMode.Append creates the file if it is absent, and each call opens and closes it
            // again.
            FileStream oFileStream = new FileStream(Path.GetTempPath() + "ofslog.txt", FileMode.Append);
            StreamWriter oStreamWriter = new StreamWriter(oFileStream);
            oStreamWriter.WriteLine(sMsg);
            oStreamWriter.Close();
            oFileStream.Close();
        }

        /// <summary>
        /// Replaces tn's children with the immediate subfolders of its Outlook folder, one level
        /// only, and logs rather than throws on any failure.
        /// </summary>
        void fnListSubFolders(TreeNode tn)
        {
            TreeNode childNode;
            try
            {
                // Clearing first keeps repeated expansions from adding duplicate child nodes.
                tn.Nodes.Clear();
                // iPromptErrors equal to 1 turns on per-folder trace logging.
                if (RegInfo.iPromptErrors == 1)
                {fnWriteMessageToLogFile("Processing SubFolders for [" + tn.Text + "]");}

                Folder oFolder;
                Folders oSubFolders;
                
                try
                {
                    oFolder = fnGetFolderFromPath(tn.FullPath);
                    oSubFolders = oFolder.Folders;
                }
                catch (System.Exception er)
                {
                    fnWriteMessageToLogFile("Error Getting SubFolders in List Local SubFolders Error [" + er.ToString() + "]"); return;
                }

                if (oSubFolders == null) { return; }
                if (oSubFolders.Count < 1) { return; }
                foreach (Folder oSubFolder in oSubFolders)
                    {
                        if (RegInfo.iPromptErrors == 1)
                        {fnWriteMessageToLogFile("Processing SubFolder [" + oSubFolder.Name + "]");}

                        // Image index 1 when unselected, 0 when selected.
                        childNode = new TreeNode(oSubFolder.Name, 1, 0);
                        tn.Nodes.Add(childNode);
                    }
            }
            catch (System.Exception E)
            {
                fnWriteMessageToLogFile("Error Detected in List Local SubFolders Error [" + E.ToString() + "]");
            }
        }

        /// <summary>
        /// For a node below the root, FullPath "Store\Inbox\Sub" yields "Store\Inbox", while a root
        /// node yields its own text. The result is "" if an exception occurs.
        /// </summary>
        string fnGetParentFolder(TreeNode tn)
        {
            string sParentFolder = "";
            // this routine will take tn node and parse to extract the name of the parent folder.
            try
            {
                if (RegInfo.iPromptErrors == 1)
                {fnWriteMessageToLogFile("tn.Index [" + tn.Index.ToString() + "]");}
                if (RegInfo.iPromptErrors == 1)
                {fnWriteMessageToLogFile("tn.Level [" + tn.Level.ToString() + "]");}
                if (tn.Level > 0)
                {
                    sParentFolder = tn.FullPath;
                    sParentFolder = sParentFolder.Substring(0, sParentFolder.LastIndexOf("\\"));
                }
                else
                {
                    sParentFolder = tn.Text;
                }
            }
            catch (System.Exception E)
            {
                fnWriteMessageToLogFile("Error Detected in fnGetParentFolder Error [" + E.ToString() + "]");
            }
            return sParentFolder;
        }

        Folder fnGetFolderFromPath(string sFolderPath)
        {
            Folder fld;
            string sDelimiter = "\\";
            try
            {
                // Accepts paths written as "\\Store\Inbox" by dropping the two leading
                // backslashes.
                if (sFolderPath.StartsWith(@"\\"))
                {
                    sFolderPath = sFolderPath.Remove(0, 2);
                }

                // "Store\Inbox\Sub" splits into ["Store", "Inbox", "Sub"].
                string[] folders = sFolderPath.Split(sDelimiter.ToCharArray());

                //Get the reference of the main folder from the first path segment
                fld = (OutlookApp.Session.Folders[folders[0]]) as Folder;

                if (fld != null)
                {
                    //Loop through the remaining folders in the path and assign it to the MAPIFolder
                    for (int fCount = 1; fCount <= folders.GetUpperBound(0); fCount++)
                    {
                        Folders oSubFolders = fld.Folders;
                        // A name not found among the subfolders ends in null, either through this
                        // cast or through the catch below.
                        fld = oSubFolders[folders[fCount]] as Folder;
                        if (fld == null)
                        {
                            return null;
                        }
                    }
                }

                //Return the MAPIFolder
                return fld;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The children of e.Node are already listed, so this fills in the grandchildren. Each
        /// expansion reloads them from Outlook.
        /// </summary>
        private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            treeView1.BeginUpdate();
            foreach (TreeNode tn in e.Node.Nodes)
            {
                fnListSubFolders(tn);
            }
            treeView1.EndUpdate();
        }
	}    
}
