/*
 * Runs a Windows Mobile chat bot in one tabbed form. A chat tab talks to a single Eliza bot, Auto
 * mode answers each incoming SMS sender with that sender's own bot, and Away mode sends the chosen
 * away message at most once every five minutes per sender while logging the exchange. Load calls
 * InitializeInterface, which builds the dictionaries, the chat bot and the SQL Server CE
 * connection that the conversation list and log views read from. The two mode check boxes go
 * through SwitchFunctions, which sets _appMode and creates or drops the Interceptor, and
 * ReceiveSMS then branches on _appMode. Per-sender state lives in two dictionaries keyed by the
 * cleaned phone number, shared by ReceiveSMS and the Away tab buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Telephony;
using Microsoft.VisualBasic;
using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;
using ElizaMobile.SMS;
using System.Data.Common;
using System.Data.SqlServerCe;

namespace ElizaMobile
{
    /// <summary>
    /// Single window with five tabs: chat, Auto, Away, help and about. The fields below hold the
    /// per-sender state that the SMS handler and the Away tab buttons share.
    /// </summary>
    public class frmEliza : Form
    {
        // constants
        private const int MINUTES_BETWEEN_PINGS = 5;
        /// <summary>
        /// Passed to SwitchFunctions to say which check box raised CheckStateChanged, so the two
        /// values must stay different.
        /// </summary>
        private const short CHECKBOX_AWAY_MODE = 1;
        private const short CHECKBOX_AUTO_MODE = 2;
        /// <summary>
        /// Effect selectors for the FadeType argument of NeatoFade. Any other value matches no
        /// case, so only the final text colour restore runs.
        /// </summary>
        private const int NEATOFADE_EFFECT_FADE_IN = 0;
        private const int NEATOFADE_EFFECT_FADE_OUT = 1;
        private const int NEATOFADE_EFFECT_FADE_BOTH = 2;
        
        // enums
        private enum InterfaceTabs 
        {
            /// <summary>
            /// Values follow the order in which the first three pages are added to tabs in
            /// InitializeComponent.
            /// </summary>
            MOBLIZA = 0,
            AUTO_MODE = 1,
            AWAY_MODE = 2
        }

        /// <summary>
        /// Mode kept in _appMode. OFF is zero, so a new form starts OFF and ReceiveSMS answers
        /// nothing until a mode box is ticked.
        /// </summary>
        private enum AppModes
        { 
            OFF = 0,
            AWAY = 1,
            AUTO = 2
        }

        // API calls
        [DllImport("mapirule.dll")]
        public static extern int DllRegisterServer();

        /// <summary>
        /// Native exports of mapirule.dll reached through P/Invoke. DllRegisterServer and
        /// DllUnregisterServer are the standard COM self-registration entry points.
        /// </summary>
        [DllImport("mapirule.dll")]
        public static extern void DllUnregisterServer();

        /// <summary>
        /// LoadLibrary and FreeLibrary come from coredll.dll, the Windows CE core library, and load
        /// or release a native module by handle.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern IntPtr LoadLibrary(String libName);

        [DllImport("coredll.dll")]
        public static extern Boolean FreeLibrary(IntPtr hLibModule);

        // controls
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tabMobliza;
        private System.Windows.Forms.Button btnSay;
        private System.Windows.Forms.TextBox tbxYou;
        private System.Windows.Forms.TextBox tbxEliza;
        private System.Windows.Forms.TabPage tabAuto;
        private System.Windows.Forms.TextBox tbxElizaSMS;
        private System.Windows.Forms.MenuItem menuMain;
        private System.Windows.Forms.MenuItem miExit;
        private System.Windows.Forms.CheckBox chkModeAuto;
        private System.Windows.Forms.TabPage tabAway;
        private System.Windows.Forms.ComboBox cbxAwayMessages;
        private System.Windows.Forms.Button btnAwayMessageRemove;
        private System.Windows.Forms.Button btnAwayMessageAdd;
        private System.Windows.Forms.TabPage tabHelp;
        private System.Windows.Forms.MenuItem miSoundEnabled;
        private System.Windows.Forms.CheckBox chkModeAway;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Transcript box on the Away tab. Its ClickableTextBox_Clicked event drives
        /// tbxAwayLog_Click, which times two clicks as a double click, and it is passed to
        /// scrollToEnd like any TextBox.
        /// </summary>
        private ClickableTextBox tbxAwayLog;
        /// <summary>
        /// Entry box for a new away message. It is hidden until the first click on
        /// btnAwayMessageAdd and then sits over cbxConversations.
        /// </summary>
        private System.Windows.Forms.TextBox tbxAwayMessage;
        /// <summary>
        /// Typed data set whose AwayMessages table feeds cbxAwayMessages through
        /// awayMessagesBindingSource. awayMessagesTableAdapter fills it in InitializeInterface and
        /// RefreshAwayMessages.
        /// </summary>
        private MoblizzaDataSet moblizzaDataSet;
        private System.Windows.Forms.BindingSource awayMessagesBindingSource;
        private ElizaMobile.MoblizzaDataSetTableAdapters.AwayMessagesTableAdapter awayMessagesTableAdapter;
        private System.Windows.Forms.TextBox tbxHelp;
        private System.Windows.Forms.TabPage tabAbout;
        private System.Windows.Forms.PictureBox picAppLogo;
        private System.Windows.Forms.MenuItem menuSeparator;
        /// <summary>
        /// Lists the logged contacts plus a "(Log)" entry. Each buildConversationsDropdown call
        /// replaces its DataSource, and its SelectedValue is a phone number.
        /// </summary>
        private System.Windows.Forms.ComboBox cbxConversations;
        private System.Windows.Forms.Button btnSaySMS;
        private System.Windows.Forms.TextBox tbxSMS;
        private System.Windows.Forms.Label lblMoblizaVersion;

        // instance vars
        private SMS.Sender smsSender = new SMS.Sender();
        /// <summary>
        /// Read by ReceiveSMS to pick a branch. It is set only in SwitchFunctions and
        /// toggleAwayMode.
        /// </summary>
        private AppModes _appMode;
        /// <summary>
        /// One bot per sender phone number, so each Auto mode sender has an independent
        /// conversation.
        /// </summary>
        private Dictionary<string, Eliza> _conversationsAuto;
        /// <summary>
        /// Away state for each phone number: last ping time, sender name and messages. ReceiveSMS
        /// fills it in both modes, and btnSaySMS_Click fills it as well.
        /// </summary>
        private Dictionary<string, AwayConversation> _conversationsAway;
        /// <summary>
        /// Combined Away mode log shown for the "(Log)" entry. It is created on the first Away mode
        /// message and never cleared by the form.
        /// </summary>
        private StringBuilder _conversationsAwayLog;
        /// <summary>
        /// Held while Auto or Away mode is on. EnableSMSInterception creates it at most once, and
        /// DisableSMSInterception drops the reference.
        /// </summary>
        private Interceptor _interceptor;
        private Eliza _objEliza;   
        /// <summary>
        /// Notification sound for incoming messages. Its path is built from the application folder
        /// when the form is created.
        /// </summary>
        private Sound _SoundPlayer = new Sound(Utility.GetAppPath() + "\\infend.wav");
        /// <summary>
        /// Connection to Moblizza.sdf, shared by buildConversationsDropdown and
        /// populateAwayConversation. It is opened at the end of InitializeInterface and closed in
        /// cleanUpAndQuit.
        /// </summary>
        private SqlCeConnection _objConn = new SqlCeConnection("data source=" + Utility.GetAppPath() + "\\Moblizza.sdf");
        /// <summary>
        /// Last non-restart answer from GetAnswer. btnSay_Click shows it again when Say is pressed
        /// with empty input.
        /// </summary>
        private String _previousAnswer = String.Empty;
        private String _userInput = String.Empty;
        /// <summary>
        /// Makes the first HandleWindowSize call do nothing except clear the flag.
        /// </summary>
        private bool _firstLoad = true;
        /// <summary>
        /// Table behind cbxConversations. It is disposed and replaced on every rebuild.
        /// </summary>
        private DataTable _dtbConversationsList;
        /// <summary>
        /// Time of the last single click on tbxAwayLog. Starting at MinValue makes the first gap
        /// far over 750 ms, so the first click is only recorded and never taken as a double click.
        /// </summary>
        private DateTime _lastAwayLogClickTime = DateTime.MinValue;

        /// <summary>
        /// Builds the controls only. Data, dictionaries and the connection wait for Load to run
        /// InitializeInterface, so ReceiveSMS must not be reached before then.
        /// </summary>
        public frmEliza()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases only the components container. The database connection and the sound player
            // are released in cleanUpAndQuit instead.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates every control, sets the 240 by 268 layout, binds cbxAwayMessages to the
        /// AwayMessages table and wires all handlers, including Load and Resize. Layout is
        /// suspended during setup and resumed at the end, so the controls are laid out once.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEliza));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuMain = new System.Windows.Forms.MenuItem();
            this.miSoundEnabled = new System.Windows.Forms.MenuItem();
            this.menuSeparator = new System.Windows.Forms.MenuItem();
            this.miExit = new System.Windows.Forms.MenuItem();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabMobliza = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSay = new System.Windows.Forms.Button();
            this.tbxYou = new System.Windows.Forms.TextBox();
            this.tbxEliza = new System.Windows.Forms.TextBox();
            this.tabAuto = new System.Windows.Forms.TabPage();
            this.chkModeAuto = new System.Windows.Forms.CheckBox();
            this.tbxElizaSMS = new System.Windows.Forms.TextBox();
            this.tabAway = new System.Windows.Forms.TabPage();
            this.btnSaySMS = new System.Windows.Forms.Button();
            this.tbxSMS = new System.Windows.Forms.TextBox();
            this.cbxConversations = new System.Windows.Forms.ComboBox();
            this.tbxAwayMessage = new System.Windows.Forms.TextBox();
            this.tbxAwayLog = new ClickableTextBox();
            this.chkModeAway = new System.Windows.Forms.CheckBox();
            this.awayMessagesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.cbxAwayMessages = new System.Windows.Forms.ComboBox();
            this.moblizzaDataSet = new MoblizzaDataSet();
            this.btnAwayMessageRemove = new System.Windows.Forms.Button();
            this.btnAwayMessageAdd = new System.Windows.Forms.Button();
            this.tabHelp = new System.Windows.Forms.TabPage();
            this.tbxHelp = new System.Windows.Forms.TextBox();
            this.tabAbout = new System.Windows.Forms.TabPage();
            this.lblMoblizaVersion = new System.Windows.Forms.Label();
            this.picAppLogo = new System.Windows.Forms.PictureBox();
            this.awayMessagesTableAdapter = new ElizaMobile.MoblizzaDataSetTableAdapters.AwayMessagesTableAdapter();
            this.tabs.SuspendLayout();
            this.tabMobliza.SuspendLayout();
            this.tabAuto.SuspendLayout();
            this.tabAway.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.awayMessagesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.moblizzaDataSet)).BeginInit();
            this.tabHelp.SuspendLayout();
            this.tabAbout.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuMain);
            // 
            // menuMain
            // 
            this.menuMain.MenuItems.Add(this.miSoundEnabled);
            this.menuMain.MenuItems.Add(this.menuSeparator);
            this.menuMain.MenuItems.Add(this.miExit);
            this.menuMain.Text = "Menu";
            // 
            // miSoundEnabled
            // 
            this.miSoundEnabled.Checked = true;
            this.miSoundEnabled.Text = "Sound";
            this.miSoundEnabled.Click += new System.EventHandler(this.miSoundEnabled_Click);
            // 
            // menuSeparator
            // 
            this.menuSeparator.Text = "-";
            // 
            // miExit
            // 
            this.miExit.Text = "Exit";
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabMobliza);
            this.tabs.Controls.Add(this.tabAuto);
            this.tabs.Controls.Add(this.tabAway);
            this.tabs.Controls.Add(this.tabHelp);
            this.tabs.Controls.Add(this.tabAbout);
            this.tabs.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(240, 268);
            this.tabs.TabIndex = 0;
            // 
            // tabMobliza
            // 
            this.tabMobliza.BackColor = System.Drawing.SystemColors.ControlDark;
            this.tabMobliza.Controls.Add(this.label1);
            this.tabMobliza.Controls.Add(this.btnSay);
            this.tabMobliza.Controls.Add(this.tbxYou);
            this.tabMobliza.Controls.Add(this.tbxEliza);
            this.tabMobliza.Location = new System.Drawing.Point(0, 0);
            this.tabMobliza.Name = "tabMobliza";
            this.tabMobliza.Size = new System.Drawing.Size(240, 240);
            this.tabMobliza.Text = "Mobliza";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.Gainsboro;
            this.label1.Location = new System.Drawing.Point(8, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(114, 20);
            this.label1.Text = "Mobliza says:";
            // 
            // btnSay
            // 
            this.btnSay.BackColor = System.Drawing.Color.Gainsboro;
            this.btnSay.Location = new System.Drawing.Point(190, 162);
            this.btnSay.Name = "btnSay";
            this.btnSay.Size = new System.Drawing.Size(43, 68);
            this.btnSay.TabIndex = 7;
            this.btnSay.Text = "Say";
            this.btnSay.Click += new System.EventHandler(this.btnSay_Click);
            // 
            // tbxYou
            // 
            this.tbxYou.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbxYou.Location = new System.Drawing.Point(6, 162);
            this.tbxYou.MaxLength = 160;
            this.tbxYou.Multiline = true;
            this.tbxYou.Name = "tbxYou";
            this.tbxYou.Size = new System.Drawing.Size(178, 68);
            this.tbxYou.TabIndex = 6;
            // 
            // tbxEliza
            // 
            this.tbxEliza.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbxEliza.Location = new System.Drawing.Point(7, 27);
            this.tbxEliza.Multiline = true;
            this.tbxEliza.Name = "tbxEliza";
            this.tbxEliza.ReadOnly = true;
            this.tbxEliza.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxEliza.Size = new System.Drawing.Size(228, 129);
            this.tbxEliza.TabIndex = 5;
            // 
            // tabAuto
            // 
            this.tabAuto.BackColor = System.Drawing.SystemColors.ControlDark;
            this.tabAuto.Controls.Add(this.chkModeAuto);
            this.tabAuto.Controls.Add(this.tbxElizaSMS);
            this.tabAuto.Location = new System.Drawing.Point(0, 0);
            this.tabAuto.Name = "tabAuto";
            this.tabAuto.Size = new System.Drawing.Size(232, 237);
            this.tabAuto.Text = "Auto";
            // 
            // chkModeAuto
            // 
            this.chkModeAuto.BackColor = System.Drawing.SystemColors.ControlDark;
            this.chkModeAuto.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.chkModeAuto.ForeColor = System.Drawing.Color.Gainsboro;
            this.chkModeAuto.Location = new System.Drawing.Point(8, 4);
            this.chkModeAuto.Name = "chkModeAuto";
            this.chkModeAuto.Size = new System.Drawing.Size(92, 20);
            this.chkModeAuto.TabIndex = 1;
            this.chkModeAuto.Text = "Enabled";
            this.chkModeAuto.CheckStateChanged += new System.EventHandler(this.chkModeAuto_CheckStateChanged);
            // 
            // tbxElizaSMS
            // 
            this.tbxElizaSMS.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbxElizaSMS.Location = new System.Drawing.Point(8, 30);
            this.tbxElizaSMS.Multiline = true;
            this.tbxElizaSMS.Name = "tbxElizaSMS";
            this.tbxElizaSMS.ReadOnly = true;
            this.tbxElizaSMS.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxElizaSMS.Size = new System.Drawing.Size(225, 209);
            this.tbxElizaSMS.TabIndex = 0;
            // 
            // tabAway
            // 
            this.tabAway.BackColor = System.Drawing.SystemColors.ControlDark;
            this.tabAway.Controls.Add(this.btnSaySMS);
            this.tabAway.Controls.Add(this.tbxSMS);
            this.tabAway.Controls.Add(this.cbxConversations);
            this.tabAway.Controls.Add(this.tbxAwayMessage);
            this.tabAway.Controls.Add(this.tbxAwayLog);
            this.tabAway.Controls.Add(this.chkModeAway);
            this.tabAway.Controls.Add(this.cbxAwayMessages);
            this.tabAway.Controls.Add(this.btnAwayMessageRemove);
            this.tabAway.Controls.Add(this.btnAwayMessageAdd);
            this.tabAway.Location = new System.Drawing.Point(0, 0);
            this.tabAway.Name = "tabAway";
            this.tabAway.Size = new System.Drawing.Size(240, 240);
            this.tabAway.Text = "Away";
            // 
            // btnSaySMS
            // 
            this.btnSaySMS.Location = new System.Drawing.Point(195, 195);
            this.btnSaySMS.Name = "btnSaySMS";
            this.btnSaySMS.Size = new System.Drawing.Size(38, 44);
            this.btnSaySMS.TabIndex = 8;
            this.btnSaySMS.Text = "say";
            this.btnSaySMS.Click += new System.EventHandler(this.btnSaySMS_Click);
            // 
            // tbxSMS
            // 
            this.tbxSMS.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbxSMS.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tbxSMS.Location = new System.Drawing.Point(8, 195);
            this.tbxSMS.MaxLength = 160;
            this.tbxSMS.Multiline = true;
            this.tbxSMS.Name = "tbxSMS";
            this.tbxSMS.Size = new System.Drawing.Size(186, 43);
            this.tbxSMS.TabIndex = 7;
            // 
            // cbxConversations
            // 
            this.cbxConversations.BackColor = System.Drawing.Color.WhiteSmoke;
            this.cbxConversations.DisplayMember = "PersonName";
            this.cbxConversations.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.cbxConversations.Location = new System.Drawing.Point(8, 52);
            this.cbxConversations.Name = "cbxConversations";
            this.cbxConversations.Size = new System.Drawing.Size(226, 25);
            this.cbxConversations.TabIndex = 6;
            this.cbxConversations.ValueMember = "PhoneNumber";
            this.cbxConversations.SelectedIndexChanged += new System.EventHandler(this.cbxConversations_SelectedIndexChanged);
            // 
            // tbxAwayMessage
            // 
            this.tbxAwayMessage.BackColor = System.Drawing.Color.Gainsboro;
            this.tbxAwayMessage.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.tbxAwayMessage.Location = new System.Drawing.Point(8, 53);
            this.tbxAwayMessage.MaxLength = 160;
            this.tbxAwayMessage.Name = "tbxAwayMessage";
            this.tbxAwayMessage.Size = new System.Drawing.Size(225, 24);
            this.tbxAwayMessage.TabIndex = 5;
            this.tbxAwayMessage.Visible = false;
            // 
            // tbxAwayLog
            // 
            this.tbxAwayLog.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbxAwayLog.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tbxAwayLog.Location = new System.Drawing.Point(8, 79);
            this.tbxAwayLog.Multiline = true;
            this.tbxAwayLog.Name = "tbxAwayLog";
            this.tbxAwayLog.ReadOnly = true;
            this.tbxAwayLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxAwayLog.Size = new System.Drawing.Size(225, 114);
            this.tbxAwayLog.TabIndex = 4;
            this.tbxAwayLog.ClickableTextBox_Clicked += new ClickableTextBox.onClick(this.tbxAwayLog_Click);
            // 
            // chkModeAway
            // 
            this.chkModeAway.BackColor = System.Drawing.SystemColors.ControlDark;
            this.chkModeAway.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.chkModeAway.ForeColor = System.Drawing.Color.Gainsboro;
            this.chkModeAway.Location = new System.Drawing.Point(8, 4);
            this.chkModeAway.Name = "chkModeAway";
            this.chkModeAway.Size = new System.Drawing.Size(96, 20);
            this.chkModeAway.TabIndex = 3;
            this.chkModeAway.Text = "Away";
            this.chkModeAway.CheckStateChanged += new System.EventHandler(this.chkModeAway_CheckStateChanged);
            // 
            // awayMessagesBindingSource
            // 
            this.awayMessagesBindingSource.DataMember = "AwayMessages";
            this.awayMessagesBindingSource.DataSource = this.moblizzaDataSet;
            // 
            // cbxAwayMessages
            // 
            this.cbxAwayMessages.BackColor = System.Drawing.Color.WhiteSmoke;
            this.cbxAwayMessages.DataSource = this.awayMessagesBindingSource;
            this.cbxAwayMessages.DisplayMember = "AwayMessageText";
            this.cbxAwayMessages.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.cbxAwayMessages.Location = new System.Drawing.Point(8, 27);
            this.cbxAwayMessages.Name = "cbxAwayMessages";
            this.cbxAwayMessages.Size = new System.Drawing.Size(226, 25);
            this.cbxAwayMessages.TabIndex = 2;
            this.cbxAwayMessages.ValueMember = "AwayMessageID";
            // 
            // moblizzaDataSet
            // 
            this.moblizzaDataSet.DataSetName = "MoblizzaDataSet";
            this.moblizzaDataSet.Prefix = "";
            this.moblizzaDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // btnAwayMessageRemove
            // 
            this.btnAwayMessageRemove.BackColor = System.Drawing.Color.Gainsboro;
            this.btnAwayMessageRemove.Location = new System.Drawing.Point(123, 3);
            this.btnAwayMessageRemove.Name = "btnAwayMessageRemove";
            this.btnAwayMessageRemove.Size = new System.Drawing.Size(41, 21);
            this.btnAwayMessageRemove.TabIndex = 1;
            this.btnAwayMessageRemove.Text = "-";
            this.btnAwayMessageRemove.Click += new System.EventHandler(this.btnAwayMessageRemove_Click);
            // 
            // btnAwayMessageAdd
            // 
            this.btnAwayMessageAdd.BackColor = System.Drawing.Color.Gainsboro;
            this.btnAwayMessageAdd.Location = new System.Drawing.Point(191, 3);
            this.btnAwayMessageAdd.Name = "btnAwayMessageAdd";
            this.btnAwayMessageAdd.Size = new System.Drawing.Size(41, 21);
            this.btnAwayMessageAdd.TabIndex = 0;
            this.btnAwayMessageAdd.Text = "+";
            this.btnAwayMessageAdd.Click += new System.EventHandler(this.btnAwayMessageAdd_Click);
            // 
            // tabHelp
            // 
            this.tabHelp.BackColor = System.Drawing.Color.Gray;
            this.tabHelp.Controls.Add(this.tbxHelp);
            this.tabHelp.Location = new System.Drawing.Point(0, 0);
            this.tabHelp.Name = "tabHelp";
            this.tabHelp.Size = new System.Drawing.Size(232, 237);
            this.tabHelp.Text = "Help";
            // 
            // tbxHelp
            // 
            this.tbxHelp.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tbxHelp.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.tbxHelp.Location = new System.Drawing.Point(8, 8);
            this.tbxHelp.Multiline = true;
            this.tbxHelp.Name = "tbxHelp";
            this.tbxHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbxHelp.Size = new System.Drawing.Size(225, 229);
            this.tbxHelp.TabIndex = 0;
            // 
            // tabAbout
            // 
            this.tabAbout.BackColor = System.Drawing.Color.DarkGray;
            this.tabAbout.Controls.Add(this.lblMoblizaVersion);
            this.tabAbout.Controls.Add(this.picAppLogo);
            this.tabAbout.Location = new System.Drawing.Point(0, 0);
            this.tabAbout.Name = "tabAbout";
            this.tabAbout.Size = new System.Drawing.Size(232, 237);
            this.tabAbout.Text = "?";
            // 
            // lblMoblizaVersion
            // 
            this.lblMoblizaVersion.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblMoblizaVersion.Font = new System.Drawing.Font("Calibri", 14F, System.Drawing.FontStyle.Regular);
            this.lblMoblizaVersion.Location = new System.Drawing.Point(6, 205);
            this.lblMoblizaVersion.Name = "lblMoblizaVersion";
            this.lblMoblizaVersion.Size = new System.Drawing.Size(220, 24);
            this.lblMoblizaVersion.Text = "(version)";
            this.lblMoblizaVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // picAppLogo
            // 
            this.picAppLogo.Image = ((System.Drawing.Image)(resources.GetObject("picAppLogo.Image")));
            this.picAppLogo.Location = new System.Drawing.Point(10, 5);
            this.picAppLogo.Name = "picAppLogo";
            this.picAppLogo.Size = new System.Drawing.Size(220, 120);
            this.picAppLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // awayMessagesTableAdapter
            // 
            this.awayMessagesTableAdapter.ClearBeforeFill = true;
            // 
            // frmEliza
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tabs);
            this.Menu = this.mainMenu1;
            this.Name = "frmEliza";
            this.Text = "Mobliza™";
            this.Load += new System.EventHandler(this.frmEliza_Load);
            this.Resize += new System.EventHandler(this.frmEliza_Resize);
            this.tabs.ResumeLayout(false);
            this.tabMobliza.ResumeLayout(false);
            this.tabAuto.ResumeLayout(false);
            this.tabAway.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.awayMessagesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.moblizzaDataSet)).EndInit();
            this.tabHelp.ResumeLayout(false);
            this.tabAbout.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Handle user clicks on "Say" button: respond to the user and refresh app scrollingview
        /// Enables "ENTER" to send user input
        /// </summary>
        private void btnSay_Click(object sender, EventArgs e)
        {
            // The input is lowercased here, and GetAnswer uppercases it again before it reaches
            // the bot.
            string input = tbxYou.Text.Trim().ToLower();

            // get rid of transcript to conserve memory / prevent overflow
            if (tbxEliza.Text.Length > tbxEliza.MaxLength * 0.95)
                tbxEliza.Text = string.Empty;


            // Only the answer is appended, never the user's words. Typing "hello" appends the
            // bot's lowercased reply and a line break, then empties the input box.
            if (input != String.Empty)
            {
                // The answer is fetched first, since "restart" resets the transcript.
                string answer = GetAnswer(input);
                tbxEliza.Text = tbxEliza.Text + answer;
                scrollToEnd(this.tbxEliza);
                tbxYou.Text = String.Empty;
            }
            else
            {
                // Empty input repeats _previousAnswer. After a restart this is still the answer
                // from before the restart, because GetAnswer leaves it unchanged on restart.
                tbxEliza.Text = tbxEliza.Text + _previousAnswer;
                scrollToEnd(this.tbxEliza);
                tbxYou.Text = String.Empty;
            }
            tbxYou.Focus();
        }

        /// <summary>
        /// ENTER SMS interception mode here
        /// </summary>
        private void EnableSMSInterception()
        {
            // The null check keeps repeated mode switches from building a second Interceptor. The
            // form itself is passed to the constructor.
            if (_interceptor == null)
                _interceptor = new Interceptor(this);
        }

        /// <summary>
        /// LEAVE SMS interception mode here
        /// </summary>
        private void DisableSMSInterception()
        {
            // Only drops the form's reference, so the next EnableSMSInterception creates a fresh
            // Interceptor.
            _interceptor = null;
        }

        /// <summary>
        /// Get and format a response to an incoming SMS
        /// </summary>
        public void ReceiveSMS(String phoneNumber,
                               String smsMessage,
                               String senderName)
        {
            // Public, so code outside the form can hand over an incoming message. The number is
            // cleaned, the message is cut to 160 characters and bad input is rejected. Then
            // _appMode picks a branch: AUTO answers with the sender's own bot, and AWAY logs the
            // message and may reply with the away text. OFF has no case, so nothing is sent or
            // logged.
            string answer = String.Empty;

            
            // Trimmed before the bracket check and the length limits, so padding does not count
            // toward the length.
            phoneNumber = phoneNumber.Trim();

            // shorten messages to 160 characters
            smsMessage = Strings.Left(smsMessage, 160).Trim();

            #region Get "Sender Phone Number" - it's weird: <sender phone number>
            // The sender may arrive as a display name with the number in angle brackets, and the
            // text between the last '<' and the last '>' is kept. For "Pat <5551234>" the indexes
            // are 4 and 12, so Substring(5, 7) gives "5551234".
            if ((phoneNumber != string.Empty) &&
                (phoneNumber.Contains("<")) &&
                (phoneNumber.Contains(">"))) 
            {
                try 
                {
                    // If the last '>' comes before the last '<', the length is negative and
                    // Substring throws. The catch empties the number, so the length check below
                    // rejects the message.
                    phoneNumber = phoneNumber.Substring(phoneNumber.LastIndexOf('<') + 1, 
                                                        phoneNumber.LastIndexOf('>') - phoneNumber.LastIndexOf('<') - 1);
                }
                catch 
                {
                    phoneNumber = string.Empty;
                }
            }
            #endregion

            // Catch BAD messages:
            // number is too long/short, message is empty...
            if ((phoneNumber.Length > 3) &&
                (phoneNumber.Length < 21) &&
                (smsMessage.Length > 0))
            {
                // Reached only for numbers of 4 to 20 characters with a message that is not empty
                // after trimming. A 3-digit number, for example, skips both branches.
                switch (_appMode)
                {
                    // A sender's bot is created on their first message. A later message of exactly
                    // "restart", in any case, swaps in a new bot, and that new bot is still asked
                    // to answer "RESTART".
                    case AppModes.AUTO:
                        if (!_conversationsAuto.Keys.Contains(phoneNumber))
                            _conversationsAuto.Add(phoneNumber, createEliza());
                        else
                            if (smsMessage.ToLower() == "restart")
                                _conversationsAuto[phoneNumber] = createEliza();

                        // The bot gets the message uppercased and its reply is lowercased. A reply
                        // over 160 characters, one SMS, is replaced by a fixed short request.
                        answer = _conversationsAuto[phoneNumber].getResponse(smsMessage.ToUpper()).ToLower();

                        if (answer.Length > 160)
                            answer = "Sorry, could you be more succinct?";
                        // The message is sent before logging, so the exchange is logged below even
                        // when the send fails.
                        SendSMS(phoneNumber, answer);

                        // add a conversation to the Away Mode object if it doesn't exist - since we might switch to away mode at some point
                        if (!_conversationsAway.Keys.Contains(phoneNumber))
                        {
                            // lastPing starts at MinValue, so if Away mode is switched on later,
                            // this sender's next text gets the away message at once.
                            _conversationsAway.Add(phoneNumber, new AwayConversation());
                            _conversationsAway[phoneNumber].lastPing = DateTime.MinValue;
                            _conversationsAway[phoneNumber].senderName = getFirstName(senderName);
                            _conversationsAway[phoneNumber].senderPhoneNumber = phoneNumber;
                        }

                        // Both sides are logged with date and time, so the history is already
                        // there if Away mode is turned on later.
                        _conversationsAway[phoneNumber].AddMessage(
                            string.Format("{0} {1}> {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), smsMessage));
                        _conversationsAway[phoneNumber].AddMessage(
                            string.Format("{0} {1} [Mobliza]> {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), answer));

                        
                        // update the combobox if anything's changed...
                        buildConversationsDropdown();

                        // get rid of transcript to conserver memory / prevent overflow
                        if (tbxElizaSMS.Text.Length > tbxElizaSMS.MaxLength * 0.95)
                            tbxElizaSMS.Text = string.Empty;

                        // Auto tab lines read like "Pat> hi", then " [Mobliza]> reply", each
                        // ending in a line break. The phone number stands in when no sender name
                        // came with the message.
                        tbxElizaSMS.Text += string.Format("{0}> {1}{2} [Mobliza]> {3}{2}",
                            (senderName == string.Empty) ? phoneNumber : senderName,
                            smsMessage,
                            Environment.NewLine,
                            answer);
                        scrollToEnd(tbxElizaSMS);

						// buildConversationsDropdown has just replaced the DataSource, so this
						// reads whichever entry the rebuilt list has selected. Column 0 is its
						// phone number, which is empty for "(Log)".
						DataRowView dataRow = (DataRowView)cbxConversations.SelectedItem;
						populateAwayConversation(dataRow[0].ToString());

                        break;
                    // The message is logged, and the away text is sent back unless this sender was
                    // answered less than MINUTES_BETWEEN_PINGS ago.
                    case AppModes.AWAY:

                        // add a conversation to Away Mode object if it doesn't exist
                        if (!_conversationsAway.Keys.Contains(phoneNumber))
                        {
                            _conversationsAway.Add(phoneNumber, new AwayConversation());
                            _conversationsAway[phoneNumber].lastPing = DateTime.MinValue;
                            _conversationsAway[phoneNumber].senderName = getFirstName(senderName);
                            _conversationsAway[phoneNumber].senderPhoneNumber = phoneNumber;
                        }
    
                        _conversationsAway[phoneNumber].AddMessage(
                            string.Format("{0} {1}> {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), smsMessage));

                        // Ping the requesting user with the away message
                        // If it's the first ping OR it's been over X minutes since last ping...
                        if ((_conversationsAway[phoneNumber].lastPing == DateTime.MinValue) || 
                            (DateTime.Now.Subtract(_conversationsAway[phoneNumber].lastPing).TotalMinutes > MINUTES_BETWEEN_PINGS))
                        {
                            // The gap must exceed 5 minutes. With a ping at minute 0, a text at
                            // minute 4 gets no reply, while one at minute 6 gets the away text and
                            // moves lastPing to minute 6. btnSaySMS_Click also sets lastPing, so
                            // the user's own reply restarts the quiet period.
                            _conversationsAway[phoneNumber].lastPing = DateTime.Now;
                            // The reply is the away message shown in cbxAwayMessages with its
                            // placeholders filled, using the sender name passed through
                            // getFirstName.
                            answer = GetAwayMessageAnswer(smsMessage, senderName, true); // get the message and send it
                            SendSMS(phoneNumber, answer);
                            _conversationsAway[phoneNumber].AddMessage(
                                string.Format("{0} {1} [Away]> {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), answer));
                        }

                        // The combined log is built on the first Away mode message, so the "(Log)"
                        // entry shows nothing before then.
                        if (_conversationsAwayLog == null)
                            _conversationsAwayLog = new StringBuilder();

                        // get rid of transcript to conserve memory / prevent overflow
                        if (tbxAwayLog.Text.Length > tbxAwayLog.MaxLength * 0.95)
                            tbxAwayLog.Text = string.Empty;


                        // This line goes to the combined log, not to the text box. The box shows
                        // it only when populateAwayConversation loads the "(Log)" entry.
                        _conversationsAwayLog.Append(
                            string.Format("{0} {1} [Away]> {2}{3}",
                            (senderName == string.Empty) ? phoneNumber : senderName,
                            DateTime.Now.ToShortTimeString(),
                            smsMessage,
                            Environment.NewLine));
                        scrollToEnd(tbxAwayLog);

                        // refresh the conversation dataBinding
						dataRow = (DataRowView)cbxConversations.SelectedItem;
						// buildConversationsDropdown replaces the DataSource, which resets the
						// selection. The chosen entry is found again by its name after the rebuild,
						// since a new contact can move it, and dataRow is taken before the rebuild.
						String lastSelection = dataRow[1].ToString();
                        buildConversationsDropdown();
						// FindStringExact returns -1 when the name is no longer listed. A changed
						// index raises SelectedIndexChanged, whose handler reloads the log as
						// well.
						cbxConversations.SelectedIndex = cbxConversations.FindStringExact(lastSelection);

						populateAwayConversation(dataRow[0].ToString());
						// The log box flashes white and back. With WhiteSmoke (red 245) each step
						// sleeps 245/50 = 4 ms over 11 steps each way, so the UI thread stops for
						// at least about 88 ms.
						NeatoFade(tbxAwayLog, NEATOFADE_EFFECT_FADE_BOTH, true);
                        break;
                }
            }
            // Runs after the switch, so a rejected message still plays the sound while a mode is
            // on. Playback errors are ignored.
            if ((miSoundEnabled.Checked) && (_appMode != AppModes.OFF))
            {
                try 
                {
                    this._SoundPlayer.Play();
                }
                catch { }
            }
        }

        /// <summary>
        /// Send SMS response to caller
        /// </summary>
        private void SendSMS(String phoneNumber, String smsMessage)
        {
            // Two attempts are made, and a failure on the first is silent. A failure on the second
            // is written to the Auto tab transcript whatever the mode, and the caller is never
            // told.
            try
            {
                Sender.SendMessage(phoneNumber, smsMessage);
            }
            catch
            {
                // try again...
                try
                {
                    Sender.SendMessage(phoneNumber, smsMessage);
                }
                catch (Exception ex)
                {
                    tbxElizaSMS.Text += string.Format("Mobliza> ** error sending response: {0} **{1}", ex.Message, Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Builds a bot from Mobliza_Standard.dat in the app folder. The chat tab is left alone, so
        /// it also serves an Auto mode conversation.
        /// </summary>
        private Eliza createEliza()
        {
            // The StreamReader is closed straight after the Eliza constructor, so the constructor
            // must read all it needs before it returns. A missing file throws out of this method.
            string strFileName = Utility.GetAppPath();
            System.IO.TextReader tr = new System.IO.StreamReader(strFileName + "\\Mobliza_Standard.dat");
            Eliza objEliza = new Eliza(tr);
            tr.Close();
            tr.Dispose();

            return objEliza;
        }

        /// <summary>
        /// Resets the chat tab to the greeting and clears the input. The fresh bot goes into the
        /// caller's variable through ref, so passing _objEliza replaces the chat bot.
        /// </summary>
        private void restartEliza(ref Eliza ElizaInstance)
        {
            tbxEliza.Text = "Hey, I'm Mobliza. How may I help you?" + Environment.NewLine;
            tbxYou.Text = String.Empty;
            tbxYou.Focus();

            ElizaInstance = createEliza();
        }

        /// <summary>
        /// Adjust layout for the current window size.  Guess it's not really needed for CE...
        /// </summary>
        private void HandleWindowSize()
        {
            // The first call only clears _firstLoad, and later calls from Resize apply the layout.
            // Only screen heights of 480 and 640 have layouts; any other height keeps the current
            // layout but still scrolls the transcripts.
            if (!_firstLoad)
            {
                Rectangle r = Screen.PrimaryScreen.Bounds;
                switch (r.Height)
                {
                    // Places every control for a 320 by 188 client area. On the Away tab, the away
                    // message list moves to the top row and the mode box moves beside the
                    // conversation list.
                    case 480:
                        tabs.Location = new Point(0, 0);
                        tabs.Size = new System.Drawing.Size(320, 188);

                        tabMobliza.Location = new Point(0, 0);
                        tabMobliza.Size = new Size(320, 160);
                        label1.Location = new Point(8, 4);
                        label1.Size = new Size(114, 20);
                        btnSay.Location = new Point(275, 93);
                        btnSay.Size = new System.Drawing.Size(43, 50);
                        tbxYou.Location = new Point(8, 93);
                        tbxYou.Size = new Size(260, 50);
                        tbxEliza.Location = new Point(8, 27);
                        tbxEliza.Size = new Size(310, 60);

                        tabAuto.Location = new Point(0, 0);
                        tabAuto.Size = new Size(337, 160);
                        this.chkModeAuto.Location = new Point(8, 4);
                        this.chkModeAuto.Size = new Size(92, 20);
                        tbxElizaSMS.Location = new Point(8, 30);
                        tbxElizaSMS.Size = new Size(305, 127);

                        tabAway.Location = new Point(0, 0);
                        tabAway.Size = new Size(337, 160);

                        tbxAwayMessage.Location = new Point(7, 28);
                        tbxAwayMessage.Size = new Size(216, 24);
                        tbxAwayLog.Location = new Point(8, 50);
                        tbxAwayLog.Size = new Size(310, 70);
                        this.chkModeAway.Location = new Point(235, 28);
                        this.chkModeAway.Size = new Size(96, 20);
                        this.cbxAwayMessages.Location = new Point(8, 3);
                        this.cbxAwayMessages.Size = new Size(226, 25);
                        this.cbxConversations.Location = new Point(8, 28);
                        this.cbxConversations.Size = new System.Drawing.Size(226, 25);
                        this.btnAwayMessageRemove.Location = new Point(235, 3);
                        this.btnAwayMessageRemove.Size = new Size(41, 21);
                        this.btnAwayMessageAdd.Location = new Point(278, 3);
                        this.btnAwayMessageAdd.Size = new Size(41, 21);
                        this.btnSaySMS.Location = new Point(275, 125);
                        this.btnSaySMS.Size = new Size(43, 35);
                        this.tbxSMS.Location = new Point(8, 125);
                        this.tbxSMS.Size = new Size(260, 35);

                        tabHelp.Location = new Point(0, 0);
                        tabHelp.Size = new Size(337, 160);
                        tbxHelp.Location = new Point(8, 8);
                        tbxHelp.Size = new Size(305, 149);

                        tabAbout.Location = new Point(0, 0);
                        tabAbout.Size = new Size(337, 160);
                        picAppLogo.Location = new Point(56, 7);
                        picAppLogo.Size = new Size(220, 120);

                        // look and feel
                        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
                        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
                        this.AutoScroll = true;
                        this.ClientSize = new System.Drawing.Size(320, 188);

                        this.tabs.ResumeLayout(false);
                        this.tabMobliza.ResumeLayout(false);
                        this.tabAuto.ResumeLayout(false);
                        this.tabAway.ResumeLayout(false);
                        this.tabHelp.ResumeLayout(false);
                        this.tabAbout.ResumeLayout(false);
                        this.ResumeLayout(false);
                        break;
                    // Sets sizes close to those in InitializeComponent, for a 240 by 268 client
                    // area.
                    case 640:
                        //VGA - let's use teh default *640x480VGA - hyAh? ;)
                        this.tabs.SuspendLayout();
                        this.tabMobliza.SuspendLayout();
                        this.tabAuto.SuspendLayout();
                        this.tabAway.SuspendLayout();
                        this.tabHelp.SuspendLayout();
                        this.tabAbout.SuspendLayout();
                        this.SuspendLayout();

                        tabs.Location = new Point(0, 0);
                        tabs.Size = new Size(240, 268);

                        tabMobliza.Location = new Point(0, 0);
                        tabMobliza.Size = new Size(240, 240);
                        label1.Location = new Point(8, 4);
                        label1.Size = new Size(114, 20);
                        btnSay.Location = new Point(190, 162);
                        btnSay.Size = new Size(43, 68);
                        tbxYou.Location = new Point(6, 162);
                        tbxYou.Size = new Size(178, 68);
                        tbxEliza.Location = new Point(7, 27);
                        tbxEliza.Size = new Size(228, 129);

                        tabAuto.Location = new Point(0, 0);
                        tabAuto.Size = new Size(232, 237);
                        this.chkModeAuto.Location = new Point(8, 4);
                        this.chkModeAuto.Size = new Size(92, 20);
                        tbxElizaSMS.Location = new Point(8, 30);
                        tbxElizaSMS.Size = new Size(225, 209);

                        tabAway.Location = new Point(0, 0);
                        tabAway.Size = new Size(232, 237);
                        tbxAwayMessage.Location = new Point(8, 59);
                        tbxAwayMessage.Size = new Size(224, 24);
                        tbxAwayLog.Location = new Point(8, 79);
                        tbxAwayLog.Size = new Size(225, 114);
                        this.chkModeAway.Location = new Point(8, 4);
                        this.chkModeAway.Size = new Size(96, 20);
                        this.cbxAwayMessages.Location = new Point(7, 27);
                        this.cbxAwayMessages.Size = new Size(226, 25);
                        this.btnAwayMessageRemove.Location = new Point(123, 3);
                        this.btnAwayMessageRemove.Size = new Size(41, 21);
                        this.btnAwayMessageAdd.Location = new Point(191, 3);
                        this.btnAwayMessageAdd.Size = new Size(41, 21);
                        this.btnSaySMS.Location = new Point(195, 195);
                        this.btnSaySMS.Size = new Size(38, 44);
                        this.tbxSMS.Location = new Point(8, 195);
                        this.tbxSMS.Size = new Size(186, 43);
                        this.cbxConversations.Location = new Point(8, 52);
                        this.cbxConversations.Size = new System.Drawing.Size(226, 25);

                        tabHelp.Location = new Point(0, 0);
                        tabHelp.Size = new Size(232, 237);
                        tbxHelp.Location = new Point(8, 8);
                        tbxHelp.Size = new Size(225, 229);

                        tabAbout.Location = new Point(0, 0);
                        tabAbout.Size = new Size(240, 240);
                        picAppLogo.Location = new Point(10, 5);
                        picAppLogo.Size = new Size(220, 120);

                        // look and feel
                        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
                        this.ClientSize = new System.Drawing.Size(240, 268);

                        this.tabs.ResumeLayout(false);
                        this.tabMobliza.ResumeLayout(false);
                        this.tabAuto.ResumeLayout(false);
                        this.tabAway.ResumeLayout(false);
                        this.tabHelp.ResumeLayout(false);
                        this.tabAbout.ResumeLayout(false);
                        this.ResumeLayout(false);
                        break;
                }

                // scroll each eliza_text about using scrollToEnd method for it's session...
                this.scrollToEnd(this.tbxEliza);
                // Each transcript is scrolled back to its end, so its last lines show after the
                // layout change.
                this.scrollToEnd(this.tbxElizaSMS);
                this.scrollToEnd(this.tbxAwayLog);
                
            }
            _firstLoad = false;
        }

        /// <summary>
        /// Get (the string) response from Eliza
        /// </summary>
        private string GetAnswer(string question)
        {
            // Returns an empty string for "restart". btnSay_Click appends this as nothing after
            // restartEliza has written the greeting.
            string answer = string.Empty;

            // The comparison is lowercased, so "Restart" also restarts the bot.
            if (question.ToLower() == "restart")
            {
                restartEliza(ref _objEliza);
            }
            else
            {
				// The bot gets uppercase text, and its reply is lowercased with a line break
				// added, ready to append to the transcript.
				answer = _objEliza.getResponse(question.ToUpper()).ToLower() + Environment.NewLine;
                _previousAnswer = answer;
            }

            return answer;
        }

        /// <summary>
        /// Builds the log combo dropdown
        /// </summary>
        private void buildConversationsDropdown()
        {
            // DISTINCT covers both columns, so a number logged under two sender names appears
            // twice. DbDataAdapter.Fill opens a closed connection for the call and closes it
            // again, which lets InitializeInterface call this before it opens _objConn.
            DataTable dtb = new DataTable();
            string strSql = "select distinct phoneNumber, messageSender from Conversations order by messageSender asc";

            // fetch the list of phone numbers from the log...
            using (SqlCeCommand objCmd = new SqlCeCommand(strSql, this._objConn))
            {
                using (SqlCeDataAdapter dta = new SqlCeDataAdapter(objCmd))
                {
                    dta.Fill(dtb);
                }
            }

            // clear the datasource of this cbx...
            if (_dtbConversationsList != null)
            {
                _dtbConversationsList.Dispose();
                _dtbConversationsList = null;
            }

            _dtbConversationsList = new DataTable();
            DataRow rw;
            // Columns are read by position elsewhere: 0 is the phone number (the value), 1 the
            // display text and 2 the raw sender name.
            _dtbConversationsList.Columns.Add("phoneNumber", System.Type.GetType("System.String"));
            _dtbConversationsList.Columns.Add("contactName", System.Type.GetType("System.String"));
            _dtbConversationsList.Columns.Add("messageSender", System.Type.GetType("System.String"));
            _dtbConversationsList.AcceptChanges();

            for (Int32 i = 0; i < dtb.Rows.Count; i++)
            {
                rw = _dtbConversationsList.NewRow();
                rw[0] = dtb.Rows[i]["phoneNumber"].ToString();

                // The display text is "name (number)", for example "Pat (5551234)", or just the
                // number when no sender name was stored.
                rw[1] = dtb.Rows[i]["messageSender"].ToString() == string.Empty
                    ? dtb.Rows[i]["phoneNumber"].ToString()
                    : string.Format("{0} ({1})",
                        dtb.Rows[i]["messageSender"].ToString(), dtb.Rows[i]["phoneNumber"].ToString());
                rw[2] = dtb.Rows[i]["messageSender"].ToString();

                _dtbConversationsList.Rows.Add(rw);
                _dtbConversationsList.AcceptChanges();
            }

            /// To display a message about selecting a contact...
            rw = _dtbConversationsList.NewRow();

            // Adds an entry with an empty phone number, for which populateAwayConversation shows
            // the combined away log. btnSaySMS_Click and tbxAwayLog_Click treat index 0 as the log
            // entry, and this row means the list is never empty.
            rw[0] = string.Empty;
            rw[1] = "(Log)";

            _dtbConversationsList.Rows.Add(rw);
            _dtbConversationsList.AcceptChanges();


            // Binding the sorted view replaces the previous DataSource, which resets the selection
            // and can raise SelectedIndexChanged. ValueMember and DisplayMember are then set to
            // this table's columns.
            _dtbConversationsList.DefaultView.Sort = "contactName asc";
            cbxConversations.DataSource = _dtbConversationsList.DefaultView;
            cbxConversations.ValueMember = "phoneNumber";
            cbxConversations.DisplayMember = "contactName";
        }

        /// <summary>
        /// Runs once from Load. The usage warning is modal, so nothing else loads until it is
        /// closed. The dictionaries created here must exist before ReceiveSMS or btnSaySMS_Click
        /// run.
        /// </summary>
        private void InitializeInterface()    
        {
            UsageWarning frm = new UsageWarning();
            frm.ShowDialog();
            frm.Dispose();

            // User is waiting...
            Cursor.Current = Cursors.WaitCursor;

           // initialize
            _conversationsAuto = new Dictionary<string, Eliza>();
            buildConversationsDropdown();
            _conversationsAway = new Dictionary<string, AwayConversation>();

            // load help file
            TextReader tr = new StreamReader(Utility.GetAppPath() + "\\AboutMobliza.txt");
            string strHelpFileContents = tr.ReadToEnd();
            tr.Close();
            tr.Dispose();
            tr = null;
            // Bare line feeds in the help file become the platform line break, so the multiline
            // box shows separate lines.
            tbxHelp.Text = strHelpFileContents.Replace("\n", Environment.NewLine);
            
            // Creates the chat bot and writes the greeting into the chat tab.
            restartEliza(ref _objEliza);

            // cbxAwayMessages is bound to this table, so its list appears once the fill is done.
            awayMessagesTableAdapter.Fill(this.moblizzaDataSet.AwayMessages);
            this.buildConversationsDropdown();

            // Shows the version number of the executing assembly.
            lblMoblizaVersion.Text = string.Format("version {0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // If this is the first HandleWindowSize call, it only clears _firstLoad, and a later
            // Resize applies the layout.
            if (Screen.PrimaryScreen.Bounds.Height != 640)
                HandleWindowSize();

			// Opened last and left open for the form's lifetime. The fills above ran on a
			// connection that each adapter opened and closed itself.
			_objConn.Open();
            Cursor.Current = Cursors.Default;

        }

        /// <summary>
        /// Used when refreshing the away messages... a slow method...
        /// </summary>
        private void RefreshAwayMessages()
        {
            // ClearBeforeFill is set on this adapter, so the table is replaced rather than added
            // to. ResetBindings and the DataSource assignment make the combo box reread rows after
            // an insert or delete made through a separate adapter.
            this.awayMessagesTableAdapter.Fill(this.moblizzaDataSet.AwayMessages);
            this.awayMessagesBindingSource.ResetBindings(false);
            this.cbxAwayMessages.DataSource = this.awayMessagesBindingSource;
        }

        /// <summary>
        /// Drops interception and the per-sender state, closes and disposes the connection, and
        /// forces a collection. Any exception is swallowed, and the finally block still calls
        /// Application.Exit.
        /// </summary>
        private void cleanUpAndQuit()
        {
            try
            {
                DisableSMSInterception();

			    _conversationsAuto.Clear();
                _conversationsAuto = null;

                _conversationsAway.Clear();
                _conversationsAway = null;
                _objEliza = null;
                _SoundPlayer = null;

                // close the db
                if (_objConn != null)
                {
                    if (_objConn.State != System.Data.ConnectionState.Closed) _objConn.Close();
                    _objConn.Dispose();
                }

                // release memory
                GC.Collect();
                GC.WaitForPendingFinalizers();

                Application.Exit();
            }
            catch
            {
            }
            finally
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Scrolls a textbox to the bottom
        /// </summary>
        private void scrollToEnd(TextBox textbox)
        {
            try
            {
                if (textbox.Text.Length > 0)
                {
                    // Putting the caret on the last character and scrolling to it brings the
                    // bottom into view. Empty text is skipped because the index would be -1.
                    textbox.SelectionStart = textbox.Text.Length - 1;
                    textbox.ScrollToCaret();
                }
            }
            catch { }
        }

        /// <summary>
        /// Enable/Disable Away Mode
        /// </summary>
        private void toggleAwayMode(bool enabled)
        {
            // Enabling unchecks the Auto box, which raises its CheckStateChanged. That nested
            // SwitchFunctions call changes nothing because Away is still checked, and then
            // _appMode becomes AWAY. Disabling changes neither _appMode nor interception;
            // SwitchFunctions handles those afterwards.
            if (enabled)
            {
                this.chkModeAuto.Checked = false;
                _appMode = AppModes.AWAY;

                this.btnAwayMessageRemove.Visible = true;
                this.btnAwayMessageAdd.Visible = true;
                this.cbxConversations.Visible = true;
                this.cbxAwayMessages.Visible = true;
                this.tbxSMS.Visible = true;
                this.btnSaySMS.Visible = true;
                EnableSMSInterception();
                buildConversationsDropdown();
            }
            else
            {
                this.btnAwayMessageRemove.Visible = true;
                this.btnAwayMessageAdd.Visible = true;
                this.cbxConversations.Visible = true;
                this.cbxAwayMessages.Visible = true;
                this.tbxSMS.Visible = true;
                this.btnSaySMS.Visible = true;

                buildConversationsDropdown();
            }

            // When no reply is being typed, index 0, the log entry, is selected.
            // buildConversationsDropdown always adds that row, so index 0 exists.
            if (tbxSMS.Text.Length == 0)
                cbxConversations.SelectedIndex = 0;
        }

        /// <summary>
        /// Switch Functionality between two different modes
        /// </summary>
        private void SwitchFunctions(int checkedBox)
        {
            // The checks run in order, and unchecking a box here raises its CheckStateChanged,
            // which re-enters this method before the current call goes on. Ticking Auto while Away
            // is on unchecks Away, and that nested call runs toggleAwayMode(false). Back here,
            // _appMode becomes AUTO, and the last check finds Auto still ticked.
            if ((checkedBox == CHECKBOX_AWAY_MODE) &&
                (this.chkModeAway.Checked) &&
                (this.cbxAwayMessages.Items.Count > 0))
            {
                toggleAwayMode(true);
            }

            if ((checkedBox == CHECKBOX_AWAY_MODE) &&
                (!this.chkModeAway.Checked))
            {
                toggleAwayMode(false);
            }

            // Away mode needs at least one message to send. Ticking it with an empty list unchecks
            // it again, and the nested call turns the mode off if Auto is off too; then a message
            // explains why.
            if ((checkedBox == CHECKBOX_AWAY_MODE) &&
                (this.chkModeAway.Checked) &&
                (this.cbxAwayMessages.Items.Count == 0))
            {
                this.chkModeAway.Checked = false;
                MessageBox.Show("Sorry, you must have at least one Away Message to use this feature.", "Whoops");

            }

            if ((checkedBox == CHECKBOX_AUTO_MODE) && 
                (this.chkModeAuto.Checked))
            {
                this.chkModeAway.Checked = false;

                _appMode = AppModes.AUTO;
                EnableSMSInterception();
            }

            // Runs last for either box, so any path that ends with both boxes clear leaves the app
            // OFF with the interceptor released.
            if ((!this.chkModeAway.Checked) && (!this.chkModeAuto.Checked))
            {
                _appMode = AppModes.OFF;
                DisableSMSInterception();
            }
        }

        /// <summary>
        /// Fades a control's backcolor to white (255) or from white to grey
        /// </summary>
        private void NeatoFade(Control itemToFade, int FadeType, bool fadeTextToo)
        {
            // The original text colour is restored at the end; the back colour ends at the shade it
            // started from.
            Color originalColor = itemToFade.ForeColor;
            // The starting shade is the red channel of the back colour, and each step sets red,
            // green and blue alike, so the effect suits grey colours. Each step waits shade/50 ms,
            // at least 1: Gainsboro (red 220) gives 4 ms per step and 36 steps each way.
            // Thread.Sleep blocks the calling thread, so on the UI thread the form does not
            // respond until the fade ends.
            int greyShade = itemToFade.BackColor.R;
            int maxShade = 255;
            int delaySpeed = (greyShade / 50) == 0 ? 1 : (greyShade / 50);

            switch (FadeType)
            {
                // Steps from white down to the starting shade, so the back colour ends where it
                // began.
                case NEATOFADE_EFFECT_FADE_IN:
                    if (!fadeTextToo)
                    {
                        for (int i = maxShade; i >= greyShade; i--)
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                    }
                    else
                    {
                        // With fadeTextToo, the text takes the same shade as the background during
                        // the fade and is restored after the switch.
                        for (int i = maxShade; i >= greyShade; i--)
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            itemToFade.ForeColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                    }
                    break;
                // Steps from the starting shade up to white and leaves the back colour white.
                case NEATOFADE_EFFECT_FADE_OUT:
                    if (!fadeTextToo)
                    {
                        for (int i = greyShade; i <= maxShade; i++)
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                    }
                    else
                    {
                        for (int i = greyShade; i <= maxShade; i++)
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            itemToFade.ForeColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                    }
                    break;
                // Goes up to white and back to the starting shade, taking twice as long as a
                // single fade.
                case NEATOFADE_EFFECT_FADE_BOTH:
                    if (!fadeTextToo)
                    {
                        for (int i = greyShade; i <= maxShade; i++) // down
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                        for (int i = maxShade; i >= greyShade; i--) // up
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                    }
                    else
                    {
                        for (int i = greyShade; i <= maxShade; i++) // down
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            itemToFade.ForeColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                        for (int i = maxShade; i >= greyShade; i--) // up
                        {
                            itemToFade.BackColor = Color.FromArgb(i, i, i);
                            itemToFade.ForeColor = Color.FromArgb(i, i, i);
                            System.Threading.Thread.Sleep(delaySpeed);
                        }
                    }
                    break;
            }
            itemToFade.ForeColor = originalColor;
        }

        /// <summary>
        /// Parses the first name out of an SMS sender string
        /// </summary>        
        private string getFirstName(string stringToParse)
        {
            // Returns the second space-separated word when it is not numeric, and otherwise the
            // input unchanged. A one-word string has no index 1 and a null string fails on Split;
            // both exceptions are caught and the input is returned. "Dr Pat" gives "Pat", while
            // "Pat 5551234" stays whole.
            try
            {
                if (!Information.IsNumeric(stringToParse.Split(' ')[1]))
                    stringToParse = stringToParse.Split(' ')[1];
            }
            catch
            { }

            return stringToParse;
        }

        /// <summary>
        /// Returns an Away Message answer -- parses %t, %d, %n from the away message
        /// </summary>
        private string GetAwayMessageAnswer(string smsMessage, string smsSender, bool tryToGetFirstName)
        {
            // Fills the away message shown in cbxAwayMessages: %d becomes today's short date, %t
            // the short time and %n the trimmed sender.
            string answer = String.Empty;

            // With tryToGetFirstName, the sender goes through getFirstName first, so only one word
            // of a two-word name is used.
            if (tryToGetFirstName)
                smsSender = this.getFirstName(smsSender);

            answer = cbxAwayMessages.Text.Replace("%d", DateTime.Now.ToShortDateString())
                                         .Replace("%t", DateTime.Now.ToShortTimeString())
                                         .Replace("%n", smsSender.Trim());
            return answer;
        }

        /// <summary>
        /// Fills tbxAwayLog with one number's stored messages, oldest first. An empty number or
        /// "(Log)" shows the combined away log instead. The number is passed as an NVarChar
        /// parameter, not written into the SQL text.
        /// </summary>
        private void populateAwayConversation(string phoneNumber)
        {
            // fetch a datatable of all entries for this number (ordered by timestamp)
            if ((phoneNumber.Length > 0) && (phoneNumber != "(Log)"))
            {
                DataTable dtb = new DataTable();
                string strSql = "select messageText from Conversations where phoneNumber = @phoneNumber order by messageTimeStamp asc";

                // fetch the messages for this number from the log...
                using (SqlCeCommand objCmd = new SqlCeCommand(strSql, this._objConn))
                {
                    objCmd.Parameters.Add(new SqlCeParameter("@phoneNumber", phoneNumber));
                    objCmd.Parameters[0].SqlDbType = System.Data.SqlDbType.NVarChar;

                    using (SqlCeDataAdapter dta = new SqlCeDataAdapter(objCmd))
                    {
                        dta.Fill(dtb);
                    }
                }

                // build the log text...
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < dtb.Rows.Count; i++)
                    {
                        // Each stored message goes on its own line, in messageTimeStamp order.
                        sb.Append(dtb.Rows[i][0]);
                        sb.Append(Environment.NewLine);
                    }

                    tbxAwayLog.Text = sb.ToString();
                    sb = null;
                    dtb.Dispose();
                    dtb = null;
                }
            }
            else
                tbxAwayLog.Text = (_conversationsAwayLog != null) ? _conversationsAwayLog.ToString() : string.Empty;

            this.scrollToEnd(tbxAwayLog);
        }

        /// <summary>
        /// Load runs after the constructor, once the controls exist, so InitializeInterface can
        /// show dialogs and fill bound controls.
        /// </summary>
        private void frmEliza_Load(object sender, EventArgs e)
        {
            InitializeInterface();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            cleanUpAndQuit();
        }

        private void miSoundEnabled_Click(object sender, EventArgs e)
        {
            // Only flips the check mark, which ReceiveSMS reads for every incoming message.
            miSoundEnabled.Checked = !miSoundEnabled.Checked;
        }

        private void btnAwayMessageRemove_Click(object sender, EventArgs e)
        {
            // Removes only with a selection and more than one message, so Away mode always keeps
            // one to send. The delete goes through a separate adapter, and RefreshAwayMessages
            // then rereads the table.
            if ((this.cbxAwayMessages.SelectedItem != null) && (this.cbxAwayMessages.Items.Count != 1))
            {
                cbxAwayMessages.Enabled = false;
                tbxAwayMessage.Enabled = false;

                // simulate latency
                NeatoFade(tbxAwayMessage, NEATOFADE_EFFECT_FADE_BOTH, true);

                // remove the away message from the database and refresh all away messages
                ElizaMobile.MoblizzaDataSetTableAdapters.AwayMessagesTableAdapter adapter = new ElizaMobile.MoblizzaDataSetTableAdapters.AwayMessagesTableAdapter();
                // SelectedValue is the AwayMessageID column, the ValueMember, cast to int for the
                // adapter's Delete.
                adapter.Delete((int)cbxAwayMessages.SelectedValue);
                adapter.Dispose();
                adapter = null;

                this.RefreshAwayMessages();

                // restore the defaults
                cbxAwayMessages.Enabled = true;

                NeatoFade(tbxAwayMessage, NEATOFADE_EFFECT_FADE_BOTH, true);        // weird glitch with this control disappearing or not...
                tbxAwayMessage.Enabled = true;
                tbxSMS.Focus();
            }
            else
                if (this.cbxAwayMessages.Items.Count == 1)
                    MessageBox.Show("Sorry, you must have at least one Away Message in your list. Otherwise, what's the point? :)", "Whoops");
                else
                    if (this.cbxAwayMessages.SelectedItem == null)
                        MessageBox.Show("Sorry, you must first select an Away Message to remove. Otherwise, what's the point? :)", "Whoops");
        }

        private void btnAwayMessageAdd_Click(object sender, EventArgs e)
        {
            // The first click swaps the conversation list for the hidden entry box. The second
            // click saves the text if it is over 3 characters after trimming, then swaps back.
            // "brb" is dropped and "away" is saved; either way the box closes and is emptied.
            if (!tbxAwayMessage.Visible)
            {
                cbxAwayMessages.Enabled = false;
                cbxConversations.Enabled = false;

                NeatoFade(cbxConversations, NEATOFADE_EFFECT_FADE_BOTH, true);
                cbxConversations.Visible = false;

                tbxAwayMessage.Enabled = true;
                tbxAwayMessage.Visible = true;
                NeatoFade(tbxAwayMessage, NEATOFADE_EFFECT_FADE_BOTH, true);

                tbxAwayMessage.Focus();
            }
            else
            {
                if (tbxAwayMessage.Text.Trim().Length > 3)
                {
                    // add the away message and refresh all away messages
                    ElizaMobile.MoblizzaDataSetTableAdapters.AwayMessagesTableAdapter adapter = new ElizaMobile.MoblizzaDataSetTableAdapters.AwayMessagesTableAdapter();
                    adapter.Insert(tbxAwayMessage.Text.Trim());
                    adapter.Dispose();
                    adapter = null;

                    this.RefreshAwayMessages();
                    // Selects the new message by its text. With duplicates, FindStringExact picks
                    // the first match.
                    this.cbxAwayMessages.SelectedIndex = this.cbxAwayMessages.FindStringExact(this.tbxAwayMessage.Text.Trim());
                }

                tbxAwayMessage.Enabled = false;
                NeatoFade(tbxAwayMessage, NEATOFADE_EFFECT_FADE_BOTH, true);
                tbxAwayMessage.Visible = false;
                tbxAwayMessage.Text = string.Empty;

                cbxConversations.Enabled = true;
                cbxConversations.Visible = true;
                cbxAwayMessages.Enabled = true;
                NeatoFade(cbxConversations, NEATOFADE_EFFECT_FADE_BOTH, true);
                cbxConversations.Enabled = true;

                tbxSMS.Focus();
            }
        }

        /// <summary>
        /// Both boxes share SwitchFunctions, which also runs when code changes a box's Checked
        /// value.
        /// </summary>
        private void chkModeAway_CheckStateChanged(object sender, EventArgs e)
        {
            SwitchFunctions(CHECKBOX_AWAY_MODE);
        }

        private void chkModeAuto_CheckStateChanged(object sender, EventArgs e)
        {
            SwitchFunctions(CHECKBOX_AUTO_MODE);
        }

        /// <summary>
        /// Every resize reapplies the layout for the screen height and rescrolls the transcripts.
        /// </summary>
        private void frmEliza_Resize(object sender, EventArgs e)
        {
            this.HandleWindowSize();
        }


        #region Away Log Tab Functionality

        /// <summary>
        /// Column 0 of the selected row is the phone number, which is empty for "(Log)", so picking
        /// the log entry shows the combined away log.
        /// </summary>
        private void cbxConversations_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataRowView dataRow = (DataRowView)cbxConversations.SelectedItem;
            populateAwayConversation(dataRow[0].ToString());
            scrollToEnd(tbxAwayLog);
            tbxSMS.Focus();
        }

        private void btnSaySMS_Click(object sender, EventArgs e)
        {
            // Index 0 is treated as the log entry, which has no number to send to.
            if (cbxConversations.SelectedIndex != 0)
            {
                // The reply is trimmed, cut to 160 characters and lowercased; nothing is sent when
                // it is empty.
                string input = Strings.Left(tbxSMS.Text.Trim(), 160).ToLower();
                if (input != string.Empty)
                {
                    // Input stays disabled while SendSMS runs, so the same text cannot be sent
                    // twice.
                    btnSaySMS.Enabled = false;
                    tbxSMS.Enabled = false;

                    // deliver the message and log it
                    SendSMS(cbxConversations.SelectedValue.ToString(),
                            input);

                    // A contact listed only from the database is added as ReceiveSMS adds a
                    // new one, under the sender name stored for it.
                    if (!_conversationsAway.Keys.Contains(cbxConversations.SelectedValue.ToString()))
                    {
                        _conversationsAway.Add(cbxConversations.SelectedValue.ToString(), new AwayConversation());
                        _conversationsAway[cbxConversations.SelectedValue.ToString()].senderName = ((DataRowView)cbxConversations.SelectedItem)["messageSender"].ToString();
                        _conversationsAway[cbxConversations.SelectedValue.ToString()].senderPhoneNumber = cbxConversations.SelectedValue.ToString();
                    }

                    _conversationsAway[cbxConversations.SelectedValue.ToString()].AddMessage(
                        string.Format("{0} {1} [self]> {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), input));
                    // Setting lastPing here holds back an Away mode reply to this contact for
                    // MINUTES_BETWEEN_PINGS after the user's own message.
                    _conversationsAway[cbxConversations.SelectedValue.ToString()].lastPing = DateTime.Now;


                    // The log is reloaded from the database, not from the in-memory entry.
                    populateAwayConversation(cbxConversations.SelectedValue.ToString());

                    tbxSMS.Text = string.Empty;

                    btnSaySMS.Enabled = true;
                    tbxSMS.Enabled = true;

                }
            }
            else
                MessageBox.Show("You cannot send a message to the log. You must select a person to send a message to. Thanks.", "Whoops");


        }

        #endregion

        #region Away Log Tab Functionality

        /// <summary>
        /// Two clicks under 750 ms apart count as a double click. With the first click at 0 ms, a
        /// second at 500 ms opens the message options for the selected contact, while one at 900 ms
        /// just becomes the new first click. The double-click path returns without updating
        /// _lastAwayLogClickTime.
        /// </summary>
        private void tbxAwayLog_Click(object sender, EventArgs e)
        {
            /// is this a doubleClick?
            /// I know... this is weak, but the compact framework lacks a doubleClick()....
            if ((DateTime.Now != DateTime.MinValue) && (DateTime.Now.Subtract(_lastAwayLogClickTime).TotalMilliseconds < 750))
            {
                if (cbxConversations.SelectedIndex != 0)
                {
                    // The options form gets the selected phone number and runs modally, and the
                    // list is rebuilt only after it closes.
                    frmMessageOptions frmOptions = new frmMessageOptions();
                    frmOptions.phoneNumber = cbxConversations.SelectedValue.ToString();
                    frmOptions.ShowDialog();
                    frmOptions.Dispose();

                    // The options can clear conversations, so the dropdown is rebuilt from what
                    // is stored. The chosen entry stays chosen while it is still listed, else
                    // the "(Log)" row is chosen.
                    String lastSelection = cbxConversations.Text;
                    buildConversationsDropdown();
                    // Math.Max turns a -1 from FindStringExact into 0, the log entry.
                    cbxConversations.SelectedIndex = Math.Max(0, cbxConversations.FindStringExact(lastSelection));
                    populateAwayConversation(cbxConversations.SelectedValue.ToString());
                }
                return;
            }

            /// set new time for doubleClick
            _lastAwayLogClickTime = DateTime.Now;
        }
        #endregion
    }
}
