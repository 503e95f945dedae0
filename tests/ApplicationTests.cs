/*
 * The Application tab: the membership application's jobs typed on the phone on ApplicationPage (its
 * steps, the terms and signature pages, CompletePage) against stubs/Server, then the validation
 * rules its steps rest on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Plugin.Segmented.Control;
using Stubs.Phone;
using Xunit;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace QUABETO.Recruitment.Tests
{
    /// <summary>
    /// Joins the xUnit collection whose AppFixture is built once and shared, so every test here
    /// drives the same App, phone and in-process server, and the collection's tests run one at a
    /// time. Whatever one test leaves behind, such as the page on screen or the applications stored
    /// on the server, is still there for the next. That is why each test reopens the tab and reads
    /// only the last stored application.
    /// </summary>
    [Collection("App")]
    public class ApplicationTests
    {
        /// <summary>
        /// The shared fixture, handed in by xUnit through the constructor; every phone command and
        /// every piece of main-thread work goes through it.
        /// </summary>
        readonly AppFixture _app;

        public ApplicationTests(AppFixture app)
        {
            _app = app;
        }

        // The Application tab of the menu shown after logging in, on its first step.
        void Open()
        {
            // Logs in with the fixture's fixed IMD number and password and loads the essentials
            // before the menu page is built.
            _app.LogIn();
            // Setting MainPage inside Run happens on the phone's main thread and waits until the
            // app is idle, so the fresh menu replaces whatever page the previous test left.
            _app.Run(() => _app.App.MainPage = new TabMenuPage());
            _app.Phone("tab Application");
        }

        /// <summary>
        /// Fills every field of the personal step with fixed values, and only the first name
        /// varies. PayInFullByCard passes an empty one to provoke the required-field error. The SSN
        /// typed here, 123456789, is what PayByAch later expects back as the cart owner,
        /// 123-45-6789, after the app's formatting.
        /// </summary>
        void Personal(string first) => _app.Phone($"type \"First Name\" \"{first}\"", "type \"Last Name\" Sample", "type SSN 123456789",
            "type Address \"1 Main St\"", "type City Davie", "pick State Florida", "type \"Zip Code\" 33180", "type \"Home Phone\" 5555550100",
            "type Email alex@example.com", "type \"Confirm Email\" alex@example.com", "date \"Date of Birth\" 1990-01-01");

        // Premium, paid in full or financed, as an IMD, with or without All Access.
        string Plan(string payment, string allAccess) => _app.Phone("tap Plan", $"segment \"How would you like to pay\" {payment}",
            "segment \"be an IMD\" Yes", $"segment \"All Access\" {allAccess}");

        /// <summary>
        /// The host's and placement's SSNs typed here are the ones PayInFullByCard later expects to
        /// find encrypted in the stored application.
        /// </summary>
        void Upline() => _app.Phone("tap Upline", "type \"Host Name\" \"Jamie Host\"", "type \"Host SSN\" 222222222",
            "type \"Placement Name\" \"Lee Placement\"", "type \"Placement SSN\" 333333333");

        // Accepts the terms page on the screen; returns the screen after it.
        string Accept() => _app.Phone("tap SwAccept", "tap Accept");

        /// <summary>
        /// Types the card on the payment screen that is open. The expiry is December of the year
        /// after next, so it is always in the future whatever day the tests run.
        /// </summary>
        void Card(string number, string name) => _app.Phone($"type \"Account Number\" {number}", $"type \"Name as it appears\" \"{name}\"",
            "pick \"Exp. Month\" 12", $"pick \"Exp. Year\" {DateTime.Today.Year + 2}");

        // Done asks for the applicant's signature first; signed, the application goes and CompletePage shows the answer.
        string Sign()
        {
            // The first Done must land on SignaturePage; the assert fails here if Done showed
            // anything else, such as a validation alert.
            Assert.Contains("== SignaturePage", _app.Phone("tap Done"));
            // Only the second Done, after a stroke is drawn, is expected to reach CompletePage.
            var screen = _app.Phone("draw", "tap Done");
            Assert.Contains("== CompletePage", screen);
            // Returns the rest of the "LblMessage:" line of the rendered screen. In .NET's Regex
            // the dot stops at a newline, so only that line is captured, and a missing label gives
            // an empty string rather than an exception.
            return Regex.Match(screen, "LblMessage: (.*)").Groups[1].Value;
        }

        /// <summary>
        /// Reads the stored applications straight from the server with its own HttpClient, sending
        /// the token of the app's current session. It takes the last entry of the returned array,
        /// which is the one just sent because the collection's tests run one at a time; Last throws
        /// when the array is empty.
        /// </summary>
        JObject LastApplication()
        {
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.Instance.LoggedUserToken);
                return (JObject)JArray.Parse(http.GetStringAsync(_app.Url + "/api/Apps").Result).Last();
            }
        }

        /// <summary>
        /// Single throws when no payment has the given paymentFor or when more than one does, so
        /// each call also checks that the payment was sent exactly once.
        /// </summary>
        static JToken Payment(JObject app, string paymentFor) =>
            app["payments"].Single(p => (string)p["paymentFor"] == paymentFor);

        /// <summary>
        /// Follows the pay-in-full path by card from start to end: the required-field error, the
        /// terms page, the rule that the card name must match the applicant, the signature, the
        /// completion video, and what the server stored.
        /// </summary>
        [Fact]
        public void PayInFullByCard()
        {
            Open();
            Personal("");
            // With the first name blank, tapping Plan shows the required error under First Name.
            Assert.Contains("First Name *\nentry: \"\"\nlabel #LblError: is required", _app.Phone("tap Plan"));
            _app.Phone("type \"First Name\" Alex");
            // The quotes around Pay in full are part of the command text, as for any argument with
            // spaces; a one-word argument such as No is passed bare.
            Plan("\"Pay in full\"", "No");
            Upline();

            // The payment step opens on the membership agreement, and only Accept reveals the card
            // form.
            Assert.Contains("Premium Membership Agreement", _app.Phone("tap Payment"));
            var payment = Accept();
            // The name on the card is filled in beforehand from the first and last names typed in
            // the personal step.
            Assert.Contains("Name as it appears on card\nentry: \"Alex Sample\"", payment);
            // The same total must come back below in the completion message as the amount charged
            // today.
            Assert.Contains("Total: $338.95", payment);
            // A card name that differs from the applicant's is rejected with an alert on Done,
            // before the signature page.
            Card("4111111111111", "Someone Else");
            Assert.Contains("alert: The credit card name must match with the applicants name", _app.Phone("tap Done"));
            // The alert is dismissed and the name corrected; Sign then taps Done again.
            _app.Phone("answer Ok", "type \"Name as it appears\" \"Alex Sample\"");
            var message = Sign();
            // The served video plays when its player is tapped.
            var video = $"video: {_app.Url}/api/wistia/files/complete-540.mp4 [";
            // The player starts Idle. Its address is built from the fixture's server URL because
            // the server replaces each {server} placeholder with the request's own scheme and
            // host.
            Assert.Contains(video + "Idle]", _app.Phone("show"));
            var screen = _app.Phone("tap complete-540.mp4");
            // Polls in half-second waits, at most 20 of them (about 10 s), until the player
            // reports Completed; the assert after the loop fails if it never does.
            for (int i = 0; i < 20 && !screen.Contains(video + "Completed]"); i++)
                screen = _app.Phone("wait 0.5");
            Assert.Contains(video + "Completed]", screen);
            // Close leaves a blank application.
            Assert.Contains("First Name *\nentry: \"\"", _app.Phone("tap Close"));
            // The app's current application is reset as well as the screen, to an empty first name
            // rather than null.
            Assert.Equal("", ApplicationService.CurrentApplication.FirstName);

            var app = LastApplication();
            // The expected message embeds the id the server gave this application, so the text is
            // checked against the stored record rather than against a fixed number.
            Assert.Equal(message, "Thank you Alex Sample, application #" + app["applicationId"] + " received: IMD registration, Premium membership paid in full. Charged today: $338.95.");
            // The membership payment must carry card type id 1 for the card typed above.
            Assert.Equal(1, (int)Payment(app, "MEMBERSHIP_21")["creditCard"]["creditCardTypeID"]);
            // The host's and the placement's SSNs go encrypted, as the applicant's.
            foreach (var field in new[] { "ssnEnc", "hostSSNOrIDEnc", "sponserSSNOrIDEnc" })
                Assert.Matches("^[A-Za-z0-9+/]{40,}=*$", (string)app["person"][field]);
        }

        [Fact]
        public void PayByAch()
        {
            Open();
            Personal("Achim");
            Plan("\"Pay in full\"", "No");
            Upline();
            _app.Phone("tap Payment");
            Accept();
            // Switching the payment segment to ACH must show the ACH authorization text.
            Assert.Contains("ACH Authorization", _app.Phone("segment SegPayment ACH"));
            _app.Phone("tap \"I agree to the ACH terms\"", "type \"Checking Account Name\" \"Achim Sample\"",
                "type \"Checking Routing Number\" 125108366", "type \"Checking Account Number\" 12345678");
            // The phone asks once for the camera.
            if (_app.Phone("tap \"Take photo of check\"").Contains("access your camera"))
                _app.Phone("answer Allow");
            // Whether or not the permission prompt appeared, a check photo must now be attached.
            Assert.Contains("Check photo: ", _app.Phone("show"));
            Sign();
            // Center 2500 shops for the new member: the catalogue opens with the cart made theirs.
            Assert.Contains("== ProductsMenuPage", _app.Phone("tap \"Center 2500\""));
            // The cart's owner is the applicant's SSN as the app formats it: the 123456789 typed
            // in Personal becomes 123-45-6789.
            Assert.Equal("123-45-6789", CartService.Current.Owner);

            var ach = Payment(LastApplication(), "MEMBERSHIP_21")["ach"];
            // The check photo must reach the server, and the account number must not go as typed.
            Assert.False(string.IsNullOrEmpty((string)ach["imageOfCheckEnc"]));
            Assert.NotEqual("12345678", (string)ach["accountNumberEnc"]);
        }

        [Fact]
        public void Financing()
        {
            Open();
            Personal("Fina");
            Plan("Financing", "No");
            // The list of financing terms must include the 24-month plan.
            Assert.Contains("24 months at 12.9% APR", _app.Phone("tap \"Financing Terms\""));
            // A term must be chosen before the credit application opens.
            Assert.DoesNotContain("Current living status", _app.Phone("tap \"Credit Application\""));
            // "row 1" chooses a term, the one that is later sent as financingTermID 2 and shown as
            // 24 months. Only then does the credit application open so its fields can be filled.
            _app.Phone("row 1", "tap \"Credit Application\"", "pick \"Current living status\" Rent",
                "type \"Number of years at current residence\" 2", "type \"Number of months at current residence\" 6",
                "type Drivers D1234567", "pick State Florida", "type \"Employer name\" \"Sample Employer\"",
                "type \"Employer address\" \"2 Work Ave\"", "type \"Employer city\" Miami", "pick \"Employer state\" Florida",
                "type \"Employer Zip Code\" 33101", "type \"Number of years employed\" 5", "type \"Number of months employed\" 1",
                "type \"Business Phone\" 5555550199", "type Occupation Sales", "type Salary 30000", "pick \"Salary per\" Year",
                "pick \"Best time\" P.M.", "pick \"Best place\" Home");
            Upline();

            _app.Phone("tap Payment");
            // The first Accept clears the agreement that Payment opens on. The screen after it
            // holds the financing terms, which must name the applicant and the 24-month term, and
            // a second Accept clears those too.
            var terms = Accept();
            Assert.Contains("Financing terms for Fina Sample", terms);
            Assert.Contains("over 24 months", terms);
            Accept();
            Card("4111111111111", "Fina Sample");
            var message = Sign();
            _app.Phone("tap Close");
            // The next applicant accepts the financing terms anew.
            Assert.False(((ApplicationPage)PhonePlatform.CurrentPage).ViewModel.AcceptedFinancingTC);

            var app = LastApplication();
            // The typed salary reaches the server unchanged, as the string 30000.
            Assert.Equal("30000", (string)app["caricoApplication"]["salary"]);
            // The membership payment carries the id of the term chosen with "row 1".
            Assert.Equal(2, (int)Payment(app, "MEMBERSHIP_21")["financingTermID"]);
            Assert.Contains("Premium membership financed over 24 months", message);
        }

        /// <summary>
        /// Runs twice. With Same payment, the All Access charge must use the first card typed, so
        /// its last four digits are 1111 (from 4111111111111). With Different payment it must use
        /// the second card, ending 0004 (from 5500000000000004).
        /// </summary>
        [Theory]
        [InlineData("Same payment", "1111")]
        [InlineData("Different payment", "0004")]
        public void AllAccessSameOrDifferentPayment(string payment, string lastFour)
        {
            Open();
            Personal("Alma");
            Plan("\"Pay in full\"", "Yes");
            Upline();
            _app.Phone("tap Payment");
            Accept();
            Card("4111111111111", "Alma Sample");
            // Opens the All Access payment step and chooses whether it reuses the first card.
            _app.Phone("tap \"All Access Payment\"", $"segment SegUseSamePayment \"{payment}\"");
            // A different payment needs its own card.
            if (payment == "Different payment")
            {
                // With a different payment chosen and its card still empty, Done raises an error
                // alert that names Account Number, and the alert must be dismissed before the card
                // is typed.
                Assert.Contains("alert \"Error\": Account Number", _app.Phone("tap Done"));
                _app.Phone("answer Ok");
            }
            Card("5500000000000004", "Alma Sample");
            Sign();
            _app.Phone("tap Close");

            var app = LastApplication();
            // tnallAccess goes to the server as the number 1 when All Access was answered Yes.
            Assert.Equal(1, (int)app["person"]["tnallAccess"]);
            Assert.Equal(lastFour, (string)Payment(app, "TNALLACCESS_MONTHLY")["creditCard"]["lastFour"]);
        }

        // Declined terms leave the payment step closed; accepted, it opens.
        [Fact]
        public void PaymentOpensOnlyWithTheTermsAccepted()
        {
            Open();
            Personal("Dana");
            Plan("\"Pay in full\"", "No");
            Upline();
            Assert.Contains("Premium Membership Agreement", _app.Phone("tap Payment"));
            // Decline must not open the card form.
            Assert.DoesNotContain("Name as it appears", _app.Phone("tap Decline"));
            // Tapping Payment again brings the terms back, and only Accept then opens the form.
            _app.Phone("tap Payment");
            Assert.Contains("Name as it appears", Accept());
        }

        // A step is shown only for its choice in Plan; hidden, it is skipped when the next step opens.
        [Fact]
        public void HiddenStepsAreSkipped()
        {
            Open();
            Personal("Hilda");
            // The button lines of the three steps that Pay in full with All Access No hides and
            // that Financing with All Access Yes shows.
            var steps = new[] { "button: Financing Terms", "button: Credit Application", "button: All Access Payment" };

            var plan = Plan("\"Pay in full\"", "No");
            Assert.All(steps, step => Assert.DoesNotContain(step, plan));
            // A tap on another segment tells the plan once.
            int changes = 0;
            // On the main thread, finds the SegmentedControl labelled with the pay question,
            // climbs two parents to its TNSegmentedCell, and counts that cell's ValueChanged. The
            // handler sits on that cell alone, so the following All Access tap is not counted.
            _app.Run(() => ((TNSegmentedCell)Commands.Find("How would you like to pay", i => i.Element is SegmentedControl, "").Element.Parent.Parent).ValueChanged += (s, e) => changes++);
            plan = _app.Phone("segment \"How would you like to pay\" Financing", "segment \"All Access\" Yes");
            // One change, for the single tap on the pay segment.
            Assert.Equal(1, changes);
            Assert.All(steps, step => Assert.Contains(step, plan));
            plan = _app.Phone("segment \"How would you like to pay\" \"Pay in full\"", "segment \"All Access\" No");
            Assert.All(steps, step => Assert.DoesNotContain(step, plan));
            // With those steps hidden again, tapping Upline still opens the host fields.
            Assert.Contains("Host Name", _app.Phone("tap Upline"));
        }

        [Fact]
        public void RulesFieldAndForm()
        {
            // The name is required and may hold at most 5 characters; the code must be exactly 9
            // characters (Between 9, 9) and made only of digits.
            var name = new Field<string> { Title = "Name", Rules = Rules.Create().MaxCharacters(5).Required() };
            var code = new Field<string> { Title = "Code", Rules = Rules.Create().Between(9, 9).Regex("^[0-9]+$") };
            var form = new Form { Fields = new List<Field> { name, code } };

            // Messages come in field order. The empty code is reported as too short rather than
            // required because it has no Required rule.
            Assert.Equal(new[] { "Name is required", "Code is too short" }, form.Validate().Select(r => r.Message));
            Assert.True(form.WasValidated);
            name.Value = "Alexander";
            code.Value = "12345678x";
            // Alexander has 9 characters, more than the 5 allowed; 12345678x has the right length
            // but fails the digits-only pattern.
            Assert.Equal(new[] { "Name can only be 5 characters long", "Code is invalid" }, form.Validate().Select(r => r.Message));
            name.Value = "Alex";
            code.Value = "123456789";
            Assert.Empty(form.Validate());
            // Reset clears the values and the validated flag together.
            form.Reset();
            Assert.Null(name.Value);
            Assert.False(form.WasValidated);
            // A disabled form reports nothing, even though both fields are empty again after
            // Reset.
            form.Enabled = false;
            Assert.Empty(form.Validate());
        }

        [Fact]
        public void FormattingAndCardTypes()
        {
            var phone = new Field<string>();
            phone.Value = "5555550100";
            // The ten digits are split 3-3-4 with dashes.
            VMUtils.FormatPhoneField(phone);
            Assert.Equal("555-555-0100", phone.Value);
            var ssn = new Field<string> { Value = "123456789" };
            // The nine digits are split 3-2-4.
            VMUtils.FormatSSNField(ssn);
            Assert.Equal("123-45-6789", ssn.Value);
            // The space is dropped and the letter upper-cased before the 3-2-4 split, so 12345
            // 678a becomes 123-45-678A.
            Assert.Equal("123-45-678A", VMUtils.FormatSSNOrIMD("12345 678a"));
            // A month/year expiry parses to the first day of that month, and month 13 gives null
            // instead of throwing.
            Assert.Equal(new DateTime(2030, 12, 1), VMUtils.TryParseExpirationDate("12/2030"));
            Assert.Null(VMUtils.TryParseExpirationDate("13/2030"));

            Assert.Equal(PaymentMethod.CreditCardType.Visa, PaymentMethod.GetCreditCardType("4111111111111"));
            Assert.Equal(PaymentMethod.CreditCardType.Master, PaymentMethod.GetCreditCardType("5500000000000004"));
            Assert.Equal(PaymentMethod.CreditCardType.Discover, PaymentMethod.GetCreditCardType("6011000000000004"));
            // A number that matches no card type, such as 1234, gives Unknown rather than an
            // error.
            Assert.Equal(PaymentMethod.CreditCardType.Unknown, PaymentMethod.GetCreditCardType("1234"));
        }
    }
}
