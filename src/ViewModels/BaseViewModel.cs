/*
 * Base for the app's view models. It takes page arguments handed over through Utils.PageArgs and
 * forwards appearing and disappearing to nested Children. It also turns ValidationResult lists
 * into view-model results and announces them through the Validated event.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Forms;
using Wapps.Core;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class BaseViewModel : ViewModelBase
    {
        protected const int DefaultToastDuration = 3;

        string _title;

        public event EventHandler<IList<ValidationResult>> Validated;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public IUserDialogs Dialogs { get; set; }

        public List<BaseViewModel> Children { get; set; } = new List<BaseViewModel>();

        public BaseViewModel() : base()
        {
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            if (Utils.PageArgs != null)
            {
                // The arguments are consumed once: they are copied into InputArgs and cleared so
                // the next page does not receive them. They must be a Dictionary<string, object>.
                InputArgs = (Dictionary<string, object>)Utils.PageArgs;
                Utils.PageArgs = null;
            }

            // A RemoveSource argument removes the previous page once; the key is dropped so a
            // later appearance does not repeat it.
            if (InputArgs.ContainsKey("RemoveSource"))
            {
                RemoveSourcePage();
                InputArgs.Remove("RemoveSource");
            }

            // Children are notified after the parent has processed its own arguments.
            foreach (var child in Children)
            {
                child.OnViewAppearing();
            }
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            foreach (var child in Children)
            {
                child.OnViewDisappearing();
            }
        }


        public void SetValidationResult(ValidationResult result)
        {
            SetValidationResults(new List<ValidationResult> { result });
        }


        protected void SetValidationResults(IList<ValidationResult> results)
        {
            // Convert to Core Wapps validation results
            var viewModelResults = new List<ViewModelResult>(results);

            // Set the validation results
            SetResults(viewModelResults);
            // Validated is raised after SetResults with the original list, not the converted one.
            Validated?.Invoke(this, results);
        }


        protected void NavigateBack()
        {
            NavigateBackDelegate?.Invoke();
        }

        protected void RemoveSourcePage()
        {
            FUtils.RemovePreviousPage();
        }
    }
}
