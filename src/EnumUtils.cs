using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

/// <summary>
/// enum utils.
/// </summary>
public class EnumUtils
{
	public EnumUtils ()
	{
	}

	public static T GetRandomElement<T> ()
	{
		// Random.Range with ints excludes the upper bound, so every index from 0 to Length-1 can
		// be picked.
		Array values = Enum.GetValues (typeof (T));
		T val = (T)values.GetValue (UnityEngine.Random.Range (0, values.Length));
		return val;
	}

	public static List<T> GetValues<T> ()
	{
		List<T> valueList = new List<T>();

		Array v = Enum.GetValues(typeof(T));

		foreach (object o in v)
		{
			valueList.Add((T)o);
		}

		return valueList;
	}
	
	/// <summary>
	/// Parse string to enum type
	/// </summary>
	/// <param name="s">handle null</param>
	/// <param name="result">handle invalid string</param>
	/// <returns>true if success</returns>
	public static bool TryParseEnum<T>(string s, out T result)
	{
		result = default(T);
		if (string.IsNullOrEmpty(s)) return false;

		try
		{
			// Parse方法は最終的にTypeConverterかReflectionを使うので遅い。
			result = (T)Enum.Parse(typeof(T), s, true); //最後の引数が大文字小文字無視指定
		}
		catch
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Requires each member to carry exactly one EnumMember attribute; Single throws otherwise.
	/// </summary>
	public static string ToEnumString<T>(T type)
	{
		var enumType = typeof(T);
		var name = Enum.GetName(enumType, type);
		var enumMemberAttribute = ((EnumMemberAttribute[])enumType.GetField(name).GetCustomAttributes(typeof(EnumMemberAttribute), true)).Single();
		return enumMemberAttribute.Value;
	}
	
	/// <summary>
	/// Exact, case-sensitive match on EnumMember values; when nothing matches, returns default(T),
	/// which is indistinguishable from the member with value 0.
	/// </summary>
	public static T ToEnum<T>(string str)
	{
		var enumType = typeof(T);
		
		foreach (var name in Enum.GetNames(enumType))
		{
			var enumMemberAttribute = ((EnumMemberAttribute[])enumType.GetField(name).GetCustomAttributes(typeof(EnumMemberAttribute), true)).Single();
			if (enumMemberAttribute.Value == str)
				return (T)Enum.Parse(enumType, name);
		}
		
		return default(T);
	}


	#region FlagsUtils

	/// <summary>
	/// Check for flag
	/// </summary>
	/// <typeparam name="T">Type entry to check (must be enum)</typeparam>
	/// <param name="value">value to check in</param>
	/// <param name="flag">flag to check for</param>
	/// <returns>`true` if flag isset otherwise `false`</returns>
	public static bool IsFlagSet<T>(T value, T flag)
		where T : struct
	{
		CheckIsEnum<T>(true);
		long lValue = Convert.ToInt64(value);
		long lFlag = Convert.ToInt64(flag);
		// True if any bit of flag is set in value, not all of them; a zero flag always gives
		// false.
		return (lValue & lFlag) != 0;
	}

	/// <summary>
	/// Extracts flags step by step from a flaged field
	/// </summary>
	/// <typeparam name="T">Enumstype</typeparam>
	/// <param name="value">Value with to extract flags from</param>
	/// <returns>IEnumerable set with values</returns>
	public static IEnumerable<T> GetFlags<T>(T value)
		where T : struct
	{
		CheckIsEnum<T>(true);
		// A member with value 0 is never yielded, because its bitwise AND is always zero.
		foreach (T flag in Enum.GetValues(typeof(T)).Cast<T>())
		{
			if (IsFlagSet(value, flag))
				yield return flag;
		}
	}

	/// <summary>
	/// Adds or removes flags field Flag(s)
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="value"></param>
	/// <param name="flags"></param>
	/// <param name="on"></param>
	/// <returns></returns>
	public static T SetFlags<T>(T value, T flags, bool on)
		where T : struct
	{
		CheckIsEnum<T>(true);
		long lValue = Convert.ToInt64(value);
		long lFlag = Convert.ToInt64(flags);
		if (on)
		{
			lValue |= lFlag;
		}
		else
		{
			// Clears only the bits of flags and leaves every other bit unchanged.
			lValue &= ~lFlag;
		}

		return (T)Enum.ToObject(typeof(T), lValue);
	}

	/// <summary>
	/// Set specified flags in field flag field 'value'
	/// </summary>
	/// <typeparam name="T">Type of enum</typeparam>
	/// <param name="value">Value to set flags in</param>
	/// <param name="flags">Flags to add into value</param>
	/// <returns>New value with flags</returns>
	public static T SetFlags<T>(T value, T flags)
		where T : struct
	{
		return SetFlags(value, flags, true);
	}

	/// <summary>
	/// Removies flags from flagfield 'value'
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="value"></param>
	/// <param name="flags"></param>
	/// <returns></returns>
	public static T ClearFlags<T>(T value, T flags)
		where T : struct
	{
		return SetFlags(value, flags, false);
	}

	public static T CombineFlags<T>(IEnumerable<T> flags)
		where T : struct
	{
		CheckIsEnum<T>(true);
		// An empty sequence gives the enum value 0.
		long lValue = 0;
		foreach (T flag in flags)
		{
			long lFlag = Convert.ToInt64(flag);
			lValue |= lFlag;
		}
		return (T)Enum.ToObject(typeof(T), lValue);
	}

	/// <summary>
	/// Helper for checking, that type 'T' is an enum eventually flagged.
	/// </summary>
	/// <typeparam name="T">Type to check</typeparam>
	/// <param name="withFlags">must be `true` to be flagged enumeration.</param>
	/// <exception cref="System.ArgumentException">Thrown if type is no enum
	/// or withFlags is `true` and type has not the attribute `FlagsAttribute`</exception>
	private static void CheckIsEnum<T>(bool withFlags)
	{
		if (!typeof(T).IsEnum)
			throw new ArgumentException(string.Format("Type '{0}' is not an enum", typeof(T).FullName));
		if (withFlags && !Attribute.IsDefined(typeof(T), typeof(FlagsAttribute)))
			throw new ArgumentException(string.Format("Type '{0}' doesn't have the 'Flags' attribute", typeof(T).FullName));
	}
	#endregion FlagsUtils
}
