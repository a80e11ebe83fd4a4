/*
 * Builds the composition container that view models are resolved from. The catalog source depends
 * on whether a designer is attached. Either catalog is then wrapped in a ViewModelCatalog, which
 * keeps only the parts suited to the current mode, and the result becomes the container.
 * ViewModelRepository calls EnsureLocatorBootstrapper every time it constructs itself.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using Peldevio.Infrastructure.WPF.Metadata;
using Peldevio.Infrastructure.WPF.Utility;

namespace Peldevio.Infrastructure.WPF.Patterns
{
    internal static class ContainerFactory
    {
        /// <summary>
        /// Full display name of this assembly. The design-time catalog matches it against the names
        /// of assemblies that others reference.
        /// </summary>
        private static readonly string __currentAssemblyName =
            Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// Holds only the file name, with no directory, so it can be compared with a loaded
        /// assembly's manifest module name.
        /// </summary>
        private static readonly string __currentAssemblyFileName =
            System.IO.Path.GetFileName(Assembly.GetExecutingAssembly().Location);

        public static CompositionContainer EnsureLocatorBootstrapper()
        {
            // The same Designer.IsAttached flag is read again inside
            // ViewModelCatalog.CreateCatalog to pick the export filter.
            var catalog = Designer.IsAttached ? GetDesignTimeCatalog() : GetRunTimeCatalog();
            var viewModelCatalog = ViewModelCatalog.CreateCatalog(catalog);
            var container = new CompositionContainer(viewModelCatalog);

            return container;
        }

        /// <summary>
        /// Determines if an item should be ignored during design-time.
        /// </summary>
        /// <param name="item">The item to check for ignore attribute.</param>
        /// <returns>True if an ignore attribute exists.</returns>
        private static bool ShouldIgnoreAtDesignTime(ICustomAttributeProvider item)
        {
            var customAttributes = item.GetCustomAttributes(typeof(IgnoreAtDesignTimeAttribute), true);
            return (customAttributes.Length != 0);
        }

        private static AggregateCatalog GetDesignTimeCatalog()
        {
            // Keeps an assembly if one of its references has a name containing
            // __currentAssemblyName. It also keeps an assembly whose manifest module file name
            // equals this assembly's file name, as long as it does not carry
            // IgnoreAtDesignTimeAttribute (inherited attributes count).
            return new AggregateCatalog(
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                where assembly.GetReferencedAssemblies().Any(a => a.Name.Contains(__currentAssemblyName)) ||
                      (assembly.ManifestModule.Name == __currentAssemblyFileName && ShouldIgnoreAtDesignTime(assembly) == false)
                let assemblyCatalog = new AssemblyCatalog(assembly)
                select assemblyCatalog);
        }

        private static AggregateCatalog GetRunTimeCatalog()
        {
            // At run time, parts declared in the entry assembly and in this library (Mediator,
            // TaskDialogProvider) are discovered; exports in other loaded assemblies are never seen.
            return new AggregateCatalog
            {
                Catalogs =
                {
                    new AssemblyCatalog(Assembly.GetEntryAssembly()),
                    new AssemblyCatalog(Assembly.GetExecutingAssembly())
                }
            };
        }
    }
}
