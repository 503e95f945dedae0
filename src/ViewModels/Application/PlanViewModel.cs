/*
 * Wizard step for choosing the plan. Each choice is held as an integer option index in a Field:
 * membership type, payment mode, whether to become an IMD and whether to add All Access. There is
 * no Form; validation only rejects choosing neither an IMD nor a membership. Save maps the indices
 * onto the current application. Appearing and disappearing are announced through events before the
 * base handling runs.
 */
using System;
using Xamarin.Forms;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;

namespace ZalveTo.Recruitment.ViewModels.Application
{
    public class PlanViewModel : BaseViewModel, IWizardStep
    {
        #region private memebers
        private Field _memberShipType;
        private Field _paymentMethod;
        private Field _beIMD;
        private Field _tnAllAccess;
        #endregion
        #region events
        /// <summary>
        /// Raised from OnViewAppearing and OnViewDisappearing so subscribers can react to the
        /// view's lifecycle.
        /// </summary>
        public event Action ViewAppearing;
        public event Action ViewDisappearing;
        #endregion
        #region Public properties
        /// <summary>
        /// Null because this step has no rule-based form; ValidateAndShowErrors checks the choices
        /// by hand.
        /// </summary>
        public Form Form => null;
        public bool IsValidForm { get; set; }
        public bool IsStepVisible { get; set; }
        public Field MemberShipType
        {
            get { return _memberShipType; }
            set { SetProperty(ref _memberShipType, value); }
        }
        public Field PaymentMethod
        {
            get { return _paymentMethod; }
            set { SetProperty(ref _paymentMethod, value); }
        }
        public Field BeIMD
        {
            get { return _beIMD; }
            set { SetProperty(ref _beIMD, value); }
        }
        public Field TNAllAccess
        {
            get { return _tnAllAccess; }
            set { SetProperty(ref _tnAllAccess, value); }
        }
        #endregion

        #region Constructor
        public PlanViewModel()
        {
            IsStepVisible = true;
            // Index 0 is the default, which Save maps to Premium.
            MemberShipType = new Field
            {
                Value = 0,
                Title = "Which type of membership would you like?"
            };
            PaymentMethod = new Field
            {
                Value = 0,
                Title = "How would you like to pay?"
            };
            BeIMD = new Field
            {
                Value = 0,
                Title = "Would you like to be an IMD?",
            };
            // Has effect only when BeIMD is 1; otherwise Save clears All Access.
            TNAllAccess = new Field
            {
                Value = 0,
                Title = "Would you like to purchase QUABETO All Access?"
            };
        }
        #endregion
        #region BaseViewModel
        public override void OnViewAppearing()
        {
            // Subscribers are notified before the base class handles the event.
            ViewAppearing?.Invoke();
            base.OnViewAppearing();
        }
        public override void OnViewDisappearing()
        {
            ViewDisappearing?.Invoke();
            base.OnViewDisappearing();
        }
        #endregion
        #region Public methods
        public void Save()
        {
            Core.Domain.Application app = ApplicationService.CurrentApplication;
            // Value must hold a boxed int for this cast. Only 1 means yes; any other number means
            // no.
            app.IMD = ((int)BeIMD.Value == 1);
            // All Access is kept only for IMDs, so choosing it without IMD saves false.
            if(app.IMD)
            {
                app.TNAllAccess = ((int)TNAllAccess.Value == 1);
            }
            else
            {
                app.TNAllAccess = false;
            }
            // Maps 0 to Premium and 1 to Standard. Any other index, such as 2, means no
            // membership.
            switch ((int)MemberShipType.Value)
            {
                case 0:
                    app.MembershipType = MembershipType.Premium;
                    break;
                case 1:
                    app.MembershipType = MembershipType.Standard;
                    break;
                default:
                    app.MembershipType = MembershipType.None;
                    break;
            }
            // Only 0 means pay in full; every other index selects financing.
            if ((int)PaymentMethod.Value == 0)
            {
                app.PaymentMode = Core.Domain.PaymentMode.PayInFull;
            }
            else
            {
                app.PaymentMode = Core.Domain.PaymentMode.Financing;
            }
        }
        public bool ValidateAndShowErrors()
        {
            IsValidForm = true;
            // Fails only for no IMD with membership index 2. Index 2 with BeIMD 1 passes and saves
            // as MembershipType.None.
            if ((int)BeIMD.Value == 0 && (int)MemberShipType.Value == 2)
            {
                SetValidationResult(new ErrorResult(@"You must choose to purchase either a Membership and/or become an IMD"));
                IsValidForm = false;
            }
            return IsValidForm;
        }
        #endregion
    }
}
