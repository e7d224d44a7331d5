using System.Collections.ObjectModel;

namespace ValtaNix.UI
{
    /// <summary>
    /// Observable list of the decoding sources offered to decoders.
    /// </summary>
    internal class UIDecodingSourceCollection : ObservableCollection<UIDecodingSource>
    {
    }
}
