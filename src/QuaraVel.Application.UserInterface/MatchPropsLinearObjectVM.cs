/*
 * Holds a template linear object with its display properties, passed in as strings, and one flag
 * for each property the user may choose to copy. Its OK command raises CloseRequested with a true
 * result, asking the window registered for this view model in CreateDialogService to close.
 */
using System;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// Which data and display properties of a template linear object (polyline or mline) are
    /// copied to the objects selected next; all are on at first.
    /// </summary>
    public class MatchPropsLinearObjectVM : BaseNotifyPropertyChanged, IDialogRequestClose
    {
        /// <summary>
        /// Raised only by OkCommand, and always with a true result.
        /// </summary>
        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        /// <summary>
        /// Set once in the constructor and never changed; the dialog shows these values beside the
        /// flags.
        /// </summary>
        public LinearObjCadModel Template { get; }
        public string TemplateLayer { get; }
        public string TemplateLineWeight { get; }
        public string TemplateStyle { get; }
        public string TemplateColor { get; }
        public string TemplateLineType { get; }

        /// <summary>
        /// All ten flags start true, so accepting the dialog untouched copies every data and
        /// display property.
        /// </summary>
        public bool CopyObjectType { get; set; } = true;
        public bool CopyName { get; set; } = true;
        public bool CopyHeadingUserValue { get; set; } = true;
        public bool CopyBOM { get; set; } = true;
        public bool CopyBOW { get; set; } = true;
        public bool CopyLayer { get; set; } = true;
        public bool CopyLineWeight { get; set; } = true;
        public bool CopyColor { get; set; } = true;
        public bool CopyStyle { get; set; } = true;
        public bool CopyLineType { get; set; } = true;

        public MatchPropsLinearObjectVM(LinearObjCadModel template, string templateLayer, string templateLineWeight,
            string templateStyle, string templateColor, string templateLineType)
        {
            Template = template;
            TemplateLayer = templateLayer;
            TemplateLineWeight = templateLineWeight;
            TemplateStyle = templateStyle;
            TemplateColor = templateColor;
            TemplateLineType = templateLineType;
        }

        private RelayCommand okCommand;
        /// <summary>
        /// Built on the first read and then cached, so every binding gets the same command; without
        /// a canExecute predicate, OK is always enabled.
        /// </summary>
        public RelayCommand OkCommand => okCommand ?? (okCommand = new RelayCommand(obj =>
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true))));
    }
}
