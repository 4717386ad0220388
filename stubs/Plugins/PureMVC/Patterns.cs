// Stand-in for the PureMVC C# single-core library (plugin stand-in): Facade, Notifier, Mediator, Proxy and Notification.
using System.Collections.Generic;
using PureMVC.Core;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Notification : INotification
    {
        public Notification(string name, object body) { Name = name; Body = body; }
        public string Name { get; }
        public object Body { get; set; }
    }

    // Every Facade shares the View and Model singletons; Instance is the first Facade created
    // (a subclass such as the project's own facade), or a plain one made on first use.
    public class Facade : IFacade
    {
        protected static readonly object m_staticSyncRoot = new object();
        protected static volatile IFacade m_instance;
        protected readonly View m_view = View.Instance;
        protected readonly Model m_model = Model.Instance;

        /// <summary>
        /// Construction here creates no controller and runs no facade initialization, unlike the
        /// library's Facade, which sets up model, controller and view when it is built.
        /// </summary>
        protected Facade() { lock (m_staticSyncRoot) { if (m_instance == null) m_instance = this; } }

        public static IFacade Instance
        {
            get
            {
                if (m_instance == null) lock (m_staticSyncRoot) { if (m_instance == null) new Facade(); }
                return m_instance;
            }
        }

        public virtual void RegisterProxy(IProxy proxy) => m_model.RegisterProxy(proxy);
        public virtual IProxy RetrieveProxy(string proxyName) => m_model.RetrieveProxy(proxyName);
        public virtual IProxy RemoveProxy(string proxyName) => m_model.RemoveProxy(proxyName);
        public virtual void RegisterMediator(IMediator mediator) => m_view.RegisterMediator(mediator);
        public virtual IMediator RetrieveMediator(string mediatorName) => m_view.RetrieveMediator(mediatorName);
        public virtual IMediator RemoveMediator(string mediatorName) => m_view.RemoveMediator(mediatorName);
        public virtual void NotifyObservers(INotification notification) => m_view.NotifyObservers(notification);
        /// <summary>
        /// Notifications are sent without a type here, while the library's SendNotification also
        /// takes a type argument.
        /// </summary>
        public virtual void SendNotification(string notificationName, object body = null) => NotifyObservers(new Notification(notificationName, body));
    }

    public class Notifier : INotifier
    {
        // Typed as the class Facade, so inside subclasses both `Facade.Instance` (the type's static)
        // and `Facade.RegisterMediator(...)` (this property) compile.
        protected Facade Facade => (Facade)PureMVC.Patterns.Facade.Instance;
        public virtual void SendNotification(string notificationName, object body = null) => Facade.SendNotification(notificationName, body);
    }

    public class Mediator : Notifier, IMediator
    {
        public const string NAME = "Mediator";
        protected string m_mediatorName;
        protected object m_viewComponent;

        public Mediator(string mediatorName) : this(mediatorName, null) { }
        public Mediator(string mediatorName, object viewComponent) { m_mediatorName = mediatorName ?? NAME; m_viewComponent = viewComponent; }

        public virtual string MediatorName => m_mediatorName;
        public object ViewComponent { get => m_viewComponent; set => m_viewComponent = value; }
        public virtual IList<string> ListNotificationInterests() => new List<string>();
        public virtual void HandleNotification(INotification notification) { }
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }

    /// <summary>
    /// Unlike the library's Proxy, this one holds no Data object.
    /// </summary>
    public class Proxy : Notifier, IProxy
    {
        public const string NAME = "Proxy";
        protected string m_proxyName;

        public Proxy(string proxyName) { m_proxyName = proxyName ?? NAME; }

        public virtual string ProxyName => m_proxyName;
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }
}
