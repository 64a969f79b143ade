// Stand-in for the maker's RF_CommonLib.FileAccessor: saves an object to an XML file and loads it back.
using System;
using System.IO;
using System.Xml.Serialization;

namespace RF_CommonLib.FileAccessor
{
	/// <summary>
	/// オブジェクトを XML ファイルに保存し、読み込むクラスです。
	/// </summary>
	public static class XmlFileAccessor
	{
		/// <summary>
		/// オブジェクトを XML ファイルに保存します。
		/// </summary>
		public static void Save(string path, object data)
		{
			using (StreamWriter writer = new StreamWriter(path))
			{
				new XmlSerializer(data.GetType()).Serialize(writer, data);
			}
		}

		/// <summary>
		/// XML ファイルからオブジェクトを読み込みます。ファイルが無い場合は null を返します。
		/// </summary>
		public static object Load(string path, Type type)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			using (StreamReader reader = new StreamReader(path))
			{
				return new XmlSerializer(type).Deserialize(reader);
			}
		}
	}
}
