using System;

namespace MetaWebEx
{
	/// <summary>
	/// How a caller outside this assembly gets the engine: each call creates a new one, which the
	/// caller owns and disposes.
	/// </summary>
	public class MetaWebExFactory
	{
		public virtual IMetaWebEx CreateMetaWebEx()
		{
			return new MetaWebExManaged();
		}
	}
}
