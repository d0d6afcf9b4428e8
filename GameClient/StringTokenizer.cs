using System;

/**
 * StringTokenizer
 * Support function class to tokenize
 */
class StringTokenizer
{
	/// A string containing the token
	private string sentence_;
	/// A string containing the delim
	private string delim_;

	/**
	 * StringTokenizer Constructor.
	 * @param str : An object to use Token
	 * @param delim : An object to use Delim
	 */
	public StringTokenizer(string str, string delim)
	{
		sentence_ = str;
		delim_ = delim;
	}
	
    /**
     * Get the number of tokens.
	 * @returns number of tokens.
	 */
	public int GetTokenCount()
	{
		// Counts delimiter matches plus one, so "a,,b" with "," gives 3 and a trailing delimiter
		// counts an empty last token.
		int tokenCount = 0;

		if (sentence_.Length > 0)
		{
			int position = 0;

			// Searching resumes after the whole delimiter, so matches never overlap.
			while ((position = sentence_.IndexOf(delim_, position)) != -1)
			{
				tokenCount++;

				// Proceed the remaining string that remain.
				position += delim_.Length;
			}

			// Plus the last token.
			tokenCount += 1;
		}
		else
		{
			// no token
			tokenCount = 0;
		}

		return tokenCount;
	}

	/**
	 * Determines whether a string if it contains additional tokens.
	 * @returns True if additional tokens are available from this function.
	 * otherwise returns False.
	 */
	public bool HasMoreTokens()
	{
		// True even when only a delimiter is left, for example ",": the next call returns "" and
		// empties the string.
		return sentence_.Length > 0 ? true : false;
	}

	/**
	 * Returns the next token. If not found, return an empty string "". 
	 * @returns next token
     */
	public string GetNextToken()
	{
		if (sentence_.Length == 0)
		{
			// no token.
			return "";
		}

		string token = "";
		int position = sentence_.IndexOf(delim_, 0);

		if (position != -1)
		{
			// Copy the token up to the position of a token against a string
			// that copies up to the last token.
			token = sentence_.Substring(0, position);
			// Drops the token and its delimiter from the remaining text, so each call consumes the
			// string.
			sentence_ = sentence_.Substring(position + delim_.Length, sentence_.Length - (position + delim_.Length));
		}
		// not found token;
		else
		{
			token = sentence_.Substring(0, sentence_.Length);
		    	sentence_ = "";
		}

		return token;
	}
            
	/**
	 * Returns the next token which eliminate filter string. If not found, return an empty string "".
	 * @param filterStr : filterStr
	 * @returns the next token from this string tokenizer.
	 */
	public string GetFilteredNextToken(string filterStr)
	{
		string token = GetNextToken();
		int position = 0;

		// Replace removes every occurrence at once, so the loop ends after at most one pass unless
		// removing creates a new match.
		while ((position = token.IndexOf(filterStr, position)) != -1)
		{
			token = token.Replace(filterStr, "");
		}

		return token;
	}
}
