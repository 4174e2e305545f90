/*
 * Dialog window whose explicit IDialog members each forward to the matching Window member, so code
 * that holds only an IDialog can set its data context and owner, show it modally and read its
 * result.
 */
using System;
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
	/// <summary>
	/// Логика взаимодействия для SendUserPartsWindow.xaml
	/// </summary>
	public partial class SendUserPartsWindow : Window, IDialog
	{
		#region Constructor

		public SendUserPartsWindow()
		{
			InitializeComponent();
		}
		#endregion

		#region IDialog

		object IDialog.DataContext { get { return DataContext; } set { DataContext = value; } }
		Nullable<Boolean> IDialog.DialogResult { get { return DialogResult; } set { DialogResult = value; } }
		Window IDialog.Owner { get { return Owner; } set { Owner = value; } }

		void IDialog.Close()
		{
			Close();
		}

		Nullable<Boolean> IDialog.ShowDialog()
		{
			return ShowDialog();
		}
		#endregion // IDialog
	}
}
