// Stand-in for Prism (Prism.Mvvm.BindableBase), written for this app from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = null)
            => SetProperty(ref backingStore, value, null, propertyName);

        /// <summary>Equal values change nothing; otherwise notifyAlso runs before PropertyChanged.</summary>
        protected bool SetProperty<T>(ref T backingStore, T value, Action notifyAlso, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;
            backingStore = value;
            notifyAlso?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Unlike Prism, where SetProperty is virtual and notifications pass through a virtual
        /// OnPropertyChanged(PropertyChangedEventArgs), nothing here can be overridden.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        [Obsolete("Use RaisePropertyChanged")]
        protected void OnPropertyChanged(string propertyName) => RaisePropertyChanged(propertyName);
    }
}
