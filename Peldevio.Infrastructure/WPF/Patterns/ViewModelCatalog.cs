/*
 * Filters an inner MEF catalog by the ServiceType metadata on each part's exports. In run-time
 * mode it keeps parts exported for RunTime or Both, and in design mode parts exported for
 * DesignTime or Both. Exports without that metadata pass in both modes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Linq.Expressions;
using Peldevio.Infrastructure.WPF.Metadata;
using Peldevio.Infrastructure.WPF.Utility;

namespace Peldevio.Infrastructure.WPF.Patterns
{
    internal sealed class ViewModelCatalog : ComposablePartCatalog
    {
        /// <summary>
        /// Metadata key read from each export definition; its value is compared with the
        /// ServiceType enum members.
        /// </summary>
        private const string ServiceTypeProperty = "ServiceType";

        private readonly ComposablePartCatalog _innerCatalog;
        /// <summary>
        /// Holds a deferred query over the inner catalog's Parts, so it is re-evaluated each time
        /// the container enumerates it.
        /// </summary>
        private readonly IQueryable<ComposablePartDefinition> _parts;

        public static ViewModelCatalog CreateCatalog(ComposablePartCatalog innerCatalog)
        {
            return new ViewModelCatalog(innerCatalog, Designer.IsAttached);
        }

        public ViewModelCatalog(ComposablePartCatalog innerCatalog, bool designTime)
        {
            _innerCatalog = innerCatalog;

            // One matching export is enough to keep the whole part. For example,
            // TaskDialogProvider is exported with ServiceType.RunTime, so it is kept here but
            // dropped in designer mode.
            if (designTime == false)
            {
                _parts = from p in _innerCatalog.Parts
                         where p.ExportDefinitions.Any(IsRunTime)
                         select p;
            }
            else
            {
                _parts = from p in _innerCatalog.Parts
                         where p.ExportDefinitions.Any(IsDesignTime)
                         select p;
            }
        }

        private static bool IsRunTime(ExportDefinition definition)
        {
            IDictionary<string, object> metadata = definition.Metadata;

            if (!metadata.ContainsKey(ServiceTypeProperty))
            {
                return true;
            }

            // Equals compares the boxed metadata value with the enum member, so the value must be
            // a ServiceType, not its integer or a string, for the check to match.
            return metadata.ContainsKey(ServiceTypeProperty) && (metadata[ServiceTypeProperty].Equals(ServiceType.RunTime) || metadata[ServiceTypeProperty].Equals(ServiceType.Both));
        }

        private static bool IsDesignTime(ExportDefinition definition)
        {
            IDictionary<string, object> metadata = definition.Metadata;

            if (!metadata.ContainsKey(ServiceTypeProperty))
            {
                return true;
            }

            return metadata.ContainsKey(ServiceTypeProperty) && (metadata[ServiceTypeProperty].Equals(ServiceType.DesignTime) || metadata[ServiceTypeProperty].Equals(ServiceType.Both));
        }

        public override IQueryable<ComposablePartDefinition> Parts
        {
            get { return _parts; }
        }
    }
}
