/*
 * Loads the financing terms offered for the current application's membership type and state, lets
 * the user pick one, and stores that choice on the current application. GetFinancingTerms must run
 * before SelectItem, which loops over the loaded collection. A reload builds a fresh collection
 * and marks the earlier choice again by its FinancingTermID. ValidateAndShowErrors passes only
 * after a term has been selected.
 */
using Acr.UserDialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZalveTo;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using QUABETO.Recruitment.Core.Domain;
using QUABETO.Recruitment.Core.Services;
using Xamarin.Forms;

namespace QUABETO.Recruitment.Core.ViewModels.Application
{
    public class FinancingTermsViewModel : BaseViewModel, ZalveTo.Recruitment.Forms.IWizardStep
    {


        public FinancingTermsViewModel()
        {
            _financingTermsService = IOC.Get<IFinancingTermsService>();
            _userDialogs = IOC.Get<IUserDialogs>();

            IsStepVisible = true;
        }

        #region "Properties"
        /// <summary>
        /// This step has no Form; whether it is valid depends only on a term being selected.
        /// </summary>
        public Form Form
        {
            get { return null; }
        }

        public bool IsValidForm { get; set; }

        public bool IsStepVisible { get; set; }
        private readonly IFinancingTermsService _financingTermsService;
        private readonly IUserDialogs _userDialogs;
        private FinancingTerms _selectedFinancingTerms;
        private ObservableCollection<FinancingTerms> _financingTerms;

        public ObservableCollection<FinancingTerms> FinancingTerms
        {
            get { return _financingTerms; }
            set
            {
                SetProperty(ref _financingTerms, value);
            }
        }

        public async Task GetFinancingTerms()
        {
            try
            {
                _userDialogs.ShowLoading();

                var app = ApplicationService.CurrentApplication;
                // MembershipType and State are narrowed to short and then widened to int for the
                // service. A value that cannot convert to short throws, and the catch below
                // handles it.
                short applicationTypeId = Convert.ToInt16(app.MembershipType);
                short stateId = Convert.ToInt16(app.State);
                var result = await _financingTermsService.GetFinancingTerms(applicationTypeId, stateId);
                if (result != null)
                {
                    // The selection is matched by FinancingTermID, not by reference, because the
                    // reloaded items are new objects; if no item matches, none is marked.
                    if (_selectedFinancingTerms != null)
                    {
                        var firstItem = result.FirstOrDefault(f => f.FinancingTermID == _selectedFinancingTerms.FinancingTermID);
                        if (firstItem != null)
                        {
                            firstItem.Selected = true;
                        }
                    }
                    // Replaced only when the service returns a list, so a null result leaves the
                    // earlier collection as it was.
                    FinancingTerms = new ObservableCollection<Domain.FinancingTerms>(result);
                }
            }
            catch (Exception ex)
            {
                ZalveTo.Recruitment.ViewModels.ExceptionsManager.Manage(this, ex);
            }
            finally
            {
                // Runs on success and on failure, so the loading indicator never stays on screen.
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Marks exactly the items whose FinancingTermID matches and clears all others. It needs
        /// FinancingTerms to be loaded, because the loop cannot run over a null collection.
        /// </summary>
        public void SelectItem(FinancingTerms financingTermsItem)
        {
            foreach (var item in FinancingTerms)
            {
                item.Selected = (item.FinancingTermID == financingTermsItem.FinancingTermID);
            }

            _selectedFinancingTerms = financingTermsItem;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the current choice, which may be null if ValidateAndShowErrors was skipped.
        /// </summary>
        public void Save()
        {
            ApplicationService.CurrentApplication.SelectedFinancingTerms = _selectedFinancingTerms;
        }

        public bool ValidateAndShowErrors()
        {
            IsValidForm = (_selectedFinancingTerms != null);

            return IsValidForm;
        }
        #endregion
    }
}
