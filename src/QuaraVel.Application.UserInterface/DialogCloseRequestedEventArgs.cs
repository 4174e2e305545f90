/*
 * Carries the result a view model wants its dialog closed with; null means a plain close.
 */
using System;

namespace QuaraVel.Application.UserInterface
{
    public class DialogCloseRequestedEventArgs : EventArgs
    {
        public DialogCloseRequestedEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }

        public bool? DialogResult { get; private set; }
    }
}
