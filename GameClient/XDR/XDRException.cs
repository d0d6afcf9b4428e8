/*
 * Thrown by the message Load methods when the leading ID does not match.
 */
using System;

namespace XDR {
	public class XDRException : Exception
	{
		public XDRException (String msg) : base(msg) {}
	}
}
