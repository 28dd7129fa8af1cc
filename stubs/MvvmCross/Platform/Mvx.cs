// Stands in for MvvmCross 5 (MvvmCross.Platform.Mvx): the static service locator, backed by the one Autofac
// container that the start hands over with Mvx.SetContainer.
using System;
using Autofac;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private static ILifetimeScope _container;

        /// <summary>The container everything resolves from (set once by the start, after it is built).</summary>
        public static ILifetimeScope Container => _container ?? throw new InvalidOperationException("Mvx: no container set; call Mvx.SetContainer at start.");

        public static void SetContainer(ILifetimeScope container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public static T Resolve<T>() where T : class => Container.Resolve<T>();
    }
}
