/*
 * Drives a multi-step application whose Children are wizard steps. SaveCommand validates every
 * visible step and requires a signature. It then stores the signature, saves each visible step
 * into ApplicationService.CurrentApplication and submits it asynchronously. Finished is raised
 * with the server answer, the SSN and the payment method. Validation failures go to
 * SetValidationResults, and exceptions go to ExceptionsManager and the logger.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Forms;
using QUABETO.Recruitment.Core.Helpers;
using Wapps.Core;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class ApplicationViewModel : BaseViewModel
    {
        /// <summary>
        /// Numeric code attached to the signature FieldErrorResult when no signature image is
        /// present.
        /// </summary>
        public const int SignatureMissingError = 562345;
        public const int ServerError = 55241;
        ICommand _saveCommand;
        byte[] _signatureImage;

        /// <summary>
        /// Receives the answer from SaveApplicationAsync, the SSN and the payment method captured
        /// just before submission.
        /// </summary>
        public event Action<string, string, Core.PaymentMethod> Finished;

        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(SendApplicaiton));        

        public byte[] SignatureImage
        {
            get { return _signatureImage; }
            set { SetProperty(ref _signatureImage, value); }
        }

        //Added to handle Terms and Conditions Texts
        public bool AcceptedTCMemberOnly { get; set; }
        public bool AcceptedTCIMD { get; set; }
        public bool AcceptedTCBoth { get; set; }
        public bool AcceptedFinancingTC { get; set; }


        public ApplicationViewModel()
        {
        }


        public void SaveStep(int stepIndex)
        {
            // Every child must implement IWizardStep and stepIndex must fall within Children;
            // otherwise the cast gives null or the index throws.
            var step = Children[stepIndex] as IWizardStep;
            step.Save();
        }

        async void SendApplicaiton()
        {
            try
            {
                IOC.Get<IGlobalHelper>().HideKeyboard();

                bool valid = true;

                List<ValidationResult> allValidationResult = new List<ValidationResult>();
                // Every visible step is checked instead of stopping at the first failure, so all
                // errors are shown together. The Form results only feed the display, while
                // ValidateAndShowErrors alone decides validity.
                foreach (BaseViewModel child in Children)
                {
                    var step = child as IWizardStep;
                    if (step.IsStepVisible)
                    {
                        var result = step.Form?.Validate();
                        if (result != null && result.Count > 0)
                        {
                            allValidationResult.AddRange(result);
                        }

                        if (!step.ValidateAndShowErrors())
                        {
                            valid = false;
                        }
                    }
                }

                if (!valid)
                {
                    SetValidationResults(allValidationResult);
                    return;
                }

                // The signature is checked only once every visible step has passed.
                if (SignatureImage == null)
                {
                    
                    SetValidationResult(new FieldErrorResult("signature", "", SignatureMissingError));
                    return;
                }

                Core.ApplicationService.CurrentApplication.Signature = SignatureImage;

                foreach (BaseViewModel child in Children)
                {
                    var step = child as IWizardStep;
                    if(step.IsStepVisible)
                    {
                        step.Save();  
                    }

                }

                // Captured after the steps have saved and before submission, then handed to
                // Finished unchanged.
                string ssn = Core.ApplicationService.CurrentApplication.SSN;
                PaymentMethod paymentMethod = Core.ApplicationService.CurrentApplication.PaymentMethod;

                // With TNAllAccess on and no payment method chosen for it, the main payment method
                // is reused.
                if (Core.ApplicationService.CurrentApplication.TNAllAccess && Core.ApplicationService.CurrentApplication.TNAllAccessPaymentMethod == null)
                    Core.ApplicationService.CurrentApplication.TNAllAccessPaymentMethod = Core.ApplicationService.CurrentApplication.PaymentMethod;

                IsBusy = true;


                //Initialize the switch  as false so that only the user gets to see it when required
                Core.ApplicationService.CurrentApplication.IsAchTermsAccepted = false;

                // IsBusy stays true for the server call and is cleared either here or in the
                // catch.
                string answer = await Core.ApplicationService.SaveApplicationAsync();                 
                IsBusy = false;

                Finished?.Invoke(answer, ssn, paymentMethod);   
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ExceptionsManager.Manage(this, ex);
                Logger.Error(ex, nameof(SendApplicaiton));
            }
        }
    }
}
