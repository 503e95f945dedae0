/*
 * The Application tab: the membership application's jobs through its view models (and, for the
 * hidden-step rule, its page) against stubs/Server, then the validation rules its steps rest on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using QUABETO.Recruitment.Core.ViewModels.Application;
using Xamarin.Forms;
using Xunit;
using ZalveTo;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Application;

namespace QUABETO.Recruitment.Tests
{
    [Collection("App")]
    public class ApplicationTests
    {
        readonly AppFixture _app;

        public ApplicationTests(AppFixture app)
        {
            _app = app;
        }

        // The steps in ApplicationPage's order; hidden steps are marked the way the wizard marks them.
        class Wizard
        {
            public ApplicationViewModel Host = new ApplicationViewModel();
            public PersonalViewModel Personal = new PersonalViewModel();
            public PlanViewModel Plan = new PlanViewModel();
            public FinancingTermsViewModel Terms = new FinancingTermsViewModel();
            public FinancingApplicationViewModel Credit = new FinancingApplicationViewModel();
            public UplineViewModel Upline = new UplineViewModel();
            public PaymentViewModel Payment = new PaymentViewModel();
            public TNAllAccessPaymentViewModel AllAccess = new TNAllAccessPaymentViewModel();

            public Wizard(bool financing, bool allAccess)
            {
                Host.Children.AddRange(new BaseViewModel[] { Personal, Plan, Terms, Credit, Upline, Payment, AllAccess });
                Terms.IsStepVisible = Credit.IsStepVisible = financing;
                AllAccess.IsStepVisible = allAccess;
            }

            public void FillPersonal(string first)
            {
                var p = Personal;
                p.FirstName.Value = first; p.LastName.Value = "Sample"; p.SSN.Value = "123456789";
                p.Address.Value = "1 Main St"; p.City.Value = "Davie"; p.State.Value = "Florida"; p.ZipCode.Value = "33180";
                p.HomePhone.Value = "5555550100"; p.Email.Value = p.EmailVerify.Value = "alex@example.com";
                Personal.DateOfBirth.Value = DateTime.Today.AddYears(-30);
            }

            // Fills Personal, Plan and Upline and closes them as the page does (validate, then save).
            public void FillFirstSteps(string first, int payment, int allAccess)
            {
                FillPersonal(first);
                Close(Personal);
                Plan.MemberShipType.Value = 0;
                Plan.PaymentMethod.Value = payment;
                Plan.BeIMD.Value = 1;
                Plan.TNAllAccess.Value = allAccess;
                Close(Plan);
                Upline.HostName.Value = "Jamie Host";
                Upline.HostSSN.Value = "222-22-2222";
                Upline.PlacementName.Value = "Lee Placement";
                Upline.PlacementSSN.Value = "333-33-3333";
                Close(Upline);
            }
        }

        static void Close(IWizardStep step)
        {
            Assert.True(step.ValidateAndShowErrors(), string.Join("; ", step.Form?.Validate().Select(r => r.Message) ?? new string[0]));
            step.Save();
        }

        static void FillCard(PaymentBaseViewModel payment, string number, string name)
        {
            payment.CCAccountNumber.Value = number;
            payment.CCName.Value = name;
            payment.CCExpDateMonth.Value = "12";
            payment.CCExpDateYear.Value = (DateTime.Today.Year + 2).ToString();
        }

        static async Task<string> Terms(PaymentMode mode)
        {
            var vm = new TermsAndConditionsViewModel { PaymentMode = mode };
            vm.OnViewAppearing();
            await AppFixture.Until(() => vm.Terms != "");
            return vm.Terms;
        }

        // Done without a signature asks for one; with it the application goes and Finished carries the answer.
        static async Task<string> Send(Wizard w)
        {
            var codes = new List<string>();
            w.Host.ResultsHandler = results => codes.AddRange(results.Select(r => r.Code + " " + r.Message));
            string message = null;
            w.Host.Finished += (m, ssn, method) => message = m;
            w.Host.SaveCommand.Execute(null);
            Assert.StartsWith(ApplicationViewModel.SignatureMissingError + " ", codes.Single());
            codes.Clear();
            w.Host.SignatureImage = new byte[] { 1, 2, 3 };
            w.Host.SaveCommand.Execute(null);
            await AppFixture.Until(() => message != null || codes.Count > 0);
            Assert.Empty(codes);
            Assert.StartsWith("Thank you", message);
            return message;
        }

        JObject LastApplication()
        {
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.Instance.LoggedUserToken);
                return (JObject)JArray.Parse(http.GetStringAsync(_app.Url + "/api/Apps").Result).Last();
            }
        }

        static JToken Payment(JObject app, string paymentFor) =>
            app["payments"].Single(p => (string)p["paymentFor"] == paymentFor);

        [Fact]
        public void PayInFullByCard()
        {
            _app.LogIn();
            var message = _app.Run(async () =>
            {
                var w = new Wizard(false, false);
                w.FillPersonal("");
                Assert.False(w.Personal.ValidateAndShowErrors());
                Assert.Equal("First Name is required", w.Personal.FirstName.ValidationResult.Message);
                w.FillFirstSteps("Alex", 0, 0);

                Assert.Contains("Premium Membership Agreement", await Terms(PaymentMode.PayInFull));
                w.Payment.OnViewAppearing();
                Assert.Equal("Alex Sample", w.Payment.CCName.Value);
                Assert.Equal(299.00 + 39.95, w.Payment.Total, 2);
                FillCard(w.Payment, "4111111111111", "Alex Sample");
                Close(w.Payment);
                return await Send(w);
            });

            var app = LastApplication();
            Assert.Equal(message, "Thank you Alex Sample, application #" + app["applicationId"] + " received: IMD registration, Premium membership paid in full. Charged today: $338.95.");
            Assert.Equal(1, (int)Payment(app, "MEMBERSHIP_21")["creditCard"]["creditCardTypeID"]);
            Assert.Equal("", ApplicationService.CurrentApplication.FirstName);
        }

        [Fact]
        public void PayByAch()
        {
            _app.LogIn();
            Wizard w = null;
            _app.Run(async () =>
            {
                w = new Wizard(false, false);
                w.FillFirstSteps("Achim", 0, 0);
                await AppFixture.Until(() => w.Payment.Terms != "");
                Assert.Contains("ACH Authorization", w.Payment.Terms);
                w.Payment.OnViewAppearing();
                w.Payment.PaymentSelected = 1;
                w.Payment.IsAchTermsAccepted = ApplicationService.CurrentApplication.IsAchTermsAccepted = true;
                w.Payment.ACHName.Value = "Achim Sample";
                w.Payment.ACHRoutingNumber.Value = "125108366";
                w.Payment.ACHAccountNumber.Value = "12345678";
                w.Payment.UploadCheckButtonCommand.Execute(null);
            });
            // The phone asks once for the camera.
            if (_app.Phone("show").Contains("access your camera"))
                _app.Phone("answer Allow");
            _app.Run(async () =>
            {
                await AppFixture.Until(() => w.Payment.CheckImage != null);
                Close(w.Payment);
                await Send(w);
            });

            var ach = Payment(LastApplication(), "MEMBERSHIP_21")["ach"];
            Assert.False(string.IsNullOrEmpty((string)ach["imageOfCheckEnc"]));
            Assert.NotEqual("12345678", (string)ach["accountNumberEnc"]);
        }

        [Fact]
        public void Financing()
        {
            _app.LogIn();
            string terms = null;
            var message = _app.Run(async () =>
            {
                var w = new Wizard(true, false);
                w.FillFirstSteps("Fina", 1, 0);
                await w.Terms.GetFinancingTerms();
                Assert.False(w.Terms.ValidateAndShowErrors());
                w.Terms.SelectItem(w.Terms.FinancingTerms.First(t => t.Months == 24));
                Close(w.Terms);

                var c = w.Credit;
                c.LivingStatus.Value = "Rent"; c.NumberOfYears.Value = "2"; c.NumberOfMonths.Value = "6";
                c.DriversLicence.Value = "D1234567"; c.State.Value = "Florida"; c.EmployerName.Value = "Sample Employer";
                c.EmployerAddress.Value = "2 Work Ave"; c.EmployerCity.Value = "Miami"; c.EmployerState.Value = "Florida";
                c.EmployerZipCode.Value = "33101"; c.NumberOfYearsEmployed.Value = "5"; c.NumberOfMonthsEmployed.Value = "1";
                c.BusinessPhone.Value = "5555550199"; c.Occupation.Value = "Sales"; c.Salary.Value = "30000";
                c.SalaryPer.Value = "Year"; c.BestTimeReached.Value = "P.M."; c.BestPlaceReached.Value = "Home";
                Close(w.Credit);

                terms = await Terms(PaymentMode.Financing);
                w.Payment.OnViewAppearing();
                FillCard(w.Payment, "4111111111111", "Fina Sample");
                Close(w.Payment);
                return await Send(w);
            });

            Assert.Contains("Financing terms for Fina Sample", terms);
            Assert.Contains("over 24 months", terms);
            var app = LastApplication();
            Assert.Equal("30000", (string)app["caricoApplication"]["salary"]);
            Assert.Equal(2, (int)Payment(app, "MEMBERSHIP_21")["financingTermID"]);
            Assert.Contains("Premium membership financed over 24 months", message);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void AllAccessSameOrDifferentPayment(int useSamePayment)
        {
            _app.LogIn();
            _app.Run(async () =>
            {
                var w = new Wizard(false, true);
                w.FillFirstSteps("Alma", 0, 1);
                w.Payment.OnViewAppearing();
                FillCard(w.Payment, "4111111111111", "Alma Sample");
                Close(w.Payment);
                w.AllAccess.UseSamePayment = useSamePayment;
                Assert.Equal(useSamePayment == 0, w.AllAccess.ValidateAndShowErrors());
                FillCard(w.AllAccess, "5500000000000004", "Alma Sample");
                Close(w.AllAccess);
                await Send(w);
            });

            var app = LastApplication();
            Assert.Equal(1, (int)app["person"]["tnallAccess"]);
            var card = Payment(app, "TNALLACCESS_MONTHLY")["creditCard"];
            Assert.Equal(useSamePayment == 0 ? "1111" : "0004", (string)card["lastFour"]);
        }

        [Fact]
        public void ShopForTheNewMember()
        {
            Type navigated = null;
            _app.Run(() =>
            {
                var vm = new CompleteViewModel { Owner = "123-45-6789" };
                vm.NavigationHandler = (type, args, modal) => navigated = type;
                vm.Center2500Command.Execute(null);
            });
            Assert.Equal("123-45-6789", CartService.Current.Owner);
            Assert.Equal(typeof(ProductsMenuViewModel), navigated);
        }

        // A hidden step is hidden for the page and its view model alike, so it is neither opened nor sent.
        [Fact]
        public void HiddenStepsAreSkipped()
        {
            _app.LogIn();
            _app.Run(() =>
            {
                var page = (ApplicationPage)Wapps.Forms.ViewsManager.CreateView<ApplicationViewModel>();
                var wizard = page.FindByName<WizardView>("Wizard");
                bool[] Visible() => page.ViewModel.Children.Select(c => ((IWizardStep)c).IsStepVisible).ToArray();

                Assert.Equal(new[] { true, true, false, false, true, true, false }, Visible());
                Assert.False(wizard.OpenStep(2, false));
                page.SetFinancingOptionsVisible(true);
                page.SetTNAllAccessVisible(true);
                Assert.Equal(new[] { true, true, true, true, true, true, true }, Visible());
                Assert.True(wizard.OpenStep(2, false));
                Assert.True(wizard.Steps[2].ContentView.IsVisible);
                Assert.False(wizard.Steps[0].ContentView.IsVisible);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void RulesFieldAndForm()
        {
            var name = new Field<string> { Title = "Name", Rules = Rules.Create().MaxCharacters(5).Required() };
            var code = new Field<string> { Title = "Code", Rules = Rules.Create().Between(9, 9).Regex("^[0-9]+$") };
            var form = new Form { Fields = new List<Field> { name, code } };

            Assert.Equal(new[] { "Name is required", "Code is too short" }, form.Validate().Select(r => r.Message));
            Assert.True(form.WasValidated);
            name.Value = "Alexander";
            code.Value = "12345678x";
            Assert.Equal(new[] { "Name can only be 5 characters long", "Code is invalid" }, form.Validate().Select(r => r.Message));
            name.Value = "Alex";
            code.Value = "123456789";
            Assert.Empty(form.Validate());
            form.Reset();
            Assert.Null(name.Value);
            Assert.False(form.WasValidated);
            form.Enabled = false;
            Assert.Empty(form.Validate());
        }

        [Fact]
        public void FormattingAndCardTypes()
        {
            var phone = new Field<string>();
            phone.Value = "5555550100";
            VMUtils.FormatPhoneField(phone);
            Assert.Equal("555-555-0100", phone.Value);
            var ssn = new Field<string> { Value = "123456789" };
            VMUtils.FormatSSNField(ssn);
            Assert.Equal("123-45-6789", ssn.Value);
            Assert.Equal("123-45-678A", VMUtils.FormatSSNOrIMD("12345 678a"));
            Assert.Equal(new DateTime(2030, 12, 1), VMUtils.TryParseExpirationDate("12/2030"));
            Assert.Null(VMUtils.TryParseExpirationDate("13/2030"));

            Assert.Equal(PaymentMethod.CreditCardType.Visa, PaymentMethod.GetCreditCardType("4111111111111"));
            Assert.Equal(PaymentMethod.CreditCardType.Master, PaymentMethod.GetCreditCardType("5500000000000004"));
            Assert.Equal(PaymentMethod.CreditCardType.Discover, PaymentMethod.GetCreditCardType("6011000000000004"));
            Assert.Equal(PaymentMethod.CreditCardType.Unknown, PaymentMethod.GetCreditCardType("1234"));
        }
    }
}
