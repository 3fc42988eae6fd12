using System.ComponentModel;

namespace Gestor.Classes
{
    // The enums of the screen engine. Lists are built from them with Enum.GetNames, the item value
    // being the number (Int16 range) and the text Enum<T>.Description. Names that callers spell
    // differently for one thing are aliases (same number, same description).

    /// <summary>Field kinds (ZCAMPOS.TIPO_CAMPO): the numbers are the cases of Base.MontaPainel.</summary>
    public enum tipo_campo
    {
        [Description("Título")] TITULO = 0,
        [Description("Título")] Etiqueta = 0,
        [Description("Texto")] TEXTO = 1,
        [Description("Texto")] CaixaTexto = 1,
        [Description("Lista")] LISTA = 2,
        [Description("Lista")] ListaCombo = 2,
        [Description("Sim/Não")] BIT = 3,
        [Description("Sim/Não")] CaixaVerificacao = 3,
        [Description("Lista de marcação")] MULTIPLA = 4,
        [Description("Enumeração (texto na pesquisa)")] ENUM = 5,
        [Description("Intervalo de inteiros")] INTERVALO_INTEIRO = 6,
        [Description("Opções de tipo de pessoa")] ENUM_E_REL = 8,
        [Description("Opções de tipo de pessoa")] RadioButton = 8,
        [Description("Opções de sexo")] ENUM_E_REL_MULTIPLA = 9,
        [Description("Opções de sexo")] RadioButtonH = 9,
        [Description("Data")] DATA = 10,
        [Description("Data")] Data = 10,
        [Description("Hora")] HORA = 11,
        [Description("Senha")] SENHA = 12,
        [Description("Decimal")] DECIMAL = 13,
        [Description("Texto HTML")] HTML = 14,
        [Description("Texto em várias linhas")] MULTILINHAS = 16,
        [Description("Foto")] FOTO = 17,
        [Description("Arquivo")] ARQUIVO = 18,
        [Description("Lista por pesquisa")] LISTA_PESQUISA = 19
    }

    /// <summary>Input masks (ZCAMPOS.MASCARA): the numbers are the cases of Base.MontaPainel.</summary>
    public enum Mascara
    {
        [Description("Sem máscara")] TEXTO = 0,
        [Description("CPF")] CPF = 1,
        [Description("CNPJ")] CNPJ = 2,
        [Description("CEP")] CEP = 3,
        [Description("Telefone")] TELEFONE = 4,
        [Description("Decimal")] DECIMAL = 5,
        [Description("Inteiro")] INTEIRO = 6,
        [Description("Hora")] HORA = 8,
        [Description("Produto (peso)")] PRODUTO = 10
    }

    /// <summary>Which enum fills a list field without relation (ZCAMPOS.ID_ENUM), as Base.MontaPainel numbers them.</summary>
    public enum ID_ENUM
    {
        [Description("Lista de enumerações")] LISTA_ENUM = 1,
        [Description("Tipo de campo")] TIPO_CAMPO = 2,
        [Description("Tipo de pessoa")] TIPO_PESSOA = 3,
        [Description("Sexo")] SEXO = 4,
        [Description("UF")] UF = 5,
        [Description("Tipo de cadastro")] TIPO_CADASTRO = 6,
        [Description("Máscara")] MASCARA = 7,
        [Description("Tipo de acesso")] TIPO_ACESSO = 8,
        [Description("Tipo de relatório")] TIPO_RELATORIO = 9,
        [Description("Tipo de evento")] TIPO_EVENTO = 10
    }

    /// <summary>The enums a field may list (ID_ENUM 1): the choices of ZCAMPOS.ID_ENUM itself.</summary>
    public enum lista_enum
    {
        [Description("Lista de enumerações")] LISTA_ENUM = 1,
        [Description("Tipo de campo")] TIPO_CAMPO = 2,
        [Description("Tipo de pessoa")] TIPO_PESSOA = 3,
        [Description("Sexo")] SEXO = 4,
        [Description("UF")] UF = 5,
        [Description("Tipo de cadastro")] TIPO_CADASTRO = 6,
        [Description("Máscara")] MASCARA = 7,
        [Description("Tipo de acesso")] TIPO_ACESSO = 8,
        [Description("Tipo de relatório")] TIPO_RELATORIO = 9,
        [Description("Tipo de evento")] TIPO_EVENTO = 10
    }

    /// <summary>Record values of the engine's V1 fill/save/clear (Base.Registro.cs), in the code space of tipo_campo.</summary>
    public enum TpCampos
    {
        [Description("Rótulo")] lb = 0,
        [Description("Texto")] txt = 1,
        [Description("Lista")] ddl = 2,
        [Description("Caixa de verificação")] chk = 3,
        [Description("Número")] num = 5,
        [Description("Opções horizontais")] rblhor = 8,
        [Description("Opções verticais")] rblvert = 9,
        [Description("Data")] cbtxtup = 10,
        [Description("Data de hoje")] cbtxtdn = 11,
        [Description("Senha")] senha = 12,
        [Description("Valor")] valor = 13,
        [Description("Texto HTML")] rich = 14,
        [Description("Texto em várias linhas")] rico = 16
    }

    public enum tipo_pessoa
    {
        [Description("Física")] Fisica = 1,
        [Description("Jurídica")] Juridica = 2
    }

    public enum sexo
    {
        [Description("Masculino")] Masculino = 1,
        [Description("Feminino")] Feminino = 2
    }

    /// <summary>Brazilian states, numbered by their IBGE codes.</summary>
    public enum UF
    {
        [Description("Rondônia")] RO = 11,
        [Description("Acre")] AC = 12,
        [Description("Amazonas")] AM = 13,
        [Description("Roraima")] RR = 14,
        [Description("Pará")] PA = 15,
        [Description("Amapá")] AP = 16,
        [Description("Tocantins")] TO = 17,
        [Description("Maranhão")] MA = 21,
        [Description("Piauí")] PI = 22,
        [Description("Ceará")] CE = 23,
        [Description("Rio Grande do Norte")] RN = 24,
        [Description("Paraíba")] PB = 25,
        [Description("Pernambuco")] PE = 26,
        [Description("Alagoas")] AL = 27,
        [Description("Sergipe")] SE = 28,
        [Description("Bahia")] BA = 29,
        [Description("Minas Gerais")] MG = 31,
        [Description("Espírito Santo")] ES = 32,
        [Description("Rio de Janeiro")] RJ = 33,
        [Description("São Paulo")] SP = 35,
        [Description("Paraná")] PR = 41,
        [Description("Santa Catarina")] SC = 42,
        [Description("Rio Grande do Sul")] RS = 43,
        [Description("Mato Grosso do Sul")] MS = 50,
        [Description("Mato Grosso")] MT = 51,
        [Description("Goiás")] GO = 52,
        [Description("Distrito Federal")] DF = 53
    }

    /// <summary>Access kinds (ID_ENUM TIPO_ACESSO).</summary>
    public enum tipo_funcao
    {
        [Description("Administrador")] Administrador = 1,
        [Description("Usuário")] Usuario = 2,
        [Description("Somente consulta")] Consulta = 3
    }

    public enum tipo_relatorio
    {
        [Description("HTML")] HTML = 0,
        [Description("Boleto")] BOLETO = 1
    }

    /// <summary>Actions of screen events (ZEVENTOS_TELA.ACAO); TIPO_EVENTO names the same codes.</summary>
    public enum acao_evento
    {
        [Description("Enviar e-mail")] ENVIAR_EMAIL = 1,
        [Description("Executar método da tela")] EXECUTAR_METODO = 2
    }

    public enum TIPO_EVENTO
    {
        [Description("Enviar e-mail")] ENVIAR_EMAIL = 1
    }

    /// <summary>Screen part a call is about. mestre/detalhe are the toolbar's and grid's spelling of Mestre/Detalhe.</summary>
    public enum tipo_cadastro
    {
        [Description("Mestre")] Mestre = 0,
        [Description("Mestre")] mestre = 0,
        [Description("Detalhe")] Detalhe = 1,
        [Description("Detalhe")] detalhe = 1,
        [Description("Grade principal")] GRID_PRINCIPAL = 2,
        [Description("Pesquisa")] pesquisa = 3,
        [Description("Manual")] Manuel = 4
    }

    /// <summary>
    /// Screen situation for Base.SetaPermissoes. The pages' names are aliases of the value it tests
    /// for the same situation:
    /// NovoRegistro, novoRegistro, LimparTela (empty master form) = NovoMestre;
    /// Update, alterarRegistro (a saved or selected master record) = EditarMestre;
    /// novoItem (master chosen, details may be added) = Novo;
    /// inserir (new detail item open: save, no delete) = Editar;
    /// consulta (existing detail item open: save and delete) = Excluir;
    /// bloquearTudo (nothing chosen yet) = Visualizar.
    /// </summary>
    public enum tipo_acao
    {
        [Description("Visualizar")] Visualizar = 0,
        [Description("Visualizar")] bloquearTudo = 0,
        [Description("Novo registro")] NovoMestre = 1,
        [Description("Novo registro")] NovoRegistro = 1,
        [Description("Novo registro")] novoRegistro = 1,
        [Description("Novo registro")] LimparTela = 1,
        [Description("Editar registro")] EditarMestre = 2,
        [Description("Editar registro")] Update = 2,
        [Description("Editar registro")] alterarRegistro = 2,
        [Description("Novo item")] Novo = 3,
        [Description("Novo item")] novoItem = 3,
        [Description("Editar item")] Editar = 4,
        [Description("Editar item")] inserir = 4,
        [Description("Excluir item")] Excluir = 5,
        [Description("Excluir item")] consulta = 5
    }

    /// <summary>
    /// Upload kinds. image is WEB (photo fields are given WEB, and UcUpload tests WEB): one value, so
    /// both print the same name.
    /// </summary>
    public enum tipo_upload
    {
        [Description("Imagem no banco")] WEB = 0,
        [Description("Imagem no banco")] image = 0,
        [Description("Arquivo local")] LOCAL = 1
    }

    /// <summary>Database codes the bank-slip page passes to valores_relacionamento: ZTABELAS.COD of APARTAMENTOS (seeded).</summary>
    public enum atributos
    {
        [Description("Apartamentos")] REL_APTOS = 14
    }

    /// <summary>ZCAMPOS.COD of the APARTAMENTOS column that names an apartment in the slip page's list.</summary>
    public enum objetos
    {
        [Description("Apartamento (contas a receber)")] CAD_CONTAS_RECEBER = 1000
    }
}
