/*
 * Lets a view model raise a request for its dialog to close.
 */
using System;

namespace QuaraVel.Application.UserInterface
{
    public interface IDialogRequestClose
    {
        event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;
    }
}
