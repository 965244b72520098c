/*
 * Renames or deletes a name of one kind on the server through the editor service. Each public
 * method picks the CGPKind and the call, either RenameName or DeleteName. The private Start runs
 * that call inside Run, catches whatever it throws and reports it through OnComplete. No result
 * comes back, only whether the work was cancelled and the error, if any.
 */
using System;

using EltaTo.DRADEREX.ClientTools.Service;

namespace EltaTo.DRADEREX.ClientTools.Agent.Video.Editor
{
    /// <summary>
    /// Renames or deletes a category, genre or participant (by its encoded name) on every program of the
    /// library.
    /// </summary>
    public class EditVideoCGPAgent : AgentBase
    {
        /// <summary>
        /// error is null when the call succeeded. cancelled is true only when raised from
        /// NotifyCancelled.
        /// </summary>
        public delegate void CompleteDelegate(bool cancelled, Exception error);

        private CompleteDelegate _onComplete = null;

        public event CompleteDelegate OnComplete { add { Add(ref _onComplete, value); } remove { Remove(ref _onComplete, value); } }

        public EditVideoCGPAgent(DRADEREXServerAddress serverAddress)
            : base(serverAddress)
        {
        }

        public void StartEditCategory(string oldName, string newName)
        {
            Start(e => e.RenameName(Credentials(), CGPKind.Category, oldName, newName));
        }

        public void StartDeleteCategory(string name)
        {
            Start(e => e.DeleteName(Credentials(), CGPKind.Category, name));
        }

        public void StartEditGenre(string oldName, string newName)
        {
            Start(e => e.RenameName(Credentials(), CGPKind.Genre, oldName, newName));
        }

        public void StartDeleteGenre(string name)
        {
            Start(e => e.DeleteName(Credentials(), CGPKind.Genre, name));
        }

        public void StartEditParticipant(string oldName, string newName)
        {
            Start(e => e.RenameName(Credentials(), CGPKind.Participant, oldName, newName));
        }

        public void StartDeleteParticipant(string name)
        {
            Start(e => e.DeleteName(Credentials(), CGPKind.Participant, name));
        }

        private void Start(Action<IVideoEditorContract> call)
        {
            Run(delegate
            {
                Exception error = null;
                try
                {
                    // Any exception, including a failure to reach the server, is caught and
                    // reported instead of escaping Run.
                    Editor(call);
                }
                catch (Exception e)
                {
                    error = e;
                }
                Complete(() => { CompleteDelegate h = Handlers(ref _onComplete); if (h != null) { h(false, error); } });
            });
        }

        /// <summary>
        /// A cancelled outcome carries no error.
        /// </summary>
        protected override void NotifyCancelled()
        {
            CompleteDelegate h = Handlers(ref _onComplete);
            if (h != null) { h(true, null); }
        }
    }
}
