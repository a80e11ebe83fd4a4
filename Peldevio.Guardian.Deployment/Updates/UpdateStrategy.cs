/*
 * Base class for update strategies. A subclass applies a manifest in Update. The nested Transacted
 * helpers make each file-system change and record on the current UpdateTransaction how to undo it,
 * and what to clean up on commit. BeginUpdate opens that transaction and wires in the OnCommit and
 * OnRevert hooks. It must come before any Transacted call, because the helpers reach the
 * transaction through UpdateTransaction.Current.
 */
using System;
using System.IO;
using Common.Logging;
using Peldevio.Guardian.Deployment.Internal;
using Peldevio.Guardian.Deployment.Manifest;
using Peldevio.Guardian.Deployment.Manifest.Mappings;

namespace Peldevio.Guardian.Deployment.Updates
{
    public abstract class UpdateStrategy
    {
        #region Private Fields

        private readonly ILog _logger;

        #endregion

        /// <summary>
        /// The internal constructor limits subclassing to this assembly. The logger is named after
        /// the concrete subclass.
        /// </summary>
        internal UpdateStrategy()
        {
            _logger = LogManager.GetLogger(GetType());
        }

        #region Public Properties

        public ILog Logger
        {
            get { return _logger; }
        }

        #endregion

        #region Private Methods

        internal abstract void Update(DeploymentManifest manifest, ServerCommunicator communicator);

        #endregion

        #region Utility Methods

        internal static class Transacted
        {
            #region Public Methods

            public static void CreateFolder(string path)
            {
                Directory.CreateDirectory(path);
                // The revert is a non-recursive delete. It relies on contents added later being
                // reverted first, since reverts run last in, first out.
                PushRevertCommand(() => Directory.Delete(path));
            }

            /// <summary>
            /// Trace for a.dll and a.dll.update: a.dll moves to a.dll.tmp, then a.dll.update moves
            /// to a.dll. Reverting moves a.dll back to a.dll.update, then a.dll.tmp back to a.dll.
            /// Committing deletes a.dll.tmp.
            /// </summary>
            public static void Replace(string file, string with)
            {
                var temp = file + ".tmp";
                Rename(file, temp);
                Rename(with, file);

                PushCommitCommand(() => File.Delete(temp));
            }

            public static void Rename(string source, string dest)
            {
                File.Move(source, dest);
                PushRevertCommand(() => File.Move(dest, source));
            }

            public static void Download(ServerCommunicator communicator, Uri relativeUri, string dest)
            {
                communicator.DownloadFile(relativeUri, dest);
                // The revert deletes the downloaded file. If the download itself throws, nothing
                // is recorded.
                PushRevertCommand(() => File.Delete(dest));
            }

            #endregion

            #region Private Static Methods

            private static void PushRevertCommand(Action command)
            {
                // Throws NullReferenceException when no transaction is open.
                UpdateTransaction.Current.RevertCommands.Push(command);
            }

            private static void PushCommitCommand(Action command)
            {
                UpdateTransaction.Current.CommitCommands.Push(command);
            }

            #endregion
        }

        #endregion

        #region Protected Methods

        protected virtual void OnCommit()
        {
        }

        protected virtual void OnRevert()
        {
        }

        internal UpdateTransaction BeginUpdate()
        {
            return new UpdateTransaction(OnCommit, OnRevert);
        }

        #endregion
    }
}
