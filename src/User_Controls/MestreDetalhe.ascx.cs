/*
 * Builds a master record form at run time from the screen-field metadata of the table named by
 * TabelaMestre, adds required-field validators, and fills the form from one record through
 * SetaValores. On the first request, if TabelaMestre is set, Page_Init calls CarregaMaster, which
 * sets the title, creates one panel per visible field with a caption and an input chosen by
 * TIPO_CAMPO, and keeps the result in Session["pnlMestre"]. Postbacks take that stored panel back,
 * and each request puts it into the pnlContent UpdatePanel. SetaValores loads a record by key and
 * writes each value into the input whose ID is a type prefix plus the field name.
 */
using System;
using Gestor.Classes;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;

namespace Gestor.User_Controls
{
    public class MestreDetalhe : System.Web.UI.UserControl
    {
        /// <summary>
        /// Read when the control is constructed; a missing BDGESTOR entry makes ToString throw at
        /// that point.
        /// </summary>
        private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
        /// <summary>
        /// The generated form. CadastroItens reads and writes the same Session key, so both
        /// controls share one stored form per session.
        /// </summary>
        private Panel pnlMestre;
        private string tabelaMestre;
        private string tituloMestre;
        private Panel pnlDetalhe;
        private string tabelaDetalhe;
        private string tituloDetalhe;

        protected Label lbl_Titulo;
        protected Panel pnlGeral;
        protected UpdatePanel pnlContent;
        protected Detalhes CadDetalhe;
        protected Button btnSalvar;
        protected Button btnNovo;
        protected Button btnExcluir;
        protected Panel pnlExcluir;
        protected Label Label2;
        protected Label lbl_mensagem;
        protected Button btnSim;
        protected Button btnNão;
        protected AjaxControlToolkit.ModalPopupExtender mpeEcluir;

        /// <summary>
        /// Becomes lbl_Titulo's text when CarregaMaster runs.
        /// </summary>
        public string TituloMestre { get { return tituloMestre ; }set { tituloMestre = value; }}
        /// <summary>
        /// Has to be assigned before Init, for instance as a tag attribute, or the first request
        /// builds no form.
        /// </summary>
        public string TabelaMestre { get { return tabelaMestre; } set { tabelaMestre = value; } }
        public string TabelaDetalhe { get { return tabelaDetalhe; } set { tabelaDetalhe = value; } }
        public string TituloDetalhe { get { return tituloDetalhe; } set { tituloDetalhe = value; } }

        protected void Page_Init(object sender, EventArgs e)
        {


            // On postback the form comes from Session, not the database, so metadata changes only
            // show on a new, non-postback request.
            if (IsPostBack)
            {
                pnlMestre = (Panel)Session["pnlMestre"];
                // Mono keeps the first request's page in these controls: they are set on this one.
                Action<Control> pagina = null; pagina = c => { c.Page = Page; foreach (Control f in c.Controls) pagina(f); };
                if (pnlMestre != null) pagina(pnlMestre);
            }
            else if (!string.IsNullOrEmpty(tabelaMestre))
            {

                CarregaMaster();
            }
            // pnlMestre stays null when TabelaMestre was empty on the first request. Adding the
            // panel during Init on every request lets the dynamic inputs get their view state and
            // posted values back.
            if (pnlMestre != null && pnlContent != null)
            {
                pnlContent.ContentTemplateContainer.Controls.Add(pnlMestre);
                // UpdatePanel.Update throws unless the panel's UpdateMode is Conditional.
                pnlContent.Update();

            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
          
        }


        /// <summary>
        /// Runs only on a first request with TabelaMestre set; every later postback reuses the
        /// panel it builds through Session.
        /// </summary>
        private void CarregaMaster()
        {
            lbl_Titulo.Text = tituloMestre;

            tabela T = new tabela();
            // The table's COD is the key under which Get_allcampos finds its screen fields.
            T = T.Get_tabelaByName(tabelaMestre, connectionString);

            campo_tela C = new campo_tela();
            List<campo_tela> LC = C.Get_allcampos(T.COD, connectionString);
            pnlMestre = new Panel();
            pnlMestre.ID = "pnlMestre";
            pnlMestre.CssClass = "";
            pnlMestre.EnableViewState = true;

            foreach (campo_tela campo in LC)
            {
                // Fields with VISIVEL false get no controls, so SetaValores finds nothing for them
                // and passes their values over.
                if (campo.VISIVEL)
                {

                    #region Implementação dos campos

                    Panel pnl = new Panel();
                    pnl.CssClass = "Campos";
                    pnl.ID = campo.NOME_CAMPO;
                    pnl.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                    Label l = new Label();
                    l.ID = string.Format("lb{0}", campo.NOME_CAMPO);
                    l.Text = campo.NOME_CAPTION;
                    l.CssClass = "descricao";
                    l.Visible = true;
                    pnl.Controls.Add(l);

                    // Any type without a case here gets only its caption label.
                    switch (campo.TIPO_CAMPO)
                    {
                        case (int)tipo_campo.Etiqueta:

                            // The value's label: "etq" plus the field name, beside the caption's "lb".
                            Label lb = new Label();
                            lb.ID = string.Format("etq{0}", campo.NOME_CAMPO);
                            lb.Text = campo.NOME_CAPTION;
                            lb.CssClass = "descricao";
                            pnl.Controls.Add(lb);

                            break;

                        case (int)tipo_campo.CaixaTexto:

                            TextBox txt = new TextBox();
                            txt.ID = string.Format("txt{0}", campo.NOME_CAMPO);
                            txt.CssClass = "valor";
                            txt.Width = campo.TAMANHO_CAMPO;
                            txt.Enabled = campo.EDITAVEL;
                            pnl.Controls.Add(txt);

                            // Only fields that are both editable and required get a validator. All
                            // validators share group salvar, so they are checked only when a
                            // control posting with that group submits.
                            if (campo.EDITAVEL && campo.OBRIGATORIO)
                            {
                                RequiredFieldValidator rfvDados = new RequiredFieldValidator();
                                // The validator's ID is rf plus the field name, and
                                // ControlToValidate names the input created just above in the same
                                // panel.
                                rfvDados.ID = string.Format("rf{0}", campo.NOME_CAMPO);
                                rfvDados.ControlToValidate = txt.ID;
                                rfvDados.ErrorMessage = "*OBRIGATÓRIO";
                                rfvDados.ValidationGroup = "salvar";
                                rfvDados.CssClass = "obrigatorio";

                                pnl.Controls.Add(rfvDados);
                            }

                            break;

                        case (int)tipo_campo.ListaCombo:
                            DropDownList ddll = new DropDownList();
                            ddll.ID = string.Format("ddl{0}", campo.NOME_CAMPO);
                            ddll.CssClass = "valor";
                            ddll.Width = campo.TAMANHO_CAMPO;
                            ddll.Enabled = campo.EDITAVEL;
                            // A required combo rejects this blank item, value "", so the user has
                            // to pick a real option; SetaValores also falls back to it for unknown
                            // values.
                            ddll.Items.Add("");
                            // Every combo lists the tipo_campo members as description and numeric
                            // code, so a member equal to 3 gives value "3". Convert.ToInt16 throws
                            // for a member outside the short range.
                            foreach (string item in Enum.GetNames(typeof(tipo_campo)))
                            {
                                short cod = Convert.ToInt16(Enum.Parse(typeof(tipo_campo), item));
                                string desc = Classes.Enum<tipo_campo>.Description((tipo_campo)Enum.Parse(typeof(tipo_campo), item));

                                ddll.Items.Add(new ListItem(desc, cod.ToString()));
                            }
                            pnl.Controls.Add(ddll);

                            if (campo.EDITAVEL && campo.OBRIGATORIO)
                            {

                                RequiredFieldValidator rfvddl = new RequiredFieldValidator();
                                rfvddl.ID = string.Format("rf{0}", campo.NOME_CAMPO);
                                rfvddl.ControlToValidate = ddll.ID;
                                rfvddl.ErrorMessage = "*OBRIGATÓRIO";
                                rfvddl.ValidationGroup = "salvar";
                                rfvddl.CssClass = "obrigatorio";
                                pnl.Controls.Add(rfvddl);

                            }

                            break; //Fim ListaCombo

                        case (int)tipo_campo.CaixaVerificacao:

                            CheckBox cbx = new CheckBox();

                            cbx.ID = string.Format("chk{0}", campo.NOME_CAMPO);
                            cbx.CssClass = "valor";
                            cbx.Width = campo.TAMANHO_CAMPO;
                            cbx.Enabled = campo.EDITAVEL;
                            cbx.EnableViewState = true;
                            // Each click posts the page back; Page_Init then restores the form
                            // from Session before the new state is applied.
                            cbx.AutoPostBack = true;
                            pnl.Controls.Add(cbx);

                            break; //Fim Caixa Verificação

                        case (int)tipo_campo.RadioButton:
                            RadioButtonList rbl = new RadioButtonList();
                            rbl.ID = string.Format("rbl{0}", campo.NOME_CAMPO);
                            rbl.Text = campo.NOME_CAPTION;
                            rbl.CssClass = "valor";
                            rbl.Width = campo.TAMANHO_CAMPO;
                            rbl.Enabled = campo.EDITAVEL;
                            rbl.RepeatDirection = RepeatDirection.Horizontal;

                            // Choices come from tipo_pessoa. Item values are the numeric codes as
                            // text.
                            foreach (string item in Enum.GetNames(typeof(tipo_pessoa)))
                            {
                                short cod = Convert.ToInt16(Enum.Parse(typeof(tipo_pessoa), item));
                                string desc = Classes.Enum<tipo_pessoa>.Description((tipo_pessoa)Enum.Parse(typeof(tipo_pessoa), item));
                                rbl.Items.Add(new ListItem(desc, cod.ToString()));
                            }
                            rbl.AutoPostBack = true;
                            rbl.EnableViewState = true;
                            pnl.Controls.Add(rbl);
                            // Adiciona Item  Selecionado
                            rbl.SelectedIndex = 0;

                            // With the first item preselected, this validator fails only when no
                            // item is left selected.
                            if (campo.EDITAVEL && campo.OBRIGATORIO)
                            {

                                RequiredFieldValidator rfvrbl = new RequiredFieldValidator();
                                rfvrbl.ID = string.Format("rf{0}", campo.NOME_CAMPO);
                                rfvrbl.ControlToValidate = rbl.ID;
                                rfvrbl.ErrorMessage = "*OBRIGATÓRIO";
                                rfvrbl.ValidationGroup = "salvar";
                                rfvrbl.CssClass = "obrigatorio";
                                pnl.Controls.Add(rfvrbl);

                            }

                            break; //Fim RadioButton

                        case (int)tipo_campo.RadioButtonH:

                            RadioButtonList rblH = new RadioButtonList();
                            rblH.ID = string.Format("rbl{0}", campo.NOME_CAMPO);
                            rblH.Text = campo.NOME_CAPTION;
                            rblH.CssClass = "valor";
                            rblH.Width = campo.TAMANHO_CAMPO;
                            rblH.Enabled = campo.EDITAVEL;
                            rblH.RepeatDirection = RepeatDirection.Horizontal;

                            // The sexo members fill this list with no preselection, so a required
                            // one fails until a choice is made.
                            foreach (string item in Enum.GetNames(typeof(sexo)))
                            {
                                short cod = Convert.ToInt16(Enum.Parse(typeof(sexo), item));
                                string desc = Classes.Enum<sexo>.Description((sexo)Enum.Parse(typeof(sexo), item));

                                rblH.Items.Add(new ListItem(desc, cod.ToString()));
                            }
                            pnl.Controls.Add(rblH);

                            if (campo.EDITAVEL && campo.OBRIGATORIO)
                            {

                                RequiredFieldValidator rfvH = new RequiredFieldValidator();
                                rfvH.ID = string.Format("rf{0}", campo.NOME_CAMPO);
                                rfvH.ControlToValidate = rblH.ID;
                                rfvH.ErrorMessage = "*OBRIGATÓRIO";
                                rfvH.ValidationGroup = "salvar";
                                rfvH.CssClass = "obrigatorio";
                                pnl.Controls.Add(rfvH);
                            }

                            break; //Fim RadioButtonH

                        case (int)tipo_campo.Data:

                            TextBox tdata = new TextBox();
                            // Date inputs use the tdate prefix, which SetaValores looks up in its
                            // Data case.
                            tdata.ID = string.Format("tdate{0}", campo.NOME_CAMPO);
                            tdata.CssClass = "valor";
                            tdata.Width = campo.TAMANHO_CAMPO;
                            tdata.Enabled = campo.EDITAVEL;
                            pnl.Controls.Add(tdata);


                            AjaxControlToolkit.CalendarExtender dtData = new AjaxControlToolkit.CalendarExtender();
                            dtData.ID = string.Format("ce{0}", campo.NOME_CAMPO);
                            dtData.TargetControlID = tdata.ID;
                            // The calendar opens from the text box itself, since PopupButtonID
                            // names it as well.
                            dtData.PopupButtonID = tdata.ID;
                            dtData.EnableViewState = false;
                            pnl.Controls.Add(dtData);

                            AjaxControlToolkit.MaskedEditExtender dataMask = new AjaxControlToolkit.MaskedEditExtender();
                            dataMask.ID = string.Format("mask{0}", campo.NOME_CAMPO);
                            dataMask.TargetControlID = tdata.ID;
                            dataMask.MessageValidatorTip = false;
                            dataMask.ErrorTooltipEnabled = false;
                            dataMask.EnableViewState = false;
                            dataMask.MaskType = AjaxControlToolkit.MaskedEditType.Date;
                            // Accepts only input shaped as two digits, two digits and four digits
                            // split by slashes, handled as a date.
                            dataMask.Mask = "99/99/9999";
                            pnl.Controls.Add(dataMask);

                            if (campo.EDITAVEL && campo.OBRIGATORIO)
                            {
                                RequiredFieldValidator rfvDados = new RequiredFieldValidator();
                                rfvDados.ID = string.Format("rf{0}", campo.NOME_CAMPO);
                                rfvDados.ControlToValidate = tdata.ID;
                                rfvDados.ErrorMessage = "*OBRIGATÓRIO";
                                rfvDados.ValidationGroup = "salvar";
                                rfvDados.CssClass = "obrigatorio";

                                pnl.Controls.Add(rfvDados);
                            }

                            break;

                        default:
                            break;
                    }
                    #endregion

                    pnlMestre.Controls.Add(pnl);

                }
            }

            // Stored so that postbacks restore this control tree instead of querying the metadata
            // again.
            Session["pnlMestre"] = pnlMestre;

        }

        /// <summary>
        /// Loads the master record with key cod and writes its values into the form. It must run
        /// after Page_Init, so that pnlContent already holds the form; inputs are looked up through
        /// pnlContent by type prefix plus field name, and a value whose input is not found is
        /// passed over.
        /// </summary>
        public void SetaValores(int cod)
        {
            try
            {
                campos_dados CD = new campos_dados();
                List<campos_dados> lcdados = CD.Get_Dados(tabelaMestre, cod, connectionString);
                // Reloaded from Session, then stored back and added to pnlContent once the values
                // are set.
                pnlMestre = ((Panel)Session["pnlMestre"]);
                foreach (campos_dados campo in lcdados)
                {
                    // Values without a TIPO_CAMPO are skipped, since the type decides which prefix
                    // to look for.
                    if (campo.TIPO_CAMPO.HasValue)
                    {
                        switch (campo.TIPO_CAMPO.GetValueOrDefault())
                        {
                            case (int)tipo_campo.Etiqueta:

                                #region Etiqueta
                                // The stored value replaces the caption copy the etq label was
                                // created with.
                                Label Label = (Label)pnlContent.FindControl(string.Format("etq{0}", campo.NOME_CAMPO));

                                if (Label != null)
                                {
                                    Label.Text = campo.VALOR;
                                }
                                break;
                                #endregion

                            case (int)tipo_campo.CaixaTexto:

                                #region TextBox
                                TextBox txt = (TextBox)pnlContent.FindControl(string.Format("txt{0}", campo.NOME_CAMPO));

                                if (txt != null)
                                {
                                    txt.Text = campo.VALOR;
                                }
                                break;
                                #endregion

                            case (int)tipo_campo.ListaCombo:

                                #region Lista Combo

                                DropDownList ddlCombo = (DropDownList)pnlContent.FindControl(string.Format("ddl{0}", campo.NOME_CAMPO));

                                if (ddlCombo != null)
                                {
                                    // Assigning a SelectedValue that no item has throws, so an
                                    // unknown value such as "99" selects the blank first item
                                    // instead.
                                    ddlCombo.SelectedValue = (ddlCombo.Items.FindByValue(campo.VALOR)) != null ? campo.VALOR : "";

                                }
                                break;

                                #endregion

                            case (int)tipo_campo.CaixaVerificacao:

                                #region Caixa Verificação
                                CheckBox chk = (CheckBox)pnlContent.FindControl(string.Format("chk{0}", campo.NOME_CAMPO));

                                if (chk != null)
                                {
                                    // Only "True" checks it (ignoring case and surrounding spaces); an
                                    // empty (NULL) or numeric value leaves it unchecked.
                                    chk.Checked = Boolean.TryParse(campo.VALOR, out bool marcado) && marcado;
                                }
                                break;
                                #endregion

                            case (int)tipo_campo.RadioButton:
                            case (int)tipo_campo.RadioButtonH:

                                #region RadioButton
                                RadioButtonList rbl = (RadioButtonList)pnlContent.FindControl(string.Format("rbl{0}", campo.NOME_CAMPO));

                                if (rbl != null)
                                {
                                    // A value missing from the list selects nothing (index -1).
                                    rbl.SelectedIndex = rbl.Items.IndexOf(rbl.Items.FindByValue(campo.VALOR));
                                }
                                break;
                                #endregion

                            case (int)tipo_campo.Data:

                                #region Data
                                TextBox tdate = (TextBox)pnlContent.FindControl(string.Format("tdate{0}", campo.NOME_CAMPO));

                                // A null or empty value leaves the text box as it was.
                                if (tdate != null && !string.IsNullOrEmpty(campo.VALOR))
                                {
                                    // Only the first ten characters are parsed, dropping any time
                                    // part; a value shorter than ten characters makes Substring
                                    // throw. DateTime.Parse and ToShortDateString both follow the
                                    // current culture.
                                    DateTime dt = DateTime.Parse(campo.VALOR.Substring(0, 10));
                                    tdate.Text = dt.ToShortDateString();
                                }
                                break;
                                #endregion

                            default:
                                break;
                        }

                    }
                }

                Session["pnlMestre"] = pnlMestre;
                pnlContent.ContentTemplateContainer.Controls.Add(pnlMestre);
                // Refreshes the UpdatePanel so a partial postback shows the filled values.
                pnlContent.Update();
            }
            catch (Exception)
            {

                // Any failure reaches the caller with its original exception.
                throw;
            }
        }
    }
}
