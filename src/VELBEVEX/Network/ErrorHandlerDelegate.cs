/*
 * Handler type given the command and the NetworkException, plus nextStepEvent and interructEvent
 * actions for it to invoke.
 */
using System;

namespace VELBEVEX.Network
{
	public delegate void ErrorHandlerDelegate(CommandBase command, NetworkException exception, Action nextStepEvent, Action interructEvent);
}
