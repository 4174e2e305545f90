/*
 * View model for a dialog that chooses which template properties to copy. It holds four style
 * flags plus number and heading flags, and stores the template's layer, color, line weight and
 * line type at construction. The four style flags feed a three-state AllChecked value that is null
 * when they disagree. Setting AllChecked to true or false writes that value through each flag's
 * setter. The OK command ends the dialog by raising CloseRequested with a true result.
 */
using System;
using System.Linq;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    public class MatchPropsPolyVM : BaseNotifyPropertyChanged,
        IDialogRequestClose
    {
        /// <summary>
        /// This event is for raising DialogCloseRequestedEventArgs, which includes the Resullt property we need to set
        /// </summary>
        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        #region Public visible ViewModel Public Properties
        
        /// <summary>
        /// Setters raise notifications even when the value is unchanged. This one also refreshes
        /// AllChecked, though the number flag is not among the four that AllChecked inspects.
        /// </summary>
        public bool CopyNumber
        {
            get => copyNumber;
            set
            {
                copyNumber = value;
                OnPropertyChanged("CopyNumber", "AllChecked");
            }
        }
        /// <summary>
        /// Like CopyNumber, outside the "all" box: a target keeps its own heading unless asked.
        /// </summary>
        public bool CopyHeadingUserValue
        {
            get => copyHeadingUserValue;
            set
            {
                copyHeadingUserValue = value;
                OnPropertyChanged("CopyHeadingUserValue");
            }
        }
        /// <summary>
        /// Computed on each read, so every flag setter that names AllChecked keeps a bound
        /// three-state box current.
        /// </summary>
        public bool? AllChecked
        {
            get => GetAllCheckedStatus();
            set => SetUnifiedStatus(value);
        }

        public bool CopyLayer
        {
            get => copyLayer;
            set
            {
                copyLayer = value;
                OnPropertyChanged("CopyLayer", "AllChecked");
            }
        }
        public bool CopyColor
        {
            get => copyColor;
            set
            {
                copyColor = value;
                OnPropertyChanged("CopyColor", "AllChecked");
            }
        }

        public bool CopyLineWeight
        {
            get => copyLineWeight;
            set
            {
                copyLineWeight = value;
                OnPropertyChanged("CopyLineWeight", "AllChecked");
            }
        }

        public bool CopyLineType
        {
            get => copyLineType;
            set
            {
                copyLineType = value;
                OnPropertyChanged("CopyLineType", "AllChecked");
            }
        }


        private bool copyNumber;
        private bool copyHeadingUserValue;
        /// <summary>
        /// The four style flags start true, so AllChecked starts true; the number and heading flags
        /// start false.
        /// </summary>
        private bool copyLayer = true;
        private bool copyColor = true;
        private bool copyLineWeight = true;
        private bool copyLineType = true;
        public string TemplateLayer { get; }
        public string TemplateColor { get; }
        public string TemplateLineWeight { get; }
        public string TemplateLineType { get; }

        public MatchPropsPolyVM(string templateLayer, string templateColor, string templateLineWeight, string templateLineType)
        {
            TemplateLayer = templateLayer;
            TemplateColor = templateColor;
            TemplateLineWeight = templateLineWeight;
            TemplateLineType = templateLineType;
        }

        private RelayCommand okCommand;
        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public RelayCommand OkCommand => okCommand ?? (
            okCommand = new RelayCommand(obj =>
            {
                //Raise event and send back dialog results
                CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
            }, null));


        /// <summary>
        /// Null, the indeterminate state, changes nothing. Otherwise each setter runs, so
        /// AllChecked is announced four times.
        /// </summary>
        private void SetUnifiedStatus(bool? value)
        {
            if (value == null)
                return;

            CopyLayer = value.Value;
            CopyColor = value.Value;
            CopyLineWeight = value.Value;
            CopyLineType = value.Value;
        }
        private bool? GetAllCheckedStatus()
        {
            // Example: Layer true, Color false, LineWeight true, LineType true gives distinct
            // {true, false}, count 2, so null. All false gives count 1 and returns CopyLayer,
            // which is false.
            var cbList = new[] {CopyLayer, CopyColor, CopyLineWeight, CopyLineType};

            //if unique state wont be one       {false false,}==1 or {true, true,}==1
            return cbList.Distinct().Count() != 1 ? null : CopyLayer; // if unified return unified state
        }
        #endregion
    }
}
