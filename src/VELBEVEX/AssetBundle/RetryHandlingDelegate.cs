/*
 * Callback type that hands an AssetBundleException to a handler together with three actions, so
 * the handler can choose to retry, raise a critical error or ignore the failure.
 */
using System;

namespace VELBEVEX.AssetBundle
{
	public delegate void RetryHandlingDelegate(AssetBundleException exception, Action retryEvent, Action criticalErrorEvent, Action ignoreEvent);
}
