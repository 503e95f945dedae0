/*
 * Turns an exception from a view model operation into what the user sees. An unauthorized error
 * logs the user out and opens the login screen. Every other exception becomes a single error
 * result on the view model.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Services;

namespace ZalveTo.Recruitment.ViewModels
{
    public class ExceptionsManager
    {
        public static void Manage(BaseViewModel vm, Exception ex)
        {
            if (ex is UnauthorizedAccessException)
            {
                AuthenticationService.Logout();
                vm.NavigateTo<LoginViewModel>();
            }
            else if (ex is WebException || ex is TaskCanceledException)
            {
                // A cancelled task gets the same connection message as a WebException.
                vm.SetValidationResult(new ErrorResult("Check your internet connection and try again."));
            }
            else if (ex is JsonSerializationException)
            {
                vm.SetValidationResult(new ErrorResult("Communication error. Try again later."));
            }
            else
            {
                // Any other exception shows its own Message text, unchanged.
                vm.SetValidationResult(new ErrorResult(ex.Message));
            }
        }
    }
}
