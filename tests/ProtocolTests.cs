/*
 * Checks NetworkManager.ConvertString against an inline Rot47 and XOR: an outgoing request is
 * Rot47-shifted, XORed with key.bytes and Base64-encoded, while a reply is decoded from XORed text
 * without Base64. Key() initializes the engine and the encryption once per test process, then
 * reads the key file. A SerializeUtil round trip and its missing-file case follow.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The request encryption and the save helpers, through the game's own code.
[Collection("Engine")]
public class ProtocolTests
{
	static readonly object once = new object();
	/// <summary>
	/// Set under the lock once the engine and encryption are initialized, so later calls only read
	/// the key.
	/// </summary>
	static bool ready;

	static byte[] Key()
	{
		lock (once) {
			if (!ready) {
				Play.InitEngine();
				NetworkManager.InitEncryption();
				ready = true;
			}
		}
		return File.ReadAllBytes(Path.Combine(Play.Root, "Assets", "Resources", "DATA", "key.bytes"));
	}

	static string Rot47(string s)
	{
		// Only printable ASCII 33 to 126 rotates by 47 within 94; '&' (38) gives 33 + (5 + 47) %
		// 94 = 85, 'U'.
		return new string(s.Select(c => c >= 33 && c <= 126 ? (char)(33 + (c - 33 + 47) % 94) : c).ToArray());
	}

	static byte[] Xor(byte[] b, byte[] key)
	{
		// The key repeats: byte i is XORed with key[i % key.Length].
		return b.Select((x, i) => (byte)(x ^ key[i % key.Length])).ToArray();
	}

	[Fact]
	public void RequestIsRot47XorBase64()
	{
		byte[] key = Key();
		string plain = "&uid=1001&name=Tester&list=[1,2]";
		string sent = NetworkManager.ConvertString(plain, true);
		Assert.NotEqual(plain, sent);
		Assert.Equal(plain, Rot47(Encoding.UTF8.GetString(Xor(Convert.FromBase64String(sent), key))));
	}

	[Fact]
	public void ReplyEncryptedAsTheServerSendsItDecryptsBack()
	{
		byte[] key = Key();
		string json = "{\"ret\":0,\"msg\":\"ok\",\"data\":{\"gold\":52000}}";
		// The body is the XORed bytes read back as UTF-8 text, with no Base64 step.
		string body = Encoding.UTF8.GetString(Xor(Encoding.UTF8.GetBytes(Rot47(json)), key));
		Assert.Equal(json, NetworkManager.ConvertString(body, false));
	}

	public class Saved
	{
		public int Level;
		public string Name;
		public int[] Cards;
	}

	[Fact]
	public void SerializeUtilRoundTrip()
	{
		string path = Path.Combine(Play.NewDataDir(), "saved.xml");
		Assert.True(SerializeUtil.SerializeObj(new Saved { Level = 10, Name = "Tester", Cards = new[] { 1001, 1005 } }, path));
		Saved back = SerializeUtil.DeSerializeObj<Saved>(path);
		Assert.Equal(10, back.Level);
		Assert.Equal("Tester", back.Name);
		Assert.Equal(new[] { 1001, 1005 }, back.Cards);
		// A missing file yields null.
		Assert.Null(SerializeUtil.DeSerializeObj<Saved>(path + ".missing"));
	}
}
