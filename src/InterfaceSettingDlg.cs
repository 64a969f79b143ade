/*
 * Edits an ApplicationInfo through seven labelled controls that AddRow lays out in code. Setting
 * ctrlDATA keeps the object and copies its fields into the controls. Reading ctrlDATA writes the
 * controls' values back into that same stored object and returns it, so fields this dialog does
 * not show keep the values last set. Each combo box maps its SelectedIndex straight to an enum by
 * cast, so item i stands for enum value i. OK closes only after the timeout and RWID texts pass
 * validation, while Cancel closes through its DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TR3CFManager
{
	/// <summary>
	/// インターフェース設定(リーダライタの種類、タイムアウト時間、RWID、データの書込み・表示形式、起動時のタブ)を編集するダイアログです。
	/// </summary>
	public class InterfaceSettingDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cmb_RWType;
		private System.Windows.Forms.TextBox txt_CmdTimeout;
		private System.Windows.Forms.ComboBox cmb_SendRWID;
		private System.Windows.Forms.TextBox txt_RWID;
		private System.Windows.Forms.ComboBox cmb_WriteMode;
		private System.Windows.Forms.ComboBox cmb_DispRespData;
		private System.Windows.Forms.ComboBox cmb_ActivePage;
		private System.Windows.Forms.Button bt_Cancel;
		private System.Windows.Forms.Button bt_OK;

		public ApplicationInfo ctrlDATA
		{
			get
			{
				// The parsing getters below throw on text that does not parse, so read this only
				// after OK has been accepted.
				p_ctrlDATA.RWType = RWType;
				p_ctrlDATA.CmdTimeout = CmdTimeout;
				p_ctrlDATA.SendRWID = SendRWID;
				p_ctrlDATA.RWID = RWID;
				p_ctrlDATA.WriteMode = WriteMode;
				p_ctrlDATA.DispRespData = DispRespData;
				p_ctrlDATA.ActivePage = ActivePage;
				return p_ctrlDATA;
			}
			set
			{
				// Kept first so that the getter later returns this object with its other fields
				// intact.
				p_ctrlDATA = value;
				RWType = p_ctrlDATA.RWType;
				CmdTimeout = p_ctrlDATA.CmdTimeout;
				SendRWID = p_ctrlDATA.SendRWID;
				RWID = p_ctrlDATA.RWID;
				WriteMode = p_ctrlDATA.WriteMode;
				DispRespData = p_ctrlDATA.DispRespData;
				ActivePage = p_ctrlDATA.ActivePage;
			}
		}
		private APL_RWType RWType
		{
			// With nothing selected, SelectedIndex is -1 and casts to an enum value of -1. The
			// setter throws ArgumentOutOfRangeException for a value at or past the item count.
			get { return (APL_RWType)cmb_RWType.SelectedIndex; }
			set { cmb_RWType.SelectedIndex = (int)value; }
		}
		private ushort CmdTimeout
		{
			// Decimal from 0 to 65535; ushort.Parse throws on anything else, which bt_OK_Click
			// checks first.
			get { return ushort.Parse(txt_CmdTimeout.Text); }
			set { txt_CmdTimeout.Text = value.ToString(); }
		}
		private APL_SendRWID SendRWID
		{
			get { return (APL_SendRWID)cmb_SendRWID.SelectedIndex; }
			set { cmb_SendRWID.SelectedIndex = (int)value; }
		}
		private byte RWID
		{
			// Read as hex, so "1F" gives 31; the setter writes two upper-case digits, so 10 shows
			// as "0A".
			get { return Convert.ToByte(txt_RWID.Text, 16); }
			set { txt_RWID.Text = value.ToString("X2"); }
		}
		private APL_WriteMode WriteMode
		{
			get { return (APL_WriteMode)cmb_WriteMode.SelectedIndex; }
			set { cmb_WriteMode.SelectedIndex = (int)value; }
		}
		private APL_DispRespData DispRespData
		{
			get { return (APL_DispRespData)cmb_DispRespData.SelectedIndex; }
			set { cmb_DispRespData.SelectedIndex = (int)value; }
		}
		private APL_ActivePage ActivePage
		{
			get { return (APL_ActivePage)cmb_ActivePage.SelectedIndex; }
			set { cmb_ActivePage.SelectedIndex = (int)value; }
		}

		/// <summary>
		/// A default object, so the constructor has values to put into the controls before a caller
		/// sets its own.
		/// </summary>
		private ApplicationInfo p_ctrlDATA = new ApplicationInfo();

		public InterfaceSettingDlg()
		{
			InitializeComponent();
			// Only Cancel gets a DialogResult; OK closes only when its handler sets one after
			// validation.
			bt_Cancel.DialogResult = DialogResult.Cancel;
			// Fills the controls from the default object so every combo box starts with a
			// selection.
			ctrlDATA = p_ctrlDATA;
		}

		#region Win Dialog button action
		private void bt_OK_Click(object sender, System.EventArgs e)
		{
			ushort timeout;
			byte rwid;
			// The timeout must parse as a decimal ushort and the RWID as a hex byte, so "FF"
			// passes and "100" or "G1" fails.
			if (!ushort.TryParse(txt_CmdTimeout.Text, out timeout) ||
				!byte.TryParse(txt_RWID.Text, System.Globalization.NumberStyles.HexNumber, null, out rwid))
			{
				MessageBox.Show("ﾀｲﾑｱｳﾄ時間は0～65535、RWIDは16進2桁で入力してください。","不正な入力値",
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation,
					MessageBoxDefaultButton.Button1);
				// Leaving DialogResult unset keeps the dialog open so the user can correct the
				// input.
				return;
			}
			this.DialogResult = DialogResult.OK;
		}
		#endregion

		/// <summary>
		/// 項目名のラベルと、その右に入力用のコントロールを置きます。
		/// </summary>
		private T AddRow<T>(int row, string title, T control) where T : Control
		{
			// Rows are 30 pixels apart: row r has its label at y 10+30r and its control at y
			// 6+30r, x 114. Row 6 ends above the buttons at y 240. TabIndex = row makes Tab follow
			// the rows, and the control is returned typed as T so the caller can store it
			// directly.
			Label label = new System.Windows.Forms.Label();
			label.Location = new System.Drawing.Point(6, 10 + row * 30);
			label.Size = new System.Drawing.Size(104, 20);
			label.Text = title;
			control.Location = new System.Drawing.Point(114, 6 + row * 30);
			control.Size = new System.Drawing.Size(120, 22);
			control.TabIndex = row;
			this.Controls.Add(label);
			this.Controls.Add(control);
			return control;
		}

		private ComboBox NewComboBox(params string[] items)
		{
			ComboBox combo = new System.Windows.Forms.ComboBox();
			// DropDownList allows only the listed items, so SelectedIndex always names an item or
			// is -1.
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Items.AddRange(items);
			return combo;
		}

		/// <summary>
		/// The row order here sets the tab order, and each combo box's item order fixes which enum
		/// value each item stands for. Only OK is wired to a handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmb_RWType = AddRow(0, "ﾘｰﾀﾞﾗｲﾀの種類", NewComboBox("固定/ﾓｼﾞｭｰﾙ", "TR3G001B", "TR3G003", "CFRW"));
			this.txt_CmdTimeout = AddRow(1, "ﾀｲﾑｱｳﾄ(ms)", new System.Windows.Forms.TextBox());
			this.cmb_SendRWID = AddRow(2, "RWID埋め込み", NewComboBox("しない", "する"));
			this.txt_RWID = AddRow(3, "RWID(16進)", new System.Windows.Forms.TextBox());
			this.cmb_WriteMode = AddRow(4, "ﾃﾞｰﾀ書込みﾓｰﾄﾞ", NewComboBox("ﾃｷｽﾄ", "ﾊﾞｲﾅﾘ(16進)"));
			this.cmb_DispRespData = AddRow(5, "受信ﾃﾞｰﾀ表示", NewComboBox("SJIS表示", "HEX表示"));
			this.cmb_ActivePage = AddRow(6, "起動時のﾀﾌﾞ", NewComboBox("受信ﾃﾞｰﾀ一覧", "送受信ﾛｸﾞ"));
			this.bt_Cancel = new System.Windows.Forms.Button();
			this.bt_Cancel.Location = new System.Drawing.Point(164, 240);
			this.bt_Cancel.Size = new System.Drawing.Size(72, 24);
			this.bt_Cancel.Text = "Cancel";
			this.bt_OK = new System.Windows.Forms.Button();
			this.bt_OK.Location = new System.Drawing.Point(86, 240);
			this.bt_OK.Size = new System.Drawing.Size(72, 24);
			this.bt_OK.Text = "OK";
			this.bt_OK.Click += new System.EventHandler(this.bt_OK_Click);
			this.Controls.Add(this.bt_Cancel);
			this.Controls.Add(this.bt_OK);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Text = "ｲﾝﾀｰﾌｪｰｽ設定";
		}
	}
}
