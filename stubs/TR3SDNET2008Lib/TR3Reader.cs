// Stand-in for the TR3 reader/writer device itself: it takes the controller's frames and answers
// them from its own state on a thread of its own. The tags in its field are the UIDs (16 hex
// digits, most significant byte first) listed one per line in the file that the environment
// variable TR3_TAGS names, else tags.txt in the working directory, read again at each command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace TR3SDNET2008Lib
{
	internal class TR3Reader
	{
		private const string RomVersion = "135 TRF7960";

		private class Tag
		{
			public byte[] UID;
			public byte[] Memory = new byte[256];
			public bool Quiet;
		}

		private readonly Action<byte[]> m_Reply;
		private readonly Queue<byte[]> m_Frames = new Queue<byte[]>();
		private readonly Dictionary<string, Tag> m_Tags = new Dictionary<string, Tag>();
		private readonly Thread m_Thread;
		private bool m_Stop;
		private byte m_Addr;
		private bool m_Carrier = true;
		private byte[][] m_Settings = { new byte[] { 0 }, new byte[] { 0 }, new byte[] { 0 }, new byte[] { 0 }, new byte[] { 0 } };
		private byte[][] m_StoredSettings;
		private byte m_BaudRate;
		private byte m_StoredBaudRate;
		private byte[] m_RDLoopRange = { 0, 1, 4 };

		public TR3Reader(Action<byte[]> reply)
		{
			m_Reply = reply;
			m_StoredSettings = (byte[][])m_Settings.Clone();
			m_Thread = new Thread(Run);
			m_Thread.IsBackground = true;
			m_Thread.Start();
		}

		public void Write(byte[] frame)
		{
			lock (m_Frames)
			{
				m_Frames.Enqueue(frame);
				Monitor.Pulse(m_Frames);
			}
		}

		public void Stop()
		{
			lock (m_Frames)
			{
				m_Stop = true;
				Monitor.Pulse(m_Frames);
			}
			m_Thread.Join();
		}

		private void Run()
		{
			DateTime nextPush = DateTime.Now.AddSeconds(1);
			while (true)
			{
				byte[] frame = null;
				lock (m_Frames)
				{
					if (m_Frames.Count == 0 && !m_Stop)
					{
						Monitor.Wait(m_Frames, 100);
					}
					if (m_Stop)
					{
						return;
					}
					if (m_Frames.Count > 0)
					{
						frame = m_Frames.Dequeue();
					}
				}
				if (frame != null)
				{
					m_Addr = frame[1];
					Handle((TR3_SendCommand)frame[2], new ArraySegment<byte>(frame, 4, frame[3]).ToArray());
				}
				if (DateTime.Now >= nextPush)
				{
					nextPush = DateTime.Now.AddSeconds(1);
					Push();
				}
			}
		}

		private void Send(TR3_SendCommand command, byte status, params byte[][] parts)
		{
			List<byte> data = new List<byte>();
			data.Add(status);
			foreach (byte[] part in parts)
			{
				data.AddRange(part);
			}
			m_Reply(functionGroup.MakeFrame(m_Addr, (byte)command, data.ToArray()));
		}

		/// <summary>Tags in the field that are not quiet, in the file's order.</summary>
		private List<Tag> ReadyTags()
		{
			return TagsInField().Where(tag => !tag.Quiet).ToList();
		}

		private List<Tag> TagsInField()
		{
			List<Tag> tags = new List<Tag>();
			string path = Environment.GetEnvironmentVariable("TR3_TAGS");
			if (string.IsNullOrEmpty(path))
			{
				path = "tags.txt";
			}
			if (!File.Exists(path))
			{
				return tags;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				string hex = line.Trim().ToUpperInvariant();
				if (hex.Length != 16)
				{
					continue;
				}
				Tag tag;
				if (!m_Tags.TryGetValue(hex, out tag))
				{
					tag = new Tag();
					tag.UID = new byte[8];
					for (int i = 0; i < 8; i++)
					{
						tag.UID[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
					}
					m_Tags[hex] = tag;
				}
				tags.Add(tag);
			}
			return tags;
		}

		private void Push()
		{
			if (!m_Carrier || m_Settings[0].Length == 0 || (m_Settings[0][0] != 1 && m_Settings[0][0] != 2))
			{
				return;
			}
			foreach (Tag tag in ReadyTags())
			{
				if (m_Settings[0][0] == 1)
				{
					Send(TR3_SendCommand.EPC_Inventory, 0, new byte[] { 0 }, tag.UID);
				}
				else
				{
					int size = m_RDLoopRange[2] == 8 ? 8 : 4;
					int start = m_RDLoopRange[0] * size;
					int length = Math.Min(m_RDLoopRange[1] * size, 256 - Math.Min(start, 256));
					Send(TR3_SendCommand.RDLOOPCmd, 0, tag.UID, new ArraySegment<byte>(tag.Memory, Math.Min(start, 256), length).ToArray());
				}
			}
		}

		private void Handle(TR3_SendCommand command, byte[] data)
		{
			byte b = (byte)command;
			if (b >= 0x30 && b <= 0x34)
			{
				Send(command, 0, m_Settings[b - 0x30]);
				return;
			}
			if (b >= 0x40 && b <= 0x44)
			{
				m_Settings[b - 0x40] = data;
				Send(command, 0);
				return;
			}
			if ((command == TR3_SendCommand.SetBaudRate || command == TR3_SendCommand.CtrlRFCarrier) && (data.Length != 1 || data[0] > 2))
			{
				Send(command, 3);
				return;
			}
			switch (command)
			{
				case TR3_SendCommand.Information:
					Send(command, 0, Encoding.ASCII.GetBytes(RomVersion));
					return;
				case TR3_SendCommand.Restart:
					m_Settings = (byte[][])m_StoredSettings.Clone();
					m_BaudRate = m_StoredBaudRate;
					CarrierOn();
					Send(command, 0);
					return;
				case TR3_SendCommand.WriteEEPROM:
					m_StoredSettings = (byte[][])m_Settings.Clone();
					m_StoredBaudRate = m_BaudRate;
					Send(command, 0);
					return;
				case TR3_SendCommand.SetBaudRate:
					m_BaudRate = data[0];
					Send(command, 0);
					return;
				case TR3_SendCommand.CtrlRFCarrier:
					if (data[0] == 0)
					{
						m_Carrier = false;
					}
					else if (data[0] == 2 || !m_Carrier)
					{
						CarrierOn();
					}
					Send(command, 0);
					return;
				case TR3_SendCommand.RDLOOPCmd:
					if (data.Length != 3)
					{
						Send(command, 3);
						return;
					}
					m_RDLoopRange = data;
					Send(command, 0);
					return;
			}
			if (command < TR3_SendCommand.EPC_Inventory || command > TR3_SendCommand.SimpleWrite)
			{
				Send(command, 3);
				return;
			}
			if (!m_Carrier)
			{
				Send(command, 2);
				return;
			}
			try
			{
				HandleTagCommand(command, data);
			}
			catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
			{
				// a range outside the tag's memory or a request too short
				Send(command, 3);
			}
		}

		private void CarrierOn()
		{
			m_Carrier = true;
			foreach (Tag tag in m_Tags.Values)
			{
				tag.Quiet = false;
			}
		}

		private void HandleTagCommand(TR3_SendCommand command, byte[] data)
		{
			List<Tag> ready = ReadyTags();
			switch (command)
			{
				case TR3_SendCommand.EPC_Inventory:
					if (ready.Count == 0)
					{
						Send(command, 1);
					}
					foreach (Tag tag in ready)
					{
						Send(command, 0, new byte[] { 0 }, tag.UID);
					}
					return;
				case TR3_SendCommand.Inventory2:
					List<byte> uids = new List<byte>();
					if (data.Length > 0 && data[0] == 1)
					{
						foreach (Tag tag in ready)
						{
							uids.AddRange(tag.UID);
						}
					}
					byte[] count = { (byte)ready.Count };
					if (data.Length > 1 && data[1] == 1)
					{
						Send(command, 0, uids.ToArray(), count);
					}
					else
					{
						Send(command, 0, count, uids.ToArray());
					}
					return;
				case TR3_SendCommand.SimpleWrite:
					if (ready.Count == 0)
					{
						Send(command, 1);
					}
					foreach (Tag tag in ready)
					{
						int size = data[1] == 8 ? 8 : 4;
						Array.Copy(data, 2, tag.Memory, data[0] * size, data.Length - 2);
						Send(command, 0, tag.UID);
					}
					return;
			}

			// Addressed (flag 0x20) commands reach the tag of that UID, quiet or not; the others the
			// first ready tag.
			Tag target = null;
			int at = 1;
			if ((data[0] & 0x20) != 0)
			{
				target = TagsInField().FirstOrDefault(tag => tag.UID.SequenceEqual(data.Skip(1).Take(8)));
				at = 9;
			}
			else if (command == TR3_SendCommand.StayQuiet)
			{
				Send(command, 3);
				return;
			}
			else if (ready.Count > 0)
			{
				target = ready[0];
			}
			if (target == null)
			{
				Send(command, 1);
				return;
			}
			byte[] p = new ArraySegment<byte>(data, at, data.Length - at).ToArray();
			int blockSize = p.Length > 1 && p[1] == 8 ? 8 : 4;
			switch (command)
			{
				case TR3_SendCommand.StayQuiet:
					target.Quiet = true;
					Send(command, 0);
					return;
				case TR3_SendCommand.ResetToReady:
					target.Quiet = false;
					Send(command, 0);
					return;
				case TR3_SendCommand.ReadSingleBlock:
					Send(command, 0, new ArraySegment<byte>(target.Memory, p[0] * blockSize, blockSize).ToArray());
					return;
				case TR3_SendCommand.WriteSingleBlock:
					Array.Copy(p, 2, target.Memory, p[0] * blockSize, Math.Min(blockSize, p.Length - 2));
					Send(command, 0);
					return;
				case TR3_SendCommand.ReadMultipleBlocks:
					blockSize = p[2] == 8 ? 8 : 4;
					Send(command, 0, new ArraySegment<byte>(target.Memory, p[0] * blockSize, p[1] * blockSize).ToArray());
					return;
				case TR3_SendCommand.GetSystemInfo:
					Send(command, 0, target.UID, new byte[] { 0, 0, 256 / 4, 4, 0x01 });
					return;
				case TR3_SendCommand.ReadBytes:
					Send(command, 0, new ArraySegment<byte>(target.Memory, p[0] * 256 + p[1], p[2]).ToArray());
					return;
				case TR3_SendCommand.WriteBytes:
					Array.Copy(p, 2, target.Memory, p[0] * 256 + p[1], p.Length - 2);
					Send(command, 0);
					return;
			}
		}
	}
}
