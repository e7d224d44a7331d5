/*
 * Holds any UIDevice wrapper and raises change notifications when items are added or removed.
 */
using ValtaNix.Core;
using System.Collections.ObjectModel;

namespace ValtaNix.UI
{
    internal class UIDeviceCollection : ObservableCollection<UIDevice>
    {
    }
}
