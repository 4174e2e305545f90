/*
 * Dialog window that exposes its data context, owner, result, Close and ShowDialog through
 * explicit IDialog members forwarding to the Window's own, and closes itself when Escape is
 * pressed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace QuaraVel.Application.UserInterface
{
	/// <summary>
	/// Логика взаимодействия для UserPartsWindow.xaml
	/// </summary>
	public partial class UserPartsWindow : Window, IDialog
	{
		#region Constructor

		public UserPartsWindow()
		{
			InitializeComponent();

			// Закрыть форму по нажатию клавиши Esc (действие как при нажатии на Отмена)
			PreviewKeyDown += (s, e) =>
			                  {
			                  	// Using the preview event sees Escape before any focused control
			                  	// inside the window; Close sets no DialogResult here, so a modal
			                  	// ShowDialog returns false.
			                  	if (e.Key == Key.Escape)
			                  	{
			                  		Close();
			                  	}
			                  };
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
