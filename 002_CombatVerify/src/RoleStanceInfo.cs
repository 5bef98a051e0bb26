/*
 * A lazily created singleton that holds three formations, each an array of six portrait
 * GameObjects indexed by slot 0..5. Formation indices 1, 2 and 3 pick portraits, portraits2 and
 * portraits3; any other index falls back to the first array. The editing index is set by
 * InitPortraits, and the default index is stored in PlayerController. Formations are read back as
 * unit-id arrays through each portrait's PortraitEventHandler, with 0 marking an empty slot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RoleStanceInfo
{
	/// <summary>
	/// Half-width of each slot's square drop area in PortraitEventHandler.
	/// </summary>
	public const int Distance = 80;

	/// <summary>
	/// The array sizes and most loops below use a literal 6 that matches this.
	/// </summary>
	public const int RoleNum = 6;

	/// <summary>
	/// The z value given to placed portraits.
	/// </summary>
	public const int portraitDepth = -20;

	private static RoleStanceInfo instance;

	private GameObject[] portraits = new GameObject[6];

	public GameObject[] portraits2 = new GameObject[6];

	public GameObject[] portraits3 = new GameObject[6];

	private int editingFmtIndex;

	/// <summary>
	/// Local x,y for the six editor slots: two rows of three, 182 apart across and 135 apart down.
	/// </summary>
	public static int[,] combatSetPos = new int[,]
	{
		{
			0,
			0
		},
		{
			182,
			0
		},
		{
			364,
			0
		},
		{
			0,
			-135
		},
		{
			182,
			-135
		},
		{
			364,
			-135
		}
	};

	/// <summary>
	/// Six x,y pairs per side, indexed by slot like combatSetPos.
	/// </summary>
	public static int[,] combatPlayerPos = new int[,]
	{
		{
			-240,
			60
		},
		{
			-130,
			-15
		},
		{
			-17,
			-95
		},
		{
			-370,
			3
		},
		{
			-256,
			-75
		},
		{
			-144,
			-152
		}
	};

	public static int[,] combatEnemyPos = new int[,]
	{
		{
			19,
			173
		},
		{
			129,
			98
		},
		{
			242,
			21
		},
		{
			144,
			231
		},
		{
			252,
			155
		},
		{
			369,
			80
		}
	};

	public int EditingFmtIndex
	{
		get
		{
			return this.editingFmtIndex;
		}
		set
		{
			this.editingFmtIndex = value;
		}
	}

	public int DefaultFmtIndex
	{
		get
		{
			return PlayerController.Instance.DefaultFmtIndex;
		}
		set
		{
			PlayerController.Instance.DefaultFmtIndex = value;
		}
	}

	/// <summary>
	/// Only 2 and 3 select the other arrays, so 0, 1 and any other value all edit the first
	/// formation.
	/// </summary>
	public GameObject[] EditingPortaits
	{
		get
		{
			if (this.editingFmtIndex == 1)
			{
				return this.portraits;
			}
			if (this.editingFmtIndex == 2)
			{
				return this.portraits2;
			}
			if (this.editingFmtIndex == 3)
			{
				return this.portraits3;
			}
			return this.portraits;
		}
	}

	/// <summary>
	/// Base ids of occupied slots, in slot order with empty slots skipped. Each portrait needs a
	/// CardIcon component.
	/// </summary>
	public List<int> CurEditingFmtCardBaseIds
	{
		get
		{
			List<int> list = new List<int>();
			GameObject[] array = this.EditingPortaits;
			for (int i = 0; i < array.Length; i++)
			{
				GameObject gameObject = array[i];
				if (gameObject != null)
				{
					CardIcon component = gameObject.GetComponent<CardIcon>();
					list.Add(component.BaseId);
				}
			}
			return list;
		}
	}

	public GameObject[] DefaultPortaits
	{
		get
		{
			if (this.DefaultFmtIndex == 1)
			{
				return this.portraits;
			}
			if (this.DefaultFmtIndex == 2)
			{
				return this.portraits2;
			}
			if (this.DefaultFmtIndex == 3)
			{
				return this.portraits3;
			}
			return this.portraits;
		}
	}

	/// <summary>
	/// The unit id for each slot of the default formation, with 0 where the slot is empty.
	/// </summary>
	public int[] DefaultFormation
	{
		get
		{
			int[] result = new int[6];
			for (int i = 0; i < 6; i++)
			{
				if (!(this.DefaultPortaits[i] == null))
				{
					result[i] = this.DefaultPortaits[i].GetComponent<PortraitEventHandler>().unitID;
				}
			}
			return result;
		}
	}

	public RoleStanceInfo()
	{
		// Reads PlayerController, so PlayerController.Instance must be ready before the first
		// Instance() call.
		this.editingFmtIndex = this.DefaultFmtIndex;
	}

	public static RoleStanceInfo Instance()
	{
		if (RoleStanceInfo.instance == null)
		{
			RoleStanceInfo.instance = new RoleStanceInfo();
		}
		return RoleStanceInfo.instance;
	}

	public void Destroy()
	{
		for (int i = 0; i < this.portraits.Length; i++)
		{
			UnityEngine.Object.Destroy(this.portraits[i]);
			this.portraits[i] = null;
		}
		for (int j = 0; j < this.portraits2.Length; j++)
		{
			UnityEngine.Object.Destroy(this.portraits2[j]);
			this.portraits2[j] = null;
		}
		for (int k = 0; k < this.portraits3.Length; k++)
		{
			UnityEngine.Object.Destroy(this.portraits3[k]);
			this.portraits3[k] = null;
		}
	}

	public GameObject[] GetPortaits(int index)
	{
		if (index == 1)
		{
			return this.portraits;
		}
		if (index == 2)
		{
			return this.portraits2;
		}
		if (index == 3)
		{
			return this.portraits3;
		}
		return this.portraits;
	}

	/// <summary>
	/// Returns distinct nonzero unit ids. The default formation's ids come first in slot order,
	/// then those of the other formations in the order 1, 2, 3. For example, a default of 2 holding
	/// [5,0,7] and formation 1 holding [7,9] gives 5, 7, 9. If the default index is outside 1..3,
	/// no formation is skipped, and repeats are still dropped.
	/// </summary>
	public List<int> GetFmtIds()
	{
		List<int> list = new List<int>();
		int[] array = RoleStanceInfo.Instance().GetFormation(this.DefaultFmtIndex);
		int[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			int num = array2[i];
			if (num != 0 && !list.Contains(num))
			{
				list.Add(num);
			}
		}
		// j + 1 maps the loop counter to formation indices 1..3.
		for (int j = 0; j < 3; j++)
		{
			if (j != this.DefaultFmtIndex - 1)
			{
				array = RoleStanceInfo.Instance().GetFormation(j + 1);
				int[] array3 = array;
				for (int k = 0; k < array3.Length; k++)
				{
					int num2 = array3[k];
					if (num2 != 0 && !list.Contains(num2))
					{
						list.Add(num2);
					}
				}
			}
		}
		return list;
	}

	public int[] GetFormation(int index)
	{
		int[] array = new int[6];
		for (int i = 0; i < 6; i++)
		{
			if (!(this.GetPortaits(index)[i] == null))
			{
				array[i] = this.GetPortaits(index)[i].GetComponent<PortraitEventHandler>().unitID;
			}
		}
		return array;
	}

	/// <summary>
	/// Counts the occupied slots of the formation at index.
	/// </summary>
	public int GetNumber(int index)
	{
		int num = 0;
		for (int i = 0; i < 6; i++)
		{
			if (this.GetPortaits(index)[i] != null)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// True as soon as any default slot holds a positive unit id.
	/// </summary>
	public bool CanEnterBattle()
	{
		bool result = false;
		int[] defaultFormation = RoleStanceInfo.Instance().DefaultFormation;
		int[] array = defaultFormation;
		for (int i = 0; i < array.Length; i++)
		{
			int num = array[i];
			if (num > 0)
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Destroys the default formation's portraits, then builds a new one for each non-null entry of
	/// array. array must have at least six entries.
	/// </summary>
	public void SetDefaultPortraits(UnitModel[] array)
	{
		for (int i = 0; i < 6; i++)
		{
			if (this.DefaultPortaits[i] != null)
			{
				UnityEngine.Object.Destroy(this.DefaultPortaits[i]);
				this.DefaultPortaits[i] = null;
			}
		}
		for (int j = 0; j < 6; j++)
		{
			if (array[j] != null)
			{
				this.DefaultPortaits[j] = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_CombatSet);
				// Each portrait is created inactive, with a PortraitEventHandler carrying its unit
				// id and slot.
				NGUITools.SetActive(this.DefaultPortaits[j], false);
				this.DefaultPortaits[j].AddComponent<PortraitEventHandler>();
				this.DefaultPortaits[j].GetComponent<PortraitEventHandler>().unitID = array[j].UnitId;
				this.DefaultPortaits[j].GetComponent<PortraitEventHandler>().posID = j;
				CardIcon component = RoleStanceInfo.Instance().DefaultPortaits[j].GetComponent<CardIcon>();
				component.Init(array[j]);
				component.timeId = array[j].UnitId;
				component.BaseId = array[j].BaseCardId;
			}
		}
	}

	public void InitPortraits(int index, UnitModel[] array)
	{
		// This is set first so that EditingPortaits resolves to the target formation before it is
		// cleared and refilled.
		this.EditingFmtIndex = index;
		for (int i = 0; i < 6; i++)
		{
			if (this.EditingPortaits[i] != null)
			{
				UnityEngine.Object.Destroy(this.EditingPortaits[i]);
				this.EditingPortaits[i] = null;
			}
		}
		for (int j = 0; j < 6; j++)
		{
			if (array[j] != null)
			{
				this.EditingPortaits[j] = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.CardIcon_CombatSet);
				NGUITools.SetActive(this.EditingPortaits[j], false);
				this.EditingPortaits[j].AddComponent<PortraitEventHandler>();
				this.EditingPortaits[j].GetComponent<PortraitEventHandler>().unitID = array[j].UnitId;
				this.EditingPortaits[j].GetComponent<PortraitEventHandler>().posID = j;
				CardIcon component = RoleStanceInfo.Instance().EditingPortaits[j].GetComponent<CardIcon>();
				component.Init(array[j]);
				component.timeId = array[j].UnitId;
				component.BaseId = array[j].BaseCardId;
			}
		}
	}

	/// <summary>
	/// formation[i] is a 1-based slot number from the current array, and 0 or less empties the
	/// slot. The new order is built in a separate array so that sources are not overwritten
	/// mid-copy. For example, [2,1,0,4,5,6] swaps slots 0 and 1 and empties slot 2.
	/// </summary>
	public void SetFormation(int index, int[] formation)
	{
		GameObject[] portaits = this.GetPortaits(index);
		GameObject[] array = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			if (formation[i] > 0)
			{
				array[i] = portaits[formation[i] - 1];
			}
			else
			{
				array[i] = null;
			}
		}
		for (int j = 0; j < 6; j++)
		{
			if (array[j] != null)
			{
				portaits[j] = array[j];
			}
			else
			{
				portaits[j] = null;
			}
		}
	}

	/// <summary>
	/// Logs each default portrait's posID, or "null" for an empty slot.
	/// </summary>
	public void LogDefaultInfo()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(this.DefaultFmtIndex + ": ");
		for (int i = 0; i < 6; i++)
		{
			if (RoleStanceInfo.Instance().DefaultPortaits[i] != null)
			{
				stringBuilder.Append(RoleStanceInfo.Instance().DefaultPortaits[i].GetComponent<PortraitEventHandler>().posID);
			}
			else
			{
				stringBuilder.Append("null");
			}
			stringBuilder.Append(" ");
		}
		UnityEngine.Debug.Log("default:" + stringBuilder);
	}

	public void LogEditingInfo()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(this.EditingFmtIndex + ": ");
		for (int i = 0; i < 6; i++)
		{
			if (RoleStanceInfo.Instance().EditingPortaits[i] != null)
			{
				stringBuilder.Append(RoleStanceInfo.Instance().EditingPortaits[i].GetComponent<PortraitEventHandler>().posID);
			}
			else
			{
				stringBuilder.Append("null");
			}
			stringBuilder.Append(" ");
		}
		UnityEngine.Debug.Log("editing:" + stringBuilder);
	}
}
