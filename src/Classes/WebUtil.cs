using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit.HTMLEditor;

namespace Gestor.Classes
{
    /// <summary>
    /// Generic form engine over the controls that Base.MontaPainel (ids prefix + table + field) and
    /// Base.MontaPainelPesquisa (ids prefix + "P" + table + field) build.
    /// </summary>
    public class WebUtil
    {
        /// <summary>
        /// pt-BR is used both to parse dates typed as day/month/year and to read decimals that
        /// contain a comma.
        /// </summary>
        static readonly CultureInfo ptBR = new CultureInfo("pt-BR");
        /// <summary>
        /// Exact formats for search dates; the second also accepts a day or month written with a
        /// single digit.
        /// </summary>
        static readonly string[] formatosData = { "dd/MM/yyyy", "d/M/yyyy" };
        /// <summary>
        /// Shown when a picture field has no stored file; LimpaCamposTelaV2 resets pictures to it
        /// as well.
        /// </summary>
        const string semImagem = "~/imagens/semImagem.jpg";

        /// <summary>
        /// Loads record cod of tabela. Get_Dados returns every field with its kind and stored value
        /// as text, and each kind writes that value to the control found by its prefix. codUsuario
        /// only feeds the list filters.
        /// </summary>
        public void SetaValoresV2(ref UpdatePanel pnlContent, int cod, string tabela, int codUsuario, string connectionString)
        {
            List<campos_dados> dados = new campos_dados().Get_Dados(tabela, cod, connectionString);
            foreach (campos_dados cp in dados)
            {
                // A null stored value is treated as "", so every branch below can compare it with
                // "" and call Substring without a null check.
                string valor = cp.VALOR ?? "";
                // A field with no kind maps to -1, which no case matches, so its control is left
                // alone.
                switch (cp.TIPO_CAMPO ?? -1)
                {
                    case (int)TpCampos.lb:
                        Label lb = Ctr(pnlContent, "lb", tabela, cp.NOME_CAMPO) as Label;
                        if (lb != null)
                            lb.Text = valor;
                        break;
                    case (int)TpCampos.txt:
                    case (int)TpCampos.num:
                    case (int)TpCampos.valor:
                    case (int)TpCampos.rico:
                        TextBox txt = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        if (txt != null)
                            txt.Text = valor;
                        break;
                    case (int)TpCampos.ddl:
                    case 19:
                        ListControl ddl = Ctr(pnlContent, "ddl", tabela, cp.NOME_CAMPO) as ListControl;
                        if (ddl == null)
                            break;
                        // The list's FILTRO and PARAMETRO_FILTRO attributes are resolved against
                        // the other values of this same record. A filter that still needs a value
                        // comes back null and leaves the list as built.
                        string filtro = ResolveFiltro(ddl.Attributes["FILTRO"], ddl.Attributes["PARAMETRO_FILTRO"], dados, tabela, codUsuario);
                        if (filtro != null)
                            FiltraDrop(pnlContent.Controls, cp.NOME_CAMPO, tabela, filtro, true, connectionString);
                        // Lists shown through the lookup hold only the blank item: the stored one is added.
                        if (valor != "" && ddl.Items.FindByValue(valor) == null)
                            AdicionaItemRelacao(ddl, cp.NOME_CAMPO, tabela, valor, connectionString);
                        // Selection runs after the refill and the added item, so the stored value
                        // can be found; a value with no matching item leaves nothing selected.
                        Seleciona(ddl, valor);
                        break;
                    case 4:
                        CheckBoxList chkl = Ctr(pnlContent, "chkl", tabela, cp.NOME_CAMPO) as CheckBoxList;
                        if (chkl == null)
                            break;
                        // The value is a comma list that is split and trimmed. For example, "3, 7"
                        // checks the items with values 3 and 7 and unchecks every other item.
                        List<string> marcados = valor.Split(',').Select(v => v.Trim()).ToList();
                        foreach (ListItem item in chkl.Items)
                            item.Selected = marcados.Contains(item.Value);
                        break;
                    case (int)TpCampos.chk:
                        CheckBox chk = Ctr(pnlContent, "chk", tabela, cp.NOME_CAMPO) as CheckBox;
                        // Verdadeiro is true only for "1" or "true" in any case, which covers the
                        // "True" and "False" text that SalvaValoresV2 writes.
                        if (chk != null)
                            chk.Checked = Verdadeiro(valor);
                        break;
                    case (int)TpCampos.rblhor:
                    case (int)TpCampos.rblvert:
                        RadioButtonList rbl = Ctr(pnlContent, "rbl", tabela, cp.NOME_CAMPO) as RadioButtonList;
                        if (rbl != null)
                            Seleciona(rbl, valor);
                        break;
                    case (int)TpCampos.cbtxtup:
                    case (int)TpCampos.cbtxtdn:
                        TextBox data = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        // Only the first ten characters are the date ("2024-03-15 00:00:00").
                        if (data != null)
                            data.Text = valor != "" ? DateTime.Parse(valor.Substring(0, 10), ptBR).ToString("dd/MM/yyyy") : "";
                        break;
                    // The stored password is never written back into its box.
                    case (int)TpCampos.senha:
                        break;
                    case (int)TpCampos.rich:
                        Editor html = Ctr(pnlContent, "html", tabela, cp.NOME_CAMPO) as Editor;
                        if (html != null)
                            html.Content = HttpUtility.HtmlDecode(valor);
                        break;
                    case 17:
                        Image img = Ctr(pnlContent, "imgup", tabela, cp.NOME_CAMPO) as Image;
                        if (img == null)
                            break;
                        // Only the file-name part of the stored value is kept, and it is looked up
                        // in the Arquivos folder.
                        string arquivo = valor != "" ? Path.Combine(PastaArquivos(), Path.GetFileName(valor)) : "";
                        bool existe = arquivo != "" && File.Exists(arquivo);
                        // An existing file is inlined as a data URI whose subtype is the
                        // lower-cased extension, so a .PNG file gives data:image/png;base64,…;
                        // otherwise the placeholder is shown.
                        img.ImageUrl = existe ? string.Format("data:image/{0};base64,{1}", Path.GetExtension(arquivo).TrimStart('.').ToLower(), Convert.ToBase64String(File.ReadAllBytes(arquivo))) : semImagem;
                        // ValorSalvo holds the stored name even when the file is missing. While it
                        // is non-empty, SalvaImagem returns it instead of writing a new file.
                        img.Attributes["ValorSalvo"] = valor;
                        // For pictures, the download button is enabled only when the file really
                        // exists on disk.
                        HabilitaDownload(pnlContent, tabela, cp.NOME_CAMPO, existe);
                        break;
                    case 18:
                        TextBox txtArquivo = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        if (txtArquivo != null)
                            txtArquivo.Text = valor;
                        // For this kind, the download button follows whether a value is stored;
                        // the file itself is not checked.
                        HabilitaDownload(pnlContent, tabela, cp.NOME_CAMPO, valor != "");
                        break;
                }
            }
            // The panel is refreshed once, after all controls are set.
            Atualiza(pnlContent);
        }

        /// <summary>
        /// Reads every field of tabela from its control into campos_dados.VALOR, then hands the
        /// whole list to SalvarDados and returns its result. idUsuario and azure are only passed
        /// through.
        /// </summary>
        public int SalvaValoresV2(ref UpdatePanel pnlContent, string tabela, int idUsuario, string connectionString, bool azure)
        {
            campos_dados oCampos = new campos_dados();
            List<campos_dados> campos = oCampos.Get_Campos(tabela, connectionString);
            foreach (campos_dados cp in campos)
            {
                // COD is always read from its text box, whatever kind it has, so SalvarDados
                // receives exactly what that box holds.
                if (string.Equals(cp.NOME_CAMPO, "COD", StringComparison.OrdinalIgnoreCase))
                {
                    TextBox txtCod = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                    if (txtCod != null)
                        cp.VALOR = txtCod.Text.Trim();
                    continue;
                }
                switch (cp.TIPO_CAMPO ?? -1)
                {
                    case (int)TpCampos.lb:
                        Label lb = Ctr(pnlContent, "lb", tabela, cp.NOME_CAMPO) as Label;
                        if (lb != null)
                            cp.VALOR = lb.Text;
                        break;
                    case (int)TpCampos.txt:
                    case (int)TpCampos.num:
                    case (int)TpCampos.rico:
                    case 18:
                        TextBox txt = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        // Mono writes a multi-line box's text after the markup's indentation tabs, which the browser posts back.
                        if (txt != null)
                            cp.VALOR = txt.TextMode == TextBoxMode.MultiLine ? txt.Text.TrimStart('\t') : txt.Text;
                        break;
                    case (int)TpCampos.ddl:
                    case 19:
                    case (int)TpCampos.rblhor:
                    case (int)TpCampos.rblvert:
                        // List kinds share one branch: the ddl control is tried first, then the
                        // rbl one.
                        ListControl lista = (Ctr(pnlContent, "ddl", tabela, cp.NOME_CAMPO) ?? Ctr(pnlContent, "rbl", tabela, cp.NOME_CAMPO)) as ListControl;
                        if (lista != null)
                            cp.VALOR = lista.SelectedValue;
                        break;
                    case 4:
                        CheckBoxList chkl = Ctr(pnlContent, "chkl", tabela, cp.NOME_CAMPO) as CheckBoxList;
                        if (chkl != null)
                            cp.VALOR = string.Join(",", chkl.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value));
                        break;
                    case (int)TpCampos.chk:
                        CheckBox chk = Ctr(pnlContent, "chk", tabela, cp.NOME_CAMPO) as CheckBox;
                        if (chk != null)
                            cp.VALOR = chk.Checked.ToString();
                        break;
                    case (int)TpCampos.cbtxtup:
                    case (int)TpCampos.cbtxtdn:
                        // An empty date box leaves the stored date as it is.
                        TextBox data = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        if (data != null && data.Text.Trim() != "")
                            cp.VALOR = DateTime.Parse(data.Text.Trim(), ptBR).ToString("yyyy-MM-dd");
                        break;
                    case (int)TpCampos.valor:
                        // An empty box saves 0; the decimal is written with a dot.
                        TextBox valor = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        if (valor != null)
                            cp.VALOR = valor.Text.Trim() == "" ? "0" : ParseDecimal(valor.Text.Trim()).ToString(CultureInfo.InvariantCulture);
                        break;
                    case (int)TpCampos.senha:
                        // The password is never shown, so an empty box keeps the stored one.
                        TextBox senha = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        if (senha != null && senha.Text != "")
                            cp.VALOR = senha.Text;
                        break;
                    case (int)TpCampos.rich:
                        Editor html = Ctr(pnlContent, "html", tabela, cp.NOME_CAMPO) as Editor;
                        if (html != null)
                            cp.VALOR = html.Content;
                        break;
                    case 17:
                        Image img = Ctr(pnlContent, "imgup", tabela, cp.NOME_CAMPO) as Image;
                        if (img != null)
                            cp.VALOR = SalvaImagem(img, tabela, cp.NOME_CAMPO);
                        break;
                }
            }
            // VALOR stays null for fields with no control on screen: SalvarDados leaves them as stored.
            return oCampos.SalvarDados(campos, tabela, idUsuario, connectionString, azure);
        }

        /// <summary>
        /// Deletes the record whose code is in the COD box and returns true. An empty box, or a
        /// code of zero or less, returns false without touching the database.
        /// </summary>
        public bool ExcluirRegistroV2(ref UpdatePanel pnlContent, string tabela, string connectionString)
        {
            TextBox txtCod = Texto(pnlContent, tabela, "COD");
            if (txtCod == null || txtCod.Text.Trim() == "")
                return false;
            // int.Parse throws on non-numeric text instead of returning false.
            int cod = int.Parse(txtCod.Text.Trim());
            if (cod <= 0)
                return false;
            new campos_dados().ExcluirDados(connectionString, cod, tabela);
            return true;
        }

        /// <summary>
        /// Resets the control of every field of tabela for a new record; connectionString is used
        /// to read the field list.
        /// </summary>
        public void LimpaCamposTelaV2(ref UpdatePanel pnlContent, string tabela, string connectionString, int codUsuario)
        {
            foreach (campos_dados cp in new campos_dados().Get_Campos(tabela, connectionString))
            {
                switch (cp.TIPO_CAMPO ?? -1)
                {
                    case (int)TpCampos.lb:
                        Label lb = Ctr(pnlContent, "lb", tabela, cp.NOME_CAMPO) as Label;
                        if (lb != null)
                            lb.Text = "";
                        break;
                    case (int)TpCampos.txt:
                    case (int)TpCampos.num:
                    case (int)TpCampos.valor:
                    case (int)TpCampos.rico:
                    case (int)TpCampos.cbtxtup:
                    case 18:
                        TextBox txt = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        if (txt != null)
                            txt.Text = "";
                        // HabilitaDownload does nothing for fields without a dow button, so
                        // calling it for every kind in this group has no effect on them.
                        HabilitaDownload(pnlContent, tabela, cp.NOME_CAMPO, false);
                        break;
                    case (int)TpCampos.cbtxtdn:
                        // This date kind is cleared to today, not emptied.
                        TextBox hoje = Texto(pnlContent, tabela, cp.NOME_CAMPO);
                        if (hoje != null)
                            hoje.Text = DateTime.Now.ToString("dd/MM/yyyy");
                        break;
                    case (int)TpCampos.ddl:
                    case 19:
                        ListControl ddl = Ctr(pnlContent, "ddl", tabela, cp.NOME_CAMPO) as ListControl;
                        if (ddl == null)
                            break;
                        string filtro = ddl.Attributes["FILTRO"] ?? "";
                        // A list that depends on another field goes back to blank and disabled, as built.
                        if (filtro.Contains("@") || filtro.Contains("$"))
                        {
                            ddl.Items.Clear();
                            ddl.Items.Add("");
                            ddl.Enabled = false;
                        }
                        // Passing "" selects the blank item when the list has one; otherwise it
                        // just clears the selection.
                        Seleciona(ddl, "");
                        break;
                    case 4:
                    case (int)TpCampos.rblhor:
                    case (int)TpCampos.rblvert:
                        // One lookup covers three kinds: the chkl control is tried first, then the
                        // rbl one.
                        ListControl lista = (Ctr(pnlContent, "chkl", tabela, cp.NOME_CAMPO) ?? Ctr(pnlContent, "rbl", tabela, cp.NOME_CAMPO)) as ListControl;
                        if (lista != null)
                            lista.ClearSelection();
                        break;
                    case (int)TpCampos.chk:
                        CheckBox chk = Ctr(pnlContent, "chk", tabela, cp.NOME_CAMPO) as CheckBox;
                        if (chk != null)
                            chk.Checked = false;
                        break;
                    case (int)TpCampos.rich:
                        Editor html = Ctr(pnlContent, "html", tabela, cp.NOME_CAMPO) as Editor;
                        if (html != null)
                            html.Content = "";
                        break;
                    case 17:
                        Image img = Ctr(pnlContent, "imgup", tabela, cp.NOME_CAMPO) as Image;
                        if (img != null)
                        {
                            // Removing ValorSalvo lets the next SalvaImagem call store a newly
                            // uploaded picture. With no upload, SalvaImagem returns null and the
                            // stored value stays.
                            img.ImageUrl = semImagem;
                            img.Attributes.Remove("ValorSalvo");
                        }
                        HabilitaDownload(pnlContent, tabela, cp.NOME_CAMPO, false);
                        break;
                }
            }
            Atualiza(pnlContent);
        }

        /// <summary>
        /// "SELECT [T].[COD], &lt;visible fields&gt; FROM [T] " (ending in a space, no WHERE), a related
        /// field shown by the text of its related row; for a detail with a master code, the detail
        /// rows of that master ("... FROM [D] WHERE [FK] = cod ").
        /// </summary>
        public string MontaSelectGrid(int cod, tipo_cadastro tpCadastro, string connectionString, string tabelaMestre, string tabelaDetalhe, bool exportacao)
        {
            // Both spellings of the detail kind choose the detail table.
            bool detalhe = tpCadastro == tipo_cadastro.detalhe || tpCadastro == tipo_cadastro.Detalhe;
            string nomeTabela = detalhe ? tabelaDetalhe : tabelaMestre;
            tabela tab = new tabela().Get_tabelaByName(nomeTabela, connectionString);
            // A table missing from the metadata (null, or COD 0) raises an error instead of
            // producing an empty query.
            if (tab == null || tab.COD == 0)
                throw new Exception(string.Format("Tabela {0} não cadastrada.", nomeTabela));

            // The real columns are read from the database, so metadata fields without a column are
            // skipped instead of breaking the SELECT.
            HashSet<string> colunas = Colunas(nomeTabela, connectionString);
            string t = Nome(nomeTabela);
            StringBuilder sql = new StringBuilder("SELECT " + t + ".[COD]");
            foreach (campo_tela campo in new campo_tela().Get_allcampos(tab.COD, connectionString))
            {
                // Passwords and pictures never go to a grid; fields that are not columns cannot.
                if (!campo.VISIVEL || campo.TIPO_CAMPO == 12 || campo.TIPO_CAMPO == 17
                    || campo.NOME_CAMPO.Equals("COD", StringComparison.OrdinalIgnoreCase) || !colunas.Contains(campo.NOME_CAMPO))
                    continue;
                string coluna = t + "." + Nome(campo.NOME_CAMPO);
                // A related list field shows its related text through a subquery; every other
                // field shows the raw column.
                string expressao = TextoRelacao(campo, coluna, connectionString) ?? coluna;
                // For export the caption becomes the alias. Nome brackets it, so spaces and
                // accents in captions are allowed.
                string alias = exportacao && !string.IsNullOrEmpty(campo.NOME_CAPTION) ? campo.NOME_CAPTION : campo.NOME_CAMPO;
                sql.AppendFormat(", {0} AS {1}", expressao, Nome(alias));
            }
            // The trailing space lets a caller append WHERE or ORDER BY without adding its own
            // space.
            sql.AppendFormat(" FROM {0} ", t);

            if (detalhe)
            {
                // The foreign-key column comes from the detail table's relation to the master; a
                // missing relation raises an error.
                relacionamento fk = new relacionamento().Get_ChaveEstrangeira(tabelaDetalhe, tabelaMestre, connectionString);
                if (fk == null)
                    throw new Exception(string.Format("Relacionamento entre {0} e {1} não cadastrado.", tabelaDetalhe, tabelaMestre));
                // cod is an int, so it goes in as a bare number. The key column is not qualified
                // by table, for example WHERE [FK] = 42.
                sql.AppendFormat("WHERE {0} = {1} ", Nome(fk.COLUNA), cod);
            }
            return sql.ToString();
        }

        /// <summary>
        /// The WHERE body (without "WHERE") from the filled search controls of the table, joined by
        /// AND and ending in a space; "" when nothing is filled.
        /// </summary>
        public string MontaPesquisa(ref UpdatePanel pnlContent, string tabela, string connectionString)
        {
            List<string> condicoes = new List<string>();
            // Every control in the panel is scanned; only IDs of the form prefix + "P" + tabela +
            // field count as search inputs. The txtPI and txtPF range boxes are tested before the
            // plain txtP box.
            foreach (Control c in Todos(pnlContent.Controls))
            {
                string id = c.ID ?? "";
                string campo;
                TextBox txt = c as TextBox;
                ListControl lista = c as ListControl;
                if (txt != null && ((campo = Campo(id, "txtPI", tabela)) != null || (campo = Campo(id, "txtPF", tabela)) != null))
                {
                    string texto = txt.Text.Trim();
                    // A range box with no digit, whether empty or an untouched mask, adds no
                    // condition.
                    if (!texto.Any(char.IsDigit))
                        continue;
                    bool inicio = id.StartsWith("txtPI");
                    DateTime data;
                    decimal numero;
                    // A date is tested first. A start date gives "column >= that day" and an end
                    // date gives "column < the following day", so times during the last day still
                    // match.
                    if (DateTime.TryParseExact(texto, formatosData, ptBR, DateTimeStyles.None, out data))
                        // The end date includes the whole day.
                        condicoes.Add(inicio ? string.Format("{0} >= '{1:yyyy-MM-dd}'", Nome(campo), data)
                                             : string.Format("{0} < '{1:yyyy-MM-dd}'", Nome(campo), data.AddDays(1)));
                    else if (decimal.TryParse(texto, NumberStyles.Number, CultureInfo.InvariantCulture, out numero))
                        condicoes.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", Nome(campo), inicio ? ">=" : "<=", numero));
                    else
                        throw new Exception(string.Format("Valor inválido na pesquisa: {0}", texto));
                }
                else if (txt != null && (campo = Campo(id, "txtP", tabela)) != null)
                {
                    string texto = txt.Text.Trim();
                    // An untouched mask ("___.___.___-__") is not a search.
                    if (texto.Any(char.IsLetterOrDigit))
                        condicoes.Add(string.Format("{0} LIKE '%{1}%'", Nome(campo), texto.Replace("'", "''")));
                }
                else if (lista != null && (campo = Campo(id, "chklP", tabela)) != null)
                {
                    // Literal leaves integers bare and quotes everything else, so one IN list can
                    // hold 3 and 'A' side by side.
                    List<string> valores = lista.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => Literal(i.Value)).ToList();
                    if (valores.Count > 0)
                        condicoes.Add(string.Format("{0} IN ({1})", Nome(campo), string.Join(", ", valores)));
                }
                else if (lista != null && (campo = Campo(id, "chkP", tabela)) != null)
                {
                    // Sim "1", Não "0" (unset counts as no), Ambos "2".
                    string valor = lista.SelectedValue;
                    if (valor == "1")
                        condicoes.Add(string.Format("{0} = 1", Nome(campo)));
                    else if (valor == "0")
                        condicoes.Add(string.Format("({0} = 0 OR {0} IS NULL)", Nome(campo)));
                }
                else if (lista != null && ((campo = Campo(id, "ddlP", tabela)) != null || (campo = Campo(id, "rblP", tabela)) != null))
                {
                    string valor = lista.SelectedValue;
                    // An empty selection, which is the blank first item, adds no condition.
                    if (!string.IsNullOrEmpty(valor))
                        condicoes.Add(string.Format("{0} = {1}", Nome(campo), Literal(valor)));
                }
            }
            // Conditions are joined only by AND; two filled boxes give "[A] LIKE '%x%' AND [B] = 3
            // ".
            return condicoes.Count > 0 ? string.Join(" AND ", condicoes) + " " : "";
        }

        /// <summary>
        /// Refills the list ddl{tabela}{nomeCampo} (or chkl...) from the field's relation with the
        /// filter, keeping the blank first item and the selection when still present, and enables it.
        /// </summary>
        public void FiltraDrop(ControlCollection controls, string nomeCampo, string tabela, string filtro, bool filtraLockup, string connectionString, params object[] parametros)
        {
            // A drop-down is tried first, then a check box list, under the same field name.
            ListControl lista = (FindCtr(controls, "ddl" + tabela + nomeCampo, null, false) ?? FindCtr(controls, "chkl" + tabela + nomeCampo, null, false)) as ListControl;
            if (lista == null)
                return;

            campo_tela campo = new campo_tela().Get_campoByNome(nomeCampo, tabela, connectionString);
            if (campo.TABELA_REL > 0 && campo.CAMPO_REL > 0)
            {
                List<valores_relacionamento> valores = new valores_relacionamento().Get_Relacionamentos(campo.TABELA_REL, campo.CAMPO_REL, filtro, connectionString, parametros);
                // The selection is captured before Clear, so it can be restored if the refreshed
                // items still contain it.
                string selecionado = lista.SelectedValue;
                lista.Items.Clear();
                // Only a drop-down gets the blank first item; a check box list starts empty.
                if (lista is DropDownList)
                    lista.Items.Add("");
                // As built by MontaPainel: with 100 rows or more, or a lookup-only list, values come through the lookup.
                if (lista is CheckBoxList || (campo.TIPO_CAMPO != 19 && valores.Count < 100))
                    foreach (valores_relacionamento v in valores)
                        lista.Items.Add(new ListItem(v.TEXTO, v.VALOR.ToString()));
                // A previous selection that is no longer among the items is dropped silently.
                ListItem item = lista.Items.FindByValue(selecionado ?? "");
                if (item != null)
                    item.Selected = true;
            }
            // The list is enabled when the field has no metadata (COD 0) or is editable; this runs
            // even when the field has no relation.
            lista.Enabled = campo.COD == 0 || campo.EDITAVEL;

            // With filtraLockup set, the same filter and parameters go to the lookup control
            // lk{tabela}{field}, and its button copies the list's enabled state.
            if (filtraLockup)
            {
                // The lookup and button IDs go through TrocaCaracter before the search, unlike the
                // list IDs above.
                Gestor.User_Controls.Lockup lk = FindCtr(controls, TrocaCaracter("lk" + tabela + nomeCampo), null, false) as Gestor.User_Controls.Lockup;
                if (lk != null)
                {
                    lk.FILTRODADOS = filtro;
                    lk.PARAMETROSDADOS = parametros;
                    lk.FiltraDados();
                }
                // The button ID is btnLockup plus the field name only, without the table name.
                WebControl btn = FindCtr(controls, TrocaCaracter("btnLockup" + nomeCampo), null, false) as WebControl;
                if (btn != null)
                    btn.Enabled = lista.Enabled;
            }
        }

        /// <summary>Depth-first search by ID; objRetorno when no control has that ID.</summary>
        public object FindCtr(ControlCollection controls, string id, object objRetorno, bool achou)
        {
            // The first match in pre-order wins, so a duplicate ID that appears later in the tree
            // is never returned.
            Control achado = controls == null || string.IsNullOrEmpty(id) ? null : Todos(controls).FirstOrDefault(c => c.ID == id);
            return achado ?? objRetorno;
        }

        /// <summary>
        /// A valid control ID from free text: accents stripped, any other character than ASCII
        /// letters, digits and '_' replaced by '_', '_' in front of a leading digit. Valid IDs come
        /// back unchanged.
        /// </summary>
        public string TrocaCaracter(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            StringBuilder id = new StringBuilder();
            // FormKD splits accented letters into a base letter plus combining marks, and the
            // marks are dropped, so "Ação" becomes "Acao". Compatibility forms decompose too, so
            // "Nº" becomes "No".
            foreach (char ch in s.Normalize(NormalizationForm.FormKD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(ch) == UnicodeCategory.NonSpacingMark)
                    continue;
                // Every other character, spaces included, becomes '_', so "Nº Pedido" becomes
                // "No_Pedido".
                id.Append((ch < 128 && char.IsLetterOrDigit(ch)) || ch == '_' ? ch : '_');
            }
            // If every character was a dropped mark, the result is "_"; a leading digit gets a
            // prefix, so "1a" becomes "_1a".
            if (id.Length == 0 || char.IsDigit(id[0]))
                id.Insert(0, '_');
            return id.ToString();
        }

        /// <summary>The value of the input with this ID, or of the field input ending in it; "" when none.</summary>
        public string GetValueCampo(ControlCollection controls, string campo)
        {
            Control c = Entrada(controls, campo);
            // CheckBoxList is tested before ListControl, which it derives from, so it yields all
            // checked values joined by commas instead of only the first one.
            if (c is CheckBoxList)
                return string.Join(",", ((CheckBoxList)c).Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value));
            if (c is ListControl)
                return ((ListControl)c).SelectedValue;
            if (c is CheckBox)
                return ((CheckBox)c).Checked.ToString();
            if (c is Editor)
                return ((Editor)c).Content ?? "";
            if (c is HiddenField)
                return ((HiddenField)c).Value;
            // Any remaining text control gives its Text; this includes a Label when it matches the
            // ID exactly.
            if (c is ITextControl)
                return ((ITextControl)c).Text ?? "";
            // No match, or a control of a kind not handled above, gives "" and never null.
            return "";
        }

        /// <summary>
        /// Writes valor into the input found the same way GetValueCampo finds it. Unlike
        /// GetValueCampo, a missing control throws. Lists select the item by value, and a check box
        /// is checked only for "1" or "true".
        /// </summary>
        public void SetValueCampo(ControlCollection controls, string campo, string valor)
        {
            Control c = Entrada(controls, campo);
            if (c == null)
                throw new Exception(string.Format("Campo {0} não encontrado na tela", campo));
            if (c is ListControl)
                Seleciona((ListControl)c, valor);
            else if (c is CheckBox)
                ((CheckBox)c).Checked = Verdadeiro(valor);
            else if (c is Editor)
                ((Editor)c).Content = valor;
            else if (c is HiddenField)
                ((HiddenField)c).Value = valor;
            else if (c is ITextControl)
                ((ITextControl)c).Text = valor;
        }

        // ---------------------------------------------------------------- helpers

        static IEnumerable<Control> Todos(ControlCollection controls)
        {
            // A lazy pre-order walk: each control is yielded before its children, and the tree is
            // read at the moment it is enumerated.
            foreach (Control c in controls)
            {
                yield return c;
                if (c.HasControls())
                    foreach (Control filho in Todos(c.Controls))
                        yield return filho;
            }
        }

        Control Ctr(UpdatePanel pnl, string prefixo, string tabela, string campo)
        {
            // Looks for the exact ID prefix + tabela + campo; the result is null when nothing
            // matches or the match is not a Control.
            return FindCtr(pnl.Controls, prefixo + tabela + campo, null, false) as Control;
        }

        /// <summary>Text boxes are txt{T}{C}; MontaPainel upper-cases C for plain text fields.</summary>
        TextBox Texto(UpdatePanel pnl, string tabela, string campo)
        {
            // The exact case is tried first, then the upper-cased field name, for example
            // txtCLIENTEnome and then txtCLIENTENOME.
            return (Ctr(pnl, "txt", tabela, campo) ?? Ctr(pnl, "txt", tabela, campo.ToUpper())) as TextBox;
        }

        /// <summary>The control with ID campo, else the shortest field input ID ending in campo (prefix + table + campo).</summary>
        Control Entrada(ControlCollection controls, string campo)
        {
            if (controls == null || string.IsNullOrEmpty(campo))
                return null;
            Control exato = FindCtr(controls, campo, null, false) as Control;
            if (exato != null)
                return exato;
            // This suffix search is for callers that pass only the field name. The ID must start
            // with one of these prefixes and be longer than prefix + campo, so some table part
            // exists. Labels are excluded and the shortest ID wins, so for NOME, txtCLINOME beats
            // txtCLIAPELIDONOME.
            string[] prefixos = { "txt", "ddl", "chkl", "chk", "rbl", "html" };
            return Todos(controls)
                .Where(c => !(c is Label) && c.ID != null && c.ID.EndsWith(campo) && prefixos.Any(p => c.ID.Length > p.Length + campo.Length && c.ID.StartsWith(p)))
                .OrderBy(c => c.ID.Length).FirstOrDefault();
        }

        /// <summary>The field name when id is prefix + tabela + field, otherwise null.</summary>
        static string Campo(string id, string prefixo, string tabela)
        {
            string inicio = prefixo + tabela;
            // The match is ordinal and case-sensitive. Id txtPCLIENTENOME with prefix txtP and
            // table CLIENTE gives NOME, and an ID equal to the prefix alone gives null.
            return id.Length > inicio.Length && id.StartsWith(inicio, StringComparison.Ordinal) ? id.Substring(inicio.Length) : null;
        }

        static void Seleciona(ListControl lista, string valor)
        {
            lista.ClearSelection();
            // The exact value is tried first and then the trimmed one, so a stored value with
            // surrounding spaces still finds its item.
            ListItem item = lista.Items.FindByValue(valor ?? "") ?? lista.Items.FindByValue((valor ?? "").Trim());
            if (item != null)
                item.Selected = true;
        }

        static bool Verdadeiro(string valor)
        {
            // Anything else, including null, "0" and "yes", is false.
            return valor == "1" || string.Equals(valor, "true", StringComparison.OrdinalIgnoreCase);
        }

        static void Atualiza(UpdatePanel pnl)
        {
            // Update() is allowed only on a conditional panel.
            if (pnl.UpdateMode == UpdatePanelUpdateMode.Conditional)
                pnl.Update();
        }

        void HabilitaDownload(UpdatePanel pnl, string tabela, string campo, bool habilita)
        {
            // The button ID is dow{tabela}{campo}; if no such button exists, nothing changes.
            Button dow = Ctr(pnl, "dow", tabela, campo) as Button;
            if (dow != null)
                dow.Enabled = habilita;
        }

        /// <summary>
        /// The relation filter of a list for a stored record: USUARIOINFO becomes the user's code and
        /// each "@P=field" parameter the record's value; null when it cannot be resolved.
        /// </summary>
        static string ResolveFiltro(string filtro, string parametros, List<campos_dados> dados, string tabela, int codUsuario)
        {
            if (string.IsNullOrEmpty(filtro))
                return null;
            // USUARIOINFO is replaced before any other check, so it never counts as unresolved.
            filtro = filtro.Replace("USUARIOINFO", codUsuario.ToString());
            // A "$" placeholder is never resolved here, so such filters return null and the list
            // keeps its built items.
            if (filtro.Contains("$"))
                return null;
            // PARAMETRO_FILTRO is a comma list of name=reference pairs. For "@CLI=txtPEDCLIENTE"
            // with table PED, the reference matches field CLIENTE because it ends in PED +
            // CLIENTE, and @CLI is replaced by that field's stored value.
            foreach (string par in (parametros ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] partes = par.Split('=');
                if (partes.Length < 2)
                    continue;
                string referencia = partes[1].Trim();
                campos_dados cp = dados.FirstOrDefault(d => string.Equals(d.NOME_CAMPO, referencia, StringComparison.OrdinalIgnoreCase)
                    || referencia.EndsWith(tabela + d.NOME_CAMPO, StringComparison.OrdinalIgnoreCase));
                // A single missing or empty referenced value abandons the whole filter.
                if (cp == null || string.IsNullOrEmpty(cp.VALOR))
                    return null;
                filtro = filtro.Replace(partes[0].Trim(), cp.VALOR.Replace("'", "''"));
            }
            // A leftover "@" means a placeholder that had no parameter, so null is returned.
            return filtro.Contains("@") ? null : filtro;
        }

        /// <summary>
        /// Adds one item for a stored value that is not in the list. The related row with COD equal
        /// to the value supplies the text, or the value itself when no row is found. Non-integer
        /// values and fields without a relation add nothing.
        /// </summary>
        static void AdicionaItemRelacao(ListControl lista, string nomeCampo, string tabela, string valor, string connectionString)
        {
            int cod;
            campo_tela campo = new campo_tela().Get_campoByNome(nomeCampo, tabela, connectionString);
            if (campo.TABELA_REL <= 0 || campo.CAMPO_REL <= 0 || !int.TryParse(valor, out cod))
                return;
            valores_relacionamento v = new valores_relacionamento().Get_Relacionamentos(campo.TABELA_REL, campo.CAMPO_REL, "COD = " + cod, connectionString).FirstOrDefault();
            lista.Items.Add(new ListItem(v != null ? v.TEXTO : valor, valor));
        }

        /// <summary>
        /// "(SELECT R.[text column] FROM [related table] R WHERE R.[COD] = coluna)" for a list field
        /// with a relation, null otherwise.
        /// </summary>
        static string TextoRelacao(campo_tela campo, string coluna, string connectionString)
        {
            // Only kinds 2 and 19 with both relation codes set get a subquery.
            if ((campo.TIPO_CAMPO != 2 && campo.TIPO_CAMPO != 19) || campo.TABELA_REL <= 0 || campo.CAMPO_REL <= 0)
                return null;
            // The related table name comes from the field when present; otherwise it comes from
            // the table whose code is TABELA_REL.
            string tabelaRel = !string.IsNullOrEmpty(campo.NOME_TABELA_REL) ? campo.NOME_TABELA_REL : new tabela().Get_tabelaByCod(campo.TABELA_REL, connectionString).NOME;
            // The text column is the field of the related table whose COD equals CAMPO_REL.
            campo_tela texto = new campo_tela().Get_allcampos(campo.TABELA_REL, connectionString).FirstOrDefault(c => c.COD == campo.CAMPO_REL);
            if (string.IsNullOrEmpty(tabelaRel) || texto == null)
                return null;
            // This gives, for example, (SELECT R.[NOME] FROM [CLIENTE] R WHERE R.[COD] =
            // [PEDIDO].[CLIENTE]), a correlated subquery evaluated for each grid row.
            return string.Format("(SELECT R.{0} FROM {1} R WHERE R.[COD] = {2})", Nome(texto.NOME_CAMPO), Nome(tabelaRel), coluna);
        }

        /// <summary>The column names of the table, read from an empty result.</summary>
        static HashSet<string> Colunas(string nomeTabela, string connectionString)
        {
            HashSet<string> colunas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // WHERE 1=0 returns no rows, but the reader still exposes the column names. The set
            // ignores case, so the Contains test in MontaSelectGrid also ignores case.
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(string.Format("SELECT * FROM {0} WHERE 1=0", Nome(nomeTabela)), con))
            {
                con.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                    for (int i = 0; i < dr.FieldCount; i++)
                        colunas.Add(dr.GetName(i));
            }
            return colunas;
        }

        static string Nome(string nome)
        {
            // Brackets a name for SQL Server and doubles any "]", so a]b becomes [a]]b].
            return "[" + nome.Replace("]", "]]") + "]";
        }

        /// <summary>An integer as it is, anything else as a quoted string.</summary>
        static string Literal(string valor)
        {
            long n;
            // Only a leading sign is allowed, so "-12" stays bare. " 12", "1.5" and values too
            // large for long are quoted as text.
            return long.TryParse(valor, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n) ? n.ToString(CultureInfo.InvariantCulture) : "'" + valor.Replace("'", "''") + "'";
        }

        /// <summary>"1.234,50" (with a comma) as pt-BR, "1234.50" as stored.</summary>
        static decimal ParseDecimal(string texto)
        {
            // Worked example: "1.234,50" has a comma and is read as pt-BR, giving 1234.50.
            // "1234.50" has none and is read as invariant, giving the same number.
            return texto.Contains(",") ? decimal.Parse(texto, NumberStyles.Number, ptBR) : decimal.Parse(texto, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        static string PastaArquivos()
        {
            // Outside hosting, MapPath is not used and the folder sits under the application base
            // directory. CreateDirectory does nothing when the folder already exists.
            string pasta = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/Arquivos") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Arquivos");
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        /// <summary>
        /// A picture just uploaded (data URI, ValorSalvo "") is written to ~/Arquivos under a new
        /// name, which becomes the stored value and ValorSalvo; otherwise ValorSalvo is kept.
        /// </summary>
        static string SalvaImagem(Image img, string tabela, string campo)
        {
            string salvo = img.Attributes["ValorSalvo"];
            string url = img.ImageUrl ?? "";
            int virgula = url.IndexOf(',');
            // Returns early when a stored name exists or the URL is not an inline picture. It
            // returns the stored name, or null when there is none; null is the same value that
            // leaves a field unchanged in SalvaValoresV2.
            if (!string.IsNullOrEmpty(salvo) || !url.StartsWith("data:image/") || virgula < 0)
                return string.IsNullOrEmpty(salvo) ? null : salvo;

            // The subtype between "data:image/" and the first ';' or ',' becomes the extension,
            // with anything but letters and digits removed. For example, data:image/svg+xml;base64
            // gives svgxml.
            string tipo = new string(url.Substring("data:image/".Length).Split(';', ',')[0].Where(char.IsLetterOrDigit).ToArray());
            // A new GUID in the name keeps repeated uploads of the same field from overwriting
            // each other, for example CLIENTE_FOTO_ followed by 32 hex digits, then .png.
            string nome = string.Format("{0}_{1}_{2}.{3}", tabela, campo, Guid.NewGuid().ToString("N"), tipo);
            File.WriteAllBytes(Path.Combine(PastaArquivos(), nome), Convert.FromBase64String(url.Substring(virgula + 1)));
            // Setting ValorSalvo makes a second save in the same page state return this name
            // instead of writing the file again.
            img.Attributes["ValorSalvo"] = nome;
            return nome;
        }
    }
}
