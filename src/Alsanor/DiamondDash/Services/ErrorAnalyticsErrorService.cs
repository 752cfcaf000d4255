/*
 * Forwards IErrorService calls to the static ErrorAnalytics API and reacts to the exceptions it
 * reports. Init sets ErrorAnalytics up with the game id, registers HandleException as the
 * exception callback and this instance as the parsed-exception updater, then leaves a first
 * breadcrumb. Each reported exception is copied into an SBParsedException and checked by
 * ErrorWhitelistHelper. It is then recorded as a breadcrumb, tracked as an "err" event and, only
 * when not whitelisted, shown through ErrorOverlay.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Utils;
using Alsanor.Services.ErrorAnalytics;
using Tracking = Alsanor.Tracking.Tracking;

namespace Alsanor.DiamondDash.Services
{
    public class ErrorAnalyticsErrorService : IErrorService, IParsedExceptionUpdater
    {
        public void Init()
        {
            ErrorAnalytics.Init(SbsEnvironment.GameId, 50, true);
            ErrorAnalytics.SetExceptionCallback(HandleException);
            ErrorAnalytics.SetParsedExceptionUpdater(this);

            AddBreadcrumb("Setup ErrorAnalytics");
        }
        
        public void NotifySessionStart()
        {
            ErrorAnalytics.NotifyStart();
        }

        public void UpdateSbsInfo(string deviceId, string sbsUserId)
        {
            ErrorAnalytics.UpdateSbsInfo(deviceId, sbsUserId);
        }

        public void AddBreadcrumb(string breadcrumb)
        {
            ErrorAnalytics.AddBreadcrumb(breadcrumb);
        }

        public void LogWarning(string errorType, string message)
        {
            Alsanor.Services.ErrorAnalytics.Log.Warning(errorType, message);
        }

        public void LogError(string errorType, string message)
        {
            Alsanor.Services.ErrorAnalytics.Log.Error(errorType, message);
        }

        public void LogError(Exception exception, string message)
        {
            Alsanor.Services.ErrorAnalytics.Log.Error(exception, message);
        }

        /// <summary>
        /// Empty body: the parsed exception handed to the registered updater is left as it is.
        /// </summary>
        public void UpdateParsedException(ParsedException parsedException)
        {
        }

        private void HandleException(ParsedException exception)
        {
            // The copy comes first because the whitelist helper, the breadcrumb builder and the
            // overlay all take the SBParsedException type.
            SBParsedException sbParsedException = TransferParsedException(exception);

            bool isWhitelisted = IsExceptionWhitelisted(sbParsedException);
            AddBreadcrumbForException(sbParsedException, isWhitelisted);
            // Tracked whether or not the exception is whitelisted; error_desc joins the message
            // and the stack trace with "; ".
            Alsanor.Tracking.Tracking.Track("err", new Dictionary<string, object>
            {
                {"is_whitelisted", isWhitelisted},
                {"error_desc", sbParsedException.errorMessage + "; " + sbParsedException.stackTrace},
                {"error_type",sbParsedException.errorClass},
            });
            // Whitelisted exceptions still get a breadcrumb and a tracking event, but no overlay.
            if (!isWhitelisted)
            {
                ErrorOverlay.ShowException(sbParsedException);
            }
        }

        private static SBParsedException TransferParsedException(ParsedException exception)
        {
            return new SBParsedException
            {
                errorClass = exception.errorClass,
                errorMessage = exception.errorMessage,
                stackTrace = exception.stackTrace,
            };
        }

        private bool IsExceptionWhitelisted(SBParsedException exception)
        {
            return ErrorWhitelistHelper.IsErrorWhitelisted(exception);
        }

        /// <summary>
        /// Builds "ERR", then "(white)" when whitelisted, then " : ", the class name, and at most
        /// the first 40 characters of the message with no separator. For example, class MyError
        /// with message "Some message" gives "ERR(white) : MyErrorSome message".
        /// </summary>
        private void AddBreadcrumbForException(SBParsedException exception, bool isWhitelisted)
        {
            StringBuilder errorBuilder = new StringBuilder();
            errorBuilder.Append("ERR");
            if (isWhitelisted)
            {
                errorBuilder.Append("(white)");
            }

            errorBuilder.Append(" : ");
            errorBuilder.Append(exception.errorClass);

            if (exception.errorMessage.Length > 40)
            {
                errorBuilder.Append(exception.errorMessage.Substring(0, 40));
            }
            else
            {
                errorBuilder.Append(exception.errorMessage);
            }
            AddBreadcrumb(errorBuilder.ToString());
        }
    }

    /// <summary>
    /// Holds the class name, message and stack trace of a reported exception for the whitelist
    /// check and the overlay.
    /// </summary>
    public class SBParsedException
    {
        public string errorClass;
        public string errorMessage;
        public string stackTrace;
    }
}
