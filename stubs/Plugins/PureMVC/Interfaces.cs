// Stand-in for the PureMVC C# single-core library (plugin stand-in): the interfaces the project's mediators and proxies use.
using System.Collections.Generic;

namespace PureMVC.Interfaces
{
    /// <summary>
    /// Unlike the library's INotification, this one has no Type property.
    /// </summary>
    public interface INotification
    {
        string Name { get; }
        object Body { get; set; }
    }

    public interface INotifier
    {
        void SendNotification(string notificationName, object body = null);
    }

    public interface IMediator : INotifier
    {
        string MediatorName { get; }
        object ViewComponent { get; set; }
        IList<string> ListNotificationInterests();
        void HandleNotification(INotification notification);
        void OnRegister();
        void OnRemove();
    }

    public interface IProxy : INotifier
    {
        string ProxyName { get; }
        void OnRegister();
        void OnRemove();
    }

    public interface IFacade : INotifier
    {
        IProxy RemoveProxy(string proxyName);
        void RegisterMediator(IMediator mediator);
        IMediator RetrieveMediator(string mediatorName);
        IMediator RemoveMediator(string mediatorName);
    }
}
