using System;
using System.IO;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.FileIO;
using SLCore.ViewModels;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// The crossing dialog: the Core.Entities Crossing model with the width and distance measured in the
    /// drawing and the other inputs last confirmed, kept in the crossing file.
    /// </summary>
    public class CrossingViewModel : BaseViewModel
    {
        private readonly string crossingFilePath;

        public Crossing Crossing { get; }

        public CrossingViewModel(double width, double distance, string crossingFilePath)
        {
            this.crossingFilePath = crossingFilePath;
            try
            {
                // Span and distance are not stored (XmlIgnore); the drawing gives them each time.
                Crossing = XmlObject.DeserializeXml<Crossing>(crossingFilePath);
                Crossing.Span = width;
                Crossing.Object_DistanceToPole1 = distance;
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
            {
                // No file yet, or one that can't be read: the model's defaults.
                Crossing = new Crossing(width, distance);
            }
        }

        private RelayCommand okCommand;
        public RelayCommand OkCommand => okCommand ?? (okCommand = new RelayCommand(obj =>
        {
            try
            {
                XmlObject.SerializeObject(Crossing, crossingFilePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // The inputs are only defaults for next time; the crossing is drawn anyway.
            }
            DialogResult = true;
        }));
    }
}
