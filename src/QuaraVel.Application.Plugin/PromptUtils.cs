/*
 * Wraps command-line prompts for keywords and numbers on the active document's editor, with each
 * prompt text starting on a new line. Every prompt refuses arbitrary input and empty responses.
 * Any result status other than OK, such as a cancel, comes back as null.
 */
namespace QuaraVel.Application.Plugin
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.EditorInput;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class PromptUtils
    {
        public static string TwoOptionsCommandPrompt(string prompt, string option0_default, string option1)
        {
            PromptKeywordOptions options;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;
            if (editor == null)
            {
                // No active document gives null rather than an exception.
                return null;
            }
            options = new PromptKeywordOptions(Environment.NewLine + prompt);
            options.Keywords.Add(option0_default);
            options.Keywords.Add(option1);
            // The first option is marked as the default keyword; the second is an ordinary
            // keyword.
            options.Keywords.Default = option0_default;
            options.AllowArbitraryInput = false;
            options.AllowNone = false;
            PromptResult res = editor.GetKeywords(options);
            return ((res.Status != PromptStatus.OK) ? null : res.StringResult);
        }

        public static string PromptKeywords(string prompt, IEnumerable<string> keywords)
        {
            // Unlike the other prompts, bad input and a missing active document throw instead of
            // returning null, and an empty sequence is rejected up front.
            if ((keywords == null) || !keywords.Any<string>())
            {
                throw new ArgumentException();
            }
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;
            if (editor == null)
            {
                throw new Exception("No active document");
            }
            PromptKeywordOptions options = new PromptKeywordOptions(Environment.NewLine + prompt);
            // Keywords are added in the order given, and none is marked as default.
            foreach (string str in keywords)
            {
                options.Keywords.Add(str);
            }
            options.AllowArbitraryInput = false;
            options.AllowNone = false;
            PromptResult res = editor.GetKeywords(options);
            return ((res.Status != PromptStatus.OK) ? null : res.StringResult);
        }

        public static double? PromptDouble(string prompt, double defaultValue)
        {
            PromptDoubleOptions p;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;
            if (editor == null)
            {
                return null;
            }
            // UseDefaultValue makes the prompt show defaultValue and return it when the user just
            // presses Enter.
            p = new PromptDoubleOptions(Environment.NewLine + prompt) {
                UseDefaultValue = true,
                DefaultValue = defaultValue,
                AllowNone = false
            };
            PromptDoubleResult res = editor.GetDouble(p);
            // Returns the typed or default number; a cancel or any other non-OK status gives null.
            return ((res.Status != PromptStatus.OK) ? null : res.Value);
        }
    }
}
