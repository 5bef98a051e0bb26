/*
 * Saves, loads and deletes one battle snapshot file, bat.sv, in the persistent data folder. The
 * snapshot is the JSON of a BatSvData, XORed byte by byte with the repeating DBManager.CRYPT_KEYS.
 * Applying the same XOR again restores the bytes, so saving and loading share one loop. The
 * private Write/Read helpers define a field-by-field binary layout in which each reader must
 * consume exactly what its writer produced.
 */
using UnityEngine;
using System.Text;
using System;
using System.IO;
using LitJson;

public class CSSaver
{
	public static void SaveBatInfoBase (BatSvData sdata)
	{
		// FileMode.Create truncates any earlier snapshot, so only the latest save survives.
		FileInfo finfo = new FileInfo (string.Format ("{0}/bat.sv", Application.persistentDataPath));
		using (BinaryWriter bw = new BinaryWriter (finfo.Open (FileMode.Create))) {
			//写入json数据
			byte[] bytes = Encoding.UTF8.GetBytes (JsonMapper.ToJson (sdata));
			//对数据做异或
			for (int i=0; i<bytes.Length; i++) {
				// The key repeats by index modulo its length: with a 16-byte key, byte 17 uses key
				// byte 1.
				bytes [i] ^= DBManager.CRYPT_KEYS [i % DBManager.CRYPT_KEYS.Length];
			}
			bw.Write (bytes);
		}
	}

	public static BatSvData LoadBatInfoBase ()
	{
		BatSvData sdata = null;
		FileInfo finfo = new FileInfo (string.Format ("{0}/bat.sv", Application.persistentDataPath));
		// A missing file returns null without logging.
		if (finfo.Exists) {
			try {
				using (BinaryReader br = new BinaryReader (finfo.OpenRead ())) {
					// Reads the whole stream at once; the int cast assumes the file fits in an int
					// length.
					byte[] bytes = br.ReadBytes ((int)br.BaseStream.Length);
					//对数据进行异或
					for (int i=0; i<bytes.Length; i++) {
						bytes [i] ^= DBManager.CRYPT_KEYS [i % DBManager.CRYPT_KEYS.Length];
					}
					string jsonstr = Encoding.UTF8.GetString (bytes);
					sdata = JsonMapper.ToObject<BatSvData> (jsonstr);
				}
			} catch (Exception e) {
                sdata = null;
				Debug.LogWarning (e.Message);
				Debug.LogWarning (e.StackTrace);
			}
		}
		
		return sdata;
	}

	public static void ClearBatInfo ()
	{
		FileInfo finfo = new FileInfo (string.Format ("{0}/bat.sv", Application.persistentDataPath));
		if (finfo.Exists)
			finfo.Delete ();
	}
	
	//序列化及反序列化BatUserInfo的方法
	private static bool WriteBatUserInfo (BinaryWriter bw, BatUserInfo info)
	{
		// Layout: name, level, id, icon id and win rate, then per unit slot a bool presence flag
		// followed by seven ints only when present, then the same flag scheme for treasures.
		if (bw != null && bw.BaseStream.CanWrite) {
			bw.Write (info.UsrName);
			bw.Write (info.UsrLv);
			bw.Write (info.UsrId);
			bw.Write (info.UsrIconId);
			bw.Write (info.PvpWinRate);
			// Null slots are written as a single false so the reader keeps slot positions.
			foreach (BatUserInfo.UnitInfo ui in info.BatUnits) {
				bw.Write (ui != null);
				if (ui != null) {
					bw.Write (ui.BaseId);
					bw.Write (ui.Lv);
					bw.Write (ui.Hp);
					bw.Write (ui.HpCorrect);
					bw.Write (ui.Power);
					bw.Write (ui.PowerCorrect);
					bw.Write ((int)ui.UType);
				}
			}
			foreach (BatUserInfo.TreasureInfo ui in info.Treasures) {
				bw.Write (ui != null);
				if (ui != null) {
					bw.Write (ui.BaseId);
					bw.Write (ui.Lv);
				}
			}
			return true;
		}
		return false;
	}
	
	private static bool ReadBatUserInfo (BinaryReader br, out BatUserInfo info)
	{
		if (br != null && br.BaseStream.CanRead) {
			// The argument order must match the write order above, since C# evaluates these reads
			// left to right.
			info = new BatUserInfo (br.ReadString (), br.ReadInt32 (), br.ReadInt32 (), br.ReadInt32 (), br.ReadSingle ());
			// The loop length comes from the arrays the BatUserInfo constructor allocates, which
			// must have the same lengths as when written.
			for (int i=0; i<info.BatUnits.Length; i++) {
				if (br.ReadBoolean ()) {
					info.BatUnits [i] = new BatUserInfo.UnitInfo (br.ReadInt32 (), br.ReadInt32 (), br.ReadInt32 (), 
						br.ReadInt32 (), br.ReadInt32 (), br.ReadInt32 (), (UnitType)br.ReadInt32 ());
				}
			}
			for (int i=0; i<info.Treasures.Length; i++) {
				if (br.ReadBoolean ()) {
					info.Treasures [i] = new BatUserInfo.TreasureInfo (br.ReadInt32 (), br.ReadInt32 ());
				}
			}
			return true;
		}
		info = null;
		return false;
	}
	
	//序列化及反序列化物品的方法
	private static bool WriteItemInfo (BinaryWriter bw, DropItem item)
	{
		// Every item is five ints, whatever its type, so records have a fixed size of 20 bytes.
		if (bw != null && bw.BaseStream.CanWrite) {
			bw.Write ((int)item.ItemType);
			bw.Write (item.BaseId);
			bw.Write (item.Id);
			bw.Write (item.Num);
            bw.Write(item.Level);
			return true;
		}
		return false;
	}
	
	private static bool ReadItemInfo (BinaryReader br, out DropItem item)
	{
		if (br != null && br.BaseStream.CanRead) {
			// All five ints are read before the switch so the stream stays aligned even for types
			// that ignore some of them.
			DropType dtype = (DropType)br.ReadInt32 ();
            int baseId = br.ReadInt32();
            int id = br.ReadInt32();
            int num = br.ReadInt32();
            int level = br.ReadInt32();

			switch (dtype) {
			case DropType.GOLD:
			case DropType.REPUTATION:
			case DropType.ENERGY:
			case DropType.PVP_TOKEN:
            case DropType.CRYSTAL:
                // Currency-like drops use the amount for both constructor arguments; baseId, id
                // and level are dropped.
                item = new DropItem(dtype, num, num);
                break;

			case DropType.UNIT_CARD:
			case DropType.EQUIP_CARD:
			case DropType.MATERIAL_CARD:
			case DropType.TREASURE_CARD:
                // Cards keep base id and level, losing the count.
                item = new DropItem(dtype, baseId, level);
                break;
			
			case DropType.CARD_FRAGMENT:
			case DropType.PROPERTY_ITEM:
                // Fragments and property items keep base id and count.
                item = new DropItem(dtype, baseId, num);
                break;
			
			// An unknown type still consumed its 20 bytes, so the next record can be read.
			default:
				item = null;
				return false;
			}

            return true;
		}
		item = null;
		return false;
	}
}
