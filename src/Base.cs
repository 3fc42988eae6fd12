/*
 * Builds, at run time, a Web Forms panel of input controls from a list of field descriptors. Each
 * visible field gets one child panel holding a caption label, an input control chosen by the
 * field's type, and whatever mask, calendar, password meter, lookup popup or required-field
 * validator that type and its flags call for. Single-choice and multiple-choice lists are filled
 * from a relationship query or from one of several enums, and a single-choice list with 100 or
 * more related rows gets a modal lookup instead of inline items. The handlers wired here, or the
 * delegates a caller passes in, fire on later postbacks. As ASP.NET requires for dynamic controls,
 * that only happens if the same controls are rebuilt with the same IDs on each request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using AjaxControlToolkit.HTMLEditor;
using Gestor.Classes;

namespace Gestor
{
    public partial class Base : System.Web.UI.Page
    {
        /// <summary>
        /// Walks campos in order and returns a panel with one child panel per field that passes the
        /// skip test. tabela is mixed into nearly every control ID and into the Enter-key target
        /// for detail forms. grupo becomes every validator's ValidationGroup and also picks that
        /// target. connectionString feeds the relationship queries and the lookup control,
        /// nomeUpPanel reaches only the lookup control, and cssCampos styles each child panel. When
        /// eventos is given, the types that consult it use index 0 for text changes and index 1 for
        /// drop-down changes.
        /// </summary>
        public Panel MontaPainel(List<campo_tela> campos, string nomeUpPanel, string tabela, string grupo, string connectionString, bool ocultaCod = false, List<EventHandler> eventos = null,string cssCampos="Campos")
        {
            // Container handed back to the caller. It is returned even when the loop stops on an
            // exception, holding the children finished up to that point.
            var cb = new Panel();
                        
            // Empty-state text of a masked text field. It is declared outside the loop and reset
            // for each field, so a field without a prompt-style mask gives its validator an
            // InitialValue of empty text rather than the previous field's pattern.
            string mascara="";

            try
            {
                // Fields are handled strictly in list order, which is also the order their child
                // panels appear on screen.
                foreach (var campo in campos)
                {
                    // The field's configured client-side script hooks, read with the page's
                    // CONNECTIONSTRING member rather than the connectionString parameter. The read
                    // happens before the skip test below, so it also runs for hidden fields. The
                    // list is applied only in the TEXTO branch.
                    var lstEventosJs = new eventoJsCampo().GetEventosJs(campo.COD, CONNECTIONSTRING);
                    mascara = "";

                    #region CONCATENAR PAINEIS       
                    // & binds tighter than ||, so this reads (NOME_CAMPO is COD and ocultaCod) or
                    // not VISIVEL. Any field with VISIVEL false is skipped whatever ocultaCod is,
                    // and a visible COD field is shown when ocultaCod is false. The comparison is
                    // case-sensitive, so a field named cod is not hidden by ocultaCod.
                    if (campo.NOME_CAMPO.Equals("COD") & ocultaCod || !campo.VISIVEL) continue;
                    
                   
                        // Child panel for one field, with an ID of tabela followed by NOME_CAMPO:
                        // table CLIENTE and field NOME give CLIENTENOME. The controls inside put a
                        // type prefix (txt, ddl, chkl, rbl, rf, mask and so on) in front of the
                        // same pair. That keeps a field's input, extender and validator IDs
                        // distinct from each other while leaving them predictable from the field's
                        // data.
                        var pl = new Panel() {CssClass= cssCampos, ID = string.Format("{0}{1}", tabela, campo.NOME_CAMPO), ViewStateMode = ViewStateMode.Enabled};
        
                        // The caption label is added first so it renders before the input. Its
                        // ToolTip carries the field's HELP text, which the TEXTO branch also puts
                        // on its text box.
                        var label = new Label {ID = string.Format("lb{0}{1}", tabela, campo.NOME_CAMPO), Text = campo.NOME_CAPTION, ToolTip = campo.HELP, CssClass = "descricao", Visible = true };

                        pl.Controls.Add(label);

                        #region Criar Controle de Acordo com o Tipo de Campo

                        // TIPO_CAMPO is an int compared with the tipo_campo enum values. TITULO,
                        // whose block is empty, and any value matching no case leave the child
                        // panel holding only the label, and that panel is still attached below.
                        switch (campo.TIPO_CAMPO)
                        {
                            case (int)tipo_campo.TITULO:
                                {

                                }
                                break;
                            case (int)tipo_campo.TEXTO:
                                {
                                    var txt = new TextBox();

                                    // Only this branch upper-cases NOME_CAMPO in the text box ID;
                                    // the mask, validator and panel IDs keep the original case.
                                    // Field nome in table CLIENTE gives txtCLIENTENOME next to
                                    // maskCLIENTEnome. The extender and validator reference
                                    // txt.ID, so they stay linked. Code that rebuilds a text box
                                    // ID from the field name must upper-case it for TEXTO fields
                                    // only.
                                    txt.ID = string.Format("txt{0}{1}", tabela, campo.NOME_CAMPO.ToUpper());
                                    txt.ToolTip = campo.HELP;
                                    // The literal group name salvarMestre selects the master
                                    // form's save button. Any other value, including empty text,
                                    // is treated as a detail form for tabela. A null grupo throws
                                    // on this call, and the outer catch then ends the build.
                                    if(grupo.Equals("salvarMestre"))
                                    {
                                        // Enter triggers the page's save button (the element whose
                                        // client ID ends in MainContent_btnSalvarMestre) and returns
                                        // false so the browser does not also submit the form.
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnSalvarMestre]').click();return false;}} else {return true}; ");
                                    }
                                    else
                                    {
                                        // Detail forms get the same Enter handling, aimed at the
                                        // save button inside the detail control for this table:
                                        // tabela ITEM gives the selector
                                        // [id$=MainContent_ucDetalheITEM_btnSalvarDetalhe]. If no
                                        // element has that ID suffix, the jQuery click does
                                        // nothing, but the script still returns false, so Enter
                                        // neither saves nor submits.
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_ucDetalhe" + tabela + "_btnSalvarDetalhe]').click();return false;}} else {return true}; ");
                                    }

                                    // Merges each configured script into the text box's
                                    // attributes. When an attribute already has a value, as
                                    // onkeypress does from the Enter handler above, the new script
                                    // is appended after a semicolon instead of replacing it. The
                                    // Enter script returns before reaching appended code, so an
                                    // appended onkeypress script runs only for keys other than
                                    // Enter. It does not run at all when the browser reports
                                    // neither which nor keyCode.
                                    foreach (var item in lstEventosJs)
                                    {
                                        if (!string.IsNullOrEmpty(txt.Attributes[item.ATRIBUTO]))
                                            txt.Attributes[item.ATRIBUTO] += string.Format(";{0}", item.PARAMETROS);
                                        else
                                            txt.Attributes.Add(item.ATRIBUTO, item.PARAMETROS);
                                    }

                                    // DBTAMANHO arrives as text. TryParse leaves 0 when it is
                                    // empty, null or not a number, and then MaxLength stays unset.
                                    // A value of 50 limits input to 50 characters, while zero or a
                                    // negative number also leaves the limit unset.
                                    int dbTamanho=0;
                                    int.TryParse(campo.DBTAMANHO, out dbTamanho);
                                    if (dbTamanho > 0)
                                        txt.MaxLength = dbTamanho;

                                    txt.CssClass = "valor";
                                    txt.Width = campo.TAMANHO_CAMPO;                                   
                                    txt.Enabled = campo.EDITAVEL;

                                    // Fields flagged POSSUIEVENTO post back when the text changes,
                                    // with view state kept so ASP.NET can compare old and new text
                                    // and raise TextChanged. CODCAMPO records the field's COD in
                                    // the control's Attributes and on the rendered element, where
                                    // a handler receiving the text box as sender can read which
                                    // field changed.
                                    if (campo.POSSUIEVENTO)
                                    {
                                        txt.EnableViewState = true;
                                        txt.AutoPostBack = true;

                                        if (eventos != null)
                                        {
                                            // Only eventos[0] is used here. A non-null list must
                                            // therefore have at least one element, or this line
                                            // throws and the outer catch ends the whole build.
                                            txt.TextChanged += eventos[0].Invoke;
                                        }
                                        else
                                        {
                                            txt.TextChanged += TextBox_TextChanged;
                                        }

                                        txt.Attributes.Add("CODCAMPO", campo.COD.ToString());
                                    }

                                    pl.Controls.Add(txt);

                                    // Any positive MASCARA adds a MaskedEditExtender. The defaults
                                    // set next apply unless the switch overrides them: empty mask,
                                    // type None, pt-BR culture, prompt kept on blur, and text
                                    // cleared when invalid. A MASCARA value with no matching case
                                    // keeps the empty mask.
                                    if (campo.MASCARA > 0)
                                    {
                                        var msk = new MaskedEditExtender();
                                        msk.ID = string.Format("mask{0}{1}", tabela, campo.NOME_CAMPO);
                                        msk.EnableViewState = true;
                                        msk.Mask = "";
                                        msk.MaskType = MaskedEditType.None;
                                        msk.CultureName = "pt-BR";
                                        // Keeping the mask on lost focus means an untouched field
                                        // still contains its prompt pattern. That is why the
                                        // prompt-style cases below also store the same pattern in
                                        // mascara for the validator.
                                        msk.ClearMaskOnLostFocus = false;
                                        msk.ClearTextOnInvalid = true;
                                        msk.TargetControlID = txt.ID;
                                        msk.ViewStateMode = ViewStateMode.Enabled;

                                        switch (campo.MASCARA)
                                        {
                                            case (int)Mascara.CEP:
                                                msk.Mask = @"99999\-999";
                                                // Prompt text of this mask when nothing has been
                                                // typed: one underscore per 9 plus the literal
                                                // hyphen. It later becomes the validator's
                                                // InitialValue, so a CEP field showing only
                                                // _____-___ counts as empty.
                                                mascara = "_____-___";
                                                break;
                                            // Backslashes mark the dots, slash and hyphen as
                                            // literal characters. The user types only the 14
                                            // digits (2+3+3+4+2) and the mask supplies the
                                            // punctuation. mascara mirrors the same layout with
                                            // underscores so the validator can recognise the blank
                                            // state.
                                            case (int)Mascara.CNPJ:
                                                msk.Mask = @"99\.999\.999\/9999\-99";
                                                mascara = "__.___.___/____-__";
                                                break;
                                            // Same scheme for 11 digits (3+3+3+2). The empty
                                            // pattern ___.___.___-__ is what the validator treats
                                            // as blank.
                                            case (int)Mascara.CPF:
                                                msk.Mask = @"999\.999\.999\-99";
                                                mascara = "___.___.___-__";
                                                break;
                                            // Numeric mask in which the escaped dots are literal
                                            // characters and the bare dot is the decimal
                                            // placeholder: seven integer digits and two decimals.
                                            // Unlike the prompt-style masks it clears the mask on
                                            // blur and leaves mascara empty, so the validator
                                            // compares with empty text. It accepts a minus sign
                                            // shown on the left and displays the currency symbol
                                            // on the left.
                                            case (int)Mascara.DECIMAL:
                                                msk.Mask = "9\\.999\\.999.99";
                                                msk.MaskType = MaskedEditType.Number;
                                                msk.AutoComplete = false;
                                                msk.InputDirection = MaskedEditInputDirection.LeftToRight;
                                                msk.DisplayMoney = MaskedEditShowSymbol.Left;
                                                msk.AcceptNegative = MaskedEditShowSymbol.Left;
                                                msk.ClearMaskOnLostFocus = true;
                                                break;
                                            // Numeric mask of six integer digits and two decimals
                                            // (999999.99) with pasting allowed. The mask is
                                            // cleared on blur and mascara stays empty.
                                            case (int)Mascara.PRODUTO:
                                                msk.Mask = "999999.99";
                                                msk.MaskType = MaskedEditType.Number;
                                                msk.InputDirection = MaskedEditInputDirection.LeftToRight;
                                                msk.AutoComplete = false;
                                                msk.ClipboardEnabled = true;
                                                msk.ClearMaskOnLostFocus = true;
                                                break;
                                            // Two-digit area code inside literal parentheses,
                                            // followed by ten N positions. Setting Filtered to a
                                            // hyphen lets those positions take digits or a hyphen,
                                            // so numbers written as 9999-9999 or 99999-9999 both
                                            // fit in the ten slots. The validator's empty pattern
                                            // is (__)__________.
                                            case (int)Mascara.TELEFONE:
                                                msk.Mask = @"(99)NNNNNNNNNN";
                                                msk.Filtered = "-";
                                                mascara = "(__)__________";
                                                break;
                                            // Up to nine digits entered right to left with no
                                            // prompt character. An untouched field therefore shows
                                            // nothing, which matches mascara staying empty.
                                            case (int)Mascara.INTEIRO:
                                                msk.Mask = @"999999999";
                                                msk.MaskType = MaskedEditType.None;
                                                msk.InputDirection = MaskedEditInputDirection.RightToLeft;
                                                msk.AutoComplete = false;
                                                msk.PromptCharacter = "";
                                                msk.ClearMaskOnLostFocus = true;
                                                break;
                                            // Time mask of hours, minutes and seconds with AM/PM
                                            // refused, so input is read as 24-hour time. The mask
                                            // is cleared on blur.
                                            case (int)Mascara.HORA:
                                                msk.Mask = @"99:99:99";
                                                msk.MaskType = MaskedEditType.Time;
                                                msk.AcceptAMPM = false;
                                                msk.ClearMaskOnLostFocus = true;
                                                break;
                                        }

                                        // The extender sits beside the text box in the same child
                                        // panel, so its TargetControlID resolves within the same
                                        // naming container.
                                        pl.Controls.Add(msk);
                                    }

                                    // Validators are added only for fields that are both editable
                                    // and required, so a read-only required field is never
                                    // checked. InitialValue is the mask's empty pattern computed
                                    // above, or empty text for unmasked fields. ValidationGroup
                                    // ties the validator to grupo, so only controls of that group
                                    // trigger it. ErrorMessage holds the caption and Text holds
                                    // the inline marker.
                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = txt.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = mascara;
                                        rfv.Text ="*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";

                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Multi-line text with a fixed height of 100 and no Enter shortcut, so
                            // Enter inserts a line break. The ID keeps NOME_CAMPO's case and the
                            // configured script hooks are not applied. POSSUIEVENTO always wires
                            // TextBox_TextChanged, whether or not eventos is given.
                            case (int)tipo_campo.MULTILINHAS:
                                {
                                    var txt = new TextBox();

                                    txt.ID = string.Format("txt{0}{1}", tabela, campo.NOME_CAMPO);
                                    txt.CssClass = "valor";
                                    txt.TextMode = TextBoxMode.MultiLine;
                                    txt.Width = campo.TAMANHO_CAMPO;
                                    txt.Height = 100;
                                    txt.Enabled = campo.EDITAVEL;

                                    if (campo.POSSUIEVENTO)
                                    {
                                        txt.EnableViewState = true;
                                        txt.AutoPostBack = true;
                                        txt.TextChanged += TextBox_TextChanged;
                                        txt.Attributes.Add("CODCAMPO", campo.COD.ToString());
                                    }

                                    pl.Controls.Add(txt);

                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = txt.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";

                                        
                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Single-choice list. Items come from a relationship query when
                            // TABELA_REL and CAMPO_REL are both positive, and otherwise from an
                            // enum chosen by ID_ENUM. Either way a blank item comes first.
                            case (int)tipo_campo.LISTA: // TIPO DROPDOWN
                                {
                                    var ddl = new DropDownList();
                                    ddl.ID = string.Format("ddl{0}{1}", tabela, campo.NOME_CAMPO);
                                    ddl.CssClass = "";
                                    ddl.Width = campo.TAMANHO_CAMPO;

                                    // A filter containing @ disables the list even for an editable
                                    // field: COD_ESTADO = @UF disables it, COD_ESTADO = 3 does
                                    // not. The raw filter and PARAMETRO_FILTRO are stored as
                                    // attributes before the USUARIOINFO substitution below, so the
                                    // FILTRO attribute keeps that token unreplaced.
                                    if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO))
                                    {
                                        ddl.Enabled = !campo.FILTRO_RELACAO.Contains("@") && campo.EDITAVEL;
                                        ddl.Attributes.Add("FILTRO",campo.FILTRO_RELACAO);
                                        ddl.Attributes.Add("PARAMETRO_FILTRO", campo.PARAMETRO_FILTRO);
                                    }
                                    else
                                    {
                                        ddl.Enabled = campo.EDITAVEL;
                                    }

                                    // A list posts back on change when it drives another field or
                                    // has its own event. A caller-supplied list uses its second
                                    // delegate here, so a non-null eventos needs at least two
                                    // elements once such a field appears. Otherwise
                                    // ddl_SelectedIndexChanged runs.
                                    if (campo.CAMPO_ATUALIZAR > 0 || campo.POSSUIEVENTO)
                                    {
                                        if (eventos != null)
                                        {
                                            ddl.SelectedIndexChanged += eventos[1].Invoke; 
                                        }
                                        else
                                        {
                                            ddl.SelectedIndexChanged += ddl_SelectedIndexChanged;
                                        }
                                        
                                        // CAMPO_ATUALIZAR is the COD of another field in the same
                                        // campos list, which may come before or after this one.
                                        // That field's name goes into CAMPOA and the first
                                        // whitespace-separated word of its filter into CAMPOF:
                                        // COD_ESTADO = @UF gives COD_ESTADO, while a filter
                                        // starting with a space gives empty text. If no field has
                                        // that COD, or its filter is null, this throws and the
                                        // outer catch ends the build.
                                        if (campo.CAMPO_ATUALIZAR > 0)
                                        {
                                            var cm = campos.Where(c => c.COD == campo.CAMPO_ATUALIZAR).FirstOrDefault();
                                            ddl.Attributes.Add("CAMPOA", cm.NOME_CAMPO);
                                            ddl.Attributes.Add("CAMPOF", cm.FILTRO_RELACAO.Split()[0]);
                                            ddl.Attributes.Add("TABELA",tabela);
                                        }

                                        if (campo.POSSUIEVENTO)
                                            ddl.Attributes.Add("CODCAMPO", campo.COD.ToString());

                                        ddl.EnableViewState = true;
                                        ddl.AutoPostBack = true;
                                    }

                                    // Blank first item whose text and value are both empty. A
                                    // required list's validator, with its empty InitialValue,
                                    // treats it as no choice, and it is the only item when the
                                    // lookup path is taken.
                                    ddl.Items.Add("");
                                 
                                    pl.Controls.Add(ddl);

                                    if (campo.TABELA_REL > 0 && campo.CAMPO_REL > 0)
                                    {
                                        if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO) && campo.FILTRO_RELACAO.Contains("USUARIOINFO"))
                                        {
                                            // The token USUARIOINFO is replaced by the current
                                            // user's COD: COD_USUARIO = USUARIOINFO becomes
                                            // COD_USUARIO = 7 for user 7. The assignment changes
                                            // the campo object itself, so the caller's list keeps
                                            // the substituted filter afterwards, and a later pass
                                            // over the same objects finds no token left to
                                            // replace.
                                            campo.FILTRO_RELACAO=campo.FILTRO_RELACAO.Replace("USUARIOINFO",USUARIOINFO.COD.ToString());
                                        }
                                         

                                        // Rows of the related table as text and value pairs,
                                        // filtered by the substituted filter and read with the
                                        // connectionString parameter.
                                        var lstValores = new valores_relacionamento().Get_Relacionamentos(campo.TABELA_REL, campo.CAMPO_REL, campo.FILTRO_RELACAO, connectionString);

                                        // Fewer than 100 rows are loaded straight into the list,
                                        // so 99 rows give 100 items counting the blank one. At 100
                                        // or more rows the list keeps only its blank item. A
                                        // magnifier button then opens a modal panel holding the
                                        // Lockup control, which is given this list's ID.
                                        if (lstValores.Count < 100)
                                        {
                                            foreach (var item in lstValores)
                                                ddl.Items.Add(new ListItem(item.TEXTO, item.VALOR.ToString()));
                                        }
                                        else
                                        {
                                            var imgLookup = new ImageButton();
                                            // These lookup IDs omit tabela and pass through
                                            // TrocaCaracter; the search panel's carry a P, as its
                                            // drop-downs do, so a searchable field has both.
                                            imgLookup.ID = TrocaCaracter(string.Format("btnLockup{0}", campo.NOME_CAMPO));
                                            imgLookup.ImageUrl = "~/imagens/lupa.png";
                                            imgLookup.Width = 15;
                                            imgLookup.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                            imgLookup.ImageAlign = ImageAlign.AbsMiddle;
                                            // Same enable rule as the list, except that an empty
                                            // filter, which the list treats as no filter, reaches
                                            // the first branch here. Empty text contains no @, so
                                            // both give EDITAVEL.
                                            imgLookup.Enabled = campo.FILTRO_RELACAO  != null ? !campo.FILTRO_RELACAO.Contains("@") && campo.EDITAVEL : campo.EDITAVEL;
                                            pl.Controls.Add(imgLookup);

                                            // Popup body holding the Lockup control and a centred
                                            // Cancel button. It stays inside the child panel and
                                            // is shown by the modal extender below.
                                            var pnlLockup = new Panel();
                                            pnlLockup.ID = TrocaCaracter(string.Format("pnlLockup{0}", campo.NOME_CAMPO));
                                            pnlLockup.CssClass = "content_detalhe";

                                            // Loaded by the page that runs the request, whose ScriptManager its update panels need.
                                            var ucLockup = (User_Controls.Lockup)((Page)Context.Handler).LoadControl("~/User_Controls/Lockup.ascx");
                                            ucLockup.ID =TrocaCaracter( string.Format("lk{0}{1}", tabela, campo.NOME_CAMPO));
                                            // These properties hand the Lockup control its
                                            // connection, the related table and field codes, the
                                            // related table name, the substituted filter and the
                                            // caption as title. CAMPOLOCKUP is the list's ID
                                            // rebuilt with the same format used when the list was
                                            // created, so a change to that format must be made in
                                            // both places.
                                            ucLockup.CONNECTIONSTRING = connectionString;
                                            ucLockup.CAMPOLOCKUP = string.Format("ddl{0}{1}", tabela, campo.NOME_CAMPO);
                                            ucLockup.PAINELCONTENT = nomeUpPanel;
                                            ucLockup.TABELAREL = campo.TABELA_REL;
                                            ucLockup.NOMECAMPO = campo.NOME_CAMPO;
                                            ucLockup.CAMPOREL = campo.CAMPO_REL;
                                            ucLockup.NOMETABELA = campo.NOME_TABELA_REL;
                                            ucLockup.FILTRODADOS = campo.FILTRO_RELACAO;
                                            ucLockup.TITULO = campo.NOME_CAPTION;


                                            pnlLockup.Controls.Add(ucLockup);

                                            var pnlFechar = new Panel();
                                            pnlFechar.ID = TrocaCaracter(string.Format("pnlFechar{0}", campo.NOME_CAMPO));
                                            pnlFechar.Style.Add(HtmlTextWriterStyle.TextAlign, "Center");

                                            var btnFechar = new Button();
                                            btnFechar.ID = TrocaCaracter(string.Format("btnFechar{0}", campo.NOME_CAMPO));
                                            btnFechar.Text = "Cancelar";
                                            btnFechar.CssClass = "btn btn-primary";

                                            pnlFechar.Controls.Add(btnFechar);

                                            pnlLockup.Controls.Add(pnlFechar);

                                            pl.Controls.Add(pnlLockup);

                                            // Clicking the magnifier shows pnlLockup over a shaded
                                            // background, and the Cancel button hides it. The
                                            // three IDs are read from the controls after
                                            // TrocaCaracter has run on them, so the extender
                                            // points at the IDs actually assigned.
                                            var modalLockup = new ModalPopupExtender();
                                            modalLockup.ID = TrocaCaracter(string.Format("modalLockup{0}", campo.NOME_CAMPO));
                                            modalLockup.TargetControlID = imgLookup.ID;
                                            modalLockup.CancelControlID = btnFechar.ID;
                                            modalLockup.PopupControlID = pnlLockup.ID;
                                            modalLockup.DropShadow = true;
                                            modalLockup.BackgroundCssClass = "fundo_modal";

                                            pl.Controls.Add(modalLockup);
                                        }
                                    }
                                    else
                                    {
                                        // Without a relationship, the list is filled from an enum
                                        // when ID_ENUM is positive; zero, negative or unmatched
                                        // values leave only the blank item. Each case takes the
                                        // enum's names in the value order Enum.GetNames returns
                                        // and parses each name back. Its Description becomes the
                                        // item text and its number the item value, so a member
                                        // worth 2 gives value 2. Convert.ToInt16 throws for values
                                        // outside -32768 to 32767, and the outer catch then ends
                                        // the build.
                                        if (campo.ID_ENUM > 0)
                                        {
                                            switch (campo.ID_ENUM)
                                            {
                                                case (int)ID_ENUM.LISTA_ENUM:
                                                    string[] names = Enum.GetNames(typeof(lista_enum));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(lista_enum), name));

                                                        string description = Enum<lista_enum>.Description((lista_enum)Enum.Parse(typeof(lista_enum), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                // The remaining cases repeat the same loop for other
                                                // enums. ID_ENUM.TIPO_ACESSO fills from tipo_funcao
                                                // and TIPO_EVENTO from acao_evento, so the ID_ENUM
                                                // name does not always match the enum that is read.
                                                case (int)ID_ENUM.TIPO_CAMPO:
                                                    names = Enum.GetNames(typeof(tipo_campo));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_campo), name));

                                                        string description = Enum<tipo_campo>.Description((tipo_campo)Enum.Parse(typeof(tipo_campo), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_PESSOA:
                                                    names = Enum.GetNames(typeof(tipo_pessoa));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_pessoa), name));

                                                        string description = Enum<tipo_pessoa>.Description((tipo_pessoa)Enum.Parse(typeof(tipo_pessoa), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.SEXO:
                                                    names = Enum.GetNames(typeof(sexo));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(sexo), name));

                                                        string description = Enum<sexo>.Description((sexo)Enum.Parse(typeof(sexo), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.UF:
                                                    names = Enum.GetNames(typeof(UF));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(UF), name));

                                                        string description = Enum<UF>.Description((UF)Enum.Parse(typeof(UF), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_CADASTRO:
                                                    names = Enum.GetNames(typeof(tipo_cadastro));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_cadastro), name));

                                                        string description = Enum<tipo_cadastro>.Description((tipo_cadastro)Enum.Parse(typeof(tipo_cadastro), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.MASCARA:
                                                    names = Enum.GetNames(typeof(Mascara));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(Mascara), name));

                                                        string description = Enum<Mascara>.Description((Mascara)Enum.Parse(typeof(Mascara), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_ACESSO:
                                                    names = Enum.GetNames(typeof(tipo_funcao));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_funcao), name));

                                                        string description = Enum<tipo_funcao>.Description((tipo_funcao)Enum.Parse(typeof(tipo_funcao), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_RELATORIO:
                                                    names = Enum.GetNames(typeof(tipo_relatorio));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_relatorio), name));

                                                        string description = Enum<tipo_relatorio>.Description((tipo_relatorio)Enum.Parse(typeof(tipo_relatorio), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_EVENTO:
                                                    names = Enum.GetNames(typeof(acao_evento));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(acao_evento), name));

                                                        string description = Enum<acao_evento>.Description((acao_evento)Enum.Parse(typeof(acao_evento), name));

                                                        ddl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;

                                            }
                                        }
                                    }

                                    // Required lists compare with the blank item's empty value, so
                                    // choosing any real item passes. A list disabled only by an @
                                    // filter still counts as editable through EDITAVEL and so
                                    // still gets a validator.
                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = ddl.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";

                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Multiple-choice list that follows the single list's source rules and
                            // @ enable rule, but has no blank item and no required validator. Only
                            // CAMPO_ATUALIZAR turns on postback, always through
                            // ddl_SelectedIndexChanged. POSSUIEVENTO and eventos are not
                            // consulted.
                            case (int)tipo_campo.MULTIPLA: // CHECKBOXLIST
                                {
                                    var chkl = new CheckBoxList();
                                    chkl.ID = string.Format("chkl{0}{1}", tabela, campo.NOME_CAMPO);
                                    chkl.CssClass = "";
                                    chkl.Width = campo.TAMANHO_CAMPO;

                                    if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO))
                                    {
                                        chkl.Enabled = !campo.FILTRO_RELACAO.Contains("@") && campo.EDITAVEL;
                                        chkl.Attributes.Add("FILTRO", campo.FILTRO_RELACAO);
                                        chkl.Attributes.Add("PARAMETRO_FILTRO", campo.PARAMETRO_FILTRO);
                                    }
                                    else
                                    {
                                        chkl.Enabled = campo.EDITAVEL;
                                    }

                                    if (campo.CAMPO_ATUALIZAR > 0)
                                    {
                                        chkl.SelectedIndexChanged += ddl_SelectedIndexChanged;
                                        // Same dependent-field lookup as the single list. It
                                        // throws the same way when the target COD is absent or its
                                        // filter is null.
                                        var cm = campos.Where(c => c.COD == campo.CAMPO_ATUALIZAR).FirstOrDefault();
                                        chkl.Attributes.Add("CAMPOA", cm.NOME_CAMPO);
                                        chkl.Attributes.Add("CAMPOF", cm.FILTRO_RELACAO.Split()[0]);
                                        chkl.Attributes.Add("TABELA", tabela);
                                        chkl.EnableViewState = true;
                                        chkl.AutoPostBack = true;
                                    }

                                    pl.Controls.Add(chkl);

                                    if (campo.TABELA_REL > 0 && campo.CAMPO_REL > 0)
                                    {
                                        if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO))
                                        { 
                                            // The replacement runs here for any non-empty filter.
                                            // The result matches the single list's guarded
                                            // version, because Replace returns a filter without
                                            // the token unchanged.
                                            campo.FILTRO_RELACAO=campo.FILTRO_RELACAO.Replace("USUARIOINFO",USUARIOINFO.COD.ToString());
                                        }


                                        var lstValores = new valores_relacionamento().Get_Relacionamentos(campo.TABELA_REL, campo.CAMPO_REL, campo.FILTRO_RELACAO, connectionString);

                                        // One column per started block of ten rows: 10 rows give 1
                                        // column, 11 give 2, and 25 give 3. Dividing by 10.0 keeps
                                        // the fraction so Ceiling can round up. nowrap keeps each
                                        // label on one line, and unlike the single list there is
                                        // no 100-row cap here.
                                        chkl.RepeatColumns =(int) System.Math.Ceiling(lstValores.Count /10.0);
                                        chkl.Style.Add("white-space", "nowrap");
                                        foreach (var item in lstValores)
                                            chkl.Items.Add(new ListItem(item.TEXTO, item.VALOR.ToString()));
                                    }
                                    else
                                    {
                                        if (campo.ID_ENUM > 0)
                                        {
                                            switch (campo.ID_ENUM)
                                            {
                                                // Enum filling matches the single list, including
                                                // the Int16 conversion and the TIPO_ACESSO and
                                                // TIPO_EVENTO mappings.
                                                case (int)ID_ENUM.LISTA_ENUM:
                                                    string[] names = Enum.GetNames(typeof(lista_enum));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(lista_enum), name));

                                                        string description = Enum<lista_enum>.Description((lista_enum)Enum.Parse(typeof(lista_enum), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }

                                                    break;
                                                case (int)ID_ENUM.TIPO_CAMPO:
                                                    names = Enum.GetNames(typeof(tipo_campo));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_campo), name));

                                                        string description = Enum<tipo_campo>.Description((tipo_campo)Enum.Parse(typeof(tipo_campo), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_PESSOA:
                                                    names = Enum.GetNames(typeof(tipo_pessoa));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_pessoa), name));

                                                        string description = Enum<tipo_pessoa>.Description((tipo_pessoa)Enum.Parse(typeof(tipo_pessoa), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.SEXO:
                                                    names = Enum.GetNames(typeof(sexo));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(sexo), name));

                                                        string description = Enum<sexo>.Description((sexo)Enum.Parse(typeof(sexo), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.UF:
                                                    names = Enum.GetNames(typeof(UF));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(UF), name));

                                                        string description = Enum<UF>.Description((UF)Enum.Parse(typeof(UF), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_CADASTRO:
                                                    names = Enum.GetNames(typeof(tipo_cadastro));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_cadastro), name));

                                                        string description = Enum<tipo_cadastro>.Description((tipo_cadastro)Enum.Parse(typeof(tipo_cadastro), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.MASCARA:
                                                    names = Enum.GetNames(typeof(Mascara));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(Mascara), name));

                                                        string description = Enum<Mascara>.Description((Mascara)Enum.Parse(typeof(Mascara), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_ACESSO:
                                                    names = Enum.GetNames(typeof(tipo_funcao));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_funcao), name));

                                                        string description = Enum<tipo_funcao>.Description((tipo_funcao)Enum.Parse(typeof(tipo_funcao), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_RELATORIO:
                                                    names = Enum.GetNames(typeof(tipo_relatorio));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_relatorio), name));

                                                        string description = Enum<tipo_relatorio>.Description((tipo_relatorio)Enum.Parse(typeof(tipo_relatorio), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                                case (int)ID_ENUM.TIPO_EVENTO:
                                                    names = Enum.GetNames(typeof(acao_evento));
                                                    for (int j = 0; j < names.Length; j++)
                                                    {
                                                        string name = names[j];

                                                        int value = Convert.ToInt16(Enum.Parse(typeof(acao_evento), name));

                                                        string description = Enum<acao_evento>.Description((acao_evento)Enum.Parse(typeof(acao_evento), name));

                                                        chkl.Items.Add(new ListItem(description, value.ToString()));
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                                break;
                            // Single checkbox that keeps its state in view state and never posts
                            // back on its own. No validator is added for this type, so OBRIGATORIO
                            // has no effect on it.
                            case (int)tipo_campo.BIT: // CHECKBOX
                                {
                                    var chk = new CheckBox();
                                    chk.ID = string.Format("chk{0}{1}", tabela, campo.NOME_CAMPO);
                                    chk.CssClass = "valor";
                                    chk.Width = campo.TAMANHO_CAMPO;
                                    chk.Enabled = campo.EDITAVEL;
                                    chk.EnableViewState = true;
                                    chk.AutoPostBack = false;

                                    pl.Controls.Add(chk);
                                }
                                break;
                            // Horizontal radio list always filled from tipo_pessoa, whatever
                            // TABELA_REL or ID_ENUM hold. It posts back on change, but no handler
                            // is attached to it in this method.
                            case (int)tipo_campo.ENUM_E_REL: // RADIOBUTTONLIST TIPO PESSOA
                                {
                                    var rbl = new RadioButtonList();
                                    rbl.ID = string.Format("rbl{0}{1}", tabela, campo.NOME_CAMPO);
                                    rbl.Text = campo.NOME_CAPTION;
                                    rbl.CssClass = "valor";
                                    rbl.Width = campo.TAMANHO_CAMPO;
                                    rbl.Enabled = campo.EDITAVEL;
                                    rbl.RepeatDirection = RepeatDirection.Horizontal;

                                    string[] names = Enum.GetNames(typeof(tipo_pessoa));
                                    for (int j = 0; j < names.Length; j++)
                                    {
                                        string name = names[j];

                                        int value = Convert.ToInt16(Enum.Parse(typeof(tipo_pessoa), name));

                                        string description = Enum<tipo_pessoa>.Description((tipo_pessoa)Enum.Parse(typeof(tipo_pessoa), name));

                                        rbl.Items.Add(new ListItem(description, value.ToString()));
                                    }

                                    rbl.AutoPostBack = true;
                                    rbl.EnableViewState = true;

                                    pl.Controls.Add(rbl);
                                    // Selecionando o primeiro valor
                                    rbl.SelectedIndex = 0;

                                    // Because the first option is preselected, a non-empty value
                                    // is posted from the first render. The validator's empty
                                    // InitialValue therefore matches only if the enum has no
                                    // members.
                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = rbl.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";


                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Horizontal radio list always filled from sexo, with nothing
                            // preselected and no postback. A required field of this type fails
                            // validation until an option is picked.
                            case (int)tipo_campo.ENUM_E_REL_MULTIPLA: // RADIOBUTTONLIST SEXO
                                {
                                    var rbl = new RadioButtonList();
                                    rbl.ID = string.Format("rbl{0}{1}", tabela, campo.NOME_CAMPO);
                                    rbl.Text = campo.NOME_CAPTION;
                                    rbl.CssClass = "valor";
                                    rbl.Width = campo.TAMANHO_CAMPO;
                                    rbl.Enabled = campo.EDITAVEL;
                                    rbl.RepeatDirection = RepeatDirection.Horizontal;


                                    string[] names = Enum.GetNames(typeof(sexo));
                                    for (int j = 0; j < names.Length; j++)
                                    {
                                        string name = names[j];

                                        int value = Convert.ToInt16(Enum.Parse(typeof(sexo), name));

                                        string description = Enum<sexo>.Description((sexo)Enum.Parse(typeof(sexo), name));

                                        rbl.Items.Add(new ListItem(description, value.ToString()));
                                    }

                                    pl.Controls.Add(rbl);

                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = rbl.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";

                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Date entry with the same Enter shortcut as TEXTO, a calendar popup
                            // and a date mask. The ID keeps NOME_CAMPO's case, and POSSUIEVENTO
                            // always wires TextBox_TextChanged, whether or not eventos is given.
                            case (int)tipo_campo.DATA:
                                {
                                    var txt = new TextBox();
                                    txt.ID = string.Format("txt{0}{1}", tabela, campo.NOME_CAMPO);

                                    if (grupo.Equals("salvarMestre"))
                                    {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnSalvarMestre]').click();return false;}} else {return true}; ");
                                    }
                                    else {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_ucDetalhe" + tabela + "_btnSalvarDetalhe]').click();return false;}} else {return true}; ");
                                    }

                                    txt.CssClass = "valor";
                                    txt.Width = campo.TAMANHO_CAMPO;
                                    txt.Enabled = campo.EDITAVEL;
                                    
                                    pl.Controls.Add(txt);


                                    if (campo.POSSUIEVENTO)
                                    {
                                        txt.EnableViewState = true;
                                        txt.AutoPostBack = true;
                                        txt.TextChanged += TextBox_TextChanged;
                                        txt.Attributes.Add("CODCAMPO", campo.COD.ToString());
                                    }

                                    // PopupButtonID names the text box itself, so clicking the
                                    // field opens the calendar. ClearTime drops the time part of
                                    // the picked date.
                                    var ce = new CalendarExtender();
                                    ce.ID = string.Format("ce{0}{1}", tabela, campo.NOME_CAMPO);
                                    ce.PopupButtonID = txt.ID;
                                    ce.TargetControlID = txt.ID;
                                    ce.ClearTime = true;

                                    pl.Controls.Add(ce);

                                    // Date mask of two, two and four digits. No CultureName is set
                                    // here, unlike the TEXTO masks, and ClearMaskOnLostFocus keeps
                                    // its default of true, so an untouched field is empty text, as
                                    // the validator expects.
                                    var msk = new MaskedEditExtender();
                                    msk.ID = string.Format("mask{0}{1}", tabela, campo.NOME_CAMPO);
                                    msk.Mask = "99/99/9999";
                                    msk.MaskType = MaskedEditType.Date;
                                    msk.TargetControlID = txt.ID;

                                    pl.Controls.Add(msk);

                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = txt.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";

                                        pl.Controls.Add(rfv);
                                    }
                                }

                                break;
                            // Text box that is always disabled and pre-filled with the server's
                            // current date, not a time. EDITAVEL has no effect on Enabled here,
                            // but together with OBRIGATORIO it still decides whether the validator
                            // below is added.
                            case (int)tipo_campo.HORA:
                                {
                                    var txt = new TextBox();
                                    txt.ID = string.Format("txt{0}{1}", tabela, campo.NOME_CAMPO);
                                    if (grupo.Equals("salvarMestre"))
                                    {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnSalvarMestre]').click();return false;}} else {return true}; ");
                                    }
                                    else
                                    {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_ucDetalhe" + tabela + "_btnSalvarDetalhe]').click();return false;}} else {return true}; ");
                                    }
                                    txt.CssClass = "valor";
                                    txt.Width = campo.TAMANHO_CAMPO;
                                    txt.Enabled = false;
                                    // The / in this format is replaced by the current culture's
                                    // date separator. With a one-character separator the result is
                                    // 10 characters long, which matches the MaxLength set next.
                                    txt.Text = DateTime.Now.ToString("dd/MM/yyyy");
                                    txt.MaxLength = 10;
                                    pl.Controls.Add(txt);

                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = txt.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";

                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Password entry with MaxLength taken from DBTAMANHO as in TEXTO, a
                            // strength meter and no postback wiring.
                            case (int)tipo_campo.SENHA:
                                {
                                    var txt = new TextBox();

                                    txt.ID = string.Format("txt{0}{1}", tabela, campo.NOME_CAMPO);

                                    if (grupo.Equals("salvarMestre"))
                                    {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnSalvarMestre]').click();return false;}} else {return true}; ");
                                    }
                                    else
                                    {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_ucDetalhe" + tabela + "_btnSalvarDetalhe]').click();return false;}} else {return true}; ");
                                    }
                                    // ASP.NET does not write a password box's value back into the
                                    // rendered page, so the field shows blank after every round
                                    // trip.
                                    txt.TextMode = TextBoxMode.Password;
                                    txt.CssClass = "valor";

                                    int dbTamanho = 0;
                                    int.TryParse(campo.DBTAMANHO, out dbTamanho);
                                    if (dbTamanho > 0)
                                        txt.MaxLength = dbTamanho;

                                    txt.Width = campo.TAMANHO_CAMPO;
                                    txt.Enabled = campo.EDITAVEL;

                                    pl.Controls.Add(txt);

                                    // Strength meter shown as text below and to the left of the
                                    // box, styled per box through TextIndicator_ plus the text box
                                    // ID, for example TextIndicator_txtUSUARIOSENHA. The five
                                    // descriptions pair with the five StrengthStyles classes from
                                    // weakest to strongest. The four CalculationWeightings add up
                                    // to 100 (50+15+15+20).
                                    var txts = new PasswordStrength();
                                    txts.ID = string.Format("pS{0}{1}", tabela, campo.NOME_CAMPO);
                                    txts.TargetControlID = txt.ID;
                                    txts.DisplayPosition = DisplayPosition.BelowLeft;
                                    txts.StrengthIndicatorType = StrengthIndicatorTypes.Text;
                                    txts.PreferredPasswordLength = 10;
                                    txts.PrefixText = "Segurança: ";
                                    txts.TextCssClass = "TextIndicator_" + txt.ID;
                                    txts.MinimumNumericCharacters = 6;
                                    txts.TextStrengthDescriptions = "Muito fraca; fraca; média; forte; excelente";
                                    txts.StrengthStyles = "cssClass1;cssClass2;cssClass3;cssClass4;cssClass5";
                                    txts.CalculationWeightings = "50;15;15;20";
                                    txts.ViewStateMode = ViewStateMode.Enabled;
                                    txts.EnableViewState = true;

                                    pl.Controls.Add(txts);

                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = txt.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";


                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Numeric input of up to seven integer digits and two decimals
                            // (9999999.99). Unlike Mascara.DECIMAL on a TEXTO field, negatives are
                            // refused. The mask is cleared on blur, so an empty field is empty
                            // text for the validator. It never posts back and takes no script
                            // hooks.
                            case (int)tipo_campo.DECIMAL:

                                {
                                    var txt = new TextBox();

                                    txt.ID = string.Format("txt{0}{1}", tabela, campo.NOME_CAMPO);

                                    if (grupo.Equals("salvarMestre"))
                                    {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnSalvarMestre]').click();return false;}} else {return true}; ");
                                    }
                                    else
                                    {
                                        txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_ucDetalhe" + tabela + "_btnSalvarDetalhe]').click();return false;}} else {return true}; ");
                                    }

                                    txt.CssClass = "valor";
                                    txt.Width = campo.TAMANHO_CAMPO;
                                    txt.Enabled = campo.EDITAVEL;

                                    pl.Controls.Add(txt);

                                    var msk = new MaskedEditExtender();
                                    msk.ID = string.Format("mask{0}{1}", tabela, campo.NOME_CAMPO);
                                    msk.EnableViewState = true;
                                    msk.CultureName = "pt-BR";
                                    msk.TargetControlID = txt.ID;
                                    msk.ViewStateMode = ViewStateMode.Enabled;

                                    msk.Mask = "9999999.99";
                                    msk.MaskType = MaskedEditType.Number;
                                    msk.InputDirection = MaskedEditInputDirection.LeftToRight;
                                    msk.AutoComplete = false;
                                    msk.ClearTextOnInvalid = true;
                                    msk.DisplayMoney = MaskedEditShowSymbol.Left;
                                    msk.AcceptNegative = MaskedEditShowSymbol.None;
                                    msk.ClearMaskOnLostFocus = true;

                                    pl.Controls.Add(msk);

                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = txt.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";


                                        pl.Controls.Add(rfv);
                                    }
                                }
                                break;
                            // Rich-text editor with a fixed width of 1200 and height of 300,
                            // ignoring TAMANHO_CAMPO. EDITAVEL sets Enabled and, together with
                            // OBRIGATORIO, decides whether a validator targets the editor.
                            case (int)tipo_campo.HTML:

                                {
                                    var htm = new Editor();

                                    htm.ID = string.Format("html{0}{1}", tabela, campo.NOME_CAMPO);
                                    htm.Height = 300;
                                    htm.AutoFocus = false;
                                    htm.TopToolbarPreservePlace = true;
                                    htm.CssClass = "valorhtml";
                                    htm.Width = 1200; 
                                    htm.Enabled = campo.EDITAVEL;
                                    htm.NoUnicode = true;

                                    pl.Controls.Add(htm);

                                    if (campo.EDITAVEL && campo.OBRIGATORIO)
                                    {
                                        var rfv = new RequiredFieldValidator();
                                        rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                        rfv.ControlToValidate = htm.ID;
                                        rfv.ErrorMessage = campo.NOME_CAPTION;
                                        rfv.InitialValue = "";
                                        rfv.Text = "*OBRIGATÓRIO";
                                        rfv.ValidationGroup = grupo;
                                        rfv.CssClass = "obrigatorio";


                                        pl.Controls.Add(rfv);
                                    }
                                }

                                break;
                            // Image upload made of an upload control, a preview image defaulting
                            // to semImagem.jpg, a Selecionar button and a Download button that
                            // starts disabled. The button's ID is the upload control's ID with btn
                            // appended, for example fupCLIENTEFOTO and fupCLIENTEFOTObtn. No
                            // validator is added for this type.
                            case (int)tipo_campo.FOTO:

                                {
                                    // Loaded through this page's own LoadControl, while the lookup
                                    // control is loaded through the request's handler page.
                                    // TipoUpload is the enum member's name as text, WEB here.
                                    var uc = (User_Controls.UcUpload) LoadControl("~/User_Controls/UcUpload.ascx");
                                    uc.ID =string.Format("fup{0}{1}", tabela, campo.NOME_CAMPO);
                                    uc.Tabela = tabela;
                                    uc.Campo = campo.NOME_CAMPO;
                                    uc.TipoUpload = tipo_upload.WEB.ToString();

                                    pl.Controls.Add(uc);

                                    var pnlImg = new Panel();
                                    pnlImg.ID = string.Format("pnlImg{0}{1}", tabela, campo.NOME_CAMPO);
                                    pnlImg.CssClass = "valorImagem";

                                    // Preview width follows TAMANHO_CAMPO, and the image sits in
                                    // its own panel styled valorImagem.
                                    var img = new Image();
                                    img.ID = string.Format("imgup{0}{1}", tabela, campo.NOME_CAMPO);
                                    img.ImageUrl = "~/imagens/semImagem.jpg";
                                    img.Width = campo.TAMANHO_CAMPO;

                                    pnlImg.Controls.Add(img);

                                    pl.Controls.Add(pnlImg);


                                    var btnUpload = new Button();
                                    btnUpload.ID = string.Format("fup{0}{1}btn", tabela, campo.NOME_CAMPO);
                                    btnUpload.Text = "Selecionar";
                                    btnUpload.CssClass = "btn btn-primary";

                                    // The click handler is attached on every build. That lets
                                    // ASP.NET raise the click on postback once the button has been
                                    // recreated with the same ID.
                                    btnUpload.Click += btntCarregarArquivo_Click;

                                    pl.Controls.Add(btnUpload);

                                    var btnDownload = new Button();
                                    btnDownload.ID = string.Format("dow{0}{1}", tabela, campo.NOME_CAMPO);
                                    btnDownload.Text = "Download";
                                    btnDownload.CssClass = "btn btn-primary";
                                    btnDownload.Enabled = false;
                                    // The TP attribute marks this download as BANCO, and the
                                    // ARQUIVO branch marks its own LOCAL. Both wire the same
                                    // Download_Click, so this attribute is what tells the two
                                    // kinds apart on the control.
                                    btnDownload.Attributes.Add("TP", "BANCO");

                                    btnDownload.Click += Download_Click;

                                    pl.Controls.Add(btnDownload);
                                }
                                break;
                            // File upload made of a text box, the same Selecionar and Download
                            // buttons, an optional validator and an upload control of type LOCAL.
                            // The text box is disabled whatever EDITAVEL says, so the user cannot
                            // type into it.
                            case (int)tipo_campo.ARQUIVO:

                            {
                                var txt = new TextBox();

                                txt.ID = string.Format("txt{0}{1}", tabela, campo.NOME_CAMPO);
                                txt.Width = campo.TAMANHO_CAMPO;
                                txt.Enabled = false;

                                pl.Controls.Add(txt);

                                var btnUpload = new Button();
                                btnUpload.ID = string.Format("fup{0}{1}btn", tabela, campo.NOME_CAMPO);
                                btnUpload.Text = "Selecionar";
                                btnUpload.CssClass = "btn btn-primary";
                                
                                btnUpload.Click += btntCarregarArquivo_Click;

                                pl.Controls.Add(btnUpload);

                                var btnDownload = new Button();
                                btnDownload.ID = string.Format("dow{0}{1}", tabela, campo.NOME_CAMPO);
                                btnDownload.Text = "Download";
                                btnDownload.CssClass = "btn btn-primary";
                                btnDownload.Enabled = false;
                                btnDownload.Attributes.Add("TP", "LOCAL");

                                btnDownload.Click += Download_Click;

                                pl.Controls.Add(btnDownload);

                                // The validator targets the disabled text box with an empty
                                // InitialValue, so it passes only when the box already holds text.
                                if (campo.EDITAVEL && campo.OBRIGATORIO)
                                {
                                    var rfv = new RequiredFieldValidator();
                                    rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                    rfv.ControlToValidate = txt.ID;
                                    rfv.ErrorMessage = campo.NOME_CAPTION;
                                    rfv.InitialValue = "";
                                    rfv.Text = "*OBRIGATÓRIO";
                                    rfv.ValidationGroup = grupo;
                                    rfv.CssClass = "obrigatorio";


                                    pl.Controls.Add(rfv);
                                }


                                // The upload control is added after the buttons here, the reverse
                                // of the FOTO branch, so it renders after them.
                                var uc = (User_Controls.UcUpload)LoadControl("~/User_Controls/UcUpload.ascx");
                                uc.ID =string.Format("fup{0}{1}", tabela, campo.NOME_CAMPO);
                                uc.Tabela = tabela;
                                uc.Campo = campo.NOME_CAMPO;
                                uc.TipoUpload = tipo_upload.LOCAL.ToString();

                                pl.Controls.Add(uc);

                            }
                            break;
                            // Drop-down that always gets the lookup popup and is never loaded with
                            // rows here; its only item is the blank one, whatever TABELA_REL or
                            // ID_ENUM hold. Postback and dependent-field attributes follow the
                            // LISTA rules, but the handler is always ddl_SelectedIndexChanged,
                            // whether or not eventos is given.
                            case (int)tipo_campo.LISTA_PESQUISA: // TIPO DROPDOWN PARA FUNÇÃO SEM VALORES

                            {
                                var ddl = new DropDownList();
                                ddl.ID = string.Format("ddl{0}{1}", tabela, campo.NOME_CAMPO);
                                ddl.CssClass = "";
                                ddl.Width = campo.TAMANHO_CAMPO;

                                if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO))
                                {
                                    ddl.Enabled = !campo.FILTRO_RELACAO.Contains("@") && campo.EDITAVEL;
                                    ddl.Attributes.Add("FILTRO", campo.FILTRO_RELACAO);
                                    ddl.Attributes.Add("PARAMETRO_FILTRO", campo.PARAMETRO_FILTRO);
                                }
                                else
                                {
                                    ddl.Enabled = campo.EDITAVEL;
                                }

                                if (campo.CAMPO_ATUALIZAR > 0 || campo.POSSUIEVENTO)
                                {
                                    ddl.SelectedIndexChanged += ddl_SelectedIndexChanged;
                                    if (campo.CAMPO_ATUALIZAR > 0)
                                    {
                                        var cm = campos.Where(c => c.COD == campo.CAMPO_ATUALIZAR).FirstOrDefault();
                                        ddl.Attributes.Add("CAMPOA", cm.NOME_CAMPO);
                                        ddl.Attributes.Add("CAMPOF", cm.FILTRO_RELACAO.Split()[0]);
                                        ddl.Attributes.Add("TABELA", tabela);
                                    }

                                    if (campo.POSSUIEVENTO)
                                        ddl.Attributes.Add("CODCAMPO", campo.COD.ToString());

                                    ddl.EnableViewState = true;
                                    ddl.AutoPostBack = true;
                                }

                                ddl.Items.Add("");

                                pl.Controls.Add(ddl);

                                // The lookup button, popup panel, Lockup control and modal
                                // extender are built as in LISTA's 100-row path. They also get the
                                // same IDs, since those come from tabela and NOME_CAMPO in the
                                // same formats.
                                var imgLookup = new ImageButton();
                                imgLookup.ID = TrocaCaracter(string.Format("btnLockup{0}", campo.NOME_CAMPO));
                                imgLookup.ImageUrl = "~/imagens/lupa.png";
                                imgLookup.Width = 15;
                                imgLookup.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                imgLookup.ImageAlign = ImageAlign.AbsMiddle;
                                imgLookup.Enabled =campo.FILTRO_RELACAO != null ? !campo.FILTRO_RELACAO.Contains("@") && campo.EDITAVEL : campo.EDITAVEL;
                                pl.Controls.Add(imgLookup);

                                var pnlLockup = new Panel();
                                pnlLockup.ID = TrocaCaracter(string.Format("pnlLockup{0}", campo.NOME_CAMPO));
                                pnlLockup.CssClass = "content_detalhe";

                                // Loaded by the page that runs the request, whose ScriptManager its update panels need.
                                var ucLockup = (User_Controls.Lockup)((Page)Context.Handler).LoadControl("~/User_Controls/Lockup.ascx");
                                ucLockup.ID = TrocaCaracter(string.Format("lk{0}{1}", tabela, campo.NOME_CAMPO));
                                ucLockup.CONNECTIONSTRING = connectionString;
                                ucLockup.CAMPOLOCKUP = string.Format("ddl{0}{1}", tabela, campo.NOME_CAMPO);
                                ucLockup.PAINELCONTENT = nomeUpPanel;
                                ucLockup.TABELAREL = campo.TABELA_REL;
                                ucLockup.NOMECAMPO = campo.NOME_CAMPO;
                                ucLockup.CAMPOREL = campo.CAMPO_REL;
                                ucLockup.NOMETABELA = campo.NOME_TABELA_REL;
                                // The filter passed here is the raw FILTRO_RELACAO. Unlike LISTA,
                                // this branch does not replace USUARIOINFO first.
                                ucLockup.FILTRODADOS = campo.FILTRO_RELACAO;
                                ucLockup.TITULO = campo.NOME_CAPTION;

                                pnlLockup.Controls.Add(ucLockup);

                                var pnlFechar = new Panel();
                                pnlFechar.ID = TrocaCaracter(string.Format("pnlFechar{0}", campo.NOME_CAMPO));
                                pnlFechar.Style.Add(HtmlTextWriterStyle.TextAlign, "Center");

                                var btnFechar = new Button();
                                btnFechar.ID = TrocaCaracter(string.Format("btnFechar{0}", campo.NOME_CAMPO));
                                btnFechar.Text = "Cancelar";
                                btnFechar.CssClass = "btn btn-primary";

                                pnlFechar.Controls.Add(btnFechar);

                                pnlLockup.Controls.Add(pnlFechar);

                                pl.Controls.Add(pnlLockup);

                                var modalLockup = new ModalPopupExtender();
                                modalLockup.ID = TrocaCaracter(string.Format("modalLockup{0}", campo.NOME_CAMPO));
                                modalLockup.TargetControlID = imgLookup.ID;
                                modalLockup.CancelControlID = btnFechar.ID;
                                modalLockup.PopupControlID = pnlLockup.ID;
                                modalLockup.DropShadow = true;
                                modalLockup.BackgroundCssClass = "fundo_modal";

                                pl.Controls.Add(modalLockup);

                               

                                // Required check against the blank item's empty value. It passes
                                // only after an item with a non-empty value has been added to the
                                // list and selected, which this method does not do.
                                if (campo.EDITAVEL && campo.OBRIGATORIO)
                                {
                                    var rfv = new RequiredFieldValidator();
                                    rfv.ID = string.Format("rf{0}{1}", tabela, campo.NOME_CAMPO);
                                    rfv.ControlToValidate = ddl.ID;
                                    rfv.ErrorMessage = campo.NOME_CAPTION;
                                    rfv.InitialValue = "";
                                    rfv.Text = "*OBRIGATÓRIO";
                                    rfv.ValidationGroup = grupo;
                                    rfv.CssClass = "obrigatorio";

                                    pl.Controls.Add(rfv);
                                }
                            }
                            break;

                        }

                        // The child panel is attached only after its branch completes. Panels
                        // therefore appear in campos order, and a field whose setup threw is
                        // missing from the result.
                        cb.Controls.Add(pl);
                    
                    #endregion

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop, so fields after the failing one are not built. The
                // message is shown through a new BaseMaster bound to this page, and the partly
                // filled container is still returned.
                new BaseMaster() {Page = Page}.HandlerMessage(ex.Message);
            }
            // The caller must place the returned panel in the page's control tree before its
            // controls can render or raise events.
            return cb;
            
        }          
    }
}
