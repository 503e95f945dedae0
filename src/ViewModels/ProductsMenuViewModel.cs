/*
 * Feeds a tree-style product browser. GetChildrenOfElement receives the tapped node and returns
 * what to list under it. Null gives the top-level categories, a category with subcategories gives
 * those, any other category gives its products, and a Product opens its detail page and returns an
 * empty list. Loaded lists are stored on the category object, so a category's request is repeated
 * only while its cached list is empty. Load errors go to ExceptionsManager and yield an empty
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
	public class ProductsMenuViewModel : BaseViewModel
	{
        IOrientationHandler _orientationHandler;
        public ProductsMenuViewModel() 
        { 
            _orientationHandler = IOC.Get<IOrientationHandler>();
        }

		public override void OnViewAppearing()
		{
			base.OnViewAppearing();
		}

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            // Orientation is restored on leaving only on Android.
            if(Device.RuntimePlatform == "Android")
                _orientationHandler.RestoreOrientation();
        }

        public async Task<IEnumerable> GetChildrenOfElement(object parent)
        {
            // Selecting a product navigates away and returns an empty list, so nothing expands
            // under it.
            if (parent is Product)
            {
                var args = new Dictionary<string, object>();
                args["Product"] = parent;
                NavigateTo<ProductDetailViewModel>(args);
                return new List<ProductCategory>();
            }

            var category = parent as ProductCategory;

            // A null parent means the root, whose categories are requested with a null parent.
            if (parent == null || category.HasSubCategories)
                return await GetSubCategories(category);
            else
                return await GetProducts(category);
        }

        async public Task<List<ProductCategory>> GetSubCategories(ProductCategory parent)
        {
            // A cached list is reused only if it has entries. An empty cached list counts as not
            // loaded, so a category with no subcategories is requested again each time.
            if (parent?.SubCategories.Count > 0)
                return parent.SubCategories;

            List<ProductCategory> subCategories = new List<ProductCategory>();
            try
            {
                IsBusy = true;
                subCategories = await ProductsService.GetCategoriesAsync(parent);
                // Root categories have no parent object to hold them, so they are fetched on every
                // call.
                if(parent != null)
                    parent.SubCategories = subCategories;
                IsBusy = false;
            }
            catch (Exception ex)
            {
                ExceptionsManager.Manage(this, ex);
                IsBusy = false;
            }
            return subCategories;
        }

        async public Task<List<Product>> GetProducts(ProductCategory parent)
        {
            // The same cache rule applies to products: an empty list triggers a new request.
            if (parent.Products.Count > 0)
                return parent.Products;

            var products = new List<Product>();

            try
            {
                IsBusy = true;
                products = await ProductsService.GetProductsAsync(parent);
                if(parent != null)
                    parent.Products = products;
                IsBusy = false;
            }
            catch (Exception ex)
            {
                ExceptionsManager.Manage(this, ex);
                IsBusy = false;
            }
            return products;
        }
	}
}
