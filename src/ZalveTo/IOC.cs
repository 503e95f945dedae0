/*
 * A static service locator over a Ninject kernel. The kernel is created on first access and
 * immediately loaded with CoreBindingsIOC. Get logs any resolution failure and returns default(T)
 * instead of throwing, and Load logs module failures the same way.
 */
using System;
using Ninject;
using Ninject.Modules;
using QUABETO.Recruitment.Core.Helpers;

namespace ZalveTo
{

    public static class IOC
    {
        static Ninject.StandardKernel _resolver;
        public static CoreBindingsIOC CoreBindingsIOCModule { get; private set; }
        static Ninject.StandardKernel Resolver
        {
            get
            {
                if (_resolver == null)
                {
                    _resolver = new StandardKernel();
                    CoreBindingsIOCModule = new CoreBindingsIOC();
                    _resolver.Load(CoreBindingsIOCModule);
                }
                return _resolver;
            }
        }

        public static T Get<T>()
        {
            try
            {
                return Resolver.Get<T>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, nameof(Get));
                System.Console.WriteLine(ex.Message);

                // Callers receive null for an unresolvable reference type, so results need
                // checking.
                return default(T);
            }
        }

        public static void Init()
        {
            // Reading the property is enough to create the kernel and load the core bindings.
            var r = Resolver;
        }

        public static void Load(INinjectModule module)
        {
            try
            {
                Resolver.Load(module);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, nameof(Load));
            }
        }
    }
}
