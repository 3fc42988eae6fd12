// Stands in for the AjaxControlToolkit: the extenders (modal pop-up, calendar, masked edit, password
// strength, collapsible panel). Each is a plain Control placed beside its target; it resolves its
// IDs in its naming container and wires the target with a startup script (see ClientScript.cs).
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public abstract class ExtenderControlBase : Control
    {
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        /// <summary>Sets a style on a server control rendered later in this response.</summary>
        internal static void SetStyle(Control c, string name, string value)
        {
            var wc = c as WebControl;
            var hc = c as System.Web.UI.HtmlControls.HtmlControl;
            CssStyleCollection style = wc != null ? wc.Style : hc != null ? hc.Style : null;
            if (style == null) return;
            if (string.IsNullOrEmpty(value)) style.Remove(name);
            else style[name] = value;
        }
    }

    /// <summary>Clicking TargetControlID opens PopupControlID as a modal over the page (a fixed
    /// overlay with BackgroundCssClass); CancelControlID closes it. Show()/Hide() on the server open
    /// or close it when this response (full or partial) reaches the browser.</summary>
    public class ModalPopupExtender : ExtenderControlBase
    {
        bool? _show;
        bool _preRendered;

        public string PopupControlID
        {
            get { return (string)ViewState["PopupControlID"] ?? ""; }
            set { ViewState["PopupControlID"] = value; }
        }

        public string CancelControlID
        {
            get { return (string)ViewState["CancelControlID"] ?? ""; }
            set { ViewState["CancelControlID"] = value; }
        }

        public string BackgroundCssClass
        {
            get { return (string)ViewState["BackgroundCssClass"] ?? ""; }
            set { ViewState["BackgroundCssClass"] = value; }
        }

        public bool DropShadow
        {
            get { return (bool?)ViewState["DropShadow"] ?? false; }
            set { ViewState["DropShadow"] = value; }
        }

        public void Show() { Set(true); }

        public void Hide() { Set(false); }

        void Set(bool show)
        {
            _show = show;
            if (_preRendered && Page != null) Register("late" + show);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            _preRendered = true;
            Control popup = Act.Find(this, PopupControlID);
            if (popup != null) SetStyle(popup, "display", "none");
            Register("");
        }

        void Register(string suffix)
        {
            string me = Act.Str(ClientID);
            string js = "Act.reg(" + me + "," + Act.Str(Act.ClientIdOf(this, PopupControlID)) + "," +
                Act.Str(BackgroundCssClass) + "," + (DropShadow ? "1" : "0") + ");" +
                "Act.on(" + Act.Str(Act.ClientIdOf(this, TargetControlID)) + ",function(){Act.show(" + me + ");return true;});" +
                "Act.on(" + Act.Str(Act.ClientIdOf(this, CancelControlID)) + ",function(){Act.hide(" + me + ");return true;});";
            if (_show.HasValue) js += (_show.Value ? "Act.show(" : "Act.hide(") + me + ");";
            Act.Startup(this, "mpe:" + UniqueID + suffix, js);
        }
    }

    /// <summary>Date picker stand-in: the target box stays a plain text box whose typed text
    /// (dd/MM/yyyy under pt-BR) is posted as is.</summary>
    public class CalendarExtender : ExtenderControlBase
    {
        public string PopupButtonID { get; set; }
        public bool ClearTime { get; set; }
        public string Format { get; set; }
    }

    public enum MaskedEditType { None, Date, Number, Time }

    public enum MaskedEditInputDirection { LeftToRight, RightToLeft }

    public enum MaskedEditShowSymbol { None, Left }

    /// <summary>Input mask for None/Date/Time masks: typed characters are fitted into the mask
    /// (9 digit, L letter, $ letter or space, C Filtered, A letter or Filtered, N digit or Filtered,
    /// ? any, \x literal) as they are typed; a box left empty stays empty. Number masks are left as typed.</summary>
    public class MaskedEditExtender : ExtenderControlBase
    {
        public MaskedEditExtender()
        {
            Mask = "";
            PromptCharacter = "_";
            ClearMaskOnLostFocus = true;
            AutoComplete = true;
            ClipboardEnabled = true;
            MessageValidatorTip = true;
            Filtered = "";
        }

        public string Mask { get; set; }
        public MaskedEditType MaskType { get; set; }
        public string CultureName { get; set; }
        public bool ClearMaskOnLostFocus { get; set; }
        public bool ClearTextOnInvalid { get; set; }
        public bool AutoComplete { get; set; }
        public MaskedEditInputDirection InputDirection { get; set; }
        public MaskedEditShowSymbol DisplayMoney { get; set; }
        public MaskedEditShowSymbol AcceptNegative { get; set; }
        public bool ClipboardEnabled { get; set; }
        public string Filtered { get; set; }
        public string PromptCharacter { get; set; }
        public bool AcceptAMPM { get; set; }
        public bool MessageValidatorTip { get; set; }
        public bool ErrorTooltipEnabled { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (MaskType == MaskedEditType.Number || string.IsNullOrEmpty(Mask)) return;
            var box = Act.Find(this, TargetControlID) as TextBox;
            if (box == null) return;
            Act.Startup(this, "mee:" + UniqueID, "Act.mask(" + Act.Str(box.ClientID) + "," + Act.Str(Mask) + "," +
                Act.Str(PromptCharacter ?? "") + "," + Act.Str(Filtered) + ");");
        }
    }

    public enum DisplayPosition { BelowLeft }

    public enum StrengthIndicatorTypes { Text }

    /// <summary>Shows PrefixText plus one of TextStrengthDescriptions under the password box as the
    /// user types, scored by CalculationWeightings (length; digits; mixed case; symbols).</summary>
    public class PasswordStrength : ExtenderControlBase
    {
        public PasswordStrength()
        {
            PreferredPasswordLength = 10;
            TextStrengthDescriptions = "Very Poor;Weak;Average;Strong;Excellent";
            StrengthStyles = "";
            CalculationWeightings = "50;15;15;20";
            PrefixText = "";
            TextCssClass = "";
        }

        public DisplayPosition DisplayPosition { get; set; }
        public StrengthIndicatorTypes StrengthIndicatorType { get; set; }
        public int PreferredPasswordLength { get; set; }
        public string PrefixText { get; set; }
        public string TextCssClass { get; set; }
        public int MinimumNumericCharacters { get; set; }
        public string TextStrengthDescriptions { get; set; }
        public string StrengthStyles { get; set; }
        public string CalculationWeightings { get; set; }

        static string List(string s)
        {
            var parts = (s ?? "").Split(';');
            for (int i = 0; i < parts.Length; i++) parts[i] = Act.Str(parts[i].Trim());
            return "[" + string.Join(",", parts) + "]";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Control box = Act.Find(this, TargetControlID);
            if (box == null) return;
            var w = (CalculationWeightings ?? "").Split(';');
            string ws = "[";
            for (int i = 0; i < 4; i++)
                ws += (i > 0 ? "," : "") + Act.ParseInt(i < w.Length ? w[i].Trim() : "", 25).ToString(CultureInfo.InvariantCulture);
            Act.Startup(this, "pws:" + UniqueID, "Act.pwd(" + Act.Str(box.ClientID) + ",{w:" + ws + "],len:" +
                Math.Max(1, PreferredPasswordLength) + ",num:" + MinimumNumericCharacters + ",pre:" + Act.Str(PrefixText) +
                ",css:" + Act.Str(TextCssClass) + ",d:" + List(TextStrengthDescriptions) + ",st:" + List(StrengthStyles) + "});");
        }
    }

    /// <summary>Clicking CollapseControlID / ExpandControlID (one control toggles) hides or shows
    /// the TargetControlID panel; the state is posted back in a hidden field and kept in Collapsed.</summary>
    public class CollapsiblePanelExtender : ExtenderControlBase, IPostBackDataHandler
    {
        public string CollapseControlID { get; set; }
        public string ExpandControlID { get; set; }
        public bool SuppressPostBack { get; set; }

        public bool Collapsed
        {
            get { return (bool?)ViewState["Collapsed"] ?? false; }
            set { ViewState["Collapsed"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Control target = Act.Find(this, TargetControlID);
            if (target == null) return;
            SetStyle(target, "display", Collapsed ? "none" : "");
            string col = Act.ClientIdOf(this, CollapseControlID), exp = Act.ClientIdOf(this, ExpandControlID);
            string call = "Act.col(" + Act.Str(ClientID) + "," + Act.Str(target.ClientID) + ",";
            string ret = SuppressPostBack ? "true" : "false";
            string js = col == exp
                ? "Act.on(" + Act.Str(col) + ",function(){" + call + "undefined);return " + ret + ";});"
                : "Act.on(" + Act.Str(col) + ",function(){" + call + "true);return " + ret + ";});" +
                  "Act.on(" + Act.Str(exp) + ",function(){" + call + "false);return " + ret + ";});";
            Act.Startup(this, "cpe:" + UniqueID, js);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Collapsed ? "true" : "false");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string v = postCollection[postDataKey];
            if (v != null) Collapsed = v == "true";
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}
