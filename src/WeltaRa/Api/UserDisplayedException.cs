/*
 * Exception derived from SystemException that carries a message and, optionally, the exception
 * that caused it.
 */
using System;

namespace WeltaRa.Api {
	public class UserDisplayedException : SystemException{
		public UserDisplayedException(String message) : base(message){}

		public UserDisplayedException(String message, Exception cause) : base(message, cause){}
	}
}
