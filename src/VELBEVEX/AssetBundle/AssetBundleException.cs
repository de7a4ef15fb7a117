using System;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// A failed bundle or file load; the message is the error type's name.
	/// </summary>
	public class AssetBundleException : Exception
	{
		public AssetBundleException(ErrorType errorType) : base(errorType.ToString())
		{
			this.ErrorType = errorType;
		}

		public ErrorType ErrorType { get; private set; }
	}
}
