/*
 * Abstracts a modal WPF window: its data context, owner and result, plus calls to show or close
 * it.
 */
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    public interface IDialog
    {
        object DataContext { get; set; }
        bool? DialogResult { get; set; }
        Window Owner { get; set; }
        void Close();
        bool? ShowDialog();
    }
}
