using System;

public static class EscapeJSON
{
	public static string EscapeString(string str, string charsToBeEscaped)
	{

		string result = str;

			for (int i = 0; i < result.Length; i++)
		{
			if (charsToBeEscaped.Contains(result[i].ToString()))
			{
				if (result[i] < ' ')
				{
					string strTemp = "000" + Convert.ToInt32(result[i]).ToString("X");
					string insertChars = @"\u" + strTemp.Substring(strTemp.Length - 4);


					result = result.Remove(i, 1);
					result = result.Insert(i, insertChars);
					// Skips 5 of the 6 inserted chars; the loop's i++ passes the sixth, so escapes
					// are never escaped again.
					i += 5;
				}
				else
				{
					result = result.Insert(i, @"\");
					i++;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Escaping a string for JSON
	/// </summary>
	/// <param name="str">The string which has to be escaped</param> 
	/// <returns>The string with escaped characters</returns>
	public static string EscapeStringForJSON(string str)
	{
		char ch; string charsToBeEscaped = string.Empty;
		// All 32 control chars, then quote and backslash.
		for (ch = (char)0; ch < ' '; ch++)
		{ charsToBeEscaped += ch; }

		charsToBeEscaped += "\"" + @"\";
		return EscapeString(str, charsToBeEscaped);
	}

	/// <summary>
	/// Unescaping a JSON formatted (with c# escaping!) string
	/// </summary>
	/// <param name="str">escaped string</param> 
	/// <returns>The unescaped string</returns>
	public static string UnescapeStringFromJSON(string str)
	{
		string result = str;

		// One pass from the left, so an unescaped backslash is never read as the start of an escape.
		for (int pos = result.IndexOf('\\'); pos != -1 && pos + 1 < result.Length; pos = result.IndexOf('\\', pos + 1))
		{
			if (result[pos + 1] == 'u')
			{
				char newChar = (char)(int.Parse(result.Substring(pos + 2, 4), System.Globalization.NumberStyles.AllowHexSpecifier));
				result = result.Remove(pos, 6);
				result = result.Insert(pos, newChar.ToString());
			}
			else if (result[pos + 1] == '\\' || result[pos + 1] == '"')
			{ result = result.Remove(pos, 1); }
		}

		return result;
	}
}
