/*
 * An exception for string-preparation failures. It carries four shared message texts: unassigned
 * code points, prohibited code points, and two for the R and AL bidirectional rules. The
 * constructor passes its message to Exception.
 */
using System;
namespace agsXMPP.Idn
{
	/// <summary>
	/// Summary description for StringprepException.
	/// </summary>
	public class StringprepException : Exception
	{
		static public String CONTAINS_UNASSIGNED  = "Contains unassigned code points.";
		static public String CONTAINS_PROHIBITED  = "Contains prohibited code points.";
		static public String BIDI_BOTHRAL         = "Contains both R and AL code points.";
		static public String BIDI_LTRAL           = "Leading and trailing code points not both R or AL.";
		public StringprepException(String message) : base(message) 
		{
		}
	}
}
