// Stands in for the app's back end: terms of financing, applications, products, shipping and tax, orders.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public static class EndpointsShop
    {
        public const string AllAccessSku = "TNALLACCESS";

        public static void Map(WebApplication app, Store store)
        {
            // memberShipType: 0 Premium, 1 Standard
            app.MapGet("/api/FinancingRates", (HttpContext ctx) =>
            {
                int type = int.TryParse(ctx.Request.Query["memberShipType"], out int t) ? t : -1;
                string stateId = ctx.Request.Query["stateid"];
                var state = store.FindState(stateId) ?? throw new ApiError(400, $"The state '{stateId}' is unknown.");
                return H.Json(ctx, store.FinancingPlans.Select(p => Rate(store, p, type, state)).ToList());
            });

            // the financing terms text for the application sent (built without its payment details)
            app.MapPost("/api/FinancingTerms", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                string name = (H.Str(body, "person.firstName") + " " + H.Str(body, "person.lastName")).Trim();
                if (name == "") throw new ApiError(400, "The applicant's name is required.");
                var state = store.FindState(H.Str(body, "person.stateID")) ?? throw new ApiError(400, "The applicant's state is required.");
                var payment = (H.Get(body, "payments") as JArray)?.FirstOrDefault(p => H.Get(p, "financingTermID") != null)
                    ?? throw new ApiError(400, "A financing term must be chosen.");
                var r = Rate(store, TermOf(store, payment), MembershipOf(body), state);
                double paid = H.Num(payment, "paymentAmount");
                if (Math.Abs(paid - r.DownPayment - r.SetUpFee) > 0.005)
                    throw new ApiError(400, $"The amount due today {H.Money(paid)} does not match the down payment and set-up fee of this term ({H.Money(r.DownPayment + r.SetUpFee)}).");
                string text = $"<h2>Financing terms for {H.Enc(name)}</h2>"
                    + $"<p>{r.Membership} membership, price {H.Money(r.Price)}, financed in {state.Name} over {r.Months} months at {r.Rate:0.##}% APR.</p><ul>"
                    + $"<li>Down payment: {H.Money(r.DownPayment)}</li><li>Set-up fee: {H.Money(r.SetUpFee)}</li><li>Due today: {H.Money(paid)}</li>"
                    + $"<li>Amount financed: {H.Money(r.AmountFinanced)}</li><li>{r.Months} monthly payments of {H.Money(r.MonthlyPayment)}</li>"
                    + $"<li>Total of payments: {H.Money(Math.Round(r.MonthlyPayment * r.Months, 2))}</li></ul>"
                    + $"<p>By accepting, {H.Enc(name)} agrees to pay the amounts above. Prepared {DateTime.Today:yyyy-MM-dd}.</p>";
                return Results.Content(text, "text/html; charset=utf-8");
            });

            app.MapPost("/api/Apps", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                var errors = CheckApplication(store, body, out string message);
                if (errors.Count > 0)
                    return H.Json(ctx, new JObject { ["message"] = "The request is invalid.", ["modelState"] = JObject.FromObject(errors) }, 400);
                lock (store)
                {
                    int id = store.NextId("app");
                    body["applicationId"] = id;
                    body["submittedBy"] = H.User(ctx).Username;
                    body["receivedAt"] = DateTime.Now;
                    store.Applications.Add(body);
                    return H.Json(ctx, new JObject { ["message"] = message.Replace("#N", "#" + id), ["modelState"] = null });
                }
            });
            app.MapGet("/api/Apps", (HttpContext ctx) => { lock (store) return H.Json(ctx, store.Applications.Where(a => (string)a["submittedBy"] == H.User(ctx).Username).ToList()); });

            app.MapGet("/api/ProductCategories", (HttpContext ctx) => H.Json(ctx, store.Categories));
            app.MapGet("/api/ProductCategories/{id:int}", (HttpContext ctx, int id) => H.Json(ctx, CategoryOf(store, id).SubCategories));
            app.MapGet("/api/Products/{categoryId:int}", (HttpContext ctx, int categoryId) => H.Json(ctx, CategoryOf(store, categoryId).Products));

            app.MapPost("/api/Cart/ShippingAndTax", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                var lines = Lines(store, body);
                string st = H.Str(body, "ShippingAddress.State");
                var state = H.Blank(st) ? null : store.FindState(st) ?? throw new ApiError(400, $"The state '{st}' is unknown.");
                var (shipping, tax) = ShippingAndTax(store, lines, state);
                return H.Json(ctx, new { Shipping = shipping, Tax = tax, ShippingAndTax = Math.Round(shipping + tax, 2) });
            });

            app.MapPost("/api/Orders", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                string owner = H.Str(body, "Owner");
                if (H.Blank(owner)) throw new ApiError(400, "The cart has no owner.");
                var lines = Lines(store, body);
                if (lines.Count == 0) throw new ApiError(400, "The cart is empty.");
                var addr = H.Get(body, "ShippingAddress");
                foreach (var (field, label) in new[] { ("FirstName", "First Name"), ("LastName", "Last Name"), ("Street", "Street"), ("City", "City"), ("State", "State"), ("ZipCode", "Zip Code") })
                    if (H.Blank(H.Str(addr, field))) throw new ApiError(400, $"Shipping {label} is required.");
                var state = store.FindState(H.Str(addr, "State")) ?? throw new ApiError(400, $"The state '{H.Str(addr, "State")}' is unknown.");
                if (lines.Any(l => l.Product.Sku != AllAccessSku)) CheckPayment(H.Get(body, "Payment"), "The payment");
                if (lines.Any(l => l.Product.Sku == AllAccessSku)) CheckPayment(H.Get(body, "PaymentForTNAllAccess"), "The All Access payment");
                var (shipping, tax) = ShippingAndTax(store, lines, state);
                double total = Math.Round(lines.Sum(l => l.Quantity * l.Product.AutoShipPrice) + shipping + tax, 2);
                lock (store)
                {
                    int id = store.NextId("order");
                    store.Orders.Add(new JObject
                    {
                        ["OrderId"] = id, ["SubmittedBy"] = H.User(ctx).Username, ["Owner"] = owner, ["ReceivedAt"] = DateTime.Now,
                        ["Items"] = JArray.FromObject(lines.Select(l => new { l.Product.Id, l.Product.Sku, l.Product.Name, l.Quantity, Price = l.Product.AutoShipPrice })),
                        ["ShippingAddress"] = addr, ["Shipping"] = shipping, ["Tax"] = tax, ["Total"] = total
                    });
                    return H.Json(ctx, new { Message = $"Order #{id} for {owner} received: {lines.Sum(l => l.Quantity)} items, total {H.Money(total)}" });
                }
            });
            app.MapGet("/api/Orders", (HttpContext ctx) => { lock (store) return H.Json(ctx, store.Orders.Where(o => (string)o["SubmittedBy"] == H.User(ctx).Username).ToList()); });
        }

        public class FinancingRate
        {
            public int FinancingTermID { get; set; }
            public int Months { get; set; }
            public double Rate { get; set; }
            public double DownPayment { get; set; }
            public double SetUpFee { get; set; }
            public double MonthlyPayment { get; set; }
            public double AmountFinanced { get; set; }
            public double Price { get; set; }
            public string Membership { get; set; }
            public string Description { get; set; }
        }

        // a term's amounts for a membership (0 Premium, 1 Standard) in a state: the state moves the rate
        static FinancingRate Rate(Store store, FinancingPlan p, int membershipType, State state)
        {
            if (membershipType != 0 && membershipType != 1) throw new ApiError(400, "Financing is offered for Premium (0) and Standard (1) memberships only.");
            double price = store.Config(membershipType == 0 ? "PREMIUMFINANCED" : "STANDARDFINANCED");
            double rate = p.Rate + state.FinancingRateAdjust, down = Math.Round(price * p.DownPaymentPercent / 100, 2), financed = Math.Round(price - down, 2), r = rate / 1200;
            double monthly = Math.Round(r == 0 ? financed / p.Months : financed * r / (1 - Math.Pow(1 + r, -p.Months)), 2);
            return new FinancingRate
            {
                FinancingTermID = p.FinancingTermID, Months = p.Months, Rate = rate, DownPayment = down, SetUpFee = p.SetUpFee, MonthlyPayment = monthly,
                AmountFinanced = financed, Price = price, Membership = membershipType == 0 ? "Premium" : "Standard",
                Description = $"{p.Months} months at {rate:0.##}% APR: {H.Money(down)} down + {H.Money(p.SetUpFee)} set-up fee, then {H.Money(monthly)} a month"
            };
        }

        static FinancingPlan TermOf(Store store, JToken payment)
        {
            int id = (int)H.Num(payment, "financingTermID");
            return store.FinancingPlans.FirstOrDefault(p => p.FinancingTermID == id) ?? throw new ApiError(400, $"No financing term has the id {id}.");
        }

        // applicationTypeID 4 Premium, 2 Standard, as membership types 0 and 1
        static int MembershipOf(JToken app) => H.Num(app, "person.applicationTypeID") switch { 4 => 0, 2 => 1, _ => -1 };

        static Dictionary<string, List<string>> CheckApplication(Store store, JObject app, out string message)
        {
            var errors = new Dictionary<string, List<string>>();
            void Add(string key, string text) { if (!errors.ContainsKey(key)) errors[key] = new List<string>(); errors[key].Add(text); }
            foreach (var (field, label) in new[] { ("firstName", "First name"), ("lastName", "Last name"), ("email", "Email"), ("address1", "Address"), ("city", "City"), ("stateID", "State"), ("zipCode", "Zip code") })
                if (H.Blank(H.Str(app, "person." + field))) Add("person." + field, label + " is required.");
            var state = store.FindState(H.Str(app, "person.stateID"));
            if (state == null && !H.Blank(H.Str(app, "person.stateID"))) Add("person.stateID", $"The state '{H.Str(app, "person.stateID")}' is unknown.");
            if (!H.Blank(H.Str(app, "person.email")) && !H.Str(app, "person.email").Contains('@')) Add("person.email", "Email is invalid.");
            int sales = (int)H.Num(app, "person.salesType"), membership = MembershipOf(app);
            bool imd = sales == 1 || sales == 2, financed = H.Str(app, "person.applicationIsFinanced")?.ToLowerInvariant() == "true";
            if (sales < 1 || sales > 3) Add("person.salesType", "The sales type must be 1 (both), 2 (IMD) or 3 (member only).");
            if (sales != 2 && membership < 0) Add("person.applicationTypeID", "A membership type (4 Premium or 2 Standard) is required.");
            if (!(H.Get(app, "phones") is JArray phones) || phones.Count == 0) Add("phones", "At least one phone is required.");
            var payments = H.Get(app, "payments") as JArray ?? new JArray();
            if (payments.Count == 0) Add("payments", "At least one payment with a card or an ACH account is required.");
            FinancingRate term = null;
            for (int i = 0; i < payments.Count; i++)
            {
                var p = payments[i];
                string key = $"payments[{i}]";
                if (H.Blank(H.Str(p, "paymentFor"))) Add(key + ".paymentFor", "What the payment is for is required.");
                if (H.Num(p, "paymentAmount") <= 0) Add(key + ".paymentAmount", "The payment amount must be above zero.");
                if (H.Get(p, "creditCard") != null)
                {
                    if (H.Blank(H.Str(p, "creditCard.accountNumberEnc"))) Add(key + ".creditCard.accountNumberEnc", "The card number is required.");
                    if (H.Blank(H.Str(p, "creditCard.nameOnCardEnc"))) Add(key + ".creditCard.nameOnCardEnc", "The name on the card is required.");
                }
                else if (H.Get(p, "ach") != null)
                {
                    foreach (var (f, label) in new[] { ("accountNumberEnc", "account number"), ("routingNumberEnc", "routing number"), ("imageOfCheckEnc", "image of the check") })
                        if (H.Blank(H.Str(p, "ach." + f))) Add(key + ".ach." + f, $"The {label} is required.");
                }
                else Add(key, "A credit card or an ACH account is required.");
                if (financed && H.Str(p, "paymentFor")?.StartsWith("MEMBERSHIP") == true)
                {
                    var plan = store.FinancingPlans.FirstOrDefault(x => x.FinancingTermID == (int)H.Num(p, "financingTermID"));
                    if (plan == null) Add(key + ".financingTermID", "A financing term is required for a financed membership.");
                    else if (state != null && membership >= 0) term = Rate(store, plan, membership, state);
                }
            }
            if (financed)
            {
                var carico = H.Get(app, "caricoApplication");
                if (carico == null) Add("caricoApplication", "The credit application is required when the membership is financed.");
                else foreach (var (field, label) in new[] { ("employerName", "Employer name"), ("salary", "Salary"), ("livingYears", "Years at the address") })
                    if (H.Blank(H.Str(carico, field))) Add("caricoApplication." + field, label + " is required.");
            }
            var parts = new List<string>();
            if (imd) parts.Add("IMD registration");
            if (sales != 2 && membership >= 0) parts.Add((membership == 0 ? "Premium" : "Standard") + " membership" + (financed ? term != null ? $" financed over {term.Months} months ({H.Money(term.MonthlyPayment)} a month)" : " financed" : " paid in full"));
            if (H.Num(app, "person.tnallAccess") == 1) parts.Add("All Access");
            message = $"Thank you {H.Str(app, "person.firstName")} {H.Str(app, "person.lastName")}, application #N received: {string.Join(", ", parts)}. Charged today: {H.Money(payments.Sum(p => H.Num(p, "paymentAmount")))}.";
            return errors;
        }

        static Category CategoryOf(Store store, int id) =>
            store.Categories.SelectMany(Store.Flatten).FirstOrDefault(c => c.Id == id) ?? throw new ApiError(404, $"No product category has the id {id}.");

        public class Line
        {
            public Product Product { get; set; }
            public int Quantity { get; set; }
        }

        // Items as the app's Cart has them ({"Quantity","Product":{"Id","Sku"...}}) or flat ({"ProductId"|"Sku","Quantity"})
        static List<Line> Lines(Store store, JObject body)
        {
            var items = H.Get(body, "Items") as JArray ?? throw new ApiError(400, "The cart's Items are required.");
            var lines = new List<Line>();
            foreach (var item in items)
            {
                var src = H.Get(item, "Product") ?? item;
                string id = H.Str(src, src == item ? "ProductId" : "Id") ?? H.Str(src, "Id"), sku = H.Str(src, "Sku");
                var product = store.AllProducts().FirstOrDefault(p => (id != null && p.Id == id) || (sku != null && string.Equals(p.Sku, sku, StringComparison.OrdinalIgnoreCase)))
                    ?? throw new ApiError(400, $"No product was found with the id '{id ?? sku}'.");
                int qty = (int)H.Num(item, "Quantity");
                if (qty <= 0) throw new ApiError(400, $"The quantity of {product.Name} must be at least 1.");
                var line = lines.FirstOrDefault(l => l.Product == product);
                if (line != null) line.Quantity += qty; else lines.Add(new Line { Product = product, Quantity = qty });
            }
            return lines;
        }

        // shipping by weight; tax on the goods that ship, at the shipping state's rate (none before a state is known)
        static (double, double) ShippingAndTax(Store store, List<Line> lines, State state)
        {
            double weight = lines.Sum(l => l.Quantity * l.Product.Weight);
            double shipping = weight > 0 ? Math.Round(store.Shipping.Base + store.Shipping.PerPound * weight, 2) : 0;
            double taxable = lines.Where(l => l.Product.Weight > 0).Sum(l => l.Quantity * l.Product.AutoShipPrice);
            return (shipping, state == null ? 0 : Math.Round(taxable * state.TaxRate / 100, 2));
        }

        static void CheckPayment(JToken p, string label)
        {
            if (p == null) throw new ApiError(400, label + " is required.");
            if (H.Str(p, "CreditCard")?.ToLowerInvariant() == "true")
            {
                string digits = new string((H.Str(p, "CCNumber") ?? "").Where(char.IsDigit).ToArray());
                if (digits.Length < 13 || !Luhn(digits)) throw new ApiError(400, label + ": the card number is invalid.");
                if (H.Blank(H.Str(p, "CCName"))) throw new ApiError(400, label + ": the name on the card is required.");
                if (!DateTime.TryParse(H.Str(p, "CCExpDate"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var exp)
                    || new DateTime(exp.Year, exp.Month, 1).AddMonths(1) <= DateTime.Today)
                    throw new ApiError(400, label + ": the card has expired.");
            }
            else
            {
                if (H.Blank(H.Str(p, "CHName"))) throw new ApiError(400, label + ": the account holder's name is required.");
                if (H.Blank(H.Str(p, "CHNumber"))) throw new ApiError(400, label + ": the account number is required.");
                if ((H.Str(p, "CHRoutingNumber") ?? "").Count(char.IsDigit) != 9) throw new ApiError(400, label + ": the routing number must have 9 digits.");
            }
        }

        static bool Luhn(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return sum % 10 == 0;
        }
    }
}
