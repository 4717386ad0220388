// Stand-in for the PureMVC C# single-core library (plugin stand-in): the View and Model singletons holding mediators, their interests and proxies.
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Core
{
    public class View
    {
        static readonly object syncRoot = new object();
        static View instance;
        readonly Dictionary<string, IMediator> mediatorMap = new Dictionary<string, IMediator>();
        readonly Dictionary<string, List<IMediator>> observerMap = new Dictionary<string, List<IMediator>>();

        protected View() { }
        public static View Instance { get { lock (syncRoot) return instance ?? (instance = new View()); } }

        public void RegisterMediator(IMediator mediator)
        {
            lock (syncRoot)
            {
                // A null mediator is ignored here, where the library reads its MediatorName at
                // once and throws a NullReferenceException.
                if (mediator == null || mediatorMap.ContainsKey(mediator.MediatorName)) return;
                mediatorMap[mediator.MediatorName] = mediator;
                IList<string> interests = mediator.ListNotificationInterests();
                if (interests != null)
                    foreach (string name in interests)
                    {
                        if (name == null) continue;
                        if (!observerMap.TryGetValue(name, out var list)) observerMap[name] = list = new List<IMediator>();
                        if (!list.Contains(mediator)) list.Add(mediator);
                    }
            }
            mediator.OnRegister();
        }

        public IMediator RetrieveMediator(string mediatorName)
        {
            // A null name gives null here, where the library's dictionary lookup throws an
            // ArgumentNullException.
            lock (syncRoot) return mediatorName != null && mediatorMap.TryGetValue(mediatorName, out var m) ? m : null;
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            IMediator mediator;
            lock (syncRoot)
            {
                if (mediatorName == null || !mediatorMap.TryGetValue(mediatorName, out mediator)) return null;
                mediatorMap.Remove(mediatorName);
                var empty = new List<string>();
                foreach (var pair in observerMap)
                {
                    pair.Value.Remove(mediator);
                    if (pair.Value.Count == 0) empty.Add(pair.Key);
                }
                foreach (string name in empty) observerMap.Remove(name);
            }
            mediator.OnRemove();
            return mediator;
        }

        // Each interested mediator is called in registration order; the list is copied first so a
        // mediator may register or remove mediators while the notification is being delivered.
        public void NotifyObservers(INotification notification)
        {
            IMediator[] targets;
            lock (syncRoot)
            {
                if (notification?.Name == null || !observerMap.TryGetValue(notification.Name, out var list)) return;
                targets = list.ToArray();
            }
            foreach (IMediator mediator in targets) mediator.HandleNotification(notification);
        }
    }

    public class Model
    {
        static readonly object syncRoot = new object();
        static Model instance;
        readonly Dictionary<string, IProxy> proxyMap = new Dictionary<string, IProxy>();

        protected Model() { }
        public static Model Instance { get { lock (syncRoot) return instance ?? (instance = new Model()); } }

        public void RegisterProxy(IProxy proxy)
        {
            // A null proxy returns quietly here, where the library reads its ProxyName and throws.
            if (proxy == null) return;
            lock (syncRoot) proxyMap[proxy.ProxyName] = proxy;
            proxy.OnRegister();
        }

        public IProxy RetrieveProxy(string proxyName)
        {
            lock (syncRoot) return proxyName != null && proxyMap.TryGetValue(proxyName, out var p) ? p : null;
        }

        public IProxy RemoveProxy(string proxyName)
        {
            IProxy proxy;
            lock (syncRoot)
            {
                if (proxyName == null || !proxyMap.TryGetValue(proxyName, out proxy)) return null;
                proxyMap.Remove(proxyName);
            }
            proxy.OnRemove();
            return proxy;
        }
    }
}
