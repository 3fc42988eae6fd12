/*
 * Builds the dynamic search form for a Base page from a list of field descriptions, turning each
 * searchable field into a small wrapper panel with a caption and type-specific inputs. The single
 * method walks the list once and switches on TIPO_CAMPO to choose text boxes, drop-downs, check
 * box lists, radio lists or two-box ranges, attaching toolkit extenders for masks, calendars and
 * modal lookups. Relation-backed lists are filled through
 * valores_relacionamento.Get_Relacionamentos with the caller's connection string, and enum-backed
 * lists are filled by reading enum names and values. Control IDs follow fixed
 * prefix-plus-table-plus-field patterns that client script, the lookup control and change handlers
 * refer to, so every request must rebuild the same controls with the same IDs before their posted
 * values are read.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Xml.Serialization;
using AjaxControlToolkit;
namespace Gestor
{
    public partial class Base : System.Web.UI.Page
    {
        /// <summary>
        /// Builds one search panel per field with PESQUISAVEL set, in the order of the list, and
        /// returns the container. Control IDs are built from the table name plus NOME_CAMPO, so two
        /// searchable fields with the same NOME_CAMPO in one call give duplicate IDs within the
        /// page. On any exception the message is shown and the container is returned with whatever
        /// was added before the failure, so a partial panel is a possible result.
        /// </summary>
        public Panel MontaPainelPesquisa(List<Classes.campo_tela> campos, string tabela, string grupo, string connectionString)
        {
            // The container is created before the try block so the catch can hand back this same
            // object, holding every wrapper panel added before an exception occurred.
            Panel pnlCamposTabela = new Panel();

            // One try block wraps the whole loop, so an exception from any single field, such as a
            // failed relation query, ends the build for every later field instead of skipping only
            // that one.
            try
            {
                // An empty list gives an empty container. A null list makes the foreach throw,
                // which the catch reports, and the still-empty container is returned.
                foreach (var item in campos)
                {
                    // Fields with PESQUISAVEL false get no wrapper and no controls at all, so they
                    // are absent from the page rather than hidden.
                    if (item.PESQUISAVEL)
                    {
                        Classes.campo_tela campo = item;
                        // Each searchable field gets its own wrapper. The caption label goes in
                        // first and the inputs after it, so inside the wrapper the render order is
                        // caption, inputs, then any extenders added after them.
                        Panel pnlCamposPesquisa = new Panel();

                        // Date ranges and interval fields hold two inputs, so they use the
                        // full-width style.
                        if ((campo.TIPO_CAMPO == ((Int32)Gestor.Classes.tipo_campo.DATA)) || (campo.TIPO_CAMPO == ((Int32)Gestor.Classes.tipo_campo.INTERVALO_INTEIRO)))
                        {
                            pnlCamposPesquisa.CssClass = "CamposPesquisaFull";

                        }
                        else
                        {
                            pnlCamposPesquisa.CssClass = "CamposPesquisa";
                        }

                        // Panel and label IDs combine table and field names so several tables can
                        // share one page. They must stay stable between requests so ViewState and
                        // postback values map back to the same controls.
                        pnlCamposPesquisa.ID = "P" + tabela + campo.NOME_CAMPO;
                        // Setting ViewStateMode to Enabled lets the wrapper and its children keep
                        // view state even under a parent whose ViewStateMode is Disabled.
                        pnlCamposPesquisa.ViewStateMode = ViewStateMode.Enabled;

                        Label lblPesquisa = new Label();
                        // The label shares the table-plus-field suffix of the wrapper and differs
                        // only in its lbP prefix; NOME_CAPTION becomes its visible text.
                        lblPesquisa.ID = "lbP" + tabela + campo.NOME_CAMPO;
                        lblPesquisa.Text = campo.NOME_CAPTION;
                        lblPesquisa.CssClass = "descricaoPesquisa";
                        lblPesquisa.Visible = true;

                        // The label is the first child of the wrapper, which keeps the caption
                        // ahead of whatever input the switch below adds.
                        pnlCamposPesquisa.Controls.Add(lblPesquisa);

                        // Each case builds one field type's inputs. The prefix on each ID (txtP,
                        // ddlP, chklP, chkP, rblP, and txtPI with txtPF for ranges) tells which
                        // kind of control it is and, for ranges, which bound.
                        switch (campo.TIPO_CAMPO)
                        {
                            // TITULO fields get no input control, so the wrapper shows the caption
                            // by itself.
                            case (Int32)Gestor.Classes.tipo_campo.TITULO:
                                break;

                            case (Int32)Gestor.Classes.tipo_campo.TEXTO:

                                // TEXTO produces one free-text box, optionally paired below with a
                                // mask extender chosen by MASCARA.
                                TextBox txtPesquisa = new TextBox();
                                // The txtP prefix is shared with ENUM fields, so a TEXTO field and
                                // an ENUM field with the same table and field name would produce
                                // the same ID.
                                txtPesquisa.ID = "txtP" + tabela + campo.NOME_CAMPO;
                                // On Enter the keypress handler clicks the page's search button
                                // (the element whose client ID ends in MainContent_btnPesquisa)
                                // and cancels the keystroke, so the form is not submitted another way.
                                txtPesquisa.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                                txtPesquisa.CssClass = "";
                                txtPesquisa.Width = campo.TAMANHO_CAMPO;
                                pnlCamposPesquisa.Controls.Add(txtPesquisa);

                                // Any mask value above TEXTO gets a MaskedEditExtender. Values
                                // without a case below keep the MaskType None extender with no
                                // Mask set.
                                if (campo.MASCARA > ((Int32)Gestor.Classes.Mascara.TEXTO))
                                {
                                    // The extender is created only when a mask applies. The
                                    // settings made right after this are common to every mask, and
                                    // each case below then overrides what it needs.
                                    MaskedEditExtender maskPesquisa = new MaskedEditExtender();

                                    maskPesquisa.ID = "maskP" + tabela + campo.NOME_CAMPO;
                                    // Both EnableViewState and ViewStateMode are set on the
                                    // extender so its configured properties are kept across
                                    // postbacks.
                                    maskPesquisa.EnableViewState = true;
                                    maskPesquisa.MaskType = (AjaxControlToolkit.MaskedEditType.None);
                                    // CultureName is fixed to pt-BR for every text mask, so
                                    // separators and symbols here do not follow the page culture,
                                    // unlike the DATA extenders further down, which leave
                                    // CultureName unset.
                                    maskPesquisa.CultureName = "pt-BR";
                                    // With ClearMaskOnLostFocus false, literal mask characters
                                    // such as dots, slashes and hyphens stay in the text after
                                    // blur and are posted along with the digits.
                                    // ClearTextOnInvalid empties the box when the entry does not
                                    // fit the mask.
                                    maskPesquisa.ClearMaskOnLostFocus = false;
                                    maskPesquisa.ClearTextOnInvalid = true;
                                    // TargetControlID is the text box's server ID. The extender is
                                    // added to the same wrapper, so both sit in one naming
                                    // container and the ID resolves.
                                    maskPesquisa.TargetControlID = txtPesquisa.ID;
                                    maskPesquisa.ViewStateMode = ViewStateMode.Enabled;

                                    // A backslash in a mask, written as a doubled backslash in the
                                    // C# literal, makes the next character a fixed literal instead
                                    // of an input position, and each 9 is a digit slot.
                                    switch (campo.MASCARA)
                                    {
                                        case (Int32)Gestor.Classes.Mascara.CEP:
                                            // Five digits, a literal hyphen, then three digits,
                                            // eight digits in total.
                                            maskPesquisa.Mask = "99999\\-999";
                                            break;
                                        case (Int32)Gestor.Classes.Mascara.CNPJ:
                                            // Two, three and three digits separated by literal
                                            // dots, a literal slash, four digits, a literal hyphen
                                            // and two digits, fourteen digits in total.
                                            maskPesquisa.Mask = "99\\.999\\.999\\/9999\\-99";
                                            break;
                                        case (Int32)Gestor.Classes.Mascara.CPF:
                                            // Three groups of three digits separated by literal
                                            // dots, then a literal hyphen and two digits, eleven
                                            // digits in total.
                                            maskPesquisa.Mask = "999\\.999\\.999\\-99";
                                            break;
                                        case (Int32)Gestor.Classes.Mascara.DECIMAL:
                                            // Number type with LeftToRight input. The money symbol
                                            // and the minus sign are shown on the left, and the
                                            // mask is removed on blur so the posted value is
                                            // plain.
                                            maskPesquisa.Mask = "9\\.999\\.999.99";
                                            maskPesquisa.MaskType = (AjaxControlToolkit.MaskedEditType.Number);
                                            maskPesquisa.AutoComplete = false;
                                            maskPesquisa.InputDirection = (AjaxControlToolkit.MaskedEditInputDirection.LeftToRight);
                                            maskPesquisa.DisplayMoney = (AjaxControlToolkit.MaskedEditShowSymbol.Left);
                                            maskPesquisa.AcceptNegative = (AjaxControlToolkit.MaskedEditShowSymbol.Left);
                                            maskPesquisa.ClearMaskOnLostFocus = true;
                                            break;
                                        case (Int32)Gestor.Classes.Mascara.PRODUTO:
                                            // Six digits before an unescaped dot and two after it.
                                            // In a Number mask the unescaped dot marks the decimal
                                            // position, and ClipboardEnabled lets a value be
                                            // pasted into the box.
                                            maskPesquisa.Mask = "999999.99";
                                            maskPesquisa.MaskType = (AjaxControlToolkit.MaskedEditType.Number);
                                            maskPesquisa.InputDirection = (AjaxControlToolkit.MaskedEditInputDirection.LeftToRight);
                                            maskPesquisa.AutoComplete = false;                                                
                                            maskPesquisa.ClipboardEnabled = true;
                                            maskPesquisa.ClearMaskOnLostFocus = true;
                                            break;
                                        case (Int32)Gestor.Classes.Mascara.TELEFONE:
                                            // "?" positions accept any character, so the part
                                            // after the area code can take 8 to 10 free
                                            // characters.
                                            maskPesquisa.Mask = "(99) ??????????";
                                            break;
                                        case (Int32)Gestor.Classes.Mascara.INTEIRO:
                                            // RightToLeft with an empty prompt makes digits fill
                                            // from the right with no placeholder characters, up to
                                            // 9 digits.
                                            maskPesquisa.Mask = "999999999";
                                            // MaskType stays None, so the nine positions are plain
                                            // digit slots rather than a number with thousands or
                                            // decimal separators.
                                            maskPesquisa.MaskType = (AjaxControlToolkit.MaskedEditType.None);
                                            maskPesquisa.InputDirection = (AjaxControlToolkit.MaskedEditInputDirection.RightToLeft);
                                            maskPesquisa.AutoComplete = false;
                                            maskPesquisa.PromptCharacter = "";
                                            maskPesquisa.ClearMaskOnLostFocus = true;
                                            break;
                                        case (Int32)Gestor.Classes.Mascara.HORA:
                                            // Hours, minutes and seconds as two-digit groups
                                            // separated by colons, typed as Time. AcceptAMPM false
                                            // keeps entry on a 24-hour clock with no AM or PM
                                            // marker.
                                            maskPesquisa.Mask = "99:99:99";
                                            maskPesquisa.MaskType = (AjaxControlToolkit.MaskedEditType.Time);
                                            maskPesquisa.AcceptAMPM = false;
                                            break;
                                        default:
                                            break;
                                    }

                                    // The extender is added after the text box it targets, and
                                    // only on the path where MASCARA is above TEXTO.
                                    pnlCamposPesquisa.Controls.Add(maskPesquisa);
                                }

                                break;

                            case (Int32)Gestor.Classes.tipo_campo.ENUM:
                                // ENUM fields get a bare text box with the txtP prefix, no
                                // Enter-key handler and no mask, so pressing Enter here does not
                                // click the search button through script.
                                TextBox txtEnum = new TextBox();
                                txtEnum.ID = "txtP" + tabela + campo.NOME_CAMPO;
                                txtEnum.CssClass = "";
                                txtEnum.Width = campo.TAMANHO_CAMPO;
                                pnlCamposPesquisa.Controls.Add(txtEnum);
                                break;

                            case (Int32)Gestor.Classes.tipo_campo.LISTA:
                                // LISTA fields render as a drop-down whose items come from a
                                // relation query, from an enum chosen by ID_ENUM, or from neither,
                                // in which case the blank item is the only entry.
                                DropDownList ddlPesquisa = new DropDownList();
                                ddlPesquisa.ID = "ddlP" + tabela + campo.NOME_CAMPO;
                                ddlPesquisa.CssClass = "";
                                ddlPesquisa.Width = campo.TAMANHO_CAMPO;

                                // String.Equals here is an ordinal, case-sensitive comparison, so
                                // the postback wiring applies only to a NOME_CAMPO spelled exactly
                                // TABELA_REL.
                                if (campo.NOME_CAMPO.Equals("TABELA_REL"))
                                {
                                    // Only the field named TABELA_REL posts back on change, so
                                    // dependent controls can be rebuilt from the new selection.
                                    ddlPesquisa.SelectedIndexChanged += new System.EventHandler(ddl_SelectedIndexChanged);
                                    ddlPesquisa.EnableViewState = true;
                                    ddlPesquisa.AutoPostBack = true;
                                }
                                // The leading blank item lets the user leave this filter unset.
                                // Every list item added later comes after it, so index 0 is always
                                // the blank.
                                ddlPesquisa.Items.Add("");
                                pnlCamposPesquisa.Controls.Add(ddlPesquisa);

                                // Both TABELA_REL and CAMPO_REL must be positive for the relation
                                // path. When they are, ID_ENUM is not consulted even if it is also
                                // set, because the enum branch is an else.
                                if ((campo.TABELA_REL > 0) && (campo.CAMPO_REL > 0))
                                {
                                    // The token is replaced only when a filter exists. A null or
                                    // empty filter is passed unchanged to the query below.
                                    if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO))
                                    {
                                        // The literal token USUARIOINFO in the relation filter is
                                        // replaced by the current user's code before querying. The
                                        // change is written back into the campo_tela object from
                                        // the caller's list, so later uses of that object see the
                                        // substituted filter.
                                        campo.FILTRO_RELACAO = campo.FILTRO_RELACAO.Replace("USUARIOINFO", USUARIOINFO.COD.ToString());
                                    }

                                    // One query runs per relation field each time the panel is
                                    // built, using the filter after substitution. Its row count
                                    // decides below between inline items and the modal lookup.
                                    List<Classes.valores_relacionamento> lista_relacionamento_lista = new Classes.valores_relacionamento().Get_Relacionamentos(campo.TABELA_REL, campo.CAMPO_REL, campo.FILTRO_RELACAO, connectionString);

                                    // Below 100 related rows the values go straight into the
                                    // drop-down. At 100 or more the drop-down stays with only its
                                    // blank item, and a magnifier button opens a modal lookup that
                                    // fills the drop-down through CAMPOLOCKUP.
                                    if (lista_relacionamento_lista.Count < 100)
                                    {
                                        // Items keep the order returned by Get_Relacionamentos,
                                        // with TEXTO as the shown text and VALOR, turned to a
                                        // string, as the posted value. For example, 99 rows are
                                        // listed here after the blank item, while 100 rows take
                                        // the lookup path instead.
                                        foreach (Classes.valores_relacionamento itemLista in lista_relacionamento_lista)
                                        {
                                            ddlPesquisa.Items.Add(new ListItem(itemLista.TEXTO, itemLista.VALOR.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        // The magnifier button is registered below as the
                                        // TargetControlID of the ModalPopupExtender, which ties
                                        // the popup to clicks on it.
                                        ImageButton btnLockup = new ImageButton();
                                        // These IDs go through TrocaCaracter, unlike the other IDs
                                        // here. The ModalPopupExtender below refers to these same
                                        // transformed IDs, so both sides must use the same
                                        // transformation.
                                        btnLockup.ID = TrocaCaracter("btnLockupP" + campo.NOME_CAMPO);
                                        btnLockup.ImageUrl = "~/imagens/lupa.png";
                                        btnLockup.Width = 15;
                                        // The button is given a 5-pixel left margin to separate it
                                        // from the drop-down, a width of 15, and middle alignment
                                        // with the neighbouring control.
                                        btnLockup.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                        btnLockup.ImageAlign = System.Web.UI.WebControls.ImageAlign.AbsMiddle;
                                        pnlCamposPesquisa.Controls.Add(btnLockup);

                                        Panel pnlLockup = new Panel();
                                        // The popup panel wraps the lookup control and the cancel
                                        // row. The content_detalhe class styles it, while the
                                        // modal extender shows and hides it.
                                        pnlLockup.ID = TrocaCaracter("pnlLockupP" + campo.NOME_CAMPO);
                                        pnlLockup.CssClass = "content_detalhe";

                                        // The control must be created with LoadControl so its
                                        // .ascx markup is parsed. A plain constructor call would
                                        // not load the markup.
                                        Gestor.User_Controls.Lockup lkPesquisa = (Gestor.User_Controls.Lockup)this.LoadControl("~/User_Controls/Lockup.ascx");
                                        // The lookup's own ID includes the table name, while the
                                        // button, popup panel, cancel controls and extender IDs
                                        // built with TrocaCaracter use only the field name.
                                        lkPesquisa.ID = TrocaCaracter("lkP" + tabela + campo.NOME_CAMPO);
                                        // The lookup receives the same connection string, relation
                                        // keys and filter as the inline query, so it searches the
                                        // same related rows that were too many to list.
                                        lkPesquisa.CONNECTIONSTRING = connectionString;
                                        // Must match the drop-down ID built above ("ddlP" + tabela
                                        // + NOME_CAMPO), because the lookup writes its choice into
                                        // that control.
                                        lkPesquisa.CAMPOLOCKUP = "ddlP" + tabela + campo.NOME_CAMPO;
                                        // PAINELCONTENT and NOMECAMPO are passed as plain names.
                                        // NOMECAMPO is the field name with a P prefix and without
                                        // the table name.
                                        lkPesquisa.PAINELCONTENT = "upPesquisa";
                                        lkPesquisa.NOMECAMPO = "P" + campo.NOME_CAMPO;
                                        lkPesquisa.TABELAREL = campo.TABELA_REL;
                                        lkPesquisa.CAMPOREL = campo.CAMPO_REL;
                                        lkPesquisa.NOMETABELA = campo.NOME_TABELA_REL;
                                        // FILTRODADOS gets FILTRO_RELACAO after the USUARIOINFO
                                        // replacement, because that replacement ran before the row
                                        // count was checked.
                                        lkPesquisa.FILTRODADOS = campo.FILTRO_RELACAO;
                                        lkPesquisa.TITULO = campo.NOME_CAPTION;
                                        pnlLockup.Controls.Add(lkPesquisa);

                                        Panel pnlFechar = new Panel();
                                        pnlFechar.ID = TrocaCaracter("pnlFecharP" + campo.NOME_CAMPO);
                                        pnlFechar.Style.Add(HtmlTextWriterStyle.TextAlign, "Center");

                                        // This button becomes the extender's CancelControlID, so
                                        // clicking it closes the popup without choosing a value.
                                        System.Web.UI.WebControls.Button btnCancelar = new System.Web.UI.WebControls.Button();
                                        btnCancelar.ID = TrocaCaracter("btnFecharP" + campo.NOME_CAMPO);
                                        btnCancelar.Text = "Cancelar";
                                        btnCancelar.CssClass = "btn btn-primary";

                                        pnlFechar.Controls.Add(btnCancelar);

                                        // The cancel row is nested inside the popup panel so it
                                        // appears within the modal, below the lookup control.
                                        pnlLockup.Controls.Add(pnlFechar);

                                        // The popup panel sits in the field's wrapper beside the
                                        // button and the extender, keeping the three in one naming
                                        // container.
                                        pnlCamposPesquisa.Controls.Add(pnlLockup);

                                        // The target, cancel and popup IDs must be the IDs of the
                                        // sibling controls above, in the same naming container, or
                                        // the extender cannot find them.
                                        ModalPopupExtender mpLockup = new ModalPopupExtender();
                                        mpLockup.ID = TrocaCaracter("modalLockupP" + campo.NOME_CAMPO);
                                        mpLockup.TargetControlID = btnLockup.ID;
                                        mpLockup.CancelControlID = btnCancelar.ID;
                                        mpLockup.PopupControlID = pnlLockup.ID;
                                        // DropShadow and the fundo_modal background class style
                                        // the popup and the overlay drawn behind it.
                                        mpLockup.DropShadow = true;
                                        mpLockup.BackgroundCssClass = "fundo_modal";
                                        pnlCamposPesquisa.Controls.Add(mpLockup);
                                    }

                                }
                                else if (campo.ID_ENUM > 0)
                                {
                                    // ID_ENUM chooses which enum fills the list. Most cases use
                                    // the enum of the matching name, but TIPO_ACESSO lists
                                    // tipo_funcao and TIPO_EVENTO lists acao_evento.
                                    switch (campo.ID_ENUM)
                                    {
                                        case (Int32)Gestor.Classes.ID_ENUM.LISTA_ENUM:
                                            // Each enum member becomes an item whose text is its
                                            // Description and whose value is its numeric value.
                                            // Convert.ToInt16 throws if a member's value is
                                            // outside the Int16 range.
                                            string[] strValues = System.Enum.GetNames(typeof(Gestor.Classes.lista_enum));
                                            // Items follow the order of Enum.GetNames, which sorts
                                            // members by their underlying values, and they come
                                            // after the blank item. For an enum whose members have
                                            // values 1 and 2, the list becomes blank, then "1",
                                            // then "2".
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                // Each name is parsed back to its member twice, once
                                                // for the numeric value and once for the
                                                // description. The posted value is the number as a
                                                // decimal string, not the member name.
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.lista_enum)System.Enum.Parse(typeof(Gestor.Classes.lista_enum), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.lista_enum>.Description((Gestor.Classes.lista_enum)Enum.Parse(typeof(Gestor.Classes.lista_enum), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        // strValues was declared in the first case and is reused
                                        // here, because all sections of a switch share one scope.
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_CAMPO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_campo));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_campo)System.Enum.Parse(typeof(Gestor.Classes.tipo_campo), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_campo>.Description((Gestor.Classes.tipo_campo)Enum.Parse(typeof(Gestor.Classes.tipo_campo), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_PESSOA:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_pessoa));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_pessoa)System.Enum.Parse(typeof(Gestor.Classes.tipo_pessoa), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_pessoa>.Description((Gestor.Classes.tipo_pessoa)Enum.Parse(typeof(Gestor.Classes.tipo_pessoa), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.SEXO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.sexo));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.sexo)System.Enum.Parse(typeof(Gestor.Classes.sexo), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.sexo>.Description((Gestor.Classes.sexo)Enum.Parse(typeof(Gestor.Classes.sexo), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.UF:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.UF));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.UF)System.Enum.Parse(typeof(Gestor.Classes.UF), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.UF>.Description((Gestor.Classes.UF)Enum.Parse(typeof(Gestor.Classes.UF), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_CADASTRO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_cadastro));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_cadastro)System.Enum.Parse(typeof(Gestor.Classes.tipo_cadastro), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_cadastro>.Description((Gestor.Classes.tipo_cadastro)Enum.Parse(typeof(Gestor.Classes.tipo_cadastro), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.MASCARA:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.Mascara));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.Mascara)System.Enum.Parse(typeof(Gestor.Classes.Mascara), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.Mascara>.Description((Gestor.Classes.Mascara)Enum.Parse(typeof(Gestor.Classes.Mascara), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_ACESSO:
                                            // TIPO_ACESSO is filled from tipo_funcao, not from an
                                            // enum with a matching name.
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_funcao));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_funcao)System.Enum.Parse(typeof(Gestor.Classes.tipo_funcao), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_funcao>.Description((Gestor.Classes.tipo_funcao)Enum.Parse(typeof(Gestor.Classes.tipo_funcao), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_RELATORIO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_relatorio));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_relatorio)System.Enum.Parse(typeof(Gestor.Classes.tipo_relatorio), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_relatorio>.Description((Gestor.Classes.tipo_relatorio)Enum.Parse(typeof(Gestor.Classes.tipo_relatorio), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_EVENTO:
                                            // TIPO_EVENTO is filled from acao_evento, not from an
                                            // enum with a matching name.
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.acao_evento));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.acao_evento)System.Enum.Parse(typeof(Gestor.Classes.acao_evento), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.acao_evento>.Description((Gestor.Classes.acao_evento)Enum.Parse(typeof(Gestor.Classes.acao_evento), strValue));
                                                ddlPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        // An ID_ENUM with no case adds nothing, so the drop-down
                                        // keeps only its blank item.
                                        default:
                                            break;
                                    }
                                }
                                break;

                            case (Int32)Gestor.Classes.tipo_campo.MULTIPLA:
                                // MULTIPLA fields become a check box list with the chklP prefix,
                                // where several values can be ticked. Unlike LISTA there is no
                                // blank item and no row count that switches to a lookup.
                                CheckBoxList cblPesquisa = new CheckBoxList();
                                cblPesquisa.ID = "chklP" + tabela + campo.NOME_CAMPO;
                                cblPesquisa.CssClass = "";
                                cblPesquisa.Width = campo.TAMANHO_CAMPO;
                                if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO))
                                {
                                    // A filter that still contains "@" waits for a value from
                                    // another field, so the list starts disabled until that value
                                    // is filled in. FILTRO and PARAMETRO_FILTRO are stored as HTML
                                    // attributes so the change handler can read them on postback.
                                    cblPesquisa.Enabled = ((!campo.FILTRO_RELACAO.Contains("@")) && (campo.EDITAVEL));
                                    // For example, a filter "COD_UF = @UF" leaves the list
                                    // disabled, while "ATIVO = 1" with EDITAVEL true enables it at
                                    // once. These attributes carry the raw filter text, before the
                                    // USUARIOINFO replacement further down.
                                    cblPesquisa.Attributes.Add("FILTRO", campo.FILTRO_RELACAO);
                                    cblPesquisa.Attributes.Add("PARAMETRO_FILTRO", campo.PARAMETRO_FILTRO);
                                }
                                else 
                                {
                                    // Without a filter there is no value to wait for, so EDITAVEL
                                    // alone decides whether the list accepts input.
                                    cblPesquisa.Enabled = campo.EDITAVEL;
                                }

                                // A positive CAMPO_ATUALIZAR names, by COD, another field in the
                                // same list that depends on this one. The attributes below record
                                // which field and which column that dependent field uses.
                                if (campo.CAMPO_ATUALIZAR > 0)
                                {
                                    // This is the same handler wired to the TABELA_REL drop-down.
                                    // AutoPostBack, set below, makes each tick post back to it.
                                    cblPesquisa.SelectedIndexChanged += new System.EventHandler(ddl_SelectedIndexChanged);
                                    // FirstOrDefault returns null when no field in the list has
                                    // COD equal to CAMPO_ATUALIZAR, and the next line then throws.
                                    // That exception is caught below, and the panel stops at this
                                    // field. The dependent field must therefore be in the same
                                    // list passed to this method.
                                    Classes.campo_tela CampoAtualiza = campos.Where(c => c.COD == campo.CAMPO_ATUALIZAR).FirstOrDefault();
                                    cblPesquisa.Attributes.Add("CAMPOA", CampoAtualiza.NOME_CAMPO);
                                    // Split() with no arguments splits on whitespace, so CAMPOF
                                    // gets the first word of the dependent field's filter. For
                                    // example, "COD_CIDADE = @UF" gives "COD_CIDADE". A null
                                    // FILTRO_RELACAO on the dependent field throws here.
                                    cblPesquisa.Attributes.Add("CAMPOF", CampoAtualiza.FILTRO_RELACAO.Split()[0]);
                                    // TABELA stores the table name, which is part of every control
                                    // ID built by this method.
                                    cblPesquisa.Attributes.Add("TABELA", tabela);
                                    cblPesquisa.EnableViewState = true;
                                    cblPesquisa.AutoPostBack = true;
                                }
                                // The list is added to the wrapper before its items are filled.
                                // Items added afterwards still appear, since the wrapper holds
                                // this same control object.
                                pnlCamposPesquisa.Controls.Add(cblPesquisa);

                                // As in the drop-down case, relation keys take precedence and
                                // ID_ENUM is checked only when they are not both positive.
                                if ((campo.TABELA_REL > 0) && (campo.CAMPO_REL > 0))
                                {
                                    if (!string.IsNullOrEmpty(campo.FILTRO_RELACAO))
                                    {
                                        // Same user-code substitution as for the drop-down. It
                                        // also changes the caller's campo_tela object.
                                        campo.FILTRO_RELACAO = campo.FILTRO_RELACAO.Replace("USUARIOINFO", USUARIOINFO.COD.ToString());
                                    }
                                    // Unlike the drop-down, every related row is listed however
                                    // many there are, because this type has no lookup fallback.
                                    List<Classes.valores_relacionamento> lista_relacionamento = new Classes.valores_relacionamento().Get_Relacionamentos(campo.TABELA_REL, campo.CAMPO_REL, campo.FILTRO_RELACAO, connectionString);
                                    // Gives about ten rows per column. For example, 25 related
                                    // items give Ceiling(25/10) = 3 columns, and 10 items give 1.
                                    // With zero items RepeatColumns becomes 0.
                                    cblPesquisa.RepeatColumns = (Int32)Math.Ceiling((Decimal)lista_relacionamento.Count / 10);
                                    // nowrap keeps each item's label on one line within its
                                    // column.
                                    cblPesquisa.Style.Add("white-space", "nowrap");
                                    // Items are added in query order, with TEXTO shown and VALOR
                                    // as a string posted for each ticked box.
                                    foreach (Classes.valores_relacionamento item2 in lista_relacionamento)
                                    {
                                        cblPesquisa.Items.Add(new ListItem(item2.TEXTO, item2.VALOR.ToString()));
                                    }

                                }
                                else if (campo.ID_ENUM > 0)
                                {
                                    // This is the same ID_ENUM-to-enum mapping as the drop-down,
                                    // including tipo_funcao for TIPO_ACESSO and acao_evento for
                                    // TIPO_EVENTO. RepeatColumns is not set on this path, so items
                                    // use the list's default layout.
                                    switch (campo.ID_ENUM)
                                    {
                                        case (Int32)Gestor.Classes.ID_ENUM.LISTA_ENUM:
                                            // Same enum-to-item mapping as the drop-down branch,
                                            // but there is no blank item, so an empty selection
                                            // means no filter.
                                            string[] strValues = System.Enum.GetNames(typeof(Gestor.Classes.lista_enum));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.lista_enum)System.Enum.Parse(typeof(Gestor.Classes.lista_enum), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.lista_enum>.Description((Gestor.Classes.lista_enum)Enum.Parse(typeof(Gestor.Classes.lista_enum), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_CAMPO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_campo));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_campo)System.Enum.Parse(typeof(Gestor.Classes.tipo_campo), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_campo>.Description((Gestor.Classes.tipo_campo)Enum.Parse(typeof(Gestor.Classes.tipo_campo), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_PESSOA:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_pessoa));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_pessoa)System.Enum.Parse(typeof(Gestor.Classes.tipo_pessoa), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_pessoa>.Description((Gestor.Classes.tipo_pessoa)Enum.Parse(typeof(Gestor.Classes.tipo_pessoa), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.SEXO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.sexo));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.sexo)System.Enum.Parse(typeof(Gestor.Classes.sexo), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.sexo>.Description((Gestor.Classes.sexo)Enum.Parse(typeof(Gestor.Classes.sexo), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.UF:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.UF));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.UF)System.Enum.Parse(typeof(Gestor.Classes.UF), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.UF>.Description((Gestor.Classes.UF)Enum.Parse(typeof(Gestor.Classes.UF), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_CADASTRO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_cadastro));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_cadastro)System.Enum.Parse(typeof(Gestor.Classes.tipo_cadastro), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_cadastro>.Description((Gestor.Classes.tipo_cadastro)Enum.Parse(typeof(Gestor.Classes.tipo_cadastro), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.MASCARA:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.Mascara));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.Mascara)System.Enum.Parse(typeof(Gestor.Classes.Mascara), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.Mascara>.Description((Gestor.Classes.Mascara)Enum.Parse(typeof(Gestor.Classes.Mascara), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_ACESSO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_funcao));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_funcao)System.Enum.Parse(typeof(Gestor.Classes.tipo_funcao), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_funcao>.Description((Gestor.Classes.tipo_funcao)Enum.Parse(typeof(Gestor.Classes.tipo_funcao), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_RELATORIO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.tipo_relatorio));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_relatorio)System.Enum.Parse(typeof(Gestor.Classes.tipo_relatorio), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_relatorio>.Description((Gestor.Classes.tipo_relatorio)Enum.Parse(typeof(Gestor.Classes.tipo_relatorio), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        case (Int32)Gestor.Classes.ID_ENUM.TIPO_EVENTO:
                                            strValues = System.Enum.GetNames(typeof(Gestor.Classes.acao_evento));
                                            for (int i = 0; i < strValues.Length; i++)
                                            {
                                                string strValue = strValues[i];
                                                Int16 intValue = Convert.ToInt16((Gestor.Classes.acao_evento)System.Enum.Parse(typeof(Gestor.Classes.acao_evento), strValue));
                                                string strDescription = Gestor.Classes.Enum<Gestor.Classes.acao_evento>.Description((Gestor.Classes.acao_evento)Enum.Parse(typeof(Gestor.Classes.acao_evento), strValue));
                                                cblPesquisa.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                            }
                                            break;
                                        // An ID_ENUM with no case leaves the check box list with
                                        // no items.
                                        default:
                                            break;
                                    }
                                }
                                break;

                            case (Int32)Gestor.Classes.tipo_campo.BIT:
                                // BIT fields become a horizontal three-option radio list whose ID
                                // uses the chkP prefix, so code looking it up must use chkP, not
                                // rblP.
                                RadioButtonList rblPesquisa = new RadioButtonList();
                                rblPesquisa.ID = "chkP" + tabela + campo.NOME_CAMPO;
                                rblPesquisa.CssClass = "";

                                // Yes/No/Both. "2" is the default so that, until the user picks,
                                // the field does not restrict the search.
                                rblPesquisa.Items.Add(new ListItem("Sim", "1"));
                                rblPesquisa.Items.Add(new ListItem("Não", "0"));
                                rblPesquisa.Items.Add(new ListItem("Ambos", "2"));
                                rblPesquisa.RepeatDirection = System.Web.UI.WebControls.RepeatDirection.Horizontal;
                                rblPesquisa.SelectedValue = "2";
                                rblPesquisa.EnableViewState = true;
                                // With AutoPostBack off, changing the choice does nothing until
                                // the search itself is submitted.
                                rblPesquisa.AutoPostBack = false;
                                pnlCamposPesquisa.Controls.Add(rblPesquisa);

                                break;

                            case (Int32)Gestor.Classes.tipo_campo.ENUM_E_REL:
                                RadioButtonList rblTipo = new RadioButtonList();
                                // ENUM_E_REL and ENUM_E_REL_MULTIPLA both use the rblP prefix, so
                                // two such fields with the same table and field name would produce
                                // the same ID.
                                rblTipo.ID = "rblP" + tabela + campo.NOME_CAMPO;
                                rblTipo.Text = campo.NOME_CAPTION;
                                rblTipo.CssClass = "";
                                rblTipo.Width = campo.TAMANHO_CAMPO;
                                rblTipo.RepeatDirection = System.Web.UI.WebControls.RepeatDirection.Horizontal;

                                // Options come from tipo_pessoa whatever the field's ID_ENUM, and
                                // the first option is selected by default.
                                string[] valuesMultipla = System.Enum.GetNames(typeof(Gestor.Classes.tipo_pessoa));
                                // Each option's value is the tipo_pessoa member's number as a
                                // string, in GetNames order, with its Description as the label.
                                for (int i = 0; i < valuesMultipla.Length; i++)
                                {
                                    string strValue = valuesMultipla[i];
                                    Int16 intValue = Convert.ToInt16((Gestor.Classes.tipo_pessoa)System.Enum.Parse(typeof(Gestor.Classes.tipo_pessoa), strValue));
                                    string strDescription = Gestor.Classes.Enum<Gestor.Classes.tipo_pessoa>.Description((Gestor.Classes.tipo_pessoa)Enum.Parse(typeof(Gestor.Classes.tipo_pessoa), strValue));
                                    rblTipo.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                }

                                // A change posts back immediately so the page can react to the
                                // chosen type.
                                rblTipo.AutoPostBack = true;
                                // EnableViewState keeps the item list and selection across the
                                // postbacks this control triggers.
                                rblTipo.EnableViewState = true;

                                pnlCamposPesquisa.Controls.Add(rblTipo);

                                // Selecting after Add keeps the item list already in place when
                                // the index is set.
                                rblTipo.SelectedIndex = 0;
                                break;

                            case (Int32)Gestor.Classes.tipo_campo.DATA:
                                // DATA builds a from/to pair. Each bound is a text box with a
                                // calendar popup and a date mask, and an Até label separates the
                                // two.
                                TextBox txtPesquisaData = new TextBox();
                                // The "PI"/"PF" prefixes mark the start and end of the range, and
                                // the search code reads the two bounds by these IDs.
                                txtPesquisaData.ID = "txtPI" + tabela + campo.NOME_CAMPO;
                                txtPesquisaData.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                                txtPesquisaData.CssClass = "";
                                txtPesquisaData.Width = campo.TAMANHO_CAMPO;
                                pnlCamposPesquisa.Controls.Add(txtPesquisaData);

                                // The start calendar uses the ceP prefix, while the end calendar
                                // below uses cePF. ClearTime drops any time part from the picked
                                // date.
                                CalendarExtender ceDataIni = new CalendarExtender();
                                ceDataIni.ID = "ceP" + tabela + campo.NOME_CAMPO;
                                // The popup button is the text box itself, so the calendar opens
                                // when the box is clicked.
                                ceDataIni.PopupButtonID = txtPesquisaData.ID;
                                ceDataIni.TargetControlID = txtPesquisaData.ID;
                                ceDataIni.ClearTime = true;
                                ceDataIni.ViewStateMode = ViewStateMode.Enabled;
                                pnlCamposPesquisa.Controls.Add(ceDataIni);

                                MaskedEditExtender maskDataIni = new MaskedEditExtender();
                                // The start mask reuses the maskP prefix of the text masks, while
                                // the end mask below uses MaskPF with a capital M.
                                maskDataIni.ID = "maskP" + tabela + campo.NOME_CAMPO;
                                maskDataIni.EnableViewState = true;
                                // The date mask follows the page culture, because CultureName is
                                // not set here.
                                maskDataIni.Mask = "99/99/9999";
                                maskDataIni.MaskType = (AjaxControlToolkit.MaskedEditType.Date);
                                maskDataIni.TargetControlID = txtPesquisaData.ID;
                                maskDataIni.ViewStateMode = ViewStateMode.Enabled;
                                pnlCamposPesquisa.Controls.Add(maskDataIni);

                                // The Até label has no ID set, so ASP.NET assigns an automatic
                                // one. It only separates the two boxes visually.
                                Label lblAte = new Label();
                                lblAte.Text = "Até";
                                lblAte.CssClass = "valorPesquisa";
                                lblAte.Visible = true;
                                pnlCamposPesquisa.Controls.Add(lblAte);

                                TextBox txtPesquisaDataFim = new TextBox();
                                // The end box repeats the start box setup with the PF prefix,
                                // including the Enter-key handler and width.
                                txtPesquisaDataFim.ID = "txtPF" + tabela + campo.NOME_CAMPO;
                                txtPesquisaDataFim.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                                txtPesquisaDataFim.CssClass = "";
                                txtPesquisaDataFim.Width = campo.TAMANHO_CAMPO;
                                pnlCamposPesquisa.Controls.Add(txtPesquisaDataFim);

                                CalendarExtender ceDataFim = new CalendarExtender();
                                ceDataFim.ID = "cePF" + tabela + campo.NOME_CAMPO;
                                ceDataFim.PopupButtonID = txtPesquisaDataFim.ID;
                                ceDataFim.TargetControlID = txtPesquisaDataFim.ID;
                                ceDataFim.ClearTime = true;
                                ceDataFim.ViewStateMode = ViewStateMode.Enabled;
                                pnlCamposPesquisa.Controls.Add(ceDataFim);

                                MaskedEditExtender maskPesquisaDataFim = new MaskedEditExtender();
                                // Both DATA masks use the same 99/99/9999 pattern and Date type,
                                // so the two bounds accept dates in the same form.
                                maskPesquisaDataFim.ID = "MaskPF" + tabela + campo.NOME_CAMPO;
                                maskPesquisaDataFim.EnableViewState = true;
                                maskPesquisaDataFim.Mask = "99/99/9999";
                                maskPesquisaDataFim.MaskType = (AjaxControlToolkit.MaskedEditType.Date);
                                maskPesquisaDataFim.TargetControlID = txtPesquisaDataFim.ID;
                                maskPesquisaDataFim.ViewStateMode = ViewStateMode.Enabled;
                                pnlCamposPesquisa.Controls.Add(maskPesquisaDataFim);

                                break;

                            case (Int32)Gestor.Classes.tipo_campo.ENUM_E_REL_MULTIPLA:

                                // ENUM_E_REL_MULTIPLA renders a single-choice radio list with the
                                // same rblP prefix as ENUM_E_REL.
                                RadioButtonList rblTipo_Multipla = new RadioButtonList();
                                rblTipo_Multipla.ID = "rblP" + tabela + campo.NOME_CAMPO;
                                rblTipo_Multipla.Text = campo.NOME_CAPTION;
                                rblTipo_Multipla.CssClass = "";
                                rblTipo_Multipla.Width = campo.TAMANHO_CAMPO;
                                rblTipo_Multipla.RepeatDirection = System.Web.UI.WebControls.RepeatDirection.Horizontal;

                                // Options come from sexo whatever the field's ID_ENUM, and no
                                // option is selected by default.
                                string[] values = System.Enum.GetNames(typeof(Gestor.Classes.sexo));
                                for (int i = 0; i < values.Length; i++)
                                {
                                    string strValue = values[i];
                                    Int16 intValue = Convert.ToInt16((Gestor.Classes.sexo)System.Enum.Parse(typeof(Gestor.Classes.sexo), strValue));
                                    string strDescription = Gestor.Classes.Enum<Gestor.Classes.sexo>.Description((Gestor.Classes.sexo)Enum.Parse(typeof(Gestor.Classes.sexo), strValue));
                                    // Each option's value is the sexo member's number as a string,
                                    // in GetNames order, with its Description as the label.
                                    rblTipo_Multipla.Items.Add(new ListItem(strDescription, intValue.ToString()));
                                }
                                // AutoPostBack is not set here, unlike ENUM_E_REL, so a choice
                                // waits until the search is submitted.
                                pnlCamposPesquisa.Controls.Add(rblTipo_Multipla);
                                break;

                            case (Int32)Gestor.Classes.tipo_campo.INTERVALO_INTEIRO:
                                // INTERVALO_INTEIRO builds a from/to pair of digit boxes with no
                                // calendar, so only the masks and the Até label sit between the
                                // two inputs.
                                TextBox txtPesquisaIntvalor1 = new TextBox();
                                // Uses the same IDs as the DATA range, so the search code reads
                                // both bounds the same way; each bound takes digits only.
                                txtPesquisaIntvalor1.ID = "txtPI" + tabela + campo.NOME_CAMPO;
                                txtPesquisaIntvalor1.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                                txtPesquisaIntvalor1.CssClass = "";
                                txtPesquisaIntvalor1.Width = campo.TAMANHO_CAMPO;
                                pnlCamposPesquisa.Controls.Add(txtPesquisaIntvalor1);

                                MaskedEditExtender maskPesquisaIntvalor1 = new MaskedEditExtender();
                                maskPesquisaIntvalor1.ID = "maskP" + tabela + campo.NOME_CAMPO;
                                maskPesquisaIntvalor1.EnableViewState = true;
                                // Nine digit slots, so each bound is at most 999999999, which
                                // still fits in a 32-bit integer.
                                maskPesquisaIntvalor1.Mask = "999999999";
                                maskPesquisaIntvalor1.MaskType = (AjaxControlToolkit.MaskedEditType.None);
                                maskPesquisaIntvalor1.TargetControlID = txtPesquisaIntvalor1.ID;
                                maskPesquisaIntvalor1.ViewStateMode = ViewStateMode.Enabled;
                                pnlCamposPesquisa.Controls.Add(maskPesquisaIntvalor1);

                                Label lblAteIntervalo = new Label();
                                lblAteIntervalo.Text = "Até";
                                lblAteIntervalo.CssClass = "valorPesquisa";
                                lblAteIntervalo.Visible = true;
                                pnlCamposPesquisa.Controls.Add(lblAteIntervalo);

                                TextBox txtPesquisaIntvalor2 = new TextBox();
                                txtPesquisaIntvalor2.ID = "txtPF" + tabela + campo.NOME_CAMPO;
                                txtPesquisaIntvalor2.Attributes.Add("onkeypress", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('[id$=MainContent_btnPesquisa]').click();return false;}} else {return true}; ");
                                txtPesquisaIntvalor2.CssClass = "";
                                txtPesquisaIntvalor2.Width = campo.TAMANHO_CAMPO;
                                pnlCamposPesquisa.Controls.Add(txtPesquisaIntvalor2);

                                // The end bound mirrors the start, with the same nine-digit mask
                                // and MaskType None, under the txtPF and MaskPF prefixes.
                                MaskedEditExtender maskPesquisaIntvalor2 = new MaskedEditExtender();
                                maskPesquisaIntvalor2.ID = "MaskPF" + tabela + campo.NOME_CAMPO;
                                maskPesquisaIntvalor2.EnableViewState = true;
                                maskPesquisaIntvalor2.Mask = "999999999";
                                maskPesquisaIntvalor2.MaskType = (AjaxControlToolkit.MaskedEditType.None);
                                maskPesquisaIntvalor2.TargetControlID = txtPesquisaIntvalor2.ID;
                                maskPesquisaIntvalor2.ViewStateMode = ViewStateMode.Enabled;
                                pnlCamposPesquisa.Controls.Add(maskPesquisaIntvalor2);

                                break;
                        }
                        // The field panel is added whether or not the switch matched. A type with
                        // no case still shows its caption label.
                        pnlCamposTabela.Controls.Add(pnlCamposPesquisa);
                    }
                }

                // On the normal path the container holds one wrapper per searchable field, in the
                // same order as the input list.
                return pnlCamposTabela;
            }
            catch (Exception ex)
            {
                // The error is reported through the master page's handler and not rethrown, so
                // callers always get a panel back.
                new BaseMaster() { Page = this.Page }.HandlerMessage(ex.Message);

                // Nothing in the returned container sets it apart from a complete one, so a caller
                // cannot tell from the panel alone that the build stopped early.
                return pnlCamposTabela;
            }
        }

    }
}
