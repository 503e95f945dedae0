/*
 * Collects an applicant's personal, membership and payment choices and turns them into the nested
 * Obj payload built by GetApplicationData. Derived values such as ApplicationTypeId,
 * GetMemberType, GetPaymentType and salesType come from combinations of the IMD flag,
 * MembershipType and PaymentMethod. PaymentMode decides whether financing terms and the Carico
 * section are sent. GetApplicationData calls GetPayment once per product being paid for, and each
 * payment picks a PaymentMethod and passes account data through Crypto.Encrypt. Prices come from
 * GlobalService.SiteConfigs, and GetMemberPrice reads ApplicationService.CurrentApplication, so
 * that static must hold an application whenever a membership payment is built.
 */
using System;
using System.Collections.Generic;
using QUABETO.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class Application
    {
        /// <summary>
        /// Only the first and last names start as empty strings; every other string property stays
        /// null until it is set.
        /// </summary>
        public Application()
        {
            FirstName = "";
            LastName = "";
        }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string HomePhone { get; set; }
        public string SSN { get; set; }
        public string BusinessName { get; set; }
        public string ZipCode { get; set; }
        public string FaxPhone { get; set; }
        public string BusinessPhone { get; set; }
        public string CellPhone { get; set; }
        public string Occupation { get; set; }
        public DateTime DateOfBirth { get; set; }
        public MembershipType MembershipType { get; set; }
        /// <summary>
        /// Premium maps to 4, Standard maps to 2, and None or any other value maps to 0.
        /// </summary>
        public int ApplicationTypeId
        {
            get
            {
                return MembershipType == MembershipType.Premium ? 4 : (MembershipType == MembershipType.None) ? 0 : (MembershipType == MembershipType.Standard) ? 2 : 0;
            }
        }
        public PaymentMode PaymentMode { get; set; }
        public bool IMD { get; set; }
        public bool TNAllAccess { get; set; }
        public bool IsFinanced {
            get
            {
                return this.PaymentMode == PaymentMode.Financing;
            }
        }

        public string HostName { get; set; }
        public string HostSSN { get; set; }
        public string PlacementName { get; set; }
        public string PlacementSSN { get; set; }
        public bool PlacementLeft { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        /// <summary>
        /// TNAllAccess charges are taken from this method instead of PaymentMethod, so the two can
        /// differ.
        /// </summary>
        public PaymentMethod TNAllAccessPaymentMethod { get; set; }
        public bool IsAchTermsAccepted { get; set; }
        public FinancingTerms SelectedFinancingTerms { get; set; }
        public CaricoApplication CaricoApplication { get; set; }
        public byte[] Signature { get; set; }
        /// <summary>
        /// Without IMD the result is MemeberOnly whatever the membership; with IMD it is IMD when
        /// MembershipType is None and Both otherwise.
        /// </summary>
        public MemberType GetMemberType()
        {

            var appType = MemberType.MemeberOnly;
            if (IMD)
            {
                if (MembershipType == MembershipType.None)
                {
                    appType = MemberType.IMD;
                }
                else
                {
                    appType = MemberType.Both;
                }
            }
            return appType;            
        }

        /// <summary>
        /// When paying in full, Premium gets PremiumPrice and any other type, including None, gets
        /// StandardPrice. Every other mode charges DownPayment + SetUpFee, for example 100 + 25 =
        /// 125, and in that case SelectedFinancingTerms must be set.
        /// </summary>
        public double GetMemberPrice()
        {
            // Payment mode and membership type are read from
            // ApplicationService.CurrentApplication, not from this instance, while the financing
            // terms come from this instance.
            var app = ApplicationService.CurrentApplication;
            double amount = 0;
            if (app.PaymentMode == PaymentMode.PayInFull)
            {
                if (app.MembershipType == MembershipType.Premium)
                {
                    amount = GlobalService.SiteConfigs.PremiumPrice;
                }
                else
                {
                    amount = GlobalService.SiteConfigs.StandardPrice;
                }
            }
            else
            {
                amount = SelectedFinancingTerms.DownPayment + SelectedFinancingTerms.SetUpFee;
            }
            return amount;
        }
        /// <summary>
        /// Each option-list call builds a new list, so changes a caller makes to it do not carry
        /// over to later calls.
        /// </summary>
        public List<FieldOption> GetLivingStatusList()
        {
            return new List<FieldOption>() {
                new FieldOption() { Id = "1", Name = "Own" },
                new FieldOption() { Id = "2", Name = "Rent" },
                new FieldOption() { Id = "3", Name = "Live with relatives" }
            };
        }

        public List<FieldOption> GetSalaryPerList()
        {
            return new List<FieldOption>() {
                new FieldOption() { Id = "WK", Name = "Week" },
                new FieldOption() { Id = "MO", Name = "Month" },
                new FieldOption() { Id = "YR", Name = "Year" }};
        }

        public List<FieldOption> GetContactReachingList()
        {
            return new List<FieldOption>() {
                new FieldOption() { Id = "AM", Name = "A.M." },
                new FieldOption() { Id = "PM", Name = "P.M." },
                new FieldOption() { Id = "Evening", Name = "Evening" }};
        }
        /// <summary>
        /// The Ids are the strings "true" for Home and "false" for Work, not bool values.
        /// </summary>
        public List<FieldOption> GetContactPlaceList()
        {
            return new List<FieldOption>() {
                new FieldOption() { Id = "true", Name = "Home" },
                new FieldOption() { Id = "false", Name = "Work" }};
        }
        public object GetApplicationData(bool includePaymentsInfo)
        {
            // In the person section, SSN, sponsor SSN and host SSN go through Crypto.Encrypt. The
            // birth date is split into month, day and year; an unset DateOfBirth sends 1/1/1.
            // salesType is 2 for IMD with no membership, 1 for IMD with a membership, and 3
            // without IMD, mirroring GetMemberType. applicationIsFinanced is true for every mode
            // except PayInFull. tnAllAccess_Type is the monthly TNAllAccess price cast to int, so
            // any fractional part is dropped (9.99 would send 9), or 0 when TNAllAccess is off.
            return new Obj
            {
                ["person"] = new Obj
                {
                    ["personId"] = 0,
                    ["firstName"] = FirstName,
                    ["middleName"] = MiddleName,
                    ["lastName"] = LastName,
                    ["ssnEnc"] = Crypto.Encrypt(SSN),
                    ["company"] = BusinessName,
                    ["address1"] = Address,
                    ["city"] = City,
                    ["stateID"] = State,
                    ["zipCode"] = ZipCode,
                    ["email"] = Email,
                    ["dobMonth"] = DateOfBirth.Month,
                    ["dobDay"] = DateOfBirth.Day,
                    ["dobYear"] = DateOfBirth.Year,
                    ["sponsorName"] = PlacementName,
                    ["sponserSSNOrIDEnc"] = Crypto.Encrypt(PlacementSSN),
                    ["sponsorLR"] = PlacementLeft,
                    ["hostName"] = HostName,
                    ["hostSSNOrIDEnc"] = Crypto.Encrypt(HostSSN),
                    ["signatureEnc"] = GetUserSignature(), 
                    ["initials1"] = null,
                    ["initials2"] = null,
                    ["initials3"] = null,
                    ["initials4"] = null,
                    ["imdAgree"] = true,
                    ["memberAgree"] = true,
                    ["dataEntryCustomerID"] = 0,
                    ["ioDeduct"] = false,
                    ["paymentTypeID"] = GetPaymentType(),
                    ["applicationTypeID"] = ApplicationTypeId,
                    ["salesType"] = IMD ? ((MembershipType == MembershipType.None) ? 2 : 1) : 3,
                    ["applicationIsFinanced"] = PaymentMode != PaymentMode.PayInFull,
                    ["loggedInIMDNumber"] = 0,
                    ["occupation"] = Occupation,
                    ["applicationStatus"] = 0,
                    ["tnallAccess"] = TNAllAccess ? 1 : 0,
                    ["tnAllAccess_Type"] = (int)(TNAllAccess ? GlobalService.SiteConfigs.TNAllAccessPricePerMonth : 0),
                    ["message"] = null
                },
                ["phones"] = List.New((list) =>
                {
                    // The home phone is always sent, as type 1. It must be at least 12 characters
                    // in a layout like 555-123-4567: characters 0-2 are the area code, 4-6 the
                    // exchange and 8-11 the suffix, skipping the separators at 3 and 7. A null or
                    // shorter value throws.
                    var phone = new Obj();
                    phone["phoneTypeId"] = 1;
                    phone["areaCode"] = HomePhone.Substring(0, 3);
                    phone["exchange"] = HomePhone.Substring(4, 3);
                    phone["suffix"] = HomePhone.Substring(8, 4);
                    phone["ext"] = null;
                    list.Add(phone);
                    // Cell (2), business (3) and fax (4) are optional and added only when
                    // non-empty, using the same fixed layout. List order is home, cell, business,
                    // fax.
                    if (!string.IsNullOrEmpty(CellPhone))
                    {
                        phone = new Obj();
                        phone["phoneTypeId"] = 2;
                        phone["areaCode"] = CellPhone.Substring(0, 3);
                        phone["exchange"] = CellPhone.Substring(4, 3);
                        phone["suffix"] = CellPhone.Substring(8, 4);
                        phone["ext"] = null;
                        list.Add(phone);
                    }

                    if (!string.IsNullOrEmpty(BusinessPhone))
                    {
                        phone = new Obj();
                        phone["phoneTypeId"] = 3;
                        phone["areaCode"] = BusinessPhone.Substring(0, 3);
                        phone["exchange"] = BusinessPhone.Substring(4, 3);
                        phone["suffix"] = BusinessPhone.Substring(8, 4);
                        phone["ext"] = null;
                        list.Add(phone);
                    }
                    if (!string.IsNullOrEmpty(FaxPhone))
                    {
                        phone = new Obj();
                        phone["phoneTypeId"] = 4;
                        phone["areaCode"] = FaxPhone.Substring(0, 3);
                        phone["exchange"] = FaxPhone.Substring(4, 3);
                        phone["suffix"] = FaxPhone.Substring(8, 4);
                        phone["ext"] = null;
                        list.Add(phone);
                    }
                }),
                ["payments"] = List.New((list) =>
                {
                    // With payment details, GetPayment builds one entry per purchased product in
                    // the order IMD, TNAllAccess, membership. For example, IMD plus Standard plus
                    // TNAllAccess gives three entries.
                    if (includePaymentsInfo)
                    {
                        if (IMD)
                        {
                            var imdPayment = GetPayment(PaymentType.Imd);
                            list.Add(imdPayment);
                            // The TNAllAccess charge is added only alongside an IMD purchase.
                            // TNAllAccess set without IMD adds no payment here, though the person
                            // section still reports it.
                            if (TNAllAccess)
                            {
                                var tnPayment = GetPayment(PaymentType.TNAllAccess);
                                list.Add(tnPayment);
                            }
                        }

                        if (MembershipType != MembershipType.None)
                        {
                            var membershipPayment = GetPayment(PaymentType.MemberShip);
                            list.Add(membershipPayment);
                        }
                    }
                    else
                    {
                        // Without payment details, a single membership entry of type 1 is sent,
                        // priced by GetMemberPrice.
                        var payment = new Obj();
                        payment["paymentTypeID"] = 1;
                        // The ?. operator leaves financingTermID null when no terms were selected.
                        payment["financingTermID"] = SelectedFinancingTerms?.FinancingTermID;
                        //Membership type
                        payment["paymentFor"] = "MEMBERSHIP_21";
                        payment["paymentAmount"] = GetMemberPrice();
                        payment["ach"] = new Obj
                        {
                            ["accountNameEnc"] = "sample string 1",
                            ["accountNumberEnc"] = "sample string 2",
                            ["routingNumberEnc"] = "sample string 3",
                            ["checkOrSavings"] = true,
                            ["signatureEnc"] = "sample sring 4",
                            ["imageOfCheckEnc"] = "sample string 5"
                        };
                        list.Add(payment);

                    }
                }),
                ["caricoApplication"] = GetCaricoFinancingData()

            };
        }

        /// <summary>
        /// Returns null unless PaymentMode is Financing, so caricoApplication is null in the
        /// payload for every other mode. In financing mode CaricoApplication must be set, or the
        /// field reads throw NullReferenceException.
        /// </summary>
        private object GetCaricoFinancingData()
        {
            var data = new Obj();
            if (this.PaymentMode == PaymentMode.Financing)
            {
                data["livingYears"] = CaricoApplication.LivingYears;
                data["livingMonths"] = CaricoApplication.LivingMonths;
                data["livingStatus"] = CaricoApplication.LivingStatus;
                data["driversLicense"] = CaricoApplication.DriversLicense;
                data["stateOfIssue"] = CaricoApplication.StateOfIssue;
                data["employerName"] = CaricoApplication.EmployerName;
                data["employerAddress"] = CaricoApplication.EmployerAddress;
                data["employerCity"] = CaricoApplication.EmployerCity;
                data["employerState"] = CaricoApplication.EmployerState;
                data["employerZip"] = CaricoApplication.EmployerZip;
                data["employmentYears"] = CaricoApplication.EmploymentYears;
                data["employmentMonths"] = CaricoApplication.EmploymentMonths;
                data["employerPhone"] = CaricoApplication.EmployerPhone;
                data["occupation"] = CaricoApplication.Occupation;
                data["salary"] = CaricoApplication.Salary;
                data["salaryPer"] = CaricoApplication.SalaryPer;
                data["bestTimeReached"] = CaricoApplication.BestTimeReached;
                data["contactAtHome"] = CaricoApplication.ContactAtHome;
                return data;
            }
            return null;
        }

        /// <summary>
        /// Signature bytes are sent as Base64 text, not through Crypto.Encrypt; a null signature
        /// stays null.
        /// </summary>
        private string GetUserSignature()
        {
            if (Signature == null)
                return null;
            return Convert.ToBase64String(Signature);
        }

        /// <summary>
        /// Selects which product GetPayment prices and which PaymentMethod it charges.
        /// </summary>
        private enum PaymentType
        {
            MemberShip,
            Imd,
            TNAllAccess
        }

        /// <summary>
        /// No PaymentMethod gives 0. Otherwise IMD applications get 1 whatever the method, and the
        /// rest get 2 for a credit card or 3 for a non-card method, matching the per-payment IDs in
        /// GetPayment.
        /// </summary>
        private int GetPaymentType()
        {
            var paymentType = 0;
            if (PaymentMethod != null)
            {
                if (IMD) { paymentType = 1; }

                else paymentType = (PaymentMethod.CreditCard) ? 2 : 3;
            }
            return paymentType;
        }

        /// <summary>
        /// Builds one payment entry: a type ID from the chosen method, a financing term only in
        /// Financing mode, a product code and amount from the PaymentType, then either an ach or a
        /// creditCard block. The chosen method must be non-null, since CreditCard is read
        /// unconditionally.
        /// </summary>
        private object GetPayment(PaymentType type)
        {
            var payment = new Obj();
            PaymentMethod method;
            if (type == PaymentType.TNAllAccess) method = TNAllAccessPaymentMethod;
            else method = PaymentMethod;
            payment["paymentTypeID"] = (method.CreditCard) ? 2 : 3;
            if (PaymentMode == PaymentMode.Financing)
            {
                payment["financingTermID"] = SelectedFinancingTerms?.FinancingTermID;
            }
            if (type == PaymentType.MemberShip)
            {
                // Only Premium and Standard have codes, so any other MembershipType sends an empty
                // paymentFor; GetApplicationData only asks for a membership payment when the type
                // is not None.
                string code = "";
                switch (MembershipType)
                {
                    case MembershipType.Premium:
                        code = "MEMBERSHIP_21";
                        break;
                    case MembershipType.Standard:
                        code = "MEMBERSHIP_79";
                        break;
                }
                payment["paymentFor"] = code;
                payment["paymentAmount"] = GetMemberPrice();
            }

            else if (type == PaymentType.Imd)
            {
                payment["paymentFor"] = "IMD_PAPERLESS";
                payment["paymentAmount"] = GlobalService.SiteConfigs.IMDPricePaperLess;
            }
            else if (type == PaymentType.TNAllAccess)
            {
                payment["paymentFor"] = "TNALLACCESS_MONTHLY";
                payment["paymentAmount"] = GlobalService.SiteConfigs.TNAllAccessPricePerMonth;
            }
            // Non-card methods send an encrypted holder name, number and routing number, with
            // checkOrSavings always true. A missing signature or check image becomes an empty
            // string rather than null.
            if (!method.CreditCard)
            {
                payment["ach"] = new Obj
                {
                    ["accountNameEnc"] = Crypto.Encrypt(method.CHName),
                    ["accountNumberEnc"] = Crypto.Encrypt(method.CHNumber),
                    ["routingNumberEnc"] = Crypto.Encrypt(method.CHRoutingNumber),
                    ["checkOrSavings"] = true,
                    ["signatureEnc"] = (method.CHSignature == null) ? "" : Convert.ToBase64String(method.CHSignature),
                    ["imageOfCheckEnc"] = (method.ImageOfCheck == null)? "" : Convert.ToBase64String(method.ImageOfCheck)
                };
            }
            else
            {
                // Expiry month and year are encrypted as separate strings without zero padding, so
                // March is "3". CVV and token stay null. For lastFour, dashes are removed first,
                // so 4111-1111-1111-1234 is passed on as 4111111111111234.
                payment["creditCard"] = new Obj()
                {
                    ["creditCardTypeID"] = (int)method.CCType,
                    ["accountNumberEnc"] = Crypto.Encrypt(method.CCNumber),
                    ["expMonthEnc"] = Crypto.Encrypt(method.CCExpDate.Month.ToString()),
                    ["expYearEnc"] = Crypto.Encrypt(method.CCExpDate.Year.ToString()),
                    ["cvvEnc"] = null,
                    ["nameOnCardEnc"] = Crypto.Encrypt(method.CCName),
                    ["paymentToken"] = null,
                    ["lastFour"] = Utils.LastDigits(method.CCNumber.Replace("-", ""), 4)
                };
            }

            return payment;
        }
    }
}
