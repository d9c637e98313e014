/*
 * Shows the options dialog where the user enters a user name, password, organization and engine,
 * then signs in against the organization's portal. OnLoad fills the controls from the Options
 * object passed to the constructor. btnOK_Click checks the inputs, tests that the organization
 * page responds, sends a GET request and parses the JSON reply. Whatever the reply says, the
 * entered values are written back into that same Options object, while the activation flag and
 * provider credentials are kept only when the reply says "Y".
 */
using MemoQ.Addins.Common.Localization;
using MemoQ.MTInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Drawing;
using System.Web.Script.Serialization;
using DemoMTPlugin;

namespace SelvoVo
{
    public class WeldaToOptionsForm : Form
    {
        /// <summary>
        /// Collects the values entered in the dialog before they are copied into Options.
        /// </summary>
        class LoginResult
        {
            public string UserName;
            public string Password;
            public bool LoginSuccessful;
            public List<string> SupportedLanguages;
            public string Organization;
            public string Engine; 
            public string Activation;
        }
        private IEnvironment environment;

        /// <summary>
        /// This is the same object the caller passed in; btnOK_Click edits it in place, so the
        /// changes are visible through the caller's reference after the dialog closes.
        /// </summary>
        public WeldaToOptions Options
        { get; set; }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        
        private System.Windows.Forms.TextBox tbUserName;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cbFormattingTags;
        private System.Windows.Forms.Label lblTagsFormatting;
        private System.Windows.Forms.Label lblEngine;
        private System.Windows.Forms.ComboBox cbEngine;
        private System.Windows.Forms.Label lblOrganization;
        private System.Windows.Forms.TextBox tbOrganization;
        public WeldaToOptionsForm(WeldaToOptions settings, IEnvironment environment)
        {
            InitializeComponent();

            this.environment = environment;
            this.Options = settings;

            // OnLoad and btnOK_Click use each item's index as the FormattingAndTagsUsageOption
            // value, so this order must match the enum's numbering: value 1 selects the second
            // item.
            cbFormattingTags.Items.Add(LocalizationHelper.Instance.GetResourceString("Formatting_Tags_Delivered_with_Source"));
            cbFormattingTags.Items.Add(LocalizationHelper.Instance.GetResourceString("Formatting_Tags_Delivered_Untagged"));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.Text = "GaltaLin MT" + " (" + Common.productversion;

            tbUserName.Text = Options.GeneralSettings.UserName;
            tbPassword.Text = Options.SecureSettings.Password;
            tbOrganization.Text =  Options.GeneralSettings.Organization;

            // Places the caret after the existing text in each box.
            tbUserName.SelectionStart = tbUserName.Text.Length;
            tbPassword.SelectionStart = tbPassword.Text.Length;
            tbOrganization.SelectionStart = tbOrganization.Text.Length;

            // A saved engine is found by its position in Common.enginelist, and that position is
            // used as the combo index, so the list must follow the combo's item order. With no
            // saved engine, the second item is selected.
            if (Options.GeneralSettings.Engine != "") {
                cbEngine.SelectedIndex = Common.enginelist.IndexOf(Options.GeneralSettings.Engine);             
            }
            else {
                cbEngine.SelectedIndex = 1;
            }
            
            // Fresh settings hold enum value 0, which selects the first item.
            cbFormattingTags.SelectedIndex = (int)Options.GeneralSettings.FormattingAndTagUsage;
        }

        private void localizeContent()
        {
        }

        private void tbUserNamePassword_TextChanged(object sender, EventArgs e)
        {
        }

        private void WeldaToOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        
        /// <summary>
        /// The button's DialogResult is Cancel, and Escape also triggers it because it is the
        /// form's CancelButton.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// Runs the whole sign-in. At the first failed check it shows a message and returns,
        /// leaving the dialog open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Fields are checked in the order user name, password, organization; the text is
            // trimmed, so a field holding only spaces counts as empty.
            if (tbUserName.Text.Trim() == "") {
                MessageBox.Show("Username must not be empty", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (tbPassword.Text.Trim() == "") {
                MessageBox.Show("Password must not be empty", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

        
            if (tbOrganization.Text.Trim() == "") {
                MessageBox.Show("Organization must not be empty", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Common.checkUrlVisit is asked about the organization's page before signing in; a
            // false result stops here without touching Options.
            if (!Common.checkUrlVisit("http://translate.mt-portal.example/" + tbOrganization.Text.Trim() + "/Index")) {
                MessageBox.Show("The orangization not existed", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The displayed item text is stored as the engine name, and OnLoad later looks that
            // text up in Common.enginelist.
            string engine = cbEngine.SelectedItem.ToString();
            LoginResult result = new LoginResult();
            try
            {
                result.UserName = tbUserName.Text.Trim();
                result.Password = tbPassword.Text.Trim();
                result.Organization = tbOrganization.Text.Trim();
                result.Engine = engine;

                result.SupportedLanguages = new List<string>();
                result.LoginSuccessful = false;
                result.Activation = "";            

                JavaScriptSerializer JSSerializer = new JavaScriptSerializer();
                //Post data to auth server
                string Auth_Server = "http://translate.mt-portal.example/" + tbOrganization.Text.Trim() + "/Index";
                // Each value is percent-encoded with Uri.EscapeDataString, so spaces or ampersands
                // in a name or password cannot split the query.
                string Auth_Query = "?APIKEY=YOUR_API_KEY&username=" + Uri.EscapeDataString(tbUserName.Text.Trim()) + "&password=" + Uri.EscapeDataString(tbPassword.Text.Trim()) + "&company=" + Uri.EscapeDataString(tbOrganization.Text.Trim());
                string Auth_String = Auth_Server + Auth_Query;
                HttpWebRequest AuthReq = (HttpWebRequest)WebRequest.Create(Auth_String);
                AuthReq.Method = "GET";
                AuthReq.ContentType = "application/json";
                AuthReq.UserAgent = null;
                // The timeout is in milliseconds: a request with no response within 10 seconds
                // throws and ends in the catch block.
                AuthReq.Timeout = 10000;
                string retString;
                using (HttpWebResponse AuthResp = (HttpWebResponse)AuthReq.GetResponse())
                {
                    Stream stream = AuthResp.GetResponseStream();
                    // The reply body is read whole as UTF-8 and then parsed as JSON into
                    // Auth_Return.
                    StreamReader myStreamReader = new StreamReader(stream, Encoding.GetEncoding("UTF-8"));
                    retString = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                    stream.Close();
                }

                Auth_Return tmpdata = JSSerializer.Deserialize<Auth_Return>(retString);
                // There are three outcomes. Activation "Y" saves the entries, the activation flag
                // and the provider keys from the reply. Any other value, or none at all, saves the
                // entries but clears the activation flag and all five keys, so the engine later
                // warns that the plugin is not activated.
                if (tmpdata.Activation != null)
                {
                    if (tmpdata.Activation == "Y")
                    {
                        result.LoginSuccessful = true;
                        // On success the fixed list of six engine names is stored as
                        // SupportedLanguages; on the other paths that list is stored empty.
                        result.SupportedLanguages = new List<string>() { "BAIDU", "MICROSOFT", "WATSON", "YANDEX", "GOOGLE", "TENCENT" };
                        Options.GeneralSettings.UserName = result.UserName;
                        Options.SecureSettings.Password = result.Password;
                        Options.GeneralSettings.Organization = result.Organization;
                        Options.GeneralSettings.Engine = result.Engine;
                        Options.GeneralSettings.SupportedLanguages = result.SupportedLanguages.ToArray();
                        // The tag option is read from the combo's index even though the combo is
                        // hidden, so it keeps the value OnLoad selected.
                        Options.GeneralSettings.FormattingAndTagUsage = (FormattingAndTagsUsageOption)cbFormattingTags.SelectedIndex;
                        Options.SecureSettings.Activation = "Y";
                        Options.SecureSettings.Baidu_APP_ID = tmpdata.Baidu_APP_ID;
                        Options.SecureSettings.Baidu_SECRET_KEY = tmpdata.Baidu_SECRET_KEY;
                        Options.SecureSettings.TENCENT_APP_ID = tmpdata.TENCENT_APP_ID;
                        Options.SecureSettings.TENCENT_SECRET_ID = tmpdata.TENCENT_SECRET_ID;
                        Options.SecureSettings.TENCENT_SECRET_KEY = tmpdata.TENCENT_SECRET_KEY;
                        MessageBox.Show("The Galtalin MT configuration has been updated, please re-open file or NEW project to apply the changes", "Note", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        Options.GeneralSettings.UserName = result.UserName;
                        Options.SecureSettings.Password = result.Password;
                        Options.GeneralSettings.Organization = result.Organization;
                        Options.GeneralSettings.Engine = result.Engine;
                        Options.GeneralSettings.SupportedLanguages = result.SupportedLanguages.ToArray();
                        Options.GeneralSettings.FormattingAndTagUsage = (FormattingAndTagsUsageOption)cbFormattingTags.SelectedIndex;
                        Options.SecureSettings.Activation = "";
                        Options.SecureSettings.Baidu_APP_ID = "";
                        Options.SecureSettings.Baidu_SECRET_KEY = "";
                        Options.SecureSettings.TENCENT_APP_ID = "";
                        Options.SecureSettings.TENCENT_SECRET_ID = "";
                        Options.SecureSettings.TENCENT_SECRET_KEY = "";
                        MessageBox.Show("Sorry, GaltaLin MT is not activated. Please contact the GaltaLin MT administrator to activate the plugin", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    Options.GeneralSettings.UserName = result.UserName;
                    Options.SecureSettings.Password = result.Password;
                    Options.GeneralSettings.Organization = result.Organization;
                    Options.GeneralSettings.Engine = result.Engine;
                    Options.GeneralSettings.SupportedLanguages = result.SupportedLanguages.ToArray();
                    Options.GeneralSettings.FormattingAndTagUsage = (FormattingAndTagsUsageOption)cbFormattingTags.SelectedIndex;
                    Options.SecureSettings.Activation = "";
                    Options.SecureSettings.Baidu_APP_ID = "";
                    Options.SecureSettings.Baidu_SECRET_KEY = "";
                    Options.SecureSettings.TENCENT_APP_ID = "";
                    Options.SecureSettings.TENCENT_SECRET_ID = "";
                    Options.SecureSettings.TENCENT_SECRET_KEY = "";
                    MessageBox.Show("Sorry, GaltaLin MT is not activated. Please contact the GaltaLin MT administrator to activate the plugin", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                // This is reached after any handled reply, activated or not. btnOK has no
                // DialogResult of its own, so this assignment is what ends a modal ShowDialog.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Network, timeout and parsing errors show their message. DialogResult is not set,
                // so the dialog stays open for another try.
                MessageBox.Show(ex.Message, "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {

            }           
        }

        /// <summary>
        /// Releases the designer components, then the form itself through the base class.
        /// </summary>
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
        /// Designer-built layout: the tag combo and its label are hidden, the password box masks
        /// input with '*', OK is the AcceptButton so Enter runs btnOK_Click, and the user name and
        /// password boxes share one TextChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbFormattingTags = new System.Windows.Forms.ComboBox();
            this.lblTagsFormatting = new System.Windows.Forms.Label();
            this.lblEngine = new System.Windows.Forms.Label();
            this.cbEngine = new System.Windows.Forms.ComboBox();
            this.lblOrganization = new System.Windows.Forms.Label();
            this.tbOrganization = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(8, 20);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(120, 15);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "User Name:";
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(8, 58);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(120, 15);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(168, 16);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(286, 21);
            this.tbUserName.TabIndex = 1;
            this.tbUserName.TextChanged += new System.EventHandler(this.tbUserNamePassword_TextChanged);
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(168, 54);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(286, 21);
            this.tbPassword.TabIndex = 3;
            this.tbPassword.TextChanged += new System.EventHandler(this.tbUserNamePassword_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOK.Location = new System.Drawing.Point(47, 225);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 21);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(338, 225);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 21);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cbFormattingTags
            // 
            this.cbFormattingTags.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFormattingTags.FormattingEnabled = true;
            this.cbFormattingTags.ItemHeight = 12;
            this.cbFormattingTags.Location = new System.Drawing.Point(168, 167);
            this.cbFormattingTags.Name = "cbFormattingTags";
            this.cbFormattingTags.Size = new System.Drawing.Size(286, 20);
            this.cbFormattingTags.TabIndex = 11;
            this.cbFormattingTags.Visible = false;
            // 
            // lblTagsFormatting
            // 
            this.lblTagsFormatting.Location = new System.Drawing.Point(8, 169);
            this.lblTagsFormatting.Name = "lblTagsFormatting";
            this.lblTagsFormatting.Size = new System.Drawing.Size(135, 18);
            this.lblTagsFormatting.TabIndex = 10;
            this.lblTagsFormatting.Text = "Formatting tags delievered: ";
            this.lblTagsFormatting.Visible = false;
            // 
            // lblEngine
            // 
            this.lblEngine.AutoSize = true;
            this.lblEngine.Location = new System.Drawing.Point(8, 134);
            this.lblEngine.Name = "lblEngine";
            this.lblEngine.Size = new System.Drawing.Size(47, 12);
            this.lblEngine.TabIndex = 6;
            this.lblEngine.Text = "Engine :";
            // 
            // cbEngine
            // 
            this.cbEngine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEngine.FormattingEnabled = true;
            this.cbEngine.ItemHeight = 12;
            this.cbEngine.Items.AddRange(new object[] {
            "BAIDU(NMT)",
            "TENCENT(NMT)",
            "WATSON(SMT)"});
            this.cbEngine.Location = new System.Drawing.Point(168, 130);
            this.cbEngine.Name = "cbEngine";
            this.cbEngine.Size = new System.Drawing.Size(130, 20);
            this.cbEngine.TabIndex = 14;
            // 
            // lblOrganization
            // 
            this.lblOrganization.Location = new System.Drawing.Point(8, 96);
            this.lblOrganization.Name = "lblOrganization";
            this.lblOrganization.Size = new System.Drawing.Size(120, 15);
            this.lblOrganization.TabIndex = 4;
            this.lblOrganization.Text = "Organization:";
            // 
            // tbOrganization
            // 
            this.tbOrganization.Location = new System.Drawing.Point(168, 92);
            this.tbOrganization.Name = "tbOrganization";
            this.tbOrganization.Size = new System.Drawing.Size(286, 21);
            this.tbOrganization.TabIndex = 5;
            // 
            // WeldaToOptionsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(470, 294);
            this.Controls.Add(this.tbOrganization);
            this.Controls.Add(this.lblOrganization);
            this.Controls.Add(this.cbEngine);
            this.Controls.Add(this.lblEngine);
            this.Controls.Add(this.lblTagsFormatting);
            this.Controls.Add(this.cbFormattingTags);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUserName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WeldaToOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WeldaToOptionsForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
