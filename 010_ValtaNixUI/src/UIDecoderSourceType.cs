/*
 * Enumerates decoder source kinds with fixed numeric values 0 through 3.
 */
using System.Windows;
namespace ValtaNix.UI
{
    enum UIDecoderSourceType
    {
        None = 0
        ,UserDefined = 1
        ,Encoder = 2
        ,Mixed = 3
    }
}
