/*
 * Carries the synchronization step in progress and an error flag as two plain get/set properties
 * over private fields, with no validation; a new instance starts with default field values, so
 * HasErrors is false.
 */
namespace ERPAdaptor {
    /// <summary>
    /// this class is AEC to connector info tranfer.
    /// </summary>
    
    public class SynchronizeArgs {
        private SyncAction syncAction;
        private bool bHasErrors;

        public SynchronizeArgs(){
        }
        //The synchronization action currently being performed

        public SyncAction SyncStep {
            get { return syncAction; }
            set { syncAction = value; }
        }

        // Set to true if an exception / error occurs

        public bool HasErrors {
            get { return bHasErrors; }
            set { bHasErrors = value; }
        }
    }
}
