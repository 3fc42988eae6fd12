/*
 * Shows a stored report either as an HTML template filled with tag values or as a series of bank
 * slips. On the first request, Page_Load loads the report by the RPT request value and its
 * parameter definitions. With parameters it builds an input panel; without them it fills the
 * template at once. The report object goes to Session so that postbacks can rebuild the same
 * panel, which must exist again before btnGerar_Click reads its fields. MontaPainelParametros
 * turns each parameter definition into a labelled input chosen by its type code, each with ID "P"
 * plus the parameter name. btnGerar_Click gathers those inputs into a quoted, comma-separated list
 * that drives the data query.
 */
using Gestor.Classes;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Gestor
{
    public partial class RelatorioTela : Base
    {

        /// <summary>
        /// Read from the BDGESTOR entry for each page instance and passed to every data call here
        /// except the slip query, which uses CONNECTIONSTRING.
        /// </summary>
        private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

        /// <summary>
        /// Set from Session at every Page_Load. Its COD replaces the text USUARIOINFO in relation
        /// filters, so MontaPainelParametros depends on Page_Load having run first.
        /// </summary>
        private Usuario USUARIOINFO;
        /// <summary>
        /// Instance fields last one request only, so the report is kept in Session["Rpt"] and
        /// reloaded from there on postbacks. btnGerar_Click relies on that reload.
        /// </summary>
        private RelatorioHtml Rpt;

        /// <summary>
        /// Exceptions from the base pre-render step are shown with HandlerMessage instead of ending
        /// the request with an error page.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {

            try
            {
                base.OnPreRender(e);
            }
            catch (Exception ex)
            {
                this.HandlerMessage(ex.Message);
            }

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            USUARIOINFO = (Usuario)Session["UsuarioInfo"];
            if (!this.IsPostBack)
            {
                int cod;
                // A missing or non-numeric RPT leaves cod at 0, so Rpt stays null and the page
                // shows the no-data text.
                int.TryParse(Request["RPT"], out cod);
                // The filter is built from the parsed integer: RPT=12 gives "R.COD =12".
                // FirstOrDefault yields null when no row matches.
                Rpt = cod > 0 ? new RelatorioHtml().GetRelatorios(connectionString, string.Format("R.COD ={0}", cod)).FirstOrDefault() : null;

                if (Rpt != null)
                {
                    this.Title = Rpt.NOME;

                    // Parameters are looked up by the report's VIEW_BD value rather than by its
                    // code, so reports on the same view get the same parameter list.
                    Rpt.PARAMETROS = new ParametroView().GetParametros(connectionString, string.Format("VISAO={0}", Rpt.VIEW_BD));


                    if (Rpt.PARAMETROS.Count > 0)
                    {

                        //Busca os parametros defindos em BD.
                        Panel pnlParametros = this.MontaPainelParametros(Rpt.PARAMETROS, "Gerar");

                        // The same ID and view-state settings are applied in the postback branch,
                        // so the rebuilt control tree matches the one sent on the first load.
                        pnlParametros.ID = "pnlParametros";
                        pnlParametros.CssClass = "";
                        pnlParametros.EnableViewState = true;
                        pnlParametros.ViewStateMode = ViewStateMode.Enabled;
                        if (pnlParametros != null)
                        {
                            this.PnlCamposParametros.ContentTemplateContainer.Controls.Add(pnlParametros);
                        }
                    }
                    else
                    {
                        // Without parameters the tags are fetched with an empty value list. The
                        // replacement writes into Rpt.HTML itself, so the copy saved to Session
                        // already holds the filled text.
                        Rpt.TAGVALORES = new TagValores().GetTagsValores(Rpt.COD, Rpt.NOME_VIEW, "", connectionString);
                        if (Rpt.COD > 0)
                        {
                            foreach (TagValores item in Rpt.TAGVALORES)
                            {
                                // Each TAG string is replaced by its VALOR in list order. A
                                // template "<b>#T#</b>" with TAG "#T#" and VALOR "10" becomes
                                // "<b>10</b>". A value that contains a later tag is itself
                                // replaced by that later entry.
                                Rpt.HTML = Rpt.HTML.Replace(item.TAG, item.VALOR);
                            }
                        }
                        // Label renders Text without HTML encoding, so the template's markup
                        // displays as markup.
                        this.lblRel.Text = Rpt.HTML;
                        // With nothing to enter, the first tab is hidden.
                        this.TabRelatorio.Tabs[0].Visible = false;
                    }
                }
                else
                {
                    this.lblRel.Text = "NÃO FORAM ENCONTRADOS DADOS";
                }
                // Stored even when null, so a later postback finds null and builds no panel.
                Session["Rpt"] = Rpt;
            }
            else
            {
                Rpt = (RelatorioHtml)Session["Rpt"];
                // Controls created in code are not kept between requests. They must be built again
                // here, before event handling, so posted values and validators are restored and
                // btnGerar_Click can find the inputs.
                if (Rpt != null && Rpt.PARAMETROS.Count > 0)
                {

                    //Busca os parametros defindos em BD.
                    Panel pnlParametros = this.MontaPainelParametros(Rpt.PARAMETROS, "Gerar");
                    pnlParametros.ID = "pnlParametros";
                    pnlParametros.CssClass = "";
                    pnlParametros.EnableViewState = true;
                    pnlParametros.ViewStateMode = ViewStateMode.Enabled;
                    if (pnlParametros != null)
                    {
                        this.PnlCamposParametros.ContentTemplateContainer.Controls.Add(pnlParametros);
                    }
                }
            }
            // Refreshed on every load, postbacks included, so the partial update always carries
            // the rebuilt panel.
            PnlParans.Update();
        }




        /// <summary>
        /// Builds one wrapper panel per parameter, holding a caption label and an input chosen by
        /// TIPOEB. Each input gets ID "P" plus PARAMETRO, so parameter DT1 gives PDT1, the name
        /// btnGerar_Click searches for. Validators join the grupo validation group ("Gerar" from
        /// Page_Load). An exception stops the loop and shows the message, and the panel built so
        /// far is still returned.
        /// </summary>
        protected Panel MontaPainelParametros(List<ParametroView> campos, string grupo)
        {
            Panel pnlRetorno = new Panel();

            try
            {
                //Passa por todos os campos que devem ser montados dentro docontainer
                foreach (ParametroView item in campos)
                {

                    Panel pnlCampos = new Panel();
                    // Every control ID is built from PARAMETRO with a fixed prefix (PNLP, lbP, P,
                    // rf and others), so PARAMETRO has to differ between the parameters of one
                    // report.
                    pnlCampos.ID = string.Format("PNLP{0}", item.PARAMETRO);
                    pnlCampos.CssClass = "Campos";
                    pnlCampos.ViewStateMode = ViewStateMode.Enabled;

                    Label lbl = new Label();
                    lbl.ID = string.Format("lbP{0}", item.PARAMETRO);
                    lbl.Text = item.NOME_TELA;
                    lbl.CssClass = "descricao";
                    lbl.Visible = true;

                    pnlCampos.Controls.Add(lbl);

                    //montar campos dependendo de cada um
                    switch (item.TIPOEB)
                    {
                        // Shows NOME_TELA in a second label. Because its ID also starts with P,
                        // btnGerar_Click sends that label text as a value.
                        case (int)ebTipoDado.TIPO_CADEIADEDUAS:
                            {
                                //Montar um label
                                Label lblGrid = new Label();
                                lblGrid.ID = string.Format("P{0}", item.PARAMETRO);
                                lblGrid.Text = item.NOME_TELA;
                                lblGrid.CssClass = "valor";
                                pnlCampos.Controls.Add(lblGrid);
                            }
                            break;
                        case (int)ebTipoDado.TIPO_TEXTO:
                            {
                                //Montar campo TEXTBOX
                                TextBox txtGrid = new TextBox();
                                txtGrid.ID = string.Format("P{0}", item.PARAMETRO);
                                txtGrid.CssClass = "valor";
                                // The integer TAMANHO becomes a width in pixels.
                                txtGrid.Width = item.TAMANHO;
                                pnlCampos.Controls.Add(txtGrid);

                                if (item.OBRIGATORIO)
                                {
                                    RequiredFieldValidator rf = new RequiredFieldValidator();
                                    rf.ID = string.Format("rf{0}", item.PARAMETRO);
                                    rf.ControlToValidate = txtGrid.ID;
                                    rf.ErrorMessage = item.NOME_TELA;
                                    // With an empty InitialValue, a box left blank or holding only
                                    // spaces fails. That makes IsValid false and stops
                                    // btnGerar_Click.
                                    rf.InitialValue = "";
                                    rf.Text = "*OBRIGATÓRIO";
                                    rf.ValidationGroup = grupo;
                                    rf.CssClass = "obrigatorio";
                                    pnlCampos.Controls.Add(rf);
                                }

                            }
                            break;

                        // Builds the same textbox and validator as TIPO_TEXTO; nothing here
                        // changes the letter case.
                        case (int)ebTipoDado.TIPO_TEXTO_MAI:
                            {
                                //Montar campo TEXTBOX
                                TextBox txtGrid = new TextBox();
                                txtGrid.ID = string.Format("P{0}", item.PARAMETRO);
                                txtGrid.CssClass = "valor";
                                txtGrid.Width = item.TAMANHO;
                                pnlCampos.Controls.Add(txtGrid);

                                if (item.OBRIGATORIO)
                                {
                                    RequiredFieldValidator rf = new RequiredFieldValidator();
                                    rf.ID = string.Format("rf{0}", item.PARAMETRO);
                                    rf.ControlToValidate = txtGrid.ID;
                                    rf.ErrorMessage = item.NOME_TELA;
                                    rf.InitialValue = "";
                                    rf.Text = "*OBRIGATÓRIO";
                                    rf.ValidationGroup = grupo;
                                    rf.CssClass = "obrigatorio";
                                    pnlCampos.Controls.Add(rf);
                                }

                            }
                            break;
                        case (int)ebTipoDado.TIPO_LOOKUP:
                            {
                                //Montar campo drropdawList
                                DropDownList ddlCampo = new DropDownList();
                                ddlCampo.ID = string.Format("P{0}", item.PARAMETRO);
                                ddlCampo.CssClass = "";
                                ddlCampo.Width = item.TAMANHO;
                                // The blank first entry leaves the list unselected at start.
                                // Together with InitialValue "" below, the required check fails
                                // while it stays chosen.
                                ddlCampo.Items.Add("");

                                pnlCampos.Controls.Add(ddlCampo);

                                // Options come from a related table only when both TABELA_REL and
                                // CAMPO_REL are positive. Otherwise the fixed VALORES text is
                                // used, and with neither the list holds only the blank entry.
                                if (item.TABELA_REL > 0 && item.CAMPO_REL > 0)
                                {
                                    if (!string.IsNullOrEmpty(item.FILTRO_RELACAO))
                                    {
                                        // A filter "CLI = USUARIOINFO" with user COD 7 becomes
                                        // "CLI = 7". The parameter's own filter is rewritten, and
                                        // that rewritten text is also what the lookup control
                                        // receives below.
                                        item.FILTRO_RELACAO = item.FILTRO_RELACAO.Replace("USUARIOINFO", USUARIOINFO.COD.ToString());
                                    }
                                    List<valores_relacionamento> relacionamentos = new valores_relacionamento().Get_Relacionamentos(item.TABELA_REL, item.CAMPO_REL, item.FILTRO_RELACAO, connectionString);

                                    // Up to 99 rows fill the list directly. At 100 or more the
                                    // list keeps only its blank entry, and a magnifier button
                                    // opens a lookup popup instead.
                                    if (relacionamentos.Count < 100)
                                    {
                                        foreach (valores_relacionamento rel in relacionamentos)
                                        {
                                            ddlCampo.Items.Add(new ListItem(rel.TEXTO, rel.VALOR.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        ////btn que abre a telinha do lockup
                                        ImageButton ibtnLk = new ImageButton();
                                        ibtnLk.ID = string.Format("btnLockup{0}", item.PARAMETRO);
                                        ibtnLk.ImageUrl = "~/imagens/lupa.png";
                                        ibtnLk.Width = 15;
                                        ibtnLk.Style.Add(HtmlTextWriterStyle.MarginLeft, "5px");
                                        ibtnLk.ImageAlign = ImageAlign.AbsMiddle;
                                        pnlCampos.Controls.Add(ibtnLk);

                                        //Montar painel que conterá o control do Lockup
                                        Panel pnlLockup = new Panel();
                                        pnlLockup.ID = string.Format("pnlLockup{0}", item.PARAMETRO);
                                        pnlLockup.CssClass = "content_detalhe";


                                        // LoadControl is used so the .ascx markup of the user
                                        // control is instantiated along with its class.
                                        Gestor.User_Controls.Lockup lk = (Gestor.User_Controls.Lockup)Page.LoadControl(@"~/User_Controls/Lockup.ascx");

                                        string Nometabela = new tabela().Get_tabelaByCod(item.TABELA_REL, connectionString).NOME;
                                        lk.ID = string.Format("lk{0}{1}", Nometabela, item.PARAMETRO);
                                        lk.CONNECTIONSTRING = connectionString;
                                        // These values point the lookup at the dropdown built
                                        // above (same P-prefixed ID) and at the update panel that
                                        // holds all fields. They also pass the table, the field
                                        // and the filter it searches with.
                                        lk.CAMPOLOCKUP = string.Format("P{0}", item.PARAMETRO);
                                        lk.PAINELCONTENT = "PnlCamposParametros"; //painel que coteiner todos os campos do generico
                                        lk.NOMECAMPO = item.PARAMETRO;
                                        lk.TABELAREL = item.TABELA_REL;
                                        lk.CAMPOREL = item.CAMPO_REL;
                                        lk.NOMETABELA = Nometabela;
                                        lk.FILTRODADOS = item.FILTRO_RELACAO;




                                        pnlLockup.Controls.Add(lk);

                                        //Montar panel contendo o botão de cancelar o Lockup
                                        Panel pnlFechar = new Panel();
                                        pnlFechar.ID = string.Format("pnlFechar{0}", item.PARAMETRO);
                                        pnlFechar.Style.Add(HtmlTextWriterStyle.TextAlign, "Center");
                                        Button btnLkCancelar = new Button();
                                        btnLkCancelar.ID = string.Format("btnFechar{0}", item.PARAMETRO);
                                        btnLkCancelar.Text = "Cancelar";
                                        btnLkCancelar.CssClass = "btn btn-primary";
                                        pnlFechar.Controls.Add(btnLkCancelar);

                                        pnlLockup.Controls.Add(pnlFechar);
                                        pnlCampos.Controls.Add(pnlLockup);

                                        //Montar o control de popup extender do lockup
                                        AjaxControlToolkit.ModalPopupExtender mpeLk = new AjaxControlToolkit.ModalPopupExtender();
                                        mpeLk.ID = string.Format("modalLockup{0}", item.PARAMETRO);
                                        mpeLk.TargetControlID = ibtnLk.ID;
                                        mpeLk.CancelControlID = btnLkCancelar.ID;
                                        mpeLk.PopupControlID = pnlLockup.ID;
                                        mpeLk.DropShadow = true;
                                        mpeLk.BackgroundCssClass = "fundo_modal";

                                        pnlCampos.Controls.Add(mpeLk);
                                    }

                                }
                                else if (!string.IsNullOrEmpty(item.VALORES))
                                {
                                    //campos do tipo DDL, mas serão definidos por dados informados pelo usuario
                                    // no cadastro: Ex: 1=OPCAO 1;2=OPCAO 2
                                    List<string> lista = item.VALORES.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    foreach (string itempar in lista)
                                    {
                                        string[] valores = itempar.Split('=');
                                        // "1=OPCAO 1" gives text "OPCAO 1" with value "1". An
                                        // entry without '=' such as "X" uses "X" for both. In
                                        // "a=b=c" the part after the second '=' is dropped.
                                        ddlCampo.Items.Add(new ListItem(valores.Length > 1 ? valores[1] : valores[0], valores[0]));
                                    }
                                }

                                if (item.OBRIGATORIO)
                                {
                                    RequiredFieldValidator rf = new RequiredFieldValidator();
                                    rf.ID = string.Format("rf{0}", item.PARAMETRO);
                                    rf.ControlToValidate = ddlCampo.ID;
                                    rf.ErrorMessage = item.NOME_TELA;
                                    rf.InitialValue = "";
                                    rf.Text = "*OBRIGATÓRIO";
                                    rf.ValidationGroup = grupo;
                                    rf.CssClass = "obrigatorio";
                                    pnlCampos.Controls.Add(rf);
                                }

                            }
                            break;
                        case (int)ebTipoDado.TIPO_CHECKLIST:
                            {
                                //Montar checkList
                                CheckBoxList ckbListCampo = new CheckBoxList();
                                ckbListCampo.ID = string.Format("P{0}", item.PARAMETRO);
                                ckbListCampo.CssClass = "";
                                ckbListCampo.Width = item.TAMANHO;

                                pnlCampos.Controls.Add(ckbListCampo);

                                if (item.TABELA_REL > 0 && item.CAMPO_REL > 0)
                                {
                                    if (!string.IsNullOrEmpty(item.FILTRO_RELACAO))
                                    {
                                        item.FILTRO_RELACAO = item.FILTRO_RELACAO.Replace("USUARIOINFO", USUARIOINFO.COD.ToString());
                                    }
                                    List<valores_relacionamento> relacionamentos = new valores_relacionamento().Get_Relacionamentos(item.TABELA_REL, item.CAMPO_REL, item.FILTRO_RELACAO, connectionString);
                                    // Lays items out in about ten rows: 25 rows give
                                    // Math.Ceiling(2.5) = 3 columns. With no rows the value is 0,
                                    // the control's default.
                                    ckbListCampo.RepeatColumns = (int)Math.Ceiling((double)relacionamentos.Count / 10);
                                    ckbListCampo.Style.Add("white-space", "nowrap");

                                    foreach (valores_relacionamento rel in relacionamentos)
                                    {
                                        ckbListCampo.Items.Add(new ListItem(rel.TEXTO, rel.VALOR.ToString()));
                                    }
                                }


                                if (item.OBRIGATORIO)
                                {
                                    // Uma lista de marcar não tem valor para o RequiredFieldValidator: o servidor confere se algum item foi marcado.
                                    CustomValidator rf = new CustomValidator();
                                    rf.ID = string.Format("rf{0}", item.PARAMETRO);
                                    // The handler captures this build's list. SelectedIndex is -1
                                    // when nothing is ticked, and the check runs only on the
                                    // server during validation, before IsValid is read in
                                    // btnGerar_Click.
                                    rf.ServerValidate += (s, a) => a.IsValid = ckbListCampo.SelectedIndex >= 0;
                                    rf.ErrorMessage = item.NOME_TELA;
                                    rf.Text = "*OBRIGATÓRIO";
                                    rf.ValidationGroup = grupo;
                                    rf.CssClass = "obrigatorio";
                                    pnlCampos.Controls.Add(rf);
                                }

                            }
                            break;
                        case (int)ebTipoDado.TIPO_BOOLEANO:
                            {
                                RadioButtonList radioCampo = new RadioButtonList();
                                radioCampo.ID = string.Format("P{0}", item.PARAMETRO);
                                radioCampo.CssClass = "valor";
                                // Sim posts the value 1 and Não the value 0.
                                radioCampo.Items.Add(new ListItem("Sim", "1"));
                                radioCampo.Items.Add(new ListItem("Não", "0"));
                                radioCampo.RepeatDirection = RepeatDirection.Horizontal;
                                radioCampo.SelectedValue = "2";

                                radioCampo.EnableViewState = true;
                                // Picking an option does not post back; the value is read when
                                // Gerar is pressed.
                                radioCampo.AutoPostBack = false;
                                pnlCampos.Controls.Add(radioCampo);
                            }
                            break;
                        case (int)ebTipoDado.TIPO_DATETIME:
                            {
                                //Montar campo TEXTBOX
                                TextBox txtGrid = new TextBox();
                                txtGrid.ID = string.Format("P{0}", item.PARAMETRO);
                                txtGrid.CssClass = "valor";
                                txtGrid.Width = item.TAMANHO;


                                pnlCampos.Controls.Add(txtGrid);

                                AjaxControlToolkit.CalendarExtender calenderExtender = new AjaxControlToolkit.CalendarExtender();
                                calenderExtender.ID = string.Format("ceP{0}", item.PARAMETRO);
                                // The textbox itself is the popup trigger, so clicking into the
                                // field opens the calendar.
                                calenderExtender.PopupButtonID = txtGrid.ID;
                                calenderExtender.TargetControlID = txtGrid.ID;
                                // ClearTime drops the time part of a picked date, so the box holds
                                // only the day.
                                calenderExtender.ClearTime = true;
                                calenderExtender.ViewStateMode = ViewStateMode.Enabled;
                                pnlCampos.Controls.Add(calenderExtender);

                                AjaxControlToolkit.MaskedEditExtender mask = new AjaxControlToolkit.MaskedEditExtender();
                                mask.ID = string.Format("maskP{0}", item.PARAMETRO);
                                mask.EnableViewState = true;
                                // The mask holds two digits, two digits and four digits, separated
                                // by slashes. MaskType Date makes the extender treat the text as a
                                // date.
                                mask.Mask = "99/99/9999";

                                mask.MaskType = AjaxControlToolkit.MaskedEditType.Date;
                                mask.TargetControlID = txtGrid.ID;
                                mask.ViewStateMode = ViewStateMode.Enabled;

                                pnlCampos.Controls.Add(mask);

                                if (item.OBRIGATORIO)
                                {
                                    RequiredFieldValidator rf = new RequiredFieldValidator();
                                    rf.ID = string.Format("rf{0}", item.PARAMETRO);
                                    rf.ControlToValidate = txtGrid.ID;
                                    rf.ErrorMessage = item.NOME_TELA;
                                    rf.InitialValue = "";
                                    rf.Text = "*OBRIGATÓRIO";
                                    rf.ValidationGroup = grupo;
                                    rf.CssClass = "obrigatorio";
                                    pnlCampos.Controls.Add(rf);
                                }

                            }
                            break;
                        // Builds exactly the same textbox, calendar, mask and validator as
                        // TIPO_DATETIME.
                        case (int)ebTipoDado.TIPO_DATETIME_SD:
                            {
                                //Montar campo TEXTBOX
                                TextBox txtGrid = new TextBox();
                                txtGrid.ID = string.Format("P{0}", item.PARAMETRO);
                                txtGrid.CssClass = "valor";
                                txtGrid.Width = item.TAMANHO;
                                pnlCampos.Controls.Add(txtGrid);
                                AjaxControlToolkit.CalendarExtender calenderExtender = new AjaxControlToolkit.CalendarExtender();
                                calenderExtender.ID = string.Format("ceP{0}", item.PARAMETRO);
                                calenderExtender.PopupButtonID = txtGrid.ID;
                                calenderExtender.TargetControlID = txtGrid.ID;
                                calenderExtender.ClearTime = true;
                                calenderExtender.ViewStateMode = ViewStateMode.Enabled;

                                pnlCampos.Controls.Add(calenderExtender);



                                AjaxControlToolkit.MaskedEditExtender mask = new AjaxControlToolkit.MaskedEditExtender();
                                mask.ID = string.Format("maskP{0}", item.PARAMETRO);
                                mask.EnableViewState = true;
                                mask.Mask = "99/99/9999";
                                mask.MaskType = AjaxControlToolkit.MaskedEditType.Date;
                                mask.TargetControlID = txtGrid.ID;
                                mask.ViewStateMode = ViewStateMode.Enabled;
                                pnlCampos.Controls.Add(mask);
                                if (item.OBRIGATORIO)
                                {
                                    RequiredFieldValidator rf = new RequiredFieldValidator();
                                    rf.ID = string.Format("rf{0}", item.PARAMETRO);
                                    rf.ControlToValidate = txtGrid.ID;
                                    rf.ErrorMessage = item.NOME_TELA;
                                    rf.InitialValue = "";
                                    rf.Text = "*OBRIGATÓRIO";
                                    rf.ValidationGroup = grupo;
                                    rf.CssClass = "obrigatorio";
                                    pnlCampos.Controls.Add(rf);
                                }

                            }
                            break;
                        // These types get only the caption label, and no input with a P-prefixed
                        // ID is created.
                        case (int)ebTipoDado.TIPO_NUMERICO:
                            {
                                break;
                            }
                        case (int)ebTipoDado.TIPO_NUMERICO_DEC:
                            {
                                break;
                            }
                        case (int)ebTipoDado.TIPO_OCULTO:
                            {
                                break;
                            }
                        case (int)ebTipoDado.TIPO_AUTOINCREMENTAL:
                            {
                                break;
                            }
                        default:
                            break;
                    }

                    // Every parameter adds a wrapper, even an unknown type, which then holds only
                    // its caption.
                    pnlRetorno.Controls.Add(pnlCampos);
                }
            }
            catch (Exception ex)
            {
                // On failure the message is shown and the loop stops, so later parameters get no
                // wrapper.
                BaseMaster b = new BaseMaster();
                b.Page = this.Page;
                b.HandlerMessage(ex.Message);
            }

            return pnlRetorno;
        }

        /// <summary>
        /// Gathers the parameter values, then renders either bank slips or the filled HTML into
        /// lblRel, and switches to the second tab.
        /// </summary>
        protected void btnGerar_Click(object sender, EventArgs e)
        {
            try
            {
                // When a required field or the checkbox rule fails, nothing is generated and the
                // validators show their marks.
                if (!this.IsValid) return;
                string str_campos = string.Empty;

                // Rpt was reloaded from Session in Page_Load. The order of PARAMETROS sets the
                // order of the values in the list.
                foreach (ParametroView item in Rpt.PARAMETROS)
                {
                    object ctr = this.FindCtr(this.PnlCamposParametros.Controls, string.Format("P{0}", item.PARAMETRO), new object(), false);
                    if (ctr != null)
                    {
                        // Values are joined with commas, each in single quotes with inner quotes
                        // doubled. Inputs 10 and d'água give "'10','d''água'". For list controls
                        // Text returns the selected value, and Convert.ToString turns a null into
                        // "".
                        str_campos += str_campos == string.Empty ? "" : ",";
                        str_campos += string.Format("'{0}'", Convert.ToString(ctr.GetType().GetProperty("Text").GetValue(ctr, null)).Replace("'", "''"));
                    }
                }

                if (Rpt.TIPO_REL.Equals(tipo_relatorio.BOLETO))
                {
                    // One slip is built for each row returned for the view with these values.
                    List<DadosBoleto> boletos = new DadosBoleto().Get_BoletosV2(Rpt.NOME_VIEW, str_campos, CONNECTIONSTRING);

                    foreach (DadosBoleto item in boletos)
                    {
                        BoletoNet.BoletoBancario boletoBancario = this.GeraBoleto(item, false);

                        if (boletoBancario == null)
                        {
                            // A slip that cannot be built stops the loop. The catch below shows
                            // the message.
                            throw new Exception("Erro ao tentar gerar o boleto!");
                        }

                        Panel pnlBoleto = new Panel();
                        pnlBoleto.Controls.Add(boletoBancario);

                        Panel pnlBorda = new Panel();
                        // The empty panel after each slip carries a page break, so printing puts
                        // every slip on its own page.
                        pnlBorda.Style.Add("page-break-after", "always");


                        this.lblRel.Controls.Add(pnlBoleto);
                        this.lblRel.Controls.Add(pnlBorda);
                    }
                }
                else if (Rpt.TIPO_REL.Equals(tipo_relatorio.HTML))
                {


                    // In the HTML path the tags are fetched with the collected values. The
                    // replacement works on a local copy, so Rpt.HTML in Session stays the unfilled
                    // template for the next run.
                    Rpt.TAGVALORES = new TagValores().GetTagsValores(Rpt.COD, Rpt.NOME_VIEW, str_campos, connectionString);

                    string relatorioHtml = Rpt.HTML;
                    if (Rpt.COD > 0)
                    {
                        foreach (TagValores item in Rpt.TAGVALORES)
                        {
                            relatorioHtml = relatorioHtml.Replace(item.TAG, item.VALOR);
                        }
                    }

                    this.lblRel.Text = relatorioHtml;
                }
                // Shows the result on the second tab and refreshes upcontet so the partial
                // postback sends it.
                this.TabRelatorio.ActiveTabIndex = 1;
                this.upcontet.Update();
            }
            catch (Exception ex)
            {
                BaseMaster m = new BaseMaster() { Page = this.Page };
                m.HandlerMessage(ex.Message);
            }
        }


    }
}
