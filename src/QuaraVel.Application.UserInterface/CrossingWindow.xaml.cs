/*
 * Exposes the dialog's data context, result, owner, closing and modal display through IDialog by
 * forwarding each to the class's own same-named members.
 */
namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для CrossingWindow.xaml
    /// </summary>
    public partial class CrossingWindow : IDialog
    {
        public CrossingWindow()
        {
            InitializeComponent();
        }
  
        /// <summary>
        /// These explicit implementations are reachable only through an IDialog reference.
        /// </summary>
        object IDialog.DataContext { get => DataContext; set => DataContext = value; }
        bool? IDialog.DialogResult { get => DialogResult; set => DialogResult = value; }
        System.Windows.Window IDialog.Owner { get => Owner; set => Owner = value; }
        void IDialog.Close() => Close();
        bool? IDialog.ShowDialog() => ShowDialog();
    }
}
