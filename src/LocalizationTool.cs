using UnityEngine;
using SLGSanGuo.DataClass;

/// <summary>
/// 本地化处理
/// </summary>
public class LocalizationTool
{
    /// <summary>
    /// 获取对照文字
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string GetText(string key)
    {
		return TextManager.GetText(key);
    }

    /// <summary>
    /// 是否有对应文字
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool HasKey(string key)
    {
		return TextManager.HasKey(key);
    }
}

public class TextManager
{
	#region 字符串对应替换

	/// <summary>
	/// Returns the key itself when it has no entry, and null for null.
	/// </summary>
	public static string GetText(string key)
	{
		if (key != null)
		{
			TextData textData = DataManager.GetTextData(key);
			if (textData != null)
			{
				key = textData.text;
			}
		}
		return key;
	}

	/// <summary>
	/// 是否有对应文字
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static bool HasKey(string key)
	{
		// False for a null key or a key with no text entry.
		if (key != null)
		{
			TextData textData = DataManager.GetTextData(key);
			if (textData != null)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
}
