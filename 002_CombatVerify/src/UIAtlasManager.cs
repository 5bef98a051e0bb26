/*
 * A singleton that maps atlas ids to Resources paths. On first request it loads an atlas,
 * instantiates it under UIInfo's atlasNode, deactivates it and caches it. SetIconSprite picks an
 * atlas from numeric id ranges and uses the id itself as the sprite name. The drop-item, tab and
 * scene helpers all work through GetAtlas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class UIAtlasManager
{
	public enum ATLAS
	{
		UNIT1,
		UNIT2,
		EQUIP,
		MATERIAL,
		PROP,
		TAB,
		TAB_EXT,
		Scene1,
		Scene2
	}

	/// <summary>
	/// Small icon ids. SetDropItemIconSprite passes 10, 11, 12 and 14, and since id / 10 == 1 they
	/// resolve to the MATERIAL atlas. BUY_GOLD (20) would resolve to EQUIP through the id / 10 == 2
	/// test.
	/// </summary>
	public const int NUM_GLOD = 10;

	public const int NUM_REPUTATION = 11;

	public const int NUM_TICKET = 12;

	public const int NUM_CRYSTAL = 13;

	public const int NUM_ENERGY = 14;

	public const int NUM_LOCK = 15;

	public const int NUM_ADD = 16;

	public const int NUM_ACTIONPIONT = 17;

	public const int NUM_PRESTIGE = 18;

	public const int BUY_GOLD = 20;

	private static UIAtlasManager instance;

	/// <summary>
	/// Resource paths per atlas; _providers caches the instantiated objects.
	/// </summary>
	private Dictionary<UIAtlasManager.ATLAS, string> _atlases = new Dictionary<UIAtlasManager.ATLAS, string>();

	private Dictionary<UIAtlasManager.ATLAS, GameObject> _providers = new Dictionary<UIAtlasManager.ATLAS, GameObject>();

	public UIAtlasManager()
	{
		this._atlases.Add(UIAtlasManager.ATLAS.UNIT1, "GUI2.0/Prefabs/Atlases/atlas_unit_1");
		this._atlases.Add(UIAtlasManager.ATLAS.UNIT2, "GUI2.0/Prefabs/Atlases/atlas_unit_2");
		this._atlases.Add(UIAtlasManager.ATLAS.EQUIP, "GUI2.0/Prefabs/Atlases/atlas_Equipment");
		this._atlases.Add(UIAtlasManager.ATLAS.MATERIAL, "GUI2.0/Prefabs/Atlases/atlas_Material");
		this._atlases.Add(UIAtlasManager.ATLAS.PROP, "GUI2.0/Prefabs/Atlases/atlas_Property");
		this._atlases.Add(UIAtlasManager.ATLAS.TAB, "GUI2.0/Atlases/Tab/atlas_tab");
		this._atlases.Add(UIAtlasManager.ATLAS.TAB_EXT, "GUI2.0/Atlases/Tab/atlas_tab_ext");
		this._atlases.Add(UIAtlasManager.ATLAS.Scene1, "GUI2.0/Prefabs/Atlases/atlas_Scene");
		this._atlases.Add(UIAtlasManager.ATLAS.Scene2, "GUI2.0/Prefabs/Atlases/atlas_Scene2");
	}

	public static UIAtlasManager Instance()
	{
		if (UIAtlasManager.instance == null)
		{
			UIAtlasManager.instance = new UIAtlasManager();
		}
		return UIAtlasManager.instance;
	}

	public GameObject GetAtlas(UIAtlasManager.ATLAS id)
	{
		// A cached instance is returned, so each atlas is instantiated at most once.
		if (this._providers.ContainsKey(id))
		{
			return this._providers[id];
		}
		if (this._atlases.ContainsKey(id))
		{
			UnityEngine.Object @object = UnityEngine.Resources.Load(this._atlases[id]);
			if (@object != null)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(@object) as GameObject;
				gameObject.transform.parent = UIInfo.Instance().atlasNode.transform;
				NGUITools.SetActive(gameObject, false);
				// The ContainsKey check above ensures Add never meets a duplicate key. The indexer
				// then stores the same value again.
				this._providers.Add(id, gameObject);
				this._providers[id] = gameObject;
				return gameObject;
			}
			// A failed load is not cached, so later calls try Resources.Load again.
			return null;
		}
		else
		{
			return null;
		}
	}

	public void SetIconSprite(UISprite sprite, int baseId)
	{
		UIAtlasManager.ATLAS aTLAS;
		// Tests run top down with integer division. 10150 gives UNIT2; 23001 gives EQUIP (23001 /
		// 10000 == 2); 15 gives MATERIAL; 70005 gives PROP. 10300 matches nothing (10300 / 10000
		// == 1) and falls to the warning branch.
		if (10001 <= baseId && baseId <= 10100)
		{
			aTLAS = UIAtlasManager.ATLAS.UNIT1;
		}
		else if (10101 <= baseId && baseId <= 10208)
		{
			aTLAS = UIAtlasManager.ATLAS.UNIT2;
		}
		else if (baseId / 10000 == 2)
		{
			aTLAS = UIAtlasManager.ATLAS.EQUIP;
		}
		else if (baseId / 10000 == 4)
		{
			aTLAS = UIAtlasManager.ATLAS.MATERIAL;
		}
		else if (baseId / 10 == 1)
		{
			aTLAS = UIAtlasManager.ATLAS.MATERIAL;
		}
		else if (baseId == 0)
		{
			aTLAS = UIAtlasManager.ATLAS.UNIT2;
		}
		else if (baseId == 1)
		{
			aTLAS = UIAtlasManager.ATLAS.UNIT2;
		}
		else if (baseId / 10000 == 7)
		{
			aTLAS = UIAtlasManager.ATLAS.PROP;
		}
		else if (baseId / 10 == 2)
		{
			aTLAS = UIAtlasManager.ATLAS.EQUIP;
		}
		else
		{
			// Unmatched ids fall back to UNIT1 and log a warning, and the id is still used as the
			// sprite name.
			aTLAS = UIAtlasManager.ATLAS.UNIT1;
			UnityEngine.Debug.LogWarning("exception:" + baseId);
		}
		GameObject atlas = UIAtlasManager.Instance().GetAtlas(aTLAS);
		// If the atlas cannot be loaded, the sprite is left unchanged.
		if (atlas != null)
		{
			sprite.atlas = atlas.GetComponent<UIAtlas>();
			sprite.spriteName = baseId.ToString();
			sprite.MakePixelPerfect();
		}
	}

	public void SetDropItemIconSprite(UISprite sprite, DropItem dropItem)
	{
		// Drop types not listed here leave the sprite unchanged.
		switch (dropItem.ItemType)
		{
		case DropType.GOLD:
			UIAtlasManager.Instance().SetIconSprite(sprite, 10);
			break;
		case DropType.PVP_TOKEN:
			UIAtlasManager.Instance().SetIconSprite(sprite, 12);
			break;
		case DropType.ENERGY:
			UIAtlasManager.Instance().SetIconSprite(sprite, 14);
			break;
		case DropType.REPUTATION:
			UIAtlasManager.Instance().SetIconSprite(sprite, 11);
			break;
		case DropType.UNIT_CARD:
		case DropType.EQUIP_CARD:
		case DropType.MATERIAL_CARD:
			UIAtlasManager.Instance().SetIconSprite(sprite, dropItem.BaseId);
			break;
		}
	}

	public void TabHighlighting(UISprite sprite, bool isHighlight)
	{
		// Only the atlas is swapped; the sprite name stays as it was.
		if (isHighlight)
		{
			UIAtlasManager.ATLAS id = UIAtlasManager.ATLAS.TAB_EXT;
			GameObject atlas = UIAtlasManager.Instance().GetAtlas(id);
			sprite.atlas = atlas.GetComponent<UIAtlas>();
		}
		else
		{
			UIAtlasManager.ATLAS id2 = UIAtlasManager.ATLAS.TAB;
			GameObject atlas2 = UIAtlasManager.Instance().GetAtlas(id2);
			sprite.atlas = atlas2.GetComponent<UIAtlas>();
		}
	}

	public void SetSceneSprite(UISprite sprite, int sceneId)
	{
		UIAtlasManager.ATLAS id;
		// Scene ids 1..12 use Scene1; 0, negative ids and ids above 12 use Scene2. The sprite size
		// is not reset here.
		if (sceneId <= 12 && sceneId > 0)
		{
			id = UIAtlasManager.ATLAS.Scene1;
		}
		else
		{
			id = UIAtlasManager.ATLAS.Scene2;
		}
		GameObject atlas = UIAtlasManager.Instance().GetAtlas(id);
		sprite.atlas = atlas.GetComponent<UIAtlas>();
		sprite.spriteName = sceneId.ToString();
	}
}
