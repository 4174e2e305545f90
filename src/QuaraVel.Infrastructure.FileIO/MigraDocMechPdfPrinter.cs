/*
 * Builds a PDF calculation report for overhead line mechanics with MigraDoc and saves it through
 * PDFsharp. The constructor prepares one shared Document with its styles, a portrait first section
 * and a footer. Every later call appends headings, text or tables to whatever section is last, so
 * output appears in call order. Text passed to Write, WriteLn and WriteToCell may carry ^[...] and
 * _[...] markers, which become superscript and subscript runs. Write(Variant, ...) opens its own
 * landscape section, so tables written after it land there, and Save renders the document as it
 * stands at that moment.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Fonts;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;
using System;
using System.Collections.Generic;
using System.Linq;
using TypeOfTerrain = QuaraVel.Core.Entities.Mech.TypeOfTerrain;

namespace QuaraVel.Infrastructure.FileIO
{
    /// <summary>
    /// Класс, формирующий pdf файл, с расчетной запиской.
    /// Использует библиотеку Migradoc.
    /// Пример использования: http://www.pdfsharp.net/wiki/MigraDoc-Samples.ashx
    /// </summary>
    public class MigraDocMechPdfPrinter : IMechPdfPrinter
    {
        /// <summary>
        /// The single document that every method of this instance appends to; it is created once in
        /// the constructor and never replaced, so one printer instance produces one report.
        /// </summary>
        Document document;
        /// <summary>
        /// Number of decimal places passed to Math.Round in the results and sags tables, e.g. a sag
        /// of 1.23456 m prints as 1.23.
        /// </summary>
        const int PR = 2; // Точность округления

        /// <summary>
        /// Takes the resources folder, product name and version from env. It leaves the document
        /// with the Normal, Heading1–3 and Footer styles adjusted and exactly one section, which
        /// holds the footer.
        /// </summary>
        public MigraDocMechPdfPrinter(IRuntimeEnvironment env)
        {
            // The PDFsharp font resolver is a process-wide static setting that can't be changed
            // once used, so it is set once, before rendering, so that "Liberation Serif" can be
            // found in the resources folder.
            if (!(GlobalFontSettings.FontResolver is PdfFontResolver))
                GlobalFontSettings.FontResolver = new PdfFontResolver(env.ResourcesFolder);
            
            document = new Document();

            // Настройки шрифтов
            Style style = document.Styles["Normal"];
            // Only the Normal style's font name is set here; the heading styles below change size,
            // weight, colour and spacing but not the font name.
            style.Font.Name = "Liberation Serif";

            // Heading1–3 are the three styles WriteHeader maps its levels onto; level 1 is 12 pt
            // dark blue, levels 2 and 3 are 10 pt red and black italic.
            Style heading1 = document.Styles["Heading1"];
            heading1.Font.Size = 12;
            heading1.Font.Bold = true;
            heading1.Font.Color = Colors.DarkBlue;
            // Headings stay on the current page instead of forcing a new one, and SpaceAfter 0
            // puts the following body paragraph directly under the heading.
            heading1.ParagraphFormat.PageBreakBefore = false;
            heading1.ParagraphFormat.SpaceBefore = 12;
            heading1.ParagraphFormat.SpaceAfter = 0;

            Style heading2 = document.Styles["Heading2"];
            heading2.Font.Size = 10;
            heading2.Font.Bold = true;
            heading2.Font.Color = Colors.Red;
            heading2.ParagraphFormat.PageBreakBefore = false;
            heading2.ParagraphFormat.SpaceBefore = 12;
            heading2.ParagraphFormat.SpaceAfter = 0;

            Style heading3 = document.Styles["Heading3"];
            heading3.Font.Size = 10;
            heading3.Font.Bold = true;
            heading3.Font.Color = Colors.Black;
            heading3.Font.Italic = true;
            heading3.ParagraphFormat.SpaceBefore = 6;
            heading3.ParagraphFormat.SpaceAfter = 0;

            // Applies to both paragraphs put into the primary footer below; the page-number
            // paragraph overrides alignment, size and colour with its own Format.
            Style footer = document.Styles["Footer"];
            footer.ParagraphFormat.Alignment = ParagraphAlignment.Right;
            footer.Font.Size = 7;
            footer.Font.Color = Colors.Gray;

            // Настройки страницы
            PageSetup pageSetup = document.DefaultPageSetup.Clone();
            pageSetup.LeftMargin = Unit.FromMillimeter(20);
            pageSetup.RightMargin = Unit.FromMillimeter(8);
            pageSetup.TopMargin = Unit.FromMillimeter(8);
            pageSetup.BottomMargin = Unit.FromMillimeter(8);
            // With BreakNextPage each section added later starts on a new page.
            pageSetup.SectionStart = BreakType.BreakNextPage;
            pageSetup.PageFormat = PageFormat.A4;
            pageSetup.Orientation = Orientation.Portrait;
            pageSetup.FooterDistance = Unit.FromMillimeter(0);
            pageSetup.MirrorMargins = false;

            // This first section is portrait; everything written before another section is added
            // goes here.
            var section = document.AddSection();
            section.PageSetup = pageSetup;

            // Product name and version come from env, so the footer line reflects the running
            // program.
            section.Footers.Primary.AddParagraph(
                $"Расчет произведен в программе {env.AssemblyProduct} v.{env.AssemblyVersion}, http://linecalc.example");

            // The page field is filled in with the current page number at render time, so a single
            // paragraph numbers every page of the section.
            Paragraph pageNumber = new Paragraph();
            pageNumber.AddPageField();

            pageNumber.Format.Alignment = ParagraphAlignment.Center;
            pageNumber.Format.Font.Size = 10;
            pageNumber.Format.Font.Color = Colors.Black;
            pageNumber.Format.SpaceBefore = Unit.FromMillimeter(0);
            pageNumber.Format.SpaceAfter = Unit.FromMillimeter(3);

            // Added after the product line, so the page number sits below it in the footer.
            section.Footers.Primary.Add(pageNumber);
        }

        /// <summary>
        /// Сохранение обработанного документа в файл.
        /// </summary>
        /// <param name="filename">Имя файла.</param>
        public void Save(string filename)
        {
            // The true argument selects Unicode text encoding, needed for the Cyrillic and Greek
            // characters used throughout the report.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true)
            {
                Document = document
            };

            // Rendering must come before saving, because PdfDocument is built by RenderDocument;
            // anything added to the document after this call is not in the saved file.
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);
        }

        /// <summary>
        /// Форматирует текст как заголовок заданного уровня.
        /// </summary>
        /// <param name="txt">Текст заголвка.</param>
        /// <param name="level">Уровень заголовка.</param>
        public void WriteHeader(string txt, int level)
        {
            // Each call starts a fresh paragraph in the last section. Any level other than 1 or 2,
            // including 0, negative numbers or 4 and above, falls to Heading3.
            Paragraph p = document.LastSection.AddParagraph();
            switch (level)
            {
                case 1:
                    p.Style = "Heading1";
                    break;
                case 2:
                    p.Style = "Heading2";
                    break;
                case 3:
                    p.Style = "Heading3";
                    break;
                default:
                    p.Style = "Heading3";
                    break;
            }
            // Added as plain text, so ^[ and _[ markers in a heading are not parsed and appear
            // literally.
            p.AddText(txt);
        }

        /// <summary>
        /// Печатает текст с новой строки, форматированием по стилю "Normal".
        /// </summary>
        /// <param name="txt">Текст.</param>
        public void WriteLn(string txt)
        {
            // WriteLn continues the last paragraph with a line break only while it is a "Normal"
            // paragraph. After a heading it opens a new "Normal" paragraph, so body text never
            // takes on heading formatting. The same happens when the section is empty or ends
            // with a table.
            Paragraph p = document.LastSection.Elements.LastObject as Paragraph;
            if (p != null && p.Style == "Normal")
            {
                p.AddLineBreak();
            }
            else
            {
                p = document.LastSection.AddParagraph();
                p.Style = "Normal";
            }
            // In both branches p is now the last element of the section, so Write appends the text
            // to it.
            Write(txt);
        }

        /// <summary>
        /// Печатает текст с текущей позиции, форматированием по стилю "Normal".
        /// </summary>
        /// <param name="txt">Текст.</param>
        public void Write(string txt)
        {
            // Text goes into the section's last element when it is a paragraph, else into a new
            // one. A WriteHeader call in between redirects later Write output into that heading's
            // paragraph.
            Paragraph p = document.LastSection.Elements.LastObject as Paragraph ?? document.LastSection.AddParagraph();

            // Fast path for text without markers. txt must not be null, since Contains is called
            // on it directly.
            if (!txt.Contains("^[") && !txt.Contains("_["))
            {
                p.AddText(txt);
                return;
            }

            // The loop runs only while a marker and a closing bracket remain. If a marker has no
            // "]" anywhere, the loop is skipped and the marker is printed literally by the final
            // AddText.
            while ((txt.Contains("^[") || txt.Contains("_[")) && txt.Contains("]"))
            {
                int i1 = txt.IndexOf("^[");
                int i2 = txt.IndexOf("_[");
                string token = String.Empty;

                // Picks whichever marker occurs first; at least one index is non-negative because
                // the loop condition guarantees a marker is present.
                if (i1 == -1)
                    token = "_[";
                else if (i2 == -1)
                    token = "^[";
                else
                {
                    if (i1 < i2)
                        token = "^[";
                    else
                        token = "_[";
                }

                int i = txt.IndexOf(token);
                // The run ends at the first "]" after the marker, so brackets cannot nest and the
                // run's text cannot contain "]".
                int ii = txt.IndexOf("]", i);

                // Example for "W_[0] = 5": token "_[" gives i = 1 and ii = 4, so insert = "0" is
                // subscript, normal = "W" is plain text, and txt becomes " = 5".
                string insert = txt.Substring(i + 2, ii - i - 2);
                string normal = txt.Substring(0, i);

                p.AddText(normal);
                var formatted = p.AddFormattedText(insert);

                if (token == "^[")
                    formatted.Superscript = true;
                else
                    formatted.Subscript = true;

                // Drops everything up to and including the bracket, so the next iteration scans
                // only the unprocessed tail.
                txt = txt.Substring(ii + 1);
            }
            // Writes the tail after the last marker, or the whole text when the loop never ran.
            p.AddText(txt);
        }

        /// <summary>
        /// Appends a new section, which starts on a new page, and sets only its orientation. Later
        /// WriteHeader, WriteLn and table calls go into it because they all target LastSection.
        /// </summary>
        public void AddSection(bool portrait = true)
        {
            var section = document.AddSection();
            if (portrait)
            {
                section.PageSetup.Orientation = Orientation.Portrait;
            }
            else
            {
                section.PageSetup.Orientation = Orientation.Landscape;
            }
        }

        #region Расчетная записка
        /// <summary>
        /// Maps the territory type to the text printed in the report: A gives "Населенная", B gives
        /// "Ненаселенная", and any other value gives an empty string.
        /// </summary>
        private string TypeOfTerrainToFriendlyString(LineEnvironment env)
        {
            switch (env.TypeOfTerritory)
            {
                case TypeOfTerrain.A: return "Населенная";
                case TypeOfTerrain.B: return "Ненаселенная";
            }
            return "";
        }

        /// <summary>
        /// Печатает текст в текущую ячейку таблицы, с поддержкой индексов.
        /// </summary>
        /// <example>"Ом/км^[2] ^[o] и как _[x] так!"</example>
        void WriteToCell(Cell cell, string txt)
        {
            // Every call adds a new paragraph to the cell, so two calls on the same cell stack
            // vertically instead of joining. Marker parsing follows the same steps as Write.
            Paragraph p = cell.AddParagraph();

            if (!txt.Contains("^[") && !txt.Contains("_["))
            {
                p.AddText(txt);
                return;
            }

            // For the example "Ом/км^[2] ^[o] и как _[x] так!", the passes emit "Ом/км" plus
            // superscript "2", then " " plus superscript "o", then " и как " plus subscript "x",
            // and the final AddText writes " так!".
            while ((txt.Contains("^[") || txt.Contains("_[")) && txt.Contains("]"))
            {
                int i1 = txt.IndexOf("^[");
                int i2 = txt.IndexOf("_[");
                string token = String.Empty;

                if (i1 == -1)
                    token = "_[";
                else if (i2 == -1)
                    token = "^[";
                else
                {
                    if (i1 < i2)
                        token = "^[";
                    else
                        token = "_[";
                }

                int i = txt.IndexOf(token);
                int ii = txt.IndexOf("]", i);

                string insert = txt.Substring(i + 2, ii - i - 2);
                string normal = txt.Substring(0, i);

                p.AddText(normal);
                var formatted = p.AddFormattedText(insert);

                if (token == "^[")
                    formatted.Superscript = true;
                else
                    formatted.Subscript = true;

                txt = txt.Substring(ii + 1);
            }
            p.AddText(txt);
        }

        /// <summary>
        /// Prints the climatic inputs under three level-3 headings. The first WriteLn after each
        /// heading opens a new Normal paragraph, and the following ones add line breaks to it.
        /// </summary>
        public void Write(LineEnvironment env)
        {
            WriteHeader("Константы:", 3);

            // ρ is divided by 1000 to show kg/m³ as g/cm³, e.g. 900 becomes 0.9.
            WriteLn($"ρ = {env.ρ / 1000} г/см³ \t- Плотность льда.");
            WriteLn($"g = {env.g} м/с² \t- Ускорение свободного падения.");
            // φ is converted from radians to degrees, e.g. π/2 prints as 90.
            WriteLn($"φ = {env.φ * 180 / Math.PI}°\t\t- Угол между направлением ветра и осью ВЛ.");

            WriteHeader("Местность и климатические условия:", 3);
            // An unrecognised terrain type leaves this line with an empty value between the tabs.
            WriteLn("Тип местности: \t\t\t" + TypeOfTerrainToFriendlyString(env) + "\t(ПУЭ 2.5.5)");
            WriteLn($"Тип местности по ветру: \t\t{env.TypeOfTerritoryByWind}\t\t(ПУЭ 2.5.6)");
            WriteLn($"Район по ветру: \t\t\t{env.WindRegion}");
            WriteLn($"Район по гололеду: \t\t{env.IceRegion}");

            WriteLn($"W_[0] = {env.W0} Па - Нормативное ветровое давление на высоте 10 м над поверхностью земли (ПУЭ 2.5.41, табл.2.5.1).");
            WriteLn($"W_[г] = {env.Wг} Па - Нормативное ветровое давление при гололеде (ПУЭ 2.5.43).");
            // Ice thickness values are multiplied by 1000 to print metres as millimetres, e.g.
            // 0.02 becomes 20.
            WriteLn($"b_[э] = {env.Bэ * 1000} мм - Нормативная толщина стенки гололеда (ПУЭ 2.5.46).");
            WriteLn($"b_[у] = {env.Bу * 1000} мм - Условная толщина стенки гололеда (ПУЭ 2.5.48). При отсутствии региональных карт и данных наблюдений bу = bэ.");

            WriteLn($"t_[сг] = {env.tсг} °C - Среднегодовая температура воздуха.");
            WriteLn($"t_[min] = {env.tmin} °C - Минимальная температура воздуха.");
            WriteLn($"t_[max] = {env.tmax} °C - Максимальная температура воздуха.");
            WriteLn($"t_[w0] = {env.tw0} °C - Температура воздуха при нормативном ветровом давлении W0 (ПУЭ 2.5.51).");
            WriteLn($"t_[г] = {env.tг} °C - Температура воздуха при гололеде (ПУЭ 2.5.51, для высотных отметок местности < 1000 м).");

            WriteHeader("Коэффициенты, не зависящие от конструктива опор ВЛ:", 3);
            WriteLn($"k_[w] = {env.k_w} - Коэффициент, учитывающий изменение ветрового давления по высоте в зависимости от типа местности (ПУЭ 2.5.44, табл. 2.5.2).");
            WriteLn($"k_[i] = {env.k_i} - Коэффициент, учитывающий изменение толщины стенки гололеда по высоте и от типа местности (ПУЭ 2.5.49, табл.2.5.4)\n\tk_[i]=1 при высоте приведенного центра тяжести проводов или тросов до 25 м.");
            WriteLn($"k_[d] = {env.k_d} - Коэффициент, учитывающий изменение толщины стенки гололеда в зависим. от диам. провода (ПУЭ 2.5.49, табл.2.5.4)\n\tk_[d]=1 при высоте приведенного центра тяжести проводов или тросов до 25 м.");

            WriteLn($"γ_[pw] = {env.γ_pw} - Региональный коэффициент, принимаемый от 1 до 1,3 (ПУЭ 2.5.54). Принимается по заданию на проектирование. При отсутствии указаний = 1.");
            WriteLn($"γ_[pг] = {env.γ_pг} - Региональный коэффициент, принимаемый от 1 до 1,5 (ПУЭ 2.5.55) Принимается по заданию на проектирование. При отсутствии указаний = 1.");
            WriteLn($"γ_[fw] = {env.γ_fw} - Коэффициент надежности по ветровой нагрузке, равный 1,1 (ПУЭ 2.5.54).");
            WriteLn($"γ_[fг] = {env.γ_fг} - Коэффициент надежности по гололедной нагрузке (ПУЭ 2.5.55, 2.5.65)\n\t1,3 - для районов по гололеду I и II;\n\t1,6 - для районов по гололеду III и выше.");
            WriteLn($"γ_[d] = {env.γ_d} - Коэффициент условий работы, равный 0,5 (ПУЭ 2.5.55).");
            WriteLn($"γ_[d_арм] = {env.γ_d_арм} - Коэффициент условий работы для выбора изоляторов и арматуры (ПУЭ 2.5.100)\n\t1,4 - для ВЛ, проходящих в районах с t_[сг] ≤ -10 °С или t_[min] ≤ -50 °С;\n\t1 - для остальных ВЛ");

            WriteLn($"γ_[м_анк] = {env.γ_м_анк} - Коэффициент надежности по материалу для выбора анкерного зажима (ПУЭ 2.5.101)");
            WriteLn($"γ_[м_крюк] = {env.γ_м_крюк} - Коэффициент надежности по материалу для выбора крюков и штырей (ПУЭ 2.5.101)");
        }

        /// <summary>
        /// Prints the pole inputs under a level-2 heading; all values are taken from pole as
        /// already computed.
        /// </summary>
        public void Write(IntermediatePole pole)
        {
            WriteHeader("Промежуточная опора", 2);

            WriteLn($"{pole.Name} - Марка стойки");
            WriteLn($"M_[ст] = {pole.Mст} Н∙м - Расчетный изгибающий момент стойки на уровне земли.");
            WriteLn($"H_[ст] = {pole.Hст} м - Общая длина стойки.");
            WriteLn($"H_[1] = {pole.H1} м - Глубина заделки стойки (по чертежу опоры).");
            WriteLn($"H = H_[ст] - H_[1] = {pole.Hст} - {pole.H1} = {pole.H} м - Высота надземной части стойки.");
            WriteLn($"A = {pole.A} м² - Площадь надземной части стойки с наветренной стороны.");
            WriteLn($"G_[1] = {pole.G1} кг - Масса надземной части стойки.");
            WriteLn($"f = {pole.f} м - Прогиб стойки на уровне ее вершины.");
            // The 0.4 shown in the formula is literal text; the printed result is pole.f1 rounded
            // to 3 decimals, not a product calculated here.
            WriteLn($"f_[1] = 0.4∙f = {0.4}∙{pole.f} = {Math.Round(pole.f1, 3)} м - Прогиб стойки на уровне H/2.");
            WriteLn($"β = {pole.β} - Коэффициент для нормативной пульсационной составляющей ветровой нагрузки (ПУЭ 2.5.60).");
            WriteLn($"C_[x] = {pole.Cx} - Аэродинамический коэффициент (СП 20.13330.2016)\n\t2 - для стоек прямоугольного сечения\n\t0,8 - для стоек круглого сечения.");
        }

        /// <summary>
        /// Builds the conductor properties table: two label columns followed by one column per
        /// feeder conductor and then one per branch, filled row by row from fixed row indices.
        /// </summary>
        public void Write(Variant variant, LineEnvironment env)
        {
            // Adds a landscape section directly, so the heading, the table and any later output
            // land on a new landscape page.
            var section = document.AddSection();
            var pageSetup = section.PageSetup;
            pageSetup.Orientation = Orientation.Landscape;

            // fc counts conductors over all feeders and bc counts branches; tc is the number of
            // data columns.
            int fc = 0;
            foreach (var fd in variant.Feeders)
            {
                fc += fd.Conductors.Count;
            }
            int bc = variant.Branches.Count;
            int tc = fc + bc;

            WriteHeader("Характеристики подвешиваемых проводников", 2);
            // Opens an empty Normal paragraph between the heading and the table.
            WriteLn("");

            var table = section.AddTable();
            table.Borders.Style = BorderStyle.Single;

            table.AddColumn(Unit.FromMillimeter(75));
            table.AddColumn(Unit.FromMillimeter(20));

            // Data columns share what remains of 269 mm after the two label columns. For example,
            // with tc = 5, each gets (269 − 75 − 20) / 5 = 34.8 mm; 269 mm equals A4's 297 mm
            // landscape width less the constructor's 20 mm and 8 mm side margins.
            var width = (Unit.FromMillimeter(269) - table.Columns[0].Width - table.Columns[1].Width) / tc;
            for (int i = 0; i < tc; i++)
            {
                table.AddColumn(width);
            }

            // One row added here plus 25 from the loop gives 26 rows, indices 0 to 25. Row 0 holds
            // the group headers, and rows 9, 17 and 22 are left empty as spacers.
            var row1 = new Row();
            table.Rows.Add(row1);

            for (int i = 0; i < 25; i++)
            {
                table.AddRow();
            }

            table.Rows[1].Cells[0].AddParagraph("Марка");

            table.Rows[2].Cells[0].AddParagraph("Диаметр с изоляцией, мм");
            table.Rows[2].Cells[1].AddParagraph("d");

            table.Rows[3].Cells[0].AddParagraph("Масса, кг/км");
            table.Rows[3].Cells[1].AddParagraph("m");

            table.Rows[4].Cells[0].AddParagraph("Суммарное сечение несущих жил, мм²");
            table.Rows[4].Cells[1].AddParagraph("S");

            table.Rows[5].Cells[0].AddParagraph("Модуль упругости (ПУЭ, табл.2.5.8), Н/мм²");
            table.Rows[5].Cells[1].AddParagraph("E");

            table.Rows[6].Cells[0].AddParagraph("Температурный к-т линейного удлиннения (ПУЭ 2.5.84, табл.2.5.8), 1/°C");
            table.Rows[6].Cells[1].AddParagraph("α");

            table.Rows[7].Cells[0].AddParagraph("Коэффициент лобового сопротивления без гололеда (ПУЭ 2.5.52)");
            // C is plain text and the appended "x" run is subscripted directly, without going
            // through the marker parser.
            table.Rows[7].Cells[1].AddParagraph("C").AddFormattedText("x").Subscript = true;

            table.Rows[8].Cells[0].AddParagraph("Коэффициент лобового сопротивления для проводов и тросов покрытых гололедом (ПУЭ 2.5.52)");
            table.Rows[8].Cells[1].AddParagraph("C").AddFormattedText("xг").Subscript = true;

            table.Rows[10].Cells[0].AddParagraph("Допустимые тяжения, кН, и напряжения, Н/мм²:").Format.Font.Bold = true;

            // Label cells with several lines or subscripts go through WriteToCell so that the
            // _[...] markers are parsed.
            WriteToCell(table.Rows[11].Cells[0],
            "При наибольшей нагрузке и низшей температуре\n(ПУЭ 2.4.17, табл. 2.4.3 / ПУЭ 2.5.83, табл. 2.5.7)");
            WriteToCell(table.Rows[11].Cells[1], "T_[max]\nσ_[max]");

            WriteToCell(table.Rows[12].Cells[0],
            "При среднегодовой температуре\n(ПУЭ 2.4.17, табл. 2.4.3 / ПУЭ 2.5.83, табл. 2.5.7)");
            WriteToCell(table.Rows[12].Cells[1], "T_[max_сг]\nσ_[max_сг]");

            WriteToCell(table.Rows[13].Cells[0],
            "При среднегодовой температуре, при котором не требуется защита от вибрации\n(ПУЭ 2.5.85, табл. 2.5.10)");
            WriteToCell(table.Rows[13].Cells[1], "T_[max_сг_вибр]\nσ_[max_сг_вибр]");

            WriteToCell(table.Rows[14].Cells[0], "Лимит, заданный проектировщиком");
            WriteToCell(table.Rows[14].Cells[1], "T_[н]\nσ_[н]");

            WriteToCell(table.Rows[15].Cells[0],
            "Итоговое допустимое тяжение в режимах наибольшей нагрузки и низшей температуры,\nmin(T_[max], T_[н])");
            WriteToCell(table.Rows[15].Cells[1], "T_[p_доп]\nσ_[p_доп]");

            WriteToCell(table.Rows[16].Cells[0],
            "Итоговое допустимое тяжение в режиме среднегодовой температуры,\nmin(T_[max_сг], T_[max_сг_вибр], T_[н])");
            WriteToCell(table.Rows[16].Cells[1], "T_[сг_доп]\nσ_[сг_доп]");

            table.Rows[18].Cells[0].AddParagraph("Высота подвески на опоре, м");
            table.Rows[18].Cells[1].AddParagraph("h");

            table.Rows[19].Cells[0].AddParagraph("Допустимый габарит до земли в населенной местности, м");
            table.Rows[19].Cells[1].AddParagraph("Г");

            table.Rows[20].Cells[0].AddParagraph("Допустимый габарит до земли в ненаселенной местности, м");
            table.Rows[20].Cells[1].AddParagraph("Г");

            table.Rows[21].Cells[0].AddParagraph("Пролет ответвления, м");

            table.Rows[23].Cells[0].AddParagraph("Требования к арматуре в нормальном режиме работы ВЛ:").Format.Font.Bold = true;

            // The two γ factors are printed as numbers inside the formula text; rows 24 and 25 of
            // each data column show the product.
            WriteToCell(table.Rows[24].Cells[0],
            $"МРН анкерного зажима не менее, кН\nT_[p_доп]∙γ_[м_анк]∙γ_[d_арм] = T_[p_доп]∙{env.γ_м_анк}∙{env.γ_d_арм}");

            WriteToCell(table.Rows[25].Cells[0],
            $"МРН крюков и штырей (Fx -вдоль оси ВЛ) не менее, кН\nT_[p_доп]∙γ_[м_крюк]∙γ_[d_арм] = T_[p_доп]∙{env.γ_м_крюк}∙{env.γ_d_арм}");

            // The feeder header spans fc columns starting at cell 2, e.g. fc = 3 merges cells 2 to
            // 4.
            table.Rows[0].Cells[2].MergeRight = fc - 1;
            table.Rows[0].Cells[2].AddParagraph("Проводники магистрали");

            // The branch header starts right after the feeder columns, at cell fc + 2, and is
            // written only when branches exist.
            if (bc > 0)
            {
                table.Rows[0].Cells[fc + 2].MergeRight = bc - 1;
                table.Rows[0].Cells[fc + 2].AddParagraph("Ответвления к вводам");
            }

            // column counts data columns from 0 across both loops, so branches continue at fc;
            // cell index column + 2 skips the two label columns.
            int column = 0;
            foreach (var fd in variant.Feeders)
            {
                foreach (var con in fd.Conductors)
                {
                    table.Rows[1].Cells[column + 2].AddParagraph(con.Name).Format.Font.Bold = true;
                    // SI values are scaled to the units in the row labels: diameter m to mm, mass
                    // kg/m to kg/km (×1000), section m² to mm² (×10⁶), E Pa to N/mm² (÷10⁶).
                    table.Rows[2].Cells[column + 2].AddParagraph((Math.Round(con.Diam * 1000, 2)).ToString());
                    table.Rows[3].Cells[column + 2].AddParagraph((Math.Round(con.Mass * 1000, 2)).ToString());
                    table.Rows[4].Cells[column + 2].AddParagraph((Math.Round(con.S * 1000000, 2)).ToString());
                    table.Rows[5].Cells[column + 2].AddParagraph((con.E / 1000000).ToString());
                    table.Rows[6].Cells[column + 2].AddParagraph((con.α).ToString());
                    table.Rows[7].Cells[column + 2].AddParagraph((con.Cx).ToString());
                    table.Rows[8].Cells[column + 2].AddParagraph((con.Cxг).ToString());

                    // Each cell shows tension in kN over stress in N/mm² rounded to 1 decimal,
                    // e.g. 12500 N and 1.234e8 Pa print as 12.5 and 123.4.
                    table.Rows[11].Cells[column + 2].AddParagraph($"{con.Tmax / 1000}\n"
                        + (Math.Round(con.σ_max / 1000000, 1)));
                    table.Rows[12].Cells[column + 2].AddParagraph($"{con.T_max_сг / 1000}\n"
                        + (Math.Round(con.σ_max_сг / 1000000, 1)));
                    table.Rows[13].Cells[column + 2].AddParagraph($"{con.T_max_сг_вибр / 1000}\n"
                        + (Math.Round(con.σ_max_сг_вибр / 1000000, 1)));
                    table.Rows[14].Cells[column + 2].AddParagraph($"{con.Tн / 1000}\n"
                        + (Math.Round(con.σ_н / 1000000, 1)));
                    table.Rows[15].Cells[column + 2].AddParagraph($"{con.T_p_доп / 1000}\n"
                        + (Math.Round(con.σ_p_доп / 1000000, 1)));
                    table.Rows[16].Cells[column + 2].AddParagraph($"{con.T_сг_доп / 1000}\n"
                        + (Math.Round(con.σ_сг_доп / 1000000, 1)));

                    table.Rows[18].Cells[column + 2].AddParagraph(con.H.ToString());
                    table.Rows[19].Cells[column + 2].AddParagraph(con.Clearance_pop.ToString());
                    table.Rows[20].Cells[column + 2].AddParagraph(con.Clearance_unpop.ToString());
                    // Branch span does not apply to feeder conductors, so a dash fills the cell.
                    table.Rows[21].Cells[column + 2].AddParagraph("-");

                    // Minimum anchor clamp strength in kN, rounded to 1 decimal, e.g. 4000 N × 2 ×
                    // 1 / 1000 = 8.0.
                    table.Rows[24].Cells[column + 2].AddParagraph((Math.Round(con.T_p_доп * env.γ_м_анк * env.γ_d_арм / 1000, 1)).ToString());
                    table.Rows[25].Cells[column + 2].AddParagraph((Math.Round(con.T_p_доп * env.γ_м_крюк * env.γ_d_арм / 1000, 1)).ToString());

                    column++;
                }
            }

            // Branches fill the same rows as feeder conductors. Differences: diameter, mass and
            // section are not rounded, row 14 shows only Tн without the stress, the clearance rows
            // show dashes, and row 21 carries the span.
            foreach (var bran in variant.Branches)
            {
                table.Rows[1].Cells[column + 2].AddParagraph(bran.Name).Format.Font.Bold = true;
                table.Rows[2].Cells[column + 2].AddParagraph((bran.Diam * 1000).ToString());
                table.Rows[3].Cells[column + 2].AddParagraph((bran.Mass * 1000).ToString());
                table.Rows[4].Cells[column + 2].AddParagraph((bran.S * 1000000).ToString());
                table.Rows[5].Cells[column + 2].AddParagraph((bran.E / 1000000).ToString());
                table.Rows[6].Cells[column + 2].AddParagraph(bran.α.ToString());
                table.Rows[7].Cells[column + 2].AddParagraph(bran.Cx.ToString());
                table.Rows[8].Cells[column + 2].AddParagraph(bran.Cxг.ToString());

                table.Rows[11].Cells[column + 2].AddParagraph($"{bran.Tmax / 1000}\n" + (Math.Round(bran.σ_max / 1000000, 1)));
                table.Rows[12].Cells[column + 2].AddParagraph($"{bran.T_max_сг / 1000}\n" + (Math.Round(bran.σ_max_сг / 1000000, 1)));
                table.Rows[13].Cells[column + 2].AddParagraph($"{bran.T_max_сг_вибр / 1000}\n" + (Math.Round(bran.σ_max_сг_вибр / 1000000, 1)));
                table.Rows[14].Cells[column + 2].AddParagraph((bran.Tн / 1000).ToString());
                table.Rows[15].Cells[column + 2].AddParagraph($"{bran.T_p_доп / 1000}\n" + (Math.Round(bran.σ_p_доп / 1000000, 1)));
                table.Rows[16].Cells[column + 2].AddParagraph($"{bran.T_сг_доп / 1000}\n" + (Math.Round(bran.σ_сг_доп / 1000000, 1)));

                table.Rows[18].Cells[column + 2].AddParagraph(bran.H.ToString());
                table.Rows[19].Cells[column + 2].AddParagraph("-");
                table.Rows[20].Cells[column + 2].AddParagraph("-");
                table.Rows[21].Cells[column + 2].AddParagraph(bran.Span.ToString());

                table.Rows[24].Cells[column + 2].AddParagraph((Math.Round(bran.T_p_доп * env.γ_м_анк * env.γ_d_арм / 1000, 1)).ToString());
                table.Rows[25].Cells[column + 2].AddParagraph((Math.Round(bran.T_p_доп * env.γ_м_крюк * env.γ_d_арм / 1000, 1)).ToString());

                column++;
            }
        }

        /// <summary>
        /// Appends a six-column table to the last section with a header row plus one row per state
        /// in States_pue, in list order.
        /// </summary>
        public void WriteConductorResultsTable(Result result)
        {
            Table table = document.LastSection.AddTable();
            table.Borders.Style = BorderStyle.Single;
            table.Rows.Height = Unit.FromMillimeter(6);

            // Columns are added without a width, so they take MigraDoc's default column width.
            int columns = 6;
            for (int i = 0; i < columns; i++)
            {
                table.AddColumn();
            }

            for (int i = 0; i < result.States_pue.Count + 1; i++)
            {
                table.AddRow();
            }

            table.Rows[0].Cells[0].AddParagraph("Сочетание климатических условий");
            table.Rows[0].Cells[1].AddParagraph($"t, °C");
            table.Rows[0].Cells[2].AddParagraph($"γ, Н/(м∙мм²)");
            table.Rows[0].Cells[3].AddParagraph($"σ, Н/мм²");
            table.Rows[0].Cells[4].AddParagraph($"T, Н");
            table.Rows[0].Cells[5].AddParagraph($"f, м");

            int lineNo = 1;

            foreach (var state in result.States_pue)
            {
                table.Rows[lineNo].Cells[0].AddParagraph($"{state.ModeName}");
                table.Rows[lineNo].Cells[1].AddParagraph($"{state.t}");
                // γ and σ are divided by 10⁶ to match the N/(m∙mm²) and N/mm² headers, then
                // rounded to PR places, e.g. 1.2345e8 prints as 123.45.
                table.Rows[lineNo].Cells[2].AddParagraph($"{Math.Round(state.γ / 1000000, PR)}");
                table.Rows[lineNo].Cells[3].AddParagraph($"{Math.Round(state.σ / 1000000, PR)}");
                table.Rows[lineNo].Cells[4].AddParagraph($"{Math.Round(state.T, PR)}");
                table.Rows[lineNo].Cells[5].AddParagraph($"{Math.Round(state.f, PR)}");

                lineNo++;
            }
        }

        /// <summary>
        /// Builds one row per span result. Tensions for the fixed design modes come first, then
        /// either sags or tensions for tmin, each mounting temperature, tmax and the ice mode,
        /// depending on writeSags.
        /// </summary>
        public void WriteSagsTable(List<Result> results, LineEnvironment climat, bool writeSags)
        {
            // The column layout is taken from the first result only, so results must not be empty
            // (First throws), and every result must have as many mounting states as the first.
            var first = results.First();
            // With 7 design states and m mounting states: cols1 = 8, cols2 = m + 3, and columns =
            // 12 + m, running from the span column to the ice column.
            int cols1 = first.States_pue.Count() + 1;
            int cols2 = first.States_mounting.Count() + 3;
            int rows = results.Count() + 2;
            var columns = 1 + cols1 + cols2;

            Table table = document.LastSection.AddTable();
            table.Borders.Style = BorderStyle.Single;

            // FirstColumn - Длина пролета
            table.AddColumn(Unit.FromMillimeter(15));

            // SecondColumn - Название расчетного режима
            table.AddColumn(Unit.FromMillimeter(15));

            // Columns after the first two share the remaining width, e.g. with m = 5 there are 15
            // such columns of (269 − 30) / 15 ≈ 15.9 mm each.
            var width = (Unit.FromMillimeter(269) - table.Columns[0].Width - table.Columns[1].Width) / (columns - 2);
            for (int i = 2; i < columns; i++)
            {
                table.AddColumn(width);
            }

            for (int i = 0; i < rows; i++)
            {
                table.AddRow();
            }

            table.Rows[0].Height = Unit.FromMillimeter(6);
            // The span label covers both header rows; the first group header spans cells 1 to 1 +
            // States_pue.Count.
            table.Rows[0].Cells[0].MergeDown = 1;
            table.Rows[0].Cells[0].AddParagraph($"Пролет, м");
            table.Rows[0].Cells[1].MergeRight = first.States_pue.Count();
            table.Rows[0].Cells[1].AddParagraph($"Тяжение проводника, Н").Format.Alignment = ParagraphAlignment.Center;
            // The second group is fixed to start at cell 9, which lines up with the first group
            // only when States_pue has seven entries (cells 1 to 8).
            table.Rows[0].Cells[9].MergeRight = first.States_mounting.Count() + 2;

            if (writeSags)
            {
                table.Rows[0].Cells[9].AddParagraph($"Стрелы провеса, м, при температуре, °C").Format.Alignment = ParagraphAlignment.Center;
            }
            else
            {
                table.Rows[0].Cells[9].AddParagraph($"Тяжение проводника, Н, при температуре, °C").Format.Alignment = ParagraphAlignment.Center;
            }

            // Cell 1 holds the base mode name in data rows, and cells 2 to 8 label the seven
            // design modes looked up by name below.
            table.Rows[1].Cells[1].AddParagraph($"Режим");
            table.Rows[1].Cells[2].AddParagraph($"ВГ");
            table.Rows[1].Cells[3].AddParagraph($"В");
            table.Rows[1].Cells[4].AddParagraph($"{climat.tг}Г");
            // The format "+#;-#;0" puts a sign on nonzero values, e.g. 25 prints as "+25", −40 as
            // "-40" and 0 as "0".
            table.Rows[1].Cells[5].AddParagraph($"tmin\n{climat.tmin:+#;-#;0}");
            table.Rows[1].Cells[6].AddParagraph($"tсг\n{climat.tсг:+#;-#;0}");
            table.Rows[1].Cells[7].AddParagraph($"tmax\n{climat.tmax:+#;-#;0}");
            table.Rows[1].Cells[8].AddParagraph($"t+15");
            table.Rows[1].Cells[9].AddParagraph($"{climat.tmin}");

            // Mounting temperatures fill cells 10 onward, matching the data cells at i + cols1 + 2
            // = i + 10.
            int column = 10;
            foreach (var state in first.States_mounting)
            {
                table.Rows[1].Cells[column].AddParagraph($"{state.t:+#;-#;0}");
                column++;
            }

            // The last two columns repeat tmax and the ice temperature after the mounting
            // temperatures.
            table.Rows[1].Cells[columns - 2].AddParagraph($"{climat.tmax:+#;-#;0}");
            table.Rows[1].Cells[columns - 1].AddParagraph($"{climat.tг:+#;-#;0}Г");

            int rowNo = 2;
            foreach (var result in results)
            {
                Row row = table.Rows[rowNo];
                row.Cells[0].AddParagraph($"{result.L}");

                row.Cells[1].AddParagraph($"{result.BaseModeName}");

                // Each lookup needs a state with exactly this ModeName in States_pue. Math.Round
                // without digits rounds to the nearest integer, and midpoints go to the even one,
                // e.g. 2.5 becomes 2.
                row.Cells[2].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "ВГ (Pmax)").T)}");
                row.Cells[3].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "В").T)}");
                row.Cells[4].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "(-5)Г").T)}");
                row.Cells[5].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "tmin").T)}");
                row.Cells[6].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "tсг").T)}");
                row.Cells[7].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "tmax").T)}");
                row.Cells[8].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "t+15").T)}");

                // Sags are printed with two decimals via "0.00"; otherwise the same cells receive
                // tensions rounded to whole newtons.
                if (writeSags)
                {
                    row.Cells[9].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "tmin").f, PR).ToString("0.00")}");

                    int i = 0;
                    foreach (var state in result.States_mounting)
                    {
                        // Mounting states are written in list order, so they line up with the
                        // temperatures taken from the first result's header.
                        row.Cells[i + cols1 + 2].AddParagraph($"{Math.Round(state.f, PR).ToString("0.00")}");
                        i++;
                    }

                    row.Cells[columns - 2].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "tmax").f, PR).ToString("0.00")}");
                    row.Cells[columns - 1].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "(-5)Г").f, PR).ToString("0.00")}");
                }
                else
                {
                    row.Cells[9].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "tmin").T)}");

                    int i = 0;
                    foreach (var state in result.States_mounting)
                    {
                        row.Cells[i + cols1 + 2].AddParagraph($"{Math.Round(state.T)}");
                        i++;
                    }

                    row.Cells[columns - 2].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "tmax").T)}");
                    row.Cells[columns - 1].AddParagraph($"{Math.Round(result.States_pue.Find(n => n.ModeName == "(-5)Г").T)}");
                }

                rowNo++;
            }
        }

        /// <summary>
        /// Each tuple holds a name and three 4×4 grids indexed [wind region − 1, ice region − 1].
        /// Item2 fills the unpopulated-area block, Item3 the populated-area block and Item4 the
        /// wind-span block, with one row per tuple in each block.
        /// </summary>
        public void WriteSpansTable(List<Tuple<string, double[,], double[,], double[,]>> results, string poleName, double poleH1)
        {
            // Wind and ice regions are both fixed at 1 to 4, so each grid needs at least 4×4
            // elements.
            int WindRegionStart = 1;
            int WindRegionEnd = 4;
            int IceRegionStart = 1;
            int IceRegionEnd = 4;
            int IceRegionStep = 4;
            int IceRegionCount = (IceRegionEnd - IceRegionStart + 1);
            // 4 wind regions × 4 ice regions gives 16 data columns, one per wind/ice pair, grouped
            // by wind region.
            int ColumnCount = (WindRegionEnd - WindRegionStart + 1) * IceRegionCount;

            Table table = document.LastSection.AddTable();
            table.Borders.Style = BorderStyle.Single;
            table.Rows.Height = Unit.FromMillimeter(6);

            Column titleColumn = table.AddColumn(Unit.FromMillimeter(50));
            // Each data column gets (269 − 50) / 16 ≈ 13.7 mm.
            Unit columnWidth = (Unit.FromMillimeter(269) - titleColumn.Width) / ColumnCount;

            for (int i = 0; i < ColumnCount; i++)
            {
                table.AddColumn(columnWidth);
            }

            // Five header rows, three block-title rows and n rows per block: 3n + 8 rows, e.g. 14
            // rows for two results.
            for (int i = 0; i < 3 * results.Count + 4 + 4; i++)
            {
                table.AddRow();
            }

            // The title column covers header rows 0 to 4; rows 0, 1 and 3 span all data columns.
            table.Rows[0].Cells[0].MergeDown = IceRegionCount;
            table.Rows[0].Cells[1].MergeRight = ColumnCount - 1;
            table.Rows[1].Cells[1].MergeRight = ColumnCount - 1;
            // Each wind region number spans its four ice columns: cells 1, 5, 9 and 13.
            table.Rows[2].Cells[1].MergeRight = IceRegionStep - 1;
            table.Rows[2].Cells[IceRegionStep + 1].MergeRight = IceRegionStep - 1;
            table.Rows[2].Cells[2 * IceRegionStep + 1].MergeRight = IceRegionStep - 1;
            table.Rows[2].Cells[3 * IceRegionStep + 1].MergeRight = IceRegionStep - 1;
            table.Rows[2].Cells[4 * IceRegionStep].MergeRight = 0;
            table.Rows[3].Cells[1].MergeRight = ColumnCount - 1;
            // Block titles sit at rows 5, n + 6 and 2n + 7 and span the whole width, including the
            // title column.
            table.Rows[5].Cells[0].MergeRight = ColumnCount;
            table.Rows[results.Count + 6].Cells[0].MergeRight = ColumnCount;
            table.Rows[2 * results.Count + 7].Cells[0].MergeRight = ColumnCount;

            table.Rows[0].Cells[1].AddParagraph($"Опора на базе стойки {poleName}, заглубление {poleH1} м");
            table.Rows[1].Cells[1].AddParagraph($"Район по ветру, нормативное ветровое давление W0, Па");
            table.Rows[3].Cells[1].AddParagraph($"Район по гололеду, нормативная толщина стенки гололеда bэ, мм");
            table.Rows[5].Cells[0].AddParagraph($"Габаритные пролеты для ненаселенной местности");
            table.Rows[results.Count + 6].Cells[0].AddParagraph($"Габаритные пролеты для населенной местности");
            table.Rows[2 * results.Count + 7].Cells[0].AddParagraph($"Ветровые пролеты для населенной и ненаселенной местности");

            int column = 1;
            // Wind region k is written in cell 4k − 3 of row 2, and ice regions 1 to 4 go under it
            // in row 4, e.g. wind region 2 covers cells 5 to 8.
            for (int windReg = WindRegionStart; windReg <= WindRegionEnd; windReg++)
            {
                table.Rows[2].Cells[column].AddParagraph($"{windReg}");

                for (int iceReg = IceRegionStart; iceReg <= IceRegionEnd; iceReg++)
                {
                    table.Rows[4].Cells[column + iceReg - IceRegionStart].AddParagraph($"{iceReg}");
                }

                column += IceRegionStep;
            }

            // First data row of each block, just below its title row. The three counters advance
            // together, so one tuple occupies the same relative row in all blocks.
            int graph1 = 6;
            int graph2 = results.Count + 7;
            int graph3 = 2 * results.Count + 8;
            // Rows are ordered by Item1 using NaturalComparator; the same name is written at the
            // start of each block's row.
            foreach (var item in results.OrderBy(n => n.Item1, new NaturalComparator()))
            {
                int c = 1;
                table.Rows[graph1].Cells[0].AddParagraph(item.Item1.ToString());
                table.Rows[graph2].Cells[0].AddParagraph(item.Item1.ToString());
                table.Rows[graph3].Cells[0].AddParagraph(item.Item1.ToString());

                for (int windReg = WindRegionStart; windReg <= WindRegionEnd; windReg++)
                {
                    for (int iceReg = IceRegionStart; iceReg <= IceRegionEnd; iceReg++)
                    {
                        // Spans are rounded to 1 decimal; cell c + ice − 1 puts wind region w and
                        // ice region i at column 4(w − 1) + i.
                        table.Rows[graph1].Cells[c + iceReg - IceRegionStart].AddParagraph(Math.Round(item.Item2[windReg - 1, iceReg - 1], 1).ToString());
                        table.Rows[graph2].Cells[c + iceReg - IceRegionStart].AddParagraph(Math.Round(item.Item3[windReg - 1, iceReg - 1], 1).ToString());
                        table.Rows[graph3].Cells[c + iceReg - IceRegionStart].AddParagraph(Math.Round(item.Item4[windReg - 1, iceReg - 1], 1).ToString());
                    }

                    c += IceRegionStep;
                }

                graph1++;
                graph2++;
                graph3++;
            }
        }
        #endregion
    }
}
