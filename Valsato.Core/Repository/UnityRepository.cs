/*
 * Holds one process-wide dependency container; Container is null until the initialize call, and a
 * later call replaces it.
 */
using System;
using Unity;

namespace Valsato.Core.Repository
{
    public static class UnityRepository
    {
        public static void InitializeUnityContainter(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container", "container is null.");
            }

            Container = container;
        }

        public static IUnityContainer Container
        {
            get;
            private set;
        }
    }
}
