/*
 * Writes an object to a file as indented UTF-8 XML with XmlSerializer, and reads one back from a
 * file path or a byte buffer. The public methods catch every exception, report failure as false or
 * null, and close their stream in a finally block.
 */
using System.Xml.Serialization;
using System.IO;

public class SerializeUtil
{
	/// <summary>
	/// オブジェクトをファイルにシリアライズ
	/// </summary>
	public static bool SerializeObj<T>(T obj, string fullpath) where T : class
	{
		Stream fStream = null;
		try
		{
			// FileMode.Create replaces any existing file at fullpath.
			fStream = File.Open(fullpath, FileMode.Create);
			XMLSerialize(fStream, obj);
			return true;
		}
		catch (System.Exception ) {
			return false;
		}
		finally
		{
			if (fStream != null) fStream.Close();
		}
	}

	/// <summary>
	/// 逆連載OBJECT
	/// </summary>
	public static T DeSerializeObj<T>(string fullpath)
		where T : class
	{
		FileStream fStream = null;
		try
		{
			fStream = File.OpenRead(fullpath);
			return XMLDeserialize<T>(fStream);
		}
		catch (System.Exception )
		{
			// A missing file and malformed XML both end here, so null does not say which one
			// failed.
			return null;
		}
		finally
		{
			if (fStream != null) fStream.Close();
		}
	}

	public static T DeSerializeObj<T>(byte[] buffer)
		where T : class
	{
		MemoryStream stream = null;
		try
		{
			stream = new MemoryStream(buffer);
			return XMLDeserialize<T>(stream);
		}
		catch (System.Exception )
		{
			return null;
		}
		finally
		{
			if (stream != null) stream.Close();
		}
	}

	private static void XMLSerialize(Stream stream, object obj)
	{
		XmlSerializer ser = new XmlSerializer(obj.GetType());
		System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();

		// 设置编码格式
		settings.Encoding = System.Text.Encoding.UTF8;

		// 设置自动换行
		settings.Indent = true;

		System.Xml.XmlWriter xwriter = System.Xml.XmlWriter.Create(stream, settings);

		ser.Serialize(xwriter, obj);
	}

	private static T XMLDeserialize<T>(Stream stream) where T : class
	{
		XmlSerializer ser = new XmlSerializer(typeof(T));
		System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
		// DTDs are refused and no resolver is set, so a document carrying a DTD throws and the
		// public callers return null.
		settings.ProhibitDtd = true;
		settings.XmlResolver = null;
		System.Xml.XmlReader xreader = System.Xml.XmlReader.Create(stream, settings);
		return ser.Deserialize(xreader) as T;
	}
}
