namespace OFSbasic
{
    partial class misForm1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // the controls of the two share pages, by share number
        private System.Windows.Forms.CheckBox[] chkInUse = new System.Windows.Forms.CheckBox[2];
        private System.Windows.Forms.ComboBox[] cboStoreType = new System.Windows.Forms.ComboBox[2];
        private System.Windows.Forms.ComboBox[] cboFolderType = new System.Windows.Forms.ComboBox[2];
        private System.Windows.Forms.ComboBox[] cboDirection = new System.Windows.Forms.ComboBox[2];
        private System.Windows.Forms.TextBox[] txtDays = new System.Windows.Forms.TextBox[2];
        private System.Windows.Forms.TextBox[] txtGFolder = new System.Windows.Forms.TextBox[2];
        private System.Windows.Forms.Button[] btnBrowseGlobal = new System.Windows.Forms.Button[2];
        private System.Windows.Forms.TextBox[] txtGoogleUser = new System.Windows.Forms.TextBox[2];
        private System.Windows.Forms.TextBox[] txtGooglePswd = new System.Windows.Forms.TextBox[2];
        private System.Windows.Forms.TextBox[] txtLFolder = new System.Windows.Forms.TextBox[2];
        private System.Windows.Forms.Button[] btnBrowseLocal = new System.Windows.Forms.Button[2];

        private System.Windows.Forms.TabControl tabShares;
        private System.Windows.Forms.TextBox txtRefreshRate;
        private System.Windows.Forms.CheckBox chkPromptErrors;
        private System.Windows.Forms.TextBox txtKeyCode;
        private System.Windows.Forms.TextBox txtActCode;
        private System.Windows.Forms.Label lblRegStatus;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabShares = new System.Windows.Forms.TabControl();
            this.txtRefreshRate = new System.Windows.Forms.TextBox();
            this.chkPromptErrors = new System.Windows.Forms.CheckBox();
            this.txtKeyCode = new System.Windows.Forms.TextBox();
            this.txtActCode = new System.Windows.Forms.TextBox();
            this.lblRegStatus = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tabShares
            // 
            this.tabShares.Location = new System.Drawing.Point(12, 12);
            this.tabShares.Name = "tabShares";
            this.tabShares.Size = new System.Drawing.Size(460, 280);
            this.tabShares.TabIndex = 0;
            this.tabShares.TabPages.Add(this.fnInitializeSharePage(0));
            this.tabShares.TabPages.Add(this.fnInitializeSharePage(1));
            // 
            // txtRefreshRate
            // 
            this.txtRefreshRate.Location = new System.Drawing.Point(170, 302);
            this.txtRefreshRate.Name = "txtRefreshRate";
            this.txtRefreshRate.Size = new System.Drawing.Size(60, 20);
            this.txtRefreshRate.TabIndex = 1;
            // 
            // chkPromptErrors
            // 
            this.chkPromptErrors.Location = new System.Drawing.Point(260, 302);
            this.chkPromptErrors.Name = "chkPromptErrors";
            this.chkPromptErrors.Size = new System.Drawing.Size(200, 20);
            this.chkPromptErrors.TabIndex = 2;
            this.chkPromptErrors.Text = "Log details and errors";
            // 
            // txtKeyCode
            // 
            this.txtKeyCode.Location = new System.Drawing.Point(170, 330);
            this.txtKeyCode.Name = "txtKeyCode";
            this.txtKeyCode.Size = new System.Drawing.Size(300, 20);
            this.txtKeyCode.TabIndex = 3;
            // 
            // txtActCode
            // 
            this.txtActCode.Location = new System.Drawing.Point(170, 358);
            this.txtActCode.Name = "txtActCode";
            this.txtActCode.Size = new System.Drawing.Size(300, 20);
            this.txtActCode.TabIndex = 4;
            // 
            // lblRegStatus
            // 
            this.lblRegStatus.Location = new System.Drawing.Point(12, 388);
            this.lblRegStatus.Name = "lblRegStatus";
            this.lblRegStatus.Size = new System.Drawing.Size(300, 20);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(316, 414);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(397, 414);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // misForm1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 451);
            this.Controls.Add(this.tabShares);
            this.Controls.Add(this.fnNewLabel("Refresh Rate (minutes)", 12, 305));
            this.Controls.Add(this.txtRefreshRate);
            this.Controls.Add(this.chkPromptErrors);
            this.Controls.Add(this.fnNewLabel("Registration Key", 12, 333));
            this.Controls.Add(this.txtKeyCode);
            this.Controls.Add(this.fnNewLabel("Activation Code", 12, 361));
            this.Controls.Add(this.txtActCode);
            this.Controls.Add(this.lblRegStatus);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Name = "misForm1";
            this.Text = "OFS Properties";
            this.Load += new System.EventHandler(this.misForm1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The page of one share; its controls are named with the share number (chkInUse0 ...).
        /// </summary>
        private System.Windows.Forms.TabPage fnInitializeSharePage(int i)
        {
            System.Windows.Forms.TabPage oPage = new System.Windows.Forms.TabPage("Share " + (i + 1));
            this.chkInUse[i] = new System.Windows.Forms.CheckBox();
            this.chkInUse[i].Location = new System.Drawing.Point(120, 8);
            this.chkInUse[i].Name = "chkInUse" + i;
            this.chkInUse[i].Text = "In Use";
            this.cboStoreType[i] = this.fnNewCombo("cboStoreType" + i, 34);
            this.cboStoreType[i].SelectedIndexChanged += new System.EventHandler(this.cboStoreType_SelectedIndexChanged);
            this.cboFolderType[i] = this.fnNewCombo("cboFolderType" + i, 60);
            this.cboFolderType[i].Items.AddRange(new object[] { "Calendar", "Contacts", "Tasks", "Email" });
            this.cboDirection[i] = this.fnNewCombo("cboDirection" + i, 86);
            this.cboDirection[i].Items.AddRange(new object[] { "Both", "Global To Local Only", "Local to Global Only" });
            this.txtDays[i] = this.fnNewText("txtDays" + i, 112, 60);
            this.txtGFolder[i] = this.fnNewText("txtGFolder" + i, 138, 230);
            this.btnBrowseGlobal[i] = this.fnNewBrowse("btnBrowseGlobal" + i, 136, i);
            this.btnBrowseGlobal[i].Click += new System.EventHandler(this.btnBrowseGlobal_Click);
            this.txtGoogleUser[i] = this.fnNewText("txtGoogleUser" + i, 164, 230);
            this.txtGooglePswd[i] = this.fnNewText("txtGooglePswd" + i, 190, 230);
            this.txtGooglePswd[i].PasswordChar = '*';
            this.txtLFolder[i] = this.fnNewText("txtLFolder" + i, 216, 230);
            this.txtLFolder[i].ReadOnly = true;
            this.btnBrowseLocal[i] = this.fnNewBrowse("btnBrowseLocal" + i, 214, i);
            this.btnBrowseLocal[i].Click += new System.EventHandler(this.btnBrowseLocal_Click);
            oPage.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.chkInUse[i],
                this.fnNewLabel("Store Type", 8, 37), this.cboStoreType[i],
                this.fnNewLabel("Folder Type", 8, 63), this.cboFolderType[i],
                this.fnNewLabel("Direction", 8, 89), this.cboDirection[i],
                this.fnNewLabel("Days", 8, 115), this.txtDays[i],
                this.fnNewLabel("Global Folder / Feed", 8, 141), this.txtGFolder[i], this.btnBrowseGlobal[i],
                this.fnNewLabel("Google User", 8, 167), this.txtGoogleUser[i],
                this.fnNewLabel("Google Password", 8, 193), this.txtGooglePswd[i],
                this.fnNewLabel("Local Folder", 8, 219), this.txtLFolder[i], this.btnBrowseLocal[i] });
            return oPage;
        }

        private System.Windows.Forms.Label fnNewLabel(string sText, int iX, int iY)
        {
            System.Windows.Forms.Label oLabel = new System.Windows.Forms.Label();
            oLabel.Location = new System.Drawing.Point(iX, iY);
            oLabel.Size = new System.Drawing.Size(iX < 10 ? 110 : 150, 20);
            oLabel.Text = sText;
            return oLabel;
        }

        private System.Windows.Forms.ComboBox fnNewCombo(string sName, int iY)
        {
            System.Windows.Forms.ComboBox oCombo = new System.Windows.Forms.ComboBox();
            oCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            oCombo.Location = new System.Drawing.Point(120, iY);
            oCombo.Name = sName;
            oCombo.Size = new System.Drawing.Size(230, 21);
            return oCombo;
        }

        private System.Windows.Forms.TextBox fnNewText(string sName, int iY, int iWidth)
        {
            System.Windows.Forms.TextBox oText = new System.Windows.Forms.TextBox();
            oText.Location = new System.Drawing.Point(120, iY);
            oText.Name = sName;
            oText.Size = new System.Drawing.Size(iWidth, 20);
            return oText;
        }

        private System.Windows.Forms.Button fnNewBrowse(string sName, int iY, int i)
        {
            System.Windows.Forms.Button oButton = new System.Windows.Forms.Button();
            oButton.Location = new System.Drawing.Point(356, iY);
            oButton.Name = sName;
            oButton.Size = new System.Drawing.Size(75, 23);
            oButton.Tag = i;
            oButton.Text = "Browse";
            oButton.UseVisualStyleBackColor = true;
            return oButton;
        }

        #endregion
    }
}
