/*
 * Builds an edit form at run time from the screen-field metadata of the table named in tabela,
 * points a grid's data source at every row of that table, and fills the form from the row picked
 * in the grid. On the first request Page_Init reads the table and its fields, creates one panel
 * per visible field holding a caption and an input chosen by TIPO_CAMPO, and keeps the finished
 * panel in Session["pnlMestre"]. Postbacks reuse that stored panel, and every request puts it into
 * the upcontet UpdatePanel. Selecting a grid row runs SetaValores, which loads that row's values
 * and writes each into the input found by its type prefix plus field name.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Gestor.Classes;
using System.Data.SqlClient;
using ComumWeb;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;

namespace Gestor.User_Controls
{
    public class CadastroItens : System.Web.UI.UserControl
    {
        /// <summary>
        /// The generated form: built on the first request and restored from Session on postbacks.
        /// MestreDetalhe reads and writes the same Session key, so both controls share one stored
        /// form per session.
        /// </summary>
        private Panel pnlMestre;
        /// <summary>
        /// Names both the table the grid's query reads and the metadata entry the form is built
        /// from; Page_Init skips both when it is null or empty.
        /// </summary>
        string tabela = "ITENS_ORCAMENTO";

        protected UpdatePanel upcontet;
        protected Panel pnlContent;
        protected Panel pnlresuldado;
        protected SqlDataSource dsResultado;
        protected GridView gvDados;

        protected void Page_Init(object sender, EventArgs e)
         {

             // ConnectionStrings returns null for a missing BDGESTOR entry, so ToString throws
             // here before anything else runs.
             string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

             if (!string.IsNullOrEmpty(tabela))
             {
                 Page.Title = tabela;
                 dsResultado.ConnectionString = connectionString;
                 // With the current tabela value the command reads SELECT * From ITENS_ORCAMENTO.
                 dsResultado.SelectCommand = string.Format("SELECT * From {0}", tabela);

             }
             // Dynamic controls must be back in the tree on each request before view state and
             // posted values load, so a postback takes the stored panel instead of rebuilding it
             // from the database.
             if (IsPostBack)
             {

                 pnlMestre = (Panel)Session["pnlMestre"];
                 // Mono keeps the first request's page in these controls: they are set on this one.
                 Action<Control> pagina = null; pagina = c => { c.Page = Page; foreach (Control f in c.Controls) pagina(f); };
                 if (pnlMestre != null) pagina(pnlMestre);
             }
             else if (!string.IsNullOrEmpty(tabela))
             {
                 tabela T = new tabela();
                 // The table record supplies COD, the key by which Get_allcampos looks up the
                 // table's screen fields.
                 T = T.Get_tabelaByName(tabela, connectionString);

                 campo_tela C = new campo_tela();
                 List<campo_tela> LC = C.Get_allcampos(T.COD, connectionString);
                 pnlMestre = new Panel();
                 pnlMestre.ID = "pnlMestre";
                 pnlMestre.CssClass = "content_itens";
                 pnlMestre.EnableViewState = true;

                 foreach (campo_tela campo in LC)
                 {
                     // Fields with VISIVEL false get no controls, so SetaValores later finds
                     // nothing for them and passes their values over.
                     if (campo.VISIVEL)
                     {

                         #region Implementação dos campos

                         Panel pnl = new Panel();
                         pnl.CssClass = "Campos";
                         // The panel takes the field name as its ID and each input adds a type
                         // prefix: a text field named NOME gives panel NOME, caption lbNOME and
                         // text box txtNOME.
                         pnl.ID = campo.NOME_CAMPO;
                         pnl.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;

                         // Every field gets a caption label with ID "lb" plus the field name.
                         // SetaValores writes a label field's value into its second label, "etq"
                         // plus the field name.
                         Label l = new Label();
                         l.ID = string.Format("lb{0}", campo.NOME_CAMPO);
                         l.Text = campo.NOME_CAPTION;
                         l.CssClass = "descricao";
                         l.Visible = true;
                         pnl.Controls.Add(l);

                         // Any type without a case here, Data among them, ends up with only its
                         // caption label.
                         switch (campo.TIPO_CAMPO)
                         {
                             case (int)tipo_campo.Etiqueta:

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

                                 break;

                             case (int)tipo_campo.ListaCombo:
                                 DropDownList ddll = new DropDownList();
                                 ddll.ID = string.Format("ddl{0}", campo.NOME_CAMPO);
                                 ddll.CssClass = "valor";
                                 ddll.Width = campo.TAMANHO_CAMPO;
                                 ddll.Enabled = campo.EDITAVEL;
                                 // This blank item, value "", is what SetaValores selects when a
                                 // stored value matches no option.
                                 ddll.Items.Add("");
                                 // Every combo field lists the tipo_campo members: the text is the
                                 // member's description and the value its number as text, so a
                                 // member equal to 3 gives value "3". Convert.ToInt16 throws
                                 // OverflowException for a member outside the short range.
                                 foreach (string item in Enum.GetNames(typeof(tipo_campo)))
                                 {
                                     short cod = Convert.ToInt16(Enum.Parse(typeof(tipo_campo), item));
                                     string desc = Classes.Enum<tipo_campo>.Description((tipo_campo)Enum.Parse(typeof(tipo_campo), item));

                                     ddll.Items.Add(new ListItem(desc, cod.ToString()));
                                 }
                                 pnl.Controls.Add(ddll);

                                 break; //Fim ListaCombo

                             case (int)tipo_campo.CaixaVerificacao:

                                 CheckBox cbx = new CheckBox();
                                 cbx.ID = string.Format("chk{0}", campo.NOME_CAMPO);
                                 cbx.CssClass = "valor";
                                 cbx.Width = campo.TAMANHO_CAMPO;
                                 cbx.Enabled = campo.EDITAVEL;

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

                                 // Items come from the tipo_pessoa members as description and
                                 // numeric code; the first one is preselected below.
                                 foreach (string item in Enum.GetNames(typeof(tipo_pessoa)))
                                 {
                                     short cod = Convert.ToInt16(Enum.Parse(typeof(tipo_pessoa), item));
                                     string desc = Classes.Enum<tipo_pessoa>.Description((tipo_pessoa)Enum.Parse(typeof(tipo_pessoa), item));
                                     rbl.Items.Add(new ListItem(desc, cod.ToString()));
                                 }
                                 pnl.Controls.Add(rbl);
                                 rbl.SelectedIndex = 0;

                                 break; //Fim RadioButton

                             case (int)tipo_campo.RadioButtonH:
                                 RadioButtonList rblSexo = new RadioButtonList();
                                 rblSexo.ID = string.Format("rbl{0}", campo.NOME_CAMPO);
                                 rblSexo.Text = campo.NOME_CAPTION;
                                 rblSexo.CssClass = "valor";
                                 rblSexo.Width = campo.TAMANHO_CAMPO;
                                 rblSexo.Enabled = campo.EDITAVEL;
                                 rblSexo.RepeatDirection = RepeatDirection.Horizontal;

                                 // Items come from the sexo members; unlike the RadioButton case,
                                 // nothing is preselected.
                                 foreach (string item in Enum.GetNames(typeof(sexo)))
                                 {
                                     short cod = Convert.ToInt16(Enum.Parse(typeof(sexo), item));
                                     string desc = Classes.Enum<sexo>.Description((sexo)Enum.Parse(typeof(sexo), item));
                                     rblSexo.Items.Add(new ListItem(desc, cod.ToString()));
                                 }
                                 pnl.Controls.Add(rblSexo);

                                 break; //Fim RadioButtonH

                             default:
                                 break;
                         }
                         #endregion

                         pnlMestre.Controls.Add(pnl);

                     }
                 }

                 // Stored so that postbacks can restore this same control tree instead of querying
                 // the metadata again.
                 Session["pnlMestre"] = pnlMestre;

             }

             if (pnlMestre != null)
             {
                 // Runs on every request, so the new or restored form is part of the page before
                 // view state loads.
                 upcontet.ContentTemplateContainer.Controls.Add(pnlMestre);
             }

             // UpdatePanel.Update throws unless the panel's UpdateMode is Conditional.
             upcontet.Update();

         }
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Raised when a grid row is selected; the form is then filled from that row.
        /// </summary>
        protected void gvDados_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetaValores();

        }

        private void SetaValores()
        {

            // COD has to be among the grid's DataKeyNames; a null key value converts to 0.
            int COD = Convert.ToInt32(gvDados.DataKeys[gvDados.SelectedIndex].Values["COD"]);

            campos_dados CD = new campos_dados();
            string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
            // Each returned item carries a field name, its TIPO_CAMPO and the chosen row's value
            // as text.
            List<campos_dados> lcdados = CD.Get_Dados(tabela, COD, connectionString);

            // Values are written into the form built in Page_Init and stored as Session["pnlMestre"].
            pnlContent = ((Panel)Session["pnlMestre"]);
            foreach (campos_dados campo in lcdados)
            {
                // Values without a TIPO_CAMPO are skipped, since the type decides which ID prefix
                // to look for.
                if (campo.TIPO_CAMPO.HasValue)
                {
                    switch (campo.TIPO_CAMPO.GetValueOrDefault())
                    {
                        case (int)tipo_campo.Etiqueta:

                            #region Etiqueta
                            // The stored value replaces the caption copy the etq label was created
                            // with.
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
                                // Assigning a SelectedValue that no item has throws, so an unknown
                                // value such as "99" selects the blank first item instead.
                                ddlCombo.SelectedValue = (ddlCombo.Items.FindByValue(campo.VALOR)) != null ? campo.VALOR : "" ;

                            }
                            break;

                            #endregion

                        case (int)tipo_campo.CaixaVerificacao:

                            #region Caixa Verificação
                            CheckBox chk = (CheckBox)pnlContent.FindControl(string.Format("chk{0}", campo.NOME_CAMPO));

                            if (chk != null)
                            {
                                // Only "True" checks it (ignoring case and surrounding spaces); an empty
                                // (NULL) or numeric value leaves it unchecked.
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
                                // IndexOf of a null item gives -1, so a value not in the list
                                // clears the selection.
                                rbl.SelectedIndex = rbl.Items.IndexOf(rbl.Items.FindByValue(campo.VALOR));
                            }
                            break;
                            #endregion

                        default:
                            break;
                    }

                }
            }

            // The filled panel is also kept under the pnlContent Session key.
            Session["pnlContent"] = pnlContent;
            upcontet.ContentTemplateContainer.Controls.Add(pnlContent);
            upcontet.Update();

        }
    }
}
