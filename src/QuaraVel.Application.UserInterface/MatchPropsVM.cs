/*
 * Holds the options of a match-properties dialog: eleven copy flags, two merge flags, a template
 * model and a template layer name, plus an OK command that asks the dialog to close with a true
 * result. Each flag setter stores its value and passes both its own name and AllChecked to the
 * change notification, so a tri-state master box stays in step. AllChecked is computed on read
 * from the eleven copy flags. When written, it sends its value to those flags through their
 * setters, which also apply the dependent rules: clearing CopyBOM or CopyWorks clears the matching
 * merge flag, and clearing CopyBlock clears CopyLayer.
 */
using System.Linq;
using QuaraVel.Core.Entities;
using System;
using System.Windows;

namespace QuaraVel.Application.UserInterface
{
    public class MatchPropsVM : BaseNotifyPropertyChanged, IDialogRequestClose
    {
        public StructureCadModel Template { get; set; } // Содержит настройки копируемых свойств

        /// <summary>
        /// Tri-state master box with no field of its own. Reading it recomputes the value. Writing
        /// true or false sets every copy flag, and writing null changes nothing. With the defaults
        /// (nine flags true, CopyBlock and CopyLayer false) it reads null.
        /// </summary>
        public bool? AllChecked
        {
            get
            {
                return GetAllCheckedStatus();
            }
            set
            {
                SetUnifiedStatus(value);
            }
        }

        private bool copyObjectType = true;
        public bool CopyObjectType
        {
            get { return copyObjectType; }
            set
            {
                copyObjectType = value;
                // Naming AllChecked as well lets the master box re-read its derived value after
                // any single box changes; every other flag setter does the same.
                base.OnPropertyChanged("CopyObjectType", "AllChecked");
            }
        }

        private bool copyName = true;
        public bool CopyName
        {
            get { return copyName; }
            set
            {
                copyName = value;
                base.OnPropertyChanged("CopyName", "AllChecked");
            }
        }

        private bool copyHeadingUserValue = true;
        public bool CopyHeadingUserValue
        {
            get { return copyHeadingUserValue; }
            set
            {
                copyHeadingUserValue = value;
                base.OnPropertyChanged("CopyHeadingUserValue", "AllChecked");
            }
        }

        private bool copySchemeSymbol = true;
        public bool CopySchemeSymbol
        {
            get { return copySchemeSymbol; }
            set
            {
                copySchemeSymbol = value;
                base.OnPropertyChanged("CopySchemeSymbol", "AllChecked");
            }
        }

        private bool copyProjectUserValue = true;
        public bool CopyProjectUserValue
        {
            get { return copyProjectUserValue; }
            set
            {
                copyProjectUserValue = value;
                base.OnPropertyChanged("CopyProjectUserValue", "AllChecked");
            }
        }

        private bool copyDescriptionUserValue = true;
        public bool CopyDescriptionUserValue
        {
            get { return copyDescriptionUserValue; }
            set
            {
                copyDescriptionUserValue = value;
                base.OnPropertyChanged("CopyDescriptionUserValue", "AllChecked");
            }
        }

        private bool copyDrawingUserValue = true;
        public bool CopyDrawingUserValue
        {
            get { return copyDrawingUserValue; }
            set
            {
                copyDrawingUserValue = value;
                base.OnPropertyChanged("CopyDrawingUserValue", "AllChecked");
            }
        }

        private bool copyBOM = true;
        public bool CopyBOM
        {
            get { return copyBOM; }
            set
            {
                copyBOM = value;
                base.OnPropertyChanged("CopyBOM", "AllChecked");

                // Turning CopyBOM off forces MergeBOM off through its setter. Turning CopyBOM on
                // again does not restore MergeBOM, which stays false until it is set.
                if (!copyBOM)
                {
                    MergeBOM = false;
                }
            }
        }

        private bool copyWorks = true;
        public bool CopyWorks
        {
            get { return copyWorks; }
            set
            {
                copyWorks = value;
                base.OnPropertyChanged("CopyWorks", "AllChecked");

                // Same rule as CopyBOM: clearing CopyWorks clears MergeWorks.
                if (!copyWorks)
                {
                    MergeWorks = false;
                }
            }
        }

        /// <summary>
        /// The merge flags start false and are outside AllChecked, so the master box never sets
        /// them true; only the CopyBOM and CopyWorks cascades change them, and then only to false.
        /// </summary>
        private bool mergeBOM = false;
        public bool MergeBOM
        {
            get { return mergeBOM; }
            set
            {
                mergeBOM = value;
                base.OnPropertyChanged("MergeBOM", "AllChecked");
            }
        }

        private bool mergeWorks = false;
        public bool MergeWorks
        {
            get { return mergeWorks; }
            set
            {
                mergeWorks = value;
                base.OnPropertyChanged("MergeWorks", "AllChecked");
            }
        }

        private bool copyBlock = false;
        public bool CopyBlock
        {
            get { return copyBlock; }
            set
            {
                copyBlock = value;
                // CopyLayer is cleared before this setter raises its own notification, so both
                // values already agree when the CopyBlock change is announced. Setting CopyBlock
                // true leaves CopyLayer as it is.
                if (!copyBlock)
                    CopyLayer = false;
                base.OnPropertyChanged("CopyBlock", "AllChecked");
            }
        }

        private bool copyLayer = false;
        public bool CopyLayer
        {
            get { return copyLayer; }
            set
            {
                copyLayer = value;
                base.OnPropertyChanged("CopyLayer", "AllChecked");
            }
        }

        /* Имя слоя шаблона, который будет применен к объектам выбранным для копирования */
        public string TemplateLayer { get; }

        /// <summary>
        /// Stores the template model and layer name as given. TemplateLayer has no setter, so the
        /// layer name is fixed for the life of the view model.
        /// </summary>
        public MatchPropsVM(StructureCadModel template, string templateLayer)
        {
            Template = template;
            TemplateLayer = templateLayer;
        }

        // Implement IDialogRequestClose
        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        private RelayCommand okCommand;
        public RelayCommand OkCommand
        {
            get
            {
                // Built on first read and cached, so every binding gets the same command instance.
                return okCommand ?? (okCommand = new RelayCommand(obj =>
                {
                    // Sends the close request with true. If nothing has subscribed, the
                    // null-conditional call does nothing and the dialog stays open.
                    CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
                }));
            }
        }

        /* Устанавливает единое значние для всех чек-боксов */
        private void SetUnifiedStatus(bool? value)
        {
            // A null value, such as the indeterminate state of a tri-state box, is ignored, so the
            // flags keep their mixed values.
            if (value == null)
                return;

            CopyObjectType = (bool)value;
            CopyName = (bool)value;
            CopyHeadingUserValue = (bool)value;
            CopySchemeSymbol = (bool)value;
            CopyProjectUserValue = (bool)value;
            CopyDescriptionUserValue = (bool)value;
            CopyDrawingUserValue = (bool)value;
            // Each assignment goes through the public setter. Setting false here therefore also
            // clears MergeBOM and MergeWorks, while setting true leaves them as they were. Each
            // setter raises its own AllChecked notification, so one master change notifies
            // AllChecked eleven times.
            CopyBOM = (bool)value;
            CopyWorks = (bool)value;
            CopyBlock = (bool)value;
            CopyLayer = (bool)value;
        }

        /* Получить значние для единого чек-бокса */
        private bool? GetAllCheckedStatus()
        {
            // Merge flags are left out, so AllChecked ignores them. If all eleven flags agree, e.g.
            // all true, the result is that value; one differing flag gives null.
            var res = (new bool[] {
                CopyObjectType,
                CopyName,
                CopyHeadingUserValue,
                CopySchemeSymbol,
                CopyProjectUserValue,
                CopyDescriptionUserValue,
                CopyDrawingUserValue,
                CopyBOM,
                CopyWorks,
                CopyBlock,
                CopyLayer }).Distinct().Count() == 1;

            if (res)
            {
                // All eleven flags agree here, so any one of them can stand for the rest. For
                // example, if all are false, Distinct yields one value and false is returned.
                return CopyObjectType;
            }

            return null;
        }
    }
}
