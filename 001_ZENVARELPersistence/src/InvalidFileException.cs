/*
 * Application exception with message and inner-exception constructors; StoreReader throws it when
 * an item's default document is absent.
 */
using System;

namespace ZENVAREL.Persistence
{
	public class InvalidFileException : ApplicationException
	{
		public InvalidFileException(String strMessage) : base(strMessage)
		{
		}

		public InvalidFileException(String strMessage, Exception InnerException) : base(strMessage, InnerException)
		{
		}
	}
}
