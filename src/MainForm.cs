/*
 * Ties the saved configuration, a GPS source and a position reporter into one window. The
 * constructor loads one Config, gives it to a new Reporter along with a GpsManager, and routes
 * their log, connection, fix, network and report events into handlers that hop back to the UI
 * thread and recolour the status lights. Edits to the token or GPS source set an unsaved flag
 * unless the code itself is filling the fields. Save checks the token and source, writes the
 * Config and passes it to the reporter. Start and Stop flip _isRunning and which controls are
 * enabled. A timer with a randomized interval polls a status service for account, position,
 * contact and version data.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BoltReporter
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The single Config instance. The Reporter gets it at construction, btnSave_Click changes
        /// it in place, and RefreshComPorts may clear its ComPort.
        /// </summary>
        private Config _config;
        private GpsManager _gpsManager;
        private Reporter _reporter;
        /// <summary>
        /// True only between StartReporting and StopReporting. It decides whether indicators show
        /// live or idle colours, whether balloons may appear and whether a resume restarts GPS and
        /// reporting.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// When true, txtDeviceId holds a bullet mask and the real token lives only in
        /// _actualDeviceToken, so any code that reads the token must check this flag first.
        /// </summary>
        private bool _isDeviceTokenMasked = false;
        private string _actualDeviceToken = "";
        /// <summary>
        /// Set by the first network event. While idle it picks between grey "Idle" and the
        /// goldenrod pending look.
        /// </summary>
        private bool _hasNetworkAttempt;
        /// <summary>
        /// A null value means no event has arrived since the last start or stop. The first event
        /// after that only sets a baseline, so balloons appear only on a real change from a known
        /// state.
        /// </summary>
        private bool? _lastNetworkConnected;
        private bool? _lastGpsConnected;
        private bool? _lastGpsFix;
        private bool _hasUnsavedChanges;
        /// <summary>
        /// Set around programmatic changes to the token box and combo box so that
        /// OnConfigurationChanged does not treat them as user edits.
        /// </summary>
        private bool _suppressConfigChangeTracking;
        private readonly BoltStatusService _boltStatusService;
        /// <summary>
        /// A WinForms timer, so its ticks run on the UI thread. Its interval is re-randomized on
        /// every tick.
        /// </summary>
        private readonly Timer _statusRefreshTimer;
        /// <summary>
        /// One-shot timer that restores the coordinate text 1.5 seconds after it shows "Copied!".
        /// </summary>
        private readonly Timer _latLonCopyTimer;
        private readonly Random _statusRefreshRandom = new Random();
        /// <summary>
        /// Drops any refresh that arrives while one is running instead of queueing it.
        /// </summary>
        private bool _isRefreshingStatus;
        /// <summary>
        /// Holds the last logged failure text for each background fetch, so a failure that repeats
        /// is logged once; a success clears it so the next failure is logged again.
        /// </summary>
        private string _lastBoltStatusError;
        private string _lastUpdateError;
        /// <summary>
        /// The label text can contain "—" for a missing half, while the clipboard text keeps only
        /// the parts that are present.
        /// </summary>
        private string _latLonDisplayText;
        private string _latLonClipboardText;
        private bool _isLogVisible;
        /// <summary>
        /// Heights taken from the designer layout once, in InitializeLogVisibility. Toggling the
        /// log switches ClientSize between these two values.
        /// </summary>
        private int _logExpandedClientHeight;
        private int _logCollapsedClientHeight;
        private readonly Version _appVersion;
        private const string DeviceTokenPlaceholder = "bolt-0123abcd";

        /// <summary>
        /// Used only to send the cue-banner message to the token box.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        /// <summary>
        /// The Win32 edit-control message that sets the grey hint text shown while a text box is
        /// empty.
        /// </summary>
        private const int EM_SETCUEBANNER = 0x1501;

        /// <summary>
        /// The one TCP item in the GPS source combo box. The combo box shows its ToString, so after
        /// Host or Port change the item has to be reassigned for the new text to appear.
        /// </summary>
        private sealed class TcpSourceEntry
        {
            public string Host { get; set; } = "";
            /// <summary>
            /// The same default that the TCP dialog hint names. RefreshComPorts also falls back to
            /// it when the saved port is zero or negative.
            /// </summary>
            public int Port { get; set; } = 10110;

            /// <summary>
            /// Needs a non-blank host and a port from 1 to 65535. For example, Host "" with Port
            /// 10110 is not configured.
            /// </summary>
            public bool IsConfigured =>
                !string.IsNullOrWhiteSpace(Host) &&
                Port > 0 &&
                Port <= 65535;

            public override string ToString()
            {
                // An unconfigured entry shows the prompt text, which invites the user to pick it
                // and open the endpoint dialog.
                if (!IsConfigured)
                {
                    return "TCP/IP NMEA… (click to configure)";
                }

                return $"TCP/IP NMEA: {Host}:{Port}";
            }
        }

        private readonly TcpSourceEntry _tcpSourceEntry = new TcpSourceEntry();
        /// <summary>
        /// Always item 0 of the combo box. Save rejects it because it is neither a TcpSourceEntry
        /// nor a ComPortInfo.
        /// </summary>
        private const string NoComPortSelectedText = "(not selected)";

        /// <summary>
        /// The order matters. The controls must exist before the log heights are measured. Config
        /// is loaded before the Reporter, which receives it. Event wiring comes before anything
        /// that could log. Both timers are added to components, so disposing the form disposes
        /// them.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            InitializeLogVisibility();
            InitializePlaceholders();
            _config = Config.Load();
            _gpsManager = new GpsManager();
            _reporter = new Reporter(_gpsManager, _config);
            _boltStatusService = new BoltStatusService();
            _statusRefreshTimer = new Timer();
            // The first interval is random as well, so even the first poll is spread out.
            _statusRefreshTimer.Interval = GetNextStatusRefreshInterval();
            _statusRefreshTimer.Tick += StatusRefreshTimerOnTick;
            _statusRefreshTimer.Start();
            if (components != null)
            {
                components.Add(_statusRefreshTimer);
            }
            _latLonCopyTimer = new Timer();
            _latLonCopyTimer.Interval = 1500;
            _latLonCopyTimer.Tick += LatLonCopyTimerOnTick;
            if (components != null)
            {
                components.Add(_latLonCopyTimer);
            }
            // Can be null. SetCopyrightNotice then shows "dev", and ApplyLatestVersion never shows
            // the update link.
            _appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            InitializeEvents();
            LoadConfiguration();
            RefreshComPorts();
            UpdateStatusIndicators();
            SetCopyrightNotice();
            LoadTrayIcon();
            // Reporting is not running yet, so the configuration controls start out editable.
            SetConfigurationControlsEnabled(true);
            
            // Subscribe to power management events for robust resume handling
            Microsoft.Win32.SystemEvents.PowerModeChanged += OnPowerModeChanged;
            
            Log("Bolt Reporter initialized");
            // The handle is made on this thread first, so a fetch that ends before the window is
            // shown still sees InvokeRequired and hands its results back here.
            CreateHandle();
            // Neither task is awaited. Both catch their own exceptions, log them and return.
            RefreshBoltStatusAsync();
            CheckForUpdatesAsync();
        }

        private void InitializeLogVisibility()
        {
            // With the designer size of 613 and a log box at 389 with height 200, bottomMargin is
            // 24 and the collapsed height is 413, so hiding the log removes 200 pixels.
            _logExpandedClientHeight = ClientSize.Height;
            // Keep the window bottom margin consistent when the log is visible/hidden.
            int bottomMargin = ClientSize.Height - groupBoxLog.Bottom;
            _logCollapsedClientHeight = groupBoxLog.Top + bottomMargin;
            // The log starts hidden, so ApplyLogVisibility shrinks the window right away.
            _isLogVisible = false;
            ApplyLogVisibility();
        }

        private void ToggleLogVisibility()
        {
            _isLogVisible = !_isLogVisible;
            ApplyLogVisibility();
        }

        private void ApplyLogVisibility()
        {
            int width = ClientSize.Width;
            groupBoxLog.Visible = _isLogVisible;
            // Only the height changes. The width is read first and reused.
            ClientSize = new Size(width, _isLogVisible ? _logExpandedClientHeight : _logCollapsedClientHeight);
            // Mono does not move a hidden anchored control when the window resizes, so the update
            // link is put back on the copyright line, in front of Mono's taller contact box.
            lnkUpdateAvailable.Top = lblCopyright.Top;
            lnkUpdateAvailable.BringToFront();
            // The button names the action the next click will take.
            btnToggleLog.Text = _isLogVisible ? "Hide Log" : "Show Log";
        }

        private void InitializePlaceholders()
        {
            // The hint is shown only while the box is empty, which is the case when no token is
            // saved.
            SetCueBannerWhenHandleReady(txtDeviceId, DeviceTokenPlaceholder);
        }

        /// <summary>
        /// Tries three icon sources in order: bolt.ico next to the program, then the icon of the
        /// executable, then the stock application icon. Any exception falls back to the stock icon.
        /// The form and the tray icon each get their own Icon instance.
        /// </summary>
        private void LoadTrayIcon()
        {
            try
            {
                string iconPath = Path.Combine(AppContext.BaseDirectory, "bolt.ico");
                if (File.Exists(iconPath))
                {
                    notifyIcon.Icon = new Icon(iconPath);
                    this.Icon = (Icon)notifyIcon.Icon.Clone();
                    return;
                }

                Icon appIcon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
                if (appIcon != null)
                {
                    this.Icon = (Icon)appIcon.Clone();
                    notifyIcon.Icon = appIcon;
                    return;
                }

                this.Icon = (Icon)SystemIcons.Application.Clone();
                notifyIcon.Icon = (Icon)this.Icon.Clone();
            }
            catch
            {
                this.Icon = (Icon)SystemIcons.Application.Clone();
                notifyIcon.Icon = (Icon)this.Icon.Clone();
            }
        }

        private void SetCopyrightNotice()
        {
            int year = DateTime.Now.Year;
            string versionString;
            if (_appVersion != null)
            {
                if (_appVersion.Build >= 0)
                {
                    versionString = $"v{_appVersion.Major}.{_appVersion.Minor}.{_appVersion.Build}";
                }
                else
                {
                    versionString = $"v{_appVersion.Major}.{_appVersion.Minor}";
                }
            }
            else
            {
                versionString = "dev";
            }
            lblCopyright.Text = $"Bolt Reporter {versionString} - © {year} DraraDor";
        }

        /// <summary>
        /// Any of these events may be raised off the UI thread. Each handler checks InvokeRequired
        /// and marshals itself back.
        /// </summary>
        private void InitializeEvents()
        {
            _gpsManager.OnLog += Log;
            _gpsManager.OnConnectionStateChanged += OnGpsConnectionStateChanged;
            _gpsManager.OnGpsFixStateChanged += OnGpsFixStateChanged;

            _reporter.OnLog += Log;
            _reporter.OnNetworkStateChanged += OnNetworkStateChanged;
            _reporter.OnReportSuccess += OnReportSuccess;
        }

        /// <summary>
        /// Fills the fields with tracking off, so loading does not count as an edit. A saved token
        /// is masked at once. An empty token leaves the box blank so the cue banner shows.
        /// </summary>
        private void LoadConfiguration()
        {
            _suppressConfigChangeTracking = true;
            txtServerUrl.Text = _config.ServerUrl;
            _actualDeviceToken = _config.DeviceId;
            if (!string.IsNullOrEmpty(_actualDeviceToken))
            {
                txtDeviceId.Text = _actualDeviceToken;
                MaskDeviceToken();
            }
            _suppressConfigChangeTracking = false;
            ResetUnsavedChanges();
            UpdateConfigStatus();
        }

        /// <summary>
        /// Picks the item to select in this order: an explicit port name, then the current
        /// selection (TCP or a COM port), then the saved config. It rebuilds the list as "(not
        /// selected)", the TCP entry, then each port. Example: the config says serial COM3 and only
        /// COM1 and COM4 exist, so item 0 is selected and ComPort is cleared.
        /// </summary>
        private void RefreshComPorts(string preferredPortName = null)
        {
            _suppressConfigChangeTracking = true;
            var ports = ComPortInfo.GetAvailablePorts();
            string desiredPortName = preferredPortName;
            bool desiredTcp = false;

            if (string.IsNullOrEmpty(desiredPortName))
            {
                var currentSelection = cmbComPort.SelectedItem;
                if (currentSelection is TcpSourceEntry)
                {
                    desiredTcp = true;
                }
                else if (currentSelection is ComPortInfo selectedComPort)
                {
                    desiredPortName = selectedComPort.PortName;
                }
            }

            if (string.IsNullOrEmpty(desiredPortName) && !desiredTcp)
            {
                if (_config.GpsConnectionType == GpsConnectionType.Tcp)
                {
                    desiredTcp = true;
                }
                else
                {
                    desiredPortName = _config.ComPort;
                }
            }

            // The TCP entry is reloaded from the saved config on every refresh, so host or port
            // values entered in the dialog but not saved are replaced here.
            _tcpSourceEntry.Host = _config.TcpHost ?? "";
            _tcpSourceEntry.Port = _config.TcpPort > 0 ? _config.TcpPort : 10110;

            // The finally block makes sure drawing resumes and change tracking is turned back on
            // even if filling the list throws.
            cmbComPort.BeginUpdate();
            try
            {
                cmbComPort.Items.Clear();

                cmbComPort.Items.Add(NoComPortSelectedText);
                int tcpIndex = cmbComPort.Items.Add(_tcpSourceEntry);
                bool selected = false;

                if (desiredTcp)
                {
                    // The TCP choice is made before any port is added, and selected being true
                    // stops the port matching below.
                    cmbComPort.SelectedIndex = tcpIndex;
                    selected = true;
                }

                foreach (var port in ports)
                {
                    int index = cmbComPort.Items.Add(port);
                    // The first port whose name matches exactly wins. String == is an ordinal,
                    // case-sensitive comparison.
                    if (!selected && !string.IsNullOrEmpty(desiredPortName) && port.PortName == desiredPortName)
                    {
                        cmbComPort.SelectedIndex = index;
                        selected = true;
                    }
                }

                if (!selected)
                {
                    cmbComPort.SelectedIndex = 0; // "(not selected)"
                    if (_config.GpsConnectionType == GpsConnectionType.Serial
                        && !string.IsNullOrEmpty(_config.ComPort)
                        && ports.All(p => p.PortName != _config.ComPort))
                    {
                        // Clears the saved serial port only in memory, since nothing here calls
                        // Save. The config light then turns red until a port is chosen and saved.
                        _config.ComPort = "";
                        UpdateConfigStatus();
                    }
                }
            }
            finally
            {
                cmbComPort.EndUpdate();
                _suppressConfigChangeTracking = false;
            }
        }

        /// <summary>
        /// Checks the token first, then the GPS source, and only then commits. Every early return
        /// happens before _config is changed, so a rejected save leaves the previous settings in
        /// place.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // When the box shows the mask, the real token comes from _actualDeviceToken. Otherwise
            // it is the trimmed text from the box.
            string deviceTokenToSave = _isDeviceTokenMasked ? _actualDeviceToken : txtDeviceId.Text.Trim();

            // An empty token passes this check and is saved. IsConfigValid then reports the config
            // as not set.
            if (!string.IsNullOrEmpty(deviceTokenToSave) && !Config.IsValidDeviceToken(deviceTokenToSave))
            {
                MessageBox.Show(
                    "Device API Token must be in the format: bolt-XXXXXXXX\n\n" +
                    "Where XXXXXXXX is exactly 8 hexadecimal digits (0-9, a-f).",
                    "Invalid Device Token",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                txtDeviceId.Focus();
                txtDeviceId.SelectAll();
                return;
            }

            // Apply GPS source selection and validate
            var selection = cmbComPort.SelectedItem;
            if (selection is TcpSourceEntry tcpSelection)
            {
                if (!tcpSelection.IsConfigured)
                {
                    MessageBox.Show(
                        "Please configure the TCP/IP NMEA host and port before saving.",
                        "TCP Configuration Required",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    cmbComPort.Focus();
                    return;
                }

                _config.GpsConnectionType = GpsConnectionType.Tcp;
                _config.TcpHost = tcpSelection.Host;
                _config.TcpPort = tcpSelection.Port;
            }
            else if (selection is ComPortInfo comSelection)
            {
                _config.GpsConnectionType = GpsConnectionType.Serial;
                _config.ComPort = comSelection.PortName;
            }
            else
            {
                MessageBox.Show(
                    "Please select a COM device or TCP/IP NMEA source before saving.",
                    "GPS Source Required",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                cmbComPort.Focus();
                return;
            }

            // The server URL box is read-only, so this writes back the loaded value, trimmed.
            _config.ServerUrl = txtServerUrl.Text.Trim();
            _config.DeviceId = deviceTokenToSave;
            _actualDeviceToken = deviceTokenToSave;
            _config.Save();
            // The reporter gets the same instance again so it can pick up the changed fields.
            _reporter.UpdateConfig(_config);
            MaskDeviceToken();
            ResetUnsavedChanges();
            UpdateConfigStatus();
            Log("Configuration saved");
            // Refreshes the account panel with the new token and checks for updates again.
            RefreshBoltStatusAsync();
            CheckForUpdatesAsync();
        }

        private void btnRefreshDevices_Click(object sender, EventArgs e)
        {
            RefreshComPorts();
        }

        /// <summary>
        /// SelectionChangeCommitted fires only for user choices, not for SelectedIndex set in code.
        /// So RefreshComPorts never opens the TCP dialog.
        /// </summary>
        private void cmbComPort_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (cmbComPort.SelectedItem is TcpSourceEntry tcp)
            {
                if (PromptForTcpEndpoint(tcp))
                {
                    int selectedIndex = cmbComPort.SelectedIndex;
                    _suppressConfigChangeTracking = true;
                    // Putting the same object back at its index makes the combo box read ToString
                    // again. Tracking is off so SelectedIndexChanged does not fire the usual
                    // handler, and the unsaved flag is then set directly.
                    cmbComPort.Items[selectedIndex] = tcp;
                    cmbComPort.SelectedIndex = selectedIndex;
                    _suppressConfigChangeTracking = false;
                    _hasUnsavedChanges = true;
                }
                else if (!tcp.IsConfigured)
                {
                    _suppressConfigChangeTracking = true;
                    cmbComPort.SelectedIndex = 0; // "(not selected)"
                    _suppressConfigChangeTracking = false;
                }
            }
        }

        /// <summary>
        /// Shows a modal dialog and shows it again after each validation message. The entry is
        /// changed only when both fields are valid, so cancelling or closing returns false and
        /// leaves it as it was. Example: port "70000" or "abc" is rejected and the dialog reopens.
        /// </summary>
        private bool PromptForTcpEndpoint(TcpSourceEntry tcp)
        {
            using (var form = new Form())
            {
                form.Text = "TCP/IP NMEA Source";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ClientSize = new Size(320, 130);
                form.ShowInTaskbar = false;

                var hostLabel = new Label { Text = "Host:", Location = new Point(12, 15), AutoSize = true };
                var hostBox = new TextBox { Location = new Point(80, 12), Width = 220, Text = tcp.Host };
                var portLabel = new Label { Text = "Port:", Location = new Point(12, 45), AutoSize = true };
                var portBox = new TextBox { Location = new Point(80, 42), Width = 80, Text = tcp.Port.ToString() };
                var hintLabel = new Label
                {
                    Text = "Default NMEA-0183 over TCP port is 10110.",
                    Location = new Point(12, 70),
                    AutoSize = true,
                    ForeColor = SystemColors.GrayText
                };

                var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(140, 95), Width = 80 };
                var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(225, 95), Width = 80 };

                form.Controls.AddRange(new Control[] { hostLabel, hostBox, portLabel, portBox, hintLabel, okButton, cancelButton });
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;

                while (true)
                {
                    // A form shown modally is hidden, not disposed, when it closes, so the same
                    // dialog can be shown again in the next loop.
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return false;
                    }

                    string host = hostBox.Text.Trim();
                    if (string.IsNullOrWhiteSpace(host))
                    {
                        MessageBox.Show(form, "Please enter a hostname or IP address.", "TCP/IP NMEA Source", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }

                    if (!int.TryParse(portBox.Text.Trim(), out int port) || port < 1 || port > 65535)
                    {
                        MessageBox.Show(form, "Port must be a number between 1 and 65535.", "TCP/IP NMEA Source", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }

                    tcp.Host = host;
                    tcp.Port = port;
                    return true;
                }
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            StartReporting();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            StopReporting();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Asks about unsaved edits, then checks the saved config (not the field contents),
        /// switches the UI to running, and then starts GPS and reporting with the saved values.
        /// </summary>
        private void StartReporting()
        {
            if (_isRunning) return;
            if (_hasUnsavedChanges)
            {
                var result = MessageBox.Show(
                    "You have unsaved configuration changes. These changes will not take effect until you click Save.\n\nDo you want to start reporting using the last saved settings?",
                    "Unsaved Configuration Changes",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);
                if (result != DialogResult.Yes) return;
            }
            if (!IsConfigValid())
            {
                MessageBox.Show("Please configure Server URL, Device API token, and a GPS source (COM port or TCP/IP NMEA) before starting.",
                    "Configuration Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _isRunning = true;
            btnStart.Enabled = false;
            btnStop.Enabled = true;
            startToolStripMenuItem.Enabled = false;
            stopToolStripMenuItem.Enabled = true;
            SetConfigurationControlsEnabled(false);
            _hasNetworkAttempt = false;
            // The network light stays pending until the reporter raises its first network event.
            SetNetworkPendingState();

            _gpsManager.Start(_config.GpsConnectionType, _config.ComPort, _config.TcpHost, _config.TcpPort);
            _reporter.Start();

            // Cleared so that the next state each source reports becomes the baseline rather than
            // a change.
            _lastNetworkConnected = null;
            _lastGpsConnected = null;
            _lastGpsFix = null;
            Log("Reporting started");
        }

        private void StopReporting()
        {
            if (!_isRunning) return;

            _isRunning = false;
            btnStart.Enabled = true;
            btnStop.Enabled = false;
            startToolStripMenuItem.Enabled = true;
            stopToolStripMenuItem.Enabled = false;
            SetConfigurationControlsEnabled(true);

            // Stops the reporter before the GPS manager, then repaints the lights in their idle
            // state.
            _reporter.Stop();
            _gpsManager.Stop();

            _lastNetworkConnected = null;
            _lastGpsConnected = null;
            _lastGpsFix = null;
            UpdateStatusIndicators();
            Log("Reporting stopped");
        }

        /// <summary>
        /// Reads only the saved _config, so text typed but not saved does not make the config
        /// valid.
        /// </summary>
        private bool IsConfigValid()
        {
            return !string.IsNullOrWhiteSpace(_config.ServerUrl) &&
                   !string.IsNullOrWhiteSpace(_config.DeviceId) &&
                   _config.HasValidGpsSource();
        }

        private void UpdateConfigStatus()
        {
            bool configValid = IsConfigValid();
            pnlConfigStatus.BackColor = configValid ? Color.Green : Color.Red;
            lblConfigStatus.Text = configValid ? "Config (Valid)" : "Config (Not Set)";
        }

        /// <summary>
        /// Does nothing while running, because the live lights are driven by the event handlers.
        /// </summary>
        private void UpdateStatusIndicators()
        {
            if (!_isRunning)
            {
                pnlGpsStatus.BackColor = Color.Gray;
                lblGpsStatus.Text = "GPS (Idle)";
                pnlGpsFixStatus.BackColor = Color.Gray;
                lblGpsFixStatus.Text = "GPS Fix (Idle)";
                if (_hasNetworkAttempt)
                {
                    pnlNetworkStatus.BackColor = Color.Gray;
                    lblNetworkStatus.Text = "Network (Idle)";
                }
                else
                {
                    SetNetworkPendingState();
                }
            }
        }

        private void OnGpsConnectionStateChanged(bool isConnected)
        {
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the raising thread waits until the UI thread has run
                // the handler.
                Invoke(new Action<bool>(OnGpsConnectionStateChanged), isConnected);
                return;
            }

            pnlGpsStatus.BackColor = isConnected ? Color.Green : Color.Red;
            lblGpsStatus.Text = isConnected ? "GPS (Connected)" : "GPS (Disconnected)";
            // A balloon appears only when reporting is on and the state differs from a known
            // previous state.
            if (_isRunning && _lastGpsConnected.HasValue && _lastGpsConnected.Value != isConnected)
            {
                TryShowTrayNotification(isConnected ? "GPS device connected." : "GPS device disconnected.",
                    isConnected ? ToolTipIcon.Info : ToolTipIcon.Warning);
            }
            _lastGpsConnected = isConnected;
            // A lost connection also forces the fix light to red, since no further fix event may
            // arrive.
            if (!isConnected && _isRunning)
            {
                UpdateGpsFixIndicator(false);
            }
        }

        private void OnGpsFixStateChanged(bool hasFix)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(OnGpsFixStateChanged), hasFix);
                return;
            }

            UpdateGpsFixIndicator(hasFix);
            if (_isRunning && _lastGpsFix.HasValue && _lastGpsFix.Value != hasFix)
            {
                TryShowTrayNotification(hasFix ? "GPS fix acquired." : "GPS fix lost.",
                    hasFix ? ToolTipIcon.Info : ToolTipIcon.Warning);
            }
            _lastGpsFix = hasFix;
        }

        private void UpdateGpsFixIndicator(bool hasFix)
        {
            // While idle the fix light stays grey whatever value is passed in.
            if (!_isRunning)
            {
                pnlGpsFixStatus.BackColor = Color.Gray;
                lblGpsFixStatus.Text = "GPS Fix (Idle)";
                return;
            }

            pnlGpsFixStatus.BackColor = hasFix ? Color.Green : Color.Red;
            lblGpsFixStatus.Text = hasFix ? "GPS Fix (Active)" : "GPS Fix (No Fix)";
        }

        private void OnNetworkStateChanged(bool isConnected)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(OnNetworkStateChanged), isConnected);
                return;
            }

            _hasNetworkAttempt = true;
            pnlNetworkStatus.BackColor = isConnected ? Color.Green : Color.Red;
            lblNetworkStatus.Text = isConnected ? "Network (Online)" : "Network (Offline)";
            if (_isRunning && _lastNetworkConnected.HasValue && _lastNetworkConnected.Value != isConnected)
            {
                TryShowTrayNotification(isConnected ? "Internet connection restored." : "Internet connection lost.",
                    isConnected ? ToolTipIcon.Info : ToolTipIcon.Warning);
            }
            _lastNetworkConnected = isConnected;
        }

        private void OnReportSuccess(DateTime timestamp)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<DateTime>(OnReportSuccess), timestamp);
                return;
            }

            // Uses a 24-hour time in the local time of the timestamp it receives.
            lblLastReported.Text = $"Last reported: {timestamp:yyyy-MM-dd HH:mm:ss}";
        }

        private void btnToggleLog_Click(object sender, EventArgs e)
        {
            ToggleLogVisibility();
        }

        /// <summary>
        /// Safe to call from any thread. Calls from other threads block until the UI thread has
        /// appended the line.
        /// </summary>
        private void Log(string message)
        {
            // Handle marshaling to UI thread
            if (InvokeRequired)
            {
                Invoke(new Action<string>(Log), message);
                return;
            }

            string timestamp = DateTime.Now.ToString("HH:mm:ss");
            txtLog.AppendText($"[{timestamp}] {message}{Environment.NewLine}");
        }

        private void TryShowTrayNotification(string message, ToolTipIcon icon)
        {
            if (!ShouldShowTrayNotification())
            {
                return;
            }

            notifyIcon.ShowBalloonTip(2000, "Bolt Reporter", message, icon);
        }

        /// <summary>
        /// Balloons appear only when the user is probably not looking at the window: it is hidden,
        /// minimized or without focus. They never appear if the tray icon is hidden.
        /// </summary>
        private bool ShouldShowTrayNotification()
        {
            if (!notifyIcon.Visible)
            {
                return false;
            }

            if (!Visible || WindowState == FormWindowState.Minimized)
            {
                return true;
            }

            if (!Focused && !ContainsFocus)
            {
                return true;
            }

            return false;
        }

        private void SetNetworkPendingState()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(SetNetworkPendingState));
                return;
            }

            pnlNetworkStatus.BackColor = Color.Goldenrod; // pending
            lblNetworkStatus.Text = "Network (Pending)";
        }

        private int GetNextStatusRefreshInterval()
        {
            // Randomize so instances running on the same minute boundary don't all hit the API at once.
            return _statusRefreshRandom.Next(10000, 15001);
        }

        /// <summary>
        /// A timer event handler has to be async void. The interval is changed before the await, so
        /// the next tick is already rescheduled.
        /// </summary>
        private async void StatusRefreshTimerOnTick(object sender, EventArgs e)
        {
            _statusRefreshTimer.Interval = GetNextStatusRefreshInterval();
            await RefreshBoltStatusAsync();
        }

        /// <summary>
        /// Sends the token only if it is valid, and null otherwise. Because of
        /// ConfigureAwait(false) the code after the await can run off the UI thread, which is why
        /// ApplyLatestVersion and Log marshal themselves.
        /// </summary>
        private async Task CheckForUpdatesAsync()
        {
            try
            {
                string deviceToken = GetActiveDeviceToken();
                string latestVersion = await _boltStatusService.FetchLatestVersionAsync(_config.BoltApiBaseUrl,
                        string.IsNullOrWhiteSpace(deviceToken) ? null : deviceToken)
                    .ConfigureAwait(false);
                ApplyLatestVersion(latestVersion);
                _lastUpdateError = null;
            }
            catch (Exception ex)
            {
                string message = "Update check failed: " + ex.Message;
                if (_lastUpdateError != message)
                {
                    Log(message);
                    _lastUpdateError = message;
                }
            }
        }

        /// <summary>
        /// A null result or a failure both reset the account and contact panel to placeholders.
        /// Only a changed error message is logged.
        /// </summary>
        private async Task RefreshBoltStatusAsync()
        {
            if (_isRefreshingStatus) return;
            string deviceToken = GetActiveDeviceToken();
            // A blank token becomes null so the request is made without one.
            string statusToken = string.IsNullOrWhiteSpace(deviceToken) ? null : deviceToken.Trim();

            _isRefreshingStatus = true;
            try
            {
                BoltStatusResult status =
                    await _boltStatusService.FetchStatusAsync(_config.BoltApiBaseUrl, statusToken).ConfigureAwait(false);
                UpdateUserStatusDisplay(status);
                if (status != null)
                {
                    ApplyLatestVersion(status.LatestVersion);
                }
                _lastBoltStatusError = null;
            }
            catch (Exception ex)
            {
                string message = "Status refresh failed: " + ex.Message;
                if (_lastBoltStatusError != message)
                {
                    Log(message);
                    _lastBoltStatusError = message;
                }
                UpdateUserStatusDisplay(null);
            }
            finally
            {
                _isRefreshingStatus = false;
            }
        }

        private void ApplyLatestVersion(string latestVersion)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<string>(ApplyLatestVersion), latestVersion);
                return;
            }

            if (_appVersion == null || string.IsNullOrWhiteSpace(latestVersion))
            {
                lnkUpdateAvailable.Visible = false;
                return;
            }

            if (!Version.TryParse(latestVersion, out Version latestVersionValue))
            {
                lnkUpdateAvailable.Visible = false;
                return;
            }

            lnkUpdateAvailable.Visible = latestVersionValue > _appVersion;
        }

        /// <summary>
        /// Returns the real token when masked, or else the trimmed text. It returns an empty string
        /// for anything that fails validation, so a half-typed token is never sent.
        /// </summary>
        private string GetActiveDeviceToken()
        {
            string deviceToken = _isDeviceTokenMasked ? _actualDeviceToken : txtDeviceId.Text.Trim();
            if (string.IsNullOrWhiteSpace(deviceToken))
            {
                return string.Empty;
            }

            if (!Config.IsValidDeviceToken(deviceToken))
            {
                return string.Empty;
            }

            return deviceToken;
        }

        private void UpdateUserStatusDisplay(BoltStatusResult status)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<BoltStatusResult>(UpdateUserStatusDisplay), status);
                return;
            }

            // A null status turns every field into the placeholder.
            lblAccountUsernameValue.Text = ValueOrPlaceholder(status?.Username);
            UpdateLatLonDisplay(status?.Latitude, status?.Longitude);
            lblNwsOfficeValue.Text = ValueOrPlaceholder(status?.NwsOffice);
            lblNwsPhoneValue.Text = ValueOrPlaceholder(status?.PhoneNumber);
            lblNwsNoteValue.Text = ValueOrPlaceholder(status?.PhoneNote);
        }

        /// <summary>
        /// Turns a blank or null value into "—" and trims anything else. Callers compare against
        /// ValueOrPlaceholder(null) to detect the placeholder.
        /// </summary>
        internal static string ValueOrPlaceholder(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value.Trim();
            }

            return "—";
        }

        /// <summary>
        /// If both parts are blank the link is disabled, greyed out and has nothing to copy. If
        /// only one part is present, for example latitude "12.3", the label shows "12.3, —" while
        /// the clipboard gets just "12.3". Stopping the timer cancels any pending revert from
        /// "Copied!".
        /// </summary>
        private void UpdateLatLonDisplay(string latitude, string longitude)
        {
            string latitudeDisplay = string.IsNullOrWhiteSpace(latitude) ? null : latitude.Trim();
            string longitudeDisplay = string.IsNullOrWhiteSpace(longitude) ? null : longitude.Trim();

            if (latitudeDisplay == null && longitudeDisplay == null)
            {
                _latLonDisplayText = ValueOrPlaceholder(null);
                _latLonClipboardText = null;
                lnkLatLonValue.Text = _latLonDisplayText;
                lnkLatLonValue.Enabled = false;
                lnkLatLonValue.LinkColor = SystemColors.GrayText;
                lnkLatLonValue.ActiveLinkColor = SystemColors.GrayText;
                lnkLatLonValue.VisitedLinkColor = SystemColors.GrayText;
                _latLonCopyTimer.Stop();
                return;
            }

            string latitudeText = latitudeDisplay ?? "—";
            string longitudeText = longitudeDisplay ?? "—";
            _latLonDisplayText = latitudeText + ", " + longitudeText;
            var clipboardParts = new[] { latitudeDisplay, longitudeDisplay }
                .Where(part => !string.IsNullOrWhiteSpace(part))
                .Select(part => part.Trim())
                .ToArray();
            _latLonClipboardText = clipboardParts.Length > 0 ? string.Join(", ", clipboardParts) : null;
            lnkLatLonValue.Text = _latLonDisplayText;
            lnkLatLonValue.Enabled = true;
            lnkLatLonValue.LinkColor = SystemColors.HotTrack;
            lnkLatLonValue.ActiveLinkColor = SystemColors.HotTrack;
            lnkLatLonValue.VisitedLinkColor = SystemColors.HotTrack;
            _latLonCopyTimer.Stop();
        }

        /// <summary>
        /// One-shot. Puts back the current coordinate text, or the placeholder if none was ever
        /// set.
        /// </summary>
        private void LatLonCopyTimerOnTick(object sender, EventArgs e)
        {
            _latLonCopyTimer.Stop();
            lnkLatLonValue.Text = _latLonDisplayText ?? ValueOrPlaceholder(null);
        }

        /// <summary>
        /// Copies the clipboard text, falling back to the display text, and refuses the
        /// placeholder. Stopping and then starting the timer restarts the 1.5-second countdown, so
        /// repeated clicks keep "Copied!" on screen.
        /// </summary>
        private void lnkLatLonValue_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!lnkLatLonValue.Enabled)
            {
                return;
            }

            try
            {
                string textToCopy = _latLonClipboardText ?? _latLonDisplayText;
                if (string.IsNullOrWhiteSpace(textToCopy) || textToCopy == ValueOrPlaceholder(null))
                {
                    return;
                }

                // A clipboard failure ends up in the catch below and is logged, not shown in a
                // dialog.
                Clipboard.SetText(textToCopy);
                lnkLatLonValue.Text = "Copied!";
                _latLonCopyTimer.Stop();
                _latLonCopyTimer.Start();
            }
            catch (Exception ex)
            {
                Log("Unable to copy coordinates: " + ex.Message);
            }
        }

        private void lnkUpdateAvailable_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // UseShellExecute lets the shell open the address in the default browser instead
                // of trying to run it as a program.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://reporter-portal.example/downloads/",
                    UseShellExecute = true
                });
                lnkUpdateAvailable.LinkVisited = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Unable to open the Bolt Reporter download page. " + ex.Message,
                    "Update Available",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private void lnkDeviceTokenHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://reporter-portal.example/account/",
                    UseShellExecute = true
                });
                // Marks the link as visited only after the page was opened without an exception.
                lnkDeviceTokenHelp.LinkVisited = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Unable to open the account page. " + ex.Message,
                    "Account Page",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles system power mode changes to detect wake from sleep/hibernate.
        /// </summary>
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Reacts only to a resume while reporting is on. Suspend and other modes are ignored.
            if (e.Mode == Microsoft.Win32.PowerModes.Resume && _isRunning)
            {
                Log("System resumed from sleep, reinitializing...");
                // Run reinitialization on a background thread to avoid blocking the UI
                Task.Run(async () =>
                {
                    // Waits two seconds on a pool thread. Because that thread is not the UI
                    // thread, InvokeRequired is true here and the restart is marshalled back to
                    // the UI thread.
                    await Task.Delay(2000); // Give system time to fully resume
                    
                    // Reinitialize on the UI thread to maintain thread safety
                    if (InvokeRequired)
                    {
                        Invoke(new Action(() =>
                        {
                            _gpsManager.Stop();
                            _reporter.Stop();
                            _gpsManager.Start(_config.GpsConnectionType, _config.ComPort, _config.TcpHost, _config.TcpPort);
                            _reporter.Start();
                            Log("Reinitialized after system resume");
                        }));
                    }
                });
            }
        }

        /// <summary>
        /// Only a user close is turned into hiding to the tray. Closes from Application.Exit or a
        /// system shutdown have other reasons and go ahead.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
                notifyIcon.ShowBalloonTip(2000, "Bolt Reporter", "Application minimized to tray", ToolTipIcon.Info);
            }
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowWindow();
        }

        private void showToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowWindow();
        }

        /// <summary>
        /// Show alone does not undo a minimized state, so the state is reset to Normal before the
        /// window is brought forward.
        /// </summary>
        private void ShowWindow()
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartReporting();
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopReporting();
        }

        /// <summary>
        /// Stops reporting, removes the static power handler and disposes both workers before
        /// asking the application to exit.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopReporting();
            // Unsubscribe from power events before exiting
            Microsoft.Win32.SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            _gpsManager.Dispose();
            _reporter.Dispose();
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Sends the hint at once if the native box already exists. Otherwise it adds a handler
        /// that sends it once the handle is created and then removes itself. A zero wParam hides
        /// the hint while the box has focus.
        /// </summary>
        private void SetCueBannerWhenHandleReady(TextBox textBox, string placeholder)
        {
            if (textBox.IsHandleCreated)
            {
                SendMessage(textBox.Handle, EM_SETCUEBANNER, IntPtr.Zero, placeholder);
                return;
            }

            EventHandler handler = null;
            handler = (sender, e) =>
            {
                if (!textBox.IsHandleCreated)
                {
                    return;
                }

                SendMessage(textBox.Handle, EM_SETCUEBANNER, IntPtr.Zero, placeholder);
                textBox.HandleCreated -= handler;
            };
            textBox.HandleCreated += handler;
        }

        /// <summary>
        /// Masks only tokens that start with "bolt-". Other text stays visible and the flag stays
        /// false. The mask always has eight bullets, whatever the token length.
        /// </summary>
        private void MaskDeviceToken()
        {
            if (!string.IsNullOrEmpty(_actualDeviceToken) && _actualDeviceToken.StartsWith("bolt-"))
            {
                _suppressConfigChangeTracking = true;
                txtDeviceId.Text = "bolt-••••••••";
                _suppressConfigChangeTracking = false;
                _isDeviceTokenMasked = true;
            }
        }

        private void UnmaskDeviceToken()
        {
            // Puts the real token back with tracking off, so focusing the box does not count as an
            // edit.
            if (_isDeviceTokenMasked)
            {
                _suppressConfigChangeTracking = true;
                txtDeviceId.Text = _actualDeviceToken;
                _suppressConfigChangeTracking = false;
                _isDeviceTokenMasked = false;
            }
        }

        private void txtDeviceId_Enter(object sender, EventArgs e)
        {
            UnmaskDeviceToken();
        }

        /// <summary>
        /// If the box was unmasked, its trimmed text becomes the working token. This is not saved
        /// to the config. The box is masked again and the status is refreshed, which uses the new
        /// token only if it is valid.
        /// </summary>
        private void txtDeviceId_Leave(object sender, EventArgs e)
        {
            if (!_isDeviceTokenMasked)
            {
                _actualDeviceToken = txtDeviceId.Text.Trim();
            }
            MaskDeviceToken();
            RefreshBoltStatusAsync();
        }

        /// <summary>
        /// Connected in the designer to the token box TextChanged and the combo box
        /// SelectedIndexChanged.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            if (_suppressConfigChangeTracking) return;
            _hasUnsavedChanges = true;
        }

        private void ResetUnsavedChanges()
        {
            _hasUnsavedChanges = false;
        }

        private void SetConfigurationControlsEnabled(bool enabled)
        {
            // Disabling the group box disables every control inside it. The children are also set
            // to the same value one by one.
            groupBoxConfig.Enabled = enabled;
            btnRefreshDevices.Enabled = enabled;
            btnSave.Enabled = enabled;
            cmbComPort.Enabled = enabled;
            txtDeviceId.Enabled = enabled;
            lnkDeviceTokenHelp.Enabled = enabled;
        }

            private void MainForm_Load(object sender, EventArgs e)
            {

            }

            private void groupBoxStatus_Enter(object sender, EventArgs e)
            {

            }

            /// <summary>
            /// Clean up resources when the form is disposed.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                // SystemEvents is static, so the handler is removed here, or the static event
                // would keep a reference to this form. Disposing components also disposes both
                // timers added in the constructor.
                if (disposing)
                {
                    // Unsubscribe from power events
                    Microsoft.Win32.SystemEvents.PowerModeChanged -= OnPowerModeChanged;
                    _gpsManager?.Dispose();
                    _reporter?.Dispose();
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    // Mono's NotifyIcon does not join the container, and its finalizer crashes at exit.
                    notifyIcon.Dispose();
                }
                base.Dispose(disposing);
            }
    }
}
