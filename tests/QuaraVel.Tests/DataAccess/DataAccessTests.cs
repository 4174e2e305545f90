/*
 * Runs the data-access classes against private copies of the shipped databases. The Db fixture
 * extracts the zipped main database and copies the user database template into a fresh temp
 * folder, stores location GB in the preferences and optionally migrates the user database. It then
 * builds the main and user repositories and the part, work, structure and tree factories on top of
 * each other. Db also acts as the runtime environment and command line those classes receive,
 * pointing every path into its folder and collecting messages in a list. Each test creates its own
 * Db in a using, so its folder and databases are deleted when the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Dapper;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mapping;
using QuaraVel.Infrastructure.DataAccess;
using QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using MainDbRepos = QuaraVel.Infrastructure.DataAccess.MainDbRepos;
using UserDbRepos = QuaraVel.Infrastructure.DataAccess.UserDbRepos;
using Xunit;
using UserDB = QuaraVel.Core.Entities.Models.UserDB;

namespace QuaraVel.Tests.DataAccess
{
    /// <summary>
    /// The shipped Resources/maindatabase (zip) and userdatabase.db, copied into a temp folder, with the DataAccess classes
    /// joined as Registrations binds them; location "GB".
    /// </summary>
    public sealed class Db : IRuntimeEnvironment, ICommandLine, IDisposable
    {
        /// <summary>
        /// A new uniquely named folder per Db, so tests never share database or settings files.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("qv-db").FullName;
        public readonly CachedPreferencesRepository Prefs;
        public readonly MainDbProvider Main;
        public readonly UserDbProvider User;
        public readonly IMapper Mapper = new ManualMapper();
        public readonly ObjectTypeRepository Types;
        public readonly StandardProjectsRepository Projects;
        public readonly UserDbRepos.PartRepository UserParts;
        public readonly UserDbRepos.StructureRepository UserStructures;
        public readonly PartFactory Parts;
        public readonly StructureFactory Structures;
        public readonly TreeViewFactory Tree;

        /// <summary>
        /// With migrate false, the user database keeps the template's schema so that a test can run
        /// MigrateUp itself.
        /// </summary>
        public Db(bool migrate = true)
        {
            // Walks up the parent folders from the test output until one contains Resources/db.
            var res = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(res, "Resources", "db"))) res = Path.GetDirectoryName(res);
            res = Path.Combine(res, "Resources");
            // Extracts the zip entry named maindatabase to MainDbFilePath; the folder is new, so
            // no file exists there yet.
            using (var zip = ZipFile.OpenRead(Path.Combine(res, "maindatabase"))) zip.GetEntry("maindatabase").ExtractToFile(MainDbFilePath);
            File.Copy(Path.Combine(res, "userdatabase.db"), DefaultUserDbFilePath);
            // Preferences are read from and saved to settings.xml inside Dir. Location becomes GB
            // and is saved before any provider or repository is built from them.
            Prefs = new CachedPreferencesRepository(this);
            var p = Prefs.GetPreferences();
            p.Location = "GB";
            Prefs.SavePreferences(p);
            Main = new MainDbProvider(this);
            User = new UserDbProvider(Prefs);
            if (migrate) User.MigrateUp();
            // headings is a single instance shared by Types and Parts, and the same holds below
            // for userStructureParts between UserStructures and Tree.
            var info = new TableInfoHelper(Prefs);
            var headings = new HeadingRepository(Main, info);
            Types = new ObjectTypeRepository(Main, info, headings);
            Projects = new StandardProjectsRepository(Main, info, Prefs);
            UserParts = new UserDbRepos.PartRepository(User);
            var userStructureParts = new UserDbRepos.StructuresPartsRepository(User);
            UserStructures = new UserDbRepos.StructureRepository(User, userStructureParts, new UserDbRepos.StructureWorkRepository(User));
            // PartRepository, StructureRepository and StructuresPartsRepository exist in both
            // MainDbRepos and UserDbRepos, hence the qualified names. The unqualified
            // WorkRepository at the next line comes from MainDbRepos through the using.
            Parts = new PartFactory(headings, new UnitRepository(Main, info), new SupplierRepository(Main, info), new MainDbRepos.PartRepository(Main, info), UserParts, Mapper);
            var works = new WorkFactory(new WorkRepository(Main), new UserDbRepos.WorkRepository(User), Mapper);
            Structures = new StructureFactory(new MainDbRepos.StructureRepository(Main), new MainDbRepos.StructuresPartsRepository(Main), Projects, this, Types, Parts, works);
            Tree = new TreeViewFactory(new UserDbRepos.StructuresFoldersRepository(User), userStructureParts, UserStructures, Main, Projects, Prefs, Types,
                new MainDbRepos.StructureRepository(Main), new MainDbRepos.StructuresPartsRepository(Main), new StructuresLinksRepository(Main), Mapper);
        }

        /// <summary>
        /// Deletes the folder with everything in it: both databases and settings.xml.
        /// </summary>
        public void Dispose() => Directory.Delete(Dir, true);

        public List<string> Messages { get; } = new List<string>();
        /// <summary>
        /// WriteMessage and WriteText both append to Messages, and SendStringToExecute runs
        /// nothing.
        /// </summary>
        public void WriteMessage(string message) => Messages.Add(message);
        public void WriteText(string message) => Messages.Add(message);
        public void SendStringToExecute(string command) { }

        public string AssemblyVersion => "1.0"; public string AssemblyCopyright => ""; public string AssemblyProduct => "QuaraVel"; public string CadName => "CAD";
        /// <summary>
        /// The file the preferences repository writes; one test truncates it.
        /// </summary>
        public string ConfigurationFilePath => Path.Combine(Dir, "settings.xml");
        public string ResourcesFolder => Dir; public string MainDbFolder => Dir; public string MainZipDbFilePath => Path.Combine(Dir, "maindatabase.zip");
        public string MainDbFilePath => Path.Combine(Dir, "maindatabase");
        public string DefaultUserDbFileName => "userdatabase.db"; public string DefaultUserDbFilePath => Path.Combine(Dir, DefaultUserDbFileName);
        public string DefaultBlocksFileName => "blocks.dwg"; public string DefaultBlocksFilePath => Path.Combine(Dir, DefaultBlocksFileName);
        /// <summary>
        /// These three paths are empty strings.
        /// </summary>
        public string ServerFileName => ""; public string CrossingFilePath => ""; public string AutomaticPlacementFilePath => "";
    }

    public class DataAccessTests
    {
        [Fact]
        public void PoleBlockNameLeadsToItsCatalogueStructure()
        {
            using var db = new Db();
            // The block name P10_1 resolves to its catalogue structure. Parts come back in this
            // order, each with a Formula text equal to its quantity.
            var pole = db.Structures.GetStructureCadModel("P10_1");
            Assert.Equal(("pole10", "P10_1", "Sc_Pole"), (pole.ObjectType, pole.BlockName, pole.SchemeSymbol));
            Assert.Equal(new[] { ("SP-10.5", 1d, "1"), ("CA-10", 1d, "1"), ("PI-20", 3d, "3"), ("BOLT-M16", 2d, "2") },
                pole.Parts.Select(p => (p.Id, p.Quantity, p.Formula)));
            // Two catalogue rows of one part are summed.
            Assert.Equal(3.5, db.Structures.GetStructureCadModel("GR-1").Parts.Single(p => p.Id == "GR-TAPE").Quantity);
            // An unknown name throws rather than returning null.
            Assert.Throws<KeyNotFoundException>(() => db.Structures.GetStructureCadModel("NO-SUCH"));
        }

        [Fact]
        public void StructureDataIsLookedUpByTheExactNameBeforeAnyMask()
        {
            using var db = new Db();
            // 'P10X1' comes first in the table and matches 'P10_1' if '_' acts as a LIKE wildcard.
            Assert.Equal("Intermediate pole 10 kV, single circuit", db.Structures.GetStructureDescription("P10_1"));
            Assert.Equal("MV-10 - 10 kV overhead lines", db.Structures.GetStructureStandardProjectName("P10_1"));
            // A name joining two GR-1 still yields GR-1's drawing number.
            Assert.Equal("GR-01", db.Structures.GetStructureDrawingNumber("GR-1+GR-1"));
        }

        [Fact]
        public void IsPoleFollowsTheObjectTypes()
        {
            using var db = new Db();
            Assert.True(db.Types.IsPole("pole10"));
            Assert.False(db.Types.IsPole("ground"));
            // An unknown type is not a pole. Get returns the "other" type flagged as unknown
            // instead of throwing.
            Assert.False(db.Types.IsPole("no-such-type"));
            Assert.Equal(("other", true), (db.Types.Get("no-such-type").ID, db.Types.Get("no-such-type").IsUnknownObjectType));
        }

        [Fact]
        public void ASettingsFileCutShortFallsBackToTheDefaults()
        {
            using var db = new Db();
            var saved = File.ReadAllText(db.ConfigurationFilePath);
            // Keeps only the first half of the file, leaving an unfinished XML document.
            File.WriteAllText(db.ConfigurationFilePath, saved.Substring(0, saved.Length / 2));
            // A new repository is used so that nothing cached in db.Prefs is returned.
            var preferences = new CachedPreferencesRepository(db).GetPreferences();
            Assert.False(string.IsNullOrWhiteSpace(preferences.UserID));
            // The defaults still carry a non-blank user id, but the GB location saved earlier is
            // gone.
            Assert.NotEqual("GB", preferences.Location);
        }

        [Fact]
        public void MigrateUpAddsTheColumnsOnceOnTheTemplate()
        {
            using var db = new Db(migrate: false);
            using var conn = db.User.NewConnection();
            // This row exists before migration, so the test can check that migrating fills the new
            // Formula column from Quantity (2.0 becomes "2").
            conn.Execute("INSERT INTO StructuresParts (StructureId, PartId, Quantity) VALUES ('S', 'P', 2.0)");
            // Captures every table's and index's SQL plus the number of applied migrations
            // recorded in VersionInfo; any change between runs alters this string.
            string Schema() => string.Join("\n", conn.Query<string>("SELECT sql FROM sqlite_master ORDER BY name")) + conn.QuerySingle<int>("SELECT count(*) FROM VersionInfo");

            db.User.MigrateUp();
            foreach (var (table, column) in new[] { ("Structures", "SchemeSymbol"), ("Structures", "HeadingUserValue"), ("StructuresParts", "Formula"),
                                                    ("StructuresWorks", "IsOn"), ("StructuresWorks", "Formula"), ("Parts", "UseInLop") })
                Assert.Equal(1, conn.QuerySingle<int>("SELECT count(*) FROM pragma_table_info(@table) WHERE name = @column", new { table, column }));
            Assert.Equal("2", conn.QuerySingle<string>("SELECT Formula FROM StructuresParts"));
            var once = Schema();
            db.User.MigrateUp();
            // A second MigrateUp must change neither the schema nor VersionInfo.
            Assert.Equal(once, Schema());
        }

        [Fact]
        public void UserPartsAreWrittenAndReadBack()
        {
            using var db = new Db();
            var part = new UserDB.Part { Id = "MY-1", LongName = "My bracket", Code = "B1", Supplier = "Acme", Unit = "шт.", Weight = 1.5, HeadingId = 4, UseInLop = true };
            // The second part reuses the Id MY-1. The read-back values show that the first part's
            // data is kept.
            db.UserParts.Insert(new[] { part, new UserDB.Part { Id = "MY-1", LongName = "ignored" } });
            var back = db.UserParts.Get("MY-1");
            Assert.Equal((part.LongName, part.Code, part.Supplier, part.Unit, part.Weight, part.HeadingId, part.UseInLop),
                (back.LongName, back.Code, back.Supplier, back.Unit, back.Weight, back.HeadingId, back.UseInLop));
            // Matches on text in the long name. The supplier comes back as Manufacturer.
            Assert.Equal("Acme", db.UserParts.Query("bracket", new string[0]).Single().Manufacturer);

            var bom = db.Parts.GetPart("MY-1", 2, true, null);
            // Heading id 4 resolves to the heading name "Line hardware", and the part is flagged
            // as a user part.
            Assert.Equal((true, "Line hardware", 1.5), (bom.IsUserPart, bom.TargetHeaderName, bom.Weight));

            // ReplaceAll leaves only the parts it is given: GetAll returns just MY-2.
            db.UserParts.ReplaceAll(new[] { new UserDB.Part { Id = "MY-2", UseInLop = true } });
            Assert.True(db.UserParts.GetAll().Single().UseInLop);
        }

        [Fact]
        public void XmlLibraryIsImportedIntoTheUserDatabase()
        {
            using var db = new Db();
            var file = Path.Combine(db.Dir, "library.xml");
            // MY-1 appears in both specification tables. FirstTable has count 2.5 with
            // sendInSpecification "True", and SecondTable has count 1 with "false". The element
            // gives no scheme symbol. originFactory carries the supplier.
            File.WriteAllText(file, @"<userDataBase><version>2.0</version>
  <userElements><DocumentElement><userElements><id_element>MY-1</id_element><id_default_heading>4</id_default_heading>
    <longName>My bracket</longName><code>B1</code><originFactory>Acme</originFactory><unit>шт.</unit><weight>1.5</weight></userElements></DocumentElement></userElements>
  <blocks><Element type=""pole10"" name=""MY-POLE"" number="""" blockName=""P10_1"" program=""QuaraVel"">
    <DescriptionUserValue>My pole</DescriptionUserValue><OverrideDescription>true</OverrideDescription>
    <Specification name=""FirstTable""><Item name=""SP-10.5"" count=""1"" sendInSpecification=""true"" comment="""" />
      <Item name=""MY-1"" count=""2.5"" sendInSpecification=""True"" comment=""x"" /></Specification>
    <Specification name=""SecondTable""><Item name=""MY-1"" count=""1"" sendInSpecification=""false"" comment="""" /></Specification>
  </Element></blocks></userDataBase>");

            // As ESMT_IMPORT_USER_DATABASE does it.
            var library = new UserDatabase(file);
            // Each structure from the file is inserted on its own. The parts are mapped from
            // UserPart to the user database model and inserted together.
            foreach (var structure in library.Structures) db.UserStructures.Insert(structure);
            db.UserParts.Insert(db.Mapper.Map<IEnumerable<UserPart>, IEnumerable<UserDB.Part>>(library.Parts));

            var pole = db.Mapper.Map<StructureCadModel>(db.UserStructures.Get("MY-POLE"));
            // With no scheme symbol in the file, the structure gets "defaultBlock".
            Assert.Equal(("pole10", "P10_1", "defaultBlock", "My pole", true), (pole.ObjectType, pole.BlockName, pole.SchemeSymbol, pole.DescriptionUserValue, pole.OverrideDescription));
            // MY-1's two rows become one part: 2.5 + 1 = 3.5, switched on.
            Assert.Equal(new[] { ("SP-10.5", 1d, true), ("MY-1", 3.5, true) }, pole.Parts.Select(p => (p.Id, p.Quantity, p.IsOn)));
            var part = db.UserParts.Get("MY-1");
            Assert.Equal(("My bracket", "Acme", 1.5, 4), (part.LongName, part.Supplier, part.Weight, part.HeadingId));
        }

        [Fact]
        public void PaletteTopFoldersAreOrderedByNumberAndSubfoldersByImageIndex()
        {
            using var db = new Db();
            // Index 0 is the main tree; false is passed as the method's only argument.
            var main = db.Tree.CreateMainAndUserFolders(false)[0];
            Assert.Equal(new[] { "GB - United Kingdom standards", "STD - General standards" }, main.Items.Select(i => i.Name));
            // Neither this order nor the next is alphabetical (MV before LV, SW before GR), so
            // sorting by name would fail these checks.
            Assert.Equal(new[] { "MV-10 - 10 kV overhead lines", "LV-04 - 0.4 kV overhead lines" }, main.Items[0].Items.Select(i => i.Name));
            Assert.Equal(new[] { "SW - Switching devices", "GR - Groundings" }, main.Items[1].Items.Select(i => i.Name));
        }
    }
}
