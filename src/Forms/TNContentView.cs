/*
 * Base of the views that make up a wizard's steps. It holds the step's view model and hands the
 * view model's validation results to ViewModel_Validated, which shows them as an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public class TNContentView : ContentView
    {
        BaseViewModel _boundViewModel;

        public BaseViewModel ViewModel => BindingContext as BaseViewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (_boundViewModel != null)
                _boundViewModel.Validated -= ViewModel_Validated;
            _boundViewModel = ViewModel;
            if (_boundViewModel != null)
            {
                _boundViewModel.Validated += ViewModel_Validated;
                _boundViewModel.Dialogs = Acr.UserDialogs.UserDialogs.Instance;
            }
        }

        protected virtual void ViewModel_Validated(object sender, IList<ValidationResult> results)
        {
            var result = results.FirstOrDefault();
            if (result != null)
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", result.Message, "Ok");
        }
    }
}
