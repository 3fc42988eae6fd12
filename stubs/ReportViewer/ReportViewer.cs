// A PLAIN STAND-IN for Microsoft.ReportViewer.WebForms (namespace Microsoft.Reporting.WebForms),
// which no package registry serves. It is not a report renderer and holds only what Gestor calls:
// ReportViewer.LocalReport, LocalReport.ReportPath / DataSources / Refresh(), ReportDataSource.Name /
// Value and ReportDataSourceCollection.Add. When the control renders with a ReportPath it reads the
// .rdlc (RDL XML of any schema year; elements are matched by local name) for a title and for the
// fields its table cells show (=Fields!X.Value, captioned by the header row above them), and writes
// the rows of the data set that table names (else the first one added) as a plain HTML table. It is
// only rendered markup, so it works the same in a full and in a partial (UpdatePanel) postback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Reporting.WebForms
{
    /// <summary>A named data set of a local report. Value is a DataTable (a DataView, a DataSet, whose
    /// first table is used, or any IEnumerable of objects, read by property name, also do).</summary>
    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    /// <summary>The data sources of a local report. Adding one under a name already added (names
    /// compared ignoring case) replaces the earlier one in its place: the last one wins.</summary>
    public sealed class ReportDataSourceCollection : Collection<ReportDataSource>
    {
        protected override void InsertItem(int index, ReportDataSource item)
        {
            if (item == null) throw new ArgumentNullException("item");
            int same = IndexOfName(item.Name);
            if (same >= 0) SetItem(same, item);
            else base.InsertItem(index, item);
        }

        internal int IndexOfName(string name)
        {
            for (int i = 0; i < Count; i++)
                if (string.Equals(this[i].Name ?? "", name ?? "", StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }
    }

    /// <summary>The report definition file and its data. The file is read when the viewer renders.</summary>
    public sealed class LocalReport
    {
        private readonly ReportDataSourceCollection dataSources = new ReportDataSourceCollection();

        public string ReportPath { get; set; }

        public ReportDataSourceCollection DataSources { get { return dataSources; } }

        /// <summary>Nothing is cached, so there is nothing to drop: the next render reads the file
        /// and the data sources as they are then.</summary>
        public void Refresh() { }
    }

    /// <summary>The viewer control: a div holding the report title and its table.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ReportViewer : WebControl
    {
        private static readonly Regex FieldExpr = new Regex(@"^\s*=\s*Fields!(\w+)\.Value\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Literal = new Regex("^\\s*=\\s*\"((?:[^\"]|\"\")*)\"\\s*$");
        private static readonly CultureInfo PtBr = new CultureInfo("pt-BR");
        private readonly LocalReport localReport = new LocalReport();

        public ReportViewer() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LocalReport LocalReport { get { return localReport; } }

        protected override void RenderContents(HtmlTextWriter w)
        {
            string path = localReport.ReportPath;
            if (string.IsNullOrEmpty(path)) return;
            XDocument rdl;
            try { rdl = XDocument.Load(path); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException)
            {
                Message(w, (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                    ? "Relatório não encontrado: " + Path.GetFileName(path)
                    : "Não foi possível ler o relatório " + Path.GetFileName(path) + ": " + ex.Message);
                return;
            }

            // The table: the first Tablix (RDL 2008+) or Table (RDL 2005) with a field in a cell.
            XElement table = rdl.Descendants().Where(e => IsDataRegion(e) && e.Descendants().Any(t => Is(t, "Textbox") && FieldOf(t) != null)).FirstOrDefault();
            var captions = new List<string>();
            var fields = new List<string>();
            string dataSetName = null;
            if (table != null)
            {
                dataSetName = Child(table, "DataSetName");
                List<List<XElement>> rows = table.Descendants().Where(e => Is(e, "TablixRow") || Is(e, "TableRow"))
                    .Select(r => r.Descendants().Where(t => Is(t, "Textbox")).ToList()).ToList();
                int detail = rows.FindIndex(r => r.Any(t => FieldOf(t) != null));
                List<XElement> header = detail > 0 && rows[detail - 1].All(t => FieldOf(t) == null) ? rows[detail - 1] : null;
                for (int i = 0; detail >= 0 && i < rows[detail].Count; i++)
                {
                    string field = FieldOf(rows[detail][i]);
                    if (field == null) continue;
                    string caption = header != null && i < header.Count ? TextOf(header[i]) : null;
                    fields.Add(field);
                    captions.Add(string.IsNullOrEmpty(caption) ? field : caption);
                }
            }

            // Title: a text box outside every data region that is not an expression, else the report's
            // name or description, else the file name.
            string title = rdl.Descendants().Where(t => Is(t, "Textbox") && !t.Ancestors().Any(IsDataRegion))
                .Select(TextOf).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
                ?? Child(rdl.Root, "ReportName") ?? Child(rdl.Root, "Description")
                ?? Path.GetFileNameWithoutExtension(path);

            // Field names map to columns through the data set's <Field Name><DataField>.
            var dataFields = rdl.Descendants().Where(e => Is(e, "Field") && e.Attribute("Name") != null && Child(e, "DataField") != null)
                .GroupBy(e => (string)e.Attribute("Name")).ToDictionary(g => g.Key, g => Child(g.First(), "DataField"));

            int found = dataSetName == null ? -1 : localReport.DataSources.IndexOfName(dataSetName);
            object data = found >= 0 ? localReport.DataSources[found].Value
                : localReport.DataSources.Count > 0 ? localReport.DataSources[0].Value : null;
            var dataSet = data as DataSet;
            if (dataSet != null) data = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
            if (data is DataTable) data = ((DataTable)data).DefaultView;
            if (fields.Count == 0 && data is DataView)
                foreach (DataColumn c in ((DataView)data).Table.Columns) { fields.Add(c.ColumnName); captions.Add(c.ColumnName); }

            w.AddAttribute(HtmlTextWriterAttribute.Class, "rv-title");
            w.RenderBeginTag(HtmlTextWriterTag.H3);
            Text(w, title);
            w.RenderEndTag();
            w.AddAttribute(HtmlTextWriterAttribute.Class, "rv-table");
            w.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            w.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "3");
            w.AddStyleAttribute(HtmlTextWriterStyle.BorderCollapse, "collapse");
            w.RenderBeginTag(HtmlTextWriterTag.Table);
            w.RenderBeginTag(HtmlTextWriterTag.Thead);
            w.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (string caption in captions) { w.RenderBeginTag(HtmlTextWriterTag.Th); Text(w, caption); w.RenderEndTag(); }
            w.RenderEndTag();
            w.RenderEndTag();
            w.RenderBeginTag(HtmlTextWriterTag.Tbody);
            foreach (object row in (data as IEnumerable) ?? new object[0])
            {
                w.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (string field in fields)
                {
                    string column;
                    w.RenderBeginTag(HtmlTextWriterTag.Td);
                    Text(w, Format(ValueOf(row, dataFields.TryGetValue(field, out column) ? column : field)));
                    w.RenderEndTag();
                }
                w.RenderEndTag();
            }
            w.RenderEndTag();
            w.RenderEndTag();
        }

        private static void Message(HtmlTextWriter w, string text)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Class, "rv-message");
            w.RenderBeginTag(HtmlTextWriterTag.P);
            Text(w, text);
            w.RenderEndTag();
        }

        // Only & < > " are escaped, so accented text stays readable in the page source.
        private static void Text(HtmlTextWriter w, string s)
        {
            w.Write((s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;"));
        }

        private static bool Is(XElement e, string localName) { return e.Name.LocalName == localName; }

        private static bool IsDataRegion(XElement e) { return Is(e, "Tablix") || Is(e, "Table") || Is(e, "Matrix") || Is(e, "List"); }

        private static string Child(XElement e, string localName)
        {
            XElement c = e.Elements().FirstOrDefault(x => Is(x, localName));
            return c == null || string.IsNullOrWhiteSpace(c.Value) ? null : c.Value.Trim();
        }

        // The Value of a text box: TextRun values joined (RDL 2008+) or its own Value (RDL 2005).
        private static string RawValue(XElement textbox)
        {
            IEnumerable<XElement> runs = textbox.Descendants().Where(e => Is(e, "Value") && e.Parent != null && Is(e.Parent, "TextRun"));
            if (!runs.Any()) runs = textbox.Elements().Where(e => Is(e, "Value"));
            return string.Concat(runs.Select(v => v.Value));
        }

        private static string FieldOf(XElement textbox)
        {
            Match m = FieldExpr.Match(RawValue(textbox));
            return m.Success ? m.Groups[1].Value : null;
        }

        // Plain text, or the text of a ="literal" expression; any other expression gives null.
        private static string TextOf(XElement textbox)
        {
            string raw = RawValue(textbox).Trim();
            if (!raw.StartsWith("=")) return raw;
            Match m = Literal.Match(raw);
            return m.Success ? m.Groups[1].Value.Replace("\"\"", "\"") : null;
        }

        private static object ValueOf(object row, string name)
        {
            var view = row as DataRowView;
            if (view != null) return view.Row.Table.Columns.Contains(name) ? view.Row[name] : null;
            var dataRow = row as DataRow;
            if (dataRow != null) return dataRow.Table.Columns.Contains(name) ? dataRow[name] : null;
            PropertyInfo p = row == null ? null : row.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return p == null ? null : p.GetValue(row, null);
        }

        private static string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            if (value is DateTime) return ((DateTime)value).ToString("dd/MM/yyyy", PtBr);
            if (value is decimal || value is double || value is float) return ((IFormattable)value).ToString("N2", PtBr);
            return Convert.ToString(value, PtBr);
        }
    }
}
