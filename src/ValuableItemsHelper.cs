using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The stored-value format of ValuableItemsManager: two reversible integer transforms per item
/// type (A, then B on A's result) and the MD5 checksum of A's result. Every transform is a
/// bijection on int, so DecryptItemA(EncryptItemA(x, t), t) == x for every x, and likewise for B.
/// </summary>
public static class ValuableItemsHelper
{
	public enum ItemTypes
	{
		Foil,
		Coin,
		Potion,
		Shield1,
		Shield2,
		Shield3,
		SpeedRed,
		SkinSallyCowboy,
		SkinSallyNinja,
		SkinSallyCowboy2Available,
		SkinSallyCowboy3Available,
		SkinSallyNinja2Available,
		SkinSallyNinja3Available
	}
	
	#region Public Methods
	/// <summary>
	/// XOR with a per-type key, then a wrapping add of a per-type offset.
	/// </summary>
	public static int EncryptItemA(int value, ItemTypes type)
	{
		unchecked
		{
			return (int)(((uint)value ^ Key(type, 0x6C8E9CF5u)) + Key(type, 0x2545F491u));
		}
	}
	
	public static int DecryptItemA(int value, ItemTypes type)
	{
		unchecked
		{
			return (int)(((uint)value - Key(type, 0x2545F491u)) ^ Key(type, 0x6C8E9CF5u));
		}
	}
	
	/// <summary>
	/// Bit rotation left by a per-type amount, then XOR with a second per-type key.
	/// </summary>
	public static int EncryptItemB(int value, ItemTypes type)
	{
		unchecked
		{
			uint v = (uint)value;
			int r = Rotation(type);
			v = (v << r) | (v >> (32 - r));
			return (int)(v ^ Key(type, 0x9E3779B9u));
		}
	}
	
	public static int DecryptItemB(int value, ItemTypes type)
	{
		unchecked
		{
			uint v = (uint)value ^ Key(type, 0x9E3779B9u);
			int r = Rotation(type);
			return (int)((v >> r) | (v << (32 - r)));
		}
	}
	
	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 bytes of text.
	/// </summary>
	public static string Md5Sum(string text)
	{
		byte[] hash;
		using (MD5 md5 = MD5.Create())
		{
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
		}
		StringBuilder sb = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
	#endregion
	
	private static uint Key(ItemTypes type, uint seed)
	{
		unchecked
		{
			uint k = seed * ((uint)type + 1u) + 0x7F4A7C15u;
			return k ^ (k >> 15);
		}
	}
	
	/// <summary>
	/// Between 3 and 29 bits.
	/// </summary>
	private static int Rotation(ItemTypes type)
	{
		return 3 + ((int)type * 7) % 27;
	}
}
