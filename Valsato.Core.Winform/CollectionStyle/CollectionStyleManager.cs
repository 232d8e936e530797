/*
 * Keeps one process-wide list of collection styles, filled either with a given instance or by
 * constructing a type that has a parameterless constructor. RegisteredStyles hands out that same
 * list rather than a copy.
 */
using System;
using System.Collections.Generic;
using Valsato.TeamSystem.Collections;
using Valsato.Core.Data;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.Core.Winform.CollectionStyle
{
    public static class CollectionStyleManager
    {
        private static List<CollectionStyleBase> _registeredStyleList = new List<CollectionStyleBase>();

        public static void RegisterStyle(CollectionStyleBase style)
        {
            if (style == null)
                throw new ArgumentNullException();

            // Duplicates are not checked, so registering a style twice lists it twice.
            _registeredStyleList.Add(style);
        }

        public static void RegisterStyle<T>()
            where T : CollectionStyleBase, new()
        {
            RegisterStyle(new T());
        }

        public static IList<CollectionStyleBase> RegisteredStyles
        {
            get { return _registeredStyleList; }
        }

    }
}
