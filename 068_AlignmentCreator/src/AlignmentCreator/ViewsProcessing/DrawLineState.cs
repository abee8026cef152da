/*
 * Holds one mutable EscSender value, which SketchPlaneManager sets to User on each view
 * activation.
 */
using AlignmentCreator.Others;

namespace AlignmentCreator.ViewsProcessing
{
    public class DrawLineState
    {
        private EscSender escSender;

        public DrawLineState()
        {
        }

        public EscSender EscSender
        {
            get
            {
                return this.escSender;
            }
            set
            {
                this.escSender = value;
            }
        }
    }
}
