/*
 * Base of the app's pages. It binds the page to its view model: appearing and disappearing are
 * passed on, navigation asked by the view model goes through the view registry, busy shows the
 * loading dialog and results are shown as an alert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Acr.UserDialogs;
using Wapps.Core;
using Xamarin.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public class TNContentPage : ContentPage
    {
        /// <summary>
        /// Holds the view model this page subscribed to, so the handler can be removed from it when
        /// the binding context is replaced; otherwise an earlier view model would keep driving this
        /// page's loading dialog.
        /// </summary>
        BaseViewModel _boundViewModel;

        public BaseViewModel ViewModel => BindingContext as BaseViewModel;

        public bool UseLoadingDialog { get; set; } = true;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Unsubscribe before taking the new context, so the page never listens to two view
            // models at once.
            if (_boundViewModel != null)
                _boundViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _boundViewModel = ViewModel;
            // A binding context that is not a BaseViewModel makes ViewModel null through the as
            // cast, and the page is then left unbound.
            if (_boundViewModel == null)
                return;

            _boundViewModel.PropertyChanged += ViewModel_PropertyChanged;
            _boundViewModel.Dialogs = UserDialogs.Instance;
            // The modal flag picks the stack: true pushes the new page modally, false pushes it
            // onto this page's navigation stack.
            _boundViewModel.NavigationHandler = (toViewModel, args, modal) =>
            {
                if (modal)
                    NavigateModalTo(toViewModel, args);
                else
                    NavigateTo(toViewModel, args);
            };
            // CloseHandler pops the modal stack and NavigateBackDelegate pops the normal stack, so
            // a view model must use the one that matches how its page was shown.
            _boundViewModel.CloseHandler = async () => await Navigation.PopModalAsync();
            _boundViewModel.NavigateBackDelegate = async () => await Navigation.PopAsync();
            _boundViewModel.ResultsHandler = ResultSetted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.OnViewAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.OnViewDisappearing();
        }

        protected virtual void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsBusy changes are acted on, and only while UseLoadingDialog is true; IsBusy
            // true shows the loading dialog and false hides it.
            if (e.PropertyName == nameof(ViewModel.IsBusy) && UseLoadingDialog)
            {
                if (ViewModel.IsBusy)
                    UserDialogs.Instance.ShowLoading();
                else
                    UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Only the first result's message is shown, in an alert with an empty title; an empty list
        /// shows nothing.
        /// </summary>
        public virtual void ResultSetted(IList<ViewModelResult> results)
        {
            var result = results.FirstOrDefault();
            if (result != null)
                DisplayAlert("", result.Message, "Ok");
        }

        protected virtual async void NavigateTo(Type toViewModel, Dictionary<string, object> args = null)
        {
            await Navigation.PushAsync(CreatePage(toViewModel, args));
        }

        protected virtual async void NavigateModalTo(Type toViewModel, Dictionary<string, object> args = null)
        {
            await Navigation.PushModalAsync(CreatePage(toViewModel, args));
        }

        /// <summary>
        /// The tab is picked by the enum's integer value used as an index into the tab page's
        /// children, so the order of TabbedViewModelType must match the order in which TabMenuPage
        /// adds its tabs.
        /// </summary>
        protected void NavigateTo(TabbedViewModelType tab)
        {
            TabMenuPage.Current.CurrentPage = TabMenuPage.Current.Children[(int)tab];
        }

        static Page CreatePage(Type toViewModel, Dictionary<string, object> args)
        {
            var page = Wapps.Forms.ViewsManager.CreateView(toViewModel);
            // When args are given, the new page's binding context must be a ViewModelBase, or this
            // cast throws InvalidCastException.
            if (args != null)
                ((ViewModelBase)page.BindingContext).InputArgs = args;
            return page;
        }
    }
}
