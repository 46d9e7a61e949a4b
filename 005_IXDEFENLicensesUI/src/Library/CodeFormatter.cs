/*
 * Strips whitespace and dashes from a code and re-inserts a dash after every fifth remaining
 * character, dropping any dash left at the end. Other punctuation is kept. For example, "ABCDE
 * FGHIJ" becomes "ABCDE-FGHIJ".
 */
using System;
using System.Text;

namespace IXDEFEN.Licenses.UI.Library
{
	static class CodeFormatter
	{
		public static string Format( string code )
		{
			StringBuilder output = new StringBuilder();
			int dashCounter = 0;
			for( int i = 0; i < code.Length; i++ )
			{
				char achar = code[i];
				if( char.IsWhiteSpace( achar ) || achar == '-' )
				{
					continue;
				}
				output.Append( achar );
				dashCounter++;

				if( dashCounter % 5 == 0 )
				{
					output.Append( '-' );
				}
			}
			if( output.Length > 0 && output[output.Length - 1] == '-' )
			{
				output.Length--;
			}
			return output.ToString();
		}
	}
}
