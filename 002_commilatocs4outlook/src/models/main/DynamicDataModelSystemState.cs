/*
 * Holds process-wide server availability state behind one eagerly created instance. The flag and
 * the queue of availability checks sit in static fields, so every reader of Instance sees the same
 * values. Setting ServerAvailability raises a change notification through ModelBase, while adding
 * to or replacing the queue raises none.
 */
using System.Collections.Concurrent;
using com.milato.cs4outlook.models.main.dataobjects;

namespace com.milato.cs4outlook.models.main
{
    internal class DynamicDataModelSystemState : ModelBase
    {
        /// <summary>
        /// This singleton instance keeps track of the global application state regarding the server availability.
        /// <para/>It keeps a <see cref="ConcurrentQueue{T}"/> of <see cref="AvailabilityCheckObj"/> objects.
        /// </summary>
        #region singleton
        public static DynamicDataModelSystemState Instance => instance;
        #endregion singleton

        #region properties
        private static volatile DynamicDataModelSystemState instance = new DynamicDataModelSystemState();
        private static volatile bool _serverAvailability = false;
        private static ConcurrentQueue<AvailabilityCheckObj> _serverAvailabilityCheckList = new ConcurrentQueue<AvailabilityCheckObj>();

        public bool ServerAvailability
        {
            set
            {
                _serverAvailability = value;
                OnPropertyChanged("ServerAvailability");
            }
            get => _serverAvailability;
        }
        public ConcurrentQueue<AvailabilityCheckObj> ServerAvailabilityCheckList 
        {
            get => _serverAvailabilityCheckList;
            set
            {
                // Replacing the queue swaps the static field, so any caller still holding the old
                // queue keeps using that one.
                _serverAvailabilityCheckList = value;
            }
        }



        #endregion properties
    }
}
