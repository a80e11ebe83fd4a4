/*
 * Resolves a view model by contract name and sets it as a view's DataContext. One instance uses a
 * static container from ContainerFactory; at design time, both the instance and the container are
 * rebuilt on every Instance read. Requests whose contract has no export are queued with a weak
 * reference to the view. OnImportsSatisfied later retries the queue, attaching to views that are
 * still alive and dropping each entry whose contract now resolves.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using Peldevio.Infrastructure.WPF.Utility;

namespace Peldevio.Infrastructure.WPF.Patterns
{
    sealed class ViewModelRepository : IPartImportsSatisfiedNotification
    {
        struct RecompositionItemPending
        {
            public readonly string ContractName;
            /// <summary>
            /// A weak reference, so a queued view that nobody else holds can still be garbage
            /// collected.
            /// </summary>
            public readonly System.WeakReference Reference;

            public RecompositionItemPending(string contractName, System.WeakReference reference)
            {
                this.ContractName = contractName;
                this.Reference = reference;
            }
        }

        private static ViewModelRepository __instance;

        private readonly List<RecompositionItemPending> _unsatisfiedContracts = new List<RecompositionItemPending>();
        /// <summary>
        /// Static, so every instance, including the ones rebuilt at design time, shares the
        /// container created most recently.
        /// </summary>
        private static CompositionContainer __container;

        private ViewModelRepository()
        {
            CompositionContainer container = ContainerFactory.EnsureLocatorBootstrapper();

            if (container != null)
            {
                __container = container;
                // Handed to composition, so OnImportsSatisfied retries the queued views.
                container.ComposeParts(this);
            }
        }

        public static ViewModelRepository Instance
        {
            get
            {
                EnsureIsCreated();
                return __instance;
            }
        }

        private static void EnsureIsCreated()
        {
            // A designer-attached check forces a new instance and a new container on every access,
            // so design-time catalogs reflect the assemblies currently loaded.
            if (__instance == null || Designer.IsAttached)
            {
                __instance = new ViewModelRepository();
            }
        }

        public void AttachViewModelToView(string contractName, FrameworkElement view)
        {
            // A null export means the contract cannot be satisfied yet. The view is then queued
            // instead of raising an error.
            Export export = __container.GetViewModelByContract(contractName);

            if (export != null)
            {
                InjectViewModel(export, view);
            }
            else
            {
                lock (_unsatisfiedContracts)
                {
                    // The same view and contract can be queued several times if the property is
                    // set repeatedly before composition succeeds.
                    _unsatisfiedContracts.Add(new RecompositionItemPending(contractName, new System.WeakReference(view)));
                }
            }
        }

        private static void InjectViewModel(Export export, FrameworkElement element)
        {
            // Reading Value creates or fetches the export's object, and that object becomes the
            // DataContext, which WPF bindings then resolve against.
            var viewModel = export.Value;
            element.DataContext = viewModel;

            // DesignTimeInitialization runs only when a designer is attached, so run-time view
            // models never see it.
            if (Designer.IsAttached && (viewModel is IDesignTimeAware))
            {
                ((IDesignTimeAware) viewModel).DesignTimeInitialization();
            }
        }

        public void OnImportsSatisfied()
        {
            lock (_unsatisfiedContracts)
            {
                // The loop walks a ToList copy because entries are removed from
                // _unsatisfiedContracts inside it. The lock can be taken again by
                // AttachViewModelToView on the same thread, because the Monitor lock is
                // re-entrant.
                foreach (RecompositionItemPending item in _unsatisfiedContracts.ToList())
                {
                    Export export = __container.GetViewModelByContract(item.ContractName);

                    if (export != null)
                    {
                        if (item.Reference.IsAlive)
                        {
                            AttachViewModelToView(item.ContractName, (FrameworkElement)item.Reference.Target);
                        }

                        // The entry is removed whether or not its view is still alive, so dead
                        // references leave the queue as soon as their contract resolves.
                        _unsatisfiedContracts.Remove(item);
                    }
                }
            }
        }
    }
}
