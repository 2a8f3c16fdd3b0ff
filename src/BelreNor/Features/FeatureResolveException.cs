/*
 * Exception types for feature resolution. Unknown or ambiguous names and cyclic imports both
 * derive from FeatureResolveException.
 */
using System;

namespace BelreNor.Features
{
	public class FeatureResolveException : Exception
	{
		public FeatureResolveException(string message) : base(message) { }
	}

	public class UnknownFeatureException : FeatureResolveException
	{
		public UnknownFeatureException(string message) : base(message) { }
	}

	public class CyclicDependencyFeatureException : FeatureResolveException
	{
		public CyclicDependencyFeatureException(string message) : base(message) { }
	}
}
