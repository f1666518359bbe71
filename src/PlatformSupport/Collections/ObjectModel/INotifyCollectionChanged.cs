/*
 * Exposes a CollectionChanged event; its handler takes the sender and the Specialized namespace's
 * change arguments.
 */
namespace PlatformSupport.Collections.ObjectModel
{
    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, PlatformSupport.Collections.Specialized.NotifyCollectionChangedEventArgs e);
}
