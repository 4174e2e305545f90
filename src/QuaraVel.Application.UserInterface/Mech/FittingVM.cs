/*
 * Holds a named fitting's mass and its position in metres (X across, Z height), and turns that
 * position into the top-left corner of a 6-unit marker through a front-view point transformer;
 * setters report changes to dependent display properties, and Clone gives a shallow copy.
 */
using System;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface.Mech
{
	[Serializable]
	[System.Xml.Serialization.XmlType("Fitting")]
	public class FittingVM : BaseNotifyPropertyChanged, ICloneable
	{
		private string name;
		private double z;
		private double x;
		private double mass;
		private readonly IPointTransformer pointTransformer = new PointTransformerFrontView();

		public FittingVM(string name, double mass, double z, double x)
		{
			Name = name;
			Mass = mass;
			Z = z;
			X = x;
		}

		public FittingVM()
		{
			Name = "Name";
			Mass = 10.0;
			Z = 7.0;
			X = 0;
		}

		#region Public Methods

		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}
		/// <summary>
		/// м
		/// </summary>
		public Double Z
		{
			get { return z; }
			set
			{
				z = value;
				// Z feeds SymbolY, so its name is passed along too.
				OnPropertyChanged("Z", "SymbolY");
			}
		}
		/// <summary>
		/// м
		/// </summary>
		public Double X
		{
			get { return x; }
			set
			{
				x = value;
				OnPropertyChanged("X", "SymbolX");
			}
		}

		public Double Mass
		{
			get { return mass; }
			set
			{
				mass = value;
				OnPropertyChanged("Mass");
			}
		}
		#endregion // Public Methods

		#region Public Properties
		public double SymbolSize { get { return 6; } }

		public double? SymbolX
		{
			get
			{
				double? result = pointTransformer?.Transform(new SimplePoint3D(X, 0, Z)).X;
				double size = SymbolSize / 2;
				// Shifting by half the marker size centres the marker on the point: a transformed
				// X of 100 gives 97.
				return result - size;
			}
		}

		public double? SymbolY
		{
			get
			{
				double? result = pointTransformer?.Transform(new SimplePoint3D(X, 0, Z)).Y;
				double size = SymbolSize / 2;
				return result - size;
			}
		}

		public string ToolTip
		{
			get
			{
				// The tooltip is two lines: the name, then the mass in kilograms.
				return Name + "\n" + String.Format("{0} кг", Mass);
			}
		}
		#endregion // Public Properties

		public Object Clone()
		{
			return MemberwiseClone();
		}
	}
}
