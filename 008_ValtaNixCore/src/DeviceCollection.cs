/*
 * Gathers IGarvevikDevice items in an ObservableCollection, which notifies listeners whenever its
 * contents change.
 */
using System.Collections.ObjectModel;

namespace ValtaNix.Core
{
    public class DeviceCollection : ObservableCollection<IGarvevikDevice>
    {
        #region Constructor
        public DeviceCollection() 
        {

        }
        #endregion
    }
}
