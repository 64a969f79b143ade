/*
 * This is the main window of a reader/writer control tool: menu and button handlers turn hex or
 * text input into command data and send it through a TR3RWController, and the replies appear in a
 * log tab and a received-data list. Replies arrive through the controller's event, where
 * m_TR3Ctrl_TR3Event decodes each frame according to the command that was sent and queues log
 * lines and list rows to the UI thread with BeginInvoke. Fields such as m_ReqUID, m_ReqAddr and
 * m_RDLoopAddr are set just before a send so that the handler can label the rows it builds.
 * m_Settings holds the last value read or written for each of the five communication settings. A
 * single timer drives both continuous repetition of the last tag command and automatic inventory
 * mode, and the application settings are loaded from an XML file on load and saved when the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RF_CommonLib.FileAccessor;
using TR3SDNET2008Lib;

namespace TR3CFManager
{
    /// <summary>
    /// TR3CFManager のメイン画面です。
    /// </summary>
    public partial class FrmMain : Form
    {
        private System.Windows.Forms.Button bt_SetActionMode;
        private System.Windows.Forms.Button bt_SetActionMode_Cmd;
        private System.Windows.Forms.TabControl tabcnt_Display;
        private System.Windows.Forms.TabPage tabpage_Grid;
        /// <summary>
        /// listb_Data, listb_DataCount and listb_UID, together with m_GridAddr, are parallel lists:
        /// row i of each describes the same entry, and AddGrid and bt_DataClear_Click keep all four
        /// the same length.
        /// </summary>
        private System.Windows.Forms.ListBox listb_Data;
        private System.Windows.Forms.ListBox listb_DataCount;
        private System.Windows.Forms.ListBox listb_UID;
        private System.Windows.Forms.TabPage tabpage_Log;
        private System.Windows.Forms.TextBox txt_Log;
        private System.Windows.Forms.TabPage tabpage_Setting;
        private System.Windows.Forms.Button bt_ApplicationSetting;
        private System.Windows.Forms.Label lbl_SerialSpdTitle;
        /// <summary>
        /// The selected index of this combo box is sent as the single data byte of SetBaudRate.
        /// </summary>
        private System.Windows.Forms.ComboBox cmb_SerialSpd;
        private System.Windows.Forms.Button bt_InterfaceSetting;
        /// <summary>
        /// Only ShowMode writes this box; it shows the auto-mode text whenever m_Auto is set,
        /// otherwise the name for the first byte of m_Settings[0].
        /// </summary>
        private System.Windows.Forms.TextBox txt_mode;
        private System.Windows.Forms.Button bt_SetActionMode_InvContinue;
        private System.Windows.Forms.Button bt_SetActionMode_RD;
        private System.Windows.Forms.Button bt_DataClear;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuFile;
        private System.Windows.Forms.MenuItem menuFile_AppClose;
        private System.Windows.Forms.MenuItem menuRFTagCmd;
        private System.Windows.Forms.MenuItem menuRFTagCmd_Inventory;
        private System.Windows.Forms.MenuItem menuRFTagCmd_StayQuiet;
        private System.Windows.Forms.MenuItem menuRFTagCmd_ReadSingleBlock;
        private System.Windows.Forms.MenuItem menuRFTagCmd_WriteSingleBlock;
        private System.Windows.Forms.MenuItem menuRFTagCmd_ReadMultiBlock;
        private System.Windows.Forms.MenuItem menuRFTagCmd_ResetToReady;
        private System.Windows.Forms.MenuItem menuRFTagCmd_GetSystemInfo;
        private System.Windows.Forms.MenuItem menuRFTagCmd_Inventory2;
        private System.Windows.Forms.MenuItem menuRFTagCmd_Inventory2_CountOnly;
        private System.Windows.Forms.MenuItem menuRFTagCmd_Inventory2_CountWithUID;
        private System.Windows.Forms.MenuItem menuRFTagCmd_ReadBytes;
        private System.Windows.Forms.MenuItem menuRFTagCmd_WriteBytes;
        private System.Windows.Forms.MenuItem menuRFTagCmd_SimpleWrite;
        private System.Windows.Forms.MenuItem menuRFTagCmd_RDLOOPCmd;
        /// <summary>
        /// The Checked state of this menu item is the on/off flag for continuous execution, and the
        /// timer tick reads it on every tick.
        /// </summary>
        private System.Windows.Forms.MenuItem menuRFTagCmd_ExecContinue;
        private System.Windows.Forms.MenuItem menuRFTagCmd_DirectInput;
        private System.Windows.Forms.MenuItem menuExtenCmd;
        private System.Windows.Forms.MenuItem menuExtenCmd_ReStart;
        private System.Windows.Forms.MenuItem menuExtenCmd_ReadROMVersion;
        private System.Windows.Forms.MenuItem menuExtenCmd_CtrlRFCarrier;
        private System.Windows.Forms.MenuItem menuExtenCmd_CtrlRFCarrier_OFF;
        private System.Windows.Forms.MenuItem menuExtenCmd_CtrlRFCarrier_ON;
        private System.Windows.Forms.MenuItem menuExtenCmd_CtrlRFCarrier_OFFON;
        private System.Windows.Forms.MenuItem menuExtenCmd_EEPROMConf_SimpleConf;
        private System.Windows.Forms.MenuItem menuConnConf;
        private System.Windows.Forms.MenuItem menuConnConf_ReadRWActionMode;
        private System.Windows.Forms.MenuItem menuConnConf_ReadRFTagMode;
        private System.Windows.Forms.MenuItem menuConnConf_ReadAntiColMode;
        private System.Windows.Forms.MenuItem menuConnConf_ReadRFCarrierSetting;
        private System.Windows.Forms.MenuItem menuConnConf_ReadRFCommunication;
        private System.Windows.Forms.MenuItem menuConnConf_WriteRWActionMode;
        private System.Windows.Forms.MenuItem menuConnConf_WriteRFTagMode;
        private System.Windows.Forms.MenuItem menuConnConf_WriteAntiColMode;
        private System.Windows.Forms.MenuItem menuConnConf_WriteRFCarrierSetting;
        private System.Windows.Forms.MenuItem menuConnConf_WriteRFCommunication;
        private System.Windows.Forms.Button bt_SetActionMode_Auto;
        private System.Windows.Forms.Label lbl_line;

        /// <summary>ログの種類ごとの見出し</summary>
        private static readonly string[] LogMark = { "送信: ", "受信: ", "ｺﾒﾝﾄ: " };
        /// <summary>リーダライタ動作モードの名前</summary>
        private static readonly string[] ModeName = { "ｺﾏﾝﾄﾞﾓｰﾄﾞ", "ｲﾝﾍﾞﾝﾄﾘﾓｰﾄﾞ", "RDLOOPﾓｰﾄﾞ" };
        /// <summary>通信設定の名前</summary>
        private static readonly string[] SettingName = { "ﾘｰﾀﾞﾗｲﾀ動作ﾓｰﾄﾞ", "RFﾀｸﾞ動作ﾓｰﾄﾞ", "ｱﾝﾁｺﾘｼﾞｮﾝﾓｰﾄﾞ", "RF送信信号設定", "RFﾀｸﾞ通信設定" };
        /// <summary>通信設定の読取りコマンド</summary>
        private static readonly TR3_SendCommand[] ReadSettingCmd = { TR3_SendCommand.ReadRWActionMode, TR3_SendCommand.ReadRFTagMode, TR3_SendCommand.ReadAntiColMode, TR3_SendCommand.ReadRFCarrierSetting, TR3_SendCommand.ReadRFCommunication };
        /// <summary>通信設定の書込みコマンド</summary>
        private static readonly TR3_SendCommand[] WriteSettingCmd = { TR3_SendCommand.WriteRWActionMode, TR3_SendCommand.WriteRFTagMode, TR3_SendCommand.WriteAntiColMode, TR3_SendCommand.WriteRFCarrierSetting, TR3_SendCommand.WriteRFCommunication };

        /// <summary>アプリケーション情報</summary>
        private ApplicationInfo m_AppInfo = new ApplicationInfo();
        /// <summary>リーダライタ制御</summary>
        private TR3RWController m_TR3Ctrl;
        /// <summary>ROMバージョン</summary>
        private int m_RWVersion = 0;
        /// <summary>リーダライタのシリーズ</summary>
        private TR3_RWSerise m_RWSerise = TR3_RWSerise.TR3M;
        /// <summary>最後に読み書きした通信設定</summary>
        private byte[][] m_Settings = { new byte[] { 0 }, new byte[] { 0 }, new byte[] { 0 }, new byte[] { 0 }, new byte[] { 0 } };
        /// <summary>最後に受信した応答のステータス</summary>
        private volatile byte m_LastStatus = 0;
        /// <summary>読取り要求のUID</summary>
        private string m_ReqUID = "";
        /// <summary>読取り要求のアドレス</summary>
        private int m_ReqAddr = 0;
        /// <summary>RDLOOPで読み取る先頭ブロック</summary>
        private int m_RDLoopAddr = 0;
        /// <summary>受信データ一覧の各行のアドレス</summary>
        private List<int> m_GridAddr = new List<int>();
        /// <summary>最後に実行した通信Cmd</summary>
        private MethodInvoker m_LastCmd;
        /// <summary>自動検出中</summary>
        private bool m_Auto = false;
        /// <summary>連続実行・自動検出のタイマ</summary>
        private Timer m_RepeatTimer = new Timer();

        /// <summary>
        /// FrmMainクラスのコンストラクタ
        /// </summary>
        public FrmMain()
        {
            // The timer is created by the field initializer but gets its interval and handler only
            // here; it does not run until RepeatCmd(true) is called.
            InitializeComponent();
            // After each command or inventory finishes, the next repetition waits 300 ms, because
            // the tick handler stops the timer and restarts it afterwards.
            m_RepeatTimer.Interval = 300;
            m_RepeatTimer.Tick += new EventHandler(m_RepeatTimer_Tick);
        }

        /// <summary>設定ファイルのパス(プログラムと同じフォルダ)</summary>
        private static string SettingPath
        {
            // The settings file sits next to the running assembly, so moving the program folder
            // moves its settings with it.
            get { return Path.Combine(Path.GetDirectoryName(typeof(FrmMain).Assembly.Location), "TR3CFManager.xml"); }
        }

        /// <summary>メモリブロックのバイト数</summary>
        private int BlockLength
        {
            // Only BLOCK_SIZE_8BYTE gives 8; every other BlockSize value is treated as 4-byte
            // blocks.
            get { return m_AppInfo.BlockSize == TR3_BlockSize.BLOCK_SIZE_8BYTE ? 8 : 4; }
        }

        /// <summary>フレームに載せるメモリブロックサイズ</summary>
        private byte[] BlockSizeData
        {
            // This is the numeric value of the BlockSize enum as one byte, appended to block read
            // and write frames.
            get { return new byte[] { (byte)m_AppInfo.BlockSize }; }
        }

        #region 画面の開始と終了
        /// <summary>
        /// Startup order matters. The controller must exist before ApplySettings, which writes its
        /// RWID and Timeout. Its events are subscribed before Open so that the first frames are
        /// logged. The Information and setting reads come after the settings are applied, so that
        /// they fill m_RWVersion, m_RWSerise and m_Settings[0] for the dialogs and the mode
        /// display.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            ApplicationInfo info = (ApplicationInfo)XmlFileAccessor.Load(SettingPath, typeof(ApplicationInfo));
            m_TR3Ctrl = new TR3RWController();
            m_TR3Ctrl.TR3SendCmd += new TR3RWController.TR3SendCmdHandler(m_TR3Ctrl_TR3SendCmd);
            m_TR3Ctrl.TR3Event += new TR3RWController.TR3EventHandler(m_TR3Ctrl_TR3Event);
            m_TR3Ctrl.Open();
            // When the XML load yields null, the default ApplicationInfo built by the field
            // initializer is kept and pushed to the controller.
            ApplySettings(info ?? m_AppInfo);
            Send(TR3_SendCommand.Information, null);
            // Reading setting 0 (the reader/writer action mode) also updates txt_mode through
            // ReadSetting when the reply status is zero.
            ReadSetting(0);
            tabcnt_Display.SelectedTab = m_AppInfo.ActivePage == APL_ActivePage.Grid ? tabpage_Grid : tabpage_Log;
            // The handler is detached around the initial selection so that choosing index 0 here
            // does not send a SetBaudRate command to the device.
            cmb_SerialSpd.SelectedValueChanged -= new EventHandler(cmb_SerialSpd_SelectedValueChanged);
            cmb_SerialSpd.SelectedIndex = 0;
            cmb_SerialSpd.SelectedValueChanged += new EventHandler(cmb_SerialSpd_SelectedValueChanged);
        }

        private void FrmMain_Closing(object sender, CancelEventArgs e)
        {
            // Auto mode and continuous execution are both switched off and the timer is stopped
            // before saving, so no tick fires a command while the form is closing.
            m_Auto = false;
            menuRFTagCmd_ExecContinue.Checked = false;
            RepeatCmd(false);
            // m_AppInfo is saved at this point, so it includes the UID chosen in the list and any
            // dialog changes applied during the session.
            XmlFileAccessor.Save(SettingPath, m_AppInfo);
        }

        private void FrmMain_Closed(object sender, EventArgs e)
        {
            // The controller is closed only after the window has closed, which comes after the
            // Closing handler has stopped the timer.
            m_TR3Ctrl.Close();
        }

        private void menuFile_AppClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 設定を採用し、RWIDとタイムアウト時間をリーダライタ制御に反映します。
        /// </summary>
        internal void ApplySettings(ApplicationInfo info)
        {
            m_AppInfo = info;
            // When sending the RWID is disabled, the controller gets 0 instead of the configured
            // RWID.
            m_TR3Ctrl.RWID = m_AppInfo.SendRWID == APL_SendRWID.Enable ? m_AppInfo.RWID : (byte)0;
            m_TR3Ctrl.Timeout = m_AppInfo.CmdTimeout;
        }
        #endregion

        #region 送受信とログ
        /// <summary>
        /// コマンドを送信します。応答が無い時はログに記録します。
        /// </summary>
        /// <returns>正常な応答があった時 true</returns>
        private bool Send(TR3_SendCommand command, byte[] data)
        {
            // A false result from the controller is reported as a timeout in the log, and no
            // status is checked.
            if (!m_TR3Ctrl.SendCommand(command, data))
            {
                PostLog(LogType.cmmt, "応答がありません(ﾀｲﾑｱｳﾄ)");
                return false;
            }
            // Success also needs the status byte that m_TR3Ctrl_TR3Event stored from the reply, so
            // a device that answers with a nonzero status still makes Send return false.
            return m_LastStatus == 0;
        }

        /// <summary>
        /// RFタグコマンドを、UIDが選択されていればアドレス指定で、無ければ指定なしで送信します。
        /// </summary>
        private bool SendTagCommand(TR3_SendCommand command, params byte[][] parts)
        {
            // The UID is copied into m_ReqUID at send time, and the response handler labels read
            // data with this copy, so changing the selection later does not relabel replies.
            m_ReqUID = m_AppInfo.UID;
            // With a UID, the prefix is the byte 0x20 followed by the UID padded to 8 bytes;
            // without one, it is the single byte 0x00. For example, UID "E0040100" becomes 0x20 00
            // 00 00 00 E0 04 01 00.
            byte[] flags = m_ReqUID.Length > 0 ? Join(new byte[] { 0x20 }, ParseHex(m_ReqUID, 8)) : new byte[] { 0x00 };
            return Send(command, Join(flags, Join(parts)));
        }

        private void m_TR3Ctrl_TR3SendCmd(object sender, byte[] e)
        {
            // Every outgoing frame is logged as spaced hex, including the inventories that the
            // auto-mode timer sends directly through the controller.
            PostLog(LogType.send, Hex(e, 0, e.Length, " "));
        }

        /// <summary>
        /// リーダライタのスレッドで応答を解釈し、画面の更新をUIスレッドに渡します。
        /// </summary>
        private void m_TR3Ctrl_TR3Event(object sender, TR3EventArgs e)
        {
            List<UpdateLogData> items = new List<UpdateLogData>();
            byte[] d = e.InputData;
            // The code treats d[3] as counting the status byte at index 4 plus the data after it,
            // so len is the number of data bytes starting at index 5; for example, d[3] = 9 gives
            // 8 data bytes at d[5]..d[12].
            int len = d[3] - 1;
            items.Add(LogItem(LogType.recv, Hex(d, 0, d.Length, " ")));
            // This field is volatile because it is written here on the controller's thread and
            // read by Send after SendCommand returns.
            m_LastStatus = d[4];
            // ReadSettingCmd, SettingName, WriteSettingCmd and m_Settings share one index, so a
            // reply to a setting-read command stores its data in the matching m_Settings slot.
            int setting = Array.IndexOf(ReadSettingCmd, e.SendCommand);
            // A nonzero status stops all command-specific decoding: only the raw frame and a
            // status comment are logged, and no rows are added.
            if (d[4] != 0)
            {
                string[] status = { "", "RFﾀｸﾞが応答しません", "RF送信信号がOFFです", "ﾊﾟﾗﾒｰﾀｴﾗｰ" };
                // Status codes 1 to 3 have fixed messages; any larger code is logged as an error
                // with its two-digit hex value.
                items.Add(LogItem(LogType.cmmt, d[4] < status.Length ? status[d[4]] : "ｴﾗｰ(" + d[4].ToString("X2") + ")"));
            }
            else if (setting >= 0)
            {
                m_Settings[setting] = new ArraySegment<byte>(d, 5, len).ToArray();
                items.Add(LogItem(LogType.cmmt, SettingName[setting] + ": " + Hex(d, 5, len, " ")));
            }
            else
            {
                switch (e.SendCommand)
                {
                    case TR3_SendCommand.Information:
                        // The version is three characters at index 5 converted to an int; if they
                        // are not digits, Convert.ToInt32 throws on this thread. The series check
                        // reads three characters starting at index 9, so index 8 is skipped.
                        m_RWVersion = Convert.ToInt32(functionGroup.ByteArrayToSJISString(d, 5, 3));
                        m_RWSerise = functionGroup.ByteArrayToSJISString(d, 9, 3) == "TRF" ? TR3_RWSerise.TRF7960 : TR3_RWSerise.TR3M;
                        items.Add(LogItem(LogType.cmmt, "ROMﾊﾞｰｼﾞｮﾝ: " + functionGroup.ByteArrayToSJISString(d, 5, len)));
                        break;
                    case TR3_SendCommand.EPC_Inventory:
                        string uid = Hex(e.UIDBainary, 0, 8, "");
                        items.Add(LogItem(LogType.cmmt, "UID: " + uid + " DSFID: " + d[5].ToString("X2")));
                        // Inventory rows use address -1, which makes AddGrid show the UID without
                        // an address prefix and count repeat sightings of the same tag.
                        items.Add(GridItem(uid, uid, -1));
                        break;
                    case TR3_SendCommand.Inventory2:
                        bool countFirst = m_AppInfo.Inventory2RespSeq == APL_Inventory2RespSeq.Count_UID;
                        // Count_UID order puts the tag count at d[5] with UIDs from d[6].
                        // Otherwise the UIDs start at d[5] and the count is the last data byte,
                        // d[4 + len]. For example, len = 17 gives two UIDs at d[5]..d[12] and
                        // d[13]..d[20], with the count at d[21].
                        items.Add(LogItem(LogType.cmmt, "RFﾀｸﾞ枚数: " + d[countFirst ? 5 : 4 + len]));
                        // (len - 1) / 8 drops the count byte and any partial UID, so len = 1
                        // (count only) adds no rows.
                        for (int i = 0; i < (len - 1) / 8; i++)
                        {
                            string tag = Hex(d, (countFirst ? 6 : 5) + i * 8, 8, "");
                            items.Add(GridItem(tag, tag, -1));
                        }
                        break;
                    case TR3_SendCommand.ReadSingleBlock:
                    case TR3_SendCommand.ReadMultipleBlocks:
                        int size = BlockLength;
                        // Each full block becomes its own row, addressed from m_ReqAddr. With
                        // 4-byte blocks and len = 8, this gives rows for m_ReqAddr and m_ReqAddr +
                        // 1; trailing bytes shorter than a block are not shown.
                        for (int i = 0; i + size <= len; i += size)
                        {
                            items.Add(GridItem(m_ReqUID, DataText(d, 5 + i, size), m_ReqAddr + i / size));
                        }
                        break;
                    case TR3_SendCommand.ReadBytes:
                        // The whole ReadBytes reply goes into one row at the requested byte
                        // address.
                        items.Add(GridItem(m_ReqUID, DataText(d, 5, len), m_ReqAddr));
                        break;
                    case TR3_SendCommand.GetSystemInfo:
                        items.Add(LogItem(LogType.cmmt, string.Format("UID: {0} DSFID: {1:X2} AFI: {2:X2} ﾌﾞﾛｯｸ数: {3} ﾌﾞﾛｯｸｻｲｽﾞ: {4} ICﾘﾌｧﾚﾝｽ: {5:X2}",
                            Hex(e.UIDBainary, 0, 8, ""), d[13], d[14], d[15], d[16], d[17])));
                        break;
                    case TR3_SendCommand.SimpleWrite:
                        items.Add(LogItem(LogType.cmmt, "書込み UID: " + Hex(e.UIDBainary, 0, 8, "")));
                        break;
                    case TR3_SendCommand.RDLOOPCmd:
                        if (e.UIDBainary != null)
                        {
                            // RDLOOP data is taken from index 13, skipping 8 bytes after the
                            // status, so len - 8 bytes are shown. Replies without UIDBainary add
                            // nothing. Every row uses m_RDLoopAddr, the first block of the last
                            // RDLOOP request.
                            items.Add(GridItem(Hex(e.UIDBainary, 0, 8, ""), DataText(d, 13, len - 8), m_RDLoopAddr));
                        }
                        break;
                }
            }
            // The items are queued in the order they were built, so the received frame appears in
            // the log before its comments and the list rows follow in frame order.
            foreach (UpdateLogData item in items)
            {
                if (item.Target == UpdateTarget.Log)
                {
                    BeginInvoke(new AddLogDelegate(AddLog), item.Log);
                }
                else
                {
                    BeginInvoke(new AddGridDelegate(AddGrid), item.UID, item.UserData, item.Addr);
                }
            }
            // In auto mode the timer stops itself before sending an inventory, and each inventory
            // reply restarts it here. This happens even for a nonzero status, so the loop
            // continues as long as replies arrive.
            if (m_Auto && e.SendCommand == TR3_SendCommand.EPC_Inventory)
            {
                BeginInvoke(new RepeatCmdDelegate(RepeatCmd), true);
            }
        }

        private static UpdateLogData LogItem(LogType type, string text)
        {
            UpdateLogData item = new UpdateLogData();
            item.Target = UpdateTarget.Log;
            item.Log = FormatLog(type, text);
            return item;
        }

        private static UpdateLogData GridItem(string uid, string userdata, int addr)
        {
            UpdateLogData item = new UpdateLogData();
            item.Target = UpdateTarget.Grid;
            item.UID = uid;
            item.UserData = userdata;
            item.Addr = addr;
            return item;
        }

        /// <summary>
        /// 通信ログへの追加を、受信した応答のログと同じ順になるようUIスレッドの待ち行列に入れます。
        /// </summary>
        private void PostLog(LogType type, string text)
        {
            BeginInvoke(new AddLogDelegate(AddLog), FormatLog(type, text));
        }

        private static string FormatLog(LogType type, string text)
        {
            // The LogType value indexes LogMark directly, so the enum order must match the three
            // prefixes.
            return LogMark[(int)type] + text;
        }

        /// <summary>
        /// 通信ログ欄に1行追加し、ログ保存が有効ならログファイルにも追記します。
        /// </summary>
        private void AddLog(string str)
        {
            // AddLog runs on the UI thread, reached through BeginInvoke from both PostLog and the
            // receive handler.
            txt_Log.AppendText(str + "\r\n");
            if (m_AppInfo.ActiveLog == APL_ActiveLog.Enable)
            {
                try
                {
                    // One file per day is used, named by the date, and each line starts with the
                    // time. IOException, for example from a missing folder, is ignored, so the
                    // on-screen log still gets the line.
                    File.AppendAllText(Path.Combine(m_AppInfo.LogFolder, "TR3CFManager_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("HH:mm:ss ") + str + "\r\n");
                }
                catch (IOException)
                {
                }
            }
        }
        #endregion

        #region 受信データ一覧
        /// <summary>
        /// 受信データ一覧に行を追加します。同じUIDとアドレスの行があればその回数を数えます。
        /// </summary>
        private void AddGrid(string uid, string userdata, int addr)
        {
            // The address is shown as at least two hex digits before the data; for example, 10
            // gives "0A: ..." and 258 gives "102: ...". Negative addresses show the data alone.
            string text = addr < 0 ? userdata : addr.ToString("X2") + ": " + userdata;
            for (int i = 0; i < listb_UID.Items.Count; i++)
            {
                // A row matches only when both the UID and the address are equal. A match
                // increments its count and replaces its text with the newest data instead of
                // adding a row.
                if ((string)listb_UID.Items[i] == uid && m_GridAddr[i] == addr)
                {
                    listb_DataCount.Items[i] = (int)listb_DataCount.Items[i] + 1;
                    listb_Data.Items[i] = text;
                    return;
                }
            }
            // New rows are added to all four parallel lists at once so that the indexes stay
            // aligned.
            listb_DataCount.Items.Add(1);
            listb_Data.Items.Add(text);
            listb_UID.Items.Add(uid);
            m_GridAddr.Add(addr);
        }

        private void listb_Data_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectGridRow(listb_Data.SelectedIndex);
        }

        private void listb_DataCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectGridRow(listb_DataCount.SelectedIndex);
        }

        /// <summary>
        /// 両方の一覧で同じ行を選択し、その行のUIDをRFタグコマンドの宛先にします。
        /// </summary>
        private void SelectGridRow(int index)
        {
            // ListBox reports -1 when nothing is selected, and that case leaves the selection and
            // the target UID unchanged.
            if (index < 0)
            {
                return;
            }
            listb_Data.SelectedIndex = index;
            listb_DataCount.SelectedIndex = index;
            listb_UID.SelectedIndex = index;
            // This sets the UID used by SendTagCommand and StayQuiet; it is also saved with the
            // settings when the form closes.
            m_AppInfo.UID = (string)listb_UID.Items[index];
        }

        private void bt_DataClear_Click(object sender, EventArgs e)
        {
            listb_Data.Items.Clear();
            listb_DataCount.Items.Clear();
            listb_UID.Items.Clear();
            m_GridAddr.Clear();
            // Clearing the list also clears the target UID, so later tag commands are sent without
            // a UID.
            m_AppInfo.UID = "";
        }
        #endregion

        #region 入力値の変換
        private static string Hex(byte[] data, int index, int count, string separator)
        {
            // BitConverter produces "01-AB" style text and the separator replaces each hyphen; for
            // example, "" gives "01AB".
            return BitConverter.ToString(data, index, count).Replace("-", separator);
        }

        private static byte[] Join(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] part in parts)
            {
                all.AddRange(part);
            }
            return all.ToArray();
        }

        /// <summary>
        /// 16進文字列をバイト列にします。size が 0 より大きい時は左を0で詰めてその長さにします。
        /// 不正な時はメッセージを表示して null を返します。
        /// </summary>
        private static byte[] ParseHex(string text, int size)
        {
            // Spaces are removed first, so "0A 1B" parses the same as "0A1B".
            string hex = text.Replace(" ", "");
            // Short input is left-padded with zeros to exactly size bytes; for example, "5" with
            // size 2 becomes "0005", which is 00 05. Longer input is not trimmed and is rejected
            // by the length check.
            if (size > 0 && hex.Length <= size * 2)
            {
                hex = hex.PadLeft(size * 2, '0');
            }
            byte[] data = new byte[hex.Length / 2];
            try
            {
                // An odd digit count, or a byte count different from a positive size, is rejected
                // through the same FormatException path as non-hex digits; for example, "123" with
                // size 1 fails. With size 0, an empty string yields an empty array, not null.
                if (hex.Length % 2 != 0 || (size > 0 && data.Length != size))
                {
                    throw new FormatException();
                }
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                }
            }
            catch (FormatException)
            {
                MessageBox.Show("16進数で入力してください。", "不正な入力値",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return null;
            }
            return data;
        }

        /// <summary>
        /// 書込みデータを、データ書込みモードに従いテキスト(SJIS)または16進として変換します。
        /// size が 0 より大きい時はその倍数の長さに0で詰めます。
        /// </summary>
        private byte[] WriteData(string text, int size)
        {
            // Text mode always encodes as Shift_JIS. Hex mode allows any even-length input, and a
            // parse failure returns null, which the callers treat as "do not send".
            byte[] data = m_AppInfo.WriteMode == APL_WriteMode.Text ? Encoding.GetEncoding("shift_jis").GetBytes(text) : ParseHex(text, 0);
            if (data != null && size > 0)
            {
                // The data is rounded up to a whole number of blocks, with at least one block. For
                // example, 5 bytes with size 4 become 8 bytes, and empty input becomes 4 zero
                // bytes.
                Array.Resize(ref data, Math.Max(1, (data.Length + size - 1) / size) * size);
            }
            return data;
        }

        /// <summary>
        /// 受信データを、受信データの表示方法に従いSJISまたは16進で表します。
        /// </summary>
        private string DataText(byte[] data, int index, int count)
        {
            // This display choice applies to both read-block and RDLOOP rows, and it is evaluated
            // on the controller's thread when the reply arrives.
            return m_AppInfo.DispRespData == APL_DispRespData.SJIS ? functionGroup.ByteArrayToSJISString(data, index, count) : Hex(data, index, count, " ");
        }

        /// <summary>
        /// 入力ダイアログで値を求めます。Cancel の時は null を返します。
        /// </summary>
        private static string[] Ask(string title, params string[] labelsAndValues)
        {
            // The arguments are label/value pairs; a trailing unpaired string is dropped by the
            // integer division.
            string[] labels = new string[labelsAndValues.Length / 2];
            string[] values = new string[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i] = labelsAndValues[i * 2];
                values[i] = labelsAndValues[i * 2 + 1];
            }
            using (InputDlg dlg = new InputDlg(title, labels, values))
            {
                return dlg.ShowDialog() == DialogResult.OK ? dlg.Values : null;
            }
        }
        #endregion

        #region 通信Cmd
        /// <summary>
        /// 通信Cmdを実行し、連続実行のために記憶します。
        /// </summary>
        private void RunRFTagCmd(MethodInvoker command)
        {
            // Only commands started through this method can be repeated by continuous execution.
            // Extended commands and setting reads and writes call Send directly and are never
            // stored here.
            m_LastCmd = command;
            command();
        }

        private void menuRFTagCmd_Inventory_Click(object sender, EventArgs e)
        {
            RunRFTagCmd(() => Send(TR3_SendCommand.EPC_Inventory, null));
        }

        private void menuRFTagCmd_StayQuiet_Click(object sender, EventArgs e)
        {
            if (m_AppInfo.UID == "")
            {
                MessageBox.Show("受信ﾃﾞｰﾀ一覧でUIDを選択してください。", "StayQuiet",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
            // StayQuiet needs a UID, unlike the other tag commands, which fall back to the 0x00
            // flag when none is selected.
            RunRFTagCmd(() => SendTagCommand(TR3_SendCommand.StayQuiet));
        }

        private void menuRFTagCmd_ReadSingleBlock_Click(object sender, EventArgs e)
        {
            string[] v = Ask("ReadSingleBlock", "ﾌﾞﾛｯｸ番号(16進)", "00");
            if (v != null) ReadSingleBlock(v[0]);
        }

        internal void ReadSingleBlock(string block)
        {
            byte[] b = ParseHex(block, 1);
            if (b == null) return;
            // The block is parsed once, outside the lambda, so repeats reuse the same value.
            // m_ReqAddr is set inside the lambda so that each repeat restores it before sending.
            RunRFTagCmd(() => { m_ReqAddr = b[0]; SendTagCommand(TR3_SendCommand.ReadSingleBlock, b, BlockSizeData); });
        }

        private void menuRFTagCmd_WriteSingleBlock_Click(object sender, EventArgs e)
        {
            string[] v = Ask("WriteSingleBlock", "ﾌﾞﾛｯｸ番号(16進)", "00", "書込みﾃﾞｰﾀ", "");
            if (v != null) WriteSingleBlock(v[0], v[1]);
        }

        internal void WriteSingleBlock(string block, string text)
        {
            byte[] b = ParseHex(block, 1);
            byte[] data = b == null ? null : WriteData(text, BlockLength);
            if (data == null) return;
            // The data is cut or padded to exactly one block; for example, 6 bytes of input with
            // 4-byte blocks is padded to 8 and then trimmed back to the first 4.
            Array.Resize(ref data, BlockLength);
            RunRFTagCmd(() => SendTagCommand(TR3_SendCommand.WriteSingleBlock, b, BlockSizeData, data));
        }

        private void menuRFTagCmd_ReadMultiBlock_Click(object sender, EventArgs e)
        {
            string[] v = Ask("ReadMultiBlock", "先頭ﾌﾞﾛｯｸ番号(16進)", "00", "ﾌﾞﾛｯｸ数(16進)", "02");
            if (v != null) ReadMultiBlock(v[0], v[1]);
        }

        internal void ReadMultiBlock(string block, string count)
        {
            byte[] b = ParseHex(block, 1);
            // The count is parsed only if the block parsed, so a bad first value shows a single
            // error message. The c null check covers both failures.
            byte[] c = b == null ? null : ParseHex(count, 1);
            if (c == null) return;
            RunRFTagCmd(() => { m_ReqAddr = b[0]; SendTagCommand(TR3_SendCommand.ReadMultipleBlocks, b, c, BlockSizeData); });
        }

        private void menuRFTagCmd_ResetToReady_Click(object sender, EventArgs e)
        {
            RunRFTagCmd(() => SendTagCommand(TR3_SendCommand.ResetToReady));
        }

        private void menuRFTagCmd_GetSystemInfo_Click(object sender, EventArgs e)
        {
            RunRFTagCmd(() => SendTagCommand(TR3_SendCommand.GetSystemInfo));
        }

        private void menuRFTagCmd_Inventory2_CountOnly_Click(object sender, EventArgs e)
        {
            // The first data byte chooses count only (0) or count with UIDs (1). The second is the
            // response order that the receive handler later uses to find the count.
            RunRFTagCmd(() => Send(TR3_SendCommand.Inventory2, new byte[] { 0, (byte)m_AppInfo.Inventory2RespSeq }));
        }

        private void menuRFTagCmd_Inventory2_CountWithUID_Click(object sender, EventArgs e)
        {
            RunRFTagCmd(() => Send(TR3_SendCommand.Inventory2, new byte[] { 1, (byte)m_AppInfo.Inventory2RespSeq }));
        }

        private void menuRFTagCmd_ReadBytes_Click(object sender, EventArgs e)
        {
            string[] v = Ask("ReadBytes", "ｱﾄﾞﾚｽ(16進)", "0000", "ﾊﾞｲﾄ数(16進)", "04");
            if (v != null) ReadBytes(v[0], v[1]);
        }

        internal void ReadBytes(string address, string length)
        {
            byte[] a = ParseHex(address, 2);
            byte[] l = a == null ? null : ParseHex(length, 1);
            if (l == null) return;
            // The two address bytes are read big-endian; for example, "0102" gives m_ReqAddr 258.
            RunRFTagCmd(() => { m_ReqAddr = a[0] * 256 + a[1]; SendTagCommand(TR3_SendCommand.ReadBytes, a, l); });
        }

        private void menuRFTagCmd_WriteBytes_Click(object sender, EventArgs e)
        {
            string[] v = Ask("WriteBytes", "ｱﾄﾞﾚｽ(16進)", "0000", "書込みﾃﾞｰﾀ", "");
            if (v != null) WriteBytes(v[0], v[1]);
        }

        internal void WriteBytes(string address, string text)
        {
            byte[] a = ParseHex(address, 2);
            byte[] data = a == null ? null : WriteData(text, 0);
            if (data == null) return;
            RunRFTagCmd(() => SendTagCommand(TR3_SendCommand.WriteBytes, a, data));
        }

        private void menuRFTagCmd_SimpleWrite_Click(object sender, EventArgs e)
        {
            string[] v = Ask("SimpleWrite", "先頭ﾌﾞﾛｯｸ番号(16進)", "00", "書込みﾃﾞｰﾀ", "");
            if (v != null) SimpleWrite(v[0], v[1]);
        }

        internal void SimpleWrite(string block, string text)
        {
            byte[] b = ParseHex(block, 1);
            byte[] data = b == null ? null : WriteData(text, BlockLength);
            if (data == null) return;
            // SimpleWrite sends no UID prefix, unlike WriteSingleBlock. Its data is padded to
            // whole blocks but not truncated, so it can span several blocks.
            RunRFTagCmd(() => Send(TR3_SendCommand.SimpleWrite, Join(b, BlockSizeData, data)));
        }

        private void menuRFTagCmd_RDLOOPCmd_Click(object sender, EventArgs e)
        {
            string[] v = Ask("RDLOOPCmd", "先頭ﾌﾞﾛｯｸ番号(16進)", "00", "ﾌﾞﾛｯｸ数(16進)", "01");
            if (v != null) RDLOOPCmd(v[0], v[1]);
        }

        internal void RDLOOPCmd(string block, string count)
        {
            byte[] b = ParseHex(block, 1);
            byte[] c = b == null ? null : ParseHex(count, 1);
            if (c == null) return;
            // m_RDLoopAddr is set before each send so that RDLOOP rows are labelled with this
            // request's first block.
            RunRFTagCmd(() => { m_RDLoopAddr = b[0]; Send(TR3_SendCommand.RDLOOPCmd, Join(b, c, BlockSizeData)); });
        }

        private void menuRFTagCmd_DirectInput_Click(object sender, EventArgs e)
        {
            string[] v = Ask("ｺﾏﾝﾄﾞ直接入力", "ｺﾏﾝﾄﾞ(16進)", "01", "ﾃﾞｰﾀ(16進)", "");
            if (v != null) DirectInput(v[0], v[1]);
        }

        internal void DirectInput(string command, string data)
        {
            byte[] c = ParseHex(command, 1);
            byte[] d = c == null ? null : ParseHex(data, 0);
            if (d == null) return;
            // The command byte is cast straight to TR3_SendCommand, so an unnamed value still goes
            // through Send. The receive handler decodes a reply only if the value matches one of
            // its cases.
            RunRFTagCmd(() => Send((TR3_SendCommand)c[0], d));
        }

        private void menuRFTagCmd_ExecContinue_Click(object sender, EventArgs e)
        {
            // Turning continuous execution on cancels auto mode and refreshes the mode text, so
            // the shared timer serves only one of the two modes.
            menuRFTagCmd_ExecContinue.Checked = !menuRFTagCmd_ExecContinue.Checked;
            if (menuRFTagCmd_ExecContinue.Checked)
            {
                m_Auto = false;
                ShowMode();
            }
            RepeatCmd(menuRFTagCmd_ExecContinue.Checked);
        }

        /// <summary>
        /// 連続実行・自動検出の繰り返しを開始または停止します。
        /// </summary>
        private void RepeatCmd(bool start)
        {
            if (start)
            {
                m_RepeatTimer.Start();
            }
            else
            {
                m_RepeatTimer.Stop();
            }
        }

        private void m_RepeatTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps ticks from overlapping a command that is still waiting for its
            // reply. Restarting afterwards makes the 300 ms count from the end of the command.
            m_RepeatTimer.Stop();
            if (m_Auto)
            {
                // 応答があれば受信時に再開する
                if (!m_TR3Ctrl.SendCommand(TR3_SendCommand.EPC_Inventory, null)) RepeatCmd(m_Auto);
            }
            else if (menuRFTagCmd_ExecContinue.Checked)
            {
                // If no tag command has run yet, nothing is sent, but the timer keeps running
                // while the menu item is checked.
                if (m_LastCmd != null) m_LastCmd();
                RepeatCmd(menuRFTagCmd_ExecContinue.Checked);
            }
        }
        #endregion

        #region 拡張Cmd
        private void menuExtenCmd_ReStart_Click(object sender, EventArgs e)
        {
            // After a successful restart, the action mode is read again so that txt_mode matches
            // the device.
            if (Send(TR3_SendCommand.Restart, null)) ReadSetting(0);
        }

        private void menuExtenCmd_ReadROMVersion_Click(object sender, EventArgs e)
        {
            Send(TR3_SendCommand.Information, null);
        }

        private void menuExtenCmd_CtrlRFCarrier_OFF_Click(object sender, EventArgs e)
        {
            Send(TR3_SendCommand.CtrlRFCarrier, new byte[] { 0 });
        }

        private void menuExtenCmd_CtrlRFCarrier_ON_Click(object sender, EventArgs e)
        {
            Send(TR3_SendCommand.CtrlRFCarrier, new byte[] { 1 });
        }

        private void menuExtenCmd_CtrlRFCarrier_OFFON_Click(object sender, EventArgs e)
        {
            Send(TR3_SendCommand.CtrlRFCarrier, new byte[] { 2 });
        }

        private void menuExtenCmd_EEPROMConf_SimpleConf_Click(object sender, EventArgs e)
        {
            // The dialog is pre-filled with the last known values of the first three settings,
            // shown as hex.
            string[] v = Ask("EEPROM簡易設定", SettingName[0], SettingHex(0),
                SettingName[1], SettingHex(1), SettingName[2], SettingHex(2));
            if (v == null)
            {
                PostLog(LogType.cmmt, "EEPROM簡易設定: " + SimpleConfState.Cancel);
                return;
            }
            // Nothing is written unless all three values parse. After writing, the user chooses
            // whether to make the values permanent with WriteEEPROM.
            if (!SimpleConfWrite(v)) return;
            SimpleConfStore(MessageBox.Show("EEPROMに記憶しますか？", "EEPROM簡易設定",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes);
        }

        /// <summary>
        /// EEPROM簡易設定の動作モード、RFタグ動作モード、アンチコリジョンモードを書き込みます。
        /// </summary>
        internal bool SimpleConfWrite(string[] values)
        {
            byte[][] data = new byte[3][];
            // All three values are parsed before any write, so one bad value leaves the device
            // unchanged.
            for (int i = 0; i < 3; i++)
            {
                data[i] = ParseHex(values[i], 0);
                if (data[i] == null) return false;
            }
            // The return value reports only that parsing succeeded; the success of each write is
            // not collected.
            for (int i = 0; i < 3; i++)
            {
                WriteSetting(i, data[i]);
            }
            return true;
        }

        /// <summary>
        /// EEPROM簡易設定の内容を EEPROM に記憶するかどうかを実行し、結果をログに記録します。
        /// </summary>
        internal void SimpleConfStore(bool store)
        {
            // Declining the store logs OKNoUpdate without sending. Otherwise the WriteEEPROM
            // result picks OKUpdate or OKUpdateFail, and the enum name is logged as the text.
            SimpleConfState state = !store ? SimpleConfState.OKNoUpdate
                : Send(TR3_SendCommand.WriteEEPROM, null) ? SimpleConfState.OKUpdate : SimpleConfState.OKUpdateFail;
            PostLog(LogType.cmmt, "EEPROM簡易設定: " + state);
        }
        #endregion

        #region 通信設定と動作モード
        /// <summary>
        /// 通信設定を読み取ります。動作モードなら表示も更新します。
        /// </summary>
        private void ReadSetting(int index)
        {
            // txt_mode is refreshed only for index 0 and only when the reply status is zero; the
            // stored value itself comes from the receive handler.
            if (Send(ReadSettingCmd[index], null) && index == 0) ShowMode();
        }

        /// <summary>
        /// 通信設定の書込み値を入力ダイアログで求めて書き込みます。
        /// </summary>
        private void AskWriteSetting(int index)
        {
            string[] v = Ask(SettingName[index] + "の書込み", SettingName[index] + "(16進)", SettingHex(index));
            if (v != null) WriteSetting(index, v[0]);
        }

        internal void WriteSetting(int index, string hex)
        {
            // With size 0 any even-length hex is accepted, including an empty string, which sends
            // a write with no data.
            byte[] data = ParseHex(hex, 0);
            if (data != null) WriteSetting(index, data);
        }

        private void WriteSetting(int index, byte[] data)
        {
            // m_Settings is updated only after a successful reply, so a failed write keeps the
            // previous value for SettingHex and ShowMode.
            if (!Send(WriteSettingCmd[index], data)) return;
            m_Settings[index] = data;
            if (index == 0)
            {
                // Any write of the action mode clears m_Auto. A pending tick then skips the auto
                // inventory, and only continuous execution can still use the timer.
                m_Auto = false;
                ShowMode();
            }
        }

        /// <summary>
        /// 最後に読み書きした通信設定を16進で表します。
        /// </summary>
        private string SettingHex(int index)
        {
            // Before the first read, each slot holds one zero byte, so this shows "00".
            return Hex(m_Settings[index], 0, m_Settings[index].Length, " ");
        }

        /// <summary>
        /// 動作モードを表示します。
        /// </summary>
        private void ShowMode()
        {
            byte[] mode = m_Settings[0];
            // An empty setting or a mode byte beyond the three known names shows the unknown-mode
            // text.
            txt_mode.Text = m_Auto ? "ｵｰﾄﾓｰﾄﾞ" : mode.Length > 0 && mode[0] < ModeName.Length ? ModeName[mode[0]] : "不明";
        }

        /// <summary>
        /// 動作モードを書き込みます。自動検出中ならそれを止めます。
        /// </summary>
        private void SetActionMode(byte mode)
        {
            // The timer is stopped together with m_Auto so that no further auto inventories are
            // sent.
            if (m_Auto)
            {
                m_Auto = false;
                RepeatCmd(false);
            }
            WriteSetting(0, new byte[] { mode });
        }

        private void bt_SetActionMode_Click(object sender, EventArgs e)
        {
            AskWriteSetting(0);
        }

        private void bt_SetActionMode_Cmd_Click(object sender, EventArgs e)
        {
            SetActionMode(0);
        }

        private void bt_SetActionMode_InvContinue_Click(object sender, EventArgs e)
        {
            SetActionMode(1);
        }

        private void bt_SetActionMode_RD_Click(object sender, EventArgs e)
        {
            SetActionMode(2);
        }

        private void bt_SetActionMode_Auto_Click(object sender, EventArgs e)
        {
            // Command mode is written first because SetActionMode, through WriteSetting, clears
            // m_Auto. Setting m_Auto before this call would be undone at once.
            SetActionMode(0);
            menuRFTagCmd_ExecContinue.Checked = false;
            m_Auto = true;
            ShowMode();
            // The first tick sends an inventory, and from then on each reply re-arms the timer.
            RepeatCmd(true);
        }

        private void menuConnConf_ReadRWActionMode_Click(object sender, EventArgs e) { ReadSetting(0); }
        private void menuConnConf_ReadRFTagMode_Click(object sender, EventArgs e) { ReadSetting(1); }
        private void menuConnConf_ReadAntiColMode_Click(object sender, EventArgs e) { ReadSetting(2); }
        private void menuConnConf_ReadRFCarrierSetting_Click(object sender, EventArgs e) { ReadSetting(3); }
        private void menuConnConf_ReadRFCommunication_Click(object sender, EventArgs e) { ReadSetting(4); }
        private void menuConnConf_WriteRWActionMode_Click(object sender, EventArgs e) { AskWriteSetting(0); }
        private void menuConnConf_WriteRFTagMode_Click(object sender, EventArgs e) { AskWriteSetting(1); }
        private void menuConnConf_WriteAntiColMode_Click(object sender, EventArgs e) { AskWriteSetting(2); }
        private void menuConnConf_WriteRFCarrierSetting_Click(object sender, EventArgs e) { AskWriteSetting(3); }
        private void menuConnConf_WriteRFCommunication_Click(object sender, EventArgs e) { AskWriteSetting(4); }
        #endregion

        #region 各種設定
        private void bt_InterfaceSetting_Click(object sender, EventArgs e)
        {
            using (InterfaceSettingDlg dlg = new InterfaceSettingDlg())
            {
                // The dialog receives the live ApplicationInfo. On OK, whatever object it returns
                // becomes m_AppInfo and is pushed to the controller.
                dlg.ctrlDATA = m_AppInfo;
                if (dlg.ShowDialog() == DialogResult.OK) ApplySettings(dlg.ctrlDATA);
            }
        }

        private void cmb_SerialSpd_SelectedValueChanged(object sender, EventArgs e)
        {
            // The baud-rate command is sent with the newly selected index; the first selection,
            // made at load, does not reach here because the handler is detached at that point.
            Send(TR3_SendCommand.SetBaudRate, new byte[] { (byte)cmb_SerialSpd.SelectedIndex });
        }

        private void bt_ApplicationSetting_Click(object sender, EventArgs e)
        {
            // The dialog receives the controller and the ROM version and series taken from the
            // Information reply, so values read at startup or by the ROM-version command are
            // passed in.
            using (ApplicationInfoDlg dlg = new ApplicationInfoDlg(m_TR3Ctrl, m_AppInfo.RWType, m_RWVersion, m_RWSerise))
            {
                dlg.ctrlDATA = m_AppInfo;
                if (dlg.ShowDialog() == DialogResult.OK) ApplySettings(dlg.ctrlDATA);
            }
        }
        #endregion
    }
}
