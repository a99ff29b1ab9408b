using de.BrileTia.Core;
using de.BrileTia.Core.Collection;
using de.BrileTia.Core.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace de.BrileTia.Metro.Dialogs.ImportExport
{
    /// <summary>
    /// Contains a collection of <see cref="FieldAssignment"/> objects.
    /// </summary>
    internal class FieldAssignmentCollection : SynchronizedCollection<FieldAssignment, TargetField, TargetFieldCollection>, IIsLoading
    {
        /// <summary>
        /// Used as a concurrent set; the byte value is ignored. A set keyed by assignment means
        /// repeated loading notifications from one assignment count only once.
        /// </summary>
        private ConcurrentDictionary<FieldAssignment, byte> loadingAssignments = new ConcurrentDictionary<FieldAssignment, byte>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="targetFields">The collection of target objects to keep the <see cref="Collection.SynchronizedCollection{TWatchedItem, TItem, TWatched}.WatchedCollection"/> synchronized.</param>
        public FieldAssignmentCollection(TargetFieldCollection targetFields) 
            : base(targetFields)
        {
        }

        /// <summary>
        /// Represents the method that will handle an event when property <see cref="IsLoading"/> has changed.
        /// </summary>
        public event LSValueEventHandler<IIsLoading, Boolean> IsLoadingChanged;

        /// <summary>
        /// Returns true if one or more <see cref="FieldAssignment"/> is in loading state.
        /// </summary>
        public Boolean IsLoading
        {
            // True while at least one assignment has reported loading and not yet reported done.
            get { return loadingAssignments.Count > 0; }
        }

        /// <summary>
        /// Gets the actual target fields collection
        /// </summary>
        public new TargetFieldCollection WatchedCollection => base.WatchedCollection;

        protected override FieldAssignment CreateItem(TargetField item)
        {
            var f = new FieldAssignment(item);
            // Subscribed here and unsubscribed in OnItemRemoved so removed assignments stop
            // affecting IsLoading.
            f.IsLoadingChanged += FieldAssignment_IsLoadingChanged;
            return f;
        }

        protected override void OnItemRemoved(FieldAssignment item)
        {
            // A removed assignment still marked loading is taken out of the set here, since its
            // later reports are no longer heard.
            item.IsLoadingChanged -= FieldAssignment_IsLoadingChanged;
            Byte b;
            if (loadingAssignments.TryRemove(item, out b))
            {
                IsLoadingChanged?.Invoke(this, IsLoading);
                RaisePropertyChanged(nameof(IsLoading));
            }
            base.OnItemRemoved(item);
        }

        private void FieldAssignment_IsLoadingChanged(IIsLoading source, LSGenericEventArgs<Boolean> e)
        {
            FieldAssignment fieldAssignment = (FieldAssignment)source;
            if (e.Value)
            {
                loadingAssignments.TryAdd(fieldAssignment, 0);
            }
            else
            {
                Byte b;
                loadingAssignments.TryRemove(fieldAssignment, out b);
            }
            // Both notifications fire on every change, even if the aggregate IsLoading value did
            // not flip.
            IsLoadingChanged?.Invoke(this, IsLoading);
            RaisePropertyChanged(nameof(IsLoading));
        }    
    }
}
