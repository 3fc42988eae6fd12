namespace Gestor.Classes
{
    /// <summary>
    /// Códigos dos parâmetros de relatório RDLC (ZRELATORIO_RPT_PARAMETRO).
    /// </summary>
    public static class Util_Relatorio
    {
        /// <summary>Controle montado para o parâmetro (coluna TIPOTELA).</summary>
        public enum Tipo_Campo
        {
            _Label = 1,
            _texto = 2,
            _grade = 3,
            _combo = 4,
            _check = 5,
            _radioSimNao = 6,
            _radioTipoPessoa = 7,
            _radioSexo = 8,
            _periodo = 9,
            _data = 10,
            _comboComLockup = 11
        }

        /// <summary>Máscara do campo texto (coluna MASCARA; 0 = sem máscara).</summary>
        public enum Tipo_Mascara
        {
            CPF = 1,
            CNPJ = 2,
            CEP = 3,
            Telefone = 4,
            Decimal = 5,
            Inteiro = 6,
            Hora = 8,
            PesoKG_Balanca = 10
        }

        /// <summary>Valores do rádio Sim/Não/Ambos.</summary>
        public enum Tipo_Radio
        {
            Não = 0,
            Sim = 1,
            Ambos = 2
        }

        /// <summary>Índice do item selecionado no rádio de tipo de pessoa.</summary>
        public enum Tipo_Pessoa
        {
            Todos = 0
        }
    }
}
