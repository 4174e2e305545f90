/*
 * Builds a calculation report on overhead-line mechanics as a MigraDoc document and renders it to
 * PDF. The constructor sets up the styles, an A4 portrait first section and a footer. Callers then
 * append content through the writer methods and finish with Save, which renders everything added
 * so far. All writers share one Document and add to whichever section is last, except
 * Write(Variant, LineEnvironment), which opens its own landscape section; the order of AddSection
 * calls therefore decides where later headings, text and tables land. Text uses a small markup
 * where ^[...] marks superscript and _[...] marks subscript, and SI values from the entities are
 * scaled to report units as they are printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Entities.Mech;
using MigraDoc.Rendering;
using PdfSharp.Pdf;
using Math = System.Math;

namespace QuaraVel.Core.Utilities
{
    /// <summary>
    /// Implements IMechPdfPrinter. An instance builds a single document and has no reset, so each
    /// report needs a new instance.
    /// </summary>
    public class MigraDocMechPdfPrinter : IMechPdfPrinter
    {
        /// <summary>
        /// The one document that every writer appends to; most methods target its LastSection.
        /// </summary>
        Document document;
        const int PR = 2;
        public MigraDocMechPdfPrinter()
        {
            // Styles must be adjusted before any paragraph uses them. This document's heading and
            // footer appearance is defined only here.
            document = new Document();

            document.Styles["Normal"].Font.Name = "Times New Roman";

            Style style = document.Styles["Heading1"];
            style.Font.Size = 12;
            style.Font.Bold = true;
            style.Font.Color = Colors.DarkBlue;
            style.ParagraphFormat.PageBreakBefore = false;
            style.ParagraphFormat.SpaceBefore = 12;
            style.ParagraphFormat.SpaceAfter = 0;

            style = document.Styles["Heading2"];
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Red;
            style.ParagraphFormat.PageBreakBefore = false;
            style.ParagraphFormat.SpaceBefore = 12;
            style.ParagraphFormat.SpaceAfter = 0;

            style = document.Styles["Heading3"];
            style.Font.Size = 10;
            style.Font.Bold = true;
            style.Font.Color = Colors.Black;
            style.Font.Italic = true;
            style.ParagraphFormat.SpaceBefore = 6;
            style.ParagraphFormat.SpaceAfter = 0;

            style = document.Styles["Footer"];
            style.ParagraphFormat.Alignment = ParagraphAlignment.Right;
            style.Font.Size = 7;
            style.Font.Color = Colors.Gray;


            // The changes go to a clone that is assigned to the first section only, so the
            // document's default page setup stays as it was.
            PageSetup ps = document.DefaultPageSetup.Clone();
            ps.LeftMargin = Unit.FromMillimeter(20);
            ps.RightMargin = Unit.FromMillimeter(8);
            ps.TopMargin = Unit.FromMillimeter(8);
            ps.BottomMargin = Unit.FromMillimeter(8);
            // Each following section starts on a new page.
            ps.SectionStart = BreakType.BreakNextPage;
            ps.PageFormat = PageFormat.A4;
            ps.Orientation = Orientation.Portrait;
            ps.FooterDistance = Unit.FromMillimeter(0);
            ps.MirrorMargins = false;
            Section section = document.AddSection();

            section.PageSetup = ps;

            // The footer style defined above gives this line its right-aligned, 7 pt grey look.
            section.Footers.Primary.AddParagraph("Расчет произведен в программе QuaraVel, http://overhead-line-calc.example");

            // The page number sits in its own paragraph, and its explicit format overrides the
            // Footer style so the number is centred, black and 10 pt.
            Paragraph paragraph = new Paragraph();
            // Inserts a field that renders as the current page number.
            paragraph.AddPageField();
            paragraph.Format.Alignment = ParagraphAlignment.Center;
            paragraph.Format.Font.Size = 10;
            paragraph.Format.Font.Color = Colors.Black;
            paragraph.Format.SpaceBefore = Unit.FromMillimeter(0);
            paragraph.Format.SpaceAfter = Unit.FromMillimeter(3);

            // Added after the text line, so the page number appears below it in the footer.
            section.Footers.Primary.Add(paragraph);
        }

        public void Save(string filename)
        {
            // The first argument asks PDFsharp for Unicode text, which the Cyrillic and Greek
            // characters in the report need. Rendering covers all content added up to this call.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true, PdfFontEmbedding.Default) { Document = document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);
        }

        /// <summary>
        /// Adds a paragraph to the last section in the style for the given level. Levels 1 and 2
        /// map to their own styles; 3 and every other value, including 0 and negatives, fall back
        /// to Heading3.
        /// </summary>
        public void WriteHeader(string txt, int level)
        {
            Paragraph par = document.LastSection.AddParagraph();
            switch (level)
            {
                case 1:
                    par.Style = "Heading1";
                    break;
                case 2:
                    par.Style = "Heading2";
                    break;
                case 3:
                    par.Style = "Heading3";
                    break;
                default:
                    par.Style = "Heading3";
                    break;
            }
            par.AddText(txt);
        }

        /// <summary>
        /// Starts a new logical line. If the last paragraph is already "Normal" body text, a line
        /// break is added to it, so consecutive lines share one paragraph. After a heading, a fresh
        /// "Normal" paragraph is opened so the text does not take the heading style. The same
        /// happens when the section is empty or ends with a table.
        /// </summary>
        public void WriteLn(string txt)
        {
            // The result is null when the section is empty or ends with a table, and in both cases
            // the else branch opens a new paragraph.
            Paragraph par = document.LastSection.Elements.LastObject as Paragraph;

            if (par != null && par.Style == "Normal")
            {
                par.AddLineBreak();
            }
            else
            {
                document.LastSection.AddParagraph().Style = "Normal";
            }

            // Write then finds the paragraph prepared here as the section's last element and
            // appends to it.
            Write(txt);
        }

        /// <summary>
        /// Appends text to the last paragraph of the last section and turns ^[x] and _[x] markers
        /// into superscript and subscript runs.
        /// </summary>
        public void Write(string txt)
        {
            // When the section is empty or ends with a table, a new paragraph with no style set is
            // created after it.
            Paragraph par = document.LastSection.Elements.LastObject as Paragraph ?? document.LastSection.AddParagraph();

            if (txt.Contains("^[") || txt.Contains("_["))
            {
                // Markers are handled left to right until none remain or the text has no "]" at
                // all. Anything left over, including a marker with no closing bracket, is added as
                // plain text after the loop.
                while ((txt.Contains("^[") || txt.Contains("_[")) && txt.Contains("]"))
                {
                    int sup = txt.IndexOf("^[");
                    int sub = txt.IndexOf("_[");
                    string mark = string.Empty;
                    // Picks whichever marker comes first. IndexOf returns -1 for an absent marker,
                    // so that case is handled before the positions are compared.
                    if (sup == -1)
                    {
                        mark = "_[";
                    }
                    else if (sub == -1)
                    {
                        mark = "^[";
                    }
                    else if (sup < sub)
                    {
                        mark = "^[";
                    }
                    else
                    {
                        mark = "_[";
                    }

                    int start = txt.IndexOf(mark);
                    // The closing bracket is searched from the marker onward, so a "]" earlier in
                    // the text is skipped.
                    int end = txt.IndexOf("]", start);

                    // Drops the two marker characters. For "b_[э] = 20": start = 1 and end = 4, so
                    // the subscript is "э", the left part is "b" and the text continues with " =
                    // 20".
                    string subscipt = txt.Substring(start + 2, end - start - 2);
                    string leftpart = txt.Substring(0, start);

                    // Plain text before the marker keeps the paragraph's own formatting.
                    par.AddText(leftpart);
                    FormattedText ft = par.AddFormattedText(subscipt);
                    if (mark == "^[")
                    {
                        ft.Superscript = true;
                    }
                    else
                    {
                        ft.Subscript = true;
                    }

                    // Cuts off everything handled so far, so the next pass finds the next marker.
                    txt = txt.Substring(end + 1);
                }
            }

            par.AddText(txt);
        }

        /// <summary>
        /// Only the orientation is set on the new section. Later writers that use LastSection place
        /// their output in it.
        /// </summary>
        public void AddSection(bool portrait = true)
        {
            Section section = document.AddSection();
            if (portrait)
            {
                section.PageSetup.Orientation = Orientation.Portrait;
            }
            else
            {
                section.PageSetup.Orientation = Orientation.Landscape;
            }
        }

        /// <summary>
        /// Turns the terrain type into its Russian label for the report. Any value other than the
        /// two handled ones gives an empty string.
        /// </summary>
        string TypeOfTerrainToFriendlyString(LineEnvironment env)
        {
            switch (env.TypeOfTerritory)
            {
                case TypeOfTerrain.inhabited:
                    return "Населенная";
                case TypeOfTerrain.uninhabited:
                    return "Ненаселенная";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Uses the same ^[...] / _[...] parsing as Write, but always into a new paragraph in the
        /// given cell. Two calls on one cell therefore give two paragraphs.
        /// </summary>
        void WriteToCell(Cell cell, string txt)
        {
            Paragraph par = cell.AddParagraph();

            if (txt.Contains("^[") || txt.Contains("_["))
            {
                while ((txt.Contains("^[") || txt.Contains("_[")) && txt.Contains("]"))
                {
                    int sup = txt.IndexOf("^[");
                    int sub = txt.IndexOf("_[");
                    string mark = string.Empty;
                    if (sup == -1)
                    {
                        mark = "_[";
                    }
                    else if (sub == -1)
                    {
                        mark = "^[";
                    }
                    else if (sup < sub)
                    {
                        mark = "^[";
                    }
                    else
                    {
                        mark = "_[";
                    }

                    int start = txt.IndexOf(mark);
                    int end = txt.IndexOf("]", start);

                    string subscipt = txt.Substring(start + 2, end - start - 2);
                    string leftpart = txt.Substring(0, start);

                    par.AddText(leftpart);
                    FormattedText ft = par.AddFormattedText(subscipt);
                    if (mark == "^[")
                    {
                        ft.Superscript = true;
                    }
                    else
                    {
                        ft.Subscript = true;
                    }

                    txt = txt.Substring(end + 1);
                }
            }

            // Whatever follows the last marker, or the whole text when it has no markers, is added
            // unformatted.
            par.AddText(txt);
        }

        /// <summary>
        /// Prints the climate constants and coefficients as a list of lines under level-3 headings
        /// in the last section. Numbers are joined to the text with default ToString, so the
        /// current culture decides the decimal separator.
        /// </summary>
        public void Write(LineEnvironment env)
        {
            WriteHeader("Константы:", 3);

            // Density is divided by 1000 to match the g/cm³ label, for example 900 → 0.9.
            WriteLn("ρ = " + env.ρ / 1000 + " г/см³ \t- Плотность льда.");
            WriteLn("g = " + env.g + " м/с² \t- Ускорение свободного падения.");
            // Converts the angle from radians to degrees, for example π/2 → 90.
            WriteLn("φ = " + env.φ * 180 / System.Math.PI + "°\t\t- Угол между направлением ветра и осью ВЛ.");

            WriteHeader("Местность и климатические условия:", 3);

            WriteLn("Тип местности: \t\t\t" + TypeOfTerrainToFriendlyString(env) + "\t(ПУЭ 2.5.5)");
            WriteLn("Тип местности по ветру: \t\t" + env.TypeOfTerritoryByWind + "\t\t(ПУЭ 2.5.6)");

            WriteLn("Район по ветру: \t\t\t" + env.WindRegion.ToString());
            WriteLn("Район по гололеду: \t\t" + env.IceRegion.ToString());

            WriteLn("W_[0] = " + env.W0 + " Па - Нормативное ветровое давление на высоте 10 м над поверхностью земли (ПУЭ 2.5.41, табл.2.5.1).");
            WriteLn("W_[г] = " + env.Wг + " Па - Нормативное ветровое давление при гололеде (ПУЭ 2.5.43).");
            // Ice thickness is multiplied by 1000 to print millimetres, for example 0.02 → 20.
            WriteLn("b_[э] = " + env.Bэ * 1000 + " мм - Нормативная толщина стенки гололеда (ПУЭ 2.5.46).");
            WriteLn("b_[у] = " + env.Bу * 1000 + " мм - Условная толщина стенки гололеда (ПУЭ 2.5.48). При отсутствии региональных карт и данных наблюдений bу = bэ.");
            WriteLn("t_[сг] = " + env.tсг + " °C - Среднегодовая температура воздуха.");
            WriteLn("t_[min] = " + env.tmin + " °C - Минимальная температура воздуха.");
            WriteLn("t_[max] = " + env.tmax + " °C - Максимальная температура воздуха.");
            WriteLn("t_[w0] = " + env.tw0 + " °C - Температура воздуха при нормативном ветровом давлении W0 (ПУЭ 2.5.51).");
            WriteLn("t_[г] = " + env.tг + " °C - Температура воздуха при гололеде (ПУЭ 2.5.51, для высотных отметок местности < 1000 м).");

            WriteHeader("Коэффициенты, не зависящие от конструктива опор ВЛ:", 3);

            WriteLn("k_[w] = " + env.k_w + " - Коэффициент, учитывающий изменение ветрового давления по высоте в зависимости от типа местности (ПУЭ 2.5.44, табл. 2.5.2).");
            WriteLn("k_[i] = " + env.k_i + " - Коэффициент, учитывающий изменение толщины стенки гололеда по высоте и от типа местности (ПУЭ 2.5.49, табл.2.5.4)\n\tk_[i]=1 при высоте приведенного центра тяжести проводов или тросов до 25 м.");
            WriteLn("k_[d] = " + env.k_d + " - Коэффициент, учитывающий изменение толщины стенки гололеда в зависим. от диам. провода (ПУЭ 2.5.49, табл.2.5.4)\n\tk_[d]=1 при высоте приведенного центра тяжести проводов или тросов до 25 м.");

            WriteLn("γ_[pw] = " + env.γ_pw + " - Региональный коэффициент, принимаемый от 1 до 1,3 (ПУЭ 2.5.54). Принимается по заданию на проектирование. При отсутствии указаний = 1.");
            WriteLn("γ_[pг] = " + env.γ_pг + " - Региональный коэффициент, принимаемый от 1 до 1,5 (ПУЭ 2.5.55) Принимается по заданию на проектирование. При отсутствии указаний = 1.");

            WriteLn("γ_[fw] = " + env.γ_fw + " - Коэффициент надежности по ветровой нагрузке, равный 1,1 (ПУЭ 2.5.54).");
            WriteLn("γ_[fг] = " + env.γ_fг + " - Коэффициент надежности по гололедной нагрузке (ПУЭ 2.5.55, 2.5.65)\n\t1,3 - для районов по гололеду I и II;\n\t1,6 - для районов по гололеду III и выше.");
            WriteLn("γ_[d] = " + env.γ_d + " - Коэффициент условий работы, равный 0,5 (ПУЭ 2.5.55).");
            WriteLn("γ_[d_арм] = " + env.γ_d_арм + " - Коэффициент условий работы для выбора изоляторов и арматуры (ПУЭ 2.5.100)\n\t1,4 - для ВЛ, проходящих в районах с t_[сг] ≤ -10 °С или t_[min] ≤ -50 °С;\n\t1 - для остальных ВЛ");

            WriteLn("γ_[м_анк] = " + env.γ_м_анк + " - Коэффициент надежности по материалу для выбора анкерного зажима (ПУЭ 2.5.101)");
            WriteLn("γ_[м_крюк] = " + env.γ_м_крюк + " - Коэффициент надежности по материалу для выбора крюков и штырей (ПУЭ 2.5.101)");
        }

        /// <summary>
        /// Prints the pole's data as labelled lines under a level-2 heading. Every value is shown
        /// as stored on the pole, with no unit conversion.
        /// </summary>
        public void Write(IntermediatePole pole)
        {
            WriteHeader("Промежуточная опора", 2);
            WriteLn(pole.Name + " - Марка стойки");
            WriteLn("M_[ст] = " + pole.Mст + " Н∙м - Расчетный изгибающий момент стойки на уровне земли.");
            WriteLn("H_[ст] = " + pole.Hст + " м - Общая длина стойки.");
            WriteLn("H_[1] = " + pole.H1 + " м - Глубина заделки стойки (по чертежу опоры).");
            // The formula is only echoed: the result shown is pole.H as stored, not a difference
            // computed here.
            WriteLn("H = H_[ст] - H_[1] = " + pole.Hст + " - " + pole.H1 + " = " + pole.H + " м - Высота надземной части стойки.");
            WriteLn("A = " + pole.A + " м² - Площадь надземной части стойки с наветренной стороны.");
            WriteLn("G_[1] = " + pole.G1 + " кг - Масса надземной части стойки.");
            WriteLn("f = " + pole.f + " м - Прогиб стойки на уровне ее вершины.");
            // The 0.4 factor is printed as a literal, and the result comes from pole.f1, not from
            // multiplying here.
            WriteLn("f_[1] = 0.4∙f = " + 0.4 + "∙" + pole.f + " = " + pole.f1 + " м - Прогиб стойки на уровне H/2.");
            WriteLn("β = " + pole.β + " - Коэффициент для нормативной пульсационной составляющей ветровой нагрузки (ПУЭ 2.5.60).");
            WriteLn("C_[x0] = " + pole.Cx0 + " - Аэродинамический коэффициент\n\t2 - для стоек прямоугольного сечения\n\t0,8 - для стоек круглого сечения.");
        }

        /// <summary>
        /// Opens a landscape section and fills a table with one column per conductor: feeder
        /// conductors first, then branches. It holds their properties, permitted tensions and
        /// stresses, clearances and fitting requirements. The rows are fixed positions, so labels
        /// and values must use the same indices.
        /// </summary>
        public void Write(Variant variant, LineEnvironment env)
        {
            // Everything written after this, including the heading below and any later LastSection
            // writers, goes into this landscape section.
            Section section = document.AddSection();
            section.PageSetup.Orientation = Orientation.Landscape;

            // Feeder conductors and branches each get their own column. For example, two feeders
            // with 2 and 1 conductors plus 2 branches give 3 + 2 = 5 value columns.
            int countOfMagistral = 0;
            foreach (var feeder in variant.Feeders)
            {
                countOfMagistral += feeder.Conductors.Count;
            }
            int countOfBranches = variant.Branches.Count;
            int countOfCond = countOfMagistral + countOfBranches;

            WriteHeader("Характеристики подвешиваемых проводников", 2);
            // WriteLn adds an empty Normal paragraph between the heading and the table.
            WriteLn("");

            Table table = section.AddTable();

            table.Borders.Style = BorderStyle.Single;

            table.AddColumn(Unit.FromMillimeter(75));
            table.AddColumn(Unit.FromMillimeter(20));
            // The first two column widths are taken from a fixed 269 mm and the rest is shared
            // evenly. With 5 conductors: (269 − 75 − 20) / 5 = 34.8 mm each.
            var width = (Unit.FromMillimeter(269) - table.Columns[0].Width - table.Columns[1].Width) / countOfCond;
            for (int i = 0; i < countOfCond; i++)
            {
                table.AddColumn(width);
            }

            // Row 0 holds the group captions. With the 25 rows added below, the table has rows
            // 0–25, which the fixed indices further down rely on.
            var headerRow = new Row();

            table.Rows.Add(headerRow);

            for (int i = 0; i < 25; i++)
            {
                table.AddRow();
            }

            // Rows 9, 17 and 22 are left empty as spacers between the property, tension and
            // suspension blocks.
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
            // The subscript is applied to the formatted run returned by AddFormattedText, not to
            // the whole paragraph.
            table.Rows[7].Cells[1].AddParagraph("C").AddFormattedText("x").Subscript = true;
            table.Rows[8].Cells[0].AddParagraph("Коэффициент лобового сопротивления для проводов и тросов покрытых гололедом (ПУЭ 2.5.52)");
            table.Rows[8].Cells[1].AddParagraph("C").AddFormattedText("xг").Subscript = true;

            table.Rows[10].Cells[0].AddParagraph("Допустимые тяжения, кН, и напряжения, Н/мм²:").Format.Font.Bold = true;
            // WriteToCell is used wherever a label contains markup or line breaks; plain labels go
            // straight to AddParagraph.
            WriteToCell(table.Rows[11].Cells[0], "При наибольшей нагрузке и низшей температуре\n(ПУЭ 2.4.17, табл. 2.4.3 / ПУЭ 2.5.83, табл. 2.5.7)");
            WriteToCell(table.Rows[11].Cells[1], "T_[max]\nσ_[max]");
            WriteToCell(table.Rows[12].Cells[0], "При среднегодовой температуре\n(ПУЭ 2.4.17, табл. 2.4.3 / ПУЭ 2.5.83, табл. 2.5.7)");
            WriteToCell(table.Rows[12].Cells[1], "T_[max_сг]\nσ_[max_сг]");
            WriteToCell(table.Rows[13].Cells[0], "При среднегодовой температуре, при котором не требуется защита от вибрации\n(ПУЭ 2.5.85, табл. 2.5.10)");
            WriteToCell(table.Rows[13].Cells[1], "T_[max_сг_вибр]\nσ_[max_сг_вибр]");
            WriteToCell(table.Rows[14].Cells[0], "Лимит, заданный проектировщиком");
            WriteToCell(table.Rows[14].Cells[1], "T_[н]\nσ_[н]");
            WriteToCell(table.Rows[15].Cells[0], "Итоговое допустимое тяжение в режимах наибольшей нагрузки и низшей температуры,\nmin(T_[max], T_[н])");
            WriteToCell(table.Rows[15].Cells[1], "T_[p_доп]\nσ_[p_доп]");
            WriteToCell(table.Rows[16].Cells[0], "Итоговое допустимое тяжение в режиме среднегодовой температуры,\nmin(T_[max_сг], T_[max_сг_вибр], T_[н])");
            WriteToCell(table.Rows[16].Cells[1], "T_[сг_доп]\nσ_[сг_доп]");

            table.Rows[18].Cells[0].AddParagraph("Высота подвески на опоре, м");
            table.Rows[18].Cells[1].AddParagraph("h");
            table.Rows[19].Cells[0].AddParagraph("Допустимый габарит до земли в населенной местности, м");
            table.Rows[19].Cells[1].AddParagraph("Г");
            table.Rows[20].Cells[0].AddParagraph("Допустимый габарит до земли в ненаселенной местности, м");
            table.Rows[20].Cells[1].AddParagraph("Г");
            table.Rows[21].Cells[0].AddParagraph("Пролет ответвления, м");

            table.Rows[23].Cells[0].AddParagraph("Требования к арматуре в нормальном режиме работы ВЛ:").Format.Font.Bold = true;
            // The label shows the formula with the environment's coefficients filled in, while
            // each conductor column shows the computed value in row 24.
            WriteToCell(table.Rows[24].Cells[0], "МРН анкерного зажима не менее, кН\nT_[p_доп]∙γ_[м_анк]∙γ_[d_арм] = T_[p_доп]∙" + env.γ_м_анк + "∙" + env.γ_d_арм);
            WriteToCell(table.Rows[25].Cells[0], "МРН крюков и штырей (Fx -вдоль оси ВЛ) не менее, кН\nT_[p_доп]∙γ_[м_крюк]∙γ_[d_арм] = T_[p_доп]∙" + env.γ_м_крюк + "∙" + env.γ_d_арм);

            // The feeder caption is merged across the feeder columns, which start at column 2.
            // With 3 feeder conductors, MergeRight = 2 spans columns 2–4.
            table.Rows[0].Cells[2].MergeRight = countOfMagistral - 1;
            table.Rows[0].Cells[2].AddParagraph("Проводники магистрали");
            // The branch caption starts right after the feeder columns and is written only when
            // there are branches.
            if (countOfBranches > 0)
            {
                table.Rows[0].Cells[countOfMagistral + 2].MergeRight = countOfBranches - 1;
                table.Rows[0].Cells[countOfMagistral + 2].AddParagraph("Ответвления к вводам");
            }
            // A running column index shared by both loops, so the branch columns continue right
            // after the feeder columns.
            int column = 0;
            foreach (var feeder in variant.Feeders)
            {
                foreach (Conductor cond in feeder.Conductors)
                {
                    table.Rows[1].Cells[column + 2].AddParagraph(cond.Name).Format.Font.Bold = true;
                    // Scales SI values to the units in the labels: diameter ×1000 to mm, mass
                    // ×1000 to kg/km, area ×10⁶ to mm², modulus ÷10⁶ to N/mm².
                    table.Rows[2].Cells[column + 2].AddParagraph((cond.Diam * 1000).ToString());
                    table.Rows[3].Cells[column + 2].AddParagraph((cond.Mass * 1000).ToString());
                    table.Rows[4].Cells[column + 2].AddParagraph((cond.S * 1000000).ToString());
                    table.Rows[5].Cells[column + 2].AddParagraph((cond.E / 1000000).ToString());
                    table.Rows[6].Cells[column + 2].AddParagraph(cond.α.ToString());
                    table.Rows[7].Cells[column + 2].AddParagraph(cond.Cx.ToString());
                    table.Rows[8].Cells[column + 2].AddParagraph(cond.Cxг.ToString());

                    // Each cell holds tension in kN, then stress in N/mm² rounded to one decimal,
                    // separated by a newline. For example, 12000 N and 85,432,000 Pa print as 12
                    // and 85.4.
                    table.Rows[11].Cells[column + 2].AddParagraph((cond.Tmax / 1000) + "\n" + Math.Round(cond.σ_max / 1000000, 1));
                    table.Rows[12].Cells[column + 2].AddParagraph((cond.T_max_сг / 1000) + "\n" + Math.Round(cond.σ_max_сг / 1000000, 1));
                    table.Rows[13].Cells[column + 2].AddParagraph((cond.T_max_сг_вибр / 1000) + "\n" + Math.Round(cond.σ_max_сг_вибр / 1000000, 1));
                    table.Rows[14].Cells[column + 2].AddParagraph((cond.Tн / 1000) + "\n" + Math.Round(cond.σ_н / 1000000, 1));
                    table.Rows[15].Cells[column + 2].AddParagraph((cond.T_p_доп / 1000) + "\n" + Math.Round(cond.σ_p_доп / 1000000, 1));
                    table.Rows[16].Cells[column + 2].AddParagraph((cond.T_сг_доп / 1000) + "\n" + Math.Round(cond.σ_сг_доп / 1000000, 1));

                    table.Rows[18].Cells[column + 2].AddParagraph(cond.H.ToString());
                    table.Rows[19].Cells[column + 2].AddParagraph(cond.Clearance_pop.ToString());
                    table.Rows[20].Cells[column + 2].AddParagraph(cond.Clearance_unpop.ToString());
                    table.Rows[21].Cells[column + 2].AddParagraph("-");

                    // Minimum rated load of the anchor clamp: permitted tension × material factor
                    // × service factor, in kN. For example, 10000 N × 2 × 1 / 1000 = 20.
                    table.Rows[24].Cells[column + 2].AddParagraph(Math.Round(cond.T_p_доп * env.γ_м_анк * env.γ_d_арм / 1000, 1).ToString());

                    table.Rows[25].Cells[column + 2].AddParagraph(Math.Round(cond.T_p_доп * env.γ_м_крюк * env.γ_d_арм / 1000, 1).ToString());
                    column++;
                }
            }
            // Branches fill the same rows as feeder conductors. They differ in row 14, which shows
            // tension only, in the clearance rows, which get "-", and in row 21, which shows the
            // branch span.
            foreach (var branch in variant.Branches)
            {
                table.Rows[1].Cells[column + 2].AddParagraph(branch.Name).Format.Font.Bold = true;
                table.Rows[2].Cells[column + 2].AddParagraph((branch.Diam * 1000).ToString());
                table.Rows[3].Cells[column + 2].AddParagraph((branch.Mass * 1000).ToString());
                table.Rows[4].Cells[column + 2].AddParagraph((branch.S * 1000000).ToString());
                table.Rows[5].Cells[column + 2].AddParagraph((branch.E / 1000000).ToString());
                table.Rows[6].Cells[column + 2].AddParagraph(branch.α.ToString());
                table.Rows[7].Cells[column + 2].AddParagraph(branch.Cx.ToString());
                table.Rows[8].Cells[column + 2].AddParagraph(branch.Cxг.ToString());

                table.Rows[11].Cells[column + 2].AddParagraph((branch.Tmax / 1000) + "\n" + Math.Round(branch.σ_max / 1000000, 1));
                table.Rows[12].Cells[column + 2].AddParagraph((branch.T_max_сг / 1000) + "\n" + Math.Round(branch.σ_max_сг / 1000000, 1));
                table.Rows[13].Cells[column + 2].AddParagraph((branch.T_max_сг_вибр / 1000) + "\n" + Math.Round(branch.σ_max_сг_вибр / 1000000, 1));
                table.Rows[14].Cells[column + 2].AddParagraph((branch.Tн / 1000).ToString());
                table.Rows[15].Cells[column + 2].AddParagraph((branch.T_p_доп / 1000) + "\n" + Math.Round(branch.σ_p_доп / 1000000, 1));
                table.Rows[16].Cells[column + 2].AddParagraph((branch.T_сг_доп / 1000) + "\n" + Math.Round(branch.σ_сг_доп / 1000000, 1));

                table.Rows[18].Cells[column + 2].AddParagraph(branch.H.ToString());
                table.Rows[19].Cells[column + 2].AddParagraph("-");
                table.Rows[20].Cells[column + 2].AddParagraph("-");
                table.Rows[21].Cells[column + 2].AddParagraph(branch.Span.ToString());

                table.Rows[24].Cells[column + 2].AddParagraph(Math.Round(branch.T_p_доп * env.γ_м_анк * env.γ_d_арм / 1000, 1).ToString());

                table.Rows[25].Cells[column + 2].AddParagraph(Math.Round(branch.T_p_доп * env.γ_м_крюк * env.γ_d_арм / 1000, 1).ToString());

                column++;
            }
        }

        /// <summary>
        /// Appends to the last section a six-column table with a header row and one row per entry
        /// of States_pue, in list order. Columns get the library's default width.
        /// </summary>
        public void WriteConductorResultsTable(Result result)
        {
            Table table = document.LastSection.AddTable();
            table.Borders.Style = BorderStyle.Single;
            table.Rows.Height = Unit.FromMillimeter(6);

            int columnCount = 6;
            for (int i = 0; i < columnCount; i++)
            {
                table.AddColumn();
            }

            // One header row plus one row per state. An empty list leaves only the header.
            for (int i = 0; i < result.States_pue.Count + 1; i++)
            {
                table.AddRow();
            }

            table.Rows[0].Cells[0].AddParagraph("Сочетание климатических условий");
            table.Rows[0].Cells[1].AddParagraph("t, °C");
            table.Rows[0].Cells[2].AddParagraph("γ, Н/(м∙мм²)");
            table.Rows[0].Cells[3].AddParagraph("σ, Н/мм²");
            table.Rows[0].Cells[4].AddParagraph("T, Н");
            table.Rows[0].Cells[5].AddParagraph("f, м");

            int Row = 1;
            foreach (State state in result.States_pue)
            {
                table.Rows[Row].Cells[0].AddParagraph(state.ModeName);
                table.Rows[Row].Cells[1].AddParagraph(state.t.ToString());
                // γ and σ are divided by 10⁶ to match the N/mm² headers and rounded to two
                // decimals. T and f are rounded to two decimals as stored.
                table.Rows[Row].Cells[2].AddParagraph(Math.Round(state.γ / 1000000, 2).ToString());
                table.Rows[Row].Cells[3].AddParagraph(Math.Round(state.σ / 1000000, 2).ToString());
                table.Rows[Row].Cells[4].AddParagraph(Math.Round(state.T, 2).ToString());
                table.Rows[Row].Cells[5].AddParagraph(Math.Round(state.f, 2).ToString());
                Row++;
            }
        }

        /// <summary>
        /// Appends a table with one row per result (span). Tensions for seven named design modes
        /// come first, then a block with sags (or tensions when writeSags is false) at tmin, at
        /// each mounting temperature, at tmax and in the ice mode. The layout comes from the first
        /// result, so every result needs the same number of mounting states. An empty list makes
        /// First throw.
        /// </summary>
        public void WriteSagsTable(List<Result> results, LineEnvironment climat, bool writeSags)
        {
            Result result = results.First();
            // The column count is 1 span column, plus States_pue + 1 for the mode block, plus
            // mounting + 3. With 7 PUE states and 5 mounting states: 1 + 8 + 8 = 17 columns.
            int countOfStatesPue = result.States_pue.Count() + 1;
            int countOfStatesAssembling = result.States_mounting.Count() + 3;
            int countOfResults = results.Count() + 2;
            int coluumnCount = 1 + countOfStatesPue + countOfStatesAssembling;

            Table table = document.LastSection.AddTable();
            table.Borders.Style = BorderStyle.Single;
            table.AddColumn(Unit.FromMillimeter(15));
            table.AddColumn(Unit.FromMillimeter(15));
            // The two 15 mm columns are subtracted from 269 mm and the rest is shared by the other
            // columns. With 17 columns: (269 − 30) / 15 ≈ 15.9 mm.
            var width = (Unit.FromMillimeter(269) - table.Columns[0].Width - table.Columns[1].Width) / (coluumnCount - 2);
            for (int i = 2; i < coluumnCount; i++)
            {
                table.AddColumn(width);
            }
            // Two header rows plus one row per result.
            for (int i = 0; i < countOfResults; i++)
            {
                table.AddRow();
            }
            table.Rows[0].Height = Unit.FromMillimeter(6);

            // The span caption covers header rows 0 and 1.
            table.Rows[0].Cells[0].MergeDown = 1;
            table.Rows[0].Cells[0].AddParagraph("Пролет, м");
            // With 7 PUE states, MergeRight = 7 spans columns 1–8: the "Режим" column plus the
            // seven mode columns.
            table.Rows[0].Cells[1].MergeRight = results.First().States_pue.Count();
            table.Rows[0].Cells[1].AddParagraph("Тяжение проводника, Н").Format.Alignment = ParagraphAlignment.Center;
            // The second caption starts at fixed column 9 and spans mounting + 2 extra columns.
            // With 5 mounting states, that covers columns 9–16, the last column of the table.
            table.Rows[0].Cells[9].MergeRight = result.States_mounting.Count() + 2;
            if (writeSags)
            {
                table.Rows[0].Cells[9].AddParagraph("Стрелы провеса, м, при температуре, °C").Format.Alignment = ParagraphAlignment.Center;
            }
            else
            {
                table.Rows[0].Cells[9].AddParagraph("Тяжение проводника, Н, при температуре, °C").Format.Alignment = ParagraphAlignment.Center;
            }

            table.Rows[1].Cells[1].AddParagraph("Режим");
            table.Rows[1].Cells[2].AddParagraph("ВГ");
            table.Rows[1].Cells[3].AddParagraph("В");
            table.Rows[1].Cells[4].AddParagraph(climat.tг + "Г");
            // The format "+#;-#;0" forces a sign: 15 → "+15", −40 → "-40", 0 → "0".
            table.Rows[1].Cells[5].AddParagraph("tmin" + "\n" + climat.tmin.ToString("+#;-#;0"));
            table.Rows[1].Cells[6].AddParagraph("tсг" + "\n" + climat.tсг.ToString("+#;-#;0"));
            table.Rows[1].Cells[7].AddParagraph("tmax" + "\n" + climat.tmax.ToString("+#;-#;0"));
            table.Rows[1].Cells[8].AddParagraph("t+15");
            table.Rows[1].Cells[9].AddParagraph(climat.tmin + "");
            // Mounting temperatures fill columns from 10 onward in list order. The tmax and ice
            // columns are then placed at the last two indices.
            int column = 10;
            foreach (State s in result.States_mounting)
            {
                table.Rows[1].Cells[column].AddParagraph(s.t.ToString("+#;-#;0"));
                column++;
            }
            table.Rows[1].Cells[coluumnCount - 2].AddParagraph(climat.tmax.ToString("+#;-#;0"));
            table.Rows[1].Cells[coluumnCount - 1].AddParagraph(climat.tг.ToString("+#;-#;0") + "Г");

            int Row = 2;
            foreach (var res in results)
            {
                Row row = table.Rows[Row];
                row.Cells[0].AddParagraph(res.L.ToString());
                row.Cells[1].AddParagraph(res.BaseModeName);
                // Each of these mode names must be present in every result's States_pue. Find
                // returns null otherwise, and reading .T then throws. Tensions are rounded to
                // whole newtons.
                row.Cells[2].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "ВГ (Pmax)").T).ToString());
                row.Cells[3].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "В").T).ToString());
                row.Cells[4].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "(-5)Г").T).ToString());
                row.Cells[5].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "tmin").T).ToString());
                row.Cells[6].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "tсг").T).ToString());
                row.Cells[7].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "tmax").T).ToString());
                row.Cells[8].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "t+15").T).ToString());

                // The flag picks sags (f, two decimals, always printed with two digits) or
                // tensions (T, whole newtons) for the second block.
                if (writeSags)
                {
                    row.Cells[9].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "tmin").f, 2).ToString("0.00"));
                    int column1 = 0;
                    foreach (var state1 in res.States_mounting)
                    {
                        // The offset countOfStatesPue + 2 puts the first mounting value under
                        // header column 10 when there are 7 PUE states (8 + 2). With 5 mounting
                        // states the values land in columns 10–14, before 15 (tmax) and 16 (ice).
                        row.Cells[column1 + countOfStatesPue + 2].AddParagraph(Math.Round(state1.f, 2).ToString("0.00"));
                        column1++;
                    }
                    row.Cells[coluumnCount - 2].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "tmax").f, 2).ToString("0.00"));
                    row.Cells[coluumnCount - 1].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "(-5)Г").f, 2).ToString("0.00"));
                }
                else
                {
                    row.Cells[9].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "tmin").T).ToString());
                    int column1 = 0;
                    foreach (var state1 in res.States_mounting)
                    {
                        row.Cells[column1 + countOfStatesPue + 2].AddParagraph(Math.Round(state1.T).ToString());
                        column1++;
                    }
                    row.Cells[coluumnCount - 2].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "tmax").T).ToString());
                    row.Cells[coluumnCount - 1].AddParagraph(Math.Round(res.States_pue.Find(n => n.ModeName == "(-5)Г").T).ToString());
                }

                Row++;
            }
        }

        /// <summary>
        /// Appends a span table with a 50 mm title column and 16 value columns. The value columns
        /// form four groups, one per wind-region number (1–4), each split into ice-region numbers
        /// 1–4. It has three blocks: Item2 for unpopulated, Item3 for populated and Item4 for wind
        /// spans. Each tuple needs matrices of at least 4×4, indexed [wind − 1, ice − 1].
        /// </summary>
        public void WriteSpansTable(List<Tuple<string, double[,], double[,], double[,]>> results, string poleName, double poleH1)
        {
            // Fixed loop bounds: wind and ice region numbers both run from 1 to 4.
            int minVal = 1;
            int maxVal = 4;
            int minColumn = 1;
            int maxColumn = 4;
            int columnCount = 4;
            int ColumnTotalCount = 16;

            Table table = document.LastSection.AddTable();
            table.Borders.Style = BorderStyle.Single;
            table.Rows.Height = Unit.FromMillimeter(6);

            Column titleColumn = table.AddColumn(Unit.FromMillimeter(50));
            // (269 − 50) / 16 = 13.6875 mm per value column.
            Unit columnWidth = (Unit.FromMillimeter(269) - titleColumn.Width) / ColumnTotalCount;

            for (int i = 0; i < ColumnTotalCount; i++)
            {
                table.AddColumn(columnWidth);
            }

            // Five header rows, three caption rows and three blocks of one row per result. With 2
            // results: 3·2 + 8 = 14 rows, captions at rows 5, 8 and 11, and data at 6–7, 9–10 and
            // 12–13.
            for (int i = 0; i < 3 * results.Count + 8; i++)
            {
                table.AddRow();
            }

            // The title column spans header rows 0–4. Rows 0, 1 and 3 span all 16 value columns,
            // and row 2 has one merged cell per group of four.
            table.Rows[0].Cells[0].MergeDown = 4;
            table.Rows[0].Cells[1].MergeRight = ColumnTotalCount - 1;
            table.Rows[1].Cells[1].MergeRight = ColumnTotalCount - 1;
            table.Rows[2].Cells[1].MergeRight = columnCount - 1;
            table.Rows[2].Cells[columnCount + 1].MergeRight = columnCount - 1;
            table.Rows[2].Cells[2 * columnCount + 1].MergeRight = columnCount - 1;
            table.Rows[2].Cells[3 * columnCount + 1].MergeRight = columnCount - 1;
            table.Rows[2].Cells[4 * columnCount].MergeRight = 0;
            table.Rows[3].Cells[1].MergeRight = ColumnTotalCount - 1;
            // Each block caption row spans the title column and all 16 value columns.
            table.Rows[5].Cells[0].MergeRight = ColumnTotalCount;
            table.Rows[results.Count + 6].Cells[0].MergeRight = ColumnTotalCount;
            table.Rows[2 * results.Count + 7].Cells[0].MergeRight = ColumnTotalCount;

            table.Rows[0].Cells[1].AddParagraph($"Опора на базе стойки {poleName}, заглубление {poleH1} м");
            table.Rows[1].Cells[1].AddParagraph("Район по ветру, нормативное ветровое давление W0, Па");
            table.Rows[3].Cells[1].AddParagraph("Район по гололеду, нормативная толщина стенки гололеда bэ, мм");
            table.Rows[5].Cells[0].AddParagraph("Габаритные пролеты для ненаселенной местности");
            table.Rows[results.Count + 6].Cells[0].AddParagraph("Габаритные пролеты для населенной местности");
            table.Rows[2 * results.Count + 7].Cells[0].AddParagraph("Ветровые пролеты для населенной и ненаселенной местности");

            // Row 2 gets the group numbers 1–4, and row 4 repeats 1–4 under each group. num moves
            // four columns per group: groups start at columns 1, 5, 9 and 13.
            int num = 1;
            for (int row = minVal; row <= maxVal; row++)
            {
                table.Rows[2].Cells[num].AddParagraph(row.ToString());
                for (int column = minColumn; column <= maxColumn; column++)
                {

                    table.Rows[4].Cells[num + column - minColumn].AddParagraph(column.ToString());
                }
                num += columnCount;
            }

            // Starting rows of the three data blocks, one row below each caption row.
            int Row0 = 6;
            int Row1 = results.Count + 7;
            int Row2 = 2 * results.Count + 8;

            // Results are sorted by Item1 using NaturalComparator. All three blocks use the same
            // order, so row k of each block belongs to the same entry.
            foreach (var res in results.OrderBy(n => n.Item1, new NaturalComparator()))
            {
                int col = 1;
                table.Rows[Row0].Cells[0].AddParagraph(res.Item1);
                table.Rows[Row1].Cells[0].AddParagraph(res.Item1);
                table.Rows[Row2].Cells[0].AddParagraph(res.Item1);
                for (int row = minVal; row <= maxVal; row++)
                {
                    for (int column = minColumn; column <= maxColumn; column++)
                    {
                        // col marks the group's first column, so wind region 2 and ice region 3
                        // land in column 5 + 2 = 7. Values are rounded to one decimal.
                        table.Rows[Row0].Cells[col + column - minColumn].AddParagraph(Math.Round(res.Item2[row - 1, column - 1], 1).ToString());
                        table.Rows[Row1].Cells[col + column - minColumn].AddParagraph(Math.Round(res.Item3[row - 1, column - 1], 1).ToString());
                        table.Rows[Row2].Cells[col + column - minColumn].AddParagraph(Math.Round(res.Item4[row - 1, column - 1], 1).ToString());
                    }

                    col += columnCount;
                }

                Row0++;
                Row1++;
                Row2++;
            }


        }
    }
}
