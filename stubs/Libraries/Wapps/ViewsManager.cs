// Stands in for Wapps.Forms's registry that pairs view models with pages and builds a page bound to a new view model.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Wapps.Forms
{
    public static class ViewsManager
    {
        private static readonly Dictionary<Type, Func<Page>> Pages = new Dictionary<Type, Func<Page>>();

        public static void Register<TViewModel, TPage>() where TPage : Page, new()
        {
            lock (Pages)
                Pages[typeof(TViewModel)] = () => new TPage();
        }

        public static Page CreateView<TViewModel>() => CreateView(typeof(TViewModel));

        public static Page CreateView(Type viewModelType)
        {
            Func<Page> create;
            lock (Pages)
                if (!Pages.TryGetValue(viewModelType, out create))
                    throw new InvalidOperationException("No page registered for " + viewModelType.FullName);
            var page = create();
            page.BindingContext = Activator.CreateInstance(viewModelType);
            return page;
        }
    }
}
