/*
 * Exception type for client errors that only code in its own assembly can create.
 */
using System;

namespace RENBENEX.Client.Exceptions
{
	public class CLSClientException : Exception
	{
		internal CLSClientException( string message ) : base( message )
		{
		}

		internal CLSClientException( string message, Exception innerException ) : base( message, innerException )
		{
		}
	}
}
