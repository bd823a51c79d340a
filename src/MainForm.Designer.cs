namespace velvitra
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.buttonHome = new System.Windows.Forms.Button();
            this.buttonTestMode = new System.Windows.Forms.Button();
            this.buttonNormalMode = new System.Windows.Forms.Button();
            this.buttonFirmware = new System.Windows.Forms.Button();
            this.buttonUpgrade = new System.Windows.Forms.Button();
            this.panelHome = new System.Windows.Forms.Panel();
            this.pictureBoxDevice = new System.Windows.Forms.PictureBox();
            this.labelState = new System.Windows.Forms.Label();
            this.panelTestMode = new System.Windows.Forms.Panel();
            this.listViewTestInfo = new System.Windows.Forms.ListView();
            this.labelAddress = new System.Windows.Forms.Label();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.labelPort = new System.Windows.Forms.Label();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.listViewPinBank = new System.Windows.Forms.ListView();
            this.textBoxPinBankIccid = new System.Windows.Forms.TextBox();
            this.textBoxPinBankPin = new System.Windows.Forms.TextBox();
            this.buttonPinAdd = new System.Windows.Forms.Button();
            this.buttonPinDelete = new System.Windows.Forms.Button();
            this.checkBoxSimLock = new System.Windows.Forms.CheckBox();
            this.labelCurrentPin = new System.Windows.Forms.Label();
            this.textBoxCurrentPin = new System.Windows.Forms.TextBox();
            this.checkBoxChangePin = new System.Windows.Forms.CheckBox();
            this.labelNewPin = new System.Windows.Forms.Label();
            this.textBoxNewPin = new System.Windows.Forms.TextBox();
            this.labelPuk = new System.Windows.Forms.Label();
            this.textBoxPuk = new System.Windows.Forms.TextBox();
            this.checkBoxRestartAfter = new System.Windows.Forms.CheckBox();
            this.buttonSendConfig = new System.Windows.Forms.Button();
            this.buttonDefaultHomeServer = new System.Windows.Forms.Button();
            this.checkBoxDout1 = new System.Windows.Forms.CheckBox();
            this.checkBoxDout2 = new System.Windows.Forms.CheckBox();
            this.checkBoxDout3 = new System.Windows.Forms.CheckBox();
            this.checkBoxDout4 = new System.Windows.Forms.CheckBox();
            this.labelAout1 = new System.Windows.Forms.Label();
            this.textBoxAout1 = new System.Windows.Forms.TextBox();
            this.buttonSetOutputs = new System.Windows.Forms.Button();
            this.buttonRestart = new System.Windows.Forms.Button();
            this.panelNormalMode = new System.Windows.Forms.Panel();
            this.listViewNormalInfo = new System.Windows.Forms.ListView();
            this.labelPower = new System.Windows.Forms.Label();
            this.labelQuality = new System.Windows.Forms.Label();
            this.panelFirmware = new System.Windows.Forms.Panel();
            this.buttonOpenBundle = new System.Windows.Forms.Button();
            this.buttonSendBundle = new System.Windows.Forms.Button();
            this.buttonAbort = new System.Windows.Forms.Button();
            this.labelFirmwareDevice = new System.Windows.Forms.Label();
            this.listViewBundle = new System.Windows.Forms.ListView();
            this.textBoxFirmwareLog = new System.Windows.Forms.TextBox();
            this.panelUpgrade = new System.Windows.Forms.Panel();
            this.buttonPickFirmware = new System.Windows.Forms.Button();
            this.labelFirmwareImage = new System.Windows.Forms.Label();
            this.buttonPickBootloader = new System.Windows.Forms.Button();
            this.labelBootloaderImage = new System.Windows.Forms.Label();
            this.buttonUpgradeStart = new System.Windows.Forms.Button();
            this.buttonUpgradeStop = new System.Windows.Forms.Button();
            this.textBoxDebug = new System.Windows.Forms.TextBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.columnHeaderTestName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTestValue = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderIccid = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPin = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPinStatus = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderNormalName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderNormalValue = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFile = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
            this.panelHome.SuspendLayout();
            this.panelTestMode.SuspendLayout();
            this.panelNormalMode.SuspendLayout();
            this.panelFirmware.SuspendLayout();
            this.panelUpgrade.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDevice)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonHome
            // 
            this.buttonHome.Location = new System.Drawing.Point(12, 12);
            this.buttonHome.Name = "buttonHome";
            this.buttonHome.Size = new System.Drawing.Size(95, 25);
            this.buttonHome.TabIndex = 0;
            this.buttonHome.Text = "Home";
            this.buttonHome.UseVisualStyleBackColor = true;
            this.buttonHome.Click += new System.EventHandler(this.buttonHome_Click);
            // 
            // buttonTestMode
            // 
            this.buttonTestMode.Location = new System.Drawing.Point(112, 12);
            this.buttonTestMode.Name = "buttonTestMode";
            this.buttonTestMode.Size = new System.Drawing.Size(95, 25);
            this.buttonTestMode.TabIndex = 1;
            this.buttonTestMode.Text = "Test mode";
            this.buttonTestMode.UseVisualStyleBackColor = true;
            this.buttonTestMode.Click += new System.EventHandler(this.buttonTestMode_Click);
            // 
            // buttonNormalMode
            // 
            this.buttonNormalMode.Location = new System.Drawing.Point(212, 12);
            this.buttonNormalMode.Name = "buttonNormalMode";
            this.buttonNormalMode.Size = new System.Drawing.Size(95, 25);
            this.buttonNormalMode.TabIndex = 2;
            this.buttonNormalMode.Text = "Normal mode";
            this.buttonNormalMode.UseVisualStyleBackColor = true;
            this.buttonNormalMode.Click += new System.EventHandler(this.buttonNormalMode_Click);
            // 
            // buttonFirmware
            // 
            this.buttonFirmware.Location = new System.Drawing.Point(312, 12);
            this.buttonFirmware.Name = "buttonFirmware";
            this.buttonFirmware.Size = new System.Drawing.Size(95, 25);
            this.buttonFirmware.TabIndex = 3;
            this.buttonFirmware.Text = "Firmware";
            this.buttonFirmware.UseVisualStyleBackColor = true;
            this.buttonFirmware.Click += new System.EventHandler(this.buttonFirmware_Click);
            // 
            // buttonUpgrade
            // 
            this.buttonUpgrade.Location = new System.Drawing.Point(412, 12);
            this.buttonUpgrade.Name = "buttonUpgrade";
            this.buttonUpgrade.Size = new System.Drawing.Size(95, 25);
            this.buttonUpgrade.TabIndex = 4;
            this.buttonUpgrade.Text = "Bootloader";
            this.buttonUpgrade.UseVisualStyleBackColor = true;
            this.buttonUpgrade.Click += new System.EventHandler(this.buttonUpgrade_Click);
            // 
            // panelHome
            // 
            this.panelHome.Controls.Add(this.pictureBoxDevice);
            this.panelHome.Controls.Add(this.labelState);
            this.panelHome.Location = new System.Drawing.Point(12, 45);
            this.panelHome.Name = "panelHome";
            this.panelHome.Size = new System.Drawing.Size(640, 550);
            this.panelHome.TabIndex = 5;
            // 
            // pictureBoxDevice
            // 
            this.pictureBoxDevice.Image = global::velvitra.Properties.Resources.gsedevice;
            this.pictureBoxDevice.Image = global::velvitra.Properties.Resources.gsedevice;
            this.pictureBoxDevice.Location = new System.Drawing.Point(20, 20);
            this.pictureBoxDevice.Name = "pictureBoxDevice";
            this.pictureBoxDevice.Size = new System.Drawing.Size(240, 180);
            this.pictureBoxDevice.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxDevice.TabIndex = 0;
            this.pictureBoxDevice.TabStop = false;
            // 
            // labelState
            // 
            this.labelState.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelState.Location = new System.Drawing.Point(280, 20);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(340, 30);
            this.labelState.TabIndex = 1;
            this.labelState.Text = "-";
            // 
            // panelTestMode
            // 
            this.panelTestMode.Controls.Add(this.listViewTestInfo);
            this.panelTestMode.Controls.Add(this.labelAddress);
            this.panelTestMode.Controls.Add(this.textBoxAddress);
            this.panelTestMode.Controls.Add(this.labelPort);
            this.panelTestMode.Controls.Add(this.textBoxPort);
            this.panelTestMode.Controls.Add(this.listViewPinBank);
            this.panelTestMode.Controls.Add(this.textBoxPinBankIccid);
            this.panelTestMode.Controls.Add(this.textBoxPinBankPin);
            this.panelTestMode.Controls.Add(this.buttonPinAdd);
            this.panelTestMode.Controls.Add(this.buttonPinDelete);
            this.panelTestMode.Controls.Add(this.checkBoxSimLock);
            this.panelTestMode.Controls.Add(this.labelCurrentPin);
            this.panelTestMode.Controls.Add(this.textBoxCurrentPin);
            this.panelTestMode.Controls.Add(this.checkBoxChangePin);
            this.panelTestMode.Controls.Add(this.labelNewPin);
            this.panelTestMode.Controls.Add(this.textBoxNewPin);
            this.panelTestMode.Controls.Add(this.labelPuk);
            this.panelTestMode.Controls.Add(this.textBoxPuk);
            this.panelTestMode.Controls.Add(this.checkBoxRestartAfter);
            this.panelTestMode.Controls.Add(this.buttonSendConfig);
            this.panelTestMode.Controls.Add(this.buttonDefaultHomeServer);
            this.panelTestMode.Controls.Add(this.checkBoxDout1);
            this.panelTestMode.Controls.Add(this.checkBoxDout2);
            this.panelTestMode.Controls.Add(this.checkBoxDout3);
            this.panelTestMode.Controls.Add(this.checkBoxDout4);
            this.panelTestMode.Controls.Add(this.labelAout1);
            this.panelTestMode.Controls.Add(this.textBoxAout1);
            this.panelTestMode.Controls.Add(this.buttonSetOutputs);
            this.panelTestMode.Controls.Add(this.buttonRestart);
            this.panelTestMode.Location = new System.Drawing.Point(12, 45);
            this.panelTestMode.Name = "panelTestMode";
            this.panelTestMode.Size = new System.Drawing.Size(640, 550);
            this.panelTestMode.TabIndex = 6;
            this.panelTestMode.Visible = false;
            // 
            // listViewTestInfo
            // 
            this.listViewTestInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTestName,
            this.columnHeaderTestValue});
            this.listViewTestInfo.FullRowSelect = true;
            this.listViewTestInfo.HideSelection = false;
            this.listViewTestInfo.Location = new System.Drawing.Point(0, 0);
            this.listViewTestInfo.Name = "listViewTestInfo";
            this.listViewTestInfo.Size = new System.Drawing.Size(300, 550);
            this.listViewTestInfo.TabIndex = 0;
            this.listViewTestInfo.View = System.Windows.Forms.View.Details;
            // 
            // labelAddress
            // 
            this.labelAddress.AutoSize = true;
            this.labelAddress.Location = new System.Drawing.Point(310, 3);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(125, 13);
            this.labelAddress.TabIndex = 1;
            this.labelAddress.Text = "Home server address";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Location = new System.Drawing.Point(440, 0);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new System.Drawing.Size(190, 20);
            this.textBoxAddress.TabIndex = 2;
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new System.Drawing.Point(310, 29);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(125, 13);
            this.labelPort.TabIndex = 3;
            this.labelPort.Text = "Home server port";
            // 
            // textBoxPort
            // 
            this.textBoxPort.Location = new System.Drawing.Point(440, 26);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(80, 20);
            this.textBoxPort.TabIndex = 4;
            // 
            // listViewPinBank
            // 
            this.listViewPinBank.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderIccid,
            this.columnHeaderPin,
            this.columnHeaderPinStatus});
            this.listViewPinBank.FullRowSelect = true;
            this.listViewPinBank.HideSelection = false;
            this.listViewPinBank.Location = new System.Drawing.Point(310, 52);
            this.listViewPinBank.MultiSelect = false;
            this.listViewPinBank.Name = "listViewPinBank";
            this.listViewPinBank.Size = new System.Drawing.Size(320, 90);
            this.listViewPinBank.TabIndex = 5;
            this.listViewPinBank.View = System.Windows.Forms.View.Details;
            // 
            // textBoxPinBankIccid
            // 
            this.textBoxPinBankIccid.Location = new System.Drawing.Point(310, 148);
            this.textBoxPinBankIccid.Name = "textBoxPinBankIccid";
            this.textBoxPinBankIccid.Size = new System.Drawing.Size(170, 20);
            this.textBoxPinBankIccid.TabIndex = 6;
            // 
            // textBoxPinBankPin
            // 
            this.textBoxPinBankPin.Location = new System.Drawing.Point(485, 148);
            this.textBoxPinBankPin.Name = "textBoxPinBankPin";
            this.textBoxPinBankPin.Size = new System.Drawing.Size(60, 20);
            this.textBoxPinBankPin.TabIndex = 7;
            // 
            // buttonPinAdd
            // 
            this.buttonPinAdd.Location = new System.Drawing.Point(550, 146);
            this.buttonPinAdd.Name = "buttonPinAdd";
            this.buttonPinAdd.Size = new System.Drawing.Size(80, 23);
            this.buttonPinAdd.TabIndex = 8;
            this.buttonPinAdd.Text = "Add PIN";
            this.buttonPinAdd.UseVisualStyleBackColor = true;
            this.buttonPinAdd.Click += new System.EventHandler(this.buttonPinAdd_Click);
            // 
            // buttonPinDelete
            // 
            this.buttonPinDelete.Location = new System.Drawing.Point(550, 172);
            this.buttonPinDelete.Name = "buttonPinDelete";
            this.buttonPinDelete.Size = new System.Drawing.Size(80, 23);
            this.buttonPinDelete.TabIndex = 9;
            this.buttonPinDelete.Text = "Delete PIN";
            this.buttonPinDelete.UseVisualStyleBackColor = true;
            this.buttonPinDelete.Click += new System.EventHandler(this.buttonPinDelete_Click);
            // 
            // checkBoxSimLock
            // 
            this.checkBoxSimLock.Location = new System.Drawing.Point(310, 200);
            this.checkBoxSimLock.Name = "checkBoxSimLock";
            this.checkBoxSimLock.Size = new System.Drawing.Size(100, 17);
            this.checkBoxSimLock.TabIndex = 10;
            this.checkBoxSimLock.Text = "SIM lock";
            this.checkBoxSimLock.UseVisualStyleBackColor = true;
            // 
            // labelCurrentPin
            // 
            this.labelCurrentPin.AutoSize = true;
            this.labelCurrentPin.Location = new System.Drawing.Point(420, 203);
            this.labelCurrentPin.Name = "labelCurrentPin";
            this.labelCurrentPin.Size = new System.Drawing.Size(95, 13);
            this.labelCurrentPin.TabIndex = 11;
            this.labelCurrentPin.Text = "Current PIN";
            // 
            // textBoxCurrentPin
            // 
            this.textBoxCurrentPin.Location = new System.Drawing.Point(520, 200);
            this.textBoxCurrentPin.Name = "textBoxCurrentPin";
            this.textBoxCurrentPin.Size = new System.Drawing.Size(110, 20);
            this.textBoxCurrentPin.TabIndex = 12;
            // 
            // checkBoxChangePin
            // 
            this.checkBoxChangePin.Location = new System.Drawing.Point(310, 226);
            this.checkBoxChangePin.Name = "checkBoxChangePin";
            this.checkBoxChangePin.Size = new System.Drawing.Size(100, 17);
            this.checkBoxChangePin.TabIndex = 13;
            this.checkBoxChangePin.Text = "Change PIN";
            this.checkBoxChangePin.UseVisualStyleBackColor = true;
            // 
            // labelNewPin
            // 
            this.labelNewPin.AutoSize = true;
            this.labelNewPin.Location = new System.Drawing.Point(420, 229);
            this.labelNewPin.Name = "labelNewPin";
            this.labelNewPin.Size = new System.Drawing.Size(95, 13);
            this.labelNewPin.TabIndex = 14;
            this.labelNewPin.Text = "New PIN";
            // 
            // textBoxNewPin
            // 
            this.textBoxNewPin.Location = new System.Drawing.Point(520, 226);
            this.textBoxNewPin.Name = "textBoxNewPin";
            this.textBoxNewPin.Size = new System.Drawing.Size(110, 20);
            this.textBoxNewPin.TabIndex = 15;
            // 
            // labelPuk
            // 
            this.labelPuk.AutoSize = true;
            this.labelPuk.Location = new System.Drawing.Point(420, 255);
            this.labelPuk.Name = "labelPuk";
            this.labelPuk.Size = new System.Drawing.Size(95, 13);
            this.labelPuk.TabIndex = 16;
            this.labelPuk.Text = "PUK";
            // 
            // textBoxPuk
            // 
            this.textBoxPuk.Location = new System.Drawing.Point(520, 252);
            this.textBoxPuk.Name = "textBoxPuk";
            this.textBoxPuk.Size = new System.Drawing.Size(110, 20);
            this.textBoxPuk.TabIndex = 17;
            // 
            // checkBoxRestartAfter
            // 
            this.checkBoxRestartAfter.Location = new System.Drawing.Point(310, 280);
            this.checkBoxRestartAfter.Name = "checkBoxRestartAfter";
            this.checkBoxRestartAfter.Size = new System.Drawing.Size(200, 17);
            this.checkBoxRestartAfter.TabIndex = 18;
            this.checkBoxRestartAfter.Text = "Restart after sending";
            this.checkBoxRestartAfter.UseVisualStyleBackColor = true;
            // 
            // buttonSendConfig
            // 
            this.buttonSendConfig.Location = new System.Drawing.Point(310, 305);
            this.buttonSendConfig.Name = "buttonSendConfig";
            this.buttonSendConfig.Size = new System.Drawing.Size(160, 23);
            this.buttonSendConfig.TabIndex = 19;
            this.buttonSendConfig.Text = "Send configuration";
            this.buttonSendConfig.UseVisualStyleBackColor = true;
            this.buttonSendConfig.Click += new System.EventHandler(this.buttonSendConfig_Click);
            // 
            // buttonDefaultHomeServer
            // 
            this.buttonDefaultHomeServer.Location = new System.Drawing.Point(475, 305);
            this.buttonDefaultHomeServer.Name = "buttonDefaultHomeServer";
            this.buttonDefaultHomeServer.Size = new System.Drawing.Size(155, 23);
            this.buttonDefaultHomeServer.TabIndex = 20;
            this.buttonDefaultHomeServer.Text = "Default home server";
            this.buttonDefaultHomeServer.UseVisualStyleBackColor = true;
            this.buttonDefaultHomeServer.Click += new System.EventHandler(this.buttonDefaultHomeServer_Click);
            // 
            // checkBoxDout1
            // 
            this.checkBoxDout1.Location = new System.Drawing.Point(310, 350);
            this.checkBoxDout1.Name = "checkBoxDout1";
            this.checkBoxDout1.Size = new System.Drawing.Size(75, 17);
            this.checkBoxDout1.TabIndex = 21;
            this.checkBoxDout1.Text = "DOUT1";
            this.checkBoxDout1.UseVisualStyleBackColor = true;
            // 
            // checkBoxDout2
            // 
            this.checkBoxDout2.Location = new System.Drawing.Point(390, 350);
            this.checkBoxDout2.Name = "checkBoxDout2";
            this.checkBoxDout2.Size = new System.Drawing.Size(75, 17);
            this.checkBoxDout2.TabIndex = 22;
            this.checkBoxDout2.Text = "DOUT2";
            this.checkBoxDout2.UseVisualStyleBackColor = true;
            // 
            // checkBoxDout3
            // 
            this.checkBoxDout3.Location = new System.Drawing.Point(470, 350);
            this.checkBoxDout3.Name = "checkBoxDout3";
            this.checkBoxDout3.Size = new System.Drawing.Size(75, 17);
            this.checkBoxDout3.TabIndex = 23;
            this.checkBoxDout3.Text = "DOUT3";
            this.checkBoxDout3.UseVisualStyleBackColor = true;
            // 
            // checkBoxDout4
            // 
            this.checkBoxDout4.Location = new System.Drawing.Point(550, 350);
            this.checkBoxDout4.Name = "checkBoxDout4";
            this.checkBoxDout4.Size = new System.Drawing.Size(75, 17);
            this.checkBoxDout4.TabIndex = 24;
            this.checkBoxDout4.Text = "DOUT4";
            this.checkBoxDout4.UseVisualStyleBackColor = true;
            // 
            // labelAout1
            // 
            this.labelAout1.AutoSize = true;
            this.labelAout1.Location = new System.Drawing.Point(310, 379);
            this.labelAout1.Name = "labelAout1";
            this.labelAout1.Size = new System.Drawing.Size(85, 13);
            this.labelAout1.TabIndex = 25;
            this.labelAout1.Text = "AOUT1 (V)";
            // 
            // textBoxAout1
            // 
            this.textBoxAout1.Location = new System.Drawing.Point(400, 376);
            this.textBoxAout1.Name = "textBoxAout1";
            this.textBoxAout1.Size = new System.Drawing.Size(80, 20);
            this.textBoxAout1.TabIndex = 26;
            // 
            // buttonSetOutputs
            // 
            this.buttonSetOutputs.Location = new System.Drawing.Point(490, 374);
            this.buttonSetOutputs.Name = "buttonSetOutputs";
            this.buttonSetOutputs.Size = new System.Drawing.Size(140, 23);
            this.buttonSetOutputs.TabIndex = 27;
            this.buttonSetOutputs.Text = "Set outputs";
            this.buttonSetOutputs.UseVisualStyleBackColor = true;
            this.buttonSetOutputs.Click += new System.EventHandler(this.buttonSetOutputs_Click);
            // 
            // buttonRestart
            // 
            this.buttonRestart.Location = new System.Drawing.Point(310, 420);
            this.buttonRestart.Name = "buttonRestart";
            this.buttonRestart.Size = new System.Drawing.Size(160, 23);
            this.buttonRestart.TabIndex = 28;
            this.buttonRestart.Text = "Restart unit";
            this.buttonRestart.UseVisualStyleBackColor = true;
            this.buttonRestart.Click += new System.EventHandler(this.buttonRestart_Click);
            // 
            // panelNormalMode
            // 
            this.panelNormalMode.Controls.Add(this.listViewNormalInfo);
            this.panelNormalMode.Controls.Add(this.labelPower);
            this.panelNormalMode.Controls.Add(this.labelQuality);
            this.panelNormalMode.Location = new System.Drawing.Point(12, 45);
            this.panelNormalMode.Name = "panelNormalMode";
            this.panelNormalMode.Size = new System.Drawing.Size(640, 550);
            this.panelNormalMode.TabIndex = 7;
            this.panelNormalMode.Visible = false;
            // 
            // listViewNormalInfo
            // 
            this.listViewNormalInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderNormalName,
            this.columnHeaderNormalValue});
            this.listViewNormalInfo.FullRowSelect = true;
            this.listViewNormalInfo.HideSelection = false;
            this.listViewNormalInfo.Location = new System.Drawing.Point(0, 0);
            this.listViewNormalInfo.Name = "listViewNormalInfo";
            this.listViewNormalInfo.Size = new System.Drawing.Size(300, 550);
            this.listViewNormalInfo.TabIndex = 0;
            this.listViewNormalInfo.View = System.Windows.Forms.View.Details;
            // 
            // labelPower
            // 
            this.labelPower.AutoSize = true;
            this.labelPower.Location = new System.Drawing.Point(310, 3);
            this.labelPower.Name = "labelPower";
            this.labelPower.Size = new System.Drawing.Size(320, 13);
            this.labelPower.TabIndex = 1;
            this.labelPower.Text = "Signal power (RSRP)";
            // 
            // labelQuality
            // 
            this.labelQuality.AutoSize = true;
            this.labelQuality.Location = new System.Drawing.Point(310, 60);
            this.labelQuality.Name = "labelQuality";
            this.labelQuality.Size = new System.Drawing.Size(320, 13);
            this.labelQuality.TabIndex = 2;
            this.labelQuality.Text = "Signal quality (RSRQ)";
            // 
            // panelFirmware
            // 
            this.panelFirmware.Controls.Add(this.buttonOpenBundle);
            this.panelFirmware.Controls.Add(this.buttonSendBundle);
            this.panelFirmware.Controls.Add(this.buttonAbort);
            this.panelFirmware.Controls.Add(this.labelFirmwareDevice);
            this.panelFirmware.Controls.Add(this.listViewBundle);
            this.panelFirmware.Controls.Add(this.textBoxFirmwareLog);
            this.panelFirmware.Location = new System.Drawing.Point(12, 45);
            this.panelFirmware.Name = "panelFirmware";
            this.panelFirmware.Size = new System.Drawing.Size(640, 550);
            this.panelFirmware.TabIndex = 8;
            this.panelFirmware.Visible = false;
            // 
            // buttonOpenBundle
            // 
            this.buttonOpenBundle.Location = new System.Drawing.Point(0, 0);
            this.buttonOpenBundle.Name = "buttonOpenBundle";
            this.buttonOpenBundle.Size = new System.Drawing.Size(120, 23);
            this.buttonOpenBundle.TabIndex = 0;
            this.buttonOpenBundle.Text = "Open bundle...";
            this.buttonOpenBundle.UseVisualStyleBackColor = true;
            this.buttonOpenBundle.Click += new System.EventHandler(this.buttonOpenBundle_Click);
            // 
            // buttonSendBundle
            // 
            this.buttonSendBundle.Location = new System.Drawing.Point(125, 0);
            this.buttonSendBundle.Name = "buttonSendBundle";
            this.buttonSendBundle.Size = new System.Drawing.Size(100, 23);
            this.buttonSendBundle.TabIndex = 1;
            this.buttonSendBundle.Text = "Send";
            this.buttonSendBundle.UseVisualStyleBackColor = true;
            this.buttonSendBundle.Click += new System.EventHandler(this.buttonSendBundle_Click);
            // 
            // buttonAbort
            // 
            this.buttonAbort.Location = new System.Drawing.Point(230, 0);
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.Size = new System.Drawing.Size(100, 23);
            this.buttonAbort.TabIndex = 2;
            this.buttonAbort.Text = "Abort";
            this.buttonAbort.UseVisualStyleBackColor = true;
            this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
            // 
            // labelFirmwareDevice
            // 
            this.labelFirmwareDevice.Location = new System.Drawing.Point(340, 0);
            this.labelFirmwareDevice.Name = "labelFirmwareDevice";
            this.labelFirmwareDevice.Size = new System.Drawing.Size(300, 28);
            this.labelFirmwareDevice.TabIndex = 3;
            // 
            // listViewBundle
            // 
            this.listViewBundle.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderFile,
            this.columnHeaderType,
            this.columnHeaderVersion});
            this.listViewBundle.FullRowSelect = true;
            this.listViewBundle.HideSelection = false;
            this.listViewBundle.Location = new System.Drawing.Point(0, 30);
            this.listViewBundle.Name = "listViewBundle";
            this.listViewBundle.Size = new System.Drawing.Size(640, 120);
            this.listViewBundle.TabIndex = 4;
            this.listViewBundle.View = System.Windows.Forms.View.Details;
            // 
            // textBoxFirmwareLog
            // 
            this.textBoxFirmwareLog.Location = new System.Drawing.Point(0, 195);
            this.textBoxFirmwareLog.Multiline = true;
            this.textBoxFirmwareLog.Name = "textBoxFirmwareLog";
            this.textBoxFirmwareLog.ReadOnly = true;
            this.textBoxFirmwareLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxFirmwareLog.Size = new System.Drawing.Size(640, 355);
            this.textBoxFirmwareLog.TabIndex = 5;
            // 
            // panelUpgrade
            // 
            this.panelUpgrade.Controls.Add(this.buttonPickFirmware);
            this.panelUpgrade.Controls.Add(this.labelFirmwareImage);
            this.panelUpgrade.Controls.Add(this.buttonPickBootloader);
            this.panelUpgrade.Controls.Add(this.labelBootloaderImage);
            this.panelUpgrade.Controls.Add(this.buttonUpgradeStart);
            this.panelUpgrade.Controls.Add(this.buttonUpgradeStop);
            this.panelUpgrade.Location = new System.Drawing.Point(12, 45);
            this.panelUpgrade.Name = "panelUpgrade";
            this.panelUpgrade.Size = new System.Drawing.Size(640, 550);
            this.panelUpgrade.TabIndex = 9;
            this.panelUpgrade.Visible = false;
            // 
            // buttonPickFirmware
            // 
            this.buttonPickFirmware.Location = new System.Drawing.Point(0, 0);
            this.buttonPickFirmware.Name = "buttonPickFirmware";
            this.buttonPickFirmware.Size = new System.Drawing.Size(160, 23);
            this.buttonPickFirmware.TabIndex = 0;
            this.buttonPickFirmware.Text = "Firmware image...";
            this.buttonPickFirmware.UseVisualStyleBackColor = true;
            this.buttonPickFirmware.Click += new System.EventHandler(this.buttonPickFirmware_Click);
            // 
            // labelFirmwareImage
            // 
            this.labelFirmwareImage.AutoSize = true;
            this.labelFirmwareImage.Location = new System.Drawing.Point(170, 5);
            this.labelFirmwareImage.Name = "labelFirmwareImage";
            this.labelFirmwareImage.Size = new System.Drawing.Size(460, 13);
            this.labelFirmwareImage.TabIndex = 1;
            this.labelFirmwareImage.Text = "No firmware image";
            // 
            // buttonPickBootloader
            // 
            this.buttonPickBootloader.Location = new System.Drawing.Point(0, 30);
            this.buttonPickBootloader.Name = "buttonPickBootloader";
            this.buttonPickBootloader.Size = new System.Drawing.Size(160, 23);
            this.buttonPickBootloader.TabIndex = 2;
            this.buttonPickBootloader.Text = "Bootloader image...";
            this.buttonPickBootloader.UseVisualStyleBackColor = true;
            this.buttonPickBootloader.Click += new System.EventHandler(this.buttonPickBootloader_Click);
            // 
            // labelBootloaderImage
            // 
            this.labelBootloaderImage.AutoSize = true;
            this.labelBootloaderImage.Location = new System.Drawing.Point(170, 35);
            this.labelBootloaderImage.Name = "labelBootloaderImage";
            this.labelBootloaderImage.Size = new System.Drawing.Size(460, 13);
            this.labelBootloaderImage.TabIndex = 3;
            this.labelBootloaderImage.Text = "No bootloader image";
            // 
            // buttonUpgradeStart
            // 
            this.buttonUpgradeStart.Location = new System.Drawing.Point(0, 65);
            this.buttonUpgradeStart.Name = "buttonUpgradeStart";
            this.buttonUpgradeStart.Size = new System.Drawing.Size(100, 23);
            this.buttonUpgradeStart.TabIndex = 4;
            this.buttonUpgradeStart.Text = "Start";
            this.buttonUpgradeStart.UseVisualStyleBackColor = true;
            this.buttonUpgradeStart.Click += new System.EventHandler(this.buttonUpgradeStart_Click);
            // 
            // buttonUpgradeStop
            // 
            this.buttonUpgradeStop.Location = new System.Drawing.Point(105, 65);
            this.buttonUpgradeStop.Name = "buttonUpgradeStop";
            this.buttonUpgradeStop.Size = new System.Drawing.Size(100, 23);
            this.buttonUpgradeStop.TabIndex = 5;
            this.buttonUpgradeStop.Text = "Stop";
            this.buttonUpgradeStop.UseVisualStyleBackColor = true;
            this.buttonUpgradeStop.Click += new System.EventHandler(this.buttonUpgradeStop_Click);
            // 
            // textBoxDebug
            // 
            this.textBoxDebug.Location = new System.Drawing.Point(664, 45);
            this.textBoxDebug.Multiline = true;
            this.textBoxDebug.Name = "textBoxDebug";
            this.textBoxDebug.ReadOnly = true;
            this.textBoxDebug.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxDebug.Size = new System.Drawing.Size(324, 550);
            this.textBoxDebug.TabIndex = 10;
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 605);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(976, 20);
            this.labelStatus.TabIndex = 11;
            // 
            // columnHeaderTestName
            // 
            this.columnHeaderTestName.Text = "Name";
            this.columnHeaderTestName.Width = 130;
            // 
            // columnHeaderTestValue
            // 
            this.columnHeaderTestValue.Text = "Value";
            this.columnHeaderTestValue.Width = 150;
            // 
            // columnHeaderIccid
            // 
            this.columnHeaderIccid.Text = "ICCID";
            this.columnHeaderIccid.Width = 170;
            // 
            // columnHeaderPin
            // 
            this.columnHeaderPin.Text = "PIN";
            this.columnHeaderPin.Width = 60;
            // 
            // columnHeaderPinStatus
            // 
            this.columnHeaderPinStatus.Text = "Status";
            this.columnHeaderPinStatus.Width = 80;
            // 
            // columnHeaderNormalName
            // 
            this.columnHeaderNormalName.Text = "Name";
            this.columnHeaderNormalName.Width = 130;
            // 
            // columnHeaderNormalValue
            // 
            this.columnHeaderNormalValue.Text = "Value";
            this.columnHeaderNormalValue.Width = 150;
            // 
            // columnHeaderFile
            // 
            this.columnHeaderFile.Text = "File";
            this.columnHeaderFile.Width = 250;
            // 
            // columnHeaderType
            // 
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 210;
            // 
            // columnHeaderVersion
            // 
            this.columnHeaderVersion.Text = "Version";
            this.columnHeaderVersion.Width = 170;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 634);
            this.Controls.Add(this.buttonHome);
            this.Controls.Add(this.buttonTestMode);
            this.Controls.Add(this.buttonNormalMode);
            this.Controls.Add(this.buttonFirmware);
            this.Controls.Add(this.buttonUpgrade);
            this.Controls.Add(this.panelHome);
            this.Controls.Add(this.panelTestMode);
            this.Controls.Add(this.panelNormalMode);
            this.Controls.Add(this.panelFirmware);
            this.Controls.Add(this.panelUpgrade);
            this.Controls.Add(this.textBoxDebug);
            this.Controls.Add(this.labelStatus);
            this.Name = "MainForm";
            this.Text = "gsetools";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.panelHome.ResumeLayout(false);
            this.panelHome.PerformLayout();
            this.panelTestMode.ResumeLayout(false);
            this.panelTestMode.PerformLayout();
            this.panelNormalMode.ResumeLayout(false);
            this.panelNormalMode.PerformLayout();
            this.panelFirmware.ResumeLayout(false);
            this.panelFirmware.PerformLayout();
            this.panelUpgrade.ResumeLayout(false);
            this.panelUpgrade.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDevice)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonHome;
        private System.Windows.Forms.Button buttonTestMode;
        private System.Windows.Forms.Button buttonNormalMode;
        private System.Windows.Forms.Button buttonFirmware;
        private System.Windows.Forms.Button buttonUpgrade;
        private System.Windows.Forms.Panel panelHome;
        private System.Windows.Forms.PictureBox pictureBoxDevice;
        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.Panel panelTestMode;
        private System.Windows.Forms.ListView listViewTestInfo;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.TextBox textBoxAddress;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.ListView listViewPinBank;
        private System.Windows.Forms.TextBox textBoxPinBankIccid;
        private System.Windows.Forms.TextBox textBoxPinBankPin;
        private System.Windows.Forms.Button buttonPinAdd;
        private System.Windows.Forms.Button buttonPinDelete;
        private System.Windows.Forms.CheckBox checkBoxSimLock;
        private System.Windows.Forms.Label labelCurrentPin;
        private System.Windows.Forms.TextBox textBoxCurrentPin;
        private System.Windows.Forms.CheckBox checkBoxChangePin;
        private System.Windows.Forms.Label labelNewPin;
        private System.Windows.Forms.TextBox textBoxNewPin;
        private System.Windows.Forms.Label labelPuk;
        private System.Windows.Forms.TextBox textBoxPuk;
        private System.Windows.Forms.CheckBox checkBoxRestartAfter;
        private System.Windows.Forms.Button buttonSendConfig;
        private System.Windows.Forms.Button buttonDefaultHomeServer;
        private System.Windows.Forms.CheckBox checkBoxDout1;
        private System.Windows.Forms.CheckBox checkBoxDout2;
        private System.Windows.Forms.CheckBox checkBoxDout3;
        private System.Windows.Forms.CheckBox checkBoxDout4;
        private System.Windows.Forms.Label labelAout1;
        private System.Windows.Forms.TextBox textBoxAout1;
        private System.Windows.Forms.Button buttonSetOutputs;
        private System.Windows.Forms.Button buttonRestart;
        private System.Windows.Forms.Panel panelNormalMode;
        private System.Windows.Forms.ListView listViewNormalInfo;
        private System.Windows.Forms.Label labelPower;
        private System.Windows.Forms.Label labelQuality;
        private System.Windows.Forms.Panel panelFirmware;
        private System.Windows.Forms.Button buttonOpenBundle;
        private System.Windows.Forms.Button buttonSendBundle;
        private System.Windows.Forms.Button buttonAbort;
        private System.Windows.Forms.Label labelFirmwareDevice;
        private System.Windows.Forms.ListView listViewBundle;
        private System.Windows.Forms.TextBox textBoxFirmwareLog;
        private System.Windows.Forms.Panel panelUpgrade;
        private System.Windows.Forms.Button buttonPickFirmware;
        private System.Windows.Forms.Label labelFirmwareImage;
        private System.Windows.Forms.Button buttonPickBootloader;
        private System.Windows.Forms.Label labelBootloaderImage;
        private System.Windows.Forms.Button buttonUpgradeStart;
        private System.Windows.Forms.Button buttonUpgradeStop;
        private System.Windows.Forms.TextBox textBoxDebug;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.ColumnHeader columnHeaderTestName;
        private System.Windows.Forms.ColumnHeader columnHeaderTestValue;
        private System.Windows.Forms.ColumnHeader columnHeaderIccid;
        private System.Windows.Forms.ColumnHeader columnHeaderPin;
        private System.Windows.Forms.ColumnHeader columnHeaderPinStatus;
        private System.Windows.Forms.ColumnHeader columnHeaderNormalName;
        private System.Windows.Forms.ColumnHeader columnHeaderNormalValue;
        private System.Windows.Forms.ColumnHeader columnHeaderFile;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderVersion;
    }
}
