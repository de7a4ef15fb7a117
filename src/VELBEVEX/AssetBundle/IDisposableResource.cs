/*
 * Pairs a read-only loaded Value with IDisposable, and because T is covariant an
 * IDisposableResource<Derived> can stand in for an IDisposableResource<Base>.
 */
using System;

namespace VELBEVEX.AssetBundle
{
	public interface IDisposableResource<out T> : IDisposable
	{
		T Value
		{
			get;
		}
	}
}
