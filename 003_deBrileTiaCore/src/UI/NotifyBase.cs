/*
 * Base for bindable objects that raise PropertyChanged, holding back every notification while the
 * object is initializing.
 */
using System.Runtime.CompilerServices;

namespace de.BrileTia.Core.UI
{
    [System.Serializable]
    public abstract class NotifyBase : InitObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribed handlers are not
        /// serialized along with the object.
        /// </summary>
        [field: System.NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            if (!IsInitializing && PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// An empty name signals that all properties may have changed, so listeners refresh once
        /// initialization ends; RaisePropertyChanged drops it while IsInitializing is still true.
        /// </summary>
        protected override void OnIsInitializingChanged(bool isInitializing)
        {
            base.OnIsInitializingChanged(isInitializing);
            RaisePropertyChanged(string.Empty);
        }
    }

    public abstract class NotifyBaseIHaveTypeInfo : NotifyBase, de.BrileTia.Core.Reflection.IHaveTypeInfo
    {
        /// <summary>
        /// The type info is looked up once per instance from the runtime type, and errorHandling is
        /// passed on to GetInfo.
        /// </summary>
        public NotifyBaseIHaveTypeInfo(ErrorHandling errorHandling = ErrorHandling.Throw)
        {
            Info = de.BrileTia.Core.Reflection.TypeInfoAttribute.GetInfo(this.GetType(), errorHandling);
        }
        public de.BrileTia.Core.Reflection.ITypeInfo Info { get; }
    }
}
