/*
 * Maps action keys from incoming notifications to PushAction values and raises ActionTriggered for
 * them, calling every subscriber even when earlier ones throw and reporting all failures together
 * afterwards.
 */
using FenleRen.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleRen.Services
{
    public class PushNotificationActionService : IPushNotificationActionService, INotificationActionService
    {
        /// <summary>
        /// Lookups use the default ordinal string comparer, so keys must match exactly, including
        /// case.
        /// </summary>
        private readonly Dictionary<string, PushAction> _actionMappings = new Dictionary<string, PushAction>
        {
            { "action_a", PushAction.ActionA },
            { "action_b", PushAction.ActionB },
        };

        //Keep track of registered observers
        public event EventHandler<PushAction> ActionTriggered = delegate { };
        #region INotificationActionService implementation

        public void TriggerAction(string action)
        {
            // An unknown key returns without raising the event.
            if (!_actionMappings.TryGetValue(action, out var mappedAction))
                return;

            var exceptions = new List<Exception>();

            //Raise the event for each observer, collecting all exceptions that occured
            foreach (var handler in ActionTriggered?.GetInvocationList())
            {
                try
                {
                    // DynamicInvoke wraps a handler's exception in TargetInvocationException, so
                    // those wrappers are what gets collected and aggregated.
                    handler.DynamicInvoke(this, mappedAction);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }

        #endregion
    }
}
