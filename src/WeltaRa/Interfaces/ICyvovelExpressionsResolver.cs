/*
 * Resolves a string to an object; DateParameters is a settable list of strings.
 */
using System;
using System.Collections.Generic;

namespace WeltaRa.Interfaces
{
	public interface ICyvovelExpressionsResolver
	{
		Object Resolve(String value);

		List<String> DateParameters { get; set; }
	}
}
