/*
 * Tracks one update as two stacks of actions: revert commands undo completed steps, and commit
 * commands clean up once the update is accepted. A static field allows only one open transaction
 * per process, and Transacted reaches it through Current. Commit runs the cleanups and the commit
 * hook. Disposing an uncommitted transaction runs the revert hook, then undoes steps newest first.
 * Either path clears the static slot.
 */
using System;
using System.Collections.Generic;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Guardian.Deployment.Updates
{
    internal sealed class UpdateTransaction : AbstractDisposable
    {
        #region Static Fields

        private static UpdateTransaction __instance;

        #endregion

        #region Private Fields

        private readonly Action _commitDelegate;
        private readonly Action _disposeDelegate;
        private bool _isCommitted;

        private readonly Stack<Action> _revertCommands = new Stack<Action>();
        private readonly Stack<Action> _commitCommands = new Stack<Action>();

        #endregion

        public UpdateTransaction(Action commitDelegate, Action disposeDelegate)
        {
            // Creating a second transaction before the first is committed or disposed throws.
            if (__instance != null)
                throw new InvalidOperationException("Multiple UpdateTransactions were spawned concurrently.");
            __instance = this;

            _commitDelegate = commitDelegate;
            _disposeDelegate = disposeDelegate;
        }

        #region Internal Static Properties

        internal static UpdateTransaction Current
        {
            get { return __instance; }
        }

        #endregion

        #region Public Properties

        public bool IsCommitted
        {
            get { return _isCommitted; }
        }

        internal Stack<Action> RevertCommands
        {
            get { return _revertCommands; }
        }

        internal Stack<Action> CommitCommands
        {
            get { return _commitCommands; }
        }

        #endregion

        #region Public Methods

        public void Commit()
        {
            if (IsDisposed)
                return;

            // Enumerating a Stack yields the newest command first, so cleanups run in reverse
            // order of recording.
            foreach (var command in _commitCommands)
            {
                command();
            }

            _commitDelegate();
            // Set only after every cleanup and the hook succeed. If one throws, the transaction
            // stays uncommitted and a later Dispose reverts it.
            _isCommitted = true;

            __instance = null;
        }

        protected override void Dispose(bool managed)
        {
            // Does nothing on the finaliser path.
            if (!managed)
                return;

            if (!IsCommitted)
            {
                // The revert hook runs before the recorded reverts.
                _disposeDelegate();

                foreach (var command in _revertCommands)
                {
                    command();
                }
            }

            __instance = null;
        }

        #endregion
    }
}
