/*
 * Base for cache services started by Autofac: when Autofac calls Start, the instance subscribes
 * itself to the event aggregator, so subclasses that implement IHandle receive events. It also
 * builds API clients from a session's server address and session id.
 */
using Calrofen.OutlookPlugin.ClientApi;
using Caliburn.Micro;
using Autofac;
using System;

namespace Calrofen.OutlookPlugin.Integration
{
    public abstract class CacheServiceBase : IStartable
    {
        private readonly IEventAggregator events;
        protected CacheServiceBase(IEventAggregator events)
        {
            this.events = events;
        }

        public IEventAggregator EventAggregator { get { return events; } }

        void IStartable.Start()
        {
            events.Subscribe(this);
        }

        /// <summary>
        /// Each call returns a new client; nothing is kept here.
        /// </summary>
        protected CalrofenClientApi CreateClientApi(ClientApiSessionInfo session)
        {
            return new CalrofenClientApi()
            {
                BaseUrl = session.ServerAddress,
                SessionId = session.SessionId,
            };
        }
    }
}
