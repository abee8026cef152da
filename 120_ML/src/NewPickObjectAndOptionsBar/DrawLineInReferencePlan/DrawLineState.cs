/*
 * Mutable state shared by the line-drawing parts: EscSender records why a selection ended, and
 * ApplicationFacade holds the facade in use.
 */
using System.Diagnostics;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public class DrawLineState
    {
        /// <summary>
        /// The backing fields are hidden from the debugger so each value shows once, under its
        /// property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EscSender _escSender;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ApplicationFacade _applicationFacade;
        public DrawLineState()
        {
        }

        public EscSender EscSender
        {
            get { return _escSender; }
            set { _escSender = value; }
        }

        public ApplicationFacade ApplicationFacade
        {
            get { return _applicationFacade; }
            set { _applicationFacade = value; }
        }
    }
}
