/*
 * Kinds of collection change, plus a handler delegate taking the sender and change arguments.
 */
namespace PlatformSupport.Collections.Specialized
{
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Move,      
        Reset
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
