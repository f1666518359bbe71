// Stand-in for the collection-change event data of the PlatformSupport portability library, which both delegate
// files under src/PlatformSupport name; nothing in the game raises or reads it.
namespace PlatformSupport.Collections.Specialized
{
    public class NotifyCollectionChangedEventArgs : System.EventArgs { }
}
