using System.ComponentModel;
using System.Windows.Forms;

namespace BoltReporter
{
    public partial class MainForm
    {
        private IContainer components = null;

        // Configuration section
        private GroupBox groupBoxConfig;
        private Label lblServerUrl;
        private TextBox txtServerUrl;
        private Label lblDeviceId;
        private TextBox txtDeviceId;
        private LinkLabel lnkDeviceTokenHelp;
        private Label lblComPort;
        private ComboBox cmbComPort;
        private Button btnRefreshDevices;
        private Button btnSave;

        // Control section
        private GroupBox groupBoxControls;
        private Button btnStart;
        private Button btnStop;
        private Button btnExit;
        private Button btnToggleLog;

        // Status section
        private GroupBox groupBoxStatus;
        private Panel panelStatusIndicators;
        private Panel pnlConfigStatus;
        private Label lblConfigStatus;
        private Panel pnlGpsStatus;
        private Label lblGpsStatus;
        private Panel pnlGpsFixStatus;
        private Label lblGpsFixStatus;
        private Panel pnlNetworkStatus;
        private Label lblNetworkStatus;
        private Label lblLastReported;
        private Label lblCopyright;
        private LinkLabel lnkUpdateAvailable;
        private GroupBox groupBoxNwsContact;
        private TableLayoutPanel tableLayoutNwsContact;
        private Label lblNwsOfficeLabel;
        private Label lblNwsOfficeValue;
        private Label lblNwsPhoneLabel;
        private Label lblNwsPhoneValue;
        private Label lblNwsNoteLabel;
        private Label lblNwsNoteValue;
        private GroupBox groupBoxAccount;
        private TableLayoutPanel tableLayoutAccount;
        private Label lblAccountUsernameLabel;
        private Label lblAccountUsernameValue;
        private Label lblAccountLatLonLabel;
        private LinkLabel lnkLatLonValue;
        private FlowLayoutPanel flowLayoutPanelRightColumn;

        // Notification icon
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem showToolStripMenuItem;
        private ToolStripMenuItem startToolStripMenuItem;
        private ToolStripMenuItem stopToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem exitToolStripMenuItem;

        // Log section
        private TextBox txtLog;
        private GroupBox groupBoxLog;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            groupBoxConfig = new System.Windows.Forms.GroupBox();
            btnSave = new System.Windows.Forms.Button();
            btnRefreshDevices = new System.Windows.Forms.Button();
            cmbComPort = new System.Windows.Forms.ComboBox();
            txtDeviceId = new System.Windows.Forms.TextBox();
            lnkDeviceTokenHelp = new System.Windows.Forms.LinkLabel();
            txtServerUrl = new System.Windows.Forms.TextBox();
            lblComPort = new System.Windows.Forms.Label();
            lblDeviceId = new System.Windows.Forms.Label();
            lblServerUrl = new System.Windows.Forms.Label();
            groupBoxControls = new System.Windows.Forms.GroupBox();
            btnToggleLog = new System.Windows.Forms.Button();
            btnExit = new System.Windows.Forms.Button();
            btnStop = new System.Windows.Forms.Button();
            btnStart = new System.Windows.Forms.Button();
            groupBoxStatus = new System.Windows.Forms.GroupBox();
            panelStatusIndicators = new System.Windows.Forms.Panel();
            lblLastReported = new System.Windows.Forms.Label();
            lblNetworkStatus = new System.Windows.Forms.Label();
            lblGpsFixStatus = new System.Windows.Forms.Label();
            lblGpsStatus = new System.Windows.Forms.Label();
            lblConfigStatus = new System.Windows.Forms.Label();
            pnlNetworkStatus = new System.Windows.Forms.Panel();
            pnlGpsFixStatus = new System.Windows.Forms.Panel();
            pnlGpsStatus = new System.Windows.Forms.Panel();
            pnlConfigStatus = new System.Windows.Forms.Panel();
            lblCopyright = new System.Windows.Forms.Label();
            lnkUpdateAvailable = new System.Windows.Forms.LinkLabel();
            notifyIcon = new System.Windows.Forms.NotifyIcon(components);
            contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
            showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupBoxNwsContact = new System.Windows.Forms.GroupBox();
            tableLayoutNwsContact = new System.Windows.Forms.TableLayoutPanel();
            lblNwsNoteValue = new System.Windows.Forms.Label();
            lblNwsNoteLabel = new System.Windows.Forms.Label();
            lblNwsPhoneValue = new System.Windows.Forms.Label();
            lblNwsPhoneLabel = new System.Windows.Forms.Label();
            lblNwsOfficeValue = new System.Windows.Forms.Label();
            lblNwsOfficeLabel = new System.Windows.Forms.Label();
            groupBoxAccount = new System.Windows.Forms.GroupBox();
            tableLayoutAccount = new System.Windows.Forms.TableLayoutPanel();
            lnkLatLonValue = new System.Windows.Forms.LinkLabel();
            lblAccountLatLonLabel = new System.Windows.Forms.Label();
            lblAccountUsernameValue = new System.Windows.Forms.Label();
            lblAccountUsernameLabel = new System.Windows.Forms.Label();
            flowLayoutPanelRightColumn = new System.Windows.Forms.FlowLayoutPanel();
            txtLog = new System.Windows.Forms.TextBox();
            groupBoxLog = new System.Windows.Forms.GroupBox();
            groupBoxConfig.SuspendLayout();
            groupBoxControls.SuspendLayout();
            groupBoxStatus.SuspendLayout();
            panelStatusIndicators.SuspendLayout();
            contextMenuStrip.SuspendLayout();
            groupBoxNwsContact.SuspendLayout();
            tableLayoutNwsContact.SuspendLayout();
            groupBoxAccount.SuspendLayout();
            tableLayoutAccount.SuspendLayout();
            flowLayoutPanelRightColumn.SuspendLayout();
            groupBoxLog.SuspendLayout();
            SuspendLayout();
            // 
            // groupBoxConfig
            // 
            groupBoxConfig.Controls.Add(btnSave);
            groupBoxConfig.Controls.Add(btnRefreshDevices);
            groupBoxConfig.Controls.Add(cmbComPort);
            groupBoxConfig.Controls.Add(txtDeviceId);
            groupBoxConfig.Controls.Add(lnkDeviceTokenHelp);
            groupBoxConfig.Controls.Add(txtServerUrl);
            groupBoxConfig.Controls.Add(lblComPort);
            groupBoxConfig.Controls.Add(lblDeviceId);
            groupBoxConfig.Controls.Add(lblServerUrl);
            groupBoxConfig.Location = new System.Drawing.Point(12, 12);
            groupBoxConfig.Name = "groupBoxConfig";
            groupBoxConfig.Size = new System.Drawing.Size(380, 190);
            groupBoxConfig.TabIndex = 0;
            groupBoxConfig.TabStop = false;
            groupBoxConfig.Text = "Configuration";
            // 
            // btnSave
            // 
            btnSave.Location = new System.Drawing.Point(280, 150);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(85, 25);
            btnSave.TabIndex = 8;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            // 
            // btnRefreshDevices
            // 
            btnRefreshDevices.Location = new System.Drawing.Point(145, 150);
            btnRefreshDevices.Name = "btnRefreshDevices";
            btnRefreshDevices.Size = new System.Drawing.Size(125, 25);
            btnRefreshDevices.TabIndex = 7;
            btnRefreshDevices.Text = "Refresh Devices";
            btnRefreshDevices.UseVisualStyleBackColor = true;
            btnRefreshDevices.Click += btnRefreshDevices_Click;
            // 
            // cmbComPort
            // 
            cmbComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbComPort.FormattingEnabled = true;
            cmbComPort.Location = new System.Drawing.Point(145, 120);
            cmbComPort.Name = "cmbComPort";
            cmbComPort.Size = new System.Drawing.Size(220, 23);
            cmbComPort.TabIndex = 6;
            cmbComPort.SelectedIndexChanged += OnConfigurationChanged;
            cmbComPort.SelectionChangeCommitted += cmbComPort_SelectionChangeCommitted;
            // 
            // txtDeviceId
            // 
            txtDeviceId.Location = new System.Drawing.Point(145, 50);
            txtDeviceId.Name = "txtDeviceId";
            txtDeviceId.Size = new System.Drawing.Size(220, 23);
            txtDeviceId.TabIndex = 4;
            txtDeviceId.TextChanged += OnConfigurationChanged;
            txtDeviceId.Enter += txtDeviceId_Enter;
            txtDeviceId.Leave += txtDeviceId_Leave;
            // 
            // lnkDeviceTokenHelp
            // 
            lnkDeviceTokenHelp.AutoSize = true;
            lnkDeviceTokenHelp.LinkArea = new System.Windows.Forms.LinkArea(43, 12);
            lnkDeviceTokenHelp.Location = new System.Drawing.Point(145, 80);
            lnkDeviceTokenHelp.MaximumSize = new System.Drawing.Size(220, 0);
            lnkDeviceTokenHelp.Name = "lnkDeviceTokenHelp";
            lnkDeviceTokenHelp.Size = new System.Drawing.Size(195, 37);
            lnkDeviceTokenHelp.TabIndex = 5;
            lnkDeviceTokenHelp.TabStop = true;
            lnkDeviceTokenHelp.Text = "You can get your Device API token from the Account page.";
            lnkDeviceTokenHelp.UseCompatibleTextRendering = true;
            lnkDeviceTokenHelp.LinkClicked += lnkDeviceTokenHelp_LinkClicked;
            // 
            // txtServerUrl
            // 
            txtServerUrl.BackColor = System.Drawing.SystemColors.Control;
            txtServerUrl.Location = new System.Drawing.Point(145, 20);
            txtServerUrl.Name = "txtServerUrl";
            txtServerUrl.ReadOnly = true;
            txtServerUrl.Size = new System.Drawing.Size(220, 23);
            txtServerUrl.TabIndex = 3;
            // 
            // lblComPort
            // 
            lblComPort.AutoSize = true;
            lblComPort.Location = new System.Drawing.Point(15, 123);
            lblComPort.Name = "lblComPort";
            lblComPort.Size = new System.Drawing.Size(63, 15);
            lblComPort.TabIndex = 2;
            lblComPort.Text = "GPS Source:";
            // 
            // lblDeviceId
            // 
            lblDeviceId.AutoSize = true;
            lblDeviceId.Location = new System.Drawing.Point(15, 53);
            lblDeviceId.Name = "lblDeviceId";
            lblDeviceId.Size = new System.Drawing.Size(100, 15);
            lblDeviceId.TabIndex = 1;
            lblDeviceId.Text = "Device API Token:";
            // 
            // lblServerUrl
            // 
            lblServerUrl.AutoSize = true;
            lblServerUrl.Location = new System.Drawing.Point(15, 23);
            lblServerUrl.Name = "lblServerUrl";
            lblServerUrl.Size = new System.Drawing.Size(66, 15);
            lblServerUrl.TabIndex = 0;
            lblServerUrl.Text = "Server URL:";
            // 
            // groupBoxControls
            // 
            groupBoxControls.Controls.Add(btnToggleLog);
            groupBoxControls.Controls.Add(btnExit);
            groupBoxControls.Controls.Add(btnStop);
            groupBoxControls.Controls.Add(btnStart);
            groupBoxControls.Location = new System.Drawing.Point(398, 12);
            groupBoxControls.Name = "groupBoxControls";
            groupBoxControls.Size = new System.Drawing.Size(220, 190);
            groupBoxControls.TabIndex = 1;
            groupBoxControls.TabStop = false;
            groupBoxControls.Text = "Controls";
            // 
            // btnToggleLog
            // 
            btnToggleLog.Location = new System.Drawing.Point(20, 150);
            btnToggleLog.Name = "btnToggleLog";
            btnToggleLog.Size = new System.Drawing.Size(180, 30);
            btnToggleLog.TabIndex = 3;
            btnToggleLog.Text = "Show Log";
            btnToggleLog.UseVisualStyleBackColor = true;
            btnToggleLog.Click += btnToggleLog_Click;
            // 
            // btnExit
            // 
            btnExit.Location = new System.Drawing.Point(20, 110);
            btnExit.Name = "btnExit";
            btnExit.Size = new System.Drawing.Size(180, 30);
            btnExit.TabIndex = 2;
            btnExit.Text = "Exit";
            btnExit.UseVisualStyleBackColor = true;
            btnExit.Click += btnExit_Click;
            // 
            // btnStop
            // 
            btnStop.Enabled = false;
            btnStop.Location = new System.Drawing.Point(20, 65);
            btnStop.Name = "btnStop";
            btnStop.Size = new System.Drawing.Size(180, 30);
            btnStop.TabIndex = 1;
            btnStop.Text = "Stop";
            btnStop.UseVisualStyleBackColor = true;
            btnStop.Click += btnStop_Click;
            // 
            // btnStart
            // 
            btnStart.Location = new System.Drawing.Point(20, 25);
            btnStart.Name = "btnStart";
            btnStart.Size = new System.Drawing.Size(180, 30);
            btnStart.TabIndex = 0;
            btnStart.Text = "Start";
            btnStart.UseVisualStyleBackColor = true;
            btnStart.Click += btnStart_Click;
            // 
            // groupBoxStatus
            // 
            groupBoxStatus.Controls.Add(panelStatusIndicators);
            groupBoxStatus.Location = new System.Drawing.Point(12, 208);
            groupBoxStatus.Name = "groupBoxStatus";
            groupBoxStatus.Size = new System.Drawing.Size(290, 177);
            groupBoxStatus.TabIndex = 2;
            groupBoxStatus.TabStop = false;
            groupBoxStatus.Text = "Status";
            // 
            // panelStatusIndicators
            // 
            panelStatusIndicators.Controls.Add(lblLastReported);
            panelStatusIndicators.Controls.Add(lblNetworkStatus);
            panelStatusIndicators.Controls.Add(lblGpsFixStatus);
            panelStatusIndicators.Controls.Add(lblGpsStatus);
            panelStatusIndicators.Controls.Add(lblConfigStatus);
            panelStatusIndicators.Controls.Add(pnlNetworkStatus);
            panelStatusIndicators.Controls.Add(pnlGpsFixStatus);
            panelStatusIndicators.Controls.Add(pnlGpsStatus);
            panelStatusIndicators.Controls.Add(pnlConfigStatus);
            panelStatusIndicators.Dock = System.Windows.Forms.DockStyle.Fill;
            panelStatusIndicators.Location = new System.Drawing.Point(3, 19);
            panelStatusIndicators.Name = "panelStatusIndicators";
            panelStatusIndicators.Size = new System.Drawing.Size(284, 155);
            panelStatusIndicators.TabIndex = 0;
            // 
            // lblLastReported
            // 
            lblLastReported.AutoSize = true;
            lblLastReported.Location = new System.Drawing.Point(15, 130);
            lblLastReported.Name = "lblLastReported";
            lblLastReported.Size = new System.Drawing.Size(113, 15);
            lblLastReported.TabIndex = 8;
            lblLastReported.Text = "Last reported: Never";
            // 
            // lblNetworkStatus
            // 
            lblNetworkStatus.AutoSize = true;
            lblNetworkStatus.Location = new System.Drawing.Point(50, 102);
            lblNetworkStatus.Name = "lblNetworkStatus";
            lblNetworkStatus.Size = new System.Drawing.Size(99, 15);
            lblNetworkStatus.TabIndex = 7;
            lblNetworkStatus.Text = "Network (Offline)";
            // 
            // lblGpsFixStatus
            // 
            lblGpsFixStatus.AutoSize = true;
            lblGpsFixStatus.Location = new System.Drawing.Point(50, 72);
            lblGpsFixStatus.Name = "lblGpsFixStatus";
            lblGpsFixStatus.Size = new System.Drawing.Size(76, 15);
            lblGpsFixStatus.TabIndex = 5;
            lblGpsFixStatus.Text = "GPS Fix (Idle)";
            // 
            // lblGpsStatus
            // 
            lblGpsStatus.AutoSize = true;
            lblGpsStatus.Location = new System.Drawing.Point(50, 42);
            lblGpsStatus.Name = "lblGpsStatus";
            lblGpsStatus.Size = new System.Drawing.Size(111, 15);
            lblGpsStatus.TabIndex = 4;
            lblGpsStatus.Text = "GPS (Disconnected)";
            // 
            // lblConfigStatus
            // 
            lblConfigStatus.AutoSize = true;
            lblConfigStatus.Location = new System.Drawing.Point(50, 12);
            lblConfigStatus.Name = "lblConfigStatus";
            lblConfigStatus.Size = new System.Drawing.Size(93, 15);
            lblConfigStatus.TabIndex = 3;
            lblConfigStatus.Text = "Config (Not Set)";
            // 
            // pnlNetworkStatus
            // 
            pnlNetworkStatus.BackColor = System.Drawing.Color.Gray;
            pnlNetworkStatus.Location = new System.Drawing.Point(20, 100);
            pnlNetworkStatus.Name = "pnlNetworkStatus";
            pnlNetworkStatus.Size = new System.Drawing.Size(20, 20);
            pnlNetworkStatus.TabIndex = 6;
            // 
            // pnlGpsFixStatus
            // 
            pnlGpsFixStatus.BackColor = System.Drawing.Color.Gray;
            pnlGpsFixStatus.Location = new System.Drawing.Point(20, 70);
            pnlGpsFixStatus.Name = "pnlGpsFixStatus";
            pnlGpsFixStatus.Size = new System.Drawing.Size(20, 20);
            pnlGpsFixStatus.TabIndex = 2;
            // 
            // pnlGpsStatus
            // 
            pnlGpsStatus.BackColor = System.Drawing.Color.Gray;
            pnlGpsStatus.Location = new System.Drawing.Point(20, 40);
            pnlGpsStatus.Name = "pnlGpsStatus";
            pnlGpsStatus.Size = new System.Drawing.Size(20, 20);
            pnlGpsStatus.TabIndex = 1;
            // 
            // pnlConfigStatus
            // 
            pnlConfigStatus.BackColor = System.Drawing.Color.Gray;
            pnlConfigStatus.Location = new System.Drawing.Point(20, 10);
            pnlConfigStatus.Name = "pnlConfigStatus";
            pnlConfigStatus.Size = new System.Drawing.Size(20, 20);
            pnlConfigStatus.TabIndex = 0;
            // 
            // lblCopyright
            // 
            lblCopyright.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            lblCopyright.AutoSize = true;
            lblCopyright.ForeColor = System.Drawing.SystemColors.GrayText;
            lblCopyright.Location = new System.Drawing.Point(12, 593);
            lblCopyright.Name = "lblCopyright";
            lblCopyright.Size = new System.Drawing.Size(0, 15);
            lblCopyright.TabIndex = 6;
            // 
            // lnkUpdateAvailable
            // 
            lnkUpdateAvailable.ActiveLinkColor = System.Drawing.SystemColors.Highlight;
            lnkUpdateAvailable.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            lnkUpdateAvailable.AutoSize = true;
            lnkUpdateAvailable.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            lnkUpdateAvailable.LinkColor = System.Drawing.SystemColors.Highlight;
            lnkUpdateAvailable.Location = new System.Drawing.Point(516, 593);
            lnkUpdateAvailable.Name = "lnkUpdateAvailable";
            lnkUpdateAvailable.Size = new System.Drawing.Size(99, 15);
            lnkUpdateAvailable.TabIndex = 7;
            lnkUpdateAvailable.TabStop = true;
            lnkUpdateAvailable.Text = "Update Available!";
            lnkUpdateAvailable.Visible = false;
            lnkUpdateAvailable.VisitedLinkColor = System.Drawing.SystemColors.Highlight;
            lnkUpdateAvailable.LinkClicked += lnkUpdateAvailable_LinkClicked;
            // 
            // notifyIcon
            // 
            notifyIcon.ContextMenuStrip = contextMenuStrip;
            notifyIcon.Text = "Bolt Reporter";
            notifyIcon.Visible = true;
            notifyIcon.DoubleClick += notifyIcon_DoubleClick;
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { showToolStripMenuItem, startToolStripMenuItem, stopToolStripMenuItem, toolStripSeparator1, exitToolStripMenuItem });
            contextMenuStrip.Name = "contextMenuStrip";
            contextMenuStrip.Size = new System.Drawing.Size(104, 98);
            // 
            // showToolStripMenuItem
            // 
            showToolStripMenuItem.Name = "showToolStripMenuItem";
            showToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            showToolStripMenuItem.Text = "Show";
            showToolStripMenuItem.Click += showToolStripMenuItem_Click;
            // 
            // startToolStripMenuItem
            // 
            startToolStripMenuItem.Name = "startToolStripMenuItem";
            startToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            startToolStripMenuItem.Text = "Start";
            startToolStripMenuItem.Click += startToolStripMenuItem_Click;
            // 
            // stopToolStripMenuItem
            // 
            stopToolStripMenuItem.Enabled = false;
            stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            stopToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            stopToolStripMenuItem.Text = "Stop";
            stopToolStripMenuItem.Click += stopToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(100, 6);
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            exitToolStripMenuItem.Text = "Exit";
            exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
            // 
            // groupBoxNwsContact
            // 
            groupBoxNwsContact.AutoSize = true;
            groupBoxNwsContact.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            groupBoxNwsContact.Controls.Add(tableLayoutNwsContact);
            groupBoxNwsContact.Location = new System.Drawing.Point(0, 74);
            groupBoxNwsContact.Margin = new System.Windows.Forms.Padding(0);
            groupBoxNwsContact.MinimumSize = new System.Drawing.Size(310, 0);
            groupBoxNwsContact.Name = "groupBoxNwsContact";
            groupBoxNwsContact.Padding = new System.Windows.Forms.Padding(10, 6, 10, 10);
            groupBoxNwsContact.Size = new System.Drawing.Size(310, 85);
            groupBoxNwsContact.TabIndex = 1;
            groupBoxNwsContact.TabStop = false;
            groupBoxNwsContact.Text = "NWS Emergency Contact";
            // 
            // tableLayoutNwsContact
            // 
            tableLayoutNwsContact.AutoSize = true;
            tableLayoutNwsContact.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutNwsContact.ColumnCount = 2;
            tableLayoutNwsContact.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutNwsContact.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutNwsContact.Controls.Add(lblNwsOfficeLabel, 0, 0);
            tableLayoutNwsContact.Controls.Add(lblNwsOfficeValue, 1, 0);
            tableLayoutNwsContact.Controls.Add(lblNwsPhoneLabel, 0, 1);
            tableLayoutNwsContact.Controls.Add(lblNwsPhoneValue, 1, 1);
            tableLayoutNwsContact.Controls.Add(lblNwsNoteLabel, 0, 2);
            tableLayoutNwsContact.Controls.Add(lblNwsNoteValue, 1, 2);
            tableLayoutNwsContact.Location = new System.Drawing.Point(10, 22);
            tableLayoutNwsContact.Name = "tableLayoutNwsContact";
            tableLayoutNwsContact.RowCount = 3;
            tableLayoutNwsContact.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutNwsContact.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutNwsContact.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutNwsContact.Size = new System.Drawing.Size(290, 53);
            tableLayoutNwsContact.TabIndex = 0;
            // 
            // lblNwsNoteValue
            // 
            lblNwsNoteValue.AutoSize = true;
            lblNwsNoteValue.Location = new System.Drawing.Point(50, 38);
            lblNwsNoteValue.Margin = new System.Windows.Forms.Padding(0);
            lblNwsNoteValue.MaximumSize = new System.Drawing.Size(220, 0);
            lblNwsNoteValue.Name = "lblNwsNoteValue";
            lblNwsNoteValue.Size = new System.Drawing.Size(19, 15);
            lblNwsNoteValue.TabIndex = 5;
            lblNwsNoteValue.Text = "—";
            // 
            // lblNwsNoteLabel
            // 
            lblNwsNoteLabel.AutoSize = true;
            lblNwsNoteLabel.Location = new System.Drawing.Point(0, 38);
            lblNwsNoteLabel.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            lblNwsNoteLabel.Name = "lblNwsNoteLabel";
            lblNwsNoteLabel.Size = new System.Drawing.Size(36, 15);
            lblNwsNoteLabel.TabIndex = 4;
            lblNwsNoteLabel.Text = "Note:";
            // 
            // lblNwsPhoneValue
            // 
            lblNwsPhoneValue.AutoSize = true;
            lblNwsPhoneValue.Location = new System.Drawing.Point(50, 19);
            lblNwsPhoneValue.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            lblNwsPhoneValue.Name = "lblNwsPhoneValue";
            lblNwsPhoneValue.Size = new System.Drawing.Size(19, 15);
            lblNwsPhoneValue.TabIndex = 3;
            lblNwsPhoneValue.Text = "—";
            // 
            // lblNwsPhoneLabel
            // 
            lblNwsPhoneLabel.AutoSize = true;
            lblNwsPhoneLabel.Location = new System.Drawing.Point(0, 19);
            lblNwsPhoneLabel.Margin = new System.Windows.Forms.Padding(0, 0, 6, 4);
            lblNwsPhoneLabel.Name = "lblNwsPhoneLabel";
            lblNwsPhoneLabel.Size = new System.Drawing.Size(44, 15);
            lblNwsPhoneLabel.TabIndex = 2;
            lblNwsPhoneLabel.Text = "Phone:";
            // 
            // lblNwsOfficeValue
            // 
            lblNwsOfficeValue.AutoSize = true;
            lblNwsOfficeValue.Location = new System.Drawing.Point(50, 0);
            lblNwsOfficeValue.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            lblNwsOfficeValue.Name = "lblNwsOfficeValue";
            lblNwsOfficeValue.Size = new System.Drawing.Size(19, 15);
            lblNwsOfficeValue.TabIndex = 1;
            lblNwsOfficeValue.Text = "—";
            // 
            // lblNwsOfficeLabel
            // 
            lblNwsOfficeLabel.AutoSize = true;
            lblNwsOfficeLabel.Location = new System.Drawing.Point(0, 0);
            lblNwsOfficeLabel.Margin = new System.Windows.Forms.Padding(0, 0, 6, 4);
            lblNwsOfficeLabel.Name = "lblNwsOfficeLabel";
            lblNwsOfficeLabel.Size = new System.Drawing.Size(42, 15);
            lblNwsOfficeLabel.TabIndex = 0;
            lblNwsOfficeLabel.Text = "Office:";
            // 
            // groupBoxAccount
            // 
            groupBoxAccount.AutoSize = true;
            groupBoxAccount.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            groupBoxAccount.Controls.Add(tableLayoutAccount);
            groupBoxAccount.Location = new System.Drawing.Point(0, 0);
            groupBoxAccount.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            groupBoxAccount.MinimumSize = new System.Drawing.Size(310, 0);
            groupBoxAccount.Name = "groupBoxAccount";
            groupBoxAccount.Padding = new System.Windows.Forms.Padding(10, 6, 10, 10);
            groupBoxAccount.Size = new System.Drawing.Size(310, 66);
            groupBoxAccount.TabIndex = 0;
            groupBoxAccount.TabStop = false;
            groupBoxAccount.Text = "Account";
            // 
            // tableLayoutAccount
            // 
            tableLayoutAccount.AutoSize = true;
            tableLayoutAccount.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutAccount.ColumnCount = 2;
            tableLayoutAccount.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutAccount.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutAccount.Controls.Add(lblAccountUsernameLabel, 0, 0);
            tableLayoutAccount.Controls.Add(lblAccountUsernameValue, 1, 0);
            tableLayoutAccount.Controls.Add(lblAccountLatLonLabel, 0, 1);
            tableLayoutAccount.Controls.Add(lnkLatLonValue, 1, 1);
            tableLayoutAccount.Location = new System.Drawing.Point(10, 22);
            tableLayoutAccount.Name = "tableLayoutAccount";
            tableLayoutAccount.RowCount = 2;
            tableLayoutAccount.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutAccount.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutAccount.Size = new System.Drawing.Size(290, 34);
            tableLayoutAccount.TabIndex = 0;
            // 
            // lnkLatLonValue
            // 
            lnkLatLonValue.ActiveLinkColor = System.Drawing.SystemColors.HotTrack;
            lnkLatLonValue.AutoSize = true;
            lnkLatLonValue.Enabled = false;
            lnkLatLonValue.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            lnkLatLonValue.LinkColor = System.Drawing.SystemColors.HotTrack;
            lnkLatLonValue.Location = new System.Drawing.Point(83, 19);
            lnkLatLonValue.Margin = new System.Windows.Forms.Padding(0);
            lnkLatLonValue.Name = "lnkLatLonValue";
            lnkLatLonValue.Size = new System.Drawing.Size(19, 15);
            lnkLatLonValue.TabIndex = 3;
            lnkLatLonValue.TabStop = true;
            lnkLatLonValue.Text = "—";
            lnkLatLonValue.VisitedLinkColor = System.Drawing.SystemColors.HotTrack;
            lnkLatLonValue.LinkClicked += lnkLatLonValue_LinkClicked;
            // 
            // lblAccountLatLonLabel
            // 
            lblAccountLatLonLabel.AutoSize = true;
            lblAccountLatLonLabel.Location = new System.Drawing.Point(0, 19);
            lblAccountLatLonLabel.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
            lblAccountLatLonLabel.Name = "lblAccountLatLonLabel";
            lblAccountLatLonLabel.Size = new System.Drawing.Size(51, 15);
            lblAccountLatLonLabel.TabIndex = 2;
            lblAccountLatLonLabel.Text = "Last Lat/Lon:";
            // 
            // lblAccountUsernameValue
            // 
            lblAccountUsernameValue.AutoSize = true;
            lblAccountUsernameValue.Location = new System.Drawing.Point(83, 0);
            lblAccountUsernameValue.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            lblAccountUsernameValue.Name = "lblAccountUsernameValue";
            lblAccountUsernameValue.Size = new System.Drawing.Size(19, 15);
            lblAccountUsernameValue.TabIndex = 1;
            lblAccountUsernameValue.Text = "—";
            // 
            // lblAccountUsernameLabel
            // 
            lblAccountUsernameLabel.AutoSize = true;
            lblAccountUsernameLabel.Location = new System.Drawing.Point(0, 0);
            lblAccountUsernameLabel.Margin = new System.Windows.Forms.Padding(0, 0, 6, 4);
            lblAccountUsernameLabel.Name = "lblAccountUsernameLabel";
            lblAccountUsernameLabel.Size = new System.Drawing.Size(77, 15);
            lblAccountUsernameLabel.TabIndex = 0;
            lblAccountUsernameLabel.Text = "Logged in as:";
            // 
            // flowLayoutPanelRightColumn
            // 
            flowLayoutPanelRightColumn.AutoSize = true;
            flowLayoutPanelRightColumn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            flowLayoutPanelRightColumn.Controls.Add(groupBoxAccount);
            flowLayoutPanelRightColumn.Controls.Add(groupBoxNwsContact);
            flowLayoutPanelRightColumn.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            flowLayoutPanelRightColumn.Location = new System.Drawing.Point(308, 208);
            flowLayoutPanelRightColumn.Margin = new System.Windows.Forms.Padding(0);
            flowLayoutPanelRightColumn.Name = "flowLayoutPanelRightColumn";
            flowLayoutPanelRightColumn.Size = new System.Drawing.Size(310, 159);
            flowLayoutPanelRightColumn.TabIndex = 3;
            flowLayoutPanelRightColumn.WrapContents = false;
            // 
            // txtLog
            // 
            txtLog.BackColor = System.Drawing.Color.Black;
            txtLog.Font = new System.Drawing.Font("Consolas", 9F);
            txtLog.ForeColor = System.Drawing.Color.Lime;
            txtLog.Location = new System.Drawing.Point(10, 20);
            txtLog.Multiline = true;
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txtLog.Size = new System.Drawing.Size(586, 170);
            txtLog.TabIndex = 0;
            // 
            // groupBoxLog
            // 
            groupBoxLog.Controls.Add(txtLog);
            groupBoxLog.Location = new System.Drawing.Point(12, 389);
            groupBoxLog.Name = "groupBoxLog";
            groupBoxLog.Size = new System.Drawing.Size(606, 200);
            groupBoxLog.TabIndex = 5;
            groupBoxLog.TabStop = false;
            groupBoxLog.Text = "Log";
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(630, 613);
            Controls.Add(flowLayoutPanelRightColumn);
            Controls.Add(lnkUpdateAvailable);
            Controls.Add(lblCopyright);
            Controls.Add(groupBoxLog);
            Controls.Add(groupBoxStatus);
            Controls.Add(groupBoxControls);
            Controls.Add(groupBoxConfig);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "MainForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Bolt Reporter";
            FormClosing += MainForm_FormClosing;
            Load += MainForm_Load;
            groupBoxConfig.ResumeLayout(false);
            groupBoxConfig.PerformLayout();
            groupBoxControls.ResumeLayout(false);
            groupBoxStatus.ResumeLayout(false);
            panelStatusIndicators.ResumeLayout(false);
            panelStatusIndicators.PerformLayout();
            contextMenuStrip.ResumeLayout(false);
            groupBoxNwsContact.ResumeLayout(false);
            groupBoxNwsContact.PerformLayout();
            tableLayoutNwsContact.ResumeLayout(false);
            tableLayoutNwsContact.PerformLayout();
            groupBoxAccount.ResumeLayout(false);
            groupBoxAccount.PerformLayout();
            tableLayoutAccount.ResumeLayout(false);
            tableLayoutAccount.PerformLayout();
            flowLayoutPanelRightColumn.ResumeLayout(false);
            flowLayoutPanelRightColumn.PerformLayout();
            groupBoxLog.ResumeLayout(false);
            groupBoxLog.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
