using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;


namespace QuaraVel.Application.UserInterface
{
    public partial class MechWindow : IDialog
    {
        //Desc: Конструктор класса
        //     1) Кнопка отмены, закрытие окна по Esc
        public MechWindow()
        {
            InitializeComponent();
            PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) Close(); };
        }

        private readonly string decimalSeparator = Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator;
        private void Tb_PreviewTextInput_NumbersOnly(object sender, TextCompositionEventArgs e)
        {
            #region Исключение строки для ввода названия расчёта
            // Text typed into a grid cell arrives from the cell's editing TextBox, so the walk
            // climbs the visual tree to find the enclosing DataGridCell, if any.
            DependencyObject dependencyObject = (DependencyObject)e.OriginalSource;

            while (dependencyObject != null && !(dependencyObject is DataGridCell))
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);

            if (dependencyObject != null)
            {
                // Assumes every grid column is a bound column with a Binding; any other column
                // type makes this cast fail.
                var rowname = ((dependencyObject as DataGridCell).Column as 
                              DataGridBoundColumn).Binding as Binding;
                // The column bound to "Name" accepts any text, since it holds the calculation's
                // name.
                if (rowname.Path.Path == "Name") 
                    return;
            }
            #endregion

            // The separator comes from the UI culture, so on a culture using a comma a typed
            // period is rejected.
            if (!char.IsDigit(e.Text, 0) && e.Text != decimalSeparator && e.Text != "-")
            {
                e.Handled = true; // ставим отметку, что сами обработали.
            }

            // работаем только с TextBox  : for Hard-Core Mode ;-)
            var textBox = e.OriginalSource as TextBox;
            // проверка "двойной запятой" в TextBox
            if (e.Text == decimalSeparator && textBox != null && textBox.Text.Contains(decimalSeparator))
            {
                e.Handled = true; // ставим отметку, что сами обработали.
            }
        }

        private void Tb_PreviewTextInput_PositiveNumbersOnly(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text, 0) && e.Text != decimalSeparator)
            {
                e.Handled = true; // ставим отметку, что сами обработали.
            }

            // работаем только с TextBox  : for Hard-Core Mode ;-)
            var textBox = e.OriginalSource as TextBox;
            // проверка "двойной запятой" в TextBox
            if (e.Text == decimalSeparator && textBox.Text.Contains(decimalSeparator))
            {
                e.Handled = true; // ставим отметку, что сами обработали.
            }
        }

        private void Tb_PreviewTextInput_PositiveNumbersAndSemicilons(object sender, TextCompositionEventArgs e)
        {
            // Semicolons separate several values in one field; repeated separators are not
            // checked.
            if (!char.IsDigit(e.Text, 0) && e.Text != decimalSeparator && e.Text != ";")
            {
                e.Handled = true; // ставим отметку, что сами обработали.
            }
        }
    }
}
