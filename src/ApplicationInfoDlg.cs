/*
 * Settings dialog for four application options: log output on or off, log folder, memory block
 * size and Inventory2 response order. The private properties map each option to its radio buttons
 * or text box, and ctrlDATA moves them to and from an ApplicationInfo object. The constructor
 * builds the controls and subscribes to the controller's notifications, then applies defaults and
 * hides the response-order row for some readers. Closed removes the subscriptions, and OK checks
 * the folder before closing with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;


using TR3SDNET2008Lib;
using RF_CommonLib.FileAccessor;

namespace TR3CFManager
{
	/// <summary>
	/// ApplicationInfoDlg の概要の説明です。
	/// </summary>
	public class ApplicationInfoDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label lbl_ActiveLogTitle;
		private System.Windows.Forms.Panel panel_ActiveLog;
		private System.Windows.Forms.RadioButton rb_ActiveLogEnable;
		private System.Windows.Forms.RadioButton rb_ActiveLogDisable;
		private System.Windows.Forms.Label lbl_LogFolderTitle;
		private System.Windows.Forms.TextBox txt_LogFolder;
		private System.Windows.Forms.Label lbl_BlockSizeTitle;
		private System.Windows.Forms.Panel panel_BlockSize;
		private System.Windows.Forms.RadioButton rb_BlockSize8;
		private System.Windows.Forms.RadioButton rb_BlockSize4;
		private System.Windows.Forms.Label lbl_Inventory2RespSeqTitle;
		private System.Windows.Forms.Panel panel_Inventory2RespSeq;
		private System.Windows.Forms.RadioButton rb_Inventory2RespSeqUIDCount;
		private System.Windows.Forms.RadioButton rb_Inventory2RespSeqCountUID;
		private System.Windows.Forms.Button bt_Cancel;
		private System.Windows.Forms.Button bt_OK;
		/// <summary> 必要なデザイナ変数です。 </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The setter overwrites the defaults from InitializeControl, so assign it after
		/// construction. The getter first writes the current control state into p_ctrlDATA and then
		/// returns it.
		/// </summary>
		public ApplicationInfo ctrlDATA
		{
			get
			{
				p_ctrlDATA.ActiveLog = ActiveLog;
				p_ctrlDATA.LogFolder = LogFolder;
				p_ctrlDATA.BlockSize = BlockSize;
				p_ctrlDATA.Inventory2RespSeq = Inventory2RespSeq;
				return p_ctrlDATA;
			}
			set
			{
				p_ctrlDATA = value;
				ActiveLog = p_ctrlDATA.ActiveLog;
				LogFolder = p_ctrlDATA.LogFolder;
				BlockSize = p_ctrlDATA.BlockSize;
				Inventory2RespSeq = p_ctrlDATA.Inventory2RespSeq;

			}

		}
		private APL_ActiveLog ActiveLog
		{
			get
			{
				// Each option exists only as its radio pair. The getter tests one button and
				// treats anything else as the other choice. If the setter gets a value that
				// matches neither, both buttons clear and the getter reports Enable.
				return rb_ActiveLogDisable.Checked ? APL_ActiveLog.Disable : APL_ActiveLog.Enable;
			}
			set
			{
				rb_ActiveLogDisable.Checked = (value == APL_ActiveLog.Disable);
				rb_ActiveLogEnable.Checked = (value == APL_ActiveLog.Enable);
			}
		}
		private string LogFolder
		{
			get
			{
				return txt_LogFolder.Text;
			}
			set
			{
				txt_LogFolder.Text = value;
			}
		}
		private TR3_BlockSize BlockSize
		{
			get
			{
				return rb_BlockSize4.Checked ? TR3_BlockSize.BLOCK_SIZE_4BYTE : TR3_BlockSize.BLOCK_SIZE_8BYTE;
			}
			set
			{
				rb_BlockSize4.Checked = (value == TR3_BlockSize.BLOCK_SIZE_4BYTE);
				rb_BlockSize8.Checked = (value == TR3_BlockSize.BLOCK_SIZE_8BYTE);
			}
		}
		private APL_Inventory2RespSeq Inventory2RespSeq
		{
			get
			{
				return rb_Inventory2RespSeqCountUID.Checked ? APL_Inventory2RespSeq.Count_UID : APL_Inventory2RespSeq.UID_Count;
			}
			set
			{
				rb_Inventory2RespSeqCountUID.Checked = (value == APL_Inventory2RespSeq.Count_UID);
				rb_Inventory2RespSeqUIDCount.Checked = (value == APL_Inventory2RespSeq.UID_Count);
			}
		}

		private ApplicationInfo p_ctrlDATA = new ApplicationInfo();

		/// <summary>
		/// These fields are filled from reader responses in m_TR3Ctrl_TR3Event.
		/// </summary>
		private byte m_localDSFID = 0x00;
		private RFTagChipType m_localTagChipType = RFTagChipType.TagIT;
		private int m_RWVersion = 0;
		private TR3_RWSerise m_RWSerise = TR3_RWSerise.TR3M;
		private TR3RWController m_TR3Ctrl;
		private byte[] m_localUID;

		public ApplicationInfoDlg(TR3RWController ctrl, APL_RWType type, Int32 RWVersion, TR3_RWSerise RWSerise)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			m_RWVersion = RWVersion;
			m_RWSerise = RWSerise;
			// Cancel closes the dialog through its DialogResult alone and skips any validation.
			bt_Cancel.DialogResult = DialogResult.Cancel;

			//
			// TR3コントローラクラスと連携するためのイベントハンドラを登録する
			//

			m_TR3Ctrl = ctrl;
			// These handlers are removed in ApplicationInfoDlg_Closed. Without that, the
			// controller would keep calling into a closed form.
			m_TR3Ctrl.TR3SendCmd += new TR3RWController.TR3SendCmdHandler(m_TR3Ctrl_TR3SendCmd);
			m_TR3Ctrl.TR3Event += new TR3RWController.TR3EventHandler(m_TR3Ctrl_TR3Event);

			InitializeControl(type);
		}

		/// <summary>
		/// TR3からコマンドを送信した事を通知
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">送信TR3コマンド</param>
		private void m_TR3Ctrl_TR3SendCmd(object sender, byte[] e)
		{
		}

		/// <summary>
		/// TR3からイベントが発生した事を通知
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベント引数</param>
		private void m_TR3Ctrl_TR3Event(object sender, TR3EventArgs e)
		{
			Int32 _version = 0;
			switch (e.SendCommand)
			{
				case TR3_SendCommand.Information:
					// Bytes 5, 6 and 7 are each read as one decimal digit. For example, "1", "3"
					// and "5" give 100 + 30 + 5 = 135. A non-digit character makes Convert.ToInt32
					// throw.
					_version = Convert.ToInt32(functionGroup.ByteArrayToSJISString(e.InputData, 5, 1)) * 100;
					_version += Convert.ToInt32(functionGroup.ByteArrayToSJISString(e.InputData, 6, 1)) * 10;
					_version += Convert.ToInt32(functionGroup.ByteArrayToSJISString(e.InputData, 7, 1));
					m_RWVersion = _version;
					// The three characters from offset 9 pick the series, and any other text falls
					// back to TR3M.
					if (functionGroup.ByteArrayToSJISString(e.InputData, 9, 3) == "TRF")
					{
						m_RWSerise = TR3_RWSerise.TRF7960;
					}
					else
					{
						m_RWSerise = TR3_RWSerise.TR3M;
					}
					
					break;
				case TR3_SendCommand.EPC_Inventory:
					m_localUID = e.UIDBainary;
					// The DSFID comes from byte 5 of the response, and the chip type is derived
					// from the UID bytes.
					m_localDSFID = e.InputData[5];
					m_localTagChipType = functionGroup.GetRFTagChipType(e.UIDBainary);
					break;

			}

		}

		/// <summary>
		/// コントロールデータの書き込みを行う
		/// </summary>
		private void InitializeControl(APL_RWType type)
		{
			this.Text = "ApplicationInfo";
			ActiveLog		= APL_ActiveLog.Disable;
			LogFolder		= "";
			BlockSize		= TR3_BlockSize.BLOCK_SIZE_4BYTE;
			Inventory2RespSeq	= APL_Inventory2RespSeq.Count_UID;

			// This runs once, from the constructor, using the version and series passed in. Later
			// updates from m_TR3Ctrl_TR3Event do not change the row's visibility. The empty branch
			// leaves the row shown.
			if ((m_RWSerise == TR3_RWSerise.TRF7960) || (m_RWVersion >= 135))
			{
			}
			else
			{
				lbl_Inventory2RespSeqTitle.Visible = false;
				panel_Inventory2RespSeq.Visible = false;
			}
		}

		private void ApplicationInfoDlg_Load(object sender, System.EventArgs e)
		{
		}

		private void ApplicationInfoDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void ApplicationInfoDlg_Closed(object sender, System.EventArgs e)
		{
			// Removing with a new delegate works because delegates compare equal when their target
			// and method match the ones added earlier.
			m_TR3Ctrl.TR3SendCmd -= new TR3RWController.TR3SendCmdHandler(m_TR3Ctrl_TR3SendCmd);
			m_TR3Ctrl.TR3Event -= new TR3RWController.TR3EventHandler(m_TR3Ctrl_TR3Event);
		}
	
		#region Win Dialog button action
		private void bt_OK_Click(object sender, System.EventArgs e)
		{
			if (ActiveLog == APL_ActiveLog.Enable)
			{
				// An empty folder blocks OK only while logging is enabled. The return leaves
				// DialogResult unset, so the dialog stays open.
				if ( LogFolder == "" )
				{
					MessageBox.Show("ログファイル出力先フォルダを選択してください。","不正な入力値",
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation,
						MessageBoxDefaultButton.Button1);
					return;
				}
			}
			// Setting DialogResult closes the form, and the caller can then read ctrlDATA.
			this.DialogResult = DialogResult.OK;
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released, and only when called from Dispose rather than
			// a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.lbl_ActiveLogTitle = new System.Windows.Forms.Label();
			this.panel_ActiveLog = new System.Windows.Forms.Panel();
			this.rb_ActiveLogEnable = new System.Windows.Forms.RadioButton();
			this.rb_ActiveLogDisable = new System.Windows.Forms.RadioButton();
			this.lbl_LogFolderTitle = new System.Windows.Forms.Label();
			this.txt_LogFolder = new System.Windows.Forms.TextBox();
			this.lbl_BlockSizeTitle = new System.Windows.Forms.Label();
			this.panel_BlockSize = new System.Windows.Forms.Panel();
			this.rb_BlockSize8 = new System.Windows.Forms.RadioButton();
			this.rb_BlockSize4 = new System.Windows.Forms.RadioButton();
			this.lbl_Inventory2RespSeqTitle = new System.Windows.Forms.Label();
			this.panel_Inventory2RespSeq = new System.Windows.Forms.Panel();
			this.rb_Inventory2RespSeqUIDCount = new System.Windows.Forms.RadioButton();
			this.rb_Inventory2RespSeqCountUID = new System.Windows.Forms.RadioButton();
			this.bt_Cancel = new System.Windows.Forms.Button();
			this.bt_OK = new System.Windows.Forms.Button();
			this.panel_ActiveLog.SuspendLayout();
			this.panel_BlockSize.SuspendLayout();
			this.panel_Inventory2RespSeq.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbl_ActiveLogTitle
			// 
			this.lbl_ActiveLogTitle.Location = new System.Drawing.Point(6, 20);
			this.lbl_ActiveLogTitle.Name = "lbl_ActiveLogTitle";
			this.lbl_ActiveLogTitle.Size = new System.Drawing.Size(52, 20);
			this.lbl_ActiveLogTitle.Text = "ﾛｸﾞ出力";
			// 
			// panel_ActiveLog
			// 
			this.panel_ActiveLog.Controls.Add(this.rb_ActiveLogEnable);
			this.panel_ActiveLog.Controls.Add(this.rb_ActiveLogDisable);
			this.panel_ActiveLog.Location = new System.Drawing.Point(114, 15);
			this.panel_ActiveLog.Name = "panel_ActiveLog";
			this.panel_ActiveLog.Size = new System.Drawing.Size(120, 25);
			// 
			// rb_ActiveLogEnable
			// 
			this.rb_ActiveLogEnable.Location = new System.Drawing.Point(58, 2);
			this.rb_ActiveLogEnable.Name = "rb_ActiveLogEnable";
			this.rb_ActiveLogEnable.Size = new System.Drawing.Size(52, 20);
			this.rb_ActiveLogEnable.TabIndex = 1;
			this.rb_ActiveLogEnable.Text = "有効";
			// 
			// rb_ActiveLogDisable
			// 
			this.rb_ActiveLogDisable.Location = new System.Drawing.Point(4, 2);
			this.rb_ActiveLogDisable.Name = "rb_ActiveLogDisable";
			this.rb_ActiveLogDisable.Size = new System.Drawing.Size(52, 20);
			this.rb_ActiveLogDisable.TabIndex = 0;
			this.rb_ActiveLogDisable.Text = "無効";
			// 
			// lbl_LogFolderTitle
			// 
			this.lbl_LogFolderTitle.Location = new System.Drawing.Point(6, 48);
			this.lbl_LogFolderTitle.Name = "lbl_LogFolderTitle";
			this.lbl_LogFolderTitle.Size = new System.Drawing.Size(95, 20);
			this.lbl_LogFolderTitle.Text = "ﾛｸﾞﾌｧｲﾙ出力先";
			// 
			// txt_LogFolder
			// 
			this.txt_LogFolder.Location = new System.Drawing.Point(6, 72);
			this.txt_LogFolder.Name = "txt_LogFolder";
			this.txt_LogFolder.Size = new System.Drawing.Size(228, 21);
			this.txt_LogFolder.TabIndex = 4;
			// 
			// lbl_BlockSizeTitle
			// 
			this.lbl_BlockSizeTitle.Location = new System.Drawing.Point(6, 103);
			this.lbl_BlockSizeTitle.Name = "lbl_BlockSizeTitle";
			this.lbl_BlockSizeTitle.Size = new System.Drawing.Size(95, 20);
			this.lbl_BlockSizeTitle.Text = "ﾒﾓﾘﾌﾞﾛｯｸｻｲｽﾞ";
			// 
			// panel_BlockSize
			// 
			this.panel_BlockSize.Controls.Add(this.rb_BlockSize8);
			this.panel_BlockSize.Controls.Add(this.rb_BlockSize4);
			this.panel_BlockSize.Location = new System.Drawing.Point(110, 99);
			this.panel_BlockSize.Name = "panel_BlockSize";
			this.panel_BlockSize.Size = new System.Drawing.Size(124, 25);
			// 
			// rb_BlockSize8
			// 
			this.rb_BlockSize8.Location = new System.Drawing.Point(60, 2);
			this.rb_BlockSize8.Name = "rb_BlockSize8";
			this.rb_BlockSize8.Size = new System.Drawing.Size(58, 20);
			this.rb_BlockSize8.TabIndex = 2;
			this.rb_BlockSize8.Text = "8ﾊﾞｲﾄ";
			// 
			// rb_BlockSize4
			// 
			this.rb_BlockSize4.Location = new System.Drawing.Point(4, 2);
			this.rb_BlockSize4.Name = "rb_BlockSize4";
			this.rb_BlockSize4.Size = new System.Drawing.Size(58, 20);
			this.rb_BlockSize4.TabIndex = 1;
			this.rb_BlockSize4.Text = "4ﾊﾞｲﾄ";
			// 
			// lbl_Inventory2RespSeqTitle
			// 
			this.lbl_Inventory2RespSeqTitle.Location = new System.Drawing.Point(6, 133);
			this.lbl_Inventory2RespSeqTitle.Name = "lbl_Inventory2RespSeqTitle";
			this.lbl_Inventory2RespSeqTitle.Size = new System.Drawing.Size(119, 20);
			this.lbl_Inventory2RespSeqTitle.Text = "Inventory2応答順序";
			// 
			// panel_Inventory2RespSeq
			// 
			this.panel_Inventory2RespSeq.Controls.Add(this.rb_Inventory2RespSeqUIDCount);
			this.panel_Inventory2RespSeq.Controls.Add(this.rb_Inventory2RespSeqCountUID);
			this.panel_Inventory2RespSeq.Location = new System.Drawing.Point(132, 130);
			this.panel_Inventory2RespSeq.Name = "panel_Inventory2RespSeq";
			this.panel_Inventory2RespSeq.Size = new System.Drawing.Size(102, 42);
			// 
			// rb_Inventory2RespSeqUIDCount
			// 
			this.rb_Inventory2RespSeqUIDCount.Location = new System.Drawing.Point(4, 20);
			this.rb_Inventory2RespSeqUIDCount.Name = "rb_Inventory2RespSeqUIDCount";
			this.rb_Inventory2RespSeqUIDCount.Size = new System.Drawing.Size(96, 20);
			this.rb_Inventory2RespSeqUIDCount.TabIndex = 4;
			this.rb_Inventory2RespSeqUIDCount.Text = "UID→UID数";
			// 
			// rb_Inventory2RespSeqCountUID
			// 
			this.rb_Inventory2RespSeqCountUID.Location = new System.Drawing.Point(4, 2);
			this.rb_Inventory2RespSeqCountUID.Name = "rb_Inventory2RespSeqCountUID";
			this.rb_Inventory2RespSeqCountUID.Size = new System.Drawing.Size(96, 20);
			this.rb_Inventory2RespSeqCountUID.TabIndex = 3;
			this.rb_Inventory2RespSeqCountUID.Text = "UID数→UID";
			// 
			// bt_Cancel
			// 
			this.bt_Cancel.Location = new System.Drawing.Point(164, 244);
			this.bt_Cancel.Name = "bt_Cancel";
			this.bt_Cancel.Size = new System.Drawing.Size(72, 20);
			this.bt_Cancel.TabIndex = 16;
			this.bt_Cancel.Text = "Cancel";
			// 
			// bt_OK
			// 
			this.bt_OK.Location = new System.Drawing.Point(86, 244);
			this.bt_OK.Name = "bt_OK";
			this.bt_OK.Size = new System.Drawing.Size(72, 20);
			this.bt_OK.TabIndex = 15;
			this.bt_OK.Text = "OK";
			this.bt_OK.Click += new System.EventHandler(this.bt_OK_Click);
			// 
			// ApplicationInfoDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.bt_Cancel);
			this.Controls.Add(this.bt_OK);
			this.Controls.Add(this.panel_Inventory2RespSeq);
			this.Controls.Add(this.lbl_Inventory2RespSeqTitle);
			this.Controls.Add(this.panel_BlockSize);
			this.Controls.Add(this.lbl_BlockSizeTitle);
			this.Controls.Add(this.txt_LogFolder);
			this.Controls.Add(this.lbl_LogFolderTitle);
			this.Controls.Add(this.panel_ActiveLog);
			this.Controls.Add(this.lbl_ActiveLogTitle);
			this.Menu = this.mainMenu1;
			this.Name = "ApplicationInfoDlg";
			this.Text = "ApplicationInfoDlg";
			this.Load += new System.EventHandler(this.ApplicationInfoDlg_Load);
			this.Closed += new System.EventHandler(this.ApplicationInfoDlg_Closed);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ApplicationInfoDlg_Closing);
			this.panel_ActiveLog.ResumeLayout(false);
			this.panel_BlockSize.ResumeLayout(false);
			this.panel_Inventory2RespSeq.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
