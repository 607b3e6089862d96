/*
 * Gives view models a base that raises PropertyChanged when a bound value changes. Properties keep
 * a backing field and route writes through SetProperty, which skips equal values, runs an optional
 * callback and then raises the event under the caller's member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CalmeTo.Services;
using Xamarin.Forms;

namespace CalmeTo.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each read calls DependencyService.Get, so the view model holds no instance of its own.
        /// </summary>
        public IDataStore<Models.Products> DataStore => DependencyService.Get<IDataStore<Models.Products>>();
        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {
            // Compares with EqualityComparer<T>.Default and returns false without raising anything
            // when the value is unchanged.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // onChanged runs before the event, so listeners already see any state it updates.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The local copy means the null check and the call use the same handler list, even if
            // subscribers change in between.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
