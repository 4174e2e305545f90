-- Main (catalogue) database, read-only at run time. Schema as the 009 MainDbRepos SQL reads it; nothing migrates it.
-- Localized siblings (<col>_<lang>, <col>_<Location>) are optional; TableInfoHelper falls back to the base column.
CREATE TABLE Headings (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, "Order" INTEGER NOT NULL DEFAULT 0);
CREATE TABLE ObjectTypes (Id TEXT PRIMARY KEY, Name TEXT, HeadingId INTEGER NOT NULL DEFAULT 0, "Order" INTEGER NOT NULL DEFAULT 0, IsPole BOOLEAN NOT NULL DEFAULT 0);
CREATE TABLE Categories (Id INTEGER PRIMARY KEY, ParentId INTEGER NOT NULL DEFAULT 0, Name TEXT, UseInLop BOOLEAN NOT NULL DEFAULT 0, IsVisible BOOLEAN NOT NULL DEFAULT 1);
CREATE TABLE Units (Unit TEXT PRIMARY KEY, Unit_en TEXT);
CREATE TABLE Suppliers (Supplier TEXT PRIMARY KEY);
CREATE TABLE Parts (Id TEXT PRIMARY KEY, Name TEXT, Code TEXT, HeadingId INTEGER NOT NULL DEFAULT 0, CategoryId INTEGER, SupplierId TEXT, UnitId TEXT, Weight REAL, IsVisible BOOLEAN NOT NULL DEFAULT 1);
CREATE TABLE Conductors (PartId TEXT PRIMARY KEY, Multiplier INTEGER NOT NULL DEFAULT 1, TypeId TEXT, Diameter REAL, CrossSection REAL, ElasticModule REAL, Alpha REAL, MBL REAL,
  Tmax REAL, TmaxAnnual REAL, TmaxAnnualVibA REAL, TmaxAnnualVibB REAL, LmaxVibA REAL, LmaxVibB REAL, ClearancePop REAL, ClearanceUnpop REAL);
CREATE TABLE IntemediatePoles (PartId TEXT NOT NULL, Depth REAL NOT NULL, Moment REAL, Length REAL, Area REAL, AbovegroundWeight REAL, Flexure REAL, Beta REAL, AerodynamicCoeff REAL, PRIMARY KEY (PartId, Depth));
CREATE TABLE Locations (Id TEXT PRIMARY KEY, Name TEXT, Language TEXT, "Order" INTEGER, UIVisibility BOOLEAN);
CREATE TABLE Pricelists (Id INTEGER PRIMARY KEY, Name TEXT, Date DATETIME, CurrencyFormat TEXT, IsVisible BOOLEAN NOT NULL DEFAULT 1, Rating INTEGER);
CREATE TABLE PartsPrices (PartId TEXT NOT NULL, PricelistId INTEGER NOT NULL, Price NUMERIC, PRIMARY KEY (PartId, PricelistId));
CREATE TABLE StandardProjects (Id INTEGER PRIMARY KEY, ParentId INTEGER NOT NULL DEFAULT 0, Number TEXT NOT NULL, Name TEXT, UseInLop BOOLEAN NOT NULL DEFAULT 0, ImageIndex INTEGER NOT NULL DEFAULT 3, IsVisible BOOLEAN NOT NULL DEFAULT 1);
CREATE TABLE Structures (Id TEXT PRIMARY KEY, TypeId TEXT, PlanSymbol TEXT, SchemeSymbol TEXT, StandardProjectId INTEGER NOT NULL DEFAULT 0, Name TEXT, DrawingNumber TEXT, Image TEXT);
CREATE TABLE StructuresParts (StructureId TEXT NOT NULL, PartId TEXT NOT NULL, Quantity REAL NOT NULL DEFAULT 0, Comment TEXT);
CREATE TABLE StructuresLinks (StructureId TEXT NOT NULL, LinkUrl TEXT, LinkText TEXT);
CREATE TABLE TrenchesTypes (Id TEXT PRIMARY KEY, Width REAL NOT NULL, Depth REAL NOT NULL);
CREATE TABLE Trenches (Id TEXT PRIMARY KEY, TypeId TEXT NOT NULL, TiltAngle INTEGER NOT NULL DEFAULT 0);
CREATE TABLE TrenchesParts (TrenchId TEXT NOT NULL, PartId TEXT NOT NULL, Quantity REAL NOT NULL DEFAULT 0, Comment TEXT);
-- Exactly these three columns: WorksFoldersRepository's CTE anchor is SELECT * against a 3-column recursive step.
CREATE TABLE WorksFolders (Id INTEGER PRIMARY KEY, ParentId INTEGER NOT NULL DEFAULT 0, Name TEXT);
CREATE TABLE Works (Id TEXT PRIMARY KEY, Name TEXT, Unit TEXT, FolderId INTEGER NOT NULL DEFAULT 0);

-- Heading 0 = unidentified items (PartFactory, HeadingRepository fallback).
INSERT INTO Headings VALUES (0,'Other materials',99),(1,'Poles',1),(2,'Conductors and cables',2),(3,'Insulators',3),
  (4,'Line hardware',4),(5,'Grounding',5),(6,'Switching equipment',6),(7,'Civil works materials',7);
-- 'other' is ObjectTypeRepository's fallback for unknown types; ground*/switchingDevice* are matched by prefix in 004.
INSERT INTO ObjectTypes VALUES ('pole10','10 kV pole',1,1,1),('pole04','0.4 kV pole',1,2,1),('ground','Grounding',5,3,0),
  ('switchingDevice','Switching device',6,4,0),('OHLwire10','10 kV overhead conductor',2,5,0),('OHLwire04','0.4 kV aerial bundled cable',2,6,0),
  ('OHLwire','Service line',2,7,0),('ucabel10','10 kV underground cable',2,8,0),('other','Other',0,99,0);
-- 47 = the conductors group the cables palette opens (006 SelectLinearObjectViewModel).
INSERT INTO Categories VALUES (1,0,'Overhead line materials',0,1),(11,1,'Poles',1,1),(12,1,'Line hardware',1,1),(13,1,'Insulators',1,1),
  (14,1,'Grounding',0,1),(15,1,'Switching equipment',0,1),(47,0,'Conductors and cables',0,1),(48,47,'Overhead conductors',0,1),
  (49,47,'Underground cables',0,1),(3,0,'Civil works materials',0,1),(9,0,'Withdrawn items',0,0);
-- 'шт.' (pieces) is the unit key PartFactory looks up for unknown parts.
INSERT INTO Units VALUES ('шт.','pcs'),('m',NULL),('kg',NULL),('m3',NULL),('set',NULL);
INSERT INTO Suppliers VALUES ('Northpole Concrete'),('Baltic Timber'),('Voltline Hardware'),('Isotron Insulators'),('Gridcable'),('Earthwell'),('Sandpit Aggregates');
INSERT INTO Parts VALUES
  ('SP-10.5','Concrete pole 10.5 m','CP105',1,11,'Northpole Concrete','шт.',1150,1),
  ('WP-10','Wooden pole 10 m, impregnated','WP10',1,11,'Baltic Timber','шт.',280,1),
  ('CA-10','Steel crossarm for 10 kV line','CA10',4,12,'Voltline Hardware','шт.',18.5,1),
  ('BR-16','Suspension bracket for bundled cable','BR16',4,12,'Voltline Hardware','шт.',0.6,1),
  ('BOLT-M16','Hex bolt M16x300 with nut','M16300',4,12,'Voltline Hardware','шт.',0.55,1),
  ('PI-20','Pin insulator 20 kV','PI20',3,13,'Isotron Insulators','шт.',2.1,1),
  ('SI-70','Suspension insulator 70 kN','SI70',3,13,'Isotron Insulators','шт.',3.4,1),
  ('GR-ROD','Grounding rod 1.5 m, copper-bonded','GR15',5,14,'Earthwell','шт.',2.4,1),
  ('GR-TAPE','Grounding strip 40x4 mm','GS404',5,14,'Earthwell','m',1.26,1),
  ('SW-10','Pole-mounted disconnector 10 kV','DS10',6,15,'Voltline Hardware','set',65,1),
  ('DRIVE-1','Manual drive for disconnector','MD1',6,15,'Voltline Hardware','шт.',12,1),
  ('AAAC-50','Conductor AAAC 50 mm2','AA50',2,48,'Gridcable','m',0.136,1),
  ('ACSR-70/11','Conductor ACSR 70/11 mm2','AC70',2,48,'Gridcable','m',0.276,1),
  ('ABC-4x70','Aerial bundled cable 4x70 mm2','ABC470',2,48,'Gridcable','m',1.02,1),
  ('ABC-2x16','Aerial bundled cable 2x16 mm2','ABC216',2,48,'Gridcable','m',0.13,1),
  ('NA2XS2Y-1x150','Cable NA2XS2Y 1x150 mm2 12/20 kV','NA150',2,49,'Gridcable','m',0.9,1),
  ('SAND','Sand for cable bedding','SND',7,3,'Sandpit Aggregates','m3',1600,1),
  ('WARN-TAPE','Cable warning tape','WT150',7,3,'Gridcable','m',0.02,1),
  ('COVER-PL','Cable protection plate','CPP1',7,3,'Gridcable','шт.',1.8,1),
  ('PI-OLD','Pin insulator 10 kV (withdrawn)','PI10',3,9,'Isotron Insulators','шт.',1.9,0);
-- SI units as the mechanical calculation reads them: m, m2, Pa, 1/K, N; clearances in m. The cable has no mechanical data.
INSERT INTO Conductors VALUES
  ('AAAC-50',3,'OHLwire10',0.009,49.5e-6,6.0e10,2.3e-5,14500,6000,3600,2600,2900,120,150,7.0,6.0),
  ('ACSR-70/11',3,'OHLwire10',0.0114,79.3e-6,7.7e10,1.92e-5,24130,10000,6000,4300,4800,150,180,7.0,6.0),
  ('ABC-4x70',1,'OHLwire04',0.038,70e-6,6.2e10,2.3e-5,20600,8000,4500,NULL,NULL,NULL,NULL,6.0,5.0),
  ('ABC-2x16',1,'OHLwire',0.015,16e-6,6.2e10,2.3e-5,4400,1800,1000,NULL,800,NULL,60,6.0,5.0),
  ('NA2XS2Y-1x150',3,'ucabel10',NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL);
INSERT INTO IntemediatePoles VALUES ('SP-10.5',1.8,30000,10.5,2.1,1150,0.15,2.0,0.7),('SP-10.5',2.2,30000,10.5,2.0,1150,0.14,2.0,0.7),
  ('WP-10',1.6,18000,10,2.2,280,0.25,1.8,0.8);
INSERT INTO Locations VALUES ('GB','United Kingdom','en',1,1),('GB_SCT','Scotland','en',2,1),('IE','Ireland','en',3,1);
INSERT INTO Pricelists VALUES (1,'Base prices 2025','2025-01-01 00:00:00','N #,##0.00 "GBP"',1,1);
INSERT INTO PartsPrices VALUES ('SP-10.5',1,420),('WP-10',1,185),('CA-10',1,54.5),('BR-16',1,6.2),('BOLT-M16',1,2.35),('PI-20',1,11.8),
  ('SI-70',1,16.4),('GR-ROD',1,21),('GR-TAPE',1,3.1),('SW-10',1,1250),('DRIVE-1',1,190),('AAAC-50',1,1.85),('ACSR-70/11',1,2.6),
  ('ABC-4x70',1,7.9),('ABC-2x16',1,1.45),('NA2XS2Y-1x150',1,14.2),('SAND',1,28),('WARN-TAPE',1,0.35),('COVER-PL',1,4.1);
-- Root 'GB' is the country folder: GetFolderIdForCountry matches Number against the upper-cased GlobalizedLocation.
INSERT INTO StandardProjects VALUES (1,0,'GB','United Kingdom standards',0,3,1),(2,1,'MV-10','10 kV overhead lines',1,1,1),
  (3,1,'LV-04','0.4 kV overhead lines',1,2,1),(4,0,'STD','General standards',0,3,1),(5,4,'GR','Groundings',1,3,1),(6,4,'SW','Switching devices',1,0,1);
-- P10X1 comes first on purpose: the pattern 'P10_1' also matches it as a LIKE wildcard (StructureRepository.Find).
INSERT INTO Structures VALUES ('P10X1','pole10','P10X1','Sc_Pole',2,'Intermediate pole 10 kV, X-type crossarm','MV-10-02',NULL),
  ('P10_1','pole10','P10_1','Sc_Pole',2,'Intermediate pole 10 kV, single circuit','MV-10-01',NULL),
  ('P04-1','pole04','P04-1','Sc_Pole',3,'Intermediate pole 0.4 kV with bundled cable','LV-04-01',NULL),
  ('GR-1','ground','Grounding','Sc_Grounding',5,'Pole grounding, two rods','GR-01',NULL),
  ('SW-10','switchingDevice','Switch','Sc_Switch',6,'Pole-mounted disconnector 10 kV','SW-01',NULL);
INSERT INTO StructuresParts VALUES ('P10X1','SP-10.5',1,NULL),('P10X1','CA-10',2,NULL),('P10X1','PI-20',3,NULL),('P10X1','BOLT-M16',4,NULL),
  ('P10_1','SP-10.5',1,NULL),('P10_1','CA-10',1,NULL),('P10_1','PI-20',3,NULL),('P10_1','BOLT-M16',2,NULL),
  ('P04-1','WP-10',1,NULL),('P04-1','BR-16',2,NULL),('P04-1','BOLT-M16',1,NULL),
  ('GR-1','GR-ROD',2,NULL),('GR-1','GR-TAPE',2,'horizontal'),('GR-1','GR-TAPE',1.5,'down-lead'),
  ('SW-10','SW-10',1,NULL),('SW-10','DRIVE-1',1,NULL),('SW-10','BOLT-M16',4,NULL);
INSERT INTO StructuresLinks VALUES ('P10_1','https://example.com/standards/MV-10-01.pdf','MV-10-01.pdf'),
  ('P10X1','https://example.com/standards/MV-10-02.dwg','MV-10-02.dwg'),('GR-1','https://example.com/standards/GR-01.zip','GR-01.zip');
INSERT INTO TrenchesTypes VALUES ('TT-08',0.4,0.8),('TT-10',0.6,1.0);
INSERT INTO Trenches VALUES ('T1','TT-08',0),('T2','TT-10',0),('T3','TT-10',15);
INSERT INTO TrenchesParts VALUES ('T1','SAND',0.12,NULL),('T1','WARN-TAPE',1,NULL),('T2','SAND',0.2,NULL),('T2','WARN-TAPE',1,NULL),
  ('T2','COVER-PL',4,'over the cables'),('T3','SAND',0.25,NULL),('T3','WARN-TAPE',2,NULL);
INSERT INTO WorksFolders VALUES (1,0,'Overhead line works'),(2,1,'Pole installation'),(3,1,'Conductor stringing'),(4,0,'Earthworks');
INSERT INTO Works VALUES ('W-POLE','Erect a concrete pole','шт.',2),('W-XARM','Mount a crossarm','шт.',2),('W-STRING','String a conductor','m',3),
  ('W-TRENCH','Dig a cable trench','m',4),('W-GROUND','Drive a grounding rod','шт.',4);
