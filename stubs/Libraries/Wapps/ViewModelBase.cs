// Stands in for Wapps.Core's view-model base: property notification, busy flag, navigation arguments and navigation requests passed to the hosting page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Wapps.Core
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
            => PropertyChanged?.Invoke(this, args);

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private Dictionary<string, object> _inputArgs = new Dictionary<string, object>();
        public Dictionary<string, object> InputArgs
        {
            get => _inputArgs;
            set { _inputArgs = value ?? new Dictionary<string, object>(); OnPropertyChanged(); }
        }

        public Action NavigateBackDelegate { get; set; }

        // Set by the hosting page: (view-model type, args, modal).
        public Action<Type, Dictionary<string, object>, bool> NavigationHandler { get; set; }
        public Action CloseHandler { get; set; }
        public Action<IList<ViewModelResult>> ResultsHandler { get; set; }

        public void NavigateTo<TViewModel>(Dictionary<string, object> args = null)
            => NavigationHandler?.Invoke(typeof(TViewModel), args, false);

        public void NavigateModalTo<TViewModel>(Dictionary<string, object> args = null)
            => NavigationHandler?.Invoke(typeof(TViewModel), args, true);

        protected void NavigateClose() => CloseHandler?.Invoke();

        protected string Localize(string key) => key;

        protected void SetResults(IList<ViewModelResult> results) => ResultsHandler?.Invoke(results);

        public virtual void OnViewAppearing() { }
        public virtual void OnViewDisappearing() { }
        public virtual void Loaded() { }
    }
}
