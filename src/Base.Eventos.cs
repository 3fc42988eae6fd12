using AjaxControlToolkit;
using Gestor.User_Controls;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Web.Script.Serialization;

namespace Gestor
{
    /// <summary>
    /// Classe que insere os métodos e propriedades comusm em todas as paginas de cadastro!
    /// </summary>
    public partial class Base : System.Web.UI.Page
    {
        /// <summary>
        /// Evento para determinar a exclusão dos itens que estão no Grid
        /// </summary>
        public virtual void imbDelete_Click(object sender, ImageClickEventArgs e)
        {
            //imbExcluirDet_Click de toda tela de cadastro é inserido aqui 
        }

        /// <summary>
        /// Evento a ser disparado na utilização do botão de "Salvar Detalhe"
        /// </summary>       
        protected virtual void btnSalvarDetalhe_Click(object sender, EventArgs e)
        {
            //Método a ser implementado em tela
        }

        /// <summary>
        /// Evento que inclui mais um registro no datatable de detalhes
        /// </summary>        
        protected virtual void btnNovoItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Método de entrada de eventos antes de salvar registro
        /// </summary>
        protected virtual void Entrypoint_BeboreSalvar()
        {

        }

        /// <summary>
        /// Método de entrada de eventos depois de salvar registro
        /// </summary>
        protected virtual void Entrypoint_AfterSalvar()
        {

        }

        /// <summary>
        /// Evento para exportar os dados presentes na lista selecionada por completo!
        /// </summary>        
        protected virtual void btnExportar_Click(object sender, EventArgs e)
        {
            var sql = MontaSelectGrid(0, Classes.tipo_cadastro.GRID_PRINCIPAL, CONNECTIONSTRING, TELA.NOME_TB_MESTRE, "", true);

            var cond = string.Empty;
            var urlExport = "/Export.aspx";

            // caso se exista condição de valor selecionada, adiciona
            if (this.ViewState["WHERE"] != null)
            {
                cond = this.ViewState["WHERE"].ToString();
            }

            sql += cond;

            Session["selectExport"] = sql;
            Session["rel"] = TELA.NOME;
           
            var clientScript = String.Format("window.open('{0}','', 'resizable=no, menubar=no,scrollbars=no,width=20,heigth=20' );", urlExport);

            ScriptManager.RegisterStartupScript(this, this.GetType(), "", clientScript, true);

        }

        /// <summary>
        /// Evento que ocorre quando o componente AsyncFileUpload é finalizado!
        /// </summary>                 
        protected virtual void fup_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
        }

        /// <summary>
        /// evento para carregar imagem no servidor
        /// </summary>
        protected virtual void btntCarregarArquivo_Click(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            var upPanel = (UpdatePanel)FindCtr(btn.Page.Controls, "UpCadastroMestre", new UpdatePanel(), false);

            var upFile = (UcUpload)FindCtr(upPanel.Controls, btn.ID.Replace("btn", ""), new UcUpload(), false);

            upFile.Show();
        }

        /// <summary>
        /// Evento de fazer download da imagem que está no server
        /// </summary>        
        protected virtual void Download_Click(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)sender;
                string parameterList = "";
                if (btn.Attributes["TP"].Equals("LOCAL"))
                {
                    var txt = (TextBox)FindCtr(this.Controls, btn.ID.Replace("dow", "txt"), new TextBox(), false);
                    parameterList = String.Format("/Export.aspx?dow=1&tp={0}&fl={1}", btn.Attributes["TP"], HttpUtility.UrlEncode(txt.Text));
                }
                else
                {
                    var img = (Image)FindCtr(this.Controls, btn.ID.Replace("dow", "imgup"), new Image(), false);

                    if (img.ID != null && !String.IsNullOrEmpty(img.ImageUrl))
                    {
                        // recupera a extensão do arquivo
                        string[] ext = img.ImageUrl.Split(';');
                        string filetype = ext[0].Split('/')[1];
                        // gerando nome do arquivo apartir do id da imagem
                        string nomeArquivo = img.ID.Replace("imgup", "") + "." + filetype;
                        // convertendo de string para bytes
                        byte[] fileBytes = System.Convert.FromBase64String(ext[1].Replace("base64,", ""));

                        parameterList = String.Format("/Export.aspx?dow=1&tp={0}&fl={1}", btn.Attributes["TP"], nomeArquivo);
                        Session["imageBytes"] = fileBytes;
                    }
                }

                var clientScript = String.Format("window.open('{0}','', 'resizable=no, menubar=no,scrollbars=no,width=10,heigth=10' );", parameterList);

                ScriptManager.RegisterStartupScript(this, this.GetType(), "", clientScript, true);
            }
            catch (Exception erro)
            {
                var mp = new BaseMaster() { Page = this.Page };
                mp.HandlerMessage(erro.Message);
            }
        }

        /// <summary>
        /// Evento disparado na alteração do texto das caixas de texto
        /// </summary>        
        protected virtual void TextBox_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Método que busca se Exite algum evento atrelado ao campo para execução que está passando como parâmetro
        /// </summary>        
        /// <param name="codCampo">Código do campo a ser pesquisado</param>        
        public void ExecutaEvento(string codCampo, ref UpdatePanel pnlContent)
        {
            try
            {
                var eventos = new Classes.EventoCampo().Get_allEventos(codCampo, CONNECTIONSTRING);

                // indica que apesar do campo ter evento, ele não está nessa tela
                bool campoInTela = false;

                #region recebendo conteúdo dos campos que são parâmetros

                foreach (var evt in eventos)
                {
                    campoInTela = false;
                    var listParam = evt.PARAM_CONSULTA.Replace("(", "").Replace(")", "").Split(',');
                    foreach (var param in listParam)
                    {
                        // se achou parâmetro que é um outro campo 
                        if (param.Contains("@"))
                        {
                            // recupera nome do campo parâmetro
                            var nomeCampoParam = param.Replace("@", "").Trim();
                            // variáveis que a princpio receberá informações do campo em tela
                            var campoID = "";
                            var valor = "";

                            // recupera tabela desse campo em tela
                            var tabCampo = "";
                            tabCampo = evt.NOME_TABELA;

                            // recupera informações desse campo passado como parâmetro
                            var campo = new Classes.campo_tela().Get_campoByNome(nomeCampoParam, tabCampo, CONNECTIONSTRING);

                            // se o objeto da tela onde vem o parâmetro não é na tela, 
                            // retorna dados vazios no objeto de retorno
                            if (campo.COD == 0)
                            {
                                campoInTela = true;
                            }

                            // de acordo com o tipo do objeto, recupera controle em tela e pega o valor
                            switch (campo.TIPO_CAMPO)
                            {
                                // caso seja textboxs
                                case (int)Classes.tipo_campo.TEXTO:
                                    // Monta ID do controle do campo
                                    campoID = String.Format("txt{0}{1}", tabCampo, nomeCampoParam.ToUpper());
                                    // recupera o campo da pagina apartir do id recuperado
                                    var txt = (TextBox)FindCtr(pnlContent.Controls, campoID, new TextBox(), false);
                                    // recupera o codigo do campo para ser passado como parâmetro

                                    valor = !txt.Text.Contains('$') ? txt.Text.Replace("'", "''") : "0";

                                    if (campo.DBTIPO == (int)System.Data.DbType.Currency
                                        || campo.DBTIPO == (int)System.Data.DbType.Decimal)
                                        valor = valor.Replace(".", "").Replace(",", ".");
                                    break;

                                // caso seja textbox de data
                                case (int)Classes.tipo_campo.DATA:
                                    campoID = String.Format("txt{0}{1}", tabCampo, nomeCampoParam.ToUpper());
                                    var txt2 = (TextBox)FindCtr(pnlContent.Controls, campoID, new TextBox(), false);
                                    valor = !txt2.Text.Contains('$') ? txt2.Text.Replace("'", "''") : "0";
                                    break;

                                // caso seja dropdownlist
                                case (int)Classes.tipo_campo.LISTA:
                                    campoID = String.Format("ddl{0}{1}", tabCampo, nomeCampoParam.ToUpper());
                                    var ddl = (DropDownList)FindCtr(pnlContent.Controls, campoID, new DropDownList(), false);
                                    valor = ddl.SelectedValue.Replace("'", "''");

                                    break;
                            }

                            // entre aspas: vazio passa para a procedure '' 
                            evt.PARAM_CONSULTA = evt.PARAM_CONSULTA.Replace(param, String.Format("'{0}'", valor));
                        }

                    }

                    // caso não seja um objeto que não faz parte dessa tela executa consulta
                    if (!campoInTela)
                    {
                        // monta select a ser executado
                        var sqlexec = String.Concat(evt.NOMEVIEW, evt.PARAM_CONSULTA);

                        // caso tenha campo de retorno
                        if (!evt.TIPO_RETORNO.Equals("TABLE") && !String.IsNullOrEmpty(evt.VAR_RETORNO))
                        {
                            sqlexec = String.Concat(sqlexec, " ", evt.VAR_RETORNO.Replace("@", ""));
                        }

                        // executando retorno
                        evt.ExecutaEvento(sqlexec, CONNECTIONSTRING);
                    }
                    else
                    {
                        evt.DADOSRETORNO = new List<Classes.campos_dados>();
                    }


                    // pode haver mais de 1 campo de retorno!
                    foreach (var retorno in evt.ITENSRETORNO)
                    {
                        // recuperando informações do campo que vai atualizar 
                        var campo = new Classes.campo_tela().Get_campoByNome(retorno.NOME_CAMPO, retorno.NOME_TABELA, CONNECTIONSTRING);

                        // verificando o tipo de campo e atualizando o controle
                        var campoID = "";

                        var tabelaCampo = retorno.NOME_TABELA;
                        switch (campo.TIPO_CAMPO)
                        {
                            // atualizando textboxs
                            case (int)Classes.tipo_campo.TEXTO:
                                campoID = String.Format("txt{0}{1}", tabelaCampo, campo.NOME_CAMPO.ToUpper());

                                var txt = (TextBox)FindCtr(pnlContent.Controls, campoID, new TextBox(), false);

                                if (String.IsNullOrEmpty(retorno.VARIAVEL_RETORNO)) retorno.VARIAVEL_RETORNO = "";

                                var dados = evt.DADOSRETORNO.Where(cp => cp.NOME_CAMPO.ToUpper() == retorno.VARIAVEL_RETORNO).FirstOrDefault();
                                if (dados != null)
                                {
                                    if (evt.TIPO_RETORNO.ToUpper().Equals("DECIMAL") || evt.TIPO_RETORNO.ToUpper().Equals("FLOAT"))
                                    {
                                        txt.Text = dados.VALOR.Replace(".", ",");
                                    }
                                    else
                                    {
                                        txt.Text = dados.VALOR;
                                    }
                                }
                                else
                                {
                                    txt.Text = "";
                                }

                                break;

                            // atualizando textbox de data
                            case (int)Classes.tipo_campo.DATA:
                                campoID = String.Format("txt{0}{1}", tabelaCampo, campo.NOME_CAMPO.ToUpper());

                                var txt2 = (TextBox)FindCtr(pnlContent.Controls, campoID, new TextBox(), false);

                                if (String.IsNullOrEmpty(retorno.VARIAVEL_RETORNO)) retorno.VARIAVEL_RETORNO = "";

                                var dados2 = evt.DADOSRETORNO.Where(cp => cp.NOME_CAMPO.ToUpper() == retorno.VARIAVEL_RETORNO).FirstOrDefault();
                                if (dados2 != null)
                                {
                                    if (evt.TIPO_RETORNO.ToUpper().Equals("DECIMAL") || evt.TIPO_RETORNO.ToUpper().Equals("FLOAT"))
                                    {
                                        txt2.Text = dados2.VALOR.Replace(".", ",");
                                    }
                                    else
                                    {
                                        txt2.Text = dados2.VALOR;
                                    }
                                }
                                else
                                {
                                    txt2.Text = "";
                                }

                                break;

                            // atualizando dropdownlists
                            case (int)Classes.tipo_campo.LISTA:
                                campoID = String.Format("ddl{0}{1}", tabelaCampo, campo.NOME_CAMPO.ToUpper());
                                var ddl = (DropDownList)FindCtr(pnlContent.Controls, campoID, new DropDownList(), false);

                                var dados3 = evt.DADOSRETORNO.Where(cp => cp.NOME_CAMPO.ToUpper() == retorno.VARIAVEL_RETORNO).FirstOrDefault();

                                if (dados3 != null)
                                {
                                    var filtro = ddl.Attributes["FILTRO"];
                                    if (!String.IsNullOrEmpty(filtro) && retorno.ATUALIZAR_LISTA)
                                    {
                                        if (filtro.Contains("$") || (filtro.Contains("@")))
                                        {
                                            // Recupera o nome do campo passado como parametro
                                            string nomeAux = filtro.Split()[2].Replace("$", "").Replace("@", "");

                                            // recupera o valor desse controle
                                            string valorControle = String.Format("'{0}'", dados3.VALOR);
                                            filtro = filtro.Replace(filtro.Split()[2], valorControle);
                                        }

                                        FiltraDrop(pnlContent.Controls, retorno.NOME_CAMPO, retorno.NOME_TABELA, filtro, true, connectionString);
                                    }
                                    else
                                    {
                                        ddl.SelectedValue = ddl.Items.FindByValue(dados3.VALOR) != null ? dados3.VALOR : "";
                                    }
                                }
                                break;
                        }

                    }
                }

                #endregion

                // recuperando os eventos relacionados ao serviço web dessa tela
                var listaTelaWs = new Classes.WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());

                foreach (var telaCons in listaTelaWs)
                {
                    // se algum web service está referenciado a esse campo, executa!
                    if (telaCons.EXEC_CAMPO.ToString().Equals(codCampo))
                    {
                        ExecutaProcessoWs("", telaCons, pnlContent.Controls, pnlContent.ID);
                    }
                }

            }
            catch (Exception e)
            {
                var mp = new BaseMaster { Page = Page };
                mp.HandlerMessage(e.Message);
            }

        }

        /// <summary>
        /// Método que executa a opção de tela informada, atualizando os campos de retorno
        /// </summary>        
        /// <param name="OpcaoTela">Opção de tela a ser executada</param>        
        protected void ExecutaOpcaoTela(Classes.OpcoesTela OpcaoTela, string tabela, ref UpdatePanel pnlContent)
        {

            var mp = new BaseMaster();
            mp.Page = this.Page;

            try
            {
                if (!String.IsNullOrEmpty(OpcaoTela.NOME_FUNCAO))
                {
                    if (!String.IsNullOrEmpty(OpcaoTela.PARAM_FUN_BD))
                    {
                        var listParam = OpcaoTela.PARAM_FUN_BD.Replace("(", "").Replace(")", "").Split(',');
                        foreach (var param in listParam)
                        {
                            // se achou parâmetro que é um outro campo 
                            if (param.Contains("@"))
                            {
                                // recupera nome do campo parâmetro
                                var nomeControl = param.Replace("@", "").Trim();
                                // variáveis que a princpio receberá informações do campo em tela                           
                                var valorText = "";

                                // recuperar controle da página
                                var ctrlParam = FindCtr(pnlContent.Controls, nomeControl, new object(), false);

                                if (ctrlParam.GetType().Name.Equals("Object")) throw new Exception(String.Format("Objeto {0} não encontrado na Tela", nomeControl));

                                var typeCtrlParam = ctrlParam.GetType().Name;

                                // verificar se é checkbox
                                if (typeCtrlParam == "CheckBox")
                                {
                                    // recupera valor da propriedade Text!
                                    valorText = ctrlParam.GetType().GetProperty("Checked").GetValue(ctrlParam, null).ToString();
                                }
                                else
                                {
                                    // recupera valor da propriedade Text!
                                    valorText = ctrlParam.GetType().GetProperty("Text").GetValue(ctrlParam, null).ToString();
                                }
                                // atribui valor do controle para substituição ao nome passado como parâmetro
                                OpcaoTela.PARAM_FUN_BD = OpcaoTela.PARAM_FUN_BD.Replace(param, String.Format("'{0}'", valorText.Replace("'", "''")));
                            }
                        }
                    }

                    // monta executor
                    var sqlexec = OpcaoTela.NOME_FUNCAO + OpcaoTela.PARAM_FUN_BD;

                    // executando retorno
                    OpcaoTela.ExecutaEvento(sqlexec, CONNECTIONSTRING);

                    // verifica se existe campos que serão atualizados!
                    if (!String.IsNullOrEmpty(OpcaoTela.CAMPOS_ATU_RETORNO))
                    {
                        var parAtuList = OpcaoTela.CAMPOS_ATU_RETORNO.Split(',').ToList();

                        if (OpcaoTela.DADOSRETORNO.Count > 0)
                        {
                            foreach (var campos in parAtuList)
                            {
                                var campoTela = campos.Split('=')[0].Trim();
                                var campoValor = campos.Split('=')[1].Trim();

                                // recupera retorno do resultado
                                var retorno = OpcaoTela.DADOSRETORNO.Where(cp => cp.NOME_CAMPO == campoValor).FirstOrDefault();

                                // recupera controle
                                var ctrlParam = FindCtr(pnlContent.Controls, campoTela, new object(), false);

                                if (ctrlParam.GetType().Name.Equals("Object"))
                                     throw new Exception(String.Format("Objeto {0} não encontrado na Tela", campoTela));

                                if (retorno == null)
                                     throw new Exception(String.Format("Campo de retorno {0} não encontrado", campoValor));

                                var typeCtrlParam = ctrlParam.GetType().Name;

                                // verificar se é checkbox
                                if (typeCtrlParam == "CheckBox")
                                {
                                    bool valorControl = false;
                                    // recupera valor da propriedade Text!
                                    Boolean.TryParse(retorno.VALOR, out valorControl);
                                    ctrlParam.GetType().GetProperty("Checked").SetValue(ctrlParam, valorControl, null);
                                }
                                else
                                {
                                    // recupera valor da propriedade Text!
                                    ctrlParam.GetType().GetProperty("Text").SetValue(ctrlParam, retorno.VALOR, null);
                                }
                            }
                        }
                    }

                }

                // exibe mensagem se foi setado
                if (!String.IsNullOrEmpty(OpcaoTela.MSG_SUCESSO))
                {
                    mp.HandlerMessage(OpcaoTela.MSG_SUCESSO);
                }

                // redireciona URL se setado
                if (!String.IsNullOrEmpty(OpcaoTela.URL_REDIRECT))
                {
                    if (!String.IsNullOrEmpty(OpcaoTela.PARAM_URL))
                    {
                        var listaUrlParam = OpcaoTela.PARAM_URL.Split(',');
                        foreach (var param in listaUrlParam)
                        {
                            // se achou parâmetro que é um outro campo 
                            if (param.Contains("@"))
                            {
                                // recupera nome do campo parâmetro
                                var nomeChave = param.Split('=')[0].Trim();
                                var nomeControl = param.Split('=')[1].Trim();
                                // variáveis que a princpio receberá informações do campo em tela                           
                                var valorText = "";

                                // recuperar controle da página
                                var ctrlParam = FindCtr(pnlContent.Controls, nomeControl, new object(), false);

                                if (ctrlParam.GetType().Name.Equals("Object")) throw new Exception(String.Format("Objeto {0} não encontrado na Tela", nomeControl));

                                var typeCtrlParam = ctrlParam.GetType().Name;

                                // verificar se é checkbox
                                if (typeCtrlParam == "CheckBox")
                                {
                                    // recupera valor da propriedade Text!
                                    valorText = ctrlParam.GetType().GetProperty("Checked").GetValue(ctrlParam, null).ToString();
                                }
                                else
                                {
                                    // recupera valor da propriedade Text!
                                    valorText = ctrlParam.GetType().GetProperty("Text").GetValue(ctrlParam, null).ToString();
                                }
                                // atribui valor do controle para substituição ao nome passado como parâmetro
                                OpcaoTela.URL_REDIRECT = OpcaoTela.URL_REDIRECT.Replace(nomeChave, HttpUtility.UrlEncode(valorText));
                            }
                        }
                    }

                    var clientScript = String.Format("window.open('{0}','', 'resizable=no, menubar=yes,scrollbars=yes' );", OpcaoTela.URL_REDIRECT);

                    ScriptManager.RegisterStartupScript(this, this.GetType(), "", clientScript, true);
                }

            }
            catch (Exception e)
            {
                mp.HandlerMessage(e.Message);
            }

        }

        protected void btnOpcaoWs_Click(object sender, EventArgs e)
        {
            try
            {
                var btn = (LinkButton)sender;
                string id = btn.Attributes["COD"];

                ExecutaProcessoWs(id);
            }
            catch (Exception erro)
            {
                HandlerMessage(erro.Message);
            }
        }

        public void ExecutaProcessoWs(string CodOpc = "", Classes.WsTela ServicoTela = null, ControlCollection Controls = null, string idPainel = "upcontet")
        {
            try
            {
                // recupera informações da Opção acionada
                if (ServicoTela == null && !String.IsNullOrEmpty(CodOpc))
                {
                    ServicoTela = new Classes.WsTela().GetServicoTela(CodOpc, CONNECTIONSTRING);
                }

                // monta texto da chamada da função wob service
                string parametros = "";
                UpdatePanel up;

                if (Controls != null)
                {
                    up = (UpdatePanel)FindCtr(Controls, idPainel, new UpdatePanel(), false);
                }
                else
                {
                    up = (UpdatePanel)FindCtr(this.Page.Controls, idPainel, new UpdatePanel(), false);
                }

                // se for ter uma função depois do retorno do WS, faz consulta na base
                if (!String.IsNullOrEmpty(ServicoTela.NOME_FUNCAO))
                {
                    var valores = new List<object>();
                    if (!String.IsNullOrEmpty(ServicoTela.PARAM_FUNCAO))
                    {
                        foreach (var param in ServicoTela.PARAM_FUNCAO.Replace("(", "").Replace(")", "").Split(','))
                        {
                            var valorCampo = "";

                            if (param.Trim().Equals("USUARIOINFO"))
                            {
                                valorCampo = USUARIOINFO.COD.ToString();
                            }
                            else
                            {
                                valorCampo = Controls != null ? GetValueCampo(Controls, param) : GetValueCampo(up.Controls, param);
                            }

                            ServicoTela.PARAM_FUNCAO = ServicoTela.PARAM_FUNCAO.Replace(param, "@p" + valores.Count);
                            valores.Add(new SqlParameter("@p" + valores.Count, valorCampo));
                        }
                    }

                    ServicoTela.ExecutaView(CONNECTIONSTRING, valores.ToArray());
                }

                if (ServicoTela.VALORESVIEW != null)
                {
                    if (ServicoTela.VALORESVIEW.Count > 0)
                    {
                        foreach (Classes.ValoresView item in ServicoTela.VALORESVIEW)
                        {
                            if (ServicoTela.PARAMETROS.ToList().Exists(cr => cr.CAMPO.ToUpper().Equals(item.CAMPO)))
                            {
                                ServicoTela.PARAMETROS.Find(cr => cr.CAMPO.ToUpper().Equals(item.CAMPO)).VALOR_CAMPO = item.VALOR;
                            }
                        }
                    }
                    else
                    {
                        // consulta sem retorno, não executa o serviço
                        return;
                    }
                }

                //Monta parâmetros
                foreach (var param in ServicoTela.PARAMETROS)
                {
                    string valor = "";

                    if (param.PARAMETRO_TELA)
                    {
                        valor = Controls != null ? GetValueCampo(Controls, param.CAMPO) : GetValueCampo(up.Controls, param.CAMPO);
                        parametros += String.Format("<ns:{0}>{1}</ns:{0}>", param.PARAMETRO, SecurityElement.Escape(valor));
                    }
                    else if (!String.IsNullOrEmpty(param.VALOR_CAMPO))
                    {
                        parametros += String.Format(" {0} ", param.VALOR_CAMPO);
                    }
                    else if (!String.IsNullOrEmpty(param.CAMPO))
                    {

                        while (param.CAMPO.Contains("["))
                        {
                            int posIni = param.CAMPO.IndexOf("[");
                            int posFim = param.CAMPO.IndexOf("]");

                            string cpParam = param.CAMPO.Substring(posIni + 1, posFim - posIni - 1);

                            var valorCampo = "";

                            if (cpParam.Equals("USUARIOINFO"))
                            {
                                valorCampo = USUARIOINFO.COD.ToString();
                            }
                            else if (ServicoTela.VALORESVIEW != null && ServicoTela.VALORESVIEW.Exists(v => v.CAMPO == cpParam))
                            {
                                valorCampo = ServicoTela.VALORESVIEW.Find(v => v.CAMPO == cpParam).VALOR;
                            }
                            else if (this.GetType().GetProperty(cpParam) != null)
                            {
                                valorCampo = this.GetType().GetProperty(cpParam).GetValue(this, null).ToString();
                            }
                            else
                            {
                                valorCampo = Controls != null ? GetValueCampo(Controls, cpParam) : GetValueCampo(up.Controls, cpParam);
                            }

                            if (!String.IsNullOrEmpty(valorCampo))
                            {
                                param.CAMPO = param.CAMPO.Replace("[" + cpParam + "]", SecurityElement.Escape(valorCampo));
                            }
                            else
                            {
                                throw new Exception("Não foi encontrado valor no parâmetro '" + cpParam + "'");
                            }

                        }

                        parametros += String.Format("<ns:{0}>{1}</ns:{0}>", param.PARAMETRO, param.CAMPO);
                    }
                }

                // monta envelope da função do web service
                var webService = new Classes.WebServiceUtil();
                webService.GetServicoByMetodo(ServicoTela.WS, ServicoTela.SERVICO, CONNECTIONSTRING);

                string envelop = String.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
                        <soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:ns=""{0}"">
                            <soap:Header/>
                                <soap:Body>  
                                    <ns:{1}>
                                        {2}  
                                    </ns:{1}>     
                                </soap:Body>
                            </soap:Envelope> ", webService.NAMESPACE, webService.METODOS.FirstOrDefault().NOME, parametros);


                var result = ConsumirWsSoap(webService.URL, webService.NAMESPACE, webService.METODOS.FirstOrDefault().NOME, envelop);
                if (String.IsNullOrEmpty(result)) return; // a falha da chamada já foi mostrada

                string msg = "";

                // recupera o msg_retorno e msg_erro da chamada 
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(result);

                // executa a função de retorno com os dados recebidos
                if (!String.IsNullOrEmpty(ServicoTela.NOME_FUNCAO_RET))
                {
                    string param = ServicoTela.PARAM_FUNC_RET.Replace("(", "").Replace(")", "");
                    var splitParam = param.Split(',');

                        if(!String.IsNullOrEmpty(ServicoTela.NOME_LIST_RET))
                        {
                            XmlNodeList xDoc = doc.GetElementsByTagName(ServicoTela.NOME_LIST_RET);
                            var dt = ConvertXmlNodeListToDataTable(xDoc, param);

                            // monta query e executa
                            foreach (DataRow row in dt.Rows)
                            {
                                ServicoTela.PARAM_FUNC_RET = param;
                                var valores = new List<object>();

                                foreach (var cp in splitParam)
                                {
                                    var valorCampo = "";

                                    if (cp.Contains("["))
                                    {
                                        var nmParam = cp.Replace("[", "").Replace("]", "");
                                        valorCampo = Controls != null ? GetValueCampo(Controls, nmParam) : GetValueCampo(up.Controls, nmParam);
                                    }
                                    else
                                    {
                                        valorCampo = row[cp].ToString().Trim();
                                    }
                                    
                                    ServicoTela.PARAM_FUNC_RET = ServicoTela.PARAM_FUNC_RET.Replace(cp, "@p" + valores.Count);
                                    valores.Add(new SqlParameter("@p" + valores.Count, valorCampo));
                                }

                                ServicoTela.ExecutaFuncao(CONNECTIONSTRING, valores.ToArray());
                            }
                        }
                        else
                        {
                            ServicoTela.PARAM_FUNC_RET = param;
                            var valores = new List<object>();

                            foreach (var cp in splitParam)
                            {
                                var valorCampo = "";

                                if (cp.Contains("["))
                                {
                                    var nmParam = cp.Replace("[", "").Replace("]", "");
                                    valorCampo = Controls != null ? GetValueCampo(Controls, nmParam) : GetValueCampo(up.Controls, nmParam);
                                }
                                else
                                {
                                    valorCampo = doc.GetElementsByTagName(cp)[0].InnerXml.Trim();
                                }

                                ServicoTela.PARAM_FUNC_RET = ServicoTela.PARAM_FUNC_RET.Replace(cp, "@p" + valores.Count);
                                valores.Add(new SqlParameter("@p" + valores.Count, valorCampo));
                            }

                            ServicoTela.ExecutaFuncao(CONNECTIONSTRING, valores.ToArray());
                        }
                }

                // verifica se deve mostrar retorno e atualizar campo da tela
                foreach (var ret in ServicoTela.RETORNOS)
                {
                    XmlNodeList elemList = doc.GetElementsByTagName(ret.PARAM_RETORNO);

                    var valor = elemList[0].InnerXml;

                    // caso mostre retorno, atualisa msg
                    if (ret.EXIBIR_MSG_RET)
                    {
                        msg += String.Format(" {0}", valor);
                    }

                    if (ret.ISLISTA)
                    {
                        if (!String.IsNullOrEmpty(ret.ATU_PARAM_TELA))
                        {
                            string nmControll = ret.ATU_PARAM_TELA.Replace("ddl", "lk");
                            var ctrLookup = Controls != null ? 
                                            (Lockup)FindCtr(Controls, nmControll, new Lockup(), false) :
                                            (Lockup)FindCtr(up.Controls, nmControll, new Lockup(), false);
                            
                            if (ctrLookup.ID != null)
                            {
                                ctrLookup.ISWS = true;
                                ctrLookup.XMLDADOS = elemList;
                                ctrLookup.CAMPOS_LISTA = ret.CAMPOS_LISTA;
                                // Fazer a carga da lista com o lockup
                                ctrLookup.CarregaLista("", SortDirection.Ascending, "");
                            }
                            else
                            {
                                throw new Exception("Não foi encontrado o Lokcup '" + nmControll + "'");
                            }
                        }

                        if (!String.IsNullOrEmpty(ret.ATU_BLOCK_TELA))
                        {
                            if (!String.IsNullOrEmpty(ret.SEPARADOR_LISTA))
                            {
                                //Criando lista de campos tela com base no parametro de campos do web service
                                var camposWs = ret.CAMPOS_LISTA.Replace("(", "").Replace(")", "").Split(',');

                                //Recuperando referencia de campos dados de tela e ws
                                var referenciaCampoWsTela = ret.ATU_BLOCK_TELA.Split(',');
                                //Preparando listagem de campos dados para atualzação de valores em tela
                                var camposBlockReceberRetorno = new List<Classes.campos_dados>();
                                //Separando retorno do webservice em lista com base no indicativo separador de lista
                                var msgSplit = valor.Split(ret.SEPARADOR_LISTA.ToCharArray());

                                //Relacionando campos que veio do retorno do WEBSERVICE COM CAMPOS WEBSERVICE
                                for (int cp = 0; cp < msgSplit.Length; cp++)
                                {
                                    // Adicionando informação com campo/valor a ser utilizado em seguida
                                    Classes.campos_dados data = new Classes.campos_dados();
                                    data.NOME_CAMPO = camposWs[cp];
                                    data.VALOR = msgSplit[cp];

                                    camposBlockReceberRetorno.Add(data);
                                }

                                //Criando listagem com base no indicativo de separação de campos e de seus respectivos campos tela
                                foreach (string campo in referenciaCampoWsTela)
                                {
                                    string nmCampoTela = "";
                                    string nomeCpRet = "";

                                    try
                                    {
                                        nmCampoTela = campo.Split('=')[0].Trim();
                                        nomeCpRet = campo.Split('=')[1].Trim();
                                        //Campo Ws Mais referência com campo tela

                                        //Recuperando o valor do campo no retorno Ws
                                        string valRetCampoReceberDoWs = camposBlockReceberRetorno.Where(c => c.NOME_CAMPO == nomeCpRet).FirstOrDefault().VALOR.Trim();
                                        //Recuperando o campo tela e setando valor em formulário me tela
                                        if (Controls != null) SetValueCampo(Controls, nmCampoTela, valRetCampoReceberDoWs);
                                        else SetValueCampo(up.Controls, nmCampoTela, valRetCampoReceberDoWs);
                                    }
                                    catch (Exception) { }
                                }
                            }
                            else
                            {
                                var xDoc = doc.GetElementsByTagName(ret.PARAM_RETORNO);

                                // tem que ser passado uma lista de retornos, para um único campo

                                string param = ret.CAMPOS_LISTA.Replace("(", "").Replace(")", "");
                                var splitParam = param.Split(',');
                                var referenciaCampoWsTela = ret.ATU_BLOCK_TELA.Split(',');


                                var dt = ConvertXmlNodeListToDataTable(xDoc, param);

                                // monta query e executa
                                foreach (string campo in referenciaCampoWsTela)
                                {
                                    try
                                    {
                                        string nmCampoTela = campo.Split('=')[0].Trim();
                                        string nomeCpRet = campo.Split('=')[1].Trim();

                                        var valorRetorno = dt.Rows[0][nomeCpRet].ToString().Trim();

                                        if (Controls != null) SetValueCampo(Controls, nmCampoTela, valorRetorno);
                                        else SetValueCampo(up.Controls, nmCampoTela, valorRetorno);
                                            
                                    }
                                    catch (Exception) { }
                                }

                            }

                        }

                    }
                    else if (!String.IsNullOrEmpty(ret.ATU_PARAM_TELA))
                    {
                        object ctrTelaRetorno = Controls != null ? FindCtr(Controls, ret.ATU_PARAM_TELA, new object(), false) : FindCtr(up.Controls, ret.ATU_PARAM_TELA, new object(), false);

                        // verificar se é checkbox
                        var typeCtrlParam = ctrTelaRetorno.GetType().Name;
                        if (typeCtrlParam == "CheckBox")
                        {
                            bool valorControl = false;
                            // recupera valor da propriedade Text!
                            Boolean.TryParse(valor, out valorControl);
                            ctrTelaRetorno.GetType().GetProperty("Checked").SetValue(ctrTelaRetorno, valorControl, null);
                        }
                        else
                        {
                            // recupera valor da propriedade Text!
                            ctrTelaRetorno.GetType().GetProperty("Text").SetValue(ctrTelaRetorno, valor, null);
                        }

                    }
                }

                    if (!String.IsNullOrEmpty(msg))
                    {
                        HandlerMessage(msg);
                    }

            }
            catch (Exception erro)
            {
                HandlerMessage(erro.Message);
            }
        }
        
    }
}
