/*
 * Stores item counts, skin indices and skin availability flags in PlayerPrefs through a two-stage
 * transform from ValuableItemsHelper, paired with a check string. Each Save method runs the value
 * through EncryptItemA and stores Md5Sum of that result under a check key. It then runs the result
 * through EncryptItemB, stores the int under the value key, and flushes. Each Read method undoes
 * stage B and compares Md5Sum of the result with the stored check string. Only on a match does it
 * undo stage A into the ref argument and return true. On first launch every item is written as
 * zero or false.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public class ValuableItemsManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; callers reach the save and read methods through it.
	/// </summary>
	public static ValuableItemsManager Instance;
	
	#region Unity Methods
	void Awake()
	{
		Instance = this;
	}
	
	/// <summary>
	/// EverLaunched defaults to 0 when absent, so only a first run, or a run after PlayerPrefs was
	/// cleared, resets every item.
	/// </summary>
	void Start()
	{
		// First time the app has ever been run
		if (PlayerPrefs.GetInt("EverLaunched", 0) == 0)
		{
			ResetAllItems();
			
			// Set after the reset, so the flag is written only once every item has its starting
			// value.
			PlayerPrefs.SetInt("EverLaunched", 1);
		}
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// Writes the foil card count: the check string goes under FCH and the transformed value under
	/// FoilCardCount. Both stages use ItemTypes.Foil, which ReadFoilCards must match to get the
	/// same value back.
	/// </summary>
	public void SaveFoilCards(int count)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(count, ValuableItemsHelper.ItemTypes.Foil);
        // The check string is taken from the stage-A value, not the raw count, so reading compares
        // against the value after undoing only stage B.
        PlayerPrefs.SetString("FCH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.Foil);
        PlayerPrefs.SetInt("FoilCardCount", newCountB);

        // Flushes to disk now instead of waiting for application quit.
        PlayerPrefs.Save();
    }
	
	/// <summary>
	/// On success, count holds the decoded foil card total and true is returned; on a check
	/// mismatch, count is left unchanged and false is returned.
	/// </summary>
	public bool ReadFoilCards(ref int count)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("FoilCardCount"), ValuableItemsHelper.ItemTypes.Foil);

        // The value is accepted only when Md5Sum of the stage-B result equals the string stored
        // under FCH at save time.
        if (PlayerPrefs.GetString("FCH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            count = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.Foil);
            return true;
        }
        else
        {
            // A mismatch also writes a random number from 1 to 998 under CHTO, since Random.Range
            // with ints excludes the upper bound.
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	/// <summary>
	/// The coin count is stored under NormalCardCount with check key CCH, using ItemTypes.Coin for
	/// both stages.
	/// </summary>
	public void SaveCoins(int count)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(count, ValuableItemsHelper.ItemTypes.Coin);
        PlayerPrefs.SetString("CCH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.Coin);
        PlayerPrefs.SetInt("NormalCardCount", newCountB);

        PlayerPrefs.Save();
    }
	
	/// <summary>
	/// Mirrors ReadFoilCards for coins: undo stage B, check against CCH, then undo stage A into
	/// count.
	/// </summary>
	public bool ReadCoins(ref int count)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("NormalCardCount"), ValuableItemsHelper.ItemTypes.Coin);

        if (PlayerPrefs.GetString("CCH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            count = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.Coin);
            return true;
        }
        else
        {
            // Every reader writes its mismatch marker to the one CHTO key, so a later mismatch
            // overwrites an earlier one.
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	/// <summary>
	/// Potions use value key PotionCount, check key PCH and ItemTypes.Potion.
	/// </summary>
	public void SavePotions(int count)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(count, ValuableItemsHelper.ItemTypes.Potion);
        PlayerPrefs.SetString("PCH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.Potion);
        PlayerPrefs.SetInt("PotionCount", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns false and leaves count untouched when PotionCount and PCH do not agree, for example
    /// after one key is changed without the other.
    /// </summary>
    public bool ReadPotions(ref int count)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("PotionCount"), ValuableItemsHelper.ItemTypes.Potion);
		
		
        if (PlayerPrefs.GetString("PCH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            count = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.Potion);
            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	/// <summary>
	/// The three shield tiers use separate keys and item types, so each tier's count is checked on
	/// its own: here Shield1Count with S1CH.
	/// </summary>
	public void SaveShields1(int count)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(count, ValuableItemsHelper.ItemTypes.Shield1);
        PlayerPrefs.SetString("S1CH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.Shield1);
        PlayerPrefs.SetInt("Shield1Count", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads tier 1 shields; a failed check on this tier does not affect reads of tiers 2 and 3.
    /// </summary>
    public bool ReadShields1(ref int count)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("Shield1Count"), ValuableItemsHelper.ItemTypes.Shield1);
		
		
        if (PlayerPrefs.GetString("S1CH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            count = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.Shield1);
            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	/// <summary>
	/// Tier 2 shields use Shield2Count with S2CH and ItemTypes.Shield2.
	/// </summary>
	public void SaveShields2(int count)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(count, ValuableItemsHelper.ItemTypes.Shield2);
        PlayerPrefs.SetString("S2CH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.Shield2);
        PlayerPrefs.SetInt("Shield2Count", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Follows the same check-then-decode order as the other readers, with the tier 2 keys.
    /// </summary>
    public bool ReadShields2(ref int count)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("Shield2Count"), ValuableItemsHelper.ItemTypes.Shield2);
		
		
        if (PlayerPrefs.GetString("S2CH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            count = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.Shield2);
            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	/// <summary>
	/// Tier 3 shields use Shield3Count with S3CH and ItemTypes.Shield3.
	/// </summary>
	public void SaveShields3(int count)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(count, ValuableItemsHelper.ItemTypes.Shield3);
        PlayerPrefs.SetString("S3CH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.Shield3);
        PlayerPrefs.SetInt("Shield3Count", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Decodes tier 3 shields into count only after the S3CH check passes.
    /// </summary>
    public bool ReadShields3(ref int count)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("Shield3Count"), ValuableItemsHelper.ItemTypes.Shield3);
		
		
        if (PlayerPrefs.GetString("S3CH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            count = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.Shield3);
            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	/// <summary>
	/// The SpeedRed count uses SpeedRedCount with SRCH and ItemTypes.SpeedRed.
	/// </summary>
	public void SaveSpeedReds(int count)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(count, ValuableItemsHelper.ItemTypes.SpeedRed);
        PlayerPrefs.SetString("SRCH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.SpeedRed);
        PlayerPrefs.SetInt("SpeedRedCount", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same pattern for SpeedRed; count keeps its caller-supplied value when false is returned, so
    /// the result must be tested before count is used.
    /// </summary>
    public bool ReadSpeedReds(ref int count)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("SpeedRedCount"), ValuableItemsHelper.ItemTypes.SpeedRed);
		
		
        if (PlayerPrefs.GetString("SRCH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            count = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.SpeedRed);
            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	/// <summary>
	/// Stores a skin index rather than a count through the same pipeline, under
	/// SkinSallyCowboyIndex with check key SSCCH; zero is written on first launch.
	/// </summary>
	public void SaveSkinSallyCowboy(int index)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(index, ValuableItemsHelper.ItemTypes.SkinSallyCowboy);
        PlayerPrefs.SetString("SSCCH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.SkinSallyCowboy);
        PlayerPrefs.SetInt("SkinSallyCowboyIndex", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Decodes the stored skin index into index after the SSCCH check passes.
    /// </summary>
    public bool ReadSkinSallyCowboy(ref int index)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("SkinSallyCowboyIndex"), ValuableItemsHelper.ItemTypes.SkinSallyCowboy);
		
		
        if (PlayerPrefs.GetString("SSCCH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            index = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.SkinSallyCowboy);
            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }

    /// <summary>
    /// Uses SkinSallyNinjaIndex with check key SSNCH and ItemTypes.SkinSallyNinja.
    /// </summary>
    public void SaveSkinSallyNinja(int index)
    {
        int newCountA = ValuableItemsHelper.EncryptItemA(index, ValuableItemsHelper.ItemTypes.SkinSallyNinja);
        PlayerPrefs.SetString("SSNCH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.SkinSallyNinja);
        PlayerPrefs.SetInt("SkinSallyNinjaIndex", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads it back with the same check-then-decode steps.
    /// </summary>
    public bool ReadSkinSallyNinja(ref int index)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("SkinSallyNinjaIndex"), ValuableItemsHelper.ItemTypes.SkinSallyNinja);
		
		
        if (PlayerPrefs.GetString("SSNCH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            index = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.SkinSallyNinja);
            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }

    /// <summary>
    /// Availability flags go through the integer pipeline as 100 for true and 0 for false, so the
    /// read side compares against exactly 100.
    /// </summary>
    public void SaveAvailableSkinSC2(bool avail)
    {
        int intAvail = 0;

        if (avail)
            intAvail = 100;

        // Example: avail true gives intAvail 100, which is then transformed and checked like any
        // count.
        int newCountA = ValuableItemsHelper.EncryptItemA(intAvail, ValuableItemsHelper.ItemTypes.SkinSallyCowboy2Available);
        PlayerPrefs.SetString("SSC2ACH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.SkinSallyCowboy2Available);
        PlayerPrefs.SetInt("SkinSallyCowboy2Available", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// avail is set only when the check passes; any decoded value other than 100, including 0,
    /// yields false.
    /// </summary>
    public bool ReadAvailableSkinSC2(ref bool avail)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("SkinSallyCowboy2Available"), ValuableItemsHelper.ItemTypes.SkinSallyCowboy2Available);
		
		
        if (PlayerPrefs.GetString("SSC2ACH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            var intAvail = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.SkinSallyCowboy2Available);

            if (intAvail == 100)
            {
                avail = true;
            }
            else
            {
                avail = false;
            }

            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }

    /// <summary>
    /// Uses the same 100/0 encoding for SkinSallyCowboy3Available with check key SSC3ACH.
    /// </summary>
    public void SaveAvailableSkinSC3(bool avail)
    {
        int intAvail = 0;

        if (avail)
            intAvail = 100;

        int newCountA = ValuableItemsHelper.EncryptItemA(intAvail, ValuableItemsHelper.ItemTypes.SkinSallyCowboy3Available);
        PlayerPrefs.SetString("SSC3ACH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.SkinSallyCowboy3Available);
        PlayerPrefs.SetInt("SkinSallyCowboy3Available", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads that flag back; returns false and leaves avail unchanged on a check mismatch.
    /// </summary>
    public bool ReadAvailableSkinSC3(ref bool avail)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("SkinSallyCowboy3Available"), ValuableItemsHelper.ItemTypes.SkinSallyCowboy3Available);
		
		
        if (PlayerPrefs.GetString("SSC3ACH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            var intAvail = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.SkinSallyCowboy3Available);

            if (intAvail == 100)
            {
                avail = true;
            }
            else
            {
                avail = false;
            }

            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }

    /// <summary>
    /// Uses the same 100/0 encoding for SkinSallyNinja2Available with check key SSN2ACH.
    /// </summary>
    public void SaveAvailableSkinSN2(bool avail)
    {
        int intAvail = 0;

        if (avail)
            intAvail = 100;

        int newCountA = ValuableItemsHelper.EncryptItemA(intAvail, ValuableItemsHelper.ItemTypes.SkinSallyNinja2Available);
        PlayerPrefs.SetString("SSN2ACH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.SkinSallyNinja2Available);
        PlayerPrefs.SetInt("SkinSallyNinja2Available", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads that flag back, treating only a decoded 100 as available.
    /// </summary>
    public bool ReadAvailableSkinSN2(ref bool avail)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("SkinSallyNinja2Available"), ValuableItemsHelper.ItemTypes.SkinSallyNinja2Available);
		
		
        if (PlayerPrefs.GetString("SSN2ACH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            var intAvail = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.SkinSallyNinja2Available);

            if (intAvail == 100)
            {
                avail = true;
            }
            else
            {
                avail = false;
            }

            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }

    /// <summary>
    /// Uses the same 100/0 encoding for SkinSallyNinja3Available with check key SSN3ACH.
    /// </summary>
    public void SaveAvailableSkinSN3(bool avail)
    {
        int intAvail = 0;

        if (avail)
            intAvail = 100;

        int newCountA = ValuableItemsHelper.EncryptItemA(intAvail, ValuableItemsHelper.ItemTypes.SkinSallyNinja3Available);
        PlayerPrefs.SetString("SSN3ACH", ValuableItemsHelper.Md5Sum(newCountA.ToString()));

        int newCountB = ValuableItemsHelper.EncryptItemB(newCountA, ValuableItemsHelper.ItemTypes.SkinSallyNinja3Available);
        PlayerPrefs.SetInt("SkinSallyNinja3Available", newCountB);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads that flag back; a false return means the stored value and SSN3ACH did not match.
    /// </summary>
    public bool ReadAvailableSkinSN3(ref bool avail)
    {
        int newCountB = ValuableItemsHelper.DecryptItemB(PlayerPrefs.GetInt("SkinSallyNinja3Available"), ValuableItemsHelper.ItemTypes.SkinSallyNinja3Available);
		
		
        if (PlayerPrefs.GetString("SSN3ACH") == ValuableItemsHelper.Md5Sum(newCountB.ToString()))
        {
            var intAvail = ValuableItemsHelper.DecryptItemA(newCountB, ValuableItemsHelper.ItemTypes.SkinSallyNinja3Available);

            if (intAvail == 100)
            {
                avail = true;
            }
            else
            {
                avail = false;
            }

            return true;
        }
        else
        {
            PlayerPrefs.SetInt("CHTO", UnityEngine.Random.Range(1, 999));
            return false;
        }
    }
	
	// First time the app is ever run
	public void ResetAllItems()
	{
		// Writes zero to the seven counts and two skin indices and false to the four availability
		// flags; each call flushes PlayerPrefs on its own, so this performs thirteen saves.
		SaveFoilCards(0);
        SaveCoins(0);
        SavePotions(0);
        SaveShields1(0);
        SaveShields2(0);
        SaveShields3(0);
        SaveSpeedReds(0);
        SaveSkinSallyCowboy(0);
        SaveSkinSallyNinja(0);
        SaveAvailableSkinSC2(false);
        SaveAvailableSkinSC3(false);
        SaveAvailableSkinSN2(false);
        SaveAvailableSkinSN3(false);
	}
	#endregion
}
