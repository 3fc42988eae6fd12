/*
 * Builds the search form for a report at run time from a list of parameter definitions. The result
 * is a single Panel holding one sub-panel per parameter. Each sub-panel gets a caption and,
 * depending on the parameter's screen type, a text box, dropdown, checkbox list, radio list or
 * date range, plus AjaxControlToolkit mask, calendar and modal-popup extenders. Dropdowns and
 * checkbox lists are filled from related table values fetched with the supplied connection string.
 * Inputs whose ID is kept in campoFiltro are marked required through a validator in the caller's
 * validation group. Because the controls are dynamic, the caller must add the returned panel to
 * the page and rebuild it on every request, so that view state and posted values find the same
 * IDs.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using AjaxControlToolkit;
using Gestor.User_Controls;

namespace Gestor
{
    public partial class Base : System.Web.UI.Page
    {
        #region [ Criação dos campos de parametros para relatórios ]

        /// <summary>
        /// Control IDs follow the pattern prefix + relatorio + NOMEPARAMETRO, so the same inputs
        /// can be found again by name after a postback. For example, report "Vendas" with parameter
        /// "Cliente" gives the sub-panel "PVendasCliente" and the caption "lbPVendasCliente". An
        /// empty parameter list returns an empty panel, never null.
        /// </summary>
        public Panel MontaPainelParametros(List<Classes.ParametroRPT> parametros, string relatorio, string grupo, string connectionString)
        {
            // Outer container that the method returns; every sub-panel is appended to it in the
            // order of the parameters list.
            Panel pnl = new Panel();

            // Any exception ends the loop early. Sub-panels added before the failure stay in pnl,
            // so the caller can receive a partly built form.
            try
            {
                foreach (var item in parametros)
                {
                    // One wrapper per parameter carries the caption, the input controls and the
                    // optional validator, so each field lays out as a unit under the
                    // "CamposPesquisa" class.
                    Panel contentPainel = new Panel();
                    contentPainel.CssClass = "CamposPesquisa";
                    contentPainel.ID = string.Format("P{0}{1}", relatorio, item.NOMEPARAMETRO);
                    contentPainel.ViewStateMode = ViewStateMode.Enabled;

                    Label label = new Label();
                    label.ID = string.Format("lbP{0}{1}", relatorio, item.NOMEPARAMETRO);
                    label.Text = item.NOMEPARAMETRO;
                    label.CssClass = "descricaoPesquisa";
                    label.Visible = true;

                    contentPainel.Controls.Add(label);

                    // Stays empty for caption-only, checkbox-list and unknown screen types. The
                    // validator check at the end relies on this to skip the required mark for
                    // fields that have no single validated input.
                    string campoFiltro = "";
                    switch (item.TIPOTELA)
                    {
                        // Caption-only parameter: no input is built, so only the label appears and
                        // no validator is added.
                        case (int)Classes.Util_Relatorio.Tipo_Campo._Label:
                            break;

                        case (int)Classes.Util_Relatorio.Tipo_Campo._texto:
                            TextBox txt = new TextBox();
                            // The value is stored both as the input ID and in campoFiltro. The
                            // validator and the lookup popup later point at this same ID.
                            txt.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));

                            // Client script for the Enter key (code 13): it clicks the element
                            // whose id ends with "MainContent_btnPesquisa" and returns false to
                            // stop the browser's default form submit. Other keys pass through. The
                            // same script is attached to every date and range text box below.
                            txt.Attributes.Add("onkeypress", "if(event.which || event.keyCode){" +
                                 @"if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                            txt.CssClass = "";
                            txt.Width = item.TAMANHO;
                            
                            contentPainel.Controls.Add(txt);

                            // A MASCARA of zero or less means free text, so no mask extender is
                            // created.
                            if (item.MASCARA > 0)
                            {
                                MaskedEditExtender mask = new MaskedEditExtender();
                                mask.ID = string.Format("maskP{0}{1}", relatorio, item.NOMEPARAMETRO);
                                mask.EnableViewState = true;
                                // These defaults (no mask type, pt-BR culture, text cleared when
                                // invalid) apply to every mask kind unless the switch below
                                // overrides them.
                                mask.MaskType = MaskedEditType.None;
                                mask.CultureName = "pt-BR";
                                mask.ClearMaskOnLostFocus = false;
                                mask.ClearTextOnInvalid = true;
                                mask.TargetControlID = txt.ID;
                                mask.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                                // In these masks 9 accepts a digit and a backslash marks the next
                                // character as a fixed literal. A MASCARA value that matches no
                                // case leaves the Mask property unset, yet the extender is still
                                // added.
                                switch (item.MASCARA)
                                {
                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.CEP:
                                        mask.Mask = @"99999\-999";
                                        break;

                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.CNPJ:
                                        mask.Mask = @"99\.999\.999\/9999\-99";
                                        break;

                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.CPF:
                                        mask.Mask = @"999\.999\.999\-99";
                                        break;

                                    // Numeric money input: the currency symbol and minus sign show
                                    // on the left, and ClearMaskOnLostFocus is turned back on so
                                    // the posted text holds the number without mask literals.
                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.Decimal:
                                        mask.Mask = @"9\.999\.999.99";
                                        mask.MaskType = MaskedEditType.Number;
                                        mask.AutoComplete = false;
                                        mask.InputDirection = MaskedEditInputDirection.LeftToRight;
                                        mask.DisplayMoney = MaskedEditShowSymbol.Left;
                                        mask.AcceptNegative = MaskedEditShowSymbol.Left;
                                        mask.ClearMaskOnLostFocus = true;
                                        break;

                                    // Weight input of up to six integer and two decimal digits,
                                    // typed left to right; clipboard paste is allowed and mask
                                    // characters are removed on blur.
                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.PesoKG_Balanca:
                                        mask.Mask = @"999999.99";
                                        mask.MaskType = MaskedEditType.Number;
                                        mask.InputDirection = MaskedEditInputDirection.LeftToRight;
                                        mask.AutoComplete = false;
                                        mask.ClipboardEnabled = true;
                                        mask.ClearMaskOnLostFocus = true;
                                        break;

                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.Telefone:
                                        mask.Mask = @"(99) ??????????";
                                        break;

                                    // Integer input of up to nine digits typed right to left. The
                                    // empty prompt character keeps unfilled positions blank.
                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.Inteiro:
                                        mask.Mask = @"999999999";
                                        mask.MaskType = MaskedEditType.None;
                                        mask.InputDirection = MaskedEditInputDirection.RightToLeft;
                                        mask.AutoComplete = false;
                                        mask.PromptCharacter = "";
                                        mask.ClearMaskOnLostFocus = true;


                                        break;

                                    // Time in hours:minutes:seconds on a 24-hour clock, since
                                    // AM/PM entry is turned off.
                                    case (int)Classes.Util_Relatorio.Tipo_Mascara.Hora:
                                        mask.Mask = @"99:99:99";
                                        mask.MaskType = MaskedEditType.Time;
                                        mask.AcceptAMPM = false;
                                        break;
                                }
                                // The extender must be in the same container as the text box so
                                // that TargetControlID can resolve it.
                                contentPainel.Controls.Add(mask);
                            }
                            break;

                        // Plain text box with no mask and no Enter-key script. Its ID is still
                        // kept in campoFiltro, so it gets a validator.
                        case (int)Classes.Util_Relatorio.Tipo_Campo._grade:
                            TextBox txtGrade = new TextBox();
                            txtGrade.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            txtGrade.CssClass = "";
                            txtGrade.Width = item.TAMANHO;
                            contentPainel.Controls.Add(txtGrade);
                            break;

                        case (int)Classes.Util_Relatorio.Tipo_Campo._combo:

                            DropDownList cb = new DropDownList();
                            cb.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            cb.CssClass = "";
                            cb.Width = item.TAMANHO;
                            // An empty first item makes "nothing chosen" the starting state. Since
                            // the validator's InitialValue is "", a required combo forces a real
                            // choice.
                            cb.Items.Add("");
                            contentPainel.Controls.Add(cb);

                            // The combo is filled only when the parameter points to a related
                            // table and field (both codes above zero). Otherwise it keeps just the
                            // empty item.
                            if ((item.TABELA_REL > 0) && (item.CAMPO_REL > 0))
                            {
                                // The "USUARIOINFO" token in the filter is replaced with the
                                // current user's code. Because foreach cannot modify members of a
                                // struct iteration variable, ParametroRPT is a reference type, so
                                // the rewritten filter stays on the caller's object. A second call
                                // finds no token left to replace.
                                if (!string.IsNullOrEmpty(item.FILTRO_RELACAO))
                                    item.FILTRO_RELACAO = item.FILTRO_RELACAO.Replace("USUARIOINFO", USUARIOINFO.COD.ToString());

                                List<Classes.valores_relacionamento> Relacionamentos = new Classes.valores_relacionamento().Get_Relacionamentos(item.TABELA_REL, item.CAMPO_REL, item.FILTRO_RELACAO, connectionString);

                                // With 100 or more related rows the combo stays empty and a search
                                // popup is built instead. With fewer than 100 the rows are loaded
                                // straight into the combo.
                                if (Relacionamentos.Count >= 100)
                                {
                                    // Magnifier button that opens the lookup popup. Its ID and the
                                    // IDs of the popup parts carry only the parameter name, not
                                    // the report, so within one naming container they stay
                                    // distinct only while parameter names differ.
                                    ImageButton btnLockup = new ImageButton();
                                    btnLockup.ID = TrocaCaracter(string.Format("btnLockup{0}", item.NOMEPARAMETRO));
                                    btnLockup.ImageUrl = @"~/imagens/lupa.png";
                                    btnLockup.Width = 15;
                                    btnLockup.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                    btnLockup.ImageAlign = ImageAlign.AbsMiddle;
                                    contentPainel.Controls.Add(btnLockup);

                                    Panel pnlLockup = new Panel();
                                    pnlLockup.ID = TrocaCaracter(string.Format("pnlLockup{0}", item.NOMEPARAMETRO));
                                    pnlLockup.CssClass = "content_detalhe";

                                    // LoadControl is required for a user control loaded from its
                                    // .ascx file, so that its markup is parsed. A plain
                                    // constructor would not do that. The control receives the
                                    // combo's ID through CAMPOLOCKUP, along with the table, field,
                                    // filter and connection it needs to query on its own.
                                    Lockup ucLookup = (Lockup)LoadControl(@"~/User_Controls/Lockup.ascx");
                                    ucLookup.ID = TrocaCaracter(string.Format("lk{0}{1}", relatorio, item.NOMEPARAMETRO));
                                    ucLookup.CONNECTIONSTRING = connectionString;
                                    ucLookup.CAMPOLOCKUP = campoFiltro;
                                    ucLookup.PAINELCONTENT = "pnlContent";
                                    ucLookup.NOMECAMPO = TrocaCaracter(item.NOMEPARAMETRO);
                                    ucLookup.TABELAREL = item.TABELA_REL;
                                    ucLookup.CAMPOREL = item.CAMPO_REL;
                                    // Extra database call to get the related table's name. It runs
                                    // once per lookup-backed parameter while the panel is built.
                                    ucLookup.NOMETABELA = new Classes.tabela().Get_tabelaByCod(item.TABELA_REL, connectionString).NOME;
                                    ucLookup.FILTRODADOS = item.FILTRO_RELACAO;
                                    ucLookup.TITULO = item.NOMEPARAMETRO;

                                    pnlLockup.Controls.Add(ucLookup);

                                    Panel pnlFecharLook = new Panel();
                                    pnlFecharLook.ID = TrocaCaracter(String.Format("pnlFechar{0}", item.NOMEPARAMETRO));
                                    pnlFecharLook.Style.Add(HtmlTextWriterStyle.TextAlign, "Center");

                                    // This button is registered below as the modal's
                                    // CancelControlID, so clicking it closes the popup on the
                                    // client.
                                    Button btnFecharLook = new Button();
                                    btnFecharLook.ID = TrocaCaracter(string.Format("btnFechar{0}", item.NOMEPARAMETRO));
                                    btnFecharLook.Text = "Cancelar";
                                    btnFecharLook.CssClass = "btn btn-primary";
                                    pnlFecharLook.Controls.Add(btnFecharLook);

                                    pnlLockup.Controls.Add(pnlFecharLook);
                                    contentPainel.Controls.Add(pnlLockup);

                                    // Ties the parts together: clicking btnLockup
                                    // (TargetControlID) shows pnlLockup (PopupControlID) over a
                                    // "fundo_modal" background, and btnFecharLook closes it. These
                                    // IDs must match the controls added above.
                                    AjaxControlToolkit.ModalPopupExtender modalLockup = new ModalPopupExtender();
                                    modalLockup.ID = TrocaCaracter(String.Format("modalLockup{0}", item.NOMEPARAMETRO));
                                    modalLockup.TargetControlID = btnLockup.ID;
                                    modalLockup.CancelControlID = btnFecharLook.ID;
                                    modalLockup.PopupControlID = pnlLockup.ID;
                                    modalLockup.DropShadow = true;
                                    modalLockup.BackgroundCssClass = "fundo_modal";
                                    contentPainel.Controls.Add(modalLockup);
                                }
                                else
                                {
                                    // Each related row becomes an item with its TEXTO shown and
                                    // its VALOR posted as a string.
                                    foreach (var i in Relacionamentos)
                                        cb.Items.Add(new ListItem(i.TEXTO, i.VALOR.ToString()));
                                }
                            }
                            break;

                        case (int)Classes.Util_Relatorio.Tipo_Campo._check:

                            CheckBoxList chkCB = new CheckBoxList();
                            // The ID is not copied into campoFiltro, so a checkbox list never gets
                            // a required validator, even when marked as required.
                            chkCB.ID = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            chkCB.CssClass = "";
                            chkCB.Width = item.TAMANHO;

                            contentPainel.Controls.Add(chkCB);

                            if ((item.TABELA_REL > 0) && (item.CAMPO_REL > 0))
                            {
                                if (!string.IsNullOrEmpty(item.FILTRO_RELACAO))
                                    item.FILTRO_RELACAO = item.FILTRO_RELACAO.Replace("USUARIOINFO", USUARIOINFO.COD.ToString());

                                List<Classes.valores_relacionamento> Relacionamentos = new Classes.valores_relacionamento().Get_Relacionamentos(item.TABELA_REL, item.CAMPO_REL, item.FILTRO_RELACAO, connectionString);

                                //Calcula a quantidade de colunas que deverão aparecer na tabela
                                chkCB.RepeatColumns = (int)Math.Ceiling((double)Relacionamentos.Count / 10);
                                // nowrap keeps each checkbox and its text on one line while the
                                // items spread across columns.
                                chkCB.Style.Add("white-space", "nowrap");

                                foreach (var par in Relacionamentos)
                                    chkCB.Items.Add(new ListItem(par.TEXTO, par.VALOR.ToString()));

                            }
                            break;

                        // Three fixed choices whose values are the numbers of the Tipo_Radio
                        // members. "Ambos" (both) is preselected, so this field always posts a
                        // value and its validator is always met. AutoPostBack off means a change
                        // does not reload the page.
                        case (int)Classes.Util_Relatorio.Tipo_Campo._radioSimNao:
                            RadioButtonList rdb = new RadioButtonList();
                            rdb.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            rdb.CssClass = "";
                            rdb.Items.Add(new ListItem("Sim", ((int)Classes.Util_Relatorio.Tipo_Radio.Sim).ToString()));
                            rdb.Items.Add(new ListItem("Não", ((int)Classes.Util_Relatorio.Tipo_Radio.Não).ToString()));
                            rdb.Items.Add(new ListItem("Ambos", ((int)Classes.Util_Relatorio.Tipo_Radio.Ambos).ToString()));
                            rdb.RepeatDirection = RepeatDirection.Horizontal;
                            rdb.SelectedValue = ((int)Classes.Util_Relatorio.Tipo_Radio.Ambos).ToString();
                            rdb.EnableViewState = true;
                            rdb.AutoPostBack = false;
                            contentPainel.Controls.Add(rdb);
                            break;

                        case (int)Classes.Util_Relatorio.Tipo_Campo._radioTipoPessoa:
                            RadioButtonList rdbTipoPessoa = new RadioButtonList();
                            rdbTipoPessoa.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            rdbTipoPessoa.Text = item.NOMEPARAMETRO;
                            rdbTipoPessoa.CssClass = "";
                            rdbTipoPessoa.Width = item.TAMANHO;
                            rdbTipoPessoa.RepeatDirection = RepeatDirection.Horizontal;
                            // Items come from the tipo_pessoa enum: the text is each member's
                            // description and the value is its number, converted through Int16.
                            foreach (string enumr in Enum.GetNames(typeof(Classes.tipo_pessoa)))
                            {
                                var value = Convert.ToInt16(Enum.Parse(typeof(Classes.tipo_pessoa), enumr));
                                var description = Classes.Enum<Classes.tipo_pessoa>.Description((Classes.tipo_pessoa)Enum.Parse(typeof(Classes.tipo_pessoa), enumr));
                                rdbTipoPessoa.Items.Add(new ListItem(description, value.ToString()));
                            }
                            // Unlike the yes/no list, a change here posts the page back at once.
                            // The postback handler lives elsewhere.
                            rdbTipoPessoa.AutoPostBack = true;
                            rdbTipoPessoa.EnableViewState = true;
                            contentPainel.Controls.Add(rdbTipoPessoa);
                            rdbTipoPessoa.SelectedIndex = (int)Classes.Util_Relatorio.Tipo_Pessoa.Todos;
                            break;

                        case (int)Classes.Util_Relatorio.Tipo_Campo._radioSexo:
                            RadioButtonList rdbSexo = new RadioButtonList();
                            rdbSexo.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            rdbSexo.Text = item.NOMEPARAMETRO;
                            rdbSexo.CssClass = "";
                            rdbSexo.Width = item.TAMANHO;
                            rdbSexo.RepeatDirection = RepeatDirection.Horizontal;
                            // Filled from the sexo enum the same way as the person-type list, but
                            // with no default selection and no automatic postback.
                            foreach (string enumr in Enum.GetNames(typeof(Classes.sexo)))
                            {
                                var value = Convert.ToInt16(Enum.Parse(typeof(Classes.sexo), enumr));
                                var description = Classes.Enum<Classes.sexo>.Description((Classes.sexo)Enum.Parse(typeof(Classes.sexo), enumr));
                                rdbSexo.Items.Add(new ListItem(description, value.ToString()));
                            }
                            contentPainel.Controls.Add(rdbSexo);
                            break;
                        // Date range: a start date box with a calendar and date mask, an "Até"
                        // (to) label, then an end date box with its own calendar and mask. Only
                        // the start box's ID goes into campoFiltro, so only the start date is
                        // required.
                        case (int)Classes.Util_Relatorio.Tipo_Campo._periodo:

                            TextBox txtPeriodo = new TextBox();
                            txtPeriodo.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            txtPeriodo.Attributes.Add("onkeypress", "if(event.which || event.keyCode){" +
                                   @"if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                            txtPeriodo.CssClass = "";
                            txtPeriodo.Width = item.TAMANHO;
                           
                            contentPainel.Controls.Add(txtPeriodo);

                            CalendarExtender cePeriodo = new CalendarExtender();
                            // The calendar and mask IDs are formatted directly, without
                            // TrocaCaracter, unlike the text box they point to.
                            cePeriodo.ID = string.Format("ceP{0}{1}", relatorio, item.NOMEPARAMETRO);
                            // Using the text box as PopupButtonID opens the calendar when the box
                            // itself is clicked. ClearTime drops the time part of the chosen date.
                            cePeriodo.PopupButtonID = txtPeriodo.ID;
                            cePeriodo.TargetControlID = txtPeriodo.ID;
                            cePeriodo.ClearTime = true;
                            cePeriodo.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                            contentPainel.Controls.Add(cePeriodo);

                            MaskedEditExtender maskP = new MaskedEditExtender();
                            maskP.ID = string.Format("maskP{0}{1}", relatorio, item.NOMEPARAMETRO);
                            maskP.EnableViewState = true;
                            // Day/month/year with digits only. MaskType Date makes the extender
                            // check the entry as a date.
                            maskP.Mask = @"99/99/9999";
                            maskP.MaskType = MaskedEditType.Date;
                            maskP.TargetControlID = txtPeriodo.ID;

                            maskP.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                            contentPainel.Controls.Add(maskP);

                            Label lblAte = new Label();
                            lblAte.Text = "Até";
                            lblAte.CssClass = "valorPesquisa";
                            lblAte.Visible = true;

                            contentPainel.Controls.Add(lblAte);

                            TextBox txtPeriodoF = new TextBox();
                            // The end box ID uses the "txtPF" prefix and is not passed through
                            // TrocaCaracter. Code that reads the end date back must build the same
                            // raw string.
                            txtPeriodoF.ID = string.Format("txtPF{0}{1}", relatorio, item.NOMEPARAMETRO);
                            txtPeriodoF.Attributes.Add("onkeypress", "if(event.which || event.keyCode){" +
                                 @"if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                            txtPeriodoF.CssClass = "";
                            txtPeriodoF.Width = item.TAMANHO;
                            contentPainel.Controls.Add(txtPeriodoF);

                            CalendarExtender cePeriodoF = new CalendarExtender();
                            cePeriodoF.ID = string.Format("cePF{0}{1}", relatorio, item.NOMEPARAMETRO);
                            cePeriodoF.PopupButtonID = txtPeriodoF.ID;
                            cePeriodoF.TargetControlID = txtPeriodoF.ID;
                            cePeriodoF.ClearTime = true;
                            cePeriodoF.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                            contentPainel.Controls.Add(cePeriodoF);

                            MaskedEditExtender maskPF = new MaskedEditExtender();
                            maskPF.ID = string.Format("MaskPF{0}{1}", relatorio, item.NOMEPARAMETRO);
                            maskPF.EnableViewState = true;
                            maskPF.Mask = @"99/99/9999";
                            maskPF.MaskType = MaskedEditType.Date;
                            maskPF.TargetControlID = txtPeriodoF.ID;

                            maskPF.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                            contentPainel.Controls.Add(maskPF);
                            break;

                        // Builds the same two-box range as the period type. The one difference is
                        // that the start calendar's ID goes through TrocaCaracter. The end box
                        // keeps the same "txtPF" naming.
                        case (int)Classes.Util_Relatorio.Tipo_Campo._data:

                            TextBox txtData = new TextBox();
                            txtData.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            txtData.Attributes.Add("onkeypress", "if(event.which || event.keyCode){" +
                                   @"if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                            txtData.CssClass = "";
                            txtData.Width = item.TAMANHO;
                            contentPainel.Controls.Add(txtData);

                            CalendarExtender ceData = new CalendarExtender();
                            ceData.ID = TrocaCaracter(string.Format("ceP{0}{1}", relatorio, item.NOMEPARAMETRO));

                            ceData.PopupButtonID = txtData.ID;
                            ceData.TargetControlID = txtData.ID;
                            ceData.ClearTime = true;
                            ceData.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;
                            contentPainel.Controls.Add(ceData);

                            MaskedEditExtender maskData = new MaskedEditExtender();
                            maskData.ID = string.Format("maskP{0}{1}", relatorio, item.NOMEPARAMETRO);
                            maskData.EnableViewState = true;
                            maskData.Mask = @"99/99/9999";
                            maskData.MaskType = MaskedEditType.Date;
                            maskData.TargetControlID = txtData.ID;

                            maskData.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                            contentPainel.Controls.Add(maskData);

                            Label lblAteData = new Label();
                            lblAteData.Text = "Até";
                            lblAteData.CssClass = "valorPesquisa";
                            lblAteData.Visible = true;

                            contentPainel.Controls.Add(lblAteData);

                            TextBox txtDataF = new TextBox();
                            txtDataF.ID = string.Format("txtPF{0}{1}", relatorio, item.NOMEPARAMETRO);
                            txtDataF.Attributes.Add("onkeypress", "if(event.which || event.keyCode){" +
                                 @"if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                            txtDataF.CssClass = "";
                            txtDataF.Width = item.TAMANHO;
                            contentPainel.Controls.Add(txtDataF);

                            CalendarExtender ceDataF = new CalendarExtender();
                            ceDataF.ID = string.Format("cePF{0}{1}", relatorio, item.NOMEPARAMETRO);
                            ceDataF.PopupButtonID = txtDataF.ID;
                            ceDataF.TargetControlID = txtDataF.ID;
                            ceDataF.ClearTime = true;
                            ceDataF.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                            contentPainel.Controls.Add(ceDataF);

                            MaskedEditExtender maskDataF = new MaskedEditExtender();
                            maskDataF.ID = string.Format("MaskPF{0}{1}", relatorio, item.NOMEPARAMETRO);
                            maskDataF.EnableViewState = true;
                            maskDataF.Mask = @"99/99/9999";
                            maskDataF.MaskType = MaskedEditType.Date;
                            maskDataF.TargetControlID = txtDataF.ID;

                            maskDataF.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                            contentPainel.Controls.Add(maskDataF);
                            break;

                        // Combo that always gets the lookup popup, however many related rows
                        // exist. It never loads any rows itself, so it holds only the empty item
                        // until something else fills it.
                        case (int)Classes.Util_Relatorio.Tipo_Campo._comboComLockup:

                            DropDownList cbLockup = new DropDownList();
                            cbLockup.ID = campoFiltro = TrocaCaracter(string.Format("{0}{1}", relatorio, item.NOMEPARAMETRO));
                            cbLockup.CssClass = "";
                            cbLockup.Width = item.TAMANHO;
                            cbLockup.Items.Add("");
                            contentPainel.Controls.Add(cbLockup);

                            ImageButton btnLockupC = new ImageButton();
                            btnLockupC.ID = TrocaCaracter(string.Format("btnLockup{0}", item.NOMEPARAMETRO));
                            btnLockupC.ImageUrl = @"~/imagens/lupa.png";
                            btnLockupC.Width = 15;
                            btnLockupC.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                            btnLockupC.ImageAlign = ImageAlign.AbsMiddle;
                            contentPainel.Controls.Add(btnLockupC);

                            Panel pnlLockupC = new Panel();
                            pnlLockupC.ID = TrocaCaracter(string.Format("pnlLockup{0}", item.NOMEPARAMETRO));
                            pnlLockupC.CssClass = "content_detalhe";

                            Lockup ucLookupC = (Lockup)LoadControl(@"~/User_Controls/Lockup.ascx");
                            ucLookupC.ID = TrocaCaracter(string.Format("lk{0}{1}", relatorio, item.NOMEPARAMETRO));
                            ucLookupC.CONNECTIONSTRING = connectionString;
                            ucLookupC.CAMPOLOCKUP = campoFiltro;
                            ucLookupC.PAINELCONTENT = "pnlContent";
                            ucLookupC.NOMECAMPO = TrocaCaracter(item.NOMEPARAMETRO);
                            ucLookupC.TABELAREL = item.TABELA_REL;
                            ucLookupC.CAMPOREL = item.CAMPO_REL;
                            // The related table name is read even when TABELA_REL is zero or less,
                            // because this branch does not check the relation codes the way the
                            // plain combo does.
                            ucLookupC.NOMETABELA = new Classes.tabela().Get_tabelaByCod(item.TABELA_REL, connectionString).NOME;
                            ucLookupC.FILTRODADOS = item.FILTRO_RELACAO;
                            ucLookupC.TITULO = item.NOMEPARAMETRO;

                            pnlLockupC.Controls.Add(ucLookupC);

                            Panel pnlFecharLookC = new Panel();
                            pnlFecharLookC.ID = TrocaCaracter(String.Format("pnlFechar{0}", item.NOMEPARAMETRO));
                            pnlFecharLookC.Style.Add(HtmlTextWriterStyle.TextAlign, "Center");

                            Button btnFecharLookC = new Button();
                            btnFecharLookC.ID = TrocaCaracter(string.Format("btnFechar{0}", item.NOMEPARAMETRO));
                            btnFecharLookC.Text = "Cancelar";
                            btnFecharLookC.CssClass = "btn btn-primary";
                            pnlFecharLookC.Controls.Add(btnFecharLookC);

                            pnlLockupC.Controls.Add(pnlFecharLookC);
                            contentPainel.Controls.Add(pnlLockupC);

                            // Same open/close wiring as the lookup in the plain combo branch: the
                            // magnifier opens pnlLockupC and the Cancelar button closes it.
                            AjaxControlToolkit.ModalPopupExtender modalLockupC = new ModalPopupExtender();
                            modalLockupC.ID = TrocaCaracter(String.Format("modalLockup{0}", item.NOMEPARAMETRO));
                            modalLockupC.TargetControlID = btnLockupC.ID;
                            modalLockupC.CancelControlID = btnFecharLookC.ID;
                            modalLockupC.PopupControlID = pnlLockupC.ID;
                            modalLockupC.DropShadow = true;
                            modalLockupC.BackgroundCssClass = "fundo_modal";
                            contentPainel.Controls.Add(modalLockupC);
                            break;
                    }

                    // The validator is built for every parameter but added only when campoFiltro
                    // holds an input ID. ErrorMessage carries the parameter name for a summary,
                    // and Text "*" marks the field inline. Only buttons in the same
                    // ValidationGroup (grupo) trigger the check.
                    RequiredFieldValidator rfv = new RequiredFieldValidator();
                    rfv.ID = TrocaCaracter(String.Format("rf{0}{1}", relatorio, item.NOMEPARAMETRO));
                    rfv.ControlToValidate = campoFiltro;
                    rfv.ErrorMessage = item.NOMEPARAMETRO;
                    rfv.InitialValue = "";
                    rfv.Text = "*";
                    rfv.ValidationGroup = grupo;
                    rfv.CssClass = "obrigatorio";

                    // Without this check a validator with an empty ControlToValidate would be
                    // added, which ASP.NET rejects when the page is rendered.
                    if (campoFiltro != "")
                        contentPainel.Controls.Add(rfv);

                    // Appended only after all of its children are in place. A parameter whose
                    // build throws never reaches this line.
                    pnl.Controls.Add(contentPainel);

                }

            }
            catch (Exception ex)
            {
                // The error message is passed to BaseMaster.HandlerMessage, attached to this page,
                // instead of being rethrown, so the caller still gets the panel built up to the
                // failure.
                BaseMaster bt = new BaseMaster() { Page = this.Page };
                bt.HandlerMessage(ex.Message);
            }
            return pnl;
        }

        #endregion
    }
}
