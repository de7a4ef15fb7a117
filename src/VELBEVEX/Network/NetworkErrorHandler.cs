/*
 * Routes a failed command to the event registered for its exception's ErrorLevel, so game code can
 * decide whether the request flow goes on or stops. Subscribers receive the command, the exception
 * and both continuations, and the choice of which to invoke is theirs. With no subscriber for that
 * level, the flow simply continues.
 */
using System;

using UnityEngine;


namespace VELBEVEX.Network
{
    public static class NetworkErrorHandler
    {
        public static event ErrorHandlerDelegate WarningHandler;
        public static event ErrorHandlerDelegate CriticalHandler;
        public static event ErrorHandlerDelegate OthersHandler;
        public static event ErrorHandlerDelegate ClientUpdateHandler;
        public static event ErrorHandlerDelegate MaintenanceHandler;
        public static event ErrorHandlerDelegate BanHandler;
        public static event ErrorHandlerDelegate InquiryHandler;
        public static event ErrorHandlerDelegate BreakSharedKeyHandler;
        public static event ErrorHandlerDelegate AccountNotFoundHandler;

        public static void Analyze(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
        {
            ErrorHandlerDelegate handlerDelegate;
            switch (exception.ErrorLevel)
            {
                case ErrorLevel.Warning: { handlerDelegate = WarningHandler; }
                    break;
                case ErrorLevel.Critical: { handlerDelegate = CriticalHandler; }
                    break;
                case ErrorLevel.Others: { handlerDelegate = OthersHandler; }
                    break;
                case ErrorLevel.ClientUpdate: { handlerDelegate = ClientUpdateHandler; }
                    break;
                case ErrorLevel.Maintenance: { handlerDelegate = MaintenanceHandler; }
                    break;
                case ErrorLevel.Ban: { handlerDelegate = BanHandler; }
                    break;
                case ErrorLevel.Inquiry: { handlerDelegate = InquiryHandler; }
                    break;
                case ErrorLevel.BreakSharedKey: { handlerDelegate = BreakSharedKeyHandler; }
                    break;
                case ErrorLevel.AccountNotFound: { handlerDelegate = AccountNotFoundHandler; }
                    break;
                // Any level not listed, such as None, goes to WarningHandler.
                default: { handlerDelegate = WarningHandler; }
                    break;
            }

            // When no subscriber exists for the chosen level, nextStepEvent runs at once, so an
            // unhandled error never calls interruptEvent.
            if (handlerDelegate != null && 0 < handlerDelegate.GetInvocationList().Length)
            {
                // Every subscriber gets the same continuations, so with several subscribers a
                // continuation may be invoked more than once.
                handlerDelegate(command, exception, nextStepEvent, interruptEvent);
            }
            else
            {
                nextStepEvent();
            }
        }
    }
}
