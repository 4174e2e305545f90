/*
 * Holds every input of the mechanical line calculation: pole choice, climate, main conductors,
 * branches, fittings, span-range options, span geometry, load modes and the chosen calculation
 * type. Most properties store their field and then raise a change notification through
 * OnPropertyChanged, so bound views refresh. The class is written to and read from XML, and its
 * defaults come from field initializers or the constructor flag. Validation goes through
 * IDataErrorInfo: the indexer checks single span-range fields and Error runs the cross-field
 * checks. Clone gives an independent copy, and the SetExampleData methods refill the collections
 * in place. LineSegment is a separate small holder of two endpoints and a comment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;
using QuaraVel.Core.Utilities;
using QuaraVel.Resources;


namespace QuaraVel.Application.UserInterface.Mech
{
	/// <summary>
	/// Saved documents use the root element name CalculationViewModel, so renaming it here stops
	/// files written earlier from loading.
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "CalculationViewModel")]
	public class InputData : BaseNotifyPropertyChanged, ICloneable, IDataErrorInfo
	{
		#region Properties

		#region Свойства коллекций и расчета пролетов

		/// <summary>
		/// Stored under the element name SelectedPole, which keeps existing XML files readable.
		/// </summary>
		[XmlElement(ElementName = "SelectedPole")]
		public string IntermediatePole
		{
			get { return intermediatePole; }
			set
			{
				intermediatePole = value;
				OnPropertyChanged("IntermediatePole");
			}
		}

		[XmlElement(ElementName = "SelectedDepth")]
		public double IntermediatePoleDepth
		{
			get { return intermediatePoleDepth; }
			set
			{
				intermediatePoleDepth = value;
				OnPropertyChanged("IntermediatePoleDepth");
			}
		}

		public LineEnvironment Climat
		{
			get { return climat; }
			set
			{
				climat = value;
				OnPropertyChanged("Climat");
			}
		}

		/// <summary>
		/// Written as the SavedConductors array; XML files depend on this element name.
		/// </summary>
		[XmlArray(ElementName = "SavedConductors")]
		public ObservableCollection<ConductorVM> Conductors
		{
			get { return conductors; }
			set
			{
				conductors = value;
				OnPropertyChanged("Conductors");
			}
		}

		public ObservableCollection<ConductorVM> Branches
		{
			get { return branches; }
			set
			{
				branches = value;
				OnPropertyChanged("Branches");
			}
		}

		public ObservableCollection<FittingVM> Fittings
		{
			get { return fittings; }
			set
			{
				fittings = value;
				OnPropertyChanged("Fittings");
			}
		}


		public bool Opts_CalculateSagsTable
		{
			get { return opts_CalculateSagsTable; }
			set
			{
				opts_CalculateSagsTable = value;
				OnPropertyChanged("Opts_CalculateSagsTable");
			}
		}

		public bool Opts_CalculateClearanceSpan
		{
			get { return opts_CalculateClearanceSpan; }
			set
			{
				opts_CalculateClearanceSpan = value;
				OnPropertyChanged("Opts_CalculateClearanceSpan");
			}
		}

		public bool Opts_CalculateWindSpan
		{
			get { return opts_CalculateWindSpan; }
			set
			{
				opts_CalculateWindSpan = value;
				OnPropertyChanged("Opts_CalculateWindSpan");
			}
		}
		
		public bool Opts_CalculateSpansTable
		{
			get { return opts_CalculateSpansTable; }
			set
			{
				opts_CalculateSpansTable = value;
				OnPropertyChanged("Opts_CalculateSpansTable");
			}
		}


		public bool Opts_UseAverageSpan
		{
			get { return opts_UseAverageSpan; }
			set
			{
				opts_UseAverageSpan = value;
				OnPropertyChanged("Opts_UseAverageSpan");
			}
		}

		public bool Opts_WriteSags
		{
			get { return opts_WriteSags; }
			set
			{
				opts_WriteSags = value; 
				OnPropertyChanged("Opts_WriteSags");
			}
		}

		/// <summary>
		/// Kept as plain text; the default is a semicolon-separated list of span values.
		/// </summary>
		public string Opts_RealSpans
		{
			get { return opts_RealSpans; }
			set
			{
				opts_RealSpans = value;
				OnPropertyChanged("Opts_RealSpans");
			}
		}

		/// <summary>
		/// Start, step and end of the span range, default 20 to 70 in steps of 2; the indexer
		/// requires start &gt;= 0 and step and end &gt; 0, and ComplexValidation requires start
		/// &lt;= end for the span calculation.
		/// </summary>
		public double Opts_StartSpan
		{
			get { return opts_StartSpan; }
			set
			{
				opts_StartSpan = value;
				OnPropertyChanged("Opts_StartSpan");
			}
		}

		public double Opts_Step
		{
			get { return opts_Step; }
			set
			{
				opts_Step = value;
				OnPropertyChanged("Opts_Step");
			}
		}

		public double Opts_EndSpan
		{
			get { return opts_EndSpan; }
			set
			{
				opts_EndSpan = value;
				OnPropertyChanged("Opts_EndSpan");
			}
		}


		private bool opts_CalculateSagsTable = true;

		private bool opts_CalculateSpansTable;

		private bool opts_UseAverageSpan;

		private bool opts_CalculateClearanceSpan = true;

		private bool opts_CalculateWindSpan = true;

		public bool Opts_PreventVibrations
		{
			get { return opts_PreventVibrations; }
			set
			{
				opts_PreventVibrations = value; 
				OnPropertyChanged("Opts_PreventVibrations");
			}
		}

		private bool opts_WriteSags = true;

		private string opts_RealSpans = "20; 30; 40; 40; 40; 42; 42";

		private double opts_StartSpan = 20;

		private double opts_Step = 2;

		private double opts_EndSpan = 70;

		private bool opts_PreventVibrations = true;

		#endregion

		#region Параметры пролетов

		/// <summary>
		/// Marked XmlIgnore, so the value is not saved; a loaded document gets the field default of
		/// 1.25 again.
		/// </summary>
		[XmlIgnore]
		public double KWeight
		{
			get { return kWeight; }
			set
			{
				kWeight = value;
				OnPropertyChanged("KWeight");
			}
		}

		public double Span {
			get { return span; }
			set
			{
				span = value;
				OnPropertyChanged("Span");
			}
		}

		public double Pole1Altitude
		{
			get { return pole1Altitude; }
			set
			{
				pole1Altitude = value;
				OnPropertyChanged("Pole1Altitude");
			}
		}

		public double Pole2Altitude
		{
			get { return pole2Altitude; }
			set
			{
				pole2Altitude = value;
				OnPropertyChanged("Pole2Altitude");
			}
		}

		public double DistanceToObject
		{
			get { return distanceToObject; }
			set
			{
				distanceToObject = value;
				OnPropertyChanged("DistanceToObject");
			}
		}

		public double ObjectAltitude
		{
			get { return objectAltitude; }
			set
			{
				objectAltitude = value;
				OnPropertyChanged("ObjectAltitude");
			}
		}
		
		public bool ModeWindIceIsEnabled
		{
			get { return modeWindIceIsEnabled; }
			set
			{
				modeWindIceIsEnabled = value;
				OnPropertyChanged("ModeWindIceIsEnabled");
			}
		}

		public bool ModeWindIsEnabled
		{
			get { return modeWindIsEnabled; }
			set
			{
				modeWindIsEnabled = value;
				OnPropertyChanged("ModeWindIsEnabled");
			}
		}

		public bool ModeIceIsEnabled
		{
			get { return modeIceIsEnabled; }
			set
			{
				modeIceIsEnabled = value;
				OnPropertyChanged("ModeIceIsEnabled");
			}
		}

		public bool ModeT15IsEnabled
		{
			get { return modeT15IsEnabled; }
			set
			{
				modeT15IsEnabled = value;
				OnPropertyChanged("ModeT15IsEnabled");
			}
		}

		public bool ModeTminIsEnabled
		{
			get { return modeTminIsEnabled; }
			set
			{
				modeTminIsEnabled = value;
				OnPropertyChanged("ModeTminIsEnabled");
			}
		}

		public bool ModeTaIsEnabled
		{
			get { return modeTaIsEnabled; }
			set
			{
				modeTaIsEnabled = value;
				OnPropertyChanged("ModeTaIsEnabled");
			}
		}

		public bool ModeTmaxIsEnabled
		{
			get { return modeTmaxIsEnabled; }
			set
			{
				modeTmaxIsEnabled = value;
				OnPropertyChanged("ModeTmaxIsEnabled");
			}
		}


		public CrossedObjectType CrossedObjectType
		{
			get { return crossedObjectType; }
			set
			{
				crossedObjectType = value;
				OnPropertyChanged("CrossedObjectType");

				// Selecting a crossed-object type only switches the matching mode on and never
				// off: going from Wire to WireJoint leaves ModeTmaxIsEnabled true and also sets
				// ModeT15IsEnabled.
				if (crossedObjectType == CrossedObjectType.Wire || crossedObjectType == CrossedObjectType.Road)
				{
					ModeTmaxIsEnabled = true;
				}

				if (crossedObjectType == CrossedObjectType.WireJoint || crossedObjectType == CrossedObjectType.WireJointRoad)
				{
					ModeT15IsEnabled = true;
				}

				if (crossedObjectType == CrossedObjectType.WireJointIce || crossedObjectType == CrossedObjectType.WireJointRoadIce)
				{
					ModeIceIsEnabled = true;
				}
			}
		}

		/// <summary>
		/// Points are placed with Y along the span from pole 1 and Z as height. With the defaults
		/// this gives (0, 20, 0). Get-only properties like this are not written to XML.
		/// </summary>
		public SimplePoint3D CrossedObject
		{
			get { return new SimplePoint3D(0, DistanceToObject, ObjectAltitude); }
		}

		public SimplePoint3D Pole1Bottom
		{
			get { return new SimplePoint3D(0, 0, Pole1Altitude); }
		}

		/// <summary>
		/// Adds the highest conductor Z to the ground altitude; Enumerable.Max throws
		/// InvalidOperationException when Conductors is empty, so callers need at least one
		/// conductor.
		/// </summary>
		public SimplePoint3D Pole1Top
		{
			get { return new SimplePoint3D(0, 0, Pole1Altitude + Conductors.Max(n => n.Z)); }
		}

		/// <summary>
		/// Pole 2 sits Span along the Y axis, 50 by default.
		/// </summary>
		public SimplePoint3D Pole2Bottom
		{
			get { return new SimplePoint3D(0, Span, Pole2Altitude); }
		}

		/// <summary>
		/// Uses each conductor's Z2 rather than Z, and has the same empty-collection rule as
		/// Pole1Top.
		/// </summary>
		public SimplePoint3D Pole2Top
		{
			get { return new SimplePoint3D(0, Span, Pole2Altitude + Conductors.Max(n => n.Z2)); }
		}


		#endregion

		#region Расчет + Зазор

		private string intermediatePole = "СВ95-3";
		private double intermediatePoleDepth;
		private LineEnvironment climat = new LineEnvironment();
		private ObservableCollection<ConductorVM> conductors = new ObservableCollection<ConductorVM>();
		private ObservableCollection<ConductorVM> branches = new ObservableCollection<ConductorVM>();
		private ObservableCollection<FittingVM> fittings = new ObservableCollection<FittingVM>();

		/// <summary>
		/// These four are auto-properties and raise no change notification, unlike the rest of the
		/// class.
		/// </summary>
		public string Pole1Number { get; set; } = "1";

		public string Pole2Number { get; set; } = "2";

		public string Pole1Name { get; set; } = "П10";

		public string Pole2Name { get; set; } = "П10";


		private double kWeight = 1.25;

		private double span = 50;

		private double pole1Altitude;

		private double pole2Altitude;

		private double distanceToObject = 20;

		private double objectAltitude;

		private bool modeWindIceIsEnabled;

		private bool modeWindIsEnabled;

		private bool modeIceIsEnabled = true;

		private bool modeT15IsEnabled;

		private bool modeTminIsEnabled;

		private bool modeTaIsEnabled;

		private bool modeTmaxIsEnabled = true;

		private CrossedObjectType crossedObjectType;

		/// <summary>
		/// Builds a new two-item list on each call. The first item is the span calculation, and
		/// ComplexValidation compares SelectedCaltucation against that same resource string.
		/// </summary>
		public static List<string> CalculationsList
		{
			get { return new List<string> {Res_Strings.mech_CalcSpans, Res_Strings.mech_CalcCrossing}; }
		}

		[XmlIgnore]
		public string SelectedCaltucation
		{
			get { return selectedCaltucation; }
			set
			{
				selectedCaltucation = value;
				OnPropertyChanged("SelectedCaltucation");
			}
		}

		/// <summary>
		/// Starts on the first list entry. Because the property is XmlIgnore, a loaded document
		/// always returns to the span calculation.
		/// </summary>
		private string selectedCaltucation = CalculationsList.FirstOrDefault();

		public double PPDistance
		{
			get { return ppDist; }
			set
			{
				ppDist = value;
				OnPropertyChanged("PPDistance");
			}
		}

		/// <summary>
		/// Minimum distance between two main conductors that ComplexValidation allows. The
		/// validation message gives it in metres.
		/// </summary>
		private double ppDist = 0.4;

		#endregion

		#endregion

		/// <summary>
		/// Leaves the three collections empty. XmlSerializer needs this parameterless constructor
		/// to create instances when loading.
		/// </summary>
		public InputData()
		{
		}

		/// <summary>
		/// With true, replaces the empty collections with one conductor, two branches and one
		/// fitting; with false it behaves like the parameterless constructor.
		/// </summary>
		public InputData(bool addDefaultsToCollections)
		{
			if (addDefaultsToCollections)
			{
				conductors = new ObservableCollection<ConductorVM>
				{
					new ConductorVM("СИП-4 4х70", 400, 1)
				};

				branches = new ObservableCollection<ConductorVM>
				{
					new ConductorVM("СИП-4 4х25"),
					new ConductorVM("СИП-4 4х25")
				};

				fittings = new ObservableCollection<FittingVM>
				{
					new FittingVM("SO99+SOT29.10", 1.535, 7, 0)
				};
			}
		}

		/// <summary>
		/// MemberwiseClone copies value fields and references. The climate and the three
		/// collections are then replaced by element-wise clones, so editing the copy's conductors
		/// leaves the original untouched. Climat and Fittings are set through their properties,
		/// while conductors and branches are set through fields and raise no notification.
		/// </summary>
		public object Clone()
		{
			var result = MemberwiseClone() as InputData;

			result.Climat = (LineEnvironment)Climat.Clone();

			result.conductors = new ObservableCollection<ConductorVM>();
			foreach (var conductor in conductors)
			{
				result.conductors.Add((ConductorVM)conductor.Clone());
			}

			result.branches = new ObservableCollection<ConductorVM>();
			foreach (var branch in branches)
			{
				result.branches.Add((ConductorVM)branch.Clone());
			}

			result.Fittings = new ObservableCollection<FittingVM>();
			foreach (var fitting in Fittings)
			{
				result.Fittings.Add((FittingVM)fitting.Clone());
			}

			return result;
		}

		#region Validating

		/// <summary>
		/// Recomputed on every read, and an empty string means no problems.
		/// </summary>
		public string Error
		{
			get { return ComplexValidation(); }
		}

		public bool ComplexValidationIsOk
		{
			get { return string.IsNullOrWhiteSpace(Error); }
		}

		/// <summary>
		/// Per-property check used by bound editors. Names not listed, and values that pass, return
		/// an empty string. Start may be zero, while end and step must be strictly positive.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				switch (columnName)
				{
					case "Opts_StartSpan":
						{
							if (Opts_StartSpan < 0)
							{
								return Res_Strings.valueMustBePositive2;
							}
							break;
						}
					case "Opts_EndSpan":
						{
							if (Opts_EndSpan <= 0)
							{
								return Res_Strings.valueMustBePositive2;
							}
							break;
						}
					case "Opts_Step":
						{
							if (Opts_Step <= 0)
							{
								return Res_Strings.valueMustBePositive2;
							}
							break;
						}
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Gathers one message per line for each cross-field problem and returns them as one
		/// string.
		/// </summary>
		private string ComplexValidation()
		{
			var sb = new StringBuilder();

			// Checked only for the span calculation: start 70 with end 20 produces the range
			// message.
			if (SelectedCaltucation == Res_Strings.mech_CalcSpans && Opts_StartSpan > Opts_EndSpan)
			{
				sb.AppendLine("Некорректный диапазон пролетов");
			}

			if (!Conductors.Any())
			{
				sb.AppendLine("Не заданы проводники магистрали");
			}

			// When branches exist and the wind-span option is on, at least one main conductor must
			// have Voltage <= 1000. SetExampleData3 uses 10000 V conductors but clears Branches,
			// so it passes.
			if (SelectedCaltucation == Res_Strings.mech_CalcSpans && opts_CalculateWindSpan)
			{
				if (!Conductors.Any(n => n.Voltage <= 1000) && Branches.Any())
				{
					sb.AppendLine("Для ответвлений к вводам необходимо задать провод магистрали ВЛ");
				}
			}

			// Compares every ordered pair of main conductors and skips the entry itself through
			// Equals. It stops after the first pair that is too close, so at most one distance
			// message appears.
			var isAnyTooClosePair = false;
			foreach (var conductor1 in Conductors)
			{
				if (isAnyTooClosePair)
				{
					break;
				}

				var x1 = conductor1.X;
				var z1 = conductor1.Z;

				foreach (var conductor2 in Conductors)
				{
					if (conductor2.Equals(conductor1))
					{
						continue;
					}

					var x2 = conductor2.X;
					var z2 = conductor2.Z;

					// Straight-line distance in the X–Z plane, using Z and never Z2. The check is
					// strict: SetExampleData2 places conductors at X = -0.2 and 0.2 with equal Z,
					// giving exactly 0.4, which is not below ppDist and passes.
					if (Math.Sqrt(Math.Pow(x2 - x1, 2) + Math.Pow(z2 - z1, 2)) < ppDist)
					{
						sb.AppendLine(string.Format("Расстояние между {0} и {1} меньше {2} м", conductor1.Name, conductor2.Name, ppDist));
						isAnyTooClosePair = true;
						break;
					}
				}
			}

			// Always appended, so an empty climate error adds only a line break.
			sb.AppendLine(Climat.Error);

			// Trailing line breaks are removed, so input with no problems becomes an empty string,
			// and ComplexValidationIsOk reports success.
			return sb.ToString().TrimEnd('\r', '\n');
		}

		#endregion

		#region Example data

		/// <summary>
		/// Every example clears and refills the existing collections rather than replacing them, so
		/// views bound to them see the change. Span, altitudes and options keep their current
		/// values.
		/// </summary>
		public void SetExampleData1()
		{
			IntermediatePole = "СВ95-3";
			IntermediatePoleDepth = 2.2;

			Conductors.Clear();
			var conductor1 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-2 3х70+1х50",
				Tн = 7e3,
				Voltage = 400,
				X = 0.2,
				Z = 7,
				Z2 = 7
			};
			Conductors.Add(conductor1);

			Branches.Clear();
			Branches.Add(new ConductorVM("СИП-4 4х25"));
			Branches.Add(new ConductorVM("СИП-4 4х25"));

			Fittings.Clear();
			Fittings.Add(new FittingVM("Крюк + зажим", 0.9, 7, 0.1));
		}

		/// <summary>
		/// Two feeders mirrored at X = ±0.2, exactly the minimum spacing, each with its own fitting
		/// at a matching offset.
		/// </summary>
		public void SetExampleData2()
		{
			IntermediatePole = "СВ95-3";
			IntermediatePoleDepth = 2.2;

			Conductors.Clear();
			var conductor1 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-2 3х70+1х50",
				Tн = 7e3,
				Voltage = 400,
				X = 0.2,
				Z = 7,
				Z2 = 7
			};

			var conductor2 = new ConductorVM
			{
				FeederNumber = 2,
				Name = "СИП-2 3х70+1х50",
				Tн = 7e3,
				Voltage = 400,
				X = -0.2,
				Z = 7,
				Z2 = 7
			};

			Conductors.Add(conductor1);
			Conductors.Add(conductor2);

			Branches.Clear();
			Branches.Add(new ConductorVM("СИП-4 4х25"));
			Branches.Add(new ConductorVM("СИП-4 4х25"));

			Fittings.Clear();
			Fittings.Add(new FittingVM("Крюк + зажим", 0.9, 7, 0.1));
			Fittings.Add(new FittingVM("Крюк + зажим", 0.9, 7, -0.1));
		}

		/// <summary>
		/// Three 10000 V conductors in a row 0.55 apart, with no branches, so the branch-voltage
		/// rule cannot fail.
		/// </summary>
		public void SetExampleData3()
		{
			IntermediatePole = "СВ110-5";
			IntermediatePoleDepth = 2.5;

			Conductors.Clear();
			var conductor1 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-3 1x70",
				Tн = 7e3,
				Voltage = 10000,
				X = -0.55,
				Z = 8.8,
				Z2 = 8.8
			};

			var conductor2 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-3 1x70",
				Tн = 7e3,
				Voltage = 10000,
				X = 0,
				Z = 8.8,
				Z2 = 8.8
			};
		
			var conductor3 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-3 1x70",
				Tн = 7e3,
				Voltage = 10000,
				X = 0.55,
				Z = 8.8,
				Z2 = 8.8
			};

			Conductors.Add(conductor1);
			Conductors.Add(conductor2);
			Conductors.Add(conductor3);

			Branches.Clear();

			Fittings.Clear();
			Fittings.Add(new FittingVM("Траверса", 29, 8.5, 0));
			Fittings.Add(new FittingVM("3 изолятора по 3,8 кг", 11.4, 8.7, 0));
		}

		/// <summary>
		/// Triangle layout: the top conductor at (0, 9.2) and the side ones at (±0.74, 8.1), giving
		/// about 1.33 between the top and a side conductor.
		/// </summary>
		public void SetExampleData4()
		{
			IntermediatePole = "СВ110-5";
			IntermediatePoleDepth = 2;

			Conductors.Clear();
			var conductor1 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "АС 70/11",
				Tн = 7e3,
				Voltage = 10000,
				X = 0,
				Z = 9.2,
				Z2 = 9.2
			};

			var conductor2 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "АС 70/11",
				Tн = 7e3,
				Voltage = 10000,
				X = 0.74,
				Z = 8.1,
				Z2 = 8.1
			};

			var conductor3 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "АС 70/11",
				Tн = 7e3,
				Voltage = 10000,
				X = -0.74,
				Z = 8.1,
				Z2 = 8.1
			};

			Conductors.Add(conductor1);
			Conductors.Add(conductor2);
			Conductors.Add(conductor3);

			Branches.Clear();

			Fittings.Clear();
			Fittings.Add(new FittingVM("ОГ9 (2,5 кг) + 2 ШФ20В (2 х 3,4 кг)", 9.3, 9.1, 0));
			Fittings.Add(new FittingVM("ТМ10 (11,5 кг) + 4 ШФ20В (4 х 3,4 кг)", 25.1, 8, 0));
		}

		/// <summary>
		/// Same conductor, branches and fitting as SetExampleData1, with a different pole name.
		/// </summary>
		public void SetExampleData5()
		{
			IntermediatePole = "СД9,5-3М";
			IntermediatePoleDepth = 2.2;
			
			Conductors.Clear();
			var conductor1 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-2 3х70+1х50",
				Tн = 7e3,
				Voltage = 400,
				X = 0.2,
				Z = 7,
				Z2 = 7
			};
			Conductors.Add(conductor1);
			
			Branches.Clear();
			Branches.Add(new ConductorVM("СИП-4 4х25"));
			Branches.Add(new ConductorVM("СИП-4 4х25"));
			
			Fittings.Clear();
			Fittings.Add(new FittingVM("Крюк + зажим", 0.9, 7, 0.1));
		}

		/// <summary>
		/// Like SetExampleData3 but with a lower Tн of 5.4e3 and a lighter first fitting (17
		/// instead of 29).
		/// </summary>
		public void SetExampleData6()
		{
			IntermediatePole = "СД11-5М";
			IntermediatePoleDepth = 2.5;
			
			Conductors.Clear();
			var conductor1 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-3 1x70",
				Tн = 5.4e3,
				Voltage = 10000,
				X = -0.55,
				Z = 8.8,
				Z2 = 8.8
			};
			
			var conductor2 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-3 1x70",
				Tн = 5.4e3,
				Voltage = 10000,
				X = 0,
				Z = 8.8,
				Z2 = 8.8
			};
		
			var conductor3 = new ConductorVM
			{
				FeederNumber = 1,
				Name = "СИП-3 1x70",
				Tн = 5.4e3,
				Voltage = 10000,
				X = 0.55,
				Z = 8.8,
				Z2 = 8.8
			};
			
			Conductors.Add(conductor1);
			Conductors.Add(conductor2);
			Conductors.Add(conductor3);
			
			Branches.Clear();
			
			Fittings.Clear();
			Fittings.Add(new FittingVM("Траверса", 17, 8.5, 0));
			Fittings.Add(new FittingVM("3 изолятора по 3,8 кг", 11.4, 8.7, 0));
		}

		#endregion

	}

	/// <summary>
	/// Holds two endpoints and a comment. Its auto-properties raise no change notification even
	/// though it derives from BaseNotifyPropertyChanged, and it has no parameterless constructor.
	/// </summary>
	public class LineSegment :BaseNotifyPropertyChanged
	{
		public double X1 { get; set; }
		public double Y1 { get; set; }
		public double X2 { get; set; }
		public double Y2 { get; set; }
		public string Comment { get; set; }

		public LineSegment(double x1, double y1, double x2, double y2, string comment)
		{
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
			Comment = comment;
		}
	}
}
