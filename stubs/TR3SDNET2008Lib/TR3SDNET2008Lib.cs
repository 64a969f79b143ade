// Stand-in for the reader maker's SDK TR3SDNET2008Lib: only the members that TR3CFManager calls.
// TR3RWController builds the frames and talks to the reader's stand-in (TR3Reader.cs).
using System;
using System.Text;
using System.Threading;

namespace TR3SDNET2008Lib
{
	/// <summary>
	/// リーダライタへ送るコマンドです。値はフレームの CMD バイトです。
	/// </summary>
	public enum TR3_SendCommand : byte
	{
		Information = 0x01,
		EPC_Inventory = 0x10,
		Inventory2 = 0x11,
		StayQuiet = 0x12,
		ResetToReady = 0x13,
		ReadSingleBlock = 0x14,
		WriteSingleBlock = 0x15,
		ReadMultipleBlocks = 0x16,
		GetSystemInfo = 0x17,
		ReadBytes = 0x18,
		WriteBytes = 0x19,
		SimpleWrite = 0x1A,
		RDLOOPCmd = 0x1B,
		Restart = 0x20,
		WriteEEPROM = 0x21,
		CtrlRFCarrier = 0x22,
		SetBaudRate = 0x23,
		ReadRWActionMode = 0x30,
		ReadRFTagMode = 0x31,
		ReadAntiColMode = 0x32,
		ReadRFCarrierSetting = 0x33,
		ReadRFCommunication = 0x34,
		WriteRWActionMode = 0x40,
		WriteRFTagMode = 0x41,
		WriteAntiColMode = 0x42,
		WriteRFCarrierSetting = 0x43,
		WriteRFCommunication = 0x44
	}

	/// <summary>
	/// メモリブロックサイズです。値はフレームに載るバイト数で、PAGE は 4 バイトとして扱います。
	/// </summary>
	public enum TR3_BlockSize : byte
	{
		PAGE = 0,
		BLOCK_SIZE_4BYTE = 4,
		BLOCK_SIZE_8BYTE = 8
	}

	/// <summary>
	/// リーダライタのシリーズです。
	/// </summary>
	public enum TR3_RWSerise
	{
		TR3M,
		TRF7960
	}

	/// <summary>
	/// RF タグのチップ種別です。
	/// </summary>
	public enum RFTagChipType
	{
		TagIT,
		ICODE,
		MyD,
		LRI,
		Unknown
	}

	/// <summary>
	/// ISO15693 のオプションフラグです。
	/// </summary>
	public class ISO15693Option
	{
	}

	/// <summary>
	/// リーダライタからの応答を表すイベント引数です。
	/// </summary>
	public class TR3EventArgs : EventArgs
	{
		/// <summary>応答のコマンド</summary>
		public TR3_SendCommand SendCommand;
		/// <summary>応答フレーム全体</summary>
		public byte[] InputData;
		/// <summary>応答に含まれる UID (8 バイト)、含まれない場合は null</summary>
		public byte[] UIDBainary;
	}

	/// <summary>
	/// 共通関数です。
	/// </summary>
	public static class functionGroup
	{
		/// <summary>
		/// バイト列の指定範囲を Shift_JIS の文字列にします。
		/// </summary>
		public static string ByteArrayToSJISString(byte[] data, int index, int count)
		{
			return Encoding.GetEncoding("shift_jis").GetString(data, index, count);
		}

		/// <summary>
		/// UID (上位バイトが先頭) の製造者コードから RF タグのチップ種別を求めます。
		/// </summary>
		public static RFTagChipType GetRFTagChipType(byte[] uid)
		{
			if (uid == null || uid.Length < 2)
			{
				return RFTagChipType.Unknown;
			}
			switch (uid[1])
			{
				case 0x07: return RFTagChipType.TagIT;
				case 0x04: return RFTagChipType.ICODE;
				case 0x05: return RFTagChipType.MyD;
				case 0x02: return RFTagChipType.LRI;
				default: return RFTagChipType.Unknown;
			}
		}

		/// <summary>
		/// STX ADDR CMD LEN DATA ETX SUM CR のフレームを組み立てます。
		/// </summary>
		internal static byte[] MakeFrame(byte addr, byte command, byte[] data)
		{
			byte[] frame = new byte[data.Length + 7];
			frame[0] = 0x02;
			frame[1] = addr;
			frame[2] = command;
			frame[3] = (byte)data.Length;
			Array.Copy(data, 0, frame, 4, data.Length);
			frame[data.Length + 4] = 0x03;
			int sum = 0;
			for (int i = 0; i < data.Length + 5; i++)
			{
				sum += frame[i];
			}
			frame[data.Length + 5] = (byte)sum;
			frame[data.Length + 6] = 0x0D;
			return frame;
		}
	}

	/// <summary>
	/// リーダライタを制御するクラスです。
	/// </summary>
	public class TR3RWController
	{
		public delegate void TR3SendCmdHandler(object sender, byte[] e);
		public delegate void TR3EventHandler(object sender, TR3EventArgs e);

		/// <summary>コマンドを送信した時に発生します。</summary>
		public event TR3SendCmdHandler TR3SendCmd;
		/// <summary>応答を受信した時に、リーダライタのスレッドで発生します。</summary>
		public event TR3EventHandler TR3Event;

		/// <summary>フレームのアドレスバイト</summary>
		public byte RWID { get; set; }
		/// <summary>応答待ち時間 (ms)</summary>
		public int Timeout { get; set; } = 5000;

		private TR3Reader m_Reader;
		private readonly AutoResetEvent m_Replied = new AutoResetEvent(false);
		private int m_Waiting = -1;

		/// <summary>
		/// リーダライタに接続します。
		/// </summary>
		public bool Open()
		{
			if (m_Reader == null)
			{
				m_Reader = new TR3Reader(Receive);
			}
			return true;
		}

		/// <summary>
		/// リーダライタとの接続を切ります。
		/// </summary>
		public void Close()
		{
			if (m_Reader != null)
			{
				m_Reader.Stop();
				m_Reader = null;
			}
		}

		/// <summary>
		/// コマンドを送信し、最初の応答を Timeout まで待ちます。応答が無ければ false を返します。
		/// </summary>
		public bool SendCommand(TR3_SendCommand command, byte[] data)
		{
			if (m_Reader == null)
			{
				return false;
			}
			byte[] frame = functionGroup.MakeFrame(RWID, (byte)command, data ?? new byte[0]);
			m_Replied.Reset();
			m_Waiting = (int)command;
			TR3SendCmd?.Invoke(this, frame);
			m_Reader.Write(frame);
			bool replied = m_Replied.WaitOne(Timeout);
			m_Waiting = -1;
			return replied;
		}

		private void Receive(byte[] frame)
		{
			TR3EventArgs e = new TR3EventArgs();
			e.SendCommand = (TR3_SendCommand)frame[2];
			e.InputData = frame;
			int uidAt = e.SendCommand == TR3_SendCommand.EPC_Inventory ? 6 : 5;
			bool hasUID = e.SendCommand == TR3_SendCommand.EPC_Inventory || e.SendCommand == TR3_SendCommand.GetSystemInfo
				|| e.SendCommand == TR3_SendCommand.SimpleWrite || e.SendCommand == TR3_SendCommand.RDLOOPCmd;
			if (hasUID && frame[4] == 0 && frame[3] >= uidAt + 4)
			{
				e.UIDBainary = new byte[8];
				Array.Copy(frame, uidAt, e.UIDBainary, 0, 8);
			}
			TR3Event?.Invoke(this, e);
			if (frame[2] == m_Waiting)
			{
				m_Waiting = -1;
				m_Replied.Set();
			}
		}
	}
}
