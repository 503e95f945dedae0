/*
 * Pairs each wizard step's view model with the view built for it, and creates the view with a new
 * view model as its binding context.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public static class TNViewsManager
    {
        static readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();

        public static void Register<TViewModel, TView>() where TView : View, new()
        {
            _views[typeof(TViewModel)] = typeof(TView);
        }

        public static View CreateView<TViewModel>() where TViewModel : new()
        {
            var view = (View)Activator.CreateInstance(_views[typeof(TViewModel)]);
            view.BindingContext = new TViewModel();
            return view;
        }
    }
}
