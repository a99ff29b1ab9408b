/*
 * Progress object for UI binding: each setter stores its value and raises PropertyChanged for that
 * property, and Cancel and Increment raise notices for the property they change.
 */
using System.Runtime.CompilerServices;
using System.Threading;

namespace de.BrileTia.Core.UI
{
    public class NotifyProgress : NotifyBase, IProgress
    {
        public NotifyProgress() { }
        /// <summary>
        /// With only canCancel given, CanCancel becomes fixed; pass canCancelIsReadOnly false to
        /// allow setting it later. The parameterless constructor leaves CanCancel false and
        /// settable, because the field defaults to false.
        /// </summary>
        public NotifyProgress(bool canCancel, bool canCancelIsReadOnly = true)
        {
            _CanCancel = canCancel;
            this.canCancelIsReadOnly = canCancelIsReadOnly; 
        }

        private readonly bool canCancelIsReadOnly;

        private bool _CanCancel;
        public bool CanCancel { get => _CanCancel; set
            {
                if (canCancelIsReadOnly) { throw new System.InvalidOperationException(); } 
                _CanCancel = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsCanceled;
        public bool IsCanceled => _IsCanceled;

        private bool _IsIndeterminate;
        public bool IsIndeterminate { get => _IsIndeterminate; set { _IsIndeterminate = value; RaisePropertyChanged();} }

        private long _Max;
        public long Max { get => _Max; set { _Max = value; RaisePropertyChanged(); } }

        private string _Message;
        public string Message { get => _Message; set { _Message = value; RaisePropertyChanged(); } }

        private long _Min;
        public long Min { get => _Min; set { _Min = value; RaisePropertyChanged(); } }

        private long _Value;
        /// <summary>
        /// Interlocked.Exchange keeps this write atomic with respect to Increment called on other
        /// threads.
        /// </summary>
        public long Value { get => _Value; set { Interlocked.Exchange(ref _Value, value); RaisePropertyChanged();} }

        public void Cancel()
        {
            // Cancel throws unless CanCancel is true, and the notice names IsCanceled explicitly
            // because CallerMemberName would supply Cancel.
            if(!CanCancel) { throw new System.InvalidOperationException(); }
            _IsCanceled = true; RaisePropertyChanged(nameof(IsCanceled));
        }

        public long Increment() 
        {
            // Returns the new value, so 4 becomes 5 and 5 is returned; the notice names Value
            // because CallerMemberName would give Increment.
            var v = Interlocked.Increment(ref _Value);
            RaisePropertyChanged(nameof(Value)); 
            return v;
        }
    }
}
