/*
 * The Products tab: products login, browsing the catalogue and the cart through their view models
 * and services, and the checkout typed on the phone, against stubs/Server; then the cart's rules
 * (quantities, totals, the All Access split).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Plugin.Permissions;
using Xamarin.Forms;
using Xunit;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Forms;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.ShoppingCart;

namespace QUABETO.Recruitment.Tests
{
    /// <summary>
    /// Shares the "App" collection and its single fixture with the other test classes and never
    /// runs in parallel with them.
    /// </summary>
    [Collection("App")]
    public class ProductsTests
    {
        readonly AppFixture _app;

        public ProductsTests(AppFixture app)
        {
            _app = app;
            // Every test here starts logged in; the cart tests lower down do not call the server
            // but still check the session's Cart.
            app.LogIn();
        }

        // The children of an element as the menu's tree asks for them, picked by name.
        static async Task<T> Child<T>(ProductsMenuViewModel menu, object parent, string name)
        {
            var children = (await menu.GetChildrenOfElement(parent)).Cast<object>().ToList();
            return children.OfType<T>().Single(c => (string)c.GetType().GetProperty("Name").GetValue(c) == name);
        }

        /// <summary>
        /// Walks from a top category, through the sub category when sub is not null, down to the
        /// named product, using a new menu view model for each walk.
        /// </summary>
        static async Task<Product> FindProduct(string category, string sub, string name)
        {
            var menu = new ProductsMenuViewModel();
            object parent = await Child<ProductCategory>(menu, null, category);
            if (sub != null)
                parent = await Child<ProductCategory>(menu, parent, sub);
            return await Child<Product>(menu, parent, name);
        }

        /// <summary>
        /// Clears Utils.PageArgs so the detail view model reads the product from its InputArgs and
        /// not from arguments left by an earlier page; OnViewAppearing then loads the product.
        /// </summary>
        static ProductDetailViewModel Detail(Product product)
        {
            Utils.PageArgs = null;
            var vm = new ProductDetailViewModel { InputArgs = new Dictionary<string, object> { ["Product"] = product } };
            vm.OnViewAppearing();
            return vm;
        }

        /// <summary>
        /// Gives each test its own cart by switching to an owner built from a fresh GUID, so items
        /// from other tests never appear; TotalsAndOwner shows that switching owners swaps the
        /// items.
        /// </summary>
        static void NewCart() => CartService.SetForOwner("T-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ProductsLogin()
        {
            var vm = new ProductsLoginViewModel();
            var messages = new List<string>();
            Type navigated = null;
            vm.ResultsHandler = r => messages.AddRange(r.Select(x => x.Message));
            vm.NavigationHandler = (type, args, modal) => navigated = type;

            // An empty number and then a number with too few digits: each adds one message and
            // neither navigates.
            vm.UserNumber = "";
            vm.LoginCommand.Execute(null);
            vm.UserNumber = "12 34";
            vm.LoginCommand.Execute(null);
            Assert.Equal(new[] { "SSN or IMD Number is required", "Number is invalid" }, messages);
            Assert.Null(navigated);

            // Setting the number reformats it at once, from spaced digits to 123-45-6789, before
            // the command runs.
            vm.UserNumber = "123 45 6789";
            Assert.Equal("123-45-6789", vm.UserNumber);
            vm.LoginCommand.Execute(null);
            Assert.Equal(typeof(ProductsMenuViewModel), navigated);
            Assert.Equal("123-45-6789", Session.Instance.Cart.Owner);
        }

        [Fact]
        public void Browse()
        {
            _app.Run(async () =>
            {
                var menu = new ProductsMenuViewModel();
                var nutrition = await Child<ProductCategory>(menu, null, "Nutrition");
                var vitamins = await Child<ProductCategory>(menu, nutrition, "Vitamins");
                var product = await Child<Product>(menu, vitamins, "Daily Multivitamin");

                Dictionary<string, object> args = null;
                menu.NavigationHandler = (type, a, modal) => { Assert.Equal(typeof(ProductDetailViewModel), type); args = a; };
                // Asking for the children of a product returns no children; it navigates to the
                // product's detail page, and the handler above catches that.
                await menu.GetChildrenOfElement(product);
                var detail = Detail((Product)args["Product"]);
                Assert.Equal("Daily Multivitamin", detail.Name);
                Assert.Equal(29.95, detail.Price);
                Assert.Contains("23 vitamins and minerals", detail.Description);
                // The description must hold the product sheet as an HTML link to FakeUrl;
                // OpenPDFCommand then opens the sheet's real address on the test server.
                Assert.Contains($"<a href=\"{ProductDetailViewModel.FakeUrl}\">Product sheet</a>", detail.Description);

                WebPageItem page = null;
                detail.NavigationHandler = (type, a, modal) => { Assert.Equal(typeof(WebViewViewModel), type); page = (WebPageItem)a["WebItem"]; };
                detail.OpenPDFCommand.Execute(null);
                Assert.Equal(_app.Url + "/sheets/101", page.Url);
            });
        }

        // The catalogue's tree on the Products menu page: a tap shows a node's children a level deeper, a second tap hides them.
        [Fact]
        public void TreeExpandsAndCollapses()
        {
            _app.Run(async () =>
            {
                var menu = new ProductsMenuViewModel();
                var tree = new TreeView { ItemTemplate = new DataTemplate(typeof(ProductMenuCell)) };
                // Lists the visible rows as "level name", reading Name through reflection because
                // rows hold both categories and products.
                string Rows() => string.Join(", ", ((IEnumerable<TreeNode>)tree.ItemsSource).Select(n => n.Level + " " + n.Item.GetType().GetProperty("Name").GetValue(n.Item)));
                await tree.Load(menu.GetChildrenOfElement);
                Assert.Equal("0 Nutrition, 0 Personal Care, 0 Memberships", Rows());
                // Tapping row 0 expands Nutrition; rows load asynchronously, so Until waits for
                // the new level before row 1, now Vitamins, is tapped.
                tree.NotifyRowTapped(0, null);
                await AppFixture.Until(() => Rows().Contains("1 Shakes"));
                tree.NotifyRowTapped(1, null);
                await AppFixture.Until(() => Rows().Contains("2 Omega"));
                Assert.Equal("0 Nutrition, 1 Vitamins, 2 Daily Multivitamin, 2 Omega-3 Softgels, 1 Shakes, 0 Personal Care, 0 Memberships", Rows());
                // Collapsing the top node hides every row under it, including the expanded
                // Vitamins, without any wait.
                tree.NotifyRowTapped(0, null);
                Assert.Equal("0 Nutrition, 0 Personal Care, 0 Memberships", Rows());
            });
        }

        [Fact]
        public void Cart()
        {
            _app.Run(async () =>
            {
                NewCart();
                var vitamin = Detail(await FindProduct("Nutrition", "Vitamins", "Daily Multivitamin"));
                var omega = Detail(await FindProduct("Nutrition", "Vitamins", "Omega-3 Softgels"));
                string message = null;
                vitamin.ShowMessageDelegate = m => message = m;
                // Two adds put 2 in the cart and the message reports that count; one add of omega
                // and one remove of the multivitamin leave 1 of each, so the subtotal is 29.95 +
                // 24.95 = 54.90.
                vitamin.AddToCartButtonCommand.Execute(null);
                vitamin.AddToCartButtonCommand.Execute(null);
                Assert.Equal("You have 2 in your cart!", message);
                omega.AddToCartButtonCommand.Execute(null);
                vitamin.RemoveFromCartButtonCommand.Execute(null);
                Assert.Equal(1, vitamin.Quantity);
                Assert.Equal(29.95m + 24.95m, CartService.GetSubtotal());

                var cart = new CartViewModel();
                cart.OnViewAppearing();
                // Waits for the cart to finish loading before reading its items and totals.
                await AppFixture.Until(() => !cart.IsBusy);
                Assert.Equal(new[] { "Daily Multivitamin", "Omega-3 Softgels" }, cart.CartItems.Select(i => i.Product.Name));
                Assert.Equal(45m, cart.Ppv);
                Assert.Equal(5.95 + 0.75 * 0.9, cart.ShippingAndTax, 0.006);   // base + per pound, no tax before an address
                // The cart page's subtotal is the 54.90 of goods plus shipping and tax.
                Assert.Equal(54.90m + (decimal)cart.ShippingAndTax, cart.Subtotal);

                // Removing the second item reloads the cart: shipping falls with the weight, while
                // CartService's subtotal stays goods only at 29.95.
                cart.RemoveProduct(cart.CartItems[1]);
                await AppFixture.Until(() => !cart.IsBusy);
                Assert.Single(cart.CartItems);
                Assert.Equal(5.95 + 0.75 * 0.5, cart.ShippingAndTax, 0.006);
                Assert.Equal(29.95m, CartService.GetSubtotal());
                Assert.Equal(25m, cart.Ppv);
            });
        }

        // Typed on the phone: the customer's number, the products added from their pages, then the
        // shopping cart page's steps.
        [Fact]
        public void Checkout()
        {
            // The owner is the number typed below, in the dashed form the products login turns it
            // into.
            var owner = "222-33-4444";
            _app.Run(() => _app.App.MainPage = new TabMenuPage());
            // The multivitamin is added twice before going back, so the order holds 2 of it and 1
            // All Access.
            _app.Phone("tab Products", "type \"SSN or IMD\" 222334444", "tap \"Start Shopping\"", "tap Nutrition", "tap Vitamins",
                "tap \"Daily Multivitamin\"", "tap \"Add to Cart\"", "tap \"Add to Cart\"", "back",
                "tap Memberships", "tap \"All Access\"", "tap \"Add to Cart\"");
            // With All Access in the cart, the cart page offers two payment steps, one for the
            // ordinary goods and one for All Access.
            var steps = _app.Phone("tap cart.png");
            Assert.Contains("button: Payment", steps);
            Assert.Contains("button: All Access Payment", steps);

            // Moving on with the delivery form still empty shows its validation message under
            // First Name.
            Assert.Contains("First Name\nentry: \"\"\nlabel: is too short", _app.Phone("tap Delivery", "tap Payment"));
            _app.Phone("type \"First Name\" Robin", "type \"Last Name\" Buyer", "type Address \"9 Ocean Dr\"", "type City Miami",
                "pick State Florida", "type Zip 33139", "type Phone 3055550100", "type Email robin@example.com");
            // Opens a payment step and fills in a card; the expiry year is two years ahead of
            // today, so the card never expires while the test runs.
            string Card(string step) => _app.Phone($"tap {step}", "type \"Account Number\" 4111111111111111", "type \"Name as it appears\" \"Robin Buyer\"",
                "pick \"Exp. Month\" 12", $"pick \"Exp. Year\" {DateTime.Today.Year + 2}");
            Assert.DoesNotContain("ACH", Card("Payment"));   // the cart's own payment takes a card only
            Card("\"All Access Payment\"");
            Assert.Contains("Total: $19.95", _app.Phone("show"));   // All Access is paid apart
            Assert.Contains("alert \"Error\": Address is required", _app.Phone("tap Done"));   // the billing part is still asked
            // Dismisses the alert and marks the billing address the same as shipping, so the
            // delivery details fill it.
            _app.Phone("answer Ok", "tap Delivery", "segment \"Billing address same as shipping\" Yes");
            var screen = _app.Phone("tap Done");

            // 2 x 29.95 + 19.95, shipping 5.95 + 0.75 x 1 lb, Florida's 6% on the goods that ship
            Assert.Contains("== SHCompletePage", screen);
            // Worked total: 2 × 29.95 + 19.95 = 79.85, shipping 5.95 + 0.75 = 6.70, tax 0.06 ×
            // 59.90 rounded to 3.59, so 79.85 + 6.70 + 3.59 = 90.14 for 3 items.
            Assert.Matches($@"\nlabel: Order #\d+ for {owner} received: 3 items, total \$90\.14\n", screen);
            Assert.Empty(CartService.GetItems());

            using (var http = new HttpClient())
            {
                // Reads the server's orders with the session's bearer token and takes the last one
                // as the order just placed.
                http.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.Instance.LoggedUserToken);
                var order = (JObject)JArray.Parse(http.GetStringAsync(_app.Url + "/api/Orders").Result).Last();
                Assert.Equal(owner, (string)order["Owner"]);
                // The server keeps the state as a code string, not the name picked on the phone.
                Assert.Equal("10", (string)order["ShippingAddress"]["State"]);
                // Each line is Id:Quantity: two of one product and one of the other.
                Assert.Equal(new[] { "101:2", "301:1" }, order["Items"].Select(i => i["Id"] + ":" + i["Quantity"]));
            }
        }

        // The cart's payment steps: each totals its own part, and the check photo asks again for a camera once denied.
        [Fact]
        public void PaymentSteps()
        {
            // Worked totals: A at 10 plus the shipping and tax of 1 gives 11 for the ordinary
            // step, and All Access at 19.95 × 2 gives 39.9, with nothing added for shipping.
            PaymentViewModel payment = null;
            PaymentTNAllAccessViewModel allAccess = null;
            _app.Run(() =>
            {
                NewCart();
                CartService.AddProduct(A, 1);
                CartService.AddProduct(AllAccess, 2);
                CartService.Current.ShippingAndTax = 1;
                payment = new PaymentViewModel();
                allAccess = new PaymentTNAllAccessViewModel();
                payment.OnViewAppearing();
                allAccess.OnViewAppearing();
            });
            Assert.Equal(11, payment.Total, 6);
            Assert.Equal(39.9, allAccess.Total, 6);

            // Installs the permissions implementation so the check upload asks through the
            // dialogs; the first request is answered Deny.
            CrossPermissions.Current = new PermissionsImplementation();
            _app.Run(() => allAccess.UploadCheckButtonCommand.Execute(null));
            _app.Run(() => UserDialogsImpl.Current.Answer("Deny"));
            // A second tap after the denial asks again, shown by the Permission title; answering
            // Allow yields a check image.
            _app.Run(() => allAccess.UploadCheckButtonCommand.Execute(null));
            Assert.Equal("Permission", UserDialogsImpl.Current?.Title);
            _app.Run(() => UserDialogsImpl.Current.Answer("Allow"));
            Assert.NotEmpty(allAccess.CheckImage);
            _app.Run(() => { payment.OnViewDisappearing(); allAccess.OnViewDisappearing(); });
        }

        // Rules of the cart, without the server.

        static readonly Product A = new Product { Id = "a", Sku = "A", AutoShipPrice = 10, Ppv = 4 };
        /// <summary>
        /// Prices here are doubles, while the cart's totals come back as decimals.
        /// </summary>
        static readonly Product B = new Product { Id = "b", Sku = "B", AutoShipPrice = 2.5, Ppv = 1 };
        /// <summary>
        /// AllAccess uses the service's own All Access SKU, which is what sets it apart in the
        /// cart, and it has no Ppv.
        /// </summary>
        static readonly Product AllAccess = new Product { Id = "aa", Sku = CartService.TNAllAccessSku, AutoShipPrice = 19.95 };

        [Fact]
        public void QuantitiesStayBetweenZeroAndTwenty()
        {
            NewCart();
            var detail = Detail(A);
            // 21 adds stop at the cap of 20; adding -20 empties the cart, and a remove at zero
            // keeps the quantity at 0.
            for (int i = 0; i < 21; i++)
                detail.AddToCartButtonCommand.Execute(null);
            Assert.Equal(20, CartService.GetQuantityOfProduct(A));
            CartService.AddProduct(A, -20);
            Assert.Empty(CartService.GetItems());
            detail.RemoveFromCartButtonCommand.Execute(null);
            Assert.Equal(0, CartService.GetQuantityOfProduct(A));

            // RemoveProduct takes out the product's whole quantity, here all 3.
            CartService.AddProduct(B, 3);
            CartService.RemoveProduct(B);
            Assert.Equal(0, CartService.GetQuantityOfProduct(B));
        }

        [Fact]
        public void TotalsAndOwner()
        {
            NewCart();
            // Counts CartChanged events: two AddProduct calls give two events, one per call and
            // not one per unit; the handler is detached before the owner switches below, so those
            // are not counted.
            int changes = 0;
            Action count = () => changes++;
            CartService.CartChanged += count;
            CartService.AddProduct(A, 2);
            CartService.AddProduct(B, 4);
            CartService.CartChanged -= count;
            Assert.Equal(2, changes);
            // Worked: subtotal 2 × 10 + 4 × 2.5 = 30, Ppv 2 × 4 + 4 × 1 = 12, and the total adds
            // the 7.5 of shipping and tax for 37.5.
            CartService.Current.ShippingAndTax = 7.5;
            Assert.Equal(30m, CartService.GetSubtotal());
            Assert.Equal(12m, CartService.GetPpv());
            Assert.Equal(37.5m, CartService.GetTotal());
            Assert.Same(Session.Instance.Cart, CartService.Current);

            // Setting the same owner again keeps its two items; a different owner starts with an
            // empty cart.
            var owner = CartService.Current.Owner;
            CartService.SetForOwner(owner);
            Assert.Equal(2, CartService.GetItems().Count());
            CartService.SetForOwner(owner + "x");
            Assert.Empty(CartService.GetItems());
        }

        [Fact]
        public void AllAccessIsPaidApart()
        {
            NewCart();
            CartService.AddProduct(A, 1);
            Assert.True(CartService.ContainsCommonProducts());
            Assert.False(CartService.ContainsTNAllAccessProduct());
            CartService.AddProduct(AllAccess, 1);
            Assert.True(CartService.ContainsTNAllAccessProduct());
            Assert.Equal("aa", CartService.TNAllAccess.Id);
            CartService.Current.ShippingAndTax = 1;
            // Without All Access the total is A's 10 plus 1 of shipping and tax, so 11; the full
            // total adds 19.95, so 30.95.
            Assert.Equal(11m, CartService.GetTotalWithoutTNAllAccess());
            Assert.Equal(30.95m, CartService.GetTotal());

            // Removing the only common product leaves just All Access in the cart.
            CartService.RemoveProduct(A);
            Assert.False(CartService.ContainsCommonProducts());
            Assert.True(CartService.ContainsTNAllAccessProduct());
        }
    }
}
