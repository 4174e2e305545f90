using System;
using System.Windows.Media;
using System.Xml.Serialization;
using QuaraVel.Core.Entities;

namespace QuaraVel.Application.UserInterface.Mech
{
	[Serializable]
	[XmlType("ConductorMechViewModel")]
	public class ConductorVM : BaseNotifyPropertyChanged, ICloneable
	{
		/// <summary>
		/// Field defaults hold for the other two constructors; the name-only constructor replaces
		/// tn, z, x, voltage and span.
		/// </summary>
		private string name;
		private double tn = 7000; // H
		private double z = 7; // м
		private double z2 = 7; // м
		private double x = 0.1; // м
		private double voltage; // B
		private readonly IPointTransformer pointTransformer = new PointTransformerFrontView();
		private int feederNumber;
		private double span;

		public ConductorVM(string name, double voltage, int feederNumber)
		{
			this.name = name;
			this.voltage = voltage;
			this.feederNumber = feederNumber;
		}

		public ConductorVM()
		{
			name = "000";
		}

		public ConductorVM(string _name)
		{
			name = _name;
			tn = 800; // не важно если свод проводов, то смысл глобальный
			Z = 6.5; // не важно если свод проводов, то смысл глобальный // для свода проводов высота будет отдельно рассчитываться в классе svod.cs
			X = 0; // не важно если свод проводов, то смысл глобальный // для свода проводов X будет отдельно рассчитываться в классе svod.cs
			// для свода High-level отчёта задаём некоторые фиктивные параметры не имеющие смысла
			Voltage = 400; // должно отображать какую надо именно цветовую маркер
			feederNumber = 0; // не имеет смысла так как надо рассчитывать класс не зависимо от фидера
			span = 25; // пролёт условный
		}

		#region Public Properties

		public double SymbolSize { get { return 6; } }
		public String Name
		{
			get { return name; }
			set
			{
				name = value;
				// ToolTip shows Name, feeder, Tн and Z, so their setters raise it too.
				OnPropertyChanged("Name", "ToolTip");
			}
		}
		/// <summary>
		/// H
		/// </summary>
		public Double Tн
		{
			get { return tn; }
			set
			{
				tn = value;
				OnPropertyChanged("Tн", "ToolTip");
			}
		}
		///<summary>
		/// м
		/// </summary>
		[XmlElement(ElementName = "Y")]
		public Double Z
		{
			// Serialized under element name Y; if that name changes, existing XML with a Y element
			// no longer fills Z.
			get { return z; }
			set
			{
				z = value;
				OnPropertyChanged("Z", "ToolTip", "SymbolY");
			}
		}

		public Double Z2
		{
			get { return z2; }
			set
			{
				z2 = value;
				OnPropertyChanged("Z2");
			}
		}

		///<summary>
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
		/// <summary>
		/// B
		/// </summary>
		public Double Voltage
		{
			get { return voltage; }
			set
			{
				voltage = value; OnPropertyChanged("Voltage", "SymbolColor");
			}
		}

		public int FeederNumber
		{
			get { return feederNumber; }
			set
			{
				feederNumber = value;
				OnPropertyChanged("FeederNumber", "ToolTip");
			}
		}

		public double Span
		{
			get { return span; }
			set
			{
				span = value;
				OnPropertyChanged("Span");
			}
		}


		public string ToolTip
		{
			get
			{
				return string.Format("{0} (фидер {1})\n", Name, feederNumber) +
					string.Format("Тн={0} Н\n", tn) +
					string.Format("H={0} м", z);
			}
		}

		/// <summary>
		/// Half of SymbolSize is subtracted to centre the 6-wide marker: a transformed X of 100
		/// gives 97.
		/// </summary>
		public double? SymbolX
		{
			get
			{
				double? result = pointTransformer?.Transform(new SimplePoint3D(x, 0, z)).X;
				double size = SymbolSize / 2;
				return result - size;
			}
		}

		public double? SymbolY
		{
			get
			{
				double? result = pointTransformer?.Transform(new SimplePoint3D(x, 0, z)).Y;
				double size = SymbolSize / 2;
				return result - size;
			}
		}

		public Color SymbolColor
		{
			get
			{
				// At or above 35 kV green, at or below 1 kV dark blue, anything between red; 10000
				// V is red.
				if (Voltage >= 35000) return Colors.Green;
				if (Voltage <= 1000) return Colors.DarkBlue;
				return Colors.Red;
			}
		}
		#endregion // Public Properties
		/// <summary>
		/// Shallow copy; the clone shares the point transformer with the original.
		/// </summary>
		public Object Clone()
		{
			return MemberwiseClone();
		}
	}
}
