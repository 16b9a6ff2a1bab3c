/*
 * Holds one player's progress: per-level flags for finished levels, found toys and found secrets,
 * plus fixed slots that name used items. An empty string marks a free slot. Progress is stored
 * either through .NET serialization or as one key per value under a "P<index>_" prefix. Game
 * events set flags by world and level, and query methods turn the flags into counts and integer
 * percentages.
 */
using UnityEngine;

using System.Runtime.Serialization;

[System.Serializable]
public class Profile: ISerializable
{
	//
	// Members
	//
	private bool		m_Created = false;
	/// <summary>
	/// Toy and secret flags are sized by LEVEL_COUNT, one per level; TOY_COUNT and SECRET_COUNT are
	/// used only as percentage denominators.
	/// </summary>
	private bool[]		m_LevelsFinished = new bool[LEVEL_COUNT];
	private bool[]		m_ToysFound = new bool[LEVEL_COUNT];
	private bool[]		m_SecretsFound = new bool[LEVEL_COUNT];
	private string[]	m_ItemsUsed = new string[ITEM_COUNT];

	/// <summary>
	/// Array sizes and loop bounds read these counts at run time, so the loops below assume the
	/// arrays are at least LEVEL_COUNT and ITEM_COUNT long.
	/// </summary>
	public static int	LEVEL_COUNT = 20;
	public static int	TOY_COUNT = 16;
	public static int	SECRET_COUNT = 16;
	public static int   LEVELS_PER_WORLD = 5;
	public static int   WORLD_COUNT = 4;
	public static int	ITEM_COUNT = 17;

	//
	// Constructors
	//
	public Profile()
	{
		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			m_LevelsFinished[i] = false;
			m_ToysFound[i] = false;
			m_SecretsFound[i] = false;
		}

		for (int i = 0 ; i < ITEM_COUNT ; ++i)
		{
			m_ItemsUsed[i] = string.Empty;
		}
	}

	public Profile(SerializationInfo info, StreamingContext ctxt)
	{
		m_Created = (bool)info.GetValue("m_Created", typeof(bool));
		// The arrays come back with whatever length was serialized and are not resized to the
		// current counts.
		m_LevelsFinished	= (bool[])info.GetValue("m_LevelsFinished", typeof(bool[]));
		m_ToysFound = (bool[])info.GetValue("m_ToysFound", typeof(bool[]));
		m_SecretsFound = (bool[])info.GetValue("m_SecretsFound", typeof(bool[]));
		m_ItemsUsed = (string[])info.GetValue("m_ItemsUsed", typeof(string[]));
	}

	//
	// ISerializable implementation
	//
	public void GetObjectData( SerializationInfo info, StreamingContext ctxt )
	{
		info.AddValue("m_Created", m_Created);
		info.AddValue("m_LevelsFinished", m_LevelsFinished);
		info.AddValue("m_ToysFound", m_ToysFound);
		info.AddValue("m_SecretsFound", m_SecretsFound);
		info.AddValue("m_ItemsUsed", m_ItemsUsed);
	}

	//
	// Methods
	//

	// Save/load methods
	public void MPSaveProfile(int index)
	{
		// Keys look like "P0_Level1Finished" or "P0_Item3Used": the profile index, then a
		// one-based element number.
		string profileStr = "P" + index + "_";

		// save created bool
		MPPlayerPrefs.SetBool(profileStr + "Created", m_Created);

		// save levels, toys, secrets
		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			MPPlayerPrefs.SetBool(profileStr + "Level" + (i + 1) + "Finished", m_LevelsFinished[i]);
			MPPlayerPrefs.SetBool(profileStr + "Toy" + (i + 1) + "Found", m_ToysFound[i]);
			MPPlayerPrefs.SetBool(profileStr + "Secret" + (i + 1) + "Found", m_SecretsFound[i]);
		}

		// save items used
		for (int i = 0 ; i < ITEM_COUNT ; ++i)
		{
			MPPlayerPrefs.SetString(profileStr + "Item" + (i + 1) + "Used", m_ItemsUsed[i]);
		}
	}

	public void MPLoadProfile(int index)
	{
		string profileStr = "P" + index + "_";

		// create bool
		m_Created = MPPlayerPrefs.GetBool(profileStr + "Created", false);

		// levels, toy & secrets
		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			m_LevelsFinished[i] = MPPlayerPrefs.GetBool(profileStr + "Level" + (i + 1) + "Finished", false);
			m_ToysFound[i] = MPPlayerPrefs.GetBool(profileStr + "Toy" + (i + 1) + "Found", false);
			m_SecretsFound[i] = MPPlayerPrefs.GetBool(profileStr + "Secret" + (i + 1) + "Found", false);
		}

		// items used
		for (int i = 0 ; i < ITEM_COUNT ; ++i)
		{
			m_ItemsUsed[i] = MPPlayerPrefs.GetString(profileStr + "Item" + (i + 1) + "Used", string.Empty);
		}
	}

	public void OnFinishedLevel(int world, int level)
	{
		// World and level are one-based here: world 2, level 3 gives (1 * 5) + 3 - 1 = 7.
		int index = (world - 1) * LEVELS_PER_WORLD + level - 1;
		m_LevelsFinished[index] = true;
	}

	public int OnToyFound(int world, int level)
	{
		int index = (world - 1) * LEVELS_PER_WORLD + level - 1;
		m_ToysFound[index] = true;	
		// Returns the one-based toy number, while OnSecretFound returns the zero-based index.
		return index + 1;
	}

    public int GetNbToysFound()
    {
        int count = 0;
        int i = 0;

        while (i < LEVEL_COUNT)
            count += (m_ToysFound[i++] ? 1 : 0);

        return count;
    }

	public int OnSecretFound(int world, int level)
	{
		int index = (world - 1) * LEVELS_PER_WORLD + level - 1;
		m_SecretsFound[index] = true;
		return index;
	}

	public int GetNbSecretFoundForWorld(int world)
	{
		// For world 2 this counts secret flags 5 through 9.
		int index = (world - 1) * LEVELS_PER_WORLD;
		int count = 0;

		for (int i = 0 ; i < LEVELS_PER_WORLD ; ++i)
		{
			count += (m_SecretsFound[index + i] ? 1 : 0);
		}

		return count;
	}

    public int GetNbSecretFound()
    {
        int count = 0;
        int i = 0;

        while (i < LEVEL_COUNT)
            count += (m_SecretsFound[i++] ? 1 : 0);

        return count;
    }

	public void OnFoundItem(string item)
	{
		// first check if we already found the item
		bool alreadyFoundItem = false;

		// A name already in a slot is ignored, and if no empty slot is left the name is not
		// stored.
		for (int i = 0 ; i < ITEM_COUNT ; ++i)
		{
			if (m_ItemsUsed[i] == item)
			{
				alreadyFoundItem = true;
				break;
			}
		}

		if (!alreadyFoundItem)	// if we haven't, add it to the array
		{
			for (int i = 0 ; i < ITEM_COUNT ; ++i)
			{
				if (m_ItemsUsed[i] == string.Empty)	// when we encounter the first empty element, put the item there and break out of the loop
				{
					m_ItemsUsed[i] = item;
					break;
				}
			}
		}
	}

	public void Create()
	{
		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			m_LevelsFinished[i] = false;
			m_ToysFound[i] = false;
			m_SecretsFound[i] = false;
		}

		for (int i = 0 ; i < ITEM_COUNT ; ++i)
		{
			m_ItemsUsed[i] = string.Empty;
		}

		// Unlike the default constructor, this also marks the profile as created, which is what
		// IsCreated reports.
		m_Created = true;
	}

	public bool IsCreated()
	{
		return m_Created;
	}

	public bool IsBankOpened(int world, int level)
	{
		int index = (world - 1) * LEVELS_PER_WORLD + level - 1;
		// The bank state for a level is its secret flag.
		return m_SecretsFound[index];
	}

	public bool IsToyFound(int world, int level)
	{
		int index = (world - 1) * LEVELS_PER_WORLD + level - 1;
		return m_ToysFound[index];
	}

	public bool IsItemUsed(string item)
	{
		for (int i = 0 ; i < ITEM_COUNT ; ++i)
		{
			if (m_ItemsUsed[i] == item)
			{
				return true;
			}
		}

		return false;
	}

    public bool IsLevelUnlocked(int world, int level)
    {
        if (world == 0 && level == 0)
            return true;

        return m_LevelsFinished[world*LEVELS_PER_WORLD + level-1];
    }

	public int GetLevelReached()
	{
		// Counts finished levels from the first one and stops at the first gap: with flags 0, 1
		// and 3 set, the result is 2.
		int levelReached = 0;

		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			if (m_LevelsFinished[i])
			{
				++levelReached;
			}
			else
			{
				break;
			}
		}

		return levelReached;
	}

    public int GetPercentageFinished()
    {
		int levelsPercentage = 0;
		int toysPercentage = 0;
		int secretsPercentage = 0;

		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			if (m_LevelsFinished[i])
				++levelsPercentage;
			if (m_ToysFound[i])
				++toysPercentage;
			if (m_SecretsFound[i])
				++secretsPercentage;
		}

		// The denominator is 20 + 16 + 16 = 52. For example, 10 levels, 4 toys and no secrets give
		// 1400 / 52 = 26 after integer division.
		return ((levelsPercentage + toysPercentage + secretsPercentage) * 100) / (LEVEL_COUNT + TOY_COUNT + SECRET_COUNT);
	}

	public int GetWorldPercentage(int world)
	{
		int levelsPercentage = 0;
		int toysPercentage = 0;
		int secretsPercentage = 0;

		// Here world is zero-based: world 1 covers indices 5 through 9.
		int firstLevel = (world * LEVELS_PER_WORLD);

		for (int i = firstLevel ; i < firstLevel + LEVELS_PER_WORLD ; ++i)
		{
			if (m_LevelsFinished[i])
				++levelsPercentage;
			if (m_ToysFound[i])
				++toysPercentage;
			if (m_SecretsFound[i])
				++secretsPercentage;
		}

		return ((levelsPercentage + toysPercentage + secretsPercentage) * 100) / ((LEVEL_COUNT + TOY_COUNT + SECRET_COUNT) / WORLD_COUNT);
	}
	public int GetToysPercentage()
	{
		int toysPercentage = 0;
		
		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			if (m_ToysFound[i])
				++toysPercentage;
		}
		
		return (toysPercentage * 100) / (TOY_COUNT);
	}

	public int GetItemsPercentage()
	{
		int itemsPercentage = 0;

		for (int i = 0 ; i < ITEM_COUNT ; ++i)
		{
			// Each non-empty slot counts as one used item.
			if (m_ItemsUsed[i] != string.Empty)
				++itemsPercentage;
		}

		return (itemsPercentage * 100) / (ITEM_COUNT);
	}

	public bool HasFoundAToy()
	{
		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			if (m_ToysFound[i])
				return true;
		}

		return false;
	}

	public bool HasFoundASecret()
	{
		for (int i = 0 ; i < LEVEL_COUNT ; ++i)
		{
			if (m_SecretsFound[i])
				return true;
		}
		
		return false;
	}

	public bool HasCompletedSecret(int world)
	{
		// check for each secret in the world
		for (int i = 1 ; i <= 4 ; ++i)
		{
			// check if it is not opened
			if (!IsBankOpened(world, i))
				return false;
		}

		return true;
	}
}

/// <summary>
/// A plain property bag holding the same five values that Profile serializes, with no logic of its
/// own.
/// </summary>
public class ProfileModel
{
	public ProfileModel()
	{

	}

	public bool Created { get; set; }
	public bool[] LevelsFinished{ get; set; }
	public bool[] ToysFound { get; set; }
	public bool[] SecretsFound { get; set; }
	public string[] ItemsUsed { get; set; }
}
